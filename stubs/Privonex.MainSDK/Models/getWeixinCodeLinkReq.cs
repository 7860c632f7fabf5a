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

        public int mid { get; set; }

        public int fid { get; set; }

        public int cid { get; set; }

        public int osid { get; set; }

        public string sv { get; set; }
    }
}
