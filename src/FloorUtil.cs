using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace VELROLIO.Utils
{
    public class FloorUtil
    {
        /// <summary>
        /// Does nothing unless tran has been started. Each floor is deleted and rebuilt,
        /// non-structural, from its top-face outline with the same type and level, and its
        /// openings are cut again.
        /// </summary>
        public static void ReCreateFloor(Document doc, List<Floor> floors, Transaction tran)
        {
            // 确保事务处于活动状态
            if (tran.GetStatus() != TransactionStatus.Started)
                return;

            // 遍历所有楼板
            foreach (Floor floor in floors)
            {
                // 获取楼板的边界线框
                CurveArray profile = GetFloorBoundaryPolygons(floor);

                // 获取楼板的洞口
                // The openings are the top face's inner loops, which run clockwise.
                List<CurveLoop> openings = SolidUtil.GetTopFace(SolidUtil.GetElementSolid(floor)).GetEdgesAsCurveLoops()
                    .Where(l => !l.IsCounterclockwise(XYZ.BasisZ)).ToList();

                // 获取楼板的类型
                FloorType floorType = floor.FloorType;

                // 获取楼板的标高
                Level level = (Level)doc.GetElement(floor.LevelId);

                // 删除原始楼板
                doc.Delete(floor.Id);

                // Profile, openings, type and level are read before the delete, because the
                // deleted floor can no longer be read.
                Floor newFloor = doc.Create.NewFloor(profile, floorType, level, false);

                // 重建洞口
                foreach (CurveLoop opening in openings)
                {
                    CurveArray openingProfile = new CurveArray();
                    foreach (Curve curve in opening)
                    {
                        openingProfile.Append(curve);
                    }
                    doc.Create.NewOpening(newFloor, openingProfile, false);
                }
            }            
        }

        public static CurveArray GetFloorBoundaryPolygons(Floor floor)
        {
            List<Face> faces = new List<Face>();

            // 创建一个 Options 对象
            Options options = new Options();
            // 获取楼板的几何对象
            GeometryElement floorGeometryElement = floor.get_Geometry(options);
            foreach (GeometryObject geometryObject in floorGeometryElement)
            {
                // 检查几何对象是否为 Solid 类型
                if (geometryObject is Solid solid )
                {
                    // 获取实体的顶面
                    PlanarFace face = SolidUtil.GetTopFace(solid);
                    faces.Add(face);
                }
            }
            // 获取楼板顶面的boundary的线
            CurveArray loops = new CurveArray();
            // Only the first solid's top face is used, and only its outer loop, which runs
            // counterclockwise; the openings are left out.
            foreach (CurveLoop curveLoop in faces.FirstOrDefault().GetEdgesAsCurveLoops().Where(l => l.IsCounterclockwise(XYZ.BasisZ)))
            {
                foreach (Curve curve in curveLoop)
                {
                    loops.Append(curve);
                }
            }
            return loops;
        }

        public static List<ModelLine> GetFloorBoundary(UIDocument uiDoc,Floor floor)
        {
            Document doc=uiDoc.Document;
            // 开始事务
            SubTransaction subTransaction = new SubTransaction(doc);
            // The sub-transaction needs an open enclosing transaction. The rollback restores the
            // floor and keeps only the ids that Delete reported.
            subTransaction.Start();

            // 预览删除操作
            ICollection<ElementId> result = doc.Delete(floor.Id);

            // 回滚事务
            subTransaction.RollBack();

            // Because the delete was rolled back, these elements still exist and can be fetched.
            List<ModelLine> lines= new List<ModelLine>();
            // 收集受影响的模型线
            foreach (ElementId id in result)
            {
                Element element = doc.GetElement(id);
                if (element is ModelLine)
                {
                    lines.Add(element as ModelLine);
                }
            }
            return lines;
        }
    }
}
