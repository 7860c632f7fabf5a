/*
 * Implements the sublink editing operations of BPCShortSublinks: a bulk column update over
 * selected rows, and copy or cut of rows into other groups. All database work goes through the
 * shared dal object. Copies are made with GetCopyCommand under a fresh id from GuidFactory, and
 * the touched groups are recorded in a GridIndexFactory and a TreeEditStatusFactory. URLEdit and
 * the two paste helpers open their own DBHelper transaction and commit the database before the
 * grid index and tree status. They roll back on a cancel seen after processing or on an exception,
 * and release the writer in finally. The methods that take a DbConnection leave committing to the
 * caller, and the copy paths run RepeatValid on the affected groups unless
 * EditorConfig.IgnoreRepeatCheck is nonzero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;

using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.CommEnum;

using IDataBase = Editor.DalInterface.Basic.IBasic;
using System.Runtime.CompilerServices;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        #region 关键词普通修改

        /// <summary>
        /// 普通修改
        /// </summary> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult URLEdit(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, URLEditModel aData)
        {
            // Opens a write connection and transaction for aKey; every exit path after this,
            // including the early cancel return, reaches the finally block that calls
            // ReleaseWriter.
            var aconn = new DBHelper(aKey);
            aconn.BeginTransaction();
            // Collects the group UUIDs whose tree status changed; it is committed only after the
            // database commit succeeds.
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            var _EditResult = new AdvEditResult();

            try
            {
                // A cancel seen before any work returns false straight away.
                if (aComm.IsCancel) { _EditResult.Result = false; return _EditResult; }


                // Columns always written: the one that receives ETagType.Update, a second whose
                // value comes from the aData.ToDic() dictionary, and the one that receives
                // _UpdateTime. Caller-supplied columns from aData.Coloums are appended after these
                // three.
                var _UpdateColumns = new List<string>()
                    { StringTable.StringTable.GetString(19150),
                          StringTable.StringTable.GetString(19160),
                          StringTable.StringTable.GetString(27668) };

                // A null Coloums list means only the three fixed columns are updated.
                if (aData.Coloums != null)
                {
                    _UpdateColumns.AddRange(aData.Coloums);
                }
                // Captured once so every row updated in this call gets the same timestamp.
                var _UpdateTime = DateTime.Now;

                //线程同步
                var _TaskTotalCount = aSelectedUuid.Count;
                // Progress counter shared by all parallel chunks; it is incremented with
                // Interlocked so concurrent chunks do not lose counts.
                var _TaskCurrentCount = 0;
                // Checked before each id; when it is false the remaining ids are skipped and,
                // after the loop, the transaction is rolled back.
                var _TaskResult = true;
                                
                //拆分任务
                var _Tasks = Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                // The selected ids are split into sub-collections according to
                // EditorConfig.TaskCount, and the chunks run in parallel against the same
                // aconn.Conn connection.
                Parallel.ForEach(_Tasks, source =>
                {

                    // Cancellation is checked once per chunk, before its first id.
                    if (aComm.IsCancel) return;
                                        
                    // An id of 0 or a false _TaskResult ends this chunk's loop with break, so
                    // every id after it in the same chunk is skipped, not just that one id.
                    foreach (var aSelectedid in source)
                    {
                        //空数据，进入下次循环

                        if (aSelectedid == 0 || !_TaskResult) break;

                        // An update command is built for each id, naming the row by aSelectedid
                        // and listing the columns chosen above.
                        var _UpdateCommand = dal.GetUpdateCommand(aconn.Conn, aSelectedid, _UpdateColumns.ToArray());

                        var dic = aData.ToDic();
                        // The values come from aData, but the tag is forced to ETagType.Update and
                        // the time to _UpdateTime, so every edited row is marked as updated
                        // whatever aData holds.
                        dic[StringTable.StringTable.GetString(19150)] = ETagType.Update;
                        dic[StringTable.StringTable.GetString(27668)] = _UpdateTime;

                        // Binds only the listed columns from the dictionary, then runs the update
                        // on the shared connection.
                        dal.SetParameter(_UpdateCommand, dic, _UpdateColumns.ToArray());
                        dal.ExecuteNonQuery(_UpdateCommand);
                        
                        // Each row adds aData.GroupUUID, the same group for every id, to the tree
                        // status.
                        _TreeStatus.Add(EDataType.PCShortSublinks, aData.GroupUUID);

                        //任务进度
                        Interlocked.Increment(ref _TaskCurrentCount);
                        // Reports progress against the number of selected ids, e.g. 250 of 1000.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                
                //如果任务停止，那么回滚
                if (aComm.IsCancel || !_TaskResult)
                {
                    // A cancel or cleared result undoes every row update, and the tree status is
                    // not committed.
                    aconn.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The database commit comes before the tree status commit, so if it throws, the
                // catch rolls back and the tree status is never committed.
                aconn.Commit();
                _TreeStatus.Commit();

                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                // Any exception from the loop, including an AggregateException from
                // Parallel.ForEach, lands here; rows already written are rolled back and the error
                // is logged.
                aconn.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;

                return _EditResult;
            }
            finally
            {
                // Runs on every return path, so the writer is released whether the edit committed,
                // rolled back or returned early.
                aconn.ReleaseWriter();
            }
        }

        #endregion

        #region 父分组批量操作 快速删除数据

        /// <summary>
        /// 父分组批量操作，将关键词移出旧的分组
        /// </summary>
        /// <param name="aComm">任务对象</param>
        /// <param name="aConn">数据库链接</param>
        /// <param name="aKey">数据库密钥</param>
        /// <param name="aGridAgent">数据分组处理</param>
        /// <param name="aTreeStatus">树状结构状态</param>
        /// <param name="aOldGroupUUID">选中分组Uuid</param>
        /// <param name="aNewPlanUUID">选中计划Uuid</param>
        /// <param name="aNewGroupUUID">选中分组Uuid</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey,
             GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus,
             long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            //检查变量

            try
            {
                // Moves every sublink of aOldGroupUUID to aNewGroupUUID on the caller's
                // connection. Each row is copied under a new id, and the source row is then
                // deleted or flagged as deleted. Nothing is committed or rolled back here: the
                // caller owns aConn, aGridAgent and aTreeStatus and must commit them. Returns
                // false on cancel or exception.
                if (aComm.IsCancel) { return false; }

                // Selects the three columns that ReaderToModel maps into each model before its
                // UUID, Tag and GroupUUID are read.
                var _SelectColumns = new List<SqlColumn>()
                    { new SqlColumn(){ColumnName=StringTable.StringTable.GetString(12488), TableName=JW_PCShortSublinks.TableName},
                      new SqlColumn(){ColumnName=StringTable.StringTable.GetString(19108), TableName=JW_PCShortSublinks.TableName},
                      new SqlColumn(){ColumnName=StringTable.StringTable.GetString(19150), TableName=JW_PCShortSublinks.TableName}};
                // Only the tag and update-time columns change when a source row is flagged as
                // deleted.
                var _UpdateColumns = new List<string>()
                    { StringTable.StringTable.GetString(19150), StringTable.StringTable.GetString(27668) };

                // Used as a thread-safe set of source group UUIDs: each key maps to itself, so
                // many rows of one group leave a single entry for RepeatValid.
                var _ParentDic = new ConcurrentDictionary<long, long>();

                // Restricts the select to rows whose group column equals aOldGroupUUID.
                var _DBWheres = new List<SqlWhere>() {
                  dal.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And,StringTable.StringTable.GetString(19108),aOldGroupUUID) };

                var _SelectCommand = dal.GetSelectCommand(aConn, _DBWheres, null, null, _SelectColumns.ToArray());
                // The update and delete commands are built once with a placeholder id of 0 and
                // have their UUID parameter rebound for each row, rather than being rebuilt per
                // row.
                var _DeleteCommand = dal.GetUpdateCommand(aConn, 0, _UpdateColumns.ToArray());
                var _DeleteByUUidCommand = dal.GetDeleteCommand(aConn, 0);
                
                // The using block disposes the reader on every exit, including the early return on
                // cancel inside the loop.
                using (DbDataReader _Reader = dal.ExecuteReader(_SelectCommand))
                {
                    // A null reader is treated as an empty result: the method then returns true
                    // without calling RepeatValid, since _ParentDic stays empty.
                    while (_Reader != null && _Reader.Read())
                    {
                        // Cancelling mid-way returns false with earlier rows already copied;
                        // undoing them is up to the caller's transaction.
                        if (aComm.IsCancel) { return false; }

                        var _Model = new MPCShortSublinks();
                        ReaderToModel(_Reader, _Model, _SelectColumns.ToArray());

                        //占坑
                        var _NewUUidId = GuidFactory.GetGuid(aKey);

                        // Copies the source row into aNewPlanUUID and aNewGroupUUID under the new
                        // id; the plan ID and group ID arguments are passed as 0.
                        var _CopyCommand = dal.GetCopyCommand(aConn, _Model.UUID, aNewPlanUUID, 0,
                                aNewGroupUUID, 0, _NewUUidId);

                        dal.ExecuteNonQuery(_CopyCommand);

                        //添加分组索引
                        aGridAgent.Add(EDataType.PCShortSublinks, aNewGroupUUID, _NewUUidId);

                        // The tag alone decides between removing the source row and flagging it;
                        // the copy above has already been made in either case.
                        if (_Model.Tag == ETagType.Add)
                        {
                            //如果本身就是新加的直接删除（那么索引也无所谓）       

                            aGridAgent.Delete(EDataType.PCShortSublinks, _Model.UUID);
                           
                            // Rebinds the placeholder UUID parameter to the current source row
                            // before the delete runs.
                            dal.SetParameter(_DeleteByUUidCommand, StringTable.StringTable.GetString(12488), _Model.UUID);
                            dal.ExecuteNonQuery(_DeleteByUUidCommand);
                        }
                        else
                        {
                            //删除已有的设置为快速删除  
                            _Model.Tag = ETagType.Delete;
                            // Tag and time are set on the model so that SetParameter below can
                            // read them for the two update columns.
                            _Model.LastUpdateTime = DateTime.Now;

                            // The UUID is bound first to pick the row, then the tag and time
                            // columns are bound from the model.
                            dal.SetParameter(_DeleteCommand, StringTable.StringTable.GetString(12488), _Model.UUID);
                            dal.SetParameter(_DeleteCommand, _Model, _UpdateColumns.ToArray());
                            dal.ExecuteNonQuery(_DeleteCommand);

                        }

                        // The old group is recorded in both cases, since its contents changed
                        // either way.
                        _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                        //添加已经改变的在线分组（树状结构）
                        aTreeStatus.Add(EDataType.PCShortSublinks, _Model.GroupUUID);

                    }
                }

                //执行重复检查，因为批量操作，将葶执行结构的前外逻辑移除
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    RepeatValid(aConn, _ParentDic.Keys.ToList());

                // Reached once every row is moved and, unless EditorConfig.IgnoreRepeatCheck is
                // nonzero, RepeatValid has run on the source groups.
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false; the caller must roll back its own
                // transaction.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }


        #endregion

        #region 粘贴
        /// <summary>
        /// 粘贴或剪贴
        /// </summary>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Paste(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Dispatches on aData.EditType to the copy or cut helper, each of which opens and
            // commits its own transaction. Any other edit type does nothing and returns true.
            try
            {
                if (aComm.IsCancel) return false;

                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy:
                        return PasteCopyGroups(aComm, aKey, aNewGroupUUIDList, aData);
                    case CopyCutPasteType.Cut:
                        return PasteCutGroups(aComm, aKey, aNewGroupUUIDList, aData);
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {              
                // The helpers catch their own exceptions, so this only logs errors raised outside
                // them.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 数据复制
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aNewGroupUUIDList"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCopyGroups(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Copies the rows listed in aData.Indexs into each group in aNewGroupUUIDList within
            // one transaction. A source row pasted into three target groups yields three new rows,
            // each with its own id from GuidFactory.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    // Returns without touching data; the finally block still releases the writer.
                    return false;
                }
                var _ParentDic = new ConcurrentDictionary<long, long>();
                // One progress step per source row per target group, e.g. 40 indexes pasted into 3
                // groups gives 120 steps.
                var _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                var _TaskCurrentCount = 0;
                // Shared across chunks and target groups. The first chunk that sees a cancel sets
                // it false, which stops the reader loops and skips new chunks and target groups;
                // after the loops this leads to a rollback.
                var _TaskResult = true;
                foreach (var guuid in aNewGroupUUIDList)
                {
                    if (!_TaskResult || aComm.IsCancel)
                    {
                        break;
                    }
                    // Loads the target group so that its PlanUUID, PlanID, UUID and ID can be
                    // passed to every copy command for that group.
                    MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, guuid, new SqlColumn[0]);
                    // The same source id list is split again for each target group, so each group
                    // receives a copy of every row.
                    var _Tasks = TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount);
                    Parallel.ForEach(_Tasks, source =>
                    {
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            return;
                        }
                        // Only one column is selected, since just the model's UUID is used below.
                        var _SelectColumns = new SqlColumn[] { new SqlColumn {
                            ColumnName = StringTable.StringTable.GetString(12488),
                            TableName = JW_PCShortSublinks.TableName } };
                        var list = new List<SqlWhere>();
                        foreach (var local in source)
                        {
                            // Each chunk id adds an OR-equal condition, and wrapping them in one
                            // SqlGroup gives a single select per chunk; e.g. ids 5, 9 and 12
                            // become three OR'd equality tests.
                            list.Add(dal.GetWhereEqual(ESqlConnectionSign.OR, StringTable.StringTable.GetString(12488), local));
                        }
                        var list2 = new List<SqlGroup>();
                        list2.Add(new SqlGroup { DBWheres = list });
                        DbCommand sc = dal.GetSelectCommand(_DBHelper.Conn, null, null, list2, _SelectColumns);
                        using (DbDataReader reader = dal.ExecuteReader(sc))
                        {
                            // The loop also stops when another chunk has set _TaskResult false.
                            while (reader != null && _TaskResult && reader.Read())
                            {
                                if (aComm.IsCancel)
                                {
                                    // Clears the shared flag instead of returning, so that the
                                    // other chunks and the outer loop stop as well.
                                    _TaskResult = false;
                                }
                                else
                                {
                                    var aModel = new MPCShortSublinks();
                                    ReaderToModel(reader, aModel, _SelectColumns);
                                    var guid = GuidFactory.GetGuid(aKey);
                                    // Copies the source row into the target group's plan and group
                                    // under the new id.
                                    var aFast = dal.GetCopyCommand(_DBHelper.Conn, aModel.UUID, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, guid);
                                    dal.ExecuteNonQuery(aFast);
                                    // The new id is added to the grid index under the target
                                    // group, and that group is recorded for the tree status and
                                    // for RepeatValid.
                                    _GridAgent.Add(EDataType.PCShortSublinks, _ParentGroup.UUID, guid);
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _ParentGroup.UUID);
                                    _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                    Interlocked.Increment(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }
                            }
                        }
                    });
                }
                // RepeatValid runs on the target groups before the cancel check, on the same
                // connection as the copies.
                if ((EditorConfig.IgnoreRepeatCheck == 0) && (_ParentDic.Count > 0))
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList<long>());
                }
                // A cancel or cleared _TaskResult rolls back every copy, and the grid index and
                // tree status are not committed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database is committed first, then the grid index and tree status, so those
                // two are committed only for data that was committed.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception exception)
            {
                // Exceptions, including an AggregateException from Parallel.ForEach, roll back all
                // copies and are logged.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
            finally
            {
                // Runs on every return path, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 数据剪切
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aNewGroupUUIDList"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCutGroups(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Follows the same flow as PasteCopyGroups, but after each row is copied into the
            // target group, the source row is removed or flagged as deleted. Both the target and
            // the source groups are then recorded for the tree status and RepeatValid.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Selects the columns that ReaderToModel maps into the model, because the cut path
                // reads Tag and GroupUUID as well as UUID.
                var _SelectColumns = new SqlColumn[]{ new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(12488), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(19130), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(21660), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(19108), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(21676), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(19150), 
                    TableName = JW_PCShortSublinks.TableName } };
                // Flagging a source row as deleted rewrites only its tag and update-time columns.
                var _UpdateColumns = new string[] { StringTable.StringTable.GetString(19150), StringTable.StringTable.GetString(27668) };
                var _ParentDic = new ConcurrentDictionary<long, long>();
                // Progress total; e.g. 40 indexes cut into 2 groups gives 80 steps.
                var _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                foreach (var guuid in aNewGroupUUIDList)
                {
                    if (!_TaskResult || aComm.IsCancel)
                    {
                        break;
                    }
                    MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, guuid, new SqlColumn[0]);
                    // The source ids are split again for each target group and queried afresh.
                    var _Tasks = TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount);
                    Parallel.ForEach(_Tasks, source =>
                    {
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            return;
                        }
                        var list = new List<SqlWhere>();
                        foreach (var local in source)
                        {
                            list.Add(dal.GetWhereEqual(ESqlConnectionSign.OR, StringTable.StringTable.GetString(12488), local));
                        }
                        var list2 = new List<SqlGroup>();
                        list2.Add(new SqlGroup { DBWheres = list });
                        DbCommand sc = dal.GetSelectCommand(_DBHelper.Conn, null, null, list2, _SelectColumns);
                        // The update and delete commands are built once per chunk with a
                        // placeholder id of 0 and rebound to each row's UUID.
                        DbCommand uc = dal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                        DbCommand dc = dal.GetDeleteCommand(_DBHelper.Conn, 0L);
                        using (DbDataReader reader = dal.ExecuteReader(sc))
                        {
                            while (reader != null && _TaskResult && reader.Read())
                            {
                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                }
                                else
                                {
                                    var aModel = new MPCShortSublinks();
                                    ReaderToModel(reader, aModel, _SelectColumns);
                                    var guid = GuidFactory.GetGuid(aKey);
                                    var aFast = dal.GetCopyCommand(_DBHelper.Conn, aModel.UUID, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, guid);
                                    dal.ExecuteNonQuery(aFast);
                                    _GridAgent.Add(EDataType.PCShortSublinks, _ParentGroup.UUID, guid);
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _ParentGroup.UUID);
                                    _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                    // Rows still tagged Add are deleted outright along with their
                                    // grid index entry; any other row is kept but re-tagged Delete
                                    // with a new LastUpdateTime.
                                    if (aModel.Tag == ETagType.Add)
                                    {
                                        _GridAgent.Delete(EDataType.PCShortSublinks, aModel.UUID);
                                        dal.SetParameter(dc, StringTable.StringTable.GetString(12488), aModel.UUID);
                                        dal.ExecuteNonQuery(dc);
                                    }
                                    else
                                    {
                                        aModel.Tag = ETagType.Delete;
                                        aModel.LastUpdateTime = DateTime.Now;
                                        dal.SetParameter(uc, StringTable.StringTable.GetString(12488), aModel.UUID);
                                        dal.SetParameter(uc, aModel, _UpdateColumns);
                                        dal.ExecuteNonQuery(uc);
                                    }
                                    // The source group is recorded too, since it lost a row, so
                                    // RepeatValid checks both source and target groups.
                                    _TreeStatus.Add(EDataType.PCShortSublinks, aModel.GroupUUID);
                                    _ParentDic[aModel.GroupUUID] = aModel.GroupUUID;
                                    Interlocked.Increment(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }
                            }
                        }
                    });
                }
                // RepeatValid receives every target and source group gathered in _ParentDic.
                if ((EditorConfig.IgnoreRepeatCheck == 0) && (_ParentDic.Count > 0))
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList<long>());
                }
                // Rolls back both the copies and the source deletions or flags.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database is committed first, then the grid index and tree status.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception exception)
            {
                // Undoes every copy and source change made so far, then logs the error.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
            finally
            {
                // Runs on every return path, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 快速粘贴
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aConn"></param>
        /// <param name="aKey"></param>
        /// <param name="aGridAgent"></param>
        /// <param name="aTreeStatus"></param>
        /// <param name="aEditType"></param>
        /// <param name="aOldGroupUUID"></param>
        /// <param name="aNewGroupUUID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus,
            CopyCutPasteType aEditType, long aOldGroupUUID,
            long aNewPlanUUID, long aNewPlanID,
            long aNewGroupUUID, long aNewGroupID)
        {
            //检查变量
            try
            {
                // Caller-owned variant of Paste for a whole group. It dispatches on aEditType to
                // copy or cut every row of aOldGroupUUID into the given plan and group, using
                // aConn and the caller's grid index and tree status without committing. Other edit
                // types return true with no work.
                if (aComm.IsCancel) { return false; }

                switch (aEditType)
                {
                    case CopyCutPasteType.Copy:
                        return CopyParentSublinks(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                    case CopyCutPasteType.Cut:
                        return CutParentSublinks(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);                        
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 父分组批量操作 剪切
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aConn"></param>
        /// <param name="aKey"></param>
        /// <param name="aGridAgent"></param>
        /// <param name="aTreeStatus"></param>
        /// <param name="aOldGroupUUID"></param>
        /// <param name="aNewPlanUUID"></param>
        /// <param name="aNewPlanID"></param>
        /// <param name="aNewGroupUUID"></param>
        /// <param name="aNewGroupID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CutParentSublinks(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Moves all rows of aOldGroupUUID into the target plan and group on the caller's
            // connection, one row at a time. Unlike PasteCutGroups, the target's plan and group
            // ids arrive as arguments instead of being loaded with BGroup.GetByIndex, and
            // committing or rolling back is left to the caller.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Same columns as PasteCutGroups, since Tag and GroupUUID are read after mapping.
                var _SelectColumns = new SqlColumn[]{ new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(12488), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(19130), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(21660), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(19108), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(21676), 
                    TableName = JW_PCShortSublinks.TableName }, new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(19150), 
                    TableName = JW_PCShortSublinks.TableName } };
                var _UpdateColumns = new string[] { StringTable.StringTable.GetString(19150), StringTable.StringTable.GetString(27668) };
                var _ParentDic = new ConcurrentDictionary<long, long>();
                // Restricts the select to rows whose group column equals aOldGroupUUID.
                var list = new List<SqlWhere> { dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19108), aOldGroupUUID) };
                DbCommand sc = dal.GetSelectCommand(aConn, list, null, null, _SelectColumns);
                // The update and delete commands are built once with a placeholder id of 0 and
                // rebound for each row.
                DbCommand uc = dal.GetUpdateCommand(aConn, 0L, _UpdateColumns);
                DbCommand dc = dal.GetDeleteCommand(aConn, 0L);
                using (DbDataReader reader = dal.ExecuteReader(sc))
                {
                    while (reader != null && reader.Read())
                    {
                        if (aComm.IsCancel)
                        {
                            // Returns false mid-way with earlier rows already copied. The using
                            // block disposes the reader, and the caller decides whether to roll
                            // back.
                            return false;
                        }
                        var aModel = new MPCShortSublinks();
                        ReaderToModel(reader, aModel, _SelectColumns);
                        var guid = GuidFactory.GetGuid(aKey);
                        // Copies the row into the target with the new id and the full set of plan
                        // and group identifiers.
                        var aFast = dal.GetCopyCommand(aConn, aModel.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, guid);
                        dal.ExecuteNonQuery(aFast);
                        aGridAgent.Add(EDataType.PCShortSublinks, aNewGroupUUID, guid);
                        aTreeStatus.Add(EDataType.PCShortSublinks, aNewGroupUUID);
                        // Both this target group and the source group below go into _ParentDic, so
                        // RepeatValid checks each.
                        _ParentDic[aNewGroupUUID] = aNewGroupUUID;
                        // Rows tagged Add lose their grid index entry and are deleted; others are
                        // re-tagged Delete with a fresh LastUpdateTime.
                        if (aModel.Tag == ETagType.Add)
                        {
                            aGridAgent.Delete(EDataType.PCShortSublinks, aModel.UUID);
                            
                            dal.SetParameter(dc, StringTable.StringTable.GetString(12488), aModel.UUID);
                            dal.ExecuteNonQuery(dc);
                        }
                        else
                        {
                            aModel.Tag = ETagType.Delete;
                            aModel.LastUpdateTime = DateTime.Now;
                            dal.SetParameter(uc, StringTable.StringTable.GetString(12488), aModel.UUID);
                            dal.SetParameter(uc, aModel, _UpdateColumns);
                            dal.ExecuteNonQuery(uc);
                        }
                        // The source group is marked changed because it lost a row.
                        aTreeStatus.Add(EDataType.PCShortSublinks, aModel.GroupUUID);
                        _ParentDic[aModel.GroupUUID] = aModel.GroupUUID;
                    }
                }
                // A cancel that arrives after the last row still returns false and skips
                // RepeatValid.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Skipped when EditorConfig.IgnoreRepeatCheck is nonzero or no row was read.
                if ((EditorConfig.IgnoreRepeatCheck == 0) && (_ParentDic.Count > 0))
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList<long>());
                }
                return true;
            }
            catch (Exception exception)
            {
                // Logs the error; the caller's transaction still holds any rows already moved.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// 父分组批量操作 复制
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aConn"></param>
        /// <param name="aKey"></param>
        /// <param name="aGridAgent"></param>
        /// <param name="aTreeStatus"></param>
        /// <param name="aOldGroupUUID"></param>
        /// <param name="aNewPlanUUID"></param>
        /// <param name="aNewPlanID"></param>
        /// <param name="aNewGroupUUID"></param>
        /// <param name="aNewGroupID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CopyParentSublinks(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Copies every row of aOldGroupUUID into the target plan and group under new ids,
            // leaving the source rows untouched. Only the target group is recorded for the tree
            // status and RepeatValid, and committing is left to the caller.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // One column is enough, because the copy needs just the source UUID.
                var _SelectColumns = new SqlColumn[]{ new SqlColumn{ 
                    ColumnName = StringTable.StringTable.GetString(12488), TableName = 
                    JW_PCShortSublinks.TableName } };
                var _ParentDic = new ConcurrentDictionary<long, long>();
                var list = new List<SqlWhere> { dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(19108), aOldGroupUUID) };
                DbCommand sc = dal.GetSelectCommand(aConn, list, null, null, _SelectColumns);
                using (DbDataReader reader = dal.ExecuteReader(sc))
                {
                    while (reader != null && reader.Read())
                    {
                        if (aComm.IsCancel)
                        {
                            // Returns false with earlier copies already written; the caller
                            // decides whether to roll back.
                            return false;
                        }
                        var aModel = new MPCShortSublinks();
                        ReaderToModel(reader, aModel, _SelectColumns);
                        // Each copy gets its own id from GuidFactory, so copying a group of 10
                        // rows produces 10 new ids in aNewGroupUUID.
                        var guid = GuidFactory.GetGuid(aKey);
                        var aFast = dal.GetCopyCommand(aConn, aModel.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, guid);
                        dal.ExecuteNonQuery(aFast);
                        aGridAgent.Add(EDataType.PCShortSublinks, aNewGroupUUID, guid);
                        aTreeStatus.Add(EDataType.PCShortSublinks, aNewGroupUUID);
                        // The same key is written for every row, so _ParentDic holds a single
                        // entry once at least one row has been copied.
                        _ParentDic[aNewGroupUUID] = aNewGroupUUID;
                    }
                }
                // A cancel after the last row returns false and skips RepeatValid.
                if (aComm.IsCancel)
                {
                    return false;
                }
                if ((EditorConfig.IgnoreRepeatCheck == 0) && (_ParentDic.Count > 0))
                {
                    // RepeatValid receives a one-element list holding aNewGroupUUID.
                    RepeatValid(aConn, _ParentDic.Keys.ToList<long>());
                }
                return true;
            }
            catch (Exception exception)
            {
                // Logs the error and reports false; rollback is left to the caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }
        #endregion
    }
}
