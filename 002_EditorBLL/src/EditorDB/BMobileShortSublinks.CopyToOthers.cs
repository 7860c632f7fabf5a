/*
 * Copies, removes, replaces and updates mobile short sublink rows across groups as cancellable
 * batch tasks driven by a TaskCommand. Each method turns the command's tasks into a UUID list
 * through TaskUuidResponse, builds one lambda that handles a list of UUIDs, and passes both to
 * HTask.Run. Inside the lambda, rows are read and written through MobileShortSublinksDal, and each
 * affected group is recorded in the grid index (_GridAgent) and the tree edit status
 * (_TreeStatus). The calls of a lambda share a captured _TaskResult flag, which one exception
 * turns off for every later call and row, and a progress counter that is reported back to aComm.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Pro.Common;
using Editor.Domain;
using Editor.BLL;
using Editor.DalInterface;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.EditorDB;
using System.Collections.Concurrent;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        #region 同词条复制到其他词条

        #region 副本->Com

        /// <summary>
        /// 副本->Com
        /// 同词条复制到其他词条
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="aKey">uuid生成器</param>
        /// <param name="_DBHelper"></param>
        /// <param name="_GridAgent">编目索引</param>
        /// <param name="_TreeStatus">更新状态</param>
        /// <returns></returns>
        internal static bool CopyDataToOthers(TaskCommand aComm, MMobileShortSublinks aData, DBKey aKey, DBHelper _DBHelper, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus)
        {
            // _TaskResult is captured by the lambda below. It starts true and only the catch sets
            // it false, after which every later call and every remaining row returns early.
            var _TaskResult = true;
            #region

            // Progress is reported as _TaskCurrentCount out of _TaskTotalCount, the number of
            // entries in aComm.Tasks. For example, with 4 tasks the third inserted row reports 3
            // of 4.
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = aComm.Tasks.Count;
            // TaskUuidResponse builds, from the command's tasks, the UUID list that is handed to
            // HTask.Run. When its Result is false, nothing is read or written and the method
            // returns false.
            var _Response = new TaskUuidResponse(aComm);
            if (_Response.Result == false)
            {
                return false;
            }

            // Only the group's UUID, ID and plan columns are fetched, because those are the only
            // values the reader loop takes from each row.
            var _ParentSelectColumns = new SqlColumn[]
                   {
                       new SqlColumn(JW_Group.UUID),
                       new SqlColumn(JW_Group.ID),
                       new SqlColumn(JW_Group.PlanUUID),
                       new SqlColumn(JW_Group.PlanID),
                   };
            #region

            // HTask.Run calls this with lists of UUIDs drawn from _Response.DataList. Here they
            // are matched against the group table's UUID column, so each UUID names a target group
            // that receives one copy of aData.
            Action<List<Int64>> _DoSameTask = (taskUuid) =>
            {
                try
                {
                    // This check runs once before any query, so a call made after a failure or a
                    // cancellation does no database work.
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (aComm.IsCancel)//线程取消
                    {
                        return;
                    }
                    var _SqlWheres = new List<SqlWhere>();
                    // GetWhereContain matches rows whose UUID is any value in taskUuid, so a
                    // single select covers the whole list.
                    var _SqlWhere = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);
                    _SqlWheres.Add(_SqlWhere);


                    // One insert command serves every row of this call. SetParameter refills it
                    // for each row before it runs.
                    var _InsertComm = MobileShortSublinksDal.GetInsertCommand(_DBHelper.Conn);

                    BGroup.GetDataReader(_DBHelper.Conn, _SqlWheres, null, null, (_Reader) =>
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // These checks are repeated for each row, so a failure or a
                                // cancellation stops the loop part way through. The return leaves
                                // only this callback, and rows inserted before that point stay
                                // inserted.
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)//线程取消
                                {
                                    return;
                                }
                                // Starts from a property copy of aData, so the new row carries the
                                // source sublink's content before the fields below overwrite its
                                // identity and placement.
                                var _ModelNew = new MMobileShortSublinks();
                                Editor.Domain.Common.ModelCopy.CopyProperties(aData, _ModelNew);
                                // The reader rows come from the group table, so the target group's
                                // own ID, UUID and plan replace the values copied from
                                // aData.
                                _ModelNew.GroupID = MyConvert.ToLong(_Reader[JW_Group.ID]);//目标目录
                                _ModelNew.GroupUUID = MyConvert.ToLong(_Reader[JW_Group.UUID]);//目标目录
                                _ModelNew.PlanID = MyConvert.ToLong(_Reader[JW_Group.PlanID]);//目标目录策略
                                _ModelNew.PlanUUID = MyConvert.ToLong(_Reader[JW_Group.PlanUUID]);//目标目录策略
                                // ID is cleared to 0 and a fresh UUID is drawn from aKey, so the
                                // copy does not reuse aData's identifiers.
                                _ModelNew.ID = 0;
                                _ModelNew.UUID = GuidFactory.GetGuid(aKey);

                                // The insert runs before the grid and tree entries are recorded.
                                // If it throws, the catch is reached with no index entry made for
                                // this row.
                                MobileShortSublinksDal.SetParameter(_InsertComm, _ModelNew);
                                MobileShortSublinksDal.ExecuteNonQuery(_InsertComm);
                                // The grid index gets the new UUID under its target group, and the
                                // tree status marks that group as edited.
                                _GridAgent.Add(EDataType.MobileShortSublinks, _ModelNew.GroupUUID, _ModelNew.UUID);//按列表
                                _TreeStatus.Add(EDataType.MobileShortSublinks, _ModelNew.GroupUUID);//按列表
                                //重复性任务内
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // CountIncrement takes the counter by reference, and ReportValue
                                // sends the incremented value.
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }, _ParentSelectColumns.ToArray());//获取结果集
                }
                catch (Exception _Error)
                {
                    // Any exception in the call is logged and turns _TaskResult off. It is not
                    // rethrown, so it never leaves the lambda.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Error);
                    _TaskResult = false;

                }
            };
            #endregion
            #endregion
            // The method returns whatever HTask.Run returns for this UUID list and action.
            return HTask.Run(aComm, _Response.DataList, _DoSameTask);

        }

        #endregion

        #region 指定数据 删除
        /// <summary>
        /// 同词条复制到其他词条 指定数据 删除
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="aKey">uuid生成器</param>
        /// <param name="_DBHelper"></param>
        /// <param name="_GridAgent">编目索引</param>
        /// <param name="_TreeStatus">更新状态</param>
        /// <returns></returns>
        internal static bool CopyDataToOthersDelete(TaskCommand aComm, MMobileShortSublinks aData, DBKey aKey, DBHelper _DBHelper, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus)
        {
            var _TaskResult = true;
            #region

            // _ParentDic stores each touched group UUID as both key and value, so a group with
            // several rows keeps one entry. The concurrent type tolerates writes from several
            // threads.
            ConcurrentDictionary<Int64, Int64> _ParentDic = new ConcurrentDictionary<Int64, Int64>();
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = aComm.Tasks.Count;
            var _Response = new TaskUuidResponse(aComm);
            if (_Response.Result == false)
            {
                return false;
            }


            if (_TaskResult == false)
            {
                return false;
            }
            // Only the identity, group and Tag columns are read. That is enough to choose between
            // delete and restore and to mark the group.
            var _SelectColumns = new SqlColumn[]
                   {
                    new SqlColumn(JW_MobileShortSublinks.ID),
                    new SqlColumn(JW_MobileShortSublinks.UUID),
                    new SqlColumn(JW_MobileShortSublinks.GroupID) ,
                    new SqlColumn(JW_MobileShortSublinks.GroupUUID) ,
                    new SqlColumn(JW_MobileShortSublinks.Tag),
                   };
            #region

            // Here the UUIDs in taskUuid are sublink UUIDs, matched against the sublink table's
            // own UUID column.
            Action<List<Int64>> _DoSameTask = (taskUuid) =>
            {
                try
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (aComm.IsCancel)//线程取消
                    {
                        return;
                    }
                    var _SqlWheres = new List<SqlWhere>();
                    var _SqlWhere = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, taskUuid);
                    _SqlWheres.Add(_SqlWhere);

                    // The select, restore and delete commands are built once per call. Restore and
                    // delete are created with a zero argument, and SetParameter gives them the
                    // real UUID for each row.
                    var _SelectComm = MobileShortSublinksDal.GetSelectCommand(_DBHelper.Conn, _SqlWheres, null, null, _SelectColumns);
                    var _RestoreComm = MobileShortSublinksDal.GetRestoreCommand(_DBHelper.Conn, 0);
                    var _DeleteComm = MobileShortSublinksDal.GetDeleteCommand(_DBHelper.Conn, 0L);

                    // The using block disposes the reader when the loop ends, including on the
                    // early returns for failure or cancellation.
                    using (var _Reader = MobileShortSublinksDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)//线程取消
                                {
                                    return;
                                }
                                var _Model = new MMobileShortSublinks();
                                // ReaderToModel fills only the columns listed in _SelectColumns.
                                // The other fields of _Model keep their defaults.
                                ReaderToModel(_Reader, _Model, _SelectColumns);
                                // Rows tagged new are deleted outright and also removed from the
                                // grid index. Every other row goes through the restore command and
                                // keeps its grid entry.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    // The grid entry is removed before the database delete, so a
                                    // delete that throws still leaves the row out of the index.
                                    _GridAgent.Delete(EDataType.MobileShortSublinks, _Model.UUID);
                                    MobileShortSublinksDal.SetParameter(_DeleteComm, JW_MobileShortSublinks.UUID, _Model.UUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(_DeleteComm);
                                }
                                else
                                {
                                    MobileShortSublinksDal.SetParameter(_RestoreComm, JW_MobileShortSublinks.UUID, _Model.UUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(_RestoreComm);
                                }
                                // Every handled row, whether deleted or restored, marks its group
                                // in _ParentDic and in the tree status. A group with rows of both
                                // kinds still gets one dictionary entry.
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                _TreeStatus.Add(EDataType.MobileShortSublinks, _Model.GroupUUID);//按列表
                                //重复性任务内
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Each handled row counts once toward progress, whichever branch
                                // it took.
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception _Error)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Error);
                    _TaskResult = false;

                }
            };
            #endregion
            #endregion
            // A false result from HTask.Run is passed straight back. Otherwise the method returns
            // true.
            var _Result = HTask.Run(aComm, _Response.DataList, _DoSameTask);
            if (_Result == false)
            {
                return false;
            }
            // Reached when the run was not cancelled.
            return true;

        }
        #endregion

        #region 词条数据 替换 (删除原有，添加新的)
        /// <summary>
        /// 同词条复制到其他词条 词条数据 替换
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="aKey">uuid生成器</param>
        /// <param name="_DBHelper"></param>
        /// <param name="_GridAgent">编目索引</param>
        /// <param name="_TreeStatus">更新状态</param>
        /// <returns></returns>
        internal static bool CopyDataToOthersReplace(TaskCommand aComm, MMobileShortSublinks aData, DBKey aKey, DBHelper _DBHelper, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus)
        {
            var _TaskResult = true;
            #region
            ConcurrentDictionary<Int64, Int64> _ParentDic = new ConcurrentDictionary<Int64, Int64>();
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = aComm.Tasks.Count;
            var _Response = new TaskUuidResponse(aComm);
            if (_Response.Result == false)
            {
                return false;
            }


            if (_TaskResult == false)
            {
                return false;
            }
            // Plan and group columns are read along with the tag, because the copy command below
            // needs them for each old row.
            var _SelectColumns = new SqlColumn[]
                   {
                    new SqlColumn(JW_MobileShortSublinks.ID),
                    new SqlColumn(JW_MobileShortSublinks.UUID),
                    new SqlColumn(JW_MobileShortSublinks.GroupID),
                    new SqlColumn(JW_MobileShortSublinks.GroupUUID),
                    new SqlColumn(JW_MobileShortSublinks.PlanID),
                    new SqlColumn(JW_MobileShortSublinks.PlanUUID),
                    new SqlColumn(JW_MobileShortSublinks.Tag),
                   };
            // The update writes only Tag and LastUpdateTime, so the default fields left by
            // ReaderToModel are never written back.
            var _UpdateColumns = new string[] { JW_MobileShortSublinks.Tag, JW_MobileShortSublinks.LastUpdateTime };
            #region

            // Each UUID in taskUuid names an existing sublink row. For each such row, a copy under
            // a new UUID is added, and then the old row is deleted or marked as updated.
            Action<List<Int64>> _DoSameTask = (taskUuid) =>
            {
                try
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (aComm.IsCancel)//线程取消
                    {
                        return;
                    }
                    var _SqlWheres = new List<SqlWhere>();
                    var _SqlWhere = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, taskUuid);
                    _SqlWheres.Add(_SqlWhere);

                    var _SelectComm = MobileShortSublinksDal.GetSelectCommand(_DBHelper.Conn, _SqlWheres, null, null, _SelectColumns);
                    // The update and delete commands are built once per call and reused for every
                    // row. Only their parameters change from row to row.
                    var _UpdateComm = MobileShortSublinksDal.GetUpdateCommand(_DBHelper.Conn, 0,_UpdateColumns);
                    var _DeleteComm = MobileShortSublinksDal.GetDeleteCommand(_DBHelper.Conn, 0L);

                    using (var _Reader = MobileShortSublinksDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)//线程取消
                                {
                                    return;
                                }
                                var _Model = new MMobileShortSublinks();
                                ReaderToModel(_Reader, _Model, _SelectColumns);
                                // Each old row gets its own new UUID from aKey.
                                var _NewUuid = GuidFactory.GetGuid(aKey);
                                // The copy command is built per row because its arguments differ
                                // for each row: the old row's UUID, plan and group values, and the
                                // new UUID.
                                var _DeleteReAddComm = MobileShortSublinksDal.GetCopyCommand(_DBHelper.Conn, _Model.UUID, _Model.PlanUUID, _Model.PlanID, _Model.GroupUUID, _Model.GroupID, _NewUuid);
                                MobileShortSublinksDal.ExecuteNonQuery(_DeleteReAddComm);
                                // The new UUID is added to the grid index under the old row's
                                // group before the old row is handled. The group's index therefore
                                // holds the new entry whichever branch runs next.
                                _GridAgent.Add(EDataType.MobileShortSublinks, _Model.GroupUUID, _NewUuid);
                                // The old row tagged new is removed from the database and the
                                // grid index. Any other old row stays and is marked modified.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    _GridAgent.Delete(EDataType.MobileShortSublinks, _Model.UUID);
                                    MobileShortSublinksDal.SetParameter(_DeleteComm, JW_MobileShortSublinks.UUID, _Model.UUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(_DeleteComm);
                                }
                                else
                                {
                                    // Tag and timestamp are set on the model first, because the
                                    // second SetParameter call reads these two values from _Model.
                                    _Model.Tag = ETagType.Update;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    // The UUID parameter selects the row to update. The next call
                                    // fills in the two changed columns.
                                    MobileShortSublinksDal.SetParameter(_UpdateComm, JW_MobileShortSublinks.UUID, _Model.UUID);
                                    MobileShortSublinksDal.SetParameter(_UpdateComm, _Model, _UpdateColumns);
                                    MobileShortSublinksDal.ExecuteNonQuery(_UpdateComm);
                                }
                                // The old row's group is marked in the tree status whether the old
                                // row was deleted or updated.
                                _TreeStatus.Add(EDataType.MobileShortSublinks, _Model.GroupUUID);//按列表
                                //重复性任务内
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception _Error)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Error);
                    _TaskResult = false;

                }
            };
            #endregion
            #endregion
            // A false result from HTask.Run is passed straight back. Otherwise the method returns
            // true.
            var _Result = HTask.Run(aComm, _Response.DataList, _DoSameTask);
            if (_Result == false)
            {
                return false;
            }
            return true;

        }
        #endregion

        #region 词条数据 追加 
        /// <summary>
        /// 同词条复制到其他词条 词条数据 追加 
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="aKey">uuid生成器</param>
        /// <param name="_DBHelper"></param>
        /// <param name="_GridAgent">编目索引</param>
        /// <param name="_TreeStatus">更新状态</param>
        /// <returns></returns>
        internal static bool CopyDataToOthersAdd(TaskCommand aComm, MMobileShortSublinks aData, DBKey aKey, DBHelper _DBHelper, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus)
        {
            var _TaskResult = true;
            #region
            ConcurrentDictionary<Int64, Int64> _ParentDic = new ConcurrentDictionary<Int64, Int64>();
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = aComm.Tasks.Count;
            var _Response = new TaskUuidResponse(aComm);
            if (_Response.Result == false)
            {
                return false;
            }

            // The group of aData is loaded once, before any task runs. Its ID and UUID become the
            // group of every inserted row, and its plan is checked after the run.
            var _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, aData.GroupUUID);
            if (_TaskResult == false)
            {
                return false;
            }
            // These columns describe the rows named by the task UUIDs. Their plan values feed the
            // new rows.
            var _SelectColumns = new SqlColumn[]//原数据信息（被复制）
                   {
                    new SqlColumn(JW_MobileShortSublinks.UUID),
                    new SqlColumn(JW_MobileShortSublinks.GroupID),
                    new SqlColumn(JW_MobileShortSublinks.GroupUUID),
                    new SqlColumn(JW_MobileShortSublinks.PlanID),
                    new SqlColumn(JW_MobileShortSublinks.PlanUUID)
                   };
            #region

            // Each UUID in taskUuid names an existing sublink row. For every such row, one new
            // copy of aData is inserted into aData's own group.
            Action<List<Int64>> _DoSameTask = (taskUuid) =>
            {
                try
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (aComm.IsCancel)//线程取消
                    {
                        return;
                    }
                    var _SqlWheres = new List<SqlWhere>();
                    var _SqlWhere = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, taskUuid);
                    _SqlWheres.Add(_SqlWhere);
                    var _InsertComm = MobileShortSublinksDal.GetInsertCommand(_DBHelper.Conn);

                    // Unlike CopyDataToOthers, the reader here comes from this class and not from
                    // BGroup, so the rows it yields are sublinks, not groups.
                    GetDataReader(_DBHelper.Conn, _SqlWheres, null, null, (_Reader) =>
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)//线程取消
                                {
                                    return;
                                }
                                var _ModelNew = new MMobileShortSublinks();
                                Editor.Domain.Common.ModelCopy.CopyProperties(aData, _ModelNew);
                                // Group ID and UUID come from the loaded parent group, not from
                                // the reader. Every copy therefore lands in aData's group,
                                // whatever group the read row belongs to.
                                _ModelNew.GroupID = _ParentGroup.ID;//目标目录
                                _ModelNew.GroupUUID = _ParentGroup.UUID;//目标目录
                                // The plan is taken from the current read row, so copies made from
                                // rows with different plans carry different plans.
                                _ModelNew.PlanID = MyConvert.ToLong(_Reader[JW_Group.PlanID]);//目标目录策略
                                _ModelNew.PlanUUID = MyConvert.ToLong(_Reader[JW_Group.PlanUUID]);//目标目录策略
                                _ModelNew.ID = 0;
                                // ID is cleared to 0 and a fresh UUID is drawn from aKey, so no
                                // copy reuses aData's identifiers.
                                _ModelNew.UUID = GuidFactory.GetGuid(aKey);

                                MobileShortSublinksDal.SetParameter(_InsertComm, _ModelNew);
                                MobileShortSublinksDal.ExecuteNonQuery(_InsertComm);
                                // The grid index and the tree status are both keyed on aData's
                                // group, so in this mode every entry goes to that one group.
                                _GridAgent.Add(EDataType.MobileShortSublinks, _ModelNew.GroupUUID, _ModelNew.UUID);//按列表
                                _TreeStatus.Add(EDataType.MobileShortSublinks, _ModelNew.GroupUUID);//按列表
                                //重复性任务内
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }, _SelectColumns);//获取结果集
                }
                catch (Exception _Error)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Error);
                    _TaskResult = false;
                }
            };
            #endregion
            #endregion
            if(true)
            {
                // The plan adjustment below starts only after HTask.Run has returned.
                var _Result = HTask.Run(aComm, _Response.DataList, _DoSameTask);
            }
            // A group whose PlanID is below 2 is moved to plan ID 2. For PlanID 0 or 1, both
            // PlanID and PlanUUID are rewritten. A group with PlanID 2 or higher is left
            // untouched.
            if (_ParentGroup.PlanID < 2)//改变，设计缺陷
            {
                _ParentGroup.PlanID = 2;
                // The plan UUID is looked up by the new ID, 2. FirstOrDefault yields the type's
                // default value when no plan row has that ID.
                _ParentGroup.PlanUUID = BPlan.GetList(_DBHelper.Conn, new List<SqlWhere>() { DalFactory.EditorDB.Plan.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.ID, _ParentGroup.PlanID) }, null, null).Select(aPlan => aPlan.UUID).FirstOrDefault();
                // The update command names only PlanID and PlanUUID, so no other column of the
                // group is written.
                DbCommand _GroupUpdate = DalFactory.EditorDB.Group.GetUpdateCommand(_DBHelper.Conn, _ParentGroup.UUID, new string[] { JW_Group.PlanID ,JW_Group.PlanUUID});
                DalFactory.EditorDB.Group.SetParameter(_GroupUpdate, _ParentGroup, new string[] { JW_Group.PlanID, JW_Group.PlanUUID });
                DalFactory.EditorDB.Group.ExecuteNonQuery(_GroupUpdate);
            }
            return true;

        }
        #endregion

        #region 词条数据 替换 (仅更新)
        /// <summary>
        /// 同词条复制到其他词条 词条数据 仅更新
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="aKey">uuid生成器</param>
        /// <param name="_DBHelper"></param>
        /// <param name="_GridAgent">编目索引</param>
        /// <param name="_TreeStatus">更新状态</param>
        /// <returns></returns>
        internal static bool CopyDataToOthersReplaceUpdateOnly(TaskCommand aComm, MMobileShortSublinks aData, DBKey aKey, DBHelper _DBHelper, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus)
        {
            var _TaskResult = true;
            #region
            ConcurrentDictionary<Int64, Int64> _ParentDic = new ConcurrentDictionary<Int64, Int64>();
            int _TaskCurrentCount = 0;
            int _TaskTotalCount = aComm.Tasks.Count;
            var _Response = new TaskUuidResponse(aComm);
            if (_Response.Result == false)
            {
                return false;
            }
            var _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, aData.GroupUUID);
            if (_TaskResult == false)
            {
                return false;
            }
            // Tag is read so each row can go down the delete or the update branch. The other
            // columns describe where the row sits.
            var _SelectColumns = new SqlColumn[]
                   {
                    new SqlColumn(JW_MobileShortSublinks.ID),
                    new SqlColumn(JW_MobileShortSublinks.UUID),
                    new SqlColumn(JW_MobileShortSublinks.GroupID),
                    new SqlColumn(JW_MobileShortSublinks.GroupUUID),
                    new SqlColumn(JW_MobileShortSublinks.PlanID),
                    new SqlColumn(JW_MobileShortSublinks.PlanUUID),
                    new SqlColumn(JW_MobileShortSublinks.Tag),
                   };
            // As in CopyDataToOthersReplace, only Tag and LastUpdateTime are written, so the
            // fields ReaderToModel left at their defaults stay untouched in the database.
            var _UpdateColumns = new string[] { JW_MobileShortSublinks.Tag, JW_MobileShortSublinks.LastUpdateTime };
            #region

            // Rows named by taskUuid are handled like the old rows in CopyDataToOthersReplace, but
            // no copy is inserted and no new UUID is drawn.
            Action<List<Int64>> _DoSameTask = (taskUuid) =>
            {
                try
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (aComm.IsCancel)//线程取消
                    {
                        return;
                    }
                    var _SqlWheres = new List<SqlWhere>();
                    var _SqlWhere = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, taskUuid);
                    _SqlWheres.Add(_SqlWhere);

                    // The select, update and delete commands are built once per call. The update
                    // and delete commands get the real UUID through SetParameter for each row.
                    var _SelectComm = MobileShortSublinksDal.GetSelectCommand(_DBHelper.Conn, _SqlWheres, null, null, _SelectColumns);
                    var _UpdateComm = MobileShortSublinksDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                    var _DeleteComm = MobileShortSublinksDal.GetDeleteCommand(_DBHelper.Conn, 0L);

                    // The using block disposes the reader when the loop ends, including on the
                    // early returns for failure or cancellation.
                    using (var _Reader = MobileShortSublinksDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)//线程取消
                                {
                                    return;
                                }
                                var _Model = new MMobileShortSublinks();
                                ReaderToModel(_Reader, _Model, _SelectColumns);
                                // Rows tagged new are deleted and removed from the grid index. No
                                // replacement row is added in this mode.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    _GridAgent.Delete(EDataType.MobileShortSublinks, _Model.UUID);
                                    MobileShortSublinksDal.SetParameter(_DeleteComm, JW_MobileShortSublinks.UUID, _Model.UUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(_DeleteComm);
                                }
                                else
                                {
                                    // For example, a row tagged Add disappears, while a row with
                                    // any other tag keeps its content and gets Tag Update with the
                                    // current local time.
                                    _Model.Tag = ETagType.Update;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    MobileShortSublinksDal.SetParameter(_UpdateComm, JW_MobileShortSublinks.UUID, _Model.UUID);
                                    MobileShortSublinksDal.SetParameter(_UpdateComm, _Model, _UpdateColumns);
                                    MobileShortSublinksDal.ExecuteNonQuery(_UpdateComm);
                                }
                                // Every handled row marks its group once in _ParentDic and in the
                                // tree status, whichever branch it took.
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                _TreeStatus.Add(EDataType.MobileShortSublinks, _Model.GroupUUID);//按列表
                                //重复性任务内
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception _Error)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Error);
                    _TaskResult = false;

                }
            };
            #endregion
            #endregion
            // A false result from HTask.Run is passed straight back. Otherwise the method returns
            // true.
            var _Result = HTask.Run(aComm, _Response.DataList, _DoSameTask);
            if (_Result == false)
            {
                return false;
            }
            return true;

        }
        #endregion

        #endregion
    }
}
