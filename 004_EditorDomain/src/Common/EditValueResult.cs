namespace Editor.Domain.Common
{
    /// <summary>
    /// 一个值的文字编辑结果
    /// </summary>
    public class WordEditResult
    {
        /// <summary>
        /// 值是否改变
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 编辑后的值
        /// </summary>
        public string NewValue { get; set; }
    }

    /// <summary>
    /// 一个 URL 的编辑结果
    /// </summary>
    public class URLEditResult : WordEditResult
    {
    }
}
