/*
 * Runs batch edits on sublink records, working through the ID batches that AdvUploadHelper hands
 * out. BatchUpdateByWhere1 and BatchUpdateByProject read the rows of a plan and apply the common
 * word edit. They then merge the row's local validation status and either update the row in place
 * or insert it as a backup copy. BackupByGroup copies each row read from a group into its parent
 * group, then deletes or tags the source row. Each batch callback shares a failure flag, a
 * progress counter and a set of touched group UUIDs with its method, and after the task ends the
 * method runs the repeat check on those groups.
 */
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Editor.BLL.EditorDB
{
    public partial class BSublink
    {
        #region 引子批量编辑

        /// <summary>
        /// 单词主来源批量更新--方式1
        /// </summary>
        public static AdvEditResult BatchUpdateByWhere1(DBKey aKey, WordCommonEditModel aData, TaskCommand aComm)
        {
            // Variant 1 runs over the plan's records. It applies the edited columns in place, or
            // copies each record into the project store when NeedBackup is set. Rows that
            // ApplyCommonWordEdit leaves unchanged are skipped but still counted toward progress.
            AdvEditResult _EditResult = new AdvEditResult();
            // The DB helper is created once and its connection is used by every command built in
            // the batch callbacks and by RepeatValid afterwards.
            DBHelper _DBHelper = new DBHelper(aKey);
            // _GridAgent and _TreeStatus collect grid and tree-status changes for the whole run
            // and are committed only at the end, after the task has succeeded.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            // Shared failure flag: the catch block sets it to false, and each later batch and row
            // checks it and returns, so one exception stops the remaining work and makes the
            // method return an error.
            bool _TaskResult = true;
            bool _NeedRepeat = false;
            int _TaskCurrentCount = 0;
            // Progress total; rows skipped by ApplyCommonWordEdit also advance the counter, so
            // with a total of 250 the report reaches 250/250 even if only 40 rows changed.
            int _TaskTotalCount = AdvUploadHelper.GetTaskTotalCount(aKey, JW_Sublink.TableName, aData.PlanUUID, false);
            // SetUpdateColumns builds the column list for the in-place update and sets _NeedRepeat
            // through ref, which later decides whether UpdateRepeat and RepeatValid run.
            List<string> _UpdateColumns = SetUpdateColumns(aData, ref _NeedRepeat);
            // One timestamp is taken before the task and used for every row updated in place and
            // for UpdatePlanStatus, so all rows of one run share the same LastUpdateTime.
            DateTime _UpdateTime = DateTime.Now;
            // 父级唯一列表
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

            // EachTask hands the callback lists of record UUIDs; the callback loads those rows
            // with one select filtered by the UUID list and writes them back one at a time.
            MyTask task = AdvUploadHelper.EachTask(true, aKey, true, JW_Sublink.TableName, aData.PlanUUID, (List<long> taskUuid) =>
            {
                try
                {
                    if (_TaskResult == false)
                        return;
                    // Cancelling only stops the work and does not clear _TaskResult, so unless the
                    // task reports failure the method still runs the repeat check, commits and
                    // returns success for the rows already written.
                    if (aComm.IsCancel == true)
                        return;

                    // 查询并更新数据
                    List <SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere sqlWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, taskUuid);
                    wheres.Add(sqlWhere);

                    DbCommand command = sublinkDal.GetSelectCommand(_DBHelper.Conn, wheres, null, null);
                    DbCommand updateCommand;
                    // The write command is prepared once per batch and reused for each row by
                    // resetting its parameters: in backup mode it inserts the whole record,
                    // otherwise it updates only _UpdateColumns.
                    if (aData.NeedBackup == true)
                        updateCommand = sublinkDal.GetInsertCommand(_DBHelper.Conn);
                    else
                        updateCommand = sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    // Also prepared once per batch, but only used in update mode and only when
                    // EditorConfig.IgnoreTagCheck is 0.
                    DbCommand tagCommand = sublinkDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                    using (DbDataReader reader = sublinkDal.ExecuteReader(command))
                    {
                        // If ExecuteReader returns null, the batch writes nothing and adds no
                        // progress.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (_TaskResult == false)
                                    return;
                                if (aComm.IsCancel == true)
                                    return;

                                MSublink model = new MSublink();
                                ReaderToModel(reader, model);
                                // ApplyCommonWordEdit changes the model from aData; a false result
                                // leaves the row as it is, so the row is counted for progress but
                                // is not validated, written or added to SuccessCount.
                                if (ApplyCommonWordEdit(model, aData) == false)
                                {
                                    Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }

                                if (aData.NeedBackup == true)
                                {
                                    // Backup mode turns the record into a new one: SetAddDefault
                                    // and the Mobile device type are applied before UpdateBak, and
                                    // the result is inserted below instead of updated.
                                    SetAddDefault(aKey, model);
                                    model.DeviceType = EDeviceType.Mobile;
                                    if (_NeedRepeat == true)
                                        UpdateRepeat(model);
                                    // 转储到项目库
                                    UpdateBak(model);
                                }
                                else
                                {
                                    model.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat == true)
                                        UpdateRepeat(model);
                                }

                                // 设置本地验证
                                List<ValidResult> vResults = ToValid(aKey, model, aData.Coloums, true);
                                // Validation runs only for the edited columns in aData.Coloums, so
                                // only their entries in LocalStatus are replaced below.
                                List<LocalStatusModel> lsAdd = null;
                                if (vResults != null && vResults.Count > 0)
                                {
                                    lsAdd = new List<LocalStatusModel>();
                                    foreach (ValidResult item in vResults)
                                    {
                                        LocalStatusModel status = new LocalStatusModel();
                                        status.ColumnName = item.ColumnName;
                                        status.ErrorCode = item.ErrorCode;
                                        lsAdd.Add(status);
                                    }
                                }
                                // Merge rule: stored entries for the edited columns are dropped,
                                // the new results are appended, and entries for other columns
                                // stay. Example: stored [A, B], edited columns [A] and a new error
                                // for A gives [B, A]; with no new error it gives [B].
                                List<LocalStatusModel> lsOld = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                if (lsAdd != null && lsAdd.Count > 0)
                                {
                                    if (lsOld == null)
                                        lsOld = new List<LocalStatusModel>();
                                    else
                                        lsOld.RemoveAll(e => { return aData.Coloums.Contains(e.ColumnName); });
                                    lsOld.AddRange(lsAdd);
                                }
                                else if (lsOld != null)
                                {
                                    lsOld.RemoveAll(e => { return aData.Coloums.Contains(e.ColumnName); });
                                }
                                // An empty merged list is stored as an empty string, not as
                                // serialized empty JSON.
                                if (lsOld == null || lsOld.Count == 0)
                                    model.LocalStatus = "";
                                else
                                {
                                    model.LocalStatus = JsonHelper.SerializeObject(lsOld);
                                }

                                // Only the Default tag becomes Update; rows that already carry
                                // another tag, such as Add, keep it.
                                if (model.Tag == ETagType.Default)
                                    model.Tag = ETagType.Update;

                                // Group UUIDs are collected as a set, with key equal to value so
                                // that duplicates overwrite. Backup mode also adds to it, but
                                // RepeatValid below runs only when _NeedRepeat is set.
                                if (_NeedRepeat == true || aData.NeedBackup == true)
                                    _ParentDic[model.GroupUUID] = model.GroupUUID;

                                if (aData.NeedBackup == true)
                                {
                                    // 插入新记录到项目库
                                    sublinkDal.SetParameter(updateCommand, model);
                                    sublinkDal.ExecuteNonQuery(updateCommand);
                                }
                                else
                                {
                                    // 修改当前记录
                                    sublinkDal.SetParameter(updateCommand, JW_Sublink.UUID, model.UUID);
                                    // The UUID is bound as the row key first and then the values
                                    // of the edited columns, using the same column list that the
                                    // update command was built from.
                                    sublinkDal.SetParameter(updateCommand, model, _UpdateColumns.ToArray());
                                    sublinkDal.ExecuteNonQuery(updateCommand);

                                    // When IgnoreTagCheck is non-zero, the default tag command is
                                    // not run for the row.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        // 设置默认标记
                                        sublinkDal.SetParameter(tagCommand, JW_Sublink.UUID, model.UUID);
                                        sublinkDal.ExecuteNonQuery(tagCommand);
                                    }
                                }

                                //更新排序配置、状态树节点
                                if (aData.NeedBackup == true)
                                    _GridAgent.Add(EDataType.Sublink, model.GroupUUID, model.UUID);
                                // Grid entries are added only for rows inserted in backup mode;
                                // the row's group is marked in the tree status in both modes.
                                _TreeStatus.Add(EDataType.Sublink, model.GroupUUID);

                                Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                // SuccessCount counts only the rows that were written; skipped
                                // rows advance progress but not this count.
                                Pro.Common.MyTools.CountIncrement(ref _EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown; the flag makes other batches stop
                    // and the method return an error after the task ends.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            });
            // Returning here skips RepeatValid, UpdatePlanStatus and both Commit calls, so the
            // grid and tree changes collected so far are not committed.
            if (task.Result.IsSucceed == false || _TaskResult == false)
                return _EditResult.SetErr(task.Result.Exp, null);

            // 重复性映射
            if (_NeedRepeat == true)
                RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
            // 更新学案状态
            if (aData.NeedBackup == true)
                AdvUploadHelper.UpdatePlanStatus(aKey, aData.PlanUUID, _UpdateTime);
            // Commit runs after all batches and the plan status update; this method created both
            // factories, so it also commits them.
            _GridAgent.Commit();
            _TreeStatus.Commit();

            return _EditResult.SetSucceed();
        }
        #endregion

        #region 分组批量编辑

        /// <summary>
        /// 单词主来源批量转储
        /// </summary>
        public static AdvEditResult BackupByGroup(GForAdvEdit packet)
        {
            AdvEditResult result = new AdvEditResult();
            DBKey aKey = packet.aKey;
            TaskCommand aComm = packet.aComm;
            DBHelper _DBHelper = new DBHelper(aKey);
            // The grid and tree-status factories come from the packet and are not committed in
            // this method, so committing them falls to the caller.
            GridIndexFactory _GridAgent = packet.aGridAgent;
            TreeEditStatusFactory _TreeStatus = packet.aTreeStatus;

            bool _TaskResult = true;
            // Rows are read only with the columns GetSelectColumns gives for UUID and GroupUUID;
            // the copy itself is made by GetCopyCommand from the stored row, not from this model.
            SqlColumn[] _SelectColumns = AdvUploadHelper.GetSelectColumns(JW_Sublink.UUID, JW_Sublink.GroupUUID);
            // The source row is rewritten in only these two columns, and only when it is marked as
            // deleted.
            string[] _UpdateColumns = new string[] { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };
            // 父级唯一列表
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            int _TaskCurrentCount = 0;
            // The total is counted for the group of packet.aParent, and each row read advances
            // progress whichever branch it takes.
            int _TaskTotalCount = AdvUploadHelper.GetTaskTotalCountByGroup(packet.aKey, JW_Sublink.TableName, packet.aParent.UUID);
            MGroup _ParentGroup = packet.aParent;

            // EachTaskByGroup supplies UUID batches for the group. This method adds nothing to
            // SuccessCount, so its result carries only success or the error.
            MyTask task = AdvUploadHelper.EachTaskByGroup(true, packet.aKey, packet.aParent.UUID, JW_Sublink.TableName, (List<long> taskUuid) =>
            {
                try
                {
                    if (_TaskResult == false)
                        return;
                    if (aComm.IsCancel == true)
                        return;

                    // 查询并更新数据
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere sqlWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, taskUuid);
                    wheres.Add(sqlWhere);

                    DbCommand command = sublinkDal.GetSelectCommand(_DBHelper.Conn, wheres, null, null, _SelectColumns);
                    DbCommand updateCommand = sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                    // The update and delete commands are prepared once per batch, while the copy
                    // command is built for each row from that row's UUID and a fresh UUID.
                    DbCommand deleteCommand = sublinkDal.GetDeleteCommand(_DBHelper.Conn, 0);
                    using (DbDataReader reader = sublinkDal.ExecuteReader(command))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (_TaskResult == false)
                                    return;
                                if (aComm.IsCancel == true)
                                    return;

                                MSublink model = new MSublink();
                                ReaderToModel(reader, model, _SelectColumns);

                                // 复制到父级分组
                                Int64 newUUID = GuidFactory.GetGuid(aKey);
                                // Each copy gets a fresh UUID from GuidFactory and the parent
                                // group's plan UUID, plan ID, group UUID and ID. It lands in the
                                // parent group as a new record and is registered in the grid and
                                // tree status below.
                                DbCommand copyCommand = sublinkDal.GetCopyCommand(_DBHelper.Conn, model.UUID, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, newUUID);
                                sublinkDal.ExecuteNonQuery(copyCommand);

                                _GridAgent.Add(EDataType.Sublink, _ParentGroup.UUID, newUUID);
                                _TreeStatus.Add(EDataType.Sublink, _ParentGroup.UUID);
                                _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                                // Rows tagged Add are removed outright together with their grid
                                // entry, and all other rows are kept but tagged Delete, so each
                                // row ends up copied to the parent and deleted or marked deleted
                                // at its source.
                                if (model.Tag == ETagType.Add)
                                {
                                    // 删除当前记录
                                    _GridAgent.Delete(EDataType.Sublink, model.UUID);

                                    // 设置删除
                                    sublinkDal.SetParameter(deleteCommand, JW_Sublink.UUID, model.UUID);
                                    sublinkDal.ExecuteNonQuery(deleteCommand);
                                }
                                else
                                {
                                    // 修改当前记录（变为删除状态）
                                    model.Tag = ETagType.Delete;
                                    // Each row gets its own DateTime.Now here, unlike the single
                                    // shared timestamp of the update methods.
                                    model.LastUpdateTime = DateTime.Now;

                                    sublinkDal.SetParameter(updateCommand, JW_Sublink.UUID, model.UUID);
                                    sublinkDal.SetParameter(updateCommand, model, _UpdateColumns);
                                    sublinkDal.ExecuteNonQuery(updateCommand);
                                }

                                //更新排序配置、状态树节点
                                _TreeStatus.Add(EDataType.Sublink, model.GroupUUID);
                                // The source group is recorded as well as the target above, so
                                // both get the repeat check.
                                _ParentDic[model.GroupUUID] = model.GroupUUID;

                                Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            });
            // On failure the method returns before RepeatValid, and the packet's factories keep
            // whatever was added before the error.
            if (task.Result.IsSucceed == false || _TaskResult == false)
                return result.SetErr(task.Result.Exp, null);

            // 重复性映射
            RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());

            return result.SetSucceed();
        }
        #endregion

        #region 整体编辑

        /// <summary>
        /// 单词主来源批量更新
        /// </summary>
        public static AdvEditResult BatchUpdateByProject(DBKey aKey, WordCommonEditModel aData, TaskCommand aComm)
        {
            // Whole-project variant. It differs from variant 1 only in how the task list and total
            // are gathered.
            AdvEditResult _EditResult = new AdvEditResult();
            DBHelper _DBHelper = new DBHelper(aKey);
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            bool _TaskResult = true;
            bool _NeedRepeat = false;
            int _TaskCurrentCount = 0;
            // GetTaskTotalCount is called here without the extra false argument that
            // BatchUpdateByWhere1 passes.
            int _TaskTotalCount = AdvUploadHelper.GetTaskTotalCount(aKey, JW_Sublink.TableName, aData.PlanUUID);
            List<string> _UpdateColumns = SetUpdateColumns(aData, ref _NeedRepeat);
            DateTime _UpdateTime = DateTime.Now;
            // 父级唯一列表
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

            // The first argument to EachTask is false here, where BatchUpdateByWhere1 passes true;
            // the callback body is the same.
            MyTask task = AdvUploadHelper.EachTask(false, aKey, true, JW_Sublink.TableName, aData.PlanUUID, (List<long> taskUuid) =>
            {
                try
                {
                    // The shared failure flag stops the remaining batches and rows once any batch
                    // has hit an exception.
                    if (_TaskResult == false)
                        return;
                    if (aComm.IsCancel == true)
                        return;

                    // 查询并更新数据
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere sqlWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, taskUuid);
                    wheres.Add(sqlWhere);

                    // All columns are selected, because in backup mode the whole record is
                    // inserted again.
                    DbCommand command = sublinkDal.GetSelectCommand(_DBHelper.Conn, wheres, null, null);
                    DbCommand updateCommand;
                    if (aData.NeedBackup == true)
                        updateCommand = sublinkDal.GetInsertCommand(_DBHelper.Conn);
                    else
                        updateCommand = sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    // Prepared once per batch; used only in update mode and only when
                    // IgnoreTagCheck is 0.
                    DbCommand tagCommand = sublinkDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                    using (DbDataReader reader = sublinkDal.ExecuteReader(command))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (_TaskResult == false)
                                    return;
                                if (aComm.IsCancel == true)
                                    return;

                                MSublink model = new MSublink();
                                ReaderToModel(reader, model);
                                // Rows left unchanged by the edit count toward progress only; they
                                // are neither written nor validated.
                                if (ApplyCommonWordEdit(model, aData) == false)
                                {
                                    Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }

                                if (aData.NeedBackup == true)
                                {
                                    // The backup record is given add defaults and the Mobile
                                    // device type before UpdateBak, then inserted as a new row
                                    // below.
                                    SetAddDefault(aKey, model);
                                    model.DeviceType = EDeviceType.Mobile;
                                    if (_NeedRepeat == true)
                                        UpdateRepeat(model);
                                    // 转储到项目库
                                    UpdateBak(model);
                                }
                                else
                                {
                                    // Rows updated in place all get the timestamp taken before the
                                    // task.
                                    model.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat == true)
                                        UpdateRepeat(model);
                                }

                                // 设置本地验证
                                List<ValidResult> vResults = ToValid(aKey, model, aData.Coloums, true);
                                List<LocalStatusModel> lsAdd = null;
                                if (vResults != null && vResults.Count > 0)
                                {
                                    lsAdd = new List<LocalStatusModel>();
                                    foreach (ValidResult item in vResults)
                                    {
                                        LocalStatusModel status = new LocalStatusModel();
                                        status.ColumnName = item.ColumnName;
                                        status.ErrorCode = item.ErrorCode;
                                        lsAdd.Add(status);
                                    }
                                }
                                List<LocalStatusModel> lsOld = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                // Stored entries for the edited columns are replaced by the new
                                // results. Example: stored [A, C], edited [A] and no new errors
                                // leaves [C].
                                if (lsAdd != null && lsAdd.Count > 0)
                                {
                                    if (lsOld == null)
                                        lsOld = new List<LocalStatusModel>();
                                    else
                                        lsOld.RemoveAll(e => { return aData.Coloums.Contains(e.ColumnName); });
                                    lsOld.AddRange(lsAdd);
                                }
                                else if (lsOld != null)
                                {
                                    lsOld.RemoveAll(e => { return aData.Coloums.Contains(e.ColumnName); });
                                }
                                if (lsOld == null || lsOld.Count == 0)
                                    model.LocalStatus = "";
                                else
                                {
                                    model.LocalStatus = JsonHelper.SerializeObject(lsOld);
                                }

                                // Rows tagged Default become Update, and any other tag is kept.
                                if (model.Tag == ETagType.Default)
                                    model.Tag = ETagType.Update;

                                // Groups are recorded as a set for the repeat check, which runs
                                // only when _NeedRepeat is true.
                                if (_NeedRepeat == true || aData.NeedBackup == true)
                                    _ParentDic[model.GroupUUID] = model.GroupUUID;

                                if (aData.NeedBackup == true)
                                {
                                    // 插入新记录到项目库
                                    sublinkDal.SetParameter(updateCommand, model);
                                    sublinkDal.ExecuteNonQuery(updateCommand);
                                }
                                else
                                {
                                    // 修改当前记录
                                    sublinkDal.SetParameter(updateCommand, JW_Sublink.UUID, model.UUID);
                                    // The key is bound first, then the edited column values, using
                                    // the column list the command was built from.
                                    sublinkDal.SetParameter(updateCommand, model, _UpdateColumns.ToArray());
                                    sublinkDal.ExecuteNonQuery(updateCommand);

                                    // A non-zero IgnoreTagCheck skips the default tag command for
                                    // the row.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        // 设置默认标记
                                        sublinkDal.SetParameter(tagCommand, JW_Sublink.UUID, model.UUID);
                                        sublinkDal.ExecuteNonQuery(tagCommand);
                                    }
                                }

                                //更新排序配置、状态树节点
                                if (aData.NeedBackup == true)
                                    _GridAgent.Add(EDataType.Sublink, model.GroupUUID, model.UUID);
                                _TreeStatus.Add(EDataType.Sublink, model.GroupUUID);

                                Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                // Only written rows add to SuccessCount.
                                Pro.Common.MyTools.CountIncrement(ref _EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            });
            // On failure the plan status, repeat check and commits are all skipped.
            if (task.Result.IsSucceed == false || _TaskResult == false)
                return _EditResult.SetErr(task.Result.Exp, null);

            // 重复性映射
            if (_NeedRepeat == true)
                RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
            // 更新学案状态
            if (aData.NeedBackup == true)
                AdvUploadHelper.UpdatePlanStatus(aKey, aData.PlanUUID, _UpdateTime);
            // The factories are committed only on the success path, after the plan status update.
            _GridAgent.Commit();
            _TreeStatus.Commit();

            return _EditResult.SetSucceed();
        }
        #endregion
    }
}
