using System.Collections.Generic;

namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 从其他本地账户导入推广计划：源账户与选中的推广计划
    /// </summary>
    public class ImportPlanSelect
    {
        /// <summary>
        /// 源账户的数据库
        /// </summary>
        public DBKey Key { get; set; }

        /// <summary>
        /// 选中的源推广计划：UUID为Key，导入后的推广计划名称为Value
        /// </summary>
        public Dictionary<long, string> DicSelectPlans { get; set; } = new Dictionary<long, string>();
    }
}
