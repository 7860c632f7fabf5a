// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 用手机验证码改密码（T 用户类型）
    /// </summary>
    public class UserEditPwdME
    {
        public string M { get; set; }

        public string C { get; set; }

        public string Pwd { get; set; }

        public EProductUserType T { get; set; }
    }
}
