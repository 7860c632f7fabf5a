using System;
using System.Collections.Generic;
using Privonex.MainSDK.Models;
using Pro.QH360API.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 编辑器内的账户回调：由宿主程序（主程序的 ModuleEditor）赋值
    /// </summary>
    public static class AccountManager
    {
        /// <summary>
        /// 按账户ID取宿主的账户（含 AccessToken）
        /// </summary>
        public static Func<long, ResGetAccList> GetAccountByID;

        /// <summary>
        /// 取登录用户信息
        /// </summary>
        public static Func<ResGetInfo> GetUserInfo;

        /// <summary>
        /// 取得账户信息后通知宿主
        /// </summary>
        public static Action<APIResult> NotifyGetInfo;

        /// <summary>
        /// 取宿主的全部账户
        /// </summary>
        public static Func<List<ResGetAccList>> GetAccountList;
    }
}
