using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 按单元的高级编辑（BSublink.BackupByGroup）的参数：账户、任务、表格与树状态、目标单元
    /// </summary>
    public class GForAdvEdit
    {
        public DBKey aKey;

        public TaskCommand aComm;

        public GridIndexFactory aGridAgent;

        public TreeEditStatusFactory aTreeStatus;

        public MGroup aParent;
    }
}
