// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 帐户令牌
    /// </summary>
    public class ResDJToken
    {
        public long Aid { get; set; }

        public string AT { get; set; }
    }
}
