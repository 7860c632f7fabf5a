/*
 * Applies group edits (restore, pause, create and delete) to the group table and keeps the grid
 * index, tree nodes and tree edit status in step; it also reads the negative words and images that
 * selected groups share. Add, Restore, Delete and EditPause each begin a DBHelper transaction,
 * split the selected UUIDs by EditorConfig.TaskCount and handle the pieces with Parallel.ForEach.
 * All pieces share one connection, the agent objects, a progress counter and a failure flag. After
 * the loop a batch is rolled back on cancel or failure; otherwise the database is committed before
 * the agents. ApplyGroupRestore runs on a connection the caller passes in and begins no
 * transaction of its own.
 */
using Editor.DalInterface.EditorDB;
using Pro.Common;
using System;
using Bootstrap2;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;
using System.Threading;

namespace Editor.BLL.EditorDB
{
    public partial class BGroup
    {
        /// <summary>
        /// Processes every group under plan aUuid on the caller's connection. Rows tagged Delete
        /// are dropped from grid, tree and table after their children go through RestoreChildren.
        /// Other rows get their tree name and pause from the backup columns, then a restore command
        /// with negative-word counts. Returns false on cancel, on a failed RestoreChildren or on
        /// any logged exception; statements already run on aConn are left for the caller to commit
        /// or roll back.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static bool ApplyGroupRestore(TaskCommand aComm,DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, long aUuid,bool _aRestoreSubset=false)
        {
            try
            {
                #region 检验

                if (aComm.IsCancel) 
                    return false;

                #endregion

                // ReaderToModel fills only these fields of each MGroup, so Tag, NameBak, PauseBak
                // and the two negative backups are all the loop below can rely on.
                SqlColumn[] _SelectColumns = { 
                new SqlColumn{ColumnName = JW_Group.UUID, TableName = JW_Group.TableName}, 
                new SqlColumn{ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName}, 
                new SqlColumn{ColumnName = JW_Group.Tag, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.NameBak, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.PauseBak, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.NegativeBak, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.ExactNegativeBak, TableName = JW_Group.TableName},
                    
                };

                // Used as a set, with key equal to value. Because the select filters on PlanUUID
                // == aUuid, it can hold at most the single key aUuid.
                var _Dic = new ConcurrentDictionary<long, long>(); //用于判断否定词问题

                var _Where = new List<SqlWhere>();
                var _WhereEdit = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, aUuid);
                _Where.Add(_WhereEdit);
                var _SelectCmd = groupDal.GetSelectCommand(aConn, _Where, null, null, _SelectColumns);
                // The restore and delete commands are built once and reused for every row; each
                // execution first sets that row's parameters through SetParameter.
                var _RestoreCmd = groupDal.GetRestoreCommand(aConn, 0L, 0, 0);
                var _DeleteCmd = groupDal.GetDeleteCommand(aConn, 0L);

                using (DbDataReader _Reader = groupDal.ExecuteReader(_SelectCmd))
                {
                    // A null reader yields no rows, so the method goes on to the negative-word
                    // step with an empty set and returns true.
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            #region 检验

                            // Cancelling mid-read returns false at once; rows handled before this
                            // point are not undone here.
                            if (aComm.IsCancel)
                                return false;

                            #endregion

                            var _Model = new MGroup();

                            ReaderToModel(_Reader, _Model, _SelectColumns);

                            // Grid and tree entries are removed first, then the children; the row
                            // itself is deleted only if RestoreChildren succeeds. On failure the
                            // method returns false with the group already gone from grid and tree.
                            if (_Model.Tag == ETagType.Delete) //删除的真正删除
                            { 
                                aGridAgent.Delete(EDataType.Group, _Model.UUID);
                                aTreeAgent.Remove(_Model.UUID);
                                if (!RestoreChildren(aComm, aConn, aKey, aGridAgent, aTreeStatus, _Model.UUID)) return false;
                                groupDal.SetParameter(_DeleteCmd, JW_Group.UUID, _Model.UUID);
                                groupDal.ExecuteNonQuery(_DeleteCmd);
                            }
                            else
                            {
                                // Only the tree nodes are updated from the backups here; the table
                                // row is changed by the restore command further down.
                                aTreeAgent.UpdateName(_Model.UUID, _Model.NameBak); //处理树节点
                                aTreeAgent.UpdatePause(_Model.UUID, _Model.PauseBak);

                                // Children are restored only on request, and RestoreChildren is
                                // then called with its extra flag set to true.
                                if (_aRestoreSubset) 
                                {
                                    if (!RestoreChildren(aComm, aConn, aKey, aGridAgent, aTreeStatus, _Model.UUID, true)) return false;
                                }

                                // Each count is the length of the JSON id list in the backup
                                // column. A value that deserializes to null counts as 0, and a
                                // list of three ids counts as 3 even if ids repeat.
                                int _aNegativeCount = 0;
                                var _negative = JsonHelper.Deserialize<List<long>>(_Model.NegativeBak);
                                if(_negative != null)  _aNegativeCount = _negative.Count;
                                groupDal.SetParameter(_RestoreCmd, JW_Group.NegativeCount, _aNegativeCount);

                                int _aExactNegativeCount = 0;
                                var _exactNegative = JsonHelper.Deserialize<List<long>>(_Model.ExactNegativeBak);
                                if(_exactNegative != null)  _aExactNegativeCount = _exactNegative.Count;
                                groupDal.SetParameter(_RestoreCmd, JW_Group.ExactNegativeCount, _aExactNegativeCount);

                                groupDal.SetParameter(_RestoreCmd, JW_Group.UUID, _Model.UUID);
                                groupDal.ExecuteNonQuery(_RestoreCmd);
                            }

                            // Deleted and restored rows both reach this point, so either kind
                            // marks its plan in the tree edit status.
                            _Dic[_Model.PlanUUID] = _Model.PlanUUID;
                            aTreeStatus.Add(EDataType.Group, _Model.PlanUUID);
                        }
                    }
                }

