namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 团队任务关联的一行数据（所指数据行的 UUID）
    /// </summary>
    public class MTaskNewLink
    {
        /// <summary>
        /// 关联数据行的 UUID
        /// </summary>
        public long UUID { get; set; }
    }
}
