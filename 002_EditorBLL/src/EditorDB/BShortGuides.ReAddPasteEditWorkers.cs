/*
 * Carries out row-level worker jobs on short-guide rows. Each worker is given a batch of ids. It
 * checks a shared result flag and the cancel flag before the batch and again before each row, so
 * one failure or a cancel stops every remaining row. It then writes copies or updates through
 * guideDal and records the touched group in the grid index and tree-status agents. Each processed
 * row adds to a shared counter that is reported as progress. The context classes hold the
 * connection, key and agents for a job. The state classes hold what the workers change in common:
 * the result flag, the counters, the column lists and a dictionary of groups touched by pastes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Editor.BLL.Factory;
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
    public partial class BShortGuides
    {
        private sealed partial class DeleteTaskState2
        {
            /// <summary>
            /// Replaces each selected row by a copy with a fresh id in the same plan and group,
            /// then retires the original. For example, a row with UUID 100 in group 7 and tag Add
            /// gets a copy with a new id registered under group 7. Row 100 is then dropped from the
            /// grid index and deleted. A row with any other tag is kept and re-tagged Delete
            /// instead.
            /// </summary>
            internal void ReAddShortGuides(List<long> taskUuid)
            {
                try
                {
                    // A false result means some earlier work on this state failed, so nothing more
                    // is attempted.
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (RunContext.aComm.IsCancel)
                    {
                        return;
                    }

                    // Selects only the rows whose column, taken from string-table entry 12488,
                    // holds one of the batch's ids.
                    var whereList = new List<SqlWhere>();
                    var where = guideDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    whereList.Add(where);

                    // The select, update and delete commands are built once for the batch and only
                    // re-parameterised per row, so each row does not rebuild them.
                    var selectCmd = guideDal.GetSelectCommand(RunContext._DBHelper.Conn, whereList, null, null,
                                                    _SelectColumns);
                    // Used only for rows that are not tagged Add; those rows are kept and marked,
                    // not removed.
                    var updateCmd = ExtendAdRows.UpdateCommand(guideDal, RunContext._DBHelper.Conn, _UpdateColumns);

                    var deleteCmd = ExtendAdRows.DeleteCommand(guideDal, RunContext._DBHelper.Conn);

                    using (var rdr = guideDal.ExecuteReader(selectCmd))
                    {
                        // A null reader is treated as an empty result: the method ends without
                        // error and without progress.
                        if (rdr != null)
                        {
                            while (rdr.Read())
                            {
                                // Checked again per row so that a failure or cancel in another
                                // batch stops this loop part way, leaving earlier rows already
                                // copied.
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (RunContext.aComm.IsCancel)
                                {
                                    return;
                                }

                                MShortGuides model = new MShortGuides();
                                ReaderToModel(rdr, model, _SelectColumns);
                                // Each copy gets a new id from the factory for this job's key, so
                                // the copy never collides with the source row.
                                var itemUUID = GuidFactory.GetGuid(RunContext.aKey);

                                // The copy keeps the source row's own plan and group, so it lands
                                // where the original was.
                                var reAddCmd = ExtendAdRows.CopyCommand(guideDal, RunContext._DBHelper.Conn, model.UUID, itemUUID,
                                                                model.PlanUUID, model.PlanID,
                                                                model.GroupUUID, model.GroupID);

                                guideDal.ExecuteNonQuery(reAddCmd);
                                RunContext._GridAgent.Add(EDataType.ShortGuides, model.GroupUUID, itemUUID);
                                // A row tagged Add is removed outright and taken out of the grid
                                // index. Any other tag goes through the else branch and keeps the
                                // row.
                                if (model.Tag == ETagType.Add)
                                {
                                    RunContext._GridAgent.Delete(EDataType.ShortGuides, model.UUID);

                                    guideDal.SetParameter(deleteCmd,
                                        StringTable.StringTable.GetString(12488),
                                        model.UUID);

                                    guideDal.ExecuteNonQuery(deleteCmd);
                                }
                                else
                                {
                                    // Re-tags the original as Delete and stamps the current time
                                    // instead of deleting it. The copy made above stays visible in
                                    // its place.
                                    model.Tag = ETagType.Delete;
                                    model.LastUpdateTime = DateTime.Now;

                                    guideDal.SetParameter(updateCmd,
                                        StringTable.StringTable.GetString(12488),
                                        model.UUID);

                                    // Binds the model's values for the configured update columns.
                                    // The new tag and time are written only if those columns are
                                    // in _UpdateColumns.
                                    guideDal.SetParameter(updateCmd, model, _UpdateColumns);

                                    guideDal.ExecuteNonQuery(updateCmd);
                                }

                                // The group is marked in tree status after every row, whichever
                                // branch ran.
                                RunContext._TreeStatus.Add(EDataType.ShortGuides, model.GroupUUID);
                                // The counter is passed by reference because the same field is the
                                // progress value reported for the whole job.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                RunContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and clears the result flag, so every later check of this
                    // flag ends its loop early. Rows written before the failure stay written.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Per-job services shared by the paste workers: the progress and cancel command, the
        /// connection, the key for new ids, and the grid-index and tree-status agents.
        /// </summary>
        private sealed class PasteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Mutable state shared by every PasteGroupState in one paste job. A failure recorded in
        /// _TaskResult by one worker is seen by the others.
        /// </summary>
        private sealed class PasteTaskState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            /// <summary>
            /// Used as a set of touched group ids, with each key stored as its own value. The
            /// concurrent type lets several workers add to it without external locking.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            /// <summary>
            /// Progress so far against _TaskTotalCount, reported after each row.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PasteContext TaskContext;
        }

        /// <summary>
        /// One paste worker that moves rows into _ParentGroup, sharing job state through CopyState.
        /// </summary>
        private sealed class PasteGroupState
        {
            public MGroup _ParentGroup;
            public PasteTaskState CopyState;

            /// <summary>
            /// Copies each selected row under _ParentGroup's plan and group with a fresh id. The
            /// source row is then retired exactly as in ReAddShortGuides. The net effect is a move:
            /// the copy appears under the target group, and the original is deleted or re-tagged
            /// Delete.
            /// </summary>
            internal void CopyFromParent(List<long> taskUuid)
            {
                try
                {
                    if (CopyState._TaskResult == false)
                    {
                        return;
                    }
                    if (CopyState.TaskContext.aComm.IsCancel)
                    {
                        return;
                    }

                    var whereList = new List<SqlWhere>();
                    var where = guideDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    whereList.Add(where);

                    var selectCmd = guideDal.GetSelectCommand(CopyState.TaskContext._DBHelper.Conn, whereList, null, null,
                                                    CopyState._SelectColumns);
                    var updateCmd = ExtendAdRows.UpdateCommand(guideDal, CopyState.TaskContext._DBHelper.Conn, CopyState._UpdateColumns);

                    var deleteCmd = ExtendAdRows.DeleteCommand(guideDal, CopyState.TaskContext._DBHelper.Conn);

                    using (var rdr = guideDal.ExecuteReader(selectCmd))
                    {
                        if (rdr != null)
                        {
                            while (rdr.Read())
                            {
                                if (CopyState._TaskResult == false)
                                {
                                    return;
                                }
                                if (CopyState.TaskContext.aComm.IsCancel)
                                {
                                    return;
                                }

                                MShortGuides model = new MShortGuides();
                                ReaderToModel(rdr, model, CopyState._SelectColumns);
                                // A new id per row keeps the copy distinct from the source, which
                                // may still exist as a Delete-tagged row.
                                var itemUUID = GuidFactory.GetGuid(CopyState.TaskContext.aKey);

                                // Unlike the re-add path, plan and group come from the target
                                // _ParentGroup, not from the source row.
                                var copyCmd = ExtendAdRows.CopyCommand(guideDal, CopyState.TaskContext._DBHelper.Conn, model.UUID, itemUUID,
                                                                _ParentGroup.PlanUUID, _ParentGroup.PlanID,
                                                                _ParentGroup.UUID,
                                                                _ParentGroup.ID);

                                guideDal.ExecuteNonQuery(copyCmd);

                                CopyState.TaskContext._GridAgent.Add(EDataType.ShortGuides, _ParentGroup.UUID, itemUUID);
                                CopyState.TaskContext._TreeStatus.Add(EDataType.ShortGuides, _ParentGroup.UUID);
                                // The target group is put in the map, keyed by itself, so it is
                                // refreshed after the job.
                                CopyState._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                                // The source row is deleted only when it is tagged Add. Otherwise
                                // it is marked Delete with the current time.
                                if (model.Tag == ETagType.Add)
                                {

                                    CopyState.TaskContext._GridAgent.Delete(EDataType.ShortGuides, model.UUID);
                                    guideDal.SetParameter(deleteCmd,
                                        StringTable.StringTable.GetString(12488), model.UUID);
                                    guideDal.ExecuteNonQuery(deleteCmd);

                                }
                                else
                                {
                                    model.Tag = ETagType.Delete;
                                    model.LastUpdateTime = DateTime.Now;
                                    guideDal.SetParameter(updateCmd,
                                        StringTable.StringTable.GetString(12488), model.UUID);
                                    guideDal.SetParameter(updateCmd, model,
                                                        CopyState._UpdateColumns);
                                    guideDal.ExecuteNonQuery(updateCmd);
                                }

                                // The source group is marked as well, since it lost a row.
                                CopyState.TaskContext._TreeStatus.Add(EDataType.ShortGuides, model.GroupUUID);
                                // The source group is mapped to itself, so once a row is done both
                                // the source and the target group have an entry in the map.
                                CopyState._ParentDic[model.GroupUUID] = model.GroupUUID;
                                MyTools.CountIncrement(ref CopyState._TaskCurrentCount);
                                CopyState.TaskContext.aComm.ReportValue(CopyState._TaskCurrentCount, CopyState._TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    CopyState._TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Per-job services for group copies: the progress and cancel command, the key for new ids,
        /// the connection and the two agents.
        /// </summary>
        private sealed class ParentPasteContext
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Shared state for a group-copy job. There are no column lists because CopyGroups never
        /// reads rows into models.
        /// </summary>
        private sealed class ParentPasteTaskState
        {
            public bool _TaskResult;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public ParentPasteContext GroupTaskContext;
        }

        /// <summary>
        /// One worker that copies rows by id into _ParentGroup, sharing job state through
        /// GroupCopyState.
        /// </summary>
        private sealed class ParentPasteGroupState
        {
            public MGroup _ParentGroup;
            public ParentPasteTaskState GroupCopyState;

            /// <summary>
            /// Copies each id straight into _ParentGroup with a fresh id, without selecting the
            /// rows first. Unlike CopyFromParent, the source rows are left untouched, so this is a
            /// plain copy.
            /// </summary>
            internal void CopyGroups(List<long> taskUuid)
            {
                try
                {
                    // The flag and cancel checks sit inside the loop, so a stop takes effect
                    // before the next id.
                    foreach (long uuid in taskUuid)
                    {
                        if (GroupCopyState._TaskResult == false)
                        {
                            return;
                        }
                        if (GroupCopyState.GroupTaskContext.aComm.IsCancel)
                        {
                            return;
                        }

                        var itemUUID = GuidFactory.GetGuid(GroupCopyState.GroupTaskContext.aKey);

                        // Each source id is passed directly as the row to copy; its plan and group
                        // are replaced by those of _ParentGroup.
                        var copyCmd = ExtendAdRows.CopyCommand(guideDal, GroupCopyState.GroupTaskContext._DBHelper.Conn, uuid, itemUUID,
                                                        _ParentGroup.PlanUUID, _ParentGroup.PlanID,
                                                        _ParentGroup.UUID,
                                                        _ParentGroup.ID);

                        guideDal.ExecuteNonQuery(copyCmd);

                        GroupCopyState.GroupTaskContext._GridAgent.Add(EDataType.ShortGuides, _ParentGroup.UUID, itemUUID);
                        GroupCopyState.GroupTaskContext._TreeStatus.Add(EDataType.ShortGuides, _ParentGroup.UUID);
                        // Only the target group is recorded, because no source group is changed.
                        GroupCopyState._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
                        MyTools.CountIncrement(ref GroupCopyState._TaskCurrentCount);
                        GroupCopyState.GroupTaskContext.aComm.ReportValue(GroupCopyState._TaskCurrentCount, GroupCopyState._TaskTotalCount, null);
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    GroupCopyState._TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Per-job services for a URL edit, plus the edit request in aData and the result object
        /// whose SuccessCount the workers raise.
        /// </summary>
        private sealed class UrlEditTaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public URLEditModel aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Shared state for a URL edit job and its worker method.
        /// </summary>
        private sealed class UrlEditState
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// One timestamp for the whole job, so every edited row gets the same LastUpdateTime.
            /// </summary>
            public DateTime _UpdateTime;
            public UrlEditTaskContext TaskContext;

            /// <summary>
            /// Applies the URL edit to each selected row. Rows that URLEditFun leaves unchanged
            /// only count toward progress. Changed rows are revalidated, have their stored status
            /// entries merged, get their tag raised from Default to Update, and are written back.
            /// Only written rows add to SuccessCount.
            /// </summary>
            internal void UpdateUrlEdits(List<long> taskUuid)
            {
                try
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (TaskContext.aComm.IsCancel)
                    {
                        return;
                    }

                    var whereList = new List<SqlWhere>();
                    var where = guideDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    whereList.Add(where);

                    // A null column list selects and maps every column, since validation and the
                    // edit need the whole model.
                    var selectCmd = guideDal.GetSelectCommand(TaskContext._DBHelper.Conn, whereList, null, null,
                                                    null);
                    var updateCmd = ExtendAdRows.UpdateCommand(guideDal, TaskContext._DBHelper.Conn, _UpdateColumns.ToArray());
                    // Built once and run per written row, and only when tag checking is not
                    // ignored.
                    var defaultTagCmd = DefaultTagCommand(TaskContext._DBHelper.Conn);

                    using (var rdr = guideDal.ExecuteReader(selectCmd))
                    {
                        if (rdr != null)
                        {
                            while (rdr.Read())
                            {
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (TaskContext.aComm.IsCancel)
                                {
                                    return;
                                }

                                MShortGuides model = new MShortGuides();
                                ReaderToModel(rdr, model, null);

                                // A false result means the edit did not apply to this row. It is
                                // counted as processed but not written and not counted as a
                                // success.
                                if (URLEditFun(model, TaskContext.aData) == false)
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    TaskContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                                else
                                {
                                    // Validation errors become status entries holding the column
                                    // name and error code. No errors leaves newStatus null.
                                    List<ValidResult> validResults = ToValid(TaskContext.aKey, model);
                                    List<LocalStatusModel> newStatus = null;
                                    List<LocalStatusModel> localStatus;
                                    if (validResults != null && validResults.Count > 0)
                                    {
                                        newStatus = new List<LocalStatusModel>();
                                        foreach (ValidResult valid in validResults)
                                        {
                                            LocalStatusModel status = new LocalStatusModel();
                                            status.ColumnName = valid.ColumnName;
                                            status.ErrorCode = valid.ErrorCode;
                                            newStatus.Add(status);
                                        }
                                    }

                                    // The row's stored status is read back from JSON, and the new
                                    // entries are merged into it.
                                    localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                    if (newStatus != null && newStatus.Count > 0)
                                    {
                                        if (localStatus == null)
                                        {
                                            localStatus = new List<LocalStatusModel>();
                                        }
                                        else
                                        {
                                            // Entries matching MatchesColumnE are removed before
                                            // the new ones are added, so re-running the edit does
                                            // not stack duplicates.
                                            localStatus.RemoveAll(ColumnNamePredicates.Instance.MatchesColumnE);
                                        }
                                        localStatus.AddRange(newStatus);
                                    }
                                    else if (localStatus != null)
                                    {
                                        // With no new errors, only entries matching MatchesColumnF
                                        // are removed; other stored entries remain.
                                        localStatus.RemoveAll(ColumnNamePredicates.Instance.MatchesColumnF);
                                    }

                                    // An empty or missing list is stored as an empty string, not
                                    // as a serialized empty array.
                                    if (localStatus == null || localStatus.Count == 0)
                                    {
                                        model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        model.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                    }

                                    // Only Default becomes Update. Rows already tagged Add or
                                    // Delete keep their tag.
                                    if (model.Tag == ETagType.Default)
                                    {
                                        model.Tag = ETagType.Update;
                                    }

                                    model.LastUpdateTime = _UpdateTime;
                                    guideDal.SetParameter(updateCmd,
                                            StringTable.StringTable.GetString(12488), model.UUID);
                                    guideDal.SetParameter(updateCmd, model,
                                                        _UpdateColumns.ToArray());

                                    guideDal.ExecuteNonQuery(updateCmd);

                                    // When IgnoreTagCheck is 0, the default-tag command runs for
                                    // the same row right after the update.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        guideDal.SetParameter(defaultTagCmd,
                                                StringTable.StringTable.GetString(12488), model.UUID);
                                        guideDal.ExecuteNonQuery(defaultTagCmd);
                                    }

                                    TaskContext._TreeStatus.Add(EDataType.ShortGuides, model.GroupUUID);
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    TaskContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    // SuccessCount counts only written rows, while the progress
                                    // counter also counts skipped ones. Ten rows with three
                                    // unchanged report 10 of total but add 7 to SuccessCount.
                                    MyTools.CountIncrement(ref TaskContext._EditResult.SuccessCount);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Per-job services for a word replace: the edit request in aData, the connection, the key,
        /// both agents and the shared result object.
        /// </summary>
        private sealed class WordReplaceTaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordReplaceEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        private sealed partial class WordReplaceState
        {
            /// <summary>
            /// Shared state for a word-replace job. It follows the other states: a result flag,
            /// update columns, counters against a total, one job-wide timestamp and a map of
            /// touched groups.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public Regex _Regex;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            /// <summary>
            /// A concurrent map of group ids, matching the touched-group maps of the paste states.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordReplaceTaskContext TaskContext;
        }
    }
}
