/*
 * Applies team-task changes to rows of the PC short-sublink table, working through task keys in
 * blocks of `_BlockSize` via ForEachTools. For each key, one method sets a pause value on the
 * matching rows, and another writes one text or URL field, revalidates it and rebuilds the row's
 * LocalStatus JSON. Both then mark the row as updated, stamp the update time and record the row's
 * group in the tree-status collector. The two smaller methods reset default tags per index block
 * or run ConflictValid for one parent. All four log exceptions through the service locator instead
 * of rethrowing them.
 */
using Editor.DalInterface.Basic;
using Pro.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.Common;
using Editor.Domain.Error;
using System.Web;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        // 查询【PC短链表】团队任务关联需要处理的数据行
        private void SelectTaskDataPCShortSublinks(Domain.Common.TaskCommand aComm, Factory.DBHelper _DBHelper, Editor.Domain.CommEnum.EPause aData, SqlColumn[] _SelectColumns, string[] _UpdateColumns, DateTime _UpdateTime, int _TaskCurrentCount, int _TaskTotalCount, List<Domain.EditorDB.MTaskNewLink> _TaskDatas, bool _TaskResult, Editor.BLL.Factory.TreeEditStatusFactory _TreeStatus)
        {
            #region 查询解析：【PC短链表】团队任务关联需要处理的数据行
            ForEachTools.TaskKeyList(_TaskDatas, this._BlockSize, (taskUuid) =>
            {
                try
                {
                    // Both guards run before any command is built, so once a failure or
                    // cancellation is seen, the callbacks for the remaining key blocks return
                    // without touching the database.
                    if (!_TaskResult) { return; }
                    if (aComm.IsCancel) { return; }

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    // The select is restricted to the UUID column matched against the key value(s)
                    // handed to this callback by TaskKeyList, so each invocation touches only its
                    // own block of rows.
                    SqlWhere wheret = dal.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, taskUuid);
                    wheres.Add(wheret);
                    DbCommand comm = dal.GetSelectCommand(_DBHelper.Conn, wheres, null, null, _SelectColumns);
                    // The update and default-tag commands are created once per block with a
                    // placeholder key of 0. The real row UUID is bound to them inside the loop, so
                    // the same command objects are reused for every row read.
                    DbCommand commUpdate = dal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand commDefaultTag = dal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                    using (var reader = dal.ExecuteReader(comm))
                    {
                        // A null reader is treated as "no rows" and the block is skipped silently.
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // The flags are checked again per row, so a cancellation takes
                                // effect in the middle of a block rather than only between blocks.
                                if (!_TaskResult) { return; }
                                if (aComm.IsCancel) { return; }

                                MPCShortSublinks msg = new MPCShortSublinks();
                                // Only the columns in `_SelectColumns` are loaded, so
                                // `_UpdateColumns` should be a subset of them; otherwise the
                                // update would write unset model values.
                                ReaderToModel(reader, msg, _SelectColumns);
                                // Only a Default tag is promoted to Update; rows already carrying
                                // another tag keep it, so their existing state is not overwritten.
                                if (msg.Tag == Editor.Domain.CommEnum.ETagType.Default)
                                {
                                    msg.Tag = Editor.Domain.CommEnum.ETagType.Update;
                                }
                                msg.Pause = aData;
                                msg.LastUpdateTime = _UpdateTime;
                                // The key parameter is bound first, and then the listed update
                                // columns are copied from the model into the same command before
                                // it executes.
                                dal.SetParameter(commUpdate, JW_PCShortSublinks.UUID, msg.UUID);
                                dal.SetParameter(commUpdate, msg, _UpdateColumns);
                                dal.ExecuteNonQuery(commUpdate);
                                // When IgnoreTagCheck is 0, the default-tag command runs for this
                                // row right after its update; with any other value, the tag step
                                // is skipped.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    dal.SetParameter(commDefaultTag, JW_PCShortSublinks.UUID, msg.UUID);
                                    dal.ExecuteNonQuery(commDefaultTag);
                                }
                                // The row's GroupUUID is recorded so the tree view can refresh the
                                // groups that changed.
                                _TreeStatus.Add(EDataType.PCShortSublinks, msg.GroupUUID);
                                // `_TaskCurrentCount` is this method's own copy, so the progress
                                // reported counts rows from the starting value passed in, not a
                                // shared counter.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // This clears the flag captured by the lambda, which makes the guards in later
                    // callbacks of this call return early; the exception itself is only logged.
                    _TaskResult = false;
                }
            });
            #endregion
        }
        // 查询【PC短链表】团队任务关联需要处理的数据行
        private void SelectTaskDefaultTagPCShortSublinks(DbConnection aConn, List<long> aIndexs)
        {
            // Each index block gets its own default-tag command built with that block's value.
            ForEachTools.TaskDefaultTagList(aIndexs, this._BlockSize, (taskUuid) =>
            {
                try
                {
                    DbCommand commDefaultTag = dal.GetDefaultTagCommand(aConn, taskUuid);
                    // A failure is logged and swallowed, so the remaining blocks are still
                    // processed.
                    dal.ExecuteNonQuery(commDefaultTag);
                }
                catch (Exception ex)
                {

                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            });
        }
        // 查询【PC短链表】团队任务关联需要处理的数据行
        private void SelectTaskCancelPCShortSublinks(DbConnection aConn, long ParentUuid)
        {
            try
            {
                // The single parent UUID is wrapped in a one-element list for ConflictValid. Any
                // exception is logged and not propagated to the caller.
                ConflictValid(aConn, new List<long>() { ParentUuid });
            }
            catch (Exception ex)
            {

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        // 查询【PC短链表】团队任务关联需要处理的数据行
        private void SelectTaskRevokePCShortSublinks(Domain.Common.TaskCommand aComm, Factory.DBHelper _DBHelper, string _UpdateColumn, string _UpdateData, DBKey _Key, List<string> _UpdateColumns, DateTime _UpdateTime, int _TaskCurrentCount, int _TaskTotalCount, List<Domain.EditorDB.MTaskNewLink> _TaskDatas, bool _TaskResult, Editor.BLL.Factory.TreeEditStatusFactory _TreeStatus)
        {
            #region 查询解析：【PC短链表】团队任务关联需要处理的数据行
            ForEachTools.TaskKeyList(_TaskDatas, this._BlockSize, (taskUuid) =>
            {
                try
                {
                    // The same early-exit guards as in the pause update stop work after a failure
                    // or cancellation.
                    if (!_TaskResult) { return; }
                    if (aComm.IsCancel) { return; }

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere wheret = dal.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, taskUuid);
                    wheres.Add(wheret);

                    // Passing null as the column list selects and loads every column. The full
                    // model is needed here because ToValid checks the whole row, not just the
                    // changed field.
                    DbCommand comm = dal.GetSelectCommand(_DBHelper.Conn, wheres, null, null, null);
                    DbCommand commUpdate = dal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand commDefaultTag = dal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                    using (var reader = dal.ExecuteReader(comm))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                if (!_TaskResult) { return; }
                                if (aComm.IsCancel) { return; }

                                MPCShortSublinks msg = new MPCShortSublinks();
                                ReaderToModel(reader, msg, null);
                                List<ValidResult> vagS;
                                // Exactly one field is overwritten, chosen by column name. A name
                                // outside Text1–Text10 and Url1–Url10 leaves the model unchanged,
                                // but it is still validated and saved.
                                switch (_UpdateColumn)
                                {
                                    case JW_PCShortSublinks.Text1:
                                        msg.Text1 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Text2:
                                        msg.Text2 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Text3:
                                        msg.Text3 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Text4:
                                        msg.Text4 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Text5:
                                        msg.Text5 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Text6:
                                        msg.Text6 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Text7:
                                        msg.Text7 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Text8:
                                        msg.Text8 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Text9:
                                        msg.Text9 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Text10:
                                        msg.Text10 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url1:
                                        msg.Url1 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url2:
                                        msg.Url2 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url3:
                                        msg.Url3 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url4:
                                        msg.Url4 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url5:
                                        msg.Url5 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url6:
                                        msg.Url6 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url7:
                                        msg.Url7 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url8:
                                        msg.Url8 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url9:
                                        msg.Url9 = _UpdateData;
                                        break;
                                    case JW_PCShortSublinks.Url10:
                                        msg.Url10 = _UpdateData;
                                        break;
                                }
                                // Validation errors are turned into column/error-code pairs that
                                // will be stored in LocalStatus.
                                vagS = ToValid(_Key, msg);
                                List<LocalStatusModel> localStatusBulltShouldSets = null;
                                if (vagS != null && vagS.Count > 0)
                                {
                                    localStatusBulltShouldSets = new List<LocalStatusModel>();
                                    foreach (var item in vagS)
                                    {
                                        LocalStatusModel status = new LocalStatusModel();
                                        status.ColumnName = item.ColumnName;
                                        status.ErrorCode = item.ErrorCode;
                                        localStatusBulltShouldSets.Add(status);
                                    }
                                }
                                // The stored LocalStatus is parsed as a list of column/error
                                // entries; a null result means the row had none.
                                var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(msg.LocalStatus);
                                if (localStatusBulltShouldSets != null && localStatusBulltShouldSets.Count > 0)
                                {
                                    if (localStatus == null)
                                    {
                                        localStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // Existing Text1 entries are dropped before the new
                                        // results are appended. For example, stored
                                        // [{Text1,a},{Url2,b}] with a new result [{Text1,c}]
                                        // becomes [{Url2,b},{Text1,c}].
                                        localStatus.RemoveAll((e) => e.ColumnName == JW_PCShortSublinks.Text1);
                                    }
                                    localStatus.AddRange(localStatusBulltShouldSets);
                                }
                                else if (localStatus != null)
                                {
                                    // With no new validation errors, only the Text1 entries are
                                    // cleared; entries for other columns stay in place.
                                    localStatus.RemoveAll((e) => e.ColumnName == JW_PCShortSublinks.Text1);
                                }
                                // An empty list is stored as an empty string rather than as "[]".
                                // For example, stored [{Text1,a}] with no new errors ends up as
                                // "".
                                if (localStatus == null || localStatus.Count == 0)
                                {
                                    msg.LocalStatus = "";
                                }
                                else
                                {
                                    msg.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                }


                                // After LocalStatus is rebuilt, the tag is promoted, the time is
                                // stamped and the row is written, as in the pause update. Here
                                // `_UpdateColumns` is converted to an array for each row.
                                if (msg.Tag == Editor.Domain.CommEnum.ETagType.Default)
                                {
                                    msg.Tag = Editor.Domain.CommEnum.ETagType.Update;
                                }
                                msg.LastUpdateTime = _UpdateTime;
                                dal.SetParameter(commUpdate, JW_PCShortSublinks.UUID, msg.UUID);
                                dal.SetParameter(commUpdate, msg, _UpdateColumns.ToArray());
                                dal.ExecuteNonQuery(commUpdate);
                                // The default-tag step follows the same IgnoreTagCheck rule as in
                                // the pause update.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    dal.SetParameter(commDefaultTag, JW_PCShortSublinks.UUID, msg.UUID);
                                    dal.ExecuteNonQuery(commDefaultTag);
                                }
                                _TreeStatus.Add(EDataType.PCShortSublinks, msg.GroupUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Progress is reported after every written row, using this
                                // method's local counter against the total passed in.
                                aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // The captured result flag is cleared so that later key blocks in this call
                    // are skipped; the error is only logged.
                    _TaskResult = false;
                }
            });
            #endregion
        }
    }
}
