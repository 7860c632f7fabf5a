// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 版本配置（vc 最新版本号，vcl 最低可用版本号）
    /// </summary>
    public class Soft_Config
    {
        public string vc { get; set; }

        public string vcl { get; set; }
    }
}
