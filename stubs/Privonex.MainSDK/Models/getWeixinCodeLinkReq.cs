// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 群二维码查询
    /// </summary>
    public class getWeixinCodeLinkReq
    {
        public long uid { get; set; }

        public int pid { get; set; }

        public string mid { get; set; }

        public string fid { get; set; }

        public string cid { get; set; }

        public string osid { get; set; }

        public string sv { get; set; }
    }
}
