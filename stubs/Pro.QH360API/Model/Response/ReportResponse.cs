// Stand-in for the ad platform's API client: the report service's response models.

using System;
using System.Collections.Generic;

namespace Pro.QH360API.Model.Response.ReportResponse
{
    /// <summary>
    /// 报告页数
    /// </summary>
    public class ReportCountType
    {
        public int totalPage { get; set; }

        public int totalNumber { get; set; }
    }

    /// <summary>
    /// 报告行的公共字段
    /// </summary>
    public class ReportItemBase
    {
        public DateTime date { get; set; }

        public long views { get; set; }

        public long clicks { get; set; }

        public double totalCost { get; set; }
    }

    public class AccountDailyItem : ReportItemBase
    {
        public string type { get; set; }
    }

    public class AccountDailyType
    {
        public List<AccountDailyItem> dailyList { get; set; }
    }

    public class CampaignItem : ReportItemBase
    {
        public long campaignId { get; set; }

        public string campaignName { get; set; }
    }

    public class CampaignType
    {
        public List<CampaignItem> campaignList { get; set; }
    }

    public class GroupItem : CampaignItem
    {
        public long groupId { get; set; }

        public string groupName { get; set; }
    }

    public class GroupType
    {
        public List<GroupItem> groupList { get; set; }
    }

    public class CreativeItem : GroupItem
    {
        public long creativeId { get; set; }

        public string title { get; set; }
    }

    public class CreativeType
    {
        public List<CreativeItem> creativeList { get; set; }
    }

    public class KeywordItem : GroupItem
    {
        public long keywordId { get; set; }

        public string keyword { get; set; }

        public double avgPosition { get; set; }

        public double mavgPosition { get; set; }
    }

    public class KeywordType
    {
        public List<KeywordItem> keywordList { get; set; }
    }

    public class QuerywordItem : GroupItem
    {
        public long creativeId { get; set; }

        public string creativeName { get; set; }

        public string keyword { get; set; }

        public string queryword { get; set; }

        public string triggerType { get; set; }
    }

    public class QuerywordType
    {
        public List<QuerywordItem> querywordList { get; set; }
    }

    public class RegionItem : GroupItem
    {
        public long regionId { get; set; }

        public string regionName { get; set; }

        public string type { get; set; }
    }

    public class RegionType
    {
        public List<RegionItem> regionList { get; set; }
    }

    public class CityItem : GroupItem
    {
        public long cityId { get; set; }

        public string cityName { get; set; }

        public string provinceName { get; set; }
    }

    public class CityType
    {
        public List<CityItem> cityList { get; set; }
    }

    public class CityNowType
    {
        public List<CityItem> cityNowList { get; set; }
    }

    public class SublinkItem : GroupItem
    {
        public long sublinkId { get; set; }

        public string text { get; set; }
    }

    public class SublinkType
    {
        public List<SublinkItem> sublinkList { get; set; }
    }

    public class InvalidClickItem : GroupItem
    {
        public long invalidClicks { get; set; }

        public double invalidCost { get; set; }
    }

    public class InvalidClickType
    {
        public List<InvalidClickItem> invalidClickList { get; set; }
    }
}
