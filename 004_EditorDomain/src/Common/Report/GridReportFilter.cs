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
    }
}
