using System.Collections.Generic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.Report;

namespace Editor.Domain.Common.Export
{
    /// <summary>
    /// 导出选项：导出文件、列的范围（账户结构/基本结构/全部）、是否带ID、是否带下级、报表过滤
    /// </summary>
    public class ExportSelectModel
    {
        /// <summary>
        /// 导出文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 导出列的范围
        /// </summary>
        public EExportSelectType ExportType { get; set; }

        /// <summary>
        /// 是否导出ID列
        /// </summary>
        public bool NeedID { get; set; }

        /// <summary>
        /// 是否导出下级
        /// </summary>
        public bool NeedChild { get; set; }

        /// <summary>
        /// 报表过滤（是否带报表数据、日期、设备）
        /// </summary>
        public GridReportFilter ReportFilter { get; set; } = new GridReportFilter();

        /// <summary>
        /// 整个账户导出：选中的推广计划UUID
        /// </summary>
        public List<long> SelectUuids { get; set; }

        /// <summary>
        /// 整个账户导出：导出的数据类型（计划、组在前，下级类型随后）
        /// </summary>
        public List<EDataType> DataTypes { get; set; }
    }
}
