/*
 * Tests the beam, floor, solid, base point and failure helpers against in-memory Revit documents.
 * Each test builds a fresh Document and adds elements with hand-made geometry from the statically
 * imported Model helpers (Box, Rectangle, Outline, NewFloor). Where a helper must write, the test
 * passes it a transaction from Started. The test then inspects the document's elements or the
 * returned geometry. Geometry is mostly compared through Points strings rather than object
 * equality, so two separately built loops with the same coordinates count as equal.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using static VELROLIO.Utils.Tests.Model;

namespace VELROLIO.Utils.Tests
{
    public class RevitHelpersTests
    {
        /// <summary>
        /// Builds a beam whose location line runs from x = -1 to x = 11 at y = z = 0.5, past both
        /// ends of the Box(10, 1, 1) solid, so the recreate helpers have something to trim. Any
        /// extra faces are appended to that same solid, not added as a second solid.
        /// </summary>
        private static FamilyInstance Beam(Document doc, params Face[] curvedFaces)
        {
            FamilyInstance beam = doc.AddElement(new FamilyInstance
            {
                Location = new LocationCurve { Curve = Line.CreateBound(new XYZ(-1, 0.5, 0.5), new XYZ(11, 0.5, 0.5)) }
            });
            Solid solid = Box(10, 1, 1);
            solid.Faces.AddRange(curvedFaces);
            beam.Geometry.Add(solid);
            return beam;
        }

        [Fact]
        public void RecreateBeams_SetsTheLineWhereItMeetsTheSolid()
        {
            Document doc = new Document();
            // The second beam gets a thin cylindrical face along X inside the box; the asserts
            // below require both beams to end up with the same trimmed line, so that face must not
            // move the ends.
            FamilyInstance beam = Beam(doc), filleted = Beam(doc, new CylindricalFace(new XYZ(0, 0.1, 0.1), new XYZ(10, 0, 0), 0.05));
            BeamUtil.RecreateBeams(new List<FamilyInstance> { beam, filleted }, Started(doc));
            // The two end points are compared as sorted strings, so the check passes whichever way
            // round the new line runs; the expected ends at x = 0 and x = 10 are where the
            // overlong line enters and leaves the box.
            foreach (Curve line in new[] { beam, filleted }.Select(b => ((LocationCurve)b.Location).Curve))
                Assert.Equal(new[] { "(0, 0.5, 0.5)", "(10, 0.5, 0.5)" }, new[] { line.GetEndPoint(0).ToString(), line.GetEndPoint(1).ToString() }.OrderBy(s => s));
        }

        [Fact]
        public void Helpers_DoNothingUnlessTheTransactionIsStarted()
        {
            Document doc = new Document();
            FamilyInstance beam = Beam(doc);
            Floor floor = NewFloor(doc);
            Curve line = ((LocationCurve)beam.Location).Curve;
            Transaction idle = new Transaction(doc, "idle");
            // The element count is taken before any helper runs so the final assert can show that
            // nothing was added or deleted.
            int count = new FilteredElementCollector(doc).ToElementIds().Count;

            // The transaction is built but never started; each helper below must then leave the
            // beam's curve object, the floor element and the element count exactly as they were.
            BeamUtil.ReCreateBeam(beam, idle);
            BeamUtil.RecreateBeams(new List<FamilyInstance> { beam }, idle);
            FloorUtil.ReCreateFloor(doc, new List<Floor> { floor }, idle);
            SolidUtil.CreateModelLineFromFace(doc, SolidUtil.GetTopFace(Box(1, 1, 1)), idle);
            SolidUtil.CreateModelLineFromLocationCurve(doc, (LocationCurve)beam.Location, idle);

            Assert.Same(line, ((LocationCurve)beam.Location).Curve);
            Assert.Same(floor, doc.GetElement(floor.Id));
            Assert.Equal(count, new FilteredElementCollector(doc).ToElementIds().Count);
        }

        [Fact]
        public void ReCreateFloor_ReplacesTheFloorWithANonStructuralOneOfTheSameOutline()
        {
            Document doc = new Document();
            Transaction tran = Started(doc);
            Floor floor = NewFloor(doc);
            // The outline is captured before recreation because the original floor is deleted and
            // can no longer be read afterwards.
            string outline = Points(FloorUtil.GetFloorBoundaryPolygons(floor));

            FloorUtil.ReCreateFloor(doc, new List<Floor> { floor }, tran);

            Assert.Null(doc.GetElement(floor.Id));
            Floor rebuilt = Assert.Single(All<Floor>(doc));
            Assert.Same(floor.FloorType, rebuilt.FloorType);
            Assert.Equal(floor.LevelId, rebuilt.LevelId);
            Assert.False(rebuilt.Structural);
            Assert.Equal(outline, Points(FloorUtil.GetFloorBoundaryPolygons(rebuilt)));
            // Four model lines are expected, one per edge of the rectangular outline, and they
            // remain in the document after the floor is rebuilt.
            Assert.Equal(4, All<ModelLine>(doc).Count);

            Document holedDoc = new Document();
            Transaction holedTran = Started(holedDoc);
            Floor holed = NewFloor(holedDoc);
            // The opening is a 2 by 2 rectangle shifted by (2, 2, 0), so it lies inside the floor
            // and gives the top face a second, inner loop.
            holedDoc.Create.NewOpening(holed, Outline(Rectangle(2, 2, 3).Select(p => p + new XYZ(2, 2, 0)).ToList()), false);
            string loops = TopLoops(holed);
            FloorUtil.ReCreateFloor(holedDoc, new List<Floor> { holed }, holedTran);
            Assert.Equal(loops, TopLoops(Assert.Single(All<Floor>(holedDoc))));
            // TopLoops joins loops with " | ", so two pieces after the split mean the outer
            // boundary and the hole both survived recreation.
            Assert.Equal(2, loops.Split('|').Length);
        }

        /// <summary>
        /// Gives every edge loop of the floor's top face as point strings, outer and inner alike,
        /// so holes take part in the comparison.
        /// </summary>
        private static string TopLoops(Floor floor) =>
            string.Join(" | ", SolidUtil.GetTopFace(SolidUtil.GetElementSolid(floor)).GetEdgesAsCurveLoops().Select(Points));

        [Fact]
        public void GetFloorBoundaryPolygons_GivesTheTopFaceCurves()
        {
            Document doc = new Document();
            Floor floor = doc.AddElement(new Floor());
            // The prism's profile is the rectangle at height 3, swept by (0, 0, -0.5); the
            // expected boundary is that same rectangle, so the curves must come from the upper
            // face.
            floor.Geometry.Add(Solid.CreatePrism(Rectangle(8, 6, 3), new XYZ(0, 0, -0.5)));
            Assert.Equal(Points(Outline(Rectangle(8, 6, 3))), Points(FloorUtil.GetFloorBoundaryPolygons(floor)));
        }

        [Fact]
        public void GetFloorBoundary_GivesTheSketchLinesAndKeepsThem()
        {
            Document doc = new Document();
            // The started transaction is not passed on, because GetFloorBoundary only takes the
            // UIDocument and the floor.
            Started(doc);
            Floor floor = NewFloor(doc);
            List<ModelLine> lines = FloorUtil.GetFloorBoundary(new UIDocument(doc), floor);
            // The returned lines must be exactly the model lines now in the document, in the same
            // order, and the floor itself must still be there.
            Assert.Equal(All<ModelLine>(doc).Select(l => l.Id), lines.Select(l => l.Id));
            Assert.Equal(4, lines.Count);
            Assert.Same(floor, doc.GetElement(floor.Id));
        }

        [Fact]
        public void GetBasePoint_GivesThePositionOfTheProjectBasePoint()
        {
            Document doc = new Document();
            // A base point in another category is added first, so the helper has to choose by the
            // project base point category and not just take the first BasePoint.
            doc.AddElement(new BasePoint { Category = BuiltInCategory.OST_StructuralFraming, Position = XYZ.Zero });
            XYZ position = new XYZ(1, 2, 3);
            doc.AddElement(new BasePoint { Category = BuiltInCategory.OST_ProjectBasePoint, Position = position });
            Assert.Same(position, PointUtil.GetBasePoint(new UIDocument(doc)));
        }

        [Fact]
        public void GetTopFace_TakesTheHighestFaceWithAVerticalNormal()
        {
            PlanarFace top = new PlanarFace(Rectangle(1, 1, 2));
            // The bottom face lies at z = 0, the top at z = 2 and the sloped face reaches z = 5;
            // the sloped face is the highest but its normal is not vertical, so it must be passed
            // over.
            PlanarFace sloped = new PlanarFace(new List<XYZ> { new XYZ(0, 0, 5), new XYZ(1, 0, 4), new XYZ(0, 1, 4) });
            Assert.Same(top, SolidUtil.GetTopFace(new Solid(new Face[] { new PlanarFace(Rectangle(1, 1, 0)), sloped, top })));
        }

        [Fact]
        public void CreateModelLineFromFace_MakesOneLinePerEdge()
        {
            Document doc = new Document();
            PlanarFace face = SolidUtil.GetTopFace(Box(2, 1, 1));
            SolidUtil.CreateModelLineFromFace(doc, face, Started(doc));
            List<ModelLine> lines = All<ModelLine>(doc);
            // The new lines must trace the face's first edge loop, and every line's sketch plane
            // must share the face's normal.
            Assert.Equal(Points(face.GetEdgesAsCurveLoops()[0]), Points(lines.Select(l => l.GeometryCurve)));
            Assert.All(lines, l => Assert.Equal(face.FaceNormal.ToString(), l.SketchPlane.Plane.Normal.ToString()));
        }

        [Fact]
        public void CreateModelLineFromLocationCurve_DrawsOnAHorizontalPlaneThroughTheLine()
        {
            Document doc = new Document();
            Line line = Line.CreateBound(new XYZ(1, 2, 3), new XYZ(5, 4, 3));
            SolidUtil.CreateModelLineFromLocationCurve(doc, new LocationCurve { Curve = line }, Started(doc));
            ModelLine model = Assert.Single(All<ModelLine>(doc));
            Assert.Same(line, model.GeometryCurve);
            // The line lies at z = 3, and its sketch plane must have a +Z normal and use the
            // line's own Origin object as the plane origin.
            Assert.Equal("(0, 0, 1)", model.SketchPlane.Plane.Normal.ToString());
            Assert.Same(line.Origin, model.SketchPlane.Plane.Origin);
        }

        [Fact]
        public void GetElementSolid_TakesTheFirstRealSolidOrNull()
        {
            Document doc = new Document();
            // The empty solid has no faces, so it must be skipped in favour of the next solid.
            Solid empty = new Solid(new Face[0]), first = Box(1, 1, 1), second = Box(2, 2, 2);
            Element plain = doc.AddElement(new FamilyInstance { Geometry = new GeometryElement { empty, first, second } });
            Element nested = doc.AddElement(new FamilyInstance
            {
                Geometry = new GeometryElement { new GeometryInstance(new GeometryElement { empty, first }), new GeometryInstance(new GeometryElement { second }) }
            });
            // The only solid with faces here has just one planar face, and the helper gives null
            // for it, so a bare face does not count as a solid.
            Element flat = doc.AddElement(new FamilyInstance { Geometry = new GeometryElement { empty, new Solid(new[] { new PlanarFace(Rectangle(1, 1, 0)) }) } });

            Assert.Same(first, SolidUtil.GetElementSolid(plain));
            // Inside nested geometry instances the search goes in order and still stops at the
            // first solid with volume, ignoring the later instance.
            Assert.Same(first, SolidUtil.GetElementSolid(nested));
            Assert.Null(SolidUtil.GetElementSolid(flat));
        }

        [Fact]
        public void PreprocessFailures_DeletesWarningsUpToTheFirstErrorAndRollsBack()
        {
            FailureMessageAccessor warning = new FailureMessageAccessor(FailureSeverity.Warning, "w1");
            FailureMessageAccessor error = new FailureMessageAccessor(FailureSeverity.Error, "e1");
            FailureMessageAccessor later = new FailureMessageAccessor(FailureSeverity.Warning, "w2");
            FailuresAccessor failures = new FailuresAccessor(new[] { warning, error, later });
            FailureHandler handler = new FailureHandler();

            // The warning that comes before the error is deleted, while the error and the later
            // warning stay; the result asks for a rollback and keeps the error text.
            Assert.Equal(FailureProcessingResult.ProceedWithRollBack, handler.PreprocessFailures(failures));
            Assert.True(handler.HasError);
            Assert.Equal("e1", handler.FailureMessage);
            Assert.Equal(new[] { error, later }, failures.GetFailureMessages());

            FailuresAccessor warningsOnly = new FailuresAccessor(new[] { warning });
            FailureHandler quiet = new FailureHandler();
            // With warnings only, every message is deleted and processing continues without an
            // error.
            Assert.Equal(FailureProcessingResult.Continue, quiet.PreprocessFailures(warningsOnly));
            Assert.False(quiet.HasError);
            Assert.Empty(warningsOnly.GetFailureMessages());
        }
    }
}
