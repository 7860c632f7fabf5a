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
    	/// <summary>
    	/// Copies every phone record listed in the task list into _ParentGroup under a new UUID, in
    	/// parallel jobs that share one connection and one transaction. Originals tagged Modify are
    	/// deleted, and all other originals are kept and retagged Copy. Group counts and grid
    	/// indexes are then written, and nothing is committed unless every job succeeded.
    	/// </summary>
    	public void AllToSyncReplaces(TaskCommand aComm, MGroup _ParentGroup, DBKey aKey)
        {
            DBHelper _DBHelper = new DBHelper(_DBJW);
            //判断线程池
            if (aComm.Pool == null) throw new JWException(TargetTypeEnum.Library, AppErrorEnum.ParameterNull);
            //缓存当前网格ID
            var _GridAgent = new GridIndexFactory(_DBHelper);
            //缓存当前树节点的ID
            var _TreeStatus = new TreeEditStatusFactory(_DBHelper, EDataType.Archives);
            //缓存当前树节点的父节点
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            //开始事务
            _DBHelper.Conn.Open();
            DbTransaction tran = _DBHelper.Conn.BeginTransaction();
            try
            {
                int _TaskCurrentCount = 0;
                int _TaskTotalCount = 0;
                bool _TaskResult = true;
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                MPhone.nameof_UUID,
                MPhone.nameof_ID,
                MPhone.nameof_GroupUUID,
                MPhone.nameof_GroupID,
                MPhone.nameof_TypeSys,
                MPhone.nameof_Tag,
                };
                string[] _UpdateColumns = new string[]
                {
                    MPhone.nameof_ID,
                    MPhone.nameof_GroupUUID,
                    MPhone.nameof_GroupID,
                    MPhone.nameof_Tag,
                    MPhone.nameof_LastUpdateTime
                };
                // Splits the task list into batches sized by the pool's processor count, and each
                // batch becomes one pool job. _TaskTotalCount is therefore the number of batches,
                // not the number of records.
                List<List<Int64>> taskResult = Pro.Common.MyTools.GetTaskGroup(aComm.Pool.ProcessorCount, aComm.ProjectCondition.TaskList);
                _TaskTotalCount = taskResult.Count;
                foreach (List<long> taskUuid in taskResult)
                {
                    aComm.Pool.Add(() =>
                    {
                        try
                        {
                            //线程要执行的动作
                            if (!_TaskResult) return;
                            if (aComm.IsCancel) return;
                            List<SqlWhere> wList = new List<SqlWhere>();
                            SqlWhere sqlWhere = phoneDal.GetWhereContain(ESqlConnectionSign.And, MPhone.nameof_UUID, taskUuid);
                            wList.Add(sqlWhere);
                            //先查询所有出来
                            DbCommand selectComm = phoneDal.GetSelectCommand(_DBHelper.Conn, wList, null, null, _SelectColumns);
                            // The update and delete commands are built once per job and reused for
                            // every row, with only the UUID and column parameters reset each time.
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
                                        // Each copy gets a fresh UUID from aKey, so the same
                                        // source record copied twice yields two distinct rows.
                                        long newUUID = GuidFactory.GetGuid(aKey);
                                        // The copy is written with the target group's plan and
                                        // group identifiers, so it belongs to _ParentGroup
                                        // whatever group the source was in.
                                        DbCommand _CopyComm = phoneDal.GetCopyCommand(_DBHelper.Conn, model.UUID, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, newUUID);
                                        phoneDal.ExecuteNonQuery(_CopyComm);
                                        _GridAgent.Add(EDataType.Archives, _ParentGroup.UUID, newUUID);
                                        _TreeStatus.Add(EDataType.Archives, _ParentGroup.UUID);
                                        // This entry is overwritten at the end of the same row, so
                                        // the value that remains maps the source group to itself.
                                        _ParentDic[model.GroupUUID] = _ParentGroup.UUID;
                                        // A Modify original is removed from both the grid index
                                        // and the table. Any other original stays in place and is
                                        // marked Copy with the current time.
                                        if (model.Tag == ETagType.Modify)
                                        {
                                            _GridAgent.Delete(EDataType.Archives, model.UUID);
                                            phoneDal.SetParameter(deleteComm, MPhone.nameof_UUID, model.UUID);
                                            phoneDal.ExecuteNonQuery(deleteComm);
                                        }
                                        else
                                        {
                                            model.Tag = ETagType.Copy;
                                            model.LastUpdateTime = DateTime.Now;
                                            phoneDal.SetParameter(updateComm, MPhone.nameof_UUID, model.UUID);
                                            phoneDal.SetParameter(updateComm, model, _UpdateColumns);
                                            phoneDal.ExecuteNonQuery(updateComm);
                                        }
                                        //本来就存在的
                                        _TreeStatus.Add(EDataType.Archives, model.GroupUUID);
                                        _ParentDic[model.GroupUUID] = model.GroupUUID;
                                        // Increments the shared counter through the helper because
                                        // several jobs report progress at once.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log4NetHelper.GetHelper().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                }
                aComm.Pool.Start();
                // Commits only if no job flagged a failure and WaitAll also reports success.
                _TaskResult = _TaskResult && aComm.Pool.WaitAll();
                // A failed or partial run is rolled back and the method returns normally without
                // throwing, so callers see no exception for job failures.
                if (!_TaskResult) //成功才能提交
                {
                    tran.Rollback();
                    return;
                }
                // First pass over the recorded groups adjusts only the Archives count, using the
                // per-group amounts gathered in _TreeStatus.
                foreach (var item in _ParentDic)
                {
                    // Groups are read back through the open connection. A group that no longer
                    // exists is skipped, not treated as an error.
                    MGroup g = GetModelByUUID(_DBHelper.Conn, item.Key);
                    if (g == null) continue;
                    g.Archives = g.Archives + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Archives.ToString(), g.UUID);
                    g.LastUpdateTime = DateTime.Now;
                    phoneDal.Update(tran, g, MGroup.nameof_Archives, MGroup.nameof_LastUpdateTime);
                }
                // Second pass adjusts all six per-type counts of each recorded group. With the map
                // as it is left by the jobs, key and value are the same group.
                foreach (var item in _ParentDic)
                {
                    MGroup g = GetModelByUUID(_DBHelper.Conn, item.Value);
                    if (g == null) continue;
                    g.Archives = g.Archives + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Archives.ToString(), g.UUID);
                    g.Access = g.Access + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Access.ToString(), g.UUID);
                    g.Phone = g.Phone + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Phone.ToString(), g.UUID);
                    g.Mail = g.Mail + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Mail.ToString(), g.UUID);
                    g.Transportation = g.Transportation + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Transportation.ToString(), g.UUID);
                    g.Paper = g.Paper + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Paper.ToString(), g.UUID);
                    g.LastUpdateTime = DateTime.Now;
                    phoneDal.Update(tran, g, MGroup.nameof_Archives, MGroup.nameof_Access, MGroup.nameof_Phone, MGroup.nameof_Mail, MGroup.nameof_Transportation, MGroup.nameof_Paper, MGroup.nameof_LastUpdateTime);
                }
                // Grid index changes collected during the jobs are written in the same
                // transaction, so they commit or roll back together with the records.
                _GridAgent.Safe(phoneDal, tran);
                tran.Commit();
                WTrace.SynchronousSuccess();
            }
            catch (SQLiteException ex)
            {
                // SQLite errors are rolled back and rethrown as a database JWException that
                // carries the inner exception. All other errors are rolled back and rethrown
                // unchanged.
                tran.Rollback(); //回滚事务
                Log4NetHelper.GetHelper().Print.Error(ex);
                throw new JWException(TargetTypeEnum.Database_SQLite, AppErrorEnum.DBError, ex.InnerException);
            }
            catch (Exception ex)
            {
                tran.Rollback(); //回滚事务
                Log4NetHelper.GetHelper().Print.Error(ex);
                throw;
            }
            finally
            {
                // The connection is closed on every path, including the early return after a
                // rollback.
                _DBHelper.Conn.Close(); //关闭
            }
        }

        /// <summary>
        /// Copies the given phone UUIDs into _ParentGroup under new UUIDs without selecting,
        /// retagging or deleting the originals. The counting, commit and rollback steps are the
        /// same as in AllToSyncReplaces.
        /// </summary>
        public void AllToMoveAll(TaskCommand aComm, MGroup _ParentGroup, DBKey aKey)
        {
            DBHelper _DBHelper = new DBHelper(_DBJW);
            //判断线程池
            if (aComm.Pool == null) throw new JWException(TargetTypeEnum.Library, AppErrorEnum.ParameterNull);
            //缓存当前网格ID
            var _GridAgent = new GridIndexFactory(_DBHelper);
            //缓存当前树节点的ID
            var _TreeStatus = new TreeEditStatusFactory(_DBHelper, EDataType.Archives);
            //缓存当前树节点的父节点
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            //开始事务
            _DBHelper.Conn.Open();
            DbTransaction tran = _DBHelper.Conn.BeginTransaction();
            try
            {
                int _TaskCurrentCount = 0;
                int _TaskTotalCount = 0;
                bool _TaskResult = true;
                // Same batching as AllToSyncReplaces, so progress is again reported against the
                // number of batches.
                List<List<Int64>> taskResult = Pro.Common.MyTools.GetTaskGroup(aComm.Pool.ProcessorCount, aComm.ProjectCondition.TaskList);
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
                                if (!_TaskResult) return;
                                if (aComm.IsCancel) return;
                                long newUUID = GuidFactory.GetGuid(aKey);
                                DbCommand _CopyComm = phoneDal.GetCopyCommand(_DBHelper.Conn, item, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, newUUID);
                                phoneDal.ExecuteNonQuery(_CopyComm);
                                _GridAgent.Add(EDataType.Archives, _ParentGroup.UUID, newUUID);
                                // Only the target group is recorded, so only its counts change
                                // afterwards.
                                _TreeStatus.Add(EDataType.Archives, _ParentGroup.UUID);
                                // Key and value are both the target group, so both count passes
                                // below update that single group.
                                _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log4NetHelper.GetHelper().Print.Error(ex);
                            // Clears _TaskResult so the remaining jobs stop and the whole
                            // transaction is rolled back after WaitAll.
                            _TaskResult = false;
                        }
                    });
                }
                aComm.Pool.Start();
                _TaskResult = _TaskResult && aComm.Pool.WaitAll();
                if (!_TaskResult) //成功才能提交
                {
                    tran.Rollback();
                    return;
                }
                foreach (var item in _ParentDic)
                {
                    MGroup g = GetModelByUUID(_DBHelper.Conn, item.Key);
                    if (g == null) continue;
                    g.Archives = g.Archives + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Archives.ToString(), g.UUID);
                    g.LastUpdateTime = DateTime.Now;
                    phoneDal.Update(tran, g, MGroup.nameof_Archives, MGroup.nameof_LastUpdateTime);
                }
                foreach (var item in _ParentDic)
                {
                    MGroup g = GetModelByUUID(_DBHelper.Conn, item.Value);
                    if (g == null) continue;
                    g.Archives = g.Archives + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Archives.ToString(), g.UUID);
                    g.Access = g.Access + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Access.ToString(), g.UUID);
                    g.Phone = g.Phone + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Phone.ToString(), g.UUID);
                    g.Mail = g.Mail + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Mail.ToString(), g.UUID);
                    g.Transportation = g.Transportation + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Transportation.ToString(), g.UUID);
                    g.Paper = g.Paper + Pro.Common.MyTools.GetDictionaryLongTaskBool(_TreeStatus.Dictionary, EDataType.Paper.ToString(), g.UUID);
                    g.LastUpdateTime = DateTime.Now;
                    phoneDal.Update(tran, g, MGroup.nameof_Archives, MGroup.nameof_Access, MGroup.nameof_Phone, MGroup.nameof_Mail, MGroup.nameof_Transportation, MGroup.nameof_Paper, MGroup.nameof_LastUpdateTime);
                }
                // Pending grid index changes must be written before Commit to be part of the
                // transaction.
                _GridAgent.Safe(phoneDal, tran);
                tran.Commit();
                WTrace.SynchronousSuccess();
            }
            catch (SQLiteException ex)
            {
                tran.Rollback(); //回滚事务
                Log4NetHelper.GetHelper().Print.Error(ex);
                throw new JWException(TargetTypeEnum.Database_SQLite, AppErrorEnum.DBError, ex.InnerException);
            }
            catch (Exception ex)
            {
                tran.Rollback(); //回滚事务
                Log4NetHelper.GetHelper().Print.Error(ex);
                throw;
            }
            finally
            {
                _DBHelper.Conn.Close(); //关闭
            }
        }
    }
}
