/*
 * Holds the batch workers that change plan records. Each worker takes one batch of plan UUIDs,
 * selects those rows, maps each row into an MPlan, applies one change and writes the row back
 * through commands built once per batch. The changes are a new end date with its validation
 * status, a new device type, a restore from backup values, or a delete. Each worker reads its task
 * command, DB helper and tree and grid factories from a context object, and records every touched
 * plan in the tree edit status. A shared _TaskResult flag and the task's cancel state stop later
 * rows and batches, while NegativeListReader intersects the negative id lists across rows.
 */
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.Error;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.EditorDB;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 计划
    /// </summary>
    public partial class BPlan
    {
        #region "批量任务 - 批量修改有效性"
        /// <summary>
        /// 批量修改结束日期并校验有效性
        /// </summary>
        private sealed partial class TimeUpdateTask
        {
            /// <summary>
            /// Sets every plan in the batch to the new end date held in Context.aData and refreshes
            /// that plan's EndDate entry in LocalStatus. Call it once per batch on the same
            /// instance; the counters and _TaskResult carry over between calls.
            /// </summary>
            internal void UpdateValidatedPlans(List<long> taskUuid)
            {
                try
                {
                    // _TaskResult is shared by all batches on this instance, so after one failure
                    // every later batch returns at once without touching the database.
                    if (!_TaskResult)
                        return;
                    if (Context.aComm.IsCancel)
                        return;
                    List<SqlWhere> wList = new List<SqlWhere>();
                    // The select is limited to this batch's UUIDs, so each call touches only its
                    // own rows.
                    var w = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    wList.Add(w);
                    var cmd = PlanDal.GetSelectCommand(Context._DBHelper.Conn, wList, null, null, _SelectColumns);
                    // The update and default-tag commands are built with a placeholder UUID of 0.
                    // The real UUID is set on each row before execution, so one command object
                    // serves the whole batch.
                    var uCmd = PlanDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    var defaultTagCommand = PlanDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    // A null reader means nothing is processed and no error is raised; _TaskResult
                    // stays as it was.
                    using (var reader = PlanDal.ExecuteReader(cmd))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // The checks are repeated for each row, so a failure or cancel
                                // stops partway through a batch; rows already written stay
                                // written.
                                if (!_TaskResult)
                                    return;
                                if (Context.aComm.IsCancel)
                                    return;
                                var model = new MPlan();
                                // Only _SelectColumns are filled. Any update column that is not
                                // selected and not set below is written from the fresh model's
                                // default, not from the row.
                                ReaderToModel(reader, model, _SelectColumns);
                                // The error is recorded under the EndDate column, the value
                                // written below.
                                string ValidColumn = JW_Plan.EndDate;
                                // Validation looks only at the new date, so every plan in the
                                // batch gets the same outcome: an error entry, or none.
                                var vResult = DateChecks.EndDateValidation.Validate(Context.aData);
                                LocalStatusModel localStatusCN = null;
                                if (vResult.IsError)
                                {
                                    localStatusCN = new LocalStatusModel();
                                    localStatusCN.ColumnName = ValidColumn;
                                    localStatusCN.ErrorCode = vResult.ErrorCode;
                                }
                                // LocalStatus holds a JSON list of per-column errors. An empty or
                                // missing value can give null, which both branches handle.
                                List<LocalStatusModel> lsList = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                // Any old EndDate entry is removed before the new one is added, so
                                // a column never has two entries. Example: [Name:e1, EndDate:e2]
                                // with new error e3 becomes [Name:e1, EndDate:e3]; with no error
                                // it becomes [Name:e1].
                                if (localStatusCN != null)
                                {
                                    if (lsList == null)
                                        lsList = new List<LocalStatusModel>();
                                    else
                                        lsList.RemoveAll(e => e.ColumnName == ValidColumn);
                                    lsList.Add(localStatusCN);
                                }
                                else
                                {
                                    if (lsList != null)
                                        lsList.RemoveAll(e => e.ColumnName == ValidColumn);
                                }
                                // An empty list is stored as an empty string rather than as an
                                // empty JSON array.
                                if (lsList == null || lsList.Count == 0)
                                    model.LocalStatus = "";
                                else
                                    model.LocalStatus = JsonHelper.SerializeObject(lsList);
                                // Plans in any other tag state keep their tag; only untouched
                                // plans are moved to Update, so the change is picked up
                                // later.
                                if (model.Tag == ETagType.Default)
                                    model.Tag = ETagType.Update;
                                // All plans in the batch share _UpdateTime, so they get one
                                // timestamp.
                                model.EndDate = Context.aData;
                                model.LastUpdateTime = _UpdateTime;
                                PlanDal.SetParameter(uCmd, JW_Plan.UUID, model.UUID);
                                PlanDal.SetParameter(uCmd, model, _UpdateColumns);
                                PlanDal.ExecuteNonQuery(uCmd);
                                // The default-tag command runs for each updated plan only when
                                // IgnoreTagCheck is 0; any other value skips it.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    PlanDal.SetParameter(defaultTagCommand, JW_Plan.UUID, model.UUID);
                                    PlanDal.ExecuteNonQuery(defaultTagCommand);
                                }
                                // Registers the plan in the tree edit status so the tree reflects
                                // the edit.
                                Context._TreeStatus.Add(EDataType.Plan, model.UUID);
                                // The counter is a field passed by ref, so progress keeps adding
                                // up across batches; ReportValue gets the running count against
                                // the total.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the batch is logged and clears _TaskResult, so all later
                    // batches skip. The using block still disposes the reader.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region "批量任务 - 修改客户端"
        /// <summary>
        /// 批量修改客户端
        /// </summary>
        private sealed class DeviceTypeContext
        {
            /// <summary>
            /// Shared by TagUpdateWorker through Owner; aData is the one device type written to
            /// every plan.
            /// </summary>
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public EPlanDeviceType aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Batch worker for the device-type change, with the same select, update and default-tag
        /// steps as the end-date worker.
        /// </summary>
        private sealed class TagUpdateWorker
        {
            /// <summary>
            /// Must be true before the first call, or every batch returns without work.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DateTime _UpdateTime;
            public DeviceTypeContext Owner;

            /// <summary>
            /// Writes Owner.aData as the device type of each plan in the batch, except plans
            /// already tagged Delete.
            /// </summary>
            internal void ApplyTagUpdates(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;
                    if (Owner.aComm.IsCancel)
                        return;
                    List<SqlWhere> wList = new List<SqlWhere>();
                    var w = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    wList.Add(w);
                    var cmd = PlanDal.GetSelectCommand(Owner._DBHelper.Conn, wList, null, null, _SelectColumns);
                    var uCmd = PlanDal.GetUpdateCommand(Owner._DBHelper.Conn, 0, _UpdateColumns);
                    // Built with placeholder UUID 0, like the update command; the real UUID is set
                    // for each row.
                    var defaultTagCommand = PlanDal.GetDefaultTagCommand(Owner._DBHelper.Conn, 0);
                    using (var reader = PlanDal.ExecuteReader(cmd))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                    return;
                                if (Owner.aComm.IsCancel)
                                    return;
                                var model = new MPlan();
                                ReaderToModel(reader, model, _SelectColumns);
                                // Rows tagged Delete are skipped; all other rows go on to the
                                // update. Skipped rows are still counted, so progress reaches the
                                // total.
                                if (model.Tag == ETagType.Delete)
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }
                                // Only Default plans move to Update; Add and Update keep their
                                // tag, so a new plan is not turned into an update.
                                if (model.Tag == ETagType.Default)
                                    model.Tag = ETagType.Update;
                                // No validation or LocalStatus change is done here, unlike the
                                // end-date worker.
                                model.DeviceType = Owner.aData;
                                model.LastUpdateTime = _UpdateTime;
                                PlanDal.SetParameter(uCmd, JW_Plan.UUID, model.UUID);
                                PlanDal.SetParameter(uCmd, model, _UpdateColumns);
                                PlanDal.ExecuteNonQuery(uCmd);
                                // The default-tag step runs only when IgnoreTagCheck is 0, as in
                                // the end-date worker.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    PlanDal.SetParameter(defaultTagCommand, JW_Plan.UUID, model.UUID);
                                    PlanDal.ExecuteNonQuery(defaultTagCommand);
                                }
                                Owner._TreeStatus.Add(EDataType.Plan, model.UUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs the error and clears the shared flag, which stops every later batch.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region "匹配"
        /// <summary>
        /// 获取正匹配和排除匹配的数据集,first标记是否是第一次迭代
        /// </summary>
        private sealed class NegativeListReader
        {
            /// <summary>
            /// Running intersection of Negative ids over the rows read; it is replaced by a new
            /// list whenever a later row is intersected.
            /// </summary>
            public List<long> _Negative;
            /// <summary>
            /// True until the first row seeds the lists. It stays true if the reader returns no
            /// rows.
            /// </summary>
            public bool first;
            /// <summary>
            /// Running intersection of ExactNegative ids, kept the same way as _Negative.
            /// </summary>
            public List<long> _ExactNegative;
            public IDbDataReaderCallBack Callback;

            /// <summary>
            /// Leaves in _Negative and _ExactNegative only the ids found in every row's JSON lists.
            /// Example: rows [1,2,3], [2,3,4], [3,5] give [3]; a row with an empty list clears the
            /// result. Read both fields after the call, since FindAll replaces them with new lists.
            /// </summary>
            internal void ReadNegativeLists(DbDataReader reader)
            {
                List<long> tempNegative = new List<long>();
                List<long> tempExactNegative = new List<long>();
                while (reader.Read())
                {
                    // After seeding, an empty list is skipped because an intersection with it
                    // stays empty; the first row is always read.
                    if (_Negative.Count != 0 || first)
                    {
                        string strNegative = reader[JW_Plan.Negative].ToString();
                        if (!string.IsNullOrEmpty(strNegative))
                            tempNegative = JsonHelper.Deserialize<List<long>>(strNegative);
                        else
                            tempNegative.Clear();
                        // A row with no ids empties the result, since no id can be common to all
                        // rows.
                        if (tempNegative == null || tempNegative.Count == 0)
                            _Negative.Clear();
                        else
                        {
                            // The first row seeds the list; each later row keeps only ids present
                            // in both lists.
                            if (first)
                                _Negative.AddRange(tempNegative);
                            else
                                _Negative = _Negative.FindAll(x => tempNegative.Contains(x));
                        }
                    }
                    if (_ExactNegative.Count != 0 || first)
                    {
                        string strExactNegative = reader[JW_Plan.ExactNegative].ToString();
                        if (!string.IsNullOrEmpty(strExactNegative))
                            tempExactNegative = JsonHelper.Deserialize<List<long>>(strExactNegative);
                        else
                            tempExactNegative.Clear();
                        if (tempExactNegative == null || tempExactNegative.Count == 0)
                            _ExactNegative.Clear();
                        else
                        {
                            if (first)
                                _ExactNegative.AddRange(tempExactNegative);
                            else
                                _ExactNegative = _ExactNegative.FindAll(x => tempExactNegative.Contains(x));
                        }
                    }

                    // Once both lists are empty after the first row, no later row can add ids, so
                    // reading stops early.
                    if (first == false)
                    {
                        if (_Negative.Count == 0 && _ExactNegative.Count == 0)
                            break;
                    }
                    // Flipped after the first row. Because it is a field, later calls on the same
                    // instance treat every row as a later row.
                    if (first == true)
                        first = false;
                }
            }
        }
        #endregion

        #region 批量恢复到默认状态
        /// <summary>
        /// 批量恢复到默认状态
        /// </summary>
        private sealed class RestoreTaskContext
        {
            /// <summary>
            /// Shared by RestoreTaskWorker; _aRestoreSubset decides whether the groups of existing
            /// plans are restored too.
            /// </summary>
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public bool _aRestoreSubset;
        }

        /// <summary>
        /// Batch worker that restores plans. It uses no update columns, since the restore command
        /// does the write.
        /// </summary>
        private sealed class RestoreTaskWorker
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public RestoreTaskContext Owner;

            /// <summary>
            /// Restores one batch of plans: a new plan (tagged Add) is removed, and any other plan is reset
            /// from its backup values.
            /// </summary>
            internal void ExecuteRestore(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;
                    if (Owner.aComm.IsCancel)
                        return;
                    List<SqlWhere> wList = new List<SqlWhere>();
                    var w = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    wList.Add(w);
                    var cmd = PlanDal.GetSelectCommand(Owner._DBHelper.Conn, wList, null, null, _SelectColumns);
                    // The restore command is built with placeholder zeros; the two backup counts
                    // and the UUID are set for each row below.
                    var restoreCommand = PlanDal.GetRestoreCommand(Owner._DBHelper.Conn, 0, 0, 0);
                    var deleteCommand = PlanDal.GetDeleteCommand(Owner._DBHelper.Conn, 0);
                    using (var reader = PlanDal.ExecuteReader(cmd))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                    return;
                                if (Owner.aComm.IsCancel)
                                    return;
                                var model = new MPlan();
                                ReaderToModel(reader, model, _SelectColumns);
                                // A new plan (tagged Add) is removed from the grid and the tree and its
                                // groups are handled before its own row is deleted. The row delete
                                // still runs if the group step fails; the failure only clears
                                // _TaskResult.
                                if (model.Tag == ETagType.Add)
                                {
                                    // For a new plan, its grid and tree entries are removed before
                                    // its groups and row are handled.
                                    Owner._GridAgent.Delete(EDataType.Plan, model.UUID);
                                    Owner._TreeAgent.Remove(model.UUID);
                                    // For a new plan, the group step is called with false. A
                                    // failure here only clears _TaskResult, and the row delete
                                    // below still runs.
                                    if (!BGroup.ApplyGroupRestore(Owner.aComm, Owner._DBHelper.Conn, Owner.aKey, Owner._GridAgent, Owner._TreeAgent, Owner._TreeStatus, model.UUID, false))
                                        _TaskResult = false;
                                    PlanDal.SetParameter(deleteCommand, JW_Plan.UUID, model.UUID);
                                    PlanDal.ExecuteNonQuery(deleteCommand);
                                }
                                else
                                {
                                    // The tree node's name and pause state are reset from the
                                    // backup columns, matching the database restore.
                                    Owner._TreeAgent.UpdateName(model.UUID, model.NameBak);
                                    Owner._TreeAgent.UpdatePause(model.UUID, model.PauseBak);
                                    int negativeCount = 0;
                                    int exactNegativeCount = 0;
                                    // Counts the ids in the backup lists; a null or empty backup
                                    // counts as 0. Example: NegativeBak "[5,9]" gives 2.
                                    List<long> lstNegative = JsonHelper.Deserialize<List<long>>(model.NegativeBak);
                                    if (lstNegative != null)
                                        negativeCount = lstNegative.Count;
                                    List<long> lstExactNegtive = JsonHelper.Deserialize<List<long>>(model.ExactNegativeBak);
                                    if (lstExactNegtive != null)
                                        exactNegativeCount = lstExactNegtive.Count;
                                    // Parameter names come from the string table; the counts go to
                                    // the restore command with the UUID set below.
                                    PlanDal.SetParameter(restoreCommand, StringTable.StringTable.GetString(27370), negativeCount);
                                    PlanDal.SetParameter(restoreCommand, StringTable.StringTable.GetString(27400), exactNegativeCount);
                                    // The group restore runs only when _aRestoreSubset is true,
                                    // because of the short-circuit &&. A failure clears
                                    // _TaskResult but does not stop this row's restore.
                                    if (Owner._aRestoreSubset && !BGroup.ApplyGroupRestore(Owner.aComm, Owner._DBHelper.Conn, Owner.aKey, Owner._GridAgent, Owner._TreeAgent, Owner._TreeStatus, model.UUID, Owner._aRestoreSubset))
                                        _TaskResult = false;
                                    PlanDal.SetParameter(restoreCommand, JW_Plan.UUID, model.UUID);
                                    PlanDal.ExecuteNonQuery(restoreCommand);
                                }
                                // Both branches register the plan in the tree status and count
                                // toward progress.
                                Owner._TreeStatus.Add(EDataType.Plan, model.UUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and the shared flag cleared; restores already executed
                    // stay in place.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region 批量删除
        /// <summary>
        /// 批量删除
        /// </summary>
        private sealed class DeleteTaskContext
        {
            /// <summary>
            /// Shared by DeleteTaskWorker; it holds the same factories and key as the restore
            /// context, but no subset flag.
            /// </summary>
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Batch worker that deletes plans: a new plan's row is removed, and any other plan is
        /// tagged Delete.
        /// </summary>
        private sealed class DeleteTaskWorker
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteTaskContext Owner;

            /// <summary>
            /// Marks one batch of plans for deletion, or removes a plan right away if it is
            /// tagged Add (new).
            /// </summary>
            internal void ExecuteDelete(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;
                    if (Owner.aComm.IsCancel)
                        return;
                    List<SqlWhere> wList = new List<SqlWhere>();
                    var w = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    wList.Add(w);
                    var cmd = PlanDal.GetSelectCommand(Owner._DBHelper.Conn, wList, null, null, _SelectColumns);
                    var uCmd = PlanDal.GetUpdateCommand(Owner._DBHelper.Conn, 0, _UpdateColumns);
                    // The delete and update commands are both built with placeholder UUID 0; the
                    // real UUID is set for each row.
                    var deleteCommand = PlanDal.GetDeleteCommand(Owner._DBHelper.Conn, 0);
                    using (var reader = PlanDal.ExecuteReader(cmd))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                    return;
                                if (Owner.aComm.IsCancel)
                                    return;
                                var model = new MPlan();
                                ReaderToModel(reader, model, _SelectColumns);
                                // A plan tagged Add (new, never uploaded) is removed outright, together with
                                // its groups and its grid and tree entries. Any other plan is only
                                // tagged Delete and keeps its row.
                                if (model.Tag == ETagType.Add)
                                {
                                    Owner._GridAgent.Delete(EDataType.Plan, model.UUID);
                                    Owner._TreeAgent.Remove(model.UUID);
                                    // A failed group delete only clears _TaskResult; the plan row
                                    // is still deleted just after.
                                    if (!BGroup.DeleteGroupsByPlan(Owner.aComm, Owner._DBHelper.Conn, Owner.aKey, Owner._GridAgent, Owner._TreeAgent, Owner._TreeStatus, model.UUID))
                                        _TaskResult = false;
                                    PlanDal.SetParameter(deleteCommand, JW_Plan.UUID, model.UUID);
                                    PlanDal.ExecuteNonQuery(deleteCommand);
                                }
                                else
                                {
                                    // The row stays in the table with its tag set to Delete.
                                    // LastUpdateTime uses DateTime.Now, so each row gets its own
                                    // timestamp rather than one shared batch time.
                                    model.Tag = ETagType.Delete;
                                    model.LastUpdateTime = DateTime.Now;
                                    PlanDal.SetParameter(uCmd, JW_Plan.UUID, model.UUID);
                                    PlanDal.SetParameter(uCmd, model, _UpdateColumns);
                                    // The update writes only _UpdateColumns from the model filled
                                    // by the select.
                                    PlanDal.ExecuteNonQuery(uCmd);
                                }
                                // Deleted and tagged plans alike are registered in the tree status
                                // and counted for progress.
                                Owner._TreeStatus.Add(EDataType.Plan, model.UUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and _TaskResult cleared, so all later delete batches
                    // skip.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Groups the task command, DB helper, key, grid and tree factories and the tree edit
        /// status into one object.
        /// </summary>
        private sealed class TreeTaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
        }
    }
}
