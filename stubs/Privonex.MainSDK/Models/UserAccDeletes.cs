// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System.Collections.Generic;

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 解绑帐户
    /// </summary>
    public class UserAccDeletes
    {
        public List<long> AccIds { get; set; }

        public EPlatform Platform { get; set; }

        public EProduct PT { get; set; }
    }
}
