/*
 * Batch workers that add, restore, soft-delete or re-validate short-guide rows, one list of UUIDs
 * per call. Every Run method follows the same path: it returns at once if the shared _TaskResult
 * flag is false or the command is cancelled. It then builds a UUID IN-list filter, streams the
 * matching rows and writes each change through commands prepared once per batch. After each row it
 * registers the parent group for tree restyling and reports progress against _TaskTotalCount. Any
 * exception is logged and clears _TaskResult, so the remaining batches of the same task stop at
 * their first check instead of running.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using System.Data.Common;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Error;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 阶段说明 表 BLL
    /// </summary>
    public partial class BShortGuides
    {
        private sealed partial class EditDelete3And4TaskState
        {
            /// <summary>
            /// 内部更新任务(同方案下所有任务)
            /// </summary>
            /// <param name="taskUuid"></param>
            internal void RunUpdateBatch(List<long> taskUuid)
            {
                // The whole batch sits inside one try, so a failure on any row logs the error and
                // ends the batch. Rows already updated before the failure keep their changes.
                try
                {
                    // These checks come before any command is built, so a batch started after a
                    // failure or a cancel does no database work.
                    if (!_TaskResult) { return; }
                    if (Context.aComm.IsCancel) { return; }
                    List<SqlWhere> _Where = new List<SqlWhere>();
                    // The filter limits the select to the UUIDs handed to this batch, so each call
                    // touches only its own slice of the task.
                    var _Where2 = guideDal.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, taskUuid);
                    _Where.Add(_Where2);
                    //全部查询
                    var _SelectComm0 = guideDal.GetSelectCommand(Context._DBHelper.Conn, _Where, null, null, null);
                    // The update, select and tag commands are created once per batch. Only their
                    // parameters are reset for each row in the loop.
                    var _UpdateComm = ExtendAdRows.UpdateCommand(guideDal, Context._DBHelper.Conn, _UpdateColumns.ToArray());
                    var _UpdateDefaultTagComm = DefaultTagCommand(Context._DBHelper.Conn);
                    // The using block disposes the reader even when the loop returns early on
                    // failure or cancel.
                    using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm0))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // These checks repeat for every row, so a failure in another batch
                                // or a cancel stops this loop within one row.
                                if (!_TaskResult) { return; }
                                if (Context.aComm.IsCancel) { return; }
                                var _Model = new MShortGuides();
                                // A null column list is passed here, matching the select above,
                                // which was built without a column list.
                                ReaderToModel(_Reader, _Model, null);
                                // 这些字段会引起无意义的内容报错，强制清空(差补信息，根据阶段差补)
                                _Model.Title3 = string.Empty;
                                _Model.Text31 = string.Empty;
                                _Model.Text32 = string.Empty;
                                _Model.Text33 = string.Empty;
                                _Model.Text34 = string.Empty;

                                _Model.Url31 = string.Empty;
                                _Model.Url32 = string.Empty;
                                _Model.Url33 = string.Empty;
                                _Model.Url34 = string.Empty;

                                // The stage-4 fields are cleared in the same way as the stage-3
                                // fields above. Validation therefore never sees their stored
                                // values, and the update writes the empty values back for
                                // whichever of these columns are in _UpdateColumns.
                                _Model.Title4 = string.Empty;
                                _Model.Text41 = string.Empty;
                                _Model.Text42 = string.Empty;
                                _Model.Text43 = string.Empty;
                                _Model.Text44 = string.Empty;

                                _Model.Url41 = string.Empty;
                                _Model.Url42 = string.Empty;
                                _Model.Url43 = string.Empty;
                                _Model.Url44 = string.Empty;

                                //检查
                                List<ValidResult> results = ToValid(Context.aKey, _Model);
                                // errors stays null when validation returns nothing, which selects
                                // the else branch below.
                                List<LocalStatusModel> errors = null;
                                if (results != null && results.Count > 0)
                                {
                                    errors = new List<LocalStatusModel>();
                                    foreach (var re in results)
                                    {
                                        LocalStatusModel error = new LocalStatusModel();
                                        error.ColumnName = re.ColumnName;
                                        error.ErrorCode = re.ErrorCode;
                                        errors.Add(error);
                                    }

                                }
                                // LocalStatus holds a JSON list of earlier column errors.
                                // Deserialization can yield null, and both branches below handle
                                // that case.
                                List<LocalStatusModel> oldErrors = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);

                                if (errors != null && errors.Count > 0)
                                {
                                    if (oldErrors == null)
                                    {
                                        oldErrors = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // With fresh errors, the old entries that match
                                        // MatchesColumnC are removed and the new ones appended.
                                        // For example, if old holds [A, B] and only B matches, new
                                        // [X] gives [A, X]. Old entries that do not match survive.
                                        oldErrors.RemoveAll(ColumnNamePredicates.Instance.MatchesColumnC);
                                    }
                                    oldErrors.AddRange(errors);
                                }
                                else
                                {
                                    if (oldErrors != null)
                                    {
                                        // When validation passes, only the old entries that match
                                        // MatchesColumnD are dropped. Any other stored errors stay
                                        // in LocalStatus.
                                        oldErrors.RemoveAll(ColumnNamePredicates.Instance.MatchesColumnD);
                                    }
                                }

                                // 检查之后验证更改设为修改,且有更新样式的标志
                                if (oldErrors == null || oldErrors.Count==0)
                                {
                                    // An empty error list is stored as an empty string, not as a
                                    // serialized empty array.
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(oldErrors);
                                }
                                // Only the Default tag is promoted to Update. Rows already tagged
                                // Add or Delete keep their tag, so a new row is not reclassified
                                // as an edit.
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }
                                // All rows in the batch receive the same _UpdateTime, unlike the
                                // delete worker below, which stamps DateTime.Now on each row.
                                _Model.LastUpdateTime = _UpdateTime;
                                // The key parameter is set first, then the column values. Both
                                // must be set before each execution because the command object is
                                // reused.
                                guideDal.SetParameter(_UpdateComm, JW_ShortGuides.UUID, _Model.UUID);
                                guideDal.SetParameter(_UpdateComm, _Model, _UpdateColumns.ToArray());
                                guideDal.ExecuteNonQuery(_UpdateComm);
                                // The second tag command runs only when IgnoreTagCheck is 0. With
                                // any other value, only the main update is executed.
                                if (EditorConfig.IgnoreTagCheck==0)
                                {
                                    guideDal.SetParameter(_UpdateDefaultTagComm, JW_ShortGuides.UUID, _Model.UUID);
                                    guideDal.ExecuteNonQuery(_UpdateDefaultTagComm);
                                }

                                //修改树样式注册
                                Context._TreeStatus.Add(EDataType.ShortGuides, _Model.GroupUUID);

                                //报告
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // The counter is incremented through a ref helper, and the
                                // progress report uses the shared counter rather than a per-batch
                                // count.
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The exception is not rethrown. The failure is only visible through the log
                    // and the cleared flag.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Inputs shared by every add batch: the command for cancellation and progress, the
        /// connection, the template row, the key used to generate UUIDs, and the grid and tree
        /// registries.
        /// </summary>
        private sealed class AddContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public MShortGuides aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Holds the per-task state for adding copies of a template guide. The success flag and
        /// progress counters here are read and written by every batch and by its CopyInsertWriter.
        /// </summary>
        private sealed class AddTaskState
        {
            public bool _TaskResult;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// These columns are passed to the group reader. CopyGroupRows reads ID, UUID, PLANID
            /// and PLANUUID by name, so the list must include them.
            /// </summary>
            public SqlColumn[] _ParentSelectColumns;
            public AddContext Context;

            /// <summary>
            /// The UUID list filters the group rows read through BGroup. Each matching group gets
            /// one new guide built from the template.
            /// </summary>
            internal void RunCopyFromGroup(List<long> taskUuid)
            {
                try
                {
                    // A new writer is created for each batch, so each batch owns its insert
                    // command. Owner gives the writer access back to the shared flag, counters and
                    // context.
                    CopyInsertWriter _Writer = new CopyInsertWriter();
                    _Writer.Owner = this;
                    if (!_TaskResult) { return; }
                    if (Context.aComm.IsCancel) { return; }
                    List<SqlWhere> _Where = new List<SqlWhere>();
                    var _Where1 = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, taskUuid);
                    _Where.Add(_Where1);
                    //准备插入
                    _Writer._InsertComm = guideDal.GetInsertCommand(Context._DBHelper.Conn);
                    // The rows are consumed inside the CopyGroupRows callback rather than here.
                    // Exceptions raised in the callback reach the catch below only if
                    // GetDataReader lets them propagate.
                    BGroup.GetDataReader(Context._DBHelper.Conn, _Where, null, null, _Writer.CopyGroupRows, _ParentSelectColumns.ToArray());
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Callback target that turns each group row into an inserted guide, using the insert
        /// command and state set by its Owner.
        /// </summary>
        private sealed class CopyInsertWriter
        {
            public DbCommand _InsertComm;
            public AddTaskState Owner;

            internal void CopyGroupRows(DbDataReader _Reader)
            {
                if (_Reader != null)
                {
                    while (_Reader.Read())
                    {
                        // The cancel and failure checks run for each row, so an insert loop stops
                        // within one row once the shared flag drops.
                        if (!Owner._TaskResult) { return; }
                        if (Owner.Context.aComm.IsCancel) { return; }
                        var _Model = new MShortGuides();
                        //基础模板
                        _Model = ExtendAdRows.CopyOf(Owner.Context.aData);
                        // Column names are the upper-cased property names, for example
                        // nameof(MGroup.PlanUUID) becomes "PLANUUID".
                        _Model.GroupID = MyConvert.ToLong(_Reader[nameof(MGroup.ID).ToUpper()]);
                        _Model.GroupUUID = MyConvert.ToLong(_Reader[nameof(MGroup.UUID).ToUpper()]);
                        _Model.PlanID = MyConvert.ToLong(_Reader[nameof(MGroup.PlanID).ToUpper()]);
                        _Model.PlanUUID = MyConvert.ToLong(_Reader[nameof(MGroup.PlanUUID).ToUpper()]);
                        // ID is reset to 0 and a new UUID is generated from the key for every row.
                        // This keeps copies of the same template distinct.
                        _Model.ID = 0;
                        _Model.UUID = GuidFactory.GetGuid(Owner.Context.aKey);
                        guideDal.SetParameter(_InsertComm, _Model);
                        guideDal.ExecuteNonQuery(_InsertComm);
                        //添加定位器
                        Owner.Context._GridAgent.Add(EDataType.ShortGuides, _Model.GroupUUID, _Model.UUID);
                        Owner.Context._TreeStatus.Add(EDataType.ShortGuides, _Model.GroupUUID);
                        //报告
                        MyTools.CountIncrement(ref Owner._TaskCurrentCount);
                        Owner.Context.aComm.ReportValue(Owner._TaskCurrentCount, Owner._TaskTotalCount, null);
                    }
                }
            }
        }

        /// <summary>
        /// Inputs shared by restore batches: the command, the connection, and the grid and tree
        /// registries.
        /// </summary>
        private sealed class RestoreContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Per-task state for undoing edits: the failure flag, the progress counters, and the set
        /// of touched parent groups.
        /// </summary>
        private sealed class RestoreTaskState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            /// <summary>
            /// Both key and value are the group UUID, so the dictionary acts as a set. Assigning
            /// through the indexer makes repeated groups harmless.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public RestoreContext DeleteContext;

            /// <summary>
            /// For each selected row, rows tagged Add are physically deleted, and all other rows
            /// are passed to the restore command.
            /// </summary>
            internal void RunRestoreOrDelete(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) { return; }
                    if (DeleteContext.aComm.IsCancel) { return; }
                    List<SqlWhere> _Where = new List<SqlWhere>();
                    var _Where2 = guideDal.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, taskUuid);
                    _Where.Add(_Where2);
                    //全部查询
                    var _SelectComm = guideDal.GetSelectCommand(DeleteContext._DBHelper.Conn, _Where, null, null, _SelectColumns);
                    var _RestoreComm = RestoreCommand(DeleteContext._DBHelper.Conn);
                    var _DeleteComm = ExtendAdRows.DeleteCommand(guideDal, DeleteContext._DBHelper.Conn);
                    using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult) { return; }
                                if (DeleteContext.aComm.IsCancel) { return; }
                                var _Model = new MShortGuides();
                                ReaderToModel(_Reader, _Model, _SelectColumns);
                                //临时数据删除，否则均恢复
                                if (_Model.Tag == ETagType.Add)
                                {
                                    // The grid entry is removed before the row is deleted, so the
                                    // locator never points to a row that is gone.
                                    DeleteContext._GridAgent.Delete(EDataType.ShortGuides, _Model.UUID);
                                    guideDal.SetParameter(_DeleteComm, JW_ShortGuides.UUID, _Model.UUID);
                                    guideDal.ExecuteNonQuery(_DeleteComm);
                                }
                                else
                                {
                                    // Rows with any tag other than Add go through the restore
                                    // command, keyed by UUID alone.
                                    guideDal.SetParameter(_RestoreComm, JW_ShortGuides.UUID, _Model.UUID);
                                    guideDal.ExecuteNonQuery(_RestoreComm);
                                }
                                //父节点状态
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                //修改树样式注册
                                DeleteContext._TreeStatus.Add(EDataType.ShortGuides, _Model.GroupUUID);
                                //报告
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Progress is reported for every row, whether it was deleted or
                                // restored.
                                DeleteContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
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
        /// Inputs shared by delete batches. Its fields match RestoreContext.
        /// </summary>
        private sealed class DeleteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Per-task state for deleting guides. The same _UpdateColumns array builds the update
        /// command and supplies its parameter values, so the two always agree.
        /// </summary>
        private sealed class DeleteTaskState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// The field named UpdateContext holds the DeleteContext for this task.
            /// </summary>
            public DeleteContext UpdateContext;

            internal void RunUpdateOrDelete(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult) { return; }
                    if (UpdateContext.aComm.IsCancel) { return; }
                    List<SqlWhere> _Where = new List<SqlWhere>();
                    var _Where2 = guideDal.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, taskUuid);
                    _Where.Add(_Where2);
                    //全部查询
                    var _SelectComm = guideDal.GetSelectCommand(UpdateContext._DBHelper.Conn, _Where, null, null, _SelectColumns);
                    var _UpdateComm = ExtendAdRows.UpdateCommand(guideDal, UpdateContext._DBHelper.Conn, _UpdateColumns);
                    var _DeleteComm = ExtendAdRows.DeleteCommand(guideDal, UpdateContext._DBHelper.Conn);
                    using (DbDataReader _Reader = guideDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (!_TaskResult) { return; }
                                if (UpdateContext.aComm.IsCancel) { return; }
                                var _Model = new MShortGuides();
                                ReaderToModel(_Reader, _Model, _SelectColumns);
                                //临时数据删除，否则均手动修改
                                if (_Model.Tag == ETagType.Add)
                                {
                                    UpdateContext._GridAgent.Delete(EDataType.ShortGuides, _Model.UUID);
                                    guideDal.SetParameter(_DeleteComm, JW_ShortGuides.UUID, _Model.UUID);
                                    guideDal.ExecuteNonQuery(_DeleteComm);
                                }
                                else
                                {
                                    // Rows tagged other than Add are kept and marked Delete, so
                                    // the deletion is recorded as an update. Only rows tagged Add
                                    // are actually removed.
                                    _Model.Tag = ETagType.Delete;
                                    // Each soft-deleted row gets its own timestamp at the moment
                                    // it is processed.
                                    _Model.LastUpdateTime = DateTime.Now;
                                    guideDal.SetParameter(_UpdateComm, JW_ShortGuides.UUID, _Model.UUID);
                                    guideDal.SetParameter(_UpdateComm, _Model, _UpdateColumns);
                                    guideDal.ExecuteNonQuery(_UpdateComm);
                                }
                                //父节点状态
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                //修改树样式注册
                                UpdateContext._TreeStatus.Add(EDataType.ShortGuides, _Model.GroupUUID);
                                //报告
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                UpdateContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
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
        /// Context for a second delete variant. It adds the key used for generating identifiers to
        /// the fields of DeleteContext.
        /// </summary>
        private sealed class DeleteContext2
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class DeleteTaskState2
        {
            /// <summary>
            /// Shared success flag for the second delete variant. Like the other task states, it is
            /// cleared on failure so that later batches stop.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            /// <summary>
            /// The column names used both to build the update command and to set its parameters.
            /// </summary>
            public string[] _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// The context that supplies the connection, cancellation, key and registries to this
            /// variant's batches.
            /// </summary>
            public DeleteContext2 RunContext;
        }
    }
}
