/*
 * Runs the per-chunk database work for several bulk plan edits: setting a budget, merging added or
 * removed weekly hours into a schedule, and overwriting a schedule with one fixed string. It also
 * holds the state used for a start-date edit. Each worker object holds a context with the task
 * command used for cancel checks and progress, the DB helper whose connection builds the commands,
 * the new value, and the tree edit-status collector. A worker call takes a list of plan UUIDs,
 * selects those rows, and rewrites each row's per-column error list in LocalStatus. It then sets
 * the edited column and LastUpdateTime, writes the row back, optionally runs the default-tag
 * command and reports progress. The _TaskResult flag and the progress counter live on the worker,
 * so a failure stops every later call on that object and the count carries across calls.
 */
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Validate;
using Editor.Domain.Config;
using Editor.Domain.Error;
using System.Linq;

namespace Editor.BLL.EditorDB
{
    ///<summary>
    ///数据层 档期表[JW_PLAN]操作
    ///</summary>
    public partial class BPlan
    {
        #region 批量编辑预算
        private sealed partial class BudgetEditBatchState
        {
            /// <summary>
            /// Handles one chunk of the bulk budget edit. _ErrorModel and Context.aData are the
            /// same for every row, so one validation result and one budget value are applied to
            /// every plan in the chunk.
            /// </summary>
            internal void ApplyErrorStatus(List<long> taskUuid)
            {
                try
                {
                    // _TaskResult is shared by every call on this object; once a call has failed
                    // and cleared it, later chunks return here without touching the database.
                    if (!_TaskResult)  //意外终止
                    {
                        return;
                    }
                    // Cancellation is checked before the query and again for each row, so a cancel
                    // takes effect between rows and leaves earlier rows as written.
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    // A single containment condition on UUID selects every plan in this chunk with
                    // one query.
                    SqlWhere where = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    wheres.Add(where);

                    // The three commands are built once per call and reused for every row; only
                    // their parameter values change inside the loop.
                    DbCommand selectComm = PlanDal.GetSelectCommand(Context._DBHelper.Conn, wheres, null, null, _SelectColumns);
                    DbCommand updateComm = PlanDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand defaultTagComm = PlanDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    // 查找记录
                    using (DbDataReader oReader = PlanDal.ExecuteReader(selectComm))
                    {
                        // With a null reader no row is processed, nothing is reported and the call
                        // ends without setting the failure flag.
                        if (oReader != null)
                        {
                            while (oReader.Read())
                            {
                                // Re-checked per row so a failure recorded elsewhere on this
                                // object stops the loop before the next write.
                                if (!_TaskResult)//意外终止
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                // 读取记录
                                MPlan modelExist = new MPlan();
                                // Only the _SelectColumns are copied into the model, so each of
                                // the _UpdateColumns must either be selected here or be set in
                                // this loop, or the update would write a value that was never
                                // loaded.
                                ReaderToModel(oReader, modelExist, _SelectColumns);
                                //修改错误标签
                                List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(modelExist.LocalStatus);
                                // With an error for this batch, any older entry for the same
                                // column is removed before the new one is added, so a row keeps at
                                // most one entry for ValidColumn. The predicate is created once
                                // and cached in FailedFilter.
                                if (_ErrorModel != null)
                                {
                                    // A row with no stored status list starts a fresh list, so
                                    // there is nothing to remove before adding.
                                    if (localStatus == null)
                                        localStatus = new List<LocalStatusModel>();
                                    else
                                        localStatus.RemoveAll(FailedFilter ?? (FailedFilter = IsSameColumn));
                                    localStatus.Add(_ErrorModel);
                                }
                                else if (localStatus != null)
                                {
                                    // Without an error only entries for ValidColumn are dropped.
                                    // For example, entries for Budget and Schedule with
                                    // ValidColumn set to Budget leave just the Schedule entry.
                                    localStatus.RemoveAll(PendingFilter ?? (PendingFilter = IsSameColumnFallback));
                                }
                                // An empty list is stored as an empty string rather than an empty
                                // JSON array.
                                if (localStatus == null || localStatus.Count == 0)
                                    modelExist.LocalStatus = "";
                                else
                                    modelExist.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                //检查完成
                                if (modelExist.Tag == Domain.CommEnum.ETagType.Default)
                                    modelExist.Tag = Domain.CommEnum.ETagType.Default;

                                // Every row in the chunk receives the same budget value from the
                                // shared context.
                                modelExist.Budget = Context.aData;

                                modelExist.LastUpdateTime = _UpdateTime;

                                // 执行修改
                                PlanDal.SetParameter(updateComm, JW_Plan.UUID, modelExist.UUID);
                                // The UUID parameter is bound first and the update columns are
                                // copied from the model, so the update is aimed at this one plan.
                                PlanDal.SetParameter(updateComm, modelExist, _UpdateColumns);
                                PlanDal.ExecuteNonQuery(updateComm);
                                // The default-tag command runs for the same UUID only when
                                // IgnoreTagCheck is exactly 0; any other value skips it.
                                if (Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                {
                                    PlanDal.SetParameter(defaultTagComm, JW_Plan.UUID, modelExist.UUID);
                                    PlanDal.ExecuteNonQuery(defaultTagComm);
                                }
                                // Reached only after the update ran without throwing, because an
                                // exception jumps straight to the catch block.
                                Context._TreeStatus.Add(Domain.CommEnum.EDataType.Plan, modelExist.UUID);  //树添加编辑状态

                                // The counter lives on this object, so progress accumulates across
                                // chunks toward _TaskTotalCount. For example, two chunks of 50
                                // rows with a total of 100 report 1 through 100.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception is logged and clears _TaskResult, which ends this chunk and
                    // makes later chunks return at once; nothing here undoes rows written before
                    // the failure.
                    ServiceLocator.GetLogParent().Print.Error(e);
                    _TaskResult = false;
                }
            }

            /// <summary>
            /// RemoveAll predicate used when the batch has an error: it is true for status entries
            /// whose ColumnName equals ValidColumn.
            /// </summary>
            internal bool IsSameColumn(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }

            /// <summary>
            /// Applies the same ColumnName test and is used when the batch has no error, to clear
            /// the stored entry for ValidColumn.
            /// </summary>
            internal bool IsSameColumnFallback(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }
        }
        #endregion
        #region 批量编辑投放时段
        /// <summary>
        /// Shared input for the schedule bulk edit. It holds the task command for cancel checks and
        /// progress, the DB helper whose connection builds commands, the add and delete hour lists,
        /// and the tree edit-status collector.
        /// </summary>
        private sealed class ScheduleEditState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            /// <summary>
            /// CommonScheduleDelete and CommonScheduleAdd hold per-week hour arrays; either may be
            /// null or empty, and then that merge step is skipped.
            /// </summary>
            public ScheduleEditModel aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// The merged schedule depends on what each row already held, so this worker validates
        /// every row on its own instead of using one error model for the chunk.
        /// </summary>
        private sealed class ScheduleEditBatchState
        {
            /// <summary>
            /// Starts the run true and is cleared on any exception; every later call then returns
            /// at once.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public ScheduleEditState Context;

            /// <summary>
            /// For each plan in the chunk, this merges the stored weekly schedule with the delete
            /// list and then the add list. It validates the result, updates the Schedule error
            /// entry in LocalStatus, and writes the schedule back sorted by week.
            /// </summary>
            internal void ApplyScheduleUpdates(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)  //意外终止
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    wheres.Add(where);

                    DbCommand selectComm = PlanDal.GetSelectCommand(Context._DBHelper.Conn, wheres, null, null, _SelectColumns);
                    DbCommand updateComm = PlanDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand defaultTagComm = PlanDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    // 查找记录
                    using (DbDataReader oReader = PlanDal.ExecuteReader(selectComm))
                    {
                        if (oReader != null)
                        {
                            while (oReader.Read())
                            {
                                // A fresh scope per row carries the column name that the
                                // LocalStatus removal predicates below compare against.
                                ValidationStatusScope scope = new ValidationStatusScope();

                                if (!_TaskResult)//意外终止
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                // 读取记录
                                MPlan modelExist = new MPlan();
                                ReaderToModel(oReader, modelExist, _SelectColumns);
                                //投放时间-移除处理
                                List<PlanScheduleModel> plans = JsonHelper.Deserialize<List<PlanScheduleModel>>(modelExist.Schedule);
                                // A null result is treated as an empty schedule, so only the add
                                // list can contribute weeks.
                                if (plans == null)
                                    plans = new List<PlanScheduleModel>();
                                // The dictionary is keyed by week number; if the stored list
                                // repeats a week, the later entry wins.
                                Dictionary<int, PlanScheduleModel> plandic = new Dictionary<int, PlanScheduleModel>();
                                foreach (PlanScheduleModel plan in plans)
                                {
                                    plandic[plan.week] = plan;
                                }
                                // Deletion runs before addition, so an hour listed in both lists
                                // ends at 1. For example, stored 1 minus 1 gives 0, and adding 1
                                // gives 1.
                                if (Context.aData.CommonScheduleDelete != null && Context.aData.CommonScheduleDelete.Count > 0)
                                {
                                    if (plandic != null && plandic.Count > 0)
                                    {

                                        foreach (PlanScheduleModel plan in Context.aData.CommonScheduleDelete)
                                        {
                                            // Weeks in the delete list that this row does not have
                                            // are ignored.
                                            if (plandic.ContainsKey(plan.week))
                                            {
                                                PlanScheduleModel p = plandic[plan.week];
                                                // Starts true and is cleared by any hour left at 1,
                                                // so a week is dropped only when no hour ends at 1.
                                                bool allZero = true;//全0在移除
                                                for (int i = 0; i < p.hour.Length; i++)
                                                {
                                                    // Removal subtracts each hour of the delete entry from
                                                    // the stored hour in place, folding -1 back to 0, and
                                                    // a week is kept only if at least one hour ends at
                                                    // exactly 1. For example stored 1 minus 0 stays 1 and
                                                    // keeps the week, while stored 1 minus 1 becomes 0.
                                                    // The loop runs over the stored array's length, so
                                                    // each delete entry needs at least that many hours.
                                                    p.hour[i] = p.hour[i] - plan.hour[i];
                                                    if (p.hour[i] < 0)
                                                    {
                                                        p.hour[i] = 0;
                                                    }
                                                    if (p.hour[i] == 1)
                                                    {
                                                        allZero = false;
                                                    }
                                                }

                                                if (allZero == true)
                                                {
                                                    plandic.Remove(plan.week);
                                                }
                                            }
                                        }
                                    }
                                }
                                //投放时间-添加处理
                                if (Context.aData.CommonScheduleAdd != null && Context.aData.CommonScheduleAdd.Count > 0)
                                {
                                    // For a week the row lacks, the add entry object itself is
                                    // placed in the dictionary. For a week the row has, the add
                                    // entry's hours are summed into the stored array.
                                    foreach (PlanScheduleModel plan in Context.aData.CommonScheduleAdd)
                                    {
                                        if (!plandic.ContainsKey(plan.week))
                                        {
                                            plandic[plan.week] = plan;
                                        }
                                        else
                                        {
                                            PlanScheduleModel p = plandic[plan.week];

                                            // The loop runs over the add entry's length, so the
                                            // stored array must be at least that long. A sum of 2
                                            // folds back to 1, so with 0 or 1 values each hour
                                            // becomes the OR of both. For example, 1+1 gives 1,
                                            // 0+1 gives 1 and 0+0 gives 0.
                                            for (int i = 0; i < plan.hour.Length; i++)
                                            {
                                                p.hour[i] = p.hour[i] + plan.hour[i];
                                                if (p.hour[i] == 2)
                                                {
                                                    p.hour[i] = 1;
                                                }
                                            }
                                        }
                                    }
                                }


                                // Distinct uses the model's own equality; the values come out in
                                // dictionary order, not necessarily sorted by week.
                                plans = plandic.Values.Distinct().ToList();

                                // An empty merged schedule is validated as an empty string.
                                string strSchedule = "";

                                if (plans.Count > 0)
                                    strSchedule = JsonHelper.SerializeObject(plans);

                                //检查错误
                                scope.ValidColumn = JW_Plan.Schedule;
                                // The validator sees this unsorted text, while the stored value is
                                // the same list after sorting below.
                                ValidResult result = PlanScheduleValidate.Validate(strSchedule);
                                LocalStatusModel errorModel = null;
                                // An error entry is built only on failure and records the Schedule
                                // column with the validator's error code.
                                if (result.IsError)
                                {
                                    errorModel = new LocalStatusModel();
                                    errorModel.ColumnName = scope.ValidColumn;
                                    errorModel.ErrorCode = result.ErrorCode;
                                }
                                //修改错误标签
                                List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(modelExist.LocalStatus);
                                // Follows the same replace-or-clear rule as the other workers, but
                                // with this row's own validation result.
                                if (errorModel != null)
                                {
                                    if (localStatus == null)
                                        localStatus = new List<LocalStatusModel>();
                                    else
                                        localStatus.RemoveAll(scope.MatchesErrorColumn);
                                    localStatus.Add(errorModel);
                                }
                                else if (localStatus != null)
                                {
                                    // Clears a stale Schedule error once the merged schedule
                                    // passes validation.
                                    localStatus.RemoveAll(scope.MatchesNonErrorColumn);
                                }
                                if (localStatus == null || localStatus.Count == 0)
                                    modelExist.LocalStatus = "";
                                else
                                    modelExist.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                //检查完成
                                if (modelExist.Tag == Domain.CommEnum.ETagType.Default)
                                    modelExist.Tag = Domain.CommEnum.ETagType.Default;

                                string schedule = "";
                                // plans is never null here; an empty list leaves the stored
                                // schedule as an empty string.
                                if (plans != null && plans.Count > 0)
                                {
                                    // Sorts in place by week ascending, so weeks 5, 1, 3 become 1,
                                    // 3, 5. The comparison delegate is created on first use and
                                    // kept in a static field for later rows.
                                    plans.Sort(ScheduleComparers.CachedWeekComparison ?? (ScheduleComparers.CachedWeekComparison = ScheduleComparers.Instance.CompareByWeek));
                                    schedule = JsonHelper.SerializeObject(plans);
                                }

                                // Replaces the whole Schedule column with the merged and sorted
                                // result.
                                modelExist.Schedule = schedule;

                                modelExist.LastUpdateTime = _UpdateTime;

                                // 执行修改
                                PlanDal.SetParameter(updateComm, JW_Plan.UUID, modelExist.UUID);
                                PlanDal.SetParameter(updateComm, modelExist, _UpdateColumns);

                                PlanDal.ExecuteNonQuery(updateComm);
                                if (Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                {
                                    PlanDal.SetParameter(defaultTagComm, JW_Plan.UUID, modelExist.UUID);
                                    PlanDal.ExecuteNonQuery(defaultTagComm);
                                }
                                Context._TreeStatus.Add(Domain.CommEnum.EDataType.Plan, modelExist.UUID);  //树添加编辑状态

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs and clears _TaskResult, so this and every later chunk stops; earlier
                    // rows keep their new schedules.
                    ServiceLocator.GetLogParent().Print.Error(e);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Holds one row's column name for status cleanup. MatchesErrorColumn is used when the row
        /// has a new error, and MatchesNonErrorColumn when it has none; both test ColumnName
        /// against ValidColumn.
        /// </summary>
        private sealed class ValidationStatusScope
        {
            public string ValidColumn;

            internal bool MatchesErrorColumn(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }

            internal bool MatchesNonErrorColumn(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }
        }

        /// <summary>
        /// Holds comparison and predicate helpers reached through the static Instance. The static
        /// delegate fields hold method-group conversions so a new delegate need not be allocated on
        /// each use.
        /// </summary>
        private sealed class ScheduleComparers
        {
            public static readonly ScheduleComparers Instance = new ScheduleComparers();
            public static Comparison<PlanScheduleModel> CachedWeekComparison;
            public static Comparison<PlanScheduleModel> DefaultWeekComparison;
            public static Predicate<LocalStatusModel> ErrorColumnFilterOne;
            public static Predicate<LocalStatusModel> ErrorColumnFilterTwo;
            public static Predicate<LocalStatusModel> NonErrorColumnFilterOne;
            public static Predicate<LocalStatusModel> NonErrorColumnFilterTwo;

            /// <summary>
            /// Orders schedule entries by week number ascending, using CompareTo on the week
            /// values.
            /// </summary>
            internal int CompareByWeek(PlanScheduleModel x, PlanScheduleModel y)
            {
                return x.week.CompareTo(y.week);
            }

            internal int CompareByWeekAlt(PlanScheduleModel x, PlanScheduleModel y)
            {
                return x.week.CompareTo(y.week);
            }

            /// <summary>
            /// True for status entries on the Schedule column or the Budget column.
            /// </summary>
            internal bool IsPlanStatusEntry(LocalStatusModel e)
            {
                return e.ColumnName == JW_Plan.Schedule || e.ColumnName == JW_Plan.Budget;
            }

            internal bool IsPlanStatusEntryCheck(LocalStatusModel e)
            {
                return e.ColumnName == JW_Plan.Schedule || e.ColumnName == JW_Plan.Budget;
            }

            internal bool IsPlanStatusEntryVerify(LocalStatusModel e)
            {
                return e.ColumnName == JW_Plan.Schedule || e.ColumnName == JW_Plan.Budget;
            }

            internal bool IsPlanStatusEntryConfirm(LocalStatusModel e)
            {
                return e.ColumnName == JW_Plan.Schedule || e.ColumnName == JW_Plan.Budget;
            }
        }
        #endregion
        #region 批量修改某时段
        /// <summary>
        /// Shared input for the replace-schedule bulk edit: task command, DB helper and tree
        /// edit-status collector. The new schedule text sits on the worker itself.
        /// </summary>
        private sealed class DbUpdateContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Writes one fixed schedule string to every plan in each chunk. Its error model is worked
        /// out once for that string, so every row gets the same status change.
        /// </summary>
        private sealed class ReplaceScheduleScope
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            /// <summary>
            /// Applies to every row. When it is null, any stored entry for ValidColumn is cleared
            /// instead of replaced.
            /// </summary>
            public LocalStatusModel _ErrorModel;
            public string ValidColumn;
            /// <summary>
            /// Stored as-is into Schedule for every row, without merging with the row's existing
            /// schedule.
            /// </summary>
            public string strReplaceSchedule;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DbUpdateContext Context;
            /// <summary>
            /// These predicates are created lazily and cached on the worker, so RemoveAll reuses
            /// one delegate across rows and chunks.
            /// </summary>
            public Predicate<LocalStatusModel> RemoveErrorFilter;
            public Predicate<LocalStatusModel> RemoveNonErrorFilter;

            /// <summary>
            /// Follows the same select, status rewrite, update, default-tag and progress steps as
            /// the budget worker, but writes Schedule instead of Budget.
            /// </summary>
            internal void ApplyReplacedSchedule(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)  //意外终止
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    wheres.Add(where);

                    DbCommand selectComm = PlanDal.GetSelectCommand(Context._DBHelper.Conn, wheres, null, null, _SelectColumns);
                    DbCommand updateComm = PlanDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand defaultTagComm = PlanDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    // 查找记录
                    using (DbDataReader oReader = PlanDal.ExecuteReader(selectComm))
                    {
                        if (oReader != null)
                        {
                            while (oReader.Read())
                            {
                                if (!_TaskResult)//意外终止
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                // 读取记录
                                MPlan modelExist = new MPlan();
                                ReaderToModel(oReader, modelExist, _SelectColumns);
                                //修改错误标签
                                List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(modelExist.LocalStatus);
                                // With a batch error, the old entry for ValidColumn is swapped for
                                // _ErrorModel; without one, only that column's entry is removed.
                                if (_ErrorModel != null)
                                {
                                    if (localStatus == null)
                                        localStatus = new List<LocalStatusModel>();
                                    else
                                        localStatus.RemoveAll(RemoveErrorFilter ?? (RemoveErrorFilter = MatchesValidColumn));
                                    localStatus.Add(_ErrorModel);
                                }
                                else if (localStatus != null)
                                {
                                    localStatus.RemoveAll(RemoveNonErrorFilter ?? (RemoveNonErrorFilter = MatchesValidColumnOther));
                                }

                                if (localStatus == null || localStatus.Count == 0)
                                    modelExist.LocalStatus = "";
                                else
                                    modelExist.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                //检查完成
                                if (modelExist.Tag == Domain.CommEnum.ETagType.Default)
                                    modelExist.Tag = Domain.CommEnum.ETagType.Default;

                                // The row's existing schedule is overwritten in full by the shared
                                // replacement string.
                                modelExist.Schedule = strReplaceSchedule;

                                modelExist.LastUpdateTime = _UpdateTime;

                                // 执行修改
                                PlanDal.SetParameter(updateComm, JW_Plan.UUID, modelExist.UUID);
                                PlanDal.SetParameter(updateComm, modelExist, _UpdateColumns);
                                PlanDal.ExecuteNonQuery(updateComm);
                                if (Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                {
                                    PlanDal.SetParameter(defaultTagComm, JW_Plan.UUID, modelExist.UUID);
                                    PlanDal.ExecuteNonQuery(defaultTagComm);
                                }
                                Context._TreeStatus.Add(Domain.CommEnum.EDataType.Plan, modelExist.UUID);  //树添加编辑状态

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs the exception and clears _TaskResult, ending this chunk and every later
                    // one on this worker.
                    ServiceLocator.GetLogParent().Print.Error(e);
                    _TaskResult = false;
                }
            }

            /// <summary>
            /// RemoveAll predicate used when the batch has an error: it is true for entries on
            /// ValidColumn.
            /// </summary>
            internal bool MatchesValidColumn(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }

            /// <summary>
            /// Applies the same ColumnName test and is used when there is no error, to drop the
            /// stored entry for ValidColumn.
            /// </summary>
            internal bool MatchesValidColumnOther(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }
        }
        #endregion
        #region 批量修改某些计划的开始日期
        /// <summary>
        /// Shared input for the start-date bulk edit; aData is the DateTime value passed in for
        /// that edit.
        /// </summary>
        private sealed class PlanTaskState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DateTime aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class StartDateUpdater
        {
            /// <summary>
            /// Starts true and is cleared on failure, so later calls on this object can stop early.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            /// <summary>
            /// Progress count kept on the object, so it carries across chunks toward
            /// _TaskTotalCount.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PlanTaskState Context;
        }
        #endregion
    }
}
