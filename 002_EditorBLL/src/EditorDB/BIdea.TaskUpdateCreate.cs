/*
 * Batch-edits idea records and batch-creates ideas under groups. Three update methods each set one
 * column (mobile show URL, mobile visit URL, medical flag) on every idea whose UUID is in the
 * list. TaskCreate inserts a copy of a template idea under each listed group. Every method opens
 * one DBHelper connection, splits the UUID list with TaskSplitHelper according to
 * EditorConfig.TaskCount, and runs one shared lambda over the sub-lists with Parallel.ForEach.
 * Each lambda reads the matching rows, writes them one at a time, records the touched group in
 * factories that are committed only after all chunks finish, and reports progress through the
 * TaskCommand.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Pro.Common;
using Editor.Domain;
using Editor.Domain.Error;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    ///点子
    /// </summary>
    public static partial class BIdea
    {
        #region 批量修改
        #region 官方演示地址
        /// <summary>
        ///批量编辑点子官方演示地址
        /// </summary>
        /// <param name="aUuid">遥术标识</param>
        /// <param name="aData">官方演示地址</param>
        /// <param name="aKey">连接信息</param>
        public static bool TaskUpdateMobileShowUrl(List<long> aUuid, string aData,
            DBKey aKey, TaskCommand aComm)
        {
            // Shared by every parallel chunk. When any chunk catches an exception it sets this to
            // false, and the checks before each chunk and before each row then return early, so
            // the remaining work stops.
            var _TaskResult = true;
            // A single helper and its Conn are used by all chunks. ReleaseWriter in finally runs
            // on every exit path, including the early return when Conn is null.
            var _DBHelper = new DBHelper(aKey);
            // Gathers the group UUIDs of every idea edited in this batch. It is committed once,
            // after the parallel loop returns, so an exception escaping before that point leaves
            // the gathered groups uncommitted.
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 验证
                // Without a connection nothing is read or written. The method reports false, and
                // the finally block still releases the writer.
                if (_DBHelper.Conn == null)
                {
                    return false;
                }
                // One counter shared by all chunks. It is passed by ref to MyTools.CountIncrement,
                // so every chunk advances the same running total used for progress.
                var _TaskCurrentCount = 0;
                // The total is the number of requested UUIDs, not the number of rows found. With
                // 10 UUIDs of which 8 exist, the last report is 8 of 10.
                var _TaskTotalCount = aUuid.Count;
                // These are only the columns the row loop needs. UUID keys the update, GroupUUID
                // feeds the tree status, LocalStatus holds per-column validation errors to merge,
                // and Tag is checked for promotion from Default.
                var _SelectColumns = new SqlColumn[]
                {
                    IdeaColumn(JW_Idea.ID),
                    IdeaColumn(JW_Idea.UUID),
                    IdeaColumn(JW_Idea.GroupID),
                    IdeaColumn(JW_Idea.GroupUUID),
                    IdeaColumn(JW_Idea.LocalStatus),
                    IdeaColumn(JW_Idea.Tag)
                };
                // The update writes only these four columns. SetParameter fills them from
                // _NewData, so a property set on the model but missing from this list is not
                // saved.
                var _UpdateColumns = new string[]
                {
                    JW_Idea.LocalStatus,
                    JW_Idea.Tag,
                    JW_Idea.MobileShowUrl,
                    JW_Idea.LastUpdateTime
                };
                // Read once before the loop, so every row in the batch gets the same
                // LastUpdateTime.
                var _UpdateTime = DateTime.Now;
                #endregion
                //任务
                var _TaskAct = new Action<List<long>>
                (
                    taskUuid =>
                    {
                        try
                        {
                            #region 验证
                            // Skips a whole chunk if another chunk has already failed or the user
                            // cancelled before this chunk started.
                            if (_TaskResult == false)
                            {
                                return;
                            }
                            if (aComm.IsCancel == true)
                            {
                                return;
                            }
                            #endregion
                            #region 读取
                            ///条件
                            var _Wheres = new List<SqlWhere>();
                            {
                                // One "UUID contained in this chunk" condition. The reader returns
                                // only ideas from this sub-list, and a UUID with no matching idea
                                // simply yields no row.
                                var _Where = ideaDal.GetWhereContain(ESqlConnectionSign.And
                                    , JW_Idea.UUID, taskUuid);
                                //添加
                                _Wheres.Add(_Where);
                            }
                            ///获取读取命令
                            var _SelectComm = ideaDal.GetSelectCommand(_DBHelper.Conn, _Wheres
                                , null, null, _SelectColumns);
                            ///获取更新命令
                            var _UpdateComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0
                                , _UpdateColumns);
                            ///获取点子默认来源
                            var _TagComm = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            // The select, update and tag commands are built per chunk on the
                            // shared connection. The update and tag commands are reused for each
                            // row by resetting their parameters, rather than being rebuilt.
                            using (var _Reader = ideaDal.ExecuteReader(_SelectComm))
                            {
                                // A null reader is treated as a chunk with no rows.
                                if (_Reader != null)
                                {
                                    while (_Reader.Read())
                                    {
                                        #region 读取
                                        // Checked again per row, so a failure elsewhere or a
                                        // cancel stops this chunk partway. Rows already written
                                        // stay written.
                                        if (_TaskResult == false)
                                        {
                                            return;
                                        }
                                        if (aComm.IsCancel == true)
                                        {
                                            return;
                                        }
                                        var _NewData = new MIdea();
                                        // Fills only the selected columns. Other MIdea properties
                                        // keep their defaults, which is why the update is limited
                                        // to _UpdateColumns.
                                        ReaderToModel(_Reader, _NewData, _SelectColumns);
                                        #endregion

                                        #region 验证
                                        // Validation errors are kept per column in the LocalStatus
                                        // JSON list, keyed by this column name.
                                        var _ValidColumn = JW_Idea.MobileShowUrl;
                                        // The result depends only on aKey and aData, so every row
                                        // in the batch gets the same validation outcome.
                                        var _Validate =
                                            IdeaMobileShowUrlValidate.Validate(
                                            aKey, aData);
                                        // Stays null when the value is valid. A status entry is
                                        // built only on error and carries the column name and
                                        // error code.
                                        LocalStatusModel _Status = null;
                                        if (_Validate.IsError == true)
                                        {
                                            _Status = new LocalStatusModel();
                                            _Status.ColumnName = _ValidColumn;
                                            _Status.ErrorCode = _Validate.ErrorCode;
                                        }
                                        // The existing per-column error list of this idea. A null
                                        // result is handled below as having no entries.
                                        var _AllStatus = JsonHelper.Deserialize
                                            <List<LocalStatusModel>>(_NewData.LocalStatus);
                                        // An error replaces any earlier entry for the same column,
                                        // so each column has at most one entry. For example,
                                        // [{Title,E1},{MobileShowUrl,E2}] with new error E3
                                        // becomes [{Title,E1},{MobileShowUrl,E3}].
                                        if (_Status != null)
                                        {
                                            if (_AllStatus == null)
                                            {
                                                _AllStatus = new List<LocalStatusModel>();
                                            }
                                            else
                                            {
                                                _AllStatus.RemoveAll(e =>
                                                    e.ColumnName == _ValidColumn);
                                            }
                                            _AllStatus.Add(_Status);
                                        }
                                        else if (_AllStatus != null)
                                        {
                                            // A valid value clears only this column's earlier
                                            // error. Entries for other columns are kept as they
                                            // were.
                                            _AllStatus.RemoveAll(e =>
                                                e.ColumnName == _ValidColumn);
                                        }
                                        // An empty or missing list is stored as an empty string
                                        // rather than as serialized JSON.
                                        if (_AllStatus == null
                                            || _AllStatus.Count == 0)
                                        {
                                            _NewData.LocalStatus = "";
                                        }
                                        else
                                        {
                                            _NewData.LocalStatus = JsonHelper.SerializeObject(
                                                _AllStatus);
                                        }
                                        #endregion

                                        #region 设置
                                        // Only Default is promoted to Update. Any other tag, such
                                        // as Add, is left unchanged.
                                        if (_NewData.Tag == ETagType.Default)
                                        {
                                            _NewData.Tag = ETagType.Update;
                                        }
                                        // The new value is written even when validation failed.
                                        // The error is recorded in LocalStatus beside it.
                                        _NewData.MobileShowUrl = aData;
                                        _NewData.LastUpdateTime = _UpdateTime;
                                        //参数设置
                                        ideaDal.SetParameter(_UpdateComm,
                                            JW_Idea.UUID, _NewData.UUID);
                                        // UUID is set on its own as the row key, then the listed
                                        // update columns are filled from the model.
                                        ideaDal.SetParameter(_UpdateComm, _NewData,
                                            _UpdateColumns);
                                        ideaDal.ExecuteNonQuery(_UpdateComm);
                                        #endregion

                                        //点子来源检测
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            // The tag command runs after each row's update, and is
                                            // skipped when EditorConfig.IgnoreTagCheck is nonzero.
                                            ideaDal.SetParameter(_TagComm,
                                                JW_Idea.UUID, _NewData.UUID);
                                            ideaDal.ExecuteNonQuery(_TagComm);
                                        }

                                        //树形编辑状态数
                                        _TreeStatus.Add(EDataType.Idea,
                                            _NewData.GroupUUID);

                                        #region 提示
                                        // The count is incremented before the report, so each
                                        // report carries the total processed so far across all
                                        // chunks.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount,
                                            _TaskTotalCount, null);
                                        #endregion
                                    }
                                }
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // A chunk's exception is logged and not rethrown, so Parallel.ForEach
                            // completes normally. The cleared flag is what stops the other chunks.
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    }
                );
                //多线程处理
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aUuid, EditorConfig.TaskCount), _TaskAct);
                // Runs after every chunk has finished, so all collected groups are committed in
                // one call.
                _TreeStatus.Commit();
                // Reached once the parallel loop has returned.
                return true;
            }
            catch (Exception ex)
            {
                // Catches exceptions raised outside the chunk lambdas, such as from splitting the
                // list or from Commit.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early false return and the exception path.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region 无线访问地址
        /// <summary>
        ///批量编辑点子无线访问地址
        /// </summary>
        /// <param name="aUuid">遥术标识</param>
        /// <param name="aData">无线访问地址</param>
        public static bool TaskUpdateMobileVisitUrl(List<long> aUuid, string aData,
            DBKey aKey, TaskCommand aComm)
        {
            // Follows the same flow as TaskUpdateMobileShowUrl. Only the validated and written
            // column differs.
            var _TaskResult = true;
            var _DBHelper = new DBHelper(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 验证
                if (_DBHelper.Conn == null)
                {
                    return false;
                }
                var _TaskCurrentCount = 0;
                // Counts requested UUIDs, so progress ends below 100 percent when some UUIDs are
                // not found.
                var _TaskTotalCount = aUuid.Count;
                var _SelectColumns = new SqlColumn[]
                {
                    IdeaColumn(JW_Idea.ID),
                    IdeaColumn(JW_Idea.UUID),
                    IdeaColumn(JW_Idea.GroupID),
                    IdeaColumn(JW_Idea.GroupUUID),
                    IdeaColumn(JW_Idea.LocalStatus),
                    IdeaColumn(JW_Idea.Tag)
                };
                // MobileVisitUrl takes the place of MobileShowUrl, alongside LocalStatus, Tag and
                // LastUpdateTime.
                var _UpdateColumns = new string[]
                {
                    JW_Idea.LocalStatus,
                    JW_Idea.Tag,
                    JW_Idea.MobileVisitUrl,
                    JW_Idea.LastUpdateTime
                };
                // One timestamp for all rows of the batch.
                var _UpdateTime = DateTime.Now;
                #endregion
                //任务
                var _TaskAct = new Action<List<long>>
                (
                    taskUuid =>
                    {
                        try
                        {
                            #region 验证
                            // Skips the chunk after a failure in another chunk or after a cancel.
                            if (_TaskResult == false)
                            {
                                return;
                            }
                            if (aComm.IsCancel == true)
                            {
                                return;
                            }
                            #endregion
                            #region 读取
                            ///条件
                            var _Wheres = new List<SqlWhere>();
                            {
                                // Limits the select to the ideas of this chunk.
                                var _Where = ideaDal.GetWhereContain(ESqlConnectionSign.And
                                    , JW_Idea.UUID, taskUuid);
                                //添加
                                _Wheres.Add(_Where);
                            }
                            ///获取读取命令
                            var _SelectComm = ideaDal.GetSelectCommand(_DBHelper.Conn, _Wheres
                                , null, null, _SelectColumns);
                            ///获取更新命令
                            var _UpdateComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0
                                , _UpdateColumns);
                            ///获取点子默认来源
                            var _TagComm = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            // Each chunk gets its own commands and reader on the shared
                            // connection.
                            using (var _Reader = ideaDal.ExecuteReader(_SelectComm))
                            {
                                if (_Reader != null)
                                {
                                    while (_Reader.Read())
                                    {
                                        #region 读取
                                        // Stops partway through a chunk on a failure elsewhere or
                                        // a cancel.
                                        if (_TaskResult == false)
                                        {
                                            return;
                                        }
                                        if (aComm.IsCancel == true)
                                        {
                                            return;
                                        }
                                        var _NewData = new MIdea();
                                        // Loads only ID, UUID, group keys, LocalStatus and Tag.
                                        ReaderToModel(_Reader, _NewData, _SelectColumns);
                                        #endregion

                                        #region 验证
                                        // Errors for the visit URL are stored under this column
                                        // name in LocalStatus.
                                        var _ValidColumn = JW_Idea.MobileVisitUrl;
                                        // The same validation result applies to every row, because
                                        // it depends only on aKey and aData.
                                        var _Validate =
                                            IdeaMobileVisitUrlValidate.Validate(
                                            aKey, aData);
                                        LocalStatusModel _Status = null;
                                        if (_Validate.IsError == true)
                                        {
                                            _Status = new LocalStatusModel();
                                            _Status.ColumnName = _ValidColumn;
                                            _Status.ErrorCode = _Validate.ErrorCode;
                                        }
                                        var _AllStatus = JsonHelper.Deserialize
                                            <List<LocalStatusModel>>(_NewData.LocalStatus);
                                        // Replaces the earlier entry for this column on error. An
                                        // empty list is created when none existed.
                                        if (_Status != null)
                                        {
                                            if (_AllStatus == null)
                                            {
                                                _AllStatus = new List<LocalStatusModel>();
                                            }
                                            else
                                            {
                                                _AllStatus.RemoveAll(e =>
                                                    e.ColumnName == _ValidColumn);
                                            }
                                            _AllStatus.Add(_Status);
                                        }
                                        else if (_AllStatus != null)
                                        {
                                            // A valid value removes only this column's earlier
                                            // error.
                                            _AllStatus.RemoveAll(e =>
                                                e.ColumnName == _ValidColumn);
                                        }
                                        if (_AllStatus == null
                                            || _AllStatus.Count == 0)
                                        {
                                            // No entries left means an empty LocalStatus string.
                                            _NewData.LocalStatus = "";
                                        }
                                        else
                                        {
                                            _NewData.LocalStatus = JsonHelper.SerializeObject(
                                                _AllStatus);
                                        }
                                        #endregion

                                        #region 设置
                                        // Default becomes Update; other tags are kept.
                                        if (_NewData.Tag == ETagType.Default)
                                        {
                                            _NewData.Tag = ETagType.Update;
                                        }
                                        // Written regardless of the validation result.
                                        _NewData.MobileVisitUrl = aData;
                                        _NewData.LastUpdateTime = _UpdateTime;
                                        //参数设置
                                        ideaDal.SetParameter(_UpdateComm,
                                            JW_Idea.UUID, _NewData.UUID);
                                        // Key parameter first, then the four listed columns from
                                        // the model.
                                        ideaDal.SetParameter(_UpdateComm, _NewData,
                                            _UpdateColumns);
                                        // Issues one update per idea row.
                                        ideaDal.ExecuteNonQuery(_UpdateComm);
                                        #endregion

                                        //点子来源检测
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            // Runs per row unless IgnoreTagCheck is nonzero.
                                            ideaDal.SetParameter(_TagComm,
                                                JW_Idea.UUID, _NewData.UUID);
                                            ideaDal.ExecuteNonQuery(_TagComm);
                                        }

                                        //树形编辑状态数
                                        _TreeStatus.Add(EDataType.Idea,
                                            _NewData.GroupUUID);

                                        #region 提示
                                        // Uses the shared counter across all chunks.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount,
                                            _TaskTotalCount, null);
                                        #endregion
                                    }
                                }
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // Logs the error and clears the shared flag so the other chunks stop
                            // early.
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    }
                );
                //多线程处理
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aUuid, EditorConfig.TaskCount), _TaskAct);
                // Commits the collected group UUIDs after every chunk has finished.
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit path.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region 是否专科
        /// <summary>
        ///批量编辑点子是否专科
        /// </summary>
        /// <param name="aUuid">遥术标识</param>
        /// <param name="aData">是否专科</param>
        public static bool TaskUpdateIsMedical(List<long> aUuid, EIsMedical aData,
            DBKey aKey, TaskCommand aComm)
        {
            // Same batch pattern as the URL methods, but without validation or LocalStatus
            // handling.
            var _TaskResult = true;
            var _DBHelper = new DBHelper(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 验证
                if (_DBHelper.Conn == null)
                {
                    return false;
                }
                var _TaskCurrentCount = 0;
                var _TaskTotalCount = aUuid.Count;
                // LocalStatus is not selected because this edit does not validate the value.
                var _SelectColumns = new SqlColumn[]
                {
                    IdeaColumn(JW_Idea.ID),
                    IdeaColumn(JW_Idea.UUID),
                    IdeaColumn(JW_Idea.GroupID),
                    IdeaColumn(JW_Idea.GroupUUID),
                    IdeaColumn(JW_Idea.Tag)
                };
                // Without LocalStatus in the list, the idea's existing validation entries are left
                // untouched by this update.
                var _UpdateColumns = new string[]
                {
                    JW_Idea.Tag,
                    JW_Idea.IsMedical,
                    JW_Idea.LastUpdateTime
                };
                // Shared timestamp for every row in the batch.
                var _UpdateTime = DateTime.Now;
                #endregion
                //任务
                var _TaskAct = new Action<List<long>>
                (
                    taskUuid =>
                    {
                        try
                        {
                            #region 验证
                            // Returns before reading when another chunk failed or the user
                            // cancelled.
                            if (_TaskResult == false)
                            {
                                return;
                            }
                            if (aComm.IsCancel == true)
                            {
                                return;
                            }
                            #endregion
                            #region 读取
                            ///条件
                            var _Wheres = new List<SqlWhere>();
                            {
                                // Selects only the ideas whose UUID is in this chunk.
                                var _Where = ideaDal.GetWhereContain(ESqlConnectionSign.And
                                    , JW_Idea.UUID, taskUuid);
                                //添加
                                _Wheres.Add(_Where);
                            }
                            ///获取读取命令
                            var _SelectComm = ideaDal.GetSelectCommand(_DBHelper.Conn, _Wheres
                                , null, null, _SelectColumns);
                            ///获取更新命令
                            var _UpdateComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0
                                , _UpdateColumns);
                            ///获取点子默认来源
                            var _TagComm = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            // Per-chunk reader; the update and tag commands are reused for each
                            // row.
                            using (var _Reader = ideaDal.ExecuteReader(_SelectComm))
                            {
                                if (_Reader != null)
                                {
                                    while (_Reader.Read())
                                    {
                                        #region 读取
                                        // Per-row stop check.
                                        if (_TaskResult == false)
                                        {
                                            return;
                                        }
                                        if (aComm.IsCancel == true)
                                        {
                                            return;
                                        }
                                        var _NewData = new MIdea();
                                        ReaderToModel(_Reader, _NewData, _SelectColumns);
                                        #endregion

                                        #region 设置
                                        // Default is promoted to Update; Add and other tags are
                                        // kept.
                                        if (_NewData.Tag == ETagType.Default)
                                        {
                                            _NewData.Tag = ETagType.Update;
                                        }
                                        // The enum value is applied unchanged to every selected
                                        // idea.
                                        _NewData.IsMedical = aData;
                                        _NewData.LastUpdateTime = _UpdateTime;
                                        //参数设置
                                        ideaDal.SetParameter(_UpdateComm,
                                            JW_Idea.UUID, _NewData.UUID);
                                        // Writes Tag, IsMedical and LastUpdateTime for the row
                                        // keyed by UUID.
                                        ideaDal.SetParameter(_UpdateComm, _NewData,
                                            _UpdateColumns);
                                        ideaDal.ExecuteNonQuery(_UpdateComm);
                                        #endregion

                                        //点子来源检测
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            // Runs the default tag command only when
                                            // IgnoreTagCheck is zero.
                                            ideaDal.SetParameter(_TagComm,
                                                JW_Idea.UUID, _NewData.UUID);
                                            ideaDal.ExecuteNonQuery(_TagComm);
                                        }

                                        //树形编辑状态数
                                        _TreeStatus.Add(EDataType.Idea,
                                            _NewData.GroupUUID);

                                        #region 提示
                                        // Advances the shared count and reports it against the
                                        // requested total.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount,
                                            _TaskTotalCount, null);
                                        #endregion
                                    }
                                }
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // Logs the error and clears the flag to stop the other chunks.
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    }
                );
                //多线程处理
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aUuid, EditorConfig.TaskCount), _TaskAct);
                // Commits the tree status once all chunks are done.
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Always releases the writer.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
        #endregion

        #region 批量创建点子
        /// <summary>
        ///批量创建点子
        /// </summary>
        /// <param name="aParentUuid">父级标识</param>
        public static bool TaskCreate(List<long> aParentUuid, MIdea aData,
            DBKey aKey, TaskCommand aComm)
        {
            // Shared stop flag, as in the update methods.
            var _TaskResult = true;
            var _DBHelper = new DBHelper(aKey);
            // Collects a grid index entry for each inserted idea. It is committed after the
            // parallel loop, before the tree status.
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                #region 验证
                if (_DBHelper.Conn == null)
                {
                    return false;
                }
                var _TaskCurrentCount = 0;
                // Counted per requested group UUID. One idea is inserted per group row found, so
                // the final count equals the total only when every UUID matches a group.
                var _TaskTotalCount = aParentUuid.Count;
                // Takes the first column that BGroup.GroupColumns returns for each name. The
                // reader below reads these four values by their JW_Group names.
                var _ParentSelectColumns = new SqlColumn[]
                {
                    BGroup.GroupColumns(JW_Group.PlanID)[0],
                    BGroup.GroupColumns(JW_Group.PlanUUID)[0],
                    BGroup.GroupColumns(JW_Group.ID)[0],
                    BGroup.GroupColumns(JW_Group.UUID)[0]
                };
                #endregion
                //插入任务
                var _TaskAct = new Action<List<long>>
                (
                    taskUuid =>
                    {
                        // Any exception in a chunk is caught at the end of this block and clears
                        // the shared flag.
                        try
                        {
                            #region 验证
                            // Skips the chunk after a failure elsewhere or a cancel.
                            if (_TaskResult == false)
                            {
                                return;
                            }
                            if (aComm.IsCancel == true)
                            {
                                return;
                            }
                            #endregion
                            #region 读取
                            ///条件
                            var _Wheres = new List<SqlWhere>();
                            {
                                // Selects the parent groups whose UUID is in this chunk, not
                                // ideas.
                                var _Where = DalFactory.EditorDB.Group.GetWhereContain(
                                    ESqlConnectionSign.And,
                                    JW_Group.UUID, taskUuid);
                                //添加
                                _Wheres.Add(_Where);
                            }
                            ///获取创建命令
                            var _InsertComm = ideaDal.GetInsertCommand(_DBHelper.Conn);
                            // The rows are read inside a callback. A return in it exits the
                            // callback, which ends this chunk's loop.
                            BGroup.GetDataReader(_DBHelper.Conn, _Wheres, null
                            , null, _Reader =>
                                {
                                    // A null reader means no groups are inserted for this chunk.
                                    if (_Reader != null)
                                    {
                                        while (_Reader.Read())
                                        {
                                            #region 读取
                                            // Per-row stop check, so a failure or cancel stops
                                            // inserting partway through the chunk.
                                            if (_TaskResult == false)
                                            {
                                                return;
                                            }
                                            if (aComm.IsCancel == true)
                                            {
                                                return;
                                            }
                                            #endregion

                                            #region 参数值
                                            //新的信息
                                            var _Data = CopyOf(aData);
                                            // Each copy of the template takes its group and plan
                                            // keys from the group row it is inserted under.
                                            _Data.GroupID = _Reader[JW_Group.ID].ToLong();
                                            _Data.GroupUUID = _Reader[JW_Group.UUID].ToLong();
                                            _Data.PlanID = _Reader[JW_Group.PlanID].ToLong();
                                            _Data.PlanUUID = _Reader[JW_Group.PlanUUID].ToLong();
                                            // ID is reset to 0 and a new UUID is taken from
                                            // GuidFactory for this key, so the copies differ from
                                            // the template and from each other.
                                            _Data.ID = 0;
                                            _Data.UUID = GuidFactory.GetGuid(aKey);
                                            // Marks the copy as added, unlike the update methods,
                                            // which promote Default to Update.
                                            _Data.Tag = ETagType.Add;
                                            //参数设置
                                            ideaDal.SetParameter(_InsertComm, _Data);
                                            #endregion

                                            // The insert command built for this chunk is reused
                                            // for each group, with its parameters set from _Data.
                                            ideaDal.ExecuteNonQuery(_InsertComm);

                                            #region 创建网格索引
                                            // The grid index needs both the group and the new idea
                                            // UUID, while the tree status needs only the group.
                                            _GridAgent.Add(EDataType.Idea,
                                                _Data.GroupUUID, _Data.UUID);
                                            //树形编辑状态数
                                            _TreeStatus.Add(EDataType.Idea,
                                                _Data.GroupUUID);
                                            #endregion

                                            #region 提示
                                            // Progress goes up by one per inserted idea.
                                            MyTools.CountIncrement(ref _TaskCurrentCount);
                                            aComm.ReportValue(_TaskCurrentCount,
                                                _TaskTotalCount, null);
                                            #endregion
                                        }
                                    }
                                }, _ParentSelectColumns.ToArray());
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // Logs the exception and clears the flag, so the other chunks stop
                            // before their next chunk or row.
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    }
                );
                //多线程处理
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParentUuid, EditorConfig.TaskCount), _TaskAct);
                // Grid index entries are committed before the tree status, and both only after
                // every chunk has finished.
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Handles exceptions outside the chunk lambdas, such as from splitting or from
                // either Commit.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit path.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
    }
}
