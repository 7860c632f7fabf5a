// Stand-in for the ad platform's API client: the shared request parts and the result/account-info notifications.

using System;
using System.Collections.Generic;
using Pro.QH360API.Model.Response.AccountResponse;

namespace Pro.QH360API.Common
{
    /// <summary>
    /// 接口公共类型与通知
    /// </summary>
    public static class APICommon
    {
        public delegate void APIResultEventHandler(APIResult aResult);

        /// <summary>
        /// 每次调用结束后通知
        /// </summary>
        public static event APIResultEventHandler APIResultEvent;

        /// <summary>
        /// 每次成功获取账户信息后回调
        /// </summary>
        public static Action<GetInfoType> AccountGetInfoCallback { get; set; }

        internal static void RaiseResult(APIResult aResult)
        {
            APIResultEventHandler tHandler = APIResultEvent;
            if (tHandler != null)
            {
                tHandler(aResult);
            }
        }

        /// <summary>
        /// 否定词
        /// </summary>
        public class NegativeWordsType
        {
            public List<string> exact { get; set; }

            public List<string> phrase { get; set; }
        }

        /// <summary>
        /// 投放时段：一周中的一天（1-7）及其24个小时的投放标记
        /// </summary>
        public class ScheduleType
        {
            public int week { get; set; }

            public int[] hour { get; set; }
        }
    }
}
