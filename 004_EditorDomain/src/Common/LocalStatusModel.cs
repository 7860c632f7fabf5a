namespace Editor.Domain.Common
{
    /// <summary>
    /// 行的本地校验状态：一列一项（列名与错误码），以 JSON 列表存入行的 LocalStatus 列
    /// </summary>
    public class LocalStatusModel
    {
        /// <summary>
        /// 出错的列
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 错误码（取自校验结果 ValidResult.ErrorCode）
        /// </summary>
        public long ErrorCode { get; set; }

        /// <summary>
        /// 出错列的显示名
        /// </summary>
        public string ColumnDisplayName { get; set; }

        /// <summary>
        /// 错误说明
        /// </summary>
        public string ErrorInfo { get; set; }
    }
}
