using System;

namespace Report.Model.ReportDB
{
    /// <summary>
    /// 账户日报告（RDate 为 1900-01-01 的行是当天的实时数据）
    /// </summary>
    public class MAccountRpt
    {
        public const string TableName = "AccountRpt";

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
        public const string TableName = "PlanRpt";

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
        public const string TableName = "GroupRpt";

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
        public const string TableName = "IdeaRpt";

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
        public const string TableName = "KeywordRpt";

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
        public const string TableName = "queryword";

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
        public const string TableName = "SingleQueryword";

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
        public const string TableName = "AccountRegion";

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
        public const string TableName = "CityReport";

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
        public const string TableName = "SublinkRpt";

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
        public const string TableName = "InvalidClick";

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
        public const string TableName = "ReportDay";

        public DateTime RDateTime { get; set; }

        public long RType { get; set; }
    }

    /// <summary>
    /// 凤舞（扩展创意）报告：没有下载它的代码，只有表名
    /// </summary>
    public class MFengwuRpt
    {
        public const string TableName = "FengwuRpt";
    }
}
