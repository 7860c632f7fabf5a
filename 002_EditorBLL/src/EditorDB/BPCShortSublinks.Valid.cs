using System.Collections.Generic;
using System.Data.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// ConflictValid 每个上级单元一次的冲突清理（代码中没有短子链的冲突规则，与移动短子链相同，不改任何行）
        /// </summary>
        private sealed class ConflictClearClosure
        {
            public DbConnection aConn;

            internal void ClearConflicts(long aParentUuid)
            {
            }
        }

        /// <summary>
        /// UpdateDefaultTag 每批一次的默认值标记复位（表中没有默认值标记列，与移动短子链相同，不改任何行）
        /// </summary>
        private sealed class DefaultTagClosure
        {
            public DbConnection aConn;
            public List<long> aIndexs;

            internal void ResetDefaultTags(List<long> aBatch)
            {
            }
        }
    }
}
