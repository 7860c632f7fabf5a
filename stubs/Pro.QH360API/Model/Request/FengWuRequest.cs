// Stand-in for the ad platform's API client: the extension-ad (FengWu) service's request models.

using System.Collections.Generic;

namespace Pro.QH360API.Model.Request.FengWuRequest
{
    /// <summary>
    /// 添加一个扩展广告：groupIdList 中每个组一个；内容是 windows、guides、lists、links、sublinks、short_guides 之一（JSON 文本）
    /// </summary>
    public class AddItemType
    {
        public List<long> groupIdList { get; set; }

        public string status { get; set; }

        public string windows { get; set; }

        public string guides { get; set; }

        public string lists { get; set; }

        public string links { get; set; }

        public string sublinks { get; set; }

        public string short_guides { get; set; }
    }

    /// <summary>
    /// 更新一个扩展广告的内容
    /// </summary>
    public class UpdateItemType
    {
        public long id { get; set; }

        public object data { get; set; }
    }

    /// <summary>
    /// 批量修改状态
    /// </summary>
    public class UpdateStatusByIdListType
    {
        public List<long> idList { get; set; }

        public string status { get; set; }
    }

    /// <summary>
    /// 按条件查询
    /// </summary>
    public class GetInfoByConditionType
    {
        public long campaignId { get; set; }

        public long groupId { get; set; }

        public string adType { get; set; }

        public string status { get; set; }

        public int includingAuto { get; set; }

        public int page { get; set; }

        public int pageSize { get; set; }
    }

    public class WindowsType
    {
        public string title { get; set; }

        public string description { get; set; }

        public string url { get; set; }

        public string image { get; set; }
    }

    public class LinksType
    {
        public string text { get; set; }

        public string url { get; set; }

        public string dece { get; set; }
    }

    public class GuidesType
    {
        public string title { get; set; }

        public List<LinksType> links { get; set; } = new List<LinksType>();
    }

    public class ListsType
    {
        public string title { get; set; }

        public string description { get; set; }

        public string text { get; set; }

        public string url { get; set; }

        public string clicktitle { get; set; }
    }

    public class SublinksType
    {
        public string text { get; set; }

        public string url { get; set; }
    }

    public class ShortGuidesType
    {
        public string title { get; set; }

        public List<LinksType> links { get; set; } = new List<LinksType>();
    }
}
