using System;
using System.Collections.Generic;
using Privonex.MainSDK.Models;
using Privonex.MainSDK;
using Pro.PlatformQH360;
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

        /// <summary>
        /// 转到宿主的账户管理
        /// </summary>
        public static Action GotoAccountManage;

        /// <summary>
        /// 按账户ID重新登录，答出登录后的账户（失败为 null）
        /// </summary>
        public static Func<long, ResGetAccList> AccountRelogin;

        /// <summary>
        /// 重新取登录用户的权限
        /// </summary>
        public static Action RefreshPermission;

        /// <summary>
        /// 取某产品的权限
        /// </summary>
        public static Func<EProduct, ResPermissions> GetPermission;

        /// <summary>
        /// 显示支付窗口（来源说明），答出是否已付款
        /// </summary>
        public static Func<string, bool> ShowPaymentWindow;

        /// <summary>
        /// 显示权限不足的提示（来源、内容），答出是否已付款
        /// </summary>
        public static Func<string, string, bool> ShowPermissionDenied;

        /// <summary>
        /// 显示权限已过期的提示（来源），答出是否已付款
        /// </summary>
        public static Func<string, bool> ShowExpiredWindow;

        /// <summary>
        /// 显示权限 7 天内到期的提示（来源）
        /// </summary>
        public static Action<string> ShowLeft7DaysWindow;

        /// <summary>
        /// 重新取登录用户信息
        /// </summary>
        public static Action RefreshUserInfo;

        /// <summary>
        /// 重新载入宿主的账户列表
        /// </summary>
        public static Action ReloadAccountList;

        /// <summary>
        /// 检查账户的登录状态（账户ID，失效时是否弹出登录窗口）
        /// </summary>
        public static Func<long, bool, CheckLoginResult> CheckClientLoginStatus;

        /// <summary>
        /// 检查账户是否被封停（账户ID，是否弹出登录窗口）
        /// </summary>
        public static Func<long, bool, CheckLoginResult> CheckClientBanedStatus;

        /// <summary>
        /// 账户的登录状态（未记录为 null）
        /// </summary>
        public static Func<long, bool?> GetLoginStatus;

        /// <summary>
        /// 打开官方客服群
        /// </summary>
        public static Action OpenOfficerQQ;
    }
}
