// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): the account calls the main program's LoginManager makes.
using System.Linq;
using Privonex.MainSDK.Models;

namespace Privonex.MainSDK.Api
{
    /// <summary>
    /// 帐户的绑定与封停检查
    /// </summary>
    public static class AccountManager
    {
        /// <summary>
        /// 绑定一个帐户（同 UserService.AccAdd，受帐户数限制）
        /// </summary>
        public static Result<ResGetAccList> AddAccountDJ(UserAccAdd aAccount)
        {
            return new UserService().AccAdd(aAccount);
        }

        /// <summary>
        /// 帐户是否不能再用云端登录：登录用户已不再绑定它（解绑或从未绑定），或读不出用户文件
        /// </summary>
        public static bool ExcludeCloudStatus(long aAccID)
        {
            Result<System.Collections.Generic.List<ResGetAccList>> _List = new UserService().GetAccList();
            return _List.Status != EResutStatus.Success || _List.Body == null || !_List.Body.Any(c => c.AccID == aAccID);
        }
    }
}
