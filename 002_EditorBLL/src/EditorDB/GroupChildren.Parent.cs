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

    public partial class BLinks
    {
        /// <summary>
        /// 单元恢复时恢复其下的数据
        /// </summary>
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            return GroupChildren.Restore(aComm, aConn, aGridAgent, aTreeStatus, DalFactory.EditorDB.Links, EDataType.Links, aUUID);
        }

        /// <summary>
        /// 单元删除时删除其下的数据
        /// </summary>
        public static bool ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            return GroupChildren.Delete(aComm, aConn, aGridAgent, aTreeStatus, DalFactory.EditorDB.Links, EDataType.Links, aUUID);
        }

        /// <summary>
        /// 单元删除重建时把其下的数据复制到新单元
        /// </summary>
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            return GroupChildren.DeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, DalFactory.EditorDB.Links, EDataType.Links, aOldGroupUUID, aNewPlanUUID, aNewGroupUUID);
        }

        /// <summary>
        /// 单元粘贴时复制或移动其下的数据
        /// </summary>
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            return GroupChildren.Paste(aComm, aConn, aKey, aGridAgent, aTreeStatus, DalFactory.EditorDB.Links, EDataType.Links, aEditType, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
        }
    }

    public partial class BPCShortSublinks
    {
        /// <summary>
        /// 单元删除重建时把其下的数据复制到新单元
        /// </summary>
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            return GroupChildren.DeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, DalFactory.EditorDB.PCShortSublinks, EDataType.PCShortSublinks, aOldGroupUUID, aNewPlanUUID, aNewGroupUUID);
        }

        /// <summary>
        /// 单元粘贴时复制或移动其下的数据
        /// </summary>
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            return GroupChildren.Paste(aComm, aConn, aKey, aGridAgent, aTreeStatus, DalFactory.EditorDB.PCShortSublinks, EDataType.PCShortSublinks, aEditType, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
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

        /// <summary>
        /// 单元删除重建时把其下的数据复制到新单元
        /// </summary>
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            return GroupChildren.DeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, DalFactory.EditorDB.MobileShortSublinks, EDataType.MobileShortSublinks, aOldGroupUUID, aNewPlanUUID, aNewGroupUUID);
        }

        /// <summary>
        /// 单元粘贴时复制或移动其下的数据
        /// </summary>
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            return GroupChildren.Paste(aComm, aConn, aKey, aGridAgent, aTreeStatus, DalFactory.EditorDB.MobileShortSublinks, EDataType.MobileShortSublinks, aEditType, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
        }
    }
}
