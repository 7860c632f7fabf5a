namespace Editor.Domain.Common
{
    /// <summary>
    /// 数据库标识
    /// </summary>
    public class DBKey
    {
        /// <summary>
        /// 当前用户的目录名（各数据路径中的用户一级），未登录时为空
        /// </summary>
        public static string UserIndex { get; set; }

        /// <summary>
        /// 账户标识
        /// </summary>
        public string Key { get; set; }
    }
}
