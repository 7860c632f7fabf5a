using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Services;

namespace Pro.PlatformQH360
{
    /// <summary>
    /// 平台登录
    /// </summary>
    public static class LoginHelper
    {
        /// <summary>
        /// 代理（管家）登录，答出代理下的客户账户与授权
        /// </summary>
        public static APIResult ManagerLogin(string aUserName, string aPassword, out ManagerLoginType aLoginData)
        {
            return new ManagerService().login(aUserName, aPassword, out aLoginData);
        }
    }
}
