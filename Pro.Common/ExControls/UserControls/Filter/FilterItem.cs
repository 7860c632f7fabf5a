namespace Pro.ExControls.UserControls.Filter
{
    /// <summary>
    /// 筛选值
    /// </summary>
    public class FilterItem
    {
        /// <summary>
        /// 显示文本
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public object Value { get; set; }
    }
}
