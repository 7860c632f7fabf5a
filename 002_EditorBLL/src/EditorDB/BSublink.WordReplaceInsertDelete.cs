/*
 * Runs three bulk edits over sublink rows: regex find-and-replace, word insertion and word
 * deletion. Each one is a cancellable pass that reports progress. Each method first checks
 * cancellation and update login, then counts all rows and walks them task by task through
 * AdvUploadHelper.EachTask, selecting the rows matched by a contain condition on each task id. For
 * each row, an edit helper reports whether anything changed. Changed rows are revalidated, their
 * stored LocalStatus entries for the edited columns are rebuilt, their Tag is promoted, and they
 * are written back, by insert when replace or insert asks for a backup and by update otherwise.
 * Replace and insert then run RepeatValid over the collected groups when repeat or backup is on,
 * and every exit path ends with aComm.Complate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 数据表 sublink
    /// </summary>
    public partial class BSublink
    {
        #region 批量修改内容

        /// <summary>
        /// 批量替换（单个内容）
        /// </summary>
        public static void WordReplaceEdit(TaskCommand aComm, DBKey aKey, WordReplaceEditModel aData)
        {
            // All three helpers are built from the same aKey, so they target one database. Every
            // command below is created on the connection from _DBHelper.
            Factory.DBHelper _DBHelper = new Factory.DBHelper(aKey);
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            // The caller's result object is filled in place. It is cleared only after the login
            // check passes, so an early exit hands it back untouched.
            AdvEditResult _EditResult = aData.EditResult;

            bool _TaskResult = true;
            // Columns written on the plain update path: the edited columns plus Tag, LocalStatus,
            // LastUpdateTime and Repeat, since the per-row steps below can change those four too.
            // The same list builds the update command and later binds its values, so the two must
            // stay in step.
            List<string> _UpdateColumns = new List<string>(aData.Coloums) { JW_Sublink.Tag, JW_Sublink.LocalStatus, JW_Sublink.LastUpdateTime, JW_Sublink.Repeat };
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;
            // Repeat values and the group check after the pass only run when the edited columns
            // include the column named by string 17308.
            bool _NeedRepeat = aData.Coloums.Contains(StringTable.StringTable.GetString(17308));
            // Taken once so every row updated in this run gets the same LastUpdateTime.
            DateTime _UpdateTime = DateTime.Now;
            // Built once from the find string after ReplaceWildcard and shared by all rows.
            // Matching ignores case, and ^ and $ match at line breaks.
            Regex _Regex = new Regex(EditorDBHelper.ReplaceWildcard(aData.FindString), RegexOptions.IgnoreCase | RegexOptions.Multiline);

            #region 登录校验

            // A cancelled command or a failed update-login check ends the run before any row is
            // read. Complate is still called, just as on the normal exit at the end.
            if (aComm.IsCancel || !DataLimit.CheckUpadetLogin(aComm, aKey, EDataType.Sublink))
            {
                aComm.Complate(_EditResult);
                return;
            }

            #endregion

            try
            {
                // Reset before any row is processed so SuccessCount reflects only this run.
                _EditResult.Clear();
                // The unfiltered row count is only the denominator for progress. Unchanged rows
                // also advance the numerator, so the count reaches the total only if the tasks
                // cover every row and nothing is cancelled or fails.
                _TaskTotalCount = BSublink.GetCount(_DBHelper.Conn, null);
                aComm.ReportValue(0, _TaskTotalCount, null);

                #region 数据处理

                // Used as a set of affected group ids: key and value are both GroupUUID, so rows
                // of one group collapse into one entry. For example, three edited rows in group 7
                // leave the single key 7. A ConcurrentDictionary accepts writes from callbacks
                // running at the same time.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                // The callback runs once per task id with its own commands and reader. The
                // counters, flag and group set are captured locals shared by all calls.
                AdvUploadHelper.EachTask(false, aKey, true, JW_Sublink.TableName, 0, (taskUuid) =>
                {
                    try
                    {
                        // A return here leaves only this task's callback, not WordReplaceEdit.
                        // Once _TaskResult is false, each remaining task returns at this point
                        // without reading.
                        if (!_TaskResult) return;
                        if (aComm.IsCancel) return;

                        #region SQL

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        // Limits the select to rows whose column under string key 12488 contains
                        // taskUuid. The same key is used later to bind each row's UUID for the
                        // update.
                        SqlWhere _Where = BSublink.sublinkDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                        _Wheres.Add(_Where);

                        // No column list is passed, and ReaderToModel also gets null, so the model
                        // carries every column when the insert command writes it as a backup.
                        DbCommand _SelectCommand = BSublink.sublinkDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, null);

                        DbCommand _UpdateCommand;
                        // With a backup requested, the edited row is written by an insert instead
                        // of an update. _UpdateCommand therefore holds either kind, and the save
                        // step binds it to match.
                        if (aData.NeedBackup)
                        {
                            _UpdateCommand = BSublink.sublinkDal.GetInsertCommand(_DBHelper.Conn);
                        }
                        else
                        {
                            _UpdateCommand = BSublink.sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                        }

                        // Built once per task and rebound for each row. It runs after each plain
                        // update while EditorConfig.IgnoreTagCheck is zero.
                        DbCommand _DefaultTagCommand = BSublink.sublinkDal.GetDefaultTagCommand(_DBHelper.Conn, 0);

                        #endregion

                        // A null reader is treated as no rows for this task.
                        using (DbDataReader _Reader = BSublink.sublinkDal.ExecuteReader(_SelectCommand))
                        {
                            if (_Reader != null)
                            {
                                while (_Reader.Read())
                                {
                                    // Checked per row, so a cancel or another task's failure stops
                                    // reading mid-stream. The using block still disposes the
                                    // reader on return.
                                    if (!_TaskResult) return;
                                    if (aComm.IsCancel) return;

                                    MSublink _Model = new MSublink();
                                    BSublink.ReaderToModel(_Reader, _Model, null);

                                    #region 替换

                                    // ReplaceWordsInSublink works on _Model and returns false when
                                    // nothing changed. Such rows advance progress only: they are
                                    // not validated, saved or added to SuccessCount.
                                    if (!ReplaceWordsInSublink(_Model, _Regex, aData))
                                    {
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                        continue;
                                    }

                                    #endregion

                                    #region 计算出所有的Rpeat

                                    if (aData.NeedBackup)
                                    {
                                        // Backup path: add defaults are applied and the device
                                        // type is set to mobile. Repeat is recomputed only when
                                        // its column is being edited, and UpdateBak runs last,
                                        // after both have set their fields.
                                        SetAddDefault(aKey, _Model);
                                        _Model.DeviceType = EDeviceType.Mobile;

                                        if (_NeedRepeat) UpdateRepeat(_Model);

                                        UpdateBak(_Model);
                                    }
                                    else
                                    {
                                        // The plain path stamps the shared run time.
                                        // LastUpdateTime is in _UpdateColumns, so the update
                                        // writes it.
                                        _Model.LastUpdateTime = _UpdateTime;

                                        if (_NeedRepeat) UpdateRepeat(_Model);
                                    }

                                    #endregion

                                    #region 有效性检查

                                    //有效性检查
                                    List<ValidResult> _Result = BSublink.ToValid(aKey, _Model, aData.Coloums, true);

                                    //对本地合法性检查列表赋值
                                    List<LocalStatusModel> _StatusModel = null;
                                    // ToValid checks only the edited columns of the changed model.
                                    // Each failure becomes a LocalStatusModel with its column and
                                    // error code. A null or empty result leaves _StatusModel null.
                                    if (_Result != null && _Result.Count > 0)
                                    {
                                        _StatusModel = new List<LocalStatusModel>();
                                        foreach (ValidResult _Item in _Result)
                                        {
                                            LocalStatusModel _Model2 = new LocalStatusModel();
                                            _Model2.ColumnName = _Item.ColumnName;
                                            _Model2.ErrorCode = _Item.ErrorCode;
                                            _StatusModel.Add(_Model2);
                                        }
                                    }
                                    // Stored statuses are merged, not overwritten: entries for
                                    // edited columns are dropped, fresh failures are appended, and
                                    // entries for other columns stay. Example: stored [Title:e1,
                                    // Url:e2], edited [Url], new failure Url:e3 gives [Title:e1,
                                    // Url:e3]; with no new failure it gives [Title:e1].
                                    List<LocalStatusModel> _LocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);

                                    //更新实体时,直接设置需要修改的项
                                    if (_StatusModel != null && _StatusModel.Count > 0)
                                    {
                                        //删除状态已修改列名列表中的修改过的字段的记录
                                        if (_LocalStatus == null) _LocalStatus = new List<LocalStatusModel>();
                                        else _LocalStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));

                                        _LocalStatus.AddRange(_StatusModel); // 并将新的记录加入到状态中
                                    }
                                    else
                                    {
                                        // 有效性检查无无效数据，则删除状态已修改列名列表中的修改过的字段的记录
                                        if (_LocalStatus != null) _LocalStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                    }

                                    //设置本地状态
                                    if (_LocalStatus == null || _LocalStatus.Count == 0)
                                    {
                                        // A missing or emptied list is stored as an empty string,
                                        // not as serialized JSON.
                                        _Model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        _Model.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                                    }

                                    //设置记录级编辑状态
                                    if (_Model.Tag == ETagType.Default) _Model.Tag = ETagType.Update;

                                    //设置分组状态
                                    if (_NeedRepeat || aData.NeedBackup) _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                                    #endregion

                                    #region 保存

                                    // Backup rows are inserted with the whole model bound. Plain
                                    // rows bind the UUID key first and then only _UpdateColumns,
                                    // so a column missing from that list is not written even if
                                    // the edit changed it.
                                    if (aData.NeedBackup)
                                    {
                                        BSublink.sublinkDal.SetParameter(_UpdateCommand, _Model);
                                        BSublink.sublinkDal.ExecuteNonQuery(_UpdateCommand);
                                    }
                                    else
                                    {
                                        BSublink.sublinkDal.SetParameter(_UpdateCommand, StringTable.StringTable.GetString(12488), _Model.UUID);
                                        BSublink.sublinkDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns.ToArray());
                                        BSublink.sublinkDal.ExecuteNonQuery(_UpdateCommand);

                                        // Only on the plain update path, and only while
                                        // IgnoreTagCheck is zero, does a second command run
                                        // against the same UUID after the update. Inserted backup
                                        // rows never get it.
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            BSublink.sublinkDal.SetParameter(_DefaultTagCommand, StringTable.StringTable.GetString(12488), _Model.UUID);
                                            BSublink.sublinkDal.ExecuteNonQuery(_DefaultTagCommand);
                                        }
                                    }

                                    //生成分组依据
                                    if (aData.NeedBackup)
                                    {
                                        // Only inserted backup rows are added to the grid index,
                                        // under their group and row UUID.
                                        _GridAgent.Add(EDataType.Sublink, _Model.GroupUUID, _Model.UUID);
                                    }

                                    //登记树下载标志
                                    _TreeStatus.Add(EDataType.Sublink, _Model.GroupUUID);
                                    // Progress advances for every row read, while SuccessCount
                                    // grows only for rows saved above. Both are raised through
                                    // MyTools.CountIncrement by reference, because they are locals
                                    // captured by the task callbacks.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    MyTools.CountIncrement(ref _EditResult.SuccessCount);

                                    #endregion

                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing task is logged and sets _TaskResult to false. Rows other tasks
                        // have already written stay written, and the method still reaches
                        // Complate.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                        _TaskResult = false;
                    }
                });

                #region 软件分组生成

                // 重复度的分组
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Runs once after all tasks, so each collected group is checked a single time.
                    // It also runs after a failed or cancelled pass, over the groups collected so
                    // far.
                    BSublink.RepeatValid(_DBHelper.Conn, new List<long>(_ParentDic.Keys));
                }

                #endregion

                #endregion

            }
            catch (Exception e)
            {
                // Errors outside the task callbacks, such as from counting rows or RepeatValid,
                // are logged here and do not skip Complate below.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }

            // Reached on every path past the login check, with whatever SuccessCount the pass
            // reached.
            aComm.Complate(_EditResult);
        }

        /// <summary>
        /// 批量新增内容（但单个内容）
        /// </summary>
        public static void WordInsertEdit(TaskCommand aComm, DBKey aKey, WordInsertEditModel aData)
        {
            // Same flow as WordReplaceEdit, with InsertWordsInSublink as the row edit and no
            // regex. The column list, repeat flag and shared timestamp play the same roles.
            Factory.DBHelper _DBHelper = new Factory.DBHelper(aKey);
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = aData.EditResult;

            bool _TaskResult = true;
            List<string> _UpdateColumns = new List<string>(aData.Coloums) { JW_Sublink.Tag, JW_Sublink.LocalStatus, JW_Sublink.LastUpdateTime, JW_Sublink.Repeat };
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;
            bool _NeedRepeat = aData.Coloums.Contains(StringTable.StringTable.GetString(17308));
            DateTime _UpdateTime = DateTime.Now;
            // Collects affected group ids as a set, the same way as in the replace pass. It is
            // read only when repeat or backup is on.
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

            #region 登录校验

            // A cancelled command or a failed login check returns before any row is read, still
            // calling Complate.
            if (aComm.IsCancel || !DataLimit.CheckUpadetLogin(aComm, aKey, EDataType.Sublink))
            {
                aComm.Complate(_EditResult);
                return;
            }

            #endregion

            try
            {
                _EditResult.Clear();
                // The unfiltered row count serves only as the progress total.
                _TaskTotalCount = BSublink.GetCount(_DBHelper.Conn, null);
                aComm.ReportValue(0, _TaskTotalCount, null);

                #region 数据处理

                // One callback per task id. A failure sets _TaskResult, and the remaining tasks
                // then return at their first check.
                AdvUploadHelper.EachTask(false, aKey, true, JW_Sublink.TableName, 0, (taskUuid) =>
                {
                    try
                    {
                        if (!_TaskResult) return;
                        if (aComm.IsCancel) return;

                        #region SQL

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        // Selects the rows matching taskUuid under string key 12488, the key later
                        // used to bind the row UUID.
                        SqlWhere _Where = BSublink.sublinkDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                        _Wheres.Add(_Where);

                        DbCommand _SelectCommand = BSublink.sublinkDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, null);

                        DbCommand _UpdateCommand;
                        // A backup request turns the save into an insert of the whole model
                        // instead of a column update.
                        if (aData.NeedBackup)
                        {
                            _UpdateCommand = BSublink.sublinkDal.GetInsertCommand(_DBHelper.Conn);
                        }
                        else
                        {
                            _UpdateCommand = BSublink.sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                        }

                        // Built once per task and rebound per row, for use after plain updates.
                        DbCommand _DefaultTagCommand = BSublink.sublinkDal.GetDefaultTagCommand(_DBHelper.Conn, 0);

                        #endregion

                        using (DbDataReader _Reader = BSublink.sublinkDal.ExecuteReader(_SelectCommand))
                        {
                            if (_Reader != null)
                            {
                                while (_Reader.Read())
                                {
                                    if (!_TaskResult) return;
                                    if (aComm.IsCancel) return;

                                    MSublink _Model = new MSublink();
                                    BSublink.ReaderToModel(_Reader, _Model, null);

                                    // Rows where InsertWordsInSublink reports no change only
                                    // advance progress and are not saved.
                                    if (!InsertWordsInSublink(_Model, aData))
                                    {
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                        continue;
                                    }

                                    #region 计算出所有的Rpeat

                                    if (aData.NeedBackup)
                                    {
                                        //需要备份时,必定是进行了批量为空的插入,因为其他无法生成唯一数据
                                        SetAddDefault(aKey, _Model);
                                        // The backup row is prepared with add defaults and a
                                        // mobile device type before repeat and UpdateBak run.
                                        _Model.DeviceType = EDeviceType.Mobile;

                                        // 计算出所有URL
                                        if (_NeedRepeat) UpdateRepeat(_Model);

                                        //计算
                                        UpdateBak(_Model);
                                    }
                                    else
                                    {
                                        // Plain rows get the run's shared timestamp, which is
                                        // written because LastUpdateTime is in _UpdateColumns.
                                        _Model.LastUpdateTime = _UpdateTime;

                                        // 计算出所有URL
                                        if (_NeedRepeat) UpdateRepeat(_Model);
                                    }

                                    #endregion

                                    #region 有效性检查

                                    //有效性检查
                                    List<ValidResult> _Result = BSublink.ToValid(aKey, _Model, aData.Coloums, true);

                                    //对本地合法性检查列表赋值
                                    List<LocalStatusModel> _StatusModel = null;
                                    // Each validation failure on the edited columns becomes a
                                    // status entry with its column and error code.
                                    if (_Result != null && _Result.Count > 0)
                                    {
                                        _StatusModel = new List<LocalStatusModel>();
                                        foreach (ValidResult _Item in _Result)
                                        {
                                            LocalStatusModel _Model2 = new LocalStatusModel();
                                            _Model2.ColumnName = _Item.ColumnName;
                                            _Model2.ErrorCode = _Item.ErrorCode;
                                            _StatusModel.Add(_Model2);
                                        }
                                    }
                                    // Merges with stored statuses. For example, stored [Url:e2]
                                    // with edited [Title] and no failure keeps [Url:e2], while a
                                    // failure Title:e4 gives [Url:e2, Title:e4].
                                    List<LocalStatusModel> _LocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);

                                    //更新实体时,直接设置需要修改的项
                                    if (_StatusModel != null && _StatusModel.Count > 0)
                                    {
                                        //删除状态已修改列名列表中的修改过的字段的记录
                                        if (_LocalStatus == null) _LocalStatus = new List<LocalStatusModel>();
                                        else _LocalStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));

                                        _LocalStatus.AddRange(_StatusModel); // 并将新的记录加入到状态中
                                    }
                                    else
                                    {
                                        // 有效性检查无无效数据，则删除状态已修改列名列表中的修改过的字段的记录
                                        if (_LocalStatus != null) _LocalStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                    }

                                    //设置本地状态
                                    if (_LocalStatus == null || _LocalStatus.Count == 0)
                                    {
                                        // No remaining entries means an empty string is stored.
                                        _Model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        _Model.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                                    }

                                    //设置记录级编辑状态
                                    if (_Model.Tag == ETagType.Default) _Model.Tag = ETagType.Update;

                                    //设置分组状态
                                    if (_NeedRepeat || aData.NeedBackup) _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                    // Tag and group are set before the write, in the same order as
                                    // in the replace pass, so both reach the saved row.
                                    if (aData.NeedBackup)
                                    {
                                        BSublink.sublinkDal.SetParameter(_UpdateCommand, _Model);
                                        BSublink.sublinkDal.ExecuteNonQuery(_UpdateCommand);
                                    }
                                    else
                                    {
                                        // The UUID key is bound before the column values. The
                                        // values use the same _UpdateColumns list the command was
                                        // built from.
                                        BSublink.sublinkDal.SetParameter(_UpdateCommand, StringTable.StringTable.GetString(12488), _Model.UUID);

                                        #region 保存

                                        BSublink.sublinkDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns.ToArray());
                                        BSublink.sublinkDal.ExecuteNonQuery(_UpdateCommand);

                                        // Runs against the same UUID only on the plain update path
                                        // and only while IgnoreTagCheck is zero.
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            BSublink.sublinkDal.SetParameter(_DefaultTagCommand, StringTable.StringTable.GetString(12488), _Model.UUID);
                                            BSublink.sublinkDal.ExecuteNonQuery(_DefaultTagCommand);
                                        }

                                        #endregion
                                    }

                                    //生成分组依据
                                    if (aData.NeedBackup)
                                    {
                                        // Only inserted backup rows are added to the grid index.
                                        _GridAgent.Add(EDataType.Sublink, _Model.GroupUUID, _Model.UUID);
                                    }

                                    //登记树下载标志
                                    _TreeStatus.Add(EDataType.Sublink, _Model.GroupUUID);
                                    // Unchanged rows also advance progress. SuccessCount counts
                                    // only rows written here.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    MyTools.CountIncrement(ref _EditResult.SuccessCount);

                                    #endregion

                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs the failure and stops the remaining tasks through _TaskResult. Rows
                        // already written are kept.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                        _TaskResult = false;
                    }
                });

                #region 软件分组生成


                // 重复度的分组
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Runs once over the collected groups after every task, including after a
                    // failed or cancelled pass.
                    BSublink.RepeatValid(_DBHelper.Conn, new List<long>(_ParentDic.Keys));
                }

                #endregion

                #endregion
            }
            catch (Exception e)
            {
                // Errors from counting, EachTask or RepeatValid are logged, and Complate below
                // still runs.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }

            // Reached on every path past the login check.
            aComm.Complate(_EditResult);
        }

        /// <summary>
        /// 批量删除内容
        /// </summary>
        public static void WordDeleteEdit(TaskCommand aComm, DBKey aKey, WordDeleteEditModel aData)
        {
            // Shares the outer flow of the other two passes, but it never inserts backups, never
            // recomputes repeat values and never calls RepeatValid. Rows are always updated in
            // place.
            Factory.DBHelper _DBHelper = new Factory.DBHelper(aKey);
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = aData.EditResult;

            bool _TaskResult = true;
            // Only Tag and LocalStatus are added to the edited columns, so a delete does not write
            // LastUpdateTime or Repeat.
            List<string> _UpdateColumns = new List<string>(aData.Coloums) { JW_Sublink.Tag, JW_Sublink.LocalStatus };
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;

            #region 登录校验

            if (aComm.IsCancel || !DataLimit.CheckUpadetLogin(aComm, aKey, EDataType.Sublink))
            {
                aComm.Complate(_EditResult);
                return;
            }

            #endregion

            try
            {
                _EditResult.Clear();
                // The unfiltered row count serves only as the progress total.
                _TaskTotalCount = BSublink.GetCount(_DBHelper.Conn, null);
                aComm.ReportValue(0, _TaskTotalCount, null);

                #region 数据处理

                // Narrows the select to the edited columns plus what the save needs: UUID for
                // binding, GroupUUID for tree status, and Tag and LocalStatus for the status
                // merge. Built once outside the callbacks and shared by all tasks.
                SqlColumn[] _SelectColumns = AdvUploadHelper.GetSelectColumns(new List<string>(aData.Coloums) { JW_Sublink.UUID, JW_Sublink.GroupUUID, JW_Sublink.Tag, JW_Sublink.LocalStatus }.ToArray());

                AdvUploadHelper.EachTask(false, aKey, true, JW_Sublink.TableName, 0, (taskUuid) =>
                {
                    try
                    {
                        if (!_TaskResult) return;
                        if (aComm.IsCancel) return;

                        #region SQL

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        SqlWhere _Where = BSublink.sublinkDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                        _Wheres.Add(_Where);

                        // Unlike the other passes, the select gets _SelectColumns, and
                        // ReaderToModel below gets the same array. Fields outside it stay as new
                        // MSublink left them.
                        DbCommand _SelectCommand = BSublink.sublinkDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                        // Always a column update, since this pass has no backup branch.
                        DbCommand _UpdateCommand = BSublink.sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                        DbCommand _DefaultTagCommand = BSublink.sublinkDal.GetDefaultTagCommand(_DBHelper.Conn, 0);

                        #endregion

                        using (DbDataReader _Reader = BSublink.sublinkDal.ExecuteReader(_SelectCommand))
                        {
                            if (_Reader != null)
                            {
                                while (_Reader.Read())
                                {
                                    if (!_TaskResult) return;
                                    if (aComm.IsCancel) return;

                                    MSublink _Model = new MSublink();
                                    BSublink.ReaderToModel(_Reader, _Model, _SelectColumns);

                                    #region 替换

                                    // DeleteWordsInSublink returns false when the row has nothing
                                    // to remove. Those rows only advance progress.
                                    if (!DeleteWordsInSublink(_Model, aData))
                                    {
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                        continue;
                                    }

                                    #endregion

                                    #region 有效性检查

                                    //有效性检查
                                    List<ValidResult> _Result = BSublink.ToValid(aKey, _Model, aData.Coloums, true);

                                    //对本地合法性检查列表赋值
                                    List<LocalStatusModel> _StatusModel = null;
                                    // Each validation failure on the edited columns becomes a
                                    // status entry with its column and error code.
                                    if (_Result != null && _Result.Count > 0)
                                    {
                                        _StatusModel = new List<LocalStatusModel>();
                                        foreach (ValidResult _Item in _Result)
                                        {
                                            LocalStatusModel _Model2 = new LocalStatusModel();
                                            _Model2.ColumnName = _Item.ColumnName;
                                            _Model2.ErrorCode = _Item.ErrorCode;
                                            _StatusModel.Add(_Model2);
                                        }
                                    }
                                    // Merges with stored statuses, since Tag and LocalStatus were
                                    // loaded by the narrowed select. Entries for edited columns
                                    // are replaced, and all others are kept.
                                    List<LocalStatusModel> _LocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);

                                    //更新实体时,直接设置需要修改的项
                                    if (_StatusModel != null && _StatusModel.Count > 0)
                                    {
                                        //删除状态已修改列名列表中的修改过的字段的记录
                                        if (_LocalStatus == null) _LocalStatus = new List<LocalStatusModel>();
                                        else _LocalStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));

                                        _LocalStatus.AddRange(_StatusModel); // 并将新的记录加入到状态中
                                    }
                                    else
                                    {
                                        // 有效性检查无无效数据，则删除状态已修改列名列表中的修改过的字段的记录
                                        if (_LocalStatus != null) _LocalStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                    }

                                    //设置本地状态
                                    if (_LocalStatus == null || _LocalStatus.Count == 0)
                                    {
                                        // No remaining entries means an empty string is stored.
                                        _Model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        _Model.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                                    }

                                    //设置记录级编辑状态
                                    if (_Model.Tag == ETagType.Default) _Model.Tag = ETagType.Update;
                                    // The UUID key is bound before the column values, as in the
                                    // other passes.
                                    BSublink.sublinkDal.SetParameter(_UpdateCommand, StringTable.StringTable.GetString(12488), _Model.UUID);

                                    #endregion

                                    #region 保存

                                    // Only _UpdateColumns are bound, and every one of them was in
                                    // the narrowed select, so fields that were never loaded are
                                    // not written back.
                                    BSublink.sublinkDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns.ToArray());
                                    BSublink.sublinkDal.ExecuteNonQuery(_UpdateCommand);

                                    // Runs against the same UUID while IgnoreTagCheck is zero.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        BSublink.sublinkDal.SetParameter(_DefaultTagCommand, StringTable.StringTable.GetString(12488), _Model.UUID);
                                        BSublink.sublinkDal.ExecuteNonQuery(_DefaultTagCommand);
                                    }

                                    // Tree status is registered for the group. No grid index entry
                                    // is added, since nothing is inserted.
                                    _TreeStatus.Add(EDataType.Sublink, _Model.GroupUUID);
                                    // Progress counts every row read, and SuccessCount counts only
                                    // rows written.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    MyTools.CountIncrement(ref _EditResult.SuccessCount);

                                    #endregion

                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs the failure and sets _TaskResult, so the remaining tasks return
                        // early. Rows already written stay.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                        _TaskResult = false;
                    }
                });

                #endregion

            }
            catch (Exception e)
            {
                // Errors from counting or EachTask are logged, and Complate still runs.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }

            // Reached on every path past the login check.
            aComm.Complate(_EditResult);
        }
        #endregion
    }
}
