/*
 * Runs three row-level batch edits on keyword rows, each over one batch of row ids: a regex
 * replace, an insert and a field clear. It also declares the shared state these edits read. Each
 * Run method builds its select, write and tag-reset commands once. It then streams the selected
 * rows and edits each in memory. Each edited row is re-validated, the result is merged into the
 * row's stored JSON error list, and the row is written back: through an insert command when backup
 * is requested, otherwise in place through a column-limited update. A task object carries the
 * progress counter, the group dictionary and a result flag that turns false on any exception, so
 * later rows and calls stop. A state object holds the cancel/progress command, database, edit
 * settings and result collectors, plus predicates it creates on first use and then reuses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;


namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// Jw_Keyword
    /// </summary>
    public partial class BKeyword
    {
        #region  进度条方法
        #region  替换任务（行）
        private sealed partial class WordReplaceTaskState
        {
            /// <summary>
            /// Processes one batch whose row ids are given in taskUuid. It returns without writing
            /// anything if an earlier call on this object failed or the user cancelled.
            /// </summary>
            internal void RunRegexEdit(List<long> taskUuid)
            {
                try
                {
                    // _TaskResult is cleared in the catch below. Once any call on this object
                    // throws, every later call returns here.
                    if (!_TaskResult)
                        return;

                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    // Builds the only filter of the select: the key column, named by a
                    // string-table entry, must be one of the ids in taskUuid.
                    SqlWhere where = keywordDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    whereList.Add(where);

                    // The select, write and reset commands are built once per batch and reused for
                    // every row. Only their parameter values change per row.
                    DbCommand selectCommand = keywordDal.GetSelectCommand(Context._DBHelper.Conn, whereList, null, null);
                    DbCommand updateCommand;

                    // With backup on, the edited model is written through an insert command
                    // instead of overwriting the row it was read from. Without backup, only the
                    // columns in _UpdateColumns are updated in place.
                    if (Context.aData.NeedBackup)
                    {
                        updateCommand = keywordDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        // The 0L key is a placeholder. The real row id is bound before each
                        // execute on the in-place path.
                        updateCommand = keywordDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
                    }
                    // Built the same way with a placeholder id 0, then rebound to each row's UUID
                    // just before use.
                    DbCommand resetCommand = keywordDal.GetDefaultTagCommand(Context._DBHelper.Conn, new List<long> { 0L });

                    // The using block disposes the reader whether the loop finishes, returns early
                    // on cancel or failure, or throws.
                    using (DbDataReader readerTask = keywordDal.ExecuteReader(selectCommand)) //执行读取
                    {
                        // A null reader ends the batch with no rows counted and no progress
                        // reported.
                        if (readerTask != null)
                        {
                            while (readerTask.Read())
                            {
                                // Both checks repeat for every row, so a cancel or a cleared flag
                                // stops the loop between rows. Rows already written stay written.
                                if (!_TaskResult)
                                    return;

                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }

                                // A fresh model per row, so no field from the previous row can
                                // leak into this one.
                                Editor.Domain.EditorDB.MKeyword MWord = new Editor.Domain.EditorDB.MKeyword();
                                ReaderToModel(readerTask, MWord);

                                // ReplaceKeywordWords applies _Regex under the edit settings;
                                // false means the row is left unchanged. Such rows advance
                                // progress but are not written and add nothing to SuccessCount.
                                // Example: in a batch of 10 rows with 3 unchanged, progress
                                // advances by 10 and SuccessCount by 7.
                                if (!ReplaceKeywordWords(MWord, _Regex, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                // The backup path prepares the model as an added row
                                // (add-defaults, then note). The in-place path only stamps
                                // _UpdateTime, the same value for every row this object handles.
                                // UpdateRepeat runs on both paths when _NeedRepeat is set.
                                if (Context.aData.NeedBackup)
                                {
                                    SetAddDefault(Context.aKey, MWord);//设置下增加的默认值
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(MWord);//更新重复值
                                    }
                                    UpdateBak(MWord);//更新备注
                                }
                                else
                                {
                                    MWord.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(MWord);//更新重复值
                                    }
                                }

                                // Re-validates only the edited columns listed in aData.Coloums.
                                // Each failure is copied into a column-name plus error-code entry.
                                List<ValidResult> lValid = ToValid(Context.aKey, MWord, Context.aData.Coloums, true);
                                List<LocalStatusModel> newLocalStatus = null;
                                if (lValid != null && lValid.Count > 0)
                                {
                                    newLocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult validResult in lValid)
                                    {
                                        LocalStatusModel localStatus = new LocalStatusModel();
                                        localStatus.ColumnName = validResult.ColumnName;
                                        localStatus.ErrorCode = validResult.ErrorCode;
                                        newLocalStatus.Add(localStatus);
                                    }
                                }

                                // LocalStatus holds the row's stored validation errors as JSON. A
                                // null result is handled below as having no stored errors.
                                List<LocalStatusModel> localStatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(MWord.LocalStatus);

                                // When there are new errors, stored entries matched by the Context
                                // predicate are removed and the new entries are appended. If
                                // nothing was stored, the new entries alone make up the list.
                                if (newLocalStatus != null && newLocalStatus.Count > 0)
                                {
                                    if (localStatusList == null)
                                    {
                                        localStatusList = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // The predicate is created on first use and cached on
                                        // Context, so later rows and batches reuse the same
                                        // delegate.
                                        if (Context.ReplaceColumnMatchOnAdd == null)
                                        {
                                            Context.ReplaceColumnMatchOnAdd = new Predicate<LocalStatusModel>(Context.MatchesReplacedColumn);
                                        }
                                        localStatusList.RemoveAll(Context.ReplaceColumnMatchOnAdd);
                                    }

                                    localStatusList.AddRange(newLocalStatus);
                                }
                                else
                                {
                                    // With no new errors, stored entries matched by the clear
                                    // predicate are dropped. A null stored list stays null and
                                    // needs no filtering.
                                    if (localStatusList != null)
                                    {
                                        if (Context.ReplaceColumnMatchOnClear == null)
                                        {
                                            Context.ReplaceColumnMatchOnClear = new Predicate<LocalStatusModel>(Context.MatchesReplacedColumnForClear);
                                        }
                                        localStatusList.RemoveAll(Context.ReplaceColumnMatchOnClear);
                                    }
                                }

                                // Both a null list and an empty list are saved as an empty string,
                                // never as an empty JSON array.
                                if (localStatusList == null || localStatusList.Count == 0)
                                {
                                    MWord.LocalStatus = "";
                                }
                                else
                                {
                                    MWord.LocalStatus = JsonHelper.SerializeObject(localStatusList);
                                }

                                // Only a Default tag is promoted to Update; any other tag the row
                                // already carries is kept.
                                if (MWord.Tag == ETagType.Default)
                                {
                                    MWord.Tag = ETagType.Update;
                                }

                                // _ParentDic is keyed and valued by group id, so assigning through
                                // the indexer records each group once however many of its rows
                                // change. It is filled only when repeats are tracked or backup is
                                // on.
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    _ParentDic[MWord.GroupUUID] = MWord.GroupUUID;

                                    //3.7.17此处没添加关键字总数量  原因:是更新同组数据 总数量没有变化
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    // Backup path: the whole model is bound to the insert command
                                    // and executed.
                                    keywordDal.SetParameter(updateCommand, MWord);
                                    keywordDal.ExecuteNonQuery(updateCommand);
                                }
                                else
                                {
                                    // In-place path: the key parameter named by the string-table
                                    // entry is bound to this row's UUID, then the values of the
                                    // _UpdateColumns columns. Columns outside that list are not
                                    // written.
                                    keywordDal.SetParameter(updateCommand, StringTable.StringTable.GetString(12488), MWord.UUID);
                                    keywordDal.SetParameter(updateCommand, MWord, _UpdateColumns.ToArray());
                                    keywordDal.ExecuteNonQuery(updateCommand);

                                    //3.6.18 当批量修改 不备份 设置真是数据 作为编辑过的数据
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        // Runs only on the in-place path and only while
                                        // EditorConfig.IgnoreTagCheck is 0. It executes after the
                                        // update, so its write is the last one for this row.
                                        keywordDal.SetParameter(resetCommand, StringTable.StringTable.GetString(12488), MWord.UUID);
                                        keywordDal.ExecuteNonQuery(resetCommand);
                                    }
                                }


                                if (Context.aData.NeedBackup)
                                {
                                    // Grid index entries are added only for rows written through
                                    // the insert command. Tree status is recorded per group for
                                    // every written row.
                                    Context._GridAgent.Add(EDataType.Keyword, MWord.GroupUUID, MWord.UUID);
                                }
                                Context._TreeStatus.Add(EDataType.Keyword, MWord.GroupUUID);
                                // Progress and SuccessCount advance only after the writes
                                // returned. A row whose write throws counts toward neither,
                                // because control jumps to the catch.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                // SuccessCount lives in the shared _EditResult, while
                                // _TaskCurrentCount belongs to this task object.
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);

                            }
                        }

                    }
                }
                catch (System.Exception e)
                {
                    // The exception is logged and not rethrown. The caller learns of the failure
                    // only through _TaskResult.
                    ServiceLocator.GetLogParent().Print.Error(e);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region  插入任务（行）
        /// <summary>
        /// Context for insert edits: the command used for cancel checks and progress reports, the
        /// database connection, the insert settings, the key passed to defaults and validation, and
        /// the collectors for grid entries, tree status and result counts.
        /// </summary>
        private sealed class WordInsertState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordInsertEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            /// <summary>
            /// Both predicates start null. RunInsertEdit creates each on first use and keeps it
            /// here for reuse by later rows and batches.
            /// </summary>
            public Predicate<LocalStatusModel> InsertMatchFilter;
            public Predicate<LocalStatusModel> InsertMismatchFilter;

            /// <summary>
            /// Matches a stored error entry whose column is one of the edited columns. Used to drop
            /// such entries before new errors are appended.
            /// </summary>
            internal bool IsInsertColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            /// <summary>
            /// Same test as IsInsertColumn, used on the path with no new errors, so stored errors
            /// for edited columns are cleared while others stay.
            /// </summary>
            internal bool IsInsertColumnCheck(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        /// <summary>
        /// Per-batch runner for insert edits. RunInsertEdit reads State, _UpdateColumns, _ParentDic
        /// and the counters without null checks, so they must be set before it is called.
        /// </summary>
        private sealed class WordInsertTask
        {
            /// <summary>
            /// Must be true for a batch to run; RunInsertEdit sets it false on any exception.
            /// </summary>
            public bool _TaskResult;
            /// <summary>
            /// Shapes the in-place update command and lists the only columns that path writes.
            /// </summary>
            public List<string> _UpdateColumns;
            /// <summary>
            /// Rows handled so far, written or skipped, reported against _TaskTotalCount.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// When true, UpdateRepeat runs on every edited row and the row's group is recorded in
            /// _ParentDic.
            /// </summary>
            public bool _NeedRepeat;
            /// <summary>
            /// Stamped into LastUpdateTime on the in-place path only.
            /// </summary>
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordInsertState State;

            /// <summary>
            /// Follows the same flow as RunRegexEdit, with InsertKeywordWords as the edit and State
            /// in place of Context.
            /// </summary>
            internal void RunInsertEdit(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;

                    // Cancel is read from the shared command before any database work starts.
                    if (State.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere where = keywordDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    whereList.Add(where);

                    DbCommand selectCommand = keywordDal.GetSelectCommand(State._DBHelper.Conn, whereList, null, null);
                    DbCommand updateCommand;

                    if (State.aData.NeedBackup)
                    {
                        updateCommand = keywordDal.GetInsertCommand(State._DBHelper.Conn);
                    }
                    else
                    {
                        updateCommand = keywordDal.GetUpdateCommand(State._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
                    }
                    // Placeholder id 0, rebound to each row's UUID before executing.
                    DbCommand resetCommand = keywordDal.GetDefaultTagCommand(State._DBHelper.Conn, new List<long> { 0L });

                    using (DbDataReader readerTask = keywordDal.ExecuteReader(selectCommand)) //执行读取
                    {
                        if (readerTask != null)
                        {
                            while (readerTask.Read())
                            {
                                if (!_TaskResult)
                                    return;

                                if (State.aComm.IsCancel)
                                {
                                    return;
                                }

                                Editor.Domain.EditorDB.MKeyword MWord = new Editor.Domain.EditorDB.MKeyword();
                                ReaderToModel(readerTask, MWord);

                                // False from InsertKeywordWords leaves the row unwritten, but it
                                // still advances progress.
                                if (!InsertKeywordWords(MWord, State.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    State.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                if (State.aData.NeedBackup)
                                {
                                    SetAddDefault(State.aKey, MWord);//设置下增加的默认值
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(MWord);//更新重复值
                                    }
                                    UpdateBak(MWord);//更新备注
                                }
                                else
                                {
                                    MWord.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(MWord);//更新重复值
                                    }
                                }

                                // Validation covers only the columns the insert edited.
                                List<ValidResult> lValid = ToValid(State.aKey, MWord, State.aData.Coloums, true);
                                List<LocalStatusModel> newLocalStatus = null;
                                if (lValid != null && lValid.Count > 0)
                                {
                                    newLocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult validResult in lValid)
                                    {
                                        LocalStatusModel localStatus = new LocalStatusModel();
                                        localStatus.ColumnName = validResult.ColumnName;
                                        localStatus.ErrorCode = validResult.ErrorCode;
                                        newLocalStatus.Add(localStatus);
                                    }
                                }

                                List<LocalStatusModel> localStatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(MWord.LocalStatus);

                                // Example of the merge: stored [A:e1, B:e2], edited columns [A],
                                // new [A:e3] gives [B:e2, A:e3]. With no new errors the result is
                                // [B:e2], and with nothing stored and no new errors LocalStatus
                                // becomes an empty string.
                                if (newLocalStatus != null && newLocalStatus.Count > 0)
                                {
                                    if (localStatusList == null)
                                    {
                                        localStatusList = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // Created lazily and cached on State, so every batch
                                        // sharing this State reuses it.
                                        if (State.InsertMatchFilter == null)
                                        {
                                            State.InsertMatchFilter = new Predicate<LocalStatusModel>(State.IsInsertColumn);
                                        }
                                        localStatusList.RemoveAll(State.InsertMatchFilter);
                                    }

                                    localStatusList.AddRange(newLocalStatus);
                                }
                                else
                                {
                                    if (localStatusList != null)
                                    {
                                        if (State.InsertMismatchFilter == null)
                                        {
                                            State.InsertMismatchFilter = new Predicate<LocalStatusModel>(State.IsInsertColumnCheck);
                                        }
                                        localStatusList.RemoveAll(State.InsertMismatchFilter);
                                    }
                                }

                                // An empty list after filtering is saved as an empty string rather
                                // than serialized.
                                if (localStatusList == null || localStatusList.Count == 0)
                                {
                                    MWord.LocalStatus = "";
                                }
                                else
                                {
                                    MWord.LocalStatus = JsonHelper.SerializeObject(localStatusList);
                                }

                                if (MWord.Tag == ETagType.Default)
                                {
                                    MWord.Tag = ETagType.Update;
                                }

                                // Records the group once per distinct id; the stored value is the
                                // group id itself.
                                if (_NeedRepeat || State.aData.NeedBackup)
                                {
                                    _ParentDic[MWord.GroupUUID] = MWord.GroupUUID;

                                    //3.7.17此处没添加关键字总数量  原因:是更新同组数据 总数量没有变化
                                }

                                if (State.aData.NeedBackup)
                                {
                                    keywordDal.SetParameter(updateCommand, MWord);
                                    keywordDal.ExecuteNonQuery(updateCommand);
                                }
                                else
                                {
                                    // The key is bound first, then only the _UpdateColumns values;
                                    // both are set before the single execute.
                                    keywordDal.SetParameter(updateCommand, StringTable.StringTable.GetString(12488), MWord.UUID);
                                    keywordDal.SetParameter(updateCommand, MWord, _UpdateColumns.ToArray());
                                    keywordDal.ExecuteNonQuery(updateCommand);

                                    //3.6.18 当批量修改 不备份 设置真是数据 作为编辑过的数据
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        // Rebinds the shared reset command to this row only when
                                        // tag checks are not ignored.
                                        keywordDal.SetParameter(resetCommand, StringTable.StringTable.GetString(12488), MWord.UUID);
                                        keywordDal.ExecuteNonQuery(resetCommand);
                                    }
                                }


                                if (State.aData.NeedBackup)
                                {
                                    State._GridAgent.Add(EDataType.Keyword, MWord.GroupUUID, MWord.UUID);
                                }
                                State._TreeStatus.Add(EDataType.Keyword, MWord.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                State.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                // Increments the success count kept in the shared result object,
                                // not on this task.
                                MyTools.CountIncrement(ref State._EditResult.SuccessCount);

                            }
                        }

                    }
                }
                catch (System.Exception e)
                {
                    // Logs the error and marks the task failed, so no further rows or batches run
                    // on this object.
                    ServiceLocator.GetLogParent().Print.Error(e);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region  删除任务（行）
        /// <summary>
        /// Context for clear edits, with the same layout as WordInsertState but holding
        /// WordDeleteEditModel settings.
        /// </summary>
        private sealed class WordDeleteState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordDeleteEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            /// <summary>
            /// Null until RunDeleteEdit first needs it, then cached for later rows.
            /// </summary>
            public Predicate<LocalStatusModel> DeleteMatchFilter;
            public Predicate<LocalStatusModel> DeleteMismatchFilter;

            /// <summary>
            /// True for stored error entries on an edited column. They are removed before the fresh
            /// validation errors are added.
            /// </summary>
            internal bool IsDeleteColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            /// <summary>
            /// Same test as IsDeleteColumn, used when validation found nothing, so errors on the
            /// cleared columns are dropped.
            /// </summary>
            internal bool IsDeleteColumnCheck(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        /// <summary>
        /// Per-batch runner for clear edits; its fields must be set before RunDeleteEdit runs.
        /// </summary>
        private sealed class WordDeleteTask
        {
            /// <summary>
            /// Cleared on any exception; checked before the batch and before every row.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordDeleteState State;

            /// <summary>
            /// Same flow as RunRegexEdit, with ClearKeywordFields as the edit and State in place of
            /// Context.
            /// </summary>
            internal void RunDeleteEdit(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;

                    if (State.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere where = keywordDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    whereList.Add(where);

                    DbCommand selectCommand = keywordDal.GetSelectCommand(State._DBHelper.Conn, whereList, null, null);
                    DbCommand updateCommand;

                    if (State.aData.NeedBackup)
                    {
                        updateCommand = keywordDal.GetInsertCommand(State._DBHelper.Conn);
                    }
                    else
                    {
                        updateCommand = keywordDal.GetUpdateCommand(State._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
                    }
                    // Placeholder id 0, rebound per row before executing.
                    DbCommand resetCommand = keywordDal.GetDefaultTagCommand(State._DBHelper.Conn, new List<long> { 0L });

                    using (DbDataReader readerTask = keywordDal.ExecuteReader(selectCommand)) //执行读取
                    {
                        if (readerTask != null)
                        {
                            while (readerTask.Read())
                            {
                                if (!_TaskResult)
                                    return;

                                if (State.aComm.IsCancel)
                                {
                                    return;
                                }

                                Editor.Domain.EditorDB.MKeyword MWord = new Editor.Domain.EditorDB.MKeyword();
                                ReaderToModel(readerTask, MWord);

                                // ClearKeywordFields edits the row from State.aData. On false the
                                // row is only counted for progress.
                                if (!ClearKeywordFields(MWord, State.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    State.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                // Backup writes the cleared row as an added row with defaults and
                                // a note; otherwise only LastUpdateTime is stamped.
                                if (State.aData.NeedBackup)
                                {
                                    SetAddDefault(State.aKey, MWord);//设置下增加的默认值
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(MWord);//更新重复值
                                    }
                                    UpdateBak(MWord);//更新备注
                                }
                                else
                                {
                                    MWord.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(MWord);//更新重复值
                                    }
                                }

                                List<ValidResult> lValid = ToValid(State.aKey, MWord, State.aData.Coloums, true);
                                List<LocalStatusModel> newLocalStatus = null;
                                if (lValid != null && lValid.Count > 0)
                                {
                                    newLocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult validResult in lValid)
                                    {
                                        LocalStatusModel localStatus = new LocalStatusModel();
                                        localStatus.ColumnName = validResult.ColumnName;
                                        localStatus.ErrorCode = validResult.ErrorCode;
                                        newLocalStatus.Add(localStatus);
                                    }
                                }

                                List<LocalStatusModel> localStatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(MWord.LocalStatus);

                                // Example: stored [A:e1], edited columns [A, B], new [B:e4] gives
                                // [B:e4], because A's stored error is removed and only the new one
                                // is added.
                                if (newLocalStatus != null && newLocalStatus.Count > 0)
                                {
                                    if (localStatusList == null)
                                    {
                                        localStatusList = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        if (State.DeleteMatchFilter == null)
                                        {
                                            State.DeleteMatchFilter = new Predicate<LocalStatusModel>(State.IsDeleteColumn);
                                        }
                                        localStatusList.RemoveAll(State.DeleteMatchFilter);
                                    }

                                    localStatusList.AddRange(newLocalStatus);
                                }
                                else
                                {
                                    if (localStatusList != null)
                                    {
                                        if (State.DeleteMismatchFilter == null)
                                        {
                                            State.DeleteMismatchFilter = new Predicate<LocalStatusModel>(State.IsDeleteColumnCheck);
                                        }
                                        localStatusList.RemoveAll(State.DeleteMismatchFilter);
                                    }
                                }

                                // Null or empty after filtering is stored as an empty string.
                                if (localStatusList == null || localStatusList.Count == 0)
                                {
                                    MWord.LocalStatus = "";
                                }
                                else
                                {
                                    MWord.LocalStatus = JsonHelper.SerializeObject(localStatusList);
                                }

                                // Promotes only the Default tag; other tags are kept.
                                if (MWord.Tag == ETagType.Default)
                                {
                                    MWord.Tag = ETagType.Update;
                                }

                                if (_NeedRepeat || State.aData.NeedBackup)
                                {
                                    _ParentDic[MWord.GroupUUID] = MWord.GroupUUID;

                                    //3.7.17此处没添加关键字总数量  原因:是更新同组数据 总数量没有变化
                                }

                                if (State.aData.NeedBackup)
                                {
                                    keywordDal.SetParameter(updateCommand, MWord);
                                    keywordDal.ExecuteNonQuery(updateCommand);
                                }
                                else
                                {
                                    // The key parameter gets this row's UUID, then the
                                    // _UpdateColumns values; other columns keep their stored
                                    // values.
                                    keywordDal.SetParameter(updateCommand, StringTable.StringTable.GetString(12488), MWord.UUID);
                                    keywordDal.SetParameter(updateCommand, MWord, _UpdateColumns.ToArray());
                                    keywordDal.ExecuteNonQuery(updateCommand);

                                    //3.6.18 当批量修改 不备份 设置真是数据 作为编辑过的数据
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        // Runs after the in-place update, only when IgnoreTagCheck
                                        // is 0.
                                        keywordDal.SetParameter(resetCommand, StringTable.StringTable.GetString(12488), MWord.UUID);
                                        keywordDal.ExecuteNonQuery(resetCommand);
                                    }
                                }


                                // Grid entries only on the backup path; tree status and counters
                                // for every written row.
                                if (State.aData.NeedBackup)
                                {
                                    State._GridAgent.Add(EDataType.Keyword, MWord.GroupUUID, MWord.UUID);
                                }
                                State._TreeStatus.Add(EDataType.Keyword, MWord.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                State.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(ref State._EditResult.SuccessCount);

                            }
                        }

                    }
                }
                catch (System.Exception e)
                {
                    // Logs and marks the task failed, so the loop and later batches stop.
                    ServiceLocator.GetLogParent().Print.Error(e);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region  通用任务（行）
        private sealed partial class ColumnFilterScope
        {
            /// <summary>
            /// Holds the same shared context as the insert and delete state objects, for common
            /// edits: cancel/progress command, database, settings, key and result collectors.
            /// </summary>
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordCommonEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            /// <summary>
            /// Both predicates start null, since the class sets no initial value for them.
            /// </summary>
            public Predicate<LocalStatusModel> CommonMatchFilter;
            public Predicate<LocalStatusModel> CommonMismatchFilter;
        }
        #endregion
        #endregion
    }
}
