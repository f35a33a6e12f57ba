using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;

namespace VELROLIO.Utils
{
    [Transaction(TransactionMode.Manual)]
    public partial class SelectionExamples : IExternalCommand
    {
    }
}
