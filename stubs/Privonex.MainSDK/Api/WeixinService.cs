// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Api
{
    /// <summary>
    /// 微信群二维码：替身里没有这项服务，总是答失败（不显示二维码）
    /// </summary>
    public class WeixinService : ServiceBase
    {
        public Result<Models.getWeixinCodeLinkRsp> getWeixinImage(Models.getWeixinCodeLinkReq aRequest)
        {
            return Result<Models.getWeixinCodeLinkRsp>.Fail(EResutStatus.Failure, CodeUnavailable, "没有群二维码");
        }
    }
}
