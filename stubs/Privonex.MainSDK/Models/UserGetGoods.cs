// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 商品查询（按商品、产品或商品列表）
    /// </summary>
    public class UserGetGoods
    {
        public int goodid { get; set; }

        public int proid { get; set; }

        public string goodids { get; set; }
    }
}
