// Stand-in for Revit's API, not Autodesk's code: the geometry that VELROLIO.Utils calls
// (points, lines, planar faces, solids), written from its callers with real vector arithmetic.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public XYZ Add(XYZ other) => new XYZ(X + other.X, Y + other.Y, Z + other.Z);
        public XYZ Subtract(XYZ other) => new XYZ(X - other.X, Y - other.Y, Z - other.Z);
        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new XYZ(X / value, Y / value, Z / value);
        public XYZ Negate() => Multiply(-1);
        public double DotProduct(XYZ other) => X * other.X + Y * other.Y + Z * other.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() => Divide(GetLength());
        public bool IsAlmostEqualTo(XYZ other) => Subtract(other).GetLength() < 1e-9;

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator *(double value, XYZ a) => a.Multiply(value);

        public override string ToString() => $"({X:0.###}, {Y:0.###}, {Z:0.###})";
    }

    public abstract class GeometryObject { }

    public class GeometryElement : List<GeometryObject> { }

    /// <summary>An instance's geometry, here already placed in the model.</summary>
    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement geometry;
        public GeometryInstance(GeometryElement geometry) { this.geometry = geometry; }
        public GeometryElement GetInstanceGeometry() => geometry;
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
    }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
    }

    public class Line : Curve
    {
        private readonly XYZ start, end;
        private Line(XYZ start, XYZ end) { this.start = start; this.end = end; }

        /// <summary>
        /// Any two points are accepted here, even equal ones; Revit throws when the line would be
        /// shorter than its short-curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ start, XYZ end) => new Line(start, end);
        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;
        public XYZ Origin => start;
        public XYZ Direction => (end - start).Normalize();
    }

    public class CurveLoop : List<Curve>
    {
        public bool IsCounterclockwise(XYZ normal) => PlanarFace.Newell(this.Select(c => c.GetEndPoint(0)).ToList()).DotProduct(normal) > 0;
    }

    public class CurveArray : List<Curve>
    {
        public int Size => Count;
        public void Append(Curve curve) => Add(curve);
    }

    public abstract class Surface { }

    public class Plane : Surface
    {
        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane { Normal = normal, Origin = origin };
    }

    public class Edge
    {
        private readonly Curve curve;
        public Edge(Curve curve) { this.curve = curve; }
        public Curve AsCurve() => curve;
    }

    public class EdgeArray : List<Edge> { }
    public class EdgeArrayArray : List<EdgeArray> { }

    public enum SetComparisonResult { Disjoint, Overlap }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; set; }
    }

    public class IntersectionResultArray : List<IntersectionResult>
    {
        public int Size => Count;
    }

    public abstract class Face : GeometryObject
    {
        public abstract IList<CurveLoop> GetEdgesAsCurveLoops();

        /// <summary>Where the bounded curve's straight chord crosses the face.</summary>
        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);
    }

    public class FaceArray : List<Face>
    {
        public int Size => Count;
    }

    /// <summary>
    /// A flat face bounded by one polygon, with any holes in it; its normal follows the right-hand
    /// rule round the outer polygon, and the holes run the other way.
    /// </summary>
    public class PlanarFace : Face
    {
        private readonly List<List<XYZ>> loops;

        public PlanarFace(IList<XYZ> polygon, params IList<XYZ>[] holes)
        {
            FaceNormal = Newell(polygon).Normalize();
            loops = new[] { polygon }.Concat(holes).Select(l => l.ToList()).ToList();
            foreach (List<XYZ> hole in loops.Skip(1))
                if (Newell(hole).DotProduct(FaceNormal) > 0) hole.Reverse();
        }

        public XYZ FaceNormal { get; }
        public XYZ Origin => loops[0][0];
        internal double Area => loops.Sum(l => Newell(l).DotProduct(FaceNormal)) / 2;

        private IEnumerable<List<Line>> Lines =>
            loops.Select(points => points.Select((p, i) => Line.CreateBound(p, points[(i + 1) % points.Count])).ToList());

        public EdgeArrayArray EdgeLoops
        {
            get
            {
                EdgeArrayArray edgeLoops = new EdgeArrayArray();
                foreach (List<Line> lines in Lines)
                {
                    EdgeArray loop = new EdgeArray();
                    loop.AddRange(lines.Select(l => new Edge(l)));
                    edgeLoops.Add(loop);
                }
                return edgeLoops;
            }
        }

        public override IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            List<CurveLoop> curveLoops = new List<CurveLoop>();
            foreach (List<Line> lines in Lines)
            {
                CurveLoop loop = new CurveLoop();
                loop.AddRange(lines);
                curveLoops.Add(loop);
            }
            return curveLoops;
        }

        public Surface GetSurface() => Plane.CreateByNormalAndOrigin(FaceNormal, Origin);

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            XYZ p = curve.GetEndPoint(0), d = curve.GetEndPoint(1) - p;
            double along = FaceNormal.DotProduct(d);
            // A line lying in the face's plane gives Disjoint here, whereas Revit reports such a
            // curve as Subset.
            if (Math.Abs(along) < 1e-12) return SetComparisonResult.Disjoint;
            double t = FaceNormal.DotProduct(Origin - p) / along;
            XYZ hit = p + t * d;
            if (t < -1e-9 || t > 1 + 1e-9 || !Contains(hit)) return SetComparisonResult.Disjoint;
            results.Add(new IntersectionResult { XYZPoint = hit });
            return SetComparisonResult.Overlap;
        }

        // Ray casting over all loops in the coordinate plane onto which the face projects largest.
        private bool Contains(XYZ q)
        {
            double[] n = { Math.Abs(FaceNormal.X), Math.Abs(FaceNormal.Y), Math.Abs(FaceNormal.Z) };
            int drop = Array.IndexOf(n, n.Max());
            Func<XYZ, double> u = v => drop == 0 ? v.Y : v.X, w = v => drop == 2 ? v.Y : v.Z;
            bool inside = false;
            foreach (List<XYZ> points in loops)
                for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
                {
                    XYZ a = points[i], b = points[j];
                    if ((w(a) > w(q)) != (w(b) > w(q)) && u(q) < (u(b) - u(a)) * (w(q) - w(a)) / (w(b) - w(a)) + u(a))
                        inside = !inside;
                }
            return inside;
        }

        internal static XYZ Newell(IList<XYZ> ring) =>
            ring.Select((p, i) => p.CrossProduct(ring[(i + 1) % ring.Count])).Aggregate(XYZ.Zero, (s, c) => s + c);
    }

    /// <summary>The side of a round cylinder, such as a fillet, whose axis runs from the origin along the axis vector.</summary>
    public class CylindricalFace : Face
    {
        private readonly XYZ origin, axis;
        private readonly double radius;

        public CylindricalFace(XYZ origin, XYZ axis, double radius) { this.origin = origin; this.axis = axis; this.radius = radius; }

        public override IList<CurveLoop> GetEdgesAsCurveLoops() => throw new NotSupportedException("The stand-in has no arcs for a cylinder's edges.");

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            XYZ k = axis.Normalize(), p = curve.GetEndPoint(0), d = curve.GetEndPoint(1) - p;
            XYZ w = (p - origin) - k.DotProduct(p - origin) * k, v = d - k.DotProduct(d) * k;
            double a = v.DotProduct(v), b = 2 * w.DotProduct(v), disc = b * b - 4 * a * (w.DotProduct(w) - radius * radius);
            if (a < 1e-12 || disc < 0) return SetComparisonResult.Disjoint;
            foreach (double t in new[] { (-b - Math.Sqrt(disc)) / (2 * a), (-b + Math.Sqrt(disc)) / (2 * a) }.Distinct())
            {
                XYZ hit = p + t * d;
                double height = k.DotProduct(hit - origin);
                if (t >= -1e-9 && t <= 1 + 1e-9 && height >= -1e-9 && height <= axis.GetLength() + 1e-9)
                    results.Add(new IntersectionResult { XYZPoint = hit });
            }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }
    }

    public class Solid : GeometryObject
    {
        public Solid(IEnumerable<Face> faces)
        {
            Faces = new FaceArray();
            Faces.AddRange(faces);
        }

        public FaceArray Faces { get; }

        /// <summary>Divergence theorem over the outward planar faces.</summary>
        public double Volume => Faces.OfType<PlanarFace>().Sum(f => f.Origin.DotProduct(f.FaceNormal) * f.Area) / 3;

        /// <summary>For laying out a model: the polygon, less any holes, swept along the extrusion vector.</summary>
        public static Solid CreatePrism(IList<XYZ> outline, XYZ extrusion, params IList<XYZ>[] holes)
        {
            List<XYZ> ring = outline.ToList();
            if (PlanarFace.Newell(ring).DotProduct(extrusion) < 0) ring.Reverse();
            List<Face> faces = new List<Face>
            {
                new PlanarFace(Enumerable.Reverse(ring).ToList(), holes),
                new PlanarFace(ring.Select(p => p + extrusion).ToList(), holes.Select(h => h.Select(p => p + extrusion).ToList()).ToArray())
            };
            // Round the outline the sides face out; round a hole, run the other way, they face into it.
            foreach (List<XYZ> loop in new[] { ring }.Concat(holes.Select(h => PlanarFace.Newell(h).DotProduct(extrusion) > 0 ? Enumerable.Reverse(h).ToList() : h.ToList())))
                for (int i = 0; i < loop.Count; i++)
                {
                    XYZ a = loop[i], b = loop[(i + 1) % loop.Count];
                    faces.Add(new PlanarFace(new List<XYZ> { a, b, b + extrusion, a + extrusion }));
                }
            return new Solid(faces);
        }
    }
}
