// Stand-in for the ad platform's API client: the request models of the object services
// (plans, groups, keywords, creatives, sublinks, mobile sublinks and phones).

using System.Collections.Generic;
using Pro.QH360API.Common;

namespace Pro.QH360API.Model.Request.CampaignRequest
{
    /// <summary>
    /// 添加计划
    /// </summary>
    public class AddType
    {
        public string name { get; set; }

        public string status { get; set; }

        public double budget { get; set; }

        public double mobilePriceRate { get; set; }

        public string searchIntention { get; set; }

        public string startDate { get; set; }

        public string endDate { get; set; }

        public string region { get; set; }

        public int device { get; set; }

        public List<APICommon.ScheduleType> schedule { get; set; }

        public APICommon.NegativeWordsType negativeWords { get; set; }
    }

    /// <summary>
    /// 更新计划：只带改动的字段
    /// </summary>
    public class UpdateType
    {
        public long id { get; set; }

        public string name { get; set; }

        public string status { get; set; }

        public double? budget { get; set; }

        public double? mobilePriceRate { get; set; }

        public string searchIntention { get; set; }

        public string startDate { get; set; }

        public string endDate { get; set; }

        public string region { get; set; }

        public int? device { get; set; }

        public List<APICommon.ScheduleType> schedule { get; set; }

        public APICommon.NegativeWordsType negativeWords { get; set; }

        public int? isPrecise { get; set; }
    }
}

namespace Pro.QH360API.Model.Request.GroupRequest
{
    public class AddType
    {
        public long campaignId { get; set; }

        public string name { get; set; }

        public string status { get; set; }

        public double price { get; set; }

        public APICommon.NegativeWordsType negativeWords { get; set; }
    }

    public class UpdateType
    {
        public long id { get; set; }

        public string name { get; set; }

        public string status { get; set; }

        public double? price { get; set; }

        public APICommon.NegativeWordsType negativeWords { get; set; }
    }
}

namespace Pro.QH360API.Model.Request.KeywordRequest
{
    public class AddItemType
    {
        public long groupId { get; set; }

        public string word { get; set; }

        public string status { get; set; }

        public string matchType { get; set; }

        public double price { get; set; }

        public string url { get; set; }

        public string mobileUrl { get; set; }
    }

    public class UpdateItemType
    {
        public long id { get; set; }

        public string status { get; set; }

        public string matchType { get; set; }

        public double? price { get; set; }

        public string url { get; set; }

        public string mobileUrl { get; set; }
    }

    public class UpdateStatusType
    {
        public long id { get; set; }

        public string status { get; set; }
    }
}

namespace Pro.QH360API.Model.Request.CreativeRequest
{
    public class AddItemType
    {
        public long groupId { get; set; }

        public string status { get; set; }

        public string title { get; set; }

        public string description1 { get; set; }

        public string description2 { get; set; }

        public string descSecondLine { get; set; }

        public string destinationUrl { get; set; }

        public string displayUrl { get; set; }

        public string mobileDestinationUrl { get; set; }

        public string mobileDisplayUrl { get; set; }

        public int attribute { get; set; }
    }

    public class UpdateItemType
    {
        public long id { get; set; }

        public string status { get; set; }

        public string title { get; set; }

        public string description1 { get; set; }

        public string description2 { get; set; }

        public string descSecondLine { get; set; }

        public string destinationUrl { get; set; }

        public string displayUrl { get; set; }

        public string mobileDestinationUrl { get; set; }

        public string mobileDisplayUrl { get; set; }

        public int? attribute { get; set; }
    }

    public class UpdateStatusType
    {
        public long id { get; set; }

        public string status { get; set; }
    }
}

namespace Pro.QH360API.Model.Request.SublinkRequest
{
    public class AddSublinkItemType
    {
        public long groupId { get; set; }

        public string status { get; set; }

        public string text { get; set; }

        public string link { get; set; }
    }

    public class UpdateSublinkItemType
    {
        public long id { get; set; }

        public string status { get; set; }

        public string text { get; set; }

        public string link { get; set; }
    }

    public class UpdateSublinkStatusItemType
    {
        public long id { get; set; }

        public string status { get; set; }
    }
}

namespace Pro.QH360API.Model.Request.MobileRequest
{
    public class AddSublinkItemType
    {
        public long groupId { get; set; }

        public string status { get; set; }

        public string text { get; set; }

        public string link { get; set; }
    }

    public class UpdateSublinkItemType
    {
        public long id { get; set; }

        public string status { get; set; }

        public string text { get; set; }

        public string link { get; set; }
    }

    public class AddPhoneItemType
    {
        public long groupId { get; set; }

        public string status { get; set; }

        public string phone { get; set; }
    }

    public class UpdatePhoneItemType
    {
        public long id { get; set; }

        public string status { get; set; }

        public string phone { get; set; }
    }

    public class UpdateSublinkStatusItemType
    {
        public long id { get; set; }

        public string status { get; set; }
    }

    public class UpdatePhoneStatusItemType
    {
        public long id { get; set; }

        public string status { get; set; }
    }
}
