namespace Pro.ExControls.UserControls.Filter
{
    /// <summary>
    /// 筛选比较符
    /// </summary>
    public enum FilterSign
    {
        /// <summary>
        /// 包含
        /// </summary>
        Contain,
        /// <summary>
        /// 等于
        /// </summary>
        Equal,
        /// <summary>
        /// 大于
        /// </summary>
        Greater,
        /// <summary>
        /// 小于
        /// </summary>
        Less,
        /// <summary>
        /// 介于
        /// </summary>
        Between,
        /// <summary>
        /// 属于所选项
        /// </summary>
        In
    }
}
