// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): what the stand-in grants.
using System.Collections.Generic;
using Privonex.MainSDK.Models;

namespace Privonex.MainSDK.Api
{
    /// <summary>
    /// 替身给出的权限与已付订单：默认没有权限、可绑定帐户数为 0、订单未付。
    /// 只有测试自己的调用会改这里；没有设置、文件或日期能改它。
    /// </summary>
    public static class Grants
    {
        /// <summary>
        /// 已开通的产品权限（默认空）
        /// </summary>
        public static List<ResPermissions> Permissions { get; set; } = new List<ResPermissions>();

        /// <summary>
        /// 各平台可绑定的帐户数（默认空，即 0）
        /// </summary>
        public static Dictionary<EPlatform, int> AccountLimits { get; set; } = new Dictionary<EPlatform, int>();

        /// <summary>
        /// 已付的订单号（默认空）
        /// </summary>
        public static HashSet<string> PaidOrders { get; set; } = new HashSet<string>();
    }
}
