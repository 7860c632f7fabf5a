// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models.DetailPermission
{
    /// <summary>
    /// 报表权限明细
    /// </summary>
    public class PermissionQH360Report
    {
        public bool ISRAD { get; set; }
    }
}
