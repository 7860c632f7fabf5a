// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 保存帐户登录名和密码
    /// </summary>
    public class AccountDJAddLogon
    {
        public long AccId { get; set; }

        public string LogonName { get; set; }

        public string LogonPwd { get; set; }
    }
}
