namespace Editor.Domain.Error
{
    /// <summary>
    /// 一项校验的结果
    /// </summary>
    public class ValidResult
    {
        /// <summary>
        /// 是否有错
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// 错误码（无错为0）
        /// </summary>
        public long ErrorCode { get; set; }

        /// <summary>
        /// 被校验行的 UUID
        /// </summary>
        public long UUID { get; set; }

        /// <summary>
        /// 被校验的列
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 错误说明（取自错误码表）
        /// </summary>
        public string Message { get; set; }
    }
}
