namespace Editor.Domain.EditorUser
{
    /// <summary>
    /// 单机用户表（编辑器用户数据库）：表名与列名
    /// </summary>
    public static class JW_User
    {
        public const string TableName = "JW_User";

        public const string ID = "ID";
        public const string AccessToken = "AccessToken";
        public const string AccountName = "AccountName";
        public const string LoginName = "LoginName";
        public const string AgentName = "AgentName";
    }
}
