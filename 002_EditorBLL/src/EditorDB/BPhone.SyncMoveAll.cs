/*
 * Copies phone rows into a target group inside one SQLite transaction, splitting the requested
 * UUIDs into batches that run as separate pool jobs. AllToSyncReplaces reads each source row,
 * inserts a copy with a fresh UUID under the target group, then deletes the source if its tag is
 * Update or else marks it Delete; AllToMoveAll only inserts the copies. Both record grid and tree
 * changes in caches shared by all jobs, and one shared success flag lets a failing job stop the
 * others. The database is committed first and the caches after it, while failures roll back and
 * the writer lock is released in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Launcher;
using Editor.Domain.EditorDB;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite;
using Editor.DalSQLite.EditorDB;
using Editor.BLL.Factory;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 电话端
    /// </summary>
    public partial class BPhone : BEditorDBSQLite
    {
    	public void AllToSyncReplaces(TaskCommand aComm, MGroup _ParentGroup, DBKey aKey)
        {
            // The helper is created before the pool check, and the transaction begins only after
            // the pool is known to exist.
            DBHelper _DBHelper = new DBHelper(aKey);
            //判断线程池
            if (aComm.Pool == null) throw new JWException(TargetTypeEnum.Library, AppErrorEnum.ParameterNull);
            //缓存当前网格ID
            var _GridAgent = new GridIndexFactory(aKey);
            //缓存当前树节点的ID
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            //缓存当前树节点的父节点
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            //开始事务
            _DBHelper.BeginTransaction();
            // Every exit from here releases the writer lock in finally; thrown exceptions also
            // roll the transaction back.
            try
            {
                int _TaskCurrentCount = 0;
                int _TaskTotalCount = 0;
                // Captured by every job's closure: a failing job sets it false, and the others
                // check it before each row and return early.
                bool _TaskResult = true;
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                new SqlColumn(JW_Phone.UUID),
                new SqlColumn(JW_Phone.ID),
                new SqlColumn(JW_Phone.GroupUUID),
                new SqlColumn(JW_Phone.GroupID),
                new SqlColumn(JW_Phone.Tag),
                };
                // Columns written back when a source row is retired; LastUpdateTime is set on the
                // model in code and is not among the selected columns.
                string[] _UpdateColumns = new string[]
                {
                    JW_Phone.ID,
                    JW_Phone.GroupUUID,
                    JW_Phone.GroupID,
                    JW_Phone.Tag,
                    JW_Phone.LastUpdateTime
                };
                // Each inner list becomes one pool job, and the number of lists, not the number of
                // rows, becomes _TaskTotalCount.
                List<List<Int64>> taskResult = TaskSplitHelper<long>.SplitCollectionsByGroup(aComm.Tasks, aComm.Pool.ProcessorCount);
                _TaskTotalCount = taskResult.Count;
                foreach (List<long> taskUuid in taskResult)
                {
                    aComm.Pool.Add(() =>
                    {
                        try
                        {
                            //线程要执行的动作
                            if (!_TaskResult) return;
                            // Cancellation only ends this job and leaves _TaskResult true, so rows
                            // handled before it stay in a transaction that can still commit.
                            if (aComm.IsCancel) return;
                            List<SqlWhere> wList = new List<SqlWhere>();
                            // Limits the select to the UUIDs of this job's batch.
                            SqlWhere sqlWhere = phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, taskUuid);
                            wList.Add(sqlWhere);
                            //先查询所有出来
                            DbCommand selectComm = phoneDal.GetSelectCommand(_DBHelper.Conn, wList, null, null, _SelectColumns);
                            // Update and delete commands are built once per job and reused for
                            // every row, with their UUID parameter set before each run.
                            DbCommand updateComm = phoneDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            DbCommand deleteComm = phoneDal.GetDeleteCommand(_DBHelper.Conn, 0);
                            using (DbDataReader reader = phoneDal.ExecuteReader(selectComm))
                            {
                                if (reader != null)
                                {
                                    while (reader.Read())
                                    {
                                        if (!_TaskResult) return;
                                        if (aComm.IsCancel) return;
                                        MPhone model = new MPhone();
                                        ReaderToModel(reader, model, _SelectColumns);
                                        // The copy gets a fresh UUID, so the source row and its
                                        // copy both exist until the branch below retires the
                                        // source.
                                        long newUUID = GuidFactory.GetGuid(aKey);
                                        DbCommand _CopyComm = phoneDal.GetCopyCommand(_DBHelper.Conn, model.UUID, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, newUUID);
                                        phoneDal.ExecuteNonQuery(_CopyComm);
                                        _GridAgent.Add(EDataType.Phone, _ParentGroup.UUID, newUUID);
                                        _TreeStatus.Add(EDataType.Phone, _ParentGroup.UUID);
                                        // The target group is recorded under its own key, beside
                                        // the source group recorded at the end of the row.
                                        _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                        // Example: a row tagged Update is deleted and removed from
                                        // the grid cache; a row with any other tag stays in the
                                        // table but is marked Delete with the current time.
                                        if (model.Tag == ETagType.Update)
                                        {
                                            _GridAgent.Delete(EDataType.Phone, model.UUID);
                                            phoneDal.SetParameter(deleteComm, JW_Phone.UUID, model.UUID);
                                            phoneDal.ExecuteNonQuery(deleteComm);
                                        }
                                        else
                                        {
                                            model.Tag = ETagType.Delete;
                                            model.LastUpdateTime = DateTime.Now;
                                            phoneDal.SetParameter(updateComm, JW_Phone.UUID, model.UUID);
                                            // Writes ID, GroupUUID, GroupID, Tag and
                                            // LastUpdateTime from the model; the first three hold
                                            // the values just read, so only the tag and time
                                            // change.
                                            phoneDal.SetParameter(updateComm, model, _UpdateColumns);
                                            phoneDal.ExecuteNonQuery(updateComm);
                                        }
                                        //本来就存在的
                                        _TreeStatus.Add(EDataType.Phone, model.GroupUUID);
                                        _ParentDic[model.GroupUUID] = model.GroupUUID;
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logged and swallowed so the pool keeps running; the false flag makes
                            // the method roll back after WaitAll.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                }
                aComm.Pool.Start();
                // Combines job failures with the pool's own result, so WaitAll returning false
                // also leads to a rollback.
                _TaskResult = _TaskResult && aComm.Pool.WaitAll();
                if (!_TaskResult) //成功才能提交
                {
                    _DBHelper.Rollback();
                    // Returns without throwing, so the caller receives no exception for a failed
                    // or aborted job.
                    return;
                }
                // 各单元的子项计数由树状态记下：提交后表格与树状态随之更新
                _DBHelper.Commit();
                // Grid and tree caches are committed only after the database commit succeeds, so
                // any rollback path skips committing their pending changes.
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (SQLiteException ex)
            {
                _DBHelper.Rollback(); //回滚事务
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Wraps the SQLite error's inner exception, not the SQLiteException itself, in a
                // JWException.
                throw new JWException(TargetTypeEnum.Database_SQLite, AppErrorEnum.DBError, ex.InnerException);
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback(); //回滚事务
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Other errors are rethrown unchanged after the rollback and logging.
                throw;
            }
            finally
            {
                // Runs on every path, including the early return after a failed pool run.
                _DBHelper.ReleaseWriter(); //释放写锁
            }
        }

        /// <summary>
        /// Issues one copy command per listed UUID under _ParentGroup with a fresh UUID, without
        /// reading the rows first and without changing or deleting the source rows.
        /// </summary>
        public void AllToMoveAll(TaskCommand aComm, MGroup _ParentGroup, DBKey aKey)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            //判断线程池
            if (aComm.Pool == null) throw new JWException(TargetTypeEnum.Library, AppErrorEnum.ParameterNull);
            //缓存当前网格ID
            var _GridAgent = new GridIndexFactory(aKey);
            //缓存当前树节点的ID
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            //缓存当前树节点的父节点
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            //开始事务
            _DBHelper.BeginTransaction();
            try
            {
                int _TaskCurrentCount = 0;
                int _TaskTotalCount = 0;
                bool _TaskResult = true;
                // Same batching as AllToSyncReplaces: each UUID list is one pool job, and the list
                // count is the progress total.
                List<List<Int64>> taskResult = TaskSplitHelper<long>.SplitCollectionsByGroup(aComm.Tasks, aComm.Pool.ProcessorCount);
                _TaskTotalCount = taskResult.Count;
                foreach (List<long> taskUuid in taskResult)
                {
                    aComm.Pool.Add(() =>
                    {
                        try
                        {
                            //线程要执行的动作
                            foreach (var item in taskUuid)
                            {
                                // Checked before each UUID, so a failure in another job stops this
                                // one at its next item.
                                if (!_TaskResult) return;
                                if (aComm.IsCancel) return;
                                long newUUID = GuidFactory.GetGuid(aKey);
                                DbCommand _CopyComm = phoneDal.GetCopyCommand(_DBHelper.Conn, item, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, newUUID);
                                phoneDal.ExecuteNonQuery(_CopyComm);
                                _GridAgent.Add(EDataType.Phone, _ParentGroup.UUID, newUUID);
                                // Only the target group is registered, since source rows are not
                                // changed here.
                                _TreeStatus.Add(EDataType.Phone, _ParentGroup.UUID);
                                _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                // Progress counts single UUIDs, reported against the batch count
                                // taken above.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                        catch (Exception ex)
                        {
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            // Swallowed after logging; the false flag turns the later WaitAll
                            // check into a rollback.
                            _TaskResult = false;
                        }
                    });
                }
                aComm.Pool.Start();
                _TaskResult = _TaskResult && aComm.Pool.WaitAll();
                if (!_TaskResult) //成功才能提交
                {
                    _DBHelper.Rollback();
                    // Returns quietly after the rollback, leaving the grid and tree caches
                    // uncommitted.
                    return;
                }
                // 各单元的子项计数由树状态记下：提交后表格与树状态随之更新
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (SQLiteException ex)
            {
                _DBHelper.Rollback(); //回滚事务
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // As above, the JWException carries the SQLite error's inner exception rather than
                // the SQLiteException.
                throw new JWException(TargetTypeEnum.Database_SQLite, AppErrorEnum.DBError, ex.InnerException);
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback(); //回滚事务
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                throw;
            }
            finally
            {
                _DBHelper.ReleaseWriter(); //释放写锁
            }
        }
    }
}
