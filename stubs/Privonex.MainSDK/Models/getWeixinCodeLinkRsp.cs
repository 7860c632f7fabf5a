// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 群二维码
    /// </summary>
    public class getWeixinCodeLinkRsp
    {
        public string url { get; set; }
    }
}
