/*
 * Runs the per-batch workers for bulk word edits on window records: regex replace, word insert and
 * clearing deleted words. Each worker method takes one batch of UUIDs and selects those rows with
 * a single OR-joined condition. It applies its edit to each row read, revalidates the row and
 * rewrites its LocalStatus JSON and Default tag, then either inserts it as a new record when
 * NeedBackup is set or updates only _UpdateColumns in place. A Context object holds the inputs
 * shared by a run, while the worker object holds run state: the _TaskResult flag, progress
 * counters, update time and _ParentDic. Each method checks _TaskResult and cancellation before the
 * query and again before every row, so a failed or cancelled run stops at the next check.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.DalInterface;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 【表窗口】的业务，表窗口的编辑对象
    /// </summary>
    public partial class BWindows
    {
        private sealed partial class WordReplaceState
        {
            /// <summary>
            /// Processes one batch of window UUIDs for the regex replace edit, using _Regex and
            /// Context.aData. Rows that ApplyWordReplace leaves unchanged only advance progress;
            /// every other row is validated, given a recomputed LocalStatus and written back, and
            /// counts toward SuccessCount.
            /// </summary>
            internal void ProcessRegexInsert(List<long> taskUuid)
            {
                // Any exception in the batch is logged and clears _TaskResult, so later rows and
                // any later call sharing this state return at their first check instead of
                // continuing.
                try
                {
                    // A batch started after an earlier failure does nothing, not even the select,
                    // so the progress counters stay where the failure left them.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    // Cancellation is checked before any command is built, so a cancelled task
                    // opens no reader for this batch.
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> whereList = new List<SqlWhere>();
                    // One containment condition over all batch UUIDs, joined with OR; for a batch
                    // [5, 9] the select returns only the rows whose UUID is 5 or 9.
                    SqlWhere keyWhere = windowsDal.GetWhereContain(ESqlConnectionSign.OR, Domain.EditorDB.JW_Windows.UUID, taskUuid);
                    whereList.Add(keyWhere);
                    // The select uses only the UUID condition built above; the two null arguments
                    // are passed as they stand.
                    DbCommand comm = windowsDal.GetSelectCommand(Context._DBHelper.Conn, whereList, null, null);
                    DbCommand updateComm;
                    // NeedBackup decides the write mode for the whole batch: the insert command
                    // stores the edited model as a new row, while the update command overwrites
                    // only the listed columns of the existing row.
                    if (Context.aData.NeedBackup)
                    {
                        updateComm = windowsDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        // The column list given here must match the list later bound with
                        // SetParameter, because the update command is built from it and reused for
                        // every row.
                        updateComm = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }
                    // Built once outside the loop and rebound for each row; it is only executed in
                    // update mode and only when IgnoreTagCheck is 0.
                    DbCommand checkComm = windowsDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    // The using block disposes the reader on every exit path, including the early
                    // returns inside the loop and a thrown exception.
                    using (DbDataReader reader = windowsDal.ExecuteReader(comm))
                    {
                        // A null reader skips the loop, so the batch changes neither the progress
                        // counter nor SuccessCount.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // Both flags are checked again for every row, so a stop takes
                                // effect in the middle of a batch; rows already written by then
                                // stay written.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MWindows mModel = new MWindows();
                                // A fresh model per row, so no field value carries over from the
                                // previous row.
                                ReaderToModel(reader, mModel, null);

                                // A false result means the row is left as read: it is neither
                                // written nor counted as a success, but it still advances progress
                                // so the total can be reached.
                                if (!ApplyWordReplace(mModel, _Regex, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    //通知进度
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }
                                // Backup mode prepares the model as a new record: SetAddDefault
                                // with the key comes first, then the repeat columns if enabled,
                                // then UpdateBak, in that order.
                                if (Context.aData.NeedBackup)
                                {
                                    SetAddDefault(Context.aKey, mModel);

                                    //重复列
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(mModel);
                                    }

                                    UpdateBak(mModel);
                                }
                                else
                                {
                                    // In update mode every row in the run is stamped with the same
                                    // _UpdateTime, not the time of its own write.
                                    mModel.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(mModel);
                                    }
                                }

                                //判断数据是否需要打回
                                List<ValidResult> results = ToValid(Context.aKey, mModel);
                                // Each validation result is copied into a LocalStatusModel keeping
                                // only its column name and error code.
                                List<LocalStatusModel> newStatus = null;
                                // Null or empty validation results leave newStatus null, which
                                // sends the row to the clearing branch below.
                                if (results != null && results.Count > 0)
                                {
                                    newStatus = new List<LocalStatusModel>();
                                    foreach (var valid in results)
                                    {
                                        LocalStatusModel model = new LocalStatusModel();
                                        model.ColumnName = valid.ColumnName;
                                        model.ErrorCode = valid.ErrorCode;
                                        newStatus.Add(model);
                                    }
                                }
                                // The stored JSON may yield null, and both branches below handle
                                // that case.
                                var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(mModel.LocalStatus);
                                // With new errors, an existing list first loses the entries picked
                                // by the matcher and then gets the new ones appended; with no
                                // existing list the new errors form the whole list.
                                if (newStatus != null && newStatus.Count > 0)
                                {
                                    if (localStatus == null)
                                    {
                                        localStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        localStatus.RemoveAll(ColumnMatchers.Instance.MatchColumn09);
                                    }
                                    localStatus.AddRange(newStatus);
                                }
                                else
                                {
                                    // With no new errors, only the entries picked by the matcher
                                    // are removed from an existing list; other entries are kept.
                                    if (localStatus != null)
                                    {
                                        localStatus.RemoveAll(ColumnMatchers.Instance.MatchColumn10);
                                    }
                                }
                                //对结构化错误对象，进行存储
                                if (localStatus == null || localStatus.Count == 0)
                                {
                                    // An empty list is stored as an empty string, so a status
                                    // emptied by the removal above is saved the same way as one
                                    // that never existed.
                                    mModel.LocalStatus = "";
                                }
                                else
                                {
                                    mModel.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                }
                                // Only Default becomes Update; any other tag the record carries at
                                // this point is kept.
                                if (mModel.Tag == ETagType.Default)
                                {
                                    mModel.Tag = ETagType.Update;
                                }
                                // Records the group of every written row; key and value are both
                                // the group UUID, so ten rows of one group leave a single entry,
                                // and the concurrent dictionary accepts writes from several
                                // batches.
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    _ParentDic[mModel.GroupUUID] = mModel.GroupUUID;
                                }

                                // In backup mode the whole model is bound to the insert command,
                                // so the new row gets every field, not only _UpdateColumns.
                                if (Context.aData.NeedBackup)
                                {
                                    windowsDal.SetParameter(updateComm, mModel);
                                    windowsDal.ExecuteNonQuery(updateComm);
                                }
                                else
                                {
                                    // The UUID is bound as the row key first, then the values of
                                    // the update columns, using the same list the command was
                                    // built with.
                                    windowsDal.SetParameter(updateComm, Domain.EditorDB.JW_Windows.UUID, mModel.UUID);
                                    windowsDal.SetParameter(updateComm, mModel, _UpdateColumns.ToArray());
                                    windowsDal.ExecuteNonQuery(updateComm);
                                    // The tag check runs after the update and for the same UUID,
                                    // and only when IgnoreTagCheck is 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        windowsDal.SetParameter(checkComm, Domain.EditorDB.JW_Windows.UUID, mModel.UUID);
                                        windowsDal.ExecuteNonQuery(checkComm);
                                    }
                                }
                                if (Context.aData.NeedBackup)
                                {
                                    // Only backup mode adds the row to the grid index, keyed by
                                    // group and row UUID.
                                    Context._GridAgent.Add(EDataType.Windows, mModel.GroupUUID, mModel.UUID);
                                }
                                // Every written row marks its group in the tree edit status, in
                                // both modes.
                                Context._TreeStatus.Add(EDataType.Windows, mModel.GroupUUID);

                                // Written rows and skipped rows advance progress the same way, so
                                // _TaskCurrentCount ends at the number of rows read.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                //通知进度
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                // SuccessCount counts only written rows: a batch of 10 rows where
                                // 3 are left unchanged adds 10 to progress but 7 to SuccessCount.
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged through the service locator before the failure flag
                    // is cleared.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Clearing the flag ends this run; the other process methods sharing this
                    // state return at their next check.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Holds the inputs shared by every batch of a word-insert run, passed to InsertRun through
        /// its Context field.
        /// </summary>
        private sealed class InsertContext
        {
            /// <summary>
            /// Source of the cancellation flag and the target of progress reports.
            /// </summary>
            public TaskCommand aComm;
            /// <summary>
            /// Supplies the connection used to build every command in a batch.
            /// </summary>
            public DBHelper _DBHelper;
            /// <summary>
            /// The insert options, including NeedBackup, which picks between insert and update
            /// mode.
            /// </summary>
            public WordInsertEditModel aData;
            /// <summary>
            /// Passed to SetAddDefault and ToValid for each written row.
            /// </summary>
            public DBKey aKey;
            /// <summary>
            /// Receives group and row UUIDs only in backup mode.
            /// </summary>
            public GridIndexFactory _GridAgent;
            /// <summary>
            /// Receives the group UUID of every written row.
            /// </summary>
            public TreeEditStatusFactory _TreeStatus;
            /// <summary>
            /// Its SuccessCount is raised once per written row.
            /// </summary>
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Per-run state for the word-insert edit; several batches of one run share these fields
        /// through the same instance.
        /// </summary>
        private sealed class InsertRun
        {
            /// <summary>
            /// Cleared by any failing batch; each batch checks it before the query and before every
            /// row.
            /// </summary>
            public bool _TaskResult;
            /// <summary>
            /// Columns written in update mode, both when the command is built and when it is bound.
            /// </summary>
            public List<string> _UpdateColumns;
            /// <summary>
            /// Rises once per row read, written or skipped, and is reported with _TaskTotalCount.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// When set, UpdateRepeat runs in both modes and the row's group is recorded in
            /// _ParentDic.
            /// </summary>
            public bool _NeedRepeat;
            /// <summary>
            /// One timestamp given to every row updated in place during the run.
            /// </summary>
            public DateTime _UpdateTime;
            /// <summary>
            /// Groups touched by the run when repeat columns or backup mode are active.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public InsertContext Context;

            /// <summary>
            /// Same flow as ProcessRegexInsert for one batch of UUIDs, but the edit step is
            /// ApplyWordInsert with Context.aData, and the LocalStatus cleanup uses its own pair of
            /// matchers.
            /// </summary>
            internal void ProcessInsert(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere keyWhere = windowsDal.GetWhereContain(ESqlConnectionSign.OR, Domain.EditorDB.JW_Windows.UUID, taskUuid);
                    whereList.Add(keyWhere);
                    DbCommand comm = windowsDal.GetSelectCommand(Context._DBHelper.Conn, whereList, null, null);
                    DbCommand updateComm;
                    if (Context.aData.NeedBackup)
                    {
                        updateComm = windowsDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        updateComm = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }
                    DbCommand checkComm = windowsDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader reader = windowsDal.ExecuteReader(comm))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MWindows mModel = new MWindows();
                                ReaderToModel(reader, mModel, null);

                                // A false result from ApplyWordInsert leaves the row unwritten and
                                // only advances progress.
                                if (!ApplyWordInsert(mModel, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    //通知进度
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }
                                if (Context.aData.NeedBackup)
                                {
                                    SetAddDefault(Context.aKey, mModel);

                                    //重复列
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(mModel);
                                    }

                                    UpdateBak(mModel);
                                }
                                else
                                {
                                    mModel.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(mModel);
                                    }
                                }

                                //判断数据是否需要打回
                                List<ValidResult> results = ToValid(Context.aKey, mModel);
                                List<LocalStatusModel> newStatus = null;
                                if (results != null && results.Count > 0)
                                {
                                    newStatus = new List<LocalStatusModel>();
                                    foreach (var valid in results)
                                    {
                                        LocalStatusModel model = new LocalStatusModel();
                                        model.ColumnName = valid.ColumnName;
                                        model.ErrorCode = valid.ErrorCode;
                                        newStatus.Add(model);
                                    }
                                }
                                var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(mModel.LocalStatus);
                                if (newStatus != null && newStatus.Count > 0)
                                {
                                    if (localStatus == null)
                                    {
                                        localStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // With new errors, the entries picked by MatchColumn11 are
                                        // dropped before the new errors are appended.
                                        localStatus.RemoveAll(ColumnMatchers.Instance.MatchColumn11);
                                    }
                                    localStatus.AddRange(newStatus);
                                }
                                else
                                {
                                    if (localStatus != null)
                                    {
                                        // With no new errors, only the entries picked by
                                        // MatchColumn12 are removed.
                                        localStatus.RemoveAll(ColumnMatchers.Instance.MatchColumn12);
                                    }
                                }
                                //对结构化错误对象，进行存储
                                if (localStatus == null || localStatus.Count == 0)
                                {
                                    mModel.LocalStatus = "";
                                }
                                else
                                {
                                    mModel.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                }
                                // A Default tag becomes Update; any other tag is kept.
                                if (mModel.Tag == ETagType.Default)
                                {
                                    mModel.Tag = ETagType.Update;
                                }
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    _ParentDic[mModel.GroupUUID] = mModel.GroupUUID;
                                }

                                // Backup mode inserts the edited model as a new row; update mode
                                // overwrites _UpdateColumns by UUID and may follow with the tag
                                // check.
                                if (Context.aData.NeedBackup)
                                {
                                    windowsDal.SetParameter(updateComm, mModel);
                                    windowsDal.ExecuteNonQuery(updateComm);
                                }
                                else
                                {
                                    windowsDal.SetParameter(updateComm, Domain.EditorDB.JW_Windows.UUID, mModel.UUID);
                                    windowsDal.SetParameter(updateComm, mModel, _UpdateColumns.ToArray());
                                    windowsDal.ExecuteNonQuery(updateComm);
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        windowsDal.SetParameter(checkComm, Domain.EditorDB.JW_Windows.UUID, mModel.UUID);
                                        windowsDal.ExecuteNonQuery(checkComm);
                                    }
                                }
                                if (Context.aData.NeedBackup)
                                {
                                    Context._GridAgent.Add(EDataType.Windows, mModel.GroupUUID, mModel.UUID);
                                }
                                Context._TreeStatus.Add(EDataType.Windows, mModel.GroupUUID);

                                // Progress counts every row read; SuccessCount below counts only
                                // written rows.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                //通知进度
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Ends this run at the next check of the flag.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Holds the inputs shared by every batch of a run that clears deleted words, passed to
        /// DeleteRun.
        /// </summary>
        private sealed class DeleteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            /// <summary>
            /// The delete options; NeedBackup picks the write mode here too.
            /// </summary>
            public WordDeleteEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Per-run state for clearing deleted words, with the same fields and meanings as
        /// InsertRun.
        /// </summary>
        private sealed class DeleteRun
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public DeleteContext Context;

            /// <summary>
            /// Same flow as the other process methods, with ClearDeletedWordFields as the edit step
            /// and MatchColumn13 and MatchColumn14 for the LocalStatus cleanup.
            /// </summary>
            internal void ProcessDelete(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere keyWhere = windowsDal.GetWhereContain(ESqlConnectionSign.OR, Domain.EditorDB.JW_Windows.UUID, taskUuid);
                    whereList.Add(keyWhere);
                    DbCommand comm = windowsDal.GetSelectCommand(Context._DBHelper.Conn, whereList, null, null);
                    DbCommand updateComm;
                    if (Context.aData.NeedBackup)
                    {
                        updateComm = windowsDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        updateComm = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }
                    DbCommand checkComm = windowsDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader reader = windowsDal.ExecuteReader(comm))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MWindows mModel = new MWindows();
                                ReaderToModel(reader, mModel, null);

                                // A false result leaves the row unwritten; it still advances
                                // progress but not SuccessCount.
                                if (!ClearDeletedWordFields(mModel, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    //通知进度
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }
                                if (Context.aData.NeedBackup)
                                {
                                    SetAddDefault(Context.aKey, mModel);

                                    //重复列
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(mModel);
                                    }

                                    // UpdateBak runs last in the backup preparation, after the
                                    // repeat columns are set.
                                    UpdateBak(mModel);
                                }
                                else
                                {
                                    mModel.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(mModel);
                                    }
                                }

                                //判断数据是否需要打回
                                List<ValidResult> results = ToValid(Context.aKey, mModel);
                                List<LocalStatusModel> newStatus = null;
                                if (results != null && results.Count > 0)
                                {
                                    newStatus = new List<LocalStatusModel>();
                                    foreach (var valid in results)
                                    {
                                        LocalStatusModel model = new LocalStatusModel();
                                        model.ColumnName = valid.ColumnName;
                                        model.ErrorCode = valid.ErrorCode;
                                        newStatus.Add(model);
                                    }
                                }
                                var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(mModel.LocalStatus);
                                if (newStatus != null && newStatus.Count > 0)
                                {
                                    if (localStatus == null)
                                    {
                                        localStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // Entries picked by MatchColumn13 are dropped before the
                                        // new errors are appended.
                                        localStatus.RemoveAll(ColumnMatchers.Instance.MatchColumn13);
                                    }
                                    localStatus.AddRange(newStatus);
                                }
                                else
                                {
                                    if (localStatus != null)
                                    {
                                        // With no new errors, only entries picked by MatchColumn14
                                        // are removed.
                                        localStatus.RemoveAll(ColumnMatchers.Instance.MatchColumn14);
                                    }
                                }
                                //对结构化错误对象，进行存储
                                if (localStatus == null || localStatus.Count == 0)
                                {
                                    mModel.LocalStatus = "";
                                }
                                else
                                {
                                    mModel.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                }
                                if (mModel.Tag == ETagType.Default)
                                {
                                    mModel.Tag = ETagType.Update;
                                }
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    // Each group appears once, however many of its rows are
                                    // written.
                                    _ParentDic[mModel.GroupUUID] = mModel.GroupUUID;
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    windowsDal.SetParameter(updateComm, mModel);
                                    windowsDal.ExecuteNonQuery(updateComm);
                                }
                                else
                                {
                                    windowsDal.SetParameter(updateComm, Domain.EditorDB.JW_Windows.UUID, mModel.UUID);
                                    windowsDal.SetParameter(updateComm, mModel, _UpdateColumns.ToArray());
                                    windowsDal.ExecuteNonQuery(updateComm);
                                    // The tag check runs only when IgnoreTagCheck is 0, right
                                    // after the in-place update of the same UUID.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        windowsDal.SetParameter(checkComm, Domain.EditorDB.JW_Windows.UUID, mModel.UUID);
                                        windowsDal.ExecuteNonQuery(checkComm);
                                    }
                                }
                                if (Context.aData.NeedBackup)
                                {
                                    Context._GridAgent.Add(EDataType.Windows, mModel.GroupUUID, mModel.UUID);
                                }
                                Context._TreeStatus.Add(EDataType.Windows, mModel.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                //通知进度
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                // Counted only after all writes for the row have run without an
                                // exception.
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Ends this run at the next check of the flag.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Holds the inputs shared by a common word edit run; it matches the other contexts except
        /// that aData is a WordCommonEditModel.
        /// </summary>
        private sealed class UpdateContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordCommonEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        private sealed partial class UpdateWorker
        {
            /// <summary>
            /// UpdateWorker keeps the same run-state fields as InsertRun and DeleteRun, typed to
            /// UpdateContext: a failure flag, column list, progress counters, repeat switch, update
            /// time and touched groups.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            /// <summary>
            /// Concurrent, so batches running at the same time can record groups in one dictionary.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            /// <summary>
            /// Gives the worker access to the shared connection, options, trackers and result
            /// totals.
            /// </summary>
            public UpdateContext Context;
        }
    }
}
