/*
 * Applies bulk edits, inserts, soft deletes, restores and undeletes to PCShortSublinks rows, and
 * keeps a Tag on each row (Add, Update, Delete, Default) that marks its pending change. Each
 * public method opens a DBHelper transaction and splits the selected UUIDs into batches with
 * TaskSplitHelper. It processes the batches in Parallel.ForEach, reports progress through the
 * TaskCommand and stops when the command is cancelled. Grid index and tree edit status changes are
 * gathered in GridIndexFactory and TreeEditStatusFactory, and they are committed only after the
 * database commit succeeds. ParentRestore and ParentDelete do the same row work for one group on a
 * caller's connection and leave the transaction to the caller.
 */
namespace Editor.BLL.EditorDB
{
    using Editor.BLL.Factory;
    using Editor.DalInterface.EditorDB;
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common;
    using Editor.Domain.Config;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Enum;
    using Editor.Domain.SQL.Model;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class BPCShortSublinks
    {
        #region 编辑组
        /// <summary>
        /// Sets Pause to aData on each selected row that exists. Rows are read back in batches to
        /// learn their GroupUUID and Tag, then updated one by one through one update command per
        /// batch, whose UUID parameter is reset for each row. Returns true only after commit, and
        /// false on cancellation or any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            #region -- 基础资料 --
            // The helper and its transaction are set up before the try block, and every later
            // path, including the early return on cancellation, reaches ReleaseWriter in finally.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Collects the groups whose tree node must show an edit; it is committed only after
            // the database commit.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                // Checked before any batch starts, so a command cancelled at this point does no
                // database work.
                if (aComm.IsCancel) { return false; }
                // Only the key, the group link and the tag are read, because that is all the
                // update needs to pick the new tag and mark the tree.
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.UUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.GroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.Tag, TableName = JW_PCShortSublinks.TableName },
                };
                // Only these three columns are written, so the other columns keep their stored
                // values.
                string[] _UpdateColumns = { JW_PCShortSublinks.Pause, JW_PCShortSublinks.Tag, JW_PCShortSublinks.LastUpdateTime };
                // One timestamp for the whole call, so every row touched here gets the same
                // LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                // Progress is measured in requested UUIDs, not in rows found.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // Read by each batch and again after the loop, together with cancellation, to
                // choose between commit and rollback.
                bool _TaskResult = true;
                // Each parallel batch works on its own slice of UUIDs; the shared progress counter
                // is updated with Interlocked.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aTask =>
                {
                    // Lets batches that have not started yet exit at once after cancellation.
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        // Every batch takes its connection from the same DBHelper that holds the
                        // transaction.
                        DbConnection _Conn = _DBHelper.Conn;
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        // One filter over all UUIDs of this batch, so a batch needs one select
                        // rather than one per row.
                        SqlWhere _SelectedUuid = dal.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        DbCommand _SelectCmd = dal.GetSelectCommand(_Conn, _WhereParameters, null, null, _SelectColumns);
                        // The UUID parameter is set for each row below, so one command serves the
                        // whole batch.
                        DbCommand _UpdateCmd = dal.GetUpdateCommand(_Conn, 0, _UpdateColumns);
                        using (DbDataReader reader = dal.ExecuteReader(_SelectCmd))
                        {
                            // A null reader counts as no rows, not as an error.
                            if(reader != null)
                            {
                                while(reader.Read())
                                {
                                    // Leaves the batch part-way and skips its progress report; the
                                    // rollback after the loop undoes the rows already written.
                                    if (aComm.IsCancel) { return; }
                                    MPCShortSublinks PCShortSublinks = new MPCShortSublinks();
                                    ReaderToModel(reader, PCShortSublinks, _SelectColumns);
                                    // 新增的行仍为新增，其余标为修改
                                    if (PCShortSublinks.Tag != ETagType.Add)
                                    {
                                        PCShortSublinks.Tag = ETagType.Update;
                                    }
                                    PCShortSublinks.Pause = aData;
                                    PCShortSublinks.LastUpdateTime = _UpdateTime;
                                    // The key is bound first, then the three update columns are
                                    // bound from the model.
                                    dal.SetParameter(_UpdateCmd, JW_PCShortSublinks.UUID, PCShortSublinks.UUID);
                                    dal.SetParameter(_UpdateCmd, PCShortSublinks, _UpdateColumns);
                                    dal.ExecuteNonQuery(_UpdateCmd);
                                    // Marks the row's group in the tree status; a group is passed
                                    // again for each of its rows.
                                    _TreeStatus.Add(EDataType.PCShortSublinks, PCShortSublinks.GroupUUID);
                                }
                            }
                        }
                        // Adds the batch size, not the number of rows updated. With 250 UUIDs in
                        // batches of 100, 100 and 50, the counter ends at 250 even if some UUIDs
                        // matched no row.
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // Runs after every batch has finished, so a cancellation seen by any batch rolls
                // back the writes of all batches.
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                // The database is committed first. If that commit throws, the catch rolls back and
                // the tree status is never committed.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                // Failures in any batch also end up here, because Parallel.ForEach rethrows them
                // wrapped in an AggregateException.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early return on cancellation.
                _DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// Writes the string aData into the column named aColumn on each selected row. Unlike
        /// EditPause, it loads each full row separately, copies it, sets the property by reflection
        /// and builds one update command per row, keyed by that row's UUID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDefault(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData, string aColumn)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }

                // aColumn is both the column written here and the model property set by reflection
                // below, so it has to name both.
                string[] _UpdateColumns = new string[] { aColumn, JW_PCShortSublinks.Tag, JW_PCShortSublinks.LastUpdateTime };
                // Shared timestamp, so all rows edited by this call carry the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.Conn;
                        // Rows are loaded one UUID at a time, so a batch needs one select per
                        // UUID.
                        foreach (long pselectuuid in aTask)
                        {
                            if (aComm.IsCancel) { return; }
                            // Loads the whole row. A UUID with no row gives null and is skipped,
                            // but it still counts toward progress.
                            MPCShortSublinks _OldModel = GetList(_Conn, new List<SqlWhere>() { dal.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, pselectuuid) }, null, null)?.FirstOrDefault();
                            if (_OldModel == null) { continue; }
                            // The edit goes into a copy, so _OldModel keeps the stored values. In
                            // the reflection step, a name with no matching property makes
                            // GetProperty return null and the call throw, and a property that is
                            // not a string makes SetValue throw; either way the transaction rolls
                            // back.
                            MPCShortSublinks _NewModel = _OldModel.Clone() as MPCShortSublinks;
                            // aColumn 为本表的一个文字或地址列（Text1..Text10、Url1..Url10）
                            typeof(MPCShortSublinks).GetProperty(aColumn).SetValue(_NewModel, aData);
                            _NewModel.LastUpdateTime = _UpdateTime;
                            // 新增的行仍为新增，其余标为修改
                            if (_NewModel.Tag != ETagType.Add)
                            {
                                _NewModel.Tag = ETagType.Update;
                            }
                            // A new command for each row, keyed directly by the row's UUID instead
                            // of a rebound parameter.
                            DbCommand _UpdateCmd = dal.GetUpdateCommand(_Conn, _NewModel.UUID, _UpdateColumns);
                            dal.SetParameter(_UpdateCmd, _NewModel, _UpdateColumns);
                            dal.ExecuteNonQuery(_UpdateCmd);
                            // Marks the row's group so its tree node shows the edit.
                            _TreeStatus.Add(EDataType.PCShortSublinks, _NewModel.GroupUUID);
                        }
                        // Adds the batch size, including UUIDs that were skipped because no row
                        // was found.
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // A cancellation seen in any batch rolls back all rows written by the other
                // batches too.
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                // The database commit goes first, so the tree status is committed only for changes
                // that are actually stored.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region 增删组
        /// <summary>
        /// Inserts one copy of aData under each group in aParents that exists, taking the plan and
        /// group identity from the group row. Groups are read in batches through the group DAL, and
        /// inserts go through this table's insert command, reused for every row of a batch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, MPCShortSublinks aData)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            // Group DAL used to read the parent rows; this table's own DAL is dal.
            IGroup _GroupDal = DalFactory.EditorDB.Group;
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }
                // Reads only the group keys and plan keys, which are what a copied row needs to
                // link to its parent.
                SqlColumn[] _ParentSelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_Group.UUID, TableName = JW_Group.TableName },
                    new SqlColumn(){ ColumnName = JW_Group.ID, TableName = JW_Group.TableName },
                    new SqlColumn(){ ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName },
                    new SqlColumn(){ ColumnName = JW_Group.PlanID, TableName = JW_Group.TableName }
                };
                // Progress counts parent UUIDs. A UUID that matches no group adds nothing but
                // still advances the counter.
                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.Conn;
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        SqlWhere _SelectedUuid = _GroupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        DbCommand _SelectCmd = _GroupDal.GetSelectCommand(_Conn, _WhereParameters, null, null, _ParentSelectColumns);
                        // One insert command per batch; its parameters are overwritten for each
                        // new row.
                        DbCommand _AddCmd = dal.GetInsertCommand(_Conn);
                        using (DbDataReader reader = _GroupDal.ExecuteReader(_SelectCmd))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (aComm.IsCancel) { return; }
                                    MGroup _mParent = new MGroup();
                                    // BGroup maps the columns, because this reader returns group
                                    // rows.
                                    BGroup.ReaderToModel(reader, _mParent, _ParentSelectColumns);
                                    // 每个单元一份拷贝，各有新UUID，标为新增
                                    MPCShortSublinks _mData = aData.Clone() as MPCShortSublinks;
                                    // Defaults are applied first, so the tag, time and parent
                                    // fields set next overwrite anything SetAddDefault put in
                                    // them.
                                    SetAddDefault(aKey, _mData);
                                    _mData.Tag = ETagType.Add;
                                    // Each copy takes its own DateTime.Now, unlike the edit
                                    // methods, which share one time per call.
                                    _mData.LastUpdateTime = DateTime.Now;
                                    // The plan and group fields come from the parent row read
                                    // above, not from aData, so every copy links to its own group.
                                    _mData.PlanUUID = _mParent.PlanUUID;
                                    _mData.PlanID = _mParent.PlanID;
                                    _mData.GroupUUID = _mParent.UUID;
                                    _mData.GroupID = _mParent.ID;
                                    UpdateBak(_mData);
                                    dal.SetParameter(_AddCmd, _mData);
                                    dal.ExecuteNonQuery(_AddCmd);
                                    // Marked under the Group data type with the parent's UUID,
                                    // unlike the edit and delete methods, which use the
                                    // PCShortSublinks type.
                                    _TreeStatus.Add(EDataType.Group, _mParent.UUID);
                                    // Registers the new row under its group in the grid index; the
                                    // index is committed only after the database commit.
                                    _GridAgent.Add(EDataType.PCShortSublinks, _mParent.UUID, _mData.UUID);
                                }
                            }
                        }
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // On cancellation, rollback removes every insert from every batch.
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                _DBHelper.Commit();
                // Grid index first, then tree status, and both only after the database commit has
                // succeeded.
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Undoes pending changes on the selected rows. Rows still tagged Add are removed, and all
        /// other rows go through the DAL's restore command. The groups touched are then checked
        /// with RepeatValid inside the same transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.UUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.GroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.Tag, TableName = JW_PCShortSublinks.TableName },
                };
                // Serves as a thread-safe set of touched group UUIDs. Key and value are the same,
                // so duplicates collapse: rows in groups 7, 7 and 9 leave the keys 7 and 9.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.Conn;
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        SqlWhere _SelectedUuid = dal.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        DbCommand _SelectCmd = dal.GetSelectCommand(_Conn, _WhereParameters, null, null, _SelectColumns);
                        // Both commands are prepared once per batch and reused for every row, with
                        // the UUID bound before each run.
                        DbCommand _RestoreCmd = dal.GetRestoreCommand(_Conn, 0);
                        DbCommand _DeleteCmd = dal.GetDeleteCommand(_Conn, 0);
                        using (DbDataReader reader = dal.ExecuteReader(_SelectCmd))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (aComm.IsCancel) { return; }
                                    MPCShortSublinks _mData = new MPCShortSublinks();
                                    ReaderToModel(reader, _mData, _SelectColumns);
                                    // Rows still tagged Add are deleted and dropped from the grid
                                    // index instead of being restored.
                                    if (_mData.Tag == ETagType.Add)
                                    {
                                        _GridAgent.Delete(EDataType.PCShortSublinks, _mData.UUID);
                                        dal.SetParameter(_DeleteCmd, JW_PCShortSublinks.UUID, _mData.UUID);
                                        dal.ExecuteNonQuery(_DeleteCmd);
                                    }
                                    else
                                    {
                                        dal.SetParameter(_RestoreCmd, JW_PCShortSublinks.UUID, _mData.UUID);
                                        dal.ExecuteNonQuery(_RestoreCmd);
                                    }
                                    // Adds the group to the set; a group that is already present
                                    // is simply overwritten.
                                    _ParentDic[_mData.GroupUUID] = _mData.GroupUUID;
                                    // Marks the group in the tree status whichever branch was
                                    // taken.
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                                }
                            }
                        }
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // Runs once after all batches, on the helper's connection and before the
                // cancellation check. It is skipped when IgnoreRepeatCheck is nonzero or no row
                // was found. An exception it throws reaches the catch and rolls everything back.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// Restores every row of group aUUID for a caller that already holds the connection, grid
        /// agent and tree status. It opens no transaction and commits nothing. An exception is only
        /// logged here, so the caller must act on a false result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.UUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.GroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.Tag, TableName = JW_PCShortSublinks.TableName },
                };
                // Rows are filtered by GroupUUID equal to aUUID, so this set ends up empty or
                // holding only aUUID.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                SqlWhere _SelectedUuid = dal.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.GroupUUID, aUUID);
                _WhereParameters.Add(_SelectedUuid);
                DbCommand _SelectCmd = dal.GetSelectCommand(aConn, _WhereParameters, null, null, _SelectColumns);
                // Both commands use the caller's connection and are reused for each row.
                DbCommand _RestoreCmd = dal.GetRestoreCommand(aConn, 0);
                DbCommand _DeleteCmd = dal.GetDeleteCommand(aConn, 0);
                using (DbDataReader reader = dal.ExecuteReader(_SelectCmd))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // Returns false part-way through; rows already written are left as
                            // they are on the caller's connection.
                            if (aComm.IsCancel) { return false; }
                            MPCShortSublinks _mData = new MPCShortSublinks();
                            ReaderToModel(reader, _mData, _SelectColumns);
                            // Same rule as Restore: rows tagged Add are deleted outright, and all
                            // others are restored.
                            if (_mData.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.PCShortSublinks, _mData.UUID);
                                dal.SetParameter(_DeleteCmd, JW_PCShortSublinks.UUID, _mData.UUID);
                                dal.ExecuteNonQuery(_DeleteCmd);
                            }
                            else
                            {
                                dal.SetParameter(_RestoreCmd, JW_PCShortSublinks.UUID, _mData.UUID);
                                dal.ExecuteNonQuery(_RestoreCmd);
                            }
                            _ParentDic[_mData.GroupUUID] = _mData.GroupUUID;
                            aTreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                        }
                    }
                }
                // Rechecks the group only if at least one of its rows was found, and only when
                // IgnoreRepeatCheck is zero.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(aConn, _ParentDic.Keys.ToList());
                return true;
            }
            catch (Exception ex)
            {
                // Logged and reported as false; no rollback happens here.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the selected rows. Rows tagged Add are removed from the table and the grid
        /// index. Every other row is only tagged Delete with a new LastUpdateTime, so Restore or
        /// DeleteReAdd can later act on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.UUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.GroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.Tag, TableName = JW_PCShortSublinks.TableName },
                };
                // A soft delete writes only the tag and the time.
                string[] _UpdateColumns = { JW_PCShortSublinks.Tag, JW_PCShortSublinks.LastUpdateTime };
                // Thread-safe set of touched groups for the repeat check after the loop.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.Conn;
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        SqlWhere _SelectedUuid = dal.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        DbCommand _SelectCmd = dal.GetSelectCommand(_Conn, _WhereParameters, null, null, _SelectColumns);
                        // The update and delete commands are prepared per batch, and the row's
                        // UUID is bound before each run.
                        DbCommand _UpdateCmd = dal.GetUpdateCommand(_Conn, 0, _UpdateColumns);
                        DbCommand _DeleteCmd = dal.GetDeleteCommand(_Conn, 0);
                        using (DbDataReader reader = dal.ExecuteReader(_SelectCmd))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (aComm.IsCancel) { return; }
                                    MPCShortSublinks _mData = new MPCShortSublinks();
                                    ReaderToModel(reader, _mData, _SelectColumns);
                                    // A row tagged Add is removed outright, because only the other
                                    // tags are kept as soft deletes.
                                    if (_mData.Tag == ETagType.Add)
                                    {
                                        _GridAgent.Delete(EDataType.PCShortSublinks, _mData.UUID);
                                        dal.SetParameter(_DeleteCmd, JW_PCShortSublinks.UUID, _mData.UUID);
                                        dal.ExecuteNonQuery(_DeleteCmd);
                                    }
                                    else
                                    {
                                        // Each soft-deleted row gets its own DateTime.Now.
                                        _mData.Tag = ETagType.Delete;
                                        _mData.LastUpdateTime = DateTime.Now;
                                        dal.SetParameter(_UpdateCmd, JW_PCShortSublinks.UUID, _mData.UUID);
                                        dal.SetParameter(_UpdateCmd, _mData, _UpdateColumns);
                                        dal.ExecuteNonQuery(_UpdateCmd);
                                    }
                                    // Every touched group is collected whichever branch was taken.
                                    _ParentDic[_mData.GroupUUID] = _mData.GroupUUID;
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                                }
                            }
                        }
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // Repeat check over the touched groups, inside the transaction and before the
                // cancellation check; it is skipped when IgnoreRepeatCheck is nonzero.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                // The database commit comes before the grid index and tree status commits.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// Applies Delete's tag rule to every row of group aUUID, using the caller's connection,
        /// grid agent and tree status. Like ParentRestore, it neither begins, commits nor rolls
        /// back a transaction, and it returns false on cancellation or on an exception, which it
        /// logs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.UUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.GroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.Tag, TableName = JW_PCShortSublinks.TableName },
                };
                string[] _UpdateColumns = { JW_PCShortSublinks.Tag, JW_PCShortSublinks.LastUpdateTime };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                // Selects all rows of the one group instead of a list of UUIDs.
                SqlWhere _SelectedUuid = dal.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.GroupUUID, aUUID);
                _WhereParameters.Add(_SelectedUuid);
                DbCommand _SelectCmd = dal.GetSelectCommand(aConn, _WhereParameters, null, null, _SelectColumns);
                // Commands use the caller's connection and are reused for each row.
                DbCommand _UpdateCmd = dal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand _DeleteCmd = dal.GetDeleteCommand(aConn, 0);
                using (DbDataReader reader = dal.ExecuteReader(_SelectCmd))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // Returns false with the rows already processed left as they are on
                            // the caller's connection.
                            if (aComm.IsCancel) { return false; }
                            MPCShortSublinks _mData = new MPCShortSublinks();
                            ReaderToModel(reader, _mData, _SelectColumns);
                            // Rows tagged Add are removed, and all others are tagged Delete.
                            if (_mData.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.PCShortSublinks, _mData.UUID);
                                dal.SetParameter(_DeleteCmd, JW_PCShortSublinks.UUID, _mData.UUID);
                                dal.ExecuteNonQuery(_DeleteCmd);
                            }
                            else
                            {
                                _mData.Tag = ETagType.Delete;
                                _mData.LastUpdateTime = DateTime.Now;
                                dal.SetParameter(_UpdateCmd, JW_PCShortSublinks.UUID, _mData.UUID);
                                dal.SetParameter(_UpdateCmd, _mData, _UpdateColumns);
                                dal.ExecuteNonQuery(_UpdateCmd);
                            }
                            _ParentDic[_mData.GroupUUID] = _mData.GroupUUID;
                            aTreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                        }
                    }
                }
                // Skipped when IgnoreRepeatCheck is nonzero or when the group has no rows.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(aConn, _ParentDic.Keys.ToList());
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(aConn, _ParentDic.Keys.ToList());
                return true;
            }
            catch (Exception ex)
            {
                // Logged and reported as false, with no rollback here.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Undoes a soft delete. Among the selected rows, only those tagged Delete are reset to
        /// Default with a new time. Rows with any other tag, including Add and Update, are read but
        /// left unchanged and are not marked in the tree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.UUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.GroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.Tag, TableName = JW_PCShortSublinks.TableName }

                };
                // Only the tag and the time change; all other columns keep the values they had
                // when the row was soft-deleted.
                string[] _UpdateColumns = new string[] { JW_PCShortSublinks.Tag, JW_PCShortSublinks.LastUpdateTime };
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.Conn;
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        SqlWhere _SelectedUuid = dal.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        // The select reads the tag so that rows not tagged Delete can be passed
                        // over.
                        DbCommand _SelectCmd = dal.GetSelectCommand(_Conn, _WhereParameters, null, null, _SelectColumns);
                        DbCommand _UpdateCmd = dal.GetUpdateCommand(_Conn, 0, _UpdateColumns);
                        using (DbDataReader reader = dal.ExecuteReader(_SelectCmd))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (aComm.IsCancel) { return; }
                                    MPCShortSublinks _mData = new MPCShortSublinks();
                                    ReaderToModel(reader, _mData, _SelectColumns);
                                    // Rows whose tag is anything but Delete fall through
                                    // untouched.
                                    if (_mData.Tag == ETagType.Delete)
                                    {
                                        _mData.Tag = ETagType.Default;
                                        _mData.LastUpdateTime = DateTime.Now;
                                        dal.SetParameter(_UpdateCmd, JW_PCShortSublinks.UUID, _mData.UUID);
                                        dal.SetParameter(_UpdateCmd, _mData, _UpdateColumns);
                                        dal.ExecuteNonQuery(_UpdateCmd);
                                        // Only rows that actually changed mark their group in the
                                        // tree status.
                                        _TreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                                    }
                                }
                            }
                        }
                        // Progress counts every requested UUID of the batch, including rows passed
                        // over.
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // A cancellation seen in any batch rolls back all rows reset so far.
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                // The database commit comes first, so the tree status is committed only for stored
                // changes.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
    }
}
