// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use; it shows no ads.
using System;

namespace Privonex.AdSDK.URL
{
    /// <summary>
    /// 广告相关的地址
    /// </summary>
    public static class sURL
    {
        /// <summary>
        /// 环境变量名：购买页地址（{0} 为用户名）
        /// </summary>
        public const string PayUrlVariable = "PRIVONEX_AD_PAY_URL";

        /// <summary>
        /// 默认的购买页地址（本机）
        /// </summary>
        public const string DefaultPayURL = "http://127.0.0.1:18080/pay?user={0}";

        /// <summary>
        /// 购买页地址：环境变量 PRIVONEX_AD_PAY_URL，未设时为 http://127.0.0.1:18080/pay?user={0}
        /// </summary>
        public static string PayURL
        {
            get
            {
                string _Url = Environment.GetEnvironmentVariable(PayUrlVariable);
                return string.IsNullOrEmpty(_Url) ? DefaultPayURL : _Url;
            }
        }
    }
}
