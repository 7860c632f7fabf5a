/*
 * Copy and cut/paste of guide rows between tree groups, plus a batch edit of URL fields on
 * selected guides. Paste and URLEdit open their own DBHelper transaction. They split the selected
 * keys into chunks, work on the chunks in parallel on the shared connection, and coordinate
 * through a shared result flag (1 means ok, 0 means failed) and a progress counter. Grid and
 * tree-status changes are committed only after the database commit succeeds. ParentDeleteReAdd and
 * ParentPaste instead work on every guide of one old group, using the connection, grid index and
 * tree status supplied by the caller, and neither commit nor roll back. Each path can end with
 * RepeatValid on the affected group keys unless EditorConfig.IgnoreRepeatCheck is nonzero.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.Domain.Config;
using System.Data.Common;
using System.Linq;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 攻略信息表
    /// </summary>
    public partial class BGuides
    {
        #region 左树操作

        #region 删除后重新批量添加[有级联修改]
        /// <summary>
        /// 删除后重新批量添加
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentDeleteReAdd(
        TaskCommand aComm, DbConnection aConn,
        DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus,
        long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            // Re-homes every guide of aOldGroupUUID under aNewPlanUUID/aNewGroupUUID by running
            // CopyCommand per row, then disposes of the source row according to its Tag. It has no
            // transaction of its own, so the caller's aConn, aGridAgent and aTreeStatus hold the
            // changes, and the caller decides whether they persist; a false result leaves any rows
            // already processed in place.
            try
            {
                #region 数据取得

                // Cancellation is checked before any command is built, and again for each row, so
                // a cancelled task returns false without reading further.
                if (aComm.IsCancel)
                {
                    return false;
                }

                //查询数据
                SqlColumn[] lColumns =  new SqlColumn[] { 
                new SqlColumn() {ColumnName=JW_Guides.UUID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.GroupUUID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.Tag, TableName=JW_Guides.TableName},
                };

                //修改数据
                string[] lUpdateColumns = new string[] 
                {
                    JW_Guides.Tag,
                    JW_Guides.LastUpdateTime,
                };

                //记录关联Group列表
                var lParentDic = new ConcurrentDictionary<long, long>();

                //查询条件
                var lWheres = new List<SqlWhere>();
                // Only the group key is filtered on; UUID, GroupUUID and Tag are the only columns
                // read, which is all the per-row logic below needs.
                var lGroupUUID = guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.GroupUUID, aOldGroupUUID);
                lWheres.Add(lGroupUUID);

                //查询执行
                DbCommand lSelectComm = guidesDal.GetSelectCommand(aConn, lWheres, null, null, lColumns);

                //修改Tag
                DbCommand lUpdateComm = ExtendAdRows.UpdateCommand(guidesDal, aConn, lUpdateColumns);

                //物理删除
                DbCommand lDeleteComm = ExtendAdRows.DeleteCommand(guidesDal, aConn);

                #endregion

                // The update and delete commands are built once before the loop and only have
                // their parameters reset per row, so the reader loop reuses them for every guide.
                using (var lReader = guidesDal.ExecuteReader(lSelectComm))
                {
                    if (lReader != null)
                    {
                        while (lReader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            // ReaderToModel fills just the columns in lColumns, so other MGuides
                            // properties keep their defaults here.
                            MGuides lData = new MGuides();
                            ReaderToModel(lReader, lData, lColumns);

                            //逻辑删除、挂到历史
                            var lNewUUID = GuidFactory.GetGuid(aKey);
                            // A fresh key from GuidFactory is passed as the new UUID for each row.
                            // Plan and group IDs are passed as 0 here, unlike ParentPaste, which
                            // passes the real IDs.
                            DbCommand lMoveCommand = CopyCommand(aConn, lData.UUID,
                                aNewPlanUUID, 0,
                                aNewGroupUUID, 0,
                                lNewUUID);
                            guidesDal.ExecuteNonQuery(lMoveCommand);
                            // The new key is registered in the grid index under the target group
                            // right after its command runs, before the source row is changed.
                            aGridAgent.Add(EDataType.Guides, aNewGroupUUID, lNewUUID);

                            //对象更新处理
                            if (lData.Tag == ETagType.Add)
                            {
                                // A source row still tagged Add is physically deleted and its grid
                                // entry dropped. Every other tag is kept and marked Update, so the
                                // row stays in the table with a new timestamp.
                                aGridAgent.Delete(EDataType.Guides, lData.UUID);

                                //物理删除处理
                                guidesDal.SetParameter(lDeleteComm, JW_Guides.UUID, lData.UUID);
                                guidesDal.ExecuteNonQuery(lDeleteComm);
                            }
                            else
                            {
                                //修改Tag
                                lData.Tag = ETagType.Update;
                                // LastUpdateTime is set on the model because SetParameter below
                                // copies lUpdateColumns (Tag, LastUpdateTime) from lData into the
                                // command.
                                lData.LastUpdateTime = DateTime.Now;
                                // The UUID parameter picks the row to update; it is set separately
                                // from the value columns.
                                guidesDal.SetParameter(lUpdateComm, JW_Guides.UUID, lData.UUID);

                                //赋值参数
                                guidesDal.SetParameter(lUpdateComm, lData, lUpdateColumns);
                                guidesDal.ExecuteNonQuery(lUpdateComm);
                            }

                            //父节点ID
                            lParentDic[lData.GroupUUID] = lData.GroupUUID;
                            // The old group is what gets recorded here, both as an edited tree
                            // node and as a RepeatValid target. The dictionary key collapses
                            // repeats, e.g. five rows from group 7 give one entry.
                            aTreeStatus.Add(EDataType.Guides, lData.GroupUUID);
                        }
                    }
                }

                //是否检查重复错误
                if (EditorConfig.IgnoreRepeatCheck == 0 && lParentDic.Count > 0)
                {
                    // Runs only when repeat checking is enabled and at least one row was read;
                    // with an empty old group it is skipped.
                    RepeatValid(aConn, lParentDic.Keys.ToList());
                }

                // Reaching here means every row was processed without cancellation or exception.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as false; no rollback happens here, because
                // the transaction, if any, belongs to the caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #endregion

        #region  粘贴[有级联修改]
        /// <summary>
        /// 粘贴[有级联修改]
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Paste(TaskCommand aComm,
                DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData
                )
        {
            // Entry point for a paste with cascading changes; it only dispatches on
            // aData.EditType.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Copy duplicates the indexed guides into each target group, while Cut moves them
                // via BatchUpdateGroup.
                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy:     //拷贝
                        return PasteCopyGuides(aComm, aKey, aNewGroupUUIDList, aData);
                    case CopyCutPasteType.Cut:      //剪切
                        return PasteCutGuides(aComm, aKey, aNewGroupUUIDList, aData);
                }

                // An EditType other than Copy or Cut falls through and counts as success with
                // nothing changed.
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 复制方式[有级联修改]
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCopyGuides(TaskCommand aComm,
                DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData
                )
        {
            // One DBHelper and one transaction cover all target groups and all parallel chunks, so
            // a failure anywhere rolls back the whole paste.
            var lDBHelper = new DBHelper(aKey);
            // The grid and tree-status factories only buffer changes; they are committed after the
            // database commit further down.
            lDBHelper.BeginTransaction();
            var lGridAgent = new GridIndexFactory(aKey);
            var lTreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 初始化

                // This early return occurs after BeginTransaction, and the finally block still
                // runs ReleaseWriter.
                if (aComm.IsCancel)
                {
                    return false;
                }

                //记录关联Group列表
                var lParentDic = new ConcurrentDictionary<long, long>();

                // Progress total is rows times targets, e.g. 3 selected guides pasted into 2
                // groups gives 6 steps.
                int lTotal = aData.Indexs.Count * aNewGroupUUIDList.Count;
                int lCurrent = 0, lResult = 1;

                #endregion

                #region 按Index、粘贴目标数据处理

                // Target groups are handled one after another; only the chunks within one target
                // run in parallel. A failure flag set while handling one target stops the later
                // ones.
                foreach (var lNewGroupUUID in aNewGroupUUIDList)
                {
                    if (lResult == 0 || aComm.IsCancel)
                    {
                        break;
                    }

                    // The target group row is loaded once per target, and its PlanUUID, PlanID and
                    // ID are reused by every copy into it.
                    MGroup lGroup = BGroup.GetByIndex(lDBHelper.Conn, lNewGroupUUID);

                    //适当分割数据，多任务处理，提高效率
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), LoopData =>
                    {
                        // Each chunk checks the shared flag and cancellation first, so chunks
                        // starting after a failure do no work.
                        if (lResult == 0 || aComm.IsCancel || aComm.IsCancel)
                        {
                            return;
                        }

                        //查询数据
                        SqlColumn[] lColumns =  new SqlColumn[] { 
                        new SqlColumn() {ColumnName=JW_Guides.UUID, TableName=JW_Guides.TableName},
                        new SqlColumn() {ColumnName=JW_Guides.PlanUUID, TableName=JW_Guides.TableName},
                        new SqlColumn() {ColumnName=JW_Guides.PlanID, TableName=JW_Guides.TableName},
                        new SqlColumn() {ColumnName=JW_Guides.GroupUUID, TableName=JW_Guides.TableName},
                        new SqlColumn() {ColumnName=JW_Guides.GroupID, TableName=JW_Guides.TableName},
                        new SqlColumn() {ColumnName=JW_Guides.Tag, TableName=JW_Guides.TableName},
                        };

                        //查询条件
                        var lWheres = new List<SqlWhere>();
                        // Each chunk selects only its own UUIDs through a contain condition on
                        // JW_Guides.UUID.
                        var lIndex = guidesDal.GetWhereContain(ESqlConnectionSign.And, JW_Guides.UUID, LoopData);
                        lWheres.Add(lIndex);

                        // Each chunk builds its own select command on the shared connection, so
                        // every chunk has its own reader.
                        using (var lReader = guidesDal.ExecuteReader(guidesDal.GetSelectCommand(lDBHelper.Conn, lWheres, null, null, lColumns)))
                        {
                            if (lReader != null)
                            {
                                while (lReader.Read())
                                {
                                    // The flag is checked per row as well, so a running chunk
                                    // stops soon after another chunk reports a failure.
                                    if (lResult == 0 || aComm.IsCancel)
                                    {
                                        break;
                                    }

                                    MGuides lData = new MGuides();
                                    ReaderToModel(lReader, lData, lColumns);

                                    //新增数据
                                    var lNewUUID = GuidFactory.GetGuid(aKey);
                                    // lRF is the affected-row count from the command built by
                                    // CopyCommand with the target group's plan and group
                                    // identifiers and a new key.
                                    int lRF = guidesDal.ExecuteNonQuery(CopyCommand(lDBHelper.Conn, lData.UUID, lGroup.PlanUUID, lGroup.PlanID, lNewGroupUUID, lGroup.ID, lNewUUID));
                                    lGridAgent.Add(EDataType.Guides, lNewGroupUUID, lNewUUID);
                                    // A zero count marks the whole paste as failed, which leads to
                                    // a rollback after the loops end.
                                    if (lRF == 0)
                                    {
                                        lResult = 0;
                                    }

                                    //记录编辑状态
                                    lTreeStatus.Add(EDataType.Guides, lNewGroupUUID);

                                    //父节点ID
                                    lParentDic[lNewGroupUUID] = lNewGroupUUID;

                                    //进度++
                                    lCurrent++;
                                    // Progress is reported per row as current over lTotal.
                                    aComm.ReportValue(lCurrent, lTotal);
                                }
                            }
                        }
                    }
                ); }

                #endregion

                #region 完成处理

                //是否检查重复错误
                if (EditorConfig.IgnoreRepeatCheck == 0 && lParentDic.Count > 0)
                {
                    // The repeat check runs inside the still-open transaction, before commit or
                    // rollback is chosen.
                    RepeatValid(lDBHelper.Conn, lParentDic.Keys.ToList());
                }

                // Cancellation or any zero-row copy discards everything; the grid and tree-status
                // buffers are then simply not committed.
                if (aComm.IsCancel || lResult == 0)
                {
                    lDBHelper.Rollback();
                    return false;
                }
                else
                {
                    // The database is committed first, then the grid index, then the tree status,
                    // so those records only change after the data is saved.
                    lDBHelper.Commit();
                    lGridAgent.Commit();
                    lTreeStatus.Commit();
                }

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions roll the transaction back, and the buffered grid and tree changes are
                // never committed.
                lDBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // ReleaseWriter runs on every exit path, including the early cancel return and
                // exceptions.
                lDBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 移动方式[有级联修改]
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCutGuides(TaskCommand aComm,
                DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData
                )
        {
            // Same transaction and commit structure as PasteCopyGuides, but rows are moved into
            // the target group instead of copied.
            var lDBHelper = new DBHelper(aKey);
            lDBHelper.BeginTransaction();
            var lGridAgent = new GridIndexFactory(aKey);
            var lTreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 初始化

                if (aComm.IsCancel)
                {
                    return false;
                }

                //查询数据
                SqlColumn[] lColumns =  new SqlColumn[] { 
                new SqlColumn() {ColumnName=JW_Guides.UUID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.PlanUUID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.PlanID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.GroupUUID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.GroupID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.Tag, TableName=JW_Guides.TableName},
                };

                //修改数据
                string[] lUpdateColumns = new string[] 
                {
                    JW_Guides.Tag,
                    JW_Guides.LastUpdateTime,
                };

                //记录关联Group列表
                var lParentDic = new ConcurrentDictionary<long, long>();

                // Total is again the selected count times the number of target groups.
                int lTotal = aData.Indexs.Count * aNewGroupUUIDList.Count;
                int lCurrent = 0, lResult = 1;

                #endregion

                #region 按Index、粘贴目标数据处理

                foreach (var lNewGroupUUID in aNewGroupUUIDList)
                {
                    if (lResult == 0 || aComm.IsCancel)
                    {
                        break;
                    }

                    // The loaded target group is handed to BatchUpdateGroup together with the
                    // shared grid and tree-status buffers.
                    MGroup lGroup = BGroup.GetByIndex(lDBHelper.Conn, lNewGroupUUID);

                    //适当分割数据，多任务处理，提高效率
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), LoopData =>
                    {
                        // Chunks skip their work once the flag is cleared or the task is
                        // cancelled.
                        if (lResult == 0 || aComm.IsCancel || aComm.IsCancel)
                        {
                            return;
                        }

                        //修改数据
                        var lMoveDatas = GetDataArrayByIndex(lDBHelper.Conn, LoopData);
                        // GetDataArrayByIndex loads the chunk's rows, and BatchUpdateGroup applies
                        // the regrouping together with the grid and tree updates.
                        BatchUpdateGroup(lDBHelper.Conn, lMoveDatas, lGroup, lTreeStatus, lGridAgent);
                        // Progress advances by the chunk size, e.g. chunks of 50 move the counter
                        // 50 at a time.
                        lCurrent += LoopData.Count;
                        aComm.ReportValue(lCurrent, lTotal);
                    }
                  ); }

                #endregion

                #region 完成处理

                //是否检查重复错误
                if (EditorConfig.IgnoreRepeatCheck == 0 && lParentDic.Count > 0)
                {
                    // Runs only if repeat checking is on and lParentDic has entries.
                    RepeatValid(lDBHelper.Conn, lParentDic.Keys.ToList());
                }

                // Cancellation or a cleared flag rolls back all target groups together.
                if (aComm.IsCancel || lResult == 0)
                {
                    lDBHelper.Rollback();
                    return false;
                }
                else
                {
                    lDBHelper.Commit();
                    lGridAgent.Commit();
                    lTreeStatus.Commit();
                }

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                lDBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                lDBHelper.ReleaseWriter();
            }
        }

        #endregion

        #region 粘贴[无级联修改]

        /// <summary>
        /// 粘贴[无级联修改]
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentPaste(TaskCommand aComm,
            DbConnection aConn,
            DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType,
            long aOldGroupUUID,
            long aNewPlanUUID, long aNewPlanID,
            long aNewGroupUUID, long aNewGroupID
            )
        {
            // Paste without cascading changes, for one old group; connection and buffers come from
            // the caller, so nothing is committed here.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Copy leaves the source rows untouched, while Cut also deletes or retags them.
                switch (aEditType)
                {
                    case CopyCutPasteType.Copy:     //拷贝
                        return CopyGuidesToParent(aComm, aConn, aKey, aGridAgent, aTreeStatus,
                                 aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);

                    case CopyCutPasteType.Cut:      //剪切
                        return MoveGuidesToParent(aComm, aConn, aKey, aGridAgent, aTreeStatus,
                                 aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                }

                // Unknown edit types succeed with no change.
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 复制方式[无级联修改]
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CopyGuidesToParent(TaskCommand aComm,
            DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus,
            long aOldGroupUUID,
            long aNewPlanUUID, long aNewPlanID,
            long aNewGroupUUID, long aNewGroupID)
        {
            // Copies every guide of aOldGroupUUID into the target plan and group. Only UUID is
            // read, since the copy command takes all other values from its arguments.
            try
            {
                #region 数据初始化

                if (aComm.IsCancel)
                {
                    return false;
                }

                //查询数据
                SqlColumn[] lColumns =  new SqlColumn[] { 
                new SqlColumn() {ColumnName=JW_Guides.UUID, TableName=JW_Guides.TableName},
                };

                //记录关联Group列表
                var lParentDic = new ConcurrentDictionary<long, long>();

                //查询条件
                var lWheres = new List<SqlWhere>();
                // The filter is equality on the old group key, so every guide in that group is
                // copied.
                var lGroupUUID = guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.GroupUUID, aOldGroupUUID);
                lWheres.Add(lGroupUUID);

                //查询执行
                DbCommand lSelectComm = guidesDal.GetSelectCommand(aConn, lWheres, null, null, lColumns);

                #endregion

                // The reader is disposed when the loop ends, including on an early cancel return.
                using (var lReader = guidesDal.ExecuteReader(lSelectComm))
                {
                    if (lReader != null)
                    {
                        while (lReader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MGuides lData = new MGuides();
                            ReaderToModel(lReader, lData, lColumns);
                            // Each copy gets its own new key, which is also the key registered in
                            // the grid index.
                            var lNewUUID = GuidFactory.GetGuid(aKey);

                            //新增数据
                            DbCommand lCopyCommand = CopyCommand(aConn, lData.UUID,
                                aNewPlanUUID, aNewPlanID,
                                aNewGroupUUID, aNewGroupID,
                                lNewUUID);
                            // The affected-row count is not checked here, unlike PasteCopyGuides.
                            guidesDal.ExecuteNonQuery(lCopyCommand);
                            aGridAgent.Add(EDataType.Guides, aNewGroupUUID, lNewUUID);

                            //记录编辑状态
                            aTreeStatus.Add(EDataType.Guides, aNewGroupUUID);

                            //父节点ID
                            lParentDic[aNewGroupUUID] = aNewGroupUUID;
                        }
                    }
                }

                // Cancellation after the last row still returns false, so the caller can discard
                // the work.
                if (aComm.IsCancel)
                {
                    return false;
                }

                //是否检查重复错误
                if (EditorConfig.IgnoreRepeatCheck == 0 && lParentDic.Count > 0)
                {
                    // Only the target group is checked, because the source group is unchanged by a
                    // copy.
                    RepeatValid(aConn, lParentDic.Keys.ToList());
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
        /// 移动方式[无级联修改]
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool MoveGuidesToParent(TaskCommand aComm,
            DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus,
            long aOldGroupUUID,
            long aNewPlanUUID, long aNewPlanID,
            long aNewGroupUUID, long aNewGroupID)
        {
            // A move is done as a copy into the target followed by deleting or retagging the
            // source row, so the source row's Tag decides how it is retired.
            try
            {
                #region 数据初始化

                if (aComm.IsCancel)
                {
                    return false;
                }

                //查询数据
                SqlColumn[] lColumns =  new SqlColumn[] { 
                new SqlColumn() {ColumnName=JW_Guides.UUID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.PlanUUID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.PlanID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.GroupUUID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.GroupID, TableName=JW_Guides.TableName},
                new SqlColumn() {ColumnName=JW_Guides.Tag, TableName=JW_Guides.TableName},
                };

                //修改数据
                string[] lUpdateColumns = new string[] 
                {
                    JW_Guides.Tag,
                    JW_Guides.LastUpdateTime,
                };

                //记录关联Group列表
                var lParentDic = new ConcurrentDictionary<long, long>();

                //查询条件
                var lWheres = new List<SqlWhere>();
                // Selects every guide in the old group; the extra columns feed the Tag and
                // GroupUUID logic below.
                var lGroupUUID = guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.GroupUUID, aOldGroupUUID);
                lWheres.Add(lGroupUUID);

                //查询执行
                DbCommand lSelectComm = guidesDal.GetSelectCommand(aConn, lWheres, null, null, lColumns);

                //修改Tag
                DbCommand lUpdateComm = ExtendAdRows.UpdateCommand(guidesDal, aConn, lUpdateColumns);

                //物理删除
                DbCommand lDeleteComm = ExtendAdRows.DeleteCommand(guidesDal, aConn);

                #endregion

                // The update and delete commands built above are reused for each row with new
                // parameters.
                using (var lReader = guidesDal.ExecuteReader(lSelectComm))
                {
                    if (lReader != null)
                    {
                        while (lReader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MGuides lData = new MGuides();
                            ReaderToModel(lReader, lData, lColumns);

                            //新增数据
                            var lNewUUID = GuidFactory.GetGuid(aKey);
                            DbCommand lCopyCommand = CopyCommand(aConn, lData.UUID,
                                aNewPlanUUID, aNewPlanID,
                                aNewGroupUUID, aNewGroupID,
                                lNewUUID);
                            // The copy runs before the source row is deleted or retagged, while
                            // the row with lData.UUID is still as it was read.
                            guidesDal.ExecuteNonQuery(lCopyCommand);
                            aGridAgent.Add(EDataType.Guides, aNewGroupUUID, lNewUUID);

                            //记录编辑状态
                            aTreeStatus.Add(EDataType.Guides, aNewGroupUUID);
                            //父节点ID
                            lParentDic[aNewGroupUUID] = aNewGroupUUID;

                            //对象更新处理
                            if (lData.Tag == ETagType.Add)
                            {
                                // Add-tagged source rows are deleted outright and their grid
                                // entries removed; others become Update with a new LastUpdateTime.
                                aGridAgent.Delete(EDataType.Guides, lData.UUID);

                                //物理删除处理
                                guidesDal.SetParameter(lDeleteComm, JW_Guides.UUID, lData.UUID);
                                guidesDal.ExecuteNonQuery(lDeleteComm);
                            }
                            else
                            {
                                //修改Tag
                                lData.Tag = ETagType.Update;
                                lData.LastUpdateTime = DateTime.Now;
                                // The key parameter is set first, then the Tag and LastUpdateTime
                                // values from the model.
                                guidesDal.SetParameter(lUpdateComm, JW_Guides.UUID, lData.UUID);

                                //赋值参数
                                guidesDal.SetParameter(lUpdateComm, lData, lUpdateColumns);
                                guidesDal.ExecuteNonQuery(lUpdateComm);
                            }

                            //记录原父节点编辑状态
                            aTreeStatus.Add(EDataType.Guides, lData.GroupUUID);
                            // Both the old and the new group are recorded, so RepeatValid checks
                            // both sides of the move.
                            lParentDic[lData.GroupUUID] = lData.GroupUUID;
                        }
                    }
                }

                // A late cancellation returns false without running the repeat check.
                if (aComm.IsCancel)
                {
                    return false;
                }

                //是否检查重复错误
                if (EditorConfig.IgnoreRepeatCheck == 0 && lParentDic.Count > 0)
                {
                    // The keys are distinct groups, e.g. moving 10 rows from group 4 to group 9
                    // checks [9, 4].
                    RepeatValid(aConn, lParentDic.Keys.ToList());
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

        #endregion

        #region 网址批量编辑[isOK]
        /// <summary>
        /// 网址批量修改
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult URLEdit(TaskCommand aComm,
            DBKey aKey, List<long> aSelectedUuid, URLEditModel aData)
        {
            // URL batch edit: one transaction covers all selected guides, and the outcome is
            // returned in AdvEditResult.Result rather than as a plain bool.
            var lDBHelper = new DBHelper(aKey);
            lDBHelper.BeginTransaction();
            // Only tree status is buffered here; URL edits do not touch the grid index.
            var lTreeStatus = new TreeEditStatusFactory(aKey);
            var lEditResult = new AdvEditResult();
            try
            {
                #region 数据初始化

                if (aComm.IsCancel)
                {
                    lEditResult.Result = false;
                    return lEditResult;
                }

                // Tag and LastUpdateTime are always written, and the caller's extra columns are
                // appended to them.
                List<string> lUpdateColumns = new List<string>() 
                {
                    JW_Guides.Tag,
                    JW_Guides.LastUpdateTime,
                };
                // A null column list leaves only the two base columns to write.
                if (aData.Coloums != null)
                {
                    lUpdateColumns.AddRange(aData.Coloums);
                }

                DateTime lUpdateTime = DateTime.Now;

                // Progress total is the number of selected UUIDs.
                int lTotal = aSelectedUuid.Count;
                int lCurrent = 0, lResult = 1;

                #endregion

                // Chunks run in parallel on the shared connection, and a zero result from any
                // Write marks the whole edit as failed.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), LoopData =>
                {
                    if (lResult == 0 || aComm.IsCancel)
                    {
                        return;
                    }

                    // Rows for the chunk are loaded by key; UUIDs that are not found simply
                    // contribute fewer rows.
                    var lMoveDatas = GetDataArrayByIndex(lDBHelper.Conn, LoopData);
                    // Progress counts loaded rows and is reported before the write, so it moves
                    // ahead of the saved data.
                    lCurrent += lMoveDatas.Count;
                    aComm.ReportValue(lCurrent, lTotal);

                    // SetURL applies the edit model to each loaded row in memory before the batch
                    // write.
                    lMoveDatas.ForEach(aModel =>
                    {
                        // Changes here reach the database only through Write and the columns
                        // listed in lUpdateColumns.
                        SetURL(aModel, aData);
                    });

                    //批量处理
                    if (Write(lDBHelper.Conn, lUpdateColumns, lMoveDatas, lTreeStatus) == 0)
                    {
                        lResult = 0;
                    }
                }
                );

                // Cancellation or any failed chunk rolls back all URL changes and reports Result
                // false.
                if (aComm.IsCancel || lResult == 0)
                {
                    lDBHelper.Rollback();
                    lEditResult.Result = false;
                    return lEditResult;
                }
                else
                {
                    // Tree status is committed only after the database commit.
                    lDBHelper.Commit();
                    lTreeStatus.Commit();
                }

                lEditResult.Result = true;
                return lEditResult;
            }
            catch (Exception ex)
            {
                // Exceptions roll back, are logged, and are reported as a false result rather than
                // thrown.
                lDBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                lEditResult.Result = false;
                return lEditResult;
            }
            finally
            {
                // The writer is released on every exit path, success or failure.
                lDBHelper.ReleaseWriter();
            }
        }
        #endregion
    }
}
