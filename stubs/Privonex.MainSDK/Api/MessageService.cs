// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using Privonex.MainSDK.Models;

namespace Privonex.MainSDK.Api
{
    /// <summary>
    /// 消息服务：支付状态
    /// </summary>
    public class MessageService : ServiceBase
    {
        /// <summary>
        /// 订单是否已付：只有本进程下过、且在 Grants.PaidOrders 里的订单算已付（默认没有），其余答“未支付”；removeId 的旧订单丢弃
        /// </summary>
        public Result<object> PaymentState(PaymentState aRequest)
        {
            return AsUser<object>((aData, aUser) =>
            {
                if (aRequest == null || string.IsNullOrEmpty(aRequest.uniqueid))
                {
                    return Result<object>.Fail(EResutStatus.Failure, CodeInvalid, "订单号为空");
                }
                long _Owner;
                if (!string.IsNullOrEmpty(aRequest.removeId) && aRequest.removeId != aRequest.uniqueid)
                {
                    UserService.Orders.TryRemove(aRequest.removeId, out _Owner);
                }
                if (!UserService.Orders.TryGetValue(aRequest.uniqueid, out _Owner) || _Owner != aUser.Id)
                {
                    return Result<object>.Fail(EResutStatus.Failure, CodeInvalid, "订单不存在");
                }
                bool _Paid;
                lock (Grants.PaidOrders)
                {
                    _Paid = Grants.PaidOrders.Contains(aRequest.uniqueid);
                }
                if (!_Paid)
                {
                    return Result<object>.Fail(EResutStatus.Warn, CodeNoPermission, "未支付");
                }
                return Result<object>.Ok(aRequest.uniqueid);
            });
        }
    }
}
