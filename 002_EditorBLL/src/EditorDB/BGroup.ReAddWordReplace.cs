/*
 * Deletes, re-creates, moves and renames group rows in bulk, keeping the grid index, tree node and
 * tree edit status factories in step with each database change. The two internal methods work
 * inside a connection and transaction owned by their caller and only report success or failure.
 * The three public ones open their own DBHelper transaction and run the selected UUIDs in parallel
 * batches on that one connection. They then either roll back, or commit the database followed by
 * the grid, tree and status factories. Every path that removes a group physically deletes an old
 * row still tagged Add and tags any other row Delete; when EditorConfig.IgnoreRepeatCheck is 0,
 * the touched plans go to RepeatValid.
 */
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using System.Linq;
using System.Data;
using System.Data.Common;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using Bootstrap2;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Editor.Domain.CommEnum;
using System.Text.RegularExpressions;
using System.Threading.Tasks;


namespace Editor.BLL.EditorDB
{
    public partial class BGroup
    {
        /// <summary>
        /// 删除计划下的全部剧集（在调用方的连接和事务中执行）
        /// </summary>
        internal static Boolean DeleteGroupsByPlan(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, Int64 aPlanUUID)
        {
            // Any exception is logged and turned into false; nothing is rolled back here because
            // the connection and transaction belong to the caller, which decides what to undo on
            // false.
            try
            {
                // A cancelled command returns false before anything is read or written.
                if (aComm.IsCancel) return false;

                // Only three columns are needed: UUID keys the update or delete, Tag picks the
                // branch, and PlanUUID is recorded for the repeat check.
                SqlColumn[] selectColumns = new SqlColumn[]{
                    new SqlColumn(){ColumnName = JW_Group.UUID,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.PlanUUID,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.Tag,TableName = JW_Group.TableName},
                };
                //更新的字段
                String[] updateColumns = new String[]{ JW_Group.Tag, JW_Group.LastUpdateTime};

                // Collects plan UUIDs for the repeat check; since the select filters on aPlanUUID,
                // it ends up holding at most that one key, and only if the plan has groups.
                ConcurrentDictionary<Int64, Int64> tempTreeNodeIDDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> whereList = new List<SqlWhere>();
                SqlWhere where = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, aPlanUUID);
                whereList.Add(where);
                DbCommand dbSelect = groupDal.GetSelectCommand(aConn, whereList, null, null, selectColumns);

                // The update and delete commands are built once with UUID 0 and reused for every
                // row; the UUID parameter is set per row just before each execution.
                DbCommand dbUpdate = groupDal.GetUpdateCommand(aConn, 0, updateColumns);

                DbCommand dbDelete = groupDal.GetDeleteCommand(aConn, 0);

                using (DbDataReader reader = groupDal.ExecuteReader(dbSelect))
                {
                    if (reader != null) while (reader.Read())
                        {
                            // Cancelling mid-loop returns false with earlier rows already changed;
                            // those changes sit in the caller's transaction.
                            if (aComm.IsCancel) return false;
                            MGroup model = new MGroup();
                            ReaderToModel(reader, model, selectColumns);

                            //新增的直接删除,其余的标记删除
                            if (model.Tag == ETagType.Add)
                            {
                                // The Add branch removes the group from grid and tree, then lets
                                // RestoreChildren handle its child rows before the group row
                                // itself is deleted; a false from RestoreChildren stops the loop
                                // with false.
                                aGridAgent.Delete(EDataType.Group, model.UUID);
                                aTreeAgent.Remove(model.UUID);

                                //记录数据改动
                                if (!RestoreChildren(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID)) return false;

                                //数据库删除
                                groupDal.SetParameter(dbDelete, JW_Group.UUID, model.UUID);
                                groupDal.ExecuteNonQuery(dbDelete);
                            }
                            else
                            {
                                // Rows that were not newly added keep their row and are tagged
                                // Delete; only Tag and LastUpdateTime are written, as listed in
                                // updateColumns.
                                model.Tag = ETagType.Delete;
                                model.LastUpdateTime = DateTime.Now;

                                //数据库更新
                                groupDal.SetParameter(dbUpdate, JW_Group.UUID, model.UUID);
                                groupDal.SetParameter(dbUpdate, model, updateColumns);
                                groupDal.ExecuteNonQuery(dbUpdate);
                            }

                            // The plan is recorded in both branches, both for the repeat check and
                            // as an edited parent in the tree status.
                            tempTreeNodeIDDic[model.PlanUUID] = model.PlanUUID;
                            aTreeStatus.Add(EDataType.Group, model.PlanUUID);
                        }
                }

                //检查是否有重复
                if (EditorConfig.IgnoreRepeatCheck == 0 && tempTreeNodeIDDic.Count > 0)
                {
                    // Receives the distinct plan UUIDs collected above; skipped when
                    // IgnoreRepeatCheck is nonzero or when the plan had no groups.
                    RepeatValid(aConn, tempTreeNodeIDDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 删除和增加
        /// </summary>
        /// <param name="aSelectedUuid"></param>
        /// <returns></returns>
        public static Boolean DeleteReAdd(TaskCommand aComm, DBKey aKey, List<Int64> aSelectUuids)
        {
            // The helper opens its own transaction, so every batch below works on dbHelper.Conn
            // inside it; the finally block calls ReleaseWriter on every exit, including the early
            // cancel return.
            DBHelper dbHelper = new DBHelper(aKey);
            dbHelper.BeginTransaction();

            // These factories receive all grid, tree and status changes; their Commit calls run
            // only on the success path, after dbHelper.Commit.
            GridIndexFactory gridAgent = new GridIndexFactory(aKey);
            TreeNodeFactory treeAgent = new TreeNodeFactory(aKey);
            TreeEditStatusFactory treeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) return false;

                // Besides UUID and Tag, PlanUUID, PlanID, Name and Pause are read because the copy
                // command and the new tree node are built from them.
                SqlColumn[] selectColumns = new SqlColumn[]{
                    new SqlColumn(){ColumnName = JW_Group.UUID,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.PlanUUID,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.PlanID,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.Name,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.Pause,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.Tag,TableName = JW_Group.TableName},
                };
                //更新的字段
                String[] updateColumns = new String[]{ JW_Group.Tag, JW_Group.LastUpdateTime};

                Int32 TaskTotalCount = aSelectUuids.Count;
                Int32 TaskCurrentCount = 0;
                // TaskResult is shared by every batch and every child call; any false from a
                // ParentDeleteReAdd call clears it and leads to rollback at the end.
                Boolean TaskResult = true;

                // Each item is a group UUID; each group is copied as a new one and the original
                // deleted. The batches run in parallel on one shared connection and transaction.
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), i =>
                {
                    // A batch that starts after cancellation or after TaskResult went false is
                    // skipped entirely.
                    if (aComm.IsCancel || !TaskResult) return;
                    ConcurrentDictionary<Int64, Int64> tempTreeNodeIDDic = new ConcurrentDictionary<long, long>();

                    TaskResult = true;

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    // Selects every group whose UUID is in this batch i.
                    SqlWhere where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, i);
                    whereList.Add(where);
                    DbCommand dbSelect = groupDal.GetSelectCommand(dbHelper.Conn, whereList, null, null, selectColumns);

                    // Each batch builds its own update and delete commands, so parallel batches
                    // never share a DbCommand object; they do share the connection and
                    // transaction.
                    DbCommand dbUpdate = groupDal.GetUpdateCommand(dbHelper.Conn, 0, updateColumns);

                    DbCommand dbDelete = groupDal.GetDeleteCommand(dbHelper.Conn, 0);

                    using (DbDataReader reader = groupDal.ExecuteReader(dbSelect))
                    {
                        if (reader != null) while (reader.Read())
                            {
                                // This return leaves only the current batch; the cancellation is
                                // seen again after Parallel.ForEach and causes the rollback.
                                if (aComm.IsCancel) return ;
                                MGroup model = new MGroup();
                                ReaderToModel(reader, model, selectColumns);
                                //重建：复制为新单元（新增），其下数据随之复制；原单元新增的物理删除，其它标为删除
                                Int64 _newGuid = GuidFactory.GetGuid(aKey);
                                // The copy gets a fresh UUID from GuidFactory and keeps the old
                                // PlanUUID and PlanID, so it sits beside the old group in the same
                                // plan. Example: group 10 in plan 5 is copied as, say, group 99 in
                                // plan 5, after which 10 itself is deleted or tagged Delete.
                                groupDal.ExecuteNonQuery(groupDal.GetCopyCommand(dbHelper.Conn, model.UUID, model.PlanUUID, model.PlanID, _newGuid));
                                gridAgent.Add(EDataType.Group, model.PlanUUID, _newGuid);
                                // The new tree node takes the old name and pause state. The eleven
                                // child types then run in parallel, each given the old UUID, the
                                // plan UUID and the new UUID; a false from any of them clears
                                // TaskResult but does not stop this loop.
                                treeAgent.Add(EDataType.Group, model.PlanUUID, _newGuid, 0, model.Name, model.Pause);
                                //记录数据改动
                                Parallel.Invoke(
                                    () => { if (!BKeyword.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BIdea.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BPhone.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BWindows.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BGuides.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BLists.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BLinks.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BPCShortSublinks.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BMobileShortSublinks.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BShortGuides.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; },
                                    () => { if (!BSublink.ParentDeleteReAdd(aComm, dbHelper.Conn, aKey, gridAgent, treeStatus, model.UUID, model.PlanUUID, _newGuid)) TaskResult = false; });

                                // Children are handled before the old group row is deleted or
                                // tagged; unlike DeleteGroupsByPlan, this Add branch makes no
                                // RestoreChildren call.
                                if (model.Tag == ETagType.Add)
                                {
                                    gridAgent.Delete(EDataType.Group, model.UUID);
                                    treeAgent.Remove(model.UUID);

                                    //数据库删除
                                    groupDal.SetParameter(dbDelete, JW_Group.UUID, model.UUID);
                                    groupDal.ExecuteNonQuery(dbDelete);
                                }
                                else
                                {
                                    // Existing groups stay as rows tagged Delete with the current
                                    // time, writing only Tag and LastUpdateTime.
                                    model.Tag = ETagType.Delete;
                                    model.LastUpdateTime = DateTime.Now;

                                    //数据库更新
                                    groupDal.SetParameter(dbUpdate, JW_Group.UUID, model.UUID);
                                    groupDal.SetParameter(dbUpdate, model, updateColumns);
                                    groupDal.ExecuteNonQuery(dbUpdate);
                                }

                                //记录下狗剧集UUID,记录其父节点的剧集
                                tempTreeNodeIDDic[model.PlanUUID] = model.PlanUUID;
                                // The plan is recorded both for this batch's repeat check and as
                                // an edited parent in the tree status.
                                treeStatus.Add(EDataType.Group, model.PlanUUID);
                            }
                    }

                    //检查是否有重复
                    if (EditorConfig.IgnoreRepeatCheck == 0 && tempTreeNodeIDDic.Count > 0)
                    {
                        // RepeatValid runs once per batch on the plans found in that batch, so two
                        // batches touching the same plan each call it for that plan.
                        RepeatValid(dbHelper.Conn, tempTreeNodeIDDic.Keys.ToList());
                    }
                });

                // Rollback undoes every batch, since all ran in one transaction; the grid, tree
                // and status factories are not committed on this path.
                if ((aComm.IsCancel || !TaskResult))
                {
                    dbHelper.Rollback();
                    return false;
                }
                else
                {
                    // The database is committed first, then the grid, tree and status factories in
                    // that order.
                    dbHelper.Commit();
                    gridAgent.Commit();
                    treeAgent.Commit();
                    treeStatus.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception thrown inside any batch reaches here wrapped by Parallel.ForEach in
                // an AggregateException and rolls back all batches.
                dbHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                dbHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 将计划下的剧集以新UUID增加到新计划，原剧集删除（在调用方的连接和事务中执行）
        /// </summary>
        internal static Boolean ReAddGroupsToPlan(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, Int64 aPlanUUID, Int64 aNewPlanUUID)
        {
            // The move gives each group a new UUID under the new plan instead of updating
            // PlanUUID. The old row then follows the same rule as a delete: it is removed if
            // tagged Add and tagged deleted otherwise.
            try
            {
                // Like DeleteGroupsByPlan, this works in the caller's connection and transaction
                // and returns false without rolling back; the caller decides what to undo.
                if (aComm.IsCancel) return false;

                // Name is read for the new tree node; PlanID is not read, and the copy command
                // below receives 0 for it.
                SqlColumn[] selectColumns = new SqlColumn[]{
                    new SqlColumn(){ColumnName = JW_Group.UUID,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.PlanUUID,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.Name,TableName = JW_Group.TableName},
                    new SqlColumn(){ColumnName = JW_Group.Tag,TableName = JW_Group.TableName},
                };
                //更新的字段
                String[] updateColumns = new String[]{ JW_Group.Tag, JW_Group.LastUpdateTime};

                // Keys are the old plan's UUID taken from each row; the new plan is not recorded
                // here.
                ConcurrentDictionary<Int64, Int64> tempTreeNodeIDDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> whereList = new List<SqlWhere>();
                SqlWhere where = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, aPlanUUID);
                whereList.Add(where);
                DbCommand dbSelect = groupDal.GetSelectCommand(aConn, whereList, null, null, selectColumns);

                DbCommand dbUpdate = groupDal.GetUpdateCommand(aConn, 0, updateColumns);

                DbCommand dbDelete = groupDal.GetDeleteCommand(aConn, 0);

                using (DbDataReader reader = groupDal.ExecuteReader(dbSelect))
                {
                    if (reader != null) while (reader.Read())
                        {
                            if (aComm.IsCancel) return false;

                            MGroup model = new MGroup();
                            ReaderToModel(reader, model, selectColumns);

                            //使用新的UUID
                            Int64 _newGuid = GuidFactory.GetGuid(aKey);

                            // The copy is placed under aNewPlanUUID with a fresh UUID. Example:
                            // moving group 10 from plan 5 to plan 8 creates, say, group 99 in plan
                            // 8, and group 10 is then deleted or tagged Delete in plan 5.
                            DbCommand insert = groupDal.GetCopyCommand(aConn, model.UUID, aNewPlanUUID, 0, _newGuid);
                            groupDal.ExecuteNonQuery(insert);

                            //新的数
                            aGridAgent.Add(EDataType.Group, aNewPlanUUID, _newGuid);
                            // The new tree node is always enabled, whatever the old group's pause
                            // state was, since Pause is not read here.
                            aTreeAgent.Add(EDataType.Group, aNewPlanUUID, _newGuid, 0, model.Name, EPause.enable);

                            //记录数据改动
                            Boolean _ChildResult = true;
                            // _ChildResult is local to this row; the eleven child moves run in
                            // parallel, and any false makes the method return before the old group
                            // row is touched.
                            Parallel.Invoke(
                                () => { if (!BKeyword.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BIdea.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BPhone.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BWindows.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BGuides.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BLists.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BLinks.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BPCShortSublinks.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BMobileShortSublinks.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BShortGuides.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; },
                                () => { if (!BSublink.ParentDeleteReAdd(aComm, aConn, aKey, aGridAgent, aTreeStatus, model.UUID, aNewPlanUUID, _newGuid)) _ChildResult = false; });
                            // An early false leaves the new copy and any finished child changes in
                            // the caller's transaction.
                            if (!_ChildResult) return false;

                            //新增的直接删除,其余的标记删除
                            if (model.Tag == ETagType.Add)
                            {
                                // As in the delete paths, an old group still tagged Add is removed
                                // from grid, tree and table; no RestoreChildren call is made.
                                aGridAgent.Delete(EDataType.Group, model.UUID);
                                aTreeAgent.Remove(model.UUID);

                                //数据库删除
                                groupDal.SetParameter(dbDelete, JW_Group.UUID, model.UUID);
                                groupDal.ExecuteNonQuery(dbDelete);

                            }
                            else
                            {
                                // Any other old group stays as a row tagged Delete with the
                                // current time.
                                model.Tag = ETagType.Delete;
                                model.LastUpdateTime = DateTime.Now;

                                //数据库更新
                                groupDal.SetParameter(dbUpdate, JW_Group.UUID, model.UUID);
                                groupDal.SetParameter(dbUpdate, model, updateColumns);
                                groupDal.ExecuteNonQuery(dbUpdate);
                            }

                            // The old plan is marked edited and checked for repeats, since it lost
                            // this group.
                            tempTreeNodeIDDic[model.PlanUUID] = model.PlanUUID;
                            aTreeStatus.Add(EDataType.Group, model.PlanUUID);
                        }
                }

                //检查是否有重复
                if (EditorConfig.IgnoreRepeatCheck == 0 && tempTreeNodeIDDic.Count > 0)
                {
                    RepeatValid(aConn, tempTreeNodeIDDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 批量剧集查找替换
        /// </summary>
        /// <param name="aSelectedUuid">选中的剧集UUID</param>
        /// <returns></returns>
        public static AdvEditResult WordReplace( TaskCommand aComm, DBKey aKey, List<Int64> aSelectedUuid, WordReplaceEditModel aData)
        {
            // Opens its own transaction; every batch writes through dbHelper.Conn, and the finally
            // block releases the writer on every exit.
            DBHelper dbHelper = new DBHelper(aKey);
            dbHelper.BeginTransaction();

            GridIndexFactory gridAgent = new GridIndexFactory(aKey);
            TreeNodeFactory treeAgent = new TreeNodeFactory(aKey);
            TreeEditStatusFactory treeStatus = new TreeEditStatusFactory(aKey);

            // Only Result is set: true after a commit, false on cancellation, batch failure or
            // exception.
            AdvEditResult result = new AdvEditResult();
            try
            {
                if (aComm.IsCancel)
                {
                    result.Result = false; return result;
                }

                // Tag and LastUpdateTime are always written, Repeat is added when repeat or backup
                // handling is requested, then every column the caller chose. Example: Coloums
                // [Name] with NeedBackup true gives Tag, LastUpdateTime, Repeat, Name.
                List<String> _UpdateColumns = new List<string>() { JW_Group.Tag, JW_Group.LastUpdateTime };

                Boolean _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup )
                {
                    _UpdateColumns.Add(JW_Group.Repeat);
                }

                _UpdateColumns.AddRange(aData.Coloums);

                // Plan UUIDs collected across all batches; the concurrent dictionary lets parallel
                // batches add keys, and a plan seen twice stays one key.
                ConcurrentDictionary<Int64, Int64> _ParentDic = new ConcurrentDictionary<long, long>();
                Regex _Regex = null;
                String ms = Regex.Escape(aData.FindString);
                RegexOptions ro = RegexOptions.IgnoreCase;
                // Case turns off IgnoreCase; MatchWord anchors with ^ and $, so the whole value
                // has to equal the find text; Both does both; None and any other value keep
                // IgnoreCase. Example: FindString a.b with MatchWord gives ^a\.b$, which matches
                // A.B but not xa.b.
                switch (aData.ROpt)
                {
                    case EWordReplaceOpt.Case: ro = RegexOptions.None; break;
                    case EWordReplaceOpt.MatchWord: ms = "^" + ms + "$"; break;
                    case EWordReplaceOpt.Both: ro = RegexOptions.None; ms = "^" + ms + "$"; break;
                    case EWordReplaceOpt.None: ro = RegexOptions.IgnoreCase; break;
                }
                // FindString is escaped, so characters like "." or "(" match themselves.
                _Regex = new Regex(ms, ro);

                // One timestamp taken before the batches is written to every updated row, so all
                // rows of this edit share the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;

                Int32 TaskTotalCount = aSelectedUuid.Count;
                Int32 TaskCurrentCount = 0;
                Boolean TaskResult = true;

                // Batches of selected UUIDs run in parallel on one connection; each builds its own
                // select and update commands.
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), i =>
                {
                    if (aComm.IsCancel || !TaskResult) return;

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, i);
                    whereList.Add(where);
                    // No column list is passed, so full rows are read, and the update writes the
                    // chosen columns back from these values.
                    DbCommand dbSelect = groupDal.GetSelectCommand(dbHelper.Conn, whereList, null, null);

                    DbCommand dbUpdate = groupDal.GetUpdateCommand(dbHelper.Conn, 0, _UpdateColumns.ToArray());

                    using (DbDataReader reader = groupDal.ExecuteReader(dbSelect))
                    {
                        if (reader != null) while (reader.Read())
                            {
                                if (aComm.IsCancel) return;
                                MGroup model = new MGroup();
                                ReaderToModel(reader, model);

                                Boolean _NeedUpdate = false;
                                //是否需要备份COOL影视分类

                                Boolean _NeedWordEdit = ReplaceWordInName(model, _Regex, aData);
                                // UpdateRepeat is called on the model only when the name changed,
                                // before the update is built from it.
                                if (_NeedWordEdit)
                                {
                                    UpdateRepeat(model);
                                }

                                //需要备份或者需要更新的才会判断
                                if (_NeedRepeat || aData.NeedBackup || _NeedWordEdit)
                                {
                                    // With repeat or backup handling on, every selected row's plan
                                    // is collected, unchanged rows included; otherwise only
                                    // renamed rows count.
                                    _ParentDic[model.PlanUUID] = model.PlanUUID;
                                }

                                if (_NeedWordEdit)
                                {
                                    //记录数据改动
                                    treeStatus.Add(EDataType.Group, model.PlanUUID);
                                    // The tree node gets the new name and its plan is marked
                                    // edited.
                                    treeAgent.UpdateName(model.UUID, model.Name);
                                }

                                // Only a row whose name ReplaceWordInName changed gets a database
                                // update; other rows are read and left as they are.
                                if (_NeedUpdate || _NeedWordEdit)
                                {
                                    // EditedTag derives the new tag from the current one, and
                                    // LastUpdateTime takes the shared timestamp.
                                    model.Tag = EditedTag(model.Tag);
                                    model.LastUpdateTime = _UpdateTime;

                                    //更新到数据库
                                    groupDal.SetParameter(dbUpdate, JW_Group.UUID, model.UUID);
                                    // The same column list drives both the update command and the
                                    // values taken from the model.
                                    groupDal.SetParameter(dbUpdate, model, _UpdateColumns.ToArray());
                                    groupDal.ExecuteNonQuery(dbUpdate);
                                }
                            }
                    }
                });

                // The repeat check runs once after all batches, on every collected plan, and only
                // when repeat or backup handling was requested, even though renamed rows add their
                // plans either way.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    //检查是否有重复
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(dbHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // Rollback undoes every batch, since all ran in one transaction; the factories are
                // not committed.
                if ((aComm.IsCancel || !TaskResult))
                {
                    dbHelper.Rollback();
                    result.Result = false; return result;
                }
                else
                {
                    // The database is committed first, then the grid, tree and status factories.
                    dbHelper.Commit();
                    gridAgent.Commit();
                    treeAgent.Commit();
                    treeStatus.Commit();
                    result.Result = true; return result;
                }
            }
            catch (Exception ex)
            {
                // An exception from any batch arrives here wrapped in an AggregateException and
                // rolls back the whole edit.
                dbHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                result.Result = false; return result;
            }
            finally
            {
                dbHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// Applies the regex replacement to Name only when Name is among aData.Coloums; other
        /// listed columns are not changed here. Returns true if WordEditHelper reported a change;
        /// an exception is logged and the result reached so far is returned. A Name entry listed
        /// twice would replace again on the already replaced name.
        /// </summary>
        private static Boolean ReplaceWordInName(MGroup model, Regex re, WordReplaceEditModel aData)
        {
            Boolean Result = false;
            String matchString = re.ToString();

            String replaceString = aData.ReplaceString;
            try
            {
                foreach (string coloum in aData.Coloums)
                {
                    if (coloum == JW_Group.Name)
                    {
                        // WordEditReplace gets the built regex rather than the raw find text, so
                        // the case and whole-value choices made in WordReplace apply here.
                        WordEditResult result = WordEditHelper.WordEditReplace(model.Name, replaceString, re);
                        if (result.Result)
                        {
                            model.Name = result.NewValue;
                            Result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return Result;
        }

        /// <summary>
        /// 插入计算
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static AdvEditResult WordInsert( TaskCommand aComm, DBKey aKey, List<Int64> aSelectedUuid, WordInsertEditModel aData)
        {
            // Opens its own transaction and releases the writer in finally; the batches below
            // share dbHelper.Conn inside it.
            DBHelper dbHelper = new DBHelper(aKey);
            dbHelper.BeginTransaction();

            GridIndexFactory gridAgent = new GridIndexFactory(aKey);
            TreeNodeFactory treeAgent = new TreeNodeFactory(aKey);
            TreeEditStatusFactory treeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult result = new AdvEditResult();
            try
            {
                if (aComm.IsCancel)
                {
                    result.Result = false; return result;
                }

                // The column list follows the same rule as WordReplace: Tag, LastUpdateTime,
                // Repeat when repeat or backup handling is requested, then the caller's columns.
                List<String> _UpdateColumns = new List<string>() { JW_Group.Tag, JW_Group.LastUpdateTime };

                Boolean _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup )
                {
                    _UpdateColumns.Add(JW_Group.Repeat);
                }

                _UpdateColumns.AddRange(aData.Coloums);

                ConcurrentDictionary<Int64, Int64> _ParentDic = new ConcurrentDictionary<long, long>();

                // One timestamp shared by every row updated in this edit.
                DateTime _UpdateTime = DateTime.Now;

                Int32 TaskTotalCount = aSelectedUuid.Count;
                Int32 TaskCurrentCount = 0;
                Boolean TaskResult = true;

                // Batches of selected UUIDs run in parallel on one connection, each with its own
                // select and update commands.
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), i =>
                {
                    if (aComm.IsCancel || !TaskResult) return;

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, i);
                    whereList.Add(where);
                    DbCommand dbSelect = groupDal.GetSelectCommand(dbHelper.Conn, whereList, null, null);

                    DbCommand dbUpdate = groupDal.GetUpdateCommand(dbHelper.Conn, 0, _UpdateColumns.ToArray());
                    using (DbDataReader reader = groupDal.ExecuteReader(dbSelect))
                    {
                        if (reader != null) while (reader.Read())
                            {
                                if (aComm.IsCancel) return;
                                MGroup model = new MGroup();
                                ReaderToModel(reader, model);

                                Boolean _NeedUpdate = false;
                                //是否需要备份COOL影视分类

                                Boolean _NeedWordEdit = InsertWordInName(model, aData);
                                // Only a name changed by InsertWordInName leads to UpdateRepeat,
                                // tree updates and a database write; unchanged rows are left
                                // alone.
                                if (_NeedWordEdit)
                                {
                                    UpdateRepeat(model);
                                }

                                //需要备份或者需要更新的才会判断
                                if (_NeedRepeat || aData.NeedBackup || _NeedWordEdit)
                                {
                                    // With repeat or backup handling on, every selected row's plan
                                    // is collected; otherwise only renamed rows add theirs.
                                    _ParentDic[model.PlanUUID] = model.PlanUUID;
                                }

                                if (_NeedWordEdit)
                                {
                                    //记录数据改动
                                    treeStatus.Add(EDataType.Group, model.PlanUUID);
                                    treeAgent.UpdateName(model.UUID, model.Name);
                                }

                                if (_NeedUpdate || _NeedWordEdit)
                                {
                                    // The tag is derived from the current one by EditedTag, and
                                    // the shared timestamp is written.
                                    model.Tag = EditedTag(model.Tag);
                                    model.LastUpdateTime = _UpdateTime;

                                    //更新到数据库
                                    groupDal.SetParameter(dbUpdate, JW_Group.UUID, model.UUID);
                                    groupDal.SetParameter(dbUpdate, model, _UpdateColumns.ToArray());
                                    groupDal.ExecuteNonQuery(dbUpdate);
                                }
                            }
                    }
                });

                // The repeat check runs once after all batches and only when repeat or backup
                // handling was requested.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    //检查是否有重复
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(dbHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // Cancellation or a cleared TaskResult rolls back every batch and skips the
                // factory commits.
                if ((aComm.IsCancel || !TaskResult))
                {
                    dbHelper.Rollback();
                    result.Result = false; return result;
                }
                else
                {
                    // The database is committed first, then the grid, tree and status factories.
                    dbHelper.Commit();
                    gridAgent.Commit();
                    treeAgent.Commit();
                    treeStatus.Commit();
                    result.Result = true; return result;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any batch arrive wrapped in an AggregateException and roll back
                // the whole edit.
                dbHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                result.Result = false; return result;
            }
            finally
            {
                dbHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// Inserts aData.InsertString into Name only when Name is listed in aData.Coloums. With
        /// IsSkipNull, a null or empty name is skipped and stays unchanged; without it, that name
        /// is still passed to WordEditInsert. Returns true if an insert reported a change; an
        /// exception is logged and the result so far is returned.
        /// </summary>
        private static Boolean InsertWordInName(MGroup model, WordInsertEditModel aData)
        {
            Boolean Result = false;
            try
            {
                foreach (string coloum in aData.Coloums)
                {
                    if (coloum == JW_Group.Name)
                    {
                        if (aData.IsSkipNull)
                        {
                            if (String.IsNullOrEmpty(model.Name))
                            {
                                continue;
                            }
                        }
                        // aData.Post is passed through unchanged; WordEditInsert decides where the
                        // text goes and whether anything changed.
                        WordEditResult resulted = WordEditHelper.WordEditInsert(model.Name, aData.InsertString, aData.Post);
                        if (resulted.Result)
                        {
                            model.Name = resulted.NewValue;
                            Result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return Result;
        }
    }
}
