/*
 * Shortens each beam's location line to where it meets the beam's own solid. The solid comes from
 * SolidUtil.GetElementSolid. Each face of that solid that the location curve crosses at exactly
 * one point adds that point. When exactly two such points are found, they become the new bound
 * line. Both methods return without change unless the given transaction has been started.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELROLIO.Utils
{
    public  class BeamUtil
    {
        /// <summary>
        /// 重绘梁的线
        /// </summary>
        public static void ReCreateBeam(FamilyInstance beam, Transaction tran)
        {
            if (tran.GetStatus() != TransactionStatus.Started)
            {
                return;
            }
            LocationCurve lc = beam.Location as LocationCurve;
            List<XYZ> resultXyz = new List<XYZ>();
            Solid solid = SolidUtil.GetElementSolid(beam);
            if (solid != null)
            {
                foreach (Face eachFace in solid.Faces)
                {
                    IntersectionResultArray resultArray;
                    // Overlap is the result that signals an intersection; any other result leaves
                    // resultArray unusable for this purpose.
                    SetComparisonResult result = eachFace.Intersect(lc.Curve, out resultArray);
                    if (result == SetComparisonResult.Overlap)
                    {
                        if (resultArray.Size == 1)
                        {
                            resultXyz.Add(resultArray[0].XYZPoint);
                        }
                    }
                }
            }
            // With no solid, one point, or three or more crossings, the location stays as it was.
            // The two points come in face-enumeration order, so the new line's direction may
            // differ from the old one.
            if (resultXyz.Count() == 2)
            {
                Line newLine = Line.CreateBound(resultXyz[0], resultXyz[1]);
                lc.Curve = newLine;
            }
        }

        public static void RecreateBeams(List<FamilyInstance> beams, Transaction tran)
        {
            if (tran.GetStatus() != TransactionStatus.Started)
            {
                return;
            }
            foreach (FamilyInstance eachBeam in beams)
            {
                ReCreateBeam(eachBeam, tran);
            }
        }
    }
}
