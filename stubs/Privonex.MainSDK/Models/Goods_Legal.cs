// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 法务服务商品
    /// </summary>
    public class Goods_Legal
    {
        public int GoodsId { get; set; }

        public string ProName { get; set; }

        public string ProDes { get; set; }

        public double Price { get; set; }
    }
}
