/*
 * Tolerance checks for doubles and vectors, with 1e-9 as the default bound.
 */
using System;
using Autodesk.Revit.DB;

namespace VELROLIO.Utils
{
    public class Util
    {
        private const double _eps = 1.0e-9;

        public static bool IsZero(double a, double tolerance = _eps)
        {
            return Math.Abs(a) < tolerance;
        }

        /// <summary>
        /// 向量是否竖直
        /// </summary>
        public static bool IsVertical(XYZ v)
        {
            // Z is not checked, so (0, 0, -2) counts as vertical, and so does the zero vector.
            return IsZero(v.X) && IsZero(v.Y);
        }
    }
}
