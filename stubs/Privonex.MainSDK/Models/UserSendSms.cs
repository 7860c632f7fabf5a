// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 发送短信验证码
    /// </summary>
    public class UserSendSms
    {
        public string M { get; set; }

        public ESmsType ST { get; set; }
    }
}
