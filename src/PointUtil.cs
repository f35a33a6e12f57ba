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
            // The minimum corner of the base point's bounding box in the active view is taken as
            // the project base point.
            XYZ xyz0= basePoint.get_BoundingBox(uiDoc.Document.ActiveView).Min;
            //这个xyz就是这个项目的基点
            return xyz0;
        }
    }
}
