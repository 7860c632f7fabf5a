// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System.Collections.Generic;

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 商品查询（按商品号、产品号或商品号列表）
    /// </summary>
    public class UserGetGoods
    {
        public int goodid { get; set; }

        public int proid { get; set; }

        public List<int> goodids { get; set; }
    }
}
