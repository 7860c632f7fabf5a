/*
 * Batch workers that read link rows by UUID and then delete, restore, re-tag or duplicate them,
 * keeping the grid index and tree edit status in step. Each worker pairs a context object with a
 * state object. The context holds the task command, the DB helper and the grid and tree agents,
 * and sometimes a DB key. The state holds the success flag, the progress counters, the column
 * lists and a concurrent dictionary of touched group UUIDs. A worker method takes one list of
 * UUIDs, builds its commands once and walks the reader row by row, checking the shared success
 * flag and the task's cancel flag before each row. An exception is logged and clears the success
 * flag, so later rows or batches sharing that state return at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;

using Pro.Common;

using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        private sealed partial class GroupRowCallbackState
        {
            /// <summary>
            /// Creates one link per group row in the reader and writes each through the shared
            /// _InsertComm. A null reader inserts nothing. Unlike the worker methods below, this
            /// method catches no exception, so a failure reaches its caller.
            /// </summary>
            internal void InsertRows(DbDataReader _Reader)
            {
                if (_Reader != null)
                {
                    while (_Reader.Read())
                    {
                        // Checked per row, so a failure elsewhere or a cancel stops inserting
                        // after the current row. Rows already inserted are not rolled back here.
                        if (!Owner._TaskResult)
                        {
                            return;
                        }
                        if (Owner.Arguments.aComm.IsCancel)
                        {
                            return;
                        }

                        // Copying aData first gives the new link every property of that template;
                        // the following lines then override the group, plan, ID and UUID.
                        MLinks _Model = new MLinks();
                        ModelCopy.CopyProperties(Owner.Arguments.aData, _Model);
                        _Model.GroupID = _Reader[JW_Group.ID].ToLong();
                        _Model.GroupUUID = _Reader[JW_Group.UUID].ToLong();
                        _Model.PlanID = _Reader[JW_Group.PlanID].ToLong();
                        _Model.PlanUUID = _Reader[JW_Group.PlanUUID].ToLong();

                        // ID is reset to 0 because aData's ID was copied in above, and the row
                        // takes its own UUID from GuidFactory for aKey.
                        _Model.ID = 0;
                        _Model.UUID = GuidFactory.GetGuid(Owner.Arguments.aKey);

                        // The same command object serves every row; SetParameter refills its
                        // parameters from the model before each execution.
                        linksDal.SetParameter(_InsertComm, _Model);
                        linksDal.ExecuteNonQuery(_InsertComm);

                        // Registers the new link under its group in the grid index and marks that
                        // group's links as edited in the tree status.
                        Owner.Arguments._GridAgent.Add(EDataType.Links, _Model.GroupUUID, _Model.UUID);
                        Owner.Arguments._TreeStatus.Add(EDataType.Links, _Model.GroupUUID);

                        // The counter is passed by ref so the owner's shared count advances. For
                        // example, with a total of 40, the tenth inserted row reports 10 of 40.
                        MyTools.CountIncrement(ref Owner._TaskCurrentCount);
                        Owner.Arguments.aComm.ReportValue(Owner._TaskCurrentCount, Owner._TaskTotalCount, null);
                    }
                }
            }
        }

        /// <summary>
        /// Per-operation inputs read by DeleteLinksState: the task command for cancel checks and
        /// progress, the DB helper whose connection builds every command, and the grid and tree
        /// agents to update.
        /// </summary>
        private sealed class DeleteLinksContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class DeleteLinksState
        {
            /// <summary>
            /// In the shown code this flag is only ever cleared, on exception, and every loop below
            /// checks it before each batch and each row.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            /// <summary>
            /// Used as a set of touched group UUIDs, with the key equal to the value. The indexer
            /// assignment overwrites duplicates, so a group with 50 links appears once.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteLinksContext Context;

            /// <summary>
            /// Processes one batch of link UUIDs. Rows tagged Delete are removed from the grid
            /// index and deleted from the table. Any other row goes through the restore command,
            /// keyed by its UUID. Either way, each row's group is recorded in _ParentDic and the
            /// tree status.
            /// </summary>
            internal void DeleteOrRestoreLinks(List<long> taskUuid)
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

                    List<SqlWhere> _Filter = new List<SqlWhere>();
                    SqlWhere sw = linksDal.GetWhereContain(ESqlConnectionSign.And, JW_Links.UUID, taskUuid);
                    _Filter.Add(sw);
                    // The select, restore and delete commands are built once per batch and then
                    // reused for each row with new parameter values.
                    DbCommand _SelectComm = linksDal.GetSelectCommand(Context._DBHelper.Conn, _Filter, null, null, _SelectColumns);
                    DbCommand _UpdateComm = linksDal.GetRestoreCommand(Context._DBHelper.Conn, 0);
                    DbCommand _DelComm = linksDal.GetDeleteCommand(Context._DBHelper.Conn, 0);

                    // The using block disposes the reader even on the early returns inside the
                    // loop.
                    using (DbDataReader _Reader = linksDal.ExecuteReader(_SelectComm))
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

                                MLinks _Model = new MLinks();
                                // ReaderToModel is given _SelectColumns, so the fields read below
                                // come from those columns.
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                // Example: for three UUIDs where two rows carry Tag Delete, two
                                // delete commands and one restore command run. The counter rises
                                // by three, and _ParentDic gains each distinct group among them.
                                if (_Model.Tag == ETagType.Delete)
                                {
                                    // The grid index entry is removed before the row is deleted
                                    // from the table.
                                    Context._GridAgent.Delete(EDataType.Links, _Model.UUID);
                                    linksDal.SetParameter(_DelComm, JW_Links.UUID, _Model.UUID);
                                    linksDal.ExecuteNonQuery(_DelComm);
                                }
                                else
                                {
                                    linksDal.SetParameter(_UpdateComm, JW_Links.UUID, _Model.UUID);
                                    linksDal.ExecuteNonQuery(_UpdateComm);
                                }

                                // Recorded after either branch, so both deleted and restored links
                                // mark their group.
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                                Context._TreeStatus.Add(EDataType.Links, _Model.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logging and clearing _TaskResult instead of rethrowing means callers learn
                    // of the failure only through the flag. Rows already processed in this batch
                    // are not undone here.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Same inputs as DeleteLinksContext, read by DeleteState.
        /// </summary>
        private sealed class DeleteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Like DeleteLinksState, but _UpdateColumns names the columns the update command writes;
        /// the model's values for those columns are what reach the table.
        /// </summary>
        private sealed class DeleteState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteContext Context;

            /// <summary>
            /// Same select-and-loop shape as DeleteOrRestoreLinks, but rows not tagged Delete are
            /// not restored. Instead they are re-tagged Update, stamped with the current local time
            /// and written back through the update command for _UpdateColumns.
            /// </summary>
            internal void UpdateLinks(List<long> taskUuid)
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

                    List<SqlWhere> _Filter = new List<SqlWhere>();
                    SqlWhere sw = linksDal.GetWhereContain(ESqlConnectionSign.And, JW_Links.UUID, taskUuid);
                    _Filter.Add(sw);
                    DbCommand _SelectComm = linksDal.GetSelectCommand(Context._DBHelper.Conn, _Filter, null, null, _SelectColumns);
                    DbCommand _UpdateComm = linksDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand _DelComm = linksDal.GetDeleteCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader _Reader = linksDal.ExecuteReader(_SelectComm))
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

                                MLinks _Model = new MLinks();
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                if (_Model.Tag == ETagType.Delete)
                                {
                                    Context._GridAgent.Delete(EDataType.Links, _Model.UUID);
                                    linksDal.SetParameter(_DelComm, JW_Links.UUID, _Model.UUID);
                                    linksDal.ExecuteNonQuery(_DelComm);
                                }
                                else
                                {
                                    // Tag and LastUpdateTime are set on the model before
                                    // SetParameter copies model values into the command, so these
                                    // lines must stay ahead of it.
                                    _Model.Tag = ETagType.Update;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    // The UUID parameter identifies the row to update; the column
                                    // values from the model follow.
                                    linksDal.SetParameter(_UpdateComm, JW_Links.UUID, _Model.UUID);
                                    linksDal.SetParameter(_UpdateComm, _Model, _UpdateColumns);
                                    linksDal.ExecuteNonQuery(_UpdateComm);
                                }

                                // Both deleted and updated links mark their group here, as in
                                // DeleteOrRestoreLinks.
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                                Context._TreeStatus.Add(EDataType.Links, _Model.GroupUUID);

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
        /// Adds aKey, which GuidFactory uses to produce the UUIDs of the copies.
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
        /// Has no _ParentDic, so re-added links are reported only through the tree status and not
        /// through a touched-group set.
        /// </summary>
        private sealed class DeleteReAddLinksState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteReAddContext Context;

            /// <summary>
            /// Replaces each selected link with a copy in its own plan and group. The copy command
            /// duplicates the row under a new UUID, and the copy is added to the grid index. The
            /// original is then deleted if tagged Delete, or re-tagged Update otherwise.
            /// </summary>
            internal void DeleteReAddLinks(List<long> taskUuid)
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

                    List<SqlWhere> _Filter = new List<SqlWhere>();
                    SqlWhere sw = linksDal.GetWhereContain(ESqlConnectionSign.And, JW_Links.UUID, taskUuid);
                    _Filter.Add(sw);
                    DbCommand _SelectComm = linksDal.GetSelectCommand(Context._DBHelper.Conn, _Filter, null, null, _SelectColumns);
                    DbCommand _UpdateComm = linksDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand _DelComm = linksDal.GetDeleteCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader _Reader = linksDal.ExecuteReader(_SelectComm))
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

                                MLinks _Model = new MLinks();
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                // The copy runs before the original is changed, so the copy
                                // command reads the row before its tag or time is altered.
                                long newUUID = GuidFactory.GetGuid(Context.aKey);
                                // A copy command is built per row, unlike the reused commands
                                // above, because its UUIDs and target ids are passed at
                                // construction.
                                DbCommand _MoveComm = linksDal.GetCopyCommand(Context._DBHelper.Conn
                                                           , _Model.UUID
                                                           , _Model.PlanUUID, _Model.PlanID
                                                           , _Model.GroupUUID, _Model.GroupID
                                                           , newUUID);
                                linksDal.ExecuteNonQuery(_MoveComm);

                                // Example: original UUID 5001 in group 77 yields a copy with a new
                                // UUID under group 77. The grid index gains that new UUID, and
                                // loses 5001 only if 5001 was tagged Delete.
                                Context._GridAgent.Add(EDataType.Links, _Model.GroupUUID, newUUID);

                                if (_Model.Tag == ETagType.Delete)
                                {
                                    Context._GridAgent.Delete(EDataType.Links, _Model.UUID);
                                    linksDal.SetParameter(_DelComm, JW_Links.UUID, _Model.UUID);
                                    linksDal.ExecuteNonQuery(_DelComm);
                                }
                                else
                                {
                                    _Model.Tag = ETagType.Update;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    linksDal.SetParameter(_UpdateComm, JW_Links.UUID, _Model.UUID);
                                    linksDal.SetParameter(_UpdateComm, _Model, _UpdateColumns);
                                    linksDal.ExecuteNonQuery(_UpdateComm);
                                }

                                Context._TreeStatus.Add(EDataType.Links, _Model.GroupUUID);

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
        /// Carries aKey as well, because copies need new UUIDs.
        /// </summary>
        private sealed class CopyLinksContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Shared progress and failure data for the copy workers. The target group is held on the
        /// worker, not here.
        /// </summary>
        private sealed class CopyLinksState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public CopyLinksContext Context;
        }

        private sealed class CopyLinksToGroupWorker
        {
            public MGroup _ParentGroup;
            public CopyLinksState State;

            /// <summary>
            /// Copies each selected link into _ParentGroup, using that group's plan and group ids.
            /// The original is then handled as UpdateLinks does: deleted if tagged Delete,
            /// otherwise re-tagged Update. Both the target group and the source group are marked in
            /// the tree status and recorded in _ParentDic.
            /// </summary>
            internal void CopyLinksToGroup(List<long> taskUuid)
            {
                try
                {
                    if (!State._TaskResult)
                    {
                        return;
                    }
                    if (State.Context.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _Filter = new List<SqlWhere>();
                    SqlWhere sw = linksDal.GetWhereContain(ESqlConnectionSign.And, JW_Links.UUID, taskUuid);
                    _Filter.Add(sw);
                    DbCommand _SelectComm = linksDal.GetSelectCommand(State.Context._DBHelper.Conn, _Filter, null, null, State._SelectColumns);
                    DbCommand _UpdateComm = linksDal.GetUpdateCommand(State.Context._DBHelper.Conn, 0, State._UpdateColumns);
                    DbCommand _DelComm = linksDal.GetDeleteCommand(State.Context._DBHelper.Conn, 0);

                    using (DbDataReader _Reader = linksDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!State._TaskResult)
                                {
                                    return;
                                }
                                if (State.Context.aComm.IsCancel)
                                {
                                    return;
                                }

                                MLinks _Model = new MLinks();
                                ReaderToModel(_Reader, _Model, State._SelectColumns);

                                long newUUID = GuidFactory.GetGuid(State.Context.aKey);
                                // The plan and group ids come from _ParentGroup rather than from
                                // the source row, which is what places the copy in the target
                                // group.
                                DbCommand _CopyComm = linksDal.GetCopyCommand(State.Context._DBHelper.Conn
                                                           , _Model.UUID
                                                           , _ParentGroup.PlanUUID, _ParentGroup.PlanID
                                                           , _ParentGroup.UUID, _ParentGroup.ID
                                                           , newUUID);
                                linksDal.ExecuteNonQuery(_CopyComm);

                                State.Context._GridAgent.Add(EDataType.Links, _ParentGroup.UUID, newUUID);
                                State.Context._TreeStatus.Add(EDataType.Links, _ParentGroup.UUID);
                                // The target is recorded here and the source below. A copy within
                                // the same group writes one key twice, and the dictionary keeps it
                                // as a single entry.
                                State._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                                if (_Model.Tag == ETagType.Delete)
                                {
                                    State.Context._GridAgent.Delete(EDataType.Links, _Model.UUID);
                                    linksDal.SetParameter(_DelComm, JW_Links.UUID, _Model.UUID);
                                    linksDal.ExecuteNonQuery(_DelComm);
                                }
                                else
                                {
                                    _Model.Tag = ETagType.Update;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    linksDal.SetParameter(_UpdateComm, JW_Links.UUID, _Model.UUID);
                                    linksDal.SetParameter(_UpdateComm, _Model, State._UpdateColumns);
                                    linksDal.ExecuteNonQuery(_UpdateComm);
                                }

                                // Uses the source row's GroupUUID, so the group the link came from
                                // is refreshed as well.
                                State.Context._TreeStatus.Add(EDataType.Links, _Model.GroupUUID);
                                State._ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                                MyTools.CountIncrement(ref State._TaskCurrentCount);
                                State.Context.aComm.ReportValue(State._TaskCurrentCount, State._TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    State._TaskResult = false;
                }
            }
        }

        private sealed class CopyGroupContext
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// No column lists, because CopyGroupWorker never reads rows.
        /// </summary>
        private sealed class CopyGroupState
        {
            public bool _TaskResult;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public CopyGroupContext Context;
        }

        private sealed class CopyGroupWorker
        {
            public MGroup _ParentGroup;
            public CopyGroupState State;

            /// <summary>
            /// Copies each UUID in taskUuid straight into _ParentGroup without reading the source
            /// row. Source rows keep their tag, and their groups are not recorded; only the target
            /// group is marked. The flag and cancel checks run before each UUID, so a list of 10
            /// cancelled after the fourth copy leaves four copies.
            /// </summary>
            internal void CopyGroupItems(List<long> taskUuid)
            {
                try
                {
                    foreach (long uuid in taskUuid)
                    {
                        if (!State._TaskResult)
                        {
                            return;
                        }
                        if (State.Context.aComm.IsCancel)
                        {
                            return;
                        }

                        // Each copy gets its own UUID from aKey. The copy command is built per
                        // UUID because its ids are fixed at construction.
                        long newUUID = GuidFactory.GetGuid(State.Context.aKey);
                        DbCommand _CopyComm = linksDal.GetCopyCommand(State.Context._DBHelper.Conn
                                                   , uuid
                                                   , _ParentGroup.PlanUUID, _ParentGroup.PlanID
                                                   , _ParentGroup.UUID, _ParentGroup.ID
                                                   , newUUID);
                        linksDal.ExecuteNonQuery(_CopyComm);

                        State.Context._GridAgent.Add(EDataType.Links, _ParentGroup.UUID, newUUID);
                        State.Context._TreeStatus.Add(EDataType.Links, _ParentGroup.UUID);
                        State._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                        MyTools.CountIncrement(ref State._TaskCurrentCount);
                        State.Context.aComm.ReportValue(State._TaskCurrentCount, State._TaskTotalCount, null);
                    }
                }
                catch (Exception ex)
                {
                    // As in the other workers, the failure is logged and the shared flag is
                    // cleared, which stops later batches that share this state.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    State._TaskResult = false;
                }
            }
        }
    }
}
