// Stand-in for the ad platform's API client: the result every service call returns.

using System.Collections.Generic;

namespace Pro.QH360API.Common
{
    /// <summary>
    /// 接口调用结果
    /// </summary>
    public class APIResult
    {
        public ResultStatus Status { get; set; }

        /// <summary>
        /// 失败项：批量调用中按失败项的输入顺序排列
        /// </summary>
        public List<FailureItem> Failures { get; set; }

        /// <summary>
        /// 结果码：0 成功，否则为第一个失败项的 code
        /// </summary>
        public int ResultCode { get; set; }

        /// <summary>
        /// 调用所用的授权头
        /// </summary>
        public APIAuthHeader Auth { get; set; }

        /// <summary>
        /// 账户今日剩余调用配额
        /// </summary>
        public long QuotaRemain { get; set; }

        public object Data { get; set; }

        public APIResult()
        {
            this.Status = ResultStatus.Success;
            this.Failures = new List<FailureItem>();
        }
    }
}
