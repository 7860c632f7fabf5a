// Stand-in for the ad platform's API client: the tool service over the local store (the account's daily call quota,
// the real-time rank of a keyword as the store holds it).

using System;
using Newtonsoft.Json.Linq;
using Pro.QH360API.Common;
using ToolRequest = Pro.QH360API.Model.Request.ToolRequest;
using Pro.QH360API.Model.Response.ToolResponse;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 工具服务
    /// </summary>
    public class ToolService : ServiceBase
    {
        /// <summary>
        /// 移动系统：安卓
        /// </summary>
        public const string OSANDROID = "android";

        public ToolService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        /// <summary>
        /// 把账户今日已用的调用配额清零
        /// </summary>
        public APIResult resetQuota(out ResetQuota aResponse)
        {
            ResetQuota tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tData.quotaUsed = 0;
                tRes.QuotaRemain = APIConfig.DailyQuota;
                tResponse = new ResetQuota();
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 实时排名：按搜索词找到账户中的关键词，答它在存储中记下的该设备的排名
        /// （关键词的 rankPC 或 rankMobile，形如结果的 left/right/bottom；没有记下时各位置为空）
        /// </summary>
        public APIResult realTimeQueryResult(ToolRequest.RealTimeQueryResultType aRequest, out RealTimeQueryResultType aResponse)
        {
            RealTimeQueryResultType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aRequest == null || string.IsNullOrWhiteSpace(aRequest.queryInfo))
                {
                    AddFailure(tRes, 0, CodeParameter, "queryInfo 不能为空");
                    return false;
                }
                JObject tKeyword = tData.List("keyword").Find(o => (string)o["word"] == aRequest.queryInfo);
                if (tKeyword == null)
                {
                    AddFailure(tRes, 0, CodeNotFound, "keyword 不存在：" + aRequest.queryInfo);
                    return false;
                }
                bool tMobile = string.Equals(aRequest.type, "mobile", StringComparison.OrdinalIgnoreCase) || string.Equals(aRequest.type, "wap", StringComparison.OrdinalIgnoreCase);
                JObject tRank = tKeyword[tMobile ? "rankMobile" : "rankPC"] as JObject;
                tResponse = tRank == null ? new RealTimeQueryResultType() : tRank.ToObject<RealTimeQueryResultType>();
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }
    }
}
