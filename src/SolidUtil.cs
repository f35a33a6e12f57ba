/*
 * Revit geometry helpers. They find an element's first non-empty solid, pick a solid's highest
 * planar face whose normal passes Util.IsVertical, and draw model lines from a face's edge loops
 * or from a straight location curve. The drawing methods need an outer transaction that is already
 * started. Each creation goes in its own SubTransaction, which is committed at once. BeamUtil
 * relies on GetElementSolid to reach a beam's faces.
 */
using Autodesk.Revit.DB;

namespace VELROLIO.Utils
{
    public class SolidUtil
    {
        /// <summary>
        /// Keeps the qualifying face whose Origin has the greatest Z. On a tie the first one found
        /// stays, and the result is null when no planar face qualifies.
        /// </summary>
        public static PlanarFace GetTopFace(Solid solid)
        {
            PlanarFace planarTop = null;
            FaceArray faces = solid.Faces;
            foreach (Face f in faces)
            {
                PlanarFace pf = f as PlanarFace;

                if (null != pf && Util.IsVertical(pf.FaceNormal))
                {
                    if (null == planarTop || planarTop.Origin.Z < pf.Origin.Z)
                    {
                        planarTop = pf;
                    }
                }
            }
            return planarTop;
        }

        /// <summary>
        /// 创建线
        /// 由底部的面的轮廓线创建
        /// </summary>
        public static void CreateModelLineFromFace(Document doc, PlanarFace face, Transaction tran)
        {
            if (tran.GetStatus() != TransactionStatus.Started)
            {
                return;
            }

            EdgeArrayArray edges = face.EdgeLoops;

            // Every edge of every loop, inner loops included, becomes one model curve. Each edge
            // gets a new SketchPlane on the face's plane and its own SubTransaction.
            foreach (EdgeArray edgeArray in edges)
            {
                foreach (Edge edge in edgeArray)
                {
                    Curve curve = edge.AsCurve();

                    //创建线用trans
                    using (SubTransaction subTrans = new SubTransaction(doc))
                    {
                        subTrans.Start();

                        // This cast needs a planar face surface; the sketch plane must contain the
                        // edge for the curve to be created on it.
                        Plane plane = face.GetSurface() as Plane;

                        SketchPlane sketchPlane = SketchPlane.Create(doc, plane);

                        doc.Create.NewModelCurve(curve, sketchPlane);
                        subTrans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// 由location线创建model line
        /// </summary>
        public static void CreateModelLineFromLocationCurve(Document doc, LocationCurve locationCurve, Transaction tran)
        {
            if (tran.GetStatus() != TransactionStatus.Started)
            {
                return;
            }

            // The location curve must be a Line. Its origin fixes the height of the horizontal
            // sketch plane that the line is drawn on.
            XYZ origin = (locationCurve.Curve as Line).Origin;

            using (SubTransaction subTrans = new SubTransaction(doc))
            {
                subTrans.Start();

                Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, origin);
                SketchPlane sketchPlane = SketchPlane.Create(doc, plane);

                Line line = locationCurve.Curve as Line;

                doc.Create.NewModelCurve(line, sketchPlane);
                subTrans.Commit();
            }
        }

        public static Solid GetElementSolid(Element element)
        {
            Options opt = new Options();
            // ComputeReferences makes the returned faces carry references usable by later Revit
            // calls.
            opt.ComputeReferences = true;
            GeometryElement geometryElement = element.get_Geometry(opt);

            Solid resultSolid = null;

            //几何实例内部存在实际的geometryobject
            foreach (GeometryObject geometryObject in geometryElement)
            {
                GeometryInstance geometryIns = geometryObject as GeometryInstance;
                if (geometryIns != null && resultSolid == null)
                {
                    GeometryElement instanceGeometry = geometryIns.GetInstanceGeometry();

                    foreach (GeometryObject geomInsObj in instanceGeometry)
                    {
                        Solid solid = geomInsObj as Solid;
                        if (solid != null && solid.Faces.Size > 0 && solid.Volume > 0.0)
                        {
                            resultSolid = solid;
                            // This break leaves only the inner loop. The outer loop keeps running,
                            // but every branch is guarded by resultSolid == null, so the first
                            // match is kept.
                            break;
                        }
                    }
                }

                if (resultSolid == null)
                {
                    Solid solid = geometryObject as Solid;
                    if (solid != null && solid.Faces.Size > 0 && solid.Volume > 0.0)
                    {
                        resultSolid = solid;
                        break;
                    }
                }
            }
            // Null when the element has no non-empty solid.
            return resultSolid;
        }
    }
}
