using System.Collections.Generic;
using Pro.QH360API.Model.Response.AccountResponse;

namespace Pro.PlatformQH360
{
    /// <summary>
    /// 账户登录框的登录数据（交给产品的登录回调）
    /// </summary>
    public class ClientLoginModel
    {
        /// <summary>
        /// 平台答出的账户信息（uid、userName、status）
        /// </summary>
        public GetInfoType accountinfo { get; set; }

        public string access_token { get; set; }

        /// <summary>
        /// 登录框中输入的登录名与密码
        /// </summary>
        public string login_name { get; set; }

        public string login_password { get; set; }
    }

    /// <summary>
    /// 代理（管家）登录框的登录数据（交给产品的登录回调）
    /// </summary>
    public class ManagerLoginModel
    {
        public string login_name { get; set; }

        public string login_password { get; set; }

        /// <summary>
        /// 重新登录（不再选择客户账户）
        /// </summary>
        public bool isRelogin { get; set; }

        /// <summary>
        /// 代理下的客户账户
        /// </summary>
        public List<ManagerLoginItem> customerList { get; set; }
    }
}
