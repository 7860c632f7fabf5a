/*
 * Bulk-edits MobileShortSublinks rows selected by a list of uuids, with one public method per kind
 * of edit. Each method holds a DBLocker on aKey for its whole run and hands each uuid to a
 * SplitTask callback. That callback reads the matching rows, applies its edit step and validates
 * each row. It then merges the validation errors into the row's LocalStatus JSON and writes the
 * row back, either as an in-place update or as an insert. All callbacks share a failure flag, the
 * progress and success counters (changed through MyTools.CountIncrement by ref) and the cancel
 * state of aComm; an exception is logged and stops the remaining work instead of being rethrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        #region 更新补充默认值

        /// <summary>
        /// Applies the WordCommonEditModel edits through ApplyWordEdits. With NeedBackup false the
        /// row is updated in place on _UpdateColumns and stamped with LastUpdateTime. With
        /// NeedBackup true it goes through SetAddDefault and UpdateBak, is inserted as a row and is
        /// registered with _GridAgent. IsUpdateRepeat adds UpdateRepeat in both modes.
        /// </summary>
        public static AdvEditResult UpdateDefault(TaskCommand aComm, List<long> uuids, DBHelper _DBHelper, DBKey aKey, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus, WordCommonEditModel aData, List<string> updateColumns)
        {

            // The using block disposes the locker whenever the method leaves, including through an
            // exception raised outside the per-task try, such as one from FieldEachColumn.
            using (var _UpdateLocker = new DBLocker(aKey))
            {
                // The lock is taken before any read, so every select and write below runs while it
                // is held.
                _UpdateLocker.Lock();

                // Turns the requested column names into the column list that both builds the
                // UPDATE command and binds its values. Using one list for both keeps the command's
                // parameters and the bound values in step.
                var _UpdateColumns = MobileShortSublinksDal.FieldEachColumn((EDataType)34, updateColumns);
                
                // Captured once, so every row updated in place by one call gets the same
                // LastUpdateTime.
                var _UpdateTime = DateTime.Now;
                var _TaskResult = true;
                // Progress is measured in uuids but advanced once per row read. Example: 3 uuids
                // that each match one row report 1/3, 2/3, 3/3; a uuid that matches no row leaves
                // the final count short of the total.
                var _TaskTotalCount = uuids.Count;
                var _TaskCurrentCount = 0;
                // Read once before the tasks start, so every row in the call follows the same
                // choice.
                var _NeedRepeat = aData.IsUpdateRepeat == true;
                // An initial 0/total report is sent before any row is touched.
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                // SuccessCount is incremented by ref from inside the callbacks and is the only
                // figure returned.
                AdvEditResult _EditResult = new AdvEditResult { };
                if (_UpdateTime != DateTime.MinValue)
                {
                    // Keyed and valued by GroupUUID, so a group is stored once however many of its
                    // rows are edited.
                    var _ParentDic = new ConcurrentDictionary<long, long>();

                    // The catch sits inside the callback, so a failing task does not throw out of
                    // SplitTask. It sets _TaskResult to false, and every later task and row
                    // returns at its next check.
                    uuids.SplitTask((taskUuid) =>
                    {
                        try
                        {
                            // Checked before any command is built, so tasks that start after a
                            // failure or a cancel do no database work.
                            if (_TaskResult == false)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }

                            var _SqlWhere = new List<SqlWhere>();
                            // Filters on the column whose name comes from StringTable entry 12488.
                            // The same entry names the key parameter of the UPDATE and tag
                            // commands, so the select and the writes target the same key.
                            var _Where = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.OR, StringTable.StringTable.GetString(12488), taskUuid);
                            _SqlWhere.Add(_Where);

                            DbCommand _Select = MobileShortSublinksDal.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null);
                            DbCommand _Update;
                            // The write command is built once per task and reused for every row
                            // the reader returns, with its parameters rebound before each
                            // execution. In update mode only the chosen columns are written; in
                            // backup mode the INSERT takes the whole model.
                            if (aData.NeedBackup == false)
                            {
                                _Update = MobileShortSublinksDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                            }
                            else
                            {
                                _Update = MobileShortSublinksDal.GetInsertCommand(_DBHelper.Conn);
                            }
                            // In this method the tag command is executed only on the in-place
                            // update path and only when EditorConfig.IgnoreTagCheck is 0.
                            DbCommand _DefaultTagCommand = MobileShortSublinksDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            using (DbDataReader _UpdateReader = MobileShortSublinksDal.ExecuteReader(_Select))
                            {
                                // A null reader means the task ends without writing or reporting
                                // progress for that uuid.
                                if (_UpdateReader != null)
                                {
                                    while (_UpdateReader.Read())
                                    {
                                        // Rechecked for every row, so a failure in another task or
                                        // a cancel stops this batch midway; rows this task has
                                        // already written stay written.
                                        if (_TaskResult == false)
                                        {
                                            return;
                                        }
                                        if (aComm.IsCancel)
                                        {
                                            return;
                                        }
                                        var _UpdateItem = new Domain.EditorDB.MMobileShortSublinks();
                                        // A new model is filled for each row, so nothing carries
                                        // over from the previous row.
                                        ReaderToModel(_UpdateReader, _UpdateItem);

                                        // A false result skips the row: it still advances progress
                                        // but is neither written nor counted in SuccessCount.
                                        var _DefaultValueResult = ApplyWordEdits(_UpdateItem, aData);
                                        if (_DefaultValueResult == false)
                                        {
                                            MyTools.CountIncrement(ref _TaskCurrentCount);
                                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                            continue;
                                        }

                                        // SetAddDefault runs first, so UpdateRepeat and UpdateBak
                                        // both see the model with those values filled in.
                                        if (aData.NeedBackup == true)
                                        {
                                            SetAddDefault(aKey, _UpdateItem);
                                            if (_NeedRepeat == true)
                                            {
                                                UpdateRepeat(_UpdateItem);
                                            }
                                            UpdateBak(_UpdateItem);
                                        }
                                        else
                                        {
                                            // LastUpdateTime is only set here on the update path;
                                            // in backup mode this method leaves its value to the
                                            // calls above.
                                            _UpdateItem.LastUpdateTime = _UpdateTime;
                                            if (_NeedRepeat == true)
                                            {
                                                UpdateRepeat(_UpdateItem);
                                            }
                                        }
                                        // Validation runs after every edit step, so the errors
                                        // describe the values that are about to be written.
                                        var _ValidResult = ToValid(aKey, _UpdateItem);

                                        List<LocalStatusModel> _LocalStatusValids = null;
                                        if (_ValidResult != null && _ValidResult.Count > 0)
                                        {
                                            // Only ColumnName and ErrorCode are carried over from
                                            // each validation result into the status list.
                                            _LocalStatusValids = new List<LocalStatusModel>();
                                            foreach (var _One in _ValidResult)
                                            {
                                                var _Status = new LocalStatusModel();
                                                _Status.ColumnName = _One.ColumnName;
                                                _Status.ErrorCode = _One.ErrorCode;
                                                _LocalStatusValids.Add(_Status);
                                            }
                                        }

                                        // Merge rule: new errors replace existing entries for the
                                        // same columns, and entries for other columns are kept.
                                        // With no new errors, every existing entry with a nonzero
                                        // ErrorCode is dropped. Example: existing [A:5, B:0, C:7]
                                        // with new [A:9] gives [B:0, C:7, A:9]; with no new errors
                                        // it gives [B:0].
                                        var _ExistLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_UpdateItem.LocalStatus);

                                        if (_LocalStatusValids != null && _LocalStatusValids.Count > 0)
                                        {
                                            if (_ExistLocalStatus == null)
                                            {
                                                _ExistLocalStatus = new List<Domain.Common.LocalStatusModel>();
                                            }
                                            else
                                            {
                                                _ExistLocalStatus.RemoveAll((_aOne) => _LocalStatusValids.Exists((_bOne) => _bOne.ColumnName == _aOne.ColumnName));
                                            }
                                            _ExistLocalStatus.AddRange(_LocalStatusValids);
                                        }
                                        else if (_ExistLocalStatus != null)
                                        {
                                            _ExistLocalStatus.RemoveAll((_aOne) => _aOne.ErrorCode != 0);
                                        }
                                        // An empty or missing list is stored as an empty string
                                        // rather than as serialized JSON.
                                        if (_ExistLocalStatus == null || _ExistLocalStatus.Count == 0)
                                        {
                                            _UpdateItem.LocalStatus = "";
                                        }
                                        else
                                        {
                                            _UpdateItem.LocalStatus = JsonHelper.SerializeObject(_ExistLocalStatus);
                                        }

                                        // Only the Default tag is promoted to Update; any other
                                        // tag on the row is kept as it is.
                                        if (_UpdateItem.Tag == ETagType.Default)
                                        {
                                            _UpdateItem.Tag = ETagType.Update;
                                        }

                                        if (_NeedRepeat == true || aData.NeedBackup == true)
                                        {
                                            _ParentDic[_UpdateItem.GroupUUID] = _UpdateItem.GroupUUID;
                                        }

                                        //进行写入
                                        if (aData.NeedBackup == true)
                                        {
                                            // The INSERT binds every field of the model, so the
                                            // written row carries the SetAddDefault and UpdateBak
                                            // values.
                                            MobileShortSublinksDal.SetParameter(_Update, _UpdateItem);
                                            MobileShortSublinksDal.ExecuteNonQuery(_Update);
                                        }
                                        else
                                        {
                                            // The key parameter is bound to the row's UUID before
                                            // the column values, so the UPDATE touches only the
                                            // row that was read.
                                            MobileShortSublinksDal.SetParameter(_Update, StringTable.StringTable.GetString(12488), _UpdateItem.UUID);
                                            MobileShortSublinksDal.SetParameter(_Update, _UpdateItem, _UpdateColumns.ToArray());
                                            MobileShortSublinksDal.ExecuteNonQuery(_Update);

                                            //如果注册检验标记为false，那么更新标记
                                            if (EditorConfig.IgnoreTagCheck == 0)
                                            {
                                                MobileShortSublinksDal.SetParameter(_DefaultTagCommand, StringTable.StringTable.GetString(12488), _UpdateItem.UUID);
                                                MobileShortSublinksDal.ExecuteNonQuery(_DefaultTagCommand);
                                            }
                                        }

                                        if (aData.NeedBackup == true)
                                        {
                                            // Only inserted rows are registered with _GridAgent,
                                            // by group and uuid; the group of every written row is
                                            // marked in _TreeStatus.
                                            _GridAgent.Add(EDataType.MobileShortSublinks, _UpdateItem.GroupUUID, _UpdateItem.UUID);
                                        }
                                        _TreeStatus.Add(EDataType.MobileShortSublinks, _UpdateItem.GroupUUID);

                                        // Progress and success both rise only after the writes
                                        // above have returned without an exception.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged and not rethrown; the flag makes the other
                            // tasks stop at their next check.
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                }
                // Callers get only the success count; a failure or cancel shows up here only as a
                // lower SuccessCount.
                return _EditResult;
            }
        }
        #endregion

        #region 执行 流程临时处理
        /// <summary>
        /// 引擎执行当前数据表默认值处理
        /// </summary>
        public static AdvEditResult RunFlowDefault(TaskCommand aComm, List<long> uuids, DBHelper _DBHelper, MConditionTemplate aTemplate, DBKey aKey, TreeEditStatusFactory _TreeStatus, List<string> updateColumns)
        {
            // Applies the condition template through URLTrackFun and always updates the row in
            // place on _UpdateColumns. Unlike the other methods, it sets no LastUpdateTime, does
            // no backup or UpdateRepeat, and does not touch _GridAgent. The locking, cancel
            // checks, validation merge, tag promotion and progress reporting follow the same steps
            // as UpdateDefault.
            using (var _UpdateLocker = new DBLocker(aKey))
            {
                _UpdateLocker.Lock();

                var _UpdateColumns = MobileShortSublinksDal.FieldEachColumn((EDataType)34, updateColumns);
                var _UpdateTime = DateTime.Now;
                var _TaskResult = true;
                var _TaskTotalCount = uuids.Count;
                var _TaskCurrentCount = 0;
                // The first report shows 0 of uuids.Count before any task runs.
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                AdvEditResult _EditResult = new AdvEditResult { };
                if (_UpdateTime != DateTime.MinValue)
                {
                    // As above, errors inside a task are logged and stop later work through
                    // _TaskResult instead of propagating.
                    uuids.SplitTask((taskUuid) =>
                    {
                        try
                        {
                            if (_TaskResult == false)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }

                            var _SqlWhere = new List<SqlWhere>();
                            // The key column comes from StringTable entry 12488, the same entry
                            // used to bind the UPDATE key below.
                            var _Where = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.OR, StringTable.StringTable.GetString(12488), taskUuid);
                            _SqlWhere.Add(_Where);

                            DbCommand _Select = MobileShortSublinksDal.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null);
                            // The only write mode here is an in-place UPDATE of the mapped
                            // columns, built once per task and rebound for each row.
                            DbCommand _Update = MobileShortSublinksDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());

                            DbCommand _DefaultTagCommand = MobileShortSublinksDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            using (DbDataReader _UpdateReader = MobileShortSublinksDal.ExecuteReader(_Select))
                            {
                                if (_UpdateReader != null)
                                {
                                    while (_UpdateReader.Read())
                                    {
                                        // Checked per row, so a failure elsewhere or a cancel ends
                                        // this task after the row in progress.
                                        if (_TaskResult == false)
                                        {
                                            return;
                                        }
                                        if (aComm.IsCancel)
                                        {
                                            return;
                                        }
                                        var _UpdateItem = new Domain.EditorDB.MMobileShortSublinks();
                                        ReaderToModel(_UpdateReader, _UpdateItem);

                                        // A false template result skips the row: progress advances
                                        // but nothing is written or counted as success.
                                        var _TemplateResult = URLTrackFun(_UpdateItem, aTemplate);
                                        if (_TemplateResult == false)
                                        {
                                            MyTools.CountIncrement(ref _TaskCurrentCount);
                                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                            continue;
                                        }


                                        // Validation follows the template step directly, since no
                                        // default or backup step runs in this method.
                                        var _ValidResult = ToValid(aKey, _UpdateItem);

                                        List<LocalStatusModel> _LocalStatusValids = null;
                                        if (_ValidResult != null && _ValidResult.Count > 0)
                                        {
                                            _LocalStatusValids = new List<LocalStatusModel>();
                                            foreach (var _One in _ValidResult)
                                            {
                                                var _Status = new LocalStatusModel();
                                                _Status.ColumnName = _One.ColumnName;
                                                _Status.ErrorCode = _One.ErrorCode;
                                                _LocalStatusValids.Add(_Status);
                                            }
                                        }

                                        // Uses the same merge as UpdateDefault: new errors replace
                                        // same-column entries, and with none, nonzero-code entries
                                        // are cleared.
                                        var _ExistLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_UpdateItem.LocalStatus);

                                        if (_LocalStatusValids != null && _LocalStatusValids.Count > 0)
                                        {
                                            if (_ExistLocalStatus == null)
                                            {
                                                _ExistLocalStatus = new List<Domain.Common.LocalStatusModel>();
                                            }
                                            else
                                            {
                                                _ExistLocalStatus.RemoveAll((_aOne) => _LocalStatusValids.Exists((_bOne) => _bOne.ColumnName == _aOne.ColumnName));
                                            }
                                            _ExistLocalStatus.AddRange(_LocalStatusValids);
                                        }
                                        else if (_ExistLocalStatus != null)
                                        {
                                            _ExistLocalStatus.RemoveAll((_aOne) => _aOne.ErrorCode != 0);
                                        }

                                        // A list left empty after the merge is written as an empty
                                        // LocalStatus.
                                        if (_ExistLocalStatus == null || _ExistLocalStatus.Count == 0)
                                        {
                                            _UpdateItem.LocalStatus = "";
                                        }
                                        else
                                        {
                                            _UpdateItem.LocalStatus = JsonHelper.SerializeObject(_ExistLocalStatus);
                                        }

                                        // Default becomes Update so the edited row is marked as
                                        // changed; other tags are kept.
                                        if (_UpdateItem.Tag == ETagType.Default)
                                        {
                                            _UpdateItem.Tag = ETagType.Update;
                                        }
                                        //进行写入
                                        MobileShortSublinksDal.SetParameter(_Update, StringTable.StringTable.GetString(12488), _UpdateItem.UUID);
                                        // Binds the model's values for the mapped columns after
                                        // the UUID key has been set on the same command.
                                        MobileShortSublinksDal.SetParameter(_Update, _UpdateItem, _UpdateColumns.ToArray());
                                        MobileShortSublinksDal.ExecuteNonQuery(_Update);

                                        //如果注册检验标记为false，那么更新标记
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            // The tag update for this UUID runs only when
                                            // IgnoreTagCheck is 0, after the row itself has been
                                            // written.
                                            MobileShortSublinksDal.SetParameter(_DefaultTagCommand, StringTable.StringTable.GetString(12488), _UpdateItem.UUID);
                                            MobileShortSublinksDal.ExecuteNonQuery(_DefaultTagCommand);
                                        }

                                        // The row's group is marked in the tree status; rows
                                        // skipped by the template step are not.
                                        _TreeStatus.Add(EDataType.MobileShortSublinks, _UpdateItem.GroupUUID);

                                        // Counters change through CountIncrement by ref because
                                        // all task callbacks share them.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures are logged and turned into the shared stop flag; the method
                            // still returns normally.
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                }
                // SuccessCount holds the rows written; skipped, failed and cancelled rows are not
                // counted.
                return _EditResult;
            }
        }
        #endregion

        #region 不可根源修改操作
        /// <summary>
        /// 批量修改 不可根源修改性表中的标题
        /// </summary>
        public static AdvEditResult UpdateNoTitle(TaskCommand aComm, List<long> uuids, DBHelper _DBHelper, DBKey aKey, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus, WordDeleteEditModel aData, int? groupUUID, List<string> updateColumns)
        {
            // Applies WordDeleteEditModel edits through ApplyWordDeleteEdits, with the same
            // update-or-insert choice on NeedBackup as UpdateDefault. Here UpdateRepeat is driven
            // by whether "PUUID" is among the mapped update columns rather than by a flag on
            // aData.
            using (var _UpdateLocker = new DBLocker(aKey))
            {

                _UpdateLocker.Lock();

                // Mapped before the PUUID check below, so that check sees the final column names
                // rather than the raw updateColumns.
                var _UpdateColumns = MobileShortSublinksDal.FieldEachColumn((EDataType)34, updateColumns);
                var _UpdateTime = DateTime.Now;
                var _TaskResult = true;
                var _TaskTotalCount = uuids.Count;
                var _TaskCurrentCount = 0;
                // Starts false and is switched on only by the PUUID check below, before any task
                // runs.
                var _NeedRepeat = false;
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                AdvEditResult _EditResult = new AdvEditResult { };

                // Exact, case-sensitive match on the mapped names. Example: if the mapped list is
                // ["Title", "PUUID"], every edited row goes through UpdateRepeat and has its group
                // recorded.
                if (_UpdateColumns.Exists((_One) => _One == "PUUID"))
                {
                    _NeedRepeat = true;
                }

                if (_UpdateTime != DateTime.MinValue)
                {
                    // Holds each group once, keyed by GroupUUID, for rows written with
                    // UpdateRepeat or backup.
                    var _ParentDic = new ConcurrentDictionary<long, long>();

                    // Each callback handles one uuid; its exceptions stay inside it and set
                    // _TaskResult to false.
                    uuids.SplitTask((taskUuid) =>
                    {
                        try
                        {
                            if (_TaskResult == false)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }

                            var _SqlWhere = new List<SqlWhere>();
                            // The filter column comes from StringTable entry 12488, matching the
                            // key used by the writes.
                            var _Where = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.OR, StringTable.StringTable.GetString(12488), taskUuid);
                            _SqlWhere.Add(_Where);

                            DbCommand _Select = MobileShortSublinksDal.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null);
                            DbCommand _Update;
                            // NeedBackup picks between an UPDATE of the mapped columns and an
                            // INSERT of the whole row, built once for all rows of this task.
                            if (aData.NeedBackup == false)
                            {
                                _Update = MobileShortSublinksDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                            }
                            else
                            {
                                _Update = MobileShortSublinksDal.GetInsertCommand(_DBHelper.Conn);
                            }

                            // Executed only on the update path and only when IgnoreTagCheck is 0.
                            DbCommand _DefaultTagCommand = MobileShortSublinksDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            using (DbDataReader _UpdateReader = MobileShortSublinksDal.ExecuteReader(_Select))
                            {
                                if (_UpdateReader != null)
                                {
                                    while (_UpdateReader.Read())
                                    {
                                        // Per-row stop checks let a failure or cancel interrupt a
                                        // task that returns many rows.
                                        if (_TaskResult == false)
                                        {
                                            return;
                                        }
                                        if (aComm.IsCancel)
                                        {
                                            return;
                                        }
                                        var _UpdateItem = new Domain.EditorDB.MMobileShortSublinks();
                                        ReaderToModel(_UpdateReader, _UpdateItem);

                                        // Rows for which the delete edits report false are
                                        // skipped, but still counted in progress.
                                        var _DefaultValueResult = ApplyWordDeleteEdits(_UpdateItem, aData);
                                        if (_DefaultValueResult == false)
                                        {
                                            MyTools.CountIncrement(ref _TaskCurrentCount);
                                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                            continue;
                                        }

                                        // In backup mode SetAddDefault runs before UpdateRepeat
                                        // and UpdateBak, so both see the defaulted model.
                                        if (aData.NeedBackup == true)
                                        {
                                            SetAddDefault(aKey, _UpdateItem);
                                            if (_NeedRepeat == true)
                                            {
                                                UpdateRepeat(_UpdateItem);
                                            }
                                            UpdateBak(_UpdateItem);
                                        }
                                        else
                                        {
                                            // The update path stamps the time captured at the
                                            // start of the call, shared by all rows.
                                            _UpdateItem.LastUpdateTime = _UpdateTime;
                                            if (_NeedRepeat == true)
                                            {
                                                UpdateRepeat(_UpdateItem);
                                            }
                                        }

                                        // Validation follows all edits, so the stored errors match
                                        // the values being written.
                                        var _ValidResult = ToValid(aKey, _UpdateItem);

                                        List<LocalStatusModel> _LocalStatusValids = null;
                                        if (_ValidResult != null && _ValidResult.Count > 0)
                                        {
                                            _LocalStatusValids = new List<LocalStatusModel>();
                                            foreach (var _One in _ValidResult)
                                            {
                                                var _Status = new LocalStatusModel();
                                                _Status.ColumnName = _One.ColumnName;
                                                _Status.ErrorCode = _One.ErrorCode;
                                                _LocalStatusValids.Add(_Status);
                                            }
                                        }

                                        // Same LocalStatus merge as the other methods: new errors
                                        // replace same-column entries, otherwise nonzero codes are
                                        // cleared.
                                        var _ExistLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_UpdateItem.LocalStatus);

                                        if (_LocalStatusValids != null && _LocalStatusValids.Count > 0)
                                        {
                                            if (_ExistLocalStatus == null)
                                            {
                                                _ExistLocalStatus = new List<Domain.Common.LocalStatusModel>();
                                            }
                                            else
                                            {
                                                _ExistLocalStatus.RemoveAll((_aOne) => _LocalStatusValids.Exists((_bOne) => _bOne.ColumnName == _aOne.ColumnName));
                                            }
                                            _ExistLocalStatus.AddRange(_LocalStatusValids);
                                        }
                                        else if (_ExistLocalStatus != null)
                                        {
                                            _ExistLocalStatus.RemoveAll((_aOne) => _aOne.ErrorCode != 0);
                                        }
                                        if (_ExistLocalStatus == null || _ExistLocalStatus.Count == 0)
                                        {
                                            _UpdateItem.LocalStatus = "";
                                        }
                                        else
                                        {
                                            _UpdateItem.LocalStatus = JsonHelper.SerializeObject(_ExistLocalStatus);
                                        }
                                        // Default is promoted to Update; other tags pass through
                                        // unchanged.
                                        if (_UpdateItem.Tag == ETagType.Default)
                                        {
                                            _UpdateItem.Tag = ETagType.Update;
                                        }


                                        // A group is recorded when the row went through
                                        // UpdateRepeat or is being written as a backup insert.
                                        if (_NeedRepeat == true || aData.NeedBackup == true)
                                        {
                                            _ParentDic[_UpdateItem.GroupUUID] = _UpdateItem.GroupUUID;
                                        }

                                        //进行写入
                                        if (aData.NeedBackup == true)
                                        {
                                            // Backup mode inserts the whole model, and the row is
                                            // then registered with _GridAgent below.
                                            MobileShortSublinksDal.SetParameter(_Update, _UpdateItem);
                                            MobileShortSublinksDal.ExecuteNonQuery(_Update);

                                        }
                                        else
                                        {
                                            // The UUID key is bound first so the UPDATE only
                                            // changes the row that was read.
                                            MobileShortSublinksDal.SetParameter(_Update, StringTable.StringTable.GetString(12488), _UpdateItem.UUID);
                                            MobileShortSublinksDal.SetParameter(_Update, _UpdateItem, _UpdateColumns.ToArray());
                                            MobileShortSublinksDal.ExecuteNonQuery(_Update);

                                            //如果注册检验标记为false，那么更新标记
                                            if (EditorConfig.IgnoreTagCheck == 0)
                                            {
                                                // The tag command for the same UUID follows the
                                                // update when IgnoreTagCheck is 0.
                                                MobileShortSublinksDal.SetParameter(_DefaultTagCommand, StringTable.StringTable.GetString(12488), _UpdateItem.UUID);
                                                MobileShortSublinksDal.ExecuteNonQuery(_DefaultTagCommand);
                                            }
                                        }

                                        if (aData.NeedBackup == true)
                                        {
                                            // Only inserted rows go to _GridAgent; every written
                                            // row's group is marked in _TreeStatus.
                                            _GridAgent.Add(EDataType.MobileShortSublinks, _UpdateItem.GroupUUID, _UpdateItem.UUID);
                                        }
                                        _TreeStatus.Add(EDataType.MobileShortSublinks, _UpdateItem.GroupUUID);

                                        // A row counts as a success only after all of its writes
                                        // have returned.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is logged and the shared flag set; other tasks and rows
                            // stop at their next check.
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                }
                // The result carries only the count of rows written before completion, failure or
                // cancel.
                return _EditResult;
            }
        }
        #endregion
    }
}
