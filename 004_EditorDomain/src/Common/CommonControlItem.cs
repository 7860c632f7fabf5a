namespace Editor.Domain.Common
{
    /// <summary>
    /// 下拉等控件的选项：显示文本与值
    /// </summary>
    public class CommonControlItem
    {
        public string Text { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// 自定义筛选模板（仅筛选下拉的自定义项）
        /// </summary>
        public MAdSearch AdSearch { get; set; }
    }
}
