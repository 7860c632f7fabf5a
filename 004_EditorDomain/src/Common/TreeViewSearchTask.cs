using System.Collections.Generic;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 树节点上的查询条件（BPlan/BGroup 的 Get*SearchWheres 按条件类型取值）
    /// </summary>
    public class TreeViewSearchTask
    {
        /// <summary>
        /// 条件类型 → 条件值（标题文字、EPause、EOnlineStatus 或 TreeViewSearchExist）
        /// </summary>
        public Dictionary<TreeViewSearchType, object> Search = new Dictionary<TreeViewSearchType, object>();
    }
}
