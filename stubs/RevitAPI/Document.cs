// Stand-in for Revit's API, not Autodesk's code: a document as a table of elements, its
// transactions, collectors and filters, and the creation calls that VELROLIO.Utils makes.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory { INVALID, OST_Floors, OST_StructuralFraming, OST_ProjectBasePoint }

    public class ElementId
    {
        public ElementId(int value) { IntegerValue = value; }
        public int IntegerValue { get; }
        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
    }

    public class Element
    {
        /// <summary>Elements that go when this one is deleted, such as a floor's sketch.</summary>
        internal readonly List<ElementId> Dependents = new List<ElementId>();

        public ElementId Id { get; internal set; }
        public Document Document { get; internal set; }
        public BuiltInCategory Category { get; set; }
        public Location Location { get; set; }
        public GeometryElement Geometry { get; set; } = new GeometryElement();

        /// <summary>
        /// The options are ignored here; Revit computes the geometry according to them.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => Geometry;
    }

    public class Location { }

    public class LocationCurve : Location
    {
        public Curve Curve { get; set; }
    }

    public class FamilyInstance : Element { }
    public class Level : Element { }
    public class Opening : Element { }
    public class ElementSet { }

    public class BasePoint : Element
    {
        public XYZ Position { get; set; }
    }

    public class FloorType : Element
    {
        public double Thickness { get; set; }
    }

    public class Floor : Element
    {
        public FloorType FloorType { get; set; }
        public ElementId LevelId { get; set; }
        public bool Structural { get; set; }
        internal List<XYZ> Outline;
        internal readonly List<IList<XYZ>> Openings = new List<IList<XYZ>>();

        internal void Build() =>
            Geometry = new GeometryElement { Solid.CreatePrism(Outline, new XYZ(0, 0, -FloorType.Thickness), Openings.ToArray()) };
    }

    public class SketchPlane : Element
    {
        public Plane Plane { get; private set; }
        public static SketchPlane Create(Document document, Plane plane) => document.AddElement(new SketchPlane { Plane = plane });
    }

    public class ModelCurve : Element
    {
        public Curve GeometryCurve { get; set; }
        public SketchPlane SketchPlane { get; set; }
    }

    public class ModelLine : ModelCurve { }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }

    public class Document
    {
        internal Dictionary<ElementId, Element> Elements = new Dictionary<ElementId, Element>();
        private int lastId;

        public Document() { Create = new Creation.Document(this); }

        public Creation.Document Create { get; }

        /// <summary>For laying out a model: what real Revit would load from a file.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = new ElementId(++lastId);
            element.Document = this;
            Elements.Add(element.Id, element);
            return element;
        }

        public Element GetElement(ElementId id) => Elements.TryGetValue(id, out Element element) ? element : null;

        /// <summary>
        /// Deletes without any open transaction here, where Revit throws for a change made outside
        /// one.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId id)
        {
            Element element = Elements[id];
            Elements.Remove(id);
            List<ElementId> deleted = new List<ElementId> { id };
            foreach (ElementId dependent in element.Dependents)
                deleted.AddRange(Delete(dependent));
            return deleted;
        }
    }

    public enum TransactionStatus { Uninitialized, Started, Committed, RolledBack }

    public class SubTransaction : IDisposable
    {
        private readonly Document document;
        private Dictionary<ElementId, Element> saved;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public SubTransaction(Document document) { this.document = document; }

        /// <summary>
        /// Starts with no Transaction open here, unlike Revit's SubTransaction, which can only
        /// start inside a started Transaction.
        /// </summary>
        public TransactionStatus Start()
        {
            saved = new Dictionary<ElementId, Element>(document.Elements);
            return status = TransactionStatus.Started;
        }

        /// <summary>
        /// Sets Committed whatever the status; Revit throws when the transaction was not started.
        /// </summary>
        public TransactionStatus Commit() => status = TransactionStatus.Committed;

        /// <summary>
        /// Only the element table is restored here. Properties changed on elements that remain,
        /// such as a turned location line, keep their new values, whereas Revit undoes every
        /// change.
        /// </summary>
        public TransactionStatus RollBack()
        {
            document.Elements = saved;
            return status = TransactionStatus.RolledBack;
        }

        public TransactionStatus GetStatus() => status;

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    /// <summary>Here a transaction behaves as a sub-transaction does.</summary>
    public class Transaction : SubTransaction
    {
        public Transaction(Document document, string name) : base(document) { }
    }

    public class FilteredElementCollector
    {
        private List<Element> elements;

        /// <summary>
        /// Elements can be read here with no filter applied; Revit throws on FirstElement or
        /// ToElementIds until a filter is set.
        /// </summary>
        public FilteredElementCollector(Document document) { elements = document.Elements.Values.ToList(); }
        /// <summary>
        /// An empty id collection is accepted here; Revit throws ArgumentException for it.
        /// </summary>
        public FilteredElementCollector(Document document, ICollection<ElementId> ids) { elements = ids.Select(document.GetElement).ToList(); }

        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            elements = elements.Where(filter.PassesFilter).ToList();
            return this;
        }

        public Element FirstElement() => elements.FirstOrDefault();
        public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;
        public ElementCategoryFilter(BuiltInCategory category) { this.category = category; }
        public override bool PassesFilter(Element element) => element.Category == category;
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly ICollection<BuiltInCategory> categories;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) { this.categories = categories; }
        public override bool PassesFilter(Element element) => categories.Contains(element.Category);
    }

    public class ElementMulticlassFilter : ElementFilter
    {
        private readonly IList<Type> types;
        public ElementMulticlassFilter(IList<Type> types) { this.types = types; }
        public override bool PassesFilter(Element element) => types.Any(t => t.IsInstanceOfType(element));
    }

    public enum DisplayUnitType { DUT_DECIMAL_FEET, DUT_MILLIMETERS }

    public static class UnitUtils
    {
        public static double Convert(double value, DisplayUnitType from, DisplayUnitType to) => value * Millimetres(from) / Millimetres(to);
        private static double Millimetres(DisplayUnitType unit) => unit == DisplayUnitType.DUT_DECIMAL_FEET ? 304.8 : 1;
    }

    public static class ElementTransformUtils
    {
        /// <summary>Turns the element's location line about the axis, right-handed.</summary>
        public static void RotateElement(Document document, ElementId id, Line axis, double angle)
        {
            // Only a location line is turned here and the element's geometry stays put, whereas
            // Revit moves the whole element.
            LocationCurve location = (LocationCurve)document.GetElement(id).Location;
            XYZ k = axis.Direction;
            Func<XYZ, XYZ> turn = p =>
            {
                XYZ v = p - axis.Origin;
                return axis.Origin + Math.Cos(angle) * v + Math.Sin(angle) * k.CrossProduct(v) + (k.DotProduct(v) * (1 - Math.Cos(angle))) * k;
            };
            location.Curve = Line.CreateBound(turn(location.Curve.GetEndPoint(0)), turn(location.Curve.GetEndPoint(1)));
        }
    }

    public enum FailureSeverity { Warning, Error }
    public enum FailureProcessingResult { Continue, ProceedWithRollBack }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureMessageAccessor
    {
        private readonly FailureSeverity severity;
        private readonly string text;
        public FailureMessageAccessor(FailureSeverity severity, string text) { this.severity = severity; this.text = text; }
        public FailureSeverity GetSeverity() => severity;
        public string GetDescriptionText() => text;
    }

    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> messages;
        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages) { this.messages = messages.ToList(); }
        public IList<FailureMessageAccessor> GetFailureMessages() => messages.ToList();
        /// <summary>
        /// Removes any message here, errors included; Revit throws for a message that is not a
        /// warning.
        /// </summary>
        public void DeleteWarning(FailureMessageAccessor message) => messages.Remove(message);
    }
}

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly DB.Document document;
        internal Document(DB.Document document) { this.document = document; }

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            ModelCurve modelCurve = curve is Line ? new ModelLine() : new ModelCurve();
            modelCurve.GeometryCurve = curve;
            modelCurve.SketchPlane = sketchPlane;
            return document.AddElement(modelCurve);
        }

        /// <summary>
        /// The floor's slab hangs below the profile, one closed loop, by its type's thickness; its
        /// sketch goes with it.
        /// </summary>
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural)
        {
            if (profile.Where((c, i) => !c.GetEndPoint(1).IsAlmostEqualTo(profile[(i + 1) % profile.Count].GetEndPoint(0))).Any())
                throw new ArgumentException("The curves in the profile do not form one closed loop.", nameof(profile));
            Floor floor = document.AddElement(new Floor { Category = BuiltInCategory.OST_Floors, FloorType = floorType, LevelId = level.Id, Structural = structural });
            floor.Outline = profile.Select(c => c.GetEndPoint(0)).ToList();
            floor.Build();
            SketchPlane sketch = SketchPlane.Create(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, floor.Outline[0]));
            floor.Dependents.Add(sketch.Id);
            foreach (Curve curve in profile)
                sketch.Dependents.Add(NewModelCurve(curve, sketch).Id);
            return floor;
        }

        /// <summary>Cuts the profile, one closed loop, through the floor; the opening goes when the floor does.</summary>
        public Opening NewOpening(Element hostElement, CurveArray profile, bool bPerpendicularFace)
        {
            // Only a floor host works here and bPerpendicularFace is ignored; Revit also cuts
            // other hosts, such as roofs and ceilings.
            Floor floor = (Floor)hostElement;
            floor.Openings.Add(profile.Select(c => c.GetEndPoint(0)).ToList());
            floor.Build();
            Opening opening = document.AddElement(new Opening());
            floor.Dependents.Add(opening.Id);
            return opening;
        }
    }
}
