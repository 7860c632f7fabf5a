using Editor.Domain.SQL.Enum;

namespace Editor.Domain.SQL.Model
{
    /// <summary>
    /// 排序
    /// </summary>
    public class SqlSort
    {
        /// <summary>
        /// 表名，空时不加前缀
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 排序方向
        /// </summary>
        public ESqlOrder Order { get; set; }
    }
}
