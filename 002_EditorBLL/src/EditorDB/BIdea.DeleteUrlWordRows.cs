/*
 * Processes one chunk of idea rows per call. Each call selects the rows whose UUIDs are in the
 * given list, then changes each row in turn: it hard-deletes it, restores it, marks it deleted,
 * copies it under a new id, or applies a URL edit and revalidates it. Each worker class is paired
 * with a context object that holds the connection, the task command used for cancellation and
 * progress, and the grid-index and tree-status trackers. The worker itself keeps its result flag,
 * progress counters and column lists. The run methods stop on a cleared result flag or a cancelled
 * command, both before and during the row loop. On any exception they log it and clear the flag.
 */
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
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
    public static partial class BIdea
    {
        private sealed partial class ParentLinkTask
        {
            /// <summary>
            /// Rows tagged Add are removed from the grid index and physically deleted. Every other
            /// row runs the restore command for its UUID. In both cases the row's group is recorded
            /// as touched.
            /// </summary>
            internal void RunRestoreDelete(List<long> taskUuid)
            {
                try
                {
                    // A false _TaskResult, set by the catch block after a failure, makes the call
                    // do nothing. Cancellation is checked the same way before any command is
                    // built.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> aUpdateWheres = new List<SqlWhere>();
                    // The select is limited to the UUIDs in this batch and reads only
                    // _SelectColumns, so ReaderToModel fills just those properties on each MIdea.
                    SqlWhere eUpdateItem = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, taskUuid);
                    aUpdateWheres.Add(eUpdateItem);

                    DbCommand aUpdateSelectCommand = ideaDal.GetSelectCommand(Context._DBHelper.Conn, aUpdateWheres, null, null, _SelectColumns);

                    // The restore and delete commands are built once per call and reused for every
                    // row. Only their UUID parameter is reset before each execution.
                    DbCommand aRestoreComand = ideaDal.GetRestoreCommand(Context._DBHelper.Conn, 0);

                    DbCommand aDeleteComand = ideaDal.GetDeleteCommand(Context._DBHelper.Conn, 0);

                    // The using block disposes the reader even when the loop returns early. A null
                    // reader means no row is processed and no error is raised.
                    using (DbDataReader dataReaderInner = ideaDal.ExecuteReader(aUpdateSelectCommand))
                    {
                        if (dataReaderInner != null)
                        {
                            while (dataReaderInner.Read())
                            {
                                // Rechecking inside the loop stops work between rows. Rows already
                                // changed in this batch stay changed, because no rollback is done
                                // here.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MIdea entity = new MIdea();
                                ReaderToModel(dataReaderInner, entity, _SelectColumns);

                                // The grid-index entry is deleted before the database row, so both
                                // are removed for Add-tagged rows.
                                if (entity.Tag == ETagType.Add)
                                {
                                    Context._GridAgent.Delete(EDataType.Idea, entity.UUID);
                                    ideaDal.SetParameter(aDeleteComand, JW_Idea.UUID, entity.UUID);
                                    ideaDal.ExecuteNonQuery(aDeleteComand);
                                }
                                else
                                {
                                    ideaDal.SetParameter(aRestoreComand, JW_Idea.UUID, entity.UUID);
                                    ideaDal.ExecuteNonQuery(aRestoreComand);
                                }

                                // The group UUID is used as both key and value, so the dictionary
                                // works as a set of touched groups. Several rows in one group
                                // leave a single entry.
                                _ParentDic[entity.GroupUUID] = entity.GroupUUID;
                                Context._TreeStatus.Add(EDataType.Idea, entity.GroupUUID);

                                // The counter is passed by ref and then reported against the
                                // total. For example, with 3 of 10 rows done, this reports 4 of
                                // 10.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown. The caller learns of the failure
                    // only through _TaskResult becoming false.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Shared collaborators for the delete workers: the task command for cancel checks and
        /// progress, the database helper whose connection builds every command, and the grid and
        /// tree trackers.
        /// </summary>
        private sealed class DeleteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Worker state for soft deletion. It holds the per-call result flag, the select and update
        /// column lists, the set of touched groups, and the progress counters.
        /// </summary>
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
            /// Rows tagged Add are removed from the grid index and hard-deleted. Other rows are
            /// kept: their Tag is set to Delete and the update command is run.
            /// </summary>
            internal void RunUpdateDelete(List<long> taskUuid)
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
                    List<SqlWhere> aUpdateWheres = new List<SqlWhere>();
                    SqlWhere eUpdateItem = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, taskUuid);
                    aUpdateWheres.Add(eUpdateItem);

                    DbCommand aUpdateSelectCommand = ideaDal.GetSelectCommand(Context._DBHelper.Conn, aUpdateWheres, null, null, _SelectColumns);

                    // The update command writes only the columns named in _UpdateColumns. The new
                    // Tag and time reach the database only if those columns are in the list.
                    DbCommand aUpdateComand = ideaDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);

                    DbCommand aDeleteComand = ideaDal.GetDeleteCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader dataReaderInner = ideaDal.ExecuteReader(aUpdateSelectCommand))
                    {
                        if (dataReaderInner != null)
                        {
                            while (dataReaderInner.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MIdea entity = new MIdea();
                                ReaderToModel(dataReaderInner, entity, _SelectColumns);

                                if (entity.Tag == ETagType.Add)
                                {
                                    Context._GridAgent.Delete(EDataType.Idea, entity.UUID);
                                    ideaDal.SetParameter(aDeleteComand, JW_Idea.UUID, entity.UUID);
                                    ideaDal.ExecuteNonQuery(aDeleteComand);
                                }
                                else
                                {
                                    // The timestamp is taken per row with DateTime.Now, so rows in
                                    // one batch can get slightly different times. The URL edit
                                    // uses one shared _UpdateTime instead.
                                    entity.Tag = ETagType.Delete;
                                    entity.LastUpdateTime = DateTime.Now;
                                    // The UUID parameter selects the target row. The next call
                                    // copies the entity's values for each listed column into the
                                    // command.
                                    ideaDal.SetParameter(aUpdateComand, JW_Idea.UUID, entity.UUID);
                                    ideaDal.SetParameter(aUpdateComand, entity, _UpdateColumns);
                                    ideaDal.ExecuteNonQuery(aUpdateComand);
                                }

                                _ParentDic[entity.GroupUUID] = entity.GroupUUID;
                                Context._TreeStatus.Add(EDataType.Idea, entity.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Like DeleteContext, but it also carries the key that GuidFactory uses to generate ids
        /// for the copies.
        /// </summary>
        private sealed class DeleteReAddState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Worker state for delete-and-re-add. Unlike DeleteTask, it has no set of touched groups.
        /// </summary>
        private sealed class DeleteReAddBatch
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteReAddState Context;

            /// <summary>
            /// Each selected row is copied under a freshly generated UUID into the same plan and
            /// group, and the copy is added to the grid index. The original is then hard-deleted if
            /// it is tagged Add, or else tagged Delete.
            /// </summary>
            internal void RunReAdd(List<long> taskUuid)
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
                    List<SqlWhere> aUpdateWheres = new List<SqlWhere>();
                    SqlWhere eUpdateItem = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, taskUuid);
                    aUpdateWheres.Add(eUpdateItem);

                    DbCommand aUpdateSelectCommand = ideaDal.GetSelectCommand(Context._DBHelper.Conn, aUpdateWheres, null, null, _SelectColumns);

                    DbCommand aUpdateComand = ideaDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);

                    DbCommand aDeleteComand = ideaDal.GetDeleteCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader dataReaderInner = ideaDal.ExecuteReader(aUpdateSelectCommand))
                    {
                        if (dataReaderInner != null)
                        {
                            while (dataReaderInner.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MIdea entity = new MIdea();
                                ReaderToModel(dataReaderInner, entity, _SelectColumns);

                                // A new id is generated for every row, so each copy gets its own
                                // UUID.
                                long guid = GuidFactory.GetGuid(Context.aKey);
                                // This copy command is built per row, because it embeds the source
                                // row's plan and group fields and the new id. The delete and
                                // update commands are reused across rows.
                                DbCommand aDeleteReAddCommand = ideaDal.GetCopyCommand(Context._DBHelper.Conn, entity.UUID, entity.PlanUUID, entity.PlanID, entity.GroupUUID, entity.GroupID, guid);
                                ideaDal.ExecuteNonQuery(aDeleteReAddCommand);
                                // The grid index gets the copy's id under the original's group
                                // before the original is deleted or tagged below.
                                Context._GridAgent.Add(EDataType.Idea, entity.GroupUUID, guid);

                                if (entity.Tag == ETagType.Add)
                                {
                                    Context._GridAgent.Delete(EDataType.Idea, entity.UUID);
                                    ideaDal.SetParameter(aDeleteComand, JW_Idea.UUID, entity.UUID);
                                    ideaDal.ExecuteNonQuery(aDeleteComand);
                                }
                                else
                                {
                                    entity.Tag = ETagType.Delete;
                                    entity.LastUpdateTime = DateTime.Now;
                                    ideaDal.SetParameter(aUpdateComand, JW_Idea.UUID, entity.UUID);
                                    ideaDal.SetParameter(aUpdateComand, entity, _UpdateColumns);
                                    ideaDal.ExecuteNonQuery(aUpdateComand);
                                }

                                // Only the tree status records the group here, because this worker
                                // keeps no parent dictionary.
                                Context._TreeStatus.Add(EDataType.Idea, entity.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Edit settings and trackers shared by URL-edit batches. The two predicate fields cache
        /// delegates to the methods below, so RemoveAll reuses one delegate instead of creating one
        /// per row.
        /// </summary>
        private sealed class UrlEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public URLEditModel aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> ColumnMatchFilter;
            public Predicate<LocalStatusModel> StaleMatchFilter;

            /// <summary>
            /// An entry matches when its column is one of the columns being edited.
            /// </summary>
            internal bool MatchesEditColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            /// <summary>
            /// This method applies the same column test as MatchesEditColumn.
            /// </summary>
            internal bool MatchesAddColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        /// <summary>
        /// Worker state for a URL edit. It holds one _UpdateTime that is applied to every row it
        /// changes.
        /// </summary>
        private sealed class UrlEditBatch
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DateTime _UpdateTime;
            public UrlEditContext Context;

            /// <summary>
            /// Each row is passed to URLEditFun. Rows it reports as unchanged count as progress
            /// only. Changed rows are revalidated on the edited columns, their stored status list
            /// is merged, and they are written with the shared time.
            /// </summary>
            internal void RunUrlEdit(List<long> taskUuid)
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
                    List<SqlWhere> aUpdateWheres = new List<SqlWhere>();
                    SqlWhere eUpdateItem = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, taskUuid);
                    aUpdateWheres.Add(eUpdateItem);

                    DbCommand aUpdateSelectCommand = ideaDal.GetSelectCommand(Context._DBHelper.Conn, aUpdateWheres, null, null, _SelectColumns);

                    // The column list is converted to an array here, and again for each row when
                    // parameters are set.
                    DbCommand aUpdateComand = ideaDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());

                    // This command is built once per call and is used after each update only when
                    // the configuration check below allows it.
                    DbCommand aTagComand = ideaDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader dataReaderInner = ideaDal.ExecuteReader(aUpdateSelectCommand))
                    {
                        if (dataReaderInner != null)
                        {
                            while (dataReaderInner.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }

                                MIdea entity = new MIdea();
                                ReaderToModel(dataReaderInner, entity, _SelectColumns);

                                // A false result skips the row but still advances progress. For a
                                // batch of 5 rows with 2 unchanged, progress moves by 5 and
                                // SuccessCount by 3.
                                if (!URLEditFun(entity, Context.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                // Only the edited columns are validated. Each failure becomes a
                                // status entry carrying its column name and error code.
                                List<ValidResult> aResult = ToValid(Context.aKey, entity, Context.aData.Coloums, true);
                                List<LocalStatusModel> aTempStatus = null;
                                if (aResult != null && aResult.Count > 0)
                                {
                                    aTempStatus = new List<LocalStatusModel>();
                                    foreach (var item in aResult)
                                    {
                                        LocalStatusModel atemp = new LocalStatusModel();
                                        atemp.ColumnName = item.ColumnName;
                                        atemp.ErrorCode = item.ErrorCode;
                                        aTempStatus.Add(atemp);
                                    }
                                }

                                // Merge rule: entries for the edited columns are replaced by the
                                // new failures, or dropped if there are none. Entries for other
                                // columns stay. For example, with stored entries for A and B, A
                                // edited and an A failure, the result is B followed by the new A.
                                List<LocalStatusModel> aLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(entity.LocalStatus);
                                if (aTempStatus != null && aTempStatus.Count > 0)
                                {
                                    if (aLocalStatus == null)
                                    {
                                        aLocalStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // The filter is created lazily on the first row that needs
                                        // it and then cached in the shared context.
                                        if (Context.ColumnMatchFilter == null)
                                        {
                                            Context.ColumnMatchFilter = Context.MatchesEditColumn;
                                        }
                                        aLocalStatus.RemoveAll(Context.ColumnMatchFilter);
                                    }
                                    aLocalStatus.AddRange(aTempStatus);
                                }
                                else
                                {
                                    if (aLocalStatus != null)
                                    {
                                        if (Context.StaleMatchFilter == null)
                                        {
                                            Context.StaleMatchFilter = Context.MatchesAddColumn;
                                        }
                                        aLocalStatus.RemoveAll(Context.StaleMatchFilter);
                                    }
                                }
                                // A missing or empty list is stored as an empty string rather than
                                // as serialized JSON.
                                if (aLocalStatus == null || aLocalStatus.Count == 0)
                                {
                                    entity.LocalStatus = "";
                                }
                                else
                                {
                                    entity.LocalStatus = JsonHelper.SerializeObject(aLocalStatus);
                                }
                                if (entity.Tag == ETagType.Default)
                                {
                                    entity.Tag = ETagType.Default;
                                }

                                // Every row changed in this batch gets the same timestamp.
                                entity.LastUpdateTime = _UpdateTime;

                                ideaDal.SetParameter(aUpdateComand, JW_Idea.UUID, entity.UUID);
                                ideaDal.SetParameter(aUpdateComand, entity, _UpdateColumns.ToArray());
                                ideaDal.ExecuteNonQuery(aUpdateComand);
                                // The tag command runs only when EditorConfig.IgnoreTagCheck is 0,
                                // and always after the row's own update.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    ideaDal.SetParameter(aTagComand, JW_Idea.UUID, entity.UUID);
                                    ideaDal.ExecuteNonQuery(aTagComand);
                                }

                                Context._TreeStatus.Add(EDataType.Idea, entity.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                // SuccessCount counts only rows that URLEditFun changed and that
                                // were written.
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // After a failure, the remaining rows of this batch and any later call on this
                    // object are skipped through the cleared flag.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Word-replace settings and trackers, mirroring UrlEditContext, with a grid index added.
        /// The predicate fields hold cached delegates to the matching methods below.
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
            public Predicate<LocalStatusModel> ColumnMatchFilter;
            public Predicate<LocalStatusModel> StaleMatchFilter;

            /// <summary>
            /// Matches status entries whose column is among the columns being edited.
            /// </summary>
            internal bool MatchesWordColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            /// <summary>
            /// This method applies the same column test as MatchesWordColumn.
            /// </summary>
            internal bool MatchesWordAddColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        private sealed partial class WordReplaceBatch
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            /// <summary>
            /// This holds a compiled pattern that travels with the batch's other settings.
            /// </summary>
            public Regex _Regex;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            /// <summary>
            /// Touched group UUIDs, stored as both key and value, as in the delete workers.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordReplaceContext Context;
        }
    }
}
