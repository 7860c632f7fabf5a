/*
 * Worker classes for the window table's batch jobs: error checking, copying a template row into
 * groups, restoring or deleting rows, moving data forward, re-adding rows and pasting. Each worker
 * takes a batch of UUIDs and selects the matching rows through windowsDal. For every row it first
 * checks its _TaskResult flag and the task's IsCancel flag, then writes to the database. It then
 * adds the row's group to the tree status and reports progress through the task command. A context
 * object carries the connection, task command, grid index and tree status. The worker carries the
 * run's flag, counters and column lists, so a failure in one call makes later calls on the same
 * worker return at once.
 */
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
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Editor.BLL.EditorDB
{
    public partial class BWindows
    {
        #region 错误检测模块功能

        #region 数据处理
        private sealed partial class DeleteWorkState
        {
            /// <summary>
            /// 多模块批量检测实现处理数据
            /// </summary>
            internal void ApplyUpdates(List<long> taskUuid)
            {
                // Any exception is logged and sets _TaskResult to false, which stops this batch
                // and makes later calls on this worker return before querying.
                try
                {
                    // Checked before any command is built, so a failed or cancelled run does no
                    // database work for this batch.
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;

                    // A single condition matching rows whose UUID is in taskUuid; an empty list
                    // simply yields no rows to process.
                    List<SqlWhere> _Where = new List<SqlWhere>();
                    var _OneWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, taskUuid);
                    _Where.Add(_OneWhere);

                    // Passes null for the column list where the other workers pass _SelectColumns,
                    // and ReaderToModel below is given null to match.
                    DbCommand _SelectComm = windowsDal.GetSelectCommand(Context._DBHelper.Conn, _Where, null, null, null);

                    // The update and default-tag commands are built once per batch with 0 as the
                    // UUID and reused for every row; the real UUID is bound per row before each
                    // execute.
                    DbCommand _UpdateComm = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand _DefaultTag = windowsDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader _Reader = windowsDal.ExecuteReader(_SelectComm))
                    {
                        // A null reader means nothing is updated, counted or reported for this
                        // batch.
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Re-checked per row so a cancel request or a failure recorded on
                                // this worker stops the batch between rows, leaving earlier rows
                                // already written.
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel) return;

                                MWindows _Data = new MWindows();
                                ReaderToModel(_Reader, _Data, null);
                                // The four fields are set empty before validation, so ToValid sees
                                // them empty, and the update writes them empty if they are among
                                // _UpdateColumns.
                                _Data.Description4 = string.Empty;
                                _Data.Image4 = string.Empty;
                                _Data.Title4 = string.Empty;
                                _Data.Url4 = string.Empty;

                                // Each validation result becomes a status entry holding only its
                                // column name and error code; no results leaves vData null.
                                List<ValidResult> vResult = ToValid(Context.aKey, _Data);
                                List<LocalStatusModel> vData = null;
                                if (vResult != null && vResult.Count > 0)
                                {
                                    vData = new List<LocalStatusModel>();
                                    foreach (var aResult in vResult)
                                    {
                                        LocalStatusModel aItem = new LocalStatusModel();
                                        aItem.ColumnName = aResult.ColumnName;
                                        aItem.ErrorCode = aResult.ErrorCode;
                                        vData.Add(aItem);
                                    }
                                }

                                // The row's stored status list; the merge below keeps entries that
                                // are not replaced by this check.
                                List<LocalStatusModel> _Json = JsonHelper.Deserialize<List<LocalStatusModel>>(_Data.LocalStatus);

                                #region  如果存在非法字符,处理异常
                                // With new errors, stored entries matching MatchColumn03 are
                                // dropped and the new ones appended, so repeated checks replace
                                // rather than pile up. A null stored list is started fresh.
                                if (vData != null && vData.Count > 0)
                                {
                                    if (_Json == null)
                                    {
                                        _Json = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        _Json.RemoveAll(ColumnMatchers.Instance.MatchColumn03);
                                    }
                                    _Json.AddRange(vData);

                                }
                                else
                                {
                                    // With no errors, only entries matching MatchColumn04 are
                                    // removed; a null stored list stays null.
                                    _Json?.RemoveAll(ColumnMatchers.Instance.MatchColumn04);
                                }

                                // A null or emptied list is saved as an empty string, not as a
                                // serialized empty array.
                                if (_Json == null || _Json.Count == 0)
                                {
                                    _Data.LocalStatus = "";
                                }
                                else
                                {
                                    _Data.LocalStatus = JsonHelper.SerializeObject(_Json);
                                }
                                #endregion

                                #region 如果是未登记的数据，将它强制改为新增状态
                                // An untouched (default) tag is marked changed, as the edit paths do; rows already tagged
                                // new, changed or deleted keep their tag through the check.
                                if (_Data.Tag == ETagType.Default)
                                {
                                    _Data.Tag = ETagType.Update;
                                }
                                #endregion

                                // Every row updated in this call gets the same _UpdateTime value
                                // rather than the time of its own write.
                                _Data.LastUpdateTime = _UpdateTime;

                                // The UUID is bound as the row key first, then the model's values
                                // for the update columns.
                                windowsDal.SetParameter(_UpdateComm, JW_Windows.UUID, _Data.UUID);
                                windowsDal.SetParameter(_UpdateComm, _Data, _UpdateColumns.ToArray());
                                windowsDal.ExecuteNonQuery(_UpdateComm);

                                //解决批量导入的文件夹下一部分文件会丢失Tag值问题
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    windowsDal.SetParameter(_DefaultTag, JW_Windows.UUID, _Data.UUID);
                                    windowsDal.ExecuteNonQuery(_DefaultTag);
                                }

                                // Records the group as touched so the tree can refresh its status.
                                Context._TreeStatus.Add(EDataType.Windows, _Data.GroupUUID);

                                // The counter is passed by ref to MyTools.CountIncrement, then the
                                // new count and the total are reported to the task.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is swallowed after logging; callers learn of it only through
                    // _TaskResult.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }
        #endregion
        #endregion

        #region 多模块批量复制数据到指定的分组
        /// <summary>
        /// Shared inputs for copying one template window (aData) into every selected group; aKey is
        /// used to generate new UUIDs.
        /// </summary>
        private sealed class AddState
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public MWindows aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Holds the run's success flag, progress counters and the group columns to read;
        /// CopyWindowRowHandler reaches these through its Parent field.
        /// </summary>
        private sealed class AddWorkState
        {
            public bool _TaskResult;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public SqlColumn[] _ParentSelectColumns;
            public AddState Context;

            /// <summary>
            /// Reads the selected groups and inserts one copy of Context.aData into each of them.
            /// </summary>
            internal void CopyGroupRows(List<long> taskUuid)
            {
                try
                {
                    // The handler is linked to this state before the checks, so it shares the same
                    // flag and counters the rest of the run sees.
                    CopyWindowRowHandler aHandler = new CopyWindowRowHandler();
                    aHandler.Parent = this;
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;

                    List<SqlWhere> _Where = new List<SqlWhere>();
                    // The condition is built by the Group DAL with the JW_Windows.UUID column
                    // constant and matched against the batch's UUIDs.
                    var _OneWhere = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, taskUuid);
                    _Where.Add(_OneWhere);

                    // The insert command is created once and stored on the handler, which rebinds
                    // it for each group row.
                    aHandler._InsertComm = windowsDal.GetInsertCommand(Context._DBHelper.Conn);
                    // BGroup.GetDataReader is handed aHandler.CopyRow as the callback that
                    // receives the group reader.
                    BGroup.GetDataReader(Context._DBHelper.Conn, _Where, null, null, aHandler.CopyRow, _ParentSelectColumns.ToArray());
                }
                catch (Exception ex)
                {
                    // Logged and flagged as in the other workers.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Turns each group row it reads into a new window row copied from the template.
        /// </summary>
        private sealed class CopyWindowRowHandler
        {
            public DbCommand _InsertComm;
            public AddWorkState Parent;

            internal void CopyRow(DbDataReader _Reader)
            {
                if (_Reader != null)
                {
                    // Each group row read adds one window, so selecting groups G1 and G2 yields
                    // two new rows, one in each group.
                    while (_Reader.Read())
                    {
                        // Rechecks the shared flag and cancel state through Parent before each
                        // insert.
                        if (!Parent._TaskResult) return;
                        if (Parent.Context.aComm.IsCancel) return;

                        MWindows _NewData = new MWindows();
                        // All template properties are copied first; the group, plan, ID and UUID
                        // fields are then overwritten from the group row.
                        ModelCopy.CopyProperties(Parent.Context.aData, _NewData);
                        _NewData.GroupID = MyConvert.ToLong(_Reader[JW_Group.ID]);
                        // The new row's GroupUUID is read from the group row's JW_Windows.UUID
                        // column.
                        _NewData.GroupUUID = MyConvert.ToLong(_Reader[JW_Windows.UUID]);
                        _NewData.PlanID = MyConvert.ToLong(_Reader[JW_Group.PlanID]);
                        _NewData.PlanUUID = MyConvert.ToLong(_Reader[JW_Group.PlanUUID]);
                        // ID is reset to 0 and a fresh UUID is taken from GuidFactory, so no copy
                        // reuses the template's identity.
                        _NewData.ID = 0;
                        _NewData.UUID = GuidFactory.GetGuid(Parent.Context.aKey);

                        // The whole model is bound to the insert command.
                        windowsDal.SetParameter(_InsertComm, _NewData);
                        windowsDal.ExecuteNonQuery(_InsertComm);
                        // The new UUID is registered in the grid index under its group right after
                        // the insert.
                        Parent.Context._GridAgent.Add(EDataType.Windows, _NewData.GroupUUID, _NewData.UUID);

                        #region 统计分析
                        Parent.Context._TreeStatus.Add(EDataType.Windows, _NewData.GroupUUID);
                        #endregion

                        // Progress uses the parent state's counters, so every group row inserted
                        // advances the same total.
                        MyTools.CountIncrement(ref Parent._TaskCurrentCount);
                        Parent.Context.aComm.ReportValue(Parent._TaskCurrentCount, Parent._TaskTotalCount, null);
                    }
                }
            }
        }
        #endregion

        #region 多模块批量还原
        /// <summary>
        /// Shared inputs for restoring or permanently removing a batch of windows.
        /// </summary>
        private sealed class RestoreDeleteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Restores rows or removes them for good depending on each row's tag, and collects the
        /// groups touched into _ParentDic.
        /// </summary>
        private sealed class RestoreOrDeleteWorker
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public RestoreDeleteContext Context;

            internal void RestoreOrDeleteRows(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;

                    List<SqlWhere> _Where = new List<SqlWhere>();
                    var _OneWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, taskUuid);
                    _Where.Add(_OneWhere);

                    // Only _SelectColumns are read, and ReaderToModel fills the model from the
                    // same list; the code below reads Tag, UUID and GroupUUID from that model.
                    DbCommand _SelectComm = windowsDal.GetSelectCommand(Context._DBHelper.Conn, _Where, null, null, _SelectColumns);

                    // Restore and delete commands are built once with 0 as the UUID and rebound
                    // per row.
                    DbCommand _RestoreComm = windowsDal.GetRestoreCommand(Context._DBHelper.Conn, 0);
                    DbCommand _DeleteComm = windowsDal.GetDeleteCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader _Reader = windowsDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel) return;

                                MWindows _Data = new MWindows();
                                ReaderToModel(_Reader, _Data, _SelectColumns);

                                #region 永久删除的数据直接物理删除
                                // A row tagged Delete is removed from the grid index and then
                                // deleted from the table; any other row runs the restore command.
                                if (_Data.Tag == ETagType.Delete)
                                {
                                    Context._GridAgent.Delete(EDataType.Windows, _Data.UUID);

                                    windowsDal.SetParameter(_DeleteComm, JW_Windows.UUID, _Data.UUID);
                                    windowsDal.ExecuteNonQuery(_DeleteComm);
                                }
                                else
                                {
                                    windowsDal.SetParameter(_RestoreComm, JW_Windows.UUID, _Data.UUID);
                                    windowsDal.ExecuteNonQuery(_RestoreComm);
                                }
                                #endregion
                                // The group UUID is both key and value, so a group reached by many
                                // rows is stored once.
                                _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;

                                #region 统计分析
                                Context._TreeStatus.Add(EDataType.Windows, _Data.GroupUUID);
                                #endregion

                                // Every row counts once, whether it was restored or deleted.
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
        #endregion

        #region 双链笔记模块功能

        #region 批量实现数据向前转移
        /// <summary>
        /// Shared inputs for moving a batch of windows forward.
        /// </summary>
        private sealed class TaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Deletes rows tagged Delete and marks every other row as changed, collecting the groups
        /// touched into _ParentDic.
        /// </summary>
        private sealed class DeleteState2
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public TaskContext Context;

            /// <summary>
            /// 多模块批量实现数据向前转移
            /// </summary>
            internal void UpdateOrDeleteRows(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;

                    List<SqlWhere> _Where = new List<SqlWhere>();
                    var _OneWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, taskUuid);
                    _Where.Add(_OneWhere);

                    DbCommand _SelectComm = windowsDal.GetSelectCommand(Context._DBHelper.Conn, _Where, null, null, _SelectColumns);

                    // The update writes only _UpdateColumns; the delete command removes the row
                    // outright.
                    DbCommand _UpdateComm = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand _DeleteComm = windowsDal.GetDeleteCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader _Reader = windowsDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel) return;

                                MWindows _Data = new MWindows();
                                ReaderToModel(_Reader, _Data, _SelectColumns);

                                #region 永久删除的数据直接物理删除
                                // Same delete path as the restore worker: the grid index entry
                                // goes first, then the table row.
                                if (_Data.Tag == ETagType.Delete)
                                {
                                    Context._GridAgent.Delete(EDataType.Windows, _Data.UUID);

                                    windowsDal.SetParameter(_DeleteComm, JW_Windows.UUID, _Data.UUID);
                                    windowsDal.ExecuteNonQuery(_DeleteComm);

                                }
                                else
                                {
                                    // Non-deleted rows are tagged Update and stamped with the
                                    // current time at each row's write.
                                    _Data.Tag = ETagType.Update;
                                    _Data.LastUpdateTime = DateTime.Now;

                                    windowsDal.SetParameter(_UpdateComm, JW_Windows.UUID, _Data.UUID);
                                    windowsDal.SetParameter(_UpdateComm, _Data, _UpdateColumns);
                                    windowsDal.ExecuteNonQuery(_UpdateComm);

                                }
                                #endregion
                                // Each group touched is recorded once, keyed by its UUID.
                                _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;

                                #region 统计分析
                                Context._TreeStatus.Add(EDataType.Windows, _Data.GroupUUID);
                                #endregion

                                // Counted and reported once per row on either path.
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
        #endregion

        #region 批量重新添加实现数据向前转移
        /// <summary>
        /// Shared inputs for re-adding windows; aKey is used to generate the copies' UUIDs.
        /// </summary>
        private sealed class ReAddContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Copies each selected row under a new UUID, then deletes the original if it is tagged
        /// Delete or marks it changed otherwise.
        /// </summary>
        private sealed class ReAddState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public ReAddContext Context;

            /// <summary>
            /// 多模块批量重新添加实现数据向前转移
            /// </summary>
            internal void ReAddRows(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) return;
                    if (Context.aComm.IsCancel) return;

                    List<SqlWhere> _Where = new List<SqlWhere>();
                    var _OneWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, taskUuid);
                    _Where.Add(_OneWhere);

                    DbCommand _SelectComm = windowsDal.GetSelectCommand(Context._DBHelper.Conn, _Where, null, null, _SelectColumns);

                    DbCommand _UpdateComm = windowsDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand _DeleteComm = windowsDal.GetDeleteCommand(Context._DBHelper.Conn, 0);

                    using (DbDataReader _Reader = windowsDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult) return;
                                if (Context.aComm.IsCancel) return;

                                MWindows _Data = new MWindows();
                                // The model supplies the plan and group values for the copy and
                                // the tag that decides what happens to the original.
                                ReaderToModel(_Reader, _Data, _SelectColumns);

                                // A new UUID is drawn for every row, so copying three rows yields
                                // three distinct new rows.
                                var vNewUUID = GuidFactory.GetGuid(Context.aKey);

                                // The copy command is built per row because each copy carries its
                                // own UUID, plan and group values from CopyValues.
                                DbCommand _RestoreComm = windowsDal.GetCopyCommand(Context._DBHelper.Conn, _Data.UUID, CopyValues(_Data.PlanUUID, _Data.PlanID, _Data.GroupUUID, _Data.GroupID, vNewUUID));
                                windowsDal.ExecuteNonQuery(_RestoreComm);
                                // The copy is registered in the grid index before the original is
                                // handled, so a Delete-tagged row leaves only its copy behind.
                                Context._GridAgent.Add(EDataType.Windows, _Data.GroupUUID, vNewUUID);

                                #region 永久删除的数据直接物理删除
                                // If the original is tagged Delete, it is removed from the grid
                                // index and the table; otherwise it stays and is tagged Update.
                                if (_Data.Tag == ETagType.Delete)
                                {
                                    Context._GridAgent.Delete(EDataType.Windows, _Data.UUID);

                                    windowsDal.SetParameter(_DeleteComm, JW_Windows.UUID, _Data.UUID);
                                    windowsDal.ExecuteNonQuery(_DeleteComm);

                                }
                                else
                                {
                                    _Data.Tag = ETagType.Update;
                                    _Data.LastUpdateTime = DateTime.Now;

                                    windowsDal.SetParameter(_UpdateComm, JW_Windows.UUID, _Data.UUID);
                                    windowsDal.SetParameter(_UpdateComm, _Data, _UpdateColumns);
                                    windowsDal.ExecuteNonQuery(_UpdateComm);

                                }
                                #endregion

                                #region 统计分析
                                // Unlike the other two workers, no parent-group dictionary is kept
                                // here; only the tree status is updated.
                                Context._TreeStatus.Add(EDataType.Windows, _Data.GroupUUID);
                                #endregion

                                // One progress step per original row, covering both its copy and
                                // its removal or update.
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
        #endregion

        #region 粘贴
        /// <summary>
        /// Holds the task command, connection, key for new UUIDs, grid index and tree status for a
        /// paste operation.
        /// </summary>
        private sealed class PasteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }
        #endregion
        #endregion
    }
}
