/*
 * Undo-restore, delete, delete-and-re-add and paste for link rows, all working one group of links
 * at a time. Each public batch method opens one transaction, creates a grid index factory and a
 * tree status factory, and hands batches of ids to parallel workers. The workers share the
 * connection, both factories, a success flag and a progress counter. Each id goes to a per-group
 * routine that reads the group's rows and, row by row, deletes rows tagged as added and restores,
 * marks or copies the rest. The database is committed first, then the grid index, then the tree
 * status; failure or cancellation rolls back instead, and the writer is released in every case.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System.Runtime.CompilerServices;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    ///     标线
    /// </summary>
    public partial class BLinks
    {
        #region 连接

        /// <summary>
        ///     撤销还原
        /// </summary>
        /// <param name="aComm">任务参数</param>
        /// <param name="aKey">数据库链接 </param>
        /// <param name="aSelectUuids">对象标识</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // The transaction begun here covers every group in the batch, so a failure in any
            // group rolls back the work already done for all the others.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            // The grid index and tree status factories collect changes from all parallel workers
            // and are committed only after the database commit below succeeds.
            var _GridAgent = new GridIndexFactory(aKey);

            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Returning here skips all work, and the finally block still releases the writer.
                if (aComm.IsCancel)
                {
                    return false;
                }

                var _SelectColumns = new[]
                {
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(12488), TableName = JW_Links.TableName},
                    new SqlColumn
                    {
                        ColumnName = StringTable.StringTable.Get(19108),
                        TableName = JW_Links.TableName
                    },
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(19150), TableName = JW_Links.TableName}
                };

                var _ParentDic = new ConcurrentDictionary<long, long>();

                // The total and the counter feed ReportValue. For example, with 10 selected ids
                // and 7 already processed, the report is (7, 10).
                var _TaskTotalCount = aSelectUuids.Count;
                var _TaskCurrentCount = 0;
                // This flag is shared by every batch. Once any group fails, the other batches stop
                // at their next id check instead of continuing.
                var _TaskResult = true;
                var _TotalLock = new object();
                // Starting at DateTime.MinValue makes the first elapsed-time check exceed any
                // configured delay, so the first batch to finish always reports progress.
                var _TotalTime = DateTime.MinValue;

                // Ids are split into batches based on EditorConfig.TaskCount. Each batch runs on
                // its own thread against the same connection and factories.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount),
                    aUuids =>
                    {
                        foreach (var aUUID in aUuids)
                        {
                            if (aComm.IsCancel || _TaskResult == false)
                            {
                                break;
                            }

                            // ParentRestore catches its own exceptions and returns false. A
                            // failing group therefore ends up on the rollback path below rather
                            // than in this method's catch block.
                            if (ParentRestore(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, aUUID) == false)
                            {
                                _TaskResult = false;
                                break;
                            }

                            // The counter is shared by all batches, so it is incremented
                            // atomically.
                            Interlocked.Increment(ref _TaskCurrentCount);
                        }

                        // The lock serialises progress reporting across batches. Reports are
                        // throttled by EditorConfig.ProgressBarReportDelay against the shared
                        // _TotalTime. For example, with a 500 ms setting, batches that finish 100
                        // ms apart produce one report and not several.
                        lock (_TotalLock)
                        {
                            var aDic = _ParentDic;
                            _ParentDic = new ConcurrentDictionary<long, long>();

                            if (aComm.IsCancel == false)
                            {
                                if (_TaskResult)
                                {
                                    var aSpan = DateTime.Now - _TotalTime;
                                    if (aSpan.TotalMilliseconds > EditorConfig.ProgressBarReportDelay)
                                    {
                                        _TotalTime = DateTime.Now;

                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }
                        }
                    });

                // The repeat check runs only when IgnoreRepeatCheck is 0 and at least one group id
                // was collected. It runs inside the open transaction, before the decision to
                // commit or roll back.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Cancellation or any failed group discards the whole transaction. The grid and
                // tree factories are not committed on this path.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();

                    return false;
                }

                // The order matters. The database is committed before the grid index and tree
                // status, so those caches are committed only for data that was actually saved.
                _DBHelper.Commit();

                _GridAgent.Commit();

                _TreeStatus.Commit();


                return true;
            }
            catch (Exception exp)
            {
                // An unexpected exception rolls back the transaction, logs the error and reports
                // failure. The grid and tree factories are not committed.
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
                return false;
            }
            finally
            {
                // Releasing the writer runs on success, on failure and on the early cancel return
                // alike.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        ///     撤销还原
        /// </summary>
        /// <param name="aComm">任务参数</param>
        /// <param name="aConn">数据库链接 </param>
        /// <param name="aKey">数据库配置</param>
        /// <param name="aGridAgent">网格缓存</param>
        /// <param name="aTreeStatus">树形状态</param>
        /// <param name="aUUID">群标识</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                // Cancellation is checked once before the query and again for every row read.
                if (aComm.IsCancel)
                {
                    return false;
                }

                var aColumns = new[]
                {
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(12488), TableName = JW_Links.TableName},
                    new SqlColumn
                    {
                        ColumnName = StringTable.StringTable.Get(19108),
                        TableName = JW_Links.TableName
                    },
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(19150), TableName = JW_Links.TableName}
                };


                // Used as a set of distinct group ids, with each key stored as its own value. For
                // example, three rows that share GroupUUID 5 produce the single key 5, so
                // RepeatValid sees each group once.
                var aParentDic = new ConcurrentDictionary<long, long>();

                var aWheres = new List<SqlWhere>();
                // The query selects only the link rows whose filter column equals aUUID, reading
                // just the three columns listed above.
                var aGroupWhere = linksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.Get(19108),
                    aUUID);
                aWheres.Add(aGroupWhere);

                var aSearchSelectCmd = linksDal.GetSelectCommand(aConn, aWheres, null, null, aColumns);

                // The restore and delete commands are built once per call and reused for every
                // row, with only the id parameter reset before each execution.
                var aRestoreCmd = linksDal.GetRestoreCommand(aConn, 0);

                var aRemoveCmd = linksDal.GetDeleteCommand(aConn, 0);

                // The reader is disposed even when a cancel returns from inside the loop.
                using (var aReader = linksDal.ExecuteReader(aSearchSelectCmd))
                {
                    // If the reader is null, no rows are processed, the repeat check is skipped
                    // because no group ids were collected, and the method still returns true.
                    if (aReader != null)
                    {
                        while (aReader.Read())
                        {
                            //run cancel
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            var aModel = new MLinks();
                            ReaderToModel(aReader, aModel, aColumns);

                            // Rows tagged as added are removed outright: their grid entry is
                            // dropped and the row is deleted. Every other row runs the restore
                            // command for its id.
                            if (aModel.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Links, aModel.UUID);
                                linksDal.SetParameter(aRemoveCmd, StringTable.StringTable.Get(12488), aModel.UUID);
                                linksDal.ExecuteNonQuery(aRemoveCmd);
                            }
                            else
                            {
                                linksDal.SetParameter(aRestoreCmd, StringTable.StringTable.Get(12488), aModel.UUID);
                                linksDal.ExecuteNonQuery(aRestoreCmd);
                            }

                            // The group id is recorded after either branch, so both deleted and
                            // restored rows trigger the repeat check and a tree status update for
                            // their group.
                            aParentDic[aModel.GroupUUID] = aModel.GroupUUID;

                            // This is called for every row, so the same group can be added several
                            // times when it holds several links.
                            aTreeStatus.Add(EDataType.Links, aModel.GroupUUID);
                        }
                    }
                }

                // The repeat check is limited to the groups this call touched, and only runs when
                // IgnoreRepeatCheck is 0.
                if (EditorConfig.IgnoreRepeatCheck == 0 && aParentDic.Count > 0)
                {
                    RepeatValid(aConn, aParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception exp)
            {
                // Exceptions are logged and turned into false. The caller then rolls back through
                // its failure path.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);

                return false;
            }
        }

        /// <summary>
        ///     删除非新增的,新增的void删除
        /// </summary>
        /// <param name="aComm">任务参数</param>
        /// <param name="aKey">数据库链接 </param>
        /// <param name="aSelectUuids">对象标识</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // One transaction spans every selected group. Any group that fails or is cancelled
            // causes the whole delete to be rolled back.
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

                var _SelectColumns = new[]
                {
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(12488), TableName = JW_Links.TableName},
                    new SqlColumn
                    {
                        ColumnName = StringTable.StringTable.Get(19108),
                        TableName = JW_Links.TableName
                    },
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(19150), TableName = JW_Links.TableName}
                };

                var _UpdateColumns = new[] {StringTable.StringTable.Get(19150), StringTable.StringTable.Get(27668)};

                var _ParentDic = new ConcurrentDictionary<long, long>();

                var _TaskTotalCount = aSelectUuids.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                var _TotalLock = new object();
                var _TotalTime = DateTime.MinValue;

                // The batching, shared flag and progress throttling work as in Restore, with
                // ParentDeleteOrMark doing the work for each group.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount),
                    aUuids =>
                    {
                        foreach (var aUUID in aUuids)
                        {
                            if (aComm.IsCancel || _TaskResult == false)
                            {
                                break;
                            }

                            // A false result from any group stops the remaining batches at their
                            // next id check and leads to rollback below.
                            if (ParentDeleteOrMark(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, aUUID) == false)
                            {
                                _TaskResult = false;
                                break;
                            }

                            Interlocked.Increment(ref _TaskCurrentCount);
                        }

                        lock (_TotalLock)
                        {
                            var aDic = _ParentDic;
                            _ParentDic = new ConcurrentDictionary<long, long>();

                            if (aComm.IsCancel == false)
                            {
                                if (_TaskResult)
                                {
                                    var aSpan = DateTime.Now - _TotalTime;
                                    if (aSpan.TotalMilliseconds > EditorConfig.ProgressBarReportDelay)
                                    {
                                        _TotalTime = DateTime.Now;

                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }
                        }
                    });

                // The repeat check runs within the transaction, before the commit or rollback
                // decision.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Cancellation or failure rolls back the database, and the grid and tree factories
                // are not committed.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();

                    return false;
                }

                // The database is committed first, then the grid index, then the tree status.
                _DBHelper.Commit();

                _GridAgent.Commit();

                _TreeStatus.Commit();


                return true;
            }
            catch (Exception exp)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        ///     删除非新增的,新增的void删除
        /// </summary>
        /// <param name="aComm">任务参数</param>
        /// <param name="aConn">数据库链接 </param>
        /// <param name="aKey">数据库配置</param>
        /// <param name="aGridAgent">网格缓存</param>
        /// <param name="aTreeStatus">树形状态</param>
        /// <param name="aOldGroupUUID">群标识</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ParentDeleteOrMark(TaskCommand aComm, DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID)
        {
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                var aColumns = new[]
                {
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(12488), TableName = JW_Links.TableName},
                    new SqlColumn
                    {
                        ColumnName = StringTable.StringTable.Get(19108),
                        TableName = JW_Links.TableName
                    },
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(19150), TableName = JW_Links.TableName}
                };

                // Only the columns named here are written by the update command. Their values are
                // taken from the model when the parameters are set.
                var aUpdateColumns = new[] {StringTable.StringTable.Get(19150), StringTable.StringTable.Get(27668)};

                var aParentDic = new ConcurrentDictionary<long, long>();

                var aWheres = new List<SqlWhere>();
                var aGroupWhere = linksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.Get(19108), aOldGroupUUID);
                aWheres.Add(aGroupWhere);

                var aSearchSelectCmd = linksDal.GetSelectCommand(aConn, aWheres, null, null, aColumns);

                // The update and delete commands are created once and reused for each row, with
                // the id parameter reset every time.
                var aUpdateCmd = linksDal.GetUpdateCommand(aConn, 0, aUpdateColumns);

                var aRemoveCmd = linksDal.GetDeleteCommand(aConn, 0);

                using (var aReader = linksDal.ExecuteReader(aSearchSelectCmd))
                {
                    if (aReader != null)
                    {
                        while (aReader.Read())
                        {
                            //run cancel
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            var aModel = new MLinks();
                            ReaderToModel(aReader, aModel, aColumns);

                            // Rows tagged as added are deleted physically and removed from the
                            // grid. All other rows stay in the table and are only marked, so they
                            // remain available to the restore path.
                            if (aModel.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Links, aModel.UUID);
                                linksDal.SetParameter(aRemoveCmd, StringTable.StringTable.Get(12488), aModel.UUID);
                                linksDal.ExecuteNonQuery(aRemoveCmd);
                            }
                            else
                            {
                                // Tag and LastUpdateTime are set on the model before SetParameter
                                // copies the update columns from it, so the stored row receives
                                // these new values.
                                aModel.Tag = ETagType.Delete;
                                aModel.LastUpdateTime = DateTime.Now;

                                linksDal.SetParameter(aUpdateCmd, StringTable.StringTable.Get(12488), aModel.UUID);
                                linksDal.SetParameter(aUpdateCmd, aModel, aUpdateColumns);
                                linksDal.ExecuteNonQuery(aUpdateCmd);
                            }

                            // Distinct group ids are collected for the repeat check, and the tree
                            // status is told about each row's group.
                            aParentDic[aModel.GroupUUID] = aModel.GroupUUID;

                            aTreeStatus.Add(EDataType.Links, aModel.GroupUUID);
                        }
                    }
                }

                if (EditorConfig.IgnoreRepeatCheck == 0 && aParentDic.Count > 0)
                {
                    RepeatValid(aConn, aParentDic.Keys.ToList());
                }

                if (EditorConfig.IgnoreRepeatCheck == 0 && aParentDic.Count > 0)
                {
                    RepeatValid(aConn, aParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception exp)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);

                return false;
            }
        }

        /// <summary>
        ///     删除,并复制模板至新图层
        /// </summary>
        /// <param name="aComm">任务参数</param>
        /// <param name="aKey">数据库链接 </param>
        /// <param name="aSelectUuids">对象标识</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // One transaction covers copying and deleting for every selected group. Any failure
            // rolls back both the copies and the deletions.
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

                var _SelectColumns = new[]
                {
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(12488), TableName = JW_Links.TableName},
                    new SqlColumn
                    {
                        ColumnName = StringTable.StringTable.Get(19130),
                        TableName = JW_Links.TableName
                    },
                    new SqlColumn
                    {
                        ColumnName = StringTable.StringTable.Get(21660),
                        TableName = JW_Links.TableName
                    },
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(19108), TableName = JW_Links.TableName},
                    new SqlColumn
                    {
                        ColumnName = StringTable.StringTable.Get(21676),
                        TableName = JW_Links.TableName
                    },
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(19150), TableName = JW_Links.TableName}
                };

                var _UpdateColumns = new[] {StringTable.StringTable.Get(19150), StringTable.StringTable.Get(27668)};

                var _TaskTotalCount = aSelectUuids.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                var _TotalLock = new object();
                var _TotalTime = DateTime.MinValue;

                // The batching, shared success flag and throttled progress work as in Restore and
                // Delete.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount),
                    aUuids =>
                    {
                        foreach (var aUUID in aUuids)
                        {
                            if (aComm.IsCancel || _TaskResult == false)
                            {
                                break;
                            }

                            // Each selected group's links are re-added in that same group.
                            var _Group = BGroup.GetByIndex(_DBHelper.Conn, aUUID);
                            // A group that cannot be found counts as a failure. This stops the
                            // remaining batches and leads to rollback. The group's PlanUUID is
                            // passed as the target plan, and the selected id serves as both the
                            // old and the new group.
                            if (_Group == null || ParentDeleteReAdd(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, aUUID,
                                _Group.PlanUUID, aUUID) == false)
                            {
                                _TaskResult = false;
                                break;
                            }

                            Interlocked.Increment(ref _TaskCurrentCount);
                        }

                        lock (_TotalLock)
                        {
                            if (aComm.IsCancel == false)
                            {
                                if (_TaskResult)
                                {
                                    var aSpan = DateTime.Now - _TotalTime;
                                    if (aSpan.TotalMilliseconds > EditorConfig.ProgressBarReportDelay)
                                    {
                                        _TotalTime = DateTime.Now;

                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }
                        }
                    });

                // Cancellation or any failure rolls back all copies and deletions together.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();

                    return false;
                }

                // Commit order is database, then grid index, then tree status.
                _DBHelper.Commit();

                _GridAgent.Commit();

                _TreeStatus.Commit();


                return true;
            }
            catch (Exception exp)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        ///     删除,并复制模板至新群
        /// </summary>
        /// <param name="aComm">任务参数</param>
        /// <param name="aConn">数据库链接 </param>
        /// <param name="aKey">数据库配置</param>
        /// <param name="aGridAgent">网格缓存</param>
        /// <param name="aTreeStatus">树形状态</param>
        /// <param name="aOldGroupUUID">旧群标识</param>
        /// <param name="aNewPlanUUID">新PLAN标识</param>
        /// <param name="aNewGroupUUID">新GROUP标识</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID,
            long aNewGroupUUID)
        {
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                var aColumns = new[]
                {
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(12488), TableName = JW_Links.TableName},
                    new SqlColumn
                    {
                        ColumnName = StringTable.StringTable.Get(19108),
                        TableName = JW_Links.TableName
                    },
                    new SqlColumn {ColumnName = StringTable.StringTable.Get(19150), TableName = JW_Links.TableName}
                };

                var aUpdateColumns = new[] {StringTable.StringTable.Get(19150), StringTable.StringTable.Get(27668)};

                // This holds the distinct group ids of the rows read, with key and value the same,
                // for the repeat check at the end.
                var aParentDic = new ConcurrentDictionary<long, long>();

                var aWheres = new List<SqlWhere>();
                var aGroupWhere = linksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.Get(19108),
                    aOldGroupUUID);
                aWheres.Add(aGroupWhere);

                // Rows are selected by the old group id. The copies are written under aNewPlanUUID
                // and aNewGroupUUID, which may equal the old ids, as they do when called from
                // DeleteReAdd.
                var aSearchSelectCmd = linksDal.GetSelectCommand(aConn, aWheres, null, null, aColumns);

                var aUpdateCmd = linksDal.GetUpdateCommand(aConn, 0, aUpdateColumns);

                var aRemoveCmd = linksDal.GetDeleteCommand(aConn, 0);

                using (var aReader = linksDal.ExecuteReader(aSearchSelectCmd))
                {
                    if (aReader != null)
                    {
                        while (aReader.Read())
                        {
                            //run cancel
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            var aModel = new MLinks();
                            ReaderToModel(aReader, aModel, aColumns);

                            //新增至新图层
                            var aNewUUID = GuidFactory.GetGuid(aKey);
                            // The copy is issued while the source row identified by aModel.UUID
                            // still exists, before that row is deleted or marked below. Each
                            // copied row gets a fresh id from GuidFactory.
                            var aReAddCmd = linksDal.GetCopyCommand(aConn, aModel.UUID, aNewPlanUUID, 0,
                                aNewGroupUUID, 0, aNewUUID);
                            linksDal.ExecuteNonQuery(aReAddCmd);

                            // The new copy is registered in the grid index under the new group,
                            // whichever branch below handles the source row.
                            aGridAgent.Add(EDataType.Links, aNewGroupUUID, aNewUUID);

                            // After copying, a source row tagged as added is deleted and dropped
                            // from the grid. Any other source row is marked with Tag set to Delete
                            // and the current time.
                            if (aModel.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Links, aModel.UUID);
                                linksDal.SetParameter(aRemoveCmd, StringTable.StringTable.Get(12488), aModel.UUID);
                                linksDal.ExecuteNonQuery(aRemoveCmd);
                            }
                            else
                            {
                                aModel.Tag = ETagType.Delete;
                                aModel.LastUpdateTime = DateTime.Now;

                                linksDal.SetParameter(aUpdateCmd, StringTable.StringTable.Get(12488), aModel.UUID);
                                linksDal.SetParameter(aUpdateCmd, aModel, aUpdateColumns);
                                linksDal.ExecuteNonQuery(aUpdateCmd);
                            }

                            // The group recorded here comes from the source row, so the repeat
                            // check and tree status refer to the groups that were read.
                            aParentDic[aModel.GroupUUID] = aModel.GroupUUID;
                            aTreeStatus.Add(EDataType.Links, aModel.GroupUUID);
                        }
                    }
                }

                // The repeat check runs on the collected groups only when IgnoreRepeatCheck is 0
                // and at least one row was read.
                if (EditorConfig.IgnoreRepeatCheck == 0 && aParentDic.Count > 0)
                {
                    RepeatValid(aConn, aParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception exp)
            {
                // Exceptions are logged and returned as false, which makes DeleteReAdd roll back
                // the transaction.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);

                return false;
            }
        }

        /// <summary>
        ///     Excel编辑粘贴
        /// </summary>
        /// <param name="aComm">任务参数</param>
        /// <param name="aKey">数据库链接 </param>
        /// <param name="aNewGroupUUIDList">新群标识链表</param>
        /// <param name="aData">操作图元</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Paste(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            try
            {
                // Cancellation before dispatch returns false without calling either paste routine.
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Copy and Cut are sent to different paste routines. Any other edit type returns
                // true without changing anything.
                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy:
                        return PasteGroupLinks(aComm, aKey, aNewGroupUUIDList, aData);
                    case CopyCutPasteType.Cut:
                        return PasteGroupLinksWithColumns(aComm, aKey, aNewGroupUUIDList, aData);
                    default:
                        return true;
                }
            }
            catch (Exception exp)
            {
                // Exceptions from either paste routine are logged and reported as false.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);

                return false;
            }
        }

        #endregion
    }
}
