/*
 * Drives the phone and sublink stages of an upload. For each Add, Update or Delete set in
 * checkResult, it drops items whose plan or group is blocked, skipped or (for Add and Update only)
 * locked, counts each dropped item as progress, and passes the remaining UUIDs in chunks to
 * parallel workers. The batch methods send a list of records to uploadService, queue the accepted
 * items through EnqueueSaveItem as an UploadSaveItem tagged with data type and action, and report
 * each rejected item through ReportErrorProgress. SavePhoneItem later picks the insert, update or
 * delete writer by tag, and each writer reuses one cached DbCommand per data type and marks the
 * item's group as changed in mTreeModify. Every method returns early once taskCommand is cancelled
 * or complete, and logs exceptions instead of throwing; currentIndex is shared by all these paths
 * and by the parallel workers.
 */
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common;
using Pro.Common.Helper;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// 处理短信，过滤计划或分组不能上传的数据后分批处理
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchPhoneCheckTypeOne()
        {
            // Splits the phone Add set into items to upload and items to drop. An item is dropped
            // when its plan or group UUID is in blockedUuids, lockedUuids or skippedUuids, tested
            // in that order, and the first match ends the test, so an item found in several sets
            // is still counted once. Example: five Add items, one with a blocked plan and one with
            // a locked group, advance currentIndex by two and leave three UUIDs for upload.
            try
            {
                // Cancellation is checked only here; once the loop has started it runs over every
                // item.
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Phone;
                var tagType = ETagType.Add;
                // Returns quietly when the phone entry is null, has no Add list, or the list is
                // empty; no progress is reported in that case.
                if (checkResult.Result[dataType] == null
                    || !checkResult.Result[dataType].ContainsKey(tagType)
                    || checkResult.Result[dataType][tagType].Count == 0)
                    return;

                // Each item carries its own Uuid plus the PlanUuid and GroupUuid used for
                // filtering; only Uuid is passed on.
                var modifyItems = checkResult.Result[dataType][tagType];
                var modifyUUIDs = new List<long>();
                foreach (var modifyItem in modifyItems)
                {
                    if (blockedUuids.ContainsKey(modifyItem.PlanUuid) || blockedUuids.ContainsKey(modifyItem.GroupUuid))
                    {
                        // A dropped item still advances the shared currentIndex and triggers a
                        // progress report, as a rejected item does in the batch methods.
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    // Locked plans and groups stop Add items; the Delete dispatchers do not test
                    // this set.
                    if (lockedUuids.ContainsKey(modifyItem.PlanUuid) || lockedUuids.ContainsKey(modifyItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    if (skippedUuids.ContainsKey(modifyItem.PlanUuid) || skippedUuids.ContainsKey(modifyItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    modifyUUIDs.Add(modifyItem.Uuid);
                }

                // When every item was dropped there is nothing to split, and the method ends after
                // the progress reports above.
                if (modifyUUIDs.Count == 0) return;
                // Only the surviving UUIDs are split, using EditorConfig.TaskCount;
                // Parallel.ForEach then runs QueuePhoneUpload on each chunk and returns only after
                // all chunks finish.
                var collectionsList = TaskSplitHelper<long>.SplitCollectionsByPer(modifyUUIDs, EditorConfig.TaskCount);

                Parallel.ForEach(collectionsList, QueuePhoneUpload);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, including failures from the parallel
                // bodies, which arrive wrapped in an AggregateException, so the method returns
                // normally.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 短信解析线程
        /// </summary>
        /// <param name="tag"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadPhoneInsertBatch(object tag)
        {
            // Uploads one batch of new phone records and splits the service reply: accepted items
            // go on to the save queue, and rejected items are counted and reported one by one.
            // Accepted items do not advance currentIndex here.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Phone;
                var tagType = ETagType.Add;

                // tag is cast with as, so an argument of any other type becomes null and is passed
                // on to AddMobilePhones as is.
                var uploadUUIDs = tag as List<MPhone>;
                var uploadData = uploadService.AddMobilePhones(uploadUUIDs);
                // SuccessItems may be null or empty; in both cases nothing is queued for saving.
                if (uploadData.SuccessItems != null && uploadData.SuccessItems.Count > 0)
                {
                    // The tag set here decides the writer later: SavePhoneItem sends Add items to
                    // InsertPhoneItems.
                    var saveItem = new UploadSaveItem()
                    {
                        UploadDataType = dataType,
                        TagType = tagType,
                        Items = uploadData.SuccessItems
                    };

                    EnqueueSaveItem(saveItem);
                }

                if (uploadData.ErrorItems != null && uploadData.ErrorItems.Count > 0)
                {
                    // Each rejected item advances currentIndex once and is reported with its own
                    // error details.
                    foreach (var errorItem in uploadData.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(dataType, errorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure, including one in the service call, abandons the rest of the batch
                // after logging; an item already passed to EnqueueSaveItem stays queued.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理短信删除数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchPhoneCheckTypeThree()
        {
            // Applies the same filtering as the Add dispatcher, but to the Delete set and without
            // the lockedUuids test, so a deletion under a locked plan or group is still sent.
            // Example: three Delete items, one with a skipped group, advance currentIndex by one
            // and pass two UUIDs on.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Phone;
                var tagType = ETagType.Delete;
                if (checkResult.Result[dataType] == null
                    || !checkResult.Result[dataType].ContainsKey(tagType)
                    || checkResult.Result[dataType][tagType].Count == 0)
                    return;

                // As in the Add dispatcher, only each item's Uuid is collected; PlanUuid and
                // GroupUuid serve the filters alone.
                var deleteItems = checkResult.Result[dataType][tagType];
                var deleteUUIDs = new List<long>();
                foreach (var deleteItem in deleteItems)
                {
                    if (blockedUuids.ContainsKey(deleteItem.PlanUuid) || blockedUuids.ContainsKey(deleteItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    if (skippedUuids.ContainsKey(deleteItem.PlanUuid) || skippedUuids.ContainsKey(deleteItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    deleteUUIDs.Add(deleteItem.Uuid);
                }

                // An empty list after filtering ends the method here.
                if (deleteUUIDs.Count == 0) return;
                // The chunks go to ProcessPhoneUpload in parallel, and the call blocks until every
                // chunk is done.
                var collectionsList = TaskSplitHelper<long>.SplitCollectionsByPer(deleteUUIDs, EditorConfig.TaskCount);

                Parallel.ForEach(collectionsList, ProcessPhoneUpload);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 短信删除解析线程
        /// </summary>
        /// <param name="tag"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadPhoneDeleteBatch(object tag)
        {
            // Sends one batch to UploadDeletedPhones. Accepted items are queued under the Delete
            // tag, which SavePhoneItem routes to DeletePhoneItems, and each rejected item advances
            // currentIndex and is reported.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Phone;
                var tagType = ETagType.Delete;

                // As in the insert batch, a tag that is not a List<MPhone> becomes null here.
                var uploadUUIDs = tag as List<MPhone>;
                var uploadData = uploadService.UploadDeletedPhones(uploadUUIDs);
                if (uploadData.SuccessItems != null && uploadData.SuccessItems.Count > 0)
                {
                    var saveItem = new UploadSaveItem()
                    {
                        UploadDataType = dataType,
                        TagType = tagType,
                        Items = uploadData.SuccessItems
                    };

                    EnqueueSaveItem(saveItem);
                }

                if (uploadData.ErrorItems != null && uploadData.ErrorItems.Count > 0)
                {
                    foreach (var errorItem in uploadData.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(dataType, errorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so one failing batch does not stop the other parallel
                // chunks.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Filters the phone Update set with all three UUID sets, in the same order and with the
        /// same rule of one count per dropped item as the Add dispatcher, then hands the remaining
        /// UUIDs to QueuePhoneRecords in parallel chunks. It returns without any progress report
        /// when the Update set is absent or empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchPhoneCheckTypeTwo()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Phone;
                var tagType = ETagType.Update;
                if (checkResult.Result[dataType] == null
    || !checkResult.Result[dataType].ContainsKey(tagType)
    || checkResult.Result[dataType][tagType].Count == 0)
                    return;

                var appendItems = checkResult.Result[dataType][tagType];
                var appendUUIDs = new List<long>();
                foreach (var appendItem in appendItems)
                {
                    if (blockedUuids.ContainsKey(appendItem.PlanUuid) || blockedUuids.ContainsKey(appendItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    // Unlike deletions, updates under a locked plan or group are dropped here.
                    if (lockedUuids.ContainsKey(appendItem.PlanUuid) || lockedUuids.ContainsKey(appendItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    if (skippedUuids.ContainsKey(appendItem.PlanUuid) || skippedUuids.ContainsKey(appendItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    appendUUIDs.Add(appendItem.Uuid);
                }

                if (appendUUIDs.Count == 0) return;
                var collectionsList = TaskSplitHelper<long>.SplitCollectionsByPer(appendUUIDs, EditorConfig.TaskCount);

                // Blocks until QueuePhoneRecords has run on every chunk.
                Parallel.ForEach(collectionsList, QueuePhoneRecords);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 短信解析线程
        /// </summary>
        /// <param name="tag"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadPhoneUpdateBatch(object tag)
        {
            // Uploads one batch of changed phone records. Rejected items are counted and reported
            // one at a time, as in the other batch methods.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Phone;
                var tagType = ETagType.Update;

                var uploadUUIDs = tag as List<MPhone>;
                // Accepted Update items are queued under the Update tag, which SavePhoneItem
                // later routes to UpdatePhoneItems.
                var uploadData = uploadService.UpdatePhoneData(uploadUUIDs);
                if (uploadData.SuccessItems != null && uploadData.SuccessItems.Count > 0)
                {
                    var saveItem = new UploadSaveItem()
                    {
                        UploadDataType = dataType,
                        TagType = tagType,
                        Items = uploadData.SuccessItems
                    };

                    EnqueueSaveItem(saveItem);
                }

                // Rejected items never reach the save queue; their only trace is the progress
                // count and the error report.
                if (uploadData.ErrorItems != null && uploadData.ErrorItems.Count > 0)
                {
                    foreach (var errorItem in uploadData.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(dataType, errorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理短信数据的写入模型
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="saveItem"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SavePhoneItem(DbConnection dbConn, UploadSaveItem saveItem)
        {
            // Returns true only when the chosen writer returns true. False means the task was
            // cancelled or completed, the tag was none of Add, Update or Delete, or a writer
            // threw.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;
                // Only TagType is read here; UploadDataType is not checked, so every save item
                // goes to the phone writers. Add goes to the insert path and Update goes to the
                // update path.
                switch (saveItem.TagType)
                {
                    case ETagType.Add:
                        return InsertPhoneItems(dbConn, saveItem);
                    case ETagType.Update:
                        return UpdatePhoneItems(dbConn, saveItem);
                    // Delete items go to DeletePhoneItems.
                    case ETagType.Delete:
                        return DeletePhoneItems(dbConn, saveItem);
                    // Any other tag writes nothing and returns false.
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 处理短信数据写入到模型，上传短信
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="saveItem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InsertPhoneItems(DbConnection dbConn, UploadSaveItem saveItem)
        {
            // Writes accepted Add items one row at a time with a single prepared command. The
            // command is built on the first call, with 0 for its four value arguments, and stored
            // in addCommands under the phone data type. Later calls reuse it, so the dbConn
            // argument matters only on that first call; each item then overwrites the UUID,
            // PlanID, GroupID and ID parameters before the command runs.
            try
            {
                // Cancellation is checked only on entry; a batch that has started is written in
                // full unless a row throws.
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;
                var dataType = EUploadDataType.Phone;
                DbCommand cmd = null;
                if (addCommands.ContainsKey(dataType))
                {
                    cmd = addCommands[dataType];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Phone.GetUploadAddCommand(dbConn, 0, 0, 0, 0);
                    addCommands[dataType] = cmd;
                }

                foreach (var item in saveItem.Items)
                {
                    // The group is marked as changed in mTreeModify before its row is written, so
                    // a row that then fails still leaves its group marked.
                    mTreeModify.SetChildModify(EDataType.Phone, item.GroupUUID);

                    DalFactory.EditorDB.Phone.SetParameter(cmd, JW_Phone.UUID, item.UUID);
                    DalFactory.EditorDB.Phone.SetParameter(cmd, JW_Phone.PlanID, item.PlanID);
                    DalFactory.EditorDB.Phone.SetParameter(cmd, JW_Phone.GroupID, item.GroupID);
                    DalFactory.EditorDB.Phone.SetParameter(cmd, JW_Phone.ID, item.ID);
                    // If one row throws, the rows before it in this batch have already been
                    // executed, and the method logs the error and returns false.
                    DalFactory.EditorDB.Phone.ExecuteNonQuery(cmd);
                }

                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 处理短信数据写入到模型，上传短信，删除数据
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="saveItem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DeletePhoneItems(DbConnection dbConn, UploadSaveItem saveItem)
        {
            // Deletes accepted items by UUID with one command cached in deleteCommands. Like the
            // insert writer, it builds the command on first use with a 0 argument and reuses it
            // afterwards whatever connection is passed.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;
                var dataType = EUploadDataType.Phone;
                DbCommand cmd = null;
                if (deleteCommands.ContainsKey(dataType))
                {
                    cmd = deleteCommands[dataType];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Phone.GetDeleteCommand(dbConn, 0);
                    deleteCommands[dataType] = cmd;
                }

                foreach (var item in saveItem.Items)
                {
                    // As in the insert writer, the group is marked before the delete runs, and a
                    // throw part-way leaves earlier rows already deleted.
                    mTreeModify.SetChildModify(EDataType.Phone, item.GroupUUID);
                    DalFactory.EditorDB.Phone.SetParameter(cmd, JW_Phone.UUID, item.UUID);
                    DalFactory.EditorDB.Phone.ExecuteNonQuery(cmd);
                }

                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 处理短信数据写入到模型，上传短信，更新数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdatePhoneItems(DbConnection dbConn, UploadSaveItem saveItem)
        {
            // Writes accepted Update items through a command cached in updateCommands, built once
            // from GetUploadUpdateCommand and reused afterwards. Only the UUID parameter is set
            // per item here.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;
                var dataType = EUploadDataType.Phone;
                DbCommand cmd = null;
                if (updateCommands.ContainsKey(dataType))
                {
                    cmd = updateCommands[dataType];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Phone.GetUploadUpdateCommand(dbConn, 0);
                    updateCommands[dataType] = cmd;
                }

                foreach (var item in saveItem.Items)
                {
                    // Marks the item's group as changed before the update runs, the same order as
                    // in the other two writers.
                    mTreeModify.SetChildModify(EDataType.Phone, item.GroupUUID);
                    DalFactory.EditorDB.Phone.SetParameter(cmd, JW_Phone.UUID, item.UUID);
                    DalFactory.EditorDB.Phone.ExecuteNonQuery(cmd);
                }

                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 处理二类数据上传
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessSublinkUploads()
        {
            // Runs only when checkResult holds an entry for sublinks. It first runs the sublink
            // Delete dispatcher to completion, then starts StartPhoneQueue and StartPhoneProcess
            // together through Parallel.Invoke and returns once both have finished.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Sublink;
                // This ContainsKey test comes before the called dispatcher reads Result[dataType]
                // directly; that dispatcher only checks the entry for null.
                if (checkResult.Result.ContainsKey(dataType))
                {
                    DispatchSublinkCheckTypeThree();
                    System.Threading.Tasks.Parallel.Invoke(StartPhoneQueue,
                        StartPhoneProcess);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理二类数据变更
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchSublinkCheckTypeOne()
        {
            // Sublink version of the phone Add dispatcher. Items under a blocked, locked or
            // skipped plan or group are counted once each and reported as sublink progress, and
            // the rest go to QueueSublinkUpload in parallel chunks.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Sublink;
                var tagType = ETagType.Add;
                // A null sublink entry, a missing Add key or an empty Add list ends the method
                // without any progress report.
                if (checkResult.Result[dataType] == null
                    || !checkResult.Result[dataType].ContainsKey(tagType)
                    || checkResult.Result[dataType][tagType].Count == 0)
                    return;

                var modifyItems = checkResult.Result[dataType][tagType];
                var modifyUUIDs = new List<long>();
                foreach (var modifyItem in modifyItems)
                {
                    if (blockedUuids.ContainsKey(modifyItem.PlanUuid) || blockedUuids.ContainsKey(modifyItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    if (lockedUuids.ContainsKey(modifyItem.PlanUuid) || lockedUuids.ContainsKey(modifyItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    if (skippedUuids.ContainsKey(modifyItem.PlanUuid) || skippedUuids.ContainsKey(modifyItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    modifyUUIDs.Add(modifyItem.Uuid);
                }

                if (modifyUUIDs.Count == 0) return;
                var collectionsList = TaskSplitHelper<long>.SplitCollectionsByPer(modifyUUIDs, EditorConfig.TaskCount);

                // Blocks until QueueSublinkUpload has run on every chunk.
                Parallel.ForEach(collectionsList, QueueSublinkUpload);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理二类数据线程
        /// </summary>
        /// <param name="tag"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadSublinkInsertBatch(object tag)
        {
            // Uploads one batch of new sublink records through AddMobileSublinks and queues
            // accepted items under the Sublink data type and the Add tag.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Sublink;
                var tagType = ETagType.Add;

                // tag is cast with as to a sublink list; any other argument type becomes null
                // here.
                var uploadUUIDs = tag as List<MSublink>;
                var uploadData = uploadService.AddMobileSublinks(uploadUUIDs);
                if (uploadData.SuccessItems != null && uploadData.SuccessItems.Count > 0)
                {
                    var saveItem = new UploadSaveItem()
                    {
                        UploadDataType = dataType,
                        TagType = tagType,
                        Items = uploadData.SuccessItems
                    };

                    EnqueueSaveItem(saveItem);
                }

                if (uploadData.ErrorItems != null && uploadData.ErrorItems.Count > 0)
                {
                    foreach (var errorItem in uploadData.ErrorItems)
                    {
                        // Each rejected sublink advances currentIndex once and is reported under
                        // the Sublink data type.
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(dataType, errorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理二类删除数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchSublinkCheckTypeThree()
        {
            // Filters the sublink Delete set with blockedUuids and skippedUuids only, as the phone
            // delete dispatcher does, and sends the remaining UUIDs to ProcessSublinkUpload.
            // ProcessSublinkUploads calls this method before it starts the phone queue.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Sublink;
                var tagType = ETagType.Delete;
                if (checkResult.Result[dataType] == null
                    || !checkResult.Result[dataType].ContainsKey(tagType)
                    || checkResult.Result[dataType][tagType].Count == 0)
                    return;

                var deleteItems = checkResult.Result[dataType][tagType];
                var deleteUUIDs = new List<long>();
                foreach (var deleteItem in deleteItems)
                {
                    if (blockedUuids.ContainsKey(deleteItem.PlanUuid) || blockedUuids.ContainsKey(deleteItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    if (skippedUuids.ContainsKey(deleteItem.PlanUuid) || skippedUuids.ContainsKey(deleteItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    deleteUUIDs.Add(deleteItem.Uuid);
                }

                // An empty list after filtering ends the method before any split or parallel work.
                if (deleteUUIDs.Count == 0) return;
                var collectionsList = TaskSplitHelper<long>.SplitCollectionsByPer(deleteUUIDs, EditorConfig.TaskCount);

                // Blocks until ProcessSublinkUpload has run on every chunk.
                Parallel.ForEach(collectionsList, ProcessSublinkUpload);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理二类删除数据线程
        /// </summary>
        /// <param name="tag"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UploadSublinkDeleteBatch(object tag)
        {
            // Sends one batch to DeleteMobileSublinks. Accepted items are queued with the Sublink
            // data type and the Delete tag, and each rejected one advances currentIndex and is
            // reported.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Sublink;
                var tagType = ETagType.Delete;

                var uploadUUIDs = tag as List<MSublink>;
                var uploadData = uploadService.DeleteMobileSublinks(uploadUUIDs);
                if (uploadData.SuccessItems != null && uploadData.SuccessItems.Count > 0)
                {
                    var saveItem = new UploadSaveItem()
                    {
                        UploadDataType = dataType,
                        TagType = tagType,
                        Items = uploadData.SuccessItems
                    };

                    EnqueueSaveItem(saveItem);
                }

                if (uploadData.ErrorItems != null && uploadData.ErrorItems.Count > 0)
                {
                    foreach (var errorItem in uploadData.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(dataType, errorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Filters the sublink Update set with the blocked, locked and skipped UUID sets, in that
        /// order, counting each dropped item once, and hands the rest to QueueSublinkRecords in
        /// parallel chunks. An absent or empty Update set ends the method with no progress report.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchSublinkCheckTypeTwo()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                var dataType = EUploadDataType.Sublink;
                var tagType = ETagType.Update;
                if (checkResult.Result[dataType] == null
    || !checkResult.Result[dataType].ContainsKey(tagType)
    || checkResult.Result[dataType][tagType].Count == 0)
                    return;

                var appendItems = checkResult.Result[dataType][tagType];
                var appendUUIDs = new List<long>();
                foreach (var appendItem in appendItems)
                {
                    if (blockedUuids.ContainsKey(appendItem.PlanUuid) || blockedUuids.ContainsKey(appendItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    if (lockedUuids.ContainsKey(appendItem.PlanUuid) || lockedUuids.ContainsKey(appendItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    if (skippedUuids.ContainsKey(appendItem.PlanUuid) || skippedUuids.ContainsKey(appendItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);

                        ReportProgress(dataType);

                        continue;
                    }

                    appendUUIDs.Add(appendItem.Uuid);
                }

                if (appendUUIDs.Count == 0) return;
                var collectionsList = TaskSplitHelper<long>.SplitCollectionsByPer(appendUUIDs, EditorConfig.TaskCount);

                // Blocks until QueueSublinkRecords has run on every chunk.
                Parallel.ForEach(collectionsList, QueueSublinkRecords);
            }
            catch (Exception ex)
            {
                // Exceptions from the filtering or from the parallel chunks are logged here, and
                // the method returns normally.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
