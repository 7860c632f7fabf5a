// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 下单结果
    /// </summary>
    public class ResUserPayment
    {
        public string code_url { get; set; }

        public string uniqueid { get; set; }
    }
}
