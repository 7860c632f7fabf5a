/*
 * Batch-edits plan rows by UUID, in three ways: merging or replacing their negative and
 * exact-negative ID lists, stamping precomputed negative values and an error status, or renaming
 * them. Each task object builds one select command for its UUID batch, plus one update command and
 * one tag command that are reused for every row. For each row it rewrites the JSON local-status
 * list, promotes a Default tag to Add, writes the update, optionally runs the tag command, records
 * the plan in the tree edit status and reports progress. A task keeps its _TaskResult flag across
 * calls; once an exception sets it false, later batches on the same object return at once. The
 * context classes carry the cancel/progress command, connection, edit data and tree trackers that
 * the tasks share.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Linq;
using Editor.DalInterface;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using System.Data.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Error;
using Editor.BLL.Validate;
using Editor.BLL.Factory;
using Pro.Common;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    public partial class BPlan
    {
        private sealed partial class NegativeUpdateTask
        {
            /// <summary>
            /// Merges the negative and exact-negative lists of every plan whose UUID is in
            /// taskUuid, validates the result and writes it back row by row. Rows written before a
            /// cancel, a failed flag or an exception stay written; the remaining rows are skipped.
            /// </summary>
            internal void UpdateNegativeLists(List<Int64> taskUuid)
            {
                try
                {
                    // A false flag from an earlier batch on this task object stops this batch
                    // before any query runs.
                    if (!_TaskResult) return;
                    if (NegativeState.aComm.IsCancel)
                        return;

                    // The WHERE clause restricts the select to the UUIDs of this batch only.
                    List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                    SqlWhere whreUUid = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    sqlWhereList.Add(whreUUid);

                    DbCommand selCmd = PlanDal.GetSelectCommand(NegativeState._DBHelper.Conn, sqlWhereList, null, null, _SelectColumns);
                    // The update and tag commands are built once here and their parameters are
                    // reset for each row, so no new command is created per plan.
                    DbCommand updCmd = PlanDal.GetUpdateCommand(NegativeState._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand tagCmd = PlanDal.GetDefaultTagCommand(NegativeState._DBHelper.Conn, 0);
                    // Disposing the reader in the using block also covers the early returns inside
                    // the loop.
                    using (DbDataReader sdr = PlanDal.ExecuteReader(selCmd))
                    {
                        if (sdr != null)
                        {
                            while (sdr.Read())
                            {
                                // Checked again on each row so that a cancel or failure is seen
                                // mid-batch and not only between batches.
                                if (!_TaskResult) return;
                                if (NegativeState.aComm.IsCancel)
                                    return;

                                MPlan dataModel = new MPlan();
                                // Only _SelectColumns are filled from the reader, so the model
                                // holds just those values.
                                ReaderToModel(sdr, dataModel, _SelectColumns);

                                // Common mode edits the stored list in place, adding first and
                                // then removing. Any other mode swaps in ReplaceNegative only when
                                // that list is non-empty; a null or empty replacement keeps the
                                // stored list.
                                List<Int64> negative = JsonHelper.Deserialize<List<Int64>>(dataModel.Negative);
                                if (NegativeState.aData.EditType == PlanEditType.Common)
                                {
                                    // A missing or unparsable stored list starts as empty, so
                                    // additions still apply to that plan.
                                    if (negative == null) negative = new List<Int64>();
                                    if (NegativeState.aData.CommonNegativeAdd != null && NegativeState.aData.CommonNegativeAdd.Count > 0)
                                        negative.AddRange(NegativeState.aData.CommonNegativeAdd);
                                    // The removal runs only when the list holds items and a delete
                                    // list was supplied.
                                    if (negative != null && negative.Count > 0)
                                        if (NegativeState.aData.CommonNegativeDelete != null && NegativeState.aData.CommonNegativeDelete.Count > 0)
                                            negative.RemoveAll(NegativeState.IsCommonNegative);
                                }
                                else
                                {
                                    // In this mode negative points at the shared ReplaceNegative
                                    // list; the Distinct().ToList() below turns it into a new
                                    // list, so the later Sort does not reorder the shared data.
                                    if (NegativeState.aData.ReplaceNegative != null && NegativeState.aData.ReplaceNegative.Count > 0)
                                        negative = NegativeState.aData.ReplaceNegative;
                                }
                                //剔除重复否定
                                if (negative != null)
                                    negative = negative.Distinct().ToList();

                                // Exact negatives follow the same merge-or-replace rules as
                                // negatives, but with their own edit type and their own add,
                                // delete and replace lists.
                                List<Int64> exactNegative = JsonHelper.Deserialize<List<Int64>>(dataModel.ExactNegative);
                                if (NegativeState.aData.ExactEditType == PlanEditType.Common)
                                {
                                    if (exactNegative == null) exactNegative = new List<Int64>();
                                    if (NegativeState.aData.CommonExactNegativeAdd != null && NegativeState.aData.CommonExactNegativeAdd.Count > 0)
                                        exactNegative.AddRange(NegativeState.aData.CommonExactNegativeAdd);
                                    if (exactNegative != null && exactNegative.Count > 0)
                                        if (NegativeState.aData.CommonExactNegativeDelete != null && NegativeState.aData.CommonExactNegativeDelete.Count > 0)
                                            exactNegative.RemoveAll(NegativeState.IsCommonExactNegative);
                                }
                                else
                                {
                                    if (NegativeState.aData.ReplaceExactNegative != null && NegativeState.aData.ReplaceExactNegative.Count > 0)
                                        exactNegative = NegativeState.aData.ReplaceExactNegative;
                                }
                                //剔除重复精确否定
                                if (exactNegative != null)
                                    exactNegative = exactNegative.Distinct().ToList();

                                // The column label is taken from the string table; entries with
                                // this label are the ones tagged by the validation error.
                                string validColumn = StringTable.StringTable.GetString(24148);
                                // Both final lists are validated together with aKey. An error
                                // produces a status entry labelled with that column; a pass leaves
                                // errorModel null.
                                ValidResult validResult = PlanNegativeValidate.Validate(NegativeState.aKey, negative, exactNegative);
                                LocalStatusModel errorModel = null;
                                if (validResult.IsError)
                                {
                                    errorModel = new LocalStatusModel();
                                    errorModel.ColumnName = validColumn;
                                    errorModel.ErrorCode = validResult.ErrorCode;
                                }

                                //目前本地错误状态
                                List<LocalStatusModel> localError = JsonHelper.Deserialize<List<LocalStatusModel>>(dataModel.LocalStatus);
                                // On error, matching entries are removed before the new one is
                                // added, so each validation run leaves at most one fresh entry.
                                // Without an error, matching entries are only cleared.
                                if (errorModel != null)
                                {
                                    // With no stored status list there is nothing to remove, so
                                    // the list is just created to hold the new entry.
                                    if (localError == null) localError = new List<LocalStatusModel>();
                                    else
                                        localError.RemoveAll(ScheduleComparers.Instance.IsPlanStatusEntry);
                                    localError.Add(errorModel);
                                }
                                else
                                {
                                    if (localError != null)
                                        localError.RemoveAll(ScheduleComparers.Instance.IsPlanStatusEntryCheck);
                                }
                                // An empty status list is stored as an empty string and not as
                                // "[]", so "no status" has one stored form.
                                if (localError == null || localError.Count == 0)
                                    dataModel.LocalStatus = "";
                                else
                                    dataModel.LocalStatus = JsonHelper.SerializeObject(localError);
                                // Only Default tags become Add; every other tag value is kept as
                                // it is.
                                if (dataModel.Tag == ETagType.Default)
                                    dataModel.Tag = ETagType.Add;

                                // An empty or null list is stored as "" with count 0. For example,
                                // stored [5,3] with add [3,7] and no deletes becomes [5,3,3,7],
                                // then [5,3,7] after Distinct, then sorted and saved as [3,5,7]
                                // with count 3.
                                string negativeJsontring = "";
                                int negativeCount = 0;
                                if (negative != null && negative.Count > 0)
                                {
                                    // Sorting before serialising gives the same JSON for the same
                                    // set of IDs whatever the order of the merge.
                                    negative.Sort();
                                    negativeJsontring = JsonHelper.SerializeObject(negative);
                                    negativeCount = Enumerable.Count(negative);
                                }

                                string exactNegativeJsontring = "";
                                int exactNegativeCount = 0;
                                if (exactNegative != null && exactNegative.Count > 0)
                                {
                                    exactNegative.Sort();
                                    exactNegativeJsontring = JsonHelper.SerializeObject(exactNegative);
                                    exactNegativeCount = Enumerable.Count(exactNegative);
                                }

                                dataModel.Negative = negativeJsontring;
                                dataModel.NegativeCount = negativeCount;
                                dataModel.ExactNegative = exactNegativeJsontring;
                                dataModel.ExactNegativeCount = exactNegativeCount;
                                dataModel.LastUpdateTime = _UpdateTime;
                                // The UUID parameter selects the target row, and the second call
                                // copies the model values for _UpdateColumns into the reused
                                // command.
                                PlanDal.SetParameter(updCmd, JW_Plan.UUID, dataModel.UUID);
                                PlanDal.SetParameter(updCmd, dataModel, _UpdateColumns);
                                PlanDal.ExecuteNonQuery(updCmd);

                                // The tag command runs only when IgnoreTagCheck is 0; any other
                                // value skips it.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    PlanDal.SetParameter(tagCmd, JW_Plan.UUID, dataModel.UUID);
                                    PlanDal.ExecuteNonQuery(tagCmd);
                                }

                                //记录状态变化
                                NegativeState._TreeStatus.Add(EDataType.Plan, dataModel.UUID);

                                // The running count is reported against _TaskTotalCount, which
                                // this method does not set.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                NegativeState.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged, not rethrown; clearing _TaskResult is the only signal
                    // left for the caller and for later batches.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Shared state for ErrorStatusTask: the cancel and progress command, the connection helper
        /// and the tree edit-status tracker.
        /// </summary>
        private sealed class PlanTaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Writes one precomputed set of negative values and one error status to every plan in a
        /// batch. The caller must fill the string, count and status fields before running it.
        /// </summary>
        private sealed class ErrorStatusTask
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            /// <summary>
            /// When null, matching status entries are cleared from each plan; when set, this same
            /// instance is added to every plan in the batch.
            /// </summary>
            public LocalStatusModel _ErrorModel;
            /// <summary>
            /// Serialised negative list written unchanged to each row, together with
            /// _NegativeCount; no merge with the stored value happens here.
            /// </summary>
            public string strReplaceNegative;
            public int _NegativeCount;
            public string strReplaceExactNegative;
            public int _ExactNegativeCount;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PlanTaskContext Context;

            /// <summary>
            /// Selects the batch plans by UUID and overwrites their negative fields with the stored
            /// values, unlike UpdateNegativeLists, which merges per row. Status handling, tagging,
            /// tree tracking and progress follow the same steps.
            /// </summary>
            internal void ApplyErrorStatus(List<Int64> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel)
                        return;

                    List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                    SqlWhere whreUUid = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    sqlWhereList.Add(whreUUid);
                    DbCommand selCmd = PlanDal.GetSelectCommand(Context._DBHelper.Conn, sqlWhereList, null, null, _SelectColumns);
                    DbCommand updCmd = PlanDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand tagCmd = PlanDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    using (DbDataReader sdr = PlanDal.ExecuteReader(selCmd))
                    {
                        if (sdr != null)
                        {
                            while (sdr.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel)
                                    return;

                                MPlan dataModel = new MPlan();
                                ReaderToModel(sdr, dataModel, _SelectColumns);

                                //目前本地错误状态
                                List<LocalStatusModel> localError = JsonHelper.Deserialize<List<LocalStatusModel>>(dataModel.LocalStatus);
                                // The removal predicate here is IsPlanStatusEntryVerify and the
                                // clear predicate is IsPlanStatusEntryConfirm, not the pair used
                                // in UpdateNegativeLists.
                                if (_ErrorModel != null)
                                {
                                    if (localError == null) localError = new List<LocalStatusModel>();
                                    else
                                        localError.RemoveAll(ScheduleComparers.Instance.IsPlanStatusEntryVerify);
                                    localError.Add(_ErrorModel);
                                }
                                else
                                {
                                    if (localError != null)
                                        localError.RemoveAll(ScheduleComparers.Instance.IsPlanStatusEntryConfirm);
                                }
                                if (localError == null || localError.Count == 0)
                                    dataModel.LocalStatus = "";
                                else
                                    dataModel.LocalStatus = JsonHelper.SerializeObject(localError);
                                if (dataModel.Tag == ETagType.Default)
                                    dataModel.Tag = ETagType.Add;

                                // Each row gets the same values, so the counts must match the
                                // serialised strings the caller set.
                                dataModel.Negative = strReplaceNegative;
                                dataModel.NegativeCount = _NegativeCount;
                                dataModel.ExactNegative = strReplaceExactNegative;
                                dataModel.ExactNegativeCount = _ExactNegativeCount;
                                dataModel.LastUpdateTime = _UpdateTime;
                                PlanDal.SetParameter(updCmd, JW_Plan.UUID, dataModel.UUID);
                                PlanDal.SetParameter(updCmd, dataModel, _UpdateColumns);
                                PlanDal.ExecuteNonQuery(updCmd);

                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    PlanDal.SetParameter(tagCmd, JW_Plan.UUID, dataModel.UUID);
                                    PlanDal.ExecuteNonQuery(tagCmd);
                                }

                                //记录状态变化
                                Context._TreeStatus.Add(EDataType.Plan, dataModel.UUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    // A false flag makes every later ApplyErrorStatus call on this object return
                    // before querying.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Shared state for RenameTask; aData is the new name given to every plan in the batch.
        /// </summary>
        private sealed class RenameContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public string aData;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Renames plans in batches and keeps their name-validation status, the database and the
        /// tree nodes in step.
        /// </summary>
        private sealed class RenameTask
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            /// <summary>
            /// A non-null value is the validation error added to each renamed plan; null means the
            /// name passed, and entries for ValidColumn are cleared.
            /// </summary>
            public LocalStatusModel _ErrorModel;
            /// <summary>
            /// Status entries whose ColumnName equals this label are the ones replaced or cleared
            /// by the rename.
            /// </summary>
            public string ValidColumn;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public RenameContext Context;

            /// <summary>
            /// Gives every plan in taskUuid the name Context.aData, then calls UpdateRepeat on the
            /// model before writing. After each row is written it also renames the matching tree
            /// node.
            /// </summary>
            internal void RenamePlan(List<Int64> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel)
                        return;

                    List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                    SqlWhere whreUUid = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    sqlWhereList.Add(whreUUid);

                    DbCommand selCmd = PlanDal.GetSelectCommand(Context._DBHelper.Conn, sqlWhereList, null, null, _SelectColumns);
                    DbCommand updCmd = PlanDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand tagCmd = PlanDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);
                    using (DbDataReader sdr = PlanDal.ExecuteReader(selCmd))
                    {
                        if (sdr != null)
                        {
                            while (sdr.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel)
                                    return;

                                MPlan dataModel = new MPlan();
                                ReaderToModel(sdr, dataModel, _SelectColumns);

                                //目前本地错误状态
                                List<LocalStatusModel> localError = JsonHelper.Deserialize<List<LocalStatusModel>>(dataModel.LocalStatus);
                                if (_ErrorModel != null)
                                {
                                    if (localError == null) localError = new List<LocalStatusModel>();
                                    else
                                        localError.RemoveAll(MatchesErrorColumn);
                                    localError.Add(_ErrorModel);
                                }
                                else
                                {
                                    if (localError != null)
                                        localError.RemoveAll(MatchesClearColumn);
                                }
                                if (localError == null || localError.Count == 0)
                                    dataModel.LocalStatus = "";
                                else
                                    dataModel.LocalStatus = JsonHelper.SerializeObject(localError);
                                if (dataModel.Tag == ETagType.Default)
                                    dataModel.Tag = ETagType.Add;
                                dataModel.Name = Context.aData;
                                // Runs after the new name is set and before the write, so anything
                                // it changes on the model is saved by the same update.
                                UpdateRepeat(dataModel);
                                dataModel.LastUpdateTime = _UpdateTime;
                                PlanDal.SetParameter(updCmd, JW_Plan.UUID, dataModel.UUID);
                                PlanDal.SetParameter(updCmd, dataModel, _UpdateColumns);
                                PlanDal.ExecuteNonQuery(updCmd);
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    PlanDal.SetParameter(tagCmd, JW_Plan.UUID, dataModel.UUID);
                                    PlanDal.ExecuteNonQuery(tagCmd);
                                }

                                //同步映射树节点
                                Context._TreeAgent.UpdateName(dataModel.UUID, dataModel.Name);

                                //记录状态变化
                                Context._TreeStatus.Add(EDataType.Plan, dataModel.UUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }

            /// <summary>
            /// Used on the error path: it picks out entries for ValidColumn so the new error
            /// replaces them.
            /// </summary>
            internal bool MatchesErrorColumn(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }

            /// <summary>
            /// Used on the success path; it matches the same ColumnName test as MatchesErrorColumn,
            /// so both paths act on exactly the ValidColumn entries.
            /// </summary>
            internal bool MatchesClearColumn(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }
        }

        /// <summary>
        /// Context for TimeUpdateTask; unlike the other contexts, aData here is a DateTime.
        /// </summary>
        private sealed class PlanTaskOwner
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DateTime aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class TimeUpdateTask
        {
            /// <summary>
            /// Same role as in the other tasks: once false, later work on this object stops at its
            /// checks.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            /// <summary>
            /// Progress counter reported against _TaskTotalCount through Context.aComm, as in the
            /// other tasks.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PlanTaskOwner Context;
        }
    }
}
