namespace Pro.PlatformQH360.Controls
{
    /// <summary>
    /// 账户在平台上的登录状态（写入账户的 OnlineStatus）
    /// </summary>
    public enum ClientStatus
    {
        /// <summary>
        /// 授权失效（报告客户端在同一情形写入 10000）
        /// </summary>
        AuthFailure = 10000
    }
}
