/*
 * These methods run batch operations on sublink rows. They cover a find-and-replace over the
 * description and description-link columns, a URL rewrite driven by a condition template, and copy
 * or cut paste of sublinks into target groups. Each public batch entry opens a DBHelper
 * transaction and splits its UUIDs into chunks run through Parallel.ForEach. It records the IDs it
 * touched in a ConcurrentDictionary used as a set, which feeds RepeatValid. Cancellation or a row
 * failure rolls back; otherwise the database commits before the grid index and tree status
 * factories, and the writer is released in finally. ParentPaste streams every sublink of one group
 * onto a caller-owned connection and leaves committing to the caller.
 */
using Editor.BLL.Factory;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Common;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using Pro.Common;
using Editor.Domain.Config;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Editor.BLL.EditorDB
{
    public partial class BSublink
    {
        /// <summary>
        /// 批量编辑公共方法
        /// 编辑: url
        /// </summary>
        /// <param name="aKey">数据库连接标识</param>
        /// <param name="aSelectedUuid">当前选中行UUID集合</param>
        /// <param name="aData">待编辑数据</param>
        public static AdvEditResult WordCommon(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordCommonEditModel aData)
        {
            // The transaction is opened before anything else, so every exit below must end in
            // Commit or Rollback; the finally block releases the writer on every path.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // The grid index and tree status factories collect their changes separately and are
            // committed only after the database commit further down, so a rollback leaves them
            // uncommitted.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            var _EditResult = new AdvEditResult();

            #region 编辑
            try
            {
                // A cancel seen before any work returns a false result at once; the finally block
                // still runs and releases the writer.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Tag and LastUpdateTime are always written so each edited row carries its change
                // mark and time. For example, picking only Desc gives the update set Tag,
                // LastUpdateTime, Desc, and a repeat need makes it Tag, LastUpdateTime, Repeat,
                // Desc.
                var _UpdateColumns = new List<string>() { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                // A repeat check needs Repeat in the update set, and so does a backup. So Repeat is
                // written whenever either applies, even if the user did not pick it.
                var _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Sublink.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);

                // Used as a thread-safe set: key and value are the same UUID, so a row recorded
                // twice is kept once.
                var _ParentDic = new ConcurrentDictionary<long, long>();
                // One timestamp is taken for the whole batch, so every row edited in this call
                // gets the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;

                //并行编辑
                var _TaskTotalCount = aSelectedUuid.Count;
                // The running count is shared by all chunks and passed by reference to EditRow
                // together with the total row count.
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                // The selected UUIDs are split using EditorConfig.TaskCount; each chunk runs on
                // its own parallel branch, and rows inside a chunk are edited one after another.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _Parallel =>
                {
                    foreach (long _UUID in _Parallel)
                    {
                        // The shared flag and the cancel state are checked before every row, so
                        // once any chunk fails or the task is cancelled, each chunk stops at its
                        // next row.
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            break;
                        }

                        // EditRow receives the edit as a lambda over the loaded model;
                        // ApplyCommonWordEdit returns true only when it changed a column.
                        var _Ret = EditRow(aComm, _DBHelper, _TreeStatus, _UUID
                             , _UpdateColumns, aM => ApplyCommonWordEdit(aM, aData), ref _TaskCurrentCount, _TaskTotalCount, _UpdateTime);
                        // Only a failure writes the shared flag, so a later success in another
                        // chunk cannot clear it. A failure anywhere makes the whole batch roll
                        // back below.
                        if (!_Ret)
                        {
                            _TaskResult = false;
                        }
                        // Only rows that succeeded while the batch is still good, and only when a
                        // repeat check is needed, are recorded for validation.
                        if (_TaskResult && _NeedRepeat)
                        {
                            _ParentDic[_UUID] = _UUID;
                        }
                    }
                });

                // When only a backup was asked for, nothing was added to the set, so the Count
                // check below skips RepeatValid in that case.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Validation is skipped entirely when EditorConfig.IgnoreRepeatCheck is
                    // anything but zero.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        // RepeatValid runs on the open transaction's connection before the commit
                        // or rollback choice, so it sees the uncommitted edits.
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // A cancel raised during the parallel loop is caught here too, and the whole batch
                // is rolled back even if every row succeeded.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The database is committed first; the factories are committed only after it
                // succeeds.
                _DBHelper.Commit();

                // The grid index is committed only for a backup edit; otherwise its buffered
                // changes are dropped.
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();

                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                // Any exception rolls the whole batch back and is logged; the factories are not
                // committed on this path.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs after every return above, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
            #endregion
        }
        /// <summary>
        /// 查找替换
        /// 编辑: 说明, 说明链接
        /// </summary>
        /// <param name="aSource"></param>
        /// <param name="aModel"></param>
        /// <returns></returns>
        private static bool ApplyCommonWordEdit(MSublink aSource, WordCommonEditModel aModel)
        {
            // The result is true when at least one listed column changed; EditRow gets this flag
            // through the lambda.
            bool _IsUpdate = false;
            try
            {
                // Only Desc and DescUrl are handled; any other column in the list falls to default
                // and is left as is.
                foreach (var _Column in aModel.Coloums)
                {
                    //switch other multi-column
                    switch (_Column)
                    {
                        case JW_Sublink.Desc:
                            // With IsSkipNull set, a null or empty description is left untouched;
                            // without it, the empty value is still passed to the helper.
                            if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Desc))
                            {
                                break;
                            }
                            // Plain text goes through WordEditCommon, while the link column below
                            // uses the HTTP variant WordEditCommonHttp with the same CommonString.
                            var _TextResult = WordEditHelper.WordEditCommon(aSource.Desc, aModel.CommonString);
                            // The new value is written back only when the helper reports a change.
                            if (_TextResult.Result)
                            {
                                aSource.Desc = _TextResult.NewValue;
                                _IsUpdate = true;
                            }
                            break;
                        // Same rule as Desc: IsSkipNull leaves an empty link alone.
                        case JW_Sublink.DescUrl:
                            if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.DescUrl))
                            {
                                break;
                            }
                            var _UrlResult = WordEditHelper.WordEditCommonHttp(aSource.DescUrl, aModel.CommonString);
                            if (_UrlResult.Result)
                            {
                                aSource.DescUrl = _UrlResult.NewValue;
                                _IsUpdate = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; a column changed before it stays on the
                // model, and the flag keeps the value it had.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return _IsUpdate;
        }


        /// <summary>
        /// 根据UUIDList从内存中查询的结果 粘贴添加到数据库中
        /// </summary>
        /// <param name="aKey">数据库连接标识</param>
        /// <param name="aNewGroupUUIDList">新的UUID集合</param>
        /// <param name="aData">汉化变量表剪切/粘贴</param>
        public static bool Paste(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Dispatches on EditType: Copy duplicates the selected sublinks into each target
            // group, and Cut moves them.
            try
            {
                if (aComm.IsCancel)
                {
                    // Cancellation before dispatch returns false without touching the database.
                    return false;
                }
                //Copy
                if (aData.EditType == CopyCutPasteType.Copy)
                {
                    return CopySublinks(aComm, aKey, aNewGroupUUIDList, aData);
                }
                //cut
                if (aData.EditType == CopyCutPasteType.Cut)
                {
                    return MoveSublinks(aComm, aKey, aNewGroupUUIDList, aData);
                }
                // Any other edit type does nothing and reports success.
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                return false;
            }
        }
        /// <summary>
        /// 贴上复制
        /// </summary>
        /// <returns></returns>
        private static bool CopySublinks(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Same transaction pattern as WordCommon: one DBHelper transaction around every group,
            // with both factories committed only after it.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            #region 编辑
            try
            {
                #region 执行体

                //记录新数据的ID,UUID,插入_GridAgent
                if (aComm.IsCancel)
                {
                    // Returning here skips both commit and rollback; the finally block still
                    // releases the writer.
                    return false;
                }

                //过滤重复
                var _ParentDic = new ConcurrentDictionary<long, long>();

                // Total work is items times target groups; for example, 3 copied sublinks pasted
                // into 2 groups give 6.
                var _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;

                // Target groups are handled one after another; only the items within one group are
                // processed in parallel.
                foreach (long _ParentUUID in aNewGroupUUIDList)
                {
                    // A failure or cancel in an earlier group stops the remaining groups.
                    if (!_TaskResult || aComm.IsCancel)
                    {
                        break;
                    }
                    // The target group is read once per group. Its plan and IDs are given to every
                    // pasted item.
                    var _ParenGroup = BGroup.GetByIndex(_DBHelper.Conn, _ParentUUID);

                    // The source indexes are split the same way as in WordCommon, so each chunk
                    // pastes its items into the current target group.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), _Parallel =>
                     {
                         //查询字段
                         SqlColumn[] _SelectColumns = new SqlColumn[]
                         {
                           new SqlColumn(){ColumnName=JW_Sublink.UUID,TableName=JW_Sublink.TableName}
                           ,new SqlColumn(){ColumnName=JW_Sublink.PlanUUID,TableName=JW_Sublink.TableName}
                           ,new SqlColumn(){ColumnName=JW_Sublink.Desc,TableName=JW_Sublink.TableName}
                            ,new SqlColumn(){ColumnName=JW_Sublink.GroupUUID,TableName=JW_Sublink.TableName}
                           ,new SqlColumn(){ColumnName=JW_Sublink.DescUrl,TableName=JW_Sublink.TableName}
                           ,new SqlColumn(){ColumnName=JW_Sublink.Tag,TableName=JW_Sublink.TableName}
                         };

                         string[] _UpdateColumns = new string[] { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                         // Each item checks the shared flag and the cancel state, so one failure
                         // stops every chunk at its next item.
                         foreach (long _CopyIndex in _Parallel)
                         {
                             if (!_TaskResult || aComm.IsCancel)
                             {
                                 break;
                             }
                             // The source row is loaded with the six columns above; a missing row
                             // returns null.
                             var _CopyModel = BSublink.GetByIndex(_DBHelper.Conn, _CopyIndex, _SelectColumns);

                             if (_CopyModel != null)
                             {
                                 // PasteRow with the Copy type gets the source UUID, its group and
                                 // tag, and the target group model read once above.
                                 ChildRows.PasteRow(sublinkDal, EDataType.Sublink, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, CopyCutPasteType.Copy
                                 , _CopyModel.UUID, _CopyModel.GroupUUID, _CopyModel.Tag, _ParenGroup);
                                 var _Ret = true;
                                 if (!_Ret)
                                 {
                                     _TaskResult = false;
                                 }
                             }
                             else
                             {
                                 // A source index that no longer finds a row fails the whole
                                 // paste, which is rolled back below.
                                 _TaskResult = false;
                             }

                             if (_TaskResult)
                             {
                                 // The key is the source index, not the target group; pasting one
                                 // item into several groups still records it once.
                                 _ParentDic[_CopyIndex] = _CopyIndex;
                             }
                         }
                     });
                }

                // Validation runs only when IgnoreRepeatCheck is zero and at least one item was
                // recorded.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // A cancel or any failed item rolls back every group pasted so far.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // Database first, then grid index and tree status; unlike WordCommon, the grid
                // index is always committed here.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                // An exception anywhere, including from PasteRow, rolls back and logs; nothing in
                // the factories is committed.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                return false;
            }
            finally
            {
                // Releases the writer on every path, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
            #endregion
        }
        /// <summary>
        /// 贴上复制 父级 被复制的节点 为一个节点 ，子节点会有多个
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aConn"></param>
        /// <param name="aKey"></param>
        /// <param name="aOldGroupUUID"></param>
        /// <param name="aNewPlanUUID"></param>
        /// <param name="aNewPlanID"></param>
        /// <param name="aNewGroupUUID"></param>
        /// <param name="aNewGroupID"></param>
        /// <returns></returns>
        private static bool CopyParentSublinks(TaskCommand aComm, DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID
            , long aNewPlanID, long aNewGroupUUID,long aNewGroupID)
        {
            // Works on the connection, grid agent and tree status passed in; nothing is committed
            // or rolled back here, so a false result is left for the caller to act on.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                //查询字段
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                  new SqlColumn(){ColumnName=JW_Sublink.UUID,TableName=JW_Sublink.TableName}
                };

                var _ParentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> _SqlParams = new List<SqlWhere>();
                // Selects every sublink whose GroupUUID equals the old group; only the UUID column
                // is read, because the copy command copies the row itself.
                var _AddParam = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.GroupUUID, aOldGroupUUID);
                _SqlParams.Add(_AddParam);

                DbCommand _SelectCommand = sublinkDal.GetSelectCommand(aConn, _SqlParams, null, null, _SelectColumns);

                // The using block disposes the reader on every exit, including the return on
                // cancel inside the loop.
                using (var _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                // Rows already copied before this cancel stay written; the caller
                                // decides what to do with them.
                                return false;
                            }
                            //从数据库读取数据
                            MSublink _Model = new MSublink();
                            ReaderToModel(_Reader, _Model, _SelectColumns);

                            // Each copy gets a fresh id from GuidFactory, so the new row never
                            // shares a UUID with its source.
                            long _CopyUUID = GuidFactory.GetGuid(aKey);
                            // The copy command clones the source row under the new plan and group,
                            // passing both their UUIDs and IDs plus the new UUID.
                            DbCommand _CopyCommand = sublinkDal.GetCopyCommand(aConn, _Model.UUID
                                , aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, _CopyUUID);
                            sublinkDal.ExecuteNonQuery(_CopyCommand);
                            // The copy is registered in the grid index and the tree status under
                            // the new group only; the old group is not touched.
                            aGridAgent.Add(EDataType.Sublink, aNewGroupUUID, _CopyUUID);
                            aTreeStatus.Add(EDataType.Sublink, aNewGroupUUID);
                            // Only the target group is recorded; many copied rows still give one
                            // key.
                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;
                        }
                    }
                }

                if (aComm.IsCancel)
                {
                    return false;
                }

                // Validation covers the new group alone, and is skipped when IgnoreRepeatCheck is
                // nonzero or nothing was copied.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into false, so the exception never reaches the
                // caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// 剪切后贴上
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aNewGroupUUIDList"></param>
        /// <returns></returns>
        private static bool MoveSublinks(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Same transaction and factory setup as CopySublinks; the only difference in the loop
            // is the Cut type given to PasteRow.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 执行体
                //记录新数据的ID,UUID,插入_GridAgent
                if (aComm.IsCancel)
                {
                    // Returns without commit or rollback; the finally block still releases the
                    // writer.
                    return false;
                }

                //查询字段
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                  new SqlColumn(){ColumnName=JW_Sublink.UUID,TableName=JW_Sublink.TableName}
                  ,new SqlColumn(){ColumnName=JW_Sublink.PlanUUID,TableName=JW_Sublink.TableName}
                  ,new SqlColumn(){ColumnName=JW_Sublink.Desc,TableName=JW_Sublink.TableName}
                   ,new SqlColumn(){ColumnName=JW_Sublink.GroupUUID,TableName=JW_Sublink.TableName}
                  ,new SqlColumn(){ColumnName=JW_Sublink.DescUrl,TableName=JW_Sublink.TableName}
                  ,new SqlColumn(){ColumnName=JW_Sublink.Tag,TableName=JW_Sublink.TableName}
                };

                string[] _UpdateColumns = new string[] { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                var _ParentDic = new ConcurrentDictionary<long, long>();

                // Total work is items times target groups, as in the copy path.
                var _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;

                // Target groups are processed in order; a failure or cancel in one group stops the
                // ones after it.
                foreach (long _ParentUUID in aNewGroupUUIDList)
                {
                    if (!_TaskResult || aComm.IsCancel)
                    {
                        break;
                    }
                    var _ParenGroup = BGroup.GetByIndex(_DBHelper.Conn, _ParentUUID);

                    // Items for the current group are split with EditorConfig.TaskCount and pasted
                    // in parallel chunks.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), _Parallel =>
                    {
                        foreach (long _CopyIndex in _Parallel)
                        {
                            if (!_TaskResult || aComm.IsCancel)
                            {
                                break;
                            }
                            // The source row is read with the same six columns as the copy path; a
                            // missing row makes the result false.
                            var _CopyModel = BSublink.GetByIndex(_DBHelper.Conn, _CopyIndex, _SelectColumns);
                            if (_CopyModel != null)
                            {
                                // PasteRow with the Cut type receives the same arguments as the
                                // copy path: source UUID, its group and tag, and the target group.
                                ChildRows.PasteRow(sublinkDal, EDataType.Sublink, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, CopyCutPasteType.Cut
                                , _CopyModel.UUID, _CopyModel.GroupUUID, _CopyModel.Tag, _ParenGroup);
                                var _Ret = true;
                                if (!_Ret)
                                {
                                    _TaskResult = false;
                                }
                            }
                            else
                            {
                                // A missing source row fails the whole move, which is then rolled
                                // back.
                                _TaskResult = false;
                            }

                            if (_TaskResult)
                            {
                                // The source index is recorded once even when moved into several
                                // groups.
                                _ParentDic[_CopyIndex] = _CopyIndex;
                            }
                        }
                    });
                }

                // Validation runs on the recorded source indexes only when IgnoreRepeatCheck is
                // zero.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Any cancel or failed item rolls back every group moved so far.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // Database commit comes first, then the grid index and tree status.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                // Errors roll back and log; the factories stay uncommitted.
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
        /// 剪切后贴上
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aConn"></param>
        /// <param name="aKey"></param>
        /// <param name="aOldGroupUUID"></param>
        /// <param name="aNewPlanUUID"></param>
        /// <param name="aNewPlanID"></param>
        /// <param name="aNewGroupUUID"></param>
        /// <param name="aNewGroupID"></param>
        /// <returns></returns>
        private static bool MoveParentSublinks(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID
            , long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Like CopyParentSublinks, this uses the caller's connection and factories and never
            // commits.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                //查询字段
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                  new SqlColumn(){ColumnName=JW_Sublink.UUID,TableName=JW_Sublink.TableName}
                  ,new SqlColumn(){ColumnName=JW_Sublink.PlanUUID,TableName=JW_Sublink.TableName}
                  ,new SqlColumn(){ColumnName=JW_Sublink.Desc,TableName=JW_Sublink.TableName}
                   ,new SqlColumn(){ColumnName=JW_Sublink.GroupUUID,TableName=JW_Sublink.TableName}
                  ,new SqlColumn(){ColumnName=JW_Sublink.DescUrl,TableName=JW_Sublink.TableName}
                  ,new SqlColumn(){ColumnName=JW_Sublink.Tag,TableName=JW_Sublink.TableName}
               };

                // The soft-delete below writes only Tag and LastUpdateTime back to the source row.
                string[] _UpdateColumns = new string[] { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                var _ParentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> _SqlParams = new List<SqlWhere>();
                // Selects all sublinks of the old group, with the Tag and GroupUUID needed to
                // decide how each source is removed.
                var _AddParam = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.GroupUUID, aOldGroupUUID);
                _SqlParams.Add(_AddParam);

                DbCommand _SelectCommand = sublinkDal.GetSelectCommand(aConn, _SqlParams, null, null, _SelectColumns);
                // One delete command is built with a placeholder 0 and reused; its UUID parameter
                // is set again for each row before it runs.
                DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(aConn, 0);

                using (var _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            // A cancel stops at the current row; rows already copied and removed
                            // are left for the caller.
                            if (aComm.IsCancel)
                            {
                                return false;
                            }
                            //从数据库读取数据
                            MSublink _Model = new MSublink();
                            ReaderToModel(_Reader, _Model, _SelectColumns);

                            // The copy is written first, with a new UUID under the new plan and
                            // group, before its source is removed.
                            long _CopyUUID = GuidFactory.GetGuid(aKey);
                            DbCommand _CopyCommand = sublinkDal.GetCopyCommand(aConn, _Model.UUID
                                , aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, _CopyUUID);
                            sublinkDal.ExecuteNonQuery(_CopyCommand);
                            aGridAgent.Add(EDataType.Sublink, aNewGroupUUID, _CopyUUID);
                            aTreeStatus.Add(EDataType.Sublink, aNewGroupUUID);
                            // The target group is recorded so it is validated after the loop.
                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;

                            // A row tagged Add is removed outright, and its grid index entry is
                            // dropped too. Any other row is kept and tagged deleted.
                            if (_Model.Tag == ETagType.Add)
                            {
                                //删除
                                aGridAgent.Delete(EDataType.Sublink, _Model.UUID);
                                // The reused delete command is pointed at this source row before
                                // it runs.
                                sublinkDal.SetParameter(_DeleteCommand, JW_Sublink.UUID, _Model.UUID);
                                sublinkDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                // The moved row leaves its old group: it is marked deleted there.
                                _Model.Tag = ETagType.Delete;
                                // Each soft-deleted row gets its own current time, not a batch
                                // timestamp.
                                _Model.LastUpdateTime = DateTime.Now;
                                UpdateByColumns(aConn, _Model, _UpdateColumns);
                            }
                            // The old group is marked changed and recorded too, so both groups are
                            // validated. For example, moving rows from group 10 into group 20
                            // records keys 20 and 10.
                            aTreeStatus.Add(EDataType.Sublink, _Model.GroupUUID);
                            _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                        }
                    }
                }

                if (aComm.IsCancel)
                {
                    return false;
                }

                // RepeatValid covers both old and new groups, and is skipped when
                // IgnoreRepeatCheck is nonzero.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                return true;

            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false; the caller's transaction is left for
                // the caller to handle.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        /// <summary>
        ///   复制或剪切后贴上
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aConn"></param>
        /// <param name="aKey"></param>
        /// <param name="aOldGroupUUID"></param>
        /// <param name="aNewPlanUUID"></param>
        /// <param name="aNewPlanID"></param>
        /// <param name="aNewGroupUUID"></param>
        /// <param name="aNewGroupID"></param>
        /// <returns></returns>
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID
            , long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Group-level dispatch: the caller supplies the connection and factories and is
            // responsible for committing them.
            try
            {
                if (aComm.IsCancel)
                {
                    // A cancel returns false before anything is copied or moved.
                    return false;
                }

                //Copy
                if (aEditType == CopyCutPasteType.Copy)
                {
                    return CopyParentSublinks(aComm, aConn, aKey,aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID
            , aNewPlanID, aNewGroupUUID, aNewGroupID);
                }
                //cut
                if (aEditType == CopyCutPasteType.Cut)
                {
                    return MoveParentSublinks(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID
            , aNewPlanID, aNewGroupUUID, aNewGroupID);
                }
                // Any edit type other than Copy or Cut does nothing and reports success.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from either branch are logged and returned as false.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                return false;
            }
        }


        /// <summary>
        /// 获取安装包地址标记
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="UUIDs"></param>
        /// <param name="aTemplate"></param>
        /// <returns></returns>
        public static AdvEditResult TrackURL(TaskCommand aComm, DBKey aKey, List<long> UUIDs, MConditionTemplate aTemplate)
        {
            // Only a tree status factory is created; the grid index is not touched by a URL edit.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            var _EditResult = new AdvEditResult();

            #region 编辑
            try
            {
                if (aComm.IsCancel)
                {
                    // Unlike the other entries, cancellation here is also reported to the task
                    // through Complate with the cancel status.
                    aComm.Complate(null, null, ETaskStatus.Cancel.GetAttachBinderData());
                    _EditResult.Result = false;
                    return _EditResult;
                }

                var _UpdateColumns = new List<string>() { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                // With no column list, the update set holds only Tag and LastUpdateTime.
                if (aTemplate.URLModel.Coloums != null)
                {
                    _UpdateColumns.AddRange(aTemplate.URLModel.Coloums);
                }

                // One timestamp is shared by every row edited in this call.
                DateTime _UpdateTime = DateTime.Now;

                //并行编辑
                var _TaskTotalCount = UUIDs.Count;
                // The counter is shared across chunks and passed by reference to EditRow with the
                // total.
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                // Rows are split using EditorConfig.TaskCount and edited in parallel chunks, as in
                // WordCommon.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(UUIDs, EditorConfig.TaskCount), _Parallel =>
                {
                    foreach (long _UUID in _Parallel)
                    {
                        // The shared flag and cancel state are checked before each row, so a
                        // failure stops every chunk.
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            break;
                        }

                        // URLTrackFun rewrites the row's link through the template; EditRow
                        // receives its true or false result.
                        var _Ret = EditRow(aComm, _DBHelper, _TreeStatus, _UUID
                           , _UpdateColumns, aM => URLTrackFun(aM, aTemplate), ref _TaskCurrentCount, _TaskTotalCount, _UpdateTime);
                        if (!_Ret)
                        {
                            // A failed row marks the whole batch as failed, and it is rolled back
                            // below.
                            _TaskResult = false;
                        }
                    }
                });

                // No repeat check is run here; a cancel or any failure rolls back the batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The database commits before the tree status; no grid index commit is needed.
                _DBHelper.Commit();
                _TreeStatus.Commit();

                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                // Errors roll back, are logged, and give a false result.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Releases the writer on every path.
                _DBHelper.ReleaseWriter();
            }
            #endregion
        }

        /// <summary>
        /// 编辑链接
        /// </summary>
        /// <param name="aSource"></param>
        /// <param name="aModel"></param>
        /// <returns></returns>
        public static bool URLTrackFun(MSublink aSource, MConditionTemplate aModel)
        {
            //更新信息
            bool _IsUpdate = false;
            // Returns true only when the link was rewritten; exceptions are logged and do not
            // propagate.
            try
            {
                foreach (var _Column in aModel.URLModel.Coloums)
                {
                    //switch other multi-column
                    switch (_Column)
                    {
                        // Only the DescUrl column is handled; unlike ApplyCommonWordEdit there is
                        // no skip for an empty link.
                        case JW_Sublink.DescUrl:
                            // The helper receives the whole template, not just the column list.
                            var _Result = URLEditHelper.URLEditHttp(aSource.DescUrl, aModel);
                            if (_Result.Result)
                            {
                                // The new link is written to the model only when the helper
                                // reports a change.
                                aSource.DescUrl = _Result.NewValue;
                                _IsUpdate = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A change made before an exception stays on the model, and the flag keeps its
                // value.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return _IsUpdate;
        }
    }
}
