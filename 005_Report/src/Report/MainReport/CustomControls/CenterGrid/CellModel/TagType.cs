namespace Report.MainReport.CustomControls.CenterGrid.CellModel
{
    /// <summary>
    /// 标签类型
    /// </summary>
    public enum TagType
    {
        /// <summary>
        /// 未正确设置
        /// </summary>
        None,
        /// <summary>
        /// 新建
        /// </summary>
        Add,
        /// <summary>
        /// 更新
        /// </summary>
        Update,
        /// <summary>
        /// 删除
        /// </summary>
        Delete
    }
}
