// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): the platform pages the payment windows link to.
using Privonex.MainSDK.Config;

namespace Privonex.MainSDK
{
    /// <summary>
    /// 平台页面地址（在 SoftServer 下）
    /// </summary>
    public static class TabPlatform
    {
        /// <summary>
        /// 会员服务协议：{SoftServer}agreement/vip.html
        /// </summary>
        public static string vip_xieyi { get { return SdkSettings.SoftServer + "agreement/vip.html"; } }
    }
}
