// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 应用设置
    /// </summary>
    public class ResSoftDianjing
    {
        public string k { get; set; }

        public string s { get; set; }

        public string v { get; set; }

        public string ok { get; set; }

        public string os { get; set; }
    }
}
