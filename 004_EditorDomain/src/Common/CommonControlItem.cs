namespace Editor.Domain.Common
{
    /// <summary>
    /// 下拉等控件的选项：显示文本与值
    /// </summary>
    public class CommonControlItem
    {
        public string Text { get; set; }

        public object Value { get; set; }
    }
}
