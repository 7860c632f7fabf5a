/*
 * Runs batch jobs on the pages table (JW_Windows) of the editor database. One job copies or moves
 * pages into a group; three bulk edits rewrite the URL, image or text columns on every page. Each
 * method works through ids in chunks of EditorConfig.TaskCount, reads one chunk with an OR
 * "contains" query on UUID, writes row by row through prepared copy, update or delete commands,
 * and reports progress to the TaskCommand after each record. A shared _TaskResult flag and
 * aComm.IsCancel are checked before each chunk and each row, and an exception in a chunk is logged
 * and clears the flag, so later chunks exit at once. Edited rows get their validation errors
 * merged into their LocalStatus JSON, a Default tag turned into Update, and their group flagged in
 * the tree status.
 */
using CsvHelper.Configuration;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 页面
    /// </summary>
    public partial class BWindows
    {
        /// <summary>
        /// Copies or moves the pages in aParentIDs into the group aParentID, working in batches and
        /// reporting progress per record. Returns false once any batch has thrown; work only runs
        /// for the editor database, and any other key returns true without touching anything.
        /// </summary>
        public bool AddOrMoveAtPlan(TaskCommand aComm, DBKey aKey, List<long> aParentIDs, long aParentID, DBHelper _DBHelper, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus, bool aMove)
        {
            // Starts true and is cleared only by a caught exception in a batch. Cancelling leaves
            // it true, so a cancelled run still returns true.
            bool _TaskResult = true;
            // These columns are read for each moved row: UUID to find the source, GroupUUID to
            // flag the old group in the tree status, and Tag to choose between deleting the source
            // and marking it.
            var _SelectColumns = new SqlColumn[]
            {
                new SqlColumn { ColumnName = JW_Windows.UUID, TableName = JW_Windows.TableName },
                new SqlColumn { ColumnName = JW_Windows.GroupUUID, TableName = JW_Windows.TableName },
                new SqlColumn { ColumnName = JW_Windows.GroupID, TableName = JW_Windows.TableName },
                new SqlColumn { ColumnName = JW_Windows.Tag, TableName = JW_Windows.TableName },
            };
            // The update on a moved source row writes only these two columns, and both are set on
            // the model just before the write.
            var _UpdateColumns = new string[]
            {
                JW_Windows.Tag,
                JW_Windows.LastUpdateTime,
            };

            var _ParentDic = new ConcurrentDictionary<long, long>();
            // _TaskResult is always true at this point, so the real gate is the database type. For
            // any other type nothing below runs and the method returns true.
            if (_TaskResult && aKey.GetDBType() == EDBType.EditorDB)
            {
                // These two checks throw before any batch starts and sit outside the per-batch
                // try, so they reach the caller as exceptions rather than as a false result. A
                // target id of 0 is refused.
                if (aParentID == 0) throw new Exception("不能复制到根目录!");
                // The target group is looked up once, and its PlanUUID, PlanID, UUID and ID feed
                // every copy command in both branches.
                var _ParentGroup = BGroup.GetByIndex(aKey, aParentID);
                if (_ParentGroup == null) throw new Exception("目录不存在!");

                //分批执行任务，解决内存承载问题
                int _TaskTotalCount = aParentIDs.Count;
                // Progress counts up to the number of ids given. In the move branch only ids found
                // in the table are counted, so with 10 ids of which 2 are missing, the last report
                // is 8 of 10.
                int _TaskCurrentCount = 0;
                aComm.ReportValue(0, _TaskTotalCount);
                // Moving copies each source row into the target group and then deletes or marks
                // the source. The else branch only copies.
                if (aMove)
                {//移动
                    // Each batch holds EditorConfig.TaskCount ids. One
                    // query fetches the whole batch through an OR "contains" condition on UUID, so
                    // the rows are never all in memory at once.
                    TaskSplitHelper<long>.SplitCollectionsByPer(aParentIDs, EditorConfig.TaskCount).ForEach((taskUuid) => {

                        // Any exception in this batch is logged below and clears _TaskResult. Rows
                        // of the batch that were already written stay written, because this method
                        // opens no transaction.
                        try
                        {
                            // A return here leaves only this batch's lambda. ForEach still calls
                            // it for the remaining batches, and each of them then returns at this
                            // same check.
                            if (!_TaskResult) return;
                            if (aComm.IsCancel) return;

                            List<SqlWhere> _Wheres = new List<SqlWhere>();
                            // One condition matches every UUID of the batch. An id that is not in
                            // the table yields no row, and so gets no copy, no update and no
                            // progress step.
                            var _Where = windowsDal.GetWhereContain(ESqlConnectionSign.OR, JW_Windows.UUID, taskUuid);
                            _Wheres.Add(_Where);

                            DbCommand _SelectCommand = windowsDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                            // The update and delete commands are built once per batch and reused
                            // for each row. Only the UUID parameter, plus the column values for
                            // the update, is set again before each run.
                            DbCommand _UpdateCommand = windowsDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            DbCommand _DeleteCommand = windowsDal.GetDeleteCommand(_DBHelper.Conn, 0);

                            using (DbDataReader dr = windowsDal.ExecuteReader(_SelectCommand))
                            {
                                // A null reader is treated as an empty batch.
                                if (dr != null) while (dr.Read())
                                    {

                                        // Rechecked per row so that a cancel, or a failure in
                                        // another batch, stops the work inside a batch and not
                                        // only between batches.
                                        if (!_TaskResult) return;
                                        if (aComm.IsCancel) return;

                                        MWindows _Model = new MWindows();
                                        ReaderToModel(dr, _Model, _SelectColumns);

                                        #region 添加记录

                                        long _UUID = _Model.UUID;

                                        // The copy gets a fresh id from GuidFactory for this
                                        // database key. GetCopyCommand duplicates the source row
                                        // with the target group's plan ids, group ids and the new
                                        // id.
                                        long _NewUUID = GuidFactory.GetGuid(aKey);
                                        DbCommand cmd = windowsDal.GetCopyCommand(_DBHelper.Conn, _UUID, CopyValues(_ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, _NewUUID));
                                        windowsDal.ExecuteNonQuery(cmd);

                                        //通知MainGrid更新
                                        _GridAgent.Add(EDataType.Windows, _ParentGroup.UUID, _NewUUID);

                                        //父节点设置编辑状态
                                        _TreeStatus.Add(EDataType.Windows, _ParentGroup.UUID);
                                        _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                        #endregion



                                        #region 源记录设置标签变更、移动目录

                                        // A source tagged Add is deleted outright and removed from
                                        // the grid. Any other tag keeps the row in the table but
                                        // overwrites its tag with Delete.
                                        if (_Model.Tag == ETagType.Add)
                                        {//仅包含独有记录，全部删除
                                         //通知删除
                                            _GridAgent.Delete(EDataType.Windows, _Model.UUID);
                                            // The delete command's UUID parameter is set again for
                                            // each row before it runs.
                                            windowsDal.SetParameter(_DeleteCommand, JW_Windows.UUID, _Model.UUID);
                                            windowsDal.ExecuteNonQuery(_DeleteCommand);

                                        }
                                        else
                                        {//包含互用记录，全部修改
                                            // Unlike the edit methods, each moved row is stamped
                                            // with its own DateTime.Now rather than one time
                                            // shared by the run.
                                            _Model.Tag = ETagType.Delete;
                                            _Model.LastUpdateTime = DateTime.Now;
                                            windowsDal.SetParameter(_UpdateCommand, JW_Windows.UUID, _Model.UUID);
                                            windowsDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);
                                            windowsDal.ExecuteNonQuery(_UpdateCommand);
                                        }

                                        //原父节点设置编辑状态
                                        _TreeStatus.Add(EDataType.Windows, _Model.GroupUUID);
                                        _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                        // The counter is captured by every batch lambda and
                                        // advanced through CountIncrement by reference. Each
                                        // report sends the running count and the fixed total.
                                        Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                        #endregion

                                    }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged, not rethrown. Clearing the flag makes the
                            // method return false and stops later rows and batches.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                }
                else
                {//副本，源记录不修改
                    // Copy mode never reads the source rows. Each id in the batch goes straight
                    // into a copy command, and the originals keep their tag and group.
                    TaskSplitHelper<long>.SplitCollectionsByPer(aParentIDs, EditorConfig.TaskCount).ForEach((taskUuid) => {

                        try
                        {
                            // Each id is counted toward progress after its copy command runs,
                            // whatever that command affected. An id listed twice is copied twice,
                            // each time under its own new id.
                            foreach (long _UUID in taskUuid)
                            {
                                if (!_TaskResult) return;
                                if (aComm.IsCancel) return;

                                long _NewUUID = GuidFactory.GetGuid(aKey);
                                DbCommand cmd = windowsDal.GetCopyCommand(_DBHelper.Conn, _UUID, CopyValues(_ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, _NewUUID));
                                windowsDal.ExecuteNonQuery(cmd);

                                //通知MainGrid更新
                                _GridAgent.Add(EDataType.Windows, _ParentGroup.UUID, _NewUUID);

                                //父节点设置编辑状态
                                _TreeStatus.Add(EDataType.Windows, _ParentGroup.UUID);
                                _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                }


            }
            // True when no batch threw, including when the run was cancelled or the key is not the
            // editor database.
            return _TaskResult;
        }

        #region 高级编辑

        /// <summary>
        /// Applies URLEditFun to every page in the table. For each page the function reports as
        /// changed, the row is revalidated, its URL entries in LocalStatus are rewritten, a Default
        /// tag becomes Update, and Tag, LastUpdateTime, Url1 to Url4 and LocalStatus are saved. It
        /// returns false once any batch has thrown.
        /// </summary>
        public bool AdvEditURLEdit(TaskCommand aComm, DBKey aKey, URLEditModel aData, DBHelper _DBHelper, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            bool _TaskResult = true;
            // Only these columns are written back, so nothing else URLEditFun changes on the model
            // is saved.
            var _UpdateColumns = new List<string>() {
                 JW_Windows.Tag,
                 JW_Windows.LastUpdateTime,

                 JW_Windows.Url1, JW_Windows.Url2, JW_Windows.Url3, JW_Windows.Url4,

                 JW_Windows.LocalStatus,
             };


            // Taken once before the batches, so every row this run updates carries the same
            // LastUpdateTime.
            var _UpdateTime = DateTime.Now;//统一时间

            // Other database types skip everything, and the method returns true.
            if (_TaskResult && aKey.GetDBType() == EDBType.EditorDB)
            {
                //分批执行任务，解决内存承载问题
                int _TaskTotalCount = Convert.ToInt32(windowsDal.ExecuteScalar(windowsDal.GetCustomCommand(_DBHelper.Conn, "SELECT COUNT(*) FROM \"" + JW_Windows.TableName + "\"", null)));
                // The total comes from a separate COUNT(*) over the whole table. Every row read
                // below adds one, changed or not, so without a cancel the count reaches the total
                // when the table did not change in between.
                int _TaskCurrentCount = 0;
                aComm.ReportValue(0, _TaskTotalCount);

                //取全部记录UUID
                List<long> _UUIDS = new List<long>();
                // Only the UUID column is read in this first pass, so the id list for the whole
                // table is held in memory while full rows are loaded one batch at a time.
                SqlColumn[] _UUIDColumns = new SqlColumn[] { new SqlColumn { ColumnName = JW_Windows.UUID, TableName = JW_Windows.TableName } };
                DbCommand _UUIDCommand = windowsDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere>(), null, null, _UUIDColumns);
                using (DbDataReader dr = windowsDal.ExecuteReader(_UUIDCommand))
                {
                    if (dr != null) while (dr.Read())
                        {
                            MWindows _Model = new MWindows();
                            ReaderToModel(dr, _Model, _UUIDColumns);
                            _UUIDS.Add(_Model.UUID);
                        }
                }

                // The batches are cut from the id list, and each one is re-read through an OR
                // "contains" query on UUID.
                TaskSplitHelper<long>.SplitCollectionsByPer(_UUIDS, EditorConfig.TaskCount).ForEach((taskUuid) => {

                    try
                    {
                        // Returns from this batch only. Later batches hit the same check and
                        // return as well.
                        if (!_TaskResult) return;
                        if (aComm.IsCancel) return;

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        var _Where = windowsDal.GetWhereContain(ESqlConnectionSign.OR, JW_Windows.UUID, taskUuid);
                        _Wheres.Add(_Where);

                        DbCommand _SelectCommand = windowsDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, null);
                        DbCommand _UpdateCommand = windowsDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                        // Built once per batch and rerun for each edited row with that row's UUID.
                        DbCommand _DefaultTagCommand = windowsDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                        using (DbDataReader dr = windowsDal.ExecuteReader(_SelectCommand))
                        {
                            // A null reader counts as an empty batch.
                            if (dr != null) while (dr.Read())
                                {

                                    if (!_TaskResult) return;
                                    if (aComm.IsCancel) return;

                                    MWindows _Model = new MWindows();
                                    BWindows.ReaderToModel(dr, _Model, null);

                                    // The row is validated and written only when URLEditFun
                                    // returns true. Otherwise it only advances progress.
                                    if (BWindows.URLEditFun(_Model, aData))
                                    {
                                        // ToValid checks the edited model, and each result it
                                        // returns becomes a LocalStatus entry carrying its column
                                        // name and error code.
                                        List<ValidResult> _Valids = ToValid(aKey, _Model);

                                        //本地状态更新："某列"出现错误(1)，"某列"没有错误(2)，需要覆盖
                                        List<LocalStatusModel> _NewLocalStatus = null;
                                        if (_Valids != null && _Valids.Count > 0)
                                        {
                                            _NewLocalStatus = new List<LocalStatusModel>();
                                            foreach (var item in _Valids)
                                            {
                                                LocalStatusModel _Status = new LocalStatusModel();
                                                _Status.ColumnName = item.ColumnName;
                                                _Status.ErrorCode = item.ErrorCode;
                                                _NewLocalStatus.Add(_Status);
                                            }
                                        }

                                        // LocalStatus holds a JSON list of per-column error
                                        // entries. For example, if entries for Url3 and Title2 are
                                        // stored and validation now reports Url1, the Url3 entry
                                        // is dropped as one of the four URL columns, Title2 stays
                                        // and Url1 is added. With no new errors, all URL entries
                                        // are dropped and the rest are kept.
                                        List<LocalStatusModel> _ExistLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                        if (_NewLocalStatus != null && _NewLocalStatus.Count > 0)
                                        {//当前验证结果
                                            if (_ExistLocalStatus == null)
                                                _ExistLocalStatus = new List<LocalStatusModel>();
                                            else//将该_列覆盖
                                                _ExistLocalStatus.RemoveAll(_item => new[] { JW_Windows.Url1, JW_Windows.Url2, JW_Windows.Url3, JW_Windows.Url4 }.Contains(_item.ColumnName));

                                            _ExistLocalStatus.AddRange(_NewLocalStatus);
                                        }
                                        else if (_ExistLocalStatus != null)
                                        {//当前验证通过
                                            _ExistLocalStatus.RemoveAll(ssOne => new[] { JW_Windows.Url1, JW_Windows.Url2, JW_Windows.Url3, JW_Windows.Url4 }.Contains(ssOne.ColumnName));
                                        }

                                        // An empty result is stored as an empty string, not as an
                                        // empty JSON list.
                                        if (_ExistLocalStatus == null || _ExistLocalStatus.Count == 0)
                                            _Model.LocalStatus = "";
                                        else
                                            _Model.LocalStatus = JsonHelper.SerializeObject(_ExistLocalStatus);

                                        // Only Default becomes Update. Add, Update and Delete tags
                                        // are kept as they are.
                                        if (_Model.Tag == ETagType.Default) _Model.Tag = ETagType.Update;
                                        _Model.LastUpdateTime = _UpdateTime;

                                        // The UUID parameter selects the row, and the second call
                                        // loads the listed column values from the model into the
                                        // same command.
                                        windowsDal.SetParameter(_UpdateCommand, JW_Windows.UUID, _Model.UUID);
                                        windowsDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns.ToArray());
                                        windowsDal.ExecuteNonQuery(_UpdateCommand);

                                        // After the update, and only while IgnoreTagCheck is 0,
                                        // the command from GetDefaultTagCommand runs for the same
                                        // UUID.
                                        if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                        {//目录结构变化
                                            windowsDal.SetParameter(_DefaultTagCommand, JW_Windows.UUID, _Model.UUID);
                                            windowsDal.ExecuteNonQuery(_DefaultTagCommand);
                                        }
                                        //TreeView状态
                                        _TreeStatus.Add(EDataType.Windows, _Model.GroupUUID);

                                        // SuccessCount goes through CountIncrement by reference
                                        // and counts only the rows URLEditFun changed and this
                                        // method saved.
                                        Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                        Pro.Common.MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                    }
                                    else
                                    {
                                        // Rows that URLEditFun leaves unchanged still count toward
                                        // progress, so the count covers the whole table.
                                        Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    }
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged and not rethrown. The cleared flag ends the remaining rows and
                        // batches and makes the method return false.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                });
            }
            return _TaskResult;
        }
        /// <summary>
        /// Same flow as AdvEditURLEdit, except that ImageEditFun decides which rows change. Image1
        /// to Image4 are the edited columns, both in the update list and in the LocalStatus entries
        /// that are replaced or cleared.
        /// </summary>
        public bool AdvEditImageEdit(TaskCommand aComm, DBKey aKey, ImageEditModel aData, DBHelper _DBHelper, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            bool _TaskResult = true;
            var _UpdateColumns = new List<string>() {
                 JW_Windows.Tag,
                 JW_Windows.LastUpdateTime,

                 JW_Windows.Image1, JW_Windows.Image2, JW_Windows.Image3, JW_Windows.Image4,

                 JW_Windows.LocalStatus,
             };


            // One timestamp for the whole run, shared by every updated row.
            var _UpdateTime = DateTime.Now;//统一时间

            if (_TaskResult && aKey.GetDBType() == EDBType.EditorDB)
            {
                //分批执行任务，解决内存承载问题
                int _TaskTotalCount = Convert.ToInt32(windowsDal.ExecuteScalar(windowsDal.GetCustomCommand(_DBHelper.Conn, "SELECT COUNT(*) FROM \"" + JW_Windows.TableName + "\"", null)));
                // The total is the full table row count, since every row is read and counted.
                int _TaskCurrentCount = 0;
                aComm.ReportValue(0, _TaskTotalCount);

                //取全部记录UUID
                List<long> _UUIDS = new List<long>();
                // Reads only ids first, and full rows are loaded per batch below.
                SqlColumn[] _UUIDColumns = new SqlColumn[] { new SqlColumn { ColumnName = JW_Windows.UUID, TableName = JW_Windows.TableName } };
                DbCommand _UUIDCommand = windowsDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere>(), null, null, _UUIDColumns);
                using (DbDataReader dr = windowsDal.ExecuteReader(_UUIDCommand))
                {
                    if (dr != null) while (dr.Read())
                        {
                            MWindows _Model = new MWindows();
                            ReaderToModel(dr, _Model, _UUIDColumns);
                            _UUIDS.Add(_Model.UUID);
                        }
                }

                TaskSplitHelper<long>.SplitCollectionsByPer(_UUIDS, EditorConfig.TaskCount).ForEach((taskUuid) => {

                    try
                    {
                        // Stops this batch on failure or cancel, and a cancelled run still returns
                        // true.
                        if (!_TaskResult) return;
                        if (aComm.IsCancel) return;

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        var _Where = windowsDal.GetWhereContain(ESqlConnectionSign.OR, JW_Windows.UUID, taskUuid);
                        _Wheres.Add(_Where);

                        DbCommand _SelectCommand = windowsDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, null);
                        DbCommand _UpdateCommand = windowsDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                        DbCommand _DefaultTagCommand = windowsDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                        using (DbDataReader dr = windowsDal.ExecuteReader(_SelectCommand))
                        {
                            if (dr != null) while (dr.Read())
                                {

                                    if (!_TaskResult) return;
                                    if (aComm.IsCancel) return;

                                    MWindows _Model = new MWindows();
                                    BWindows.ReaderToModel(dr, _Model, null);

                                    // Rows that ImageEditFun reports as unchanged skip validation
                                    // and the write.
                                    if (BWindows.ImageEditFun(_Model, aData))
                                    {
                                        List<ValidResult> _Valids = ToValid(aKey, _Model);

                                        //本地状态更新："某列"出现错误(1)，"某列"没有错误(2)，需要覆盖
                                        List<LocalStatusModel> _NewLocalStatus = null;
                                        if (_Valids != null && _Valids.Count > 0)
                                        {
                                            _NewLocalStatus = new List<LocalStatusModel>();
                                            foreach (var item in _Valids)
                                            {
                                                LocalStatusModel _Status = new LocalStatusModel();
                                                _Status.ColumnName = item.ColumnName;
                                                _Status.ErrorCode = item.ErrorCode;
                                                _NewLocalStatus.Add(_Status);
                                            }
                                        }

                                        // With new errors, the stored entries for Image1 to Image4
                                        // are replaced by the new entries; with none, those
                                        // entries are only removed. For example, stored entries
                                        // for Image2 and Url1 with no new errors leave only Url1.
                                        List<LocalStatusModel> _ExistLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                        if (_NewLocalStatus != null && _NewLocalStatus.Count > 0)
                                        {//当前验证结果
                                            if (_ExistLocalStatus == null)
                                                _ExistLocalStatus = new List<LocalStatusModel>();
                                            else//将该_列覆盖
                                                _ExistLocalStatus.RemoveAll(_item => new[] { JW_Windows.Image1, JW_Windows.Image2, JW_Windows.Image3, JW_Windows.Image4 }.Contains(_item.ColumnName));

                                            _ExistLocalStatus.AddRange(_NewLocalStatus);
                                        }
                                        else if (_ExistLocalStatus != null)
                                        {//当前验证通过
                                            _ExistLocalStatus.RemoveAll(ssOne => new[] { JW_Windows.Image1, JW_Windows.Image2, JW_Windows.Image3, JW_Windows.Image4 }.Contains(ssOne.ColumnName));
                                        }

                                        // When no entries are left, an empty string is stored.
                                        if (_ExistLocalStatus == null || _ExistLocalStatus.Count == 0)
                                            _Model.LocalStatus = "";
                                        else
                                            _Model.LocalStatus = JsonHelper.SerializeObject(_ExistLocalStatus);

                                        // Default turns into Update, and any other tag stays.
                                        if (_Model.Tag == ETagType.Default) _Model.Tag = ETagType.Update;
                                        _Model.LastUpdateTime = _UpdateTime;

                                        windowsDal.SetParameter(_UpdateCommand, JW_Windows.UUID, _Model.UUID);
                                        windowsDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns.ToArray());
                                        windowsDal.ExecuteNonQuery(_UpdateCommand);

                                        // Skipped whenever IgnoreTagCheck is not 0.
                                        if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                        {//目录结构变化
                                            windowsDal.SetParameter(_DefaultTagCommand, JW_Windows.UUID, _Model.UUID);
                                            windowsDal.ExecuteNonQuery(_DefaultTagCommand);
                                        }
                                        //TreeView状态
                                        _TreeStatus.Add(EDataType.Windows, _Model.GroupUUID);

                                        Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                        // Counts only the rows that ImageEditFun changed and that
                                        // were saved.
                                        Pro.Common.MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                    }
                                    else
                                    {
                                        // Unchanged rows still advance progress.
                                        Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    }
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged and not rethrown. The method then returns false, and the
                        // remaining batches exit at their first check.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                });
            }
            return _TaskResult;
        }

        /// <summary>
        /// Runs ApplyWordReplace over every page with one shared tag-matching regex. For each
        /// changed page it saves the Url, Title, Description and Image columns together with
        /// LocalStatus, Tag and LastUpdateTime.
        /// </summary>
        public bool AdvEditWordReplaceEdit(TaskCommand aComm, DBKey aKey, WordReplaceEditModel aData, DBHelper _DBHelper, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            bool _TaskResult = true;

            // Every column here except LastUpdateTime is also in the select list below, so the
            // update writes back the loaded values of columns the replace left alone. A column
            // added here must be added there too.
            var _UpdateColumns = new List<string>()
            {
                #region
                JW_Windows.Tag,
                JW_Windows.LastUpdateTime,

                JW_Windows.Url1, JW_Windows.Url2, JW_Windows.Url3, JW_Windows.Url4,
                JW_Windows.Title1, JW_Windows.Title2, JW_Windows.Title3, JW_Windows.Title4,
                JW_Windows.Description1, JW_Windows.Description2, JW_Windows.Description3, JW_Windows.Description4,
                JW_Windows.Image1, JW_Windows.Image2, JW_Windows.Image3, JW_Windows.Image4,

                JW_Windows.LocalStatus,
                #endregion
            };

            // Built once and handed to every ApplyWordReplace call. It matches an opening or
            // self-closing tag with optional name=value attributes, for example <img src="a.png"/>
            // or <br>.
            Regex _Regex = new Regex(@"<\w+(\s+[^=]*?=[""']?[^""']*?[""']?)*?(\s*?)/?>");
            //这里指的是影响的记录数，而不是进度。
            int _TaskTotalCount = Convert.ToInt32(windowsDal.ExecuteScalar(windowsDal.GetCustomCommand(_DBHelper.Conn, "SELECT COUNT(*) FROM \"" + JW_Windows.TableName + "\"", null)));
            // Unlike the other two edits, the count query runs before the database type check, so
            // it also runs for keys that do no work.
            int _TaskCurrentCount = 0;
            var _UpdateTime = DateTime.Now;//统一时间
            var _ParentDic = new ConcurrentDictionary<long, long>();
            // Only the editor database is edited, and other keys return true after the count.
            if (_TaskResult && aKey.GetDBType() == EDBType.EditorDB)
            {
                aComm.ReportValue(0, _TaskTotalCount);
                //分批执行任务，解决内存承载问题

                //取全部记录UUID
                List<long> _UUIDS = new List<long>();
                // The first pass reads only UUIDs, so the whole table's id list stays small.
                SqlColumn[] _UUIDColumns = new SqlColumn[] { new SqlColumn { ColumnName = JW_Windows.UUID, TableName = JW_Windows.TableName } };
                DbCommand _UUIDCommand = windowsDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere>(), null, null, _UUIDColumns);
                using (DbDataReader dr = windowsDal.ExecuteReader(_UUIDCommand))
                {
                    if (dr != null) while (dr.Read())
                        {
                            MWindows _Model = new MWindows();
                            ReaderToModel(dr, _Model, _UUIDColumns);
                            _UUIDS.Add(_Model.UUID);
                        }
                }

                TaskSplitHelper<long>.SplitCollectionsByPer(_UUIDS, EditorConfig.TaskCount).ForEach((taskUuid) => {

                    try
                    {
                        // Returns from this batch only, and later batches return at the same
                        // check.
                        if (!_TaskResult) return;
                        if (aComm.IsCancel) return;
                        #region 1

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        {
                            var _Where = windowsDal.GetWhereContain(ESqlConnectionSign.OR, JW_Windows.UUID, taskUuid);
                            _Wheres.Add(_Where);
                        }
                        // An explicit list of columns to read. GroupUUID feeds the tree status,
                        // and LocalStatus and Tag are read because the merge and tag steps below
                        // start from their stored values.
                        List<SqlColumn> _SelectList = new List<SqlColumn>();
                        {
                            _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.UUID, TableName = JW_Windows.TableName });
                            _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.GroupUUID, TableName = JW_Windows.TableName });
                            _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Url1, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Url2, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Url3, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Url4, TableName = JW_Windows.TableName });
                            _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Title1, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Title2, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Title3, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Title4, TableName = JW_Windows.TableName });
                            _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Description1, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Description2, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Description3, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Description4, TableName = JW_Windows.TableName });
                            
                            
                            
                            
                            _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Image1, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Image2, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Image3, TableName = JW_Windows.TableName }); _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Image4, TableName = JW_Windows.TableName });
                            _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.LocalStatus, TableName = JW_Windows.TableName });
                            _SelectList.Add(new SqlColumn { ColumnName = JW_Windows.Tag, TableName = JW_Windows.TableName });
                        }
                        DbCommand _SelectCommand = windowsDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectList.ToArray());
                        DbCommand _UpdateCommand = windowsDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                        DbCommand _DefaultTagCommand = windowsDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                        using (DbDataReader dr = windowsDal.ExecuteReader(_SelectCommand))
                        {
                            if (dr != null) while (dr.Read())
                                {

                                    if (!_TaskResult) return;
                                    if (aComm.IsCancel) return;

                                    MWindows _Model = new MWindows();
                                    BWindows.ReaderToModel(dr, _Model);

                                    // Only rows that ApplyWordReplace reports as changed are
                                    // validated and written.
                                    if (BWindows.ApplyWordReplace(_Model, _Regex, aData))
                                    {
                                        List<ValidResult> _Valids = ToValid(aKey, _Model);

                                        //本地状态更新："某列"出现错误(1)，"某列"没有错误(2)，需要覆盖
                                        List<LocalStatusModel> _NewLocalStatus = null;
                                        if (_Valids != null && _Valids.Count > 0)
                                        {
                                            _NewLocalStatus = new List<LocalStatusModel>();
                                            foreach (var item in _Valids)
                                            {
                                                LocalStatusModel _Status = new LocalStatusModel();
                                                _Status.ColumnName = item.ColumnName;
                                                _Status.ErrorCode = item.ErrorCode;
                                                _NewLocalStatus.Add(_Status);
                                            }
                                        }

                                        // The merge is keyed by column name. With new errors, any
                                        // stored entry whose column also has a new error is
                                        // replaced. For example, with stored Title1 and Url2
                                        // entries and a new Title1 error, the old Title1 entry
                                        // goes, Url2 stays and the new Title1 entry is added. With
                                        // no new errors, the stored entries for the columns in
                                        // aData.Coloums are removed instead.
                                        List<LocalStatusModel> _ExistLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                        if (_NewLocalStatus != null && _NewLocalStatus.Count > 0)
                                        {//当前验证结果
                                            if (_ExistLocalStatus == null)
                                                _ExistLocalStatus = new List<LocalStatusModel>();
                                            else//将该_列覆盖
                                                _ExistLocalStatus.RemoveAll(_item => _NewLocalStatus.Any(ssitem => ssitem.ColumnName == _item.ColumnName));

                                            _ExistLocalStatus.AddRange(_NewLocalStatus);
                                        }
                                        else if (_ExistLocalStatus != null)
                                        {//当前验证通过
                                            _ExistLocalStatus.RemoveAll(ssOne => aData.Coloums.Contains(ssOne.ColumnName));
                                        }

                                        // An empty list is stored as an empty string.
                                        if (_ExistLocalStatus == null || _ExistLocalStatus.Count == 0)
                                            _Model.LocalStatus = "";
                                        else
                                            _Model.LocalStatus = JsonHelper.SerializeObject(_ExistLocalStatus);

                                        // Default becomes Update, and any other tag is kept.
                                        if (_Model.Tag == ETagType.Default) _Model.Tag = ETagType.Update;
                                        _Model.LastUpdateTime = _UpdateTime;

                                        // The prepared update is reused per row: UUID chooses the
                                        // row, then the listed column values come from the model.
                                        windowsDal.SetParameter(_UpdateCommand, JW_Windows.UUID, _Model.UUID);
                                        windowsDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns.ToArray());
                                        windowsDal.ExecuteNonQuery(_UpdateCommand);

                                        // Runs only while IgnoreTagCheck is 0.
                                        if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                        {//目录结构变化
                                            windowsDal.SetParameter(_DefaultTagCommand, JW_Windows.UUID, _Model.UUID);
                                            windowsDal.ExecuteNonQuery(_DefaultTagCommand);
                                        }
                                        //TreeView状态
                                        _TreeStatus.Add(EDataType.Windows, _Model.GroupUUID);
                                        _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                                        // Progress is measured against the table row count read at
                                        // the start.
                                        Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                                        // Counts only the rows ApplyWordReplace changed and this
                                        // method saved.
                                        Pro.Common.MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                    }
                                    else
                                    {
                                        // Unchanged rows still advance progress.
                                        Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    }
                                }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Logged and not rethrown. The method then returns false, and the
                        // remaining batches exit at their first check.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                });//Split
            }
            // False only after a caught exception. A cancel or a key that is not the editor
            // database gives true.
            return _TaskResult;
        }
        #endregion
    }
}
