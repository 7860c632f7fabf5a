/*
 * Applies one bulk edit to a batch of plan rows selected by UUID and writes each row back to the
 * database. The nested task classes share one loop: build a select, an update and a tag command
 * once per batch; then, for each row read, mark an untagged row as updated, set the edited field,
 * stamp the update time, execute the update, record the plan in the tree edit status and report
 * progress. Each task object holds a shared `_TaskResult` flag and a running count, so an
 * exception in one batch logs, clears the flag and stops every later batch. The state classes
 * carry the edited value, the connection, the cancel/progress command and the tree helpers that
 * the tasks read.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;
using Editor.DalInterface;
using Editor.DalInterface.Basic;
using System.Data.Common;
using Editor.Domain.Config;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 计划-批量修改
    /// </summary>
    public partial class BPlan
    {
        private sealed partial class ProgressUpdater
        {
            /// <summary>
            /// Sets the price ratio on every plan whose UUID is in `taskUuid`. It also rewrites the
            /// row's local validation status list for `ValidColumn`, either replacing that column's
            /// entries with `_ErrorModel` or removing them.
            /// </summary>
            internal void ProcessPlans(List<long> taskUuid)
            {
                try
                {
                    // A failure recorded earlier on this object, or a cancel request, makes the
                    // whole batch a no-op before any command is built.
                    if (!_TaskResult) { return; }
                    if (Context.aComm.IsCancel) { return; }

                    //生成查询条件
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // The batch's UUID list becomes a single contains condition, so only the plans
                    // passed in are read.
                    SqlWhere _WhereUuid = BPlan.PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    _Wheres.Add(_WhereUuid);
                    //执行查询
                    DbCommand selectCommand = BPlan.PlanDal.GetSelectCommand(Context._DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                    //生成修改对象
                    DbCommand updateCommand = BPlan.PlanDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    // All three commands are created once per batch and reused for every row; only
                    // their parameters change inside the loop.
                    DbCommand defaultCommand = BPlan.PlanDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader reader = BPlan.PlanDal.ExecuteReader(selectCommand))
                    {
                        // With a null reader the loop is skipped, so nothing is updated and no
                        // progress is reported for this batch.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // The flag and cancel checks are repeated per row, so a cancel
                                // stops the batch between two row updates rather than only at its
                                // start.
                                if (!_TaskResult) { return; }
                                if (Context.aComm.IsCancel) { return; }

                                MPlan _Model = new MPlan();
                                // Only the columns in `_SelectColumns` are copied into the model,
                                // so every value the loop reads or writes back must be among them.
                                BPlan.ReaderToModel(reader, _Model, _SelectColumns);
                                //本地校验状态
                                List<LocalStatusModel> _StatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                // Example: a stored list holding entries for `ValidColumn` and for
                                // another column, with `_ErrorModel` set, ends with the other
                                // column's entry plus `_ErrorModel`. With no error model it ends
                                // with just the other column's entry. When the list deserializes
                                // to null it is started empty only in the error case.
                                if (_ErrorModel != null)
                                {
                                    if (_StatusList == null)
                                    {
                                        _StatusList = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        _StatusList.RemoveAll(IsErrorColumnMatch);
                                    }
                                    _StatusList.Add(_ErrorModel);
                                }
                                else if (_StatusList != null)
                                {
                                    _StatusList.RemoveAll(IsStatusColumnMatch);
                                }
                                // An empty result is stored as an empty string rather than as an
                                // empty JSON array.
                                if (_StatusList == null || _StatusList.Count == 0)
                                {
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_StatusList);
                                }
                                //原未标记数据，批量修改后 标记为标记
                                if (_Model.Tag == ETagType.Default)
                                {
                                    // Only a Default tag is raised to Update; any other tag is
                                    // left as it was read.
                                    _Model.Tag = ETagType.Update;
                                }
                                //重新设置待修改的值
                                _Model.PriceRatio = Context.aData;
                                // Every row in the run gets the same `_UpdateTime`, taken from
                                // this object rather than from the clock per row.
                                _Model.LastUpdateTime = _UpdateTime;
                                //修改数据
                                BPlan.PlanDal.SetParameter(updateCommand, JW_Plan.UUID, _Model.UUID);
                                BPlan.PlanDal.SetParameter(updateCommand, _Model, _UpdateColumns);
                                BPlan.PlanDal.ExecuteNonQuery(updateCommand);

                                //重新读取状态(节点状态为已标记)
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    // The tag command runs only when `IgnoreTagCheck` is 0, and
                                    // only after the row itself has been updated.
                                    BPlan.PlanDal.SetParameter(defaultCommand, JW_Plan.UUID, _Model.UUID);
                                    BPlan.PlanDal.ExecuteNonQuery(defaultCommand);
                                }
                                // Each written plan is added to the tree edit status so the tree
                                // can refresh the status of that node.
                                Context._TreeStatus.Add(EDataType.Plan, _Model.UUID);

                                //更新进度值
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // The counter is passed by reference and then reported against
                                // `_TaskTotalCount`, which is set outside this method.
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and clears `_TaskResult`, so this call and every
                    // later call on the object return early.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                    return;
                }
            }

            /// <summary>
            /// Used with `RemoveAll` when an error model is being added, so the new error replaces
            /// any existing entry for the same column.
            /// </summary>
            internal bool IsErrorColumnMatch(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }

            /// <summary>
            /// Used with `RemoveAll` when there is no error model; it matches on the same column as
            /// `IsErrorColumnMatch`, so the column's stale entries are cleared.
            /// </summary>
            internal bool IsStatusColumnMatch(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }
        }

        /// <summary>
        /// Values shared by precise-edit batches: the cancel/progress command, the database
        /// connection holder, the precise value to assign and the tree edit status collector.
        /// </summary>
        private sealed class PreciseTaskState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public EPrecise aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class PrecisePlanTask
        {
            /// <summary>
            /// A bool defaults to false and each call returns at once when this is false, so the
            /// caller must set it to true before the first batch.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PreciseTaskState PreciseState;

            /// <summary>
            /// Same loop as `ProcessPlans`, but it assigns `PreciseState.aData` to the plan's
            /// Precise field and leaves `LocalStatus` untouched.
            /// </summary>
            internal void ProcessPrecise(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) { return; }
                    if (PreciseState.aComm.IsCancel) { return; }

                    //生成查询条件
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    SqlWhere _WhereUuid = BPlan.PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    _Wheres.Add(_WhereUuid);
                    //执行查询
                    DbCommand selectCommand = BPlan.PlanDal.GetSelectCommand(PreciseState._DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                    //生成修改对象
                    DbCommand updateCommand = BPlan.PlanDal.GetUpdateCommand(PreciseState._DBHelper.Conn, 0, _UpdateColumns);
                    // The update and tag commands are built once here and rebound to each row's
                    // UUID inside the loop.
                    DbCommand defaultCommand = BPlan.PlanDal.GetDefaultTagCommand(PreciseState._DBHelper.Conn, 0);

                    using (DbDataReader reader = BPlan.PlanDal.ExecuteReader(selectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult) { return; }
                                if (PreciseState.aComm.IsCancel) { return; }

                                MPlan _Model = new MPlan();
                                // The model starts empty, so fields outside `_SelectColumns` keep
                                // their defaults and must not be among `_UpdateColumns`.
                                BPlan.ReaderToModel(reader, _Model, _SelectColumns);
                                //原未标记数据，批量修改后 标记为标记
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }
                                //重新设置待修改的值
                                _Model.Precise = PreciseState.aData;
                                // Each row in the batch receives the same precise value from the
                                // shared state.
                                _Model.LastUpdateTime = _UpdateTime;
                                //修改数据
                                BPlan.PlanDal.SetParameter(updateCommand, JW_Plan.UUID, _Model.UUID);
                                BPlan.PlanDal.SetParameter(updateCommand, _Model, _UpdateColumns);
                                BPlan.PlanDal.ExecuteNonQuery(updateCommand);

                                //重新读取状态(节点状态为已标记)
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    BPlan.PlanDal.SetParameter(defaultCommand, JW_Plan.UUID, _Model.UUID);
                                    BPlan.PlanDal.ExecuteNonQuery(defaultCommand);
                                }
                                // The plan is recorded in the tree edit status only after its
                                // update and optional tag command have run.
                                PreciseState._TreeStatus.Add(EDataType.Plan, _Model.UUID);

                                //更新进度值
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                PreciseState.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    // Clearing the flag here also stops other batches given to this same object.
                    _TaskResult = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Pause batches need a tree node factory as well as the edit status collector, because the
        /// pause flag is also reflected on the tree node.
        /// </summary>
        private sealed class PauseTaskState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public EPause aData;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Holds the result flag, column lists, timestamp and progress counters that every pause
        /// batch run by this object shares.
        /// </summary>
        private sealed class PausePlanTask
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PauseTaskState PauseState;

            /// <summary>
            /// Sets the plan's Pause field to `PauseState.aData`, writes the row, and after the
            /// optional tag command calls `UpdatePause` on the tree agent with the new value before
            /// recording the edit status.
            /// </summary>
            internal void ProcessPause(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) { return; }
                    if (PauseState.aComm.IsCancel) { return; }

                    //生成查询条件
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    SqlWhere _WhereUuid = BPlan.PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    _Wheres.Add(_WhereUuid);
                    //执行查询
                    DbCommand selectCommand = BPlan.PlanDal.GetSelectCommand(PauseState._DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                    //生成修改对象
                    DbCommand updateCommand = BPlan.PlanDal.GetUpdateCommand(PauseState._DBHelper.Conn, 0, _UpdateColumns);
                    // Built once per batch; `SetParameter` sets its UUID for each row before it
                    // runs.
                    DbCommand defaultCommand = BPlan.PlanDal.GetDefaultTagCommand(PauseState._DBHelper.Conn, 0);

                    using (DbDataReader reader = BPlan.PlanDal.ExecuteReader(selectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult) { return; }
                                // A cancel seen here leaves any rows already processed in this
                                // batch updated.
                                if (PauseState.aComm.IsCancel) { return; }

                                MPlan _Model = new MPlan();
                                BPlan.ReaderToModel(reader, _Model, _SelectColumns);
                                //原未标记数据，批量修改后 标记为标记
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }
                                //重新设置待修改的值
                                _Model.Pause = PauseState.aData;
                                // The timestamp is shared by all rows of the run.
                                _Model.LastUpdateTime = _UpdateTime;
                                //修改数据
                                BPlan.PlanDal.SetParameter(updateCommand, JW_Plan.UUID, _Model.UUID);
                                BPlan.PlanDal.SetParameter(updateCommand, _Model, _UpdateColumns);
                                BPlan.PlanDal.ExecuteNonQuery(updateCommand);

                                //重新读取状态(节点状态为已标记)
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    BPlan.PlanDal.SetParameter(defaultCommand, JW_Plan.UUID, _Model.UUID);
                                    BPlan.PlanDal.ExecuteNonQuery(defaultCommand);
                                }
                                //重载暂停节点
                                PauseState._TreeAgent.UpdatePause(_Model.UUID, _Model.Pause);
                                // This runs after the tree agent has received the new pause value
                                // for the same UUID.
                                PauseState._TreeStatus.Add(EDataType.Plan, _Model.UUID);

                                //更新进度值
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                PauseState.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Values shared by search-intention batches: command, connection holder, intention value
        /// and edit status collector.
        /// </summary>
        private sealed class SearchTaskState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public ESearchIntention aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Holds the result flag, column lists, timestamp and progress counters for the
        /// search-intention batches run by this object.
        /// </summary>
        private sealed class SearchPlanTask
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public SearchTaskState SearchState;

            /// <summary>
            /// Same per-row flow as the precise and pause tasks; the only field changed besides tag
            /// and timestamp is SearchIntention.
            /// </summary>
            internal void ProcessSearch(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) { return; }
                    if (SearchState.aComm.IsCancel) { return; }

                    //生成查询条件
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    SqlWhere _WhereUuid = BPlan.PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    _Wheres.Add(_WhereUuid);
                    //执行查询
                    DbCommand selectCommand = BPlan.PlanDal.GetSelectCommand(SearchState._DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                    //生成修改对象
                    DbCommand updateCommand = BPlan.PlanDal.GetUpdateCommand(SearchState._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand defaultCommand = BPlan.PlanDal.GetDefaultTagCommand(SearchState._DBHelper.Conn, 0);

                    using (DbDataReader reader = BPlan.PlanDal.ExecuteReader(selectCommand))
                    { 
                        // When no reader comes back, the batch ends without updates or progress.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult) { return; }
                                if (SearchState.aComm.IsCancel) { return; }

                                MPlan _Model = new MPlan();
                                BPlan.ReaderToModel(reader, _Model, _SelectColumns);
                                //原未标记数据，批量修改后 标记为标记
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }
                                //重新设置待修改的值
                                _Model.SearchIntention = SearchState.aData;
                                // The row is then written with the columns listed in
                                // `_UpdateColumns`, so SearchIntention and LastUpdateTime must be
                                // among them for these values to reach the database.
                                _Model.LastUpdateTime = _UpdateTime;
                                
                                //修改数据
                                BPlan.PlanDal.SetParameter(updateCommand, JW_Plan.UUID, _Model.UUID);
                                BPlan.PlanDal.SetParameter(updateCommand, _Model, _UpdateColumns);
                                BPlan.PlanDal.ExecuteNonQuery(updateCommand);

                                //重新读取状态(节点状态为已标记)
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    BPlan.PlanDal.SetParameter(defaultCommand, JW_Plan.UUID, _Model.UUID);
                                    BPlan.PlanDal.ExecuteNonQuery(defaultCommand);
                                }
                                SearchState._TreeStatus.Add(EDataType.Plan, _Model.UUID);

                                //更新进度值
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Progress is reported after each row, not once per batch.
                                SearchState.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                    return;
                }
            }
        }

        /// <summary>
        /// State for negative-word edits: the word model with its delete lists, a key, the edit
        /// status collector and two predicates over ids.
        /// </summary>
        private sealed class NegativeWordState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public NegativeWordModel aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            /// <summary>
            /// These predicate fields can hold the two membership checks below, which let list
            /// methods such as `RemoveAll` filter ids.
            /// </summary>
            public Predicate<long> CommonNegativePredicate;
            public Predicate<long> CommonExactNegativePredicate;

            internal bool IsCommonNegative(long e)
            {
                // True when the id is in `CommonNegativeDelete`; an id absent from that list
                // yields false.
                return aData.CommonNegativeDelete.Contains(e);
            }

            internal bool IsCommonExactNegative(long e)
            {
                // True when the id is in `CommonExactNegativeDelete`, the exact-match counterpart
                // of `IsCommonNegative`.
                return aData.CommonExactNegativeDelete.Contains(e);
            }
        }

        private sealed partial class NegativeUpdateTask
        {
            /// <summary>
            /// Like the other tasks, these fields hold the shared result flag, the column lists,
            /// the timestamp and the progress counters, with `NegativeState` supplying the values.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public NegativeWordState NegativeState;
        }
    }
}
