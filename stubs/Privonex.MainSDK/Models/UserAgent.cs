// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 代理帐户查询
    /// </summary>
    public class UserAgent
    {
        public EPlatform Plat { get; set; }

        public int AgentId { get; set; }
    }
}
