// Stand-in for the ad platform's API client: the report service, answering from the figures held in the
// local store. Keyword figures make the account, plan, group, keyword, search-word, region, city and
// invalid-click reports; creative and sublink figures make their own reports. Pages hold 500 rows. The search-word
// report sums the whole range (one row per keyword and search word); the others give a row per day.

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.ReportRequest;
using Pro.QH360API.Store;
using Res = Pro.QH360API.Model.Response.ReportResponse;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 报告服务
    /// </summary>
    public class ReportService : ServiceBase
    {
        /// <summary>
        /// 每页行数
        /// </summary>
        public const int PageSize = 500;

        public ReportService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        #region 报告行

        /// <summary>
        /// 带上级信息的报告数字
        /// </summary>
        private class Row
        {
            public FigureItem Figure;
            public long CampaignId;
            public string CampaignName;
            public long GroupId;
            public string GroupName;
            public string Keyword;
            public string Title;
        }

        private enum Source
        {
            Keyword,
            Creative,
            Sublink
        }

        /// <summary>
        /// 设备类型：pc、mobile 或 all
        /// </summary>
        private static string Device(string aType)
        {
            string tType = (aType ?? "").Trim().ToLowerInvariant();
            switch (tType)
            {
                case "pc":
                case "computer":
                    return "pc";
                case "mobile":
                case "wap":
                case "phone":
                    return "mobile";
                default:
                    return "all";
            }
        }

        /// <summary>
        /// 请求的日期：yyyy-MM-dd 或 yyyyMMdd，一律换成 yyyy-MM-dd
        /// </summary>
        private static string Day(string aDate)
        {
            DateTime tDate;
            return DateTime.TryParseExact(aDate ?? "", new[] { "yyyy-MM-dd", "yyyyMMdd" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out tDate)
                ? tDate.ToString("yyyy-MM-dd") : (aDate ?? "");
        }

        private static List<Row> Rows(AccountData aData, ReportRequestBase aRequest, bool aNow, Source aSource)
        {
            string tStart = aNow ? DateTime.Now.ToString("yyyy-MM-dd") : Day(aRequest.startDate);
            string tEnd = aNow ? tStart : (string.IsNullOrEmpty(aRequest.endDate) ? tStart : Day(aRequest.endDate));
            string tDevice = Device(aRequest.type);
            List<Row> tRows = new List<Row>();
            foreach (FigureItem tFigure in aData.figures)
            {
                if (string.CompareOrdinal(tFigure.date, tStart) < 0 || string.CompareOrdinal(tFigure.date, tEnd) > 0)
                {
                    continue;
                }
                if (tDevice != "all" && !string.Equals(Device(tFigure.device), tDevice))
                {
                    continue;
                }
                JObject tObject = null;
                Row tRow = new Row() { Figure = tFigure };
                if (aSource == Source.Keyword && tFigure.keywordId > 0)
                {
                    tObject = aData.Find("keyword", tFigure.keywordId);
                    tRow.Keyword = tObject == null ? null : (string)tObject["word"];
                }
                else if (aSource == Source.Creative && tFigure.creativeId > 0)
                {
                    tObject = aData.Find("creative", tFigure.creativeId);
                    tRow.Title = tObject == null ? null : (string)tObject["title"];
                }
                else if (aSource == Source.Sublink && tFigure.sublinkId > 0)
                {
                    tObject = aData.Find("sublink", tFigure.sublinkId) ?? aData.Find("mobileSublink", tFigure.sublinkId);
                    tRow.Title = tObject == null ? null : (string)tObject["text"];
                }
                else
                {
                    continue;
                }
                if (tObject != null)
                {
                    tRow.GroupId = (long?)tObject["groupId"] ?? 0;
                    tRow.CampaignId = (long?)tObject["campaignId"] ?? 0;
                    JObject tGroup = aData.Find("group", tRow.GroupId);
                    JObject tCampaign = aData.Find("campaign", tRow.CampaignId);
                    tRow.GroupName = tGroup == null ? null : (string)tGroup["name"];
                    tRow.CampaignName = tCampaign == null ? null : (string)tCampaign["name"];
                }
                tRows.Add(tRow);
            }
            return tRows;
        }

        /// <summary>
        /// 按键分组合计，排序后取请求的页；aCountOnly 时只算页数
        /// </summary>
        private APIResult Query<TItem>(ReportRequestBase aRequest, bool aNow, Source aSource, Func<Row, string> aKey, Func<List<Row>, TItem> aMake, out List<TItem> aItems, out Res.ReportCountType aCount, bool aPerDay = true) where TItem : Res.ReportItemBase
        {
            List<TItem> tItems = null;
            Res.ReportCountType tCount = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aRequest == null)
                {
                    AddFailure(tRes, 0, CodeParameter, "请求为空");
                    return false;
                }
                List<TItem> tAll = Rows(tData, aRequest, aNow, aSource)
                    .Where(r => aKey(r) != null)
                    .GroupBy(r => (aPerDay ? r.Figure.date : "") + "|" + aKey(r))
                    .OrderBy(g => g.Key, StringComparer.Ordinal)
                    .Select(g =>
                    {
                        List<Row> tGroup = g.ToList();
                        TItem tItem = aMake(tGroup);
                        tItem.date = DateTime.ParseExact(tGroup[0].Figure.date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                        tItem.views = tGroup.Sum(r => r.Figure.views);
                        tItem.clicks = tGroup.Sum(r => r.Figure.clicks);
                        tItem.totalCost = Math.Round(tGroup.Sum(r => r.Figure.totalCost), 2);
                        return tItem;
                    }).ToList();
                tCount = new Res.ReportCountType() { totalNumber = tAll.Count, totalPage = (tAll.Count + PageSize - 1) / PageSize };
                int tPage = aRequest.page < 1 ? 1 : aRequest.page;
                tItems = tAll.Skip((tPage - 1) * PageSize).Take(PageSize).ToList();
                return false;
            });
            aItems = tItems;
            aCount = tCount;
            return tResult;
        }

        private APIResult Count<TItem>(ReportRequestBase aRequest, bool aNow, Source aSource, Func<Row, string> aKey, Func<List<Row>, TItem> aMake, out Res.ReportCountType aResponse, bool aPerDay = true) where TItem : Res.ReportItemBase
        {
            List<TItem> tItems;
            return Query(aRequest, aNow, aSource, aKey, aMake, out tItems, out aResponse, aPerDay);
        }

        private static T Fill<T>(T aItem, List<Row> aRows) where T : Res.CampaignItem
        {
            aItem.campaignId = aRows[0].CampaignId;
            aItem.campaignName = aRows[0].CampaignName;
            Res.GroupItem tGroup = aItem as Res.GroupItem;
            if (tGroup != null)
            {
                tGroup.groupId = aRows[0].GroupId;
                tGroup.groupName = aRows[0].GroupName;
            }
            return aItem;
        }

        private static double Position(List<Row> aRows)
        {
            long tViews = aRows.Sum(r => r.Figure.views);
            return tViews == 0 ? 0 : Math.Round(aRows.Sum(r => r.Figure.avgPosition * r.Figure.views) / tViews, 2);
        }

        #endregion

        #region 账户

        public APIResult accountDaily(AccountDailyType aRequest, out Res.AccountDailyType aResponse)
        {
            List<Res.AccountDailyItem> tItems;
            Res.ReportCountType tCount;
            string tType = aRequest == null ? null : aRequest.type;
            APIResult tResult = Query(aRequest, false, Source.Keyword, r => "", r => new Res.AccountDailyItem() { type = tType }, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.AccountDailyType() { dailyList = tItems };
            return tResult;
        }

        #endregion

        #region 计划

        private static readonly Func<Row, string> mCampaignKey = r => r.CampaignId.ToString();
        private static readonly Func<List<Row>, Res.CampaignItem> mCampaignMake = r => Fill(new Res.CampaignItem(), r);

        public APIResult campaign(CampaignType aRequest, out Res.CampaignType aResponse)
        {
            List<Res.CampaignItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, false, Source.Keyword, mCampaignKey, mCampaignMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.CampaignType() { campaignList = tItems };
            return tResult;
        }

        public APIResult campaignCount(CampaignCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, false, Source.Keyword, mCampaignKey, mCampaignMake, out aResponse);
        }

        public APIResult campaignNow(CampaignNowType aRequest, out Res.CampaignType aResponse)
        {
            List<Res.CampaignItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, true, Source.Keyword, mCampaignKey, mCampaignMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.CampaignType() { campaignList = tItems };
            return tResult;
        }

        public APIResult campaignNowCount(CampaignNowCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, true, Source.Keyword, mCampaignKey, mCampaignMake, out aResponse);
        }

        #endregion

        #region 组

        private static readonly Func<Row, string> mGroupKey = r => r.GroupId.ToString();
        private static readonly Func<List<Row>, Res.GroupItem> mGroupMake = r => Fill(new Res.GroupItem(), r);

        public APIResult group(GroupType aRequest, out Res.GroupType aResponse)
        {
            List<Res.GroupItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, false, Source.Keyword, mGroupKey, mGroupMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.GroupType() { groupList = tItems };
            return tResult;
        }

        public APIResult groupCount(GroupCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, false, Source.Keyword, mGroupKey, mGroupMake, out aResponse);
        }

        public APIResult groupNow(GroupNowType aRequest, out Res.GroupType aResponse)
        {
            List<Res.GroupItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, true, Source.Keyword, mGroupKey, mGroupMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.GroupType() { groupList = tItems };
            return tResult;
        }

        public APIResult groupNowCount(GroupNowCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, true, Source.Keyword, mGroupKey, mGroupMake, out aResponse);
        }

        #endregion

        #region 创意

        private static readonly Func<Row, string> mCreativeKey = r => r.Figure.creativeId.ToString();
        private static readonly Func<List<Row>, Res.CreativeItem> mCreativeMake = r => { Res.CreativeItem tItem = Fill(new Res.CreativeItem(), r); tItem.creativeId = r[0].Figure.creativeId; tItem.title = r[0].Title; return tItem; };

        public APIResult creative(CreativeType aRequest, out Res.CreativeType aResponse)
        {
            List<Res.CreativeItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, false, Source.Creative, mCreativeKey, mCreativeMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.CreativeType() { creativeList = tItems };
            return tResult;
        }

        public APIResult creativeCount(CreativeCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, false, Source.Creative, mCreativeKey, mCreativeMake, out aResponse);
        }

        public APIResult creativeNow(CreativeNowType aRequest, out Res.CreativeType aResponse)
        {
            List<Res.CreativeItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, true, Source.Creative, mCreativeKey, mCreativeMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.CreativeType() { creativeList = tItems };
            return tResult;
        }

        public APIResult creativeNowCount(CreativeNowCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, true, Source.Creative, mCreativeKey, mCreativeMake, out aResponse);
        }

        #endregion

        #region 关键词

        private static readonly Func<Row, string> mKeywordKey = r => r.Figure.keywordId.ToString();
        private static readonly Func<List<Row>, Res.KeywordItem> mKeywordMake = r =>
        {
            Res.KeywordItem tItem = Fill(new Res.KeywordItem(), r);
            tItem.keywordId = r[0].Figure.keywordId;
            tItem.keyword = r[0].Keyword;
            tItem.avgPosition = Position(r.FindAll(x => Device(x.Figure.device) == "pc"));
            tItem.mavgPosition = Position(r.FindAll(x => Device(x.Figure.device) == "mobile"));
            return tItem;
        };

        public APIResult keyword(KeywordType aRequest, out Res.KeywordType aResponse)
        {
            List<Res.KeywordItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, false, Source.Keyword, mKeywordKey, mKeywordMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.KeywordType() { keywordList = tItems };
            return tResult;
        }

        public APIResult keywordCount(KeywordCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, false, Source.Keyword, mKeywordKey, mKeywordMake, out aResponse);
        }

        public APIResult keywordNow(KeywordNowType aRequest, out Res.KeywordType aResponse)
        {
            List<Res.KeywordItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, true, Source.Keyword, mKeywordKey, mKeywordMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.KeywordType() { keywordList = tItems };
            return tResult;
        }

        public APIResult keywordNowCount(KeywordNowCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, true, Source.Keyword, mKeywordKey, mKeywordMake, out aResponse);
        }

        #endregion

        #region 搜索词

        private static readonly Func<Row, string> mQuerywordKey = r => string.IsNullOrEmpty(r.Figure.queryword) ? null : r.Figure.keywordId + "|" + r.Figure.queryword;
        private static readonly Func<List<Row>, Res.QuerywordItem> mQuerywordMake = r =>
        {
            Res.QuerywordItem tItem = Fill(new Res.QuerywordItem(), r);
            tItem.keyword = r[0].Keyword;
            tItem.queryword = r[0].Figure.queryword;
            tItem.triggerType = r[0].Figure.triggerType;
            tItem.creativeId = r[0].Figure.creativeId;
            return tItem;
        };

        public APIResult queryword(QuerywordType aRequest, out Res.QuerywordType aResponse)
        {
            List<Res.QuerywordItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, false, Source.Keyword, mQuerywordKey, mQuerywordMake, out tItems, out tCount, false);
            aResponse = tItems == null ? null : new Res.QuerywordType() { querywordList = tItems };
            return tResult;
        }

        public APIResult querywordCount(QuerywordCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, false, Source.Keyword, mQuerywordKey, mQuerywordMake, out aResponse, false);
        }

        #endregion

        #region 地域

        private static readonly Func<Row, string> mRegionKey = r => (r.Figure.regionId == 0 && string.IsNullOrEmpty(r.Figure.regionName)) ? null : r.GroupId + "|" + r.Figure.regionId + "|" + r.Figure.regionName;
        private static readonly Func<List<Row>, Res.RegionItem> mRegionMake = r =>
        {
            Res.RegionItem tItem = Fill(new Res.RegionItem(), r);
            tItem.regionId = r[0].Figure.regionId;
            tItem.regionName = r[0].Figure.regionName;
            tItem.type = r[0].Figure.device;
            return tItem;
        };

        public APIResult region(RegionType aRequest, out Res.RegionType aResponse)
        {
            List<Res.RegionItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, false, Source.Keyword, mRegionKey, mRegionMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.RegionType() { regionList = tItems };
            return tResult;
        }

        public APIResult regionCount(RegionCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, false, Source.Keyword, mRegionKey, mRegionMake, out aResponse);
        }

        public APIResult regionNow(RegionNowType aRequest, out Res.RegionType aResponse)
        {
            List<Res.RegionItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, true, Source.Keyword, mRegionKey, mRegionMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.RegionType() { regionList = tItems };
            return tResult;
        }

        public APIResult regionNowCount(RegionNowCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, true, Source.Keyword, mRegionKey, mRegionMake, out aResponse);
        }

        #endregion

        #region 城市

        private static readonly Func<Row, string> mCityKey = r => (r.Figure.cityId == 0 && string.IsNullOrEmpty(r.Figure.cityName)) ? null : r.GroupId + "|" + r.Figure.cityId + "|" + r.Figure.cityName;
        private static readonly Func<List<Row>, Res.CityItem> mCityMake = r =>
        {
            Res.CityItem tItem = Fill(new Res.CityItem(), r);
            tItem.cityId = r[0].Figure.cityId;
            tItem.cityName = r[0].Figure.cityName;
            tItem.provinceName = r[0].Figure.provinceName;
            return tItem;
        };

        public APIResult city(CityType aRequest, out Res.CityType aResponse)
        {
            List<Res.CityItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, false, Source.Keyword, mCityKey, mCityMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.CityType() { cityList = tItems };
            return tResult;
        }

        public APIResult cityCount(CityCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, false, Source.Keyword, mCityKey, mCityMake, out aResponse);
        }

        public APIResult cityNow(CityNowType aRequest, out Res.CityNowType aResponse)
        {
            List<Res.CityItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, true, Source.Keyword, mCityKey, mCityMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.CityNowType() { cityNowList = tItems };
            return tResult;
        }

        public APIResult cityNowCount(CityNowCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, true, Source.Keyword, mCityKey, mCityMake, out aResponse);
        }

        #endregion

        #region 子链

        private static readonly Func<Row, string> mSublinkKey = r => r.Figure.sublinkId.ToString();
        private static readonly Func<List<Row>, Res.SublinkItem> mSublinkMake = r => { Res.SublinkItem tItem = Fill(new Res.SublinkItem(), r); tItem.sublinkId = r[0].Figure.sublinkId; tItem.text = r[0].Title; return tItem; };

        public APIResult sublink(SublinkType aRequest, out Res.SublinkType aResponse)
        {
            List<Res.SublinkItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, false, Source.Sublink, mSublinkKey, mSublinkMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.SublinkType() { sublinkList = tItems };
            return tResult;
        }

        public APIResult sublinkCount(SublinkCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, false, Source.Sublink, mSublinkKey, mSublinkMake, out aResponse);
        }

        public APIResult sublinkNow(SublinkNowType aRequest, out Res.SublinkType aResponse)
        {
            List<Res.SublinkItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, true, Source.Sublink, mSublinkKey, mSublinkMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.SublinkType() { sublinkList = tItems };
            return tResult;
        }

        public APIResult sublinkNowCount(SublinkNowCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, true, Source.Sublink, mSublinkKey, mSublinkMake, out aResponse);
        }

        #endregion

        #region 无效点击

        private static readonly Func<Row, string> mInvalidKey = r => r.GroupId.ToString();
        private static readonly Func<List<Row>, Res.InvalidClickItem> mInvalidMake = r =>
        {
            Res.InvalidClickItem tItem = Fill(new Res.InvalidClickItem(), r);
            tItem.invalidClicks = r.Sum(x => x.Figure.invalidClicks);
            tItem.invalidCost = Math.Round(r.Sum(x => x.Figure.invalidCost), 2);
            return tItem;
        };

        public APIResult invalidClick(InvalidClickType aRequest, out Res.InvalidClickType aResponse)
        {
            List<Res.InvalidClickItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, false, Source.Keyword, mInvalidKey, mInvalidMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.InvalidClickType() { invalidClickList = tItems };
            return tResult;
        }

        public APIResult invalidClickCount(InvalidClickCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, false, Source.Keyword, mInvalidKey, mInvalidMake, out aResponse);
        }

        public APIResult invalidClickNow(InvalidClickNowType aRequest, out Res.InvalidClickType aResponse)
        {
            List<Res.InvalidClickItem> tItems;
            Res.ReportCountType tCount;
            APIResult tResult = Query(aRequest, true, Source.Keyword, mInvalidKey, mInvalidMake, out tItems, out tCount);
            aResponse = tItems == null ? null : new Res.InvalidClickType() { invalidClickList = tItems };
            return tResult;
        }

        public APIResult invalidClickNowCount(InvalidClickNowCountType aRequest, out Res.ReportCountType aResponse)
        {
            return Count(aRequest, true, Source.Keyword, mInvalidKey, mInvalidMake, out aResponse);
        }

        #endregion
    }
}
