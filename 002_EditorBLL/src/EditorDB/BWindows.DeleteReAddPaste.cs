/*
 * Deletes, restores, deletes-and-re-adds and cut-pastes window rows of the JW_Windows table,
 * working either on a list of selected UUIDs or on every window under one group. The batch entry
 * points Delete, DeleteReAdd and PasteIntoGroups (reached through Paste) each open their own
 * DBHelper transaction. They split the UUIDs into chunks that run in parallel through the Local*
 * helpers on one shared connection, then commit the database before committing the grid index and
 * tree status factories. The Parent* methods instead use a connection and factories supplied by
 * the caller. They select windows by GroupUUID and return false on error instead of rolling back.
 * Apart from DeleteReAdd, each method gathers the touched group UUIDs in a dictionary used as a
 * set and calls RepeatValid for them after the changes, unless EditorConfig.IgnoreRepeatCheck is
 * nonzero.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// JW_Windows 表实体 
    /// </summary>
    public partial class BWindows
    {
        /// <summary>
        /// Restores every window under one parent group within the caller's connection and
        /// transaction. Rows tagged new (Add) are deleted outright and dropped from the grid index
        /// instead of restored. Returns false on cancel or on error; the caller owns commit and
        /// rollback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey
            , GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, Int64 aUUID)
        {
            // Any exception is logged and turned into a false return; nothing is rolled back here,
            // because the connection and its transaction belong to the caller.
            try
            {
                // A cancel seen before any work returns false with nothing written.
                if (aComm.IsCancel) { return false; }

                
                // ReaderToModel fills the model from only these three columns (UUID, GroupUUID and
                // Title1) for each row in the loop below.
                SqlColumn[] _SelectColumns = 
                {
                    new SqlColumn(){ ColumnName = "UUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = "GroupUUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = JW_Windows.Title1,TableName = JW_Windows.TableName}
                };

                // Used as a set of parent group UUIDs, with key equal to value, so a group shared
                // by many rows is validated only once. Because every row here matches aUUID, it
                // ends with at most one key.
                ConcurrentDictionary<Int64, Int64> ParentDic     = new ConcurrentDictionary<Int64, Int64>();

                List<SqlWhere> Wheres = new List<SqlWhere>();
                // The where list holds this single condition, selecting the windows whose
                // GroupUUID equals aUUID.
                SqlWhere       Where = windowsDal.GetWhereEqual(
                    ESqlConnectionSign.And, "GroupUUID", aUUID);
                Wheres.Add(Where);

                DbCommand SelectCmd = windowsDal.GetSelectCommand(aConn, Wheres, null, null, _SelectColumns);
                // The restore and delete commands are built once with UUID 0 and reused for every
                // row by resetting the UUID parameter before each execution.
                DbCommand Cmd = windowsDal.GetRestoreCommand(aConn, 0);
                DbCommand DeleteCmd = windowsDal.GetDeleteCommand(aConn, 0);
                // The using block disposes the reader on every exit, including the cancel return
                // inside the loop.
                using (DbDataReader Reader = windowsDal.ExecuteReader(SelectCmd))
                {
                    // A null reader counts as no rows: the loop is skipped, no validation runs and
                    // the method returns true.
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            // Cancel is checked per row, so rows handled before the cancel stay
                            // written on the caller's transaction, and the caller decides whether
                            // to roll them back.
                            if (aComm.IsCancel) { return false; }

                            var Model = new MWindows();
                            ReaderToModel(Reader, Model, _SelectColumns);
                            // The branch follows whatever Tag ReaderToModel left on the model. An
                            // Add tag takes the physical delete, and any other tag runs the
                            // restore command.
                            if (Model.Tag == ETagType.Add)
                            {
                                // The grid index entry is dropped before the row is deleted. That
                                // index change is only committed later, by whoever owns
                                // aGridAgent.
                                aGridAgent.Delete(EDataType.Windows, Model.UUID);
                                windowsDal.SetParameter(DeleteCmd, "UUID", Model.UUID);
                                windowsDal.ExecuteNonQuery(DeleteCmd);
                            }
                            else
                            {
                                windowsDal.SetParameter(Cmd, "UUID", Model.UUID);
                                windowsDal.ExecuteNonQuery(Cmd);
                            }
                            // Both the set and the tree status record the row's group, which here
                            // is always aUUID.
                            ParentDic[Model.GroupUUID] = Model.GroupUUID;
                            aTreeStatus.Add(EDataType.Windows, Model.GroupUUID);
                        }
                    }
                }

                // Validation runs only when IgnoreRepeatCheck is 0 and at least one row was read.
                // It runs once after all rows are handled, not per row.
                if (EditorConfig.IgnoreRepeatCheck == 0 && ParentDic.Count > 0)
                {
                    RepeatValid(aConn, ParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// Deletes the windows in aSelectUuids inside a transaction it opens itself, handing chunks
        /// to LocalDelete in parallel. It returns true only when no chunk failed and no cancel was
        /// seen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<Int64> aSelectUuids)
        {
            // The helper and both factories are created before the try so that catch and finally
            // can reach them. ReleaseWriter in finally runs on every exit, including the early
            // cancel return.
            DBHelper DBHelper = new DBHelper(aKey);
            DBHelper.BeginTransaction();
            GridIndexFactory GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }

                // The select columns and update columns are built once and shared by every chunk.
                SqlColumn[] _SelectColumns = 
                {
                    new SqlColumn(){ ColumnName = "UUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = "GroupUUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = JW_Windows.Title1,TableName = JW_Windows.TableName}
                };

                string[] _UpdateColumns = 
                {
                    JW_Windows.Title1,
                    JW_Windows.Tag
                };

                Int32 _TaskTotalCount = 0;
                Int32 _TaskCurrentCount = 0;
                Boolean _TaskResult = true;
                // Passed to every chunk's LocalDelete call so that the groups recorded by all
                // chunks are validated together after the loop. ConcurrentDictionary allows chunks
                // to write to it at the same time.
                ConcurrentDictionary<Int64, Int64> _ParentDic
                    = new ConcurrentDictionary<Int64, Int64>();
                // Progress counts UUIDs, not chunks: with 10 selected UUIDs, a finished chunk of 4
                // reports 4 of 10.
                _TaskTotalCount = aSelectUuids.Count;
                _TaskCurrentCount = 0;
                _TaskResult = true;
                // EditorConfig.TaskCount controls the chunking, and each resulting list is handled
                // by one parallel call.
                List<List<Int64>> PerUuidsLists = TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount);
                Parallel.ForEach(PerUuidsLists, delegate(List<Int64> aPerUuids)
                {
                    // Once any chunk has failed or a cancel is seen, chunks that have not started
                    // yet return without doing any work.
                    if ((!_TaskResult) || aComm.IsCancel) { return; }

                    // All chunks run on the single DBHelper connection and its one transaction.
                    Boolean TaskResult = LocalDelete(aComm, DBHelper.Conn, aKey, _SelectColumns, _UpdateColumns, _ParentDic, GridAgent, TreeStatus, aPerUuids);

                    if (aComm.IsCancel || !TaskResult)
                    {
                        // Clearing the shared flag makes the method roll back after the loop.
                        _TaskResult = false;
                        return;
                    }
                    // After a chunk succeeds, its size is added to the running count, which is
                    // then reported together with the total.
                    _TaskCurrentCount += aPerUuids.Count;
                    Int32 Per = (Int32)((_TaskCurrentCount * 1.0 / _TaskTotalCount) * 100);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                // Duplicate validation runs before the cancel and failure test, on the still
                // uncommitted transaction.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Any cancel, even one raised after every chunk has finished, rolls back the whole
                // batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    DBHelper.Rollback();
                    return false;
                }

                // The database commits first and the factories after it. If Commit throws, the
                // catch rolls back and the grid index and tree status changes are never committed.
                DBHelper.Commit();

                GridAgent.Commit();
                TreeStatus.Commit();

                return true;
            }
            catch (Exception exception)
            {
                // Any exception, whether from a chunk, from RepeatValid or from a commit, ends in
                // a rollback and a false return.
                DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
            finally
            {
                DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Marks every window under one parent as removed: new (Add) rows are deleted, all others get
        /// Tag set to Delete and a fresh update time. Runs inside the caller's transaction and
        /// returns false on cancel or error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Boolean ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey
            , GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, Int64 aUUID)
        {
            // Errors are logged and returned as false without a rollback, because the transaction
            // is the caller's.
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = 
                {
                    new SqlColumn(){ ColumnName = "UUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = "GroupUUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = JW_Windows.Title1,TableName = JW_Windows.TableName}
                };

                // SetParameter fills the update command with only these two columns, taken from
                // the model.
                string[] _UpdateColumns = 
                {
                    JW_Windows.Title1,
                    JW_Windows.Tag
                };

                ConcurrentDictionary<Int64, Int64> ParentDic     = new ConcurrentDictionary<Int64, Int64>();

                List<SqlWhere> Wheres = new List<SqlWhere>();
                SqlWhere       Where = windowsDal.GetWhereEqual(
                    ESqlConnectionSign.And, "GroupUUID", aUUID);
                Wheres.Add(Where);

                DbCommand SelectCmd = windowsDal.GetSelectCommand(aConn, Wheres, null, null, _SelectColumns);
                // The update and delete commands are built once with UUID 0 and retargeted per row
                // through the UUID parameter.
                DbCommand UpdateCmd = windowsDal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand DeleteCmd = windowsDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader Reader = windowsDal.ExecuteReader(SelectCmd))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            // A cancel in the middle of the loop returns false and leaves rows
                            // already handled changed on the caller's transaction.
                            if (aComm.IsCancel) { return false; }

                            var Model = new MWindows();
                            ReaderToModel(Reader, Model, _SelectColumns);

                            // New (Add) rows are removed physically and from the grid index, so they
                            // cannot be restored later the way marked rows can.
                            if (Model.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Windows, Model.UUID);
                                windowsDal.SetParameter(DeleteCmd, "UUID", Model.UUID);
                                windowsDal.ExecuteNonQuery(DeleteCmd);
                            }
                            else
                            {
                                // Other rows stay in the table, with Tag set to Delete and the
                                // model's update time refreshed, instead of being removed.
                                Model.Tag = ETagType.Delete;
                                Model.LastUpdateTime = System.DateTime.Now;
                                windowsDal.SetParameter(UpdateCmd, "UUID", Model.UUID);
                                // The UUID parameter picks the row, and the second call copies the
                                // model's Title1 and Tag into the command's parameters.
                                windowsDal.SetParameter(UpdateCmd, Model, _UpdateColumns);
                                windowsDal.ExecuteNonQuery(UpdateCmd);
                            }
                            // Every row comes from group aUUID, so the set ends with at most that
                            // one key.
                            ParentDic[Model.GroupUUID] = Model.GroupUUID;
                            aTreeStatus.Add(EDataType.Windows, Model.GroupUUID);
                        }
                    }
                }

                // The affected group is validated unless IgnoreRepeatCheck is nonzero or no rows
                // were read.
                if (EditorConfig.IgnoreRepeatCheck == 0 && ParentDic.Count > 0)
                {
                    RepeatValid(aConn, ParentDic.Keys.ToList());
                }

                if (EditorConfig.IgnoreRepeatCheck == 0 && ParentDic.Count > 0)
                {
                    RepeatValid(aConn, ParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        #region DeleteReAdd
        /// <summary>
        /// Batch delete-and-re-add for the selected UUIDs. It opens its own transaction, runs
        /// LocalDeleteReAdd on parallel chunks, then commits the database, the grid index and the
        /// tree status, in that order. Unlike Delete, it collects no parent groups and runs no
        /// duplicate validation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<Int64> aSelectUuids)
        {
            // These are created before the try so that the rollback in catch and ReleaseWriter in
            // finally can use them on every exit.
            DBHelper DBHelper = new DBHelper(aKey);
            DBHelper.BeginTransaction();
            GridIndexFactory GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = 
                {
                    new SqlColumn(){ ColumnName = "UUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = "GroupUUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = JW_Windows.Title1,TableName = JW_Windows.TableName}
                };

                string[] _UpdateColumns = 
                {
                    JW_Windows.Title1,
                    JW_Windows.Tag
                };

                Int32 _TaskTotalCount = 0;
                Int32 _TaskCurrentCount = 0;
                Boolean _TaskResult = true;

                // The total equals the number of selected UUIDs, and each finished chunk adds its
                // size to the progress.
                _TaskTotalCount = aSelectUuids.Count;
                _TaskCurrentCount = 0;
                _TaskResult = true;
                List<List<Int64>> PerUuidsLists = TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount);
                Parallel.ForEach(PerUuidsLists, delegate(List<Int64> aPerUuids)
                {
                    // Chunks that start after a failure or a cancel skip their work.
                    if ((!_TaskResult) || aComm.IsCancel) { return; }

                    // Every chunk shares the one connection and both factories.
                    Boolean TaskResult = LocalDeleteReAdd(aComm, DBHelper.Conn, aKey, _SelectColumns, _UpdateColumns, GridAgent, TreeStatus, aPerUuids);

                    if (aComm.IsCancel || !TaskResult)
                    {
                        _TaskResult = false;
                        return;
                    }
                    _TaskCurrentCount += aPerUuids.Count;
                    Int32 Per = (Int32)((_TaskCurrentCount * 1.0 / _TaskTotalCount) * 100);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });
                // A cancel or any failed chunk discards the whole batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    DBHelper.Rollback();
                    return false;
                }

                DBHelper.Commit();

                // The factories commit only after the database commit has returned.
                GridAgent.Commit();
                TreeStatus.Commit();


                return true;
            }
            catch (Exception exception)
            {
                DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
            finally
            {
                DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Moves every window of aOldGroupUUID into aNewGroupUUID under plan aNewPlanUUID. Each row
        /// is copied under a fresh UUID, and then the original is deleted or marked Delete the same
        /// way ParentDelete does it. It runs on the caller's connection and transaction and returns
        /// false on cancel or error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey
            , GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus
            , Int64 aOldGroupUUID, Int64 aNewPlanUUID, Int64 aNewGroupUUID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }


                SqlColumn[] _SelectColumns = 
                {
                    new SqlColumn(){ ColumnName = "UUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = "GroupUUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = JW_Windows.Title1,TableName = JW_Windows.TableName}
                };

                string[] _UpdateColumns = 
                {
                    JW_Windows.Title1,
                    JW_Windows.Tag
                };

                ConcurrentDictionary<Int64, Int64> ParentDic     = new ConcurrentDictionary<Int64, Int64>();

                List<SqlWhere> Wheres = new List<SqlWhere>();
                // Only the old group is read; windows already in the target group are left alone.
                SqlWhere       Where = windowsDal.GetWhereEqual(
                    ESqlConnectionSign.And, "GroupUUID", aOldGroupUUID);
                Wheres.Add(Where);

                DbCommand SelectCmd = windowsDal.GetSelectCommand(aConn, Wheres, null, null, _SelectColumns);
                DbCommand UpdateCmd = windowsDal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand DeleteCmd = windowsDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader Reader = windowsDal.ExecuteReader(SelectCmd))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            if (aComm.IsCancel) { return false; }

                            var Model = new MWindows();
                            ReaderToModel(Reader, Model, _SelectColumns);
                            //新的uuid
                            Int64 NewUUId = GuidFactory.GetGuid(aKey);

                            // The copy is keyed by the freshly generated UUID and built as a new
                            // command for each row. It runs while the source row is still in
                            // place, because the branch below then deletes or marks that source.
                            DbCommand DeleteReAddCmd = windowsDal.GetCopyCommand(aConn, Model.UUID
                                , CopyValues(aNewPlanUUID, 0, aNewGroupUUID, 0, NewUUId));
                            windowsDal.ExecuteNonQuery(DeleteReAddCmd);
                            // The copy is registered in the grid index under the new group and its
                            // new UUID, including when its source is an Add row that is removed
                            // just after.
                            aGridAgent.Add(EDataType.Windows, aNewGroupUUID, NewUUId);

                            // Add rows are removed physically and from the grid index, while other
                            // rows get Tag set to Delete and a fresh update time.
                            if (Model.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Windows, Model.UUID);
                                windowsDal.SetParameter(DeleteCmd, "UUID", Model.UUID);
                                windowsDal.ExecuteNonQuery(DeleteCmd);
                            }
                            else
                            {
                                Model.Tag = ETagType.Delete;
                                Model.LastUpdateTime = System.DateTime.Now;
                                windowsDal.SetParameter(UpdateCmd, "UUID", Model.UUID);
                                windowsDal.SetParameter(UpdateCmd, Model, _UpdateColumns);
                                windowsDal.ExecuteNonQuery(UpdateCmd);
                            }
                            // The old group is recorded, so tree status and validation cover the
                            // group the windows left. aNewGroupUUID is not added here.
                            ParentDic[Model.GroupUUID] = Model.GroupUUID;
                            aTreeStatus.Add(EDataType.Windows, Model.GroupUUID);
                        }
                    }
                }

                // Validation runs for the old group only, and only when IgnoreRepeatCheck is 0 and
                // rows were read.
                if (EditorConfig.IgnoreRepeatCheck == 0 && ParentDic.Count > 0)
                {
                    RepeatValid(aConn, ParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        } 

        #endregion

        #region Edit
          
        /// <summary>
        /// Entry point for pasting windows into the target groups, routed by aData.EditType.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Boolean Paste(TaskCommand aComm, DBKey aKey
            , List<Int64> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                // Copy goes to CopyPaste and Cut goes to PasteIntoGroups. Any other edit type
                // returns true without touching data.
                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy:
                        return CopyPaste(aComm, aKey, aNewGroupUUIDList, aData);
                    case CopyCutPasteType.Cut:
                        return PasteIntoGroups(aComm,  aKey, aNewGroupUUIDList, aData);
                    default:
                        return true;
                }
            }
            catch (Exception exception)
            {
                // Exceptions that reach here from either branch are logged and reported as false.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// Handles the Cut branch of Paste. For each target group in turn, LocalPaste runs on
        /// parallel chunks of aData.Indexs inside one shared transaction. Validation, commit or
        /// rollback and the factory commits then happen once, for all groups together.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Boolean PasteIntoGroups(TaskCommand aComm, DBKey aKey
            , List<Int64> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            DBHelper DBHelper = new DBHelper(aKey);
            DBHelper.BeginTransaction();
            GridIndexFactory GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = 
                {
                    new SqlColumn(){ ColumnName = "UUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = "GroupUUID",TableName = JW_Windows.TableName},
                    new SqlColumn(){ ColumnName = JW_Windows.Title1,TableName = JW_Windows.TableName}
                };

                string[] _UpdateColumns = 
                {
                    JW_Windows.Title1,
                    JW_Windows.Tag
                };


                Int32 _TaskTotalCount = 0;
                Int32 _TaskCurrentCount = 0;
                Boolean _TaskResult = true;

                ConcurrentDictionary<Int64, Int64> _ParentDic
                    = new ConcurrentDictionary<Int64, Int64>();

                // Progress covers every pairing of index and target group: 5 indexes pasted into 3
                // groups give a total of 15, and each finished chunk adds its size.
                _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                _TaskCurrentCount = 0;
                _TaskResult = true;

                // Target groups are handled one after another; only the chunks within a single
                // group run in parallel.
                foreach (var NewGroupUUID in aNewGroupUUIDList)
                {
                    // A failure or cancel in an earlier group stops all remaining groups.
                    if ((!_TaskResult) || aComm.IsCancel) { break; }

                    // The target group is loaded once per group, and the same object is handed to
                    // every chunk for that group.
                    var ParentGroup = BGroup.GetByIndex(DBHelper.Conn, NewGroupUUID);

                    // The same index list is split again for each target group, so every group
                    // receives all indexed windows.
                    List<List<Int64>> PerUuidsLists = TaskSplitHelper<Int64>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount);
                    Parallel.ForEach(PerUuidsLists, delegate(List<Int64> aPerUuids)
                    {
                        if ((!_TaskResult) || aComm.IsCancel) { return; }

                        // _ParentDic is shared across all groups and chunks, so RepeatValid later
                        // sees every group recorded during the paste.
                        Boolean TaskResult = LocalPaste(aComm, DBHelper.Conn, aKey
                            , _SelectColumns, _UpdateColumns, _ParentDic, GridAgent, TreeStatus, ParentGroup, aPerUuids);

                        if (aComm.IsCancel || !TaskResult)
                        {
                            _TaskResult = false;
                            return;
                        }
                        _TaskCurrentCount += aPerUuids.Count;
                        Int32 Per = (Int32)((_TaskCurrentCount * 1.0 / _TaskTotalCount) * 100);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                    });
                }

                // Validation runs once after all groups have finished, before the cancel and
                // failure test, on the uncommitted transaction.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // A cancel or a failed chunk in any group rolls back the paste for every group.
                if (aComm.IsCancel || !_TaskResult)
                {
                    DBHelper.Rollback();
                    return false;
                }

                DBHelper.Commit();

                // The factories commit only after the database commit has returned.
                GridAgent.Commit();
                TreeStatus.Commit();

                return true;
            }
            catch (Exception exception)
            {
                // Any exception, from a chunk, from loading a group or from validation, ends in a
                // rollback and a false return.
                DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
            finally
            {
                DBHelper.ReleaseWriter();
            }
        }


        #endregion
    }
}
