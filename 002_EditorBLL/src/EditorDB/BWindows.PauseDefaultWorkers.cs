/*
 * Holds the per-batch workers for bulk edits on window rows: pausing windows, setting one text or
 * image field with revalidation, and resetting default tags, plus the state a delete worker
 * carries. Each worker method takes a list of UUIDs, selects the matching rows, and prepares one
 * update command and one tag command that are reused for every row. For each row it fills an
 * MWindows model, changes it, stamps the update time, writes it back, and runs the tag command
 * when tag checking is on. It then records the row's group in the tree status and reports
 * progress. The _TaskResult flag, the progress counters and the context object live on the worker
 * instance. An exception clears _TaskResult, so later batches on the same instance return at once;
 * cancellation is checked before each batch and before each row.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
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
    /// <summary>
    /// 表[JW_Windows]的业务逻辑类。(window table business)
    /// </summary>
    public partial class BWindows
    {
        private sealed partial class DefaultTagState
        {
            /// <summary>
            /// Resets tags for every UUID in taskUuid with a single command built over the whole
            /// list on aConn. Any exception is logged and swallowed, and the method returns void,
            /// so the caller gets no sign that the reset failed.
            /// </summary>
            internal void ResetDefaultTags(List<long> taskUuid)
            {
                try
                {
                    DbCommand command = windowsDal.GetDefaultTagCommand(aConn, taskUuid);
                    windowsDal.ExecuteNonQuery(command);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// Inputs shared by every pause batch. aComm supplies the cancel flag and takes progress
        /// reports, _DBHelper.Conn is the connection all commands are built on, aData is the pause
        /// value written to each row, and _TreeStatus gathers the groups that were touched.
        /// </summary>
        private sealed class PauseContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public EPause aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Holds the mutable state of one pause run. PauseWindows is meant to be called once per
        /// UUID batch on the same instance, so the flag and counters carry over from batch to
        /// batch.
        /// </summary>
        private sealed class PauseWorkState
        {
            /// <summary>
            /// Stays true until a batch throws. Once it is false, every later call and every
            /// remaining row is skipped.
            /// </summary>
            public bool _TaskResult;
            /// <summary>
            /// The same array drives both the select and ReaderToModel, so the columns that are
            /// read and the columns that are mapped always match.
            /// </summary>
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            /// <summary>
            /// Kept as a field rather than a local so progress keeps counting across batches. It is
            /// increased through MyTools.CountIncrement by ref and reported against
            /// _TaskTotalCount.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PauseContext Context;

            internal void PauseWindows(List<long> taskUuid)
            {
                try
                {
                    // If an earlier batch failed, this batch does nothing at all and touches no
                    // rows.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    // The filter restricts the select to rows whose key, named by string-table
                    // entry 12488, is in taskUuid.
                    SqlWhere where = windowsDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.Get(12488), taskUuid);
                    wheres.Add(where);
                    DbCommand selectCommand = windowsDal.GetSelectCommand(Context._DBHelper.Conn, wheres, null, null, _SelectColumns);
                    // The update and tag commands are built once for the whole batch with 0L. The
                    // UUID parameter is then set again for each row before execution, so the
                    // commands are not rebuilt per row.
                    DbCommand updateCommand = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns);
                    DbCommand tagCommand = windowsDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0L);
                    // Returning from inside this block still disposes the reader. Rows written
                    // before a cancel or failure stay written.
                    using (DbDataReader reader = windowsDal.ExecuteReader(selectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // The flag and the cancel state are checked again for every row,
                                // so a long batch stops between rows rather than running to its
                                // end.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MWindows model = new MWindows();
                                ReaderToModel(reader, model, _SelectColumns);
                                // Only a Default tag is promoted to Update. Any other tag value is
                                // kept as it is.
                                if (model.Tag == ETagType.Default)
                                {
                                    model.Tag = ETagType.Update;
                                }
                                model.Pause = Context.aData;
                                model.LastUpdateTime = _UpdateTime;
                                // Both the key parameter and the model's values for _UpdateColumns
                                // must be set before the execute, because the command object is
                                // shared by all rows.
                                windowsDal.SetParameter(updateCommand, StringTable.StringTable.Get(12488), model.UUID);
                                windowsDal.SetParameter(updateCommand, model, _UpdateColumns);
                                windowsDal.ExecuteNonQuery(updateCommand);
                                // The tag command runs only when IgnoreTagCheck is exactly 0. Any
                                // other value skips it.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    windowsDal.SetParameter(tagCommand, StringTable.StringTable.Get(12488), model.UUID);
                                    windowsDal.ExecuteNonQuery(tagCommand);
                                }
                                // The group UUID of each changed row is handed to the tree status
                                // so the matching group can be marked as edited.
                                Context._TreeStatus.Add(EDataType.Windows, model.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Nothing here rolls back the rows already updated. Clearing _TaskResult only
                    // stops further rows and batches.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Inputs for the single-field edit. aColumn selects which field to overwrite, aData is the
        /// new value, and aKey is passed to ToValid when each row is revalidated.
        /// </summary>
        private sealed class DefaultEditState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public string aColumn;
            public string aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Mutable state of one field-edit run. Like PauseWorkState, it carries the result flag and
        /// the progress counters across batches.
        /// </summary>
        private sealed class DefaultWorkState
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DefaultEditState Context;

            /// <summary>
            /// Does the same select, update and tag cycle as PauseWindows, with two differences. It
            /// reads all columns, because null is passed for both the select columns and
            /// ReaderToModel. Between mapping and writing, it also sets one field and rebuilds the
            /// row's LocalStatus from a fresh validation.
            /// </summary>
            internal void UpdateFieldValues(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where = windowsDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.Get(12488), taskUuid);
                    wheres.Add(where);
                    DbCommand selectCommand = windowsDal.GetSelectCommand(Context._DBHelper.Conn, wheres, null, null, null);
                    // _UpdateColumns is converted to an array here for the command and again for
                    // every row when parameters are set.
                    DbCommand updateCommand = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
                    DbCommand tagCommand = windowsDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0L);
                    using (DbDataReader reader = windowsDal.ExecuteReader(selectCommand))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                MWindows model = new MWindows();
                                ReaderToModel(reader, model, null);

                                // aColumn is compared with sixteen string-table entries that map
                                // to Title1–4, Description1–4, Url1–4 and Image1–4. For example,
                                // if it equals entry 29028, only Title2 takes aData. If no entry
                                // matches, no field changes, but the row is still validated,
                                // stamped and written.
                                string column = Context.aColumn;
                                if (column == StringTable.StringTable.Get(28972))
                                {
                                    model.Title1 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29028))
                                {
                                    model.Title2 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29084))
                                {
                                    model.Title3 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29140))
                                {
                                    model.Title4 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(28988))
                                {
                                    model.Description1 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29044))
                                {
                                    model.Description2 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29100))
                                {
                                    model.Description3 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29156))
                                {
                                    model.Description4 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29016))
                                {
                                    model.Url1 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29072))
                                {
                                    model.Url2 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29128))
                                {
                                    model.Url3 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(29184))
                                {
                                    model.Url4 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(28908))
                                {
                                    model.Image1 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(28924))
                                {
                                    model.Image2 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(28940))
                                {
                                    model.Image3 = Context.aData;
                                }
                                else if (column == StringTable.StringTable.Get(28956))
                                {
                                    model.Image4 = Context.aData;
                                }

                                // Validation runs on the model after the new value is set, so the
                                // errors reflect the edited row. Each result becomes a
                                // LocalStatusModel that keeps only the column name and error code.
                                List<ValidResult> validResults = ToValid(Context.aKey, model);
                                List<LocalStatusModel> newStatus = null;
                                if (validResults != null && validResults.Count > 0)
                                {
                                    newStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult result in validResults)
                                    {
                                        LocalStatusModel status = new LocalStatusModel();
                                        status.ColumnName = result.ColumnName;
                                        status.ErrorCode = result.ErrorCode;
                                        newStatus.Add(status);
                                    }
                                }
                                // Merges the stored status with the new one. Stored entries whose
                                // ColumnName equals string-table entry 25334 are dropped in both
                                // branches, and the new errors are appended only when there are
                                // any. For example, say the stored status holds A, which matches,
                                // and B, which does not, and validation returns error C. The
                                // result is [B, C]. With no errors it is [B]. If only A was
                                // stored, the list ends up empty.
                                List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                if (newStatus != null && newStatus.Count > 0)
                                {
                                    if (localStatus == null)
                                    {
                                        localStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        localStatus.RemoveAll(ColumnMatchers.ColumnMatchCache01 ?? (ColumnMatchers.ColumnMatchCache01 = new Predicate<LocalStatusModel>(ColumnMatchers.Instance.MatchColumn01)));
                                    }
                                    localStatus.AddRange(newStatus);
                                }
                                else if (localStatus != null)
                                {
                                    localStatus.RemoveAll(ColumnMatchers.ColumnMatchCache02 ?? (ColumnMatchers.ColumnMatchCache02 = new Predicate<LocalStatusModel>(ColumnMatchers.Instance.MatchColumn02)));
                                }
                                // An empty or missing list is stored as an empty string rather
                                // than as serialized JSON of an empty array.
                                if (localStatus == null || localStatus.Count == 0)
                                {
                                    model.LocalStatus = "";
                                }
                                else
                                {
                                    model.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                }
                                // The tag is promoted, the update time stamped, and the row
                                // written in the same way as in the pause path.
                                if (model.Tag == ETagType.Default)
                                {
                                    model.Tag = ETagType.Update;
                                }
                                model.LastUpdateTime = _UpdateTime;
                                windowsDal.SetParameter(updateCommand, StringTable.StringTable.Get(12488), model.UUID);
                                windowsDal.SetParameter(updateCommand, model, _UpdateColumns.ToArray());
                                windowsDal.ExecuteNonQuery(updateCommand);
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    windowsDal.SetParameter(tagCommand, StringTable.StringTable.Get(12488), model.UUID);
                                    windowsDal.ExecuteNonQuery(tagCommand);
                                }
                                Context._TreeStatus.Add(EDataType.Windows, model.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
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
        /// Supplies the row filters used when merging LocalStatus. Each of the eighteen MatchColumn
        /// methods returns IsStatusColumn, so every predicate applies the same test.
        /// </summary>
        [Serializable]
        private sealed class ColumnMatchers
        {
            /// <summary>
            /// The single instance whose methods back the cached predicates.
            /// </summary>
            public static readonly ColumnMatchers Instance = new ColumnMatchers();
            /// <summary>
            /// Each cache starts null. The first RemoveAll that needs it creates the delegate and
            /// stores it, and later calls reuse that stored delegate.
            /// </summary>
            public static Predicate<LocalStatusModel> ColumnMatchCache01;
            public static Predicate<LocalStatusModel> ColumnMatchCache02;
            public static Predicate<LocalStatusModel> ColumnMatchCache03;
            public static Predicate<LocalStatusModel> ColumnMatchCache04;
            public static Predicate<LocalStatusModel> ColumnMatchCache05;
            public static Predicate<LocalStatusModel> ColumnMatchCache06;
            public static Predicate<LocalStatusModel> ColumnMatchCache07;
            public static Predicate<LocalStatusModel> ColumnMatchCache08;
            public static Predicate<LocalStatusModel> ColumnMatchCache09;
            public static Predicate<LocalStatusModel> ColumnMatchCache10;
            public static Predicate<LocalStatusModel> ColumnMatchCache11;
            public static Predicate<LocalStatusModel> ColumnMatchCache12;
            public static Predicate<LocalStatusModel> ColumnMatchCache13;
            public static Predicate<LocalStatusModel> ColumnMatchCache14;
            public static Predicate<LocalStatusModel> ColumnMatchCache15;
            public static Predicate<LocalStatusModel> ColumnMatchCache16;
            public static Predicate<LocalStatusModel> ColumnMatchCache17;
            public static Predicate<LocalStatusModel> ColumnMatchCache18;

            /// <summary>
            /// True only when the entry's ColumnName equals string-table entry 25334. Entries for
            /// any other column are never matched.
            /// </summary>
            private static bool IsStatusColumn(LocalStatusModel status)
            {
                return status.ColumnName == StringTable.StringTable.Get(25334);
            }

            internal bool MatchColumn01(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn02(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn03(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn04(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn05(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn06(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn07(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn08(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn09(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn10(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn11(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn12(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn13(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn14(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn15(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn16(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn17(LocalStatusModel status) { return IsStatusColumn(status); }
            internal bool MatchColumn18(LocalStatusModel status) { return IsStatusColumn(status); }
        }

        /// <summary>
        /// Inputs for a delete run: the task command for cancellation and progress, the DB helper,
        /// the key passed on for this table, and the tree status collector.
        /// </summary>
        private sealed class DeleteState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class DeleteWorkState
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteState Context;
        }
    }
}
