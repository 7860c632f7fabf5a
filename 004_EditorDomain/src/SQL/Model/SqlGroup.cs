using System.Collections.Generic;

namespace Editor.Domain.SQL.Model
{
    /// <summary>
    /// 条件组：组内条件加括号后与其它条件以 AND 相连
    /// </summary>
    public class SqlGroup
    {
        /// <summary>
        /// 组内条件
        /// </summary>
        public List<SqlWhere> DBWheres { get; set; }
    }
}
