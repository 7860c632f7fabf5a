// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models.DetailPermission
{
    /// <summary>
    /// 编辑器权限明细
    /// </summary>
    public class PermissionQH360Edit
    {
        public bool HAD { get; set; }

        public bool ISRAD { get; set; }

        public bool ADT { get; set; }

        public bool AddAgent { get; set; }

        public bool AddCustomer { get; set; }

        public int AC { get; set; }
    }
}
