// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK
{
    /// <summary>
    /// 接口结果状态
    /// </summary>
    public enum EResutStatus
    {
        /// <summary>
        /// 尚无结果（调用前的初值）
        /// </summary>
        Warn,
        /// <summary>
        /// 成功
        /// </summary>
        Success,
        /// <summary>
        /// 未登录或登录已失效
        /// </summary>
        Unauthorized,
        /// <summary>
        /// 服务端拒绝
        /// </summary>
        Failure,
        /// <summary>
        /// 程序异常
        /// </summary>
        Error,
        /// <summary>
        /// 网络不通
        /// </summary>
        NetError
    }
}
