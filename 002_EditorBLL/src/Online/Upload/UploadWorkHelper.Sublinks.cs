/*
 * Uploads sublink changes to a remote upload service and writes the confirmed results back to the
 * local database, for two data types: Sublink (update results only) and MobileSublink (add, update
 * and delete). The Check methods read checkResult, drop items whose plan or group UUID is listed
 * in blockedUuids, lockedUuids or skippedUuids, split the remaining IDs into batches and process
 * the batches in parallel. The Handle methods send a batch to uploadService, queue the successful
 * items as an UploadSaveItem through EnqueueSaveItem, and report each failed item. The Save
 * methods take such an item and write its rows through DbCommands cached per EUploadDataType in
 * addCommands, updateCommands and deleteCommands, marking each item's group in mTreeModify. Every
 * method returns early once taskCommand is cancelled or complete, and it logs any exception and
 * swallows it instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Pro.Common;
using Pro.Common.Helper;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// 上传线路修改数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleUpdateResultsForTypeSeven(object request)
        {
            // Sends a batch of modified Sublink records to UpdateMobileSublinks and splits the
            // result: successes are queued as one save item for local persistence, and failures
            // are counted and reported one by one. A thrown exception is only logged, so the
            // caller cannot tell a failed batch from a successful one.
            try
            {
                // This cancel check opens every method in this file, so a cancelled or completed
                // task makes no service call and no database write.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType nUploadDataType = EUploadDataType.Sublink;
                ETagType nTagType = ETagType.Update;
                // The `as` cast yields null when request is not a List<MSublink>, and that null is
                // passed on to the service unchanged.
                List<MSublink> vMRequest = request as List<MSublink>;
                UploadDataResult vResult = uploadService.UpdateMobileSublinks(vMRequest);
                // Example: 5 success items and 2 error items give one queued save item holding all
                // 5, plus two increments of currentIndex and two error reports. This method does
                // not advance currentIndex for the successes.
                if (vResult.SuccessItems != null && vResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem vUploadSaveItem = new UploadSaveItem();
                    vUploadSaveItem.UploadDataType = nUploadDataType;
                    vUploadSaveItem.TagType = nTagType;
                    vUploadSaveItem.Items = vResult.SuccessItems;
                    // The TagType set above is the value that SaveItemByTagType and
                    // SaveSublinkItemByTagType switch on to choose the add, update or delete
                    // writer.
                    EnqueueSaveItem(vUploadSaveItem);
                }
                if (vResult.ErrorItems != null && vResult.ErrorItems.Count > 0)
                {
                    foreach (var item in vResult.ErrorItems)
                    {
                        // currentIndex is advanced once per rejected item, so items the server
                        // refused still count toward the progress total.
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(nUploadDataType, item);
                    }
                }                
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// 按标记类型保存线路数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveItemByTagType(DbConnection vCon, UploadSaveItem vUploadSaveItem)
        {
            // Routes a save item to the add, update or delete writer for Sublink rows on the given
            // connection. It returns that writer's result, or false when the task is cancelled,
            // when the tag is unknown or when an exception is thrown.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                switch (vUploadSaveItem.TagType)
                {
                    case ETagType.Add:
                        return SaveAddedItems(vCon, vUploadSaveItem);
                    case ETagType.Update:
                        return UpdateChangedItems(vCon, vUploadSaveItem);
                    case ETagType.Delete:
                        return DeleteRemovedItems(vCon, vUploadSaveItem);
                    // Any tag other than Add, Update or Delete writes nothing and reports false.
                    default:
                        return false;
                }
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// 保存线路删除结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DeleteRemovedItems(DbConnection vCon, UploadSaveItem vUploadSaveItem)
        {
            // Deletes the local Sublink row of each confirmed item, one UUID at a time, through a
            // single reused delete command.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType nUploadDataType = EUploadDataType.Sublink;
                DbCommand vDelDbCmd = null;
                // The delete command is cached in deleteCommands under the Sublink key. The first
                // call builds it on vCon, and later calls reuse it whatever connection they are
                // given.
                if (deleteCommands.ContainsKey(nUploadDataType))
                {
                    vDelDbCmd = deleteCommands[nUploadDataType];
                }
                else
                {
                    vDelDbCmd = DalFactory.EditorDB.Sublink.GetDeleteCommand(vCon, 0);
                    deleteCommands[nUploadDataType] = vDelDbCmd;
                }
                // An empty Items list executes nothing and still returns true.
                foreach (var item in vUploadSaveItem.Items)
                {                                                            
                    // The group is marked modified before the row is written. If ExecuteNonQuery
                    // throws, that group is already marked, the rows from earlier iterations stay
                    // deleted, and the method returns false without touching the remaining items.
                    mTreeModify.SetChildModify(EDataType.Sublink, item.GroupUUID);
                    DalFactory.EditorDB.Sublink.SetParameter(vDelDbCmd, "UUID", item.UUID);
                    DalFactory.EditorDB.Sublink.ExecuteNonQuery(vDelDbCmd); 
                }
                return true;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// 保存线路新增结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveAddedItems(DbConnection vCon, UploadSaveItem vUploadSaveItem)
        {
            // Inserts a local Sublink row for each item the server accepted as added, binding
            // UUID, PlanID, GroupID and ID on the shared add command.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType nUploadDataType = EUploadDataType.Sublink;
                DbCommand vAddDbCmd = null;
                // The add command is built once per data type on the first connection passed in
                // and cached in addCommands. Later calls reuse it even if vCon is a different
                // connection, so the cache must not outlive that connection.
                if (addCommands.ContainsKey(nUploadDataType))
                {
                    vAddDbCmd = addCommands[nUploadDataType];
                }
                else
                {
                    vAddDbCmd = DalFactory.EditorDB.Sublink.GetUploadAddCommand(vCon, 0, 0, 0, 0);
                    addCommands[nUploadDataType] = vAddDbCmd;
                }
                foreach (var item in vUploadSaveItem.Items)
                {
                    // The group is marked as having a modified child before its row is inserted,
                    // the same order as in the delete and update writers.
                    mTreeModify.SetChildModify(EDataType.Sublink, item.GroupUUID);                                    
                    // All four parameters are rebound before each ExecuteNonQuery, so the values
                    // of the previous item never carry over into the next row.
                    DalFactory.EditorDB.Sublink.SetParameter(vAddDbCmd, "UUID", item.UUID);
                    DalFactory.EditorDB.Sublink.SetParameter(vAddDbCmd, "PlanID", item.PlanID);
                    DalFactory.EditorDB.Sublink.SetParameter(vAddDbCmd, "GroupID", item.GroupID);
                    DalFactory.EditorDB.Sublink.SetParameter(vAddDbCmd, "ID", item.ID);
                    DalFactory.EditorDB.Sublink.ExecuteNonQuery(vAddDbCmd);
                }
                return true;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// 保存线路修改结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateChangedItems(DbConnection vCon, UploadSaveItem vUploadSaveItem)
        {
            // Applies the update command to each confirmed Sublink item, using the same
            // cache-then-loop pattern as the add and delete writers.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType nUploadDataType = EUploadDataType.Sublink;
                DbCommand vUpdateDbCmd = null;
                // The update command is cached in updateCommands under the Sublink key, so it is
                // built once on the first connection passed in.
                if (updateCommands.ContainsKey(nUploadDataType))
                {
                    vUpdateDbCmd = updateCommands[nUploadDataType];
                }
                else
                {
                    vUpdateDbCmd = DalFactory.EditorDB.Sublink.GetUploadUpdateCommand(vCon, 0);
                    updateCommands[nUploadDataType] = vUpdateDbCmd;
                }
                foreach (var item in vUploadSaveItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Sublink, item.GroupUUID);                    
                    // Only UUID is bound for each item, so the command identifies the row by that
                    // UUID alone.
                    DalFactory.EditorDB.Sublink.SetParameter(vUpdateDbCmd, "UUID", item.UUID);
                    DalFactory.EditorDB.Sublink.ExecuteNonQuery(vUpdateDbCmd);
                }
                return true;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// 上传 SublinkWorkarea：先删除，再并行新增和修改
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunCheckPipelinesForTypeSix()
        {
            // Runs the MobileSublink stage: deletes are handled first, then two further actions
            // run side by side.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType nUploadDataType = EUploadDataType.MobileSublink;
                // The whole stage is skipped when checkResult has no MobileSublink entry.
                // CheckRemovedSublinks indexes Result directly and depends on this key check
                // having passed.
                if (checkResult.Result.ContainsKey(nUploadDataType))
                {
                    // The call is synchronous, and the Parallel.ForEach inside it blocks until
                    // every delete batch has been handled, so deletes are dispatched before the
                    // next two actions start.
                    CheckRemovedSublinks();
                    // Parallel.Invoke runs both actions concurrently and returns only after both
                    // have finished. An exception from either one surfaces as an
                    // AggregateException and reaches the catch below.
                    Parallel.Invoke(new Action[] {
                        StartSublinkRecords,
                        StartSublinkApply
                        });
                }
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// SublinkWorkarea 数据新增
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckAddedSublinks()
        {
            // Collects the IDs of MobileSublink Add check items that are not blocked, locked or
            // skipped, then hands them in batches to a SublinkTaskLoader.
            try
            {
                // The loader is created, and its Owner set to this helper, before the cancel check
                // runs.
                SublinkTaskLoader vTaskLoader = new SublinkTaskLoader();
                vTaskLoader.Owner = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                vTaskLoader._UploadDataType = EUploadDataType.MobileSublink;
                ETagType nTagType = ETagType.Add;
                // Result is indexed without checking that the key exists. The null test only
                // covers a key that is present with a null value, and the last two tests return
                // early when there is no Add list or the Add list is empty.
                if (checkResult.Result[vTaskLoader._UploadDataType] == null
                    || !checkResult.Result[vTaskLoader._UploadDataType].ContainsKey(nTagType)
                    || checkResult.Result[vTaskLoader._UploadDataType][nTagType].Count == 0)
                {
                    return;
                }
                List<UploadCheckItem> vAddNormalCheck = checkResult.Result[vTaskLoader._UploadDataType][nTagType];
                List<long> vNormalAddIDList = new List<long>();
                // The filters are tried in order: blocked, then locked, then skipped. The first
                // match wins, so each filtered item advances currentIndex exactly once. Example:
                // one item blocked by plan, one skipped by group and one clean item give two
                // increments and an ID list of one.
                foreach (var item in vAddNormalCheck)
                {
                    // Blocked and locked items are reported through ReportProgressChanged, while
                    // skipped items below go through ReportProgress instead.
                    if (blockedUuids.ContainsKey(item.PlanUuid) || blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(vTaskLoader._UploadDataType);
                        continue;
                    }
                    if (lockedUuids.ContainsKey(item.PlanUuid) || lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(vTaskLoader._UploadDataType);
                        continue;
                    }
                    if (skippedUuids.ContainsKey(item.PlanUuid) || skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(vTaskLoader._UploadDataType);
                        continue;
                    }
                    // Only items that pass all three filters add their Uuid to the upload list.
                    vNormalAddIDList.Add(item.Uuid);
                }
                if (vNormalAddIDList.Count == 0)
                {
                    return;
                }
                // The ID list is split into batches using EditorConfig.TaskCount. Parallel.ForEach
                // then runs LoadSublinkTasks on the batches concurrently and returns only after
                // all of them finish.
                List<List<long>> vAllTask = TaskSplitHelper<long>.SplitCollectionsByPer(vNormalAddIDList, EditorConfig.TaskCount);
                Parallel.ForEach(vAllTask, vTaskLoader.LoadSublinkTasks);
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// 上传 SublinkWorkarea 新增数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleSublinkAddResults(object request)
        {
            // Sends a batch of MobileSublink records to AddSublinks and handles the result the
            // same way as the Sublink update handler: successes become one save item tagged Add,
            // and each failure is counted and reported.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType nUploadDataType = EUploadDataType.MobileSublink;
                ETagType nTagType = ETagType.Add;
                List<MSublink> vMRequest = request as List<MSublink>;
                UploadDataResult vResult = uploadService.AddSublinks(vMRequest);
                if (vResult.SuccessItems != null && vResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem vUploadSaveItem = new UploadSaveItem();
                    vUploadSaveItem.UploadDataType = nUploadDataType;
                    vUploadSaveItem.TagType = nTagType;
                    vUploadSaveItem.Items = vResult.SuccessItems;
                    // The save item is tagged MobileSublink and Add, so SaveSublinkItemByTagType
                    // sends it to SaveAddedSublinks.
                    EnqueueSaveItem(vUploadSaveItem);
                }
                if (vResult.ErrorItems != null && vResult.ErrorItems.Count > 0)
                {
                    foreach (var item in vResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(nUploadDataType, item);
                    }
                }
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// SublinkWorkarea 数据删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckRemovedSublinks()
        {
            // Filters the MobileSublink Delete check items and sends the remaining IDs in batches
            // to HandleSublinkRemoveResults. Unlike the add and update checks, lockedUuids is not
            // consulted, so an item that is only locked is still sent for deletion.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType nUploadDataType = EUploadDataType.MobileSublink;
                ETagType nTagType = ETagType.Delete;
                if (checkResult.Result[nUploadDataType] == null
                    || !checkResult.Result[nUploadDataType].ContainsKey(nTagType)
                    || checkResult.Result[nUploadDataType][nTagType].Count == 0)
                {
                    return;
                }
                List<UploadCheckItem> vDelNormalCheck = checkResult.Result[nUploadDataType][nTagType];
                List<long> vNormalDelIDList = new List<long>();
                // Example: three delete items, of which one has a blocked group and one a skipped
                // plan, give two currentIndex increments and one ID in vNormalDelIDList.
                foreach (var item in vDelNormalCheck)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) || blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(nUploadDataType);
                        continue;
                    }
                    if (skippedUuids.ContainsKey(item.PlanUuid) || skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(nUploadDataType);
                        continue;
                    }
                    vNormalDelIDList.Add(item.Uuid);
                }
                if (vNormalDelIDList.Count == 0)
                {
                    return;
                }
                List<List<long>> vAllTask = TaskSplitHelper<long>.SplitCollectionsByPer(vNormalDelIDList, EditorConfig.TaskCount);
                // Each batch is passed as the object argument of HandleSublinkRemoveResults on a
                // worker thread, and this call blocks until all batches are done.
                Parallel.ForEach(vAllTask, HandleSublinkRemoveResults);
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// 上传 SublinkWorkarea 删除数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleSublinkRemoveResults(object request)
        {
            // Sends a batch to DeleteSublinks and queues the successes as one MobileSublink save
            // item tagged Delete, while each failure advances currentIndex and is reported.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType nUploadDataType = EUploadDataType.MobileSublink;
                ETagType nTagType = ETagType.Delete;
                List<MSublink> vMRequest = request as List<MSublink>;
                UploadDataResult vResult = uploadService.DeleteSublinks(vMRequest);
                if (vResult.SuccessItems != null && vResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem vUploadSaveItem = new UploadSaveItem();
                    vUploadSaveItem.UploadDataType = nUploadDataType;
                    vUploadSaveItem.TagType = nTagType;
                    vUploadSaveItem.Items = vResult.SuccessItems;
                    EnqueueSaveItem(vUploadSaveItem);
                }
                if (vResult.ErrorItems != null && vResult.ErrorItems.Count > 0)
                {
                    foreach (var item in vResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(nUploadDataType, item);
                    }
                }
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// SublinkWorkarea 数据修改
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckChangedSublinks()
        {
            // Applies the same blocked, locked and skipped filters as the add check to the
            // MobileSublink Update items, then passes the surviving IDs in batches to
            // QueueSublinkBatch.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType nUploadDataType = EUploadDataType.MobileSublink;
                ETagType nTagType = ETagType.Update;
                // As in the other check methods, Result is indexed without a prior key check. A
                // missing Update list or an empty one ends the method with no progress reported.
                if (checkResult.Result[nUploadDataType] == null
                    || !checkResult.Result[nUploadDataType].ContainsKey(nTagType)
                    || checkResult.Result[nUploadDataType][nTagType].Count == 0)
                {
                    return;
                }
                List<UploadCheckItem> vUpdateNormalCheck = checkResult.Result[nUploadDataType][nTagType];
                List<long> vNormalUpdateIDList = new List<long>();
                foreach (var item in vUpdateNormalCheck)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) || blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(nUploadDataType);
                        continue;
                    }
                    if (lockedUuids.ContainsKey(item.PlanUuid) || lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(nUploadDataType);
                        continue;
                    }
                    if (skippedUuids.ContainsKey(item.PlanUuid) || skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(nUploadDataType);
                        continue;
                    }
                    vNormalUpdateIDList.Add(item.Uuid);
                }
                if (vNormalUpdateIDList.Count == 0)
                {
                    return;
                }
                List<List<long>> vAllTask = TaskSplitHelper<long>.SplitCollectionsByPer(vNormalUpdateIDList, EditorConfig.TaskCount);
                // The batches run concurrently, and the method returns only after every
                // QueueSublinkBatch call has finished.
                Parallel.ForEach(vAllTask, QueueSublinkBatch);
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// 上传 SublinkWorkarea 修改数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleSublinkUpdateResults(object request)
        {
            // Sends a batch to UploadSublinks and queues the accepted items as one MobileSublink
            // save item tagged Update, while each rejected item is counted and reported.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType nUploadDataType = EUploadDataType.MobileSublink;
                ETagType nTagType = ETagType.Update;
                List<MSublink> vMRequest = request as List<MSublink>;
                UploadDataResult vResult = uploadService.UploadSublinks(vMRequest);
                if (vResult.SuccessItems != null && vResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem vUploadSaveItem = new UploadSaveItem();
                    vUploadSaveItem.UploadDataType = nUploadDataType;
                    vUploadSaveItem.TagType = nTagType;
                    vUploadSaveItem.Items = vResult.SuccessItems;
                    EnqueueSaveItem(vUploadSaveItem);
                }
                if (vResult.ErrorItems != null && vResult.ErrorItems.Count > 0)
                {
                    foreach (var item in vResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(nUploadDataType, item);
                    }
                }
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// 按标记类型保存 SublinkWorkarea 数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveSublinkItemByTagType(DbConnection vCon, UploadSaveItem vUploadSaveItem)
        {
            // The MobileSublink counterpart of SaveItemByTagType: it chooses the writer by TagType
            // and returns false when the task is cancelled, when the tag is unknown or when an
            // exception is thrown.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                switch (vUploadSaveItem.TagType)
                {
                    case ETagType.Add:
                        return SaveAddedSublinks(vCon, vUploadSaveItem);
                    case ETagType.Update:
                        return UpdateChangedSublinks(vCon, vUploadSaveItem);
                    case ETagType.Delete:
                        return DeleteRemovedSublinks(vCon, vUploadSaveItem);
                    default:
                        return false;
                }
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// 保存 SublinkWorkarea 新增结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveAddedSublinks(DbConnection vCon, UploadSaveItem vUploadSaveItem)
        {
            // Performs the same inserts through the Sublink DAL as SaveAddedItems, but caches the
            // command under the MobileSublink key, so the two data types hold separate command
            // objects in addCommands.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType nUploadDataType = EUploadDataType.MobileSublink;
                DbCommand vAddDbCmd = null;
                // Because of that separate key, the first MobileSublink add builds its own command
                // on the vCon of that call, even when a Sublink add command already exists.
                if (addCommands.ContainsKey(nUploadDataType))
                {
                    vAddDbCmd = addCommands[nUploadDataType];
                }
                else
                {
                    vAddDbCmd = DalFactory.EditorDB.Sublink.GetUploadAddCommand(vCon, 0, 0, 0, 0);
                    addCommands[nUploadDataType] = vAddDbCmd;
                }
                foreach (var item in vUploadSaveItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Sublink, item.GroupUUID);
                    DalFactory.EditorDB.Sublink.SetParameter(vAddDbCmd, "UUID", item.UUID);
                    DalFactory.EditorDB.Sublink.SetParameter(vAddDbCmd, "PlanID", item.PlanID);
                    DalFactory.EditorDB.Sublink.SetParameter(vAddDbCmd, "GroupID", item.GroupID);
                    DalFactory.EditorDB.Sublink.SetParameter(vAddDbCmd, "ID", item.ID);
                    DalFactory.EditorDB.Sublink.ExecuteNonQuery(vAddDbCmd);
                }
                return true;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// 保存 SublinkWorkarea 删除结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DeleteRemovedSublinks(DbConnection vCon, UploadSaveItem vUploadSaveItem)
        {
            // Deletes the local row of each confirmed MobileSublink item by UUID. Its delete
            // command is cached under the MobileSublink key, apart from the Sublink delete
            // command.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType nUploadDataType = EUploadDataType.MobileSublink;
                DbCommand vDelDbCmd = null;
                if (deleteCommands.ContainsKey(nUploadDataType))
                {
                    vDelDbCmd = deleteCommands[nUploadDataType];
                }
                else
                {
                    vDelDbCmd = DalFactory.EditorDB.Sublink.GetDeleteCommand(vCon, 0);
                    deleteCommands[nUploadDataType] = vDelDbCmd;
                }
                // The group is marked before each delete. An exception partway through leaves the
                // earlier rows deleted and makes the method return false.
                foreach (var item in vUploadSaveItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Sublink, item.GroupUUID);
                    DalFactory.EditorDB.Sublink.SetParameter(vDelDbCmd, "UUID", item.UUID);
                    DalFactory.EditorDB.Sublink.ExecuteNonQuery(vDelDbCmd);
                }
                return true;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// 保存 SublinkWorkarea 修改结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateChangedSublinks(DbConnection vCon, UploadSaveItem vUploadSaveItem)
        {
            // Runs the update command for each confirmed MobileSublink item, binding only UUID,
            // with the command cached under the MobileSublink key in updateCommands.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType nUploadDataType = EUploadDataType.MobileSublink;
                DbCommand vUpdateDbCmd = null;
                if (updateCommands.ContainsKey(nUploadDataType))
                {
                    vUpdateDbCmd = updateCommands[nUploadDataType];
                }
                else
                {
                    vUpdateDbCmd = DalFactory.EditorDB.Sublink.GetUploadUpdateCommand(vCon, 0);
                    updateCommands[nUploadDataType] = vUpdateDbCmd;
                }
                // An empty Items list writes nothing and returns true, the same as in the other
                // writers.
                foreach (var item in vUploadSaveItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Sublink, item.GroupUUID);
                    DalFactory.EditorDB.Sublink.SetParameter(vUpdateDbCmd, "UUID", item.UUID);
                    DalFactory.EditorDB.Sublink.ExecuteNonQuery(vUpdateDbCmd);
                }
                return true;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
                return false;
            }
        }

        /// <summary>
        /// 上传创意数据：先删除，再并行处理其余数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunCheckPipelinesForTypeFour()
        {
            // Runs the Idea stage in the same shape as the MobileSublink stage: delete checks
            // first and synchronously, then two actions together.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType nUploadDataType = EUploadDataType.Idea;
                // Without an Idea entry in checkResult, none of the three calls is made.
                if (checkResult.Result.ContainsKey(nUploadDataType))
                {
                    DispatchIdeaDeleteChecks();
                    // Both actions start only after DispatchIdeaDeleteChecks returns, and
                    // Parallel.Invoke waits for both of them to finish before this method returns.
                    Parallel.Invoke(new Action[] {
                        StartSublinkBatch,
                        StartIdeaProcess
                        });
                }
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }
    }
}
