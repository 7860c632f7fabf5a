// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System.Collections.Generic;

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 取帐户资料
    /// </summary>
    public class AccountDJInfo
    {
        public List<long> Accids { get; set; }
    }
}
