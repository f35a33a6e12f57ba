/*
 * Collects text-box values from nested WPF panels and provides Revit helpers for picking elements,
 * turning an element square to the axes, snapping points and lines to a millimetre grid,
 * converting between feet and millimetres, and rotating direction vectors in a coordinate plane.
 * GetTextBox and MergeTextBox recurse through the panel tree together. The Round overloads build
 * on each other: Round(Line) rounds both ends with Round(XYZ), which converts to millimetres,
 * snaps each axis with Round(double) and converts back. CheckFix uses the same rounding to measure
 * how far a line's start lies off the grid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using TextBox = System.Windows.Controls.TextBox;
using Grid = System.Windows.Controls.Grid;

namespace VELROLIO.Utils
{
    public class ZFun
    {
        /// <summary>
        /// 搜集子窗口里面的文本框内容
        /// </summary>
        /// <param name="uiControls">父窗口子元素</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetTextBox(UIElementCollection uiControls)
        {
            // Keys are the TextBox Name values; when two boxes share a name, the one visited
            // later, including one inside a nested panel, overwrites the earlier value.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            try
            {
                foreach (var item in uiControls)
                {
                    if (item is TextBox)
                    {
                        TextBox tb = item as TextBox;
                        string name = tb.Name;
                        string text = tb.Text;
                        dictionary[name] = text;
                    }
                    else if (item is Grid)
                    {
                        Grid gd = item as Grid;
                        MergeTextBox(dictionary, GetTextBox(gd.Children));
                    }
                    else if (item is Expander)
                    {
                        // Only StackPanel or Grid content inside an Expander is searched, and
                        // other content is skipped.
                        if ((item as Expander).Content is StackPanel)
                        {
                            StackPanel sp = (item as Expander).Content as StackPanel;
                            MergeTextBox(dictionary, GetTextBox(sp.Children));
                        }
                        else if ((item as Expander).Content is Grid)
                        {
                            Grid gd = (item as Expander).Content as Grid;
                            MergeTextBox(dictionary, GetTextBox(gd.Children));
                        }
                    }
                    else if (item is StackPanel)
                    {
                        MergeTextBox(dictionary, GetTextBox((item as StackPanel).Children));
                    }
                    else if (item is ScrollViewer)
                    {
                        // Only StackPanel content is handled here; other content makes stackPanel
                        // null, the Children access then throws, and the catch rethrows that
                        // exception unchanged.
                        StackPanel stackPanel = (item as ScrollViewer).Content as StackPanel;
                        MergeTextBox(dictionary, GetTextBox(stackPanel.Children));
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dictionary;
        }

        /// <summary>
        /// Copies every source entry into target through the indexer, so a duplicate key takes the
        /// source value instead of throwing as Add would.
        /// </summary>
        private static void MergeTextBox(Dictionary<string, string> target, Dictionary<string, string> source)
        {
            foreach (var pair in source)
            {
                target[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// 构件对齐函数
        /// </summary>
        /// <param name="elem">传入构件</param>
        /// <param name="line">传入线</param>
        public static void AlignOffElement(Element elem, Line line)
        {
            Document doc = elem.Document;
            // dirVec is the unit direction from start to end, and center is the midpoint that
            // becomes the pivot.
            XYZ dirVec = line.GetEndPoint(1).Subtract(line.GetEndPoint(0)).Normalize();
            XYZ center = line.GetEndPoint(0).Add(line.GetEndPoint(1)).Divide(2);
            double dotYNum = dirVec.DotProduct(XYZ.BasisY);
            double dotXNum = dirVec.DotProduct(XYZ.BasisX);
            double angle = 0;
            double tol = 0.0001;
            // Only lines already within the tolerance of the X axis (Y component near zero) or of
            // the Y axis are corrected. The direction is first flipped to point along +X, so
            // asin(-Y) is the small angle that removes the tilt: for dirVec (0.99999999, 0.00005,
            // 0) the angle is about -0.00005 radians.
            if (Math.Abs(dotYNum) < tol)
            {
                XYZ transfDir = (dirVec.X < 0) ? dirVec.Negate() : dirVec;
                angle = Math.Asin(-transfDir.Y);

            }
            // Applies the same correction to lines near the Y axis, flipping the direction to +Y
            // and using asin(X). A line with both components near zero, close to vertical, takes
            // this branch's angle. Lines far from either axis keep an angle of 0.
            if (Math.Abs(dotXNum) < tol)
            {
                XYZ transfDir = (dirVec.Y < 0) ? dirVec.Negate() : dirVec;
                angle = Math.Asin(transfDir.X);

            }
            // An angle of exactly zero means the line is already aligned or is not near an axis,
            // so the element is left untouched.
            if (angle.CompareTo(0) != 0)
            {
                // The rotation axis is a vertical line through the midpoint, so the element turns
                // in plan about the line's center.
                ElementTransformUtils.RotateElement(doc, elem.Id, Line.CreateBound(center, center.Add(XYZ.BasisZ)), angle);
            }
        }

        /// <summary>
        /// 检测钢筋方向及偏移量，优化选择对齐选项
        /// </summary>
        /// <param name="line">传入线性曲线</param>
        /// <param name="round">保留位数</param>
        /// <param name="basePoint">基础点</param>
        public static (bool flag, XYZ fixXYZ) CheckFix(Line line, Int16 round = 5, XYZ basePoint = null)
        {
            // offset is the move from the start point to its snapped position on a grid of round
            // millimetres measured from basePoint.
            XYZ offset = Round(line.GetEndPoint(0), round, basePoint) - line.GetEndPoint(0);
            // When Util.IsZero accepts the direction's Y component at tolerance 1e-9, only the Y
            // part of the offset is kept; otherwise only the X part is kept. For example, a start
            // at X = 302 mm with round 5 snaps to 300 mm, which gives a fix of -2 mm (in feet)
            // along BasisX.
            XYZ fixXYZ = Util.IsZero(line.Direction.Y, (1e-07) / 100) ? (offset.Y * XYZ.BasisY) : (offset.X * XYZ.BasisX);
            // flag is false when the kept component is almost zero, which means no shift is
            // needed.
            return (!fixXYZ.IsAlmostEqualTo(XYZ.Zero), fixXYZ);
        }

        /// <summary>
        /// 获取已选择对象
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <returns>返回选择ElementIds</returns>
        public static List<ElementId> GetSelectionIds(UIDocument uiDoc)
        {
            var elementIds = uiDoc.Selection.GetElementIds();
            return elementIds.ToList();
        }

        /// <summary>
        /// 获取已选择已选类型对象
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <returns>返回选择ElementIds</returns>
        public static List<ElementId> GetSelectionIds(UIDocument uiDoc, params Type[] types)
        {
            var elementIds = uiDoc.Selection.GetElementIds();
            // An empty selection returns at once, because the FilteredElementCollector constructor
            // rejects an empty id collection.
            if (elementIds.Count == 0) return elementIds.ToList();
            ElementMulticlassFilter multiclassFilter = new ElementMulticlassFilter(types.ToList());
            FilteredElementCollector collector = new FilteredElementCollector(uiDoc.Document, elementIds);
            return collector.WherePasses(multiclassFilter).ToElementIds().ToList();
        }

        /// <summary>
        /// 获取已选择对象
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <returns>返回已选ElementIds</returns>
        public static List<ElementId> GetSelectionIds(UIDocument uiDoc, params BuiltInCategory[] categories)
        {
            var elementIds = uiDoc.Selection.GetElementIds();
            // Uses the same early exit as the type overload, for the same reason.
            if (elementIds.Count == 0) return new List<ElementId>();
            ElementMulticategoryFilter multicategoryFilter = new ElementMulticategoryFilter(categories.ToList());
            FilteredElementCollector collector = new FilteredElementCollector(uiDoc.Document, elementIds);
            return collector.WherePasses(multicategoryFilter).ToElementIds().ToList();
        }

        /// <summary>
        /// 获取已选择元素对象
        /// </summary>
        /// <returns>返回已选ElementId</returns>
        public static ElementId PickElementId(UIDocument uiDoc)
        {
            // PickObject waits for the user to click an element; pressing Esc makes Revit throw
            // OperationCanceledException, which reaches the caller.
            return uiDoc.Selection.PickObject(ObjectType.Element, "请选择对象").ElementId;
        }

        /// <summary>
        /// 获取已选择类型构件对象
        /// </summary>
        /// <returns>返回已选ElementId</returns>
        public static ElementId PickelementId(UIDocument uiDoc, Type type)
        {
            return uiDoc.Selection.PickObject(ObjectType.Element, SelFilter.GetElementFilter(type), "请选择对象").ElementId;
        }

        /// <summary>
        /// 获取已选择类型构件对象
        /// </summary>
        /// <returns>返回已选ElementId</returns>
        public static ElementId PickelementId(UIDocument uiDoc, BuiltInCategory category)
        {
            ElementFilter classFilter = new ElementCategoryFilter(category);
            return uiDoc.Selection.PickObject(ObjectType.Element, SelFilter.GetElementFilter(classFilter), "请选择对象").ElementId;
        }

        /// <summary>
        /// 获取已选择元素对象
        /// </summary>
        /// <returns>返回已选ElementId</returns>
        public static List<ElementId> PickElementIds(UIDocument uiDoc)
        {
            return uiDoc.Selection.PickObjects(ObjectType.Element, "请选择对象").Select(x => x.ElementId).ToList();
        }

        /// <summary>
        /// 获取已选择元素对象
        /// </summary>
        /// <returns>返回已选ElementId</returns>
        public static List<ElementId> PickElementIds(UIDocument uiDoc, params Type[] types)
        {

            return uiDoc.Selection.PickObjects(ObjectType.Element, SelFilter.GetElementFilter(types.ToList()), "请选择对象").Select(x => x.ElementId).ToList();
        }

        /// <summary>
        /// 获取已选择类元素对象
        /// </summary>
        /// <returns>返回已选ElementId</returns>
        public static List<ElementId> PickElementIds(UIDocument uiDoc, params BuiltInCategory[] categories)
        {
            ElementFilter multicategoryFilter = new ElementMulticategoryFilter(categories.ToList());
            return uiDoc.Selection.PickObjects(ObjectType.Element, SelFilter.GetElementFilter(multicategoryFilter), "请选择对象").Select(x => x.ElementId).ToList();
        }


        /// <summary>
        /// 获取近似点位置
        /// </summary>
        /// <param name="num">数值</param>
        /// <param name="round">单位精度</param>
        /// <returns></returns>
        public static int Round(double num, Int16 round)
        {
            // Snaps to the nearest multiple of round. Math.Round uses banker's rounding at exact
            // halves: with round 5, 12.4 gives 2.48 and then 10, 12.5 gives 2.5 and then 10, and
            // 17.5 gives 3.5 and then 20. The result is an int, so Round(XYZ) snaps to whole
            // millimetres.
            return (int)System.Math.Round(num / round) * round;
        }

        /// <summary>
        /// 获取近似点位置
        /// </summary>
        /// <param name="inXYZ">转换后坐标</param>
        /// <param name="basePoint">基础点</param>
        /// <param name="round">单位精度</param>
        /// <returns></returns>
        public static XYZ Round(XYZ inXYZ, Int16 round = 5, XYZ basePoint = null)
        {
            // Rounding is done relative to basePoint, so the grid lines up with that point instead
            // of the origin; a null base means the origin.
            if (basePoint == null) basePoint = XYZ.Zero;
            // Snapping is done in millimetres: a coordinate 1 foot from the base is 304.8 mm,
            // which becomes 305 mm with round 5 before it is converted back to feet.
            var offsetMM = FeetToMM(inXYZ.Subtract(basePoint));
            var roundedMM = new XYZ(Round(offsetMM.X, round), Round(offsetMM.Y, round), Round(offsetMM.Z, round));
            return MMToFeet(roundedMM) + basePoint;
        }

        /// <summary>
        /// 获取近似点位置
        /// </summary>
        /// <param name="line">转换后坐标</param>
        /// <param name="basePoint">基础点</param>
        /// <param name="round">单位精度</param>
        /// <returns></returns>
        public static Line Round(Line line, Int16 round = 5, XYZ basePoint = null)
        {
            XYZ start = line.GetEndPoint(0);
            XYZ end = line.GetEndPoint(1);
            // Each end snaps on its own; if both ends land on the same grid point,
            // Line.CreateBound throws because the line would be too short.
            return Line.CreateBound(Round(start, round, basePoint), Round(end, round, basePoint));
        }

        /// <summary>
        /// 毫米转英尺
        /// </summary>
        /// <param name="point">毫米点</param>
        public static XYZ MMToFeet(XYZ point)
        {
            return new XYZ(MMToFeet(point.X), MMToFeet(point.Y), MMToFeet(point.Z));
        }

        /// <summary>
        /// 毫米转英尺
        /// </summary>
        /// <param name="mmNum">毫米</param>
        public static double MMToFeet(double mmNum)
        {
            // 1 foot equals 304.8 mm, so 304.8 mm converts to 1.0 here and FeetToMM does the
            // reverse.
            return UnitUtils.Convert(mmNum, DisplayUnitType.DUT_MILLIMETERS, DisplayUnitType.DUT_DECIMAL_FEET);
        }

        /// <summary>
        /// 英尺转毫米
        /// </summary>
        /// <param name="point">英尺点</param>
        public static XYZ FeetToMM(XYZ point)
        {
            return new XYZ(FeetToMM(point.X), FeetToMM(point.Y), FeetToMM(point.Z));
        }

        /// <summary>
        /// 英尺转毫米
        /// </summary>
        /// <param name="feetNum">英尺</param>
        public static double FeetToMM(double feetNum)
        {
            return UnitUtils.Convert(feetNum, DisplayUnitType.DUT_DECIMAL_FEET, DisplayUnitType.DUT_MILLIMETERS);
        }

        public static XYZ RotateDirection(XYZ direction, double rotate, string face = "XY")
        {
            // The angle arrives in degrees and is converted to radians for Math.Sin and Math.Cos.
            rotate = rotate * Math.PI / 180;
            double x;
            double y;
            double z;
            switch (face)
            {
                // Each case applies the standard 2D rotation to the two coordinates of the named
                // plane and leaves the third unchanged; rotating (1, 0, 0) by 90 in "XY" gives
                // about (0, 1, 0).
                case "XY":
                    x = direction.X * Math.Cos(rotate) - direction.Y * Math.Sin(rotate);
                    y = direction.X * Math.Sin(rotate) + direction.Y * Math.Cos(rotate);
                    z = direction.Z;
                    break;
                // In "XZ" a positive angle turns X toward Z, so rotating (1, 0, 0) by 90 gives
                // about (0, 0, 1).
                case "XZ":
                    x = direction.X * Math.Cos(rotate) - direction.Z * Math.Sin(rotate);
                    z = direction.X * Math.Sin(rotate) + direction.Z * Math.Cos(rotate);
                    y = direction.Y;
                    break;
                case "YZ":
                    y = direction.Y * Math.Cos(rotate) - direction.Z * Math.Sin(rotate);
                    z = direction.Y * Math.Sin(rotate) + direction.Z * Math.Cos(rotate);
                    x = direction.X;
                    break;
                // Any face other than "XY", "XZ" or "YZ" returns the input direction unrotated.
                default:
                    return direction;
            }
            return new XYZ(x, y, z);
        }

    }
}
