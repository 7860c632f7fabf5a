// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System.Collections.Generic;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;

namespace Privonex.MainSDK
{
    /// <summary>
    /// 帐户绑定的静态入口
    /// </summary>
    public static class UserAccComp
    {
        /// <summary>
        /// 绑定一个代理下的多个帐户（同 UserService.AccAdds）
        /// </summary>
        public static Result<List<ResGetAccList>> AddUserAccs(UserAccAdds aAccounts)
        {
            return new UserService().AccAdds(aAccounts);
        }
    }
}
