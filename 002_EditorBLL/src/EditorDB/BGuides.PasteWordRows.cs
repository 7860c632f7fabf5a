/*
 * Runs the per-batch database work behind guide paste (cut and copy), URL editing and word
 * replacement, plus the shared state for word insertion. Each operation pairs a context object
 * with a worker whose method takes one batch of guide UUIDs, processes it row by row through
 * guidesDal on the context's connection, and records the affected groups in the grid index and
 * tree-status factories. Every worker checks a success flag and the task's cancel flag before each
 * row, so one failure or a cancel stops the remaining work. Progress goes through the task command
 * as a current/total pair, and any exception is logged and clears the success flag instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Text.RegularExpressions;
using Editor.Domain.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Config;
using Pro.Common;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Error;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 攻略
    /// </summary>
    public partial class BGuides
    {
        #region 剪切
        /// <summary>
        /// Shared state for one cut-paste run; several CutParentWorker instances can point at the
        /// same object, so the flag, counter and parent set are common to all of them.
        /// </summary>
        private sealed class PasteCutContext
        {
            //是否成功
            public bool _TaskResult;
            /// <summary>
            /// Column list passed both to the select command and to ReaderToModel, so the reader's
            /// columns and the model mapping stay aligned.
            /// </summary>
            public SqlColumn[] _SelectColumns;
            /// <summary>
            /// Columns written back when a cut source row is kept but marked deleted.
            /// </summary>
            public string[] _UpdateColumns;
            //保留原目录的唯一标识
            public ConcurrentDictionary<long, long> _ParentDic;
            //计数器
            public int _TaskCurrentCount;
            /// <summary>
            /// Denominator for progress reports; the current count is compared against it, e.g. 3
            /// of 10 rows done reports (3, 10).
            /// </summary>
            public int _TaskTotalCount;
            /// <summary>
            /// Connection, key, cancel/progress command and index factories, shared with the copy
            /// path.
            /// </summary>
            public PasteCopyState Context;
        }

        /// <summary>
        /// Moves guide rows under _ParentGroup by inserting a copy there and then removing or
        /// flagging the source row.
        /// </summary>
        private sealed class CutParentWorker
        {
            /// <summary>
            /// Target group; its plan and group identifiers are stamped on every copy made by this
            /// worker.
            /// </summary>
            public MGroup _ParentGroup;
            public PasteCutContext State;

            /// <summary>
            /// Handles one batch: reads the source rows, copies each under the target group, then
            /// disposes of the original according to its tag.
            /// </summary>
            internal void ProcessGuides(List<long> taskUuid)
            {
                try
                {
                    // A failure or cancel in another worker makes this batch return before any
                    // query is built.
                    if (!State._TaskResult) return;
                    if (State.Context.aComm.IsCancel) return;
                    List<SqlWhere> swhere = new List<SqlWhere>();
                    // Restricts the select to the UUIDs of this batch only.
                    var wh1 = guidesDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    swhere.Add(wh1);
                    var selectCommand = guidesDal.GetSelectCommand(State.Context._DBHelper.Conn, swhere, null, null, State._SelectColumns);
                    // Update and delete commands are built once per batch and reused for every
                    // row, with parameters set again before each execution.
                    var updateCommand = ExtendAdRows.UpdateCommand(guidesDal, State.Context._DBHelper.Conn, State._UpdateColumns);
                    var deleteCommand = ExtendAdRows.DeleteCommand(guidesDal, State.Context._DBHelper.Conn);
                    // A null reader means no rows are processed and the batch ends without
                    // changing the counter.
                    using (var reader = guidesDal.ExecuteReader(selectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // Checked again per row so a long batch stops promptly after a
                                // cancel or a failure elsewhere.
                                if (!State._TaskResult) return;
                                if (State.Context.aComm.IsCancel) return;

                                MGuides model = new MGuides();
                                ReaderToModel(reader, model, State._SelectColumns);

                                // A fresh id from the key's factory becomes the UUID of the copied
                                // row.
                                var guid = GuidFactory.GetGuid(State.Context.aKey);
                                // The copy is built from the source UUID, so it is written before
                                // the source row is deleted or flagged below.
                                var cmd = CopyCommand(State.Context._DBHelper.Conn, model.UUID, _ParentGroup.PlanUUID,
                                                                 _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, guid);
                                guidesDal.ExecuteNonQuery(cmd);

                                // Registers the new row under the target group and marks that
                                // group as changed in the tree.
                                State.Context._GridAgent.Add(EDataType.Guides, _ParentGroup.UUID, guid);
                                State.Context._TreeStatus.Add(EDataType.Guides, _ParentGroup.UUID);

                                // The dictionary is used as a set: key and value are the same
                                // UUID, so repeated groups collapse to one entry.
                                State._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                                //删除原行
                                if (model.Tag == ETagType.Add)
                                {
                                    // A source tagged Add is removed outright from the grid index
                                    // and the table; any other tag is kept and marked Delete
                                    // instead.
                                    State.Context._GridAgent.Delete(EDataType.Guides, model.UUID);

                                    guidesDal.SetParameter(deleteCommand, StringTable.StringTable.GetString(12488), model.UUID);
                                    guidesDal.ExecuteNonQuery(deleteCommand);
                                }
                                else
                                {
                                    //更新原行的状态
                                    model.Tag = ETagType.Delete;
                                    // Uses the current clock per row, unlike the edit paths, which
                                    // stamp one shared time on every row.
                                    model.LastUpdateTime = DateTime.Now;

                                    guidesDal.SetParameter(updateCommand, StringTable.StringTable.GetString(12488), model.UUID);
                                    // The UUID is bound first, then the model values for
                                    // _UpdateColumns, before the shared update command runs.
                                    guidesDal.SetParameter(updateCommand, model, State._UpdateColumns);
                                    guidesDal.ExecuteNonQuery(updateCommand);
                                }

                                //新行保留了原目录，将会产生更新
                                State.Context._TreeStatus.Add(EDataType.Guides, model.GroupUUID);
                                // The source group lost a row, so it is also recorded as changed.
                                State._ParentDic[model.GroupUUID] = model.GroupUUID;

                                //当前任务进度
                                MyTools.CountIncrement(ref State._TaskCurrentCount);
                                // Reports after each row, so progress advances even when several
                                // workers share the counter.
                                State.Context.aComm.ReportValue(State._TaskCurrentCount, State._TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception is logged and clears the shared flag; this and every other
                    // worker on the same state stop at their next check.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    State._TaskResult = false;
                }
            }
        }
        #endregion

        #region 复制
        /// <summary>
        /// Resources common to one paste run: cancel/progress command, key for new ids, database
        /// helper and the grid and tree index factories.
        /// </summary>
        private sealed class PasteCopyState
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Shared state for a copy-paste run; unlike the cut context it has no column lists,
        /// because source rows are never read or changed.
        /// </summary>
        private sealed class PasteCopyContext
        {
            //是否成功
            public bool _TaskResult;
            //保留原目录的唯一标识
            public ConcurrentDictionary<long, long> _ParentDic;
            //计数器
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PasteCopyState Context;
        }

        /// <summary>
        /// Copies guides under _ParentGroup without touching the source rows.
        /// </summary>
        private sealed class CopyParentWorker
        {
            public MGroup _ParentGroup;
            public PasteCopyContext State;

            /// <summary>
            /// Iterates the batch UUIDs directly, with no select; each UUID yields one copy
            /// command.
            /// </summary>
            internal void CopyGuides(List<long> taskUuid)
            {
                try
                {
                    foreach (long tmpUuid in taskUuid)
                    {
                        if (!State._TaskResult) return;
                        if (State.Context.aComm.IsCancel) return;

                        // Each copy gets its own new id from the key's factory.
                        var guid = GuidFactory.GetGuid(State.Context.aKey);
                        var cmd = CopyCommand(State.Context._DBHelper.Conn, tmpUuid, _ParentGroup.PlanUUID,
                                                        _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, guid);
                        // Executed per UUID, so rows already copied stay in place if a later one
                        // throws.
                        guidesDal.ExecuteNonQuery(cmd);

                        State.Context._GridAgent.Add(EDataType.Guides, _ParentGroup.UUID, guid);
                        State.Context._TreeStatus.Add(EDataType.Guides, _ParentGroup.UUID);

                        // Records the target group as changed; repeated adds of the same UUID
                        // leave a single entry.
                        State._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                        //当前任务进度
                        MyTools.CountIncrement(ref State._TaskCurrentCount);
                        // Progress counts source UUIDs, so the total should match the number of
                        // UUIDs across all batches.
                        State.Context.aComm.ReportValue(State._TaskCurrentCount, State._TaskTotalCount);
                    }
                }
                catch (Exception e)
                {
                    // Logs the exception and clears the shared flag so the remaining batches and
                    // rows stop.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    State._TaskResult = false;
                }
            }
        }
        #endregion

        #region URL替换
        /// <summary>
        /// Inputs and outputs for a URL edit run; _EditResult collects the success count across all
        /// workers.
        /// </summary>
        private sealed class UrlEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            /// <summary>
            /// Describes the URL edit applied to each row by URLEditFun.
            /// </summary>
            public URLEditModel aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            //编辑攻略结果
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Applies URL edits to guide rows and updates their validation status.
        /// </summary>
        private sealed class UrlEditWorker
        {
            //是否成功
            public bool _TaskResult;
            /// <summary>
            /// Columns written back after a successful edit; converted to an array each time it is
            /// used.
            /// </summary>
            public List<string> _UpdateColumns;
            //计数器
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// One timestamp given to every edited row, so all rows of the run share the same
            /// LastUpdateTime.
            /// </summary>
            public DateTime _UpdateTime;
            public UrlEditContext Context;

            /// <summary>
            /// Per batch: select rows, edit each in memory, revalidate, store the merged local
            /// status, then update the row.
            /// </summary>
            internal void ApplyUrlEdit(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;

                    List<SqlWhere> swhere = new List<SqlWhere>();
                    SqlWhere wh1 = guidesDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    swhere.Add(wh1);
                    // No column list is passed here and ReaderToModel also gets null, so both
                    // sides use the same default column set.
                    var selectCommand = guidesDal.GetSelectCommand(Context._DBHelper.Conn, swhere, null, null, null);
                    var updateCommand = ExtendAdRows.UpdateCommand(guidesDal, Context._DBHelper.Conn, _UpdateColumns.ToArray());
                    // Extra command run after each update, only when tag checks are enabled.
                    var defaultTagCommand = DefaultTagCommand(Context._DBHelper.Conn);

                    using (var reader = guidesDal.ExecuteReader(selectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel) return;

                                MGuides model = new MGuides();
                                // The model is filled from the current reader row before the edit
                                // is tried.
                                ReaderToModel(reader, model, null);
                                //编辑失败
                                if (!URLEditFun(model, Context.aData))
                                {
                                    //计数器
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    // A row the edit function rejects still advances progress but
                                    // is not written and not added to the success count.
                                    continue;
                                }

                                // Validation results, one per failing column, are turned into
                                // local status entries with the column name and error code.
                                List<ValidResult> validResult = ToValid(Context.aKey, model);
                                List<LocalStatusModel> localStatusList = null;
                                if (null != validResult && validResult.Count > 0)
                                {
                                    localStatusList = new List<LocalStatusModel>();
                                    foreach (ValidResult tmpValid in validResult)
                                    {
                                        LocalStatusModel tmpLocalStatus = new LocalStatusModel();
                                        tmpLocalStatus.ColumnName = tmpValid.ColumnName;
                                        tmpLocalStatus.ErrorCode = tmpValid.ErrorCode;
                                        localStatusList.Add(tmpLocalStatus);
                                    }
                                }

                                // The status already stored on the row, read from JSON; it may
                                // deserialize to null.
                                List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                // With new errors, old entries matching MatchColumnThree are
                                // dropped and the new ones appended; with none, only entries
                                // matching MatchColumnFour are removed.
                                if (null != localStatusList && localStatusList.Count > 0)
                                {
                                    if (null == localStatus) localStatus = new List<LocalStatusModel>();
                                    else localStatus.RemoveAll(ColumnFilterCache.Instance.MatchColumnThree);
                                    // When nothing was stored before, the list starts empty, so it
                                    // holds just the new errors.
                                    localStatus.AddRange(localStatusList);
                                }
                                else if (null != localStatus)
                                {
                                    // Entries that do not match the filter are kept unchanged.
                                    localStatus.RemoveAll(ColumnFilterCache.Instance.MatchColumnFour);
                                }

                                // An empty or null list is stored as an empty string rather than
                                // as an empty JSON array.
                                if (null == localStatus || localStatus.Count == 0)
                                    model.LocalStatus = "";
                                else
                                    model.LocalStatus = JsonHelper.SerializeObject(localStatus);

                                // An unchanged row becomes Update; rows tagged Add or another tag
                                // keep their tag.
                                if (model.Tag == ETagType.Default)
                                    model.Tag = ETagType.Update;

                                // Set after validation, just before the write.
                                model.LastUpdateTime = _UpdateTime;

                                guidesDal.SetParameter(updateCommand, StringTable.StringTable.GetString(12488), model.UUID);
                                guidesDal.SetParameter(updateCommand, model, _UpdateColumns.ToArray());
                                // Parameters are bound in the same order as in the cut path: UUID
                                // first, then the update columns.
                                guidesDal.ExecuteNonQuery(updateCommand);

                                // The default-tag command runs only when IgnoreTagCheck is 0; any
                                // other value skips it.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    guidesDal.SetParameter(defaultTagCommand, StringTable.StringTable.GetString(12488), model.UUID);
                                    guidesDal.ExecuteNonQuery(defaultTagCommand);
                                }

                                // Marks the row's own group as changed, since edited rows stay in
                                // place.
                                Context._TreeStatus.Add(EDataType.Guides, model.GroupUUID);

                                //计数器
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Progress is reported before the success count rises, so it
                                // counts both rejected and written rows.
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                //成功数量
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Clears only this worker's flag, because here the flag is a worker field
                    // rather than shared context.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region 文字替换
        /// <summary>
        /// Inputs and outputs for a word replacement run over guides.
        /// </summary>
        private sealed class WordReplaceContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            /// <summary>
            /// Replacement options; its NeedBackup setting decides whether edited rows are inserted
            /// or updated in place.
            /// </summary>
            public WordReplaceEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            //编辑攻略结果
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Worker state and logic for word replacement; the flag and counters are fields on this
        /// instance.
        /// </summary>
        private sealed class WordReplaceTaskState
        {
            //是否成功
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            /// <summary>
            /// Pattern handed to WordReplaceFun for every row.
            /// </summary>
            public Regex _Regex;
            //计数器
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            //是否需要备份
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            /// <summary>
            /// Groups touched when repeats or backups apply; same-UUID key and value make it a set.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordReplaceContext Context;

            /// <summary>
            /// Per batch: select rows, replace words, then either insert the edited row or update
            /// it in place.
            /// </summary>
            internal void ApplyWordReplace(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;

                    List<SqlWhere> swhere = new List<SqlWhere>();
                    SqlWhere wh1 = guidesDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    swhere.Add(wh1);
                    var selectCommand = guidesDal.GetSelectCommand(Context._DBHelper.Conn, swhere, null, null, null);

                    // One command variable serves both modes: an insert when backing up, otherwise
                    // an update of _UpdateColumns.
                    DbCommand insertCommand;
                    //是否备份的命令
                    if (Context.aData.NeedBackup)
                    {
                        // Backup mode inserts the edited model, so the original row is left
                        // unchanged.
                        insertCommand = guidesDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        // Without backup the edited row overwrites the selected one, keyed by
                        // UUID.
                        insertCommand = ExtendAdRows.UpdateCommand(guidesDal, Context._DBHelper.Conn, _UpdateColumns.ToArray());
                    }
                    // Built in both modes but executed only on the update path.
                    var defaultTagCommand = DefaultTagCommand(Context._DBHelper.Conn);
                    using (var reader = guidesDal.ExecuteReader(selectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel) return;

                                MGuides model = new MGuides();
                                ReaderToModel(reader, model, null);
                                //编辑失败
                                if (!WordReplaceFun(model, _Regex, Context.aData))
                                {
                                    //计数器
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    // Backup rows go through SetAddDefault and UpdateBak before
                                    // insert, with UpdateRepeat between them when enabled.
                                    SetAddDefault(Context.aKey, model);
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(model);
                                    }
                                    UpdateBak(model);
                                }
                                else
                                {
                                    // In-place edits get the shared run timestamp; backup rows
                                    // rely on SetAddDefault instead.
                                    model.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(model);
                                    }
                                }

                                // Validation runs after the backup or repeat changes, so it checks
                                // the final model that is written.
                                List<ValidResult> validResult = ToValid(Context.aKey, model);
                                List<LocalStatusModel> localStatusList = null;
                                if (null != validResult && validResult.Count > 0)
                                {
                                    localStatusList = new List<LocalStatusModel>();
                                    foreach (ValidResult tmpValid in validResult)
                                    {
                                        LocalStatusModel tmpLocalStatus = new LocalStatusModel();
                                        tmpLocalStatus.ColumnName = tmpValid.ColumnName;
                                        tmpLocalStatus.ErrorCode = tmpValid.ErrorCode;
                                        localStatusList.Add(tmpLocalStatus);
                                    }
                                }

                                // Same merge as the URL path, but using MatchColumnFive for
                                // replacement and MatchColumnSix for cleanup.
                                List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                if (null != localStatusList && localStatusList.Count > 0)
                                {
                                    if (null == localStatus) localStatus = new List<LocalStatusModel>();
                                    else localStatus.RemoveAll(ColumnFilterCache.Instance.MatchColumnFive);
                                    localStatus.AddRange(localStatusList);
                                }
                                else if (null != localStatus)
                                {
                                    // With no new errors, only the entries matching the filter are
                                    // removed.
                                    localStatus.RemoveAll(ColumnFilterCache.Instance.MatchColumnSix);
                                }

                                if (null == localStatus || localStatus.Count == 0)
                                    model.LocalStatus = "";
                                else
                                    model.LocalStatus = JsonHelper.SerializeObject(localStatus);

                                // Rows tagged Default become Update; other tags stay, including
                                // any set by SetAddDefault.
                                if (model.Tag == ETagType.Default)
                                    model.Tag = ETagType.Update;

                                // Groups are recorded only when repeats or backups apply; plain
                                // in-place edits are not added.
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    _ParentDic[model.GroupUUID] = model.GroupUUID;
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    // The whole model is bound for the insert, not just the update
                                    // columns.
                                    guidesDal.SetParameter(insertCommand, model);
                                    guidesDal.ExecuteNonQuery(insertCommand);
                                }
                                else
                                {
                                    // UUID first, then the listed columns, matching the update
                                    // command's parameters.
                                    guidesDal.SetParameter(insertCommand, StringTable.StringTable.GetString(12488), model.UUID);
                                    guidesDal.SetParameter(insertCommand, model, _UpdateColumns.ToArray());
                                    guidesDal.ExecuteNonQuery(insertCommand);

                                    // Same tag check gate as the URL path, applied only to
                                    // in-place updates.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        guidesDal.SetParameter(defaultTagCommand, StringTable.StringTable.GetString(12488), model.UUID);
                                        guidesDal.ExecuteNonQuery(defaultTagCommand);
                                    }
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    // Only inserted rows are added to the grid index, under their
                                    // group with the model's current UUID.
                                    Context._GridAgent.Add(EDataType.Guides, model.GroupUUID, model.UUID);
                                }
                                Context._TreeStatus.Add(EDataType.Guides, model.GroupUUID);
                                //计数器
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Rows rejected by WordReplaceFun also count toward progress but
                                // not toward SuccessCount.
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                //成功数量
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs the exception and clears this instance's flag, ending its remaining
                    // rows and batches.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    _TaskResult = false;
                }
            }
        }
        #endregion

        #region 插入
        /// <summary>
        /// Inputs and outputs for a word insert run, with the same resources as word replacement.
        /// </summary>
        private sealed class WordInsertContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            /// <summary>
            /// Insert options for each guide row.
            /// </summary>
            public WordInsertEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            //编辑攻略结果
            public AdvEditResult _EditResult;
        }

        private sealed partial class WordInsertTaskState
        {
            //是否成功
            public bool _TaskResult;
            /// <summary>
            /// Columns used when rows are written back in place.
            /// </summary>
            public List<string> _UpdateColumns;
            //计数器
            public int _TaskCurrentCount;
            /// <summary>
            /// Denominator for progress reports made against _TaskCurrentCount.
            /// </summary>
            public int _TaskTotalCount;
            //是否需要备份
            public bool _NeedRepeat;
            /// <summary>
            /// Shared timestamp for rows updated in place during the run.
            /// </summary>
            public DateTime _UpdateTime;
            /// <summary>
            /// Set of touched group UUIDs, key and value equal.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            /// <summary>
            /// Run resources and the success counter shared with the workers.
            /// </summary>
            public WordInsertContext Context;
        }
        #endregion
    }
}
