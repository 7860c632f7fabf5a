/*
 * Uploads keyword updates and group creates, updates and deletes through uploadService, and
 * records the outcomes in the local database. The scheduler methods read the checked Group items
 * from checkResult and drop any item whose plan or group UUID is already in blockedUuids,
 * lockedUuids or skippedUuids. They split the remaining UUIDs by EditorConfig.TaskCount and hand
 * the chunks out with Parallel.ForEach. The upload methods pass each success list to
 * EnqueueSaveItem as an UploadSaveItem tagged Add, Update or Delete, and write outcomes into the
 * shared UUID maps that later filters read. SaveByTagType turns a save item into keyword row
 * writes through cached DbCommand objects. Every method returns early once taskCommand reports
 * cancel or completion, and each method logs and swallows its own exceptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.BLL.Factory;
using Pro.Common;
using Pro.Common.Helper;
using Bootstrap2;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 上传工作任务
    /// </summary>
    public partial class UploadWorkHelper
    {
        #region 私有方法

        /// <summary>
        /// 批量更新关键词并保存结果
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void UploadKeywordUpdates(object taskState)
        {
            try
            {
                #region
                // This cancel-or-complete check appears on entry to every method here. It is
                // checked only once, before any work starts, so a batch that is already running
                // finishes its loops even if the task is cancelled partway through.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                const EUploadDataType uploadType = EUploadDataType.Keyword;
                const ETagType tagType = ETagType.Update;
                // taskState is typed object. Anything that is not a List<MKeyword> becomes null
                // through the as-cast and is still passed to UpdateKeywords.
                var parDataIDS = taskState as List<MKeyword>;
                var uploadResult = uploadService.UpdateKeywords(parDataIDS);
                // Only a non-empty success list produces a save item, so a batch in which every
                // keyword failed adds nothing to the save queue.
                if (uploadResult.SuccessItems != null &&
                    uploadResult.SuccessItems.Count > 0)
                {
                    var successSaveItem = new UploadSaveItem();
                    successSaveItem.UploadDataType = uploadType;
                    successSaveItem.TagType = tagType;
                    successSaveItem.Items = uploadResult.SuccessItems;
                    this.EnqueueSaveItem(successSaveItem);
                }
                if (uploadResult.ErrorItems != null &&
                    uploadResult.ErrorItems.Count > 0)
                {
                    // Each failed keyword advances the shared currentIndex by one and is reported
                    // with its error. Keyword update failures are not written to blockedUuids or
                    // lockedUuids, so they never cause other items to be skipped.
                    foreach (var err in uploadResult.ErrorItems)
                    { 
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportErrorProgress(uploadType, err);
                    } 
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the upload service, is logged and
                // dropped. Save items already enqueued stay queued, and the caller receives no
                // signal.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 按标记类型保存关键词结果
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="saveItem"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private bool SaveByTagType(DbConnection dbConn, UploadSaveItem saveItem)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                // The tag alone picks the helper, and that helper's bool is returned unchanged.
                // The item's UploadDataType is not read, so every tag goes to a keyword helper.
                // For example, a Delete item goes to DeleteKeywordRows, while an unknown tag
                // returns false without touching the database.
                switch (saveItem.TagType)
                {
                    case ETagType.Add:
                        {
                            return this.AddKeywordRows(dbConn, saveItem);
                        }
                    case ETagType.Update:
                        {
                            return this.UpdateKeywordRows(dbConn, saveItem);
                        }
                    case ETagType.Delete:
                        {
                            return this.DeleteKeywordRows(dbConn, saveItem);
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
            catch (Exception ex)
            {
                // An exception gives the same false that cancellation gives, so a caller cannot
                // tell a failed save from a cancelled one.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 新增成功后在数据库中保存关键词标记
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="saveItem"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private bool AddKeywordRows(DbConnection dbConn, UploadSaveItem saveItem)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                var edt = EUploadDataType.Keyword; 
                DbCommand dbCmd = null;
                // Commands are cached per upload data type in addCommands. The first call builds
                // the command on the dbConn it receives, and every later call reuses that command
                // and ignores its own dbConn argument.
                if (addCommands.ContainsKey(edt))
                {
                    dbCmd = addCommands[edt];
                }
                else
                {
                    // The command is built with zero for all four numeric arguments. Each item's
                    // values are then bound to it through SetParameter inside the loop below.
                    dbCmd = DalFactory.EditorDB.Keyword.GetUploadAddCommand(
                        dbConn, 0, 0, 0, 0);
                    addCommands[edt] = dbCmd;
                }
                // One shared command object is executed once per item, and its parameters are
                // overwritten on each pass. An empty Items list does nothing and returns true. A
                // null list throws, which the catch turns into false.
                foreach (var item in saveItem.Items)
                {
                    // The group's keyword children are marked as modified before the write, so the
                    // mark stays set even if the following execution throws.
                    mTreeModify.SetChildModify(EDataType.Keyword, item.GroupUUID);
                    // Four parameters are set, under names taken from StringTable, from the
                    // success item's UUID, PlanID, GroupID and ID.
                    DalFactory.EditorDB.Keyword.SetParameter(dbCmd, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Keyword.SetParameter(dbCmd, StringTable.StringTable.GetString(21660), item.PlanID);
                    DalFactory.EditorDB.Keyword.SetParameter(dbCmd, StringTable.StringTable.GetString(21676), item.GroupID);
                    DalFactory.EditorDB.Keyword.SetParameter(dbCmd, StringTable.StringTable.GetString(21694), item.ID);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(dbCmd);
                }
                // True means every item was executed. An exception partway through stops the loop,
                // and rows already executed are not undone by this method.
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 删除成功后在数据库中保存关键词标记
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="saveItem"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private bool DeleteKeywordRows(DbConnection dbConn, UploadSaveItem saveItem)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                var edt = EUploadDataType.Keyword;
                DbCommand dbCmd = null;
                // The same per-type caching as the add path, kept in deleteCommands. It is created
                // with a single zero argument on first use and reused afterwards.
                if (deleteCommands.ContainsKey(edt))
                {
                    dbCmd = deleteCommands[edt];
                }
                else
                {
                    dbCmd = DalFactory.EditorDB.Keyword.GetDeleteCommand(dbConn, 0);
                    deleteCommands[edt] = dbCmd;
                }
                foreach (var item in saveItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Keyword, item.GroupUUID);
                    // Only the UUID parameter is set before each execution. The item's plan, group
                    // and ID values are not bound on the delete path.
                    DalFactory.EditorDB.Keyword.SetParameter(dbCmd, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(dbCmd);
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
        /// 更新成功后在数据库中保存关键词标记
        /// </summary>
        /// <param name="dbConn"></param>
        /// <param name="saveItem"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private bool UpdateKeywordRows(DbConnection dbConn, UploadSaveItem saveItem)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                var edt = EUploadDataType.Keyword;
                DbCommand dbCmd = null;
                // Update commands are cached in updateCommands in the same way. The dbConn is used
                // only the first time a command is built.
                if (updateCommands.ContainsKey(edt))
                {
                    dbCmd = updateCommands[edt];
                }
                else
                {
                    dbCmd = DalFactory.EditorDB.Keyword.GetUploadUpdateCommand(
                        dbConn, 0);
                    updateCommands[edt] = dbCmd;
                }
                foreach (var item in saveItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Keyword, item.GroupUUID);
                    // As on the delete path, only the UUID is bound per item. The other fields of
                    // the success item are not written by this command.
                    DalFactory.EditorDB.Keyword.SetParameter(dbCmd, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(dbCmd);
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
        /// 处理组的删除、新增和更新
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void ProcessCheckedGroups()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                var uploadDT = EUploadDataType.Group;
                // The Group key is checked here because the schedulers below index
                // checkResult.Result[Group] directly.
                if (checkResult.Result.ContainsKey(uploadDT))
                {
                    // Deletes are scheduled first, and this call returns before the adds and
                    // updates start. Whatever DeleteGroup has added to skippedUuids by then is
                    // seen by the add and update filters.
                    this.ScheduleGroupDeletes();
                    // Parallel.Invoke runs the add and update dispatchers at the same time and
                    // blocks until both return. During that time the UUID maps and currentIndex
                    // are reached from several threads at once.
                    Parallel.Invoke(new Action(this.DispatchGroupAdd),
                             new Action(this.DispatchGroupUpdate));
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 分批执行新增组
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void ScheduleGroupAdds()
        {
            try
            {
                // A single context, holding this helper as Owner and the Group data type, is
                // shared by every chunk that Parallel.ForEach passes to LoadGroups.
                var context = new GroupAddContext();
                context.Owner = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                } 
                context._UploadDataType = EUploadDataType.Group; 
                var tagType = ETagType.Add;
                // Returns quietly when there is no Group entry, no Add list, or an empty Add list.
                if (checkResult.Result[context._UploadDataType] == null ||
                    !checkResult.Result[context._UploadDataType].ContainsKey(tagType) ||
                    checkResult.Result[context._UploadDataType][tagType].Count == 0)
                {
                    return;
                }
                var checkItems = checkResult.Result[context._UploadDataType][tagType];
                var newIDS = new List<long>();
                // For each map, the plan UUID is checked and then the group UUID. The first map
                // that matches decides the branch, so an item is counted at most once. For
                // example, 5 checked items where 2 share a blocked plan UUID advance currentIndex
                // by 2 and leave 3 UUIDs in newIDS.
                foreach (var item in checkItems)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) ||
                        blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgressChanged(context._UploadDataType);
                    }
                    else if (lockedUuids.ContainsKey(item.PlanUuid) ||
                        lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgressChanged(context._UploadDataType);
                    }
                    else if (skippedUuids.ContainsKey(item.PlanUuid) ||
                        skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        // Skipped entries report through ReportProgress, while the blocked and
                        // locked branches use ReportProgressChanged.
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgress(context._UploadDataType);
                    }
                    else
                    {
                        // Only the item's own UUID moves on to chunking. The filtered items have
                        // already been counted, so they will not be counted again downstream.
                        newIDS.Add(item.Uuid);
                    }
                }
                // When every item was filtered out, nothing is dispatched. Progress for all of
                // them was already advanced in the loop above.
                if (newIDS.Count == 0)
                {
                    return;
                }
                // The surviving UUIDs are split into sublists by EditorConfig.TaskCount, and each
                // sublist goes to context.LoadGroups. Parallel.ForEach returns only after every
                // sublist has been processed.
                var newMultiIDS = TaskSplitHelper<long>.SplitCollectionsByPer(newIDS,
                               EditorConfig.TaskCount);
                Parallel.ForEach(newMultiIDS, context.LoadGroups);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        ///  新增单个组
        /// </summary> 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void UploadGroupAdd(object taskState)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                const EUploadDataType uploadType = EUploadDataType.Group;
                const ETagType tagType = ETagType.Add;
                // A taskState that is not an MGroup becomes null and is still sent to
                // UploadGroupCreate.
                var group = taskState as MGroup;
                var uploadResult = uploadService.UploadGroupCreate(group);
                if (uploadResult.SuccessItems != null &&
                    uploadResult.SuccessItems.Count > 0)
                {
                    // Each created group's server ID is stored in SuccessIds under its UUID. A
                    // repeated UUID overwrites the earlier value.
                    foreach (var item in uploadResult.SuccessItems)
                    {
                        SuccessIds[item.UUID] = item.ID;
                    }
                    var successSaveItem = new UploadSaveItem();
                    successSaveItem.UploadDataType = uploadType;
                    successSaveItem.TagType = tagType;
                    successSaveItem.Items = uploadResult.SuccessItems;
                    this.EnqueueSaveItem(successSaveItem);
                }
                if (uploadResult.ErrorItems != null &&
                    uploadResult.ErrorItems.Count > 0)
                {
                    foreach (var err in uploadResult.ErrorItems)
                    {
                        // A failed create puts its UUID into blockedUuids. Later filter passes
                        // that meet this UUID as a plan or group UUID then count those items
                        // without uploading them.
                        blockedUuids[err.Uuid] = err.Uuid;
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportErrorProgress(uploadType, err);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 分批执行批量新增组
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void ScheduleGroupAddBatches()
        {
            try
            {
                // Follows the same filter-and-split steps as ScheduleGroupAdds, but the chunks go
                // to a GroupAddBatchContext.
                var context = new GroupAddBatchContext();
                context.Owner = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                context._UploadDataType = EUploadDataType.Group;
                var tagType = ETagType.Add;
                if (checkResult.Result[context._UploadDataType] == null ||
                   !checkResult.Result[context._UploadDataType].ContainsKey(tagType) ||
                    checkResult.Result[context._UploadDataType][tagType].Count == 0)
                {
                    return;
                }
                var checkItems = checkResult.Result[context._UploadDataType][tagType];
                var newIDS = new List<long>();
                foreach (var item in checkItems)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) ||
                        blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgressChanged(context._UploadDataType);
                    }
                    else if (lockedUuids.ContainsKey(item.PlanUuid) ||
                        lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgressChanged(context._UploadDataType);
                    }
                    else if (skippedUuids.ContainsKey(item.PlanUuid) ||
                        skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgress(context._UploadDataType);
                    }
                    else
                    {
                        newIDS.Add(item.Uuid);
                    }
                }
                if (newIDS.Count == 0)
                {
                    return;
                }
                var newMultiIDS = TaskSplitHelper<long>.SplitCollectionsByPer(newIDS,
                               EditorConfig.TaskCount);
                Parallel.ForEach(newMultiIDS, context.LoadGroups);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 批量新增组
        /// </summary> 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void UploadGroupAddBatch(object taskState)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                const EUploadDataType uploadType = EUploadDataType.Group;
                const ETagType tagType = ETagType.Add;
                var parDataIDS = taskState as List<MGroup>;
                // One service call creates the whole list. Successes fill SuccessIds and the save
                // queue, and failures fill blockedUuids, in the same way as the single-group path.
                var uploadResult = uploadService.BatchUploadGroupCreate(parDataIDS);
                if (uploadResult.SuccessItems != null &&
                    uploadResult.SuccessItems.Count > 0)
                {
                    foreach (var item in uploadResult.SuccessItems)
                    {
                        SuccessIds[item.UUID] = item.ID;
                    }
                    var successSaveItem = new UploadSaveItem();
                    successSaveItem.UploadDataType = uploadType;
                    successSaveItem.TagType = tagType;
                    successSaveItem.Items = uploadResult.SuccessItems;
                    this.EnqueueSaveItem(successSaveItem);
                }
                if (uploadResult.ErrorItems != null &&
                    uploadResult.ErrorItems.Count > 0)
                {
                    foreach (var err in uploadResult.ErrorItems)
                    {
                        blockedUuids[err.Uuid] = err.Uuid;
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportErrorProgress(uploadType, err);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 分批执行批量更新组
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void ScheduleGroupUpdates()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                var uploadDT = EUploadDataType.Group;
                var tagType = ETagType.Update;
                if (checkResult.Result[uploadDT] == null ||
                   !checkResult.Result[uploadDT].ContainsKey(tagType) ||
                    checkResult.Result[uploadDT][tagType].Count == 0)
                {
                    return;
                }
                // Uses the same three-map filter as the add schedulers on the Group Update list.
                // The surviving chunks are passed to QueueGroupUpload.
                var checkItems = checkResult.Result[uploadDT][tagType];
                var newIDS = new List<long>();
                foreach (var item in checkItems)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) ||
                        blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgressChanged(uploadDT);
                    }
                    else if (lockedUuids.ContainsKey(item.PlanUuid) ||
                        lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgressChanged(uploadDT);
                    }
                    else if (skippedUuids.ContainsKey(item.PlanUuid) ||
                        skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgress(uploadDT);
                    }
                    else
                    {
                        newIDS.Add(item.Uuid);
                    }
                }
                if (newIDS.Count == 0)
                {
                    return;
                }
                var newMultiIDS = TaskSplitHelper<long>.SplitCollectionsByPer(newIDS,
                               EditorConfig.TaskCount);
                Parallel.ForEach(newMultiIDS, this.QueueGroupUpload);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 批量更新组
        /// </summary> 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void UploadGroupUpdates(object taskState)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                const EUploadDataType uploadType = EUploadDataType.Group;
                const ETagType tagType = ETagType.Update;
                var parDataIDS = taskState as List<MGroup>;
                // One service call updates every group in the list. A taskState that is not a
                // List<MGroup> becomes null through the as-cast.
                var uploadResult = uploadService.BatchUploadGroupUpdate(parDataIDS);
                if (uploadResult.SuccessItems != null &&
                    uploadResult.SuccessItems.Count > 0)
                {
                    var successSaveItem = new UploadSaveItem();
                    successSaveItem.UploadDataType = uploadType;
                    successSaveItem.TagType = tagType;
                    successSaveItem.Items = uploadResult.SuccessItems;
                    this.EnqueueSaveItem(successSaveItem);
                }
                if (uploadResult.ErrorItems != null &&
                    uploadResult.ErrorItems.Count > 0)
                {
                    foreach (var err in uploadResult.ErrorItems)
                    {
                        // Only error code 40101 puts the UUID into lockedUuids, which later update
                        // filters check. Every failure, whatever its code, still advances the
                        // counter and is reported.
                        if (err.Code == 40101)
                        {
                            lockedUuids[err.Uuid] = err.Uuid;
                        }
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportErrorProgress(uploadType, err);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 分批执行删除组
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void ScheduleGroupDeletes()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                var uploadDT = EUploadDataType.Group;
                var tagType = ETagType.Delete;
                if (checkResult.Result[uploadDT] == null ||
                   !checkResult.Result[uploadDT].ContainsKey(tagType) ||
                    checkResult.Result[uploadDT][tagType].Count == 0)
                {
                    return;
                }
                var checkItems = checkResult.Result[uploadDT][tagType];
                var newIDS = new List<long>();
                // Unlike the add and update filters, this one does not consult lockedUuids. Items
                // under a locked plan or group therefore still reach the delete path.
                foreach (var item in checkItems)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) ||
                        blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgressChanged(uploadDT);
                    }
                    else if (skippedUuids.ContainsKey(item.PlanUuid) ||
                        skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgress(uploadDT);
                    }
                    else
                    {
                        newIDS.Add(item.Uuid);
                    }
                }
                if (newIDS.Count == 0)
                {
                    return;
                }
                var newMultiIDS = TaskSplitHelper<long>.SplitCollectionsByPer(newIDS,
                               EditorConfig.TaskCount);
                // The surviving chunks of group UUIDs are passed to QueueGroupNames.
                Parallel.ForEach(newMultiIDS, this.QueueGroupNames);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除单个组
        /// </summary> 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void DeleteGroup(object taskState)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                const EUploadDataType uploadType = EUploadDataType.Group;
                const ETagType tagType = ETagType.Delete;
                var group = taskState as MGroup;
                var uploadResult = uploadService.UploadGroupDelete(group);
                if (uploadResult.SuccessItems != null &&
                    uploadResult.SuccessItems.Count > 0)
                {
                    foreach (var item in uploadResult.SuccessItems)
                    {
                        // Each deleted group's UUID goes into skippedUuids, with its server ID as
                        // the value. The add and update filters then count items under that UUID
                        // as done, through ReportProgress.
                        skippedUuids[item.UUID] = item.ID;
                    }
                    var successSaveItem = new UploadSaveItem();
                    successSaveItem.UploadDataType = uploadType;
                    successSaveItem.TagType = tagType;
                    successSaveItem.Items = uploadResult.SuccessItems;
                    this.EnqueueSaveItem(successSaveItem);
                }
                if (uploadResult.ErrorItems != null &&
                    uploadResult.ErrorItems.Count > 0)
                {
                    // A second save item collects failures with code 40101. They are saved under
                    // the Delete tag just like successes, carrying only their UUID, and they are
                    // not counted or reported as errors here.
                    var deleteSaveItem = new UploadSaveItem();
                    deleteSaveItem.UploadDataType = uploadType;
                    deleteSaveItem.TagType = tagType;
                    deleteSaveItem.Items = new List<UploadWorkSuccessItem>();
                    foreach (var err in uploadResult.ErrorItems)
                    {
                        if (err.Code == 40101)
                        {
                            deleteSaveItem.Items.Add(new UploadWorkSuccessItem() { UUID = err.Uuid });
                        }
                        else
                        {
                            // Any other error code advances the counter and reports the error. Its
                            // UUID is not added to any of the maps.
                            MyTools.CountIncrement(ref currentIndex);
                            this.ReportErrorProgress(uploadType, err);
                        }
                    }
                    // The extra save item is enqueued only if at least one failure had code 40101.
                    if (deleteSaveItem.Items.Count > 0)
                    {
                        this.EnqueueSaveItem(deleteSaveItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 分批执行更新组
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void ScheduleUpdateChecks()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                var uploadDT = EUploadDataType.Group;
                var tagType = ETagType.Update;
                if (checkResult.Result[uploadDT] == null ||
                   !checkResult.Result[uploadDT].ContainsKey(tagType) ||
                    checkResult.Result[uploadDT][tagType].Count == 0)
                {
                    return;
                }
                // Reads the same Group Update list as ScheduleGroupUpdates and applies the same
                // three-map filter. The chunks go to QueueGroupPersist instead.
                var checkItems = checkResult.Result[uploadDT][tagType];
                var updateIDS = new List<long>();
                foreach (var item in checkItems)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) ||
                        blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgressChanged(uploadDT);
                    }
                    else if (lockedUuids.ContainsKey(item.PlanUuid) ||
                        lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgressChanged(uploadDT);
                    }
                    else if (skippedUuids.ContainsKey(item.PlanUuid) ||
                        skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportProgress(uploadDT);
                    }
                    else
                    {
                        updateIDS.Add(item.Uuid);
                    }
                }
                // An empty survivor list ends the method without dispatching anything.
                if (updateIDS.Count == 0)
                {
                    return;
                }
                var updateMultiIDS = TaskSplitHelper<long>.SplitCollectionsByPer(updateIDS,
                               EditorConfig.TaskCount);
                Parallel.ForEach(updateMultiIDS, this.QueueGroupPersist);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新单个组
        /// </summary> 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void UpdateGroup(object taskState)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                const EUploadDataType uploadType = EUploadDataType.Group;
                const ETagType tagType = ETagType.Update;
                // A taskState that is not an MGroup becomes null and is still passed to
                // UploadGroupUpdate.
                var group = taskState as MGroup;
                var uploadResult = uploadService.UploadGroupUpdate(group);
                if (uploadResult.SuccessItems != null &&
                    uploadResult.SuccessItems.Count > 0)
                {
                    var successSaveItem = new UploadSaveItem();
                    successSaveItem.UploadDataType = uploadType;
                    successSaveItem.TagType = tagType;
                    successSaveItem.Items = uploadResult.SuccessItems;
                    this.EnqueueSaveItem(successSaveItem);
                }
                if (uploadResult.ErrorItems != null &&
                    uploadResult.ErrorItems.Count > 0)
                {
                    foreach (var err in uploadResult.ErrorItems)
                    {
                        // Handles errors the same way as the batch update path: code 40101 locks
                        // the UUID for later update filters, and every failure advances
                        // currentIndex and is reported.
                        if (err.Code == 40101)
                        {
                            lockedUuids[err.Uuid] = err.Uuid;
                        }
                        MyTools.CountIncrement(ref currentIndex);
                        this.ReportErrorProgress(uploadType, err);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

    }
}
