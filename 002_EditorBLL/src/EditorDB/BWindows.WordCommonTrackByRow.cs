/*
 * Applies per-row edits to window records selected by a batch of UUIDs and writes each changed row
 * back, either as an in-place update or, when a backup is wanted, as an inserted copy.
 * UpdateRecords and LoadUrlRecords follow the same path: build one select and the write commands
 * per batch, then for each row read it into an MWindows, edit it, rerun validation and merge the
 * results into its LocalStatus JSON, promote a Default tag to Update, execute the write, and
 * record group status and progress. Worker objects hold the state shared across batches: the
 * _TaskResult flag, which any caught exception clears so later calls return at once, the progress
 * counters, and a context of connection, command and result holders. TrackURLByRow builds one
 * UrlWorker per run and hands TrackURLRunner a delegate that feeds each batch of ids to it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BWindows
    {
        private sealed partial class UpdateWorker
        {
            /// <summary>
            /// Processes one batch and returns without work when an earlier batch failed or the
            /// command was cancelled. Its only results are side effects: the written rows,
            /// _TaskCurrentCount, Context._EditResult.SuccessCount and _TaskResult.
            /// </summary>
            internal void UpdateRecords(List<Int64> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;

                    if (Context.aComm.IsCancel)
                        return;

                    //查询命令
                    List<SqlWhere> _ListWhere = new List<SqlWhere>();
                    SqlWhere aWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, taskUuid);
                    _ListWhere.Add(aWhere);

                    // The commands are built once per batch and reused for every row by rebinding
                    // their parameters, so each row costs only parameter binding and one
                    // execution.
                    DbCommand _Select = windowsDal.GetSelectCommand(Context._DBHelper.Conn, _ListWhere, null, null, null);

                    // Despite its name, _Insert holds the update command when no backup is needed;
                    // the write step below branches on NeedBackup the same way, so the two choices
                    // must stay paired.
                    DbCommand _Insert = null;

                    // 不备份的话，设置为更新命令
                    if (Context.aData.NeedBackup)
                        _Insert = windowsDal.GetInsertCommand(Context._DBHelper.Conn);
                    else
                        _Insert = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());

                    //设置默认值的时候
                    DbCommand _ResetTag = windowsDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    //查完得到整条数据再做修改
                    using (DbDataReader _Reader = windowsDal.ExecuteReader(_Select))
                    {
                        // A null reader means no row is processed, and _TaskResult stays true.
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Checked per row so a failure flag or a cancellation stops the
                                // batch mid-read; rows already written stay written.
                                if (!_TaskResult)
                                    return;

                                if (Context.aComm.IsCancel)
                                    return;

                                MWindows aModel = new MWindows();
                                ReaderToModel(_Reader, aModel, null);
                                // When ApplyWordEdit returns false the row is not written, but it
                                // still counts toward progress so the reported count can reach
                                // _TaskTotalCount.
                                if (ApplyWordEdit(aModel, Context.aData) == false)
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                //需要备份的话，要增加上一个备份记录
                                if (Context.aData.NeedBackup)
                                {
                                    // On the backup path the model is prepared by SetAddDefault
                                    // and UpdateBak here, then inserted whole through _Insert at
                                    // the write step.
                                    SetAddDefault(Context.aKey, aModel);

                                    //需要添加新的资源重复
                                    if (_NeedRepeat)
                                        UpdateRepeat(aModel);

                                    UpdateBak(aModel);
                                }
                                else
                                {
                                    // Only the in-place path stamps LastUpdateTime here, and every
                                    // row in the run gets the same _UpdateTime value.
                                    aModel.LastUpdateTime = _UpdateTime;

                                    //需要添加新的资源重复
                                    if (_NeedRepeat)
                                        UpdateRepeat(aModel);
                                }

                                //编辑完成后，增加校验信息
                                List<ValidResult> localStatusAdd = ToValid(Context.aKey, aModel);
                                // Validation output is mapped to LocalStatusModel entries that
                                // keep just the column name and error code.
                                List<LocalStatusModel> aNewStatusModels = null;
                                if (localStatusAdd != null && localStatusAdd.Count > 0)
                                {
                                    aNewStatusModels = new List<LocalStatusModel>();
                                    foreach (ValidResult item in localStatusAdd)
                                    {
                                        LocalStatusModel localstatus = new LocalStatusModel()
                                        {
                                            ColumnName = item.ColumnName,
                                            ErrorCode = item.ErrorCode
                                        };
                                        aNewStatusModels.Add(localstatus);
                                    }
                                }
                                // Merge example: if LocalStatus holds three entries and validation
                                // now reports two errors, entries matched by MatchColumn15 are
                                // removed and the two new ones appended; if validation reports
                                // none, only entries matched by MatchColumn16 are removed. When
                                // the result is null or empty, LocalStatus is written as an empty
                                // string rather than an empty JSON array.
                                List<LocalStatusModel> aOldStatusModels = JsonHelper.Deserialize<List<LocalStatusModel>>(aModel.LocalStatus);
                                if (aNewStatusModels != null && aNewStatusModels.Count > 0)
                                {
                                    if (aOldStatusModels == null)
                                    {
                                        aOldStatusModels = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        aOldStatusModels.RemoveAll(ColumnMatchers.Instance.MatchColumn15);
                                    }

                                    aOldStatusModels.AddRange(aNewStatusModels);
                                }
                                else
                                {
                                    if (aOldStatusModels != null)
                                    {
                                        aOldStatusModels.RemoveAll(ColumnMatchers.Instance.MatchColumn16);
                                    }
                                }
                                if (aOldStatusModels == null || aOldStatusModels.Count == 0)
                                {
                                    aModel.LocalStatus = "";
                                }
                                else
                                {
                                    aModel.LocalStatus = JsonHelper.SerializeObject(aOldStatusModels);
                                }

                                // Only untouched (Default) records become Update. Every other tag keeps its
                                // value.
                                if (aModel.Tag == ETagType.Default)
                                {
                                    aModel.Tag = ETagType.Update;
                                }

                                // Group UUIDs go into _ParentDic keyed by themselves, so many rows
                                // from one group leave a single entry.
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                    _ParentDic[aModel.GroupUUID] = aModel.GroupUUID;

                                if (Context.aData.NeedBackup)
                                {
                                    // The whole model is bound to the insert, so every field of
                                    // the edited copy is written, not just _UpdateColumns.
                                    windowsDal.SetParameter(_Insert, aModel);
                                    windowsDal.ExecuteNonQuery(_Insert);
                                }
                                else
                                {
                                    // The UUID binding selects the row to update; column values
                                    // then come from the model only for the names in
                                    // _UpdateColumns, so other edited fields are not persisted on
                                    // this path.
                                    windowsDal.SetParameter(_Insert, JW_Windows.UUID, aModel.UUID);

                                    windowsDal.SetParameter(_Insert, aModel, _UpdateColumns.ToArray());
                                    windowsDal.ExecuteNonQuery(_Insert);

                                    // The tag reset runs after the update and only when
                                    // EditorConfig.IgnoreTagCheck is 0; it is bound to the same
                                    // UUID, so it touches only this row.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        windowsDal.SetParameter(_ResetTag, JW_Windows.UUID, aModel.UUID);
                                        windowsDal.ExecuteNonQuery(_ResetTag);
                                    }
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    // Only backup inserts are registered with the grid agent,
                                    // keyed by group and row UUID.
                                    Context._GridAgent.Add(EDataType.Windows, aModel.GroupUUID, aModel.UUID);
                                }

                                // Every written row marks its group in the tree status, on both
                                // paths.
                                Context._TreeStatus.Add(EDataType.Windows, aModel.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                // SuccessCount counts only written rows, while _TaskCurrentCount
                                // also counts skipped ones; a batch of 10 with 3 rejected by
                                // ApplyWordEdit adds 10 to progress and 7 to successes.
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed; clearing _TaskResult is the only
                    // signal of failure, and it makes later calls return at the first guard.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Per-run handles shared by UrlWorker: the command used for cancellation and progress, the
        /// connection holder, the condition template, the key passed to ToValid, and the holders
        /// for tree status and edit result.
        /// </summary>
        private sealed class UrlContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public MConditionTemplate aTemplate;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Holds the state of one URL tracking run and is reused for every batch, so counters
        /// accumulate and a false _TaskResult persists across batches.
        /// </summary>
        private sealed class UrlWorker
        {
            public Boolean _TaskResult;
            public List<String> _UpdateColumns;
            public Int32 _TaskCurrentCount;
            public Int32 _TaskTotalCount;
            public DateTime _UpdateTime;
            public UrlContext Context;

            /// <summary>
            /// Processes one batch for URL tracking; unlike UpdateRecords, a cancellation here also
            /// calls Complate with a message before returning, and there is no backup path, so
            /// every accepted row is updated in place.
            /// </summary>
            internal void LoadUrlRecords(List<Int64> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                        return;

                    if (Context.aComm.IsCancel)
                    {
                        Context.aComm.Complate(null, null, StringTable.StringTable.GetString(41462), 0);
                        return;
                    }

                    //查询命令
                    List<SqlWhere> _ListWhere = new List<SqlWhere>();
                    SqlWhere aWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, taskUuid);
                    _ListWhere.Add(aWhere);

                    // The columns read by name further down come from this union select rather
                    // than from ReaderToModel.
                    DbCommand _Select = windowsDal.GetSelectUnionCommand(Context._DBHelper.Conn, _ListWhere, null, null, new SqlColumn[0]);
                    DbCommand _Update = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());

                    //设置默认值的时候
                    DbCommand _ResetTag = windowsDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    //查完得到整条数据再做修改
                    using (DbDataReader _Reader = windowsDal.ExecuteReader(_Select))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult)
                                    return;

                                if (Context.aComm.IsCancel)
                                {
                                    Context.aComm.Complate(null, null, StringTable.StringTable.GetString(41462), 0);
                                    return;
                                }

                                MWindows aModel = new MWindows();
                                ReaderToModel(_Reader, aModel, new SqlColumn[0]);

                                // Each name column is copied only when it is not DBNull, so a
                                // missing value leaves PName or GName at the model's default.
                                object aValue = _Reader[StringTable.StringTable.GetString(18150)];
                                if (aValue != DBNull.Value)
                                    aModel.PName = aValue.ToString();

                                aValue = _Reader[StringTable.StringTable.GetString(18136)];
                                if (aValue != DBNull.Value)
                                    aModel.GName = aValue.ToString();

                                // Builds the row's URL as the template's TargetURL followed by the
                                // conditions BuildConditions appends for this row's GName and
                                // PName. The result overwrites URLString on the shared template,
                                // so URLEditFun must run right after it to see this row's URL
                                // rather than the previous one.
                                StringBuilder aUrl = new StringBuilder();
                                aUrl.Append(Context.aTemplate.TargetURL.ToString());
                                ParameterValue aParameter = new ParameterValue() { GName = aModel.GName, PName = aModel.PName };
                                ConditionBuilding.ConditionStringBuilder.BuildConditions(Context.aTemplate, aParameter, aUrl);
                                Context.aTemplate.URLModel.URLString = aUrl.ToString();

                                // A rejected row is skipped without a write; progress is reported
                                // with the current count and the row is not counted as a success.
                                if (URLEditFun(aModel, Context.aTemplate) == false)
                                {
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                //编辑完成后，增加校验信息
                                List<ValidResult> localStatusAdd = ToValid(Context.aKey, aModel);
                                List<LocalStatusModel> aNewStatusModels = null;
                                if (localStatusAdd != null && localStatusAdd.Count > 0)
                                {
                                    aNewStatusModels = new List<LocalStatusModel>();
                                    foreach (ValidResult item in localStatusAdd)
                                    {
                                        LocalStatusModel localstatus = new LocalStatusModel()
                                        {
                                            ColumnName = item.ColumnName,
                                            ErrorCode = item.ErrorCode
                                        };
                                        aNewStatusModels.Add(localstatus);
                                    }
                                }
                                List<LocalStatusModel> aOldStatusModels = JsonHelper.Deserialize<List<LocalStatusModel>>(aModel.LocalStatus);
                                if (aNewStatusModels != null && aNewStatusModels.Count > 0)
                                {
                                    if (aOldStatusModels == null)
                                    {
                                        aOldStatusModels = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        aOldStatusModels.RemoveAll(ColumnMatchers.Instance.MatchColumn17);
                                    }

                                    aOldStatusModels.AddRange(aNewStatusModels);
                                }
                                else
                                {
                                    if (aOldStatusModels != null)
                                    {
                                        aOldStatusModels.RemoveAll(ColumnMatchers.Instance.MatchColumn18);
                                    }
                                }
                                if (aOldStatusModels == null || aOldStatusModels.Count == 0)
                                {
                                    aModel.LocalStatus = "";
                                }
                                else
                                {
                                    aModel.LocalStatus = JsonHelper.SerializeObject(aOldStatusModels);
                                }

                                // As in UpdateRecords, only a Default tag becomes Update, and
                                // other tags keep their value.
                                if (aModel.Tag == ETagType.Default)
                                {
                                    aModel.Tag = ETagType.Update;
                                }

                                // All rows in the run share the timestamp captured once in
                                // TrackURLByRow.
                                aModel.LastUpdateTime = _UpdateTime;

                                // Same write sequence as the in-place path of UpdateRecords: bind
                                // the UUID, bind the _UpdateColumns values from the model,
                                // execute, then reset the tag unless EditorConfig.IgnoreTagCheck
                                // is nonzero.
                                windowsDal.SetParameter(_Update, JW_Windows.UUID, aModel.UUID);
                                windowsDal.SetParameter(_Update, aModel, _UpdateColumns.ToArray());
                                windowsDal.ExecuteNonQuery(_Update);

                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    windowsDal.SetParameter(_ResetTag, JW_Windows.UUID, aModel.UUID);
                                    windowsDal.ExecuteNonQuery(_ResetTag);
                                }

                                Context._TreeStatus.Add(EDataType.Windows, aModel.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged and swallowed; the false _TaskResult is what the delegate in
                    // TrackURLByRow returns to TrackURLRunner.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// 追踪URL：各行的链接为模板的目标地址接上按本行计划名、单元名填值的条件，由 UrlWorker.LoadUrlRecords 逐批写回
        /// </summary>
        public static AdvEditResult TrackURLByRow(TaskCommand aComm, DBKey aKey, List<long> UUIDs, MConditionTemplate aTemplate)
        {
            // TrackURLRunner supplies the connection holder, tree status and edit result, and this
            // factory builds one UrlWorker for the whole run. _TaskTotalCount is the full UUIDs
            // count rather than a batch size, so progress spans all batches, and _UpdateTime is
            // taken once so every row gets the same LastUpdateTime.
            return TrackURLRunner.Run(aComm, aKey, UUIDs, (aDBHelper, aTreeStatus, aEditResult) =>
            {
                UrlWorker _Task = new UrlWorker()
                {
                    _TaskResult = true, _TaskTotalCount = UUIDs.Count, _UpdateTime = DateTime.Now,
                    _UpdateColumns = TrackURLRunner.Columns(aTemplate, JW_Windows.LastUpdateTime, JW_Windows.Tag, JW_Windows.LocalStatus),
                    Context = new UrlContext() { aComm = aComm, aKey = aKey, aTemplate = aTemplate, _DBHelper = aDBHelper, _TreeStatus = aTreeStatus, _EditResult = aEditResult }
                };
                // Each call runs LoadUrlRecords on one batch and returns _TaskResult; after a
                // failure, later calls return false without touching the database, while a
                // cancellation leaves the result true.
                return aIds => { _Task.LoadUrlRecords(aIds); return _Task._TaskResult; };
            });
        }
    }
}
