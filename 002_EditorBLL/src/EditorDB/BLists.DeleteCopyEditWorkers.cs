/*
 * Runs the per-batch workers for bulk edits on list rows: deleting, deleting and re-adding under
 * new ids, moving rows into another group, copying ids into a group, and URL edits, plus the state
 * for word replacement. Each worker takes one batch of row UUIDs and usually selects those rows.
 * It applies one change per row through the list data access commands, then updates the grid
 * index, marks the touched groups in the tree edit status and reports progress. Context objects
 * carry the connection, key, task command and index helpers, while state objects carry the result
 * flag, column lists, counters and parent dictionary shared across batches. An exception logs
 * itself and clears the result flag; the flag and cancellation are checked before work starts and
 * before each row.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Text.RegularExpressions;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Error;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    //批量操作
    public partial class BLists
    {
        #region 删除

        private sealed partial class DeleteState
        {
            /// <summary>
            /// Removes one batch of rows. Rows still tagged Add are deleted from the table and the
            /// grid index, and every other row is soft-deleted by tagging it Delete with the
            /// current time. The select, update and delete commands are built once per batch, and
            /// only their parameters change per row. Each row's group goes into the parent
            /// dictionary and tree status, so the groups the batch touched are known after it ends.
            /// </summary>
            internal void DeleteOrTagRows(List<long> taskUuid)
            {
                try
                {
                    // Checked before any command is built, so a batch that starts after a failure
                    // or a cancellation does nothing.
                    if (!_TaskResult) return;
                    if (Owner.aComm.IsCancel) return;

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    // The WHERE clause matches rows whose UUID is in this batch. Ids with no row
                    // are never read, so they add nothing to the progress count.
                    SqlWhere whereInfo = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);
                    //
                    whereList.Add(whereInfo);
                    DbCommand dreSelect = listDataAccess.GetSelectCommand(Owner._DBHelper.Conn, whereList
                        , null, null, _SelectColumns);
                    // The update writes only _UpdateColumns, keyed by UUID, and is reused for
                    // every soft-deleted row.
                    DbCommand dreUpdateID = ExtendAdRows.UpdateCommand(listDataAccess, Owner._DBHelper.Conn, _UpdateColumns);
                    DbCommand dreDeleteID = ExtendAdRows.DeleteCommand(listDataAccess, Owner._DBHelper.Conn);

                    // A null reader is treated as an empty result, not as an error.
                    using (DbDataReader result = listDataAccess.ExecuteReader(dreSelect))
                    {
                        if (result != null)
                        {
                            while (result.Read())
                            {
                                // Rechecked per row, so a failure in another batch or a
                                // cancellation stops this loop at the next row.
                                if (!_TaskResult) return;
                                if (Owner.aComm.IsCancel) return;

                                MLists dataItem = new MLists();
                                ReaderToModel(result, dataItem, _SelectColumns);
                                // Rows tagged Add are removed outright, grid entry first and table
                                // row second. Any other tag becomes Delete, and the row stays in
                                // the table.
                                if (dataItem.Tag == ETagType.Add)
                                {
                                    Owner._GridAgent.Delete(EDataType.Lists, dataItem.UUID);
                                    listDataAccess.SetParameter(dreDeleteID, JW_Lists.UUID, dataItem.UUID);
                                    listDataAccess.ExecuteNonQuery(dreDeleteID);
                                }
                                else
                                {
                                    // The timestamp is taken per row here, unlike the URL edit,
                                    // which uses one time for the whole run.
                                    dataItem.Tag = ETagType.Delete;
                                    dataItem.LastUpdateTime = DateTime.Now;
                                    listDataAccess.SetParameter(dreUpdateID, JW_Lists.UUID, dataItem.UUID);
                                    listDataAccess.SetParameter(dreUpdateID, dataItem, _UpdateColumns);
                                    listDataAccess.ExecuteNonQuery(dreUpdateID);
                                }
                                //
                                _ParentDic[dataItem.GroupUUID] = dataItem.GroupUUID;
                                // The parent dictionary works as a set: the group UUID is both key
                                // and value, so a group seen many times is stored once.
                                Owner._TreeStatus.Add(EDataType.Lists, dataItem.GroupUUID);
                                // Progress counts rows actually read. For example, with a total of
                                // 500 and no other batch counting yet, the third row handled
                                // reports 3 of 500.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends this batch and clears the shared flag, so the run fails
                    // and any later check returns early.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        #endregion

        #region 删除后重新添加

        /// <summary>
        /// Per-run dependencies for the delete-and-re-add worker; the key feeds the id generator
        /// for the new rows.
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
        /// Mutable state for a delete-and-re-add run, read and written by each batch through
        /// DeleteReAddRows.
        /// </summary>
        private sealed class DeleteReAddState
        {
            /// <summary>
            /// Must be true for any work to happen; a failed batch sets it false, and every batch
            /// returns at its next check.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;  //当前进度
            public int _TaskTotalCount;    //总进度
            public DeleteReAddContext Owner;

            /// <summary>
            /// Replaces each selected row with a copy under a fresh id in the same plan and group,
            /// then removes or soft-deletes the original the way DeleteOrTagRows does. No parent
            /// dictionary is kept here; only the tree status records the group.
            /// </summary>
            internal void DeleteReAddRows(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Owner.aComm.IsCancel) return;

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere whereInfo = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);
                    //
                    whereList.Add(whereInfo);
                    DbCommand dreSelect = listDataAccess.GetSelectCommand(Owner._DBHelper.Conn, whereList
                        , null, null, _SelectColumns);
                    DbCommand dreUpdateID = ExtendAdRows.UpdateCommand(listDataAccess, Owner._DBHelper.Conn, _UpdateColumns);
                    DbCommand dreDeleteID = ExtendAdRows.DeleteCommand(listDataAccess, Owner._DBHelper.Conn);

                    using (DbDataReader result = listDataAccess.ExecuteReader(dreSelect))
                    {
                        if (result != null)
                        {
                            while (result.Read())
                            {
                                if (!_TaskResult) return;
                                if (Owner.aComm.IsCancel) return;

                                MLists dataItem = new MLists();
                                ReaderToModel(result, dataItem, _SelectColumns);
                                // One new id per row from the run's key. The copy keeps the plan
                                // and group ids read from the source row.
                                long addID = GuidFactory.GetGuid(Owner.aKey);
                                DbCommand dreAdd = ExtendAdRows.CopyCommand(listDataAccess, Owner._DBHelper.Conn, dataItem.UUID, addID
                                    , dataItem.PlanUUID, dataItem.PlanID
                                    , dataItem.GroupUUID, dataItem.GroupID);
                                listDataAccess.ExecuteNonQuery(dreAdd);
                                // The new id enters the grid index under the same group before the
                                // old id is taken out of it.
                                Owner._GridAgent.Add(EDataType.Lists, dataItem.GroupUUID, addID);
                                //
                                if (dataItem.Tag == ETagType.Add)
                                {
                                    Owner._GridAgent.Delete(EDataType.Lists, dataItem.UUID);
                                    listDataAccess.SetParameter(dreDeleteID, JW_Lists.UUID, dataItem.UUID);
                                    listDataAccess.ExecuteNonQuery(dreDeleteID);
                                }
                                else
                                {
                                    dataItem.Tag = ETagType.Delete;
                                    dataItem.LastUpdateTime = DateTime.Now;
                                    listDataAccess.SetParameter(dreUpdateID, JW_Lists.UUID, dataItem.UUID);
                                    listDataAccess.SetParameter(dreUpdateID, dataItem, _UpdateColumns);
                                    listDataAccess.ExecuteNonQuery(dreUpdateID);
                                }
                                //
                                Owner._TreeStatus.Add(EDataType.Lists, dataItem.GroupUUID);
                                // Progress moves once per source row, even though each row causes
                                // both a copy and a delete or update.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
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

        #region 复制到分组

        /// <summary>
        /// Per-run dependencies for moving rows into a chosen group.
        /// </summary>
        private sealed class CopyTaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Shared mutable state for a group copy run. GroupCopyContext reaches it through Owner and
        /// reaches the dependencies through Owner.Owner.
        /// </summary>
        private sealed class ListCopyStateContext
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            /// <summary>
            /// Key and value are the same group UUID; both the target and the source groups of
            /// moved rows are stored here.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;  //当前进度
            public int _TaskTotalCount;    //总进度
            public CopyTaskContext Owner;
        }

        /// <summary>
        /// Binds one target group to the shared run state. _ParentGroup supplies the plan and group
        /// ids written into each copy.
        /// </summary>
        private sealed class GroupCopyContext
        {
            public MGroup _ParentGroup;
            public ListCopyStateContext Owner;

            /// <summary>
            /// Moves a batch into _ParentGroup. Each row is copied under a new id into the target
            /// plan and group, and the source row is then deleted or tagged Delete as in
            /// DeleteOrTagRows. After a row is handled, the target holds the copy and the source is
            /// gone or marked deleted.
            /// </summary>
            internal void CopyRowsToGroup(List<long> taskUuid)
            {
                try
                {
                    if (!Owner._TaskResult) return;
                    if (Owner.Owner.aComm.IsCancel) return;

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere whereInfo = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);
                    //
                    whereList.Add(whereInfo);
                    DbCommand dreSelect = listDataAccess.GetSelectCommand(Owner.Owner._DBHelper.Conn, whereList
                        , null, null, Owner._SelectColumns);
                    DbCommand dreUpdateID = ExtendAdRows.UpdateCommand(listDataAccess, Owner.Owner._DBHelper.Conn, Owner._UpdateColumns);
                    DbCommand dreDeleteID = ExtendAdRows.DeleteCommand(listDataAccess, Owner.Owner._DBHelper.Conn);

                    using (DbDataReader result = listDataAccess.ExecuteReader(dreSelect))
                    {
                        if (result != null)
                        {
                            while (result.Read())
                            {
                                if (!Owner._TaskResult) return;
                                if (Owner.Owner.aComm.IsCancel) return;

                                MLists dataItem = new MLists();
                                ReaderToModel(result, dataItem, Owner._SelectColumns);
                                long addID = GuidFactory.GetGuid(Owner.Owner.aKey);
                                // Plan and group come from the target group, not from the source
                                // row, and this is what places the copy in the new group.
                                DbCommand dreAdd = ExtendAdRows.CopyCommand(listDataAccess, Owner.Owner._DBHelper.Conn, dataItem.UUID, addID
                                    , _ParentGroup.PlanUUID, _ParentGroup.PlanID
                                    , _ParentGroup.UUID, _ParentGroup.ID);
                                listDataAccess.ExecuteNonQuery(dreAdd);
                                // The grid index gets the new id under the target group's UUID.
                                Owner.Owner._GridAgent.Add(EDataType.Lists, _ParentGroup.UUID, addID);
                                //
                                Owner.Owner._TreeStatus.Add(EDataType.Lists, _ParentGroup.UUID);
                                // The target group is recorded under its own id, and the source
                                // group is recorded separately below.
                                Owner._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                //
                                if (dataItem.Tag == ETagType.Add)
                                {
                                    // Source rows are handled like the delete worker handles them:
                                    // Add-tagged rows are removed, and others are tagged Delete
                                    // with the current time.
                                    Owner.Owner._GridAgent.Delete(EDataType.Lists, dataItem.UUID);
                                    listDataAccess.SetParameter(dreDeleteID, JW_Lists.UUID, dataItem.UUID);
                                    listDataAccess.ExecuteNonQuery(dreDeleteID);
                                }
                                else
                                {
                                    dataItem.Tag = ETagType.Delete;
                                    dataItem.LastUpdateTime = DateTime.Now;
                                    listDataAccess.SetParameter(dreUpdateID, JW_Lists.UUID, dataItem.UUID);
                                    listDataAccess.SetParameter(dreUpdateID, dataItem, Owner._UpdateColumns);
                                    listDataAccess.ExecuteNonQuery(dreUpdateID);
                                }
                                //
                                Owner.Owner._TreeStatus.Add(EDataType.Lists, dataItem.GroupUUID);
                                // Recording the source group as well means that both sides of the
                                // move are in the dictionary after the row is handled.
                                Owner._ParentDic[dataItem.GroupUUID] = dataItem.GroupUUID;
                                MyTools.CountIncrement(ref Owner._TaskCurrentCount);
                                Owner.Owner.aComm.ReportValue(Owner._TaskCurrentCount, Owner._TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    Owner._TaskResult = false;
                }
            }
        }

        #endregion

        #region 复制到指定计划

        /// <summary>
        /// Per-run dependencies for copying ids into a chosen plan's group.
        /// </summary>
        private sealed class BatchContext
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Shared progress, result flag and touched-groups dictionary for that copy run.
        /// </summary>
        private sealed class GroupBatchState
        {
            public bool _TaskResult;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;  //当前进度
            public int _TaskTotalCount;    //总进度
            public BatchContext context;
        }

        /// <summary>
        /// Pairs one target group with the shared batch state.
        /// </summary>
        private sealed class GroupCopyLoop
        {
            public MGroup _ParentGroup;
            public GroupBatchState Owner;

            /// <summary>
            /// Copies by id without reading the rows first, so the source rows are left unchanged
            /// and missing ids are left to the copy command to handle.
            /// </summary>
            internal void CopyUuidsToGroup(List<long> taskUuid)
            {
                try
                {
                    // The flag and cancellation are checked per id, so a failure in another batch
                    // stops this loop before the next copy.
                    foreach (long temp in taskUuid)
                    {
                        if (!Owner._TaskResult) return;
                        if (Owner.context.aComm.IsCancel) return;

                        // One generated id per input id; the target plan and group ids come from
                        // _ParentGroup.
                        long addID = GuidFactory.GetGuid(Owner.context.aKey);
                        DbCommand dreAdd = ExtendAdRows.CopyCommand(listDataAccess, Owner.context._DBHelper.Conn, temp, addID
                            , _ParentGroup.PlanUUID, _ParentGroup.PlanID
                            , _ParentGroup.UUID, _ParentGroup.ID);
                        listDataAccess.ExecuteNonQuery(dreAdd);
                        Owner.context._GridAgent.Add(EDataType.Lists, _ParentGroup.UUID, addID);
                        //
                        Owner.context._TreeStatus.Add(EDataType.Lists, _ParentGroup.UUID);
                        // Only the target group is recorded, because the source rows are not
                        // changed.
                        Owner._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                        //
                        MyTools.CountIncrement(ref Owner._TaskCurrentCount);
                        // Progress here counts ids, not rows found, so a batch of 10 ids adds 10
                        // unless it stops early.
                        Owner.context.aComm.ReportValue(Owner._TaskCurrentCount, Owner._TaskTotalCount);
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    Owner._TaskResult = false;
                }
            }
        }

        #endregion

        #region URL编辑

        /// <summary>
        /// Per-run inputs for the URL edit: aData is passed to URLEditFun for each row, and
        /// _EditResult collects the success count.
        /// </summary>
        private sealed class UrlEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public URLEditModel aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Shared state for a URL edit run; _UpdateColumns is turned into an array each time it is
        /// used.
        /// </summary>
        private sealed class UrlEditRunner
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;  //当前进度
            public int _TaskTotalCount;    //总进度
            /// <summary>
            /// One timestamp for the whole run, so every row edited in it gets the same
            /// LastUpdateTime.
            /// </summary>
            public DateTime _UpdateTime;
            public UrlEditContext Owner;

            /// <summary>
            /// For each row in the batch, this applies the URL edit, revalidates the row, merges
            /// the new validation errors into its stored LocalStatus JSON, moves the tag forward
            /// and writes the listed columns. Rows that the edit rejects still count toward
            /// progress, but they are not written or counted as successes.
            /// </summary>
            internal void ApplyUrlEdits(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Owner.aComm.IsCancel) return;

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere whereInfo = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);
                    //
                    whereList.Add(whereInfo);
                    // No column list is given, so all columns are read and the edit and validation
                    // see the full row.
                    DbCommand dreSelect = listDataAccess.GetSelectCommand(Owner._DBHelper.Conn, whereList
                        , null, null, null);
                    DbCommand dreUpdateID = ExtendAdRows.UpdateCommand(listDataAccess, Owner._DBHelper.Conn, _UpdateColumns.ToArray());
                    // A second command that runs after each update, but only when IgnoreTagCheck
                    // is 0.
                    DbCommand dreTagID = DefaultTagCommand(Owner._DBHelper.Conn);

                    using (DbDataReader result = listDataAccess.ExecuteReader(dreSelect))
                    {
                        if (result != null)
                        {
                            while (result.Read())
                            {
                                if (!_TaskResult) return;
                                if (Owner.aComm.IsCancel) return;

                                MLists dataItem = new MLists();
                                ReaderToModel(result, dataItem, null);
                                //
                                if (!URLEditFun(dataItem, Owner.aData))
                                {
                                    // A false result from URLEditFun skips this row: progress
                                    // moves on, nothing is written and SuccessCount is unchanged.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }
                                // Each validation result becomes a LocalStatusModel with the same
                                // column name and error code. A null or empty result leaves the
                                // new list null.
                                List<ValidResult> isValidResult = ToValid(Owner.aKey, dataItem);
                                //
                                List<LocalStatusModel> newLocalStatusList = null;
                                if (isValidResult != null && isValidResult.Count > 0)
                                {
                                    newLocalStatusList = new List<LocalStatusModel>();
                                    foreach (ValidResult temp in isValidResult)
                                    {
                                        LocalStatusModel aModel = new LocalStatusModel();
                                        aModel.ColumnName = temp.ColumnName;
                                        aModel.ErrorCode = temp.ErrorCode;
                                        newLocalStatusList.Add(aModel);
                                    }
                                }
                                //
                                List<LocalStatusModel> localStatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(dataItem.LocalStatus);
                                if (newLocalStatusList != null && newLocalStatusList.Count > 0)
                                {
                                    // When there are new errors, stored entries matching
                                    // IsColumnMatch7 are dropped before the new ones are appended,
                                    // and a null stored list starts empty. Example: stored [A, B]
                                    // where only B matches, plus new [C], gives [A, C].
                                    if (localStatusList == null)
                                        localStatusList = new List<LocalStatusModel>();
                                    else
                                        localStatusList.RemoveAll(ColumnMatchCache.Instance.IsColumnMatch7);
                                    localStatusList.AddRange(newLocalStatusList);
                                }
                                else if (localStatusList != null)
                                {
                                    // With no new errors, only stored entries matching
                                    // IsColumnMatch8 are removed, and the rest are kept.
                                    localStatusList.RemoveAll(ColumnMatchCache.Instance.IsColumnMatch8);
                                }
                                // A null or empty list is stored as an empty string, not as an
                                // empty JSON array.
                                if (localStatusList == null || localStatusList.Count == 0)
                                    dataItem.LocalStatus = "";
                                else
                                    dataItem.LocalStatus = JsonHelper.SerializeObject(localStatusList);
                                //
                                if (dataItem.Tag == ETagType.Default)
                                    dataItem.Tag = ETagType.Update;
                                // The tag change above turns only Default into Update, so rows
                                // tagged Add, Update or Delete keep their tag. Every row then gets
                                // the run's shared time.
                                dataItem.LastUpdateTime = _UpdateTime;
                                listDataAccess.SetParameter(dreUpdateID, JW_Lists.UUID, dataItem.UUID);
                                listDataAccess.SetParameter(dreUpdateID, dataItem, _UpdateColumns.ToArray());
                                listDataAccess.ExecuteNonQuery(dreUpdateID);
                                //
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    // Runs after the row's own update, keyed by the same UUID.
                                    listDataAccess.SetParameter(dreTagID, JW_Lists.UUID, dataItem.UUID);
                                    listDataAccess.ExecuteNonQuery(dreTagID);
                                }
                                //
                                Owner._TreeStatus.Add(EDataType.Lists, dataItem.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                // SuccessCount counts only the rows that were written, so it can
                                // be lower than the progress count.
                                MyTools.CountIncrement(ref Owner._EditResult.SuccessCount);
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

        #region 替换术语

        /// <summary>
        /// Per-run inputs for word replacement: aData holds the WordReplaceEditModel, and
        /// _EditResult holds the shared result counts.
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
        }

        private sealed partial class WordReplaceState
        {
            /// <summary>
            /// Shared state for a word replacement run. The flag follows the same rule as the other
            /// runs: when it is false, work stops.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public Regex _Regex;
            public int _TaskCurrentCount;  //当前进度
            public int _TaskTotalCount;    //总进度
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordReplaceContext Owner;
        }

        #endregion
    }
}
