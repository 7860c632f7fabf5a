/*
 * Uploads lists and links to the upload service and writes the results back to the local database.
 * ProcessListUpload sends changed MLists. For links, CheckLinkAdds, CheckLinkDeletes and
 * CheckLinkUpdates read the matching entries of checkResult, drop items whose plan or group UUID
 * is in the blocked or skipped sets (and, for adds and updates, the locked set), split the
 * remaining UUIDs into chunks and process them in parallel. The Process methods call the service,
 * queue each batch of successful items with EnqueueSaveItem as an UploadSaveItem tagged with data
 * type and Add, Update or Delete, and count and report every failed item. SaveListItem and
 * SaveLinkItem take such an item with a DbConnection and dispatch it to add, update or delete
 * methods, which run one cached DbCommand per data type for each item and mark its group modified
 * in mTreeModify. Every method first returns when taskCommand is cancelled or complete, and
 * catches and logs its own exceptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;


using Editor.Domain.EditorDB;
using Pro.Common;
using Pro.Common.Helper;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        #region 功课 任务

        /// <summary>
        /// Uploads one batch of changed lists. The argument is typed object and cast with as, so a
        /// value that is not a List&lt;MLists&gt; reaches UploadChangedLists as null. All successes
        /// go to the save queue as one Lists/Update item, and each error item is counted and
        /// reported on its own.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessListUpload(object c)
        {
            try
            {
                // Cancellation and completion are read only on entry, so once the service call
                // starts the batch runs to the end.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Lists;
                ETagType _TagType = ETagType.Update;

                List<MLists> mListAudits = c as List<MLists>;
                // If the service call throws, nothing from this batch is queued or counted; the
                // catch below only logs it.
                UploadDataResult mResult = uploadService.UploadChangedLists(mListAudits);
                // All successful items travel in one UploadSaveItem, and SaveListItem routes an
                // item with this Update tag to UpdateListItems.
                if (mResult.SuccessItems != null && mResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem mDataList = new UploadSaveItem();
                    mDataList.UploadDataType = _UploadDataType;
                    mDataList.TagType = _TagType;
                    mDataList.Items = mResult.SuccessItems;
                    EnqueueSaveItem(mDataList);
                }

                if (mResult.ErrorItems != null && mResult.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem mItem in mResult.ErrorItems)
                    {
                        // currentIndex is passed by ref so the helper changes the shared counter
                        // itself. With two error items, the counter rises by two and two error
                        // reports go out, one per item.
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportErrorProgress(_UploadDataType, mItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller gets no signal that the batch
                // failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>保存修改</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SaveListItem(DbConnection c, UploadSaveItem d)
        {
            // Returns false for a cancelled or completed task, for a TagType other than Add,
            // Update or Delete, and for any exception. Otherwise it returns what the chosen method
            // returns.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }

                switch (d.TagType)
                {
                    case ETagType.Add:
                        return AddListItems(c, d);
                    case ETagType.Update:
                        return UpdateListItems(c, d);
                    case ETagType.Delete:
                        return DeleteListItems(c, d);
                    // Any other tag writes nothing and is reported as false.
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>添加数据项</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AddListItems(DbConnection c, UploadSaveItem d)
        {
            // Returns true only after every item has been executed. If one execution throws, the
            // items before it have already run against the database and the method returns false.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Lists;

                DbCommand cmdAdd = null;
                // The command is built once per data type, on the connection passed the first
                // time, and reused afterwards. The connection passed on later calls is not used.
                // addCommands is shared with AddLinkItems; the data-type key keeps the list and
                // link commands apart.
                if (addCommands.ContainsKey(_UploadDataType))
                {
                    cmdAdd = addCommands[_UploadDataType];
                }
                else
                {
                    // The values for each item are bound through SetParameter in the loop below,
                    // on this one command object, before each execution.
                    cmdAdd = DalFactory.EditorDB.Lists.GetUploadAddCommand(c, 0, 0, 0, 0);
                    addCommands[_UploadDataType] = cmdAdd;
                }

                // An empty Items list executes nothing and still returns true.
                foreach (UploadWorkSuccessItem item in d.Items)
                {
                    // The group is marked modified before the row is written, so the mark stays
                    // even when the execution that follows throws.
                    mTreeModify.SetChildModify(EDataType.Lists, item.GroupUUID);

                    // Parameter names come from StringTable lookups. AddLinkItems uses the same
                    // lookup ids, so the list and link add commands bind parameters of the same
                    // names.
                    DalFactory.EditorDB.Lists.SetParameter(cmdAdd, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Lists.SetParameter(cmdAdd, StringTable.StringTable.GetString(21660), item.PlanID);
                    DalFactory.EditorDB.Lists.SetParameter(cmdAdd, StringTable.StringTable.GetString(21676), item.GroupID);
                    DalFactory.EditorDB.Lists.SetParameter(cmdAdd, StringTable.StringTable.GetString(21694), item.ID);
                    // The command object is reused, so each execution sends the parameter values
                    // just set for this item.
                    DalFactory.EditorDB.Lists.ExecuteNonQuery(cmdAdd);
                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>删除数据项</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool DeleteListItems(DbConnection c, UploadSaveItem d)
        {
            // Follows the same shape as AddListItems: one cached delete command per data type and
            // one execution per item, keyed only by the item's UUID.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType _UploadDataType = EUploadDataType.Lists;

                DbCommand cmdDelete = null;
                // deleteCommands is shared with DeleteLinkItems through the data-type key, and the
                // command stays bound to the connection from the first call.
                if (deleteCommands.ContainsKey(_UploadDataType))
                {
                    cmdDelete = deleteCommands[_UploadDataType];
                }
                else
                {
                    cmdDelete = DalFactory.EditorDB.Lists.GetDeleteCommand(c, 0);
                    deleteCommands[_UploadDataType] = cmdDelete;
                }

                foreach (UploadWorkSuccessItem item in d.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Lists, item.GroupUUID);
                    DalFactory.EditorDB.Lists.SetParameter(cmdDelete, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Lists.ExecuteNonQuery(cmdDelete);
                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>修改数据项</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdateListItems(DbConnection c, UploadSaveItem d)
        {
            // Only the item's UUID is bound before each execution. PlanID, GroupID and ID from the
            // success item are not used here.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType _UploadDataType = EUploadDataType.Lists;

                DbCommand cmdUpdate = null;
                // updateCommands follows the same per-type cache as the add and delete maps and is
                // shared with UpdateLinkItems.
                if (updateCommands.ContainsKey(_UploadDataType))
                {
                    cmdUpdate = updateCommands[_UploadDataType];
                }
                else
                {
                    cmdUpdate = DalFactory.EditorDB.Lists.GetUploadUpdateCommand(c, 0);
                    updateCommands[_UploadDataType] = cmdUpdate;
                }

                foreach (UploadWorkSuccessItem item in d.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Lists, item.GroupUUID);
                    DalFactory.EditorDB.Lists.SetParameter(cmdUpdate, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Lists.ExecuteNonQuery(cmdUpdate);
                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #endregion
        #region 听课关系处理

        /// <summary>听课关系</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessLinkChecks()
        {
            // Parallel.Invoke blocks until both RetryLinks and CheckLinkUpdates have finished, so
            // this method returns only after all the link work it starts is done.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                // Link work runs only when the check result has an entry for 听课关系.
                // CheckLinkDeletes returns before the two calls passed to Parallel.Invoke
                // start.
                EUploadDataType _Type = EUploadDataType.Links;
                if (checkResult.Result.ContainsKey(_Type))
                {
                    CheckLinkDeletes();
                    // If either delegate throws, Parallel.Invoke raises an AggregateException
                    // after both have ended, and the catch below logs it.
                    Parallel.Invoke(RetryLinks, CheckLinkUpdates);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Collects the Links add entries from checkResult and filters them against the blocked,
        /// locked and skipped UUID sets. It uploads the rest in parallel chunks whose MLinks are
        /// loaded from BLinks for the task key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckLinkAdds()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Links;
                ETagType _TagType = ETagType.Add;
                // Result is indexed for Links without testing the key. ProcessLinkChecks makes
                // that test only for the delete and update checks it calls. A null entry, or one
                // with no Add list, returns without any progress report.
                if (checkResult.Result[_UploadDataType] == null || !checkResult.Result[_UploadDataType].ContainsKey(_TagType))
                {
                    return;
                }
                // An empty Add list also returns without reporting progress.
                if (checkResult.Result[_UploadDataType][_TagType].Count == 0)
                {
                    return;
                }
                List<UploadCheckItem> mUploadCheckItems = checkResult.Result[_UploadDataType][_TagType];
                List<long> mUUIDs = new List<long>();
                foreach (UploadCheckItem mCheckItem in mUploadCheckItems)
                {
                    // An item is dropped when its plan UUID or its group UUID appears in a set.
                    // The sets are tried in the order blocked, locked, skipped, so an item found
                    // in several sets is counted and reported once.
                    if (this.blockedUuids.ContainsKey(mCheckItem.PlanUuid) || this.blockedUuids.ContainsKey(mCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }
                    if (this.lockedUuids.ContainsKey(mCheckItem.PlanUuid) || this.lockedUuids.ContainsKey(mCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }
                    // Skipped items report through ReportProgress, while blocked and locked items
                    // use ReportProgressChanged. Each of the three cases advances currentIndex by
                    // exactly one.
                    if (this.skippedUuids.ContainsKey(mCheckItem.PlanUuid) || this.skippedUuids.ContainsKey(mCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    // Only the link's own Uuid is kept; the plan and group UUIDs serve only for
                    // filtering.
                    mUUIDs.Add(mCheckItem.Uuid);
                }

                // When every item was filtered out, there is nothing to upload.
                if (mUUIDs.Count == 0)
                {
                    return;
                }
                // TaskSplitHelper splits the UUIDs using EditorConfig.TaskCount, and each
                // resulting chunk becomes one parallel unit of work.
                List<List<long>> mSplitItems = TaskSplitHelper<long>.SplitCollectionsByPer(mUUIDs, EditorConfig.TaskCount);
                // Parallel.ForEach returns after all chunks finish. ProcessLinkAdd catches its own
                // errors, but an exception from BLinks.GetList propagates out of Parallel.ForEach
                // as an AggregateException and ends in the catch below.
                Parallel.ForEach(mSplitItems, (item) =>
                {
                    List<MLinks> mListConnections = BLinks.GetList(taskCommand.Key, item);
                    ProcessLinkAdd(mListConnections);
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Sends one chunk of new links with UploadAddLinks. Successes are queued as a Links/Add
        /// save item, which SaveLinkItem routes to AddLinkItems, and each error item is counted and
        /// reported.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessLinkAdd(object c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Links;
                ETagType _TagType = ETagType.Add;

                List<MLinks> mListConnections = c as List<MLinks>;
                // From CheckLinkAdds this runs on Parallel.ForEach worker threads, so several
                // chunks reach EnqueueSaveItem, currentIndex and the report methods at once.
                UploadDataResult mResult = uploadService.UploadAddLinks(mListConnections);
                if (mResult.SuccessItems != null && mResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem mDataList = new UploadSaveItem();
                    mDataList.UploadDataType = _UploadDataType;
                    mDataList.TagType = _TagType;
                    mDataList.Items = mResult.SuccessItems;
                    EnqueueSaveItem(mDataList);
                }

                if (mResult.ErrorItems != null && mResult.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem mItem in mResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportErrorProgress(_UploadDataType, mItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Filters the Links Delete entries the same way CheckLinkAdds filters adds, minus the
        /// locked-set test. Each chunk of UUIDs goes straight to UploadLinks.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckLinkDeletes()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Links;
                ETagType _TagType = ETagType.Delete;
                if (checkResult.Result[_UploadDataType] == null || !checkResult.Result[_UploadDataType].ContainsKey(_TagType))
                {
                    return;
                }
                if (checkResult.Result[_UploadDataType][_TagType].Count == 0)
                {
                    return;
                }
                List<UploadCheckItem> mUploadCheckItems = checkResult.Result[_UploadDataType][_TagType];
                List<long> mUUIDs = new List<long>();
                foreach (UploadCheckItem mCheckItem in mUploadCheckItems)
                {
                    // There is no locked check here, so an item whose plan or group is only in
                    // lockedUuids still enters the delete batch.
                    if (this.blockedUuids.ContainsKey(mCheckItem.PlanUuid) || this.blockedUuids.ContainsKey(mCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }
                    if (this.skippedUuids.ContainsKey(mCheckItem.PlanUuid) || this.skippedUuids.ContainsKey(mCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    mUUIDs.Add(mCheckItem.Uuid);
                }

                if (mUUIDs.Count == 0)
                {
                    return;
                }
                List<List<long>> mSplitItems = TaskSplitHelper<long>.SplitCollectionsByPer(mUUIDs, EditorConfig.TaskCount);
                // UploadLinks receives each chunk of UUIDs as it is; this method does no BLinks
                // lookup.
                Parallel.ForEach(mSplitItems, UploadLinks);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Sends one chunk with uploadService.UploadLinks and queues successes as a Links/Delete
        /// save item, which SaveLinkItem routes to DeleteLinkItems.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessLinkDelete(object c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Links;
                ETagType _TagType = ETagType.Delete;

                List<MLinks> mListConnections = c as List<MLinks>;
                UploadDataResult mResult = uploadService.UploadLinks(mListConnections);
                if (mResult.SuccessItems != null && mResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem mDataList = new UploadSaveItem();
                    mDataList.UploadDataType = _UploadDataType;
                    mDataList.TagType = _TagType;
                    mDataList.Items = mResult.SuccessItems;
                    EnqueueSaveItem(mDataList);
                }

                if (mResult.ErrorItems != null && mResult.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem mItem in mResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportErrorProgress(_UploadDataType, mItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Mirrors CheckLinkAdds for the Links Update entries, including the locked-set test.
        /// Instead of loading and uploading each chunk here, it hands each chunk of UUIDs to
        /// QueueLinksUpload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckLinkUpdates()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Links;
                ETagType _TagType = ETagType.Update;
                // From ProcessLinkChecks this runs beside RetryLinks under Parallel.Invoke, after
                // CheckLinkDeletes has returned.
                if (checkResult.Result[_UploadDataType] == null || !checkResult.Result[_UploadDataType].ContainsKey(_TagType))
                {
                    return;
                }
                if (checkResult.Result[_UploadDataType][_TagType].Count == 0)
                {
                    return;
                }
                List<UploadCheckItem> mUploadCheckItems = checkResult.Result[_UploadDataType][_TagType];
                List<long> mUUIDs = new List<long>();
                foreach (UploadCheckItem mCheckItem in mUploadCheckItems)
                {
                    if (this.blockedUuids.ContainsKey(mCheckItem.PlanUuid) || this.blockedUuids.ContainsKey(mCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }
                    if (this.lockedUuids.ContainsKey(mCheckItem.PlanUuid) || this.lockedUuids.ContainsKey(mCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }
                    if (this.skippedUuids.ContainsKey(mCheckItem.PlanUuid) || this.skippedUuids.ContainsKey(mCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    mUUIDs.Add(mCheckItem.Uuid);
                }

                if (mUUIDs.Count == 0)
                {
                    return;
                }
                List<List<long>> mSplitItems = TaskSplitHelper<long>.SplitCollectionsByPer(mUUIDs, EditorConfig.TaskCount);
                // Parallel.ForEach returns only after the QueueLinksUpload call for every chunk
                // has ended.
                Parallel.ForEach(mSplitItems, QueueLinksUpload);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Sends one chunk with uploadService.UpdateLinks and queues successes as a Links/Update
        /// save item, which SaveLinkItem routes to UpdateLinkItems.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessLinkUpdate(object c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Links;
                ETagType _TagType = ETagType.Update;

                List<MLinks> mListConnections = c as List<MLinks>;
                UploadDataResult mResult = uploadService.UpdateLinks(mListConnections);
                if (mResult.SuccessItems != null && mResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem mDataList = new UploadSaveItem();
                    mDataList.UploadDataType = _UploadDataType;
                    mDataList.TagType = _TagType;
                    mDataList.Items = mResult.SuccessItems;
                    EnqueueSaveItem(mDataList);
                }

                if (mResult.ErrorItems != null && mResult.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem mItem in mResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        ReportErrorProgress(_UploadDataType, mItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>保存修改 听课关系</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SaveLinkItem(DbConnection c, UploadSaveItem d)
        {
            // Works the same way as SaveListItem, but on the link tables. False means a cancelled
            // or finished task, an unknown tag, or an exception.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }

                switch (d.TagType)
                {
                    case ETagType.Add:
                        return AddLinkItems(c, d);
                    case ETagType.Update:
                        return UpdateLinkItems(c, d);
                    case ETagType.Delete:
                        return DeleteLinkItems(c, d);
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>添加数据项</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AddLinkItems(DbConnection c, UploadSaveItem d)
        {
            // Writes each successful link add through the Links data access. As in AddListItems, a
            // failure part way through leaves the earlier rows written and returns false.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType _UploadDataType = EUploadDataType.Links;

                DbCommand cmdAdd = null;
                // addCommands is shared with AddListItems; the 听课关系 key keeps this command apart.
                // It stays tied to the connection given on the first call.
                if (addCommands.ContainsKey(_UploadDataType))
                {
                    cmdAdd = addCommands[_UploadDataType];
                }
                else
                {
                    cmdAdd = DalFactory.EditorDB.Links.GetUploadAddCommand(c, 0, 0, 0, 0);
                    addCommands[_UploadDataType] = cmdAdd;
                }

                foreach (UploadWorkSuccessItem item in d.Items)
                {
                    // Marks the link's group in mTreeModify under EDataType.Links before the row
                    // is written.
                    mTreeModify.SetChildModify(EDataType.Links, item.GroupUUID);

                    DalFactory.EditorDB.Links.SetParameter(cmdAdd, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Links.SetParameter(cmdAdd, StringTable.StringTable.GetString(21660), item.PlanID);
                    DalFactory.EditorDB.Links.SetParameter(cmdAdd, StringTable.StringTable.GetString(21676), item.GroupID);
                    DalFactory.EditorDB.Links.SetParameter(cmdAdd, StringTable.StringTable.GetString(21694), item.ID);
                    DalFactory.EditorDB.Links.ExecuteNonQuery(cmdAdd);
                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>删除数据项</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool DeleteLinkItems(DbConnection c, UploadSaveItem d)
        {
            // Deletes each successful link by UUID with one cached command. An empty Items list
            // returns true without touching the database.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Links;

                DbCommand cmdDelete = null;
                // The Links key keeps this delete command apart from the list delete command in
                // deleteCommands.
                if (deleteCommands.ContainsKey(_UploadDataType))
                {
                    cmdDelete = deleteCommands[_UploadDataType];
                }
                else
                {
                    cmdDelete = DalFactory.EditorDB.Links.GetDeleteCommand(c, 0);
                    deleteCommands[_UploadDataType] = cmdDelete;
                }

                foreach (UploadWorkSuccessItem item in d.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Links, item.GroupUUID);
                    DalFactory.EditorDB.Links.SetParameter(cmdDelete, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Links.ExecuteNonQuery(cmdDelete);
                }

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>修改数据项</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool UpdateLinkItems(DbConnection c, UploadSaveItem d)
        {
            // Binds only the UUID for each item, like UpdateListItems, and marks the group before
            // each execution.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }

                EUploadDataType _UploadDataType = EUploadDataType.Links;

                DbCommand cmdUpdate = null;
                if (updateCommands.ContainsKey(_UploadDataType))
                {
                    cmdUpdate = updateCommands[_UploadDataType];
                }
                else
                {
                    cmdUpdate = DalFactory.EditorDB.Links.GetUploadUpdateCommand(c, 0);
                    updateCommands[_UploadDataType] = cmdUpdate;
                }

                foreach (UploadWorkSuccessItem item in d.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Links, item.GroupUUID);
                    DalFactory.EditorDB.Links.SetParameter(cmdUpdate, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Links.ExecuteNonQuery(cmdUpdate);
                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #endregion



        /// <summary>
        /// Runs only when checkResult holds an entry for PCShortSublinks. ProcessDeleteTasks runs
        /// to completion first, then FlushLinks and RetryShortSublinks run in parallel, and
        /// Parallel.Invoke waits for both.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessNodeChecks()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _Type = EUploadDataType.PCShortSublinks;
                if (checkResult.Result.ContainsKey(_Type))
                {
                    ProcessDeleteTasks();
                    // An exception from either branch reaches the catch as an AggregateException
                    // once both branches have ended.
                    Parallel.Invoke(FlushLinks, RetryShortSublinks);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
