/*
 * Applies batch edits to sublink rows (pause changes, adds under parent groups, restore, delete,
 * and delete-and-re-add) inside one database transaction that is either committed or rolled back
 * as a whole. The batch methods open a DBHelper transaction and split the selected UUIDs into
 * chunks. Parallel.ForEach handles the chunks on the one shared connection, and each row's UUID,
 * Tag and GroupUUID are read back before the code chooses an update, a copy or a physical delete.
 * Grid and tree records go into a GridIndexFactory and a TreeEditStatusFactory, and these are
 * committed only after the database commit returns. ParentRestore and ParentDelete do the same
 * per-row work for one group, on a connection and factories supplied by the caller, which owns the
 * transaction and the commits. A Tag of ETagType.Add marks a row as new, and in Restore, Delete
 * and DeleteReAdd it decides between removing the row and updating it.
 */
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    public partial class BSublink
    {
        /// <summary>
        /// Sets Pause on each selected sublink and stamps one shared update time. It returns true
        /// only when no chunk was cancelled and the transaction committed. Rows are read back by
        /// UUID first, so selected UUIDs with no row are skipped without error. The GroupUUID read
        /// from each row is written back unchanged by the update and is also what the tree status
        /// records.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            // The transaction begins before any command is built, and every command below is
            // created on _DBHelper.Conn, the connection the transaction was begun on.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // Cancelling before any work returns false without reaching Rollback; the finally
                // block still calls ReleaseWriter.
                if (aComm.IsCancel) { return false; }

                // Only UUID, Tag and GroupUUID are read, so ReaderToModel fills just these columns
                // into each MSublink.
                SqlColumn[] _SelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Sublink.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.Tag, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.GroupUUID, TableName = JW_Sublink.TableName },
                };

                // These names choose which model properties SetParameter binds into the update;
                // the UUID key is bound on its own before them.
                string[] _UpdateColumns = new string[] { JW_Sublink.Pause, JW_Sublink.GroupUUID, JW_Sublink.LastUpdateTime };
                // Taken once, so every row changed by this call gets the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;

                // Progress counts selected UUIDs; for example, 250 selected gives a total of 250
                // and one report per row actually found.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // Shared by all parallel chunks. A chunk that sees a cancel sets it false, chunks
                // starting after that return at once, and the method then rolls back.
                bool _TaskResult = true;
                // Each chunk from TaskSplitHelper runs in its own iteration with its own commands.
                // All iterations share _DBHelper.Conn, _TaskCurrentCount, _TaskResult and
                // _TreeStatus.
                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aUUIDs =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }
                    // The update is built once per chunk and reused for every row in it, with its
                    // parameters rebound per row.
                    DbCommand _Update = sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    // One condition on UUID covering the whole chunk, so the chunk's rows come
                    // back in a single read.
                    SqlWhere _InWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);
                    DbCommand _SelectCommand = sublinkDal.GetSelectCommand(_DBHelper.Conn, _SelectWheres, null, null, _SelectColumns);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        // A null reader counts as no rows: the chunk changes nothing and leaves
                        // _TaskResult as it was.
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Rows already updated stay in place for now; because the flag is
                                // now false, the check after the loop rolls them back.
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _SelectColumns);
                                _DbModel.Pause = aData;
                                _DbModel.LastUpdateTime = _UpdateTime;
                                {
                                    // CountIncrement takes the shared counter by reference, and
                                    // the value it returns is reported against _TaskTotalCount.
                                    aComm.ReportValue(MyTools.CountIncrement(ref _TaskCurrentCount), _TaskTotalCount);
                                    sublinkDal.SetParameter(_Update, JW_Sublink.UUID, _DbModel.UUID);
                                    sublinkDal.SetParameter(_Update, _DbModel, _UpdateColumns);
                                    sublinkDal.ExecuteNonQuery(_Update);
                                    _TreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                                }
                            }
                        }
                    }
                });

                // Checked again after all chunks, since a cancel may arrive after the last row or
                // may have stopped a chunk mid-read.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commits first. If that throws, the catch rolls back and _TreeStatus
                // is never committed.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _E)
            {
                // An exception from any chunk arrives here wrapped in an AggregateException from
                // Parallel.ForEach; it is logged and the whole batch is rolled back.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early cancel return and the catch path.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Inserts a copy of every item of aDatas under every parent group found among aParents,
        /// all in one transaction. Example: two found groups and three items give six new rows,
        /// each carrying the plan and group fields of its own group. Each new row gets a grid entry
        /// and its group a tree mark, and both factories commit only after the database does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, List<MSublink> aDatas)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Collects grid entries for the inserted rows; they are committed only after the
            // database transaction.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }

                // The group's UUID, ID, PlanUUID and PlanID are mapped into an MSublink, and the
                // code below reads them back from its UUID, ID, PlanUUID and PlanID properties.
                SqlColumn[] _ParentSelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName },
                     new SqlColumn() { ColumnName = JW_Group.ID, TableName = JW_Group.TableName },
                     new SqlColumn() { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName },
                     new SqlColumn() { ColumnName = JW_Group.PlanID, TableName = JW_Group.TableName },
                };
                // Total is parents times items; for example, 4 parents and 5 items give a total of
                // 20.
                int _TaskTotalCount = aParents.Count * aDatas.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), aUUIDs =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }
                    MSublink _LocalData;
                    // One insert command per chunk, reused for every row by rebinding all its
                    // parameters from the model.
                    DbCommand _InsertCommand = sublinkDal.GetInsertCommand(_DBHelper.Conn);

                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    // Matches group rows whose UUID is in this chunk, so a parent UUID with no
                    // group row produces no inserts.
                    SqlWhere _InWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);

                    // The parent groups are read on the same connection as the inserts.
                    DbCommand _SelectCommand = Factory.DalFactory.EditorDB.Group.GetSelectCommand(_DBHelper.Conn, _SelectWheres, null, null, _ParentSelectColumns);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _ParentSelectColumns);

                                foreach (var item in aDatas)
                                {
                                    // Each item starts from a fresh copy of the given sublink. This
                                    // keeps values set for one parent from carrying over into the
                                    // next.
                                    _LocalData = JsonHelper.Deserialize<MSublink>(JsonHelper.SerializeObject(item));
                                    // SetAddDefault runs before the assignments below, so the
                                    // plan, group, Pause and Tag values set next replace anything
                                    // it sets for those fields.
                                    SetAddDefault(aKey, _LocalData);
                                    _LocalData.PlanUUID = _DbModel.PlanUUID;
                                    _LocalData.PlanID = _DbModel.PlanID;
                                    _LocalData.GroupUUID = _DbModel.UUID;
                                    _LocalData.GroupID = _DbModel.ID;
                                    // New sublinks are inserted enabled and tagged new. Restore,
                                    // Delete and DeleteReAdd treat a new row as never saved and
                                    // remove it physically.
                                    _LocalData.Pause = EPause.enable;
                                    _LocalData.Tag = ETagType.Add;
                                    // UpdateRepeat and UpdateBak run after all fields are
                                    // assigned, so they work on the final group, plan and tag
                                    // values.
                                    UpdateRepeat(_LocalData);
                                    UpdateBak(_LocalData);
                                    {
                                        aComm.ReportValue(MyTools.CountIncrement(ref _TaskCurrentCount), _TaskTotalCount);
                                        sublinkDal.SetParameter(_InsertCommand, _LocalData);
                                        sublinkDal.ExecuteNonQuery(_InsertCommand);
                                        // The grid and tree records are added only after the
                                        // insert call returns, so an insert that throws leaves no
                                        // record for its row.
                                        _GridAgent.Add(EDataType.Sublink, _LocalData.GroupUUID, _LocalData.UUID);
                                        _TreeStatus.Add(EDataType.Sublink, _LocalData.GroupUUID);
                                    }
                                }
                            }
                        }
                    }
                });

                // Any cancel, before or during the chunks, rolls back every insert in the batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Database first, then grid, then tree; if the database commit throws, both
                // factory commits are skipped through the catch.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _E)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Undoes pending edits on the selected sublinks. Rows tagged new are deleted along with
        /// their grid entry, and other rows go through the DAL restore command. The groups touched
        /// are then checked with RepeatValid, unless EditorConfig.IgnoreRepeatCheck is non-zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Sublink.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.Tag, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.GroupUUID, TableName = JW_Sublink.TableName },
                };

                // Used as a set of group UUIDs, with key and value equal, so five sublinks spread
                // over two groups leave two entries. The concurrent type lets parallel chunks
                // write to it at the same time.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aUUIDs =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    SqlWhere _InWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);
                    DbCommand _SelectCommand = sublinkDal.GetSelectCommand(_DBHelper.Conn, _SelectWheres, null, null, _SelectColumns);
                    // The restore and delete commands are built per chunk and rebound per row; the
                    // row's Tag picks which one runs.
                    DbCommand _UpdateCommand = sublinkDal.GetRestoreCommand(_DBHelper.Conn, 0);
                    DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(_DBHelper.Conn, 0);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _SelectColumns);

                                // A new row is deleted outright, and its grid entry is dropped
                                // first so the grid never points at a removed row.
                                if (_DbModel.Tag == ETagType.Add)
                                {
                                    _GridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                    sublinkDal.SetParameter(_DeleteCommand, JW_Sublink.UUID, _DbModel.UUID);
                                    sublinkDal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    sublinkDal.SetParameter(_UpdateCommand, JW_Sublink.UUID, _DbModel.UUID);
                                    sublinkDal.ExecuteNonQuery(_UpdateCommand);
                                }
                                // Recorded in both branches, so a group whose selected sublinks
                                // were all physically deleted is still checked and marked.
                                _ParentDic[_DbModel.GroupUUID] = _DbModel.GroupUUID;
                                _TreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                            }
                        }
                    }
                });

                // Runs on the transaction's connection after every chunk has finished, and is
                // skipped when no row was found. An exception from it reaches the catch, which
                // rolls back.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Cancel is checked after RepeatValid, so a cancelled batch still runs the check
                // before it is rolled back.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _E)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Restores every sublink of the single group aUUID, using the caller's connection, grid
        /// and tree factories. It never begins, commits or rolls back a transaction; the caller
        /// does that. It returns false on a cancel or on a logged exception, and rows already
        /// changed then stay as they are until the caller acts. Rows are handled one at a time,
        /// with no Parallel.ForEach and no progress reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Sublink.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.Tag, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.GroupUUID, TableName = JW_Sublink.TableName },
                };

                // Every row selected here has GroupUUID equal to aUUID, so this dictionary ends
                // with at most one key, aUUID itself, and stays empty when the group has no
                // sublinks.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                // Equality on GroupUUID selects every sublink of the group, whatever its Tag.
                SqlWhere _InWhere = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.GroupUUID, aUUID);
                _SelectWheres.Add(_InWhere);
                DbCommand _SelectCommand = sublinkDal.GetSelectCommand(aConn, _SelectWheres, null, null, _SelectColumns);
                DbCommand _UpdateCommand = sublinkDal.GetRestoreCommand(aConn, 0);
                DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            // Returning here leaves the using block, so the reader is disposed
                            // before the caller sees false.
                            if (aComm.IsCancel) { return false; }
                            MSublink _DbModel = new MSublink();
                            ReaderToModel(_Reader, _DbModel, _SelectColumns);

                            if (_DbModel.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                sublinkDal.SetParameter(_DeleteCommand, JW_Sublink.UUID, _DbModel.UUID);
                                sublinkDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                sublinkDal.SetParameter(_UpdateCommand, JW_Sublink.UUID, _DbModel.UUID);
                                sublinkDal.ExecuteNonQuery(_UpdateCommand);
                            }
                            _ParentDic[_DbModel.GroupUUID] = _DbModel.GroupUUID;
                            aTreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                        }
                    }
                }
                
                // Runs on aConn, so it sees the caller's uncommitted changes; it is skipped when
                // the group had no sublinks.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception _E)
            {
                // Logged but not rethrown; the caller learns of the failure only from the false
                // result and decides whether to roll back.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                return false;
            }
        }

        /// <summary>
        /// Deletes the selected sublinks. Rows tagged new are removed from both the table and the
        /// grid; other rows are kept and tagged ETagType.Delete with a fresh LastUpdateTime.
        /// Touched groups are then checked by RepeatValid unless that check is turned off. Each
        /// kept row takes its own DateTime.Now, unlike the single shared time in EditPause.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Sublink.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.Tag, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.GroupUUID, TableName = JW_Sublink.TableName },
                };

                // Only Tag and LastUpdateTime are bound from the model, and the key is bound
                // separately to the UUID parameter.
                string[] _UpdateColumns = new string[] { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aUUIDs =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    SqlWhere _InWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);
                    DbCommand _SelectCommand = sublinkDal.GetSelectCommand(_DBHelper.Conn, _SelectWheres, null, null, _SelectColumns);
                    // Built per chunk; the update and delete commands are reused for every row and
                    // rebound each time.
                    DbCommand _UpdateCommand = sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(_DBHelper.Conn, 0);

                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _SelectColumns);

                                // New rows leave both the table and the grid. Other rows stay in
                                // the grid, because their deletion is shown as a tag change.
                                if (_DbModel.Tag == ETagType.Add)
                                {
                                    _GridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                    sublinkDal.SetParameter(_DeleteCommand, JW_Sublink.UUID, _DbModel.UUID);
                                    sublinkDal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    // The model holds only UUID, Tag and GroupUUID from the read,
                                    // plus the two values set here, which are the ones
                                    // _UpdateColumns names.
                                    _DbModel.Tag = ETagType.Delete;
                                    _DbModel.LastUpdateTime = DateTime.Now;
                                    sublinkDal.SetParameter(_UpdateCommand, JW_Sublink.UUID, _DbModel.UUID);
                                    sublinkDal.SetParameter(_UpdateCommand, _DbModel, _UpdateColumns);
                                    sublinkDal.ExecuteNonQuery(_UpdateCommand);
                                }
                                // Both branches record the group, so physically removed rows still
                                // lead to a repeat check and a tree mark for their group.
                                _ParentDic[_DbModel.GroupUUID] = _DbModel.GroupUUID;
                                _TreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                            }
                        }
                    }
                });

                // Runs before the cancel check, inside the transaction; if it throws, the catch
                // rolls back every delete in the batch.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _E)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Tags or removes every sublink of the one group aUUID, treating each row the way Delete
        /// does, on the caller's connection and factories. Being internal, it is callable only from
        /// within this assembly. Nothing is committed or rolled back here, and a false result after
        /// a cancel or exception leaves that decision to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Sublink.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.Tag, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.GroupUUID, TableName = JW_Sublink.TableName },
                };

                string[] _UpdateColumns = new string[] { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                // Selecting by group reaches every sublink in it, including rows already tagged
                // deleted, which are tagged again with a new time.
                SqlWhere _InWhere = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.GroupUUID, aUUID);
                _SelectWheres.Add(_InWhere);
                DbCommand _SelectCommand = sublinkDal.GetSelectCommand(aConn, _SelectWheres, null, null, _SelectColumns);
                DbCommand _UpdateCommand = sublinkDal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            // Returning here leaves earlier rows of the group already changed on
                            // aConn.
                            if (aComm.IsCancel) { return false; }
                            MSublink _DbModel = new MSublink();
                            ReaderToModel(_Reader, _DbModel, _SelectColumns);

                            if (_DbModel.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                sublinkDal.SetParameter(_DeleteCommand, JW_Sublink.UUID, _DbModel.UUID);
                                sublinkDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                _DbModel.Tag = ETagType.Delete;
                                _DbModel.LastUpdateTime = DateTime.Now;
                                sublinkDal.SetParameter(_UpdateCommand, JW_Sublink.UUID, _DbModel.UUID);
                                sublinkDal.SetParameter(_UpdateCommand, _DbModel, _UpdateColumns);
                                sublinkDal.ExecuteNonQuery(_UpdateCommand);
                            }
                            _ParentDic[_DbModel.GroupUUID] = _DbModel.GroupUUID;
                            aTreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                        }
                    }
                }

                // _ParentDic can only hold aUUID here, so the check covers just this group.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception _E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                return false;
            }
        }

        /// <summary>
        /// Replaces each selected sublink with a fresh copy, inserted as a new, enabled row under a
        /// new UUID. The old row is removed if it was itself new, and tagged deleted otherwise.
        /// Example: selecting one saved row and one new row leaves two new copies, one row tagged
        /// deleted and one row gone. Grid and tree records commit only after the transaction does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Sublink.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.Tag, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink.GroupUUID, TableName = JW_Sublink.TableName },
                };

                string[] _UpdateColumns = new string[] { JW_Sublink.Tag, JW_Sublink.LastUpdateTime, };

                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aUUIDs =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }
                    // Both commands are built once per chunk on the shared connection and rebound
                    // for each row.
                    DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(_DBHelper.Conn, 0);
                    DbCommand _UpdateCommand = sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);

                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    SqlWhere _InWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);
                    DbCommand _SelectCommand = sublinkDal.GetSelectCommand(_DBHelper.Conn, _SelectWheres, null, null, _SelectColumns);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _SelectColumns);

                                {
                                    // The new row is a copy of the old one under a new UUID, in the
                                    // same group, enabled and tagged new (written before the old row
                                    // goes, since it is copied from it).
                                    long _NewUUID = GuidFactory.GetGuid(aKey);
                                    // The dictionary gives the values that replace the old row's
                                    // for these columns: the new UUID from GuidFactory, ID 0,
                                    // Pause enabled, and both Tag and TagBak set to Add.
                                    sublinkDal.ExecuteNonQuery(sublinkDal.GetCopyCommand(_DBHelper.Conn, _DbModel.UUID, new Dictionary<string, object>
                                    {
                                        { JW_Sublink.UUID, _NewUUID }, { JW_Sublink.ID, 0L }, { JW_Sublink.Pause, EPause.enable },
                                        { JW_Sublink.Tag, ETagType.Add }, { JW_Sublink.TagBak, ETagType.Add }, { JW_Sublink.LastUpdateTime, DateTime.Now }
                                    }));

                                    // Both changes land in the same transaction: either both stay
                                    // or both roll back.
                                    if (_DbModel.Tag == ETagType.Add)
                                    {
                                        _GridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                        sublinkDal.SetParameter(_DeleteCommand, JW_Sublink.UUID, _DbModel.UUID);
                                        sublinkDal.ExecuteNonQuery(_DeleteCommand);
                                    }
                                    else
                                    {
                                        // A saved row is kept and tagged deleted, so both it and
                                        // its copy remain in the same group.
                                        _DbModel.Tag = ETagType.Delete;
                                        _DbModel.LastUpdateTime = DateTime.Now;
                                        sublinkDal.SetParameter(_UpdateCommand, JW_Sublink.UUID, _DbModel.UUID);
                                        sublinkDal.SetParameter(_UpdateCommand, _DbModel, _UpdateColumns);
                                        sublinkDal.ExecuteNonQuery(_UpdateCommand);
                                    }
                                    // Only the new row is added to the grid and marked in the
                                    // tree. The old row's grid entry is removed only when it was new.
                                    _GridAgent.Add(EDataType.Sublink, _DbModel.GroupUUID, _NewUUID);
                                    _TreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                                }
                            }
                        }
                    }
                });

                // A cancel mid-chunk rolls back every copy and delete in the batch, including
                // those from chunks that had already finished.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _E)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_E);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
