/*
 * Runs the per-batch workers behind bulk move, copy, URL edit and word replacement of mobile short
 * sublink rows, and defines the state holders for text insertion. Each worker takes a list of
 * sublink UUIDs and handles them one at a time. Move and the edit workers first select the
 * matching rows; copy passes the ids straight to a copy command. Commands whose parameters are
 * only rebound are built once per batch and reused for every row. After each row, the worker
 * records the affected group in the grid index, the tree edit status and a parent dictionary, then
 * advances a progress counter. A shared result flag and the cancel flag are checked before the
 * batch and before each row. Any exception logs the error and clears the flag, so every later
 * check on that flag stops work.
 */
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common;
using Editor.Domain.Error;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        #region 批量剪切
        private sealed partial class MoveGroupScope
        {
            /// <summary>
            /// Moves each listed sublink into _ParentGroup by inserting a copy under the target
            /// group with a new id, then retiring the source row. Rows tagged Add are removed
            /// outright. All other rows are kept, tagged Delete and stamped with the current time.
            /// Task supplies the shared flag, columns, counters and services.
            /// </summary>
            internal void MoveSublinks(List<long> taskUuid)
            {
                try
                {
                    // Checked before any command is built, so a batch started after a failure or
                    // cancel does no database work at all.
                    if (!Task._TaskResult)
                        return;
                    if (Task.Context.aComm.IsCancel)
                        return;
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where = MobileShortSublinksDal
                        .GetWhereContain(ESqlConnectionSign.And,
                        JW_MobileShortSublinks.UUID, taskUuid);
                    wheres.Add(where);
                    IBasic bmobileshortsublinks = MobileShortSublinksDal;
                    // The select reads only Task._SelectColumns, and ReaderToModel fills only
                    // those columns. The update and delete commands are built once with 0 as the
                    // UUID, and the real UUID is bound per row before each run.
                    DbCommand commSelect = MobileShortSublinksDal
                        .GetSelectCommand(Task.Context._DBHelper.Conn, wheres, null, null, Task._SelectColumns);
                    DbCommand commUpdate = MobileShortSublinksDal
                        .GetUpdateCommand(Task.Context._DBHelper.Conn, 0, Task._UpdateColumns);
                    DbCommand commDelete = MobileShortSublinksDal
                        .GetDeleteCommand(Task.Context._DBHelper.Conn, 0);
                    // A null reader skips the loop, so nothing is moved and progress is not
                    // advanced for this batch.
                    using (DbDataReader reader = bmobileshortsublinks.ExecuteReader(commSelect))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // Rechecked per row, so a failure in another batch sharing Task,
                                // or a cancel, stops this loop mid-batch. Rows already handled
                                // keep their changes.
                                if (!Task._TaskResult)
                                    return;
                                if (Task.Context.aComm.IsCancel)
                                    return;
                                MMobileShortSublinks mData = new MMobileShortSublinks();
                                ReaderToModel(reader, mData, Task._SelectColumns);

                                // A fresh id comes from GuidFactory for every row. The copy
                                // command is therefore built per row: it binds the source UUID,
                                // the target plan UUID and ID, the group UUID and ID, and the new
                                // id.
                                long selfHash = GuidFactory.GetGuid(Task.Context.aKey);
                                DbCommand commInsert = MobileShortSublinksDal.GetCopyCommand(Task.Context._DBHelper.Conn, mData.UUID, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, selfHash);
                                bmobileshortsublinks.ExecuteNonQuery(commInsert);
                                // The grid gets the new row under the target group, keyed by the
                                // same selfHash used for the inserted copy.
                                Task.Context._GridAgent.Add(EDataType.MobileShortSublinks, _ParentGroup.UUID, selfHash);
                                Task.Context._TreeStatus.Add(EDataType.MobileShortSublinks, _ParentGroup.UUID);
                                // The target group is recorded here under its own key, and the
                                // source group further down.
                                Task._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                                // A source row tagged Add is deleted and dropped from the grid.
                                // Any other tag is changed to Delete and updated in place. For
                                // example, an Update row becomes a Delete row that still exists,
                                // while an Add row disappears.
                                if (mData.Tag == ETagType.Add)
                                {
                                    Task.Context._GridAgent.Delete(EDataType.MobileShortSublinks, mData.UUID);
                                    bmobileshortsublinks.SetParameter(commDelete, JW_MobileShortSublinks.UUID, mData.UUID);
                                    bmobileshortsublinks.ExecuteNonQuery(commDelete);
                                }
                                else
                                {
                                    mData.Tag = ETagType.Delete;
                                    mData.LastUpdateTime = DateTime.Now;
                                    bmobileshortsublinks.SetParameter(commUpdate, JW_MobileShortSublinks.UUID, mData.UUID);
                                    // The UUID is bound first, then the model's values for
                                    // Task._UpdateColumns only, so the new Tag and LastUpdateTime
                                    // are written only if those columns are listed.
                                    MobileShortSublinksDal.SetParameter(commUpdate, mData, Task._UpdateColumns);
                                    bmobileshortsublinks.ExecuteNonQuery(commUpdate);
                                }

                                // mData.GroupUUID is the group the row was read from, so both the
                                // source and target groups end up in the tree status and in
                                // _ParentDic.
                                Task.Context._TreeStatus.Add(EDataType.MobileShortSublinks, mData.GroupUUID);
                                Task._ParentDic[mData.GroupUUID] = mData.GroupUUID;
                                // Progress advances once per moved row, whichever branch retired
                                // the source.
                                MyTools.CountIncrement(ref Task._TaskCurrentCount);
                                Task.Context.aComm.ReportValue(Task._TaskCurrentCount, Task._TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, in the select or in any row, is logged and clears the shared
                    // flag. Every other batch on the same Task then returns at its next check.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    Task._TaskResult = false;
                }
            }
        }
        #endregion

        #region 批量复制
        /// <summary>
        /// Services shared by all copy batches: the task command for cancel and progress, the id
        /// key, the database connection, the grid index and the tree edit status.
        /// </summary>
        private sealed class CopyTaskContext
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Mutable state shared by copy batches, linked to the shared services through Context.
        /// </summary>
        private sealed class CopyProgressState
        {
            /// <summary>
            /// Workers stop as soon as this is false, and any worker that throws sets it false.
            /// </summary>
            public bool _TaskResult;
            /// <summary>
            /// Group UUIDs touched by the copy, each stored as both key and value. A repeat write
            /// for the same group only overwrites.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            /// <summary>
            /// Incremented through MyTools.CountIncrement by reference and reported against
            /// _TaskTotalCount after every copied id.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public CopyTaskContext Context;
        }

        /// <summary>
        /// Copies listed sublinks into _ParentGroup without reading or changing the source rows.
        /// </summary>
        private sealed class SublinkCopyWorker
        {
            public MGroup _ParentGroup;
            public CopyProgressState Progress;

            /// <summary>
            /// Every id in the list becomes one insert of a copy under _ParentGroup with a new id.
            /// No select runs first, so progress advances for each listed id whether or not a
            /// matching row exists.
            /// </summary>
            internal void CopySublinks(List<long> taskUuid)
            {
                try
                {
                    IBasic bmobileshortsublinks = MobileShortSublinksDal;
                    // Each id goes into the source-row argument of GetCopyCommand, the same
                    // position MoveSublinks fills with a row's UUID.
                    foreach (long planUUID in taskUuid)
                    {
                        if (!Progress._TaskResult)
                            return;
                        if (Progress.Context.aComm.IsCancel)
                            return;
                        // A new id per copy. The grid entry below uses the same value, so the grid
                        // and the inserted row agree.
                        long selfHash = GuidFactory.GetGuid(Progress.Context.aKey);
                        DbCommand commInsert = MobileShortSublinksDal.GetCopyCommand(Progress.Context._DBHelper.Conn, planUUID, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, selfHash);
                        bmobileshortsublinks.ExecuteNonQuery(commInsert);
                        Progress.Context._GridAgent.Add(EDataType.MobileShortSublinks, _ParentGroup.UUID, selfHash);
                        Progress.Context._TreeStatus.Add(EDataType.MobileShortSublinks, _ParentGroup.UUID);
                        Progress._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                        MyTools.CountIncrement(ref Progress._TaskCurrentCount);
                        Progress.Context.aComm.ReportValue(Progress._TaskCurrentCount, Progress._TaskTotalCount);
                    }
                }
                catch (Exception ex)
                {
                    // A failure part-way through leaves earlier copies inserted. Clearing the
                    // shared flag stops the remaining ids and other batches.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    Progress._TaskResult = false;
                }
            }
        }
        #endregion

        #region URL编辑
        /// <summary>
        /// Per-task inputs for the URL edit: the task command, the connection, the edit request,
        /// the id key, the tree status and the result tally.
        /// </summary>
        private sealed class UrlEditTaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public URLEditModel aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Applies a URL edit request to batches of sublinks, updating only the columns in
        /// _UpdateColumns.
        /// </summary>
        private sealed class UrlEditWorker
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// One timestamp shared by every row the worker updates, so all edited rows carry the
            /// same LastUpdateTime.
            /// </summary>
            public DateTime _UpdateTime;
            public UrlEditTaskContext Context;

            /// <summary>
            /// Selects the listed rows with all columns and lets URLEditFun change each model. It
            /// then revalidates the row, rebuilds its stored status for the edited columns, and
            /// writes the row back.
            /// </summary>
            internal void ApplyUrlEdits(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;
                    if (Context.aComm.IsCancel)
                        return;
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where = MobileShortSublinksDal
                        .GetWhereContain(ESqlConnectionSign.And,
                        JW_MobileShortSublinks.UUID, taskUuid);
                    wheres.Add(where);
                    IBasic bmobileshortsublinks = MobileShortSublinksDal;
                    DbCommand command = MobileShortSublinksDal
                        .GetSelectCommand(Context._DBHelper.Conn, wheres, null, null);
                    DbCommand commUpdate = MobileShortSublinksDal
                        .GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    // Built once and rebound per row. It runs only after the row's update, and
                    // only when EditorConfig.IgnoreTagCheck is 0.
                    DbCommand commTag = MobileShortSublinksDal
                        .GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    using (DbDataReader reader = bmobileshortsublinks.ExecuteReader(command))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                    return;
                                if (Context.aComm.IsCancel)
                                    return;
                                MMobileShortSublinks mData = new MMobileShortSublinks();
                                ReaderToModel(reader, mData, null);
                                // When URLEditFun reports no change, the row is counted for
                                // progress but not written and not counted in SuccessCount.
                                if (!URLEditFun(mData, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }
                                // Validation errors from ToValid become status entries holding
                                // only column name and error code.
                                List<ValidResult> result = ToValid(Context.aKey, mData);
                                List<LocalStatusModel> lsStatus = null;
                                if (result != null && result.Count > 0)
                                {
                                    lsStatus = new List<LocalStatusModel>();
                                    foreach (var item in result)
                                    {
                                        LocalStatusModel aErr = new LocalStatusModel();
                                        aErr.ColumnName = item.ColumnName;
                                        aErr.ErrorCode = item.ErrorCode;
                                        lsStatus.Add(aErr);
                                    }
                                }
                                // The status stored on the row is merged with the new result. Old
                                // entries for the edited columns (aData.Coloums) are always
                                // dropped, then any new errors are appended, and entries for other
                                // columns stay. Example: stored [A:e1, B:e2], edited columns {A},
                                // new errors [A:e3] gives [B:e2, A:e3]. With no new errors the
                                // result is [B:e2].
                                List<LocalStatusModel> lsStatus2 = JsonHelper.Deserialize<List<LocalStatusModel>>(mData.LocalStatus);
                                if (lsStatus != null && lsStatus.Count > 0)
                                {
                                    if (lsStatus2 == null)
                                        lsStatus2 = new List<LocalStatusModel>();
                                    else
                                        lsStatus2.RemoveAll(p => Context.aData.Coloums.Contains(p.ColumnName));
                                    lsStatus2.AddRange(lsStatus);
                                }
                                else if (lsStatus2 != null)
                                    lsStatus2.RemoveAll(p => Context.aData.Coloums.Contains(p.ColumnName));

                                // An empty or missing list is stored as an empty string, not as an
                                // empty JSON array.
                                if (lsStatus2 == null || lsStatus2.Count == 0)
                                    mData.LocalStatus = "";
                                else
                                    mData.LocalStatus = JsonHelper.SerializeObject(lsStatus2);
                                // Only rows tagged Default become Update. Other tags, such as Add,
                                // keep their value.
                                if (mData.Tag == ETagType.Default)
                                    mData.Tag = ETagType.Update;

                                mData.LastUpdateTime = _UpdateTime;
                                bmobileshortsublinks.SetParameter(commUpdate, JW_MobileShortSublinks.UUID, mData.UUID);
                                MobileShortSublinksDal.SetParameter(commUpdate, mData, _UpdateColumns.ToArray());
                                bmobileshortsublinks.ExecuteNonQuery(commUpdate);
                                // The tag command uses the same UUID as the update it follows, so
                                // it runs against the row just written.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    bmobileshortsublinks.SetParameter(commTag, JW_MobileShortSublinks.UUID, mData.UUID);
                                    bmobileshortsublinks.ExecuteNonQuery(commTag);
                                }
                                Context._TreeStatus.Add(EDataType.MobileShortSublinks, mData.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                // SuccessCount on the shared result counts only rows that were
                                // actually written.
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region 词替换
        /// <summary>
        /// Per-task inputs for word replacement, including the grid index, which is needed when
        /// edited rows are inserted as backups.
        /// </summary>
        private sealed class WordReplaceTaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordReplaceEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Applies a word replacement to batches of sublinks, either updating rows in place or
        /// inserting edited copies when a backup is requested.
        /// </summary>
        private sealed class WordReplaceWorker
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            /// <summary>
            /// Passed to the outer class's ApplyWordReplace for every row.
            /// </summary>
            public Regex _Regex;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// When set, UpdateRepeat runs on every changed row, and the row's group is recorded in
            /// _ParentDic.
            /// </summary>
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            /// <summary>
            /// Group UUIDs touched by repeat handling or backup inserts, stored as key and value.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordReplaceTaskContext Context;

            /// <summary>
            /// Selects the listed rows, and the outer ApplyWordReplace changes each model. It then
            /// validates, merges the row's status and writes it. With NeedBackup the row is
            /// inserted as a new record and added to the grid; otherwise it is updated in place.
            /// </summary>
            internal void ApplyWordReplace(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;
                    if (Context.aComm.IsCancel)
                        return;
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where = MobileShortSublinksDal
                        .GetWhereContain(ESqlConnectionSign.And,
                        JW_MobileShortSublinks.UUID, taskUuid);
                    wheres.Add(where);
                    IBasic bmobileshortsublinks = MobileShortSublinksDal;
                    DbCommand commSelect = MobileShortSublinksDal
                        .GetSelectCommand(Context._DBHelper.Conn, wheres, null, null);
                    DbCommand commHandler;
                    // With NeedBackup the handler is a full insert. Otherwise it is an update
                    // limited to _UpdateColumns with 0 as a placeholder UUID, rebound per row.
                    if (Context.aData.NeedBackup)
                        commHandler = MobileShortSublinksDal.GetInsertCommand(Context._DBHelper.Conn);
                    else
                        commHandler = MobileShortSublinksDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand commTag = MobileShortSublinksDal
                        .GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    using (DbDataReader reader = bmobileshortsublinks.ExecuteReader(commSelect))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                    return;
                                if (Context.aComm.IsCancel)
                                    return;
                                MMobileShortSublinks mData = new MMobileShortSublinks();
                                ReaderToModel(reader, mData, null);
                                // The class name is needed here because the worker's own
                                // ApplyWordReplace hides the outer one during name lookup. Rows it
                                // leaves unchanged only advance progress.
                                if (!BMobileShortSublinks.ApplyWordReplace(mData, _Regex, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }
                                // The backup path first gives the model the defaults for a new row
                                // through SetAddDefault, then runs repeat handling and UpdateBak.
                                // The in-place path only stamps _UpdateTime before repeat
                                // handling.
                                if (Context.aData.NeedBackup)
                                {
                                    SetAddDefault(Context.aKey, mData);
                                    if (_NeedRepeat)
                                        UpdateRepeat(mData);
                                    UpdateBak(mData);
                                }
                                else
                                {
                                    mData.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                        UpdateRepeat(mData);
                                }
                                List<ValidResult> result = ToValid(Context.aKey, mData);
                                List<LocalStatusModel> lsStatus = null;
                                if (result != null && result.Count > 0)
                                {
                                    lsStatus = new List<LocalStatusModel>();
                                    foreach (var item in result)
                                    {
                                        LocalStatusModel aErr = new LocalStatusModel();
                                        aErr.ColumnName = item.ColumnName;
                                        aErr.ErrorCode = item.ErrorCode;
                                        lsStatus.Add(aErr);
                                    }
                                }
                                // The status merge works exactly as in the URL edit: entries for
                                // the edited columns are replaced by the new errors, or dropped
                                // when there are none.
                                List<LocalStatusModel> lsStatus2 = JsonHelper.Deserialize<List<LocalStatusModel>>(mData.LocalStatus);
                                if (lsStatus != null && lsStatus.Count > 0)
                                {
                                    if (lsStatus2 == null)
                                        lsStatus2 = new List<LocalStatusModel>();
                                    else
                                        lsStatus2.RemoveAll(p => Context.aData.Coloums.Contains(p.ColumnName));
                                    lsStatus2.AddRange(lsStatus);
                                }
                                else if (lsStatus2 != null)
                                    lsStatus2.RemoveAll(p => Context.aData.Coloums.Contains(p.ColumnName));

                                if (lsStatus2 == null || lsStatus2.Count == 0)
                                    mData.LocalStatus = "";
                                else
                                    mData.LocalStatus = JsonHelper.SerializeObject(lsStatus2);

                                // Runs after SetAddDefault on the backup path, so it changes the
                                // tag only if the model is still Default at this point.
                                if (mData.Tag == ETagType.Default)
                                    mData.Tag = ETagType.Update;

                                if (_NeedRepeat || Context.aData.NeedBackup)
                                    _ParentDic[mData.GroupUUID] = mData.GroupUUID;

                                // The insert binds every column from the model with no UUID step.
                                // The update binds the UUID and then only _UpdateColumns, and it
                                // is the only path that runs the tag command.
                                if (Context.aData.NeedBackup)
                                {
                                    MobileShortSublinksDal.SetParameter(commHandler, mData);
                                    bmobileshortsublinks.ExecuteNonQuery(commHandler);
                                }
                                else
                                {
                                    bmobileshortsublinks.SetParameter(commHandler, JW_MobileShortSublinks.UUID, mData.UUID);
                                    MobileShortSublinksDal.SetParameter(commHandler, mData, _UpdateColumns.ToArray());
                                    bmobileshortsublinks.ExecuteNonQuery(commHandler);
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        bmobileshortsublinks.SetParameter(commTag, JW_MobileShortSublinks.UUID, mData.UUID);
                                        bmobileshortsublinks.ExecuteNonQuery(commTag);
                                    }
                                }
                                // Only inserted rows need a grid entry. It is keyed by whatever
                                // UUID the model holds after SetAddDefault, under the row's group.
                                if (Context.aData.NeedBackup)
                                    Context._GridAgent.Add(EDataType.MobileShortSublinks, mData.GroupUUID, mData.UUID);
                                Context._TreeStatus.Add(EDataType.MobileShortSublinks, mData.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region 插入文本
        /// <summary>
        /// Per-task inputs for text insertion: the task command, the connection, the insert
        /// request, the id key, the grid index, the tree status and the result tally.
        /// </summary>
        private sealed class WordInsertTaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordInsertEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        private sealed partial class WordInsertWorker
        {
            /// <summary>
            /// State for text-insertion batches. Like the other workers, it has a result flag,
            /// progress counters and a shared update timestamp.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// Mirrors the word replacement worker's flag for repeat handling.
            /// </summary>
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            /// <summary>
            /// Group UUIDs touched during insertion, stored as key and value.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordInsertTaskContext Context;
        }
        #endregion
    }
}
