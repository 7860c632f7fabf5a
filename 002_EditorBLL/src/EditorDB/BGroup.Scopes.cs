using System;
using System.Collections.Concurrent;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 单元批量任务（BGroup.11 至 BGroup.17 中按任务拆出的嵌套类）共用的状态：这些类的另一半，片段里没有
    /// </summary>
    public partial class BGroup
    {
        /// <summary>
        /// 一次恢复任务的参数
        /// </summary>
        private sealed class RestoreScopeContext
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
            public bool _aRestoreSubset;
        }

        /// <summary>
        /// 恢复任务：参数、读取的列、结果与进度
        /// </summary>
        private sealed partial class GroupRestoreScope
        {
            public RestoreScopeContext Context;
            public SqlColumn[] _SelectColumns;
            public bool _TaskResult = true;
            public ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
        }

        /// <summary>
        /// 单元复制到计划下的参数（BGroup.17 的 CopyBatchRow）
        /// </summary>
        private sealed class CopyBatchArgs
        {
            public TaskCommand aComm;
            public DbConnection aConn;
            public DBKey aKey;
            public GridIndexFactory aGridAgent;
            public TreeEditStatusFactory aTreeStatus;
            public long aNewPlanUUID;
            public long aNewPlanID;
        }

        /// <summary>
        /// 单元复制任务的结果
        /// </summary>
        private sealed class CopyBatchState
        {
            public bool _TaskResult = true;
            public CopyBatchArgs Context;
        }

        /// <summary>
        /// 复制的一个单元：原单元与新单元的UUID
        /// </summary>
        private sealed partial class CopyBatchRow
        {
            public CopyBatchState Context;
            public MGroup model;
            public long _newGuid;
        }

        /// <summary>
        /// 剪切到计划下的一个单元：其余几类子数据随之粘贴（BGroup.15 的 GroupPasteItem 只写了前六类）
        /// </summary>
        private sealed partial class GroupPasteItem
        {
            internal void PasteLinks()
            {
                this.PasteChildren(BLinks.ParentPaste);
            }

            internal void PasteShortSublinks()
            {
                this.PasteChildren(BPCShortSublinks.ParentPaste);
            }

            internal void PasteMobileShortSublinks()
            {
                this.PasteChildren(BMobileShortSublinks.ParentPaste);
            }

            internal void PasteShortGuides()
            {
                this.PasteChildren(BShortGuides.ParentPaste);
            }

            internal void PasteSublink()
            {
                this.PasteChildren(BSublink.ParentPaste);
            }

            private void PasteChildren(Func<TaskCommand, DbConnection, DBKey, GridIndexFactory, TreeEditStatusFactory, CopyCutPasteType, long, long, long, long, long, bool> aParentPaste)
            {
                PasteContext _Context = ItemsContext.BatchContext.PasteContext;
                if (ItemsContext.BatchContext._TaskResult
                    && !aParentPaste(_Context.aComm, _Context._DBHelper.Conn, _Context.aKey, _Context._GridAgent, _Context._TreeStatus,
                        CopyCutPasteType.Cut, model.UUID, ItemsContext._ParentPlan.UUID, ItemsContext._ParentPlan.ID, _newGuid, 0))
                {
                    ItemsContext.BatchContext._TaskResult = false;
                }
            }
        }
    }
}
