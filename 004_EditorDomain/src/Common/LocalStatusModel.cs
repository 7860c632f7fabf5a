namespace Editor.Domain.Common
{
    /// <summary>
    /// 行的本地状态（校验错误）：出错的列与错误码，存为 LocalStatus 列中的 JSON 列表
    /// </summary>
    public class LocalStatusModel
    {
        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public long ErrorCode { get; set; }
    }
}
