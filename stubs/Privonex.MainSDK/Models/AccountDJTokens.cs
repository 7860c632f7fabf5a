// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System.Collections.Generic;

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 取帐户令牌
    /// </summary>
    public class AccountDJTokens
    {
        public List<long> Accids { get; set; }

        public ETokenTypeDJ Type { get; set; }
    }
}
