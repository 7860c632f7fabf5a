using System.Collections.Generic;
using System.Linq;

namespace Report.MainReport.Model.Export
{
    /// <summary>
    /// 导出列：键与标题（报告界面的列标题不在代码里，标题即列的键）
    /// </summary>
    public class ExportColumnSource
    {
        /// <summary>
        /// 账户对比报告的列
        /// </summary>
        public static readonly Dictionary<string, ExportColumnItem> CompareAccountsColumn = ExportColumnConfig.CompareAccountRpt.ToDictionary(k => k, k => new ExportColumnItem() { Column = k, Title = k });
    }
}
