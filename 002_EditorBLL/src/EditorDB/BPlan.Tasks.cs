using System;
using System.Collections.Generic;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// BPlan.BudgetScheduleWorkers/BPlan.RatioPreciseWorkers 中预算、溢价系数批量任务类的字段，BPlan.PasteRowsWorker 中复制粘贴任务类的字段（各任务类的另一半）
    /// </summary>
    public partial class BPlan
    {
        /// <summary>
        /// 数值编辑（预算、溢价系数）的任务参数
        /// </summary>
        private sealed class NumberEditState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public double aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class BudgetEditBatchState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public LocalStatusModel _ErrorModel;
            public string ValidColumn;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public NumberEditState Context;
            public Predicate<LocalStatusModel> FailedFilter;
            public Predicate<LocalStatusModel> PendingFilter;
        }

        private sealed partial class ProgressUpdater
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public LocalStatusModel _ErrorModel;
            public string ValidColumn;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public NumberEditState Context;
        }

        /// <summary>
        /// 复制粘贴计划（BPlan.PasteRowsWorker）：参数为 BPlan.DeviceRestoreDeleteWorkers 的批量删除任务参数（同样的连接、键、表格、树与树状态）
        /// </summary>
        private sealed partial class PasteCutTaskState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteTaskContext DeleteContext;
        }
    }
}
