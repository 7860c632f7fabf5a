// Stand-in for the ad platform's API client (an outside service that can't be had here): the upload payload types
// of the guide blocks that the editor's BGuides/BShortGuides build; only the members the callers use.
using System.Collections.Generic;

namespace Pro.QH360API.Model.Request.FengWuRequest
{
    /// <summary>
    /// 链接：文字与地址
    /// </summary>
    public class LinksType
    {
        public string text { get; set; }

        public string url { get; set; }
    }

    /// <summary>
    /// 导航块：标题与链接
    /// </summary>
    public class GuidesType
    {
        public string title { get; set; }

        public List<LinksType> links { get; set; }
    }

    /// <summary>
    /// 短导航块：标题与链接
    /// </summary>
    public class ShortGuidesType
    {
        public string title { get; set; }

        public List<LinksType> links { get; set; }
    }
}
