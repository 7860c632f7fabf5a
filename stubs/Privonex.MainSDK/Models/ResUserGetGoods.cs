// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 商品
    /// </summary>
    public class ResUserGetGoods
    {
        public int GoodsId { get; set; }

        public string GoodsName { get; set; }

        public string Note { get; set; }

        public double DisPrice { get; set; }

        public double DisYearPrice { get; set; }

        public string ProVersion { get; set; }

        public bool IsMP { get; set; }

        public bool IsYP { get; set; }
    }
}
