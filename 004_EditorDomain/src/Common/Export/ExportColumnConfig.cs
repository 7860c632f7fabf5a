using System.Collections.Generic;
using System.Linq;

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
        public const string _group_name = "GName";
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
        public static readonly List<string> Group_Batch = new List<string>() { "Name", "Price", "Pause" };
        #endregion

        #region 关键词
        public static readonly List<string> Keyword_Small = new List<string>() { "Word" };
        public static readonly List<string> Keyword_Basic = new List<string>() { "Word", "Pause", "Price", "MatchType", "VisitUrl", "MobileVisitUrl" };
        public static readonly List<string> Keyword_All = new List<string>() { "Word", "OnlineStatus", "Pause", "Price", "MatchType", "VisitUrl", "MobileVisitUrl" };
        public static readonly List<string> Keyword_Batch = new List<string>() { "Word", "MatchType", "Price", "VisitUrl", "MobileVisitUrl", "Pause" };
        #endregion

        #region 创意
        public static readonly List<string> Idea_Small = new List<string>() { "Title" };
        public static readonly List<string> Idea_Basic = new List<string>() { "Title", "VisitUrl", "ShowUrl", "MobileVisitUrl", "MobileShowUrl", "Pause" };
        public static readonly List<string> Idea_All = new List<string>() { "Title", "VisitUrl", "ShowUrl", "MobileVisitUrl", "MobileShowUrl", "OnlineStatus", "Pause" };
        public static readonly List<string> Idea_Batch = new List<string>() { "Title", "Desc1", "Desc2", "VisitUrl", "ShowUrl", "MobileVisitUrl", "MobileShowUrl", "Pause" };
        #endregion

        #region Windows
        public static readonly List<string> Windows_Small = new List<string>() { "Title1" };
        public static readonly List<string> Windows_Basic = new List<string>() { "Pause", "Title1", "Description1", "Url1", "Image1", "Title2", "Description2", "Url2", "Image2", "Title3", "Description3", "Url3", "Image3", "Title4", "Description4", "Url4", "Image4" };
        public static readonly List<string> Windows_All = new List<string>(new string[] { "OnlineStatus" }.Concat(Windows_Basic));
        #endregion

        #region Guides
        public static readonly List<string> Guides_Small = new List<string>() { "Title1" };
        public static readonly List<string> Guides_Basic = new List<string>() { "Pause", "Title1", "Text11", "Url11", "Text12", "Url12", "Text13", "Url13", "Text14", "Url14", "Text15", "Url15", "Text16", "Url16", "Text17", "Url17", "Text18", "Url18", "Text19", "Url19", "Text110", "Url110", "Title2", "Text21", "Url21", "Text22", "Url22", "Text23", "Url23", "Text24", "Url24", "Text25", "Url25", "Text26", "Url26", "Text27", "Url27", "Text28", "Url28", "Text29", "Url29", "Text210", "Url210", "Title3", "Text31", "Url31", "Text32", "Url32", "Text33", "Url33", "Text34", "Url34", "Text35", "Url35", "Text36", "Url36", "Text37", "Url37", "Text38", "Url38", "Text39", "Url39", "Text310", "Url310" };
        public static readonly List<string> Guides_All = new List<string>(new string[] { "OnlineStatus" }.Concat(Guides_Basic));
        #endregion

        #region Links
        public static readonly List<string> Links_Small = new List<string>() { "Dece1" };
        public static readonly List<string> Links_Basic = new List<string>() { "Pause", "Dece1", "Text1", "Url1", "Dece2", "Text2", "Url2", "Dece3", "Text3", "Url3", "Dece4", "Text4", "Url4", "Dece5", "Text5", "Url5", "Dece6", "Text6", "Url6", "Dece7", "Text7", "Url7", "Dece8", "Text8", "Url8", "Dece9", "Text9", "Url9", "Dece10", "Text10", "Url10" };
        public static readonly List<string> Links_All = new List<string>(new string[] { "OnlineStatus" }.Concat(Links_Basic));
        #endregion

        #region Lists
        public static readonly List<string> Lists_Small = new List<string>() { "Title1" };
        public static readonly List<string> Lists_Basic = new List<string>() { "Pause", "Title1", "Description1", "Text1", "Url1", "ClickTitle1", "Title2", "Description2", "Text2", "Url2", "ClickTitle2", "Title3", "Description3", "Text3", "Url3", "ClickTitle3", "Title4", "Description4", "Text4", "Url4", "ClickTitle4", "Title5", "Description5", "Text5", "Url5", "ClickTitle5", "Title6", "Description6", "Text6", "Url6", "ClickTitle6" };
        public static readonly List<string> Lists_All = new List<string>(new string[] { "OnlineStatus" }.Concat(Lists_Basic));
        #endregion

        #region PCShortSublinks
        public static readonly List<string> PCShortSublinks_Small = new List<string>() { "Text1" };
        public static readonly List<string> PCShortSublinks_Basic = new List<string>() { "Pause", "Text1", "Url1", "Text2", "Url2", "Text3", "Url3", "Text4", "Url4", "Text5", "Url5", "Text6", "Url6", "Text7", "Url7", "Text8", "Url8", "Text9", "Url9", "Text10", "Url10" };
        public static readonly List<string> PCShortSublinks_All = new List<string>(new string[] { "OnlineStatus" }.Concat(PCShortSublinks_Basic));
        #endregion

        #region MobileShortSublinks
        public static readonly List<string> MobileShortSublinks_Small = new List<string>() { "Text1" };
        public static readonly List<string> MobileShortSublinks_Basic = new List<string>() { "Pause", "Text1", "Url1", "Text2", "Url2", "Text3", "Url3", "Text4", "Url4", "Text5", "Url5", "Text6", "Url6", "Text7", "Url7", "Text8", "Url8", "Text9", "Url9", "Text10", "Url10" };
        public static readonly List<string> MobileShortSublinks_All = new List<string>(new string[] { "OnlineStatus" }.Concat(MobileShortSublinks_Basic));
        #endregion

        #region ShortGuides
        public static readonly List<string> ShortGuides_Small = new List<string>() { "Title1" };
        public static readonly List<string> ShortGuides_Basic = new List<string>() { "Pause", "Title1", "Text11", "Url11", "Text12", "Url12", "Text13", "Url13", "Text14", "Url14", "Title2", "Text21", "Url21", "Text22", "Url22", "Text23", "Url23", "Text24", "Url24", "Title3", "Text31", "Url31", "Text32", "Url32", "Text33", "Url33", "Text34", "Url34", "Title4", "Text41", "Url41", "Text42", "Url42", "Text43", "Url43", "Text44", "Url44" };
        public static readonly List<string> ShortGuides_All = new List<string>(new string[] { "OnlineStatus" }.Concat(ShortGuides_Basic));
        #endregion

        #region Phone
        public static readonly List<string> Phone_Small = new List<string>() { "Num" };
        public static readonly List<string> Phone_Basic = new List<string>() { "Num", "Pause" };
        public static readonly List<string> Phone_All = new List<string>(new string[] { "OnlineStatus" }.Concat(Phone_Basic));
        #endregion

        #region Sublink
        public static readonly List<string> Sublink_Small = new List<string>() { "Desc" };
        public static readonly List<string> Sublink_Basic = new List<string>() { "Desc", "DescUrl", "DeviceType", "Pause" };
        public static readonly List<string> Sublink_All = new List<string>(new string[] { "OnlineStatus" }.Concat(Sublink_Basic));
        #endregion

        #region 报表
        public const string Report_Date = "ReportDate";
        public static readonly List<string> Report_Basic = new List<string>() { "TotalExpense", "TotalClick", "TotalImpression" };
        public static readonly List<string> Report_Full = new List<string>() { "TotalExpense", "TotalClick", "TotalImpression", "TotalCPC", "TotalCTR" };
        #endregion
    }
}
