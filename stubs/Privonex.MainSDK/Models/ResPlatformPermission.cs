// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 某平台的帐户数（AccTotal 可绑定数，Acc 已绑定数）
    /// </summary>
    public class ResPlatformPermission
    {
        public EPlatform PT { get; set; }

        public int AccTotal { get; set; }

        public int Acc { get; set; }
    }
}
