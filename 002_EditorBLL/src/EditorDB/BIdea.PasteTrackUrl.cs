/*
 * Implements batch operations on creative (idea) rows: editing text and URL fields by column name,
 * pasting copied or cut creatives into groups, and applying a URL-tracking template. Paste and
 * TrackURL each open their own DBHelper transaction. They commit the grid-index and tree-status
 * factories only after the database commit, and skip those commits when they roll back.
 * ParentPaste instead works on a connection and factories supplied by the caller, and leaves
 * commit or rollback to that caller. The batch paths split their id list into chunks of
 * EditorConfig.TaskCount, run the chunks with Parallel.ForEach over one shared connection, and
 * check aComm.IsCancel between rows. Each group a paste touches goes into a concurrent dictionary
 * used as a set, which is handed to RepeatValid unless EditorConfig.IgnoreRepeatCheck is nonzero.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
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
    /// 创意管理
    /// </summary>
    public static partial class BIdea
    {
        #region  多值编辑

        /// <summary>
        /// 多值编辑
        /// </summary>        
        /// <param name="aModel">编辑模型</param>
        /// <param name="Fun">替换函数</param>
        /// <returns>true.有修改 false.无修改</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplyWordEdits(MIdea aModel, WordCommonEditModel Fun)
        {
            // HasEdit turns true once any column's edit reports success and stays true, so a later
            // column whose edit changes nothing cannot reset it.
            bool HasEdit = false;
            // An exception ends the loop early, but edits already written onto aModel stay there
            // and HasEdit still reports them, so true can come back together with a logged error.
            try
            {
                // Columns are matched by their column names. An unknown name is ignored. A
                // repeated name applies the edit again to the already edited value.
                foreach (string column in Fun.Coloums)
                {
                    switch (column)
                    {
                        case JW_Idea.Title:
                            // With IsSkipNull set, a null or empty field is left as is. continue
                            // moves on to the next column name, whereas break would only leave the
                            // switch.
                            if (Fun.IsSkipNull)
                            {
                                if (string.IsNullOrEmpty(aModel.Title))
                                {
                                    continue;
                                }
                            }
                            // r is declared in this first case and reused by the later cases
                            // because they all share one switch scope. The field is overwritten
                            // only when r.Result is true, so an edit that fails or changes nothing
                            // leaves the value untouched.
                            var r = WordEditHelper.WordEditCommon(aModel.Title, Fun.CommonString);
                            if (r.Result)
                            {
                                aModel.Title = r.NewValue;
                                HasEdit = true;
                            }
                            break;
                        // Desc1 follows the same skip, edit and assign pattern as Title, using the
                        // plain-text helper.
                        case JW_Idea.Desc1:
                            if (Fun.IsSkipNull)
                            {
                                if (string.IsNullOrEmpty(aModel.Desc1))
                                {
                                    continue;
                                }
                            }
                            r = WordEditHelper.WordEditCommon(aModel.Desc1, Fun.CommonString);
                            if (r.Result)
                            {
                                aModel.Desc1 = r.NewValue;
                                HasEdit = true;
                            }
                            break;
                        case JW_Idea.Desc2:
                            if (Fun.IsSkipNull)
                            {
                                if (string.IsNullOrEmpty(aModel.Desc2))
                                {
                                    continue;
                                }
                            }
                            r = WordEditHelper.WordEditCommon(aModel.Desc2, Fun.CommonString);
                            if (r.Result)
                            {
                                aModel.Desc2 = r.NewValue;
                                HasEdit = true;
                            }
                            break;
                        // The four URL columns go through WordEditCommonHttp instead of
                        // WordEditCommon, while Title, Desc1 and Desc2 use the plain-text helper.
                        case JW_Idea.VisitUrl:
                            if (Fun.IsSkipNull)
                            {
                                if (string.IsNullOrEmpty(aModel.VisitUrl))
                                {
                                    continue;
                                }
                            }
                            r = WordEditHelper.WordEditCommonHttp(aModel.VisitUrl, Fun.CommonString);
                            if (r.Result)
                            {
                                aModel.VisitUrl = r.NewValue;
                                HasEdit = true;
                            }
                            break;
                        case JW_Idea.MobileVisitUrl:
                            if (Fun.IsSkipNull)
                            {
                                if (string.IsNullOrEmpty(aModel.MobileVisitUrl))
                                {
                                    continue;
                                }
                            }
                            r = WordEditHelper.WordEditCommonHttp(aModel.MobileVisitUrl, Fun.CommonString);
                            if (r.Result)
                            {
                                aModel.MobileVisitUrl = r.NewValue;
                                HasEdit = true;
                            }
                            break;
                        case JW_Idea.ShowUrl:
                            if (Fun.IsSkipNull)
                            {
                                if (string.IsNullOrEmpty(aModel.ShowUrl))
                                {
                                    continue;
                                }
                            }
                            r = WordEditHelper.WordEditCommonHttp(aModel.ShowUrl, Fun.CommonString);
                            if (r.Result)
                            {
                                aModel.ShowUrl = r.NewValue;
                                HasEdit = true;
                            }
                            break;
                        case JW_Idea.MobileShowUrl:
                            if (Fun.IsSkipNull)
                            {
                                if (string.IsNullOrEmpty(aModel.MobileShowUrl))
                                {
                                    continue;
                                }
                            }
                            r = WordEditHelper.WordEditCommonHttp(aModel.MobileShowUrl, Fun.CommonString);
                            if (r.Result)
                            {
                                aModel.MobileShowUrl = r.NewValue;
                                HasEdit = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception Exp)
            {
                // The error is logged instead of rethrown, so callers learn of a failure only
                // through the log and a possibly partial edit.
                ServiceLocator.GetLogParent().Print.Error(Exp);
            }

            return HasEdit;
        }

        #endregion

        #region  批量粘贴

        /// <summary>
        /// 批量粘贴
        /// </summary>
        /// <param name="aComm">命令管理对象</param>
        /// <param name="aKey">数据库连接字符串</param> 
        /// <param name="aNewGroupUUIDList">分组列表</param> 
        /// <param name="aData">复制剪切数据</param>        
        /// <returns>1.成功 0.失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Paste(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            try
            {
                // A command that is already cancelled yields false without touching the database.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only Copy and Cut do any work. Any other EditType falls through to return true,
                // which reports success with nothing changed.
                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy:
                        return PasteCopiedGroups(aComm, aKey, aNewGroupUUIDList, aData);
                    case CopyCutPasteType.Cut:
                        return PasteCutGroups(aComm, aKey, aNewGroupUUIDList, aData);
                }
                return true;
            }
            catch (Exception Exp)
            {
                // Exceptions raised in the dispatch itself are logged here and turned into false.
                // The two helpers catch and log their own.
                ServiceLocator.GetLogParent().Print.Error(Exp);
                return false;
            }
        }

        /// <summary>
        /// 批量剪切
        /// </summary>
        /// <param name="aComm">命令管理对象</param>
        /// <param name="aKey">数据库连接字符串</param> 
        /// <param name="aNewGroupUUIDList">分组列表</param> 
        /// <param name="aData">复制剪切数据</param>        
        /// <returns>1.成功 0.失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCutGroups(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // The transaction is opened before the try, so the finally's ReleaseWriter runs on
            // every exit, including the early cancel return just below.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            // The grid-index and tree-status factories collect changes during the loop. They are
            // committed only after the database transaction commits.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only UUID, Tag and GroupUUID are loaded per row, which is all the move needs:
                // the key and the group the row leaves.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {                        
                    new SqlColumn() { ColumnName = "UUID",TableName=JW_Idea.TableName },
                    new SqlColumn() { ColumnName = "Tag",TableName=JW_Idea.TableName },
                    new SqlColumn() { ColumnName = "GroupUUID",TableName=JW_Idea.TableName },
                };
                // The group link is written together with PlanUUID, PlanID and GroupID, so the
                // row's plan and group columns agree with the target group. Tag is not in this
                // list, so a moved row keeps its current tag.
                string[] _UpdateColumns = new string[] 
                { 
                    "GroupUUID", "LastUpdateTime", "PlanUUID", "PlanID", "GroupID"
                };

                // Used as a concurrent set whose key equals its value. It records every parent
                // touched by the move, including -1 for the top level, and feeds RepeatValid after
                // the loop.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Target groups are handled one after another; only rows within a target run in
                // parallel. Every id is moved to each target in turn, so with targets [A, B] an
                // idea in X goes X to A, then A to B, and ends in B, the last group in the list.
                foreach (long newgroup in aNewGroupUUIDList)
                {
                    if (!_TaskResult || aComm.IsCancel)
                    {
                        break;
                    }

                    // The target group is looked up once per target. If it is not found, rows are
                    // still moved, but PlanUUID, PlanID and GroupID are written as -1 and the top
                    // level (-1) is used for the grid and tree entries.
                    var parentGroup = BGroup.GetByIndex(_DBHelper.Conn, newgroup);

                    // SplitCollectionsByPer chunks aData.Indexs by EditorConfig.TaskCount, and
                    // each chunk runs as one body. The check at the top lets chunks that start
                    // after a cancel skip all their rows.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), (uuids) =>
                    {
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            return;
                        }

                        // Each chunk builds its own update command. Its parameters are overwritten
                        // for every row, so a command shared across threads would mix values
                        // between rows.
                        var Command = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);

                        foreach (var id in uuids)
                        {
                            if (aComm.IsCancel)
                            {
                                break;
                            }
                            Interlocked.Increment(ref _TaskCurrentCount);
                            // An id that no longer resolves to a row comes back null and is
                            // skipped without failing the batch.
                            MIdea aModel = GetByIndex(_DBHelper.Conn, id, _SelectColumns);
                            if (aModel != null)
                            {
                                // The old group is captured before the overwrite so the comparison
                                // below can tell whether the row really changed groups. Pasting
                                // into the group it is already in still runs the update but
                                // records nothing in grid, tree or _ParentDic.
                                long OldGroupUUID = aModel.GroupUUID;

                                aModel.GroupUUID = newgroup;
                                aModel.LastUpdateTime = DateTime.Now;

                                ideaDal.SetParameter(Command, "UUID", aModel.UUID);
                                ideaDal.SetParameter(Command, "GroupUUID", aModel.GroupUUID);
                                ideaDal.SetParameter(Command, "LastUpdateTime", aModel.LastUpdateTime);
                                // -1 stands for the top level when the target group was not found,
                                // matching the -1 parent used for the grid and tree entries below.
                                ideaDal.SetParameter(Command, "PlanUUID", parentGroup == null ? -1 : parentGroup.PlanUUID);
                                ideaDal.SetParameter(Command, "PlanID", parentGroup == null ? -1 : parentGroup.PlanID);
                                ideaDal.SetParameter(Command, "GroupID", parentGroup == null ? -1 : parentGroup.ID);
                                ideaDal.ExecuteNonQuery(Command);

                                //切换父ID
                                if (OldGroupUUID != aModel.GroupUUID)
                                {
                                    //新父ID修改子ID列表
                                    if (parentGroup != null)
                                    {
                                        _GridAgent.Add(EDataType.Idea, parentGroup.UUID, aModel.UUID);
                                        _TreeStatus.Add(EDataType.Idea, parentGroup.UUID);
                                        // Only the key is used later; storing the key as its own
                                        // value makes a repeated parent a no-op.
                                        _ParentDic[aModel.GroupUUID] = aModel.GroupUUID;
                                    }
                                    else//顶层父ID
                                    {
                                        _GridAgent.Add(EDataType.Idea, -1, aModel.UUID);
                                        _TreeStatus.Add(EDataType.Idea, -1);
                                        _ParentDic[-1] = -1;
                                    }

                                    //新父 改为 旧父
                                    var oldGroup = BGroup.GetByIndex(_DBHelper.Conn, OldGroupUUID);
                                    // The source side is recorded too. The old group's tree node
                                    // is marked and the old group is added to _ParentDic, so
                                    // RepeatValid also checks the group the idea left. An old
                                    // group that cannot be found falls back to the top level (-1).
                                    if (oldGroup != null)
                                    {
                                        _GridAgent.Delete(EDataType.Idea, aModel.UUID);
                                        _GridAgent.Add(EDataType.Idea, oldGroup.UUID, aModel.UUID);
                                        _TreeStatus.Add(EDataType.Idea, oldGroup.UUID);
                                        _ParentDic[OldGroupUUID] = OldGroupUUID;
                                    }
                                    else//顶层父ID
                                    {
                                        _GridAgent.Delete(EDataType.Idea, aModel.UUID);
                                        _GridAgent.Add(EDataType.Idea, -1, aModel.UUID);
                                        _TreeStatus.Add(EDataType.Idea, -1);
                                        _ParentDic[-1] = -1;
                                    }
                                }
                            }
                        }
                    });
                }

                // The duplicate check runs inside the still-open transaction on the same
                // connection, before the commit or rollback decision below.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // A cancel seen after the loop rolls back every move made so far, and the grid and
                // tree factories are left uncommitted.
                if (_TaskResult == false || aComm.IsCancel)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    // The database commits first; the grid index and tree status are committed
                    // only after it. If the database commit throws, the catch rolls back and
                    // neither factory is committed.
                    _DBHelper.Commit();
                    _GridAgent.Commit();
                    _TreeStatus.Commit();
                }

                return true;
            }
            catch (Exception Exp)
            {
                // Any exception raised in the try rolls back the whole batch, including moves made
                // by other chunks that had already finished.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(Exp);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 批量拷贝
        /// </summary>
        /// <param name="aComm">命令管理对象</param>
        /// <param name="aKey">数据库连接字符串</param> 
        /// <param name="aNewGroupUUIDList">分组列表</param> 
        /// <param name="aData">复制剪切数据</param>        
        /// <returns>1.成功 0.失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCopiedGroups(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // The transaction is opened before the try, as in the cut path, so ReleaseWriter in
            // the finally covers the early cancel return too.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Each target receives its own copy of every id, each under a fresh UUID, so 3 ids
                // pasted into 2 groups yields 6 new rows. Unlike the cut path, the source rows are
                // left untouched.
                foreach (long newgroup in aNewGroupUUIDList)
                {
                    if (!_TaskResult || aComm.IsCancel)
                    {
                        break;
                    }

                    // The target is looked up once per target group. A missing group is turned
                    // into a failure inside the row loop below.
                    var parentGroup = BGroup.GetByIndex(_DBHelper.Conn, newgroup);

                    // Each id in aData.Indexs is a copied creative; it is copied into newgroup
                    // under a new UUID.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), (Ids) =>
                    {
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            return;
                        }

                        foreach (var id in Ids)
                        {
                            if (aComm.IsCancel)
                            {
                                break;
                            }
                            Interlocked.Increment(ref _TaskCurrentCount);
                            // A target that does not exist fails the whole paste. _TaskResult goes
                            // false, this chunk stops, chunks still starting skip their rows, the
                            // outer loop stops before the next target, and everything is rolled
                            // back.
                            if (parentGroup == null)
                            {
                                _TaskResult = false;
                                break;
                            }
                            // GuidFactory draws the new key through aKey, so the copy never reuses
                            // the source row's UUID.
                            long _NewUuid = GuidFactory.GetGuid(aKey);
                            // The copy command receives the source id, the target group's plan
                            // UUID, plan id, group UUID and group id, and the new key. It is built
                            // per row because every value differs.
                            ideaDal.ExecuteNonQuery(ideaDal.GetCopyCommand(_DBHelper.Conn, id, parentGroup.PlanUUID, parentGroup.PlanID, newgroup, parentGroup.ID, _NewUuid));
                            _GridAgent.Add(EDataType.Idea, newgroup, _NewUuid);
                            _TreeStatus.Add(EDataType.Idea, newgroup);
                            // Only the target group gains rows here, so only it is passed to
                            // RepeatValid.
                            _ParentDic[newgroup] = newgroup;
                        }
                    });
                }

                // Skipped when nothing was copied, for example when the first target was missing
                // and the batch stopped.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Rollback here also covers the missing-target case signalled through _TaskResult.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // The grid and tree factories are committed only after the database commit, as in
                // the cut path.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception Exp)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(Exp);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion

        #region 批量粘贴 子ID

        /// <summary>
        /// 子ID复制列表数据
        /// </summary>
        /// <param name="aComm">命令管理对象</param>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aKey">数据库连接字符串</param>
        /// <param name="aGridAgent">表格索引</param>
        /// <param name="aTreeStatus">树编辑状态</param>
        /// <param name="aEditType">剪切类型</param>
        /// <param name="aOldGroupUUID">原分组UUID</param>
        /// <param name="aNewPlanUUID">计划UUID</param>
        /// <param name="aNewPlanID">计划ID</param>
        /// <param name="aNewGroupUUID">分组UUID</param>
        /// <param name="aNewGroupID">分组ID</param>
        /// <returns>1.成功 0.失败</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // Unlike Paste, this opens no transaction and commits nothing. It works on the
            // caller's aConn and records into the caller's aGridAgent and aTreeStatus, and the
            // caller decides whether to commit or roll back.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only Copy and Cut do work; any other type returns true with nothing changed.
                switch (aEditType)
                {
                    case CopyCutPasteType.Copy:
                        return CopyIdeasToParent(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                    case CopyCutPasteType.Cut:
                        return CutIdeasToParent(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                }
                return true;
            }
            catch (Exception Exp)
            {
                ServiceLocator.GetLogParent().Print.Error(Exp);
                return false;
            }
        }

        /// <summary>
        /// 子ID剪切列表数据
        /// </summary>
        /// <param name="aComm">命令管理对象</param>
        /// <param name="aConn">数据库连接</param>
        /// <returns>1.成功 0.失败</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CutIdeasToParent(TaskCommand aComm, DbConnection aConn, DBKey Key, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            // A false return, including a cancel in the middle of the read, only reports failure.
            // Rows already copied, deleted or retagged stay written until the owner of aConn rolls
            // them back.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {                        
                    new SqlColumn() { ColumnName = "UUID",TableName=JW_Idea.TableName },
                    new SqlColumn() { ColumnName = "Tag",TableName=JW_Idea.TableName },
                    new SqlColumn() { ColumnName = "GroupUUID",TableName=JW_Idea.TableName },
                };
                // GroupUUID is written from the loaded model, which still holds the old group, so
                // the source row stays in its group. Only Tag and LastUpdateTime actually change.
                string[] _UpdateColumns = new string[] 
                { 
                    "GroupUUID", "LastUpdateTime", "Tag"
                };


                // Collects the target group and every source group seen, so RepeatValid checks
                // both sides.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();


                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // The filter is on GroupUUID alone, so rows of every Tag in the old group,
                // including rows already tagged Delete, are read and copied.
                SqlWhere _Where = ideaDal.GetWhereEqual(ESqlConnectionSign.And, "GroupUUID", aOldGroupUUID);
                _Wheres.Add(_Where);
                // The select, update and delete commands are built once and reused for every row.
                // Only the UUID parameter and the model values change between executions.
                DbCommand Command1 = ideaDal.GetSelectCommand(aConn, _Wheres, null, null, _SelectColumns);
                DbCommand Command = ideaDal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                // Built with 0L as a placeholder key; the real UUID is set for each row before it
                // runs.
                DbCommand Command2 = ideaDal.GetDeleteCommand(aConn, 0L);


                using (DbDataReader reader = ideaDal.ExecuteReader(Command1))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MIdea Model = new MIdea();
                            ReaderToModel(reader, Model, _SelectColumns);

                            // Each copy gets a fresh key, because the source row still exists at
                            // this point under its own UUID.
                            long NewUUID = GuidFactory.GetGuid(Key);

                            // The copy is made first, from the source row as it still stands,
                            // before the source is deleted or retagged below.
                            DbCommand Command11 = ideaDal.GetCopyCommand(aConn, Model.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, NewUUID);
                            ideaDal.ExecuteNonQuery(Command11);
                            aGridAgent.Add(EDataType.Idea, aNewGroupUUID, NewUUID);
                            aTreeStatus.Add(EDataType.Idea, aNewGroupUUID);
                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;

                            // A source row still tagged Add is deleted outright, along with its
                            // grid index entry. Every other source row is kept and tagged Delete. Either way a copy with a fresh
                            // UUID was already inserted into the target group above.
                            if (Model.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Idea, Model.UUID);
                                ideaDal.SetParameter(Command2, "UUID", Model.UUID);
                                ideaDal.ExecuteNonQuery(Command2);
                            }
                            else//修改状态
                            {
                                Model.Tag = ETagType.Delete;
                                Model.LastUpdateTime = DateTime.Now;

                                ideaDal.SetParameter(Command, "UUID", Model.UUID);
                                // Model holds only what the reader filled (UUID, Tag, GroupUUID)
                                // plus the two values set above, which are exactly the fields
                                // named in _UpdateColumns.
                                ideaDal.SetParameter(Command, Model, _UpdateColumns);
                                ideaDal.ExecuteNonQuery(Command);
                            }
                            // The source group's tree node is marked in both branches, whether the
                            // row was deleted or retagged.
                            aTreeStatus.Add(EDataType.Idea, Model.GroupUUID);
                            _ParentDic[Model.GroupUUID] = Model.GroupUUID;
                        }
                    }
                }
                // A cancel that arrives after the last row was read is still reported as failure,
                // and RepeatValid is skipped.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // RepeatValid runs on the caller's connection, so it sees the uncommitted copies
                // and deletions made above.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception Exp)
            {
                ServiceLocator.GetLogParent().Print.Error(Exp);
                return false;
            }
        }


        /// <summary>
        /// 子ID拷贝列表数据
        /// </summary>
        /// <param name="aComm">命令管理对象</param>
        /// <param name="aConn">数据库连接</param>
        /// <param name="Key">数据库连接字符串</param>
        /// <param name="aGridAgent">表格索引</param>
        /// <param name="aTreeStatus">树编辑状态</param>
        /// <param name="aOldGroupUUID">原分组UUID</param>
        /// <param name="aNewPlanUUID">计划UUID</param>
        /// <param name="aNewPlanID">计划ID</param>
        /// <param name="aNewGroupUUID">分组UUID</param>
        /// <param name="aNewGroupID">分组ID</param>
        /// <returns>1.成功 0.失败</returns> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool CopyIdeasToParent(TaskCommand aComm, DbConnection aConn, DBKey Key, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only UUID is read, because the copy command is given just the source id along
                // with the target values.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {                        
                   new SqlColumn() { ColumnName = "UUID",TableName=JW_Idea.TableName },                  
                };

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _Wheres1 = new List<SqlWhere>();
                // Every row whose GroupUUID is the old group is read, whatever its Tag; the source
                // rows are never modified in this path.
                SqlWhere _Where1 = ideaDal.GetWhereEqual(ESqlConnectionSign.And, "GroupUUID", aOldGroupUUID);
                _Wheres1.Add(_Where1);
                DbCommand Command1 = ideaDal.GetSelectCommand(aConn, _Wheres1, null, null, _SelectColumns);

                using (DbDataReader reader = ideaDal.ExecuteReader(Command1))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MIdea Model = new MIdea();
                            ReaderToModel(reader, Model, _SelectColumns);

                            // A fresh key per copy, drawn through Key, so a group copied twice
                            // produces two distinct sets of rows.
                            long NewUUID = GuidFactory.GetGuid(Key);

                            DbCommand Command11 = ideaDal.GetCopyCommand(aConn, Model.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, NewUUID);
                            ideaDal.ExecuteNonQuery(Command11);
                            aGridAgent.Add(EDataType.Idea, aNewGroupUUID, NewUUID);
                            aTreeStatus.Add(EDataType.Idea, aNewGroupUUID);
                            // Only the target group is recorded, since the source group is
                            // unchanged by a copy.
                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;
                        }
                    }
                }
                // A cancel after the read loop still returns false without running RepeatValid.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // The check runs on the caller's connection before the caller commits.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception Exp)
            {
                ServiceLocator.GetLogParent().Print.Error(Exp);
                return false;
            }
        }

        #endregion

        #region 追踪URL

        /// <summary>
        /// 追踪URL
        /// </summary>
        /// <param name="aComm">命令管理对象</param>    
        /// <param name="aKey">数据库连接字符串</param>
        /// <param name="UUIDs">创意ID列表</param>   
        /// <param name="aTemplate">条件模板</param>    
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult TrackURL(TaskCommand aComm, DBKey aKey, List<long> UUIDs, MConditionTemplate aTemplate)
        {
            // The transaction is opened before the try, so ReleaseWriter in the finally runs on
            // every exit, including the early cancel return below.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                // This already-cancelled case is the only path that reports back through
                // aComm.Complate. Every other outcome is returned only through _EditResult.
                if (aComm.IsCancel)
                {
                    aComm.Complate(sender: null, msg: "已经取消",progres:0);
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // LastUpdateTime and Tag are always written. The template's URL columns are
                // appended, so a template naming two columns gives a four-column update, and a
                // null column list leaves just these two.
                List<string> _UpdateColumns = new List<string> {   
                    "LastUpdateTime",  
                    "Tag",
                };

                if (aTemplate.URLModel.Coloums != null)
                {
                    _UpdateColumns.AddRange(aTemplate.URLModel.Coloums);
                }

                // One timestamp is taken before the loop, so every row rewritten in this batch
                // gets the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;

                // Only UUIDs.Count rows are visited here, one pass over the list with no per-group
                // repetition.
                int _TaskTotalCount = UUIDs.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Chunks run in parallel, and rows within a chunk run in order. The check at the
                // top lets chunks that start after a cancel skip their rows.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(UUIDs, EditorConfig.TaskCount), (Ids) =>
                {
                    if (!_TaskResult || aComm.IsCancel)
                    {
                        return;
                    }

                    // Each chunk builds its own update command, because its parameters are
                    // overwritten for each row.
                    var Command2 = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns.ToArray());
                    foreach (var id in Ids)
                    {
                        if (aComm.IsCancel)
                        {
                            break;
                        }
                        Interlocked.Increment(ref _TaskCurrentCount);
                        // Loaded without a column list, unlike the paste paths, so every column
                        // the update names has a value on the model. An id with no row is skipped.
                        MIdea aModel = GetByIndex(_DBHelper.Conn, id);
                        if (aModel != null)
                        {
                            // A row is rewritten unless it is deleted; it is tagged modified (a new
                            // row stays new).
                            if (aModel.Tag != ETagType.Delete && URLTrackFun(aModel, aTemplate))
                            {
                                aModel.LastUpdateTime = _UpdateTime;
                                aModel.Tag = BGroup.EditedTag(aModel.Tag);

                                ideaDal.SetParameter(Command2, "UUID", aModel.UUID);
                                // Every column in _UpdateColumns takes its value from aModel, so
                                // the URL fields written are whatever URLTrackFun left on the
                                // model.
                                ideaDal.SetParameter(Command2, aModel, _UpdateColumns.ToArray());
                                ideaDal.ExecuteNonQuery(Command2);
                            }
                            // The row's tree node is marked whether or not the row was rewritten
                            // above.
                            _TreeStatus.Add(EDataType.Idea, aModel.GroupUUID);
                        }
                    }
                });

                // A cancel anywhere in the batch rolls back every row written so far, and the tree
                // status is not committed.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                else
                {
                    // The database commits before the tree status, so tree marks are committed
                    // only for a committed batch.
                    _DBHelper.Commit();
                    _TreeStatus.Commit();
                    _EditResult.Result = true;
                    return _EditResult;
                }
            }
            catch (Exception Exp)
            {
                // Any exception rolls back the whole batch, including rows written by chunks that
                // already finished, and reports false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(Exp);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion
    }
}
