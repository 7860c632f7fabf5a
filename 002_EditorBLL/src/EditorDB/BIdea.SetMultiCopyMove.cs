/*
 * Runs four bulk operations on idea rows in one database: field edits that can also be written out
 * as new rows, copying into a target group, moving into a target group, and template-driven edits.
 * Each public method builds one closure that takes a batch of row UUIDs, processes the rows of
 * that batch and reports progress through the TaskCommand. The closure runs first for each
 * explicit TaskItem with a non-null TaskUuid, and then is handed to GetTaskUUIDsAsync together
 * with the advanced query parameters. A shared _TaskResult flag, cleared in the closure's catch
 * block, and aComm.IsCancel are checked before each batch and each row, so one failure or a cancel
 * stops further work. Changed groups are marked in TreeEditStatusFactory and new rows are
 * registered in GridIndexFactory. Except in the template edit, the set of touched group UUIDs is
 * passed to SetGridParentBak once the query-driven work has finished.
 */
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.DalInterface;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.Launcher;

namespace Editor.BLL.EditorDB
{
    public static partial class BIdea
    {
        #region 方法

        #region 批量编辑数据
        /// <summary>
        /// 批量编辑数据
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aData"></param>
        /// <param name="aComm"></param>
        /// <param name="aResult"></param>
        public static void SetMulti(DBKey aKey, WordCommonEditModel aData, TaskCommand aComm, AdvEditResult aResult = null)
        {
            // These helpers are created once per call and captured by the closure below, so every
            // batch uses the same DBHelper connection, grid index agent and tree status collector.
            DBHelper _DBHelper = new DBHelper(aKey);
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = aResult ?? new AdvEditResult();
            // The progress total is the number of explicit task items, or 1 when TaskItems is
            // null. The current count rises once per row read, whether that row is edited or
            // skipped.
            int _TaskTotalCount = aData.TaskItems == null ? 1 : aData.TaskItems.Count;
            int _TaskCurrentCount = 0;
            // The closure's catch block clears _TaskResult. Every batch, every row and the
            // TaskItems loop test it, so after the first exception no further rows are written.
            bool _TaskResult = true;
            // This is checked once here. When Repeat is among the edited columns, UpdateRepeat
            // runs on every edited row and the row's group is recorded for SetGridParentBak.
            bool _NeedRepeat = aData.Coloums.Contains(JW_Idea.Repeat);
            // The time is taken once so that every source row updated in this call gets the same
            // LastUpdateTime.
            DateTime _UpdateTime = DateTime.Now;
            // This adds to the caller's own Coloums list. LastUpdateTime is therefore also passed
            // to ToValid, and its old LocalStatus entries are cleared along with the other edited
            // columns.
            if (aData.Coloums.Contains(JW_Idea.Title))
            {
                //如果是内容，则修改时间更新
                aData.Coloums.Add(JW_Idea.LastUpdateTime);
            }
            // This is a copy. LocalStatus and Tag are always written back, but they stay out of
            // aData.Coloums, so validation and the status cleanup treat only the user's columns as
            // edited.
            List<string> _UpdateColumns = new List<string>(aData.Coloums);
            _UpdateColumns.Add(JW_Idea.LocalStatus);
            _UpdateColumns.Add(JW_Idea.Tag);
            // This is used as a set of group UUIDs, with key and value equal, so a group touched
            // by many rows is stored once.
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            // Handles one batch of UUIDs: it reads the full rows, applies the word edits, rebuilds
            // each row's LocalStatus, and writes the row as either an update or an insert.
            Action<List<long>> _TaskAction = taskUuid =>
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _ListWhere = new List<SqlWhere>();
                    // The filter selects rows whose UUID is in the batch. UUIDs that match no row
                    // produce nothing, so they add nothing to progress.
                    SqlWhere _SqlWhere = ideaDal.GetWhereContain(ESqlConnectionSign.OR, JW_Idea.UUID, taskUuid);
                    _ListWhere.Add(_SqlWhere);
                    DbCommand _SelectCommand = ideaDal.GetSelectCommand(_DBHelper.Conn, _ListWhere, null, null);
                    DbCommand _UpdateCommand;
                    // With NeedBackup the edited model is written as a full insert (the
                    // destination data). Otherwise only _UpdateColumns are set on the existing row
                    // (the source data). The commands are built once per batch and reused with new
                    // parameters for each row.
                    if (aData.NeedBackup)
                    {
                        _UpdateCommand = ideaDal.GetInsertCommand(_DBHelper.Conn);
                    }
                    else
                    {
                        _UpdateCommand = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }
                    // This command is built with 0 as a placeholder, and its UUID parameter is set
                    // per row before each run.
                    DbCommand _DefaultTagCommand = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                    using (DbDataReader reader = ideaDal.ExecuteReader(_SelectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)
                                {
                                    return;
                                }

                                MIdea _Model = new MIdea();
                                ReaderToModel(reader, _Model);

                                // When ApplyWordEdits returns false, the row is left unwritten but
                                // still advances progress. SuccessCount counts only rows that
                                // reach the end of the loop body.
                                if (!ApplyWordEdits(_Model, aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }

                                if (aData.NeedBackup)//目的数据
                                {
                                    // Destination path: SetAddDefault and UpdateBak prepare the
                                    // model for the insert, with UpdateRepeat between them when
                                    // Repeat was edited.
                                    SetAddDefault(aKey, _Model);
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }
                                    UpdateBak(_Model);
                                }
                                else//源数据
                                {
                                    // Source path: the shared time is stamped on the model. The
                                    // update writes it only if LastUpdateTime is one of
                                    // _UpdateColumns, which happens when Title was edited.
                                    _Model.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }
                                }

                                // Only the edited columns are validated. Each returned error
                                // becomes a LocalStatusModel that holds just its column name and
                                // error code.
                                var _ValidResult = ToValid(aKey, _Model, aData.Coloums, true);
                                List<LocalStatusModel> _ErrorItems = null;
                                if (_ValidResult != null && _ValidResult.Count > 0)
                                {
                                    _ErrorItems = new List<LocalStatusModel>();
                                    foreach (var _ErrModel in _ValidResult)
                                    {
                                        var _LocalStatusModel = new LocalStatusModel();
                                        _LocalStatusModel.ColumnName = _ErrModel.ColumnName;
                                        _LocalStatusModel.ErrorCode = _ErrModel.ErrorCode;
                                        _ErrorItems.Add(_LocalStatusModel);
                                    }
                                }
                                // Merges the row's stored status with the new errors. Example:
                                // stored entries exist for Title and Url, Title is edited and
                                // fails again; the old Title entry is removed, the new one is
                                // added, and Url is kept. If Title now passes, only Url remains.
                                // If nothing remains, LocalStatus becomes an empty string.
                                List<LocalStatusModel> _ExistStatusModels =
                                    JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                if (_ErrorItems != null && _ErrorItems.Count > 0)
                                {
                                    if (_ExistStatusModels == null)
                                    {
                                        _ExistStatusModels = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        _ExistStatusModels.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                    }
                                    _ExistStatusModels.AddRange(_ErrorItems);
                                }
                                else if (_ExistStatusModels != null)
                                {
                                    _ExistStatusModels.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                }
                                if (_ExistStatusModels == null || _ExistStatusModels.Count == 0)
                                {
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_ExistStatusModels);
                                }
                                // Only a Default tag is raised to Update; any other tag is kept as
                                // read.
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }
                                // Groups are collected only when Repeat was edited or rows are
                                // inserted. Plain edits add nothing to _ParentDic.
                                if (_NeedRepeat || aData.NeedBackup)
                                {
                                    _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                }
                                if (aData.NeedBackup)
                                {
                                    // The insert binds every field of the model.
                                    ideaDal.SetParameter(_UpdateCommand, _Model);
                                    ideaDal.ExecuteNonQuery(_UpdateCommand);
                                }
                                else
                                {
                                    // The update binds the row's UUID to match the row, and then
                                    // only the columns in _UpdateColumns.
                                    ideaDal.SetParameter(_UpdateCommand, JW_Idea.UUID, _Model.UUID);
                                    ideaDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns.ToArray());
                                    ideaDal.ExecuteNonQuery(_UpdateCommand);
                                    // The default-tag command runs after the update only when
                                    // EditorConfig.IgnoreTagCheck is 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        ideaDal.SetParameter(_DefaultTagCommand, JW_Idea.UUID, _Model.UUID);
                                        ideaDal.ExecuteNonQuery(_DefaultTagCommand);
                                    }
                                }

                                // Only inserted rows are added to the grid index, while every
                                // written row marks its group in the tree status.
                                if (aData.NeedBackup)
                                {
                                    _GridAgent.Add(EDataType.Idea, _Model.GroupUUID, _Model.UUID);
                                }
                                _TreeStatus.Add(EDataType.Idea, _Model.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                // SuccessCount lives on the result object, so a caller-supplied
                                // AdvEditResult accumulates the count across the run.
                                MyTools.CountIncrement(ref _EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends this batch, is logged, and clears _TaskResult, so later
                    // batches and the TaskItems loop stop.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            };

            // Explicit task items run first, in order, as one batch per item; items with a null
            // TaskUuid list are skipped.
            if (aData.TaskItems != null)
            {
                foreach (TaskItem item in aData.TaskItems)
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    if (item.TaskUuid != null)
                    {
                        _TaskAction(item.TaskUuid);
                    }
                }
            }
            // The same closure is then handed to GetTaskUUIDsAsync with the advanced query and its
            // count. This thread polls IsCompleted without sleeping. A cancel returns at once and
            // leaves SetGridParentBak unrun.
            var _T = GetTaskUUIDsAsync(aKey, aComm, aData.AdvQueryParm, _TaskAction, aData.QueryCount);
            while (_T != null && !_T.IsCompleted)
            {
                if (aComm.IsCancel)
                {
                    return;
                }
            }
            // This runs once, after all batches, with every group UUID collected in _ParentDic.
            SetGridParentBak(aKey, _ParentDic);
        }
        #endregion

        #region 批量复制
        /// <summary>
        /// 批量复制
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aData"></param>
        /// <param name="aComm"></param>
        /// <param name="aResult"></param>
        public static void SetCopy(DBKey aKey, TableCopy aData, TaskCommand aComm, AdvEditResult aResult = null)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            // As in SetMulti, the progress total is the task item count or 1, while the current
            // count rises once per copied UUID.
            int _TaskTotalCount = aData.TaskItems == null ? 1 : aData.TaskItems.Count;
            int _TaskCurrentCount = 0;
            bool _TaskResult = true;
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            // Copies by UUID without reading the row first. Each UUID gets a fresh id from
            // GuidFactory and a copy command that places the duplicate under the target plan and
            // group taken from aData.ParentGroup.
            Action<List<long>> _TaskAction = taskUuid =>
            {
                try
                {
                    foreach (long _Uuid in taskUuid)
                    {
                        // Cancel and failure are checked per UUID, so a long batch stops between
                        // copies.
                        if (!_TaskResult)
                        {
                            return;
                        }
                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        long _NewUuid = GuidFactory.GetGuid(aKey);
                        DbCommand _CopyCommand = ideaDal.GetCopyCommand(
                            _DBHelper.Conn, _Uuid,
                            aData.ParentGroup.PlanUUID, aData.ParentGroup.PlanID,
                            aData.ParentGroup.UUID, aData.ParentGroup.ID, _NewUuid);
                        // The copy is executed before the new UUID is registered in the grid index
                        // and before the target group is marked in the tree status.
                        ideaDal.ExecuteNonQuery(_CopyCommand);
                        _GridAgent.Add(EDataType.Idea, aData.ParentGroup.UUID, _NewUuid);
                        _TreeStatus.Add(EDataType.Idea, aData.ParentGroup.UUID);
                        // Every copy goes to the same target group, so _ParentDic holds at most
                        // this one key.
                        _ParentDic[aData.ParentGroup.UUID] = aData.ParentGroup.UUID;

                        MyTools.CountIncrement(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            };

            // This loop tests only _TaskResult; cancel is checked inside the closure for each
            // UUID.
            if (aData.TaskItems != null)
            {
                foreach (TaskItem item in aData.TaskItems)
                {
                    if (!_TaskResult)
                    {
                        return;
                    }

                    if (item.TaskUuid != null)
                    {
                        _TaskAction(item.TaskUuid);
                    }
                }
            }
            // The wait works as in SetMulti, and on cancel SetGridParentBak is skipped.
            var _T = GetTaskUUIDsAsync(aKey, aComm, aData.AdvQueryParm, _TaskAction, aData.QueryCount);
            while (_T != null && !_T.IsCompleted)
            {
                if (aComm.IsCancel)
                {
                    return;
                }
            }
            SetGridParentBak(aKey, _ParentDic);
        }
        #endregion

        #region 批量移动
        /// <summary>
        /// 批量移动
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aData"></param>
        /// <param name="aComm"></param>
        /// <param name="aResult"></param>
        public static void SetMove(DBKey aKey, TableCopy aData, TaskCommand aComm, AdvEditResult aResult = null)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            int _TaskTotalCount = aData.TaskItems == null ? 1 : aData.TaskItems.Count;
            int _TaskCurrentCount = 0;
            bool _TaskResult = true;
            // Only UUID, GroupUUID and Tag are read. The copy command works from the UUID, and the
            // other two values decide how the source row is retired.
            SqlColumn[] _SelectColumns = new[]
                {
                new SqlColumn(JW_Idea.UUID), new SqlColumn(JW_Idea.GroupUUID), new SqlColumn(JW_Idea.Tag)
            };
            // These columns are written when the source row is kept but tagged. GroupUUID is
            // written back with the value just read, so the row stays in its old group.
            string[] _UpdateColumns = new string[] { JW_Idea.GroupUUID, JW_Idea.Tag, JW_Idea.LastUpdateTime };
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            // Moves a batch as copy-then-retire: each source row is duplicated into the target
            // group under a new UUID, and then the original is either deleted or tagged Delete.
            Action<List<long>> _TaskAction = taskUuid =>
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _ListWhere = new List<SqlWhere>();
                    SqlWhere _SqlWhere = ideaDal.GetWhereContain(ESqlConnectionSign.OR, JW_Idea.UUID, taskUuid);
                    _ListWhere.Add(_SqlWhere);
                    DbCommand _SelectCommand = ideaDal.GetSelectCommand(_DBHelper.Conn, _ListWhere, null, null, _SelectColumns);
                    DbCommand _UpdateCommand = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                    // The update and delete commands are built once per batch with placeholder
                    // ids, and their UUID is rebound for each row.
                    DbCommand _DeleteCommand = ideaDal.GetDeleteCommand(_DBHelper.Conn, 0L);
                    using (DbDataReader reader = ideaDal.ExecuteReader(_SelectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)
                                {
                                    return;
                                }

                                MIdea _Model = new MIdea();
                                // ReaderToModel is given the same column list as the select, so
                                // only these three fields are filled on the model.
                                ReaderToModel(reader, _Model, _SelectColumns);
                                long _NewUuid = GuidFactory.GetGuid(aKey);
                                DbCommand _CopyCommand = ideaDal.GetCopyCommand(
                                    _DBHelper.Conn, _Model.UUID,
                                    aData.ParentGroup.PlanUUID, aData.ParentGroup.PlanID,
                                    aData.ParentGroup.UUID, aData.ParentGroup.ID, _NewUuid);
                                ideaDal.ExecuteNonQuery(_CopyCommand);
                                _GridAgent.Add(EDataType.Idea, aData.ParentGroup.UUID, _NewUuid);
                                _TreeStatus.Add(EDataType.Idea, aData.ParentGroup.UUID);
                                // The target group is recorded under its own key; the source
                                // group is recorded a few lines below.
                                _ParentDic[aData.ParentGroup.UUID] = aData.ParentGroup.UUID;
                                // A row tagged Add is deleted outright and dropped from the grid
                                // index. Any other tag leaves a Delete-tagged row with a fresh
                                // LastUpdateTime.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    _GridAgent.Delete(EDataType.Idea, _Model.UUID);
                                    ideaDal.SetParameter(_DeleteCommand, JW_Idea.UUID, _Model.UUID);
                                    ideaDal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    //修改标志=移动，所属分组有变化
                                    _Model.Tag = ETagType.Delete;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    ideaDal.SetParameter(_UpdateCommand, JW_Idea.UUID, _Model.UUID);
                                    ideaDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);
                                    ideaDal.ExecuteNonQuery(_UpdateCommand);
                                }
                                // The source group, read from the row, is marked as well, so both
                                // the old and the new group reach the tree status and
                                // SetGridParentBak.
                                _TreeStatus.Add(EDataType.Idea, _Model.GroupUUID);
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                                // Progress rises once per moved row, against a total equal to the
                                // task item count or 1.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            };
            // Explicit task items run first, and each one is checked for failure and cancel before
            // its batch starts.
            if (aData.TaskItems != null)
            {
                foreach (TaskItem item in aData.TaskItems)
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    if (item.TaskUuid != null)
                    {
                        _TaskAction(item.TaskUuid);
                    }
                }
            }
            // The wait works as in the other methods. On cancel SetGridParentBak is skipped, so
            // the groups already collected are not processed.
            var _T = GetTaskUUIDsAsync(aKey, aComm, aData.AdvQueryParm, _TaskAction, aData.QueryCount);
            while (_T != null && !_T.IsCompleted)
            {
                if (aComm.IsCancel)
                {
                    return;
                }
            }
            SetGridParentBak(aKey, _ParentDic);
        }
        #endregion

        #region 按条件匹配批量编辑
        /// <summary>
        /// 按条件匹配批量编辑
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aTemplate"></param>
        /// <param name="aComm"></param>
        /// <param name="aResult"></param>
        public static void SetConditionMulti(
            DBKey aKey, MConditionTemplate aTemplate, TaskCommand aComm, AdvEditResult aResult = null)
        {
            // No GridIndexFactory is created here, because rows are only updated and never
            // inserted or copied.
            DBHelper _DBHelper = new DBHelper(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = aResult ?? new AdvEditResult();
            int _TaskTotalCount = aTemplate.TaskItems == null ? 1 : aTemplate.TaskItems.Count;
            int _TaskCurrentCount = 0;
            bool _TaskResult = true;
            DateTime _UpdateTime = DateTime.Now;
            // As in SetMulti, editing Title adds LastUpdateTime to the template's own column list.
            if (aTemplate.URLModel.Coloums.Contains(JW_Idea.Title))
            {
                //如果是内容，则修改时间更新
                aTemplate.URLModel.Coloums.Add(JW_Idea.LastUpdateTime);
            }
            // This copy adds LocalStatus and Tag, so these two are always written but never
            // validated.
            List<string> _UpdateColumns = new List<string>(aTemplate.URLModel.Coloums);
            _UpdateColumns.Add(JW_Idea.LocalStatus);
            _UpdateColumns.Add(JW_Idea.Tag);
            // For each batch: read the full rows, let URLTrackFun apply the template to each
            // model, then validate, merge LocalStatus and update the row by UUID.
            Action<List<long>> _TaskAction = taskUuid =>
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _ListWhere = new List<SqlWhere>();
                    SqlWhere _SqlWhere = ideaDal.GetWhereContain(ESqlConnectionSign.OR, JW_Idea.UUID, taskUuid);
                    _ListWhere.Add(_SqlWhere);
                    DbCommand _SelectCommand = ideaDal.GetSelectCommand(_DBHelper.Conn, _ListWhere, null, null);
                    DbCommand _UpdateCommand = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand _DefaultTagCommand = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                    using (DbDataReader reader = ideaDal.ExecuteReader(_SelectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)
                                {
                                    return;
                                }

                                MIdea _Model = new MIdea();
                                ReaderToModel(reader, _Model);
                                // URLTrackFun changes the model before ToValid, so validation sees
                                // the template's values.
                                URLTrackFun(_Model, aTemplate);

                                // Validation uses the template's columns. The status merge below
                                // follows the same rule as in SetMulti: entries for those columns
                                // are replaced and the rest are kept.
                                var _ValidResult = ToValid(aKey, _Model, aTemplate.URLModel.Coloums, true);
                                List<LocalStatusModel> _ErrorItems = null;
                                if (_ValidResult != null && _ValidResult.Count > 0)
                                {
                                    _ErrorItems = new List<LocalStatusModel>();
                                    foreach (var _ErrModel in _ValidResult)
                                    {
                                        var _LocalStatusModel = new LocalStatusModel();
                                        _LocalStatusModel.ColumnName = _ErrModel.ColumnName;
                                        _LocalStatusModel.ErrorCode = _ErrModel.ErrorCode;
                                        _ErrorItems.Add(_LocalStatusModel);
                                    }
                                }
                                List<LocalStatusModel> _ExistStatusModels =
                                    JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                if (_ErrorItems != null && _ErrorItems.Count > 0)
                                {
                                    if (_ExistStatusModels == null)
                                    {
                                        _ExistStatusModels = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        _ExistStatusModels.RemoveAll(e => aTemplate.URLModel.Coloums.Contains(e.ColumnName));
                                    }
                                    _ExistStatusModels.AddRange(_ErrorItems);
                                }
                                else if (_ExistStatusModels != null)
                                {
                                    _ExistStatusModels.RemoveAll(e => aTemplate.URLModel.Coloums.Contains(e.ColumnName));
                                }
                                if (_ExistStatusModels == null || _ExistStatusModels.Count == 0)
                                {
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_ExistStatusModels);
                                }
                                // This is set on every row, but it is stored only when
                                // LastUpdateTime is among _UpdateColumns.
                                _Model.LastUpdateTime = _UpdateTime;
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }

                                ideaDal.SetParameter(_UpdateCommand, JW_Idea.UUID, _Model.UUID);
                                ideaDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns.ToArray());
                                ideaDal.ExecuteNonQuery(_UpdateCommand);
                                // As in SetMulti, the default-tag command runs after the update
                                // only when EditorConfig.IgnoreTagCheck is 0.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    ideaDal.SetParameter(_DefaultTagCommand, JW_Idea.UUID, _Model.UUID);
                                    ideaDal.ExecuteNonQuery(_DefaultTagCommand);
                                }
                                // Every updated row marks its group in the tree status. Nothing is
                                // recorded for SetGridParentBak.
                                _TreeStatus.Add(EDataType.Idea, _Model.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                MyTools.CountIncrement(ref _EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            };

            if (aTemplate.TaskItems != null)
            {
                foreach (TaskItem item in aTemplate.TaskItems)
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    if (item.TaskUuid != null)
                    {
                        _TaskAction(item.TaskUuid);
                    }
                }
            }
            // The wait works as in the other methods. This method keeps no group set and never
            // calls SetGridParentBak.
            var _T = GetTaskUUIDsAsync(aKey, aComm, aTemplate.URLModel.AdvQueryParm, _TaskAction, aTemplate.URLModel.QueryCount);
            while (_T != null && !_T.IsCompleted)
            {
                if (aComm.IsCancel)
                {
                    return;
                }
            }
        }
        #endregion

        #endregion
    }
}
