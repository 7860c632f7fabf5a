// Stand-in for the ad platform's API client: the tool service's request models.

namespace Pro.QH360API.Model.Request.ToolRequest
{
    /// <summary>
    /// 实时排名查询：搜索词、地域、设备类型（计算机或移动）、移动系统
    /// </summary>
    public class RealTimeQueryResultType
    {
        public string queryInfo { get; set; }

        public string region { get; set; }

        public string type { get; set; }

        public string os { get; set; }
    }
}
