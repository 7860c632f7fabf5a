namespace Pro.ExControls.UserControls.Filter
{
    /// <summary>
    /// 表头筛选类型
    /// </summary>
    public enum FilterEnum
    {
        /// <summary>
        /// 文本
        /// </summary>
        TextFilter,
        /// <summary>
        /// 枚举（单选）
        /// </summary>
        EnumFilter,
        /// <summary>
        /// 数字
        /// </summary>
        DigitFilter,
        /// <summary>
        /// 日期
        /// </summary>
        DateFilter,
        /// <summary>
        /// 编辑状态
        /// </summary>
        EditStateFilter,
        /// <summary>
        /// 提示（不能再加条件）
        /// </summary>
        TipFilter,
        /// <summary>
        /// 排名
        /// </summary>
        RankFilter,
        /// <summary>
        /// 质量度
        /// </summary>
        QualityFilter,
        /// <summary>
        /// 标签
        /// </summary>
        TabsFilter
    }
}
