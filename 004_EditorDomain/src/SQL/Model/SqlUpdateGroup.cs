namespace Editor.Domain.SQL.Model
{
    /// <summary>
    /// 一次修改的列与值（Value 与 Column 一一对应）
    /// </summary>
    public class SqlUpdateGroup
    {
        /// <summary>
        /// 要修改的列名
        /// </summary>
        public string[] Column { get; set; }

        /// <summary>
        /// 各列的新值，顺序同 Column
        /// </summary>
        public object[] Value { get; set; }
    }
}
