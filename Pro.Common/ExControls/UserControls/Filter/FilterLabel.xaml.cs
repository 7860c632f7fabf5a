namespace Pro.ExControls.UserControls.Filter
{
    /// <summary>
    /// 快捷过滤类型
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 按标签
        /// </summary>
        FilterLabel,
        /// <summary>
        /// 按关键字
        /// </summary>
        FilterText
    }
}
