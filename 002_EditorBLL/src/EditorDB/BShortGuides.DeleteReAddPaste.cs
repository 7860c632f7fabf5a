/*
 * Re-creates short-guide rows under fresh UUIDs, either in place (delete then re-add) or beneath
 * other groups (paste). Every path reads source rows through guideDal, inserts a copy with a
 * GuidFactory UUID through ExtendAdRows.CopyCommand, records the new row in a GridIndexFactory and
 * the touched group in a TreeEditStatusFactory. Except for plain copies, each path then deletes
 * source rows tagged Add or marks the others Update. DeleteReAdd and the two private Paste helpers
 * open their own DBHelper transaction and commit the database, grid agent and tree status
 * together. ParentDeleteReAdd and ParentPaste's helpers run on the caller's connection and agents
 * and commit nothing, while Paste and ParentPaste only dispatch on the cut/copy type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    ///简要报告指令
    /// </summary>
    public partial class BShortGuides
    {
        #region 删除后重新添加

        /// <summary>
        /// 删除后重新添加
        /// </summary>
        /// <param name="aComm">进度信息</param>
        /// <param name="aKey">数据库标识</param>
        /// <param name="aSelectUuids">数据标识列表</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<Int64> aSelectUuids)
        {
            // Keeps the whole operation in one transaction: it reads the selected rows in parallel
            // chunks, inserts a copy of each under a new UUID, then deletes or re-tags the source
            // row. For example, row A tagged Add and row B with any other tag yield copies A' and
            // B'; A is deleted and dropped from the grid index, and B is kept with Tag Update. An
            // empty selection processes nothing and still commits and returns true.
            var _DBHelper = new DBHelper(aKey);
            // The transaction begins before the try, so every exit from the try block reaches the
            // finally that releases the writer.
            _DBHelper.BeginTransaction();

            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            // A cancel seen here returns false before any row is read; the finally block still
            // releases the writer.
            try
            {
                //是否取消
                if (aComm.IsCancel) { return false; }

                //需要查询的列
                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_ShortGuides.UUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.PlanUUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.PlanID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.GroupUUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.GroupID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.Tag, TableName = JW_ShortGuides.TableName},
                };

                //需要修改的列
                var _UpdateColumns = new[]
                {
                    JW_ShortGuides.Tag,
                    JW_ShortGuides.LastUpdateTime
                };

                //数量
                var _TaskTotalNumber = aSelectUuids.Count;
                var _TaskCurrentNumber = 0;
                // The selected UUIDs are split into chunks according to EditorConfig.TaskCount,
                // and Parallel.ForEach runs the chunks concurrently; _TaskResult and the cancel
                // flag are checked after all chunks finish to choose between rollback and commit.
                var _TaskResult = true;

                //启动线程处理数据
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aItemUuids =>
                {
                    //重新引用传入
                    var _DBHelperCall = _DBHelper;
                    // These locals alias the same shared DBHelper, grid agent and tree status; no
                    // chunk gets its own instance, so every chunk writes through one connection
                    // and one pair of agents.
                    var _GridAgentCall = _GridAgent;
                    var _TreeStatusCall = _TreeStatus;

                    //查找数据记录集
                    var _SelectCommandServer = guideDal.GetSelectCommand(_DBHelperCall.Conn, new List<SqlWhere>()
                    {
                        guideDal.GetWhereContain(ESqlConnectionSign.And,JW_ShortGuides.UUID, aItemUuids),

                    }, null, null, _SelectColumns);
                    //修改命令
                    var _UpdateCommand = ExtendAdRows.UpdateCommand(guideDal, _DBHelperCall.Conn, _UpdateColumns);
                    //删除命令
                    var _DeleteCommand = ExtendAdRows.DeleteCommand(guideDal, _DBHelperCall.Conn);
                    //服务器上的分目数据
                    var _SelectDetailStateServer = guideDal.ExecuteReader(_SelectCommandServer);
                    // Each chunk queries its UUIDs with a single contain condition; a null reader
                    // skips the chunk without raising an error.
                    if (_SelectDetailStateServer != null)
                    {
                        // Cancelling breaks only this chunk's read loop; the rollback happens
                        // after Parallel.ForEach, when the cancel flag is checked again.
                        while (_SelectDetailStateServer.Read())
                        {
                            //是否取消
                            if (aComm.IsCancel) { break; }

                            //取得当前页的模型
                            var _M = new MShortGuides();
                            // The model is filled from the six selected columns; UUID, Tag and
                            // GroupUUID are the ones used below.
                            ReaderToModel(_SelectDetailStateServer, _M, _SelectColumns);

                            //替换掉之前的数据生成新UUID
                            var _NewUUID = GuidFactory.GetGuid(aKey);
                            // This overload receives only the source and new UUIDs, whereas the
                            // paste paths also pass the target plan and group values.
                            var _InsertCommand = ExtendAdRows.CopyCommand(guideDal, _DBHelperCall.Conn, _M.UUID, _NewUUID);
                            // The copy runs before the source is deleted or re-tagged, so the
                            // source row still exists when the copy command executes.
                            guideDal.ExecuteNonQuery(_InsertCommand);

                            //添加添加表
                            _GridAgentCall.Add(EDataType.ShortGuides, 0, _NewUUID);

                            //本次或和任务板块中添加的，且之前已经删除 删除表
                            if (_M.Tag == ETagType.Add)
                            {
                                // A source tagged Add is removed from the grid index and deleted
                                // with the shared delete command, so only its new copy remains.
                                _GridAgentCall.Delete(EDataType.ShortGuides, _M.UUID);
                                guideDal.SetParameter(_DeleteCommand, JW_ShortGuides.UUID, _M.UUID);
                                // The delete and update commands are built once per chunk and
                                // reused for every row, with the UUID parameter set again before
                                // each execution.
                                guideDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                // Any other tag is overwritten with Update and the time is
                                // stamped, so the source row stays but is marked as changed.
                                _M.Tag = ETagType.Update;
                                _M.LastUpdateTime = DateTime.Now;
                                guideDal.SetParameter(_UpdateCommand, JW_ShortGuides.UUID, _M.UUID);
                                // Only Tag and LastUpdateTime are bound from the model, matching
                                // the columns the update command was built with.
                                guideDal.SetParameter(_UpdateCommand, _M, _UpdateColumns);
                                guideDal.ExecuteNonQuery(_UpdateCommand);
                            }

                            //状态中添加GroupUUID为父目录
                            _TreeStatusCall.Add(EDataType.ShortGuides, _M.GroupUUID);
                        }
                    }
                });
                // Because a cancel inside a chunk only breaks that chunk's loop, this check is
                // what turns a mid-run cancel into a rollback of every chunk's inserts, deletes
                // and updates.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    // The database commits first; the grid agent and tree status are committed
                    // only after it, and never on the rollback or exception paths.
                    _DBHelper.Commit();
                    _GridAgent.Commit();
                    _TreeStatus.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception from any chunk reaches here, since Parallel.ForEach rethrows it
                // wrapped in an AggregateException; the whole transaction is rolled back and the
                // error is logged.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every path out of the try block, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 根据删除变添加
        /// </summary>
        /// <param name="aComm">进度信息</param>
        /// <param name="aConn">数据库链接</param>
        /// <param name="aKey">唯一标识</param>
        /// <param name="aGridAgent">添加删除记录添加删除</param>
        /// <param name="aTreeStatus">数据树编辑状态</param>
        /// <param name="aOldGroupUUID">旧组UUID</param>
        /// <param name="aNewPlanUUID">新文件UUID</param>
        /// <param name="aNewGroupUUID">新组UUID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, Int64 aOldGroupUUID, Int64 aNewPlanUUID, Int64 aNewGroupUUID)
        {
            // Re-adds every row of the old group under the new plan and group UUIDs, using the
            // caller's connection, grid agent and tree status. It begins, commits and rolls back
            // nothing itself, so the caller decides what happens to changes already made when it
            // returns false. The copy receives 0 for both the plan ID and the group ID.
            try
            {
                //是否取消
                if (aComm.IsCancel) { return false; }

                //需要查询的列
                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_ShortGuides.UUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.GroupUUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.Tag, TableName = JW_ShortGuides.TableName},
                };

                //需要修改的列
                var _UpdateColumns = new[]
                {
                    JW_ShortGuides.Tag,
                    JW_ShortGuides.LastUpdateTime
                };

                //服务器上的父辈数据
                var _ServerParentDic = new ConcurrentDictionary<Int64, Int64>();

                //条件处理
                var _SqlWheres = new List<SqlWhere>();
                //文件UUID
                var _SqlWhere = guideDal.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.GroupUUID, aOldGroupUUID);
                // The only filter is GroupUUID equal to aOldGroupUUID, so every row read back
                // carries that group, and the parent set built below holds at most that one key.
                _SqlWheres.Add(_SqlWhere);

                //查找数据记录集
                var _SelectCommandServer = guideDal.GetSelectCommand(aConn, _SqlWheres, null, null, _SelectColumns);
                //修改命令
                var _UpdateCommand = ExtendAdRows.UpdateCommand(guideDal, aConn, _UpdateColumns);
                //删除命令
                var _DeleteCommand = ExtendAdRows.DeleteCommand(guideDal, aConn);
                //服务器上的分目数据
                using (var _SelectDetailStateServer = guideDal.ExecuteReader(_SelectCommandServer))
                {
                    // The using block disposes the reader, including when a cancel returns from
                    // inside the loop.
                    if (_SelectDetailStateServer != null)
                    {
                        // A cancel returns false at once, leaving rows already copied and
                        // re-tagged on the caller's connection.
                        while (_SelectDetailStateServer.Read())
                        {
                            //是否取消
                            if (aComm.IsCancel) { return false; }

                            //取得当前页的模型
                            var _M = new MShortGuides();
                            ReaderToModel(_SelectDetailStateServer, _M, _SelectColumns);

                            //生成新UUID 只保存关联组目的
                            var _NewUUID = GuidFactory.GetGuid(aKey);
                            // The new row receives the new plan UUID and group UUID, with 0 passed
                            // for both IDs.
                            var _InsertCommand = ExtendAdRows.CopyCommand(guideDal, aConn, _M.UUID, _NewUUID, aNewPlanUUID, 0, aNewGroupUUID, 0);
                            guideDal.ExecuteNonQuery(_InsertCommand);

                            //添加添加表
                            aGridAgent.Add(EDataType.ShortGuides, aNewGroupUUID, _NewUUID);

                            //本次或和任务板块中添加的，且之前已经删除 删除表
                            if (_M.Tag == ETagType.Add)
                            {
                                // As in DeleteReAdd, a source tagged Add is removed from the grid
                                // index and deleted; any other source is kept and tagged Update.
                                aGridAgent.Delete(EDataType.ShortGuides, _M.UUID);
                                guideDal.SetParameter(_DeleteCommand, JW_ShortGuides.UUID, _M.UUID);
                                guideDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                _M.Tag = ETagType.Update;
                                _M.LastUpdateTime = DateTime.Now;
                                guideDal.SetParameter(_UpdateCommand, JW_ShortGuides.UUID, _M.UUID);
                                guideDal.SetParameter(_UpdateCommand, _M, _UpdateColumns);
                                // The update command is built once before the loop and reused for
                                // every row, with its parameters set again each time.
                                guideDal.ExecuteNonQuery(_UpdateCommand);
                            }
                            //统计服务器父级
                            _ServerParentDic[_M.GroupUUID] = _M.GroupUUID;

                            //状态中添加GroupUUID为父目录
                            aTreeStatus.Add(EDataType.ShortGuides, _M.GroupUUID);
                        }
                    }
                }

                //数据重名验证 不给组织验证
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ServerParentDic.Count > 0)
                {
                    //验证
                    RepeatValid(aConn, _ServerParentDic.Keys.ToList());
                }

                // Reaching here means the loop and, when EditorConfig.IgnoreRepeatCheck is 0 and
                // at least one row was read, the duplicate-name check over the collected groups
                // finished without throwing.
                return true;
            }
            catch (Exception ex)
            {
                // Only logging happens here; because the caller owns the connection, nothing is
                // rolled back in this method.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        #endregion

        #region 粘贴

        /// <summary>
        /// 粘贴
        /// </summary>
        /// <param name="aComm">进度信息</param>
        /// <param name="aKey">数据库标识</param>
        /// <param name="aNewGroupUUIDList">新父组UUID标识列表</param>
        /// <param name="aData">数据</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Paste(TaskCommand aComm, DBKey aKey,List<Int64> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Only checks cancellation and dispatches on aData.EditType; any type other than Cut
            // or Copy returns true without changing data.
            try
            {
                //是否取消
                if (aComm.IsCancel) { return false; }

                switch (aData.EditType)
                {
                    // Cut puts copies under each target group and then deletes or re-tags the
                    // source rows.
                    case CopyCutPasteType.Cut:
                        {
                            return PasteIndexedGroups(aComm, aKey, aNewGroupUUIDList, aData);
                        }
                    // Copy leaves the sources untouched and only inserts new rows.
                    case CopyCutPasteType.Copy:
                        {
                            return PasteGroupsWithParents(aComm, aKey, aNewGroupUUIDList, aData);
                        }
                    default:
                        {
                            return true;
                        }
                }
            }
            catch (Exception ex)
            {
                // Both helpers catch exceptions inside their own try blocks, so this mainly sees
                // failures raised outside them, such as while a helper opens its transaction.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        ///  复制粘贴
        /// </summary>
        /// <param name="aComm">进度消息</param>
        /// <param name="aKey">唯一标识</param>
        /// <param name="aNewGroupUUIDList">新父组UUID标识列表</param>
        /// <param name="aData">数据</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteGroupsWithParents(TaskCommand aComm, DBKey aKey, List<Int64> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Inserts a copy of every indexed guide under each target group in one transaction and
            // never changes the sources. With 4 indexes and 2 target groups, 8 rows are inserted,
            // each with its own GuidFactory UUID, and the duplicate check later covers both target
            // groups.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                //是否取消
                if (aComm.IsCancel) { return false; }

                //服务器上的父辈数据
                var _ServerParentDic = new ConcurrentDictionary<Int64, Int64>();

                //数量
                var _TaskTotalNumber = aData.Indexs.Count * aNewGroupUUIDList.Count;
                var _TaskCurrentNumber = 0;
                // Target groups are processed one after another, and only the items inside each
                // group are split into parallel chunks, so the parent group loaded for a pass
                // stays fixed for all of that pass's chunks.
                var _TaskResult = true;

                //添加次数循环处理
                foreach (var _NewGroupUUID in aNewGroupUUIDList)
                {
                    //是否取消
                    if (!_TaskResult || aComm.IsCancel) { break; }

                    //父组模型
                    var _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, _NewGroupUUID);

                    //子表数据迭代
                    Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), _ItemIndex =>
                    {
                        //重新引用传入
                        var _DBHelperCall = _DBHelper;
                        // The parent group loaded for this target supplies the plan UUID, plan ID,
                        // group UUID and group ID that every copy in this pass receives.
                        var _GridAgentCall = _GridAgent;
                        var _TreeStatusCall = _TreeStatus;
                        var _ParentGroupCall = _ParentGroup;

                        //需要查询的列
                        var _SelectColumns = new SqlColumn[]
                        {
                            new SqlColumn(){ColumnName = JW_ShortGuides.UUID, TableName = JW_ShortGuides.TableName},
                        };

                        //条件处理
                        var _SqlWheres = new List<SqlWhere>();
                        //数据UUID
                        var _SqlWhere = guideDal.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, _ItemIndex);
                        // Only the UUID column is selected, since the copy is built from the
                        // source UUID and the target group's values; the source tag and group are
                        // not used on this path.
                        _SqlWheres.Add(_SqlWhere);

                        //查询
                        var _SelectCommandServer = guideDal.GetSelectCommand(_DBHelperCall.Conn, _SqlWheres, null, null, _SelectColumns);

                        //服务器上的分目数据
                        var _SelectDetailStateServer = guideDal.ExecuteReader(_SelectCommandServer);
                        if (_SelectDetailStateServer != null)
                        {
                            // A cancel ends this chunk's loop, the outer foreach stops before the
                            // next target group, and the final check rolls everything back.
                            while (_SelectDetailStateServer.Read())
                            {
                                //是否取消
                                if (aComm.IsCancel) { break; }

                                //取得当前页的模型
                                var _M = new MShortGuides();
                                ReaderToModel(_SelectDetailStateServer, _M, _SelectColumns);

                                //生成新UUID 和 和和UUID 
                                var _NewUUID = GuidFactory.GetGuid(aKey);
                                // Unlike DeleteReAdd, the copy receives the target group's plan
                                // and group identifiers.
                                var _InsertCommand = ExtendAdRows.CopyCommand(guideDal, _DBHelperCall.Conn, _M.UUID, _NewUUID, _ParentGroupCall.PlanUUID, _ParentGroupCall.PlanID, _ParentGroupCall.UUID, _ParentGroupCall.ID);
                                guideDal.ExecuteNonQuery(_InsertCommand);

                                //添加添加表
                                _GridAgentCall.Add(EDataType.ShortGuides, _ParentGroupCall.UUID, _NewUUID);
                                // The tree status and the parent set record the target group
                                // rather than the source group, because sources are not touched.
                                _TreeStatusCall.Add(EDataType.ShortGuides, _ParentGroupCall.UUID);

                                //统计服务器父级
                                _ServerParentDic[_ParentGroupCall.UUID] = _ParentGroupCall.UUID;
                            }
                        }
                    });
                }

                //数据重名验证
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ServerParentDic.Count > 0)
                {
                    //验证
                    RepeatValid(_DBHelper.Conn, _ServerParentDic.Keys.ToList());
                }

                // The duplicate check above runs before this decision, so a check that throws goes
                // to the catch and rolls back instead of committing.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    // Same order as DeleteReAdd: the database commits first, then the grid agent
                    // and the tree status.
                    _DBHelper.Commit();
                    _GridAgent.Commit();
                    _TreeStatus.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Rolls back the inserts of every target group, since all passes share this one
                // transaction.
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
        /// 剪切粘贴
        /// </summary>
        /// <param name="aComm">进度消息</param>
        /// <param name="aKey">唯一标识</param>
        /// <param name="aNewGroupUUIDList">新父组UUID标识列表</param>
        /// <param name="aData">数据</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteIndexedGroups(TaskCommand aComm, DBKey aKey,List<Int64> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // The cut path: for each target group it copies every indexed guide under that group,
            // then deletes sources tagged Add or marks the others Update. It combines the
            // per-target loop of the copy path with the source handling of DeleteReAdd, all inside
            // one transaction.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                //是否取消 
                if (aComm.IsCancel) { return false; }

                //需要查询的列
                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_ShortGuides.UUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.PlanUUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.PlanID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.GroupUUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.GroupID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.Tag, TableName = JW_ShortGuides.TableName},
                };

                //需要修改的列
                var _UpdateColumns = new[]
                {
                    JW_ShortGuides.Tag,
                    JW_ShortGuides.LastUpdateTime
                };


                //服务器上的父辈数据
                var _ServerParentDic = new ConcurrentDictionary<Int64, Int64>();

                //数量
                var _TaskTotalNumber = aData.Indexs.Count * aNewGroupUUIDList.Count;
                var _TaskCurrentNumber = 0;
                // Tag and GroupUUID are selected as well as UUID, because the source handling and
                // the parent set below need both.
                var _TaskResult = true;

                //添加次数循环处理
                foreach (var _NewGroupUUID in aNewGroupUUIDList)
                {
                    //是否取消
                    if (!_TaskResult || aComm.IsCancel) { break; }

                    //父组模型
                    var _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, _NewGroupUUID);

                    //子表数据迭代
                    Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), _ItemIndex =>
                    {
                        //重新引用传入
                        var _DBHelperCall = _DBHelper;
                        var _GridAgentCall = _GridAgent;
                        var _TreeStatusCall = _TreeStatus;
                        // As in the copy path, the chunks share the connection, the agents and
                        // this pass's parent group; the update and delete commands below are built
                        // per chunk.
                        var _ParentGroupCall = _ParentGroup;

                        //条件处理
                        var _SqlWheres = new List<SqlWhere>();
                        //数据UUID
                        var _SqlWhere = guideDal.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, _ItemIndex);
                        _SqlWheres.Add(_SqlWhere);

                        //查询
                        var _SelectCommandServer = guideDal.GetSelectCommand(_DBHelperCall.Conn, _SqlWheres, null, null, _SelectColumns);
                        //修改命令
                        var _UpdateCommand = ExtendAdRows.UpdateCommand(guideDal, _DBHelperCall.Conn, _UpdateColumns);
                        //删除命令
                        var _DeleteCommand = ExtendAdRows.DeleteCommand(guideDal, _DBHelperCall.Conn);
                        //服务器上的分目数据
                        var _SelectDetailStateServer = guideDal.ExecuteReader(_SelectCommandServer);
                        if (_SelectDetailStateServer != null)
                        {
                            while (_SelectDetailStateServer.Read())
                            {
                                //是否取消
                                if (aComm.IsCancel) { break; }

                                //取得当前页的模型
                                var _M = new MShortGuides();
                                ReaderToModel(_SelectDetailStateServer, _M, _SelectColumns);

                                //生成新UUID 和 和和UUID 
                                var _NewUUID = GuidFactory.GetGuid(aKey);
                                // The new row receives the target parent group's plan and group
                                // identifiers.
                                var _InsertCommand = ExtendAdRows.CopyCommand(guideDal, _DBHelperCall.Conn, _M.UUID, _NewUUID, _ParentGroupCall.PlanUUID, _ParentGroupCall.PlanID, _ParentGroupCall.UUID, _ParentGroupCall.ID);
                                guideDal.ExecuteNonQuery(_InsertCommand);

                                //添加添加表
                                _GridAgentCall.Add(EDataType.ShortGuides, _ParentGroupCall.UUID, _NewUUID);

                                //服务器上时改动，本地生成的新更改成添加
                                if (_M.Tag == ETagType.Add)
                                {
                                    // A source tagged Add is removed from the grid index and
                                    // deleted; any other source is kept and marked Update with the
                                    // current time.
                                    _GridAgentCall.Delete(EDataType.ShortGuides, _M.UUID);
                                    guideDal.SetParameter(_DeleteCommand, JW_ShortGuides.UUID, _M.UUID);
                                    guideDal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    _M.Tag = ETagType.Update;
                                    _M.LastUpdateTime = DateTime.Now;
                                    guideDal.SetParameter(_UpdateCommand, JW_ShortGuides.UUID, _M.UUID);
                                    guideDal.SetParameter(_UpdateCommand, _M, _UpdateColumns);
                                    guideDal.ExecuteNonQuery(_UpdateCommand);
                                }

                                //状态中添加被粘贴表
                                _TreeStatusCall.Add(EDataType.ShortGuides, _ParentGroupCall.UUID);
                                // Both the target group and the source's own group go into the
                                // parent set, so the duplicate check covers the destination and
                                // the group each item came from.
                                _ServerParentDic[_ParentGroupCall.UUID] = _ParentGroupCall.UUID;

                                //统计服务器父级
                                _ServerParentDic[_M.GroupUUID] = _M.GroupUUID;
                            }
                        }

                    });
                }

                //数据重名验证
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ServerParentDic.Count > 0)
                {
                    //验证
                    RepeatValid(_DBHelper.Conn, _ServerParentDic.Keys.ToList());
                }

                // A cancel in any chunk or between target groups ends up here and rolls back every
                // copy, delete and update.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    // Database first, then the grid agent and the tree status, so the agents
                    // commit only with the data.
                    _DBHelper.Commit();
                    _GridAgent.Commit();
                    _TreeStatus.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Rolls back the work of every target group, since all passes share this
                // transaction.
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
        /// 粘贴后重新添加
        /// </summary>
        /// <param name="aComm">进度信息</param>
        /// <param name="aConn">数据库链接</param>
        /// <param name="aKey">唯一标识</param>
        /// <param name="aGridAgent">添加删除记录添加删除</param>
        /// <param name="aTreeStatus">数据树编辑状态</param> 
        /// <param name="aEditType">编辑类型</param>
        /// <param name="aOldGroupUUID">旧组UUID</param>
        /// <param name="aNewPlanUUID">新文件UUID</param>
        /// <param name="aNewPlanID">新文件ID</param>
        /// <param name="aNewGroupUUID">新组UUID</param>
        /// <param name="aNewGroupID">新的ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, Int64 aOldGroupUUID, Int64 aNewPlanUUID,Int64 aNewPlanID, Int64 aNewGroupUUID, Int64 aNewGroupID)
        {
            // Checks cancellation and dispatches on aEditType, passing the caller's connection,
            // agents and new plan and group identifiers through unchanged; types other than Cut
            // and Copy return true.
            try
            {
                //是否取消
                if (aComm.IsCancel) { return false; }

                switch (aEditType)
                {
                    case CopyCutPasteType.Cut:
                        {
                            // Cut copies the old group's rows under the new group and then deletes
                            // or re-tags the sources.
                            return  CopyGuidesWithStatus(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                        }
                    case CopyCutPasteType.Copy:
                        {
                            // Copy only inserts copies; the old group's rows stay as they are.
                            return  CopyGuides(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID );
                        }
                    default:
                        {
                            return true;
                        }
                }
            }
            catch (Exception ex)
            {
                // Both helpers catch their own exceptions and return false, so this catch only
                // sees failures raised outside them.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }



        /// <summary>
        /// 父级剪切
        /// </summary>
        /// <param name="aComm">进度信息</param>
        /// <param name="aConn">数据库链接</param>
        /// <param name="aKey">唯一标识</param>
        /// <param name="aGridAgent">添加删除记录添加删除</param>
        /// <param name="aTreeStatus">数据树编辑状态</param>
        /// <param name="aOldGroupUUID">旧组UUID</param> 
        /// <param name="aNewPlanUUID">新文件UUID</param>
        /// <param name="aNewPlanID">新文件ID</param>
        /// <param name="aNewGroupUUID">新组UUID</param>
        /// <param name="aNewGroupID">新的ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CopyGuidesWithStatus(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, Int64 aOldGroupUUID, Int64 aNewPlanUUID, Int64 aNewPlanID, Int64 aNewGroupUUID, Int64 aNewGroupID)
        {
            // Moves every row of the old group to the new plan and group on the caller's
            // connection and commits nothing. Unlike ParentDeleteReAdd, it passes the real new
            // plan and group IDs, and it records both the new and the old group in the tree status
            // and the parent set.
            try
            {
                //是否取消
                if (aComm.IsCancel) { return false; }

                //需要查询的列
                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_ShortGuides.UUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.PlanUUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.PlanID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.GroupUUID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.GroupID, TableName = JW_ShortGuides.TableName},
                    new SqlColumn(){ColumnName = JW_ShortGuides.Tag, TableName = JW_ShortGuides.TableName},
                };

                //需要修改的列
                var _UpdateColumns = new[]
                {
                    JW_ShortGuides.Tag,
                    JW_ShortGuides.LastUpdateTime
                };


                //服务器上的父辈数据
                var _ServerParentDic = new ConcurrentDictionary<Int64, Int64>();

                //条件处理
                var _SqlWheres = new List<SqlWhere>();
                //文件UUID
                var _SqlWhere = guideDal.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.GroupUUID, aOldGroupUUID);
                _SqlWheres.Add(_SqlWhere);

                //查询
                var _SelectCommandServer = guideDal.GetSelectCommand(aConn, _SqlWheres, null, null, _SelectColumns);
                //修改命令
                var _UpdateCommand = ExtendAdRows.UpdateCommand(guideDal, aConn, _UpdateColumns);
                //删除命令
                var _DeleteCommand = ExtendAdRows.DeleteCommand(guideDal, aConn);
                // The reader is disposed when the using block exits, including on a cancel return
                // from inside the loop.
                using (var _SelectDetailStateServer = guideDal.ExecuteReader(_SelectCommandServer))
                {
                    //服务器上的分目数据
                    if (_SelectDetailStateServer != null)
                    {
                        // Cancellation returns false immediately, leaving the changes from earlier
                        // rows on the caller's connection.
                        while (_SelectDetailStateServer.Read())
                        {
                            //是否取消
                            if (aComm.IsCancel) { return false; }

                            //取得当前页的模型
                            var _M = new MShortGuides();
                            ReaderToModel(_SelectDetailStateServer, _M, _SelectColumns);

                            //生成新UUID 和 和和UUID 
                            var _NewUUID = GuidFactory.GetGuid(aKey);
                            var _InsertCommand = ExtendAdRows.CopyCommand(guideDal, aConn, _M.UUID, _NewUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                            guideDal.ExecuteNonQuery(_InsertCommand);

                            //添加添加表
                            aGridAgent.Add(EDataType.ShortGuides, aNewGroupUUID, _NewUUID);
                            // The new group is recorded as soon as its copy is inserted, before
                            // the source row is handled.
                            aTreeStatus.Add(EDataType.ShortGuides, aNewGroupUUID);
                            _ServerParentDic[aNewGroupUUID] = aNewGroupUUID;

                            //服务器上时改动，本地生成的新更改成添加
                            if (_M.Tag == ETagType.Add)
                            {
                                // Same source rule as the other cut paths: a row tagged Add is
                                // dropped from the grid index and deleted, and any other row is
                                // tagged Update.
                                aGridAgent.Delete(EDataType.ShortGuides, _M.UUID);
                                guideDal.SetParameter(_DeleteCommand, JW_ShortGuides.UUID, _M.UUID);
                                guideDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                _M.Tag = ETagType.Update;
                                _M.LastUpdateTime = DateTime.Now;
                                guideDal.SetParameter(_UpdateCommand, JW_ShortGuides.UUID, _M.UUID);
                                guideDal.SetParameter(_UpdateCommand, _M, _UpdateColumns);
                                guideDal.ExecuteNonQuery(_UpdateCommand);
                            }

                            //状态中添加被粘贴表
                            aTreeStatus.Add(EDataType.ShortGuides, _M.GroupUUID);

                            //统计服务器父级
                            _ServerParentDic[_M.GroupUUID] = _M.GroupUUID;
                        }
                    }
                }

                //是否取消
                if (aComm.IsCancel) { return false; }

                //数据重名验证
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ServerParentDic.Count > 0)
                {
                    //验证
                    RepeatValid(aConn, _ServerParentDic.Keys.ToList());
                }

                // A cancel that arrives after the loop is caught by the check placed before the
                // duplicate validation, so the validation runs only after a pass completes.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; rolling back is left to whoever owns aConn.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 父级粘贴
        /// </summary>
        /// <param name="aComm">进度信息</param>
        /// <param name="aConn">数据库链接</param>
        /// <param name="aKey">唯一标识</param>
        /// <param name="aGridAgent">添加删除记录添加删除</param>
        /// <param name="aTreeStatus">数据树编辑状态</param>
        /// <param name="aOldGroupUUID">旧组UUID</param> 
        /// <param name="aNewPlanUUID">新文件UUID</param>
        /// <param name="aNewPlanID">新文件ID</param>
        /// <param name="aNewGroupUUID">新组UUID</param>
        /// <param name="aNewGroupID">新的ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CopyGuides(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, Int64 aOldGroupUUID, Int64 aNewPlanUUID, Int64 aNewPlanID, Int64 aNewGroupUUID, Int64 aNewGroupID)
        {
            // Inserts a copy of every row of the old group under the new plan and group on the
            // caller's connection and leaves the sources unchanged. Only UUID is selected, as
            // neither the tag nor the source group is used. For 3 rows in the old group, 3 rows
            // with fresh UUIDs are inserted, and the parent set holds just the new group.
            try
            {
                //是否取消
                if (aComm.IsCancel) { return false; }

                //需要查询的列
                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_ShortGuides.UUID, TableName = JW_ShortGuides.TableName},
                };
                
                //服务器上的父辈数据
                var _ServerParentDic = new ConcurrentDictionary<Int64, Int64>();

                //条件处理
                var _SqlWheres = new List<SqlWhere>();
                //文件UUID
                var _SqlWhere = guideDal.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.GroupUUID, aOldGroupUUID);
                _SqlWheres.Add(_SqlWhere);

                //查找数据记录集
                var _SelectCommandServer = guideDal.GetSelectCommand(aConn, _SqlWheres, null, null,_SelectColumns);
                using (var _SelectDetailStateServer = guideDal.ExecuteReader(_SelectCommandServer))
                {
                    //服务器上的分目数据
                    if (_SelectDetailStateServer != null)
                    {
                        // Cancelling returns false, and the copies already inserted are left to
                        // the caller.
                        while (_SelectDetailStateServer.Read())
                        {
                            //是否取消
                            if (aComm.IsCancel) { return false; }

                            //取得当前页的模型
                            var _M = new MShortGuides();
                            ReaderToModel(_SelectDetailStateServer, _M, _SelectColumns);

                            //生成新UUID 和 和和UUID 
                            var _NewUUID = GuidFactory.GetGuid(aKey);
                            // Every copy receives the same four plan and group values; only the
                            // new UUID differs per row.
                            var _InsertCommand = ExtendAdRows.CopyCommand(guideDal, aConn, _M.UUID, _NewUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                            guideDal.ExecuteNonQuery(_InsertCommand);

                            //添加添加表
                            aGridAgent.Add(EDataType.ShortGuides, aNewGroupUUID, _NewUUID);

                            //状态中添加被粘贴表
                            aTreeStatus.Add(EDataType.ShortGuides, aNewGroupUUID);

                            //统计服务器父级
                            _ServerParentDic[aNewGroupUUID] = aNewGroupUUID;
                        }
                    }
                }

                //是否取消
                if (aComm.IsCancel) { return false; }

                //数据重名验证
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ServerParentDic.Count > 0)
                {
                    //验证
                    RepeatValid(aConn, _ServerParentDic.Keys.ToList());
                }

                // Also returns true when the old group has no rows; in that case nothing is
                // inserted and the duplicate check is skipped.
                return true;
            }
            catch (Exception ex)
            {
                // Logged only; aConn belongs to the caller, which handles any rollback.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        #endregion
    }
}
