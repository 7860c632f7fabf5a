// Stand-in for the separate bidding product: the account check it asks the main program for, and the answer.

namespace Pro.BidQH360.AccountManager.AccountHandler
{
    /// <summary>
    /// 账户登录确认请求
    /// </summary>
    public class AccountCallbackHandlerEvent
    {
        public long AccountId { get; set; }

        public bool IsShow { get; set; }
    }

    /// <summary>
    /// 结果状态
    /// </summary>
    public enum ResultStaus
    {
        Success,
        Failed
    }

    /// <summary>
    /// 账户登录确认结果
    /// </summary>
    public class LoginResult
    {
        public ResultStaus Status { get; set; }

        public object Data { get; set; }
    }
}
