// Stand-in for the ad platform's API client: the tool service over the local store (the account's daily call quota).

using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.ToolResponse;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 工具服务
    /// </summary>
    public class ToolService : ServiceBase
    {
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
    }
}
