/*
 * Applies a word edit to group rows in batches: each batch of ids selects its rows, each row is
 * changed in memory, revalidated, and written back either as a newly inserted row (backup mode) or
 * as an update of the chosen columns. WordInsertRunState.ProcessDeleteRows and
 * DeleteWorker.ProcessWordDeleteRows follow the same path. They differ in the per-row edit call
 * and in where shared objects live: on Owner for the first, on a DeleteContext2 for the second.
 * The _TaskResult flag is cleared by any batch that throws and is checked before every row, so
 * batches sharing that state stop early; the task's cancel flag is checked the same way. Progress
 * counters, the success count and the parent-plan dictionary are shared across batches, and
 * GroupEditContext with SaveGroupContext hold the same kinds of state for a common word edit.
 */
using System;
using Bootstrap2;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using Editor.DalInterface.Basic;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.BLL.Factory;
using Pro.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    public partial class BGroup
    {
        private sealed partial class WordInsertRunState
        {
            /// <summary>
            /// Processes one batch of group ids: it selects their rows, applies InsertWordInName to
            /// each, and stores the rows that changed. It returns quietly when an earlier failure
            /// cleared _TaskResult or the task was cancelled. Exceptions are logged and clear
            /// _TaskResult instead of reaching the caller.
            /// </summary>
            internal void ProcessDeleteRows(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Owner.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // A single contains condition, so the select returns the rows whose value in
                    // the string-table column 12488 is one of the ids in taskUuid.
                    SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    _Wheres.Add(_Where);
                    DbCommand _SCmd = groupDal.GetSelectCommand(Owner._DBHelper.Conn, _Wheres, null, null, null);
                    DbCommand _UCmd;
                    // The write command is chosen once per batch and reused for every row. Backup
                    // mode inserts a full new row; otherwise only the _UpdateColumns are updated.
                    // Parameters are rebound for each row before it is executed.
                    if (Owner.aData.NeedBackup)
                    {
                        _UCmd = groupDal.GetInsertCommand(Owner._DBHelper.Conn);
                    }
                    else
                    {
                        _UCmd = groupDal.GetUpdateCommand(Owner._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }
                    // Built in both modes, but only the update branch below ever executes it.
                    DbCommand _TagCmd = groupDal.GetDefaultTagCommand(Owner._DBHelper.Conn, 0);
                    using (DbDataReader _Reader = groupDal.ExecuteReader(_SCmd))
                    {
                        // A null reader leaves the batch with no rows, and the method returns
                        // normally.
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // These checks run per row, so a failure or cancel raised by
                                // another batch stops this loop part-way. Rows written before the
                                // stop are not undone here.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Owner.aComm.IsCancel)
                                {
                                    return;
                                }
                                MGroup _Entity = new MGroup();
                                BGroup.ReaderToModel(_Reader, _Entity, null);
                                // A false result means the edit left the row unchanged. The row is
                                // not written, but it still advances progress so the reported
                                // count can reach the total.
                                if (!BGroup.InsertWordInName(_Entity, Owner.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }
                                // In backup mode SetAddDefault and UpdateBak turn the read row
                                // into a new one, which is then inserted. The update path only
                                // stamps the run's shared _UpdateTime, so every row updated in
                                // this run carries the same time.
                                if (Owner.aData.NeedBackup)
                                {
                                    BGroup.SetAddDefault(Owner.aKey, _Entity);
                                    if (_NeedRepeat)
                                    {
                                        BGroup.UpdateRepeat(_Entity);
                                    }
                                    BGroup.UpdateBak(_Entity);
                                }
                                else
                                {
                                    _Entity.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        BGroup.UpdateRepeat(_Entity);
                                    }
                                }
                                // Only the edited columns (aData.Coloums) are validated. Each
                                // failure becomes a LocalStatusModel holding the column name and
                                // error code.
                                List<ValidResult> _Valids = BGroup.ToValid(Owner.aKey, _Entity, Owner.aData.Coloums, true);
                                List<LocalStatusModel> _Status = null;
                                if (_Valids != null && _Valids.Count > 0)
                                {
                                    _Status = new List<LocalStatusModel>();
                                    foreach (var item in _Valids)
                                    {
                                        LocalStatusModel _Temp = new LocalStatusModel();
                                        _Temp.ColumnName = item.ColumnName;
                                        _Temp.ErrorCode = item.ErrorCode;
                                        _Status.Add(_Temp);
                                    }
                                }
                                // LocalStatus holds a JSON list of per-column errors. The merge
                                // below drops the stored entries matched by the filter and adds
                                // the fresh results; entries for other columns are kept.
                                List<LocalStatusModel> _NowStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Entity.LocalStatus);
                                //把要need修改的去掉
                                if (_Status != null && _Status.Count > 0)
                                {
                                    // With nothing stored there is nothing to remove, so the fresh
                                    // results start a new list.
                                    if (_NowStatus == null)
                                    {
                                        _NowStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // The predicate is created lazily on Owner and then reused
                                        // for every later row and batch.
                                        if (Owner.ColumnMatchFilter == null)
                                        {
                                            Owner.ColumnMatchFilter = new Predicate<LocalStatusModel>(Owner.MatchesInsertedColumn);
                                        }
                                        _NowStatus.RemoveAll(Owner.ColumnMatchFilter);
                                    }
                                    _NowStatus.AddRange(_Status);
                                }
                                else
                                {
                                    //去掉
                                    if (_NowStatus != null)
                                    {
                                        // Built once on first use and then shared by all rows, as
                                        // with the match filter above.
                                        if (Owner.ColumnMismatchFilter == null)
                                        {
                                            Owner.ColumnMismatchFilter = new Predicate<LocalStatusModel>(Owner.MatchesInsertedColumnForRemoval);
                                        }
                                        _NowStatus.RemoveAll(Owner.ColumnMismatchFilter);
                                    }
                                }
                                // An empty or missing list is saved as an empty string rather than
                                // as an empty JSON array.
                                if (_NowStatus == null || _NowStatus.Count == 0)
                                {
                                    _Entity.LocalStatus = "";
                                }
                                else
                                {
                                    _Entity.LocalStatus = JsonHelper.SerializeObject(_NowStatus);
                                }
                                // An unchanged (default) group becomes modified when edited.
                                if (_Entity.Tag == ETagType.Default)
                                {
                                    _Entity.Tag = ETagType.Update;
                                }
                                // Gathers the distinct parent plan ids touched by this run (key
                                // and value are equal). This happens only when repeat handling
                                // runs or rows are newly inserted, and all batches write to the
                                // same dictionary.
                                if (_NeedRepeat || Owner.aData.NeedBackup)
                                {
                                    _ParentDic[_Entity.PlanUUID] = _Entity.PlanUUID;
                                }
                                if (Owner.aData.NeedBackup)
                                {
                                    groupDal.SetParameter(_UCmd, _Entity);
                                    groupDal.ExecuteNonQuery(_UCmd);
                                }
                                else
                                {
                                    // The key parameter is bound to this row's UUID first, and
                                    // then the values of the update columns are bound.
                                    groupDal.SetParameter(_UCmd, StringTable.StringTable.GetString(12488), _Entity.UUID);
                                    groupDal.SetParameter(_UCmd, _Entity, _UpdateColumns.ToArray());
                                    groupDal.ExecuteNonQuery(_UCmd);
                                    // The tag command runs for the same row only while the
                                    // configuration leaves IgnoreTagCheck at 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        groupDal.SetParameter(_TagCmd, StringTable.StringTable.GetString(12488), _Entity.UUID);
                                        groupDal.ExecuteNonQuery(_TagCmd);
                                    }
                                }
                                // A new backup row must be added to both the grid index and the
                                // tree. An in-place update only refreshes the tree node's name,
                                // and only when the edited columns include the column named by
                                // string-table entry 19308.
                                if (Owner.aData.NeedBackup)
                                {
                                    Owner._GridAgent.Add(EDataType.Group, _Entity.PlanUUID, _Entity.UUID);
                                    Owner._TreeAgent.Add(EDataType.Group, _Entity.PlanUUID, _Entity.UUID, 0, _Entity.Name, _Entity.Pause);
                                }
                                else if (Owner.aData.Coloums.Contains(StringTable.StringTable.GetString(19308)))
                                {
                                    Owner._TreeAgent.UpdateName(_Entity.UUID, _Entity.Name);
                                }
                                // Every written row marks its parent plan in the tree edit status,
                                // in both modes.
                                Owner._TreeStatus.Add(EDataType.Group, _Entity.PlanUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                // SuccessCount counts only written rows. Skipped rows raise
                                // progress but not this count.
                                MyTools.CountIncrement(ref Owner._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends this batch, and through _TaskResult it tells the other
                    // batches to stop at their next row.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Holds the state shared by DeleteWorker batches: the task command, the connection, the
        /// edit model and key, the view factories and the result totals, plus two status predicates
        /// cached on first use.
        /// </summary>
        private sealed class DeleteContext2
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordDeleteEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            /// <summary>
            /// Both stay null until ProcessWordDeleteRows first needs them, and are reused after
            /// that.
            /// </summary>
            public Predicate<LocalStatusModel> ContainsFilter;
            public Predicate<LocalStatusModel> MissingFilter;

            /// <summary>
            /// Both methods test whether the status column is among the edited columns, so either
            /// predicate removes the same entries.
            /// </summary>
            internal bool IsEditColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            internal bool IsEditColumnMatch(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        /// <summary>
        /// Runs batches with its per-run state in its own fields and the shared objects on Context.
        /// All of these fields must be set before ProcessWordDeleteRows runs, because it reads
        /// every one of them.
        /// </summary>
        private sealed class DeleteWorker
        {
            /// <summary>
            /// Starts true for a run. Any batch that throws clears it, and every batch checks it
            /// before each row.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            /// <summary>
            /// Keys and values are both parent plan ids. The concurrent dictionary lets batches add
            /// to it at the same time.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public DeleteContext2 Context;

            /// <summary>
            /// Same flow as WordInsertRunState.ProcessDeleteRows, except the per-row edit is
            /// ClearNameColumn and every shared object comes from Context.
            /// </summary>
            internal void ProcessWordDeleteRows(List<long> taskUuid)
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
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // Selects the rows whose string-table column 12488 value is one of the ids in
                    // taskUuid.
                    SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    _Wheres.Add(_Where);
                    DbCommand _SCmd = groupDal.GetSelectCommand(Context._DBHelper.Conn, _Wheres, null, null, null);
                    DbCommand _UCmd;
                    // One reusable command per batch: an insert of the whole row in backup mode,
                    // otherwise an update of _UpdateColumns.
                    if (Context.aData.NeedBackup)
                    {
                        _UCmd = groupDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        _UCmd = groupDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }
                    DbCommand _TagCmd = groupDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    using (DbDataReader _Reader = groupDal.ExecuteReader(_SCmd))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Re-checked per row so a failure or cancel from another batch
                                // stops this one promptly.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MGroup _Entity = new MGroup();
                                BGroup.ReaderToModel(_Reader, _Entity, null);
                                // A false result means ClearNameColumn changed nothing. The row is
                                // counted for progress and skipped without a write.
                                if (!BGroup.ClearNameColumn(_Entity, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }
                                // Backup mode prepares the entity as a new row. The update path
                                // stamps _UpdateTime, and both paths call UpdateRepeat only when
                                // _NeedRepeat is set.
                                if (Context.aData.NeedBackup)
                                {
                                    BGroup.SetAddDefault(Context.aKey, _Entity);
                                    if (_NeedRepeat)
                                    {
                                        BGroup.UpdateRepeat(_Entity);
                                    }
                                    BGroup.UpdateBak(_Entity);
                                }
                                else
                                {
                                    _Entity.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        BGroup.UpdateRepeat(_Entity);
                                    }
                                }
                                // Validation covers only the edited columns, so the results
                                // describe just those columns.
                                List<ValidResult> _Valids = BGroup.ToValid(Context.aKey, _Entity, Context.aData.Coloums, true);
                                List<LocalStatusModel> _Status = null;
                                if (_Valids != null && _Valids.Count > 0)
                                {
                                    _Status = new List<LocalStatusModel>();
                                    foreach (var item in _Valids)
                                    {
                                        LocalStatusModel _Temp = new LocalStatusModel();
                                        _Temp.ColumnName = item.ColumnName;
                                        _Temp.ErrorCode = item.ErrorCode;
                                        _Status.Add(_Temp);
                                    }
                                }
                                // Example: the stored list is [{A,e1},{B,e2}] and the edited
                                // columns are {A}. If validation returns {A,e3}, IsEditColumn
                                // removes A and the result is [{B,e2},{A,e3}]. If validation
                                // returns nothing, A is removed, leaving [{B,e2}]. A list emptied
                                // this way is saved as an empty string.
                                List<LocalStatusModel> _NowStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Entity.LocalStatus);
                                //把要need修改的去掉
                                if (_Status != null && _Status.Count > 0)
                                {
                                    if (_NowStatus == null)
                                    {
                                        _NowStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // Cached on Context after the first row, so all batches
                                        // share one predicate instance.
                                        if (Context.ContainsFilter == null)
                                        {
                                            Context.ContainsFilter = new Predicate<LocalStatusModel>(Context.IsEditColumn);
                                        }
                                        _NowStatus.RemoveAll(Context.ContainsFilter);
                                    }
                                    _NowStatus.AddRange(_Status);
                                }
                                else
                                {
                                    //去掉
                                    if (_NowStatus != null)
                                    {
                                        if (Context.MissingFilter == null)
                                        {
                                            Context.MissingFilter = new Predicate<LocalStatusModel>(Context.IsEditColumnMatch);
                                        }
                                        _NowStatus.RemoveAll(Context.MissingFilter);
                                    }
                                }
                                if (_NowStatus == null || _NowStatus.Count == 0)
                                {
                                    _Entity.LocalStatus = "";
                                }
                                else
                                {
                                    _Entity.LocalStatus = JsonHelper.SerializeObject(_NowStatus);
                                }
                                // Default-tagged rows become Update; rows with any other tag keep
                                // it.
                                if (_Entity.Tag == ETagType.Default)
                                {
                                    _Entity.Tag = ETagType.Update;
                                }
                                // Collects distinct parent plans only when repeat handling or
                                // backup inserts apply.
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    _ParentDic[_Entity.PlanUUID] = _Entity.PlanUUID;
                                }
                                // Backup binds every field of the prepared entity. The update path
                                // binds the key first, then only _UpdateColumns.
                                if (Context.aData.NeedBackup)
                                {
                                    groupDal.SetParameter(_UCmd, _Entity);
                                    groupDal.ExecuteNonQuery(_UCmd);
                                }
                                else
                                {
                                    groupDal.SetParameter(_UCmd, StringTable.StringTable.GetString(12488), _Entity.UUID);
                                    groupDal.SetParameter(_UCmd, _Entity, _UpdateColumns.ToArray());
                                    groupDal.ExecuteNonQuery(_UCmd);
                                    // The tag command is skipped whenever IgnoreTagCheck is
                                    // non-zero.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        groupDal.SetParameter(_TagCmd, StringTable.StringTable.GetString(12488), _Entity.UUID);
                                        groupDal.ExecuteNonQuery(_TagCmd);
                                    }
                                }
                                // Inserted rows are registered with the grid index and the tree.
                                // Updated rows only rename their tree node, and only when the
                                // column named by entry 19308 was edited.
                                if (Context.aData.NeedBackup)
                                {
                                    Context._GridAgent.Add(EDataType.Group, _Entity.PlanUUID, _Entity.UUID);
                                    Context._TreeAgent.Add(EDataType.Group, _Entity.PlanUUID, _Entity.UUID, 0, _Entity.Name, _Entity.Pause);
                                }
                                else if (Context.aData.Coloums.Contains(StringTable.StringTable.GetString(19308)))
                                {
                                    Context._TreeAgent.UpdateName(_Entity.UUID, _Entity.Name);
                                }
                                Context._TreeStatus.Add(EDataType.Group, _Entity.PlanUUID);
                                // Progress moves for each written row, just as it does for skipped
                                // rows, so the two paths together cover every row read.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs the error and clears _TaskResult, which makes the other batches return
                    // at their next check.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Same shape as DeleteContext2 but carries a WordCommonEditModel. Its two predicates
        /// likewise match statuses whose column is among the edited columns.
        /// </summary>
        private sealed class GroupEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordCommonEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> ContainsFilter;
            public Predicate<LocalStatusModel> MissingFilter;

            /// <summary>
            /// Returns true when the status entry belongs to one of the edited columns, so a
            /// RemoveAll with it drops those entries.
            /// </summary>
            internal bool IsCommonEditColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            internal bool IsCommonEditColumnMatch(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        private sealed partial class SaveGroupContext
        {
            /// <summary>
            /// Per-run state for a common word edit: the failure flag, update columns, progress
            /// counters, repeat switch, update time and parent-plan dictionary.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            /// <summary>
            /// Owner supplies the shared command, connection, edit model, key, view factories and
            /// cached predicates.
            /// </summary>
            public GroupEditContext Owner;
        }
    }
}
