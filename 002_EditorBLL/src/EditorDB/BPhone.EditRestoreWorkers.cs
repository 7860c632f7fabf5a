/*
 * Holds the worker objects that BPhone uses for bulk phone edits: setting the pause value,
 * changing the number, copying one phone into many groups, and restoring or deleting edited rows,
 * plus small helpers for column validation, conflict clearing and default tags. Each batch method
 * takes one list of keys, selects the matching rows, and rewrites them one at a time with commands
 * that are built once and given new parameters for each row. A context object carries what all
 * batches share: the TaskCommand, the DBHelper connection, the input value and the status
 * factories. The batch object carries the _TaskResult flag, the progress counters and the column
 * sets. Work stops before a batch and before every row once _TaskResult is false or the command is
 * cancelled, and any exception is logged and clears _TaskResult.
 */
using Editor.Domain.EditorDB;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Collections.Concurrent;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Editor.BLL.Validate;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.CommEnum;

namespace Editor.BLL.EditorDB
{
    public partial class BPhone
    {
        /// <summary>
        /// 按ID排序
        /// </summary>
        private sealed partial class PhoneOrderComparer
        {
            /// <summary>
            /// Orders two phones by the positions stored for their UUIDs in dicpost. A UUID missing
            /// from dicpost gets index -1. Example: x stored at 3 and y missing gives 3 &gt; -1, so
            /// the result is 1 and x sorts after y. Two missing UUIDs compare equal.
            /// </summary>
            internal int Compare(MPhone xm, MPhone ym)
            {
                // Both start at -1, and xIndex and yIndex copy that value before the lookups. A
                // failed TryGetValue writes 0 into its out variable, so the indexes are only
                // overwritten on a hit.
                int idNum = -1, yNum = -1;
                int xIndex = idNum, yIndex = yNum;
                if (dicpost.TryGetValue(xm.UUID, out idNum))
                {
                    xIndex = idNum;
                }
                if (dicpost.TryGetValue(ym.UUID, out yNum))
                {
                    yIndex = yNum;
                }
                if (xIndex > yIndex)
                {
                    return 1;
                }
                else if (xIndex < yIndex)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Shared input for ColumnValidator: the phone being checked, the list that collects
        /// errors, and whether to keep validating after the first error.
        /// </summary>
        private sealed class ToValidContext
        {
            public MPhone aItem;
            /// <summary>
            /// Can be shared by several validators, so ColumnValidator adds to it only while
            /// holding a lock on the list itself.
            /// </summary>
            public List<ValidResult> ValidationResultList;
            /// <summary>
            /// When false, the first error stops further column checks on the same validator.
            /// </summary>
            public bool aValidAll;
        }

        /// <summary>
        /// 【内存验证】错误验证，单列验证
        /// </summary>
        private sealed class ColumnValidator
        {
            /// <summary>
            /// Once set, later ValidateColumn calls return at once. It is set only when an error is
            /// recorded and aValidAll is false.
            /// </summary>
            public bool needBreak;
            public ToValidContext Context;

            /// <summary>
            /// Validates one named column of Context.aItem. Only "Num" is checked, through
            /// PhoneNumValidate; any other column name leaves r null, so nothing is recorded.
            /// </summary>
            internal void ValidateColumn(string column)
            {
                try
                {
                    // Checked both before and after validation, so a break raised by another call
                    // during validation keeps this result out of the list.
                    if (needBreak)
                    {
                        return;
                    }

                    //进行指定列数验证
                    ValidResult r = null;

                    if (column == "Num")
                    {
                        r = PhoneNumValidate.Validate(Context.aItem.Num);
                    }

                    if (needBreak)
                    {
                        return;
                    }

                    //【返回错误】只返回验证错误数据信息
                    if (r != null && r.IsError)
                    {
                        // The result is stamped with the phone UUID and the column name, so the
                        // list entry can be traced back to its row and column.
                        r.UUID = Context.aItem.UUID;
                        r.ColumnName = column.ToString();
                        lock (Context.ValidationResultList)
                        {
                            Context.ValidationResultList.Add(r);
                        }

                        //验证不通过
                        if (Context.aValidAll == false)
                        {
                            // With aValidAll false, one error ends validation for this item, so
                            // the list holds at most the first error found.
                            needBreak = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed; the column then adds no error, and
                    // needBreak stays as it was.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// 冲突状态数据验证
        /// </summary>
        private sealed class ConflictClearer
        {
            /// <summary>
            /// Connection passed through to ConflictValid.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// Wraps the single parent key in a one-element list so that ConflictValid, which takes
            /// a list, runs for just this parent. Failures are logged and not rethrown.
            /// </summary>
            internal void ClearConflictFlags(long ParentUuid)
            {
                try
                {
                    //创建命令
                    ConflictValid(aConn, new List<long> { ParentUuid });
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        private sealed class DefaultTagResetter
        {
            public DbConnection aConn;
            /// <summary>
            /// Keys used to build the default-tag command.
            /// </summary>
            public List<long> aIndexs;

            /// <summary>
            /// Builds the default-tag command from aConn and aIndexs and runs it once. Errors are
            /// logged only.
            /// </summary>
            internal void ResetDefaultTags(List<long> taskUuid)
            {
                try
                {
                    DbCommand comm = phoneDal.GetDefaultTagCommand(aConn, aIndexs);
                    phoneDal.ExecuteNonQuery(comm);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// Shared state for every EditPauseBatch of one task: the progress and cancel command, the
        /// connection, the pause value to write, and the tree status collector.
        /// </summary>
        private sealed class EditPauseContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public EPause aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class EditPauseBatch
        {
            /// <summary>
            /// Becomes false after any exception in a batch. Every batch and row checks it, so one
            /// failure stops the remaining work.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            /// <summary>
            /// Running count of rows done. It is passed by reference to MyTools.CountIncrement and
            /// reported against _TaskTotalCount.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public EditPauseContext State;

            /// <summary>
            /// Writes State.aData into the Pause field of every phone whose column from
            /// string-table entry 12488 is in taskUuid. Rows are read with _SelectColumns, changed
            /// in memory, and written back through one update command that is re-parameterised for
            /// each row.
            /// </summary>
            internal void UpdatePauseTags(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (State.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere where = phoneDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.Get(12488), taskUuid);
                    whereList.Add(where);

                    DbCommand selectComm = phoneDal.GetSelectCommand(State._DBHelper.Conn, whereList, null, null, _SelectColumns);
                    // The update and tag commands are created with a placeholder key of 0. The
                    // real key is set for each row through SetParameter before the command runs.
                    DbCommand updateComm = phoneDal.GetUpdateCommand(State._DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand tagComm = phoneDal.GetDefaultTagCommand(State._DBHelper.Conn, 0L);

                    using (DbDataReader reader = phoneDal.ExecuteReader(selectComm))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // Rechecked for every row, so a failure in another batch or a
                                // cancel ends this loop early. Rows already written stay written.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (State.aComm.IsCancel)
                                {
                                    return;
                                }

                                MPhone model = new MPhone();
                                ReaderToModel(reader, model, _SelectColumns);
                                // Only rows in the Default state move to Update. Rows tagged
                                // otherwise, such as Add, keep their tag, so later restore logic
                                // still sees them as they were.
                                if (model.Tag == ETagType.Default)
                                {
                                    model.Tag = ETagType.Update;
                                }
                                model.Pause = State.aData;
                                model.LastUpdateTime = _UpdateTime;

                                phoneDal.SetParameter(updateComm, StringTable.StringTable.Get(12488), model.UUID);
                                phoneDal.SetParameter(updateComm, model, _UpdateColumns);
                                phoneDal.ExecuteNonQuery(updateComm);

                                // The default-tag command runs only when IgnoreTagCheck is 0.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    phoneDal.SetParameter(tagComm, StringTable.StringTable.Get(12488), model.UUID);
                                    phoneDal.ExecuteNonQuery(tagComm);
                                }

                                // Registers the row's group as edited and then reports progress.
                                // This runs once per updated row, so a group with five edited
                                // phones is added five times.
                                State._TreeStatus.Add(EDataType.Phone, model.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                State.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Marks the whole task as failed so later batches return at their first check.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Shared state for EditNumBatch: the command, the connection, the new number string and
        /// the tree status collector.
        /// </summary>
        private sealed class EditNumContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public string aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class EditNumBatch
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            /// <summary>
            /// Status entry to attach when the new number failed validation. Null means the number
            /// passed.
            /// </summary>
            public LocalStatusModel _ErrorModel;
            /// <summary>
            /// Column name whose existing entries in LocalStatus are replaced or removed.
            /// </summary>
            public string ValidColumn;
            /// <summary>
            /// Used as a concurrent set of touched group UUIDs. Each key maps to itself, so
            /// repeated groups collapse to one entry.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public EditNumContext State;

            /// <summary>
            /// Sets Num to State.aData for every phone in taskUuid and keeps the JSON status list
            /// in LocalStatus in step with the validation outcome for ValidColumn. It also marks
            /// groups for later processing through _ParentDic.
            /// </summary>
            internal void UpdateNumbers(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (State.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere where = phoneDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.Get(12488), taskUuid);
                    whereList.Add(where);

                    DbCommand selectComm = phoneDal.GetSelectCommand(State._DBHelper.Conn, whereList, null, null, _SelectColumns);
                    DbCommand updateComm = phoneDal.GetUpdateCommand(State._DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand tagComm = phoneDal.GetDefaultTagCommand(State._DBHelper.Conn, 0L);

                    using (DbDataReader reader = phoneDal.ExecuteReader(selectComm))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (State.aComm.IsCancel)
                                {
                                    return;
                                }

                                MPhone model = new MPhone();
                                ReaderToModel(reader, model, _SelectColumns);

                                // LocalStatus holds a JSON list of per-column statuses. The code
                                // below handles a null result, which leads to a fresh list only
                                // when there is an error to add.
                                List<LocalStatusModel> statusList = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                if (_ErrorModel != null)
                                {
                                    if (statusList == null)
                                    {
                                        statusList = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // Old entries for ValidColumn are removed before
                                        // _ErrorModel is appended, so the list holds at most one
                                        // entry for that column. Example: [Num, Name] with a new
                                        // Num error becomes [Name, Num].
                                        statusList.RemoveAll(MatchesErrorColumn);
                                    }
                                    statusList.Add(_ErrorModel);
                                }
                                else if (statusList != null)
                                {
                                    // With no error, any earlier status for ValidColumn is
                                    // dropped, which clears a stale error once the number is
                                    // fixed.
                                    statusList.RemoveAll(MatchesValidColumn);
                                }

                                if (statusList == null || statusList.Count == 0)
                                {
                                    // An empty list is stored as an empty string, not as "[]".
                                    model.LocalStatus = "";
                                }
                                else
                                {
                                    model.LocalStatus = JsonHelper.SerializeObject(statusList);
                                }

                                if (model.Tag == ETagType.Default)
                                {
                                    model.Tag = ETagType.Update;
                                }
                                model.Num = State.aData;
                                // Runs after Num holds the new value and before the row is
                                // written.
                                UpdateRepeat(model);
                                _ParentDic[model.GroupUUID] = model.GroupUUID;
                                model.LastUpdateTime = _UpdateTime;

                                phoneDal.SetParameter(updateComm, StringTable.StringTable.Get(12488), model.UUID);
                                phoneDal.SetParameter(updateComm, model, _UpdateColumns);
                                phoneDal.ExecuteNonQuery(updateComm);

                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    phoneDal.SetParameter(tagComm, StringTable.StringTable.Get(12488), model.UUID);
                                    phoneDal.ExecuteNonQuery(tagComm);
                                }

                                State._TreeStatus.Add(EDataType.Phone, model.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                State.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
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

            /// <summary>
            /// Predicate for RemoveAll: true for status entries whose ColumnName equals
            /// ValidColumn.
            /// </summary>
            internal bool MatchesErrorColumn(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }

            /// <summary>
            /// Same test as MatchesErrorColumn; used on the branch without an error.
            /// </summary>
            internal bool MatchesValidColumn(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }
        }

        /// <summary>
        /// Shared state for copying one phone into groups: the template phone aData, the key used
        /// to create new UUIDs, and the grid and tree factories that new rows are registered in.
        /// </summary>
        private sealed class AddContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public MPhone aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class AddBatch
        {
            public bool _TaskResult;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// Columns read from each group row; CopyRowInserter reads four of them.
            /// </summary>
            public SqlColumn[] _ParentSelectColumns;
            public AddContext State;

            /// <summary>
            /// Inserts a copy of State.aData into every group whose column from string-table entry
            /// 12488 is in taskUuid. It builds a single insert command and hands rows to
            /// CopyRowInserter through the BGroup reader callback.
            /// </summary>
            internal void CopyPhonesFromGroup(List<long> taskUuid)
            {
                try
                {
                    // The inserter is linked back to this batch so it can read the flags, counters
                    // and context and update the counter.
                    CopyRowInserter inserter = new CopyRowInserter();
                    inserter.Parent = this;
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (State.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere where = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.Get(12488), taskUuid);
                    whereList.Add(where);

                    inserter._InsertComm = phoneDal.GetInsertCommand(State._DBHelper.Conn);
                    // The select runs against group rows, not phone rows. The reader is handed to
                    // the callback rather than being iterated here.
                    BGroup.GetDataReader(State._DBHelper.Conn, whereList, null, null, new IDbDataReaderCallBack(inserter.InsertCopiedPhones), _ParentSelectColumns.ToArray());
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Callback that turns each group row into one new phone row, sharing the parent's insert
        /// command and progress counter.
        /// </summary>
        private sealed class CopyRowInserter
        {
            public DbCommand _InsertComm;
            public AddBatch Parent;

            /// <summary>
            /// Has no catch of its own. A null reader inserts nothing, and the flags are rechecked
            /// before every row.
            /// </summary>
            internal void InsertCopiedPhones(DbDataReader _Reader)
            {
                if (_Reader != null)
                {
                    while (_Reader.Read())
                    {
                        if (!Parent._TaskResult)
                        {
                            return;
                        }
                        if (Parent.State.aComm.IsCancel)
                        {
                            return;
                        }

                        // A JSON round trip makes a separate copy for each row, so assigning
                        // group, plan and key fields below never changes the template or earlier
                        // copies.
                        MPhone model = JsonHelper.Deserialize<MPhone>(JsonHelper.SerializeObject(Parent.State.aData));
                        model.GroupID = MyConvert.ToLong(_Reader[StringTable.StringTable.Get(21694)]);
                        model.GroupUUID = MyConvert.ToLong(_Reader[StringTable.StringTable.Get(12488)]);
                        model.PlanID = MyConvert.ToLong(_Reader[StringTable.StringTable.Get(21660)]);
                        model.PlanUUID = MyConvert.ToLong(_Reader[StringTable.StringTable.Get(19130)]);
                        // ID is reset to 0 and a new UUID is drawn from GuidFactory for aKey, so
                        // each inserted copy is a distinct row and not a duplicate of the
                        // template.
                        model.ID = 0;
                        model.UUID = GuidFactory.GetGuid(Parent.State.aKey);

                        phoneDal.SetParameter(_InsertComm, model);
                        phoneDal.ExecuteNonQuery(_InsertComm);

                        // The new row is added to the grid index under its group and the group is
                        // marked in tree status before progress is reported.
                        Parent.State._GridAgent.Add(EDataType.Phone, model.GroupUUID, model.UUID);
                        Parent.State._TreeStatus.Add(EDataType.Phone, model.GroupUUID);
                        MyTools.CountIncrement(ref Parent._TaskCurrentCount);
                        Parent.State.aComm.ReportValue(Parent._TaskCurrentCount, Parent._TaskTotalCount, null);
                    }
                }
            }
        }

        /// <summary>
        /// Shared state for RestoreBatch: command, connection, and the grid and tree factories that
        /// restored or removed rows are reported to.
        /// </summary>
        private sealed class RestoreContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class RestoreBatch
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            /// <summary>
            /// Collects the group UUID of each processed row, as a set keyed by itself.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public RestoreContext State;

            /// <summary>
            /// Undoes edits for every phone in taskUuid. Rows tagged Add are removed outright; all
            /// other rows get the restore command.
            /// </summary>
            internal void RestoreOrDeletePhones(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (State.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere where = phoneDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.Get(12488), taskUuid);
                    whereList.Add(where);

                    DbCommand selectComm = phoneDal.GetSelectCommand(State._DBHelper.Conn, whereList, null, null, _SelectColumns);
                    // Both commands are prepared once with key 0 and re-keyed for each row; a
                    // given row runs only one of the two.
                    DbCommand restoreComm = phoneDal.GetRestoreCommand(State._DBHelper.Conn, 0L);
                    DbCommand deleteComm = phoneDal.GetDeleteCommand(State._DBHelper.Conn, 0L);

                    using (DbDataReader reader = phoneDal.ExecuteReader(selectComm))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (State.aComm.IsCancel)
                                {
                                    return;
                                }

                                MPhone model = new MPhone();
                                ReaderToModel(reader, model, _SelectColumns);
                                // An Add-tagged row is deleted rather than restored. It is dropped
                                // from the grid index before the delete command runs.
                                if (model.Tag == ETagType.Add)
                                {
                                    State._GridAgent.Delete(EDataType.Phone, model.UUID);
                                    phoneDal.SetParameter(deleteComm, StringTable.StringTable.Get(12488), model.UUID);
                                    phoneDal.ExecuteNonQuery(deleteComm);
                                }
                                else
                                {
                                    phoneDal.SetParameter(restoreComm, StringTable.StringTable.Get(12488), model.UUID);
                                    phoneDal.ExecuteNonQuery(restoreComm);
                                }

                                // Runs for deleted and restored rows alike, so each of their
                                // groups is recorded and counted in progress.
                                _ParentDic[model.GroupUUID] = model.GroupUUID;
                                State._TreeStatus.Add(EDataType.Phone, model.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                State.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Sets the shared failure flag so remaining batches stop.
                    _TaskResult = false;
                }
            }
        }

        private sealed partial class DeleteContext
        {
            /// <summary>
            /// Per-task state for deletion, holding the same kinds of shared objects as
            /// RestoreContext.
            /// </summary>
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }
    }
}
