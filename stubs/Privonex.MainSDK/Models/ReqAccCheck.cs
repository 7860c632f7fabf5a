// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 帐户是否已被绑定
    /// </summary>
    public class ReqAccCheck
    {
        public long AccId { get; set; }

        public EPlatform Platform { get; set; }
    }
}
