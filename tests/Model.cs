using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace VELROLIO.Utils.Tests
{
    /// <summary>Lays out what Revit would load from a model file.</summary>
    internal static class Model
    {
        public static List<XYZ> Rectangle(double x, double y, double z) =>
            new List<XYZ> { new XYZ(0, 0, z), new XYZ(x, 0, z), new XYZ(x, y, z), new XYZ(0, y, z) };

        public static Solid Box(double x, double y, double z) => Solid.CreatePrism(Rectangle(x, y, 0), new XYZ(0, 0, z));

        public static CurveArray Outline(List<XYZ> points)
        {
            CurveArray curves = new CurveArray();
            curves.AddRange(points.Select((p, i) => Line.CreateBound(p, points[(i + 1) % points.Count])));
            return curves;
        }

        public static Transaction Started(Document doc)
        {
            Transaction tran = new Transaction(doc, "test");
            tran.Start();
            return tran;
        }

        public static Floor NewFloor(Document doc)
        {
            Level level = doc.AddElement(new Level());
            FloorType type = doc.AddElement(new FloorType { Thickness = 0.5 });
            return doc.Create.NewFloor(Outline(Rectangle(8, 6, 3)), type, level, true);
        }

        /// <summary>The curves' start points, sorted.</summary>
        public static string Points(IEnumerable<Curve> curves) => string.Join(" ", curves.Select(c => c.GetEndPoint(0).ToString()).OrderBy(s => s));

        /// <summary>
        /// The class filter tests IsInstanceOfType, so All&lt;ModelCurve&gt; also returns ModelLine
        /// elements.
        /// </summary>
        public static List<T> All<T>(Document doc) where T : Element =>
            new FilteredElementCollector(doc).WherePasses(new ElementMulticlassFilter(new List<System.Type> { typeof(T) }))
                .ToElementIds().Select(id => (T)doc.GetElement(id)).ToList();
    }
}
