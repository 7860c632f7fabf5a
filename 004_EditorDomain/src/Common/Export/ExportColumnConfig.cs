using System.Collections.Generic;

namespace Editor.Domain.Common.Export
{
    /// <summary>
    /// 导出列的配置：各对象在账户结构(Small)/基本结构(Basic)/全部结构(All)/批量编辑(Batch)下导出的列。
    /// 列键是表的列名（导出按它查询并交给 ExportHelper.*_GetText 取文本），报表列键是 *_GetText 的统计列
    /// </summary>
    public static class ExportColumnConfig
    {
        #region 列键
        public const string _ID = "ID";
        public const string _BindDataType = "BindDataType";
        public const string _ReportDateRange = "ReportDateRange";
        public const string _group_id = "UUID";
        public const string _idea_group_uuid = "GroupUUID";
        public const string _plan_name = "PName";
        public const string _r_ctr = "RCtr";
        public const string _r_impression = "RImpression";
        public const string _r_click = "RClick";
        public const string _r_cpc = "RCpc";
        public const string _r_cost = "RCost";
        public const string _r_avg_position = "RAvgPosition";
        public const string _r_mobile_avg_position = "RMobileAvgPosition";
        #endregion

        #region 计划
        public static readonly List<string> Plan_Small = new List<string>() { "Name" };
        public static readonly List<string> Plan_Basic = new List<string>() { "Name", "Pause", "Budget", "PriceRatio", "Regions", "Schedule", "Negative", "ExactNegative" };
        public static readonly List<string> Plan_All = new List<string>() { "Name", "OnlineStatus", "Pause", "Budget", "PriceRatio", "Regions", "Schedule", "Negative", "ExactNegative", "StartDate", "EndDate", "DeviceType" };
        #endregion

        #region 单元
        public static readonly List<string> Group_Small = new List<string>() { "Name" };
        public static readonly List<string> Group_Basic = new List<string>() { "Name", "Pause", "Price", "Negative", "ExactNegative" };
        public static readonly List<string> Group_All = new List<string>() { "Name", "OnlineStatus", "Pause", "Price", "Negative", "ExactNegative" };
        public static readonly List<string> Group_Batch = new List<string>() { "Name", "Price" };
        #endregion

        #region 关键词
        public static readonly List<string> Keyword_Small = new List<string>() { "Word" };
        public static readonly List<string> Keyword_Basic = new List<string>() { "Word", "Pause", "Price", "MatchType", "VisitUrl", "MobileVisitUrl" };
        public static readonly List<string> Keyword_All = new List<string>() { "Word", "OnlineStatus", "Pause", "Price", "MatchType", "VisitUrl", "MobileVisitUrl" };
        public static readonly List<string> Keyword_Batch = new List<string>() { "Word", "Price", "MatchType", "VisitUrl", "MobileVisitUrl" };
        #endregion

        #region 创意
        public static readonly List<string> Idea_Small = new List<string>() { "Title" };
        public static readonly List<string> Idea_Basic = new List<string>() { "Title", "VisitUrl", "ShowUrl", "MobileVisitUrl", "MobileShowUrl", "Pause" };
        public static readonly List<string> Idea_All = new List<string>() { "Title", "VisitUrl", "ShowUrl", "MobileVisitUrl", "MobileShowUrl", "OnlineStatus", "Pause" };
        public static readonly List<string> Idea_Batch = new List<string>() { "Title", "VisitUrl", "ShowUrl", "MobileVisitUrl", "MobileShowUrl" };
        #endregion

        #region 报表
        public static readonly List<string> Report_Basic = new List<string>() { "TotalExpense", "TotalClick", "TotalImpression" };
        public static readonly List<string> Report_Full = new List<string>() { "TotalExpense", "TotalClick", "TotalImpression", "TotalCPC", "TotalCTR" };
        #endregion
    }
}
