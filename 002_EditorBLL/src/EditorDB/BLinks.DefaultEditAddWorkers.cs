/*
 * Two bulk operations over link records, each driven by a list of UUIDs. UpdateLinks reads each
 * selected link and writes the shared value into the one field named by the caller's column. It
 * then re-runs validation, merges the errors into the row's stored JSON status, stamps the row and
 * writes it back with a reused update command, reporting progress per row. ReadGroupRows instead
 * selects the matching groups and streams them to a callback state. That state holds one prepared
 * insert command and a back-reference to the AddState whose result flag and counters it can reach.
 * Both methods stop early when the result flag is already false or the command is cancelled, and
 * both turn an exception into a logged error plus a false flag.
 */
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.EditorDB;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.Common;
using System.Windows.Controls;
using System.Linq;
using System.Diagnostics;
using Pro.Common;
using System.Text.RegularExpressions;
using Editor.Domain.Config;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Web;
using Editor.DalSQLite.EditorDB;
using System.Windows.Media.Animation;
using Editor.DalSQLite.Basic;

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        private sealed partial class DefaultEditState
        {
            /// <summary>
            /// Rewrites every link whose UUID is in taskUuid; _TaskResult is the shared success
            /// flag, so a failure recorded before this call skips the whole method.
            /// </summary>
            internal void UpdateLinks(List<long> taskUuid)
            {
                try
                {
                    // A false flag means an earlier step failed, so no rows are touched.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    // Cancellation returns without clearing _TaskResult, unlike the exception path
                    // below.
                    if (Owner.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> _WhereList = new List<SqlWhere>();
                    // One query selects all target rows by UUID containment against the whole
                    // taskUuid list.
                    SqlWhere _Where = linksDal.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
                    _WhereList.Add(_Where);
                    DbCommand selectComm = linksDal.GetSelectCommand(Owner._DBHelper.Conn, _WhereList, null, null, null);
                    // The update and tag commands are built once before the loop and
                    // re-parameterised for each row; _UpdateColumns decides which model fields the
                    // update writes, so a field set in the switch reaches the database only if its
                    // column is in that list.
                    DbCommand dbComm = linksDal.GetUpdateCommand(Owner._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand tagComm = linksDal.GetDefaultTagCommand(Owner._DBHelper.Conn, 0);
                    using (DbDataReader r = linksDal.ExecuteReader(selectComm))
                    {
                        // A null reader is treated as no rows: nothing is written and no progress
                        // is reported.
                        if (r != null)
                        {
                            while (r.Read())
                            {
                                // Both checks repeat for every row so a failure or cancel stops
                                // mid-stream; rows handled before the stop have already been sent
                                // to the database.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Owner.aComm.IsCancel)
                                {
                                    return;
                                }
                                MLinks _LoopItem = new MLinks();
                                // Loading the current row first means fields not targeted by the
                                // edit keep their stored values when the model is written back.
                                ReaderToModel(r, _LoopItem, null);

                                // Owner.aColumn picks exactly one of the thirty field slots
                                // (DECE1-10, TEXT1-10, URL1-10) to receive Owner.aData; a name
                                // outside these cases leaves the model as read, yet the row is
                                // still validated, retagged and written.
                                switch (Owner.aColumn)
                                {
                                    case "DECE1":
                                        _LoopItem.Dece1 = Owner.aData;
                                        break;
                                    case "DECE2":
                                        _LoopItem.Dece2 = Owner.aData;
                                        break;
                                    case "DECE3":
                                        _LoopItem.Dece3 = Owner.aData;
                                        break;
                                    case "DECE4":
                                        _LoopItem.Dece4 = Owner.aData;
                                        break;
                                    case "DECE5":
                                        _LoopItem.Dece5 = Owner.aData;
                                        break;
                                    case "DECE6":
                                        _LoopItem.Dece6 = Owner.aData;
                                        break;
                                    case "DECE7":
                                        _LoopItem.Dece7 = Owner.aData;
                                        break;
                                    case "DECE8":
                                        _LoopItem.Dece8 = Owner.aData;
                                        break;
                                    case "DECE9":
                                        _LoopItem.Dece9 = Owner.aData;
                                        break;
                                    case "DECE10":
                                        _LoopItem.Dece10 = Owner.aData;
                                        break;
                                    case "TEXT1":
                                        _LoopItem.Text1 = Owner.aData;
                                        break;
                                    case "TEXT2":
                                        _LoopItem.Text2 = Owner.aData;
                                        break;
                                    case "TEXT3":
                                        _LoopItem.Text3 = Owner.aData;
                                        break;
                                    case "TEXT4":
                                        _LoopItem.Text4 = Owner.aData;
                                        break;
                                    case "TEXT5":
                                        _LoopItem.Text5 = Owner.aData;
                                        break;
                                    case "TEXT6":
                                        _LoopItem.Text6 = Owner.aData;
                                        break;
                                    case "TEXT7":
                                        _LoopItem.Text7 = Owner.aData;
                                        break;
                                    case "TEXT8":
                                        _LoopItem.Text8 = Owner.aData;
                                        break;
                                    case "TEXT9":
                                        _LoopItem.Text9 = Owner.aData;
                                        break;
                                    case "TEXT10":
                                        _LoopItem.Text10 = Owner.aData;
                                        break;
                                    case "URL1":
                                        _LoopItem.Url1 = Owner.aData;
                                        break;
                                    case "URL2":
                                        _LoopItem.Url2 = Owner.aData;
                                        break;
                                    case "URL3":
                                        _LoopItem.Url3 = Owner.aData;
                                        break;
                                    case "URL4":
                                        _LoopItem.Url4 = Owner.aData;
                                        break;
                                    case "URL5":
                                        _LoopItem.Url5 = Owner.aData;
                                        break;
                                    case "URL6":
                                        _LoopItem.Url6 = Owner.aData;
                                        break;
                                    case "URL7":
                                        _LoopItem.Url7 = Owner.aData;
                                        break;
                                    case "URL8":
                                        _LoopItem.Url8 = Owner.aData;
                                        break;
                                    case "URL9":
                                        _LoopItem.Url9 = Owner.aData;
                                        break;
                                    case "URL10":
                                        _LoopItem.Url10 = Owner.aData;
                                        break;
                                }

                                // Validation runs on the edited model; each result contributes
                                // only its column name and error code to a fresh status list,
                                // which stays null when nothing fails.
                                var _valids = ToValid(Owner.aKey, _LoopItem);
                                List<LocalStatusModel> _LoopItemLocalStatus = null;
                                if (_valids != null && _valids.Count > 0)
                                {
                                    _LoopItemLocalStatus = new List<LocalStatusModel>();
                                    foreach (var lid in _valids)
                                    {
                                        LocalStatusModel cLocalIndexModel = new LocalStatusModel();
                                        cLocalIndexModel.ColumnName = lid.ColumnName;
                                        cLocalIndexModel.ErrorCode = lid.ErrorCode;
                                        _LoopItemLocalStatus.Add(cLocalIndexModel);
                                    }
                                }

                                // Merge with the stored status: entries whose column name is
                                // "TEXT" are dropped, all other stored entries are kept, and the
                                // new entries are appended. Example: stored [{TEXT,e1},{URL1,e2}]
                                // plus new [{TEXT,e3}] gives [{URL1,e2},{TEXT,e3}]; with no new
                                // entries it gives [{URL1,e2}].
                                List<LocalStatusModel> dataSpindleTextLocalStatus = Editor.Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(_LoopItem.LocalStatus);
                                if (_LoopItemLocalStatus != null && _LoopItemLocalStatus.Count > 0)
                                {
                                    if (dataSpindleTextLocalStatus == null)
                                    {
                                        dataSpindleTextLocalStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        dataSpindleTextLocalStatus.RemoveAll(e => e.ColumnName == "TEXT");
                                    }
                                    dataSpindleTextLocalStatus.AddRange(_LoopItemLocalStatus);
                                }
                                else if (dataSpindleTextLocalStatus != null)
                                {
                                    dataSpindleTextLocalStatus.RemoveAll(e => e.ColumnName == "TEXT");
                                }
                                // An empty or missing merged list is stored as an empty string
                                // rather than as serialised "[]".
                                if (dataSpindleTextLocalStatus == null || dataSpindleTextLocalStatus.Count == 0)
                                {
                                    _LoopItem.LocalStatus = "";
                                }
                                else
                                {
                                    _LoopItem.LocalStatus = Editor.Domain.Common.JsonHelper.SerializeObject(dataSpindleTextLocalStatus);
                                }

                                // Only a Default tag is changed to Update; any other tag value is
                                // kept as it is.
                                if (_LoopItem.Tag == ETagType.Default)
                                {
                                    _LoopItem.Tag = ETagType.Update;
                                }
                                _LoopItem.LastUpdateTime = _UpdateTime;

                                // The UUID parameter identifies the target row; the next call
                                // fills the remaining parameters from the model for the
                                // _UpdateColumns list.
                                linksDal.SetParameter(dbComm, "UUID", _LoopItem.UUID);

                                linksDal.SetParameter(dbComm, _LoopItem, _UpdateColumns.ToArray());

                                linksDal.ExecuteNonQuery(dbComm);

                                // When IgnoreTagCheck is 0, the separate tag command runs for the
                                // same UUID after the update; any other value skips it.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    linksDal.SetParameter(tagComm, "UUID", _LoopItem.UUID);
                                    linksDal.ExecuteNonQuery(tagComm);
                                }

                                // Records the row's group under the links data type in the shared
                                // tree-status collector, once per row even when rows share a
                                // group.
                                Owner._TreeStatus.Add(EDataType.Links, _LoopItem.GroupUUID);

                                Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount); //进度数量加1

                                // Reports after each written row, e.g. 3 of 10 after the third row
                                // when the total is 10.
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and the flag is cleared so later steps stop; rows
                    // already written are not undone here.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Per-call inputs for the add path, grouped so AddState can reach them through Arguments.
        /// </summary>
        private sealed class AddContext
        {
            public Editor.Domain.Common.TaskCommand aComm;
            public Editor.BLL.Factory.DBHelper _DBHelper;
            public MLinks aData;
            public Editor.Domain.Common.DBKey aKey;
            public Editor.BLL.Factory.GridIndexFactory _GridAgent;
            public Editor.BLL.Factory.TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Mutable result flag, progress counters and column selection for one add run;
        /// GroupRowCallbackState reaches them through its Owner reference.
        /// </summary>
        private sealed class AddState
        {
            public bool _TaskResult;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public SqlColumn[] _ParentSelectColumns;
            public AddContext Arguments;

            /// <summary>
            /// Selects the groups whose UUID is in taskUuid and passes them to
            /// _CallbackState.InsertRows through the group reader, reading only
            /// _ParentSelectColumns.
            /// </summary>
            internal void ReadGroupRows(List<long> taskUuid)
            {
                try
                {
                    // The callback state is created and linked to this AddState before the checks;
                    // on an early return it is simply discarded.
                    GroupRowCallbackState _CallbackState = new GroupRowCallbackState();
                    _CallbackState.Owner = this;
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Arguments.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> _GroupWhereList = new List<SqlWhere>();
                    // The filter is built with the group DAL, so taskUuid is matched against group
                    // UUIDs here, not link UUIDs.
                    SqlWhere _GroupWhereList1 = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
                    _GroupWhereList.Add(_GroupWhereList1);
                    // The link insert command is built once for the call and stored on the
                    // callback state so InsertRows can reach it.
                    _CallbackState._InsertComm = linksDal.GetInsertCommand(Arguments._DBHelper.Conn);

                    //获取匹配的分组
                    BGroup.GetDataReader(Arguments._DBHelper.Conn, _GroupWhereList, null, null
                        , new IDbDataReaderCallBack(_CallbackState.InsertRows), _ParentSelectColumns.ToArray());
                }
                catch (Exception ex)
                {
                    // Any exception, including one raised inside the callback during reading, is
                    // logged and turns _TaskResult false.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        private sealed partial class GroupRowCallbackState
        {
            /// <summary>
            /// Insert command prepared in ReadGroupRows before the group reader starts.
            /// </summary>
            public DbCommand _InsertComm;
            /// <summary>
            /// Back-reference through which the callback reaches the run's flag, counters and
            /// Arguments.
            /// </summary>
            public AddState Owner;
        }
    }
}
