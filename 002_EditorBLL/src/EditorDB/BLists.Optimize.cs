/*
 * Runs batch maintenance passes over list rows: purging or restoring rows by tag, blanking the
 * slot 5 and 6 text fields and re-validating, and copying one list row into every group of a plan.
 * Each method opens a DBHelper for the key and hands LoadIDataByPlanUUID a callback that receives
 * UUID batches, selects those rows and runs a reused per-row command. The captured _TaskResult
 * flag and aComm.IsCancel are checked before each batch and each row, and a caught exception is
 * logged and clears the flag. Grid and tree status factories collect changes during the pass and
 * are committed only after it returns.
 */
using System.Collections.Generic;
using Editor.Domain.SQL.Model;
using Editor.Domain.EditorDB;
using System.Data.Common;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Common;
using Editor.BLL.Factory;
using Pro.Common;
using Editor.Domain.CommEnum;
using Editor.DalInterface.Basic;
using System.Linq;

namespace Editor.BLL.EditorDB
{
    public partial class BLists
    {

        #region 优化代码

        /// <summary>
        /// 清理或恢复列表的数据
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        public static bool OptimizeData(TaskCommand aComm, DBKey aKey, MPlan Data)
        {
            // Every command in this method is built on this helper's Conn, so all batches share
            // the one connection opened for aKey.
            DBHelper _DBHelper = new DBHelper(aKey);

            // Captured by the batch callback: the callback clears it on an exception, and the
            // checks at the top of each batch and each row then skip all remaining work. It is
            // later overwritten with the return value of LoadIDataByPlanUUID.
            bool _TaskResult = true;
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;

            if (aComm != null)
            {
                // Resets the progress display to zero before any batch runs; the total stays 0
                // because nothing here counts rows in advance.
                aComm.ReportValue(0, _TaskTotalCount);
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
            }

            // Collects the group UUIDs touched in this pass; the marks take effect only at the
            // Commit call at the end.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            // Collects grid index removals for deleted rows, committed together with the tree
            // marks after the pass.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);

            // The UUID, group and tag columns are selected from each list row.
            SqlColumn[] _SelectColumns = new SqlColumn[] { new SqlColumn { ColumnName = JW_Lists.UUID, TableName = JW_Lists.TableName }, new SqlColumn { ColumnName = JW_Lists.GroupUUID, TableName = JW_Lists.TableName }, new SqlColumn { ColumnName = JW_Lists.Tag, TableName = JW_Lists.TableName } };
            System.Collections.Concurrent.ConcurrentDictionary<long, long> _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();

            #region 清理数据的无效标记值
            // LoadIDataByPlanUUID gathers the list UUIDs of plan Data.UUID and calls the action
            // once per batch with a List<long>; the action must not assume any batch size.
            _TaskResult = LoadIDataByPlanUUID(_DBHelper.Conn, listDataAccess, Data.UUID, new System.Action<List<long>>((taskUuid) =>
            {
                try
                {
                    // A failure in an earlier batch leaves the flag false, so later batches return
                    // here without opening a reader.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    // Cancellation is checked per batch here and again per row below, so a cancel
                    // stops within one row.
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _SqlWhere = new List<SqlWhere>();

                    // Restricts the select to rows whose UUID is in the current batch, so each
                    // call reads only its own rows.
                    SqlWhere _SqlWhere1 = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);
                    _SqlWhere.Add(_SqlWhere1);

                    // The two null arguments leave the select without extra options; the column
                    // array limits what is fetched.
                    DbCommand _SelectComm = listDataAccess.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null, _SelectColumns);

                    // Both commands are built once per batch and reused for every row by rebinding
                    // only the UUID parameter, which avoids rebuilding SQL per row.
                    DbCommand _RestoreCommand = RestoreCommand(_DBHelper.Conn);
                    DbCommand _DeleteCommand = ExtendAdRows.DeleteCommand(listDataAccess, _DBHelper.Conn);

                    // The using block disposes the reader even when a check below returns early
                    // from the middle of the loop.
                    using (DbDataReader _Reader = listDataAccess.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Returning here ends the whole callback for this batch, so the
                                // rows left in the reader are not processed.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)
                                {
                                    return;
                                }

                                MLists _ChildData = new MLists();
                                // Passing the same column array that built the select keeps the
                                // model mapping in step with the fetched columns.
                                ReaderToModel(_Reader, _ChildData, _SelectColumns);
                                // Only the Delete tag purges: the grid entry is removed and the
                                // row deleted. Any other tag, e.g. Update or Add, runs the restore
                                // command for that UUID instead.
                                if (_ChildData.Tag == ETagType.Delete)
                                {
                                    //清理数据
                                    _GridAgent.Delete(EDataType.Lists, _ChildData.UUID);
                                    // The UUID parameter must be rebound before each execute,
                                    // otherwise the command would act on the previous row.
                                    listDataAccess.SetParameter(_DeleteCommand, JW_Lists.UUID, _ChildData.UUID);
                                    listDataAccess.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    //恢复数据
                                    listDataAccess.SetParameter(_RestoreCommand, JW_Lists.UUID, _ChildData.UUID);
                                    // Runs the restore command built by RestoreCommand for this
                                    // UUID; what it writes is defined there.
                                    listDataAccess.ExecuteNonQuery(_RestoreCommand);
                                }

                                _ParentDic[_ChildData.GroupUUID] = _ChildData.GroupUUID;

                                //对数据状态进行标记，为了实现向上递归
                                _TreeStatus.Add(EDataType.Lists, _ChildData.GroupUUID);

                                //设置进度
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Progress is a running row count across batches; CountIncrement
                                // takes the counter by reference so the captured local itself is
                                // advanced.
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                            }
                        }
                    }

                }
                catch (System.Exception err)
                {
                    // The error is logged and the flag cleared rather than rethrown, so
                    // LoadIDataByPlanUUID keeps calling but each later batch exits at once.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
                    _TaskResult = false;
                }

            }));


            // Progress is reset and reported again once all batches have run.
            if (aComm != null)
            {
                aComm.ReportValue(0, _TaskTotalCount);
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
            }
            #endregion

            // 网格与树的改动随数据一并交付
            _GridAgent.Commit();
            // Tree marks are committed after the grid changes; both factories only received
            // changes during the pass.
            _TreeStatus.Commit();
            return true;
        }

        /// <summary>
        /// 清空列表的第5个及第6个数据并重新校验
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <returns></returns>
        public static bool Delete5(TaskCommand aComm, DBKey aKey)
        {
            // The same connection pattern as OptimizeData: one helper, one connection for every
            // batch.
            DBHelper _DBHelper = new DBHelper(aKey);

            bool _TaskResult = true;
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;

            if (aComm != null)
            {
                aComm.ReportValue(0, _TaskTotalCount);
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
            }

            // Taken once, so every row updated in this pass gets the same LastUpdateTime.
            System.DateTime _UpdateTime = System.DateTime.Now;

            // This array is used both to build the update command and to bind its parameters for
            // each row, so the two must stay the same list.
            List<string> _UpdateColumns = new List<string>();
            _UpdateColumns.Add(JW_Lists.LastUpdateTime);
            _UpdateColumns.Add(JW_Lists.GroupID);
            _UpdateColumns.Add(JW_Lists.GroupUUID);
            _UpdateColumns.Add(JW_Lists.PlanID);
            _UpdateColumns.Add(JW_Lists.PlanUUID);
            _UpdateColumns.Add(JW_Lists.ID);
            _UpdateColumns.Add(JW_Lists.UUID);

            // Records each touched group; nothing is committed if the pass fails.
            TreeEditStatusFactory _TreeStatus= new TreeEditStatusFactory(aKey);

            #region 5个蝉

            // Null is passed as the plan UUID, so the set of rows visited is whatever
            // LoadIDataByPlanUUID selects for a null plan.
            _TaskResult = LoadIDataByPlanUUID(_DBHelper.Conn, listDataAccess, null, new System.Action<List<long>>((taskUuid) =>
            {
                try
                {
                    // Skips the batch once an earlier batch has failed.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _SqlWhere = new List<SqlWhere>();

                    // Limits the select to the UUIDs of this batch.
                    SqlWhere _SqlWhere1 = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);
                    _SqlWhere.Add(_SqlWhere1);

                    // No column list is given, so full rows are read; the whole row is validated
                    // and its fields are bound to the update.
                    DbCommand _SelectComm = listDataAccess.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null, null);
                    DbCommand _UpdateComm = ExtendAdRows.UpdateCommand(listDataAccess, _DBHelper.Conn, _UpdateColumns.ToArray());
                    // Built once per batch and run after each update only when IgnoreTagCheck is
                    // 0.
                    DbCommand _DefaultTagComm = DefaultTagCommand(_DBHelper.Conn);

                    // The reader is disposed on every exit path, including the early returns in
                    // the loop.
                    using (DbDataReader _Reader = listDataAccess.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)
                                {
                                    return;
                                }

                                MLists _ChildData = new MLists();
                                // With a null column list ReaderToModel maps the whole row before
                                // the slot fields are blanked.
                                ReaderToModel(_Reader, _ChildData, null);
                                // Blanks all five fields of slot 5 and slot 6, so validation below
                                // sees the row without them.
                                _ChildData.Title5 = string.Empty;
                                _ChildData.Description5 = string.Empty;
                                _ChildData.Text5 = string.Empty;
                                _ChildData.ClickTitle5 = string.Empty;
                                _ChildData.Url5 = string.Empty;
                                _ChildData.Title6 = string.Empty;
                                _ChildData.Description6 = string.Empty;
                                _ChildData.Text6 = string.Empty;
                                _ChildData.ClickTitle6 = string.Empty;
                                _ChildData.Url6 = string.Empty;

                                // Re-validates the modified row; each result becomes a
                                // LocalStatusModel holding only its column name and error code.
                                List<Domain.Error.ValidResult> _ValidResults = ToValid(aKey, _ChildData);
                                List<LocalStatusModel> _CheckResult = null;
                                if (_ValidResults != null && _ValidResults.Count > 0)
                                {
                                    _CheckResult = new List<LocalStatusModel>();
                                    foreach (var _Valid in _ValidResults)
                                    {
                                        LocalStatusModel _LocalStatus = new LocalStatusModel();
                                        _LocalStatus.ColumnName = _Valid.ColumnName;
                                        _LocalStatus.ErrorCode = _Valid.ErrorCode;
                                        _CheckResult.Add(_LocalStatus);
                                    }
                                }
                                // LocalStatus holds a JSON list of status entries; deserializing
                                // gives the entries stored so far, or null.
                                List<LocalStatusModel> _LocalStatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(_ChildData.LocalStatus);
                                // Entries whose ColumnName equals the table name are dropped and
                                // the fresh results appended. E.g. stored [table:A, other:B] with
                                // new results [X, Y] gives [other:B, X, Y]; with no new results it
                                // gives [other:B].
                                if (_CheckResult != null && _CheckResult.Count > 0)
                                {
                                    if (_LocalStatusList == null)
                                    {
                                        _LocalStatusList = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        //先移除
                                        _LocalStatusList.RemoveAll(e => e.ColumnName == JW_Lists.TableName);
                                    }
                                    _LocalStatusList.AddRange(_CheckResult);
                                }
                                else if (_LocalStatusList != null)
                                {
                                    _LocalStatusList.RemoveAll(e => e.ColumnName == JW_Lists.TableName);
                                }

                                // An empty or missing list is stored as an empty string rather
                                // than as a JSON "[]".
                                if (_LocalStatusList == null || _LocalStatusList.Count == 0)
                                {
                                    _ChildData.LocalStatus = "";
                                }
                                else
                                {
                                    _ChildData.LocalStatus = JsonHelper.SerializeObject(_LocalStatusList);
                                }

                                // Only a Default tag is raised to Update; rows already tagged Add,
                                // Update or Delete keep their tag.
                                if (_ChildData.Tag == ETagType.Default)
                                {
                                    _ChildData.Tag = Editor.Domain.CommEnum.ETagType.Update;
                                }

                                _ChildData.LastUpdateTime = _UpdateTime;

                                // The UUID is bound first and then the model values for the update
                                // columns, from the same array that built the command.
                                listDataAccess.SetParameter(_UpdateComm, JW_Lists.UUID, _ChildData.UUID);
                                listDataAccess.SetParameter(_UpdateComm, _ChildData, _UpdateColumns.ToArray());
                                listDataAccess.ExecuteNonQuery(_UpdateComm);

                                // When IgnoreTagCheck is 0 the default-tag command also runs for
                                // this UUID after the update.
                                if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                {
                                    listDataAccess.SetParameter(_DefaultTagComm, JW_Lists.UUID, _ChildData.UUID);
                                    listDataAccess.ExecuteNonQuery(_DefaultTagComm);
                                }

                                //对数据状态进行标记，为了实现向上递归
                                _TreeStatus.Add(EDataType.Lists, _ChildData.GroupUUID);

                                //设置进度
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Progress counts rows across all batches.
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                            }
                        }
                    }
                }
                catch (System.Exception err)
                {
                    // The exception is logged and the flag cleared so remaining batches and rows
                    // are skipped.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
                    _TaskResult = false;
                }
            }));

            // On failure the method returns before the final progress reset and before
            // _TreeStatus.Commit, so the collected tree marks are not committed.
            if (_TaskResult == false)
            {
                return false;
            }

            // Resets and re-reports progress after a successful pass.
            if (aComm != null)
            {
                aComm.ReportValue(0, _TaskTotalCount);
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
            }
            #endregion

            // 网格与树的改动随数据一并交付
            _TreeStatus.Commit();
            // Returns true only when no batch failed.
            return true;
        }

        /// <summary>
        /// 清空列表的第6个数据并重新校验
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <returns></returns>
        public static bool Delete6(TaskCommand aComm, DBKey aKey)
        {
            // Same flow as Delete5, but only slot 6 is blanked.
            DBHelper _DBHelper = new DBHelper(aKey);

            bool _TaskResult = true;
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;

            if (aComm != null)
            {
                aComm.ReportValue(0, _TaskTotalCount);
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
            }

            // One timestamp for every row updated in this pass.
            System.DateTime _UpdateTime = System.DateTime.Now;

            // Used both to build the update command and to bind each row's parameters; keep the
            // two in step.
            List<string> _UpdateColumns = new List<string>();
            _UpdateColumns.Add(JW_Lists.LastUpdateTime);
            _UpdateColumns.Add(JW_Lists.GroupID);
            _UpdateColumns.Add(JW_Lists.GroupUUID);
            _UpdateColumns.Add(JW_Lists.PlanID);
            _UpdateColumns.Add(JW_Lists.PlanUUID);
            _UpdateColumns.Add(JW_Lists.ID);
            _UpdateColumns.Add(JW_Lists.UUID);

            TreeEditStatusFactory _TreeStatus= new TreeEditStatusFactory(aKey);

            #region 6个蝉

            // Null plan UUID, as in Delete5: the rows visited are those LoadIDataByPlanUUID
            // selects for null.
            _TaskResult = LoadIDataByPlanUUID(_DBHelper.Conn, listDataAccess, null, new System.Action<List<long>>((taskUuid) =>
            {
                try
                {
                    // Skips work once a batch has failed.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _SqlWhere = new List<SqlWhere>();

                    // Filters the select to this batch's UUIDs.
                    SqlWhere _SqlWhere1 = listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, taskUuid);
                    _SqlWhere.Add(_SqlWhere1);

                    // Full rows are read because the whole row is validated and written back.
                    DbCommand _SelectComm = listDataAccess.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null, null);
                    DbCommand _UpdateComm = ExtendAdRows.UpdateCommand(listDataAccess, _DBHelper.Conn, _UpdateColumns.ToArray());
                    DbCommand _DefaultTagComm = DefaultTagCommand(_DBHelper.Conn);

                    // Disposed on every exit path from the loop.
                    using (DbDataReader _Reader = listDataAccess.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)
                                {
                                    return;
                                }

                                MLists _ChildData = new MLists();
                                // Only slot 6 is blanked here; slot 5 fields keep their stored
                                // values through validation and update.
                                ReaderToModel(_Reader, _ChildData, null);
                                _ChildData.Title6 = string.Empty;
                                _ChildData.Description6 = string.Empty;
                                _ChildData.Text6 = string.Empty;
                                _ChildData.ClickTitle6 = string.Empty;
                                _ChildData.Url6 = string.Empty;

                                // Validation runs on the row with slot 6 emptied, and its results
                                // replace the table-level entries of LocalStatus.
                                List<Domain.Error.ValidResult> _ValidResults = ToValid(aKey, _ChildData);
                                List<LocalStatusModel> _CheckResult = null;
                                if (_ValidResults != null && _ValidResults.Count > 0)
                                {
                                    _CheckResult = new List<LocalStatusModel>();
                                    foreach (var _Valid in _ValidResults)
                                    {
                                        LocalStatusModel _LocalStatus = new LocalStatusModel();
                                        _LocalStatus.ColumnName = _Valid.ColumnName;
                                        _LocalStatus.ErrorCode = _Valid.ErrorCode;
                                        _CheckResult.Add(_LocalStatus);
                                    }
                                }
                                // Same merge as Delete5: drop entries named after the table, then
                                // append the new results.
                                List<LocalStatusModel> _LocalStatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(_ChildData.LocalStatus);
                                if (_CheckResult != null && _CheckResult.Count > 0)
                                {
                                    if (_LocalStatusList == null)
                                    {
                                        _LocalStatusList = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        //先移除
                                        _LocalStatusList.RemoveAll(e => e.ColumnName == JW_Lists.TableName);
                                    }
                                    _LocalStatusList.AddRange(_CheckResult);
                                }
                                else if (_LocalStatusList != null)
                                {
                                    _LocalStatusList.RemoveAll(e => e.ColumnName == JW_Lists.TableName);
                                }

                                // An empty status list is written as an empty string.
                                if (_LocalStatusList == null || _LocalStatusList.Count == 0)
                                {
                                    _ChildData.LocalStatus = "";
                                }
                                else
                                {
                                    _ChildData.LocalStatus = JsonHelper.SerializeObject(_LocalStatusList);
                                }

                                // A Default tag becomes Update; other tags are left unchanged.
                                if (_ChildData.Tag == ETagType.Default)
                                {
                                    _ChildData.Tag = Editor.Domain.CommEnum.ETagType.Update;
                                }

                                _ChildData.LastUpdateTime = _UpdateTime;

                                // The UUID is bound first, then the model values for the update
                                // columns.
                                listDataAccess.SetParameter(_UpdateComm, JW_Lists.UUID, _ChildData.UUID);
                                listDataAccess.SetParameter(_UpdateComm, _ChildData, _UpdateColumns.ToArray());
                                listDataAccess.ExecuteNonQuery(_UpdateComm);

                                // The default-tag command runs only when IgnoreTagCheck is 0.
                                if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                {
                                    listDataAccess.SetParameter(_DefaultTagComm, JW_Lists.UUID, _ChildData.UUID);
                                    listDataAccess.ExecuteNonQuery(_DefaultTagComm);
                                }

                                //对数据状态进行标记，为了实现向上递归
                                _TreeStatus.Add(EDataType.Lists, _ChildData.GroupUUID);

                                //设置进度
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                            }
                        }
                    }
                }
                catch (System.Exception err)
                {
                    // Logs and stops further batches by clearing the flag.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
                    _TaskResult = false;
                }
            }));

            // A failed pass returns false before committing the tree marks.
            if (_TaskResult == false)
            {
                return false;
            }

            // Final progress reset after a successful pass.
            if (aComm != null)
            {
                aComm.ReportValue(0, _TaskTotalCount);
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
            }
            #endregion

            // 网格与树的改动随数据一并交付
            _TreeStatus.Commit();
            return true;
        }

        /// <summary>
        /// 将列表数据复制到各个分组中
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool ConvertListsToGroupLists(TaskCommand aComm, DBKey aKey, MLists aData)
        {
            // One helper and connection for the group reads and all the inserts.
            DBHelper _DBHelper = new DBHelper(aKey);

            bool _TaskResult = true;
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;

            if (aComm != null)
            {
                aComm.ReportValue(0, _TaskTotalCount);
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
            }

            // Each inserted row's group is marked here for the tree status commit.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            // Collects one grid entry per inserted row, committed after the pass.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);

            #region 生成Lists的数据

            // Only the group identifiers the copies need are read: ID, UUID, PlanID and PlanUUID.
            SqlColumn[] _ParentSelectColumns = new SqlColumn[] { new SqlColumn { ColumnName = JW_Group.ID, TableName = JW_Group.TableName }, new SqlColumn { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName }, new SqlColumn { ColumnName = JW_Group.PlanID, TableName = JW_Group.TableName }, new SqlColumn { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName } };


            // Batches come from the group table for aData.PlanUUID, so the UUIDs here are group
            // UUIDs, not list UUIDs.
            _TaskResult = LoadIDataByPlanUUID(_DBHelper.Conn, Editor.BLL.Factory.DalFactory.EditorDB.Group, aData.PlanUUID, new System.Action<List<long>>((taskUuid) =>
            {
                try
                {
                    // Once a batch has failed, later batches insert nothing.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _SqlWhere2 = new List<SqlWhere>();

                    // Limits the group read to this batch of group UUIDs.
                    SqlWhere _SqlWhere3 = Editor.BLL.Factory.DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);
                    _SqlWhere2.Add(_SqlWhere3);

                    // One insert command per batch, rebound with each new model.
                    DbCommand _InsertComm = listDataAccess.GetInsertCommand(_DBHelper.Conn);

                    // GetDataReader hands the reader to this inner callback; a return inside it
                    // ends only the inner callback, and the outer batch callback then finishes.
                    Editor.BLL.EditorDB.BGroup.GetDataReader(_DBHelper.Conn, _SqlWhere2, null, null, (_Reader) =>
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)
                                {
                                    return;
                                }

                                // Each group starts from aData's field values; the group and plan
                                // identifiers read from the group row replace them below.
                                MLists _Model = ExtendAdRows.CopyOf(aData);

                                //以上的字段会被覆盖
                                _Model.GroupID = MyConvert.ToLong(_Reader[JW_Group.ID]);
                                _Model.GroupUUID = MyConvert.ToLong(_Reader[JW_Group.UUID]);
                                _Model.PlanID = MyConvert.ToLong(_Reader[JW_Group.PlanID]);
                                _Model.PlanUUID = MyConvert.ToLong(_Reader[JW_Group.PlanUUID]);

                                // ID is reset to 0 and Tag set to Add so the copy is handled as a
                                // new row. E.g. a plan with three groups yields three inserted
                                // rows, each tied to its own group.
                                _Model.ID = 0;//转换后丢失服务器状态
                                _Model.Tag = ETagType.Add;
                                // Each copy gets a new UUID from the key's GUID factory, so copies
                                // never share aData's UUID.
                                _Model.UUID = Factory.GuidFactory.GetGuid(aKey);

                                
                                // The whole model is bound to the insert command before it
                                // executes.
                                listDataAccess.SetParameter(_InsertComm, _Model);
                                listDataAccess.ExecuteNonQuery(_InsertComm);

                                // Registers the new row under its group in the grid index using
                                // the fresh UUID.
                                _GridAgent.Add(EDataType.Lists, _Model.GroupUUID, _Model.UUID);

                                //对数据状态进行标记，为了实现向上递归
                                _TreeStatus.Add(EDataType.Lists, _Model.GroupUUID);

                                //设置进度
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Progress counts one step per inserted copy.
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                            }
                        }
                    }, _ParentSelectColumns.ToArray());
                }
                catch (System.Exception err)
                {
                    // Logs the error and clears the flag so later batches skip their inserts.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
                    _TaskResult = false;
                }
            }));

            // On failure the method returns before committing grid and tree changes.
            if (_TaskResult == false)
            {
                return false;
            }

            // Progress is reset and re-reported after a successful pass.
            if (aComm != null)
            {
                aComm.ReportValue(0, _TaskTotalCount);
                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
            }
            #endregion

         

            // 网格与树的改动随数据一并交付
            _GridAgent.Commit();
            // Tree marks are committed after the grid entries, once every copy has been inserted.
            _TreeStatus.Commit();
            return true;
        }

        #endregion
    }
}
