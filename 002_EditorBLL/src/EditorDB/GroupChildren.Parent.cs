using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;

namespace Editor.BLL.EditorDB
{
    // 单元的删除、恢复、删除重建与粘贴对各类子数据的调用（BGroup.6 至 BGroup.17 调用），都交给 GroupChildren。
    // 各子数据业务类待编译的片段（如 BKeyword.5/.6/.7/.9）另有同名的完整写法，编入时保留较完整的一份。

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
