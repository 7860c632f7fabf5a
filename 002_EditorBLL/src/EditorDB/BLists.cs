/*
 * Batch-edits, adds, restores and removes rows of the lists table for selected UUIDs, with each
 * public batch method running inside one DBHelper transaction. The batch methods split the
 * selected UUIDs into groups by EditorConfig.TaskCount and run the groups with Parallel.ForEach.
 * Every group reads and writes through _DBHelper.Conn, and a shared _TaskResult flag lets one
 * failing group make later groups skip work and the whole batch roll back. The GridIndexFactory
 * and TreeEditStatusFactory buffers are committed only after the database commit succeeds, and
 * ReleaseWriter runs through finally on every exit from the try block. ParentRestore and
 * RecycleOrDeleteRows do the same per-row work for all lists under one group on a caller's
 * connection, and leave the transaction and buffer commits to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Data.Common;
using System.Runtime.CompilerServices;

using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;






using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.DalInterface.Basic;
using Editor.Domain.Config;
using System.Collections.Concurrent;

namespace Editor.BLL.EditorDB
{
    public partial class BLists
    {
        #region Lists批量修改默认表头

        /// <summary>
        /// Sets the column named by aColumn to aData on every selected list row. It also rewrites
        /// each row's Tag through BGroup.EditedTag and stamps the current user and one shared time.
        /// It returns true only when no group failed and the task was not cancelled; otherwise it
        /// rolls the transaction back and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDefault(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData, string aColumn)
        {
            // Each parallel group takes its connection from this helper, so the transaction begun
            // here is the one that Commit or Rollback ends after the loop.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Committed only after the database commit succeeds, so tree status is not published
            // for edits that were rolled back.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // A task that is already cancelled returns false before any write, and the finally
                // block still releases the writer.
                if (aComm.IsCancel)
                    return false;

                // The update command is built from this column list, so each column here needs a
                // parameter value on every row: aColumn, the Tag state and the two audit columns.
                // UUID is bound separately as the row key.
                List<string> _UpdateColumns = new List<string>() { aColumn, JW_Lists.Tag, "LastUpdateUser", "LastUpdateTime" };
                // Taken once, so every row in the batch carries the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // The progress counter and the failure flag are shared by all parallel groups
                // through the closure. Any group that fails sets _TaskResult to false, and the
                // check after the loop turns that into a rollback.
                bool _TaskResult = true;

                #region 拆分任务

                // Splits the selection into groups governed by EditorConfig.TaskCount and runs
                // them in parallel. Each group reads its rows' current Tags, then updates each row
                // with one reused command.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();

                    try
                    {
                        // A group that starts after a cancel, or after another group has failed,
                        // does nothing. Groups already running go on until they reach their own
                        // checks.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.Conn;
                        DbConnection _TempWriteConn = _DBHelper.Conn;
                        #region 获取父类信息
                        // Loads the current rows of this group only, so the Tag lookup in the loop
                        // needs one read per group rather than one per row.
                        SqlWhere[] _Wheres = new SqlWhere[] { listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, _UuidList) };
                        List<MLists> _ModelList = ExtendAdRows.GetList<MLists>(listDataAccess, _TempReadConn, _Wheres.ToList());
                        #endregion
                        {


                            DbConnection _WriteConn = _DBHelper.Conn;
                            {
                                // A failure while building the command or writing only sets the
                                // flag. The rollback after the loop undoes the rows this group had
                                // already updated.
                                try
                                {
                                    //获取要执行Update的Command
                                    DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, _WriteConn, _UpdateColumns.ToArray());

                                    //直接循环设置参数后执行Command
                                    foreach (var item in _UuidList)
                                    {
                                        // Returning here ends only this group. The cancel check
                                        // after Parallel.ForEach is what rolls the whole batch
                                        // back.
                                        if (aComm.IsCancel)
                                            return;

                                        // Parameters are rebound on the same command for every
                                        // row, so each value for the columns in _UpdateColumns has
                                        // to be set again before each execute.
                                        listDataAccess.SetParameter(_UpdateCommand, "UUID", item);
                                        // 数据状态：修改（新增的行仍为新增）
                                        listDataAccess.SetParameter(_UpdateCommand, JW_Lists.Tag, BGroup.EditedTag(_ModelList.Where(x => x.UUID == item).Select(x => x.Tag).FirstOrDefault()));
                                        // Both branches bind aData to the column that aColumn
                                        // names, because in the ListTypeName case aColumn is that
                                        // column.
                                        switch (aColumn)
                                        {
                                            case JW_Lists.ListTypeName:
                                                listDataAccess.SetParameter(_UpdateCommand, JW_Lists.ListTypeName, aData);
                                                break;
                                            default:
                                                listDataAccess.SetParameter(_UpdateCommand, aColumn, aData);
                                                break;
                                        }

                                        // The audit user is read from the global session and is
                                        // the same for every row.
                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateUser", TORROVIK.GlobalInfo.UserName);
                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateTime", _UpdateTime);

                                        //执行
                                        listDataAccess.ExecuteNonQuery(_UpdateCommand);
                                        // Post-increment tests the old count. The first row sees 0
                                        // and posts "1/N", and the row that sees 100 posts
                                        // "101/N". Because the counter is shared, tips appear
                                        // about every hundredth row across all groups.
                                        if (_TaskCurrentCount++ % 100 == 0)
                                            aComm.TaskTips = String.Format("{0}/{1}", _TaskCurrentCount, _TaskTotalCount);
                                    }

                                }
                                catch
                                {
                                    // This catch does not log, unlike the outer one; the flag
                                    // alone makes the batch roll back.
                                    _TaskResult = false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while reading the group's rows are logged and fail the batch.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                });

                #endregion

                // Checked after all groups have ended. A cancel or any failed group discards every
                // group's writes together.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commit comes first. If it throws, the catch rolls back and the tree
                // status commit below is skipped.
                _DBHelper.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                // Any exception outside the groups, including one from Commit, rolls back and
                // returns false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }
        #endregion
        #region Lists删除测试用语
        /// <summary>
        /// Overwrites ten descriptive columns of each selected row with fixed text literals,
        /// together with the Tag and audit columns. It uses the same grouped, parallel,
        /// single-transaction pattern as EditDefault, with the same rollback on cancel or failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDelete5(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                    return false;

                // Ten content columns plus Tag and the two audit columns. Each one is given a
                // value in the loop below before every execute.
                List<string> _UpdateColumns = new List<string>() { 
                    JW_Lists.KeypointType,
                    JW_Lists.KeypointName,
                    JW_Lists.KeypointTags,
                    JW_Lists.QualityStandard,
                    JW_Lists.Label,
                    JW_Lists.InputType,
                    JW_Lists.InputName,
                    JW_Lists.InputTags,
                    JW_Lists.OutputType,
                    JW_Lists.OutputTags,
                    JW_Lists.Tag, "LastUpdateUser", "LastUpdateTime" };
                // One timestamp for the whole batch, shared by every group.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 拆分任务

                // Each group reads its rows' Tags and then updates them. The groups share the
                // helper's connection, the progress counter and the failure flag.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();

                    try
                    {
                        // Skips the group once the task is cancelled or another group has already
                        // failed.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.Conn;
                        DbConnection _TempWriteConn = _DBHelper.Conn;
                        // Reads only this group's rows so that each row's current Tag can be
                        // turned into its edited Tag.
                        SqlWhere[] _Wheres = new SqlWhere[] { listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, _UuidList) };
                        List<MLists> _ModelList = ExtendAdRows.GetList<MLists>(listDataAccess, _TempReadConn, _Wheres.ToList());
                        {


                            DbConnection _WriteConn = _DBHelper.Conn;
                            {
                                // Write errors set the flag without logging, and the batch check
                                // after the loop rolls everything back.
                                try
                                {
                                    //获取要执行Update的Command
                                    DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, _WriteConn, _UpdateColumns.ToArray());

                                    //直接循环设置参数后执行Command
                                    foreach (var item in _UuidList)
                                    {
                                        // Ends only this group; the whole batch is rolled back by
                                        // the cancel check after the loop.
                                        if (aComm.IsCancel)
                                            return;

                                        // UUID selects the row the reused command updates on this
                                        // pass.
                                        listDataAccess.SetParameter(_UpdateCommand, "UUID", item);

                                        // 数据状态：修改（新增的行仍为新增）

                                        listDataAccess.SetParameter(_UpdateCommand, JW_Lists.Tag, BGroup.EditedTag(_ModelList.Where(x => x.UUID == item).Select(x => x.Tag).FirstOrDefault()));
                                        // Every selected row receives the same fixed literals, so
                                        // nothing of a row's current values is kept in these ten
                                        // columns.
                                        listDataAccess.SetParameter(_UpdateCommand, "KeypointType", "测试用途编辑");
                                        listDataAccess.SetParameter(_UpdateCommand, "KeypointName", "测试用途");
                                        listDataAccess.SetParameter(_UpdateCommand, "KeypointTags", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "QualityStandard", "测试标杆");
                                        listDataAccess.SetParameter(_UpdateCommand, "Label", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputType", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputName", "系统回收测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputTags", "测试测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "OutputType", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "OutputTags", "测试");

                                        // Audit user and the shared batch time, the same on every
                                        // row.
                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateUser", TORROVIK.GlobalInfo.UserName);
                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateTime", _UpdateTime);

                                        //执行
                                        listDataAccess.ExecuteNonQuery(_UpdateCommand);
                                        // Same progress rule as in EditDefault: tips are posted
                                        // when the old count is 0, 100, 200 and so on, shown as
                                        // 1/N, 101/N, 201/N.
                                        if (_TaskCurrentCount++ % 100 == 0)
                                            aComm.TaskTips = String.Format("{0}/{1}", _TaskCurrentCount, _TaskTotalCount);
                                    }

                                }
                                catch
                                {
                                    // Marks the batch as failed so later groups skip and the
                                    // transaction is rolled back.
                                    _TaskResult = false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors before the write loop are logged and fail the batch.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                });

                #endregion

                // A cancel or any failed group rolls back the writes of all groups at once.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The tree status commit runs only when the database commit did not throw.
                _DBHelper.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back and returns false on any exception outside the groups, including one
                // from Commit.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }
        /// <summary>
        /// Works like EditDelete5 but rewrites only the five input and output columns with fixed
        /// literals, leaving the keypoint, quality and label columns untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDelete6(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                    return false;

                // Five input and output columns plus Tag and the audit columns. The loop sets each
                // of them on every row.
                List<string> _UpdateColumns = new List<string>() { 
                    JW_Lists.InputType,
                    JW_Lists.InputName,
                    JW_Lists.InputTags,
                    JW_Lists.OutputType,
                    JW_Lists.OutputTags,
                    JW_Lists.Tag, "LastUpdateUser", "LastUpdateTime" };
                // Shared by all rows so the whole batch has one update time.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 拆分任务

                // Splits the selection by EditorConfig.TaskCount and runs the groups in parallel
                // over the helper's connection.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();
                    try
                    {
                        // Does nothing once the task is cancelled or another group has failed.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.Conn;
                        DbConnection _TempWriteConn = _DBHelper.Conn;
                        // Reads this group's current rows to look up each Tag before it is
                        // rewritten.
                        SqlWhere[] _Wheres = new SqlWhere[] { listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, _UuidList) };
                        List<MLists> _ModelList = ExtendAdRows.GetList<MLists>(listDataAccess, _TempReadConn, _Wheres.ToList());
                        {


                            DbConnection _WriteConn = _DBHelper.Conn;
                            {
                                // Any write error only sets the flag, which leads to the rollback
                                // after the loop.
                                try
                                {
                                    //获取要执行Update的Command
                                    DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, _WriteConn, _UpdateColumns.ToArray());

                                    //直接循环设置参数后执行Command
                                    foreach (var item in _UuidList)
                                    {
                                        // Returns from this group only; the batch-level check
                                        // handles rollback.
                                        if (aComm.IsCancel)
                                            return;

                                        // Binds the key of the row this pass updates on the reused
                                        // command.
                                        listDataAccess.SetParameter(_UpdateCommand, "UUID", item);

                                        // 数据状态：修改（新增的行仍为新增）

                                        listDataAccess.SetParameter(_UpdateCommand, JW_Lists.Tag, BGroup.EditedTag(_ModelList.Where(x => x.UUID == item).Select(x => x.Tag).FirstOrDefault()));
                                        // Every selected row receives the same fixed literals in
                                        // these five columns.
                                        listDataAccess.SetParameter(_UpdateCommand, "InputType", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputName", "系统编辑测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputTags", "测试测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "OutputType", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "OutputTags", "测试");

                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateUser", TORROVIK.GlobalInfo.UserName);
                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateTime", _UpdateTime);

                                        //执行
                                        listDataAccess.ExecuteNonQuery(_UpdateCommand);
                                        // Posts progress when the shared count was a multiple of
                                        // 100 before the increment, starting with 1/N.
                                        if (_TaskCurrentCount++ % 100 == 0)
                                            aComm.TaskTips = String.Format("{0}/{1}", _TaskCurrentCount, _TaskTotalCount);
                                    }

                                }
                                catch
                                {
                                    // A failed write marks the whole batch as failed.
                                    _TaskResult = false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors before the write loop are logged and fail the batch.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                });

                #endregion

                // Rolls back everything when the task was cancelled or any group failed.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Tree status is committed only after the database commit returns.
                _DBHelper.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                // Any exception outside the groups, including one from Commit, rolls back and
                // returns false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }
        #endregion
        #region 新建参数

        /// <summary>
        /// Creates one new list row under each group in aParents, copying aData for every group. It
        /// then registers each row in the grid index and marks the group's tree status. The
        /// database, grid index and tree buffers are committed in that order, and only when all
        /// groups succeed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey,List<long> aParents, Editor.Domain.EditorDB.MLists aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Grid index entries added during the loop are held until Commit, which runs after the
            // database commit.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                    return false;
                // Only the group's UUID, ID, plan UUID and plan ID are read, the four values each
                // new row inherits.
                SqlColumn[] _ParentSelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = Editor.Domain.EditorDB.JW_Group.UUID,TableName=Editor.Domain.EditorDB.JW_Group.TableName},
                    new SqlColumn(){ColumnName = Editor.Domain.EditorDB.JW_Group.ID,TableName=Editor.Domain.EditorDB.JW_Group.TableName},
                    new SqlColumn(){ColumnName = Editor.Domain.EditorDB.JW_Group.PlanUUID,TableName = Editor.Domain.EditorDB.JW_Group.TableName },
                    new SqlColumn(){ColumnName=Editor.Domain.EditorDB.JW_Group.PlanID,TableName=Editor.Domain.EditorDB.JW_Group.TableName}

                };
                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;
                // Shared failure flag: set by a failed insert or a logged exception, it makes
                // later groups skip and the batch roll back.
                bool _TaskResult = true;

                #region 拆分任务

                // Each chunk of parent UUIDs is handled in parallel. A UUID in aParents that
                // matches no group row produces no new list.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();
                    try
                    {
                        // Skips the chunk when the task is cancelled or another chunk has already
                        // failed.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.Conn;
                        DbConnection _TempWriteConn = _DBHelper.Conn;

                        //数据写入父类和父类历史改动
                        {
                            // Reads through the group data access rather than the lists one,
                            // because the parents are group rows.
                            SqlWhere[] _Wheres = new SqlWhere[] { DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, _UuidList) };
                            List<MGroup> _ModelList = ExtendAdRows.GetList<MGroup>(DalFactory.EditorDB.Group, _TempReadConn, _Wheres.ToList(), _ParentSelectColumns);

                            foreach (MGroup _Model in _ModelList)
                            {
                                // Each new record is a copy of aData with a fresh id from GuidFactory
                                // and its group's UUID, online id and plan, tagged new.
                                MLists _ListsData = ExtendAdRows.CopyOf(aData);
                                _ListsData.UUID = GuidFactory.GetGuid(aKey); _ListsData.GroupUUID = _Model.UUID; _ListsData.GroupID = _Model.ID; _ListsData.PlanUUID = _Model.PlanUUID; _ListsData.PlanID = _Model.PlanID;
                                _ListsData.Tag = ETagType.Add; _ListsData.TagBak = ETagType.Add; _ListsData.LastUpdateTime = DateTime.Now;
                                // An Insert result below zero fails the batch and stops this chunk
                                // at once. Rows inserted so far are undone by the rollback after
                                // the loop.
                                if (Insert(_TempWriteConn, new List<MLists> { _ListsData }) < 0) { _TaskResult = false; return; }
                                // Registered only after its insert succeeded, keyed by group and
                                // new row UUID, so the index gains no entry for a failed insert.
                                _GridAgent.Add(EDataType.Lists, _Model.UUID, _ListsData.UUID);
                                // Marks the parent group as having changed lists, for the tree
                                // status commit.
                                _TreeStatus.Add(EDataType.Lists, _Model.UUID);

                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in reading groups or inserting are logged and fail the batch.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                });

                #endregion

                // A cancel or any failed chunk rolls back every inserted row; the grid and tree
                // buffers are then not committed.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Commit order is database, then grid index, then tree status. If the database
                // commit throws, neither buffer is committed.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back and logs any exception outside the chunks, including one from a
                // commit.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }

        #endregion
        #region 还原模块
        /// <summary>
        /// Undoes edits on the selected list rows. Rows still tagged Add are removed outright along
        /// with their grid index entry, and other rows go through the command built by
        /// RestoreCommand. The touched groups are gathered for RepeatValid before the transaction
        /// is committed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                    return false;
                // Only UUID, GroupUUID and Tag are read; ReaderToModel fills just these, and they
                // are all the loop uses.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_Lists.UUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.GroupUUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Tag,TableName=JW_Lists.TableName}
                };
                // Used as a concurrent set of touched group UUIDs, with key and value both the
                // group UUID. Each group is therefore listed once, however many of its rows were
                // selected.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 拆分任务

                // Runs the chunks in parallel on the helper's connection, with the shared failure
                // flag and group set.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();
                    try
                    {
                        // Skips the chunk once the task is cancelled or another chunk has failed.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.Conn;
                        DbConnection _TempWriteConn = _DBHelper.Conn;

                        {

                            //数据删除,先删除或者修改非继承的数据，防止在父类删除之前结束循环，导致父类删除，但是数据不删除，产生脏数据
                            {
                                #region 参数
                                SqlColumn[] _ListsCols = _SelectColumns;
                                List<SqlWhere> _ListsWheres = new List<SqlWhere>();
                                // Limits the read to this chunk's UUIDs.
                                SqlWhere _ListsWhere = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, _UuidList);
                                _ListsWheres.Add(_ListsWhere);
                                DbCommand _ListsCommand = listDataAccess.GetSelectCommand(_TempReadConn, _ListsWheres, null, null, _ListsCols);

                                // Two write commands are prepared per chunk and reused for every
                                // row: one from RestoreCommand, and one plain delete keyed by
                                // UUID.
                                DbCommand _DeleteListsCommand = RestoreCommand(_TempWriteConn);
                                DbCommand _ListsDeleteCommand = ExtendAdRows.DeleteCommand(listDataAccess, _TempWriteConn);
                                #endregion
                                using (DbDataReader _Reader = listDataAccess.ExecuteReader(_ListsCommand))
                                {
                                    // A null reader is treated as no rows.
                                    if (_Reader != null)
                                    {
                                        while (_Reader.Read())
                                        {
                                            // Returning inside the using block still disposes the
                                            // reader. The rollback comes from the cancel check
                                            // after the loop.
                                            if (aComm.IsCancel)
                                                return;
                                            MLists _Model = new MLists();
                                            ReaderToModel(_Reader, _Model, _ListsCols);

                                            // A row tagged Add is removed together with its grid
                                            // entry; any other tag goes to the restore command.
                                            if (_Model.Tag == ETagType.Add)
                                            {
                                                _GridAgent.Delete(EDataType.Lists, _Model.UUID);
                                                listDataAccess.SetParameter(_ListsDeleteCommand, JW_Lists.UUID, _Model.UUID);
                                                listDataAccess.ExecuteNonQuery(_ListsDeleteCommand);
                                            }
                                            else
                                            {
                                                listDataAccess.SetParameter(_DeleteListsCommand, JW_Lists.UUID, _Model.UUID);
                                                listDataAccess.ExecuteNonQuery(_DeleteListsCommand);
                                            }

                                            // Recorded for every row read, whichever branch ran,
                                            // so RepeatValid sees each affected group.
                                            _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                            _TreeStatus.Add(EDataType.Lists, _Model.GroupUUID);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in reading or writing are logged and fail the batch.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                });

                #endregion

                // RepeatValid runs on the touched groups inside the still-open transaction, before
                // the cancel and failure check. Setting IgnoreRepeatCheck to any value other than
                // 0 skips it. If it throws, the outer catch rolls back.
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // A cancel or any failed chunk discards all restores and deletes.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The grid index and tree status are committed only after the database commit
                // returns.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                // Any exception outside the chunks, including one from RepeatValid or Commit,
                // rolls back and returns false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }
        /// <summary>
        /// 父类回退
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            // Applies the restore rules to every list under group aUUID on the caller's
            // connection. Add-tagged rows are deleted and dropped from aGridAgent, and other rows
            // go through RestoreCommand. It opens, commits and rolls back nothing: aGridAgent and
            // aTreeStatus are filled for the caller to commit, and false means a cancel or a
            // logged error.
            try
            {
                if (aComm.IsCancel)
                    return false;

                SqlColumn[] _SelectColumns = 
                {
                    new SqlColumn(){ColumnName = JW_Lists.UUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.GroupUUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Tag,TableName=JW_Lists.TableName}
                };
                // The query matches only GroupUUID equal to aUUID, so this set holds at most that
                // one key.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                #region 数据删除,先删除或者修改非继承的数据，防止在父类删除之前结束循环，导致父类删除，但是数据不删除，产生脏数据
                {
                    #region 参数
                    SqlColumn[] _ListsCols = _SelectColumns;
                    List<SqlWhere> _ListsWheres = new List<SqlWhere>();
                    // Selects by parent group rather than by row UUIDs, so every list row of the
                    // group is handled.
                    SqlWhere _ListsWhere = listDataAccess.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.GroupUUID, aUUID);
                    _ListsWheres.Add(_ListsWhere);
                    DbCommand _ListsCommand = listDataAccess.GetSelectCommand(aConn, _ListsWheres, null, null, _ListsCols);

                    // Both write commands run on aConn and are reused for each row read.
                    DbCommand _RestoreListsCommand = RestoreCommand(aConn);
                    DbCommand _DeleteListsCommand = ExtendAdRows.DeleteCommand(listDataAccess, aConn);
                    #endregion
                    using (DbDataReader _Reader = listDataAccess.ExecuteReader(_ListsCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Cancel returns false without undoing rows already changed;
                                // undoing them is left to the caller's transaction.
                                if (aComm.IsCancel)
                                    return false;
                                MLists _Data = new MLists();
                                ReaderToModel(_Reader, _Data, _ListsCols);
                                MLists _Model = _Data;

                                // Add-tagged rows are deleted outright along with their grid
                                // entry, and every other row is restored.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    aGridAgent.Delete(EDataType.Lists, _Model.UUID);
                                    listDataAccess.SetParameter(_DeleteListsCommand, JW_Lists.UUID, _Model.UUID);
                                    listDataAccess.ExecuteNonQuery(_DeleteListsCommand);
                                }
                                else
                                {
                                    listDataAccess.SetParameter(_RestoreListsCommand, JW_Lists.UUID, _Model.UUID);
                                    listDataAccess.ExecuteNonQuery(_RestoreListsCommand);
                                }
                                // Marks the group for RepeatValid and the caller's tree status
                                // commit.
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                aTreeStatus.Add(EDataType.Lists, _Model.GroupUUID);
                            }
                        }
                    }
                }
                #endregion
                // Skipped when IgnoreRepeatCheck is not 0 or no rows were found. An exception here
                // is caught below and returns false.
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                // True also when the group had no list rows.
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false, and the caller decides whether to roll
                // back.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        #endregion
        #region 彻底删除
        /// <summary>
        /// Removes the selected list rows. Rows tagged Add are deleted outright with their grid
        /// entries, and all others are kept but re-tagged Delete with a new LastUpdateTime. The
        /// touched groups go through RepeatValid, then the database, grid index and tree status
        /// commit in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                    return false;
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_Lists.UUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.GroupUUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Tag,TableName=JW_Lists.TableName}
                };
                // The update for rows that are kept writes only Tag and LastUpdateTime; its values
                // come from the model just before execution.
                string[] _UpdateColumns = new string[] { JW_Lists.Tag, JW_Lists.LastUpdateTime };
                // Concurrent set of touched group UUIDs, each stored once with itself as the
                // value.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 拆分任务
                // Runs the chunks in parallel on the helper's connection, sharing the failure flag
                // and the group set.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();
                    try
                    {
                        // Skips the chunk once the task is cancelled or another chunk has failed.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.Conn;
                        DbConnection _TempWriteConn = _DBHelper.Conn;

                        {

                            //数据删除,先删除或者修改非继承的数据，防止在父类删除之前结束循环，导致父类删除，但是数据不删除，产生脏数据
                            {
                                #region 参数
                                SqlColumn[] _ListsCols = _SelectColumns;
                                List<SqlWhere> _ListsWheres = new List<SqlWhere>();
                                // Reads only this chunk's UUIDs, with the three columns in
                                // _SelectColumns.
                                SqlWhere _ListsWhere = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, _UuidList);
                                _ListsWheres.Add(_ListsWhere);
                                DbCommand _ListsCommand = listDataAccess.GetSelectCommand(_TempReadConn, _ListsWheres, null, null, _ListsCols);

                                // The update and delete commands are built once per chunk and
                                // rebound for every row.
                                DbCommand _ListsUpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, _TempWriteConn, _UpdateColumns);
                                DbCommand _ListsDeleteCommand = ExtendAdRows.DeleteCommand(listDataAccess, _TempWriteConn);
                                #endregion
                                using (DbDataReader _Reader = listDataAccess.ExecuteReader(_ListsCommand))
                                {
                                    if (_Reader != null)
                                    {
                                        while (_Reader.Read())
                                        {
                                            // Returning ends this chunk; the cancel check after
                                            // the loop rolls the batch back.
                                            if (aComm.IsCancel)
                                                return;
                                            MLists _Model = new MLists();
                                            ReaderToModel(_Reader, _Model, _ListsCols);

                                            // A row tagged Add is deleted physically, and every
                                            // other row gets the Delete tag instead.
                                            if (_Model.Tag == ETagType.Add)
                                            {
                                                _GridAgent.Delete(EDataType.Lists, _Model.UUID);
                                                listDataAccess.SetParameter(_ListsDeleteCommand, JW_Lists.UUID, _Model.UUID);
                                                listDataAccess.ExecuteNonQuery(_ListsDeleteCommand);
                                            }
                                            else
                                            {
                                                // Tag and time are set on the model so that the
                                                // SetParameter overload below can copy them into the
                                                // columns in _UpdateColumns.
                                                _Model.Tag = ETagType.Delete;
                                                // Taken per row, so rows of one batch can differ in
                                                // LastUpdateTime, unlike the edit methods.
                                                _Model.LastUpdateTime = DateTime.Now;
                                                listDataAccess.SetParameter(_ListsUpdateCommand, JW_Lists.UUID, _Model.UUID);
                                                listDataAccess.SetParameter(_ListsUpdateCommand, _Model, _UpdateColumns);
                                                listDataAccess.ExecuteNonQuery(_ListsUpdateCommand);
                                            }

                                            // Recorded whichever branch ran, so every affected
                                            // group is checked and marked.
                                            _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                            _TreeStatus.Add(EDataType.Lists, _Model.GroupUUID);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in reading or writing are logged and fail the batch.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                });

                #endregion

                // Runs inside the open transaction, before the cancel and failure check. A nonzero
                // IgnoreRepeatCheck skips it, and an exception rolls back through the outer catch.
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // A cancel or any failed chunk undoes every delete and re-tag.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Commit order is database, grid index, then tree status, so the buffers are not
                // committed if the database commit throws.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                // Any exception outside the chunks, including one from RepeatValid or Commit,
                // rolls back and returns false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }
        /// <summary>
        /// 父类删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RecycleOrDeleteRows(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            // Applies the delete rules to every list under group aUUID on the caller's connection.
            // Add-tagged rows are deleted and removed from aGridAgent, and other rows are
            // re-tagged Delete with the current time. No transaction or buffer commit happens
            // here; false means a cancel or a logged error, and any rollback is left to the
            // caller.
            try
            {
                if (aComm.IsCancel)
                    return false;

                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_Lists.UUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.GroupUUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Tag,TableName=JW_Lists.TableName}
                };
                // Only Tag and LastUpdateTime are written for rows that are kept.
                string[] _UpdateColumns = new string[] { JW_Lists.Tag, JW_Lists.LastUpdateTime };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                #region 数据删除,先删除或者修改非继承的数据，防止在父类删除之前结束循环，导致父类删除，但是数据不删除，产生脏数据
                {
                    #region 参数
                    SqlColumn[] _ListsCols = _SelectColumns;
                    List<SqlWhere> _ListsWheres = new List<SqlWhere>();
                    // Selects every list row whose GroupUUID equals aUUID, so the set below holds
                    // at most that one key.
                    SqlWhere _ListsWhere = listDataAccess.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.GroupUUID, aUUID);
                    _ListsWheres.Add(_ListsWhere);
                    DbCommand _ListsCommand = listDataAccess.GetSelectCommand(aConn, _ListsWheres, null, null, _ListsCols);

                    DbCommand _ListsUpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, aConn, _UpdateColumns);
                    DbCommand _ListsDeleteCommand = ExtendAdRows.DeleteCommand(listDataAccess, aConn);
                    #endregion
                    using (DbDataReader _Reader = listDataAccess.ExecuteReader(_ListsCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Cancel returns false, leaving the rows already changed for the
                                // caller's transaction to keep or undo.
                                if (aComm.IsCancel)
                                    return false;
                                MLists _Data = new MLists();
                                ReaderToModel(_Reader, _Data, _ListsCols);
                                MLists _Model = _Data;

                                // Add-tagged rows are removed physically along with their grid
                                // entry.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    aGridAgent.Delete(EDataType.Lists, _Model.UUID);
                                    listDataAccess.SetParameter(_ListsDeleteCommand, JW_Lists.UUID, _Model.UUID);
                                    listDataAccess.ExecuteNonQuery(_ListsDeleteCommand);
                                }
                                else
                                {
                                    // Values are set on the model so that the SetParameter
                                    // overload copies them for the columns in _UpdateColumns.
                                    _Model.Tag = ETagType.Delete;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    listDataAccess.SetParameter(_ListsUpdateCommand, JW_Lists.UUID, _Model.UUID);
                                    listDataAccess.SetParameter(_ListsUpdateCommand, _Model, _UpdateColumns);
                                    listDataAccess.ExecuteNonQuery(_ListsUpdateCommand);
                                }
                                // Marks the group for RepeatValid and for the caller's tree status
                                // commit.
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                aTreeStatus.Add(EDataType.Lists, _Model.GroupUUID);
                            }
                        }
                    }
                }
                #endregion
                // Skipped when IgnoreRepeatCheck is not 0 or the group had no list rows. An
                // exception here is caught below and returns false.
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                // True also when the group had no list rows to delete.
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and returned as false so that the caller can roll back its own
                // transaction.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #endregion
    }
}
