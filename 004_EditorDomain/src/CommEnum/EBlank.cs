namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 黑白样本（电话、计划的 Blank 列）
    /// </summary>
    public enum EBlank
    {
        /// <summary>
        /// 未标记
        /// </summary>
        Blank = 0,
        /// <summary>
        /// 黑样本
        /// </summary>
        Bad = 1
    }
}
