// Stand-in for the ad platform's API client: the keyword service's answer to getInfoByIdList
// (the keyword's price information as the local store holds it).

using System.Collections.Generic;

namespace Pro.QH360API.Model.Response.KeywordResponse
{
    /// <summary>
    /// 按ID获取关键词信息的结果
    /// </summary>
    public class GetInfoByIdListType
    {
        public List<KeywordInfoType> keywordList { get; set; }
    }

    /// <summary>
    /// 关键词信息：ID 与存储中的价格，价格没有时为空
    /// </summary>
    public class KeywordInfoType
    {
        public long id { get; set; }

        /// <summary>
        /// 计算机左侧首位出价
        /// </summary>
        public double? pcLeftPrice { get; set; }

        /// <summary>
        /// 计算机左侧前三出价
        /// </summary>
        public double? pcLeft3Price { get; set; }

        /// <summary>
        /// 计算机最低展现出价
        /// </summary>
        public double? pcLowestPrice { get; set; }
    }
}
