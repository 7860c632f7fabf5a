using System.Collections.Generic;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 树查询任务：每个查询类型对应一个查询值（名称、暂停状态、在线状态、子数据是否存在）
    /// </summary>
    public class TreeViewSearchTask
    {
        public Dictionary<TreeViewSearchType, object> Search { get; set; } = new Dictionary<TreeViewSearchType, object>();
    }
}
