// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 代理帐户
    /// </summary>
    public class ResUserAgent
    {
        public int PA_ID { get; set; }

        public string PA_Name { get; set; }

        public string PA_Pwd { get; set; }
    }
}
