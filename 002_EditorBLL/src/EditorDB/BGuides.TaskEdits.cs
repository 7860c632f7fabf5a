/*
 * Applies a batch of guide tasks (add, delete, edit or change status) to the editor database, one
 * page of task rows at a time. Each page holds the task rows with UUIDs above the largest UUID of
 * the previous page. For each page, a method reads the matching rows through one reader and writes
 * each row with commands built once for that page on the same connection. It then tells the grid
 * index and the tree status which guide and group changed. Cancellation is checked before each
 * page and each row. An exception is logged and ends paging for that call.
 */
using Pro.Common;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain;

namespace Editor.BLL.EditorDB
{
    public partial class BGuides
    {
        /// <summary>
        /// Uses aData as a template. For each group row referenced by the GroupUUID of the task
        /// rows, inserts a guide carrying that group's and plan's keys and a fresh UUID drawn from
        /// aKey. Nothing is returned: failures are only logged, and the caller learns of progress
        /// through aComm.ReportValue.
        /// </summary>
        public static void TaskAdd(TaskCommand aComm, DBHelper _DBHelper, MGuides aData, DBKey aKey, TreeEditStatusFactory _TreeStatus, GridIndexFactory _GridAgent)
        {
            int mDataType = (int)EDataType.Guides;

            List<LocalStatusModel> _ListKeyColumnValue = new List<LocalStatusModel>() {} ;

            #region 添加内容主数据
            // Cleared only by the catch below. Once it is false, the check at the top of the next
            // page ends paging, and the row loop also stops on it.
            var _TaskResult = true;

            var _AbTableName = JW_Guides.TableName;
            var _AbColumnName = JW_Guides.UUID;

            // The current count rises once per inserted guide, which is once per group row read.
            // The total is aComm.Tasks.Count, so the two need not meet when groups and tasks
            // differ in number.
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;

            // BeforeTaskStart has to return Run before any work is done, and AfterTaskRun is
            // called after the loop whether the body ran or not.
            // This is a while so that break can leave the block early. The body never runs more
            // than once, because it always breaks at the end.
            while (aComm.Tasks != null)
            {
                // A cancel seen here means no page is fetched and nothing is written or reported.
                if (aComm.IsCancel == true)
                {
                    break;
                }

                var dataCount = aComm.Tasks.Count;
                _TaskTotalCount = dataCount;

                #region 部分特殊表的操作
                // Passed by ref because the call may replace the list. The paging filter below
                // reads whatever this call leaves behind.
                // Columns read back from the group reader. GroupUUID is passed as an argument to
                // GetColumnsName, so this list depends on how that method treats it.
                var _ParentSelectColumns = new List<SqlColumn> { new SqlColumn { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName }, new SqlColumn { ColumnName = JW_Group.ID, TableName = JW_Group.TableName }, new SqlColumn { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName }, new SqlColumn { ColumnName = JW_Group.PlanID, TableName = JW_Group.TableName } };

                #endregion

                var localModel = aComm.Tasks;
                if (localModel != null)
                {
                    // Paging runs over the task's rows by UUID: each page takes the rows whose
                    // UUID is greater than the largest of the page before.
                    long localWhere = 0;

                    // The body never reads k. It only caps the number of pages at 2000000 /
                    // _SQLPagingSize_; if the page size were 500, that cap would be 4000 pages.
                    // The usual exits are an empty page, a cancel or a failure.
                    for (var k = 0; k < 2000000; k += _SQLPagingSize_)
                    {
                        if (_TaskResult == false)
                        {
                            break;
                        }
                        if (aComm.IsCancel == true)
                        {
                            break;
                        }


                        // The third argument is the largest UUID seen so far, which starts at 0 so
                        // that the first page begins from the lowest rows.
                        var _ListResult = TaskPage(_DBHelper.Conn, localModel, localWhere);


                        // An empty page ends paging, and it also covers a task with no rows at all
                        // on the first call.
                        if (_ListResult.Count <= 0)
                        {
                            break;
                        }
                        // Example: if a page returns rows with UUIDs 12, 40 and 17, localWhere
                        // becomes 40 and the next page starts after 40. If Max did not advance,
                        // the same page would be fetched again until the cap.
                        localWhere = _ListResult.Max(x => x.UUID);

                        // The list holds GroupUUIDs, not the task rows' own UUIDs, because the
                        // insert targets groups: it is the filter for the group query.
                        var taskUuid = new List<long>();
                        foreach(var item in _ListResult)
                        {
                            taskUuid.Add(item.GroupUUID);
                        }

                        #region 事前线程处理
                        // The try covers the whole page. Inserts made before an exception in this
                        // page are not undone by anything here.
                        try
                        {
                            // Rechecked because a cancel may arrive between the page fetch and
                            // this point.
                            if (_TaskResult == true && aComm.IsCancel == false)
                            {
                                System.Collections.Generic.List<Editor.Domain.SQL.Model.SqlWhere> _SqlWheres = new List<SqlWhere>();
                                // Filters JW_Group rows by their UUID against the collected
                                // GroupUUIDs.
                                var itemSqlWhere = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);
                                _SqlWheres.Add(itemSqlWhere);
                                // Built once per page. Each row rebinds its parameters through
                                // SetParameter and runs the same command.
                                var _InsertComm = guidesDal.GetInsertCommand(_DBHelper.Conn);
                                // The callback does all the work. If the reader comes back null,
                                // nothing is inserted or reported for this page.
                                BGroup.GetDataReader(_DBHelper.Conn, _SqlWheres, null, null, (_Reader) =>
                                {
                                    if (_Reader != null)
                                    {
                                        while (_Reader.Read())
                                        {
                                            if (_TaskResult == false)
                                            {
                                                break;
                                            }
                                            if (aComm.IsCancel == true)
                                            {
                                                break;
                                            }

                                            // Each insert starts from CopyOf(aData). The group and
                                            // plan keys are then replaced with values read from
                                            // the group row.
                                            MGuides _AddModel = CopyOf(aData);
                                            // Columns are read by name, so all four of them must
                                            // be in the select list passed as the last argument.
                                            _AddModel.GroupID = MyConvert.ToLong(_Reader[JW_Group.ID]);
                                            _AddModel.GroupUUID = MyConvert.ToLong(_Reader[JW_Group.UUID]);
                                            _AddModel.PlanID = MyConvert.ToLong(_Reader[JW_Group.PlanID]);
                                            _AddModel.PlanUUID = MyConvert.ToLong(_Reader[JW_Group.PlanUUID]);

                                            // The template's ID is not carried over, and a new
                                            // UUID is drawn for every row, so two groups never
                                            // share the template's key.
                                            _AddModel.ID = 0;
                                            _AddModel.UUID = GuidFactory.GetGuid(aKey);
                                            // Binds every value of the model to the reused insert
                                            // command before it runs.
                                            guidesDal.SetParameter(_InsertComm, _AddModel);
                                            guidesDal.ExecuteNonQuery(_InsertComm);

                                            // The grid index gets the group-to-guide pair, and the
                                            // tree status gets the group, for each inserted guide.
                                            _GridAgent.Add(EDataType.Guides, _AddModel.GroupUUID, _AddModel.UUID);
                                            _TreeStatus.Add(EDataType.Guides, _AddModel.GroupUUID);

                                            // The counter is passed by ref to CountIncrement, then
                                            // the new value is reported against the total.
                                            MyTools.CountIncrement(ref _TaskCurrentCount);
                                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        }
                                    }
                                }, _ParentSelectColumns.ToArray());
                            }
                        }
                        catch (Exception ex)
                        {
                            // The failure is logged and the flag is cleared, which stops the loop
                            // at the next page. The current page has already stopped at the throw.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }


                        #endregion
                    }
                }
                // Leaves the outer while after one pass, whether paging finished, was cancelled or
                // failed.
                break;
            }
            #endregion
        }

