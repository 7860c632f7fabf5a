using System.Collections.Generic;

namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 导入窗口的选择：文件、选中的列与导入选项
    /// </summary>
    public class ImportSelectResult
    {
        public string CsvPath { get; set; }

        /// <summary>
        /// 选中导入的列（文件表头）
        /// </summary>
        public Dictionary<string, string> CsvColumns { get; set; } = new Dictionary<string, string>();

        public ImportSetting Setting { get; set; } = new ImportSetting();

        /// <summary>
        /// 从其他本地账户导入推广计划时选中的源账户与计划
        /// </summary>
        public ImportPlanSelect PlanSelect { get; set; }
    }
}
