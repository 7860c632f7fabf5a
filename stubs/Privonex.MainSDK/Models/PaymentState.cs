// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 支付状态查询（removeId 要丢弃的上一张订单）
    /// </summary>
    public class PaymentState
    {
        public string uniqueid { get; set; }

        public string removeId { get; set; }
    }
}
