/*
 * Holds per-batch worker objects that edit rows of the mobile short sublinks table through
 * MobileShortSublinksDal. The two edit tasks take one batch of UUIDs, select the matching rows and
 * change each row in memory. They then write each row back with one update command built per
 * batch, optionally run the default-tag command, add the row's group to the shared tree status and
 * report progress. Context objects carry the connection, command and input data, while each task
 * object keeps its _TaskResult flag and counters between calls, so a failure in one batch makes
 * every later batch return at once.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// JW_MobileShortSublinks
    /// </summary>
    public partial class BMobileShortSublinks
    {
        private sealed partial class InactiveSublinkContext
        {
            /// <summary>
            /// Runs the conflict check for one parent UUID by wrapping it in a single-element list;
            /// any exception is logged and swallowed, so the caller gets no signal of failure.
            /// </summary>
            internal void InactiveSublink(long ParentUuid)
            {
                try
                {
                    ConflictValid(aConn, new List<long>() { ParentUuid });
                }
                catch (Exception exp)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
                }
            }
        }

        /// <summary>
        /// Bundles the connection and index list used to build the default-tag command.
        /// </summary>
        private sealed class DefaultTagContext
        {
            public DbConnection aConn;
            public List<long> aIndexs;

            /// <summary>
            /// Builds the default-tag command from aConn and aIndexs and executes it once; errors
            /// are only logged.
            /// </summary>
            internal void ResetTags(List<long> taskUuid)
            {
                try
                {
                    var tagCmd = MobileShortSublinksDal.GetDefaultTagCommand(aConn, aIndexs);
                    MobileShortSublinksDal.ExecuteNonQuery(tagCmd);
                }
                catch (Exception exp)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
                }
            }
        }

        /// <summary>
        /// Shared input for EditPauseTask: aComm supplies cancellation and progress reporting,
        /// _DBHelper supplies the connection, aData is the pause value written to every selected
        /// row, and _TreeStatus collects the groups touched.
        /// </summary>
        private sealed class EditPauseContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public EPause aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Applies one pause value to each row of a batch; its fields keep their values between
        /// calls to Run, so the flag and counters carry across batches.
        /// </summary>
        private sealed class EditPauseTask
        {
            /// <summary>
            /// Stays true until a batch throws; once false, Run returns at once for the rest of
            /// this batch and for every later batch.
            /// </summary>
            public bool _TaskResult;
            /// <summary>
            /// Columns read into the model; the same array is passed to ReaderToModel so the
            /// mapping matches the select.
            /// </summary>
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            /// <summary>
            /// Written to LastUpdateTime of every row, so all rows edited by this task share one
            /// timestamp.
            /// </summary>
            public DateTime _UpdateTime;
            /// <summary>
            /// Rows processed so far across all batches, reported against _TaskTotalCount; after
            /// two batches of 50 rows it reads 100.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public EditPauseContext Context;

            internal void Run(List<long> taskUuid)
            {
                try
                {
                    // Checked before any command is built, so a failed or cancelled run does no
                    // further database work.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }

                    var whereSelects = new List<SqlWhere>();

                    // Limits the select to rows whose key column is in this batch's UUID list.
                    var selectWhere = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    whereSelects.Add(selectWhere);

                    var selectCmd = MobileShortSublinksDal.GetSelectCommand(Context._DBHelper.Conn, whereSelects, null, null, _SelectColumns);

                    // The update and tag commands are built once per batch with placeholder keys 0
                    // and 0L and are rebound for each row, so one command serves the whole batch.
                    var updateCmd = MobileShortSublinksDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    var tagCmd = MobileShortSublinksDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0L);

                    using (var reader = MobileShortSublinksDal.ExecuteReader(selectCmd))
                    {
                        // A null reader is handled like an empty result: nothing is updated and
                        // the batch ends normally.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // Rechecked per row so cancellation or a failure takes effect
                                // mid-batch; rows already written stay written.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }

                                var _Enm = new MMobileShortSublinks();
                                BMobileShortSublinks.ReaderToModel(reader, _Enm, _SelectColumns);

                                // Only rows still tagged Default move to Update; a row carrying
                                // any other tag keeps it.
                                if (_Enm.Tag == ETagType.Default)
                                {
                                    _Enm.Tag = ETagType.Update;
                                }
                                _Enm.Pause = Context.aData;
                                _Enm.LastUpdateTime = _UpdateTime;
                                // Binds the row's UUID under the same string-table key used in the
                                // where clause, then binds the edited values for _UpdateColumns.
                                MobileShortSublinksDal.SetParameter(updateCmd, StringTable.StringTable.GetString(12488), _Enm.UUID);
                                MobileShortSublinksDal.SetParameter(updateCmd, _Enm, _UpdateColumns);
                                MobileShortSublinksDal.ExecuteNonQuery(updateCmd);

                                // The per-row tag command runs only when IgnoreTagCheck is 0; any
                                // other value skips it.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    MobileShortSublinksDal.SetParameter(tagCmd, StringTable.StringTable.GetString(12488), _Enm.UUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(tagCmd);
                                }

                                // Adds the row's group to the shared tree status; a group is added
                                // once per edited row, so it can be added more than once.
                                Context._TreeStatus.Add(EDataType.MobileShortSublinks, _Enm.GroupUUID);

                                // Increments the field by reference so the count persists across
                                // batches, then reports current against total.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Any exception ends this batch and clears _TaskResult, which stops all later
                    // batches.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Shared input for EditDefaultTask: aColumn picks which Text or Url field to overwrite,
        /// aData is the new value, and aKey is passed to validation.
        /// </summary>
        private sealed class EditDefaultContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public string aColumn;
            public string aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class EditDefaultTask
        {
            public bool _TaskResult;
            /// <summary>
            /// Column names written back; converted to an array each time they are bound.
            /// </summary>
            public List<string> _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public EditDefaultContext Context;

            internal void Run(List<long> taskUuid)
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

                    var whereSelects = new List<SqlWhere>();

                    var selectWhere = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    whereSelects.Add(selectWhere);

                    // Both the select and ReaderToModel receive null for the column list, keeping
                    // the read and the model mapping in step.
                    var selectCmd = MobileShortSublinksDal.GetSelectCommand(Context._DBHelper.Conn, whereSelects, null, null, null);

                    var updateCmd = MobileShortSublinksDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    var tagCmd = MobileShortSublinksDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0L);

                    using (var reader = MobileShortSublinksDal.ExecuteReader(selectCmd))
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

                                var _Enm = new MMobileShortSublinks();
                                BMobileShortSublinks.ReaderToModel(reader, _Enm, null);

                                // Compares aColumn with string-table entries in order and writes
                                // aData into the first matching Text or Url field; if none
                                // matches, the row keeps its values but is still revalidated,
                                // retagged and rewritten.
                                string column = Context.aColumn;
                                if (column == StringTable.StringTable.GetString(30130))
                                    _Enm.Text1 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30158))
                                    _Enm.Text2 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30186))
                                    _Enm.Text3 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30214))
                                    _Enm.Text4 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30242))
                                    _Enm.Text5 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30282))
                                    _Enm.Text6 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30322))
                                    _Enm.Text7 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30362))
                                    _Enm.Text8 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30402))
                                    _Enm.Text9 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30444))
                                    _Enm.Text10 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(29016))
                                    _Enm.Url1 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(29072))
                                    _Enm.Url2 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(29128))
                                    _Enm.Url3 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(29184))
                                    _Enm.Url4 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30256))
                                    _Enm.Url5 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30296))
                                    _Enm.Url6 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30336))
                                    _Enm.Url7 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30376))
                                    _Enm.Url8 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30416))
                                    _Enm.Url9 = Context.aData;
                                else if (column == StringTable.StringTable.GetString(30460))
                                    _Enm.Url10 = Context.aData;

                                // Revalidates the edited row and turns each ValidResult into a
                                // LocalStatusModel holding its column name and error code;
                                // validStatus stays null when validation returns nothing.
                                var _ValidResults = BMobileShortSublinks.ToValid(Context.aKey, _Enm);
                                List<LocalStatusModel> validStatus = null;
                                if (_ValidResults != null && _ValidResults.Count > 0)
                                {
                                    validStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult iter in _ValidResults)
                                    {
                                        LocalStatusModel tmp_Temp = new LocalStatusModel();
                                        tmp_Temp.ColumnName = iter.ColumnName;
                                        tmp_Temp.ErrorCode = iter.ErrorCode;
                                        validStatus.Add(tmp_Temp);
                                    }
                                }

                                // Merges with the stored status: when new errors exist, stored
                                // entries whose column name equals one fixed string-table entry
                                // are removed and the new errors appended; with no new errors
                                // those entries are still removed. For example, stored entries for
                                // that name and for column X plus two new errors give X and the
                                // two new ones.
                                var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Enm.LocalStatus);
                                if (validStatus != null && validStatus.Count > 0)
                                {
                                    if (localStatus == null)
                                        localStatus = new List<LocalStatusModel>();
                                    else
                                    {
                                        localStatus.RemoveAll(e => e.ColumnName == StringTable.StringTable.GetString(25334));
                                    }
                                    localStatus.AddRange(validStatus);
                                }
                                else if (localStatus != null)
                                {
                                    localStatus.RemoveAll(e => e.ColumnName == StringTable.StringTable.GetString(25334));
                                }

                                // A missing or empty list is stored as an empty string rather than
                                // as a serialized empty list.
                                if (localStatus == null || localStatus.Count == 0)
                                {
                                    _Enm.LocalStatus = "";
                                }
                                else
                                {
                                    _Enm.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                }

                                // Same rule as the pause task: only Default becomes Update.
                                if (_Enm.Tag == ETagType.Default)
                                {
                                    _Enm.Tag = ETagType.Update;
                                }
                                _Enm.LastUpdateTime = _UpdateTime;
                                MobileShortSublinksDal.SetParameter(updateCmd, StringTable.StringTable.GetString(12488), _Enm.UUID);
                                MobileShortSublinksDal.SetParameter(updateCmd, _Enm, _UpdateColumns.ToArray());
                                MobileShortSublinksDal.ExecuteNonQuery(updateCmd);

                                // As in the pause task, the tag command runs only when
                                // IgnoreTagCheck is 0.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    MobileShortSublinksDal.SetParameter(tagCmd, StringTable.StringTable.GetString(12488), _Enm.UUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(tagCmd);
                                }

                                Context._TreeStatus.Add(EDataType.MobileShortSublinks, _Enm.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Logs the exception and clears _TaskResult, so later batches return without
                    // touching the database.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exp);
                    _TaskResult = false;
                }
            }
        }
    }
}
