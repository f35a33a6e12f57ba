// Stand-in for Revit's API, not Autodesk's code: the command interface, documents in the UI
// and the user's picks that VELROLIO.Utils calls. The "user" clicks what a caller lists.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Cancelled }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public static class TaskDialog
    {
        /// <summary>
        /// Writes one console line and returns nothing, while Revit's TaskDialog.Show opens a modal
        /// dialog and returns a TaskDialogResult.
        /// </summary>
        public static void Show(string title, string mainInstruction) => Console.WriteLine(title + ": " + mainInstruction);
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        private List<ElementId> selected = new List<ElementId>();

        /// <summary>The elements that the user clicks at the next pick, in order.</summary>
        public List<Element> Clicks { get; } = new List<Element>();

        public ICollection<ElementId> GetElementIds() => selected.ToList();
        public void SetElementIds(ICollection<ElementId> ids) => selected = ids.ToList();

        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);

        /// <summary>
        /// With no click listed, this throws System.OperationCanceledException, whereas Revit
        /// signals a cancelled pick with Autodesk.Revit.Exceptions.OperationCanceledException.
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter filter, string statusPrompt) =>
            PickObjects(objectType, filter, statusPrompt).FirstOrDefault() ?? throw new OperationCanceledException();

        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) => PickObjects(objectType, null, statusPrompt);

        /// <summary>Elements that the filter does not allow cannot be picked.</summary>
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter filter, string statusPrompt) =>
            Clicks.Where(e => filter == null || filter.AllowElement(e)).Select(e => new Reference(e)).ToList();
    }
}
