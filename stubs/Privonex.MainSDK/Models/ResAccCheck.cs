// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 帐户检查结果（Status 0 未绑定，1 已被当前用户绑定，2 已被其他用户绑定）
    /// </summary>
    public class ResAccCheck
    {
        public int Status { get; set; }
    }
}