                //处理否定词
                if (EditorConfig.IgnoreRepeatCheck == 0 && _Dic.Count > 0)
                {
                    // Runs only when the repeat check is enabled and every row was handled without
                    // cancel or failure.
                    RepeatValid(aConn, _Dic.Keys.ToList());
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from RestoreChildren's caller chain or the reader,
                // is logged and turned into false.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #region 暂停

        /// <summary>
        /// 编辑暂停状态
        /// </summary>
        /// <param name="aComm">任务传参</param>
        /// <param name="aKey">数据库文件Key</param>
        /// <param name="aSelectedUuid">选中UUID</param>
        /// <param name="aData">编辑状态</param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            // BeginTransaction runs before the try, so the finally block calls ReleaseWriter on
            // every exit from the try, including the early cancel return at its top.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _TreeAgent = new TreeNodeFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) return false;

                SqlColumn[] _SelectColumns = { 
                    new SqlColumn { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName },
                    new SqlColumn { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName },
                    new SqlColumn { ColumnName = JW_Group.Tag, TableName = JW_Group.TableName },
                };
                // These columns pair by position with _UpdateValues built per row: Pause, then
                // Tag, then LastUpdateTime.
                string[] _UpdateColumns = { JW_Group.Pause, JW_Group.Tag, JW_Group.LastUpdateTime };

                // One timestamp is taken for the whole call, so every group paused in this batch
                // gets the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                // The progress total is the number of selected UUIDs, not the number of rows
                // actually found.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Each piece runs on its own Parallel.ForEach iteration, sharing _DBHelper.Conn,
                // both agents, the counter and _TaskResult. A piece that sees cancel or throws
                // only sets _TaskResult to false; the other pieces keep running, and the flag is
                // checked once all have finished.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _List =>
                {
                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                        return;
                    }

                    try
                    {
                        List<SqlWhere> _Where = new List<SqlWhere>();
                        SqlWhere _WhereEdit = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, _List);
                        _Where.Add(_WhereEdit);

                        ReadRows(groupDal, _DBHelper.Conn, _Where, _DataReader =>
                        {
                            var _Model = new MGroup();
                            _Model.UUID = MyConvert.ToLong(_DataReader[JW_Group.UUID]);
                            _Model.PlanUUID = MyConvert.ToLong(_DataReader[JW_Group.PlanUUID]);
                            var _Tag = MyConvert.ToInt(_DataReader[JW_Group.Tag]);

                            // Groups already tagged Delete are skipped, so their pause is
                            // unchanged and their plan is not added to tree status for them.
                            if (_Tag == (int)ETagType.Delete)
                                return;

                            SqlWhere _UpdateWhere = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, _Model.UUID);

                            // A group still tagged Add keeps Add; any other tag becomes Update.
                            // Keeping Add means Delete will still remove such a row physically
                            // rather than mark it.
                            object[] _UpdateValues = { (int)aData, _Tag == (int)ETagType.Add ? (int)ETagType.Add : (int)ETagType.Update, _UpdateTime };
                            UpdateValues(_UpdateColumns, _UpdateValues, _UpdateWhere, _DBHelper.Conn);
                            
                            _TreeAgent.UpdatePause(_Model.UUID, aData);
                            _TreeStatus.Add(EDataType.Group, _Model.PlanUUID);
                        }
                        , _SelectColumns);
                    }
                    catch
                    {
                        // The exception is not logged here; it only marks the batch as failed, so
                        // the whole transaction is rolled back after the loop.
                        _TaskResult = false;
                        return;
                    }

                    // Progress grows by the size of each finished piece. Cancelled or failed
                    // pieces return before this, so the reported value reaches the total only when
                    // every piece succeeded.
                    Interlocked.Add(ref _TaskCurrentCount, _List.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // The database commit comes first. The tree agent and tree status are committed
                // only after it and are skipped entirely on rollback.
                _DBHelper.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer taken with the transaction, whether the call committed,
                // rolled back or returned early.
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion

        #region 查询当前任务组的相同否定词

        /// <summary>
        /// 查询当前任务组的相同否定词
        /// </summary>
        /// <param name="aKey">数据库文件Key</param>
        /// <param name="aSelectedUuid">选中UUID</param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void GetSameNegativeWord(DBKey aKey, List<long> aSelectedUuid, out List<long> oNegative, out List<long> oExactNegative)
        {
            // Both outputs start as empty lists, so an early return, no rows or a logged exception
            // all yield empty lists rather than null. The computed lists are assigned only at the
            // end.
            oNegative = new List<long>();
            oExactNegative = new List<long>();
            try
            {
                var _aNegative = new List<long>();
                var _aExactNegative = new List<long>();

                if (aSelectedUuid == null || aSelectedUuid.Count == 0) return;

                SqlColumn[] _SelectColumns = new SqlColumn[]{new SqlColumn { ColumnName = JW_Group.NegativeBak},
                        new SqlColumn { ColumnName = JW_Group.ExactNegativeBak}};

                // Set to true until the first row is read; that row seeds the running lists
                // instead of being intersected.
                var _First = true;

                #region 获取其他组的否定词
                // Pieces are read one after another here, not in parallel, so only one row at a
                // time updates _First and the running lists.
                foreach (var aList in TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount))
                {
                    var _Where = new List<SqlWhere>();
                    var _WhereEdit = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, aList);
                    _Where.Add(_WhereEdit);

                    // A new DBHelper is created for each piece and only its Conn is used; no
                    // transaction is begun here.
                    ReadRows(groupDal, new DBHelper(aKey).Conn, _Where, _DataReader =>
                    {
                        // The backup columns are read, not the live ones. These SqlColumns carry
                        // no TableName, unlike the other selects in this class.
                        var _aNegativeBak = MyConvert.ToStr(_DataReader[JW_Group.NegativeBak]);
                        var _aExactNegativeBak = MyConvert.ToStr(_DataReader[JW_Group.ExactNegativeBak]);

                        var _NegativeList = JsonHelper.Deserialize<List<long>>(_aNegativeBak);
                        var _ExactNegativeList = JsonHelper.Deserialize<List<long>>(_aExactNegativeBak);

                        // A backup that deserializes to null is treated as an empty list, so a
                        // single such group empties the shared result.
                        if (_NegativeList == null) _NegativeList = new List<long>();
                        if (_ExactNegativeList == null) _ExactNegativeList = new List<long>();

                        // The first row is taken as is; each later row keeps only ids found in
                        // both lists. For example, [1,2,3] then [2,3,4] then [3,5] leaves [3].
                        // Intersect also removes duplicates, so repeats in the seed survive only
                        // when a single row is read.
                        if (_First)
                        {
                            _aNegative.AddRange(_NegativeList);
                            _aExactNegative.AddRange(_ExactNegativeList);
                            _First = false;
                        }
                        else
                        {
                            _aNegative = _aNegative.Intersect(_NegativeList).ToList();
                            _aExactNegative = _aExactNegative.Intersect(_ExactNegativeList).ToList();
                        }


                    }, _SelectColumns);

                    // Checked after each piece: once both lists are empty, no later row can add
                    // ids back, so the remaining pieces are skipped.
                    if (_aNegative.Count == 0 && _aExactNegative.Count == 0) break;
                }


                #endregion

                oNegative = _aNegative;
                oExactNegative = _aExactNegative;

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region 查询当前任务组的借口图片集合

        /// <summary>
        /// 查询当前任务组的借口图片集合
        /// </summary>
        /// <param name="aKey">数据库文件Key</param>
        /// <param name="aSelectedUuid">选中UUID</param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void GetSameImages(DBKey aKey, List<long> aSelectedUuid, out List<long> oImage)
        {
            // The output starts empty and is replaced only at the end, so a null or empty
            // selection, no rows or a logged exception all return an empty list.
            oImage = new List<long>();
            try
            {
                var _aImages = new List<long>();

                if (aSelectedUuid == null || aSelectedUuid.Count == 0) return;

                // Only GID is requested; the loop below looks the column up by this entry's name.
                SqlColumn[] _SelectColumns = new SqlColumn[]{new SqlColumn { ColumnName = "GID" }};

                var _First = true;

                // Pieces here have a fixed size argument of 10000 rather than
                // EditorConfig.TaskCount. GetImageDataReader hands the open reader to the
                // callback, which reads it to the end itself.
                foreach (var aList in TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, 10000))
                {
                    GetImageDataReader(aKey,aList, null, null, _Reader =>
                    {
                      while (_Reader.Read())
                      {
                        var _ImageUUID = MyConvert.ToLong(_Reader[_SelectColumns[0].ColumnName]);

                        // Each row after the first is intersected as a one-element list, so the
                        // result stays non-empty only while every row carries the same GID. Rows
                        // 5, 5, 5 give [5]; rows 5, 7 give [], which stays empty for all later
                        // rows.
                        if (_First){
                            _aImages.Add(_ImageUUID);
                            _First = false;
                        }
                        else
                        {
                            List<long> _Image = new List<long>();
                            _Image.Add(_ImageUUID);

                            _aImages = _aImages.Intersect(_Image).ToList();
                        }
                      }
                    }, _SelectColumns);

                    // An empty result after a piece ends the search early, since later rows cannot
                    // add to it.
                    if (_aImages == null || _aImages.Count == 0) break;
                }

                oImage = _aImages;

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region 创建

        /// <summary>
        /// 创建组
        /// </summary>
        /// <param name="aComm">任务传参</param>
        /// <param name="aKey">数据库文件Key</param>
        /// <param name="aParents">父UUID集合</param>
        /// <param name="aData">数据集合</param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, MGroup aData, out List<long> aAddedList)
        {
            // The transaction begins before the try; the finally block releases the writer on
            // every exit from the try.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeAgent = new TreeNodeFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            // Stays empty unless the whole batch commits, so callers get no UUIDs from a
            // rolled-back or cancelled call.
            aAddedList = new List<long>();
            try
            {
                #region 批量新建

                if (aComm.IsCancel) return false;

                SqlColumn[] _ParentSelectColumns = { 
                    new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName }, 
                    new SqlColumn { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName } };

                // Set of plan UUIDs (key equals value) that received a new group, passed to
                // RepeatValid after the loop.
                var _ParentDic = new ConcurrentDictionary<long, long>();

                // Several pieces append at once, so this list is only touched inside the lock
                // below.
                var _AddUuids = new List<long>();

                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Exactly one group is created per parent UUID found in the plan table. A UUID
                // with no plan row creates nothing, yet still counts toward progress.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), _List =>
                {
                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                        return;
                    }

                    try
                    {
                        ReadRows(DalFactory.EditorDB.Plan, _DBHelper.Conn, new List<SqlWhere> { DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, _List) }, _DataReader =>
                        {
                            var _PlanUUID = MyConvert.ToLong(_DataReader[JW_Plan.UUID]);

                            // A fresh CopyOf(aData) is made for each plan row and gets that plan's
                            // UUID before Upload.
                            var _Group = CopyOf(aData);
                            _Group.PlanUUID = _PlanUUID;

                            // Upload shares the transaction helper and grid agent. _Group.UUID is
                            // read after it returns, so grid, tree and the returned list all use
                            // whatever UUID the group holds at that point.
                            Upload(aComm, _Group, EDataType.Group, aKey, _DBHelper, _GridAgent);

                            _GridAgent.Add(EDataType.Group, _PlanUUID, _Group.UUID);
                            _TreeAgent.Add(EDataType.Group, _PlanUUID, _Group.UUID, _Group.ID, _Group.Name, _Group.Pause);
                            _TreeStatus.Add(EDataType.Group, _PlanUUID);

                            _ParentDic[_PlanUUID] = _PlanUUID;
                            lock (_AddUuids)
                            {
                                _AddUuids.Add(_Group.UUID);
                            }
                        }, _ParentSelectColumns);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                        return;
                    }

                    Interlocked.Add(ref _TaskCurrentCount, _List.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                // Runs before the cancel and failure check below, so it also runs for a batch that
                // is about to be rolled back.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // Runs on the same connection and before the commit, so it only happens for a
                // batch that was neither cancelled nor failed.
                NegativeWordFactory.SaveNewWord(aKey, _DBHelper.Conn);       //添加所属词

                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();

                // Filled only after the database and all agents have committed.
                aAddedList.AddRange(_AddUuids);

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion

        #region 恢复

        /// <summary>
        /// 恢复
        /// </summary>
        /// <param name="aComm">任务传参</param>
        /// <param name="aKey">数据库文件Key</param>
        /// <param name="aSelectUuids">选中的UUID集合</param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids, bool _aRestoreSubset = false)
        {
            // The transaction begins before the try; the finally block releases the writer on
            // every exit from the try.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeAgent = new TreeNodeFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                #region 存储修改

                if (aComm.IsCancel) return false;

                // ID, Name and Pause are read so a deleted group can be put back in the tree with
                // its current values.
                SqlColumn[] _SelectColumns = { 
                new SqlColumn{ColumnName = JW_Group.UUID, TableName = JW_Group.TableName}, 
                new SqlColumn{ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName}, 
                new SqlColumn{ColumnName = JW_Group.Tag, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.NameBak, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.PauseBak, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.NegativeBak, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.ExactNegativeBak, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.ID, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.Name, TableName = JW_Group.TableName},
                new SqlColumn{ColumnName = JW_Group.Pause, TableName = JW_Group.TableName},
                };


                var _ParentDic = new ConcurrentDictionary<long, long>(); //用于判断否定词问题

                // The progress total counts the selected UUIDs, not the rows found.
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), _List =>
                {
                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                        return;
                    }

                    try
                    {
                        #region 检验

                        if (aComm.IsCancel)
                        {
                            _TaskResult = false;
                            return;
                        }
                        #endregion

                        var where = new List<SqlWhere>();
                        where.Add(groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, _List));
                        ReadRows(groupDal, _DBHelper.Conn, where, _DataReader =>
                        {
                            // Taken per row, so rows restored in one call can carry slightly
                            // different LastUpdateTime values.
                            var _UpdateTime = DateTime.Now;

                            var _Tag = MyConvert.ToInt(_DataReader[JW_Group.Tag]);

                            var _UUID = MyConvert.ToLong(_DataReader[JW_Group.UUID]);
                            var _PlanUUID = MyConvert.ToLong(_DataReader[JW_Group.PlanUUID]);
                            var _NameBak = MyConvert.ToStr(_DataReader[JW_Group.NameBak]);
                            // PauseBak is read as an int and cast to EPause for the tree update
                            // below.
                            var _IsPauseBak = MyConvert.ToInt(_DataReader[JW_Group.PauseBak]);

                            // A deleted group only gets its tag changed back (default, or modified
                            // where it differs from its backups) and is put back in the grid index
                            // and the tree. Its other columns are left as they are.
                            if (_Tag == (int)ETagType.Delete)
                            {
                                #region 恢复

                                //原对象是删除，则只改变Tag：仍与备份相同的行回到默认标签，其它为修改
                                SqlWhere _UpdateWhere = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, _UUID);

                                string[] _UpdateColumns = { JW_Group.Tag, JW_Group.LastUpdateTime };
                                object[] _UpdateValues = { (int)ETagType.Update, _UpdateTime };
                                UpdateValues(_UpdateColumns, _UpdateValues, _UpdateWhere, _DBHelper.Conn);
                                // Runs after the update above, so whatever this command writes to
                                // the tag is the last tag write for this row.
                                groupDal.ExecuteNonQuery(groupDal.GetDefaultTagCommand(_DBHelper.Conn, _UUID));

                                // Only the tag changed in the table, so the group returns to grid
                                // and tree with its current ID, Name and Pause.
                                _GridAgent.Add(EDataType.Group, _PlanUUID, _UUID);
                                _TreeAgent.Add(EDataType.Group, _PlanUUID, _UUID, MyConvert.ToLong(_DataReader[JW_Group.ID]), MyConvert.ToStr(_DataReader[JW_Group.Name]), (EPause)MyConvert.ToInt(_DataReader[JW_Group.Pause]));
                                #endregion
                            }
                            else
                            {
                                #region 非批量恢复
                                //非删除对象在恢复时必须把备份值挨个恢复出来

                                string[] _UpdateColumns = { JW_Group.Name, JW_Group.Pause, JW_Group.LastUpdateTime };
                                // Unlike ApplyGroupRestore, only Name and Pause are copied back
                                // from the backups here; the tag and the negative-word counts are
                                // not written.
                                object[] _UpdateValues = { _NameBak, _IsPauseBak, _UpdateTime };
                                SqlWhere _UpdateWhere = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, _UUID);
                                UpdateValues(_UpdateColumns, _UpdateValues, _UpdateWhere, _DBHelper.Conn);
                                _TreeAgent.UpdateName(_UUID, _NameBak);
                                _TreeAgent.UpdatePause(_UUID, (EPause)_IsPauseBak);

                                //子级恢复
                                if (_aRestoreSubset)
                                {
                                    // A failed child restore only marks the batch as failed. Rows
                                    // continue to be processed, and the whole transaction is
                                    // rolled back after the loop.
                                    if (!RestoreChildren(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, _UUID, true)) _TaskResult = false;
                                }
                                #endregion
                            }

                            // Both branches mark the plan, so deleted and edited groups alike
                            // reach RepeatValid and tree status.
                            _ParentDic[_PlanUUID] = _PlanUUID;
                            _TreeStatus.Add(EDataType.Group, _PlanUUID);

                        }, _SelectColumns);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                        return;
                    }

                    Interlocked.Add(ref _TaskCurrentCount, _List.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                //处理否定词
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // Runs before the cancel and failure check, so it also runs for a batch that
                    // will be rolled back.
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // The database commit comes first; the grid, tree and status agents are committed
                // only after it and are skipped on rollback.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();



                #endregion

                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit from the try, including the early cancel
                // return.
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion

        #region 删除

        /// <summary>
        /// Deletes the selected groups in one transaction and removes each from grid and tree. A
        /// group tagged Add is physically deleted after RestoreChildren handles its children. Any
        /// other group, including one already tagged Delete, is re-tagged Delete with a new
        /// LastUpdateTime. Returns true only if no piece was cancelled or failed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeAgent = new TreeNodeFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                #region 删除

                if (aComm.IsCancel) return false;

                SqlColumn[] _SelectColumns = {
                    new SqlColumn{ColumnName = JW_Group.UUID, TableName = JW_Group.TableName},
                    new SqlColumn{ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName},
                    new SqlColumn{ColumnName = JW_Group.Tag, TableName = JW_Group.TableName}
                };

                string[] _UpdateColumns = { JW_Group.Tag, JW_Group.LastUpdateTime };

                var _ParentDic = new ConcurrentDictionary<long, long>(); //用于判断否定词问题

                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), _List =>
                {
                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                        return;
                    }

                    try
                    {
                        #region 事务准备

                        // One timestamp per piece; every soft-deleted row in this piece shares it.
                        var _UpdateTime = DateTime.Now;
                        object[] _UpdateValues = { (int)ETagType.Delete, _UpdateTime };

                        #endregion

                        SqlWhere _EditWhere = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, _List);                               //必须接收一个返回值，因为Connectionsign必须为And
                        var _Where = new List<SqlWhere> { _EditWhere };

                        ReadRows(groupDal, _DBHelper.Conn, _Where, _DataReader =>
                        {
                            #region 检验

                            // Cancel inside the row callback skips only this row; the reader still
                            // walks the rest of the piece. The flag then makes the whole batch
                            // roll back.
                            if (aComm.IsCancel)
                            {
                                _TaskResult = false;
                                return;
                            }

                            #endregion

                            var _UUID = MyConvert.ToLong(_DataReader[JW_Group.UUID]);
                            var _PlanUUID = MyConvert.ToLong(_DataReader[JW_Group.PlanUUID]);
                            var _Tag = MyConvert.ToInt(_DataReader[JW_Group.Tag]);

                            SqlWhere _UpdateWhere = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, _UUID);

                            // Grid and tree entries go first, then the children, then the row.
                            // Here RestoreChildren is called without its extra flag, unlike the
                            // call in Restore.
                            if (_Tag == (int)ETagType.Add) //添加后删除，物理删除
                            {
                                _GridAgent.Delete(EDataType.Group, _UUID);
                                _TreeAgent.Remove(_UUID);

                                // A failed child restore marks the batch as failed but does not
                                // stop this row's physical delete; the later rollback covers it.
                                if (!RestoreChildren(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, _UUID)) _TaskResult = false;

                                // The delete command is built fresh for each row here, unlike
                                // ApplyGroupRestore, which reuses one.
                                var _DeleteCmd = groupDal.GetDeleteCommand(_DBHelper.Conn, 0L);
                                groupDal.SetParameter(_DeleteCmd, JW_Group.UUID, _UUID);
                                groupDal.ExecuteNonQuery(_DeleteCmd);
                            }
                            else
                            {
                                // A soft delete keeps the row in the table with tag Delete, so
                                // Restore can later bring it back from its stored values.
                                UpdateValues(_UpdateColumns, _UpdateValues, _UpdateWhere, _DBHelper.Conn);
                                _GridAgent.Delete(EDataType.Group, _UUID);
                                _TreeAgent.Remove(_UUID);
                            }

                            // Both branches record the plan for RepeatValid and tree status.
                            _ParentDic[_PlanUUID] = _PlanUUID;
                            _TreeStatus.Add(EDataType.Group, _PlanUUID);
                        }, _SelectColumns);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                        return;
                    }

                    Interlocked.Add(ref _TaskCurrentCount, _List.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                //处理否定词
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // Runs before the cancel and failure check, so it also runs for a batch that
                    // is about to be rolled back.
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // The database commit comes first; the agents are committed only after it and are
                // never committed on rollback.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit from the try, whether the call committed,
                // rolled back or returned early on cancel.
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion
    }
}
