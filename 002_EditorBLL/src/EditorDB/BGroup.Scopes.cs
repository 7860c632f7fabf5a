using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 单元批量任务（BGroup 各 *Rows 片段中按任务拆出的嵌套类）共用的状态：这些类的另一半，片段里没有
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
        /// 单元复制到计划下的参数（BGroup.CopyBatchRows 的 CopyBatchRow）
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
        /// 剪切到计划下的一个单元：其余几类子数据随之粘贴（BGroup.SavePricePasteRows 的 GroupPasteItem 只写了前六类）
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

        #region 批量操作实现（BGroup.BatchAddPause 的实例方法）所用的任务状态

        /// <summary>
        /// 一次批量操作的连接与事务
        /// </summary>
        private DBHelper _DBHelper;

        /// <summary>
        /// 表格索引的变化
        /// </summary>
        private GridIndexFactory _GridAgent;

        /// <summary>
        /// 树节点的变化
        /// </summary>
        private TreeNodeFactory _TreeAgent;

        /// <summary>
        /// 树节点编辑状态
        /// </summary>
        private TreeEditStatusFactory _TreeStatus;

        /// <summary>
        /// 在一个账户上做批量操作的实例：连接（事务由调用方开始、提交）与各状态的收集
        /// </summary>
        public BGroup(DBKey aKey)
        {
            this._DBHelper = new DBHelper(aKey);
            this._GridAgent = new GridIndexFactory(aKey);
            this._TreeAgent = new TreeNodeFactory(aKey);
            this._TreeStatus = new TreeEditStatusFactory(aKey);
        }

        /// <summary>
        /// 任务的各行（TaskCommand.Tasks）按 EditorConfig.TaskCount 分批，并行交给 aTask
        /// </summary>
        private static void EachTask(TaskCommand aComm, DBKey aKey, Action<List<long>> aTask)
        {
            if (aComm.Tasks == null || aComm.Tasks.Count == 0)
            {
                return;
            }
            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aComm.Tasks, EditorConfig.TaskCount), aTask);
        }

        #endregion
    }
}
