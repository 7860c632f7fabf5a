// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 版本配置查询（t 配置名）
    /// </summary>
    public class ReqConfig
    {
        public string t { get; set; }
    }
}
