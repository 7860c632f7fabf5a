// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 帐户资料
    /// </summary>
    public class ResDJInfo
    {
        public long aid { get; set; }

        public string company { get; set; }

        public string industry1 { get; set; }

        public string industry2 { get; set; }
    }
}
