// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 短信发送结果
    /// </summary>
    public class ResSendSms
    {
        public string Code { get; set; }
    }
}
