using System;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 报告下载记录（表 JW_LogRpt 的一行）：某日的报告已下载
    /// </summary>
    public class MLogRpt
    {
        public DateTime ReportDate { get; set; }
        public int Status { get; set; }
    }
}
