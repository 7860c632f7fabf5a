using System.Collections.Generic;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 按条件批量编辑的一批数据（UUID）
    /// </summary>
    public class TaskItem
    {
        public List<long> TaskUuid { get; set; }
    }

    /// <summary>
    /// 按条件批量复制或移动到一个单元：直接给出的各批UUID、查询条件与目标单元
    /// </summary>
    public class TableCopy
    {
        public List<TaskItem> TaskItems { get; set; }

        public List<SqlWhere> AdvQueryParm { get; set; }

        public int QueryCount { get; set; }

        public MGroup ParentGroup { get; set; }
    }
}
