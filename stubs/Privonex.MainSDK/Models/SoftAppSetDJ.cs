// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 应用设置查询
    /// </summary>
    public class SoftAppSetDJ
    {
        public EAppDianjingInfo Type { get; set; }
    }
}
