namespace Editor.Domain.EditorUser
{
    /// <summary>
    /// 单机用户（表 JW_User 的一行）
    /// </summary>
    public class MUser
    {
        /// <summary>
        /// 账户ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 授权Token
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// 账户名
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// 登录名
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// 管家名
        /// </summary>
        public string AgentName { get; set; }
    }
}
