using Report.Model.SQL.Enum;

namespace Report.Model.SQL.Enum
{
    /// <summary>
    /// 条件之间的连接
    /// </summary>
    public enum ESqlConnectionSign
    {
        And,
        OR
    }

    /// <summary>
    /// 条件的比较方式
    /// </summary>
    public enum ESqlSearchSign
    {
        Equal,
        Between,
        IN
    }

    /// <summary>
    /// 排序方向
    /// </summary>
    public enum ESqlOrder
    {
        Asc,
        Desc
    }
}

namespace Report.Model.SQL.Model
{
    /// <summary>
    /// 查询条件：Between 与 IN 的 Value 为 object[]
    /// </summary>
    public class SqlWhere
    {
        public ESqlConnectionSign Connection { get; set; }

        public ESqlSearchSign Search { get; set; }

        public string ColumnName { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// 查询的列
    /// </summary>
    public class SqlColumn
    {
        public string ColumnName { get; set; }

        public string TableName { get; set; }
    }

    /// <summary>
    /// 排序的列
    /// </summary>
    public class SqlSort
    {
        public string ColumnName { get; set; }

        public string TableName { get; set; }

        public ESqlOrder Order { get; set; }
    }
}
