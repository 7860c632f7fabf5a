/*
 * Nested helper classes of UploadWorkHelper that serve as DbDataReader callbacks for upload work.
 * Each reader turns rows into MShortGuides, MPhone, MSublink or MIdea models and adds the pname
 * and gname columns where read. Add readers also swap plan and group UUIDs for ids found in
 * Owner.SuccessIds. Rows build up in _DataList until a size from OnlineConfig.Upload is reached.
 * Each full batch is then copied and either queued on uploadQueue or passed straight to a handler
 * on the reading thread. Every loop checks taskCommand before each row and stops early on cancel
 * or completion. The two loaders build a UUID filter, run GetDataReaderUnion with a reader
 * callback, then queue whatever that callback left buffered.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.Config;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.BLL.EditorDB;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        private sealed partial class FengWuDeleteReader
        {
            /// <summary>
            /// Reads short-guide delete rows and hands each full batch straight to ApplyGuideDeleteResult
            /// on the reader's thread. Update batches go to the producer queue instead. A partial
            /// batch left in _DataList when rows run out is not sent here.
            /// </summary>
            internal void ReadFengWuDeleteRows(DbDataReader _Reader)
            {
                // The cancel and complete flags are checked before each row is built, so a stop
                // returns at once and leaves the rows already buffered in _DataList unsent.
                while (_Reader.Read())
                {
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MShortGuides _Model = new MShortGuides();
                    BShortGuides.ReaderToModel(_Reader, _Model);
                    _DataList.Add(_Model);
                    // The test is equality, not >=, which works because the buffer is replaced
                    // after every send and so reaches the limit exactly once per batch. With
                    // FengWuDeleteCount of 100, rows 100, 200 and 300 each trigger a send.
                    if (_DataList.Count == OnlineConfig.Upload.FengWuDeleteCount)
                    {
                        // The batch is copied into a new list, so the handler gets a list this
                        // reader no longer adds to.
                        List<MShortGuides> _DataList2 = new List<MShortGuides>();
                        _DataList2.AddRange(_DataList);
                        Helper.ApplyGuideDeleteResult(_DataList2);
                        // A new buffer starts the next batch. The list already handed over is a
                        // separate copy and is not affected.
                        _DataList = new List<MShortGuides>();
                    }
                }
            }
        }

        /// <summary>
        /// Callback that turns short-guide update rows into MShortGuides and queues each full batch
        /// of FengWuUpdateCount for ApplyGuideUpdateResult. The caller must set _DataList and Owner
        /// before the read. Rows below the batch size stay in _DataList for the caller to collect.
        /// </summary>
        private sealed class FengWuUpdateReader
        {
            /// <summary>
            /// This must be non-null before the read starts, because each row is added to it. The
            /// field is reassigned after every full batch, so callers must read it again afterwards
            /// rather than keep the reference they set.
            /// </summary>
            public List<MShortGuides> _DataList;
            /// <summary>
            /// Supplies taskCommand for the stop checks, uploadQueue for queuing, and the handler
            /// methods.
            /// </summary>
            public UploadWorkHelper Owner;

            internal void ReadFengWuUpdateRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MShortGuides _Model = new MShortGuides();
                    BShortGuides.ReaderToModel(_Reader, _Model);
                    _DataList.Add(_Model);
                    if (_DataList.Count == OnlineConfig.Upload.FengWuUpdateCount)
                    {
                        List<MShortGuides> _DataList2 = new List<MShortGuides>();
                        _DataList2.AddRange(_DataList);
                        // The handler is wrapped as Action<object>, so ApplyGuideUpdateResult
                        // receives the batch as object and has to cast it back to
                        // List<MShortGuides>.
                        Owner.uploadQueue.AsynAddTask(new Action<object>(Owner.ApplyGuideUpdateResult), _DataList2);
                        _DataList = new List<MShortGuides>();
                    }
                }
            }
        }

        /// <summary>
        /// Buffers phone add rows and fills in online plan and group ids before queueing each batch
        /// for UploadPhoneInsertBatch.
        /// </summary>
        private sealed class PhoneAddReader
        {
            /// <summary>
            /// Holds the current partial batch. It must be non-null before ReadPhoneAddRows runs,
            /// and it is replaced after every full batch.
            /// </summary>
            public List<MPhone> _DataList;
            public UploadWorkHelper Owner;

            /// <summary>
            /// The row steps run in order: map the row, copy pname and gname, map the plan and
            /// group ids, then add it to the batch. The batch is sent once it holds PhoneAddCount
            /// rows.
            /// </summary>
            internal void ReadPhoneAddRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MPhone _Model = new MPhone();
                    BPhone.ReaderToModel(_Reader, _Model);
                    //追加项
                    object obj = null;
                    // pname and gname are read by name on top of what ReaderToModel maps. A DBNull
                    // value is skipped, so PName or GName keeps its earlier value instead of
                    // becoming the text of DBNull.
                    obj = _Reader["pname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.PName = obj.ToString();
                    }
                    obj = _Reader["gname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.GName = obj.ToString();
                    }

                    // Both the plan and the group UUID are looked up in the same SuccessIds
                    // map. When a UUID has no entry, PlanID or GroupID keeps whatever
                    // ReaderToModel set.
                    if (Owner.SuccessIds.ContainsKey(_Model.PlanUUID))
                    {
                        // Example: PlanUUID 5 with SuccessIds holding 5 → 901 gives PlanID 901.
                        // PlanUUID 6 with no entry leaves PlanID as ReaderToModel set it.
                        _Model.PlanID = Owner.SuccessIds[_Model.PlanUUID];
                    }

                    if (Owner.SuccessIds.ContainsKey(_Model.GroupUUID))
                    {
                        _Model.GroupID = Owner.SuccessIds[_Model.GroupUUID];
                    }

                    _DataList.Add(_Model);
                    // Full batches hold exactly PhoneAddCount rows. The tail is left in _DataList.
                    if (_DataList.Count == OnlineConfig.Upload.PhoneAddCount)
                    {
                        List<MPhone> _DataList2 = new List<MPhone>();
                        _DataList2.AddRange(_DataList);
                        // Queued as Action<object>, so UploadPhoneInsertBatch gets the list as an
                        // object. The reader goes on to the next row without waiting for the
                        // upload.
                        Owner.uploadQueue.AsynAddTask(new Action<object>(Owner.UploadPhoneInsertBatch), _DataList2);
                        _DataList = new List<MPhone>();
                    }
                }
            }
        }

        /// <summary>
        /// Phone delete batches are run synchronously through UploadPhoneDeleteBatch, so the next rows
        /// are read only after each delete call returns.
        /// </summary>
        private sealed class PhoneDeleteReader
        {
            /// <summary>
            /// Current partial delete batch. It must be set before the read, and it is replaced
            /// after each full batch of PhoneDeleteCount.
            /// </summary>
            public List<MPhone> _DataList;
            public UploadWorkHelper Owner;

            /// <summary>
            /// No plan or group id mapping is done here. Rows keep whatever ids ReaderToModel gave
            /// them.
            /// </summary>
            internal void ReadPhoneDeleteRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MPhone _Model = new MPhone();
                    BPhone.ReaderToModel(_Reader, _Model);
                    //追加项
                    object obj = null;
                    // Extra columns are copied only when not DBNull, as in the add reader.
                    obj = _Reader["pname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.PName = obj.ToString();
                    }
                    obj = _Reader["gname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.GName = obj.ToString();
                    }

                    _DataList.Add(_Model);
                    if (_DataList.Count == OnlineConfig.Upload.PhoneDeleteCount)
                    {
                        List<MPhone> _DataList2 = new List<MPhone>();
                        _DataList2.AddRange(_DataList);
                        // There is no try block here, so an exception from UploadPhoneDeleteBatch
                        // ends the loop and leaves this callback. The current buffer is not reset
                        // in that case.
                        Owner.UploadPhoneDeleteBatch(_DataList2);
                        _DataList = new List<MPhone>();
                    }
                }
            }
        }

        /// <summary>
        /// Buffers phone update rows and queues full batches of PhoneUpdateCount for
        /// UploadPhoneUpdateBatch. No plan or group id mapping is done.
        /// </summary>
        private sealed class PhoneRecordContext
        {
            /// <summary>
            /// Current partial update batch. It must be non-null before ReadPhoneUpdateRows runs.
            /// </summary>
            public List<MPhone> _DataList;
            public UploadWorkHelper Owner;

            /// <summary>
            /// Follows the same read, stop-check and batch steps as the phone add reader. The only
            /// differences are the batch size and the handler.
            /// </summary>
            internal void ReadPhoneUpdateRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MPhone _Model = new MPhone();
                    BPhone.ReaderToModel(_Reader, _Model);
                    //追加项
                    object obj = null;
                    obj = _Reader["pname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.PName = obj.ToString();
                    }
                    obj = _Reader["gname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.GName = obj.ToString();
                    }

                    _DataList.Add(_Model);
                    // A batch is sent when the buffer reaches PhoneUpdateCount. Smaller remainders
                    // stay in _DataList.
                    if (_DataList.Count == OnlineConfig.Upload.PhoneUpdateCount)
                    {
                        List<MPhone> _DataList2 = new List<MPhone>();
                        _DataList2.AddRange(_DataList);
                        // Queued, not called, so UploadPhoneUpdateBatch runs through uploadQueue
                        // separately from this read loop.
                        Owner.uploadQueue.AsynAddTask(new Action<object>(Owner.UploadPhoneUpdateBatch), _DataList2);
                        _DataList = new List<MPhone>();
                    }
                }
            }
        }

        /// <summary>
        /// Buffers link-extension add rows, maps plan and group UUIDs to online ids, and queues
        /// each full batch of SublinkAddCount for UploadSublinkInsertBatch.
        /// </summary>
        private sealed class SublinkAddReader
        {
            /// <summary>
            /// Current partial batch of MSublink rows. It must be set before the read.
            /// </summary>
            public List<MSublink> _DataList;
            public UploadWorkHelper Owner;

            /// <summary>
            /// Steps per row: map it, copy pname and gname when not DBNull, map the ids, then
            /// buffer it. The stop check comes first, so a cancelled task reads no further rows.
            /// </summary>
            internal void ReadSublinkAddRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MSublink _Model = new MSublink();
                    BSublink.ReaderToModel(_Reader, _Model);
                    //追加项
                    object obj = null;
                    obj = _Reader["pname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.PName = obj.ToString();
                    }
                    obj = _Reader["gname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.GName = obj.ToString();
                    }

                    // The plan and group UUIDs are both looked up in the same SuccessIds map. A
                    // missing key leaves the id ReaderToModel set.
                    if (Owner.SuccessIds.ContainsKey(_Model.PlanUUID))
                    {
                        _Model.PlanID = Owner.SuccessIds[_Model.PlanUUID];
                    }

                    if (Owner.SuccessIds.ContainsKey(_Model.GroupUUID))
                    {
                        _Model.GroupID = Owner.SuccessIds[_Model.GroupUUID];
                    }

                    _DataList.Add(_Model);
                    if (_DataList.Count == OnlineConfig.Upload.SublinkAddCount)
                    {
                        List<MSublink> _DataList2 = new List<MSublink>();
                        _DataList2.AddRange(_DataList);
                        // Each batch of SublinkAddCount rows is queued for
                        // UploadSublinkInsertBatch as an object argument.
                        Owner.uploadQueue.AsynAddTask(new Action<object>(Owner.UploadSublinkInsertBatch), _DataList2);
                        _DataList = new List<MSublink>();
                    }
                }
            }
        }

        /// <summary>
        /// Link-extension delete batches go synchronously through UploadSublinkDeleteBatch on this
        /// thread.
        /// </summary>
        private sealed class SublinkDeleteReader
        {
            /// <summary>
            /// Current partial delete batch, replaced after each full batch of SublinkDeleteCount.
            /// </summary>
            public List<MSublink> _DataList;
            public UploadWorkHelper Owner;

            /// <summary>
            /// No UUID-to-id mapping happens for deletes. Only pname and gname are added on top of
            /// ReaderToModel.
            /// </summary>
            internal void ReadSublinkDeleteRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MSublink _Model = new MSublink();
                    BSublink.ReaderToModel(_Reader, _Model);
                    //追加项
                    object obj = null;
                    obj = _Reader["pname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.PName = obj.ToString();
                    }
                    obj = _Reader["gname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.GName = obj.ToString();
                    }

                    _DataList.Add(_Model);
                    if (_DataList.Count == OnlineConfig.Upload.SublinkDeleteCount)
                    {
                        List<MSublink> _DataList2 = new List<MSublink>();
                        _DataList2.AddRange(_DataList);
                        // Runs inline, so reading waits for UploadSublinkDeleteBatch to return. An
                        // exception from it leaves the loop.
                        Owner.UploadSublinkDeleteBatch(_DataList2);
                        _DataList = new List<MSublink>();
                    }
                }
            }
        }

        /// <summary>
        /// Buffers link-extension update rows and queues full batches of SublinkUpdateCount for
        /// HandleUpdateResultsForTypeSeven.
        /// </summary>
        private sealed class SublinkRecordContext
        {
            /// <summary>
            /// Current partial update batch. It must be non-null before ReadSublinkUpdateRows is
            /// called.
            /// </summary>
            public List<MSublink> _DataList;
            public UploadWorkHelper Owner;

            internal void ReadSublinkUpdateRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MSublink _Model = new MSublink();
                    BSublink.ReaderToModel(_Reader, _Model);
                    //追加项
                    object obj = null;
                    obj = _Reader["pname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.PName = obj.ToString();
                    }
                    obj = _Reader["gname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.GName = obj.ToString();
                    }

                    _DataList.Add(_Model);
                    // The batch is sent when the count equals SublinkUpdateCount. The remainder is
                    // left for the caller.
                    if (_DataList.Count == OnlineConfig.Upload.SublinkUpdateCount)
                    {
                        List<MSublink> _DataList2 = new List<MSublink>();
                        _DataList2.AddRange(_DataList);
                        // Queued as Action<object>, so the handler receives the copied list as an
                        // object.
                        Owner.uploadQueue.AsynAddTask(new Action<object>(Owner.HandleUpdateResultsForTypeSeven), _DataList2);
                        _DataList = new List<MSublink>();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the link-extension rows that belong to the given task UUIDs and queues them for
        /// HandleSublinkAddResults. Rows whose plan or group is still uploading are skipped and counted.
        /// </summary>
        private sealed class SublinkTaskLoader
        {
            /// <summary>
            /// Passed to ReportProgress by SublinkAddFilterReader whenever a row is skipped.
            /// </summary>
            public EUploadDataType _UploadDataType;
            public UploadWorkHelper Owner;

            /// <summary>
            /// taskUuid lists the sublink UUIDs to load. Any exception in this method is caught
            /// below, so the caller gets no failure signal.
            /// </summary>
            internal void LoadSublinkTasks(List<long> taskUuid)
            {
                try
                {
                    // The back reference lets the callback reach Owner's taskCommand,
                    // blockedUuids, SuccessIds, currentIndex and queue, as well as this loader's
                    // _UploadDataType.
                    SublinkAddFilterReader _Context = new SublinkAddFilterReader();
                    _Context.TaskOwner = this;
                    // This check comes before the query, so a cancelled or completed task returns
                    // without reading the database.
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }

                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // Builds one And-joined condition that matches JW_Sublink.UUID against the
                    // values in taskUuid.
                    SqlWhere _PlanGroupWhere = DalFactory.EditorDB.Sublink.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, taskUuid);
                    _Wheres.Add(_PlanGroupWhere);

                    // This must be set before GetDataReaderUnion, because the callback adds rows
                    // to it.
                    _Context._DataList = new List<MSublink>();
                    BSublink.GetDataReaderUnion(Owner.taskCommand.Key, _Wheres, null, null,
                        new IDbDataReaderCallBack(_Context.ReadSublinkAddFilteredRows));
                    // This sends only the tail. With SublinkAddCount 50 and 120 unblocked rows,
                    // the callback queues two batches of 50 and this queues the last 20. Rows
                    // buffered before a cancel stopped the callback are also queued here, because
                    // only the count is tested.
                    if (_Context._DataList != null && _Context._DataList.Count > 0)
                    {
                        //追加加入消息
                        Owner.uploadQueue.AsynAddTask(new Action<object>(
                            Owner.HandleSublinkAddResults),
                            _Context._DataList);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from building the filter, reading or queuing are logged and
                    // swallowed, so a failed load looks like an empty one to the caller.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// Row callback for LoadSublinkTasks. It drops rows tied to a plan or group in
        /// blockedUuids and batches the rest for HandleSublinkAddResults.
        /// </summary>
        private sealed class SublinkAddFilterReader
        {
            /// <summary>
            /// Filled by the read. LoadSublinkTasks queues whatever remains in it after the read
            /// finishes.
            /// </summary>
            public List<MSublink> _DataList;
            /// <summary>
            /// All task state is reached through TaskOwner.Owner.
            /// </summary>
            public SublinkTaskLoader TaskOwner;

            internal void ReadSublinkAddFilteredRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (TaskOwner.Owner.taskCommand.IsCancel || TaskOwner.Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MSublink _Model = new MSublink();
                    BSublink.ReaderToModel(_Reader, _Model);

                    //追加项
                    object obj = null;
                    // pname and gname are added before filtering, although skipped rows never use
                    // them.
                    obj = _Reader["pname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.PName = obj.ToString();
                    }
                    obj = _Reader["gname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.GName = obj.ToString();
                    }

                    // A row is skipped when either its plan UUID or its group UUID is a key in
                    // blockedUuids.
                    if (TaskOwner.Owner.blockedUuids.ContainsKey(_Model.PlanUUID)
                        || TaskOwner.Owner.blockedUuids.ContainsKey(_Model.GroupUUID))
                    {
                        // Skipped rows still advance progress. currentIndex is passed by ref to
                        // CountIncrement and then reported under the loader's data type, so the
                        // progress total still counts every row read.
                        MyTools.CountIncrement(ref TaskOwner.Owner.currentIndex);
                        TaskOwner.Owner.ReportProgress(TaskOwner._UploadDataType);
                        continue;
                    }

                    // Mapping happens only for rows that passed the filter. Unmatched UUIDs keep
                    // the ids from ReaderToModel.
                    if (TaskOwner.Owner.SuccessIds.ContainsKey(_Model.PlanUUID))
                    {
                        _Model.PlanID = TaskOwner.Owner.SuccessIds[_Model.PlanUUID];
                    }

                    if (TaskOwner.Owner.SuccessIds.ContainsKey(_Model.GroupUUID))
                    {
                        _Model.GroupID = TaskOwner.Owner.SuccessIds[_Model.GroupUUID];
                    }

                    _DataList.Add(_Model);
                    if (_DataList.Count == OnlineConfig.Upload.SublinkAddCount)
                    {
                        List<MSublink> _DataList2 = new List<MSublink>();
                        _DataList2.AddRange(_DataList);
                        // Full batches go to HandleSublinkAddResults, the same handler
                        // LoadSublinkTasks uses for the tail.
                        TaskOwner.Owner.uploadQueue.AsynAddTask(new Action<object>(TaskOwner.Owner.HandleSublinkAddResults), _DataList2);
                        _DataList = new List<MSublink>();
                    }
                }
            }
        }

        /// <summary>
        /// Buffers link-extension delete rows and runs each full batch synchronously through
        /// HandleSublinkRemoveResults.
        /// </summary>
        private sealed class SublinkApplyContext
        {
            /// <summary>
            /// Current partial delete batch. It must be set before the read.
            /// </summary>
            public List<MSublink> _DataList;
            public UploadWorkHelper Owner;

            /// <summary>
            /// This reader does no plan or group id mapping and no blocked-UUID filtering.
            /// </summary>
            internal void ReadSublinkDeleteBatchRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MSublink _Model = new MSublink();
                    BSublink.ReaderToModel(_Reader, _Model);

                    //追加项
                    object obj = null;
                    obj = _Reader["pname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.PName = obj.ToString();
                    }
                    obj = _Reader["gname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.GName = obj.ToString();
                    }

                    _DataList.Add(_Model);
                    if (_DataList.Count == OnlineConfig.Upload.SublinkDeleteCount)
                    {
                        List<MSublink> _DataList2 = new List<MSublink>();
                        _DataList2.AddRange(_DataList);
                        // Called inline, so the next row is read only after
                        // HandleSublinkRemoveResults returns. An exception from it stops the loop.
                        Owner.HandleSublinkRemoveResults(_DataList2);
                        _DataList = new List<MSublink>();
                    }
                }
            }
        }

        /// <summary>
        /// Buffers link-extension update rows and queues full batches of SublinkUpdateCount for
        /// HandleSublinkUpdateResults.
        /// </summary>
        private sealed class SublinkBatchContext
        {
            /// <summary>
            /// Current partial update batch, replaced after each full batch.
            /// </summary>
            public List<MSublink> _DataList;
            public UploadWorkHelper Owner;

            /// <summary>
            /// Reads rows, adds pname and gname, and buffers them without mapping ids.
            /// </summary>
            internal void ReadSublinkUpdateBatchRows(DbDataReader _Reader)
            {
                while (_Reader.Read())
                {
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MSublink _Model = new MSublink();
                    BSublink.ReaderToModel(_Reader, _Model);

                    //追加项
                    object obj = null;
                    obj = _Reader["pname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.PName = obj.ToString();
                    }
                    obj = _Reader["gname"];
                    if (obj != DBNull.Value)
                    {
                        _Model.GName = obj.ToString();
                    }

                    _DataList.Add(_Model);
                    // A send happens at exactly SublinkUpdateCount rows. Rows left over after the
                    // reader ends stay in _DataList.
                    if (_DataList.Count == OnlineConfig.Upload.SublinkUpdateCount)
                    {
                        List<MSublink> _DataList2 = new List<MSublink>();
                        _DataList2.AddRange(_DataList);
                        // Queued as Action<object> for HandleSublinkUpdateResults, so the read
                        // loop does not wait for it.
                        Owner.uploadQueue.AsynAddTask(new Action<object>(Owner.HandleSublinkUpdateResults), _DataList2);
                        _DataList = new List<MSublink>();
                    }
                }
            }
        }

        /// <summary>
        /// Loads idea rows for the given task UUIDs through IdeaBatchReader.ReadIdeas, then
        /// queues the remaining partial batch for SaveIdeaAddResult. Exceptions are logged, not rethrown.
        /// </summary>
        private sealed class IdeaTaskLoader
        {
            /// <summary>
            /// Kept on the loader so the IdeaBatchReader callback can reach it through TaskOwner.
            /// </summary>
            public EUploadDataType _UploadDataType;
            public UploadWorkHelper Owner;

            internal void LoadIdeaTasks(List<long> taskUuid)
            {
                try
                {
                    // The context is linked back to this loader before the stop check, but nothing
                    // reads it if the task is already stopped.
                    IdeaBatchReader _Context = new IdeaBatchReader();
                    _Context.TaskOwner = this;
                    // A stopped task returns before the idea query runs.
                    if (Owner.taskCommand.IsCancel || Owner.taskCommand.IsComplate)
                    {
                        return;
                    }

                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // Matches JW_Idea.UUID against the values in taskUuid, joined with And.
                    SqlWhere _PlanGroupWhere = DalFactory.EditorDB.Idea.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, taskUuid);
                    _Wheres.Add(_PlanGroupWhere);

                    // Starts empty for this load. ReadIdeas fills it during the read.
                    _Context._DataList = new List<MIdea>();
                    BIdea.GetDataReaderUnion(Owner.taskCommand.Key, _Wheres, null, null,
                        new IDbDataReaderCallBack(_Context.ReadIdeas));
                    // This sends only what ReadIdeas left in _DataList; full batches are
                    // expected to have been queued by the callback.
                    if (_Context._DataList != null && _Context._DataList.Count > 0)
                    {
                        Owner.uploadQueue.AsynAddTask(new Action<object>(Owner.SaveIdeaAddResult),
                            _Context._DataList);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the query or queuing are logged only, so the caller carries
                    // on as if the load succeeded.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        private sealed partial class IdeaBatchReader
        {
            /// <summary>
            /// Rows collected by ReadIdeas until they are queued; LoadIdeaTasks sets it to a new
            /// list before the read.
            /// </summary>
            public List<MIdea> _DataList;
            /// <summary>
            /// Back reference through which the reader reaches the loader and its Owner.
            /// </summary>
            public IdeaTaskLoader TaskOwner;
        }
    }
}
