// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models.Soft
{
    /// <summary>
    /// 关于查询
    /// </summary>
    public class About
    {
        public int proid { get; set; }
    }
}
