using System.Collections.Generic;
using Editor.Domain.SQL.Enum;

namespace Editor.Domain.SQL.Model
{
    /// <summary>
    /// 查询条件
    /// </summary>
    public class SqlWhere
    {
        /// <summary>
        /// 与前一条件的连接方式
        /// </summary>
        public ESqlConnectionSign ConnectionSign { get; set; }

        /// <summary>
        /// 比较方式
        /// </summary>
        public ESqlSearchSign SearchSign { get; set; }

        /// <summary>
        /// 表名，空时不加前缀
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 比较值
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// 某某之间的上限值
        /// </summary>
        public object EndValue { get; set; }

        /// <summary>
        /// 包含/不包含的值列表
        /// </summary>
        public List<long> Values { get; set; }

        /// <summary>
        /// 括号内的一组条件（不为空时取代本条件的列与值，如多行搜索的“或”）
        /// </summary>
        public List<SqlWhere> Group { get; set; }
    }
}
