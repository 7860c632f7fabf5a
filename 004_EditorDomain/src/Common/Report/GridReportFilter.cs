using System;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Report
{
    /// <summary>
    /// 表格视图的报表过滤：是否带报表数据、日期范围、设备
    /// </summary>
    public class GridReportFilter
    {
        /// <summary>
        /// 是否显示报表数据
        /// </summary>
        public bool IsShowReport { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 设备
        /// </summary>
        public EDeviceType DeviceType { get; set; }

        /// <summary>
        /// 日期范围文本（导出的“日期”列）：开始日期~结束日期
        /// </summary>
        public string GetDateRange()
        {
            return this.StartDate.ToString("yyyy-MM-dd") + "~" + this.EndDate.ToString("yyyy-MM-dd");
        }
    }
}
