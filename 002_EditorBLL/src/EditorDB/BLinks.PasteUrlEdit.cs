/*
 * Pastes link records into groups and rewrites link addresses in bulk, all through linksDal on the
 * link table. The two group paste methods each open their own transaction. They run one worker per
 * target parent group over chunks of the pasted indexes in parallel, check repeats, then commit
 * the database, grid index and tree status together or roll everything back. ParentPaste runs
 * inside a caller's connection and factories and chooses between copy and move; a move copies each
 * link into the new group, then deletes or tombstones the original. URLEdit loads each selected
 * link, lets URLEditFun rewrite the chosen Url fields, and updates only the links that changed,
 * all in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.EditorDB;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;



namespace Editor.BLL.EditorDB
{		
	public partial class BLinks
	{
        #region Paste
        /// <summary>
        /// Pastes the links named by aPasteModel.Indexs into every group in aParentIndexs as one
        /// transaction, with the copying done by CopyLinksToGroupWorker. Returns true only after
        /// the database, the grid index and the tree status have all been committed, and false on
        /// cancel, worker failure or exception.
        /// </summary>
        static bool PasteGroupLinksWithColumns(TaskCommand aComm, DBKey aKey, List<long> aParentIndexs, CopyCutPasteModel aPasteModel)
        {
            // The context is shared by every worker through the state, so all parallel chunks use
            // this single helper, its connection and its open transaction.
            CopyLinksContext _Context = new CopyLinksContext();
            _Context.aComm = aComm;
            _Context.aKey = aKey;
            _Context._DBHelper = new DBHelper(_Context.aKey);
            // The transaction is begun before the try block, so the catch and finally blocks
            // always have a transaction and a writer to roll back and release.
            _Context._DBHelper.BeginTransaction();
            _Context._GridAgent = new GridIndexFactory(_Context.aKey);
            _Context._TreeStatus = new TreeEditStatusFactory(_Context.aKey);
            try
            {
                CopyLinksState _State = new CopyLinksState();
                _State.Context = _Context;
                // A cancel seen here returns before any row is touched; the finally block still
                // releases the writer.
                if (_Context.aComm.IsCancel)
                {
                    return false;
                }
                // These are the link columns read for each pasted link, and _UpdateColumns lists
                // the two columns that tie a link to its group. The workers read both arrays from
                // the shared state.
                _State._SelectColumns = new SqlColumn[]{
				    new SqlColumn{ColumnName = "UUID",TableName = Editor.Domain.EditorDB.JW_Links.TableName},
				    new SqlColumn{ColumnName = "ID",TableName = Editor.Domain.EditorDB.JW_Links.TableName},
				    new SqlColumn{ColumnName = "Tag",TableName = Editor.Domain.EditorDB.JW_Links.TableName},
				    new SqlColumn{ColumnName = "GroupID",TableName = Editor.Domain.EditorDB.JW_Links.TableName}, 
				    new SqlColumn{ColumnName = "GroupUUID",TableName = Editor.Domain.EditorDB.JW_Links.TableName}
						};
                _State._UpdateColumns = new string[] { "GroupUUID", "GroupID" };
                // Collects the group keys that the workers touch, so the repeat check can run once
                // over all of them at the end. A concurrent dictionary is used because chunks
                // running in parallel write to it.
                _State._ParentDic = new ConcurrentDictionary<long, long>();
                // Progress counts one step per link per target group. For example, 3 pasted links
                // into 2 groups gives a total of 6.
                _State._TaskTotalCount = aPasteModel.Indexs.Count * aParentIndexs.Count;
                _State._TaskCurrentCount = 0;
                _State._TaskResult = true;
                // Parallel.ForEach blocks until every chunk has finished, so the target groups are
                // handled one after another and only the links inside one group are handled in
                // parallel.
                foreach (long wParentIndex in aParentIndexs)
                {
                    // Each target group gets its own worker because _ParentGroup is held on the
                    // worker, while the counters and the result flag stay shared on _State.
                    CopyLinksToGroupWorker _Worker = new CopyLinksToGroupWorker();
                    _Worker.State = _State;
                    // A worker that failed clears _State._TaskResult, and this check then stops
                    // the remaining groups from being started.
                    if (!_State._TaskResult || _Context.aComm.IsCancel)
                    {
                        break;
                    }
                    _Worker._ParentGroup = BGroup.GetByIndex(_Context._DBHelper.Conn, wParentIndex, new SqlColumn[0]);
                    // The pasted indexes are split into chunks sized by EditorConfig.TaskCount,
                    // and each chunk is passed as a list to CopyLinksToGroup.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aPasteModel.Indexs, EditorConfig.TaskCount), new Action<List<long>>(_Worker.CopyLinksToGroup));
                }
                // The repeat check runs only when the configuration does not switch it off and at
                // least one group was recorded.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _State._ParentDic.Count > 0)
                {
                    RepeatValid(_Context._DBHelper.Conn, _State._ParentDic.Keys.ToList());
                }
                // Cancel or failure is checked again after the repeat check, so a cancel that
                // arrives during the parallel work still rolls back every group.
                if (_Context.aComm.IsCancel || !_State._TaskResult)
                {
                    _Context._DBHelper.Rollback();
                    return false;
                }
                // The database commits first. The grid index and tree status are committed only
                // after it, so they never record changes that were rolled back.
                _Context._DBHelper.Commit();
                _Context._GridAgent.Commit();
                _Context._TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from a worker or from RepeatValid rolls back the whole paste and
                // is logged, and the caller receives false.
                _Context._DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every path, including the early return on cancel.
                _Context._DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// Follows the same transaction, per-group loop, repeat check and commit order as
        /// PasteGroupLinksWithColumns, but does the copying with CopyGroupWorker.CopyGroupItems and
        /// sets no column lists on the state.
        /// </summary>
        static bool PasteGroupLinks(TaskCommand aComm, DBKey aKey, List<long> aParentIndexs, CopyCutPasteModel aPasteModel)
        {
            CopyGroupContext _Context = new CopyGroupContext();
            _Context.aComm = aComm;
            _Context.aKey = aKey;
            _Context._DBHelper = new DBHelper(_Context.aKey);
            _Context._DBHelper.BeginTransaction();
            _Context._GridAgent = new GridIndexFactory(_Context.aKey);
            _Context._TreeStatus = new TreeEditStatusFactory(_Context.aKey);
            try
            {
                CopyGroupState _State = new CopyGroupState();
                _State.Context = _Context;
                if (_Context.aComm.IsCancel)
                {
                    return false;
                }
                _State._ParentDic = new ConcurrentDictionary<long, long>();
                // One progress step per pasted item per target group, as in the method above.
                _State._TaskTotalCount = aPasteModel.Indexs.Count * aParentIndexs.Count;
                _State._TaskCurrentCount = 0;
                _State._TaskResult = true;
                foreach (long wParentIndex in aParentIndexs)
                {
                    CopyGroupWorker _Worker = new CopyGroupWorker();
                    _Worker.State = _State;
                    if (!_State._TaskResult || _Context.aComm.IsCancel)
                    {
                        break;
                    }
                    _Worker._ParentGroup = BGroup.GetByIndex(_Context._DBHelper.Conn, wParentIndex, new SqlColumn[0]);
                    // Each chunk of pasted indexes is copied into the current _ParentGroup by
                    // CopyGroupItems.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aPasteModel.Indexs, EditorConfig.TaskCount), new Action<List<long>>(_Worker.CopyGroupItems));
                }
                if (EditorConfig.IgnoreRepeatCheck == 0 && _State._ParentDic.Count > 0)
                {
                    RepeatValid(_Context._DBHelper.Conn, _State._ParentDic.Keys.ToList());
                }
                if (_Context.aComm.IsCancel || !_State._TaskResult)
                {
                    _Context._DBHelper.Rollback();
                    return false;
                }
                _Context._DBHelper.Commit();
                _Context._GridAgent.Commit();
                _Context._TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _Context._DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _Context._DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// Moves or copies every link of the group aOldGroupUUID into the new plan and group, using
        /// the caller's connection, grid index and tree status. It opens, commits and rolls back
        /// nothing, so the caller owns the transaction. Exceptions are logged and turned into
        /// false.
        /// </summary>
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                switch (aEditType)
                {
                    case CopyCutPasteType.Cut:
                        {
                            return MoveLinks(aComm, aConn, aKey,  aGridAgent, aTreeStatus,  aOldGroupUUID,  aNewPlanUUID,  aNewPlanID,  aNewGroupUUID,  aNewGroupID);
                        }
                    case CopyCutPasteType.Copy:
                        {
                            return CopyLinks(aComm, aConn, aKey, aGridAgent, aTreeStatus,  aOldGroupUUID,  aNewPlanUUID,  aNewPlanID,  aNewGroupUUID,  aNewGroupID);
                        }
                    // Any other edit type leaves the links untouched and reports success.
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
        /// Duplicates every link in aOldGroupUUID into the new plan and group, giving each copy a
        /// fresh UUID, and records the copies in the caller's grid index and tree status.
        /// </summary>
        static bool CopyLinks(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only UUID is read, because the copy command takes the source row by its UUID and
                // writes the new plan, group and UUID itself.
                SqlColumn[] _SelectColumns = new SqlColumn[]{
				   new SqlColumn{ColumnName = "UUID",TableName = Editor.Domain.EditorDB.JW_Links.TableName}
						};
                ConcurrentDictionary<long, long> _PasteGroup = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _Where = new List<SqlWhere>();
                SqlWhere _SqlWhere = linksDal.GetWhereEqual(ESqlConnectionSign.And, "GroupUUID", aOldGroupUUID);
                _Where.Add(_SqlWhere);
                // Selects the links whose GroupUUID equals aOldGroupUUID, and no others.
                DbCommand _SelectComm = linksDal.GetSelectCommand(aConn, _Where, null, null, _SelectColumns);

                using (DbDataReader _Reader = linksDal.ExecuteReader(_SelectComm))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            // Cancel is checked on every row, so a large group can stop part way.
                            // Rows already copied stay in the caller's transaction, for the caller
                            // to roll back.
                            if (aComm.IsCancel)
                            {
                                return false;
                            }
                            Editor.Domain.EditorDB.MLinks _Link = new Editor.Domain.EditorDB.MLinks();
                            ReaderToModel(_Reader, _Link, _SelectColumns);

                            // Each copy gets its own new UUID, and the grid index then records
                            // that UUID under the new group.
                            long wLinksUUID = Editor.BLL.Factory.GuidFactory.GetGuid(aKey);
                            DbCommand _CopyComm = linksDal.GetCopyCommand(aConn, _Link.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, wLinksUUID);
                            linksDal.ExecuteNonQuery(_CopyComm);
                            aGridAgent.Add(Editor.Domain.CommEnum.EDataType.Links, aNewGroupUUID, wLinksUUID);
                            aTreeStatus.Add(Editor.Domain.CommEnum.EDataType.Links, aNewGroupUUID);
                            // Every copy goes into the same group, so this dictionary holds at
                            // most one key, the new group, for the repeat check.
                            _PasteGroup[aNewGroupUUID] = aNewGroupUUID;
                        }
                    }
                }
                if (aComm.IsCancel)
                {
                    return false;
                }
                // The repeat check runs only if at least one link was copied and the configuration
                // does not switch it off.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _PasteGroup.Count>0)
                {
                    RepeatValid(aConn, _PasteGroup.Keys.ToList());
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
        /// Performs a cut. Each link of aOldGroupUUID is copied into the new group under a fresh
        /// UUID, and then the original is either deleted outright or marked as deleted, depending
        /// on its Tag. Both the new group and the old group are recorded for the tree status and
        /// the repeat check.
        /// </summary>
        static bool MoveLinks(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // GroupID, GroupUUID and Tag are read along with UUID, because the update below
                // writes the model's values back for those columns.
                SqlColumn[] _SelectColumns = new SqlColumn[]{
				    new SqlColumn{ColumnName = "UUID",TableName = Editor.Domain.EditorDB.JW_Links.TableName},
				    new SqlColumn{ColumnName = "ID",TableName = Editor.Domain.EditorDB.JW_Links.TableName},
				    new SqlColumn{ColumnName = "Tag",TableName = Editor.Domain.EditorDB.JW_Links.TableName},
				    new SqlColumn{ColumnName = "GroupID",TableName = Editor.Domain.EditorDB.JW_Links.TableName}, 
				    new SqlColumn{ColumnName = "GroupUUID",TableName = Editor.Domain.EditorDB.JW_Links.TableName}
				   
						};

                // GroupUUID and GroupID are written back with the values just read, so the
                // original row stays in its old group. In practice only Tag and LastUpdateTime
                // change.
                string[] _UpdateColumns = new string[]{"GroupUUID","GroupID","Tag","LastUpdateTime"};

                ConcurrentDictionary<long, long> _PasteGroup = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _Where = new List<SqlWhere>();
                SqlWhere _SqlWhere = linksDal.GetWhereEqual(ESqlConnectionSign.And, "GroupUUID", aOldGroupUUID);
                _Where.Add(_SqlWhere);
                DbCommand _SelectComm = linksDal.GetSelectCommand(aConn, _Where, null, null, _SelectColumns);

                // The update and delete commands are built once with a placeholder key of 0. Each
                // row then sets its own UUID parameter before the command runs.
                DbCommand _UpdateComm = linksDal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand _DeleteComm = linksDal.GetDeleteCommand(aConn, 0);

                using (DbDataReader _Reader = linksDal.ExecuteReader(_SelectComm))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }
                            Editor.Domain.EditorDB.MLinks _Link = new Editor.Domain.EditorDB.MLinks();
                            ReaderToModel(_Reader, _Link, _SelectColumns);

                            long wLinksUUID = Editor.BLL.Factory.GuidFactory.GetGuid(aKey);
                            // The copy is written before the original is changed, so the original
                            // row is still present with its old values when the copy command reads
                            // it.
                            DbCommand _CopyComm = linksDal.GetCopyCommand(aConn, _Link.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, wLinksUUID);
                            linksDal.ExecuteNonQuery(_CopyComm);
                            aGridAgent.Add(Editor.Domain.CommEnum.EDataType.Links, aNewGroupUUID, wLinksUUID);
                            aTreeStatus.Add(Editor.Domain.CommEnum.EDataType.Links, aNewGroupUUID);
                            _PasteGroup[aNewGroupUUID] = aNewGroupUUID;
                            // A link still tagged Add was created locally and never synced, so
                            // there is nothing to tombstone. Its row and its grid entry are
                            // removed outright.
                            if (_Link.Tag == Editor.Domain.CommEnum.ETagType.Add)
                            {//新增的，不用进行同步，直接删除
                                aGridAgent.Delete(Editor.Domain.CommEnum.EDataType.Links, _Link.UUID);
                                linksDal.SetParameter(_DeleteComm,"UUID",_Link.UUID);
                                linksDal.ExecuteNonQuery(_DeleteComm);
                            }
                            else
                            {
                                // Any other link is kept as a tombstone: Tag becomes Delete and
                                // LastUpdateTime is set to now, so the removal can be synced
                                // later.
                                _Link.Tag = Editor.Domain.CommEnum.ETagType.Delete;
                                _Link.LastUpdateTime = System.DateTime.Now;
                                linksDal.SetParameter(_UpdateComm, "UUID", _Link.UUID);
                                // UUID is set first to pick the row, and then the four update
                                // columns are filled from the changed model.
                                linksDal.SetParameter(_UpdateComm, _Link, _UpdateColumns);
                                linksDal.ExecuteNonQuery(_UpdateComm);
                            }
                            // The old group's tree status is marked as well, because it has lost
                            // this link.
                            aTreeStatus.Add(Editor.Domain.CommEnum.EDataType.Links, _Link.GroupUUID);
                            _PasteGroup[_Link.GroupUUID] = _Link.GroupUUID;//记录旧组，用于更新该文件夹的结构状态
                        }
                    }
                }
                if (aComm.IsCancel)
                {
                    return false;
                }
                // _PasteGroup can hold the new group and the old group here, so the repeat check
                // covers both sides of the move.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _PasteGroup.Count > 0)
                {
                    RepeatValid(aConn, _PasteGroup.Keys.ToList());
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

        #region URL编辑

		/// <summary>
		/// Rewrites Url fields on the selected links in one transaction. Each link is loaded,
		/// passed to URLEditFun, and updated only if at least one field changed; every updated row
		/// gets Tag Update and the shared timestamp. Only Result is filled in on the returned
		/// AdvEditResult: true after commit, and false on cancel, a failed update or an exception.
		/// </summary>
		public static Editor.Domain.Common.AdvEditResult URLEdit(TaskCommand aComm, DBKey aKey,List<long> aSelectedUuid, Editor.Domain.Common.URLEditModel aData)
		{
			 // The transaction begins before the try block, so the catch and finally blocks always
			 // have a transaction to roll back and a writer to release.
			 DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            Editor.Domain.Common.AdvEditResult _EditResult = new Editor.Domain.Common.AdvEditResult();

            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // These two bookkeeping columns are always written. The address columns named in
                // the model are added after them, so the update writes only the columns the user
                // chose to edit.
                List<string> _UpdateColumns = new List<string>() { "LastUpdateTime", "Tag" };


                // A null column list adds no columns, so the update would write only the two
                // bookkeeping columns.
                if (aData.Coloums != null)
                {//记录具体更新的属性
                    _UpdateColumns.AddRange(aData.Coloums);
                }
                // One timestamp is taken for the whole batch, so every row changed in this edit
                // gets the same LastUpdateTime.
                DateTime _UpdateTime = System.DateTime.Now;
                // Progress counts one step per selected UUID, whether or not that link was found
                // or changed.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // The selected UUIDs are split into chunks sized by EditorConfig.TaskCount and
                // processed in parallel on the shared connection and transaction.
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, Editor.Domain.Config.EditorConfig.TaskCount), items =>
                {

                    // Each chunk builds its own update command, because its parameters are reset
                    // for every row and must not be shared between threads.
                    DbCommand _UpdateComm = linksDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());

                    foreach (long uuid in items)
                    {
                        // Once any chunk has cleared _TaskResult, or a cancel arrives, the other
                        // chunks stop at their next UUID.
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            break;
                        }

                        #region 获取数据

                        // A UUID with no matching link is skipped without an update but still
                        // counts toward progress.
                        Editor.Domain.EditorDB.MLinks source = GetOne(_DBHelper.Conn, uuid);
                        #endregion

                        #region 插件处理
                        if (source != null)
                        {
                            linksDal.SetParameter(_UpdateComm, "UUID", uuid);
                            // URLEditFun changes the model in place, and the row is written only
                            // when it reports that at least one Url field changed.
                            if (URLEditFun(source, aData))
                            {
                                // This call fills every update column from the model, and the two
                                // calls after it overwrite Tag and LastUpdateTime. Their order
                                // matters: reversed, the model's old Tag and time would be
                                // written.
                                linksDal.SetParameter(_UpdateComm, source, _UpdateColumns.ToArray());
                                linksDal.SetParameter(_UpdateComm, "Tag", Editor.Domain.CommEnum.ETagType.Update);
                                linksDal.SetParameter(_UpdateComm, "LastUpdateTime", _UpdateTime);
                                // Fewer than one affected row counts as failure. This stops the
                                // current chunk, and the shared flag stops the other chunks, so
                                // the whole edit rolls back.
                                if (linksDal.ExecuteNonQuery(_UpdateComm) < 1)
                                {
                                    _TaskResult = false;
                                    break;
                                }
                            }
                        }
                        #endregion
                        // The counter is shared across chunks, so it is incremented atomically.
                        Interlocked.Increment(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // A cancel or failure in any chunk rolls back every row updated so far.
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

		//执行具体的链接替换
        #region URL编辑

        public static bool URLEditFun(Editor.Domain.EditorDB.MLinks aSource, Editor.Domain.Common.URLEditModel aModel)
        {
            // Rewrites each Url field named in aModel.Coloums in place on aSource using
            // URLEditHelper.URLEditHttp, and returns true if at least one field took a new value.
            // Names other than Url1 to Url10 are ignored.
            bool result = false;
            try
            {
                // A null Coloums makes this foreach throw. The catch then logs it and returns
                // false, so URLEdit writes nothing for that link.
                foreach (string s in aModel.Coloums)
                {
                    switch (s)
                    {
                        case "Url1":
                            {
                                // With IsSkipNull set, a null or empty address is left as it is.
                                // This break leaves only the switch, and the loop goes on to the
                                // next column name.
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url1))
                                {
                                    break;
                                }

                                // A field is replaced only when the helper reports a result, so
                                // one field that cannot be edited leaves the other fields still
                                // editable.
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url1, aModel);
                                if (u.Result)
                                {
                                    aSource.Url1 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        case "Url2":
                            {
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url2))
                                {
                                    break;
                                }
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url2, aModel);
                                if (u.Result)
                                {
                                    aSource.Url2 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        case "Url3":
                            {
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url3))
                                {
                                    break;
                                }
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url3, aModel);
                                if (u.Result)
                                {
                                    aSource.Url3 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        case "Url4":
                            {
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url4))
                                {
                                    break;
                                }
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url4, aModel);
                                if (u.Result)
                                {
                                    aSource.Url4 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        case "Url5":
                            {
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url5))
                                {
                                    break;
                                }
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url5, aModel);
                                if (u.Result)
                                {
                                    aSource.Url5 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        case "Url6":
                            {
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url6))
                                {
                                    break;
                                }
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url6, aModel);
                                if (u.Result)
                                {
                                    aSource.Url6 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        case "Url7":
                            {
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url7))
                                {
                                    break;
                                }
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url7, aModel);
                                if (u.Result)
                                {
                                    aSource.Url7 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        case "Url8":
                            {
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url8))
                                {
                                    break;
                                }
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url8, aModel);
                                if (u.Result)
                                {
                                    aSource.Url8 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        case "Url9":
                            {
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url9))
                                {
                                    break;
                                }
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url9, aModel);
                                if (u.Result)
                                {
                                    aSource.Url9 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        case "Url10":
                            {
                                if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.Url10))
                                {
                                    break;
                                }
                                Editor.Domain.Common.URLEditResult u = Editor.Domain.Common.URLEditHelper.URLEditHttp(aSource.Url10, aModel);
                                if (u.Result)
                                {
                                    aSource.Url10 = u.NewValue;
                                    result = true;
                                }
                                break;
                            }
                        // Unknown column names change nothing and do not affect the result.
                        default:
                            break;
                    }
                }
                // For example, Coloums of Url1 and Url3 where only Url3 is rewritten still returns
                // true, and the update writes both columns, with Url1 unchanged.
                return result;
            }
            catch (Exception ex)
            {
                // Fields changed before an exception stay changed on aSource, and the result so
                // far is returned. If it is true, URLEdit still writes the row.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return result;
            }
        }

        #endregion

        #endregion
	}
}
