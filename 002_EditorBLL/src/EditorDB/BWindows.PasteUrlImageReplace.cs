/*
 * Applies bulk changes to rows of the windows table: pasting or cutting every window of a group
 * under other groups, rewriting URL columns, setting image columns, and replacing text by regex.
 * The batch methods PasteGroupIndexes, URLEdit, ImageEdit and WordReplace each open their own
 * DBHelper transaction, split the selected UUIDs into chunks run by Parallel.ForEach, report
 * progress through TaskCommand, and commit or roll back once at the end, releasing the writer in
 * finally. Per-row work goes to helpers (ParentPaste to CopyWindows or CutWindows, URLEditFun,
 * ImageEditFun, ApplyWordReplace) that run on the caller's connection and leave transaction
 * control to it. Grid index and tree status changes are gathered in GridIndexFactory and
 * TreeEditStatusFactory during the run and committed after the database commit, and touched parent
 * groups are collected for RepeatValid unless EditorConfig.IgnoreRepeatCheck is nonzero.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 窗体 业务
    /// </summary>
    public partial class BWindows
    {
        #region 粘贴

        #region 父节点粘贴、创建副本

        /// <summary>
        /// 父节点粘贴、父节点创建副本
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aKey">工程数据库连接</param>
        /// <param name="aSelectedIndex">待复制的单元 表格索引</param>
        /// <param name="aCopyData">复制操作数据</param>
        /// <returns></returns>
        private static bool PasteGroupIndexes(TaskCommand aComm, DBKey aKey, List<long> aSelectedIndex, CopyCutPasteModel aCopyData)
        {
            // The transaction begun here spans the whole batch; every write below, including those
            // made inside ParentPaste, goes through _DBHelper.Conn, so one Rollback undoes all of
            // them.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Grid index and tree status changes are recorded in these factories while rows are
            // written and committed only after the database commit at the end; the rollback and
            // exception paths never commit them.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // A cancel before any work returns false at once; the finally block still releases
                // the writer.
                if (aComm.IsCancel)
                {
                    return false;
                }

                //缓存父节点uuid:store typevalue
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                // One progress step per pair of copied index and target group, e.g. 3 copied
                // indexes pasted onto 2 selected groups give a total of 6.
                int _TaskTotalCount = aCopyData.Indexs.Count * aSelectedIndex.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                //获取父节点信息
                foreach (long uuid in aSelectedIndex)
                {
                    // Checked once per target group, so a cancel stops before the next group is
                    // loaded; the parallel bodies below check the same flags per item.
                    if (!_TaskResult || aComm.IsCancel)
                    {
                        break;
                    }

                    // Loads the target group; its PlanUUID, PlanID, UUID and ID become the
                    // placement of every window pasted under it.
                    MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, uuid, new SqlColumn[0]);

                    // SplitCollectionsByPer cuts the copied indexes into chunks according to
                    // EditorConfig.TaskCount, and each chunk runs as one parallel body; all bodies
                    // share _DBHelper.Conn, both factories and the counters.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aCopyData.Indexs, EditorConfig.TaskCount), _SizeList =>
                    {
                        foreach (long index in _SizeList)
                        {
                            // The shared counter is bumped with Interlocked before the cancel
                            // check, so the reported value is the count across all chunks, not a
                            // position within one chunk.
                            Interlocked.Increment(ref _TaskCurrentCount);
                            if (!_TaskResult || aComm.IsCancel)
                            {
                                break;
                            }
                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                            // Cut moves the source group's windows under the target group and then
                            // removes the source; Copy only duplicates the windows and leaves the
                            // source as it is.
                            if (aCopyData.EditType == CopyCutPasteType.Cut)
                            {
                                //剪切父节点 则移动数据到新父节点下
                                if (index == _ParentGroup.UUID)
                                {
                                    //已经是父节点下不允许复制
                                    continue;
                                }

                                //父节点下新增数据
                                BWindows.ParentPaste(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, aCopyData.EditType, index, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID);

                                //添加 待删除
                                _GridAgent.Delete(EDataType.Group, index);

                                //删除 当前父节点数据
                                {
                                    // The delete matches the windows table on its UUID column
                                    // equal to index, the same value ParentPaste used as the old
                                    // GroupUUID, and runs directly on the shared connection inside
                                    // the transaction.
                                    SqlWhere _SqlWhere = windowsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.UUID, index);
                                    List<SqlWhere> _SqlWhereList = new List<SqlWhere>();
                                    _SqlWhereList.Add(_SqlWhere);

                                    DbCommand _DbCommand = windowsDal.GetDeleteCommand(_DBHelper.Conn, _SqlWhereList);

                                    windowsDal.ExecuteNonQuery(_DbCommand);
                                }
                            }
                            else if (aCopyData.EditType == CopyCutPasteType.Copy)
                            {
                                //粘贴父节点 则创建该父节点副本到新父节点下
                                BWindows.ParentPaste(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, aCopyData.EditType, index, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID);
                            }
                        }
                    });
                }

                // Repeat validation of recorded parent groups runs before the commit decision,
                // only when IgnoreRepeatCheck is 0 and _ParentDic holds at least one key.
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    if (_ParentDic.Count > 0)
                    {
                        //校验地址
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // The cancel flag is read again after every parallel body has finished, so a
                // cancel raised during a paste, where ParentPaste returns false without rolling
                // back, lands here and undoes every write made so far.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commit comes first; the grid index and tree status factories commit
                // only after it succeeds, so an exception from Commit skips them through the
                // catch.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, whether from loading, from a parallel body (surfaced by
                // Parallel.ForEach as an AggregateException) or from the commit, rolls back the
                // transaction and is logged; the caller only sees false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early cancel return, so the DBHelper's
                // writer is always released.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 父节点下 复制、下移、剪切数据
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aConn">数据库链接</param>
        /// <param name="aKey">工程数据库连接</param>
        /// <param name="aGridAgent">移动表格 索引序号 传输</param>
        /// <param name="aEditType">数据类型:复制、剪切</param>
        /// <param name="aOldGroupUUID">原窗体所在的父节点uuid</param>
        /// <param name="aNewPlanUUID">新newWindows所在的方案uuid</param>
        /// <param name="aNewPlanID">新newWindows所在的方案id</param>
        /// <param name="aNewGroupUUID">新newWindows所在的父节点uuid</param>
        /// <param name="aNewGroupID">新newWindows所在的父节点id</param>
        /// <returns></returns>
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Dispatches to CopyWindows or CutWindows on the caller's connection; it opens no
            // transaction, so commit and rollback stay with the caller. Any edit type other than
            // Copy or Cut does nothing and returns true.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                switch (aEditType)
                {
                    case CopyCutPasteType.Copy:
                        return CopyWindows(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);

                    case CopyCutPasteType.Cut:
                        return CutWindows(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);

                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised while dispatching are logged and returned as false instead of
                // being thrown to the caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 父节点下 剪切数据
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aConn">数据库链接</param>
        /// <param name="aKey">工程数据库连接</param>
        /// <param name="aGridAgent">移动表格 索引序号 传输</param>
        /// <param name="aOldGroupUUID">原窗体所在的父节点uuid</param>
        /// <param name="aNewPlanUUID">新newWindows所在的方案uuid</param>
        /// <param name="aNewPlanID">新newWindows所在的方案id</param>
        /// <param name="aNewGroupUUID">新newWindows所在的父节点uuid</param>
        /// <param name="aNewGroupID">新newWindows所在的父节点id</param>
        /// <returns></returns>
        private static bool CutWindows(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Moves every window whose GroupUUID is aOldGroupUUID: each row is duplicated under
            // the new plan and group with a fresh UUID, then the original is either deleted or
            // marked for deletion depending on its Tag. Works inside the caller's connection and
            // transaction.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Reads UUID to copy and address each row, Tag to choose between delete and mark,
                // and GroupUUID for status tracking; PlanUUID, PlanID and GroupID are read along
                // with them.
                SqlColumn[] _SqlColumns = new SqlColumn[]
                {
                    new SqlColumn()
                    {
                        ColumnName = JW_Windows.UUID,
                        TableName = JW_Windows.TableName,
                    },
                    new SqlColumn()
                    {
                        ColumnName = JW_Windows.PlanUUID,
                        TableName = JW_Windows.TableName,
                    },
                    new SqlColumn()
                    {
                        ColumnName = JW_Windows.PlanID,
                        TableName = JW_Windows.TableName,
                    },
                    new SqlColumn()
                    {
                        ColumnName = JW_Windows.GroupUUID,
                        TableName = JW_Windows.TableName,
                    },
                    new SqlColumn()
                    {
                        ColumnName = JW_Windows.GroupID,
                        TableName = JW_Windows.TableName,
                    },
                    new SqlColumn()
                    {
                        ColumnName = JW_Windows.Tag,
                        TableName = JW_Windows.TableName,
                    },
                };

                // Only Tag and LastUpdateTime are written when an old row is marked for deletion.
                string[] _StoreTag = new string[] { JW_Windows.Tag, JW_Windows.LastUpdateTime };

                //缓存父节点uuid:store typevalue
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> lstWhere = new List<SqlWhere>();
                // The only filter is GroupUUID equal to aOldGroupUUID; no condition on Tag is
                // added.
                SqlWhere _SqlWhere = windowsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.GroupUUID, aOldGroupUUID);
                lstWhere.Add(_SqlWhere);
                DbCommand _DbCommandSelect = windowsDal.GetSelectCommand(aConn, lstWhere, null, null, _SqlColumns);

                // The update and delete commands are prepared once before the read loop and reused
                // for each row by resetting their parameters with SetParameter.
                DbCommand _DbCommandUpdate = windowsDal.GetUpdateCommand(aConn, 0, _StoreTag);
                DbCommand _DbCommandDelete = windowsDal.GetDeleteCommand(aConn, 0);

                //对应表格数据粘贴 数据集合
                using (DbDataReader _DataReader = windowsDal.ExecuteReader(_DbCommandSelect))
                {
                    // A null reader is treated like an empty group: nothing is copied, and the
                    // method still reaches the repeat check and returns true.
                    if (_DataReader != null)
                    {
                        while (_DataReader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                // Returning inside the using disposes the reader; rows already
                                // copied or deleted remain in the caller's transaction until the
                                // caller rolls it back.
                                return false;
                            }

                            MWindows _DataModel = new MWindows();
                            BWindows.ReaderToModel(_DataReader, _DataModel, _SqlColumns);

                            // Each copy gets a new id from GuidFactory for this database; the copy
                            // command is built from the source row's UUID plus the new plan, group
                            // and UUID values from CopyValues, so the new row's identity and
                            // placement come from these arguments.
                            long newUUID = GuidFactory.GetGuid(aKey);
                            DbCommand _DbCommandExc = windowsDal.GetCopyCommand(aConn, _DataModel.UUID, CopyValues(aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, newUUID));
                            windowsDal.ExecuteNonQuery(_DbCommandExc);
                            // The new row is registered in the grid index under the new group, and
                            // the new group is marked as edited in the tree status.
                            aGridAgent.Add(EDataType.Windows, aNewGroupUUID, newUUID);
                            aTreeStatus.Add(EDataType.Windows, aNewGroupUUID);

                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;

                            // Rows tagged Add are removed physically and dropped from the grid
                            // index; every other row stays in the table with Tag set to Delete and
                            // a fresh LastUpdateTime.
                            if (_DataModel.Tag == ETagType.Add)
                            {
                                //新增->直接删除
                                aGridAgent.Delete(EDataType.Windows, _DataModel.UUID);

                                windowsDal.SetParameter(_DbCommandDelete, JW_Windows.UUID, _DataModel.UUID);
                                windowsDal.ExecuteNonQuery(_DbCommandDelete);
                            }
                            else
                            {
                                //旧数据 标记为 为待删除
                                _DataModel.Tag = ETagType.Delete;
                                _DataModel.LastUpdateTime = DateTime.Now;

                                // The UUID key parameter is set first, then the Tag and
                                // LastUpdateTime values from the model, before the reused command
                                // runs.
                                windowsDal.SetParameter(_DbCommandUpdate, JW_Windows.UUID, _DataModel.UUID);

                                windowsDal.SetParameter(_DbCommandUpdate, _DataModel, _StoreTag);
                                windowsDal.ExecuteNonQuery(_DbCommandUpdate);
                            }

                            // The source group is marked as edited too, so both groups end up in
                            // _ParentDic; e.g. cutting from group 10 into group 20 leaves keys 10
                            // and 20 for the repeat check.
                            aTreeStatus.Add(EDataType.Windows, _DataModel.GroupUUID);

                            //父节点记录 有剪切
                            _ParentDic[_DataModel.GroupUUID] = _DataModel.GroupUUID;
                        }
                    }
                }

                if (aComm.IsCancel)
                {
                    //被取消
                    return false;
                }

                // With no rows read, _ParentDic is empty and RepeatValid is skipped; otherwise it
                // runs unless IgnoreRepeatCheck is nonzero.
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    if (_ParentDic.Count > 0)
                    {
                        //校验地址
                        RepeatValid(aConn, _ParentDic.Keys.ToList());
                    }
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
        /// 父节点下 复制数据
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aConn">数据库链接</param>
        /// <param name="aKey">工程数据库连接</param>
        /// <param name="aGridAgent">移动表格 索引序号 传输</param>
        /// <param name="aOldGroupUUID">原窗体所在的父节点uuid</param>
        /// <param name="aNewPlanUUID">新newWindows所在的方案uuid</param>
        /// <param name="aNewPlanID">新newWindows所在的方案id</param>
        /// <param name="aNewGroupUUID">新newWindows所在的父节点uuid</param>
        /// <param name="aNewGroupID">新newWindows所在的父节点id</param>
        /// <returns></returns>
        private static bool CopyWindows(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Duplicates every window of aOldGroupUUID under the new plan and group with fresh
            // UUIDs and leaves the source rows unchanged; like CutWindows, it uses the caller's
            // connection and transaction.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Only UUID is read, since the copy command is built from the source UUID and
                // every other new value comes from the arguments.
                SqlColumn[] _SqlColumns = new SqlColumn[]
                {
                    new SqlColumn()
                    {
                        ColumnName = JW_Windows.UUID,
                        TableName = JW_Windows.TableName,
                    },
                };

                //缓存父节点uuid:store typevalue
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> lstWhere = new List<SqlWhere>();
                SqlWhere _SqlWhere = windowsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.GroupUUID, aOldGroupUUID);
                lstWhere.Add(_SqlWhere);

                DbCommand _DbCommandSelect = windowsDal.GetSelectCommand(aConn, lstWhere, null, null, _SqlColumns);

                //对应表格数据粘贴 数据集合
                using (DbDataReader _DataReader = windowsDal.ExecuteReader(_DbCommandSelect))
                {
                    if (_DataReader != null)
                    {
                        while (_DataReader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MWindows _DataModel = new MWindows();
                            BWindows.ReaderToModel(_DataReader, _DataModel, _SqlColumns);

                            // Each source row gets its own new id, so pasting the same group twice
                            // yields two separate sets of rows.
                            long newUUID = GuidFactory.GetGuid(aKey);
                            DbCommand _DbCommandExc = windowsDal.GetCopyCommand(aConn, _DataModel.UUID, CopyValues(aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, newUUID));
                            windowsDal.ExecuteNonQuery(_DbCommandExc);
                            aGridAgent.Add(EDataType.Windows, aNewGroupUUID, newUUID);
                            aTreeStatus.Add(EDataType.Windows, aNewGroupUUID);

                            //统计变化条数
                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;
                        }
                    }
                }

                if (aComm.IsCancel)
                {
                    //被取消
                    return false;
                }

                // Only the target group is recorded for validation, since a copy leaves the source
                // group unchanged.
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    if (_ParentDic.Count > 0)
                    {
                        //校验地址
                        RepeatValid(aConn, _ParentDic.Keys.ToList());
                    }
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

        #region URL批量编辑

        /// <summary>
        /// URL批量编辑
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aKey">工程数据库连接</param>
        /// <param name="aSelectedUuid">待编辑的选中uuid数据</param>
        /// <param name="aData">批量编辑数据</param>
        /// <returns></returns>
        public static AdvEditResult URLEdit(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, URLEditModel aData)
        {
            // Edits URL columns of each selected window inside one transaction: every row is
            // loaded, rewritten by URLEditFun and saved only if it changed, and any save that
            // writes nothing rolls back the whole batch.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The update list always carries LastUpdateTime and Tag, which are set on every
                // changed row, plus the URL columns chosen in aData.
                List<string> _UpdateColumns = new List<string>() { JW_Windows.LastUpdateTime, JW_Windows.Tag, JW_Windows.LastUpdateTime };
                // With null Coloums only the metadata columns are listed, and URLEditFun's foreach
                // over null throws inside its try, logs, and returns false, so no row is changed
                // or counted.
                if (aData.Coloums != null)
                {
                    _UpdateColumns.AddRange(aData.Coloums);
                }

                // One timestamp serves the whole batch, so every row changed by this call carries
                // the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                // Chunks run in parallel on the shared connection; progress and the stop flag are
                // shared across all bodies.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _SizeList =>
                {
                    foreach (long uuid in _SizeList)
                    {
                        Interlocked.Increment(ref _TaskCurrentCount);
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            break;
                        }
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                        // GetOne loads the full row, so URLEditFun sees the current URL values and
                        // UpdateByColumns writes back the chosen columns of that model.
                        MWindows _SourceModel = BWindows.GetOne(_DBHelper.Conn, uuid);

                        if (BWindows.URLEditFun(_SourceModel, aData))
                        {
                            _SourceModel.Tag = ETagType.Update;
                            _SourceModel.LastUpdateTime = _UpdateTime;

                            // SuccessCount counts rows that URLEditFun changed and is incremented
                            // before the save, so a row whose save then fails is still counted
                            // while Result ends up false.
                            Interlocked.Increment(ref _EditResult.SuccessCount);

                            // UpdateByColumns returning 0 means nothing was written; the flag
                            // stops this chunk at once and the others at their next check, and the
                            // transaction is rolled back below.
                            if (0 < BWindows.UpdateByColumns(_DBHelper.Conn, _SourceModel, _UpdateColumns.ToArray()))
                            {
                                _TreeStatus.Add(EDataType.Windows, _SourceModel.GroupUUID);
                            }
                            else
                            {
                                _TaskResult = false;
                                break;
                            }
                        }
                    }
                });

                // Evaluated after all parallel bodies have finished, so either every change of the
                // batch is committed or none is.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // Tree status is committed only after the database commit has succeeded.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// URL批量编辑 内联函数
        /// </summary>
        /// <param name="aSource">编辑前数据</param>
        /// <param name="aModel">编辑规则</param>
        /// <returns></returns>
        public static bool URLEditFun(MWindows aSource, URLEditModel aModel)
        {
            // Applies the URL rule to each of Url1 to Url4 named in aModel.Coloums and returns
            // true if at least one got a new value; other names are ignored. E.g. Coloums {Url1,
            // Url3} with IsSkipNull set, Url1 empty and a successful rewrite of Url3 changes only
            // Url3 and returns true.
            bool ezRun = false;

            try
            {
                foreach (string coloum in aModel.Coloums)
                {
                    if (coloum == JW_Windows.Url1)
                    {
                        // With IsSkipNull a null or empty URL is left alone; without it the empty
                        // value is still passed to URLEditHttp.
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url1))
                        {
                            continue;
                        }

                        // URLEditHttp decides whether the rule applies; when its Result is false
                        // the column keeps its old value and does not count as a change.
                        URLEditResult _CResult = URLEditHelper.URLEditHttp(aSource.Url1, aModel);
                        if (!_CResult.Result)
                        {
                            continue;
                        }
                        aSource.Url1 = _CResult.NewValue;
                        ezRun = true;
                    }
                    else if (coloum == JW_Windows.Url2)
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url2))
                        {
                            continue;
                        }

                        URLEditResult _CResult = URLEditHelper.URLEditHttp(aSource.Url2, aModel);
                        if (!_CResult.Result)
                        {
                            continue;
                        }
                        aSource.Url2 = _CResult.NewValue;
                        ezRun = true;
                    }
                    else if (coloum == JW_Windows.Url3)
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url3))
                        {
                            continue;
                        }

                        URLEditResult _CResult = URLEditHelper.URLEditHttp(aSource.Url3, aModel);
                        if (!_CResult.Result)
                        {
                            continue;
                        }
                        aSource.Url3 = _CResult.NewValue;
                        ezRun = true;
                    }
                    else if (coloum == JW_Windows.Url4)
                    {
                        if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url4))
                        {
                            continue;
                        }

                        URLEditResult _CResult = URLEditHelper.URLEditHttp(aSource.Url4, aModel);
                        if (!_CResult.Result)
                        {
                            continue;
                        }
                        aSource.Url4 = _CResult.NewValue;
                        ezRun = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop; columns already rewritten stay changed on aSource
                // and the return value reflects them, so the caller can still save them.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ezRun;
        }

        #endregion

        #region 图片批量编辑

        /// <summary>
        /// 图片批量编辑
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aKey">工程数据库连接</param>
        /// <param name="aSelectedUuid">待编辑的选中uuid数据</param>
        /// <param name="aData">批量编辑数据</param>
        /// <returns></returns>
        public static AdvEditResult ImageEdit(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ImageEditModel aData)
        {
            // Sets the chosen image columns of each selected window to one path inside a single
            // transaction, with the same load, change, save and rollback flow as URLEdit.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                List<string> _UpdateColumns = new List<string>() { JW_Windows.LastUpdateTime, JW_Windows.Tag, JW_Windows.LastUpdateTime };
                // Coloums has to be non-null here: AddRange throws ArgumentNullException on null,
                // which the catch turns into a rollback and Result false.
                _UpdateColumns.AddRange(aData.Coloums);

                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _SizeList =>
                {
                    foreach (long uuid in _SizeList)
                    {
                        Interlocked.Increment(ref _TaskCurrentCount);
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            break;
                        }
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                        // Each row is loaded fresh so ImageEditFun compares against the stored
                        // image paths.
                        MWindows _SourceModel = BWindows.GetOne(_DBHelper.Conn, uuid);

                        if (BWindows.ImageEditFun(_SourceModel, aData))
                        {
                            _SourceModel.Tag = ETagType.Update;
                            _SourceModel.LastUpdateTime = _UpdateTime;

                            // Counted before the save, as in URLEdit; a row whose save writes
                            // nothing is counted but the batch reports false.
                            Interlocked.Increment(ref _EditResult.SuccessCount);

                            // A save that writes no row stops this chunk and, through the shared
                            // flag, the others at their next check.
                            if (0 < BWindows.UpdateByColumns(_DBHelper.Conn, _SourceModel, _UpdateColumns.ToArray()))
                            {
                                _TreeStatus.Add(EDataType.Windows, _SourceModel.GroupUUID);
                            }
                            else
                            {
                                _TaskResult = false;
                                break;
                            }
                        }
                    }
                });

                // Checked after every parallel body has ended; cancel or a failed save rolls back
                // all rows of the batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 图片批量编辑 内联函数
        /// </summary>
        /// <param name="aSource">编辑前数据</param>
        /// <param name="aModel">编辑规则</param>
        /// <returns></returns>
        public static bool ImageEditFun(MWindows aSource, ImageEditModel aModel)
        {
            // Sets each listed Image1 to Image4 column to aModel.ImagePath and returns true only
            // if one of them actually differed. E.g. with Coloums {Image1, Image2}, Image1 already
            // equal to ImagePath and Image2 different, only Image2 changes and the result is true;
            // if both matched, false is returned and the row is neither saved nor counted.
            bool ezRun = false;

            try
            {
                foreach (string coloum in aModel.Coloums)
                {
                    if (coloum == JW_Windows.Image1)
                    {
                        // String == is an ordinal, case-sensitive comparison, so a path differing
                        // only in letter case counts as a change.
                        if (aSource.Image1 == aModel.ImagePath)
                        {
                            continue;
                        }
                        aSource.Image1 = aModel.ImagePath;
                        ezRun = true;
                    }
                    else if (coloum == JW_Windows.Image2)
                    {
                        if (aSource.Image2 == aModel.ImagePath)
                        {
                            continue;
                        }
                        aSource.Image2 = aModel.ImagePath;
                        ezRun = true;
                    }
                    else if (coloum == JW_Windows.Image3)
                    {
                        if (aSource.Image3 == aModel.ImagePath)
                        {
                            continue;
                        }
                        aSource.Image3 = aModel.ImagePath;
                        ezRun = true;
                    }
                    else if (coloum == JW_Windows.Image4)
                    {
                        if (aSource.Image4 == aModel.ImagePath)
                        {
                            continue;
                        }
                        aSource.Image4 = aModel.ImagePath;
                        ezRun = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the return value still reflects columns
                // set before the exception.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ezRun;
        }

        #endregion

        #region 批量字符替换

        /// <summary>
        /// 字符批量替换
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aKey">工程数据库连接</param>
        /// <param name="aSelectedUuid">待编辑的选中uuid数据</param>
        /// <param name="aData">批量编辑数据</param>
        /// <returns>编辑结果</returns>
        public static AdvEditResult WordReplace(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordReplaceEditModel aData)
        {
            // Replaces regex matches in the chosen columns of each selected window inside one
            // transaction; when NeedRepeat applies or a backup is requested, Title1 is saved too
            // and the groups of saved rows are checked with RepeatValid.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                List<string> _UpdateColumns = new List<string>() { JW_Windows.LastUpdateTime, JW_Windows.Tag, JW_Windows.LastUpdateTime };
                // NeedRepeat decides from the chosen columns whether repeat validation applies;
                // together with NeedBackup it controls the Title1 column and the _ParentDic
                // tracking, while the grid index commit depends on NeedBackup alone.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);

                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Title1 is listed alongside the chosen columns in that case, so the model's
                    // Title1 value is written with the row.
                    _UpdateColumns.Add(JW_Windows.Title1);
                }

                _UpdateColumns.AddRange(aData.Coloums);

                //缓存父节点uuid:store typevalue
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                Regex _Regex = null;
                // FindString is escaped, so regex metacharacters in it match themselves.
                string _Pattern = Regex.Escape(aData.FindString);
                // The default is case-insensitive. Case and Both clear that flag.
                RegexOptions _RegexOption = RegexOptions.IgnoreCase;
                // ROpt selects case sensitivity and whole-word matching. E.g. FindString "a.b"
                // escapes to a\.b; with MatchWord it becomes \ba\.b\b and, still ignoring case,
                // matches "A.B" in "x A.B y".
                switch (aData.ROpt)
                {
                    case EWordReplaceOpt.Case:
                        _RegexOption = RegexOptions.None;
                        break;

                    case EWordReplaceOpt.MatchWord:
                        // \b matches only beside a word character, so an escaped FindString ".net"
                        // gives \b\.net\b, which matches in "asp.net" but not in " .net", where a
                        // space precedes the dot.
                        _Pattern = @"\b" + _Pattern + @"\b";
                        break;

                    case EWordReplaceOpt.Both:
                        _RegexOption = RegexOptions.None;
                        _Pattern = @"\b" + _Pattern + @"\b";
                        break;

                    case EWordReplaceOpt.None:
                        _RegexOption = RegexOptions.IgnoreCase;
                        break;

                    // Any other option keeps the case-insensitive default without word boundaries.
                    default:
                        break;
                }

                // The regex is built once before the loop and shared by every parallel body.
                _Regex = new Regex(_Pattern, _RegexOption);

                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _SizeList =>
                {
                    foreach (long uuid in _SizeList)
                    {
                        Interlocked.Increment(ref _TaskCurrentCount);
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            break;
                        }
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                        MWindows _SourceModel = new MWindows();
                        if (!_NeedRepeat)
                        {
                            //不需要重复校验
                            _SourceModel = BWindows.GetOne(_DBHelper.Conn, uuid);
                        }
                        else
                        {
                            //需要重复位置校验
                            _SourceModel = BWindows.GetOne(_DBHelper.Conn, uuid);
                        }

                        // ApplyWordReplace decides whether the row changed; only then is it tagged
                        // Update, timestamped, counted and saved.
                        if (BWindows.ApplyWordReplace(_SourceModel, _Regex, aData))
                        {
                            _SourceModel.Tag = ETagType.Update;
                            _SourceModel.LastUpdateTime = _UpdateTime;

                            Interlocked.Increment(ref _EditResult.SuccessCount);

                            //保存到服务器
                            if (0 < BWindows.UpdateByColumns(_DBHelper.Conn, _SourceModel, _UpdateColumns.ToArray()))
                            {
                                //更新状态
                                _TreeStatus.Add(EDataType.Windows, _SourceModel.GroupUUID);
                            }
                            else
                            {
                                // A save that writes no row stops this chunk and, through the
                                // shared flag, the other chunks; the batch is then rolled back.
                                _TaskResult = false;
                                break;
                            }

                            //------------------------------以下处理重复校验相关---------------------------------

                            if (_NeedRepeat || aData.NeedBackup)
                            {
                                // Only groups of rows that were actually saved are recorded, and
                                // only when repeat validation or backup applies.
                                _ParentDic[_SourceModel.GroupUUID] = _SourceModel.GroupUUID;
                            }
                        }
                    }
                });

                //------------------------------以下处理重复校验相关---------------------------------

                if (_NeedRepeat || aData.NeedBackup)
                {
                    // RepeatValid runs after all parallel bodies have finished and before the
                    // commit decision, on the same connection inside the open transaction.
                    if (EditorConfig.IgnoreRepeatCheck == 0)
                    {
                        if (_ParentDic.Count > 0)
                        {
                            //校验地址
                            RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                        }
                    }
                }

                // Cancel or a failed save rolls back every row changed by the batch and reports
                // Result false.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                _DBHelper.Commit();
                // Grid index changes are committed only when a backup was requested; otherwise
                // _GridAgent is left uncommitted.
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
                // Any exception, including one surfaced from a parallel body, rolls back the
                // transaction, is logged, and yields Result false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every exit path, so the writer is released whether the batch committed,
                // rolled back or failed.
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion
    }
}
