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
        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public DateTime RDate { get; set; }

        public long RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public long RCtr { get; set; }
    }

    public class MGroup
    {
        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public long GroupID { get; set; }

        public string GroupName { get; set; }

        public DateTime RDate { get; set; }

        public long RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public long RCtr { get; set; }
    }

    public class MIdeaRpt
    {
        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public long GroupID { get; set; }

        public string GroupName { get; set; }

        public long IdeaID { get; set; }

        public DateTime RDate { get; set; }

        public long RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public long RCtr { get; set; }
    }

    public class MKeyword
    {
        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public long GroupID { get; set; }

        public string GroupName { get; set; }

        public long KeywordID { get; set; }

        public string KeywordName { get; set; }

        public DateTime RDate { get; set; }

        public long RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public long RCtr { get; set; }

        public double RAvgPosition { get; set; }

        public double RmAvgPosition { get; set; }
    }

    public class MQueryword
    {
        public long ID { get; set; }

        public string ReportUuid { get; set; }

        public long AccountID { get; set; }

        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public long GroupID { get; set; }

        public string GroupName { get; set; }

        public long IdeaID { get; set; }

        public string IdeaName { get; set; }

        public string Keyword { get; set; }

        public string Queryword { get; set; }

        public string TriggerType { get; set; }

        public DateTime RStartDate { get; set; }

        public DateTime REndDate { get; set; }

        public long RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public long RCtr { get; set; }
    }

    public class MSingleQueryword
    {
        public long ID { get; set; }

        public string ReportUuid { get; set; }

        public long AccountID { get; set; }

        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public long GroupID { get; set; }

        public string GroupName { get; set; }

        public long IdeaID { get; set; }

        public string IdeaName { get; set; }

        public string Keyword { get; set; }

        public string Queryword { get; set; }

        public string TriggerType { get; set; }

        public DateTime RDate { get; set; }

        public long RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public long RCtr { get; set; }
    }

    public class MAccountRegion
    {
        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public long GroupID { get; set; }

        public string GroupName { get; set; }

        public long RegionID { get; set; }

        public string RegionName { get; set; }

        public DateTime RDate { get; set; }

        public long RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public long RCtr { get; set; }
    }

    public class MCityReport
    {
        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public long GroupID { get; set; }

        public string GroupName { get; set; }

        public long CityID { get; set; }

        public string CityName { get; set; }

        public string ProvinceName { get; set; }

        public DateTime RDate { get; set; }

        public long RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public long RCtr { get; set; }
    }

    public class MSublinkRpt
    {
        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public long GroupID { get; set; }

        public string GroupName { get; set; }

        public long SublinkID { get; set; }

        public string Description { get; set; }

        public DateTime RDate { get; set; }

        public long RType { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public long RCtr { get; set; }
    }

    public class MInvalidClick
    {
        public long PlanID { get; set; }

        public string PlanName { get; set; }

        public long GroupID { get; set; }

        public string GroupName { get; set; }

        public DateTime RDate { get; set; }

        public long RType { get; set; }

        public long Clicks { get; set; }

        public long InvalidClicks { get; set; }

        public double InvalidCost { get; set; }

        public long InvalidCtr { get; set; }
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
