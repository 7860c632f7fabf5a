// Stand-in for the ad platform's API client: the report service's request models. Every request
// carries the date range (yyyy-MM-dd; "Now" requests mean today), the device type (pc/computer,
// mobile/wap/phone or all, any case), the page (from 1) and, for some reports, a level.

namespace Pro.QH360API.Model.Request.ReportRequest
{
    /// <summary>
    /// 报告请求的公共字段
    /// </summary>
    public class ReportRequestBase
    {
        public string startDate { get; set; }

        public string endDate { get; set; }

        public string type { get; set; }

        public int page { get; set; }

        public string level { get; set; }
    }

    public class AccountDailyType : ReportRequestBase
    {
    }

    public class CampaignType : ReportRequestBase
    {
    }

    public class CampaignCountType : ReportRequestBase
    {
    }

    public class CampaignNowType : ReportRequestBase
    {
    }

    public class CampaignNowCountType : ReportRequestBase
    {
    }

    public class GroupType : ReportRequestBase
    {
    }

    public class GroupCountType : ReportRequestBase
    {
    }

    public class GroupNowType : ReportRequestBase
    {
    }

    public class GroupNowCountType : ReportRequestBase
    {
    }

    public class CreativeType : ReportRequestBase
    {
    }

    public class CreativeCountType : ReportRequestBase
    {
    }

    public class CreativeNowType : ReportRequestBase
    {
    }

    public class CreativeNowCountType : ReportRequestBase
    {
    }

    public class KeywordType : ReportRequestBase
    {
    }

    public class KeywordCountType : ReportRequestBase
    {
    }

    public class KeywordNowType : ReportRequestBase
    {
    }

    public class KeywordNowCountType : ReportRequestBase
    {
    }

    public class QuerywordType : ReportRequestBase
    {
    }

    public class QuerywordCountType : ReportRequestBase
    {
    }

    public class RegionType : ReportRequestBase
    {
    }

    public class RegionCountType : ReportRequestBase
    {
    }

    public class RegionNowType : ReportRequestBase
    {
    }

    public class RegionNowCountType : ReportRequestBase
    {
    }

    public class CityType : ReportRequestBase
    {
    }

    public class CityCountType : ReportRequestBase
    {
    }

    public class CityNowType : ReportRequestBase
    {
    }

    public class CityNowCountType : ReportRequestBase
    {
    }

    public class SublinkType : ReportRequestBase
    {
    }

    public class SublinkCountType : ReportRequestBase
    {
    }

    public class SublinkNowType : ReportRequestBase
    {
    }

    public class SublinkNowCountType : ReportRequestBase
    {
    }

    public class InvalidClickType : ReportRequestBase
    {
    }

    public class InvalidClickCountType : ReportRequestBase
    {
    }

    public class InvalidClickNowType : ReportRequestBase
    {
    }

    public class InvalidClickNowCountType : ReportRequestBase
    {
    }
}
