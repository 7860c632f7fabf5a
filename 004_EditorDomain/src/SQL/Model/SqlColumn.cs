namespace Editor.Domain.SQL.Model
{
    /// <summary>
    /// 查询列
    /// </summary>
    public class SqlColumn
    {
        public SqlColumn()
        {
        }

        public SqlColumn(string aColumnName)
        {
            this.ColumnName = aColumnName;
        }

        public SqlColumn(string aColumnName, string aTableName)
        {
            this.ColumnName = aColumnName;
            this.TableName = aTableName;
        }

        /// <summary>
        /// 列名（也可是 count(*) 之类的表达式）
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 表名，空时不加前缀
        /// </summary>
        public string TableName { get; set; }
    }
}
