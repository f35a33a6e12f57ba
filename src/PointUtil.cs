/*
 * Returns the Position of the first project base point element found in the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace VELROLIO.Utils
{
    public class PointUtil
    {
        public static XYZ GetBasePoint(UIDocument uiDoc)
        {
            BasePoint basePoint = new FilteredElementCollector(uiDoc.Document)
                .OfCategory(BuiltInCategory.OST_ProjectBasePoint).FirstElement() as BasePoint;
            //这个xyz就是这个项目的基点
            return basePoint.Position;
        }
    }
}
