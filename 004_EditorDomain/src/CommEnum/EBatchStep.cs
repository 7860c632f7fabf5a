namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// Batch wizard steps in the order they run: edit, then check, then perform.
    /// </summary>
    public enum EBatchStep
    {
        /// <summary>
        /// 编辑
        /// </summary>
        Edit,
        /// <summary>
        /// 检查
        /// </summary>
        Check,
        /// <summary>
        /// 批量操作
        /// </summary>
        Work
    }
}
