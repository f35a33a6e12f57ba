/*
 * A manual-transaction Revit command that replaces the current selection with picked elements,
 * limited to the FamilyInstance and Floor types passed to ZFun.PickElementIds.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;

namespace VELROLIO.Utils
{
    [Transaction(TransactionMode.Manual)]
    public partial class SelectionExamples : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // When Register.Check returns false, the command cancels before touching the
            // selection.
            if (!Register.Check()) return Result.Cancelled;
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            uiDoc.Selection.SetElementIds(ZFun.PickElementIds(uiDoc, typeof(FamilyInstance), typeof(Floor)));
            return Result.Succeeded;
        }
    }
}
