// Stand-in for the ad platform's API client (an outside service that can't be had here): the failure of one item or of a call.

namespace Pro.QH360API.Common
{
    /// <summary>
    /// 接口失败项
    /// </summary>
    public class FailureItem
    {
        /// <summary>
        /// 失败对象的ID（没有时为0）
        /// </summary>
        public long id { get; set; }

        public long code { get; set; }

        public string desc { get; set; }

        public string message { get; set; }
    }
}
