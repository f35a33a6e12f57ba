using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace VELROLIO.Utils.Example
{
    /// <summary>
    /// Plays Revit's part on the stand-in: lays out a small model, then runs the library on it.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Document doc = new Document();
            UIDocument uiDoc = new UIDocument(doc);

            // A beam whose location line runs 1 ft past each end of its 10 ft solid.
            FamilyInstance beam = doc.AddElement(new FamilyInstance
            {
                Category = BuiltInCategory.OST_StructuralFraming,
                Location = new LocationCurve { Curve = Line.CreateBound(new XYZ(-1, 0.5, 0.5), new XYZ(11, 0.5, 0.5)) }
            });
            // This is a 1 ft square in the plane x = 0. Swept 10 ft along X, it fills x 0 to 10
            // and y and z 0 to 1, so the location line at y = z = 0.5 runs down its centre and 1
            // ft past each end face.
            List<XYZ> section = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(0, 1, 0), new XYZ(0, 1, 1), new XYZ(0, 0, 1) };
            beam.Geometry.Add(Solid.CreatePrism(section, new XYZ(10, 0, 0)));

            // The project base point, 10 mm by 20 mm off the origin.
            doc.AddElement(new BasePoint
            {
                Category = BuiltInCategory.OST_ProjectBasePoint,
                Position = ZFun.MMToFeet(new XYZ(10, 20, 0))
            });

            Transaction tran = new Transaction(doc, "VELROLIO example");
            tran.Start();

            // A 20 ft by 15 ft floor on a level; Revit makes its sketch lines with it.
            XYZ[] corners = { new XYZ(0, 0, 3), new XYZ(20, 0, 3), new XYZ(20, 15, 3), new XYZ(0, 15, 3) };
            CurveArray profile = new CurveArray();
            for (int i = 0; i < corners.Length; i++)
                profile.Append(Line.CreateBound(corners[i], corners[(i + 1) % corners.Length]));
            Level level = doc.AddElement(new Level());
            FloorType floorType = doc.AddElement(new FloorType { Thickness = 0.5 });
            Floor floor = doc.Create.NewFloor(profile, floorType, level, true);

            BeamUtil.RecreateBeams(new List<FamilyInstance> { beam }, tran);
            Curve beamLine = ((LocationCurve)beam.Location).Curve;
            Console.WriteLine($"Beam line redrawn: {beamLine.GetEndPoint(0)} to {beamLine.GetEndPoint(1)}");

            Console.WriteLine($"Floor {floor.Id} sketch lines: {string.Join(", ", FloorUtil.GetFloorBoundary(uiDoc, floor).Select(l => l.Id))}");
            FloorUtil.ReCreateFloor(doc, new List<Floor> { floor }, tran);
            // The rebuilt floor is found as the first element in the floor category, not through
            // the old floor's id.
            ElementId rebuiltId = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Floors).FirstElement().Id;
            Floor rebuilt = (Floor)doc.GetElement(rebuiltId);
            string outline = string.Join(" ", FloorUtil.GetFloorBoundaryPolygons(rebuilt).Select(c => c.GetEndPoint(0)));
            Console.WriteLine($"Floor {floor.Id} rebuilt as {rebuilt.Id}, structural: {rebuilt.Structural}, outline: {outline}");

            XYZ basePoint = PointUtil.GetBasePoint(uiDoc);
            Console.WriteLine($"Base point (mm): {ZFun.FeetToMM(basePoint)}");
            // The point is held in feet, like the base point, and both are turned back to
            // millimetres only for printing.
            XYZ point = ZFun.MMToFeet(new XYZ(1234, 5678, 0));
            Console.WriteLine($"{ZFun.FeetToMM(point)} mm on a 25 mm grid about the base point: {ZFun.FeetToMM(ZFun.Round(point, 25, basePoint))}");
            tran.Commit();

            string file = Path.Combine(Path.GetTempPath(), "VELROLIO-example", "config.ini");
            INIUtil ini = new INIUtil(file);
            ini.SetValue("Round", "Grid", "25");
            Console.WriteLine($"{file}: [Round] Grid = {ini.GetValue("Round", "Grid")}");
        }
    }
}
