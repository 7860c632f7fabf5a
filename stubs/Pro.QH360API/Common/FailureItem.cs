// Stand-in for the ad platform's API client (an outside service that can't be had here): only the members the callers use.

namespace Pro.QH360API.Common
{
    /// <summary>
    /// 接口失败项
    /// </summary>
    public class FailureItem
    {
        public long code { get; set; }

        public string desc { get; set; }

        public string message { get; set; }
    }
}
