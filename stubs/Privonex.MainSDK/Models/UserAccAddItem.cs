// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 代理下的一个帐户
    /// </summary>
    public class UserAccAddItem
    {
        public long AccID { get; set; }

        public string AccName { get; set; }

        public string LName { get; set; }
    }
}
