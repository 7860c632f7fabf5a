/*
 * Applies batch keyword edits to short sublink records. Each run method takes one batch of record
 * UUIDs and selects those rows, lets a per-job edit routine change each model, and writes the
 * result back, either as a new backed-up row or as an in-place update of chosen columns. The three
 * run methods take the same path: check the shared failure flag and cancellation, select the
 * batch, then for each row edit, stamp, revalidate, merge local status, persist, record touched
 * groups and report progress. Each job keeps counters, the failure flag and a parent-group
 * dictionary across the batches it runs, while a context object holds the task command,
 * connection, edit settings and the result and refresh collectors. A batch does work only while
 * the failure flag is true, so it must be true before the first batch, and an exception in any
 * batch clears it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {

        #region 成批修改-插入关键词

        private sealed partial class WordInsertJob
        {
            /// <summary>
            /// Handles one batch of UUIDs for the insert-keyword edit, reading its settings from
            /// Context and sharing counters, the failure flag and _ParentDic with every other batch
            /// run through the same job instance.
            /// </summary>
            internal void RunDeleteBatch(List<long> taskUuid)
            {
                try
                {
                    // When an earlier batch has failed, _TaskResult is false and this batch
                    // returns at once, without a query and without moving the progress counters.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    // Cancellation is checked before any command is built, so a cancelled task
                    // starts no new select.
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _WP = new List<SqlWhere>();
                    // The batch is selected with a contains condition on the column named by
                    // string-table entry 12488, built from the whole taskUuid list; the same
                    // column name is used below to bind the key of each update.
                    SqlWhere _WPUUID = dal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    _WP.Add(_WPUUID);
                    // Only the UUID condition filters this select; the other three arguments are
                    // passed as null.
                    DbCommand _UCmd = dal.GetSelectCommand(Context._DBHelper.Conn, _WP, null, null, null);

                    // The write command is chosen once per batch and reused for every row: a full
                    // insert in backup mode, otherwise an update limited to _UpdateColumns. The
                    // per-row code below must fill parameters to match whichever command was built
                    // here.
                    DbCommand _BakCmd = Context.aData.NeedBackup ? dal.GetInsertCommand(Context._DBHelper.Conn) : dal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    // The tag command is built for every batch, even when IgnoreTagCheck later
                    // keeps it from running.
                    DbCommand _TagCmd = dal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    // The reader is disposed when the batch ends, including the early return on
                    // cancellation.
                    using (DbDataReader _DR = dal.ExecuteReader(_UCmd))
                    {
                        // A null reader means no rows are processed and no progress is reported
                        // for this batch.
                        if (_DR != null)
                        {

                            while (_DR.Read())
                            {
                                // Inside this call _TaskResult is only set false in the catch,
                                // which has already left the loop, so this break fires only when
                                // something outside this call clears the flag; rows already
                                // written remain written.
                                if (!_TaskResult)
                                {
                                    //任务执行失败，跳出循环
                                    break;
                                }

                                // A cancel returns straight away, so the unread rows of this batch
                                // are never counted toward progress.
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                //变更内容，根据实际情况进行处理
                                MPCShortSublinks _Model = new MPCShortSublinks();
                                // The model is filled from the current reader row before any edit
                                // is applied to it.
                                ReaderToModel(_DR, _Model, null);
                                // A false result means the row does not meet the edit's
                                // conditions. It still counts toward progress but not toward
                                // SuccessCount: with 10 rows of which 3 return false,
                                // _TaskCurrentCount rises by 10 and SuccessCount by 7.
                                if (!InsertWordIntoColumns(_Model, Context.aData))
                                {//不满足条件时，增加进度值，跳过后续相关操作
                                    //添加计数
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    //设置任务进度
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                // Backup mode prepares the edited model for insertion as a new
                                // row: SetAddDefault with the key first, then UpdateRepeat when
                                // needed, then UpdateBak, in that order.
                                if (Context.aData.NeedBackup)
                                {
                                    //设置新增的默认值
                                    SetAddDefault(Context.aKey, _Model);

                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }

                                    UpdateBak(_Model);
                                }
                                else
                                {
                                    // In-place updates stamp the job-wide _UpdateTime, so every
                                    // row updated by this job gets the same LastUpdateTime.
                                    _Model.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }
                                }

                                // Validation runs after every edit and stamp, so its results
                                // describe the values that are about to be written.
                                List<ValidResult> _Valid = ToValid(Context.aKey, _Model);

                                List<LocalStatusModel> _LocalStatus = null;
                                // Each validation result becomes one local status entry holding
                                // only its column name and error code.
                                if (_Valid != null && _Valid.Count > 0)
                                {
                                    _LocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult item in _Valid)
                                    {
                                        LocalStatusModel _Item = new LocalStatusModel();
                                        _Item.ColumnName = item.ColumnName;
                                        _Item.ErrorCode = item.ErrorCode;
                                        _LocalStatus.Add(_Item);
                                    }

                                }

                                // The existing status is read from the JSON stored in LocalStatus,
                                // and may yield null.
                                List<LocalStatusModel> _LocalStatuses = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                // Merge example: stored entries for columns A and B, Coloums
                                // holding B, and a new error on B give A plus the new B. With no
                                // new errors only A is left, and if nothing is left the field
                                // becomes empty.
                                if (_LocalStatus != null && _LocalStatus.Count > 0)
                                {
                                    if (_LocalStatuses == null)
                                    {
                                        _LocalStatuses = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // Only entries whose column is in aData.Coloums are
                                        // replaced; statuses on other columns are kept as they
                                        // were.
                                        _LocalStatuses.RemoveAll(p => Context.aData.Coloums.Contains(p.ColumnName));
                                    }

                                    _LocalStatuses.AddRange(_LocalStatus);
                                }
                                else
                                {
                                    if (_LocalStatuses != null)
                                    {
                                        // No new errors, so stale entries for the edited columns
                                        // are dropped and the others stay.
                                        _LocalStatuses.RemoveAll(p => Context.aData.Coloums.Contains(p.ColumnName));
                                    }
                                }

                                if (_LocalStatuses == null || _LocalStatuses.Count == 0)
                                {
                                    // An empty merged list is stored as an empty string instead of
                                    // a serialized empty array.
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_LocalStatuses);
                                }

                                // Only the Default tag is moved to Update; any other tag is kept
                                // unchanged.
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }

                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    // The group UUID is both key and value, so rows of the same
                                    // group leave one entry; the ConcurrentDictionary indexer also
                                    // accepts writes from concurrent callers.
                                    _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                }
                                if (Context.aData.NeedBackup)
                                {
                                    // The insert takes all of its parameter values from the model.
                                    dal.SetParameter(_BakCmd, _Model);
                                    dal.ExecuteNonQuery(_BakCmd);
                                }
                                else
                                {
                                    // The update binds the key first and then only the
                                    // _UpdateColumns values, so other stored columns are left
                                    // untouched.
                                    dal.SetParameter(_BakCmd, StringTable.StringTable.GetString(12488), _Model.UUID);
                                    dal.SetParameter(_BakCmd, _Model, _UpdateColumns.ToArray());
                                    dal.ExecuteNonQuery(_BakCmd);
                                    // The tag command runs only when IgnoreTagCheck is 0, and it
                                    // is keyed on the same UUID as the update.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        dal.SetParameter(_TagCmd, StringTable.StringTable.GetString(12488), _Model.UUID);
                                        dal.ExecuteNonQuery(_TagCmd);
                                    }
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    // Only rows inserted in backup mode are registered with the
                                    // grid index, by group and UUID.
                                    Context._GridAgent.Add(EDataType.PCShortSublinks, _Model.GroupUUID, _Model.UUID);
                                }

                                // Every written row marks its group in the tree edit status,
                                // whatever the mode.
                                Context._TreeStatus.Add(EDataType.PCShortSublinks, _Model.GroupUUID);

                                //添加计数
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                //设置任务进度
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                                //添加成功修改的数量信息
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and clears _TaskResult, which ends this batch and
                    // makes all later batches return at their first check; rows written before the
                    // exception are not undone here.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        #endregion


        #region 成批修改-删除关键词

        /// <summary>
        /// Shared settings and collectors for the delete-keyword batch edit: the task command for
        /// cancel and progress, the connection helper, the delete edit model with its backup flag
        /// and column list, the key used for defaults and validation, and the grid, tree and result
        /// collectors that RunEditBatch writes to.
        /// </summary>
        private sealed class ShortLinkDeleteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordDeleteEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Holds the state of one delete-keyword job. RunEditBatch is called on the same instance
        /// for each batch, so counters, the failure flag and _ParentDic build up across batches,
        /// and Owner must be set before the first call.
        /// </summary>
        private sealed class ShortLinkEditJob
        {
            /// <summary>
            /// Must start true; any failing batch sets it false and every later batch then skips
            /// its work.
            /// </summary>
            public bool _TaskResult;//多线程更新的状态
            /// <summary>
            /// Used both to build the update command and to bind its values, so the two uses always
            /// see the same columns.
            /// </summary>
            public List<string> _UpdateColumns;
            /// <summary>
            /// Raised for skipped rows and written rows alike, so progress reaches the total even
            /// when rows are skipped.
            /// </summary>
            public int _TaskCurrentCount;//记录执行的数量
            /// <summary>
            /// The denominator passed to ReportValue with _TaskCurrentCount.
            /// </summary>
            public int _TaskTotalCount;//记录需要执行的总量
            /// <summary>
            /// When true, each edited row goes through UpdateRepeat and its group is added to
            /// _ParentDic even outside backup mode.
            /// </summary>
            public bool _NeedRepeat;//是否重复
            /// <summary>
            /// Assigned as LastUpdateTime only on the in-place update path; this code does not
            /// assign it to backup rows.
            /// </summary>
            public DateTime _UpdateTime;
            /// <summary>
            /// Filled when _NeedRepeat or NeedBackup is true, with each group UUID as both key and
            /// value.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;//保存所有修改过状态的父类的UUID
            public ShortLinkDeleteContext Owner;

            /// <summary>
            /// Follows the same path as RunDeleteBatch, but reads every setting through Owner and
            /// edits rows with DeleteWordFromColumns and the delete edit model.
            /// </summary>
            internal void RunEditBatch(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Owner.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _WP = new List<SqlWhere>();
                    SqlWhere _WPUUID = dal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    _WP.Add(_WPUUID);
                    DbCommand _UCmd = dal.GetSelectCommand(Owner._DBHelper.Conn, _WP, null, null, null);

                    // Same command choice as the insert-keyword batch: an insert in backup mode,
                    // otherwise an update over _UpdateColumns, built once and reused for every
                    // row.
                    DbCommand _BakCmd = Owner.aData.NeedBackup ? dal.GetInsertCommand(Owner._DBHelper.Conn) : dal.GetUpdateCommand(Owner._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand _TagCmd = dal.GetDefaultTagCommand(Owner._DBHelper.Conn, 0);

                    using (DbDataReader _DR = dal.ExecuteReader(_UCmd))
                    {
                        if (_DR != null)
                        {

                            while (_DR.Read())
                            {
                                if (!_TaskResult)
                                {
                                    //任务执行失败，跳出循环
                                    break;
                                }

                                // Returning here leaves the rest of the batch uncounted, unlike
                                // the skip path below, which still counts its row.
                                if (Owner.aComm.IsCancel)
                                {
                                    return;
                                }
                                //变更内容，根据实际情况进行处理
                                MPCShortSublinks _Model = new MPCShortSublinks();
                                ReaderToModel(_DR, _Model, null);
                                // DeleteWordFromColumns changes the model in place; false skips
                                // the row but still counts it toward progress.
                                if (!DeleteWordFromColumns(_Model, Owner.aData))
                                {//不满足条件时，增加进度值，跳过后续相关操作
                                    //添加计数
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    //设置任务进度
                                    Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                // Order matters here: defaults come first, then the repeat update,
                                // then UpdateBak, all applied before validation.
                                if (Owner.aData.NeedBackup)
                                {
                                    //设置新增的默认值
                                    SetAddDefault(Owner.aKey, _Model);

                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }

                                    UpdateBak(_Model);
                                }
                                else
                                {
                                    _Model.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }
                                }

                                // Validation runs on the model after deletion, so an error clears
                                // only when the new values pass.
                                List<ValidResult> _Valid = ToValid(Owner.aKey, _Model);

                                List<LocalStatusModel> _LocalStatus = null;
                                if (_Valid != null && _Valid.Count > 0)
                                {
                                    _LocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult item in _Valid)
                                    {
                                        LocalStatusModel _Item = new LocalStatusModel();
                                        _Item.ColumnName = item.ColumnName;
                                        _Item.ErrorCode = item.ErrorCode;
                                        _LocalStatus.Add(_Item);
                                    }

                                }

                                List<LocalStatusModel> _LocalStatuses = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                if (_LocalStatus != null && _LocalStatus.Count > 0)
                                {
                                    if (_LocalStatuses == null)
                                    {
                                        _LocalStatuses = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // Entries for columns outside Owner.aData.Coloums survive,
                                        // so an error on an unedited column stays until that
                                        // column is edited.
                                        _LocalStatuses.RemoveAll(p => Owner.aData.Coloums.Contains(p.ColumnName));
                                    }

                                    _LocalStatuses.AddRange(_LocalStatus);
                                }
                                else
                                {
                                    if (_LocalStatuses != null)
                                    {
                                        _LocalStatuses.RemoveAll(p => Owner.aData.Coloums.Contains(p.ColumnName));
                                    }
                                }

                                if (_LocalStatuses == null || _LocalStatuses.Count == 0)
                                {
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_LocalStatuses);
                                }

                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }

                                // Backup mode records the group even when _NeedRepeat is false.
                                if (_NeedRepeat || Owner.aData.NeedBackup)
                                {
                                    _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                }
                                if (Owner.aData.NeedBackup)
                                {
                                    dal.SetParameter(_BakCmd, _Model);
                                    dal.ExecuteNonQuery(_BakCmd);
                                }
                                else
                                {
                                    // The key must be bound on each row because the same update
                                    // command serves the whole batch.
                                    dal.SetParameter(_BakCmd, StringTable.StringTable.GetString(12488), _Model.UUID);
                                    dal.SetParameter(_BakCmd, _Model, _UpdateColumns.ToArray());
                                    dal.ExecuteNonQuery(_BakCmd);
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        dal.SetParameter(_TagCmd, StringTable.StringTable.GetString(12488), _Model.UUID);
                                        dal.ExecuteNonQuery(_TagCmd);
                                    }
                                }

                                if (Owner.aData.NeedBackup)
                                {
                                    // In-place updates add nothing to the grid index; only rows
                                    // inserted as backups do.
                                    Owner._GridAgent.Add(EDataType.PCShortSublinks, _Model.GroupUUID, _Model.UUID);
                                }

                                Owner._TreeStatus.Add(EDataType.PCShortSublinks, _Model.GroupUUID);

                                //添加计数
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                //设置任务进度
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                                //添加成功修改的数量信息
                                MyTools.CountIncrement(ref Owner._EditResult.SuccessCount);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure here affects every later batch of this job through _TaskResult,
                    // not just the current one.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        #endregion


        #region 成批修改-通用关键词修改

        /// <summary>
        /// Shared settings for the general keyword edit, laid out like the delete context but
        /// carrying a WordCommonEditModel, whose NeedBackup and Coloums drive the same branches.
        /// </summary>
        private sealed class ShortLinkCommonContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordCommonEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Job state for the general keyword edit, with the same fields and the same cross-batch
        /// sharing as ShortLinkEditJob; _TaskResult must be true and Owner set before
        /// RunCommonBatch first runs.
        /// </summary>
        private sealed class ShortLinkCommonJob
        {
            /// <summary>
            /// Cleared by any failing batch, after which every further RunCommonBatch call returns
            /// at once.
            /// </summary>
            public bool _TaskResult;//多线程更新的状态
            /// <summary>
            /// Must list the columns the general edit may change, since an in-place update writes
            /// only these.
            /// </summary>
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;//记录执行的数量
            public int _TaskTotalCount;//记录需要执行的总量
            /// <summary>
            /// Turns on UpdateRepeat for each edited row and the recording of its group in
            /// _ParentDic.
            /// </summary>
            public bool _NeedRepeat;//是否重复
            public DateTime _UpdateTime;
            /// <summary>
            /// Filled as in the delete job, with each group UUID as both key and value.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;//保存所有修改过状态的父类的UUID
            public ShortLinkCommonContext Owner;

            /// <summary>
            /// Handles one batch for the general keyword edit; apart from calling ApplyWordEdits,
            /// the path matches the other two run methods.
            /// </summary>
            internal void RunCommonBatch(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Owner.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _WP = new List<SqlWhere>();
                    SqlWhere _WPUUID = dal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    _WP.Add(_WPUUID);
                    DbCommand _UCmd = dal.GetSelectCommand(Owner._DBHelper.Conn, _WP, null, null, null);

                    // The command type is fixed per batch from Owner.aData.NeedBackup, and the
                    // branches below assume it does not change while the batch runs.
                    DbCommand _BakCmd = Owner.aData.NeedBackup ? dal.GetInsertCommand(Owner._DBHelper.Conn) : dal.GetUpdateCommand(Owner._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    DbCommand _TagCmd = dal.GetDefaultTagCommand(Owner._DBHelper.Conn, 0);

                    using (DbDataReader _DR = dal.ExecuteReader(_UCmd))
                    {
                        if (_DR != null)
                        {

                            while (_DR.Read())
                            {
                                if (!_TaskResult)
                                {
                                    //任务执行失败，跳出循环
                                    break;
                                }

                                if (Owner.aComm.IsCancel)
                                {
                                    return;
                                }
                                //变更内容，根据实际情况进行处理
                                MPCShortSublinks _Model = new MPCShortSublinks();
                                ReaderToModel(_DR, _Model, null);
                                // ApplyWordEdits changes the model and decides whether the row is
                                // written; a false result skips every later step for the row
                                // except progress.
                                if (!ApplyWordEdits(_Model, Owner.aData))
                                {//不满足条件时，增加进度值，跳过后续相关操作
                                    //添加计数
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    //设置任务进度
                                    Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                if (Owner.aData.NeedBackup)
                                {
                                    //设置新增的默认值
                                    SetAddDefault(Owner.aKey, _Model);

                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }

                                    UpdateBak(_Model);
                                }
                                else
                                {
                                    // All rows updated in place by this job share the one
                                    // _UpdateTime taken by the job.
                                    _Model.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }
                                }

                                List<ValidResult> _Valid = ToValid(Owner.aKey, _Model);

                                List<LocalStatusModel> _LocalStatus = null;
                                if (_Valid != null && _Valid.Count > 0)
                                {
                                    _LocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult item in _Valid)
                                    {
                                        LocalStatusModel _Item = new LocalStatusModel();
                                        _Item.ColumnName = item.ColumnName;
                                        _Item.ErrorCode = item.ErrorCode;
                                        _LocalStatus.Add(_Item);
                                    }

                                }

                                // The existing status is merged as in the other jobs: entries for
                                // edited columns are replaced by new validation errors or dropped
                                // when there are none.
                                List<LocalStatusModel> _LocalStatuses = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                if (_LocalStatus != null && _LocalStatus.Count > 0)
                                {
                                    if (_LocalStatuses == null)
                                    {
                                        _LocalStatuses = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        _LocalStatuses.RemoveAll(p => Owner.aData.Coloums.Contains(p.ColumnName));
                                    }

                                    _LocalStatuses.AddRange(_LocalStatus);
                                }
                                else
                                {
                                    if (_LocalStatuses != null)
                                    {
                                        _LocalStatuses.RemoveAll(p => Owner.aData.Coloums.Contains(p.ColumnName));
                                    }
                                }

                                if (_LocalStatuses == null || _LocalStatuses.Count == 0)
                                {
                                    // An empty result clears the stored status instead of keeping
                                    // an empty JSON array.
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_LocalStatuses);
                                }

                                if (_Model.Tag == ETagType.Default)
                                {
                                    // Rows already tagged with anything but Default keep their
                                    // tag.
                                    _Model.Tag = ETagType.Update;
                                }

                                if (_NeedRepeat || Owner.aData.NeedBackup)
                                {
                                    // Duplicate groups from many rows leave a single entry.
                                    _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                }
                                if (Owner.aData.NeedBackup)
                                {
                                    dal.SetParameter(_BakCmd, _Model);
                                    dal.ExecuteNonQuery(_BakCmd);
                                }
                                else
                                {
                                    // The update is keyed by the column from string-table entry
                                    // 12488, matching the select that read the row.
                                    dal.SetParameter(_BakCmd, StringTable.StringTable.GetString(12488), _Model.UUID);
                                    dal.SetParameter(_BakCmd, _Model, _UpdateColumns.ToArray());
                                    dal.ExecuteNonQuery(_BakCmd);
                                    // With IgnoreTagCheck set to any non-zero value, only the
                                    // field update runs and the tag command is skipped.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        dal.SetParameter(_TagCmd, StringTable.StringTable.GetString(12488), _Model.UUID);
                                        dal.ExecuteNonQuery(_TagCmd);
                                    }
                                }

                                if (Owner.aData.NeedBackup)
                                {
                                    // Grid registration happens only for inserted backup rows.
                                    Owner._GridAgent.Add(EDataType.PCShortSublinks, _Model.GroupUUID, _Model.UUID);
                                }

                                // The tree status is marked for the row's group in both modes.
                                Owner._TreeStatus.Add(EDataType.PCShortSublinks, _Model.GroupUUID);

                                //添加计数
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                //设置任务进度
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);

                                //添加成功修改的数量信息
                                MyTools.CountIncrement(ref Owner._EditResult.SuccessCount);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and _TaskResult is cleared, so remaining batches of this
                    // job do nothing.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        #endregion


        #region 成批修改-按查询条件模板

        /// <summary>
        /// Context for edits driven by a condition template. Unlike the other contexts it has no
        /// grid index collector and carries an MConditionTemplate instead of a word edit model.
        /// </summary>
        private sealed class ShortLinkTemplateContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public MConditionTemplate aTemplate;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        private sealed partial class ShortLinkTemplateJob
        {
            /// <summary>
            /// Carries success across the template job's batches; false means a batch has failed.
            /// </summary>
            public bool _TaskResult;//多线程更新的状态
            /// <summary>
            /// The column list for the template job's updates.
            /// </summary>
            public List<string> _UpdateColumns;
            /// <summary>
            /// Progress numerator for the template job.
            /// </summary>
            public int _TaskCurrentCount;//记录执行的数量
            /// <summary>
            /// Progress denominator for the template job.
            /// </summary>
            public int _TaskTotalCount;//记录需要执行的总量
            /// <summary>
            /// One update time shared by the whole template job.
            /// </summary>
            public DateTime _UpdateTime;
            /// <summary>
            /// Gives the template job its context, which must be set before the job is used.
            /// </summary>
            public ShortLinkTemplateContext Owner;
        }

        #endregion

    }
}
