/*
 * Applies batch edits, adds, restores and deletes to idea rows. Every public method except
 * ParentRestore follows the same pattern. It builds a context holding the caller's command, a
 * DBHelper with an open transaction and change-tracking factories, then attaches that context to a
 * task object and presets the columns and counters the task reads. Parallel.ForEach then hands
 * chunks of the selected UUIDs to one of the task's methods. After all chunks finish, the
 * transaction commits only if the command was not cancelled and the shared result flag is still
 * true, and the factories commit only after the database does. Restore and Delete also run
 * RepeatValid over the parent groups they touched, while ParentRestore works on a connection and
 * agents owned by its caller.
 */
using Bootstrap2;
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.DalInterface.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.EditorDB;
using Editor.Domain.Config;
using Editor.Domain.SQL.Model;
using Editor.Domain;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 方案
    /// </summary>
    public static partial class BIdea
    {
        #region 通用修改

        /// <summary>
        /// 修改发布标记
        /// </summary>
        /// <param name="aComm">事件执行通讯实体</param>
        /// <param name="aKey">数据库操作Key</param>
        /// <param name="aSelectedUuid">修改对象UUID集合</param>
        /// <param name="aData">修改数据</param>
        /// <returns>状态(TRUE:成功 FALSE:失败)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            //用于接收非静态方法需要的关联数据
            EditPauseContext _PM = new EditPauseContext();
            _PM.aComm = aComm;

            _PM.aData = aData;
            // Opening the transaction before any chunk starts lets one Commit or Rollback at the
            // end decide the whole batch.
            _PM._DBHelper = new DBHelper(aKey);
            _PM._DBHelper.BeginTransaction();

            // Its Commit runs only after the database commit succeeds, so it is skipped whenever
            // the batch is rolled back or the database commit throws.
            _PM._TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 优化后响应

                EditPauseTask _PMI = new EditPauseTask();
                _PMI.Owner = _PM;
                // A command that is already cancelled skips all work and falls through to return
                // false; the finally block still releases the writer.
                if (_PMI.Owner.aComm.IsCancel == false)
                {
                    // Prepared once here and shared by every chunk: the UUID, parent group and tag
                    // of each selected idea.
                    _PMI._SelectColumns = new SqlColumn[]{
                    new SqlColumn { ColumnName = JW_Idea.UUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.GroupUUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.Tag, TableName = Editor.Domain.EditorDB.JW_Idea.TableName }};

                    // Besides Pause, each row gets its tag and LastUpdateTime rewritten.
                    _PMI._UpdateColumns = new string[]{
                    JW_Idea.Pause,
                    JW_Idea.Tag,
                    JW_Idea.LastUpdateTime};

                    // A single timestamp for the whole batch, set before any chunk runs.
                    _PMI._UpdateTime = DateTime.Now;

                    // Counters and the result flag are shared by all chunks. The flag starts true,
                    // and the commit below requires it to still be true once Parallel.ForEach
                    // returns.
                    _PMI._TaskTotalCount = aSelectedUuid.Count;
                    _PMI._TaskCurrentCount = 0;
                    _PMI._TaskResult = true;

                    // Parallel.ForEach blocks until every chunk is processed. An exception thrown
                    // inside a chunk surfaces here as an AggregateException and lands in the catch
                    // block, which rolls back.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _PMI.ProcessIdeaPause);
                    // Cancellation is checked again after the run, so a cancel raised while chunks
                    // were working still discards everything they wrote.
                    if (_PMI.Owner.aComm.IsCancel == false && _PMI._TaskResult == true)
                    {
                        // Database first, tree status second: if this Commit throws, the catch
                        // block runs and the tree status is never committed.
                        _PM._DBHelper.Commit();

                        _PM._TreeStatus.Commit();
                        return true;
                    }
                    else { _PM._DBHelper.Rollback(); }
                }

                #endregion

                // Reached when the command was cancelled before the run, and after the rollback
                // branch above.
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a worker chunk, rolls back the whole batch and
                // is logged; callers see only false.
                _PM._DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the cancel path and the rollback paths, so
                // ReleaseWriter is called once whichever way the method leaves.
                _PM._DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 修改粒子页面快捷路径
        /// </summary>
        /// <param name="aComm">事件执行通讯实体</param>
        /// <param name="aKey">数据库操作Key</param>
        /// <param name="aSelectedUuid">修改对象UUID集合</param>
        /// <param name="aData">修改数据</param>
        /// <returns>状态(TRUE:成功 FALSE:失败)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditMobileShowUrl(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            //用于接收非静态方法需要的关联数据
            EditUrlContext _PM = new EditUrlContext();
            _PM.aComm = aComm;
            _PM.aKey = aKey;
            _PM.aData = aData;
            // Unlike EditPause, the key is stored in the context, and the helper and tree factory
            // are built from that stored copy.
            _PM._DBHelper = new DBHelper(_PM.aKey);
            _PM._DBHelper.BeginTransaction();

            _PM._TreeStatus = new TreeEditStatusFactory(_PM.aKey);
            try
            {
                #region 优化后响应

                EditUrlTask _PMI = new EditUrlTask();
                _PMI.Owner = _PM;
                if (_PMI.Owner.aComm.IsCancel == false)
                {
                    // Both URL columns and the column named by string table entry 19160 are read,
                    // along with the UUID, group and tag of each idea.
                    _PMI._SelectColumns = new SqlColumn[]{
                    new SqlColumn { ColumnName = JW_Idea.UUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.GroupUUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.Tag, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.Get(19160), TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.MobileShowUrl, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.MobileVisitUrl, TableName = Editor.Domain.EditorDB.JW_Idea.TableName }};


                    // Four columns are written per row. The last three are the same ones
                    // EditMobileVisitUrl writes.
                    _PMI._UpdateColumns = new string[]{
                    JW_Idea.MobileShowUrl, 
                    JW_Idea.Tag,
                    StringTable.StringTable.Get(19160),
                    JW_Idea.LastUpdateTime};

                    _PMI._UpdateTime = DateTime.Now;

                    _PMI._TaskTotalCount = aSelectedUuid.Count;
                    _PMI._TaskCurrentCount = 0;
                    _PMI._TaskResult = true;

                    // Same chunked run as EditPause, with RunShowUrlUpdate as the per-chunk worker
                    // and aData carried in the context.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _PMI.RunShowUrlUpdate);
                    // Commit requires no cancel and the shared flag still true; otherwise
                    // everything the chunks wrote is rolled back.
                    if (_PMI.Owner.aComm.IsCancel == false && _PMI._TaskResult == true)
                    {
                        _PM._DBHelper.Commit();

                        _PM._TreeStatus.Commit();
                        return true;
                    }
                    else { _PM._DBHelper.Rollback(); }
                }

                #endregion

                return false;
            }
            catch (Exception ex)
            {
                // Rollback covers rows written by every chunk, not just the one that failed.
                _PM._DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Released on success, rollback, cancel and exception alike.
                _PM._DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 修改粒子页面快捷路径
        /// </summary>
        /// <param name="aComm">事件执行通讯实体</param>
        /// <param name="aKey">数据库操作Key</param>
        /// <param name="aSelectedUuid">修改对象UUID集合</param>
        /// <param name="aData">修改数据</param>
        /// <returns>状态(TRUE:成功 FALSE:失败)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditMobileVisitUrl(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            //用于接收非静态方法需要的关联数据
            ShowUrlCommand _PM = new ShowUrlCommand();
            // Has its own context and task types, whose back-reference is named Parent rather than
            // Owner; otherwise the flow matches EditMobileShowUrl.
            _PM.aComm = aComm;
            _PM.aKey = aKey;
            _PM.aData = aData;
            _PM._DBHelper = new DBHelper(_PM.aKey);
            _PM._DBHelper.BeginTransaction();

            _PM._TreeStatus = new TreeEditStatusFactory(_PM.aKey);
            try
            {
                #region 优化后响应

                VisitUrlTask _PMI = new VisitUrlTask();
                _PMI.Parent = _PM;
                if (_PMI.Parent.aComm.IsCancel == false)
                {
                    // The read columns mirror the show-URL edit, with the visit-URL column in
                    // place of the show-URL one.
                    _PMI._SelectColumns = new SqlColumn[]{
                    new SqlColumn { ColumnName = JW_Idea.UUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.GroupUUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.Tag, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = StringTable.StringTable.Get(19160), TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.MobileVisitUrl, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.MobileVisitUrl, TableName = Editor.Domain.EditorDB.JW_Idea.TableName }};


                    // The visit URL replaces the show URL at the head of the update list; the
                    // other three columns are unchanged.
                    _PMI._UpdateColumns = new string[]{
                    JW_Idea.MobileVisitUrl, 
                    JW_Idea.Tag,
                    StringTable.StringTable.Get(19160),
                    JW_Idea.LastUpdateTime};

                    // One timestamp for every row of this batch.
                    _PMI._UpdateTime = DateTime.Now;

                    _PMI._TaskTotalCount = aSelectedUuid.Count;
                    _PMI._TaskCurrentCount = 0;
                    _PMI._TaskResult = true;

                    // RunVisitUrlUpdate is the per-chunk worker; Parallel.ForEach returns only
                    // after all chunks are done.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _PMI.RunVisitUrlUpdate);
                    // A cancel raised during the run still leads to rollback here.
                    if (_PMI.Parent.aComm.IsCancel == false && _PMI._TaskResult == true)
                    {
                        _PM._DBHelper.Commit();

                        _PM._TreeStatus.Commit();
                        return true;
                    }
                    else { _PM._DBHelper.Rollback(); }
                }

                #endregion

                return false;
            }
            catch (Exception ex)
            {
                // Exceptions from any chunk arrive here and undo the whole batch.
                _PM._DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Called once on every exit path.
                _PM._DBHelper.ReleaseWriter();
            }
        }


        /// <summary>
        /// 修改是否医疗
        /// </summary>
        /// <param name="aComm">事件执行通讯实体</param>
        /// <param name="aKey">数据库操作Key</param>
        /// <param name="aSelectedUuid">修改对象UUID集合</param>
        /// <param name="aData">修改数据</param>
        /// <returns>状态(TRUE:成功 FALSE:失败)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditIsMedical(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EIsMedical aData)
        {
            //用于接收非静态方法需要的关联数据
            MedicalCommand _PM = new MedicalCommand();
            // As in EditPause, the key goes straight to the helper and factory rather than being
            // stored in the context.
            _PM.aComm = aComm;

            _PM.aData = aData;
            _PM._DBHelper = new DBHelper(aKey);
            _PM._DBHelper.BeginTransaction();

            _PM._TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 优化后响应

                MedicalTask _PMI = new MedicalTask();
                _PMI.Parent = _PM;
                if (_PMI.Parent.aComm.IsCancel == false)
                {
                    _PMI._SelectColumns = new SqlColumn[]{
                    new SqlColumn { ColumnName = JW_Idea.UUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.GroupUUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.Tag, TableName = Editor.Domain.EditorDB.JW_Idea.TableName }};

                    // Only IsMedical differs from the pause edit's update list; tag and
                    // LastUpdateTime are rewritten too.
                    _PMI._UpdateColumns = new string[]{
                    JW_Idea.IsMedical,
                    JW_Idea.Tag,
                    JW_Idea.LastUpdateTime};

                    _PMI._UpdateTime = DateTime.Now;

                    _PMI._TaskTotalCount = aSelectedUuid.Count;
                    _PMI._TaskCurrentCount = 0;
                    _PMI._TaskResult = true;

                    // RunMedicalUpdate processes each chunk, reading aData through the Parent
                    // context.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _PMI.RunMedicalUpdate);
                    // Same commit rule as the other edits: no cancel and the shared flag still
                    // true.
                    if (_PMI.Parent.aComm.IsCancel == false && _PMI._TaskResult == true)
                    {
                        // The tree status is committed only after this succeeds.
                        _PM._DBHelper.Commit();

                        _PM._TreeStatus.Commit();
                        return true;
                    }
                    else { _PM._DBHelper.Rollback(); }
                }

                #endregion

                return false;
            }
            catch (Exception ex)
            {
                // Logged and reported as false after the rollback.
                _PM._DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs whichever branch returned.
                _PM._DBHelper.ReleaseWriter();
            }
        }

        #endregion

        #region 增删改

        /// <summary>
        /// 数据增加
        /// </summary>
        /// <param name="aComm">事件执行通讯实体</param>
        /// <param name="aKey">数据库操作Key</param>
        /// <param name="aParents">父级选择集合</param>
        /// <param name="aData">　数据</param>
        /// <returns>状态(TRUE:成功 FALSE:失败)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, MIdea aData)
        {
            // Adding works per parent group rather than per idea: the list iterated is aParents,
            // and aData is the single idea model carried to every chunk.
            AddContext _PM = new AddContext();
            _PM.aComm = aComm;
            _PM.aData = aData;
            _PM.aKey = aKey;
            _PM._DBHelper = new DBHelper(_PM.aKey);
            _PM._DBHelper.BeginTransaction();
            // Add also tracks grid index changes; this factory commits with the tree status, after
            // the database.
            _PM._GridAgent = new GridIndexFactory(_PM.aKey);
            _PM._TreeStatus = new TreeEditStatusFactory(_PM.aKey);
            try
            {
                #region 优化后响应

                AddTask _PMC = new AddTask();
                _PMC.Source = _PM;
                if (_PMC.Source.aComm.IsCancel == false)
                {
                    // Read from each selected parent group: its UUID, name and ID, plus the UUID
                    // and ID of the plan it belongs to.
                    _PMC._ParentSelectColumns = new SqlColumn[]{
                    new SqlColumn { ColumnName = Editor.Domain.EditorDB.JW_Group.UUID, TableName = Editor.Domain.EditorDB.JW_Group.TableName },
                    new SqlColumn { ColumnName = Editor.Domain.EditorDB.JW_Group.PlanUUID, TableName = Editor.Domain.EditorDB.JW_Group.TableName },
                    new SqlColumn { ColumnName = Editor.Domain.EditorDB.JW_Group.Name, TableName = Editor.Domain.EditorDB.JW_Group.TableName },
                    new SqlColumn { ColumnName = Editor.Domain.EditorDB.JW_Group.PlanID, TableName = Editor.Domain.EditorDB.JW_Group.TableName },
                    new SqlColumn { ColumnName = Editor.Domain.EditorDB.JW_Group.ID, TableName = Editor.Domain.EditorDB.JW_Group.TableName } };

                    // The total counts parent groups, not ideas created; three selected groups
                    // give a total of 3.
                    _PMC._TaskTotalCount = aParents.Count;
                    _PMC._TaskCurrentCount = 0;
                    _PMC._TaskResult = true;

                    // RunGroupCopy handles one chunk of parent UUIDs; an exception in any chunk
                    // leaves the whole add rolled back.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), _PMC.RunGroupCopy);
                    if (_PMC.Source.aComm.IsCancel == false && _PMC._TaskResult == true)
                    {
                        // Grid index and tree status commit only after the database commit has
                        // succeeded.
                        _PM._DBHelper.Commit();

                        _PM._GridAgent.Commit();
                        _PM._TreeStatus.Commit();
                        return true;
                    }
                    else { _PM._DBHelper.Rollback(); }
                }
                #endregion

                return false;
            }
            catch (Exception ex)
            {
                // Undoes the rows of every parent group, not just the one that failed.
                _PM._DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Called on every exit, including cancel.
                _PM._DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 数据还原
        /// </summary>
        /// <param name="aComm">事件执行通讯实体</param>
        /// <param name="aKey">数据库操作Key</param>
        /// <param name="aSelectUuids">数据主键Ｕuid集合</param>
        /// <returns>状态(TRUE:成功 FALSE:失败)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            GroupSourceCommand _PM = new GroupSourceCommand();
            _PM.aComm = aComm;
            _PM._DBHelper = new DBHelper(aKey);
            _PM._DBHelper.BeginTransaction();
            // Restore changes grid index entries as well as tree status, so both factories are
            // created here.
            _PM._GridAgent = new GridIndexFactory(aKey);
            _PM._TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 优化后响应

                // The task reaches the shared context through its Context field.
                ParentLinkTask _PMI = new ParentLinkTask();
                _PMI.Context = _PM;
                if (_PMI.Context.aComm.IsCancel == false)
                {
                    _PMI._SelectColumns = new SqlColumn[]{
                    new SqlColumn { ColumnName = JW_Idea.UUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.GroupUUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.Tag, TableName = Editor.Domain.EditorDB.JW_Idea.TableName }};

                    // Used as a set of parent group UUIDs and read after the run. A
                    // ConcurrentDictionary is needed because chunks run on several threads at
                    // once.
                    _PMI._ParentDic = new ConcurrentDictionary<long, long>();

                    _PMI._TaskTotalCount = aSelectUuids.Count;
                    _PMI._TaskCurrentCount = 0;
                    _PMI._TaskResult = true;

                    // RunRestoreDelete handles each chunk of selected idea UUIDs.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), _PMI.RunRestoreDelete);

                    // Runs inside the open transaction, before the commit decision, and is skipped
                    // when IgnoreRepeatCheck is nonzero or no parent was recorded. An exception
                    // thrown here rolls back the restore.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _PMI._ParentDic.Count > 0)
                    {
                        // Only the keys are passed, so a group holding several restored ideas is
                        // checked once.
                        RepeatValid(_PMI.Context._DBHelper.Conn, _PMI._ParentDic.Keys.ToList());
                    }

                    // Checked after the duplicate check, so a cancel during either step leads to
                    // rollback.
                    if (_PMI.Context.aComm.IsCancel == false && _PMI._TaskResult == true)
                    {
                        _PM._DBHelper.Commit();

                        _PM._GridAgent.Commit();
                        _PM._TreeStatus.Commit();
                        return true;
                    }
                    else { _PM._DBHelper.Rollback(); }
                }
                #endregion

                return false;
            }
            catch (Exception ex)
            {
                // Logged after rollback; the caller sees false.
                _PM._DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Released on every exit.
                _PM._DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 子级数据还原(公共)
        /// </summary>
        /// <param name="aComm">事件执行通讯实体</param>
        /// <param name="aConn">数据连接</param>
        /// <param name="aKey">数据库操作Key</param>
        /// <param name="aGridAgent">编辑列表索引操作代理</param>
        /// <param name="aTreeStatus">树节点编辑状态操作代理</param>
        /// <param name="aUUID">还原数据主键UUID</param>
        /// <returns>状态(TRUE:成功 FALSE:失败)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            // Works inside the caller's transaction and opens, commits and rolls back nothing
            // itself. On a false return, changes made before the failure are still pending on
            // aConn for the caller to keep or roll back.
            try
            {
                // A command that is already cancelled skips to return false with nothing read.
                if (aComm.IsCancel == false)
                {
                    SqlColumn[] _SelectColumns = new SqlColumn[]{
                    new SqlColumn { ColumnName = JW_Idea.UUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.GroupUUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.Tag, TableName = Editor.Domain.EditorDB.JW_Idea.TableName } };

                    // Because the filter below matches only ideas whose GroupUUID equals aUUID,
                    // this set ends with at most one key, aUUID, or none when no idea matched.
                    ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // Selects the children of group aUUID: with aUUID 42, every idea whose
                    // GroupUUID is 42.
                    SqlWhere _ParentWhere = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.GroupUUID, aUUID);
                    _Wheres.Add(_ParentWhere);

                    // The restore and delete commands are built once and reused for every row,
                    // with only the UUID parameter changed per row.
                    DbCommand _SelectCommand = ideaDal.GetSelectCommand(aConn, _Wheres, null, null, _SelectColumns);
                    DbCommand _UpdateCommand = ideaDal.GetRestoreCommand(aConn, 0);
                    DbCommand _DeleteCommand = ideaDal.GetDeleteCommand(aConn, 0);

                    // Disposes the reader on every exit, including the early return on cancel.
                    using (System.Data.Common.DbDataReader _Reader = ideaDal.ExecuteReader(_SelectCommand))
                    {
                        // A null reader skips the loop; the set stays empty, the duplicate check
                        // is skipped and the method returns true with nothing changed.
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Checked per row, so a cancel stops mid-read, and rows already
                                // handled stay changed on aConn.
                                if (aComm.IsCancel) { return false; }
                                MIdea _Model = new MIdea();
                                // Fills only the three selected columns of the model.
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                #region (特殊判断)标签为无方案，则将数据关联列表表格删除

                                // Ideas still tagged Add are removed outright, along with their
                                // grid index entry, instead of being restored.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    aGridAgent.Delete(EDataType.Idea, _Model.UUID);

                                    ideaDal.SetParameter(_DeleteCommand, JW_Idea.UUID, _Model.UUID);
                                    ideaDal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    // Any other tag gets the restore command.
                                    ideaDal.SetParameter(_UpdateCommand, JW_Idea.UUID, _Model.UUID);
                                    ideaDal.ExecuteNonQuery(_UpdateCommand);
                                }

                                #endregion

                                #region (父级)

                                // Indexer assignment rather than TryAdd, so a repeated group UUID
                                // overwrites its entry instead of being rejected.
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                // Called once per row, so with three child ideas the same group is
                                // passed to the tree status three times.
                                aTreeStatus.Add(EDataType.Idea, _Model.GroupUUID);

                                #endregion
                            }
                        }
                    }

                    // Same duplicate check as Restore, run on the caller's connection after all
                    // rows are handled.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(aConn, _ParentDic.Keys.ToList());
                    }

                    return true;
                }
                // Reached only when the command was cancelled before any work.
                return false;
            }
            catch (Exception ex)
            {
                // Logged and reported as false without rollback, which is left to the caller's
                // transaction.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 数据删除
        /// </summary>
        /// <param name="aComm">事件执行通讯实体</param>
        /// <param name="aKey">数据库操作Key</param>
        /// <param name="aSelectUuids">数据主键Ｕuid集合</param>
        /// <returns>状态(TRUE:成功 FALSE:失败)</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DeleteContext _PM = new DeleteContext();
            _PM.aComm = aComm;
            _PM._DBHelper = new DBHelper(aKey);
            _PM._DBHelper.BeginTransaction();
            // Delete changes grid index entries too, so this factory commits with the tree status
            // after the database.
            _PM._GridAgent = new GridIndexFactory(aKey);
            _PM._TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 优化后响应

                // The task reaches the shared context through Context, as in Restore.
                DeleteTask _PMI = new DeleteTask();
                _PMI.Context = _PM;
                if (_PMI.Context.aComm.IsCancel == false)
                {
                    _PMI._SelectColumns = new SqlColumn[]{
                    new SqlColumn { ColumnName = JW_Idea.UUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.GroupUUID, TableName = Editor.Domain.EditorDB.JW_Idea.TableName },
                    new SqlColumn { ColumnName = JW_Idea.Tag, TableName = Editor.Domain.EditorDB.JW_Idea.TableName }};

                    // Unlike Restore, Delete prepares an update column list, and it names only Tag
                    // and LastUpdateTime.
                    _PMI._UpdateColumns = new string[]{
                    JW_Idea.Tag,
                    JW_Idea.LastUpdateTime};

                    // Used as a set of parent group UUIDs. The concurrent type is needed because
                    // chunks run in parallel.
                    _PMI._ParentDic = new ConcurrentDictionary<long, long>();

                    _PMI._TaskTotalCount = aSelectUuids.Count;
                    _PMI._TaskCurrentCount = 0;
                    _PMI._TaskResult = true;

                    // RunUpdateDelete processes each chunk of selected idea UUIDs.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), _PMI.RunUpdateDelete);

                    // Skipped when IgnoreRepeatCheck is nonzero or no parent was recorded; it runs
                    // inside the transaction, so an exception here rolls back the delete.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _PMI._ParentDic.Count > 0)
                    {
                        RepeatValid(_PMI.Context._DBHelper.Conn, _PMI._ParentDic.Keys.ToList());
                    }

                    // Commit requires no cancel and the shared flag still true after the run and
                    // the duplicate check.
                    if (_PMI.Context.aComm.IsCancel == false && _PMI._TaskResult == true)
                    {
                        // The database commits first, so the grid and tree factories commit only
                        // once it has succeeded.
                        _PM._DBHelper.Commit();
                        _PM._GridAgent.Commit();
                        _PM._TreeStatus.Commit();
                        return true;
                    }
                    else { _PM._DBHelper.Rollback(); }
                }
                #endregion

                return false;
            }
            catch (Exception ex)
            {
                // Undoes every chunk's changes before logging.
                _PM._DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // ReleaseWriter runs on every exit path.
                _PM._DBHelper.ReleaseWriter();
            }
        }
        #endregion
    }
}
