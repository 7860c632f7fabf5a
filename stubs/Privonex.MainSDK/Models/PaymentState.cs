// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 支付状态查询
    /// </summary>
    public class PaymentState
    {
        public string uniqueid { get; set; }

        public bool removeId { get; set; }
    }
}
