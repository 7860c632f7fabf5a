// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 下单请求（payway 1 支付宝 / 2 微信；unit 1 月 / 2 年）
    /// </summary>
    public class UserPayment
    {
        public string describe { get; set; }

        public int goodsid { get; set; }

        public int payway { get; set; }

        public double price { get; set; }

        public int unit { get; set; }
    }
}
