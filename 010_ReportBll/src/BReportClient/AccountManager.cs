using System;
using System.Collections.Generic;
using Privonex.MainSDK.Models;
using Pro.PlatformQH360;

namespace Report.Bll.BLLManager
{
    /// <summary>
    /// 报告界面的账户回调：由宿主程序（报告客户端或主程序的报告中心）赋值
    /// </summary>
    public static class AccountManager
    {
        /// <summary>
        /// 取宿主的全部账户
        /// </summary>
        public static Func<List<ResGetAccList>> D_GetAccountList;

        /// <summary>
        /// 检查账户的登录状态（账户ID，未登录时是否弹出登录框）
        /// </summary>
        public static Func<long, bool, CheckLoginResult> CheckClientLoginStatus;
    }
}
