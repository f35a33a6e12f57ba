using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace VELROLIO.Utils
{
    /// <summary>
    /// 实现逻辑过滤规则
    /// </summary>
    public interface ILogicalCombinationFilter : ISelectionFilter
    {
        #region Member Properties

        /// <summary>
        /// Executes all of the contained rules.
        /// </summary>
        bool ExecuteAll
        {
            get; set;
        }

        #endregion
    }
}
