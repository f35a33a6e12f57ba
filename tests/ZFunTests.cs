/*
 * Tests the ZFun geometry, selection and unit helpers and the SelFilter combination filter. Every
 * test gets a new class instance, so each starts with its own document holding a project base
 * point, a structural framing instance and a floor, and an empty selection. The selection tests
 * seed the shared UIDocument with clicks or selected ids before calling the helpers. Results in
 * feet are turned into millimetre strings through MM for readable comparison.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace VELROLIO.Utils.Tests
{
    public class ZFunTests
    {
        private readonly Document doc = new Document();
        private readonly UIDocument uiDoc;
        private readonly Element point, beam, floor;

        public ZFunTests()
        {
            uiDoc = new UIDocument(doc);
            point = doc.AddElement(new BasePoint { Category = BuiltInCategory.OST_ProjectBasePoint });
            beam = doc.AddElement(new FamilyInstance { Category = BuiltInCategory.OST_StructuralFraming });
            floor = doc.AddElement(new Floor { Category = BuiltInCategory.OST_Floors });
        }

        /// <summary>
        /// Converts a feet vector to millimetres and formats it, so an expected move reads as, say,
        /// "(0, -2, 0)".
        /// </summary>
        private static string MM(XYZ feet) => ZFun.FeetToMM(feet).ToString();

        [Fact]
        public void AlignOffElement_TurnsANearlyAxialLineOntoItsAxisAboutItsMiddle()
        {
            // The first two ends lie 0.0005 off the X and Y axes, so those lines must snap onto
            // BasisX and BasisY; the diagonal end is far off both axes and must keep its
            // direction.
            foreach (XYZ end in new[] { new XYZ(10, 0.0005, 0), new XYZ(-0.0005, 10, 0), new XYZ(10, 10, 0) })
            {
                Line line = Line.CreateBound(XYZ.Zero, end);
                Element element = doc.AddElement(new FamilyInstance { Location = new LocationCurve { Curve = line } });
                ZFun.AlignOffElement(element, line);
                Curve turned = ((LocationCurve)element.Location).Curve;
                XYZ direction = (turned.GetEndPoint(1) - turned.GetEndPoint(0)).Normalize();
                XYZ expected = end.Y < 1 ? XYZ.BasisX : end.X < 1 ? XYZ.BasisY : line.Direction;
                Assert.True(direction.IsAlmostEqualTo(expected), direction.ToString());
                // An unchanged sum of end points means the midpoint stayed put, so the line was
                // turned about its middle.
                Assert.True((turned.GetEndPoint(0) + turned.GetEndPoint(1)).IsAlmostEqualTo(line.GetEndPoint(0) + line.GetEndPoint(1)));
            }
        }

        [Fact]
        public void CheckFix_GivesTheMoveAcrossTheLineOntoTheGrid()
        {
            // The start is (3, 12, 0) mm: along X the fix moves y from 12 to 10, and along Y it
            // moves x from 3 to 5, which matches a 5 mm grid.
            XYZ start = ZFun.MMToFeet(new XYZ(3, 12, 0));
            var alongX = ZFun.CheckFix(Line.CreateBound(start, start + XYZ.BasisX));
            var alongY = ZFun.CheckFix(Line.CreateBound(start, start + XYZ.BasisY));
            // A start at (5, 10, 0) mm is already on that grid, so no fix is flagged.
            var onGrid = ZFun.CheckFix(Line.CreateBound(ZFun.MMToFeet(new XYZ(5, 10, 0)), XYZ.BasisX));

            Assert.True(alongX.flag);
            Assert.Equal("(0, -2, 0)", MM(alongX.fixXYZ));
            Assert.True(alongY.flag);
            Assert.Equal("(2, 0, 0)", MM(alongY.fixXYZ));
            Assert.False(onGrid.flag);
        }

        [Fact]
        public void GetSelectionIds_FiltersTheSelectionByClassOrCategory()
        {
            Assert.Empty(ZFun.GetSelectionIds(uiDoc));
            Assert.Empty(ZFun.GetSelectionIds(uiDoc, typeof(Floor)));
            Assert.Empty(ZFun.GetSelectionIds(uiDoc, BuiltInCategory.OST_Floors));

            uiDoc.Selection.SetElementIds(new List<ElementId> { point.Id, beam.Id, floor.Id });
            Assert.Equal(3, ZFun.GetSelectionIds(uiDoc).Count);
            Assert.Equal(new[] { beam.Id }, ZFun.GetSelectionIds(uiDoc, typeof(FamilyInstance)));
            // The category overload matches either category and keeps selection order, skipping
            // the framing instance.
            Assert.Equal(new[] { point.Id, floor.Id }, ZFun.GetSelectionIds(uiDoc, BuiltInCategory.OST_ProjectBasePoint, BuiltInCategory.OST_Floors));
        }

        [Fact]
        public void Picks_GiveOnlyTheElementsThatTheFilterAllows()
        {
            // As the asserts show, every pick below sees all three clicks again. A single pick
            // returns the first allowed click, and a multiple pick returns every allowed click in
            // click order.
            uiDoc.Selection.Clicks.AddRange(new[] { point, beam, floor });

            // What SelectionExamples does after the licence gate.
            uiDoc.Selection.SetElementIds(ZFun.PickElementIds(uiDoc, typeof(FamilyInstance), typeof(Floor)));
            // The selection now holds only the framing instance and the floor.
            Assert.Equal(new[] { beam.Id, floor.Id }, ZFun.GetSelectionIds(uiDoc));

            Assert.Equal(floor.Id, ZFun.PickelementId(uiDoc, typeof(Floor)));
            Assert.Equal(beam.Id, ZFun.PickelementId(uiDoc, BuiltInCategory.OST_StructuralFraming));
            Assert.Equal(new[] { point.Id, floor.Id }, ZFun.PickElementIds(uiDoc, BuiltInCategory.OST_ProjectBasePoint, BuiltInCategory.OST_Floors));
            Assert.Equal(point.Id, ZFun.PickElementId(uiDoc));
            Assert.Equal(3, ZFun.PickElementIds(uiDoc).Count);
        }

        [Fact]
        public void SelFilter_WithExecuteAllNeedsEveryRule()
        {
            ILogicalCombinationFilter filter = SelFilter.GetElementFilter(new List<Type> { typeof(FamilyInstance), typeof(Floor) });
            // By default a rule for any listed type is enough, so the floor passes.
            Assert.True(filter.AllowElement(floor));
            filter.ExecuteAll = true;
            // With ExecuteAll the floor must also be a FamilyInstance, so it fails.
            Assert.False(filter.AllowElement(floor));
        }

        [Fact]
        public void Round_SnapsToTheGridAboutTheBasePoint()
        {
            // Values go to the nearest multiple of 5: 12.4 to 10 and 13 to 15.
            Assert.Equal(10, ZFun.Round(12.4, 5));
            Assert.Equal(15, ZFun.Round(13, 5));
            // Grid lines are counted from the base point at x = 1 mm, so 12 goes to 11, 13 to 15
            // and z = 2 to 0.
            Assert.Equal("(11, 15, 0)", MM(ZFun.Round(ZFun.MMToFeet(new XYZ(12, 13, 2)), 5, ZFun.MMToFeet(new XYZ(1, 0, 0)))));
            // Given no grid, the Line overload moves 12 mm to 10 and 98 mm to 100.
            Line line = ZFun.Round(Line.CreateBound(ZFun.MMToFeet(new XYZ(12, 0, 0)), ZFun.MMToFeet(new XYZ(98, 0, 0))));
            Assert.Equal("(10, 0, 0)", MM(line.GetEndPoint(0)));
            Assert.Equal("(100, 0, 0)", MM(line.GetEndPoint(1)));
        }

        [Fact]
        public void UnitConversion_UsesMillimetresPerFoot()
        {
            // One foot is 304.8 mm, and the check uses a tolerance of 12 decimal places.
            Assert.Equal(1, ZFun.MMToFeet(304.8), 12);
            Assert.Equal(609.6, ZFun.FeetToMM(2), 12);
            Assert.Equal("(304.8, 609.6, 0)", ZFun.FeetToMM(new XYZ(1, 2, 0)).ToString());
            Assert.Equal("(1, 2, 0)", ZFun.MMToFeet(new XYZ(304.8, 609.6, 0)).ToString());
        }

        [Fact]
        public void RotateDirection_TurnsInTheNamedPlaneOnly()
        {
            // With no plane named, the rotation is in XY; "ZX" is not one of the handled names, so
            // the very same vector object comes back.
            Assert.True(ZFun.RotateDirection(XYZ.BasisX, 90).IsAlmostEqualTo(XYZ.BasisY));
            Assert.True(ZFun.RotateDirection(XYZ.BasisX, 90, "XZ").IsAlmostEqualTo(XYZ.BasisZ));
            Assert.True(ZFun.RotateDirection(XYZ.BasisY, 90, "YZ").IsAlmostEqualTo(XYZ.BasisZ));
            XYZ other = new XYZ(1, 2, 3);
            Assert.Same(other, ZFun.RotateDirection(other, 90, "ZX"));
        }
    }
}
