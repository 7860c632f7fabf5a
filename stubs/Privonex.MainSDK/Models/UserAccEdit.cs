// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 修改绑定的帐户
    /// </summary>
    public class UserAccEdit
    {
        public long AccID { get; set; }

        public string AccName { get; set; }

        public string LName { get; set; }

        public string Pwd { get; set; }

        public EPlatform Platform { get; set; }

        public EProduct PT { get; set; }
    }
}
