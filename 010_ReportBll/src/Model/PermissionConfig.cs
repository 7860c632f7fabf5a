using System;
using Privonex.MainSDK.Models;

namespace Report.Model.Config
{
    /// <summary>
    /// 报告权限：可选的时间类型与账户分析报告
    /// </summary>
    public class PermissionConfig
    {
        public bool IsShowMonth { get; set; }

        public bool IsShowWeek { get; set; }

        public bool IsShowCustom { get; set; }

        public bool IsShowAccountReport { get; set; }

        /// <summary>
        /// 由报告产品的权限得出：有权限且未到期时全部可用，否则全部不可用
        /// </summary>
        public static PermissionConfig FromPermission(ResPermissions aPermission)
        {
            bool _Valid = aPermission != null && aPermission.EDate >= DateTime.Now;
            return new PermissionConfig() { IsShowMonth = _Valid, IsShowWeek = _Valid, IsShowCustom = _Valid, IsShowAccountReport = _Valid };
        }
    }
}
