// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System.Collections.Generic;

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 绑定代理下的多个帐户
    /// </summary>
    public class UserAccAdds
    {
        public string AgentName { get; set; }

        public string AgentPwd { get; set; }

        public EPlatform Platform { get; set; }

        public EProduct PT { get; set; }

        public List<UserAccAddItem> Accs { get; set; }
    }
}
