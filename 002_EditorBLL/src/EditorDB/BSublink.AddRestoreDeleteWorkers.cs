/*
 * Batch workers that change sublink rows for four operations: adding copies under groups,
 * restoring, soft-deleting, and re-adding under new UUIDs. Each task takes a list of UUIDs per
 * call and runs one query over the rows whose key column is among them. It then acts on each row
 * using prepared commands on the context's shared connection. Every method stops early once the
 * shared _TaskResult flag is false or the command is cancelled. On an exception it logs and clears
 * that flag, so later batches on the same task do nothing. The grid index, the tree edit status
 * and the progress counters are updated as each row is handled.
 */
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Editor.BLL.EditorDB
{
    public partial class BSublink
    {
        private sealed partial class AddTask
        {
            /// <summary>
            /// Inserts sublinks for one batch. It selects the group rows whose key column (string
            /// entry 12488) is in taskUuid, then lets SublinkInsertReader.ProcessGroupRows insert a
            /// copy of every template sublink in Context.aDatas under each of those groups. The
            /// outcome is reported only through _TaskResult.
            /// </summary>
            internal void InsertSublinks(List<long> taskUuid)
            {
                try
                {
                    SublinkInsertReader _ReaderNode = new SublinkInsertReader();
                    // The back-reference gives the reader callback access to this task's flag,
                    // context and counters.
                    _ReaderNode.Parent = this;
                    // Returns before any query runs when an earlier batch failed or the user
                    // cancelled.
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;
                    List<SqlWhere> ListWhereNode = new List<SqlWhere>();
                    {
                        SqlWhere w = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                        ListWhereNode.Add(w);
                    }
                    // The insert command is prepared once and reused for every row the callback
                    // inserts; only its parameters change per row.
                    _ReaderNode._InsertComm = sublinkDal.GetInsertCommand(Context._DBHelper.Conn);
                    // The callback runs while the group reader is still open on the same
                    // connection. _ParentSelectColumns must include the four columns that
                    // ProcessGroupRows reads by name.
                    BGroup.GetDataReader(Context._DBHelper.Conn, ListWhereNode, null, null, new IDbDataReaderCallBack(_ReaderNode.ProcessGroupRows), _ParentSelectColumns.ToArray());
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Clearing the flag makes the remaining batches and rows of this task return
                    // early.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Connects the data-reader callback to the AddTask that owns the insert; Parent and
        /// _InsertComm must both be set before ProcessGroupRows is called.
        /// </summary>
        private sealed class SublinkInsertReader
        {
            public DbCommand _InsertComm;
            public AddTask Parent;

            /// <summary>
            /// Inserts one sublink for each pair of group row and template. For example, 3 group
            /// rows and 2 templates in aDatas give 6 inserts, and the progress counter advances 6
            /// times. A null reader does nothing.
            /// </summary>
            internal void ProcessGroupRows(DbDataReader _Reader)
            {
                if (_Reader != null)
                {
                    while (_Reader.Read())
                    {
                        // Checked once per group row, so a cancel takes effect after all templates
                        // for the current group are inserted.
                        if (!Parent._TaskResult) return;
                        if (Parent.Context.aComm.IsCancel) return;
                        foreach (MSublink ss in Parent.Context.aDatas)
                        {
                            // Builds a fresh MSublink from the template's serialized form, so the
                            // group and plan fields set below change only the copy and not the
                            // template shared by every group row.
                            MSublink ssz = JsonHelper.Deserialize<MSublink>(JsonHelper.SerializeObject(ss));
                            // The group and plan identifiers come from the current group row,
                            // which moves each copy under that group.
                            ssz.GroupID = MyConvert.ToLong(_Reader[StringTable.StringTable.GetString(21694)]);
                            ssz.GroupUUID = MyConvert.ToLong(_Reader[StringTable.StringTable.GetString(12488)]);
                            ssz.PlanID = MyConvert.ToLong(_Reader[StringTable.StringTable.GetString(21660)]);
                            ssz.PlanUUID = MyConvert.ToLong(_Reader[StringTable.StringTable.GetString(19130)]);
                            // Clears the template's ID and gives each copy its own UUID from aKey,
                            // so copies made from the same template stay distinct.
                            ssz.ID = 0;
                            ssz.UUID = GuidFactory.GetGuid(Parent.Context.aKey);
                            sublinkDal.SetParameter(_InsertComm, ssz);
                            sublinkDal.ExecuteNonQuery(_InsertComm);
                            // Registers the new UUID under its group in the grid index and marks
                            // the group as edited in the tree status.
                            Parent.Context._GridAgent.Add(EDataType.Sublink, ssz.GroupUUID, ssz.UUID);
                            Parent.Context._TreeStatus.Add(EDataType.Sublink, ssz.GroupUUID);
                            // The counter is passed by ref so the increment lands on the task's
                            // shared field; the report then shows current against total.
                            MyTools.CountIncrement(ref Parent._TaskCurrentCount);
                            Parent.Context.aComm.ReportValue(Parent._TaskCurrentCount, Parent._TaskTotalCount, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dependencies shared by RestoreTask: the task command, the connection holder, and the
        /// grid and tree trackers.
        /// </summary>
        private sealed class RestoreContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class RestoreTask
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            /// <summary>
            /// Used as a set of touched group UUIDs: key and value are the same UUID, and indexer
            /// assignment makes repeats harmless.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public RestoreContext Context;

            /// <summary>
            /// Restores one batch of sublinks. Rows tagged Add are removed from the grid index and
            /// deleted from the table. Every other row is passed to the restore command, keyed by
            /// its UUID.
            /// </summary>
            internal void RemoveSublinks(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;
                    List<SqlWhere> ListWhereNode = new List<SqlWhere>();
                    {
                        SqlWhere w = sublinkDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                        ListWhereNode.Add(w);
                    }
                    // All three commands are built once per batch; restore and delete start with
                    // 0L and are re-keyed with each row's UUID before they run.
                    DbCommand _SelectComm = sublinkDal.GetSelectCommand(Context._DBHelper.Conn, ListWhereNode, null, null, _SelectColumns);
                    DbCommand _RestoreComm = sublinkDal.GetRestoreCommand(Context._DBHelper.Conn, 0L);
                    DbCommand _DeleteComm = sublinkDal.GetDeleteCommand(Context._DBHelper.Conn, 0L);
                    // The using block disposes the reader even when the loop returns early because
                    // of failure or cancel.
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel) return;
                                MSublink _TabNode = new MSublink();
                                // Only _SelectColumns are filled in, so they must cover Tag, UUID
                                // and GroupUUID for the branch and bookkeeping below.
                                ReaderToModel(_Reader, _TabNode, _SelectColumns);
                                if (_TabNode.Tag == ETagType.Add)
                                {
                                    Context._GridAgent.Delete(EDataType.Sublink, _TabNode.UUID);
                                    sublinkDal.SetParameter(_DeleteComm, StringTable.StringTable.GetString(12488), _TabNode.UUID);
                                    sublinkDal.ExecuteNonQuery(_DeleteComm);
                                }
                                else
                                {
                                    sublinkDal.SetParameter(_RestoreComm, StringTable.StringTable.GetString(12488), _TabNode.UUID);
                                    sublinkDal.ExecuteNonQuery(_RestoreComm);
                                }
                                // The group is recorded in both branches, whether the row was
                                // deleted or restored.
                                _ParentDic[_TabNode.GroupUUID] = _TabNode.GroupUUID;
                                Context._TreeStatus.Add(EDataType.Sublink, _TabNode.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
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

        /// <summary>
        /// Dependencies shared by DeleteTask.
        /// </summary>
        private sealed class DeleteContext
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class DeleteTask
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteContext Context;

            /// <summary>
            /// Deletes one batch of sublinks. Rows tagged Add are removed from the grid index and
            /// the table. Every other row is kept but marked with the Delete tag and the current
            /// local time.
            /// </summary>
            internal void UpdateSublinks(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;
                    List<SqlWhere> ListWhereNode = new List<SqlWhere>();
                    {
                        SqlWhere w = sublinkDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                        ListWhereNode.Add(w);
                    }
                    DbCommand _SelectComm = sublinkDal.GetSelectCommand(Context._DBHelper.Conn, ListWhereNode, null, null, _SelectColumns);
                    // Only _UpdateColumns are bound from the model, so they must list the Tag and
                    // update-time columns for the mark to be saved.
                    DbCommand _UpdateComm = sublinkDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand _DeleteComm = sublinkDal.GetDeleteCommand(Context._DBHelper.Conn, 0L);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel) return;
                                MSublink _TabNode = new MSublink();
                                ReaderToModel(_Reader, _TabNode, _SelectColumns);
                                if (_TabNode.Tag == ETagType.Add)
                                {
                                    Context._GridAgent.Delete(EDataType.Sublink, _TabNode.UUID);
                                    sublinkDal.SetParameter(_DeleteComm, StringTable.StringTable.GetString(12488), _TabNode.UUID);
                                    sublinkDal.ExecuteNonQuery(_DeleteComm);
                                }
                                else
                                {
                                    // The new tag and timestamp are set on the model and then
                                    // bound through the update command.
                                    _TabNode.Tag = ETagType.Delete;
                                    _TabNode.LastUpdateTime = DateTime.Now;
                                    // The row key is bound first, then the listed column values
                                    // from the model.
                                    sublinkDal.SetParameter(_UpdateComm, StringTable.StringTable.GetString(12488), _TabNode.UUID);
                                    sublinkDal.SetParameter(_UpdateComm, _TabNode, _UpdateColumns);
                                    sublinkDal.ExecuteNonQuery(_UpdateComm);
                                }
                                // Records each affected group once, whichever branch ran.
                                _ParentDic[_TabNode.GroupUUID] = _TabNode.GroupUUID;
                                Context._TreeStatus.Add(EDataType.Sublink, _TabNode.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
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

        /// <summary>
        /// Dependencies shared by DeleteReAddTask; aKey supplies the new UUIDs.
        /// </summary>
        private sealed class DeleteReAddContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class DeleteReAddTask
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteReAddContext Context;

            /// <summary>
            /// Copies each selected sublink to a new UUID under the same plan and group, then
            /// deletes or soft-deletes the original. For example, a row tagged Add gets a copy and
            /// is then deleted; any other row gets a copy and is then marked Delete.
            /// </summary>
            internal void ReAddSublinks(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;
                    List<SqlWhere> ListWhereNode = new List<SqlWhere>();
                    {
                        SqlWhere w = sublinkDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                        ListWhereNode.Add(w);
                    }
                    DbCommand _SelectComm = sublinkDal.GetSelectCommand(Context._DBHelper.Conn, ListWhereNode, null, null, _SelectColumns);
                    DbCommand _UpdateComm = sublinkDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand _DeleteComm = sublinkDal.GetDeleteCommand(Context._DBHelper.Conn, 0L);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel) return;
                                MSublink _TabNode = new MSublink();
                                ReaderToModel(_Reader, _TabNode, _SelectColumns);
                                // The copy command is built for each row because it carries that
                                // row's source UUID, plan, group and the new UUID.
                                long _NewUuid = GuidFactory.GetGuid(Context.aKey);
                                DbCommand _ReAddComm = sublinkDal.GetCopyCommand(Context._DBHelper.Conn, _TabNode.UUID, _TabNode.PlanUUID, _TabNode.PlanID, _TabNode.GroupUUID, _TabNode.GroupID, _NewUuid);
                                sublinkDal.ExecuteNonQuery(_ReAddComm);
                                // The copy is registered in the grid index before the original is
                                // removed from it, in the Add branch.
                                Context._GridAgent.Add(EDataType.Sublink, _TabNode.GroupUUID, _NewUuid);
                                if (_TabNode.Tag == ETagType.Add)
                                {
                                    Context._GridAgent.Delete(EDataType.Sublink, _TabNode.UUID);
                                    sublinkDal.SetParameter(_DeleteComm, StringTable.StringTable.GetString(12488), _TabNode.UUID);
                                    sublinkDal.ExecuteNonQuery(_DeleteComm);
                                }
                                else
                                {
                                    // Same soft-delete marking as DeleteTask: the tag and local
                                    // time are bound through the update command.
                                    _TabNode.Tag = ETagType.Delete;
                                    _TabNode.LastUpdateTime = DateTime.Now;
                                    sublinkDal.SetParameter(_UpdateComm, StringTable.StringTable.GetString(12488), _TabNode.UUID);
                                    sublinkDal.SetParameter(_UpdateComm, _TabNode, _UpdateColumns);
                                    sublinkDal.ExecuteNonQuery(_UpdateComm);
                                }
                                // Unlike restore and delete, this task keeps no set of touched
                                // groups; only the tree status is updated.
                                Context._TreeStatus.Add(EDataType.Sublink, _TabNode.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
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

        /// <summary>
        /// Dependencies and column-selection tests for sublink edits driven by aData.
        /// </summary>
        private sealed class SublinkEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public URLEditModel aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> ColumnFilter;
            public Predicate<LocalStatusModel> ColumnFilterCopy;

            /// <summary>
            /// Returns true when the status model's ColumnName is listed in aData.Coloums. Its
            /// signature matches Predicate&lt;LocalStatusModel&gt;.
            /// </summary>
            internal bool IsColumnSelected(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            /// <summary>
            /// Applies the same membership test on aData.Coloums as IsColumnSelected.
            /// </summary>
            internal bool IsColumnSelectedCopy(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        private sealed partial class SublinkUpdateTimeState
        {
            /// <summary>
            /// Shared failure flag: once it is cleared, the work that checks it stops.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// The timestamp held for this task's updates.
            /// </summary>
            public DateTime _UpdateTime;
            public SublinkEditContext Context;
        }
    }
}
