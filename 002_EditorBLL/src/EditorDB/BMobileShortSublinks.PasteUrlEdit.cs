/*
 * Copies and moves mobile short sublink rows between groups, and bulk-edits their URLs. PasteCopy,
 * PasteCut and URLEdit each open their own DBHelper transaction and split the selected UUIDs into
 * chunks that run in parallel on the helper's connection, sharing one success flag. They then
 * either roll back, or commit the database followed by the grid index and tree status factories.
 * ParentDeleteReAdd and ParentPaste instead write through a caller's connection and factories and
 * leave committing to the caller. Each copy gets a fresh UUID from GuidFactory and is registered
 * in the grid index under its target group, and the affected groups go to RepeatValid unless
 * EditorConfig.IgnoreRepeatCheck is nonzero.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Extend;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.BLL.EditorDB;



namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        #region 段落文件相关方法
        /// <summary>
        /// 父段落删除后，增加已删除
        /// </summary>
        /// <param name="aKey"></param>
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            // Moves every row of the old group into a new group. Each row is copied under a new
            // UUID into aNewGroupUUID with plan aNewPlanUUID, passing 0 for plan ID and group ID,
            // and then the source row is removed or re-tagged. Nothing is committed here: the
            // writes go through aConn, and the grid and tree entries stay pending in the caller's
            // factories. Returns false on cancel or on a logged exception, and true otherwise,
            // including when the reader is null.
            try
            {
                if (aComm.IsCancel) return false;

                // Only UUID, GroupUUID and Tag are read, which is all the loop needs to copy the
                // row and to choose between deleting and re-tagging the source.
                SqlColumn[] columns = new SqlColumn[] { 
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.UUID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.GroupUUID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.Tag, TableName = JW_MobileShortSublinks.TableName},
                    };
                // Columns written when a source row is re-tagged rather than deleted.
                string[] updateColumnsTag = { JW_MobileShortSublinks.Tag, JW_MobileShortSublinks.LastUpdateTime };
                // Used as a set of group UUIDs for RepeatValid. Key and value are the same, so a
                // group seen on many rows ends up as one entry.
                ConcurrentDictionary<long, long> parentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> wheres = new List<SqlWhere>();
                var w = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.GroupUUID, aOldGroupUUID);
                wheres.Add(w);

                DbCommand cmdSelect = MobileShortSublinksDal.GetSelectCommand(aConn, wheres, null, null, columns);
                // The update and delete commands are built once with key 0 and reused for every
                // row; the real UUID is set through SetParameter before each execution.
                DbCommand updateCmdTag = MobileShortSublinksDal.GetUpdateCommand(aConn, 0, updateColumnsTag);
                DbCommand cmdDel = MobileShortSublinksDal.GetDeleteCommand(aConn, 0);


                using (DbDataReader reader = MobileShortSublinksDal.ExecuteReader(cmdSelect))
                {
                    // A null reader is treated as an empty group and counts as success.
                    if (reader == null) return true;
                    while (reader.Read())
                    {
                        // A cancel in mid-loop returns false after earlier rows were already
                        // written on aConn; whether they are kept depends on the caller's
                        // transaction.
                        if (aComm.IsCancel) return false;
                        //增加新段落
                        MMobileShortSublinks mModel = new MMobileShortSublinks();
                        ReaderToModel(reader, mModel, columns);
                        long newUUID = GuidFactory.GetGuid(aKey);

                        // Copies the source row by its UUID into the new plan and group under
                        // newUUID; here the plan ID and group ID arguments are 0.
                        DbCommand cmdInsert = MobileShortSublinksDal.GetCopyCommand(aConn, mModel.UUID, aNewPlanUUID, 0, aNewGroupUUID, 0, newUUID);
                        MobileShortSublinksDal.ExecuteNonQuery(cmdInsert);

                        aGridAgent.Add(EDataType.MobileShortSublinks, aNewGroupUUID, newUUID);

                        //原始段落处理
                        if (mModel.Tag == ETagType.Add)
                        {
                            // A source row still tagged Add is dropped outright, with its grid
                            // index entry and its row. A row with any other tag is kept, but it is
                            // marked Delete with the current time.
                            aGridAgent.Delete(EDataType.MobileShortSublinks, mModel.UUID);

                            MobileShortSublinksDal.SetParameter(cmdDel, JW_MobileShortSublinks.UUID, mModel.UUID);
                            MobileShortSublinksDal.ExecuteNonQuery(cmdDel);
                        }
                        else
                        {
                            mModel.Tag = ETagType.Delete;
                            mModel.LastUpdateTime = DateTime.Now;

                            MobileShortSublinksDal.SetParameter(updateCmdTag, JW_MobileShortSublinks.UUID, mModel.UUID);
                            MobileShortSublinksDal.SetParameter(updateCmdTag, mModel, updateColumnsTag);
                            MobileShortSublinksDal.ExecuteNonQuery(updateCmdTag);
                        }

                        
                        // The old group is recorded for the repeat check and marked in the tree
                        // status. All rows here come from aOldGroupUUID, so this is always the
                        // same single key.
                        parentDic[mModel.GroupUUID] = mModel.GroupUUID;
                        aTreeStatus.Add(EDataType.MobileShortSublinks, mModel.GroupUUID);
                    }
                }

                // Runs once after all rows, on the same connection. It is skipped when
                // IgnoreRepeatCheck is nonzero or when no row was read.
                if (EditorConfig.IgnoreRepeatCheck == 0 && parentDic.Count > 0)
                {
                    RepeatValid(aConn, parentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and reported as false. Rows already written are not
                // undone here.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        #endregion

        #region 粘贴
        /// <summary>
        /// 粘贴
        /// </summary>
        /// <param name="aKey"></param>
        public static bool Paste(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            try
            {
                if (aComm.IsCancel) return false;

                // Dispatches on aData.EditType to the copy or cut path, each of which runs in its
                // own transaction. Any other edit type does nothing and returns true.
                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy:
                        return PasteCopy(aComm, aKey, aNewGroupUUIDList, aData);
                    case CopyCutPasteType.Cut:
                        return PasteCut(aComm, aKey, aNewGroupUUIDList, aData);
                    default:
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 剪切粘贴
        /// </summary>
        private static bool PasteCut(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // The transaction opens here. Every exit below, including the early cancel return,
            // passes through the finally that releases the writer.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            // Grid index and tree status changes are collected in these factories and committed
            // only after the database commit.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) return false;

                // Plan and group columns are read along with UUID and Tag. The copy, however,
                // takes its plan and group values from the target group.
                SqlColumn[] _SelectColumns = new SqlColumn[] { 
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.UUID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.PlanUUID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.PlanID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.GroupUUID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.GroupID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.Tag, TableName = JW_MobileShortSublinks.TableName},
                    };
                string[] _UpdateColumns = { JW_MobileShortSublinks.Tag, JW_MobileShortSublinks.LastUpdateTime };
                // Set of target groups that received at least one row. The parallel workers all
                // write to it, hence the concurrent dictionary.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                // The number of row copies expected. For example, 3 selected rows pasted into 2
                // groups gives 6.
                int _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                int _TaskCurrentCount = 0;
                // Shared failure flag. A worker that throws sets it to false, which stops the
                // other workers at their next check and stops the outer group loop, and the paste
                // is then rolled back.
                bool _TaskResult = true;

                #region 执行复制粘贴

                #region 循环父段落
                // Target groups are handled one after another. Within each group, the selected
                // rows are split into chunks that run in parallel.
                foreach (long newGroupUUID in aNewGroupUUIDList)
                {
                    if (!_TaskResult) break; //失败结束

                    if (aComm.IsCancel) break; //命令结束 

                    // The target group's plan UUID, plan ID and ID are looked up once per group
                    // and used for every copy into it.
                    MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, newGroupUUID);

                    // TaskSplitHelper splits aData.Indexs according to EditorConfig.TaskCount.
                    // Each chunk is handled by one worker on the helper's connection, inside the
                    // same transaction.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), (item) =>
                    {
                        if (!_TaskResult || aComm.IsCancel) return;
                        DbConnection _Conn = _DBHelper.Conn;

                        List<SqlWhere> wheres = new List<SqlWhere>();
                        // Selects the source rows by matching UUID against this chunk's list.
                        var w = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, item);
                        wheres.Add(w);

                        DbCommand cmdSelect = MobileShortSublinksDal.GetSelectCommand(_Conn, wheres, null, null, _SelectColumns);
                        // The update and delete commands are built per chunk with key 0 and reused
                        // for every row of the chunk, with the UUID set before each run.
                        DbCommand updateCmdTag = MobileShortSublinksDal.GetUpdateCommand(_Conn, 0, _UpdateColumns);
                        DbCommand cmdDel = MobileShortSublinksDal.GetDeleteCommand(_Conn, 0);

                        try
                        {
                            using (DbDataReader reader = MobileShortSublinksDal.ExecuteReader(cmdSelect))
                            {
                                if (reader == null) return;
                                while (reader.Read())
                                {
                                    if (!_TaskResult || aComm.IsCancel) return;
                                    MMobileShortSublinks mModel = new MMobileShortSublinks();
                                    ReaderToModel(reader, mModel, _SelectColumns);
                                    long newUUID = GuidFactory.GetGuid(aKey);

                                    // The copy goes into the target group, with that group's plan
                                    // UUID, plan ID and ID, under a new UUID.
                                    DbCommand cmdCopy = MobileShortSublinksDal.GetCopyCommand(_Conn, mModel.UUID, _ParentGroup.PlanUUID, _ParentGroup.PlanID, newGroupUUID, _ParentGroup.ID, newUUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(cmdCopy);
                                    _GridAgent.Add(EDataType.MobileShortSublinks, newGroupUUID, newUUID);
                                    _TreeStatus.Add(EDataType.MobileShortSublinks, newGroupUUID);
                                    // Only target groups are recorded. The repeat check after the
                                    // loop therefore covers destinations, not the groups that rows
                                    // were cut from.
                                    _ParentDic[newGroupUUID] = newGroupUUID;

                                    if (mModel.Tag == ETagType.Add)
                                    {
                                        // Uses the same rule as a parent move. A source tagged Add
                                        // loses its grid entry and its row; any other source is
                                        // kept and re-tagged Delete with the current time.
                                        _GridAgent.Delete(EDataType.MobileShortSublinks, mModel.UUID);
                                        MobileShortSublinksDal.SetParameter(cmdDel, JW_MobileShortSublinks.UUID, mModel.UUID);
                                        MobileShortSublinksDal.ExecuteNonQuery(cmdDel);
                                    }
                                    else
                                    {
                                        mModel.Tag = ETagType.Delete;
                                        mModel.LastUpdateTime = DateTime.Now;

                                        MobileShortSublinksDal.SetParameter(updateCmdTag, JW_MobileShortSublinks.UUID, mModel.UUID);
                                        MobileShortSublinksDal.SetParameter(updateCmdTag, mModel, _UpdateColumns);
                                        MobileShortSublinksDal.ExecuteNonQuery(updateCmdTag);
                                    }

                                    // Incremented atomically because several workers add to it at
                                    // once.
                                    Interlocked.Increment(ref _TaskCurrentCount);

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception ends this chunk. The other chunks see the flag at
                            // their next check, and the whole paste is rolled back below.
                            _TaskResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }
                #endregion

                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // Runs once after every target group is done, on the helper's connection and
                    // before the commit decision.
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                #endregion

                // Cancellation or any worker failure rolls back all copies and source changes. The
                // grid and tree factories are then left uncommitted.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    // The database is committed first, so the grid index and tree status are
                    // committed only after the database commit has returned.
                    _DBHelper.Commit();
                    _GridAgent.Commit();
                    _TreeStatus.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                // An exception outside the workers also rolls back. Examples are a failure in the
                // group lookup or in RepeatValid.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 复制粘贴
        /// </summary>
        private static bool PasteCopy(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Uses the same transaction and factory set-up as the cut path. The source rows are
            // only copied here, never selected or changed.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) return false;

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                // The expected number of copies, for example 4 selected rows into 3 groups gives
                // 12.
                int _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 执行复制粘贴

                #region 循环父段落
                foreach (long newGroupUUID in aNewGroupUUIDList)
                {
                    if (!_TaskResult) break; //失败结束

                    if (aComm.IsCancel) break; //命令结束

                    MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, newGroupUUID);

                    // Chunks of the selected UUIDs run in parallel on the helper's connection. The
                    // UUIDs go straight to the copy command without a prior select.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), (item) =>
                    {
                        if (!_TaskResult || aComm.IsCancel) return;
                        DbConnection _Conn = _DBHelper.Conn;

                        try
                        {
                            foreach (long index in item)
                            {
                                // Each index is copied by the dal's copy command into the target
                                // group, with the group's plan and ID, under a new UUID.
                                long newUUID = GuidFactory.GetGuid(aKey);
                                DbCommand cmdCopy = MobileShortSublinksDal.GetCopyCommand(_Conn, index, _ParentGroup.PlanUUID, _ParentGroup.PlanID, newGroupUUID, _ParentGroup.ID, newUUID);
                                MobileShortSublinksDal.ExecuteNonQuery(cmdCopy);
                                _GridAgent.Add(EDataType.MobileShortSublinks, newGroupUUID, newUUID);
                                _TreeStatus.Add(EDataType.MobileShortSublinks, newGroupUUID);
                                // Only target groups are recorded for the repeat check, since a
                                // copy leaves the source groups as they were.
                                _ParentDic[newGroupUUID] = newGroupUUID;
                                Interlocked.Increment(ref _TaskCurrentCount);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing copy marks the batch failed. The other chunks stop at
                            // their next check, and everything is rolled back below.
                            _TaskResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }
                #endregion

                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // Checks the target groups once all copies are written, before the commit
                    // decision.
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Copies already written before a cancel are rolled back too, because the only
                // commit is here.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    _DBHelper.Commit();
                    _GridAgent.Commit();
                    _TreeStatus.Commit();
                    return true;
                }
                #endregion
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region 父段落新增粘贴
        /// <summary>
        /// 父段落新增时粘贴
        /// </summary>
        /// <param name="aKey"></param>
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel) return false;

                // Dispatches on aEditType using the caller's connection and factories. No
                // transaction is opened or committed here, and any other edit type returns true
                // with no change.
                switch (aEditType)
                {
                    case CopyCutPasteType.Copy:
                        return ParentCopy(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                    case CopyCutPasteType.Cut:
                        return ParentCut(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                    default:
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 剪切粘贴
        /// </summary>
        private static bool ParentCut(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Moves all rows of aOldGroupUUID into aNewGroupUUID and then deletes or re-tags the
            // source rows. Each copy gets the new plan UUID, plan ID and group ID. The tree status
            // and the repeat check cover both the new and the old group.
            try
            {
                if (aComm.IsCancel) return false;

                SqlColumn[] _SelectColumns = new SqlColumn[] { 
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.UUID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.PlanUUID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.PlanID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.GroupUUID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.GroupID, TableName = JW_MobileShortSublinks.TableName},
                        new SqlColumn{ ColumnName = JW_MobileShortSublinks.Tag, TableName = JW_MobileShortSublinks.TableName}
                    };
                string[] updateColumnsTag = { JW_MobileShortSublinks.Tag, JW_MobileShortSublinks.LastUpdateTime };
                ConcurrentDictionary<long, long> parentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> wheres = new List<SqlWhere>();
                var w = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.GroupUUID, aOldGroupUUID);
                wheres.Add(w);

                DbCommand cmdSelect = MobileShortSublinksDal.GetSelectCommand(aConn, wheres, null, null, _SelectColumns);
                // Built once with key 0 and reused for every row, with the row's UUID set through
                // SetParameter each time.
                DbCommand updateCmdTag = MobileShortSublinksDal.GetUpdateCommand(aConn, 0, updateColumnsTag);
                DbCommand cmdDel = MobileShortSublinksDal.GetDeleteCommand(aConn, 0);

                using (DbDataReader reader = MobileShortSublinksDal.ExecuteReader(cmdSelect))
                {
                    // A null reader counts as an empty group and succeeds.
                    if (reader == null) return true;
                    while (reader.Read())
                    {
                        // A cancel in mid-loop returns false. Rows already written stay on aConn
                        // for the caller's transaction to keep or drop.
                        if (aComm.IsCancel) return false;
                        //复制新段落
                        MMobileShortSublinks mModel = new MMobileShortSublinks();
                        ReaderToModel(reader, mModel, _SelectColumns);
                        long newUUID = GuidFactory.GetGuid(aKey);

                        // Copies the source row into the new plan and group with the given IDs,
                        // under a new UUID.
                        DbCommand cmdCopy = MobileShortSublinksDal.GetCopyCommand(aConn, mModel.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, newUUID);
                        MobileShortSublinksDal.ExecuteNonQuery(cmdCopy);

                        aGridAgent.Add(EDataType.MobileShortSublinks, aNewGroupUUID, newUUID);
                        aTreeStatus.Add(EDataType.MobileShortSublinks, aNewGroupUUID);
                        // The new group goes into the tree status and the repeat-check set once
                        // per row; the dictionary keeps it as one key.
                        parentDic[aNewGroupUUID] = aNewGroupUUID;

                        //原始段落处理
                        if (mModel.Tag == ETagType.Add)
                        {
                            // A source tagged Add is deleted together with its grid entry. Any
                            // other source is kept and marked Delete with the current time.
                            aGridAgent.Delete(EDataType.MobileShortSublinks, mModel.UUID);

                            MobileShortSublinksDal.SetParameter(cmdDel, JW_MobileShortSublinks.UUID, mModel.UUID);
                            MobileShortSublinksDal.ExecuteNonQuery(cmdDel);
                        }
                        else
                        {
                            mModel.Tag = ETagType.Delete;
                            mModel.LastUpdateTime = DateTime.Now;
                            MobileShortSublinksDal.SetParameter(updateCmdTag, JW_MobileShortSublinks.UUID, mModel.UUID);
                            MobileShortSublinksDal.SetParameter(updateCmdTag, mModel, updateColumnsTag);
                            MobileShortSublinksDal.ExecuteNonQuery(updateCmdTag);

                        }

                        // The old group is recorded too. After the loop, parentDic therefore holds
                        // at most two keys: the new group and the old group.
                        aTreeStatus.Add(EDataType.MobileShortSublinks, mModel.GroupUUID);
                        parentDic[mModel.GroupUUID] = mModel.GroupUUID;
                    }
                }

                // A cancel that arrives after the last row still returns false and skips the
                // repeat check.
                if (aComm.IsCancel) return false;

                if (EditorConfig.IgnoreRepeatCheck == 0 && parentDic.Count > 0)
                {
                    RepeatValid(aConn, parentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 复制粘贴
        /// </summary>
        private static bool ParentCopy(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Copies every row of aOldGroupUUID into aNewGroupUUID with the given plan and group
            // IDs. The source rows stay untouched, so only their UUID is read.
            try
            {
                if (aComm.IsCancel) return false;

                SqlColumn[] _SelectColumns = new SqlColumn[] { 
                    new SqlColumn{ ColumnName = JW_MobileShortSublinks.UUID, TableName = JW_MobileShortSublinks.TableName},
                };
                ConcurrentDictionary<long, long> parentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> wheres = new List<SqlWhere>();
                var w = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.GroupUUID, aOldGroupUUID);
                wheres.Add(w);

                DbCommand cmdSelect = MobileShortSublinksDal.GetSelectCommand(aConn, wheres, null, null, _SelectColumns);

                using (DbDataReader reader = MobileShortSublinksDal.ExecuteReader(cmdSelect))
                {
                    // A null reader counts as an empty group and succeeds.
                    if (reader == null) return true;
                    while (reader.Read())
                    {
                        if (aComm.IsCancel) return false;
                        MMobileShortSublinks mModel = new MMobileShortSublinks();
                        ReaderToModel(reader, mModel, _SelectColumns);

                        long newuuid = GuidFactory.GetGuid(aKey);

                        // Each copy takes the new plan UUID, plan ID, group UUID and group ID,
                        // plus a UUID of its own.
                        DbCommand cmdCopy = MobileShortSublinksDal.GetCopyCommand(aConn, mModel.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, newuuid);
                        MobileShortSublinksDal.ExecuteNonQuery(cmdCopy);

                        aGridAgent.Add(EDataType.MobileShortSublinks, aNewGroupUUID, newuuid);
                        aTreeStatus.Add(EDataType.MobileShortSublinks, aNewGroupUUID);

                        // Only the new group is recorded, since the old group keeps all its rows.
                        parentDic[aNewGroupUUID] = aNewGroupUUID;
                    }
                }

                // A cancel after the loop returns false and skips the repeat check. Rows already
                // copied remain on aConn for the caller.
                if (aComm.IsCancel) return false;

                if (EditorConfig.IgnoreRepeatCheck == 0 && parentDic.Count > 0)
                {
                    RepeatValid(aConn, parentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #endregion

        #region URL批量修改
        /// <summary>
        /// URL批量修改
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <returns></returns>
        public static AdvEditResult URLEdit(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, URLEditModel aData)
        {
            // Rewrites the URLs of the selected rows in one transaction. The outcome is reported
            // in AdvEditResult.Result instead of being thrown.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();

            try
            {
                #region 批量修改
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Tag, PlanID and LastUpdateTime are always written. The caller's column list is
                // added on top and decides which further columns the update command sets.
                List<string> _UpdateColumns = new List<string> { JW_MobileShortSublinks.Tag, JW_MobileShortSublinks.PlanID, JW_MobileShortSublinks.LastUpdateTime };
                if (aData.Coloums != null)
                {
                    _UpdateColumns.AddRange(aData.Coloums);
                }
                // One timestamp is shared by every row of the batch.
                DateTime _UpdateTime = DateTime.Now;

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Chunks of the selected UUIDs run in parallel. Each row is loaded, changed in
                // memory and written back with its own update command.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (item) =>
                {
                    if (!_TaskResult || aComm.IsCancel) return;
                    DbConnection _Conn = _DBHelper.Conn;

                    try
                    {
                        foreach (long index in item)
                        {
                            // Loads the row's current values, which the URL rules below start
                            // from.
                            var _EditModel = GetByIndex(_Conn, index);

                            // CoverType 1 overwrites all four URLs with the values from aData, the
                            // two web links included.
                            if (aData.CoverType == 1)
                            {
                                _EditModel.Url1 = aData.ShortSublink;
                                _EditModel.Url2 = aData.MSublink;
                                _EditModel.Url3 = aData.WebPCLink;
                                _EditModel.Url4 = aData.WebMLink;
                            }
                            else if (aData.CoverType == 2)
                            {
                                // CoverType 2 replaces the old short and mobile link text in Url1
                                // and Url2 with the new text, and then rebuilds Url3 and Url4 from
                                // the results.
                                _EditModel.Url1 = _EditModel.Url1.ReplaceData(aData.OldShortSublink, aData.ShortSublink, false, false);
                                _EditModel.Url2 = _EditModel.Url2.ReplaceData(aData.OldMLink, aData.MSublink, false, false);
                                // A web link is built from the short link. A leading "/" is kept
                                // after the domain, for example "/a" becomes the PC domain + "/a". A
                                // leading "." is dropped, for example ".x" becomes the PC domain + "x".
                                // Anything else is used as it stands.
                                if (_EditModel.Url1.StartsWith("/"))
                                {
                                    _EditModel.Url3 = AllowDomainFactory.GetPCAllowDomain(aKey)[0] + _EditModel.Url1;
                                }
                                else if (_EditModel.Url1.StartsWith("."))
                                {
                                    _EditModel.Url3 = AllowDomainFactory.GetPCAllowDomain(aKey)[0] + _EditModel.Url1.Substring(1);
                                }
                                else
                                {
                                    _EditModel.Url3 = _EditModel.Url1;
                                }
                                // The mobile web link Url4 follows the same rule from Url2, using
                                // the first mobile allowed domain instead of the PC one.
                                if (_EditModel.Url2.StartsWith("/"))
                                {
                                    _EditModel.Url4 = AllowDomainFactory.GetMobileAllowDomain(aKey)[0] + _EditModel.Url2;
                                }
                                else if (_EditModel.Url2.StartsWith("."))
                                {
                                    _EditModel.Url4 = AllowDomainFactory.GetMobileAllowDomain(aKey)[0] + _EditModel.Url2.Substring(1);
                                }
                                else
                                {
                                    _EditModel.Url4 = _EditModel.Url2;
                                }
                            }
                            else if (aData.CoverType == 3)
                            {
                                // CoverType 3 appends a path segment and adds a "/" only when the
                                // URL does not already end with one. For example, "/a/" plus "b"
                                // gives "/a/b", and "/a" plus "b" also gives "/a/b".
                                if (_EditModel.Url1.EndsWith("/"))
                                {
                                    _EditModel.Url1 = _EditModel.Url1 + aData.ShortSublink;
                                }
                                else
                                {
                                    _EditModel.Url1 = _EditModel.Url1 + "/" + aData.ShortSublink;
                                }
                                if (_EditModel.Url2.EndsWith("/"))
                                {
                                    _EditModel.Url2 = _EditModel.Url2 + aData.MSublink;
                                }
                                else
                                {
                                    _EditModel.Url2 = _EditModel.Url2 + "/" + aData.MSublink;
                                }
                                // The web links are then rebuilt from the new Url1 and Url2 with
                                // the same domain rules as for CoverType 2. For example, "/a/b"
                                // becomes the first PC allowed domain followed by "/a/b".
                                if (_EditModel.Url1.StartsWith("/"))
                                {
                                    _EditModel.Url3 = AllowDomainFactory.GetPCAllowDomain(aKey)[0] + _EditModel.Url1;
                                }
                                else if (_EditModel.Url1.StartsWith("."))
                                {
                                    _EditModel.Url3 = AllowDomainFactory.GetPCAllowDomain(aKey)[0] + _EditModel.Url1.Substring(1);
                                }
                                else
                                {
                                    _EditModel.Url3 = _EditModel.Url1;
                                }
                                if (_EditModel.Url2.StartsWith("/"))
                                {
                                    _EditModel.Url4 = AllowDomainFactory.GetMobileAllowDomain(aKey)[0] + _EditModel.Url2;
                                }
                                else if (_EditModel.Url2.StartsWith("."))
                                {
                                    _EditModel.Url4 = AllowDomainFactory.GetMobileAllowDomain(aKey)[0] + _EditModel.Url2.Substring(1);
                                }
                                else
                                {
                                    _EditModel.Url4 = _EditModel.Url2;
                                }
                            }
                            // Any CoverType other than 1, 2 or 3 leaves the URLs as they are. The
                            // plan ID, tag and update time are still set.
                            _EditModel.PlanID = aData.PlanID;

                            // Only a row tagged Default becomes Update. A row with any other tag
                            // keeps it, so a row still tagged Add stays Add.
                            if (_EditModel.Tag == ETagType.Default)
                            {
                                _EditModel.Tag = ETagType.Update;
                            }
                            _EditModel.LastUpdateTime = _UpdateTime;
                            // The update command is built per row, keyed by the row's UUID, with
                            // the combined column list.
                            var _Cmd = MobileShortSublinksDal.GetUpdateCommand(_Conn, _EditModel.UUID, _UpdateColumns.ToArray());
                            MobileShortSublinksDal.SetParameter(_Cmd, _EditModel, _UpdateColumns.ToArray());

                            MobileShortSublinksDal.ExecuteNonQuery(_Cmd);

                            // Incremented atomically because the chunks run concurrently.
                            Interlocked.Increment(ref _TaskCurrentCount);

                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on any row skips the rest of its chunk, and the other chunks
                        // stop at their next check. The whole edit is then rolled back.
                        _TaskResult = false;
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                });

                // Cancellation or any failure rolls back every row of the batch and returns Result
                // false.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                else
                {
                    // The tree status factory is committed only after the database commit has
                    // returned.
                    _DBHelper.Commit();
                    _TreeStatus.Commit();
                    _EditResult.Result = true;
                    return _EditResult;
                }
                #endregion
            }
            catch (Exception e)
            {
                // Exceptions outside the workers also roll back and are reported as Result false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every exit, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
    }
}
