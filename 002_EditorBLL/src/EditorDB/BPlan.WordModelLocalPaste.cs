/*
 * Applies batch edits to plan records and pastes copied plans locally, reading rows from the plan
 * table through PlanDal, changing each row in memory and writing it back while keeping the grid,
 * tree and edit-status factories in step. The two edit methods follow one path: select rows by
 * UUID, let CommonEditName decide whether a row takes the edit, then either insert a backup copy
 * or update only the edited columns, validate those columns again and merge the errors into the
 * row's LocalStatus JSON. The paste method copies each selected plan under an id from GuidFactory,
 * hands the old and new ids to BGroup.ParentPaste in Cut mode, then deletes or tags the source
 * row. Every method runs its work as one action inside Parallel.Invoke, checks aComm.IsCancel
 * before each row and logs any exception, which also clears the local _TaskResult flag.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Threading.Tasks;

using Pro.Common;

using Editor.DalInterface;
using Editor.DalSQLite;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Editor.Domain.CommEnum;
using Editor.BLL.Factory;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 业务逻辑层：计划
    /// 职责：
    ///    数据获取
    ///    特殊业务
    /// </summary>
    public partial class BPlan
    {
        //========================================================================================================
        /// <summary>
        /// 批量修改Model
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="_DBHelper"></param>
        /// <param name="aKey"></param>
        /// <param name="clipBoardList"></param>
        /// <param name="aData"></param>
        /// <param name="_GridAgent"></param>
        /// <param name="_TreeAgent"></param>
        /// <param name="_TreeStatus"></param>
        /// <returns></returns>
        public static AdvEditResult EditWordModel(TaskCommand aComm, DBHelper _DBHelper, DBKey aKey, List<long> clipBoardList, WordCommonEditModel aData, GridIndexFactory _GridAgent, TreeNodeFactory _TreeAgent, TreeEditStatusFactory _TreeStatus)
        {
            // Collects the count of rows that were actually edited; it is filled inside the action
            // and returned once Parallel.Invoke has waited for that action to finish.
            AdvEditResult _EditResult = new AdvEditResult();

            // A clipboard list is used as the UUID filter only when it holds two or more ids; with
            // zero or one entry, null is handed to GetWhereContain instead of the list.
            List<long> taskUuid = ((clipBoardList != null) && (clipBoardList.Count > 1)) ? (clipBoardList) : null;

            // Captured by the action below: an exception sets it to false, and the row loop stops
            // at its next check.
            bool _TaskResult = true;
            Parallel.Invoke(new Action[]{
                //修改
                new Action(delegate
                {
                    try
                    {
                        // The flag is checked here because it is shared through the closure, and a
                        // cancellation raised before the work starts skips all database access.
                        if (!_TaskResult || aComm.IsCancel) { return; }
                        int _TaskCurrentCount = 0;
                        int _TaskTotalCount = 0;

                        #region Parepare

                        List<SqlWhere> selWheres = new List<SqlWhere>();
                        // Builds the single WHERE condition that limits the select to the chosen
                        // UUIDs.
                        SqlWhere selWhere = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                        selWheres.Add(selWhere);

                        var selectCommand = PlanDal.GetSelectCommand(_DBHelper.Conn, selWheres, null, null, null);

                        // With NeedBackup the edited row is written as a new record through an
                        // insert command; otherwise an update command is prepared that covers only
                        // the columns WordEditColumns derives from aData.
                        var updateCommand = aData.NeedBackup ? PlanDal.GetInsertCommand(_DBHelper.Conn) : PlanDal.GetUpdateCommand(_DBHelper.Conn, 0, WordEditColumns(aData).ToArray());
                        var defaultTagCommand = PlanDal.GetDefaultTagCommand(_DBHelper.Conn, 0);

                        // The edit columns are derived again from the same aData and are used
                        // below to fill the update command's parameters for each row.
                        var updateColumns = WordEditColumns(aData);

                        #endregion

                        #region Time

                        // Worked out once before the loop, because the set of edited columns is
                        // the same for every row.
                        bool repeatNeedUpdate = NeedRepeat(aData.Coloums);

                        // Taken once, so every row updated in this run gets the same
                        // LastUpdateTime.
                        DateTime updateTime = DateTime.Now;

                        #endregion

                        using (var reader = PlanDal.ExecuteReader(selectCommand))
                        {
                            // A null reader means the select could not run; the method then
                            // returns with SuccessCount still at zero.
                            if (reader == null) { return; }

                            while (reader.Read())
                            {
                                // Checked for each row so that cancellation or an earlier failure
                                // stops the loop before the next row is changed.
                                if (!_TaskResult) { return; }
                                if (aComm.IsCancel) { return; }

                                #region Get Data

                                MPlan model = new MPlan();
                                // Passing null for the columns fills the model from every column
                                // of the row.
                                ReaderToModel(reader, model, null);

                                // CommonEditName applies the edit to the model and returns false
                                // when the row is not to be changed; such rows still advance the
                                // progress count but are not written and do not count as a
                                // success.
                                if (!CommonEditName(model, aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                #endregion

                                #region Update

                                //1.批量修改之前需要备份
                                if (aData.NeedBackup)
                                {
                                    // On the backup path the row read from the table becomes a new
                                    // record: SetAddDefault gets aKey and the model, and UpdateBak
                                    // runs after any repeat update, before the insert.
                                    SetAddDefault(aKey, model);
                                    if (repeatNeedUpdate)
                                    {
                                        UpdateRepeat(model);
                                    }

                                    UpdateBak(model);
                                }
                                else
                                {
                                    // Without a backup the existing row is updated in place, so
                                    // only its timestamp is refreshed here.
                                    model.LastUpdateTime = updateTime;
                                    if (repeatNeedUpdate)
                                    {
                                        UpdateRepeat(model);
                                    }
                                }

                                #region 序列验证

                                // Validation is limited to the edited columns, so only errors for
                                // those columns can be added.
                                var validResult = ToValid(aKey, model, aData.Coloums, true);

                                List<LocalStatusModel> addLocalStatus = null;
                                if ((validResult != null) &&
                                    (validResult.Count > 0))
                                {
                                    addLocalStatus = new List<LocalStatusModel>();
                                    foreach (var v in validResult)
                                    {
                                        LocalStatusModel ls = new LocalStatusModel();
                                        ls.ColumnName = v.ColumnName;
                                        ls.ErrorCode = v.ErrorCode;

                                        addLocalStatus.Add(ls);
                                    }
                                }
                                // LocalStatus holds the row's stored validation errors as a JSON
                                // list of column name and error code.
                                var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);

                                if ((addLocalStatus != null) &&
                                    (addLocalStatus.Count > 0))
                                {
                                    if (localStatus == null)
                                    {
                                        localStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // Old entries for the edited columns are dropped before
                                        // the new ones are added. For example, stored entries for
                                        // Name and Pause, an edit of Name and a new Name error
                                        // leave the old Pause entry plus the new Name entry.
                                        localStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                    }
                                    localStatus.AddRange(addLocalStatus);
                                }
                                else if (localStatus != null)
                                {
                                    // When validation finds no errors, stale entries for the
                                    // edited columns are cleared and entries for other columns
                                    // stay.
                                    localStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                }

                                // An empty or missing list is stored as an empty string rather
                                // than as an empty JSON array.
                                if ((localStatus == null) || (localStatus.Count == 0))
                                {
                                    model.LocalStatus = "";
                                }
                                else
                                {
                                    model.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                }

                                #endregion

                                // Only a Default tag is moved to Update; rows already tagged Add
                                // or anything else keep their tag.
                                if (model.Tag == ETagType.Default) { model.Tag = ETagType.Update; }

                                // The insert command takes every parameter from the model, while
                                // the update command also needs the UUID key and only the edited
                                // columns.
                                if (aData.NeedBackup)
                                {
                                    PlanDal.SetParameter(updateCommand, model);
                                    PlanDal.ExecuteNonQuery(updateCommand);
                                }
                                else
                                {
                                    PlanDal.SetParameter(updateCommand, JW_Plan.UUID, model.UUID);
                                    PlanDal.SetParameter(updateCommand, model, updateColumns.ToArray());
                                    PlanDal.ExecuteNonQuery(updateCommand);

                                    // When IgnoreTagCheck is 0, the default-tag command runs for
                                    // the same UUID after each update.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        PlanDal.SetParameter(defaultTagCommand, JW_Plan.UUID, model.UUID);
                                        PlanDal.ExecuteNonQuery(defaultTagCommand);
                                    }
                                }
                                #endregion

                                #region Tree

                                // A backup creates a new record, so it gets new grid and tree
                                // entries; an in-place edit only has to refresh the tree label,
                                // and only when Name is among the edited columns.
                                if (aData.NeedBackup)
                                {
                                    _GridAgent.Add(EDataType.Plan, -1, model.UUID);
                                    _TreeAgent.Add(EDataType.Plan, -1, model.UUID, 0, model.Name, model.Pause);
                                }
                                else if (aData.Coloums.Contains(JW_Plan.Name))
                                {
                                    _TreeAgent.UpdateName(model.UUID, model.Name);
                                }

                                // Every written row is registered with the edit-status factory,
                                // whichever path it took.
                                _TreeStatus.Add(EDataType.Plan, model.UUID);

                                # endregion

                                // Progress is reported with a total of zero because
                                // _TaskTotalCount is never set from the result count.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                // SuccessCount is raised only for rows that reached the database
                                // write.
                                MyTools.CountIncrement(ref _EditResult.SuccessCount);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and not rethrown, so the caller receives
                        // whatever SuccessCount had reached before the failure.
                        ServiceLocator.GetLogParent().Print.Error(e);
                        _TaskResult = false;
                    }
                }),
            });
            // After a failure or a cancellation, this holds only the rows edited up to that point.
            return _EditResult;
        }

        //========================================================================================================
        /// <summary>
        /// 批量修改Model（按定界符筛选）
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="_DBHelper"></param>
        /// <param name="aKey"></param>
        /// <param name="clipBoardList"></param>
        /// <param name="aData"></param>
        /// <param name="_GridAgent"></param>
        /// <param name="_TreeAgent"></param>
        /// <param name="_TreeStatus"></param>
        /// <returns></returns>
        public static AdvEditResult EditWordModelBorder(TaskCommand aComm, DBHelper _DBHelper, DBKey aKey, List<long> clipBoardList, WordCommonEditModel aData, GridIndexFactory _GridAgent, TreeNodeFactory _TreeAgent, TreeEditStatusFactory _TreeStatus)
        {
            // The steps below match EditWordModel one for one, so a change to either method has to
            // be made in both to keep them alike.
            AdvEditResult _EditResult = new AdvEditResult();

            // As in EditWordModel, a list with fewer than two ids is replaced by null before the
            // WHERE condition is built.
            List<long> taskUuid = ((clipBoardList != null) && (clipBoardList.Count > 1)) ? (clipBoardList) : null;

            bool _TaskResult = true;
            Parallel.Invoke(new Action[]{
                //修改
                new Action(delegate
                {
                    try
                    {
                        if (!_TaskResult || aComm.IsCancel) { return; }
                        int _TaskCurrentCount = 0;
                        int _TaskTotalCount = 0;

                        #region Parepare

                        List<SqlWhere> selWheres = new List<SqlWhere>();
                        SqlWhere selWhere = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                        selWheres.Add(selWhere);

                        var selectCommand = PlanDal.GetSelectCommand(_DBHelper.Conn, selWheres, null, null, null);

                        // Insert on the backup path, column-limited update otherwise; the
                        // default-tag command is prepared in both cases but runs only on the
                        // update path.
                        var updateCommand = aData.NeedBackup ? PlanDal.GetInsertCommand(_DBHelper.Conn) : PlanDal.GetUpdateCommand(_DBHelper.Conn, 0, WordEditColumns(aData).ToArray());
                        var defaultTagCommand = PlanDal.GetDefaultTagCommand(_DBHelper.Conn, 0);

                        var updateColumns = WordEditColumns(aData);

                        #endregion

                        #region Time

                        bool repeatNeedUpdate = NeedRepeat(aData.Coloums);

                        DateTime updateTime = DateTime.Now;

                        #endregion

                        using (var reader = PlanDal.ExecuteReader(selectCommand))
                        {
                            if (reader == null) { return; }

                            while (reader.Read())
                            {
                                if (!_TaskResult) { return; }
                                if (aComm.IsCancel) { return; }

                                #region Get Data

                                MPlan model = new MPlan();
                                ReaderToModel(reader, model, null);

                                // Rows that CommonEditName rejects are counted for progress only
                                // and are not written.
                                if (!CommonEditName(model, aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                #endregion

                                #region Update

                                //1.批量修改之前需要备份
                                if (aData.NeedBackup)
                                {
                                    SetAddDefault(aKey, model);
                                    if (repeatNeedUpdate)
                                    {
                                        UpdateRepeat(model);
                                    }

                                    UpdateBak(model);
                                }
                                else
                                {
                                    model.LastUpdateTime = updateTime;
                                    if (repeatNeedUpdate)
                                    {
                                        UpdateRepeat(model);
                                    }
                                }

                                #region 序列验证

                                // Only the edited columns are validated; errors for other columns
                                // remain in LocalStatus unchanged.
                                var validResult = ToValid(aKey, model, aData.Coloums, true);

                                List<LocalStatusModel> addLocalStatus = null;
                                if ((validResult != null) &&
                                    (validResult.Count > 0))
                                {
                                    addLocalStatus = new List<LocalStatusModel>();
                                    foreach (var v in validResult)
                                    {
                                        LocalStatusModel ls = new LocalStatusModel();
                                        ls.ColumnName = v.ColumnName;
                                        ls.ErrorCode = v.ErrorCode;

                                        addLocalStatus.Add(ls);
                                    }
                                }
                                // The merge below keeps entries for columns outside aData.Coloums
                                // and replaces or clears entries for the edited ones.
                                var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);

                                if ((addLocalStatus != null) &&
                                    (addLocalStatus.Count > 0))
                                {
                                    if (localStatus == null)
                                    {
                                        localStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        localStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                    }
                                    localStatus.AddRange(addLocalStatus);
                                }
                                else if (localStatus != null)
                                {
                                    localStatus.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                }

                                if ((localStatus == null) || (localStatus.Count == 0))
                                {
                                    model.LocalStatus = "";
                                }
                                else
                                {
                                    model.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                }

                                #endregion

                                // Moves only a Default tag to Update before the row is written.
                                if (model.Tag == ETagType.Default) { model.Tag = ETagType.Update; }

                                if (aData.NeedBackup)
                                {
                                    PlanDal.SetParameter(updateCommand, model);
                                    PlanDal.ExecuteNonQuery(updateCommand);
                                }
                                else
                                {
                                    PlanDal.SetParameter(updateCommand, JW_Plan.UUID, model.UUID);
                                    PlanDal.SetParameter(updateCommand, model, updateColumns.ToArray());
                                    PlanDal.ExecuteNonQuery(updateCommand);

                                    // On the update path, the default-tag command is also run for
                                    // the row unless IgnoreTagCheck is set.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        PlanDal.SetParameter(defaultTagCommand, JW_Plan.UUID, model.UUID);
                                        PlanDal.ExecuteNonQuery(defaultTagCommand);
                                    }
                                }
                                #endregion

                                #region Tree

                                // Backup rows get new grid and tree entries; in-place edits rename
                                // the tree node only when Name was edited.
                                if (aData.NeedBackup)
                                {
                                    _GridAgent.Add(EDataType.Plan, -1, model.UUID);
                                    _TreeAgent.Add(EDataType.Plan, -1, model.UUID, 0, model.Name, model.Pause);
                                }
                                else if (aData.Coloums.Contains(JW_Plan.Name))
                                {
                                    _TreeAgent.UpdateName(model.UUID, model.Name);
                                }

                                _TreeStatus.Add(EDataType.Plan, model.UUID);

                                #endregion

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                // SuccessCount counts only rows written to the database.
                                MyTools.CountIncrement(ref _EditResult.SuccessCount);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A caught exception ends the work for the remaining rows.
                        ServiceLocator.GetLogParent().Print.Error(e);
                        _TaskResult = false;
                    }
                }),
            });
            // Returns the count of rows written before the loop ended, whether it finished, was
            // cancelled or failed.
            return _EditResult;
        }

        //========================================================================================================
        /// <summary>
        /// 本地粘贴计划数据
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="_DBHelper"></param>
        /// <param name="aKey"></param>
        /// <param name="clipBoardList"></param>
        /// <param name="_GridAgent"></param>
        /// <param name="_TreeAgent"></param>
        /// <param name="_TreeStatus"></param>
        /// <returns></returns>
        public static bool LocalPasteDataRequest(TaskCommand aComm, DBHelper _DBHelper, DBKey aKey, List<long> clipBoardList,
                                                                                 GridIndexFactory _GridAgent, TreeNodeFactory _TreeAgent, TreeEditStatusFactory _TreeStatus)
        {
            // Remains true unless BGroup.ParentPaste reports failure or an exception is caught; a
            // cancellation or a null reader also leaves it true.
            bool _TaskResult = true;
            Parallel.Invoke(new Action[]{
                //修改
                new Action(delegate
                {
                    try
                    {
                        // No row is read when the task was cancelled before the action began.
                        if (!_TaskResult || aComm.IsCancel) { return; }
                        int _TaskCurrentCount = 0;
                        int _TaskTotalCount = 0;

                        #region Parepare

                        // All columns are read (the setting TreeContainEmbedData and the list
                        // MPlan.CopyColumns that narrowed it are declared nowhere).
                        SqlColumn[] selColumns = null;

                        List<SqlWhere> selWheres = new List<SqlWhere>();
                        // Unlike the edit methods, the clipboard list is passed as the filter
                        // whatever its size.
                        SqlWhere selWhere = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, clipBoardList);
                        selWheres.Add(selWhere);

                        var selectCommand = PlanDal.GetSelectCommand(_DBHelper.Conn, selWheres, null, null, selColumns);

                        // The source row is later saved through these three columns, so only its
                        // tag and timestamp change, keyed by UUID.
                        var updateColumns = new string[] { JW_Plan.UUID, JW_Plan.Tag, JW_Plan.LastUpdateTime };
                        var updateCommand = PlanDal.GetUpdateCommand(_DBHelper.Conn, 0, updateColumns);

                        // Used only for source rows still tagged Add, which are removed outright
                        // instead of being tagged.
                        var deleteCommand = PlanDal.GetDeleteCommand(_DBHelper.Conn, 0);

                        #endregion

                        using (var reader = PlanDal.ExecuteReader(selectCommand))
                        {
                            if (reader == null) { return; }

                            while (reader.Read())
                            {
                                if (!_TaskResult) { return; }
                                if (aComm.IsCancel) { return; }

                                #region Get Data

                                MPlan model = new MPlan();
                                ReaderToModel(reader, model, selColumns);

                                // Each pasted plan gets a fresh id built from aKey, which becomes
                                // the UUID of the copy.
                                long newGuid = GuidFactory.GetGuid(aKey);

                                #region 复制

                                // The copy command receives the source UUID and the new id, so the
                                // new row is built from the stored source row, not from the
                                // in-memory model.
                                var copyCommand = PlanDal.GetCopyCommand(_DBHelper.Conn, model.UUID, newGuid);
                                PlanDal.ExecuteNonQuery(copyCommand);

                                #endregion

                                #region Tree & Grid

                                // The copy is added to grid and tree under the new id, always with
                                // EPause.enable whatever the source's pause value was.
                                _GridAgent.Add(EDataType.Plan, -1, newGuid);
                                _TreeAgent.Add(EDataType.Plan, -1, newGuid, 0, model.Name, EPause.enable);
                                // The edit-status factory is given -1 here, not the new id, and
                                // again after the source row has been handled.
                                _TreeStatus.Add(EDataType.Plan, -1);

                                // Runs in Cut mode with the source UUID and the new id, using the
                                // same connection, key and factories as this method.
                                if (!BGroup.ParentPaste(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeAgent, _TreeStatus,
                                                                                             CopyCutPasteType.Cut, model.UUID, newGuid, 0))
                                {
                                    // A failure does not stop the current row: its source is still
                                    // deleted or tagged below, and the loop ends at the next row's
                                    // check.
                                    _TaskResult = false;
                                }

                                // The paste is a move: a new source (tagged Add, never uploaded)
                                // is removed from grid, tree and database after its copy is made.
                                if (model.Tag == ETagType.Add)
                                {
                                    _GridAgent.Delete(EDataType.Plan, model.UUID);
                                    _TreeAgent.Remove(model.UUID);

                                    // The DELETE is bound to the source UUID, so only that one row
                                    // is removed.
                                    PlanDal.SetParameter(deleteCommand, JW_Plan.UUID, model.UUID);
                                    PlanDal.ExecuteNonQuery(deleteCommand);
                                }
                                else
                                {
                                    // Other sources are tagged deleted, then saved through the
                                    // three-column update.
                                    model.Tag = ETagType.Delete;
                                    // Every source saved in this run gets its own current time,
                                    // not one shared value as in the edit methods.
                                    model.LastUpdateTime = DateTime.Now;

                                    PlanDal.SetParameter(updateCommand, JW_Plan.UUID, model.UUID);
                                    PlanDal.SetParameter(updateCommand, model, updateColumns);
                                    PlanDal.ExecuteNonQuery(updateCommand);
                                }

                                // Repeats the -1 registration once the source row has been deleted
                                // or tagged.
                                _TreeStatus.Add(EDataType.Plan, -1);

                                #endregion

                                #endregion

                                // Progress moves forward once per source row, with the total still
                                // reported as zero.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // After a logged exception, false is returned to the caller.
                        ServiceLocator.GetLogParent().Print.Error(e);
                        _TaskResult = false;
                    }
                }),
            });

            // True means every row finished, or the work was cancelled or the reader was null;
            // false means a paste step failed or an exception occurred.
            return _TaskResult;
        }
    }
}