        /// <summary>
        /// Treats the task rows' UUIDs as guide UUIDs. A guide tagged Add is removed from the grid
        /// index and deleted. Any other guide is run through the restore command instead. In both
        /// cases its group is marked in the tree status.
        /// </summary>
        public static void TaskDelete(TaskCommand aComm, DBHelper _DBHelper, TreeEditStatusFactory _TreeStatus, GridIndexFactory _GridAgent)
        {
            int mDataType = (int)EDataType.Guides;

            var _TaskResult = true;

            var _AbTableName = JW_Guides.TableName;
            var _AbColumnName = JW_Guides.UUID;

            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;

            var _ParentDic = new ConcurrentDictionary<long, long>();
            while (aComm.Tasks != null)
            {
                if (aComm.IsCancel == true)
                {
                    break;
                }

                var dataCount = aComm.Tasks.Count;
                _TaskTotalCount = dataCount;
                var localModel = aComm.Tasks;
                if (localModel != null)
                {
                    long localWhere = 0;

                    // Same paging as in TaskAdd: the loop ends on an empty page, a cancel or a
                    // failure, and the counter only caps the page count.
                    for (var k = 0; k < 2000000; k += _SQLPagingSize_)
                    {
                        if (_TaskResult == false)
                        {
                            break;
                        }
                        if (aComm.IsCancel == true)
                        {
                            break;
                        }

                        var _ListResult = TaskPage(_DBHelper.Conn, localModel, localWhere);
                        if (_ListResult.Count <= 0)
                        {
                            break;
                        }
                        // The largest UUID of this page becomes the lower bound for the next call
                        // to TaskPage.
                        localWhere = _ListResult.Max(x => x.UUID);

                        // Built again for each page with the same argument. It controls which
                        // columns ReaderToModel fills below.
                        var _SelectColumns = GuideColumns( JW_Guides.GroupUUID );

                        var taskUuid = new List<long>();
                        foreach (var item in _ListResult)
                        {
                            // Unlike TaskAdd, the task rows' own UUIDs are used here, to select
                            // guides directly.
                            taskUuid.Add(item.UUID);
                        }
                        #region 事前线程处理
                        try
                        {
                            if (_TaskResult == true && aComm.IsCancel == false)
                            {
                                List<SqlWhere> _SqlWheres = new List<SqlWhere>();
                                var itemSqlWhere = guidesDal.GetWhereContain(ESqlConnectionSign.And, JW_Guides.UUID,taskUuid);
                                _SqlWheres.Add(itemSqlWhere);

                                var _SelectCommand = guidesDal.GetSelectCommand(_DBHelper.Conn, _SqlWheres, null, null, _SelectColumns);

                                // Builds its column list by reflection. Each public field of
                                // JW_Guides is read with a null target, which works only for
                                // static fields, and its value is cast to string.
                                var _RestoreCommand = ExtendAdRows.RestoreCommand(guidesDal, _DBHelper.Conn, JW_Guides.TableName, typeof(JW_Guides).GetFields().Select(aField => (string)aField.GetValue(null)));
                                // Prepared once per page and rebound by UUID for each deleted row.
                                var _DeleteCommand = ExtendAdRows.DeleteCommand(guidesDal, _DBHelper.Conn);
                                // The using disposes the reader when the page ends, including when
                                // an exception leaves the block.
                                using (var _DataReader = guidesDal.ExecuteReader(_SelectCommand))
                                {
                                    if (_DataReader != null)
                                    {
                                        while (_DataReader.Read())
                                        {
                                            if (_TaskResult == false)
                                            {
                                                break;
                                            }
                                            if (aComm.IsCancel == true)
                                            {
                                                break;
                                            }

                                            var _DeleteModel = new MGuides();
                                            // Only the columns in _SelectColumns are copied into
                                            // the new model; other fields keep their defaults.
                                            ReaderToModel(_DataReader, _DeleteModel, _SelectColumns);

                                            // Tag decides whether the row is deleted outright or
                                            // restored.
                                            if (_DeleteModel.Tag == ETagType.Add)
                                            {
                                                // The grid index entry is dropped before the row is
                                                // deleted. The restore branch leaves the grid index
                                                // as it is.
                                                _GridAgent.Delete(EDataType.Guides, _DeleteModel.UUID);

                                                guidesDal.SetParameter(_DeleteCommand, JW_Guides.UUID, _DeleteModel.UUID);
                                                guidesDal.ExecuteNonQuery(_DeleteCommand);
                                            }
                                            else
                                            {
                                                // Binds the restore command to this guide's UUID
                                                // only.
                                                guidesDal.SetParameter(_RestoreCommand, JW_Guides.UUID, _DeleteModel.UUID);
                                                guidesDal.ExecuteNonQuery(_RestoreCommand);
                                            }

                                            _ParentDic[_DeleteModel.GroupUUID] = _DeleteModel.GroupUUID;
                                            // Runs for both branches, so every guide read marks
                                            // its group.
                                            _TreeStatus.Add(EDataType.Guides, _DeleteModel.GroupUUID);

                                            MyTools.CountIncrement(ref _TaskCurrentCount);
                                            // Progress counts guides read, against the number of
                                            // task rows.
                                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the error and clears the flag, so no further pages are
                            // processed.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }

                        #endregion

                    }
                }
                // Single pass of the outer while.
                break;
            }
        }

        /// <summary>
        /// Selects guides by the task rows' UUIDs. Guides tagged Add are deleted and dropped from
        /// the grid index. Any other guide is retagged Update, stamped with the current time and
        /// written back through an update that leaves the key columns untouched.
        /// </summary>
        public static void TaskEdit(TaskCommand aComm, DBHelper _DBHelper, TreeEditStatusFactory _TreeStatus, GridIndexFactory _GridAgent, params string[] EditKeys)
        {
            int mDataType = (int)EDataType.Guides;

            var _TaskResult = true;
            var _AbTableName = JW_Guides.TableName;
            var _AbColumnName = JW_Guides.UUID;

            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;

            var _ParentDic = new ConcurrentDictionary<long, long>();
            while (aComm.Tasks != null)
            {
                if (aComm.IsCancel == true)
                {
                    break;
                }

                var dataCount = aComm.Tasks.Count;
                _TaskTotalCount = dataCount;
                var localModel = aComm.Tasks;
                if (localModel != null)
                {
                    long localWhere = 0;

                    // Same paging loop as the other task methods: exit on an empty page, a cancel
                    // or a failure.
                    for (var k = 0; k < 2000000; k += _SQLPagingSize_)
                    {
                        if (_TaskResult == false)
                        {
                            break;
                        }
                        if (aComm.IsCancel == true)
                        {
                            break;
                        }
                        var _ListResult = TaskPage(_DBHelper.Conn, localModel, localWhere);
                        if (_ListResult.Count <= 0)
                        {
                            break;
                        }
                        // Sets the lower bound for the next page from this page's largest UUID.
                        localWhere = _ListResult.Max(x => x.UUID);

                        var _SelectColumns = GuideColumns( JW_Guides.GroupUUID );
                        // Lists every column except the ID, UUID, plan and group keys, so an edit
                        // can never move a guide to another plan or group or change its identity.
                        var _UpdateColumns = GuideColumnsExcept( JW_Guides.ID, JW_Guides.UUID, JW_Guides.PlanID, JW_Guides.PlanUUID, JW_Guides.GroupID, JW_Guides.GroupUUID );

                        var taskUuid = new List<long>();
                        foreach (var item in _ListResult)
                        {
                            taskUuid.Add(item.UUID);
                        }
                        #region 事前线程处理
                        try
                        {
                            if (_TaskResult == true && aComm.IsCancel == false)
                            {
                                List<SqlWhere> _SqlWheres = new List<SqlWhere>();
                                var itemSqlWhere = guidesDal.GetWhereContain(ESqlConnectionSign.And, JW_Guides.UUID,taskUuid);
                                _SqlWheres.Add(itemSqlWhere);

                                var _SelectCommand = guidesDal.GetSelectCommand(_DBHelper.Conn, _SqlWheres, null, null, _SelectColumns);

                                // Built once per page from the allowed columns and reused for each
                                // row.
                                var _UpdateCommand = ExtendAdRows.UpdateCommand(guidesDal, _DBHelper.Conn, _UpdateColumns);
                                var _DeleteCommand = ExtendAdRows.DeleteCommand(guidesDal, _DBHelper.Conn);
                                using (var _DataReader = guidesDal.ExecuteReader(_SelectCommand))
                                {
                                    if (_DataReader != null)
                                    {
                                        while (_DataReader.Read())
                                        {
                                            if (_TaskResult == false)
                                            {
                                                break;
                                            }
                                            if (aComm.IsCancel == true)
                                            {
                                                break;
                                            }

                                            var _EditModel = new MGuides();
                                            ReaderToModel(_DataReader, _EditModel, _SelectColumns);

                                            // A guide tagged Add is removed rather than updated,
                                            // and its grid index entry goes with it.
                                            if (_EditModel.Tag == ETagType.Add)
                                            {
                                                _GridAgent.Delete(EDataType.Guides, _EditModel.UUID);

                                                guidesDal.SetParameter(_DeleteCommand, JW_Guides.UUID, _EditModel.UUID);
                                                guidesDal.ExecuteNonQuery(_DeleteCommand);
                                            }
                                            else
                                            {
                                                // Tag and time are set before the model is bound to
                                                // the command below, so that binding sees the new
                                                // values. DateTime.Now is local time.
                                                _EditModel.Tag = ETagType.Update;
                                                _EditModel.LastUpdateTime = DateTime.Now;

                                                // The UUID is bound on its own as the row selector,
                                                // because the column list below leaves it out.
                                                guidesDal.SetParameter(_UpdateCommand, JW_Guides.UUID, _EditModel.UUID);
                                                // Binds the model's values for the allowed columns
                                                // only.
                                                guidesDal.SetParameter(_UpdateCommand, _EditModel, _UpdateColumns);
                                                guidesDal.ExecuteNonQuery(_UpdateCommand);
                                            }

                                            _ParentDic[_EditModel.GroupUUID] = _EditModel.GroupUUID;
                                            // The group is marked in the tree status for both
                                            // branches.
                                            _TreeStatus.Add(EDataType.Guides, _EditModel.GroupUUID);

                                            MyTools.CountIncrement(ref _TaskCurrentCount);
                                            // Reports one step per guide read.
                                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the error and clears the flag, ending paging after this page.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }

                        #endregion
                    }
                }
                break;
            }

        }

        /// <summary>
        /// For each selected guide, draws a new UUID and runs a per-row command built from the
        /// guide's old UUID, its plan and group keys, and the new UUID. It registers the new UUID
        /// in the grid index under the same group. It then deletes the old guide if it is tagged
        /// Add, or otherwise retags it Update and writes back its non-key columns.
        /// </summary>
        public static void TaskChangeStatus(TaskCommand aComm, DBHelper _DBHelper, DBKey aKey, TreeEditStatusFactory _TreeStatus, GridIndexFactory _GridAgent)
        {
            int mDataType = (int)EDataType.Guides;

            var _TaskResult = true;
            var _AbTableName = JW_Guides.TableName;
            var _AbColumnName = JW_Guides.UUID;

            int _TaskCurrentCount = 0;
            int _TaskTotalCount = 0;
            while (aComm.Tasks != null)
            {
                if (aComm.IsCancel == true)
                {
                    break;
                }

                var dataCount = aComm.Tasks.Count;
                _TaskTotalCount = dataCount;
                var localModel = aComm.Tasks;
                if (localModel != null)
                {
                    long localWhere = 0;

                    // Same paging loop: exit on an empty page, a cancel or a failure.
                    for (var k = 0; k < 2000000; k += _SQLPagingSize_)
                    {
                        if (_TaskResult == false)
                        {
                            break;
                        }
                        if (aComm.IsCancel == true)
                        {
                            break;
                        }

                        var _ListResult = TaskPage(_DBHelper.Conn, localModel, localWhere);
                        if (_ListResult.Count <= 0)
                        {
                            break;
                        }
                        localWhere = _ListResult.Max(x => x.UUID);

                        // The plan and group keys are passed here because CopyCommand below is
                        // built from them.
                        var _SelectColumns = GuideColumns( JW_Guides.UUID, JW_Guides.PlanID, JW_Guides.PlanUUID, JW_Guides.GroupID, JW_Guides.GroupUUID );
                        // Same column list as in TaskEdit: the update never touches the ID, UUID,
                        // plan or group keys.
                        var _UpdateColumns = GuideColumnsExcept( JW_Guides.ID, JW_Guides.UUID, JW_Guides.PlanID, JW_Guides.PlanUUID, JW_Guides.GroupID, JW_Guides.GroupUUID );

                        var taskUuid = new List<long>();
                        foreach (var item in _ListResult)
                        {
                            taskUuid.Add(item.UUID);
                        }
                        #region 事前线程处理
                        try
                        {
                            if (_TaskResult == true && aComm.IsCancel == false)
                            {
                                List<SqlWhere> _SqlWheres = new List<SqlWhere>();
                                var itemSqlWhere = guidesDal.GetWhereContain(ESqlConnectionSign.And, JW_Guides.UUID,taskUuid);
                                _SqlWheres.Add(itemSqlWhere);
                                var _SelectCommand = guidesDal.GetSelectCommand(_DBHelper.Conn, _SqlWheres, null, null, _SelectColumns);

                                var _UpdateCommand = ExtendAdRows.UpdateCommand(guidesDal, _DBHelper.Conn, _UpdateColumns);
                                var _DeleteCommand = ExtendAdRows.DeleteCommand(guidesDal, _DBHelper.Conn);
                                using (var _DataReader = guidesDal.ExecuteReader(_SelectCommand))
                                {
                                    if (_DataReader != null)
                                    {
                                        while (_DataReader.Read())
                                        {
                                            if (_TaskResult == false)
                                            {
                                                break;
                                            }
                                            if (aComm.IsCancel == true)
                                            {
                                                break;
                                            }

                                            var _ChangeStatusModel = new MGuides();
                                            ReaderToModel(_DataReader, _ChangeStatusModel, _SelectColumns);

                                            // One new UUID per guide, drawn before anything for
                                            // that guide is written.
                                            var _tmpNewUUID = GuidFactory.GetGuid(aKey);

                                            #region 修改存在的数据结构

                                            // Unlike the page-wide commands, this one is built and
                                            // run once for each row. It runs before the old guide
                                            // is deleted or retagged.
                                            var _BeDeleteDataCommand = CopyCommand(_DBHelper.Conn, _ChangeStatusModel.UUID, _ChangeStatusModel.PlanUUID, _ChangeStatusModel.PlanID, _ChangeStatusModel.GroupUUID, _ChangeStatusModel.GroupID, _tmpNewUUID);
                                            guidesDal.ExecuteNonQuery(_BeDeleteDataCommand);

                                            // The new UUID joins the grid index under the old
                                            // guide's group. The old UUID leaves the index only in
                                            // the Add branch below.
                                            _GridAgent.Add(EDataType.Guides, _ChangeStatusModel.GroupUUID, _tmpNewUUID);
                                            #endregion

                                            // The same branch as in TaskEdit, applied to the old
                                            // guide after its new counterpart has been written.
                                            if (_ChangeStatusModel.Tag == ETagType.Add)
                                            {
                                                _GridAgent.Delete(EDataType.Guides, _ChangeStatusModel.UUID);

                                                guidesDal.SetParameter(_DeleteCommand, JW_Guides.UUID, _ChangeStatusModel.UUID);
                                                guidesDal.ExecuteNonQuery(_DeleteCommand);
                                            }
                                            else
                                            {
                                                // Set before the model is bound below, so the update
                                                // carries the Update tag and the new time.
                                                _ChangeStatusModel.Tag = ETagType.Update;
                                                _ChangeStatusModel.LastUpdateTime = DateTime.Now;

                                                guidesDal.SetParameter(_UpdateCommand, JW_Guides.UUID, _ChangeStatusModel.UUID);
                                                guidesDal.SetParameter(_UpdateCommand, _ChangeStatusModel, _UpdateColumns);
                                                guidesDal.ExecuteNonQuery(_UpdateCommand);
                                            }

                                            // The group is marked in the tree status once per
                                            // guide, whichever branch ran.
                                            _TreeStatus.Add(EDataType.Guides, _ChangeStatusModel.GroupUUID);

                                            MyTools.CountIncrement(ref _TaskCurrentCount);
                                            // Reports one step per guide read, against the number
                                            // of task rows.
                                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the error and clears the flag, so no further pages are read.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }

                        #endregion

                    }
                }
                // Single pass of the outer while, after paging ends or is cut short.
                break;
            }
        }
    }
}
