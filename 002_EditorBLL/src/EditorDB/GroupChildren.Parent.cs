using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;

namespace Editor.BLL.EditorDB
{
    // 单元删除时对子数据的调用（BGroup.DeleteReAddRows 调用）：BGuides 与 BMobileShortSublinks 的片段里没有 ParentDelete，交给 GroupChildren。
    // 其余各类子数据的 ParentRestore/ParentDelete/ParentDeleteReAdd/ParentPaste 都在各自的片段里。

    public partial class BGuides
    {
        /// <summary>
        /// 单元删除时删除其下的数据
        /// </summary>
        public static bool ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            return GroupChildren.Delete(aComm, aConn, aGridAgent, aTreeStatus, DalFactory.EditorDB.Guides, EDataType.Guides, aUUID);
        }
    }

    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// 单元删除时删除其下的数据
        /// </summary>
        public static bool ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            return GroupChildren.Delete(aComm, aConn, aGridAgent, aTreeStatus, DalFactory.EditorDB.MobileShortSublinks, EDataType.MobileShortSublinks, aUUID);
        }
    }
}
