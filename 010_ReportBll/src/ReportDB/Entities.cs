using System;
using Report.Model;

namespace Report.Model.ReportDB
{
    /// <summary>
    /// 账户日报告（RDate 为 1900-01-01 的行是当天的实时数据）
    /// </summary>
    public class MAccountRpt
    {
        public long AccountID { get; set; }

        public DateTime RDate { get; set; }

        public DeviceType RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        /// <summary>
        /// 点击率乘以 CtrMultiples 后取整
        /// </summary>
        public long RCtr { get; set; }
    }

    public class MPlan
    {
    }

    public class MGroup
    {
    }

    public class MIdeaRpt
    {
    }

    public class MKeyword
    {
    }

    public class MQueryword
    {
    }

    public class MSingleQueryword
    {
    }

    public class MAccountRegion
    {
    }

    public class MCityReport
    {
    }

    public class MSublinkRpt
    {
    }

    public class MInvalidClick
    {
    }

    /// <summary>
    /// 已下载的报告日与设备
    /// </summary>
    public class MReportDay
    {
        public DateTime RDateTime { get; set; }

        public long RType { get; set; }
    }
}
