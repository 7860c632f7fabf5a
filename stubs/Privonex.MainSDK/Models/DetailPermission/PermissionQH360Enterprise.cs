// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models.DetailPermission
{
    /// <summary>
    /// 企业版权限明细
    /// </summary>
    public class PermissionQH360Enterprise
    {
        public bool IsBid { get; set; }

        public bool IsEditor { get; set; }

        public bool IsReport { get; set; }

        public bool IsWX { get; set; }
    }
}
