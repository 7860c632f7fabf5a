/*
 * Nested worker and context classes of BPhone that process phone rows one batch of UUIDs at a
 * time. Each worker selects the batch's rows through phoneDal and, per row, deletes or tags it,
 * copies it under a new UUID and then deletes or tags the source, or rewrites text columns by
 * regex and stores the validation results. A context object carries what the workers share: the
 * task command for cancel checks and progress, the database connection, the grid index and the
 * tree edit status. A worker's Context, column lists, counters and _TaskResult must be set before
 * its batch method is called, and _TaskResult going false makes later batches return at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;

using Pro.Common;

using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

using Editor.BLL.Factory;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 电话号码
    /// 业务处理
    /// </summary>
    public partial class BPhone
    {
        private sealed partial class DeleteContext
        {
        }

        /// <summary>
        /// Deletes phone rows batch by batch. New rows are removed physically; rows that already
        /// existed are kept and tagged as deleted.
        /// </summary>
        private sealed class DeleteWorker
        {
            /// <summary>
            /// Gate for every batch. It must start true, and any exception sets it to false so that
            /// later batches and remaining rows stop early.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            /// <summary>
            /// Collects the GroupUUID of each touched row. Key and value are the same, so the
            /// dictionary acts as a concurrent set of affected groups.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            /// <summary>
            /// Rows processed so far across all batches. It is advanced with MyTools.CountIncrement
            /// through a ref and reported together with _TaskTotalCount, for example 30 of 120.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteContext Context;

            /// <summary>
            /// Handles one batch. The first two returns skip the whole batch when an earlier batch
            /// failed or the user cancelled. An empty list still builds the commands and simply
            /// reads no rows.
            /// </summary>
            internal void DeleteRows(List<long> taskUuid)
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
                    List<SqlWhere> _TaskWhereContent = new List<SqlWhere>();

                    // Limits the select to rows whose string-table column matches one of the UUIDs
                    // in this batch.
                    SqlWhere _Contain = phoneDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    _TaskWhereContent.Add(_Contain);

                    DbCommand _CmdSelect = phoneDal.GetSelectCommand(Context._DBHelper.Conn, _TaskWhereContent, null, null, _SelectColumns);
                    // The update and delete commands are built once with a placeholder 0L and
                    // rebound per row through SetParameter, so the loop only executes them.
                    DbCommand _CmdUpdate = phoneDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand _CmdDelete = phoneDal.GetDeleteCommand(Context._DBHelper.Conn, 0L);
                    // Disposing the reader also covers the early returns inside the loop.
                    using (DbDataReader _Reader = phoneDal.ExecuteReader(_CmdSelect))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Checked again for each row, so a cancel or a failure in another
                                // batch stops this one partway through. Rows already changed stay
                                // changed.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }

                                MPhone _Model = new MPhone();
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                // A row still tagged Add was never stored before, so it is dropped
                                // from the grid index and deleted outright instead of being
                                // marked.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    Context._GridAgent.Delete(EDataType.Phone, _Model.UUID);
                                    phoneDal.SetParameter(_CmdDelete, StringTable.StringTable.GetString(12488), _Model.UUID);
                                    phoneDal.ExecuteNonQuery(_CmdDelete);
                                }
                                else
                                {
                                    // Other rows are soft-deleted: the Delete tag and the current
                                    // time are written back through the update columns.
                                    _Model.Tag = ETagType.Delete;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    phoneDal.SetParameter(_CmdUpdate, StringTable.StringTable.GetString(12488), _Model.UUID);
                                    phoneDal.SetParameter(_CmdUpdate, _Model, _UpdateColumns);
                                    phoneDal.ExecuteNonQuery(_CmdUpdate);
                                }
                                // Runs for both branches, so the parent group is recorded and
                                // flagged in the tree status whichever way the row was removed.
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                Context._TreeStatus.Add(EDataType.Phone, _Model.GroupUUID);

                                // Progress moves on only after the row's database work has
                                // succeeded.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception _E)
                {
                    // Logs the exception and clears the flag. Rows handled before the failure keep
                    // their changes.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// State shared by every DeleteReAddWorker batch: cancel and progress, connection, the key
        /// used to make new UUIDs, grid index and tree status.
        /// </summary>
        private sealed class DeleteReAddContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Replaces each selected row with a copy under a fresh UUID and then removes or
        /// soft-deletes the source row. It has no parent dictionary; only the tree status records
        /// the group.
        /// </summary>
        private sealed class DeleteReAddWorker
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteReAddContext Context;

            /// <summary>
            /// Follows the same flow as DeleteRows, including the batch-level and per-row checks of
            /// _TaskResult and IsCancel.
            /// </summary>
            internal void DeleteReAddRows(List<long> taskUuid)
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
                    List<SqlWhere> _TaskWhereContent = new List<SqlWhere>();

                    SqlWhere _Contain = phoneDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    _TaskWhereContent.Add(_Contain);

                    DbCommand _CmdSelect = phoneDal.GetSelectCommand(Context._DBHelper.Conn, _TaskWhereContent, null, null, _SelectColumns);
                    DbCommand _CmdUpdate = phoneDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand _CmdDelete = phoneDal.GetDeleteCommand(Context._DBHelper.Conn, 0L);
                    using (DbDataReader _Reader = phoneDal.ExecuteReader(_CmdSelect))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }

                                MPhone _Model = new MPhone();
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                // The copy is made first, keeping the source's plan and group
                                // identifiers, and the new UUID is registered in the grid index
                                // under the same group. Only after that is the source removed.
                                long _NewUUID = GuidFactory.GetGuid(Context.aKey);
                                DbCommand _CmdDeleteReAdd = phoneDal.GetCopyCommand(Context._DBHelper.Conn, _Model.UUID, _Model.PlanUUID, _Model.PlanID, _Model.GroupUUID, _Model.GroupID, _NewUUID);
                                phoneDal.ExecuteNonQuery(_CmdDeleteReAdd);
                                Context._GridAgent.Add(EDataType.Phone, _Model.GroupUUID, _NewUUID);

                                // The source is removed just as in DeleteRows: rows tagged Add are
                                // physically deleted and all others are tagged Delete with a fresh
                                // time.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    Context._GridAgent.Delete(EDataType.Phone, _Model.UUID);
                                    phoneDal.SetParameter(_CmdDelete, StringTable.StringTable.GetString(12488), _Model.UUID);
                                    phoneDal.ExecuteNonQuery(_CmdDelete);
                                }
                                else
                                {
                                    _Model.Tag = ETagType.Delete;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    phoneDal.SetParameter(_CmdUpdate, StringTable.StringTable.GetString(12488), _Model.UUID);
                                    phoneDal.SetParameter(_CmdUpdate, _Model, _UpdateColumns);
                                    phoneDal.ExecuteNonQuery(_CmdUpdate);
                                }
                                Context._TreeStatus.Add(EDataType.Phone, _Model.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception _E)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// State shared by the word-replace batches. The two filters start null and are created
        /// lazily by the worker on first use.
        /// </summary>
        private sealed class WordReplaceContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordReplaceEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> RemoveFilter;
            public Predicate<LocalStatusModel> AddFilter;

            /// <summary>
            /// Matches status entries whose ColumnName is one of the columns chosen for
            /// replacement. Used to drop stale errors for those columns.
            /// </summary>
            internal bool IsReplaceColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            internal bool IsReplaceColumnForClear(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        /// <summary>
        /// Rewrites the chosen columns of each row by regex, re-validates them and saves the result
        /// either over the row or as a new backup row.
        /// </summary>
        private sealed class WordReplaceWorker
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            /// <summary>
            /// The pattern handed to ApplyWordReplace for every row of every batch.
            /// </summary>
            public Regex _Regex;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// When true, UpdateRepeat runs on each changed row and its group is added to
            /// _ParentDic.
            /// </summary>
            public bool _NeedRepeat;
            /// <summary>
            /// One timestamp shared by all rows updated in place, so the whole run carries the same
            /// LastUpdateTime.
            /// </summary>
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordReplaceContext Context;

            /// <summary>
            /// Reads every column of the batch's rows, since both backup inserts and validation
            /// need the full model.
            /// </summary>
            internal void ReplaceRows(List<long> taskUuid)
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
                    List<SqlWhere> _TaskWhereContent = new List<SqlWhere>();

                    SqlWhere _Contain = phoneDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    _TaskWhereContent.Add(_Contain);

                    DbCommand _CmdSelect = phoneDal.GetSelectCommand(Context._DBHelper.Conn, _TaskWhereContent, null, null, null);
                    DbCommand _CmdUpdate;
                    // With NeedBackup the changed model is inserted as a new row; SetAddDefault
                    // later gives it a new identity. Without it, only _UpdateColumns are written
                    // over the existing row.
                    if (Context.aData.NeedBackup)
                    {
                        _CmdUpdate = phoneDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        _CmdUpdate = phoneDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
                    }
                    // Built once and used only on the in-place path; it runs per row unless
                    // EditorConfig.IgnoreTagCheck is nonzero.
                    DbCommand _CmdDefaultTag = phoneDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0L);
                    using (DbDataReader _Reader = phoneDal.ExecuteReader(_CmdSelect))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }

                                MPhone _Model = new MPhone();
                                ReaderToModel(_Reader, _Model, null);

                                // A row for which ApplyWordReplace returns false is counted for
                                // progress but written nowhere and not counted in SuccessCount.
                                if (!ApplyWordReplace(_Model, _Regex, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                // The backup path gives the model new defaults through
                                // SetAddDefault with the context key, and then calls UpdateBak on
                                // it.
                                if (Context.aData.NeedBackup)
                                {
                                    SetAddDefault(Context.aKey, _Model);
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }

                                    UpdateBak(_Model);
                                }
                                else
                                {
                                    _Model.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }
                                }

                                // Validates only the replaced columns. Each error becomes a
                                // LocalStatusModel that holds just the column name and error code.
                                List<ValidResult> _ColumnErrors = ToValid(Context.aKey, _Model, Context.aData.Coloums, true);
                                List<LocalStatusModel> _EditModels = null;
                                if (_ColumnErrors != null && _ColumnErrors.Count > 0)
                                {
                                    _EditModels = new List<LocalStatusModel>();
                                    foreach (ValidResult e in _ColumnErrors)
                                    {
                                        LocalStatusModel _EditModel = new LocalStatusModel();
                                        _EditModel.ColumnName = e.ColumnName;
                                        _EditModel.ErrorCode = e.ErrorCode;
                                        _EditModels.Add(_EditModel);
                                    }
                                }

                                // LocalStatus holds a JSON list of per-column states.
                                // Deserializing it gives null when there is nothing stored.
                                List<LocalStatusModel> _LocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                if (_EditModels != null && _EditModels.Count > 0)
                                {
                                    // With new errors, an empty status starts a new list. An
                                    // existing one first loses every entry for the replaced
                                    // columns, so those columns keep only the errors just found.
                                    if (_LocalStatus == null)
                                    {
                                        _LocalStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        if (Context.RemoveFilter == null)
                                        {
                                            Context.RemoveFilter = new Predicate<LocalStatusModel>(Context.IsReplaceColumn);
                                        }
                                        _LocalStatus.RemoveAll(Context.RemoveFilter);//即删除不符合要求的项,也删除了本来不符合要求可以已符合要求的项
                                    }
                                    _LocalStatus.AddRange(_EditModels);
                                }
                                else
                                {
                                    // Without new errors, existing entries for the replaced
                                    // columns are cleared, while entries for other columns are
                                    // kept.
                                    if (_LocalStatus != null)
                                    {
                                        if (Context.AddFilter == null)
                                        {
                                            Context.AddFilter = new Predicate<LocalStatusModel>(Context.IsReplaceColumnForClear);
                                        }
                                        _LocalStatus.RemoveAll(Context.AddFilter);//即删除不符合要求的项,也删除了本来不符合要求可以已符合要求的项
                                    }
                                }
                                // An empty result is stored as an empty string rather than as
                                // "[]", so a row with no remaining issues has a blank LocalStatus.
                                if (_LocalStatus == null || _LocalStatus.Count == 0)
                                {
                                    _Model.LocalStatus = string.Empty;
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                                }

                                // Unchanged rows become Update. Rows tagged Add or any other tag
                                // keep it.
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }
                                // Groups are collected only when duplicate updates or backup
                                // inserts happened; plain in-place replacement does not add them.
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                }

                                // The insert binds the whole model. The update binds the row's
                                // UUID and then only the chosen columns.
                                if (Context.aData.NeedBackup)
                                {
                                    phoneDal.SetParameter(_CmdUpdate, _Model);
                                    phoneDal.ExecuteNonQuery(_CmdUpdate);
                                }
                                else
                                {
                                    phoneDal.SetParameter(_CmdUpdate, StringTable.StringTable.GetString(12488), _Model.UUID);
                                    phoneDal.SetParameter(_CmdUpdate, _Model, _UpdateColumns.ToArray());
                                    phoneDal.ExecuteNonQuery(_CmdUpdate);
                                    // When tag checking is on, this second command runs on the
                                    // same UUID right after the update.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        phoneDal.SetParameter(_CmdDefaultTag, StringTable.StringTable.GetString(12488), _Model.UUID);
                                        phoneDal.ExecuteNonQuery(_CmdDefaultTag);
                                    }
                                }

                                // Only backup inserts create a new row, so only they add a
                                // grid-index entry. The tree status is flagged in both cases.
                                if (Context.aData.NeedBackup)
                                {
                                    Context._GridAgent.Add(EDataType.Phone, _Model.GroupUUID, _Model.UUID);
                                }
                                Context._TreeStatus.Add(EDataType.Phone, _Model.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                                // SuccessCount on the shared result counts rows actually changed
                                // and saved, unlike _TaskCurrentCount, which also counts rows
                                // skipped by the replace step.
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception _E)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// State shared by the word-insert batches. It mirrors WordReplaceContext but holds a
        /// WordInsertEditModel.
        /// </summary>
        private sealed class WordInsertContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordInsertEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> RemoveFilter;
            public Predicate<LocalStatusModel> AddFilter;

            /// <summary>
            /// Matches status entries for the columns chosen for the insert, used when clearing or
            /// replacing their errors.
            /// </summary>
            internal bool IsInsertColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            internal bool IsInsertColumnForClear(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        private sealed partial class WordInsertWorker
        {
            /// <summary>
            /// These fields follow the same rules as the word-replace worker: a failure flag, a
            /// progress pair, the repeat switch, a shared update time and the set of affected
            /// groups.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordInsertContext Context;
        }
    }
}
