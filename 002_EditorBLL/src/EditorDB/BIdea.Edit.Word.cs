/*
 * Three bulk text edits over idea rows share one pipeline: inserting text, deleting text, and an
 * edit whose mode is chosen by SearchType. Each method checks its request and builds the update
 * column list. It then hands ParallelService.ForeachTask a batch callback that selects the rows
 * matching a taskUuid, lets a word helper change each row, and writes back the changed rows. A
 * changed row is written either as a new row through the insert command (NeedBackup) or as an
 * in-place update of the chosen columns. After each write, validation errors for the edited
 * columns replace that row's stored LocalStatus entries, a Default tag becomes Update, and the
 * group is marked in the tree status. Progress, success and fail counts go to aComm and
 * _EditResult, and the touched group ids come back in the result.
 */
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    public static partial class BIdea
    {
        /// <summary>
        /// 根据条件批量插入内容至数据
        /// </summary>
        public static advEditResultModel Edit_WordInsert(TaskCommand aComm, DBHelper _DBHelper, WordInsertEditModel aData, DBKey aKey, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            // Inserts aData.InsertString into the chosen columns of every record that InsertWords
            // changes. An empty column list or whitespace-only content is rejected with code 2
            // before any task starts.
            if (aData.Coloums == null || aData.Coloums.Count == 0) { return new advEditResultModel(2, "请选择需要编辑的列(界面错误)"); }
            if (string.IsNullOrWhiteSpace(aData.InsertString)) { return new advEditResultModel(2, "插入的内容不能为空"); }
            // One timestamp is taken before any batch starts, so every row updated in place by
            // this call gets the same LastUpdateTime, whichever batch it falls in.
            DateTime tUpdateTime = DateTime.Now;
            List<string> tUpdateColumns = new List<string>();
            if (aData.NeedBackup == false)
            {
                // Without a backup, the list is the status, tag, time and repeat columns, and the
                // loop below adds the edited columns. GetUpdateCommand and SetParameter both
                // receive this same list, so it must not change after the tasks start.
                tUpdateColumns = new List<string> { JW_Idea.LocalStatus, JW_Idea.Tag, JW_Idea.LastUpdateTime, JW_Idea.Repeat };
            }
            //判断是否需要重复性验证
            bool tNeedRepeat = false;
            // One pass does two jobs. It notes whether Title is among the edited columns, which
            // turns on the repeat refresh and the group collection. On the update path it also
            // appends each edited column after the four fixed ones. Example: Coloums [Title,
            // Content] without backup gives LocalStatus, Tag, LastUpdateTime, Repeat, Title,
            // Content. With NeedBackup the list stays empty, because the insert command is built
            // and bound without it.
            foreach (string key in aData.Coloums)
            {
                if (key == JW_Idea.Title)
                {
                    tNeedRepeat = true;
                }
                if (aData.NeedBackup == false)
                {
                    tUpdateColumns.Add(key);
                }
            }
            int tTaskCurrentCount = 0;
            int tTaskTotalCount = 0;
            // Used as a set of GroupUUIDs: key and value are equal, so a group written by many
            // rows or many batches appears once in the returned list. The constructor arguments
            // are concurrency level 3 and initial capacity 500.
            ConcurrentDictionary<long, long> tParentDic = new ConcurrentDictionary<long, long>(3, 500);
            // Shared failure flag, cleared by the catch block of any batch. Every later batch and
            // every remaining row checks it and stops, so one exception halts the rest of the
            // edit.
            bool tTaskResult = true;
            // tTaskCurrentCount and tTaskTotalCount are passed as out arguments and are also
            // captured by both lambdas, which refer to the same variables. Whatever ForeachTask
            // writes into them is therefore what the progress reports and the fail count read. The
            // first lambda receives a taskUuid that narrows its select. The second runs on
            // completion and ignores resultCount.
            ParallelService.ForeachTask(_DBHelper.Conn, aComm, (taskUuid) =>
            {
                try
                {
                    // Checked on entry, so a batch that starts after a failure or a cancel does no
                    // database work at all.
                    if (tTaskResult == false) { return; }
                    if (aComm.IsCancel) { return; }
                    //根据Uuid范围，读取数据
                    List<SqlWhere> tWheres = new List<SqlWhere>();
                    // The select is restricted with a contain condition on taskUuid under the name
                    // returned by StringTable.GetString(12488). The same name keys the update and
                    // tag parameters further down.
                    SqlWhere tWhere0 = ideaDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    tWheres.Add(tWhere0);
                    DbCommand tSelCom = ideaDal.GetSelectCommand(_DBHelper.Conn, tWheres, null, null);
                    DbCommand tComm = default(DbCommand);
                    // The commands are built once per batch and reused for every row, which only
                    // rebinds parameters. Backup mode inserts a whole new row; otherwise the
                    // update is limited to tUpdateColumns.
                    if (aData.NeedBackup) { tComm = ideaDal.GetInsertCommand(_DBHelper.Conn); }
                    else { tComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, tUpdateColumns.ToArray()); }
                    // Built in both modes, but executed only on the update path and only when
                    // IgnoreTagCheck is 0.
                    DbCommand tTagCom = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                    using (DbDataReader tRead = ideaDal.ExecuteReader(tSelCom))
                    {
                        // A null reader means the batch yields nothing: it ends without error and
                        // without any progress report.
                        if (tRead != null)
                        {
                            while (tRead.Read())
                            {
                                // Rechecked per row, so a failure in another batch or a cancel
                                // stops this loop mid-read. The return leaves the lambda, and the
                                // using block still disposes the reader.
                                if (tTaskResult == false) { return; }
                                if (aComm.IsCancel) { return; }
                                MIdea tModel = new MIdea();
                                // A fresh model for each row, so no field from the previous row is
                                // carried into this row's write.
                                ReaderToModel(tRead, tModel, null);
                                // InsertWords receives the model and the request; false means the
                                // row has nothing to write. Such a row advances progress but not
                                // SuccessCount, so it ends up in FailCount. Example, starting from
                                // zero: 100 rows with 70 changed gives SuccessCount 70 and
                                // FailCount 30.
                                if (InsertWords(tModel, aData) == false)
                                {
                                    MyTools.CountIncrement(ref tTaskCurrentCount);
                                    aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                    continue;
                                }
                                #region 更新数据
                                // On the backup path, SetAddDefault and UpdateBak prepare the
                                // model before the insert command writes it. The repeat refresh
                                // runs between those two calls, and only when Title is edited.
                                if (aData.NeedBackup) { SetAddDefault(aKey, tModel); if (tNeedRepeat) { UpdateRepeat(tModel); } UpdateBak(tModel); }
                                else
                                {
                                    // The shared timestamp reaches the database because
                                    // LastUpdateTime is one of the fixed update columns.
                                    tModel.LastUpdateTime = tUpdateTime;
                                    if (tNeedRepeat) { UpdateRepeat(tModel); }
                                }
                                //验证合法性
                                List<ValidResult> tValidResult = ToValid(aKey, tModel, aData.Coloums, true);
                                // Stays null when validation finds nothing; the merge below then
                                // only removes old entries.
                                List<LocalStatusModel> tLocalStatus = null;
                                if (tValidResult != null && tValidResult.Count > 0)
                                {
                                    tLocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult ev in tValidResult) { LocalStatusModel zStatus = new LocalStatusModel(); zStatus.ColumnName = ev.ColumnName; zStatus.ErrorCode = ev.ErrorCode; tLocalStatus.Add(zStatus); }
                                }
                                // LocalStatus holds a JSON list of per-column error codes.
                                // Existing entries for the edited columns are dropped and fresh
                                // errors for them are added; entries for other columns are kept.
                                // Example: stored [Title:e1, Content:e2], Coloums [Title], new
                                // error Title:e3 gives [Content:e2, Title:e3]; with no new error
                                // it gives [Content:e2].
                                List<LocalStatusModel> tStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(tModel.LocalStatus);
                                if (tLocalStatus != null && tLocalStatus.Count > 0)//添加
                                {
                                    if (tStatus == null) { tStatus = new List<LocalStatusModel>(); }
                                    else
                                    {
                                        tStatus.RemoveAll((e) =>
                                        {
                                            return aData.Coloums.Contains(e.ColumnName);
                                        });
                                    }
                                    tStatus.AddRange(tLocalStatus);
                                }
                                else if (tStatus != null)//Remove
                                {
                                    tStatus.RemoveAll((e) =>
                                    {
                                        return aData.Coloums.Contains(e.ColumnName);
                                    });
                                }
                                // An empty or missing list is stored as an empty string, not as an
                                // empty JSON array.
                                if (tStatus == null || tStatus.Count == 0) { tModel.LocalStatus = ""; }
                                else
                                {
                                    tModel.LocalStatus = JsonHelper.SerializeObject(tStatus);
                                }
                                //修改标记信息
                                if (tModel.Tag == ETagType.Default)
                                {
                                    // Only a Default tag is promoted to Update; any other tag the
                                    // row already has stays as it is.
                                    tModel.Tag = ETagType.Update;
                                }
                                if (tNeedRepeat || aData.NeedBackup)
                                {
                                    // A group is recorded when titles were edited or when a new
                                    // row was inserted; these ids go back to the caller in the
                                    // result.
                                    tParentDic[tModel.GroupUUID] = tModel.GroupUUID;
                                }
                                if (aData.NeedBackup)
                                {
                                    // The insert binds the whole model, so tUpdateColumns plays no
                                    // part on this path.
                                    ideaDal.SetParameter(tComm, tModel);
                                    ideaDal.ExecuteNonQuery(tComm);
                                }
                                else
                                {
                                    // The row is matched by its UUID. Then only the columns in
                                    // tUpdateColumns are bound, using the same list the command
                                    // was built with, so the two must not diverge.
                                    ideaDal.SetParameter(tComm, StringTable.StringTable.GetString(12488), tModel.UUID);
                                    ideaDal.SetParameter(tComm, tModel, tUpdateColumns.ToArray());
                                    ideaDal.ExecuteNonQuery(tComm);
                                    // The tag command runs after the update for the same UUID,
                                    // unless the config switch IgnoreTagCheck is nonzero.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        ideaDal.SetParameter(tTagCom, StringTable.StringTable.GetString(12488), tModel.UUID);
                                        ideaDal.ExecuteNonQuery(tTagCom);
                                    }
                                }
                                if (aData.NeedBackup)
                                {
                                    // Only a row written through the insert command is registered
                                    // with the grid index, under its group and its UUID.
                                    _GridAgent.Add(EDataType.Idea, tModel.GroupUUID, tModel.UUID);
                                }
                                // Each written row marks its group in the tree status, whichever
                                // path wrote it.
                                _TreeStatus.Add(EDataType.Idea, tModel.GroupUUID);
                                #endregion
                                // Progress and success advance only after the writes returned. A
                                // row whose write threw is never added to SuccessCount.
                                MyTools.CountIncrement(ref tTaskCurrentCount);
                                aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                MyTools.CountIncrement(ref _EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and the flag cleared rather than rethrown, so the
                    // lambda returns normally to ForeachTask.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    tTaskResult = false;
                }
            }, (resultCount) =>
            {
                // The completion callback sets progress to its full value. It then derives
                // FailCount as total minus successes, which covers unchanged rows, rows never
                // reached after a failure or cancel, and any row whose write threw.
                aComm.ReportValue(tTaskTotalCount, tTaskTotalCount, null);
                _EditResult.FailCount = tTaskTotalCount - _EditResult.SuccessCount;
            }, out tTaskCurrentCount, out tTaskTotalCount);
            // Code 0 is returned whenever the input checks passed, even after a logged failure. It
            // carries the summary from _EditResult and the collected group ids.
            return new advEditResultModel(0, _EditResult.GetResult(), tParentDic.Keys.ToList());
        }
        /// <summary>
        /// 根据条件批量删除内容至数据
        /// </summary>
        public static advEditResultModel Edit_WordDelete(TaskCommand aComm, DBHelper _DBHelper, WordDeleteEditModel aData, DBKey aKey, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            // Removes aData.SearchValue from the chosen columns through ClearWords and otherwise
            // runs the same pipeline as the insert edit. An empty column list or blank search text
            // returns code 2 before any database work.
            if (aData.Coloums == null || aData.Coloums.Count == 0) { return new advEditResultModel(2, "请选择需要编辑的列(界面错误)"); }
            if (string.IsNullOrWhiteSpace(aData.SearchValue)) { return new advEditResultModel(2, "删除的内容不能为空"); }
            DateTime tUpdateTime = DateTime.Now;
            List<string> tUpdateColumns = new List<string>();
            if (aData.NeedBackup == false)
            {
                // As in the insert edit, the update list is the fixed columns and the edited ones.
                tUpdateColumns = new List<string> { JW_Idea.LocalStatus, JW_Idea.Tag, JW_Idea.LastUpdateTime, JW_Idea.Repeat };
            }
            //判断是否需要重复性验证
            bool tNeedRepeat = false;
            // Editing Title turns on the repeat refresh and the group collection. Without backup,
            // each edited column joins the update list after the fixed ones.
            foreach (string key in aData.Coloums)
            {
                if (key == JW_Idea.Title)
                {
                    tNeedRepeat = true;
                }
                if (aData.NeedBackup == false)
                {
                    tUpdateColumns.Add(key);
                }
            }
            int tTaskCurrentCount = 0;
            int tTaskTotalCount = 0;
            ConcurrentDictionary<long, long> tParentDic = new ConcurrentDictionary<long, long>(3, 500);
            bool tTaskResult = true;
            // The batch callback matches the insert edit; only the per-row helper differs.
            ParallelService.ForeachTask(_DBHelper.Conn, aComm, (taskUuid) =>
            {
                try
                {
                    if (tTaskResult == false) { return; }
                    if (aComm.IsCancel) { return; }
                    //根据Uuid范围，读取数据
                    List<SqlWhere> tWheres = new List<SqlWhere>();
                    SqlWhere tWhere0 = ideaDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    tWheres.Add(tWhere0);
                    DbCommand tSelCom = ideaDal.GetSelectCommand(_DBHelper.Conn, tWheres, null, null);
                    DbCommand tComm = default(DbCommand);
                    if (aData.NeedBackup) { tComm = ideaDal.GetInsertCommand(_DBHelper.Conn); }
                    else { tComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, tUpdateColumns.ToArray()); }
                    DbCommand tTagCom = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                    using (DbDataReader tRead = ideaDal.ExecuteReader(tSelCom))
                    {
                        if (tRead != null)
                        {
                            while (tRead.Read())
                            {
                                if (tTaskResult == false) { return; }
                                if (aComm.IsCancel) { return; }
                                MIdea tModel = new MIdea();
                                ReaderToModel(tRead, tModel, null);
                                // ClearWords decides whether the row changed. Unchanged rows count
                                // as progress and later as failures in FailCount, never as
                                // successes.
                                if (ClearWords(tModel, aData) == false)
                                {
                                    MyTools.CountIncrement(ref tTaskCurrentCount);
                                    aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                    continue;
                                }
                                #region 更新数据
                                // Backup writes a new row prepared by SetAddDefault and UpdateBak.
                                // Otherwise the row keeps its UUID and gets the shared timestamp.
                                if (aData.NeedBackup) { SetAddDefault(aKey, tModel); if (tNeedRepeat) { UpdateRepeat(tModel); } UpdateBak(tModel); }
                                else
                                {
                                    tModel.LastUpdateTime = tUpdateTime;
                                    if (tNeedRepeat) { UpdateRepeat(tModel); }
                                }
                                // Validation covers only the edited columns, and its results
                                // replace only those columns' entries in LocalStatus.
                                List<ValidResult> tValidResult = ToValid(aKey, tModel, aData.Coloums, true);
                                List<LocalStatusModel> tLocalStatus = null;
                                if (tValidResult != null && tValidResult.Count > 0)
                                {
                                    tLocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult ev in tValidResult) { LocalStatusModel zStatus = new LocalStatusModel(); zStatus.ColumnName = ev.ColumnName; zStatus.ErrorCode = ev.ErrorCode; tLocalStatus.Add(zStatus); }
                                }
                                List<LocalStatusModel> tStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(tModel.LocalStatus);
                                if (tLocalStatus != null && tLocalStatus.Count > 0)//添加
                                {
                                    if (tStatus == null) { tStatus = new List<LocalStatusModel>(); }
                                    else
                                    {
                                        tStatus.RemoveAll((e) =>
                                        {
                                            return aData.Coloums.Contains(e.ColumnName);
                                        });
                                    }
                                    tStatus.AddRange(tLocalStatus);
                                }
                                else if (tStatus != null)//Remove
                                {
                                    tStatus.RemoveAll((e) =>
                                    {
                                        return aData.Coloums.Contains(e.ColumnName);
                                    });
                                }
                                // As in the insert edit, an empty status list becomes an empty
                                // string.
                                if (tStatus == null || tStatus.Count == 0) { tModel.LocalStatus = ""; }
                                else
                                {
                                    tModel.LocalStatus = JsonHelper.SerializeObject(tStatus);
                                }
                                //修改标记信息
                                if (tModel.Tag == ETagType.Default)
                                {
                                    tModel.Tag = ETagType.Update;
                                }
                                if (tNeedRepeat || aData.NeedBackup)
                                {
                                    // Group ids are collected only for title edits or backups, the
                                    // cases whose ids are returned to the caller.
                                    tParentDic[tModel.GroupUUID] = tModel.GroupUUID;
                                }
                                if (aData.NeedBackup)
                                {
                                    ideaDal.SetParameter(tComm, tModel);
                                    ideaDal.ExecuteNonQuery(tComm);
                                }
                                else
                                {
                                    // The update is keyed by UUID, and the parameters bound from
                                    // tUpdateColumns must match the column list the command was
                                    // built with.
                                    ideaDal.SetParameter(tComm, StringTable.StringTable.GetString(12488), tModel.UUID);
                                    ideaDal.SetParameter(tComm, tModel, tUpdateColumns.ToArray());
                                    ideaDal.ExecuteNonQuery(tComm);
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        ideaDal.SetParameter(tTagCom, StringTable.StringTable.GetString(12488), tModel.UUID);
                                        ideaDal.ExecuteNonQuery(tTagCom);
                                    }
                                }
                                if (aData.NeedBackup)
                                {
                                    _GridAgent.Add(EDataType.Idea, tModel.GroupUUID, tModel.UUID);
                                }
                                // The tree status is flagged for the group whichever path wrote
                                // the row.
                                _TreeStatus.Add(EDataType.Idea, tModel.GroupUUID);
                                #endregion
                                MyTools.CountIncrement(ref tTaskCurrentCount);
                                aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                MyTools.CountIncrement(ref _EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Clearing the flag stops the remaining batches and rows; the method still
                    // returns code 0 afterwards.
                    tTaskResult = false;
                }
            }, (resultCount) =>
            {
                aComm.ReportValue(tTaskTotalCount, tTaskTotalCount, null);
                // Example, starting from zero: 50 rows in total, 10 cleared, 5 unchanged, then an
                // exception. That gives SuccessCount 10 and FailCount 40.
                _EditResult.FailCount = tTaskTotalCount - _EditResult.SuccessCount;
            }, out tTaskCurrentCount, out tTaskTotalCount);
            // The returned ids are the distinct groups collected by every batch that ran.
            return new advEditResultModel(0, _EditResult.GetResult(), tParentDic.Keys.ToList());
        }
        /// <summary>
        /// 根据条件批量内容至替换
        /// </summary>
        public static advEditResultModel Edit_WordCommon(TaskCommand aComm, DBHelper _DBHelper, WordCommonEditModel aData, DBKey aKey, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            // Applies a SearchType-dependent edit through ApplyWordEdits and otherwise follows the
            // insert edit step for step.
            if (aData.Coloums == null || aData.Coloums.Count == 0) { return new advEditResultModel(2, "请选择需要编辑的列(界面错误)"); }
            // Each SearchType needs its own text: 0 needs RowBegin, 1 needs RowEnd, 2 needs
            // AllValue. Any other SearchType value passes these checks with no text required.
            if (aData.SearchType == 0 && string.IsNullOrWhiteSpace(aData.RowBegin)) { return new advEditResultModel(2, "删除的开始内容不能为空"); }
            if (aData.SearchType == 1 && string.IsNullOrWhiteSpace(aData.RowEnd)) { return new advEditResultModel(2, "删除的最终内容不能为空"); }
            if (aData.SearchType == 2 && string.IsNullOrWhiteSpace(aData.AllValue)) { return new advEditResultModel(2, "删除的全部内容不能为空"); }
            DateTime tUpdateTime = DateTime.Now;
            List<string> tUpdateColumns = new List<string>();
            if (aData.NeedBackup == false)
            {
                // The update list is the fixed columns and the edited ones, as in the insert edit.
                tUpdateColumns = new List<string> { JW_Idea.LocalStatus, JW_Idea.Tag, JW_Idea.LastUpdateTime, JW_Idea.Repeat };
            }
            //判断是否需要重复性验证
            bool tNeedRepeat = false;
            // The Title check and the column appends work as in the other two edits.
            foreach (string key in aData.Coloums)
            {
                if (key == JW_Idea.Title)
                {
                    tNeedRepeat = true;
                }
                if (aData.NeedBackup == false)
                {
                    tUpdateColumns.Add(key);
                }
            }
            int tTaskCurrentCount = 0;
            int tTaskTotalCount = 0;
            ConcurrentDictionary<long, long> tParentDic = new ConcurrentDictionary<long, long>(3, 500);
            bool tTaskResult = true;
            // The shared flag, the counters and the group set declared above are captured by both
            // callbacks, as in the other two edits.
            ParallelService.ForeachTask(_DBHelper.Conn, aComm, (taskUuid) =>
            {
                try
                {
                    if (tTaskResult == false) { return; }
                    if (aComm.IsCancel) { return; }
                    //根据Uuid范围，读取数据
                    List<SqlWhere> tWheres = new List<SqlWhere>();
                    SqlWhere tWhere0 = ideaDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    tWheres.Add(tWhere0);
                    DbCommand tSelCom = ideaDal.GetSelectCommand(_DBHelper.Conn, tWheres, null, null);
                    DbCommand tComm = default(DbCommand);
                    if (aData.NeedBackup) { tComm = ideaDal.GetInsertCommand(_DBHelper.Conn); }
                    else { tComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, tUpdateColumns.ToArray()); }
                    DbCommand tTagCom = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                    using (DbDataReader tRead = ideaDal.ExecuteReader(tSelCom))
                    {
                        if (tRead != null)
                        {
                            while (tRead.Read())
                            {
                                if (tTaskResult == false) { return; }
                                if (aComm.IsCancel) { return; }
                                MIdea tModel = new MIdea();
                                ReaderToModel(tRead, tModel, null);
                                // ApplyWordEdits returns false when the row needs no write; such a
                                // row only advances progress.
                                if (ApplyWordEdits(tModel, aData) == false)
                                {
                                    MyTools.CountIncrement(ref tTaskCurrentCount);
                                    aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                    continue;
                                }
                                #region 更新数据
                                // Title edits refresh the repeat data on both paths before
                                // validation runs.
                                if (aData.NeedBackup) { SetAddDefault(aKey, tModel); if (tNeedRepeat) { UpdateRepeat(tModel); } UpdateBak(tModel); }
                                else
                                {
                                    tModel.LastUpdateTime = tUpdateTime;
                                    if (tNeedRepeat) { UpdateRepeat(tModel); }
                                }
                                // Validation results for the edited columns become LocalStatus
                                // entries holding the column name and the error code.
                                List<ValidResult> tValidResult = ToValid(aKey, tModel, aData.Coloums, true);
                                List<LocalStatusModel> tLocalStatus = null;
                                if (tValidResult != null && tValidResult.Count > 0)
                                {
                                    tLocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult ev in tValidResult) { LocalStatusModel zStatus = new LocalStatusModel(); zStatus.ColumnName = ev.ColumnName; zStatus.ErrorCode = ev.ErrorCode; tLocalStatus.Add(zStatus); }
                                }
                                List<LocalStatusModel> tStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(tModel.LocalStatus);
                                if (tLocalStatus != null && tLocalStatus.Count > 0)//添加
                                {
                                    if (tStatus == null) { tStatus = new List<LocalStatusModel>(); }
                                    else
                                    {
                                        tStatus.RemoveAll((e) =>
                                        {
                                            return aData.Coloums.Contains(e.ColumnName);
                                        });
                                    }
                                    tStatus.AddRange(tLocalStatus);
                                }
                                else if (tStatus != null)//Remove
                                {
                                    tStatus.RemoveAll((e) =>
                                    {
                                        return aData.Coloums.Contains(e.ColumnName);
                                    });
                                }
                                // An empty list is stored as an empty string, as in the other
                                // edits.
                                if (tStatus == null || tStatus.Count == 0) { tModel.LocalStatus = ""; }
                                else
                                {
                                    tModel.LocalStatus = JsonHelper.SerializeObject(tStatus);
                                }
                                //修改标记信息
                                if (tModel.Tag == ETagType.Default)
                                {
                                    tModel.Tag = ETagType.Update;
                                }
                                if (tNeedRepeat || aData.NeedBackup)
                                {
                                    // Keyed by GroupUUID, so a group touched by many rows is
                                    // listed once.
                                    tParentDic[tModel.GroupUUID] = tModel.GroupUUID;
                                }
                                if (aData.NeedBackup)
                                {
                                    ideaDal.SetParameter(tComm, tModel);
                                    ideaDal.ExecuteNonQuery(tComm);
                                }
                                else
                                {
                                    // Key and column parameters are rebound for each row on the
                                    // shared update command.
                                    ideaDal.SetParameter(tComm, StringTable.StringTable.GetString(12488), tModel.UUID);
                                    ideaDal.SetParameter(tComm, tModel, tUpdateColumns.ToArray());
                                    ideaDal.ExecuteNonQuery(tComm);
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        ideaDal.SetParameter(tTagCom, StringTable.StringTable.GetString(12488), tModel.UUID);
                                        ideaDal.ExecuteNonQuery(tTagCom);
                                    }
                                }
                                // The grid index is told only about rows written through the
                                // insert command.
                                if (aData.NeedBackup)
                                {
                                    _GridAgent.Add(EDataType.Idea, tModel.GroupUUID, tModel.UUID);
                                }
                                _TreeStatus.Add(EDataType.Idea, tModel.GroupUUID);
                                #endregion
                                MyTools.CountIncrement(ref tTaskCurrentCount);
                                aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                // Success is counted only once the row's writes have returned.
                                MyTools.CountIncrement(ref _EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Logged, and the flag cleared so every other batch stops at its next check.
                    tTaskResult = false;
                }
            }, (resultCount) =>
            {
                aComm.ReportValue(tTaskTotalCount, tTaskTotalCount, null);
                // FailCount includes the unchanged rows as well as the rows that were never
                // reached.
                _EditResult.FailCount = tTaskTotalCount - _EditResult.SuccessCount;
            }, out tTaskCurrentCount, out tTaskTotalCount);
            // Code 0 with the summary and the collected group ids, whenever the input checks
            // passed.
            return new advEditResultModel(0, _EditResult.GetResult(), tParentDic.Keys.ToList());
        }
    }
}
