/*
 * Batch operations for groups: creating a copy of a template group under each matching plan,
 * setting a price-check status on groups, and setting their pause state, plus two checks on lists
 * of ids stored as JSON on group rows. Each batch method follows the same pattern. It returns
 * false if the command is already cancelled, turns off cancelling and reports progress as 0 of the
 * task count. Then, for each task UUID passed in by EachTask, it reads matching rows and writes
 * changes row by row over _DBHelper.Conn, updating the tree and status helpers. An exception is
 * logged and clears a shared result flag, which makes every later task and row skip and becomes
 * the return value. The check methods intersect the id lists across all matching group rows and
 * report whether any id to be removed is in that common set.
 */
using System;
using Bootstrap2;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Editor.BLL.Factory;
using Editor.DalInterface;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 计划组
    /// </summary>
    public partial class BGroup
    {
        #region "批量操作实现"
        /// <summary>
        /// 批量添加
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public bool Add(TaskCommand aComm, DBKey aKey, MGroup aData)
        {
            // A command that is already cancelled does no work and counts as a failure.
            if (aComm.IsCancel)
            {
                return false;
            }
            // Shared by every task callback: once an exception sets this to false, later tasks and
            // rows return early, and the value is what Add returns.
            bool _TaskResult = true;
            // The total is the number of tasks, not rows, so it is 0 when Tasks is null; progress
            // below still counts one step per inserted group.
            int _TaskCurrentCount = 0, _TaskTotalCount = (aComm.Tasks == null ? 0 : aComm.Tasks.Count);
            List<long> _AddUuids = new List<long>();
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            // Only the plan's UUID and ID are read, because they are the only plan values copied
            // into each new group.
            SqlColumn[] _ParentSelectColumns = new SqlColumn[] { new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName }, new SqlColumn { ColumnName = JW_Plan.ID, TableName = JW_Plan.TableName } };
            // Cancelling is switched off before work starts, so the IsCancel checks below only
            // catch a cancellation made before this point.
            aComm.Cancelable = false;
            aComm.ReportValue(0, _TaskTotalCount, null);
            // The callback runs once per task UUID; a failure in one task is caught inside it, so
            // EachTask itself does not see the exception.
            EachTask(aComm, aKey, taskUuid =>
            {
                try
                {
                    // Stops at once if an earlier task failed, so no more groups are inserted
                    // after the first error.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> _sqlWheres = new List<SqlWhere>();
                    // Selects the plan rows whose UUID matches this task's UUID, so a task may
                    // yield zero, one or several plans and the same number of new groups.
                    SqlWhere _sqlWhere = DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    _sqlWheres.Add(_sqlWhere);
                    // A single insert command is built per task and reused for every plan row,
                    // with its parameters reset each time.
                    DbCommand _InsertComm = groupDal.GetInsertCommand(_DBHelper.Conn);
                    // The plan rows are read through the plan layer on the same connection used
                    // for the group inserts.
                    BPlan.GetDataReader(_DBHelper.Conn, _sqlWheres, null, null, _Reader =>
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // This return leaves only the reader callback, ending this task's
                                // rows; the outer task loop decides whether later tasks run.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)
                                {
                                    return;
                                }
                                MGroup _LInsertData = new MGroup();
                                // Each plan gets its own copy of the template so the per-plan
                                // fields set next do not leak into aData or other rows.
                                _LInsertData = CopyOf(aData);
                                _LInsertData.PlanID = MyConvert.ToLong(_Reader[JW_Plan.ID]);
                                _LInsertData.PlanUUID = MyConvert.ToLong(_Reader[JW_Plan.UUID]);
                                // ID 0 and a fresh UUID from GuidFactory make each copy a new
                                // record, even though every copy comes from the same template.
                                _LInsertData.ID = 0;
                                _LInsertData.UUID = GuidFactory.GetGuid(aKey);
                                _AddUuids.Add(_LInsertData.UUID);
                                _ParentDic[_LInsertData.PlanUUID] = _LInsertData.PlanUUID;
                                groupDal.SetParameter(_InsertComm, _LInsertData);
                                // The row is inserted before the grid, tree and status helpers are
                                // told about it, so an insert exception leaves them untouched for
                                // this row.
                                groupDal.ExecuteNonQuery(_InsertComm);
                                // The new group is registered under its parent plan in the grid,
                                // shown in the tree with its name and pause state, and the plan is
                                // marked in the tree status.
                                _GridAgent.Add(EDataType.Group, _LInsertData.PlanUUID, _LInsertData.UUID);
                                _TreeAgent.Add(EDataType.Group, _LInsertData.PlanUUID, _LInsertData.UUID, 0, _LInsertData.Name, _LInsertData.Pause);
                                _TreeStatus.Add(EDataType.Group, _LInsertData.PlanUUID);
                                // Incremented by reference through the helper, then reported
                                // against the task total; with several plans per task the count
                                // can pass that total.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }, _ParentSelectColumns.ToArray<SqlColumn>());
                }
                catch (Exception _Exce)
                {
                    // The error is only logged; the caller learns of it through the false return
                    // value.
                    ServiceLocator.GetLogParent().Print.Error(_Exce);
                    _TaskResult = false;
                }
            });
            // True only if no task threw; a cancelled or empty run still returns true.
            return _TaskResult;
        }
        /// <summary>
        /// 批量最高价验证
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public bool HighCheck(TaskCommand aComm, DBKey aKey, EPrice aData)
        {
            if (aComm.IsCancel)
            {
                return false;
            }
            // Rejects a numeric value that has no named member in EPrice, before any row is read.
            if (!Enum.IsDefined(aData.GetType(), aData))
            {
                return false;
            }
            bool _TaskResult = true;
            int _TaskCurrentCount = 0, _TaskTotalCount = (aComm.Tasks == null ? 0 : aComm.Tasks.Count);
            // LocalStatus is read along with the keys because the existing status list must be
            // merged, not overwritten.
            SqlColumn[] _SelectColumns = GroupColumns(JW_Group.ID, JW_Group.PlanUUID, JW_Group.UUID, JW_Group.LastUpdateTime, JW_Group.Tag, JW_Group.LocalStatus);
            string[] _UpdateColumns = new string[] { JW_Group.Pause, JW_Group.LastUpdateTime };
            // The name of EPrice.High serves as the status entry key, so each group has at most
            // one entry for this check.
            string ValidColumn = Enum.GetName(typeof(EPrice), EPrice.High);
            LocalStatusModel _ErrorModel = null;
            // Normal means the check passes: no error entry is built, and any existing entry for
            // the key is removed below.
            if (aData != EPrice.Normal)
            {
                _ErrorModel = new LocalStatusModel { ColumnName = ValidColumn, ColumnDisplayName = ValidColumn, ErrorInfo = aData.GetAttachBinderData() };
            }
            // One timestamp is taken before the loop so every group updated in this batch gets the
            // same LastUpdateTime.
            DateTime _UpdateTime = DateTime.Now;
            aComm.Cancelable = false;
            aComm.ReportValue(0, _TaskTotalCount, null);
            EachTask(aComm, aKey, taskUuid =>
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
                    List<SqlWhere> _sqlWheres = new List<SqlWhere>();
                    SqlWhere _sqlWhere = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);
                    _sqlWheres.Add(_sqlWhere);
                    DbCommand _selectComm = groupDal.GetSelectCommand(_DBHelper.Conn, _sqlWheres, null, null, _SelectColumns);
                    DbCommand _UpdateComm = groupDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand _UpdateTagComm = groupDal.GetDefaultTagCommand(_DBHelper.Conn, 0L);
                    // The using block disposes the reader even when a return or exception leaves
                    // the loop early.
                    using (var _Reader = groupDal.ExecuteReader(_selectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // A return here leaves the whole task callback, skipping the rest
                                // of this task's rows.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (aComm.IsCancel)
                                {
                                    return;
                                }
                                MGroup _UpdateData = new MGroup();
                                ReaderToModel(_Reader, _UpdateData, _SelectColumns);
                                // LocalStatus holds a JSON list of status entries; the result may
                                // be null, which is handled below.
                                List<LocalStatusModel> _LocalStatusModels = JsonHelper.Deserialize<List<LocalStatusModel>>(_UpdateData.LocalStatus);
                                // With an error to record, any old entry for the same key is
                                // removed first, so repeated runs replace the entry instead of
                                // stacking copies.
                                if (_ErrorModel != null)
                                {
                                    if (_LocalStatusModels == null)
                                    {
                                        _LocalStatusModels = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        _LocalStatusModels.RemoveAll(e => { return e.ColumnName == ValidColumn; });
                                    }
                                    _LocalStatusModels.Add(_ErrorModel);
                                }
                                else if (_LocalStatusModels != null)
                                {
                                    _LocalStatusModels.RemoveAll(e => { return e.ColumnName == ValidColumn; });
                                }
                                // An empty list is stored as an empty string rather than as the
                                // JSON of an empty array.
                                if (_LocalStatusModels == null || _LocalStatusModels.Count == 0)
                                {
                                    _UpdateData.LocalStatus = "";
                                }
                                else
                                {
                                    _UpdateData.LocalStatus = JsonHelper.SerializeObject(_LocalStatusModels);
                                }
                                // A group still in the Default tag state is marked as Update;
                                // other tag states are kept as read.
                                if (_UpdateData.Tag == ETagType.Default)
                                {
                                    _UpdateData.Tag = ETagType.Update;
                                }
                                _UpdateData.Price = (int)aData;
                                _UpdateData.LastUpdateTime = _UpdateTime;
                                // The UUID parameter selects the target row, and the second call
                                // binds the listed update columns from the model.
                                groupDal.SetParameter(_UpdateComm, JW_Group.UUID, _UpdateData.UUID);
                                groupDal.SetParameter(_UpdateComm, _UpdateData, _UpdateColumns);
                                groupDal.ExecuteNonQuery(_UpdateComm);
                                // The default-tag command runs only when IgnoreTagCheck is 0,
                                // right after the main update on the same group UUID.
                                if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                {
                                    groupDal.SetParameter(_UpdateTagComm, JW_Group.UUID, _UpdateData.UUID);
                                    groupDal.ExecuteNonQuery(_UpdateTagComm);
                                }
                                _TreeStatus.Add(EDataType.Group, _UpdateData.PlanUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    };
                }
                catch (Exception _Exce)
                {
                    // Logged and turned into a false result, which makes the remaining tasks
                    // return at their first check.
                    ServiceLocator.GetLogParent().Print.Error(_Exce);
                    _TaskResult = false;
                }
            });
            return _TaskResult;
        }
        /// <summary>
        /// 批量暂停政策
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public bool Pause(TaskCommand aComm, DBKey aKey, EPause aData)
        {
            if (aComm.IsCancel)
            {
                return false;
            }
            // A value outside the named EPause members returns false before any command is built.
            if (!Enum.IsDefined(aData.GetType(), aData))
            {
                return false;
            }
            bool _TaskResult = true;
            int _TaskCurrentCount = 0, _TaskTotalCount = (aComm.Tasks == null ? 0 : aComm.Tasks.Count);
            // Unlike HighCheck, LocalStatus is not read, because the pause update leaves the
            // status list alone.
            SqlColumn[] _SelectColumns = GroupColumns(JW_Group.ID, JW_Group.PlanUUID, JW_Group.UUID, JW_Group.LastUpdateTime, JW_Group.Tag);
            string[] _UpdateColumns = new string[] { JW_Group.Pause, JW_Group.LastUpdateTime };
            DateTime _UpdateTime = DateTime.Now;
            aComm.Cancelable = false;
            aComm.ReportValue(0, _TaskTotalCount, null);
            EachTask(aComm, aKey, taskUuid =>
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
                    List<SqlWhere> _sqlWheres = new List<SqlWhere>();
                    SqlWhere _sqlWhere = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);
                    _sqlWheres.Add(_sqlWhere);
                    DbCommand _selectComm = groupDal.GetSelectCommand(_DBHelper.Conn, _sqlWheres, null, null, _SelectColumns);
                    DbCommand _UpdateComm = groupDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand _UpdateTagComm = groupDal.GetDefaultTagCommand(_DBHelper.Conn, 0L);
                    using (var _Reader = groupDal.ExecuteReader(_selectComm))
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
                                MGroup _UpdateData = new MGroup();
                                ReaderToModel(_Reader, _UpdateData, _SelectColumns);
                                // Same tag rule as HighCheck: only a Default tag becomes Update.
                                if (_UpdateData.Tag == ETagType.Default)
                                {
                                    _UpdateData.Tag = ETagType.Update;
                                }
                                // The new pause value and the shared batch timestamp are the two
                                // columns written by the update command.
                                _UpdateData.Pause = aData;
                                _UpdateData.LastUpdateTime = _UpdateTime;
                                groupDal.SetParameter(_UpdateComm, JW_Group.UUID, _UpdateData.UUID);
                                groupDal.SetParameter(_UpdateComm, _UpdateData, _UpdateColumns);
                                groupDal.ExecuteNonQuery(_UpdateComm);
                                // When IgnoreTagCheck is 0, the default-tag command runs for this
                                // group after its pause update.
                                if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                                {
                                    groupDal.SetParameter(_UpdateTagComm, JW_Group.UUID, _UpdateData.UUID);
                                    groupDal.ExecuteNonQuery(_UpdateTagComm);
                                }
                                // The tree node's pause state is changed in place, and the parent
                                // plan is marked in the tree status.
                                _TreeAgent.UpdatePause(_UpdateData.UUID, _UpdateData.Pause);
                                _TreeStatus.Add(EDataType.Group, _UpdateData.PlanUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    };
                }
                catch (Exception _Exce)
                {
                    ServiceLocator.GetLogParent().Print.Error(_Exce);
                    _TaskResult = false;
                }
            });
            return _TaskResult;
        }
        #endregion
        /// <summary>
        /// 调价，删除图片下的调价关系
        /// </summary>
        /// <param name="_Conn_BGroup"></param>
        /// <param name="_AllRemoveImageID"></param>
        /// <returns></returns>
        public bool CheckHasSinkImage(DbConnection _Conn_BGroup, List<long> _AllRemoveImageID)
        {
            // With nothing to check there is no match, so no query is run.
            if (_AllRemoveImageID.Count == 0)
            {
                return false;
            }
            // Marks the first row, which seeds the common set; every later row can only shrink it.
            bool first = true;
            List<long> _Images = new List<long>();
            List<SqlWhere> _sqlWheres = new List<SqlWhere>();
            // Only groups whose ImageIDs column is not null take part in the intersection.
            _sqlWheres.Add(new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.NotNull, ColumnName = JW_Group.ImageIDs });
            GetDataReader(_Conn_BGroup, _sqlWheres, null, null, _Reader =>
            {
                List<long> _tempIds = new List<long>();
                while (_Reader.Read())
                {
                    // After the first row, rows are only parsed while the common set is non-empty,
                    // since an empty set cannot grow again.
                    if ((_Images.Count != 0) || first)
                    {
                        string _ImageString = _Reader[JW_Group.ImageIDs].ToString();
                        // An empty string or the literal "[]" counts as no images without parsing
                        // JSON.
                        if (!String.IsNullOrEmpty(_ImageString) && !_ImageString.Equals("[]"))
                        {
                            _tempIds = MyJson.Deserialize<List<long>>(_ImageString);
                        }
                        else
                        {
                            _tempIds.Clear();
                        }
                        // Any row without images empties the common set, because no id can then be
                        // shared by every group.
                        if ((_tempIds == null) || (_tempIds.Count == 0))
                        {
                            _Images.Clear();
                        }
                        else if (first)
                        {
                            _Images.AddRange(_tempIds);
                        }
                        else
                        {
                            // Keeps only the ids also in this row; for example rows [1,2,3],
                            // [2,3,4], [3,5] leave [3].
                            _Images = _Images.FindAll(x => { return _tempIds.Contains(x); });
                        }
                    }
                    // The loop stops early once the set is empty, but never on the first row,
                    // which is still seeding the set.
                    if ((!first) && (_Images.Count == 0))
                    {
                        break;
                    }
                    if (first)
                    {
                        first = false;
                    }
                }
            });
            // Returns true for the first id to remove that every scanned group contains, logging
            // that id; with [3] left, removing 3 gives true and removing 2 gives false.
            foreach (var _LRemoveImageID in _AllRemoveImageID)
            {
                if (_Images.Contains(_LRemoveImageID))
                {
                    ServiceLocator.GetLogParent().Print.Error(_LRemoveImageID.ToString());
                    return true;
                }
            }
            // Also reached when no group row matched, since the common set then stays empty.
            return false;
        }
        /// <summary>
        /// 检测是否有留资关系 (仅留资的情况下)
        /// </summary>
        /// <param name="_Conn_BGroup"></param>
        /// <param name="_AllRemoveImageID"></param>
        /// <returns></returns>
        public bool CheckHasSinkImages(DbConnection _Conn_BGroup, List<long> _AllRemoveImageID)
        {
            // An empty list returns false without touching the database.
            if (_AllRemoveImageID.Count == 0)
            {
                return false;
            }
            bool first = true;
            List<long> _Negative = new List<long>();
            List<long> _ExactNegative = new List<long>();//精确定向的排除
            List<SqlWhere> _sqlWheres = new List<SqlWhere>();
            // The grouped condition keeps rows where Negative or ExactNegative is not null, so a
            // row may carry only one of the two lists.
            _sqlWheres.Add(new SqlWhere
            {
                ConnectionSign = ESqlConnectionSign.And,
                SearchSign = ESqlSearchSign.None,
                Group = new List<SqlWhere>
                {
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.And, SearchSign = ESqlSearchSign.NotNull, ColumnName = JW_Group.Negative },
                    new SqlWhere { ConnectionSign = ESqlConnectionSign.OR, SearchSign = ESqlSearchSign.NotNull, ColumnName = JW_Group.ExactNegative }
                }
            });
            GetDataReader(_Conn_BGroup, _sqlWheres, null, null, reader =>
            {
                List<long> tempNegative = new List<long>();
                List<long> tempExactNegative = new List<long>();
                while (reader.Read())
                {
                    // The non-short-circuit | on two bools gives the same result as ||: the
                    // Negative set is still parsed while non-empty or on the first row.
                    if (_Negative.Count != 0 | first)
                    {
                        // A null column gives an empty string here, which empties the Negative set
                        // even if the row only has ExactNegative.
                        string _NString = reader[JW_Group.Negative].ToString();
                        if (!string.IsNullOrEmpty(_NString))
                        {
                            tempNegative = JsonHelper.Deserialize<List<long>>(_NString);
                        }
                        else
                        {
                            tempNegative.Clear();
                        }
                        if (tempNegative == null || tempNegative.Count == 0)
                        {
                            _Negative.Clear();
                        }
                        else if (first)
                        {
                            _Negative.AddRange(tempNegative);
                        }
                        else
                        {
                            _Negative = _Negative.FindAll(x => { return tempNegative.Contains(x); });
                        }
                    }
                    //精确定向
                    if (_ExactNegative.Count != 0 | first)
                    {
                        // The exact-targeting list is intersected separately with the same rules,
                        // so the two common sets shrink on their own.
                        string _ENString = reader[JW_Group.ExactNegative].ToString();
                        if (!string.IsNullOrEmpty(_ENString))
                        {
                            tempExactNegative = JsonHelper.Deserialize<List<long>>(_ENString);
                        }
                        else
                        {
                            tempExactNegative.Clear();
                        }
                        // Any row without exact-targeting ids empties that set for the rest of the
                        // scan.
                        if (tempExactNegative == null || tempExactNegative.Count == 0)
                        {
                            _ExactNegative.Clear();
                        }
                        else if (first)
                        {
                            _ExactNegative.AddRange(tempExactNegative);
                        }
                        else
                        {
                            _ExactNegative = _ExactNegative.FindAll(x => { return tempExactNegative.Contains(x); });
                        }
                    }
                    // Reading stops only when both common sets are empty, because a non-empty one
                    // can still produce a match.
                    if ((!first) && _Negative.Count == 0 && _ExactNegative.Count == 0)
                    {
                        break;
                    }
                    if (first)
                    {
                        first = false;
                    }
                }
            });
            // For each id, Negative is checked before ExactNegative; a hit in either logs the id
            // and returns true.
            foreach (var _LRemoveImageID in _AllRemoveImageID)
            {
                if (_Negative.Contains(_LRemoveImageID))
                {
                    ServiceLocator.GetLogParent().Print.Error(_LRemoveImageID.ToString());
                    return true;
                }
                if (_ExactNegative.Contains(_LRemoveImageID))
                {
                    ServiceLocator.GetLogParent().Print.Error(_LRemoveImageID.ToString());
                    return true;
                }
            }
            // Returned when no id to remove is shared by all matching rows in either list,
            // including when no row matched.
            return false;
        }
    }
}
