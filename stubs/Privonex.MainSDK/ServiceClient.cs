// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;

namespace Privonex.MainSDK
{
    /// <summary>
    /// 服务的静态入口
    /// </summary>
    public static class ServiceClient
    {
        /// <summary>
        /// 解绑帐户（同 UserService.AccDeletes）
        /// </summary>
        public static Result<object> DeleteAccount(UserAccDeletes aAccounts)
        {
            return new UserService().AccDeletes(aAccounts);
        }
    }
}
