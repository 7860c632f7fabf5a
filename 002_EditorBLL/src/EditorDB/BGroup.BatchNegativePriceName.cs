/*
 * Applies batch edits to keyword group rows in three ways: it changes their negative and
 * exact-negative lists, sets one price, or sets one name. Each method walks a list of group UUIDs
 * one at a time. For each UUID it builds a select for that UUID plus an update command and a
 * default-tag command, reads the matching rows and clears or replaces the error entries in
 * LocalStatus for the column it touches. It then moves a Default tag to Update, writes the row,
 * registers the row's PlanUUID with _TreeStatus and reports progress through aComm. An exception
 * in one task is logged and sets _TaskResult to false, which stops the remaining tasks;
 * cancellation is checked before each task and before each row. BatchNegativeGroup takes its UUIDs
 * from aData.TaskList, while BathPrice and BathName take theirs from aComm.Tasks; BathName also
 * renames tree nodes and commits them at the end.
 */
using Editor.Domain.EditorDB;
using System;
using Bootstrap2;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Common;
using Editor.DalInterface.Basic;
using Editor.BLL.Factory;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.EditorDB;
using Pro.Common;
using Editor.Domain.Error;
using Editor.BLL.Validate;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    public partial class BGroup
    {
        /// <summary>
        /// 批量设置词组负向
        /// </summary>
        public static void BatchNegativeGroup(TaskCommand aComm, DBHelper _DBHelper, NegativeWordModel aData, DBKey aKey, TreeEditStatusFactory _TreeStatus)
        {
            // Batch-edits the negative and exact-negative keyword lists of every keyword group
            // whose UUID is in aData.TaskList. When both sides replace, all rows get the same prepared
            // lists; otherwise each side is handled by its own edit type on each row's stored lists. A
            // failure on one task stops the loop; cancellation returns at once.
            bool _TaskResult = true;
            // These are the only columns loaded into the model by ReaderToModel. UUID is the
            // update key, Negative and ExactNegative are the stored lists, PlanUUID feeds
            // _TreeStatus, and LocalStatus and Tag are rewritten before the update.
            SqlColumn[] _SelectColumns = GroupColumns(JW_Group.UUID, JW_Group.Negative, JW_Group.ExactNegative, JW_Group.PlanUUID, JW_Group.LocalStatus, JW_Group.Tag);
            // Each null request list is replaced with an empty one, so the later Count, Contains
            // and AddRange calls need no null handling. This changes the caller's aData object in
            // place.
            if (aData.CommonNegativeAdd == null)
            {
                aData.CommonNegativeAdd = new List<long>();
            }
            if (aData.CommonNegativeDelete == null)
            {
                aData.CommonNegativeDelete = new List<long>();
            }
            if (aData.CommonExactNegativeAdd == null)
            {
                aData.CommonExactNegativeAdd = new List<long>();
            }
            if (aData.CommonExactNegativeDelete == null)
            {
                aData.CommonExactNegativeDelete = new List<long>();
            }
            if (aData.CommonExactNegativeAdd == null)
            {
                aData.CommonExactNegativeAdd = new List<long>();
            }
            if (aData.CommonExactNegativeDelete == null)
            {
                aData.CommonExactNegativeDelete = new List<long>();
            }
            if (aData.ReplaceNegative == null)
            {
                aData.ReplaceNegative = new List<long>();
            }
            if (aData.ReplaceExactNegative == null)
            {
                aData.ReplaceExactNegative = new List<long>();
            }
            // These columns are written back for every row. The count columns are stored beside
            // the JSON lists, so both branches must set each list and its count together.
            string[] _UpdateColumns = new string[] { JW_Group.UUID, JW_Group.Negative, JW_Group.ExactNegative, JW_Group.NegativeCount, JW_Group.ExactNegativeCount, JW_Group.Tag, JW_Group.LocalStatus, JW_Group.LastUpdateTime };
            // The timestamp is taken once, before any task runs, so every row changed in this
            // batch gets the same LastUpdateTime.
            DateTime _UpdateTime = DateTime.Now;
            int _TaskCurrentCount = 0;
            // The total counts UUIDs, but the current value below grows once per row read. A UUID
            // that matches no row therefore leaves the reported current value below the total.
            int _TaskTotalCount = aData.TaskList == null ? 0 : aData.TaskList.Count();
            // When a replace list is empty, its count stays 0 and its JSON string stays "". In the
            // both-replace branch, that empty value is what gets written for that side.
            int _ReplaceNegativeCount = 0;
            int _ReplaceExactNegativeCount = 0;
            string strReplaceNegative = "";
            string strReplaceExactNegative = "";
            // The list is deduplicated and then sorted before it is serialized, so the stored JSON
            // has ascending values and no repeats. For example, [5,3,5] becomes [3,5] with a count
            // of 2. The cleaned list also replaces aData.ReplaceNegative, so the append/remove
            // branch reuses it.
            if (aData.ReplaceNegative.Count > 0)
            {
                aData.ReplaceNegative = aData.ReplaceNegative.Distinct().ToList();
                _ReplaceNegativeCount = aData.ReplaceNegative.Count;
                aData.ReplaceNegative.Sort();
                strReplaceNegative = JsonHelper.SerializeObject(aData.ReplaceNegative);
            }
            // The exact-negative replace list gets the same treatment: deduplicated, counted,
            // sorted and serialized once for the whole batch.
            if (aData.ReplaceExactNegative.Count > 0)
            {
                aData.ReplaceExactNegative = aData.ReplaceExactNegative.Distinct().ToList();
                _ReplaceExactNegativeCount = aData.ReplaceExactNegative.Count;
                aData.ReplaceExactNegative.Sort();
                strReplaceExactNegative = JsonHelper.SerializeObject(aData.ReplaceExactNegative);
            }

            // When TaskList is null, no row is touched and no progress is reported.
            if (aData.TaskList != null)
            {
                #region 设置为替换
                //设置为替换
                if (aData.EditType == PlanEditType.Replace && aData.ExactEditType == PlanEditType.Replace)
                {
                    // Every row in this branch receives the same two lists, so validation runs
                    // once here. One LocalStatusModel instance is then added to every row's error
                    // list.
                    LocalStatusModel _ErrorModel = null;
                    if (aData.ReplaceNegative != null || aData.ReplaceExactNegative != null)
                    {
                        // Validation sees the deduplicated, sorted replace lists prepared above,
                        // not the raw request lists.
                        ValidResult _ErrorResult = GroupNegativeValidate.Validate(aKey, aData.ReplaceNegative, aData.ReplaceExactNegative);
                        if (_ErrorResult != null)
                        {
                            if (_ErrorResult.IsError)
                            {
                                _ErrorModel = new LocalStatusModel();
                                // The error is filed under the Negative column even when it comes
                                // from the exact list. The cleanup below removes old entries for
                                // both columns, so neither can linger.
                                _ErrorModel.ColumnName = JW_Group.Negative;
                                _ErrorModel.ErrorCode = _ErrorResult.ErrorCode;
                            }
                        }
                    }
                    // Each UUID is selected and updated on its own. An exception therefore ends
                    // the batch only from the next task on, and rows already written stay written.
                    foreach (var it in aData.TaskList)
                    {
                        //判断是否取消
                        if (!_TaskResult)
                        {
                            break;
                        }

                        // A cancel seen here returns at once. The append/remove branch breaks
                        // instead, which has the same effect because nothing runs after either
                        // loop.
                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        // A one-element list is built because GetWhereContain takes a collection
                        // of UUIDs, so the where clause matches just this group.
                        List<long> taskUuid = new List<long>() { it };

                        try
                        {
                            List<SqlWhere> _Wheres = new List<SqlWhere>();
                            SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);

                            _Wheres.Add(_Where);
                            DbCommand _DbSelectCommand = groupDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                            // The update and default-tag commands are rebuilt for each task. Their
                            // parameters are set again for each row before they run.
                            DbCommand _DbUpdateCommand = groupDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            DbCommand _DefaultTagCommand = groupDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            // Updates run on _DBHelper.Conn while this reader is still open on the
                            // same connection. The reader is disposed when the task ends.
                            using (DbDataReader aReader = groupDal.ExecuteReader(_DbSelectCommand))
                            {
                                if (aReader != null)
                                {
                                    while (aReader.Read())
                                    {
                                        if (!_TaskResult)
                                        {
                                            return;
                                        }

                                        if (aComm.IsCancel)
                                        {
                                            return;
                                        }
                                        MGroup group = new MGroup();
                                        ReaderToModel(aReader, group, _SelectColumns);
                                        // A null LocalStatus yields no list. Otherwise the JSON
                                        // list of per-column errors is restored so that only the
                                        // negative entries change.
                                        List<LocalStatusModel> _OldErrorList = group.LocalStatus == null ? null : JsonHelper.Deserialize<List<LocalStatusModel>>(group.LocalStatus);
                                        // When there is a new error, old Negative and
                                        // ExactNegative entries are dropped and the new one is
                                        // added. When there is none, those entries are only
                                        // dropped. For example, [{Price},{Negative}] with no new
                                        // error becomes [{Price}], so errors on other columns
                                        // survive.
                                        if (_ErrorModel != null)
                                        {
                                            if (_OldErrorList == null)
                                            {
                                                _OldErrorList = new List<LocalStatusModel>();
                                            }
                                            else
                                            {
                                                _OldErrorList.RemoveAll(e => e.ColumnName == JW_Group.Negative || e.ColumnName == JW_Group.ExactNegative);
                                            }
                                            _OldErrorList.Add(_ErrorModel);
                                        }
                                        else if (_OldErrorList != null)
                                        {
                                            _OldErrorList.RemoveAll(e => e.ColumnName == JW_Group.Negative || e.ColumnName == JW_Group.ExactNegative);
                                        }
                                        // An error list that ends up empty is stored as "" rather
                                        // than as serialized JSON.
                                        if (_OldErrorList == null || _OldErrorList.Count == 0)
                                        {
                                            group.LocalStatus = "";
                                        }
                                        else
                                        {
                                            group.LocalStatus = JsonHelper.SerializeObject(_OldErrorList);
                                        }
                                        // Only a Default tag becomes Update; any other tag value
                                        // is written back unchanged.
                                        if (group.Tag == ETagType.Default)
                                        {
                                            group.Tag = ETagType.Update;//修改状态
                                        }
                                        // Every row gets the same prepared strings and counts,
                                        // whatever lists it held before.
                                        group.Negative = strReplaceNegative;
                                        group.ExactNegative = strReplaceExactNegative;
                                        group.NegativeCount = _ReplaceNegativeCount;
                                        group.ExactNegativeCount = _ReplaceExactNegativeCount;
                                        group.LastUpdateTime = _UpdateTime;
                                        // UUID is bound first as the row key, then the model's
                                        // values are bound for the listed update columns.
                                        groupDal.SetParameter(_DbUpdateCommand, JW_Group.UUID, group.UUID);
                                        groupDal.SetParameter(_DbUpdateCommand, group, _UpdateColumns);
                                        groupDal.ExecuteNonQuery(_DbUpdateCommand);
                                        // The default-tag command runs only when
                                        // EditorConfig.IgnoreTagCheck is 0. It runs after the
                                        // update and is bound to the same UUID.
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            groupDal.SetParameter(_DefaultTagCommand, JW_Group.UUID, group.UUID);
                                            groupDal.ExecuteNonQuery(_DefaultTagCommand);
                                        }
                                        // The PlanUUID of each updated row is registered with
                                        // _TreeStatus.
                                        _TreeStatus.Add(EDataType.Group, group.PlanUUID);
                                        // The counter is bumped by reference and then reported
                                        // against the UUID total after each written row.
                                        Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is logged and the flag is cleared, so the check at the top
                            // of the next task breaks out of the loop.
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    }
                }
                #endregion
                else 
                {
                    #region 设置为追加或移除
                    // In this branch each side is edited against the row's own stored list. This
                    // covers every combination except both sides set to Replace.
                    foreach (var it in aData.TaskList)
                    {
                        //判断是否取消
                        if (!_TaskResult)
                        {
                            break;
                        }

                        if (aComm.IsCancel)
                        {
                            break;
                        }

                        List<long> taskUuid = new List<long>() { it };

                        try
                        {
                            List<SqlWhere> _Wheres = new List<SqlWhere>();
                            SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);

                            _Wheres.Add(_Where);
                            DbCommand _DbSelectCommand = groupDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                            DbCommand _DbUpdateCommand = groupDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            DbCommand _DefaultTagCommand = groupDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            using (DbDataReader aReader = groupDal.ExecuteReader(_DbSelectCommand))
                            {
                                if (aReader != null)
                                {
                                    while (aReader.Read())
                                    {
                                        if (!_TaskResult)
                                        {
                                            return;
                                        }

                                        if (aComm.IsCancel)
                                        {
                                            return;
                                        }

                                        MGroup group = new MGroup();
                                        ReaderToModel(aReader, group, _SelectColumns);
                                        // The stored JSON lists are deserialized per row. When a
                                        // list comes back null, the append path starts from an
                                        // empty list, and the replace path depends on the request
                                        // list.
                                        List<long> _OldNegative = JsonHelper.Deserialize<List<long>>(group.Negative);
                                        List<long> _OldExactNegative = JsonHelper.Deserialize<List<long>>(group.ExactNegative);
                                        // Validation errors from either list are filed under the
                                        // Negative column.
                                        string _ErrorColumn = JW_Group.Negative;
                                        ValidResult _ErrorResult = null;
                                        LocalStatusModel _ErrorModel = null;


                                        // On the append side, adds are applied before deletes, so
                                        // a value in both lists ends up removed. For example,
                                        // stored [1,2] with add [3,4] and delete [2,4] gives
                                        // [1,3].
                                        if (aData.EditType == PlanEditType.Append)
                                        {
                                            if (_OldNegative == null)
                                            {
                                                _OldNegative = new List<long>();
                                            }
                                            if (aData.CommonNegativeAdd != null && aData.CommonNegativeAdd.Count > 0)
                                            {
                                                //追加公共词
                                                _OldNegative.AddRange(aData.CommonNegativeAdd);
                                            }
                                            if (_OldNegative != null && _OldNegative.Count > 0 && aData.CommonNegativeDelete != null && aData.CommonNegativeDelete.Count > 0)
                                            {
                                                _OldNegative.RemoveAll(e => aData.CommonNegativeDelete.Contains(e));
                                            }
                                        }
                                        else
                                        {
                                            // Any edit type other than Append replaces the list
                                            // only when the replace list is non-empty. An empty
                                            // replace list leaves the row's stored list as it was.
                                            if (aData.ReplaceNegative != null && aData.ReplaceNegative.Count > 0)
                                            {
                                                _OldNegative = aData.ReplaceNegative;
                                            }
                                        }
                                        // Distinct().ToList() makes a new list. This removes
                                        // duplicates created by AddRange, and it keeps the later
                                        // Sort from touching aData.ReplaceNegative, which other
                                        // rows share.
                                        if (_OldNegative != null) _OldNegative = _OldNegative.Distinct().ToList();
                                        // The exact-negative side follows the same rules, using
                                        // its own edit type, its own add/delete lists and
                                        // ReplaceExactNegative.
                                        if (aData.ExactEditType == PlanEditType.Append)
                                        {
                                            if (_OldExactNegative == null)
                                            {
                                                _OldExactNegative = new List<long>();
                                            }
                                            if (aData.CommonExactNegativeAdd != null && aData.CommonExactNegativeAdd.Count > 0)
                                            {
                                                //追加公共词
                                                _OldExactNegative.AddRange(aData.CommonExactNegativeAdd);
                                            }
                                            if (_OldExactNegative != null && _OldExactNegative.Count > 0 && aData.CommonExactNegativeDelete != null && aData.CommonExactNegativeDelete.Count > 0)
                                            {
                                                _OldExactNegative.RemoveAll(e => aData.CommonExactNegativeDelete.Contains(e));
                                            }
                                        }
                                        else
                                        {
                                            if (aData.ReplaceExactNegative != null && aData.ReplaceExactNegative.Count > 0)
                                            {
                                                _OldExactNegative = aData.ReplaceExactNegative;
                                            }
                                        }
                                        // The exact list is deduplicated the same way, and it is
                                        // likewise copied away from the shared request list.
                                        if (_OldExactNegative != null) _OldExactNegative = _OldExactNegative.Distinct().ToList();
                                        // Validation runs per row on the final lists, so each row
                                        // can get a different error or none. The merge below then
                                        // works like the both-replace branch.
                                        _ErrorResult = GroupNegativeValidate.Validate(aKey, _OldNegative, _OldExactNegative);
                                   
                                        if (_ErrorResult.IsError)
                                        {
                                            _ErrorModel = new LocalStatusModel();
                                            _ErrorModel.ColumnName = _ErrorColumn;
                                            _ErrorModel.ErrorCode = _ErrorResult.ErrorCode;
                                        }

                                        // Existing errors are merged as in the both-replace
                                        // branch: the new error replaces any Negative or
                                        // ExactNegative entry, and other columns' entries are
                                        // kept.
                                        List<LocalStatusModel> _OldErrorList = group.LocalStatus == null ? null : JsonHelper.Deserialize<List<LocalStatusModel>>(group.LocalStatus);
                                        if (_ErrorModel != null)
                                        {
                                            if (_OldErrorList == null)
                                            {
                                                _OldErrorList = new List<LocalStatusModel>();
                                            }
                                            else
                                            {
                                                _OldErrorList.RemoveAll(e => e.ColumnName == JW_Group.Negative || e.ColumnName == JW_Group.ExactNegative);
                                            }
                                            _OldErrorList.Add(_ErrorModel);
                                        }
                                        else if (_OldErrorList != null)
                                        {
                                            _OldErrorList.RemoveAll(e => e.ColumnName == JW_Group.Negative || e.ColumnName == JW_Group.ExactNegative);
                                        }
                                        if (_OldErrorList == null || _OldErrorList.Count == 0)
                                        {
                                            group.LocalStatus = "";
                                        }
                                        else
                                        {
                                            group.LocalStatus = JsonHelper.SerializeObject(_OldErrorList);
                                        }

                                        // Only a Default tag becomes Update; any other tag is
                                        // kept.
                                        if (group.Tag == ETagType.Default)
                                        {
                                            group.Tag = ETagType.Update;//修改状态
                                        }
                                        // A null or empty list is stored as "" with a count of 0,
                                        // not as an empty JSON array.
                                        string strNegative = "";
                                        int negativeCount = 0;
                                        if (_OldNegative != null && _OldNegative.Count > 0)
                                        {
                                            // The list is sorted just before it is serialized, so
                                            // stored JSON is ascending. For example, the list
                                            // [3,1] is stored as the JSON of [1,3] with a count of
                                            // 2.
                                            _OldNegative.Sort();
                                            strNegative = JsonHelper.SerializeObject(_OldNegative);
                                            negativeCount = _OldNegative.Count;
                                        }
                                        string strExactNegative = "";
                                        int exactNegativeCount = 0;
                                        if (_OldExactNegative != null && _OldExactNegative.Count > 0)
                                        {
                                            _OldExactNegative.Sort();
                                            strExactNegative = JsonHelper.SerializeObject(_OldExactNegative);
                                            exactNegativeCount = _OldExactNegative.Count;
                                        }
                                        group.Negative = strNegative;
                                        group.ExactNegative = strExactNegative;
                                        group.NegativeCount = negativeCount;
                                        group.ExactNegativeCount = exactNegativeCount;
                                        group.LastUpdateTime = _UpdateTime;
                                        // The row is written and the default tag is checked in the
                                        // same order as in the replace branch.
                                        groupDal.SetParameter(_DbUpdateCommand, JW_Group.UUID, group.UUID);
                                        groupDal.SetParameter(_DbUpdateCommand, group, _UpdateColumns);
                                        groupDal.ExecuteNonQuery(_DbUpdateCommand);
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            groupDal.SetParameter(_DefaultTagCommand, JW_Group.UUID, group.UUID);
                                            groupDal.ExecuteNonQuery(_DefaultTagCommand);
                                        }
                                        // Tree status registration and progress reporting match
                                        // the replace branch.
                                        _TreeStatus.Add(EDataType.Group, group.PlanUUID);
                                        Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is logged and the flag is cleared, so the next iteration
                            // breaks out of the loop.
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    }
                    #endregion
                } 
            }
        }
        /// <summary>
        /// 批量设置词组出价
        /// </summary>
        public static void BathPrice(TaskCommand aComm, DBHelper _DBHelper, double aData, TreeEditStatusFactory _TreeStatus)
        {
            bool _TaskResult = true;
            // The stored price is not read because it is overwritten. Only the key, the plan, the
            // status and the tag are loaded.
            SqlColumn[] _SelectColumns = GroupColumns(JW_Group.UUID, JW_Group.PlanUUID, JW_Group.LocalStatus, JW_Group.Tag);

            // Only the price, the tag, the error list and the timestamp change for each row.
            string[] _UpdateColumns = new string[] { JW_Group.UUID, JW_Group.Price, JW_Group.Tag, JW_Group.LocalStatus, JW_Group.LastUpdateTime };
            DateTime _UpdateTime = DateTime.Now;
            int _TaskCurrentCount = 0;
            // Here the UUIDs come from aComm.Tasks, not from a request model. A null Tasks list
            // processes nothing.
            int _TaskTotalCount = aComm.Tasks == null ? 0 : aComm.Tasks.Count();
            if (aComm.Tasks != null)
            {
                // Each task is selected and updated separately. A logged exception stops the
                // following tasks, and a cancel stops before the next one.
                foreach (var it in aComm.Tasks)
                {
                    //判断是否取消
                    if (!_TaskResult)
                    {
                        break;
                    }

                    if (aComm.IsCancel)
                    {
                        break;
                    }

                    List<long> taskUuid = new List<long>() { it };

                    try
                    {
                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);

                        _Wheres.Add(_Where);
                        DbCommand _DbSelectCommand = groupDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                        DbCommand _DbUpdateCommand = groupDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                        DbCommand _DefaultTagCommand = groupDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                        using (DbDataReader aReader = groupDal.ExecuteReader(_DbSelectCommand))
                        {
                            if (aReader != null)
                            {
                                while (aReader.Read())
                                {
                                    if (!_TaskResult)
                                    {
                                        return;
                                    }

                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }
                                    MGroup group = new MGroup();
                                    ReaderToModel(aReader, group, _SelectColumns);
                                    // Existing Price errors are removed and none are added,
                                    // because this method does not validate the price. For
                                    // example, [{Price},{Name}] becomes [{Name}].
                                    List<LocalStatusModel> _OldErrorList = group.LocalStatus == null ? null : JsonHelper.Deserialize<List<LocalStatusModel>>(group.LocalStatus);
                                    if (_OldErrorList != null)
                                    {
                                        _OldErrorList.RemoveAll(e => e.ColumnName == JW_Group.Price);
                                    }
                                    if (_OldErrorList == null || _OldErrorList.Count == 0)
                                    {
                                        group.LocalStatus = "";
                                    }
                                    else
                                    {
                                        group.LocalStatus = JsonHelper.SerializeObject(_OldErrorList);
                                    }
                                    // Only a Default tag becomes Update; other tags are kept.
                                    if (group.Tag == ETagType.Default)
                                    {
                                        group.Tag = ETagType.Update;//修改状态
                                    }
                                    // Every selected group gets the same price value aData.
                                    group.Price = aData;
                                    group.LastUpdateTime = _UpdateTime;
                                    // The update is bound by UUID, and the default tag is applied
                                    // when IgnoreTagCheck is 0, as in the other methods.
                                    groupDal.SetParameter(_DbUpdateCommand, JW_Group.UUID, group.UUID);
                                    groupDal.SetParameter(_DbUpdateCommand, group, _UpdateColumns);
                                    groupDal.ExecuteNonQuery(_DbUpdateCommand);
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        groupDal.SetParameter(_DefaultTagCommand, JW_Group.UUID, group.UUID);
                                        groupDal.ExecuteNonQuery(_DefaultTagCommand);
                                    }
                                    // The plan is registered with _TreeStatus and progress is
                                    // reported after each written row.
                                    _TreeStatus.Add(EDataType.Group, group.PlanUUID);
                                    Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and the flag is cleared, so the loop breaks at the
                        // next task.
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                }
            }
        }
        /// <summary>
        /// 逐条设置名称
        /// </summary>
        public static void BathName(TaskCommand aComm, DBHelper _DBHelper, string aData, TreeEditStatusFactory _TreeStatus)
        {
            bool _TaskResult = true;
            // Name changes to tree nodes are collected in this agent during the loop and applied
            // by Commit at the end.
            TreeNodeFactory _TreeAgent = new TreeNodeFactory(aComm.Key);
            // The stored name is not loaded because every row receives aData.
            SqlColumn[] _SelectColumns = GroupColumns(JW_Group.UUID, JW_Group.PlanUUID, JW_Group.LocalStatus, JW_Group.Tag);
            string[] _UpdateColumns = new string[] { JW_Group.UUID, JW_Group.Name, JW_Group.Tag, JW_Group.LocalStatus, JW_Group.LastUpdateTime };
            DateTime _UpdateTime = DateTime.Now;
            // Each PlanUUID is keyed by itself, so a plan seen many times appears once.
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            int _TaskCurrentCount = 0;
            // The total counts tasks, while the current value counts rows written.
            int _TaskTotalCount = aComm.Tasks == null ? 0 : aComm.Tasks.Count();
            if (aComm.Tasks != null)
            {
                string ValidColumn = JW_Group.Name;
                LocalStatusModel _ErrorModel = null;
                //检查是否重复
                ValidResult _ErrorResult = GroupNameValidate.Validate(aData);
                if (_ErrorResult != null)
                {
                    if (_ErrorResult.IsError)
                    {
                        _ErrorModel = new LocalStatusModel();
                        _ErrorModel.ColumnName = ValidColumn;
                        _ErrorModel.ErrorCode = _ErrorResult.ErrorCode;
                    }
                }
                // Each task selects and updates one group by UUID. A logged exception or a cancel
                // ends the loop at the next task.
                foreach (var it in aComm.Tasks)
                {
                    //判断是否取消
                    if (!_TaskResult)
                    {
                        break;
                    }

                    if (aComm.IsCancel)
                    {
                        break;
                    }

                    List<long> taskUuid = new List<long>() { it };

                    try
                    {
                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);

                        _Wheres.Add(_Where);
                        DbCommand _DbSelectCommand = groupDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                        DbCommand _DbUpdateCommand = groupDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                        DbCommand _DefaultTagCommand = groupDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                        using (DbDataReader aReader = groupDal.ExecuteReader(_DbSelectCommand))
                        {
                            if (aReader != null)
                            {
                                while (aReader.Read())
                                {
                                    if (!_TaskResult)
                                    {
                                        return;
                                    }

                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }

                                    MGroup group = new MGroup();
                                    ReaderToModel(aReader, group, _SelectColumns);

                                    // A null LocalStatus yields no list; otherwise the stored
                                    // per-column errors are restored for editing.
                                    List<LocalStatusModel> _OldErrorList = group.LocalStatus == null ? null : JsonHelper.Deserialize<List<LocalStatusModel>>(group.LocalStatus);

                                    // The merge is limited to the Name column. A new error
                                    // replaces an old Name entry, and no new error just clears it;
                                    // other columns' errors are kept.
                                    if (_ErrorModel != null)
                                    {
                                        if (_OldErrorList == null)
                                        {
                                            _OldErrorList = new List<LocalStatusModel>();
                                        }
                                        else
                                        {
                                            _OldErrorList.RemoveAll(e => e.ColumnName == ValidColumn);
                                        }
                                        _OldErrorList.Add(_ErrorModel);
                                    }
                                    else if (_OldErrorList != null)
                                    {
                                        _OldErrorList.RemoveAll(e => e.ColumnName == ValidColumn);
                                    }
                                    // An empty error list is stored as "".
                                    if (_OldErrorList == null || _OldErrorList.Count == 0)
                                    {
                                        group.LocalStatus = "";
                                    }
                                    else
                                    {
                                        group.LocalStatus = JsonHelper.SerializeObject(_OldErrorList);
                                    }
                                    // Only a Default tag becomes Update.
                                    if (group.Tag == ETagType.Default)
                                    {
                                        group.Tag = ETagType.Update;//修改状态
                                    }
                                    group.Name = aData;
                                    //处理重复否定词标志
                                    BGroup.UpdateRepeat(group);
                                    _ParentDic[group.PlanUUID] = group.PlanUUID;
                                    group.LastUpdateTime = _UpdateTime;
                                    // The row is written by UUID, and the default tag is applied
                                    // when IgnoreTagCheck is 0.
                                    groupDal.SetParameter(_DbUpdateCommand, JW_Group.UUID, group.UUID);
                                    groupDal.SetParameter(_DbUpdateCommand, group, _UpdateColumns);
                                    groupDal.ExecuteNonQuery(_DbUpdateCommand);
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        groupDal.SetParameter(_DefaultTagCommand, JW_Group.UUID, group.UUID);
                                        groupDal.ExecuteNonQuery(_DefaultTagCommand);
                                    }
                                    // The tree node is renamed only after its database row has
                                    // been written. The change takes effect at Commit.
                                    _TreeAgent.UpdateName(group.UUID, group.Name);
                                    // The plan is registered and progress is reported per written
                                    // row.
                                    _TreeStatus.Add(EDataType.Group, group.PlanUUID);
                                    Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and the flag is cleared, so the next task breaks out
                        // of the loop.
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                }
            }
            // This is reached after the loop ends or breaks. The returns inside the row loop leave
            // the method before this line, so node renames queued by then are not committed.
            _TreeAgent.Commit();
        }
    }
}
