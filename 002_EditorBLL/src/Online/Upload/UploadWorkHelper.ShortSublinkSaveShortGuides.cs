/*
 * Uploads mobile short sublinks and short guides to a remote service and writes the accepted
 * results back to the local database. Check methods sort check items by the shared blocked, locked
 * and skipped UUID sets, count and report the filtered ones, and hand the rest out in parallel
 * batches. Apply methods send a list through uploadService, queue the accepted items as an
 * UploadSaveItem tagged Add, Delete or Update, and count each rejected item through
 * ReportErrorProgress. The save path dispatches a queued item by tag to a method that reuses one
 * cached DbCommand per data type and runs it once per item. The run methods order these stages,
 * running some pairs concurrently.
 */
namespace Editor.BLL.Online.Upload
{
    using Bootstrap2;
    using Editor.BLL.Factory;
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common;
    using Editor.Domain.Common.Upload;
    using Editor.Domain.Config;
    using Editor.Domain.EditorDB;
    using Pro.Common;
    using Pro.Common.Helper;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using StringTable;

    /// <summary>
    /// 数据更新辅助类
    /// </summary>
    public partial class UploadWorkHelper
    {
        #region 移动短子链数据上传

        /// <summary>
        /// 移动短子链数据上传
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunSublinkUpload(object aData)
        {
            // Sends one batch of short sublinks and splits the reply into two paths. Accepted
            // items are queued for the local save stage. Each rejected item advances the shared
            // progress counter and is reported with its error.
            try
            {
                // A cancelled or finished task returns before calling the service, so nothing is
                // uploaded or queued after a stop.
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                // The tag is always Update here. A queued sublink item from this method therefore
                // reaches UpdateSublinkRecords, which sets only the UUID parameter.
                EUploadDataType tUploadDataType = EUploadDataType.MobileShortSublinks;
                ETagType tTagType = ETagType.Update;
                // If aData is not a List<MMobileShortSublinks>, the `as` cast gives null, and that
                // null is passed to the service unchanged.
                var tU = aData as List<MMobileShortSublinks>;
                var tWork = uploadService.UploadShortSublinks(tU);

                // 成功数据
                if (tWork.SuccessItems != null && tWork.SuccessItems.Count > 0)
                {
                    // The save item carries the data type and the tag. The save stage uses them to
                    // pick DispatchSublinkSave and, within it, the Add, Delete or Update method.
                    var vItem = new UploadSaveItem();
                    vItem.UploadDataType = tUploadDataType;
                    vItem.TagType = tTagType;
                    vItem.Items = tWork.SuccessItems;
                    EnqueueSaveItem(vItem);
                }

                // 错误数据
                if (tWork.ErrorItems != null && tWork.ErrorItems.Count > 0)
                {
                    foreach (var vError in tWork.ErrorItems)
                    {
                        // The counter goes up once for each rejected item. For example, a reply
                        // with 3 errors adds 3 to currentIndex and makes 3 ReportErrorProgress
                        // calls.
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(tUploadDataType, vError);
                    }
                }
            }
            catch (Exception tE)
            {
                // All exceptions, including those from the service call, are logged and swallowed,
                // so the caller is never told that this batch failed.
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        #endregion

        #region 移动短子链数据保存

        /// <summary>
        /// 移动短子链数据保存
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DispatchSublinkSave(DbConnection dC, UploadSaveItem dWork)
        {
            // Routes a queued sublink item to the writer for its tag. The writer's bool result is
            // passed through, and false means cancelled, an unknown tag or a failure.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;

                // For example, a save item tagged Update goes to UpdateSublinkRecords. A tag
                // outside these three touches no data.
                switch (dWork.TagType)
                {
                    case ETagType.Add:
                        return AddSublinkRecords(dC, dWork);
                    case ETagType.Delete:
                        return DeleteSublinkRecords(dC, dWork);
                    case ETagType.Update:
                        return UpdateSublinkRecords(dC, dWork);
                    default:
                        return false;
                }
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                // Exceptions thrown in the writers are caught there, so this catch only sees
                // failures from the cancel check or the switch itself.
                return false;
            }
        }

        #endregion

        #region 移动短子链数据添加

        /// <summary>
        /// 移动短子链数据添加
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddSublinkRecords(DbConnection dC, UploadSaveItem dWork)
        {
            // Writes each accepted sublink into the local table with its UUID, PlanID, GroupID and
            // ID, running one command per item on the shared connection.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;

                var tDataType = EUploadDataType.MobileShortSublinks;
                // 提交数据命令
                DbCommand tCmd = null;
                // The command is built once per data type and stored in addCommands. Later calls
                // reuse it and set only new parameter values, so dC is used only when the command
                // is first built.
                if (addCommands.ContainsKey(tDataType))
                {
                    tCmd = addCommands[tDataType];
                }
                else
                {
                    tCmd = DalFactory.EditorDB.MobileShortSublinks.GetUploadAddCommand(dC, 0);
                    addCommands[tDataType] = tCmd;
                }

                foreach (var vItem in dWork.Items)
                {
                    // The item's group is flagged as having a changed child before its row is
                    // written, so the flag is set even if the write then fails.
                    mTreeModify.SetChildModify(EDataType.MobileShortSublinks, vItem.GroupUUID);

                    // Each pass overwrites the same four parameters on the shared command. The
                    // parameter names come from StringTable and are the same for every item.
                    DalFactory.EditorDB.MobileShortSublinks.SetParameter(tCmd, StringTable.GetString(12488), vItem.UUID);
                    DalFactory.EditorDB.MobileShortSublinks.SetParameter(tCmd, StringTable.GetString(21660), vItem.PlanID);
                    DalFactory.EditorDB.MobileShortSublinks.SetParameter(tCmd, StringTable.GetString(21676), vItem.GroupID);
                    DalFactory.EditorDB.MobileShortSublinks.SetParameter(tCmd, StringTable.GetString(21694), vItem.ID);

                    // Items are executed one at a time, not as a batch. If item 3 of 5 throws,
                    // items 1 and 2 stay written, items 4 and 5 are skipped, and the method
                    // returns false.
                    DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(tCmd);
                }

                // An empty Items list also returns true, because no command is executed.
                return true;
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        #endregion

        #region 移动短子链数据删除

        /// <summary>
        /// 移动短子链数据删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DeleteSublinkRecords(DbConnection dC, UploadSaveItem dWork)
        {
            // Removes each accepted sublink from the local table by UUID, using the cached delete
            // command.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;

                var tDataType = EUploadDataType.MobileShortSublinks;

                // 提交数据命令
                DbCommand tCmd = null;
                // The cached delete command is kept in its own dictionary, deleteCommands, so it
                // never clashes with the add or update command for the same data type.
                if (deleteCommands.ContainsKey(tDataType))
                {
                    tCmd = deleteCommands[tDataType];
                }
                else
                {
                    tCmd = DalFactory.EditorDB.MobileShortSublinks.GetDeleteCommand(dC, 0);
                    deleteCommands[tDataType] = tCmd;
                }

                foreach (var vItem in dWork.Items)
                {
                    mTreeModify.SetChildModify(EDataType.MobileShortSublinks, vItem.GroupUUID);

                    // Only the UUID parameter is set. Each execution affects the rows matching
                    // that one value.
                    DalFactory.EditorDB.MobileShortSublinks.SetParameter(tCmd, StringTable.GetString(12488), vItem.UUID);
                    DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(tCmd);
                }

                return true;
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        #endregion

        #region 移动短子链数据更新

        /// <summary>
        /// 移动短子链数据更新
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateSublinkRecords(DbConnection dC, UploadSaveItem dWork)
        {
            // Marks each accepted sublink as updated locally by UUID, using the cached update
            // command.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;

                var tDataType = EUploadDataType.MobileShortSublinks;

                // 提交数据命令
                DbCommand tCmd = null;
                // The command cache works the same way as in the add and delete methods, with a
                // separate dictionary for updates.
                if (updateCommands.ContainsKey(tDataType))
                {
                    tCmd = updateCommands[tDataType];
                }
                else
                {
                    tCmd = DalFactory.EditorDB.MobileShortSublinks.GetUploadUpdateCommand(dC, 0);
                    updateCommands[tDataType] = tCmd;
                }

                foreach (var vItem in dWork.Items)
                {
                    mTreeModify.SetChildModify(EDataType.MobileShortSublinks, vItem.GroupUUID);

                    // Unlike the add path, no field values are passed. The UUID parameter alone
                    // identifies the row for the update command.
                    DalFactory.EditorDB.MobileShortSublinks.SetParameter(tCmd, StringTable.GetString(12488), vItem.UUID);
                    DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(tCmd);
                }

                return true;
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        #endregion

        #region 短引导数据处理

        /// <summary>
        /// 短引导数据处理
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunGuideTasks()
        {
            // Runs the short-guide stage, but only when the check result has a short-guide entry.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                var tDataType = EUploadDataType.ShortGuides;

                if (checkResult.Result.ContainsKey(tDataType))
                {
                    // The delete checks run to completion first. Only after that do the two
                    // parallel jobs below start.
                    SplitGuideDeleteChecks();

                    // Parallel.Invoke blocks until both jobs end. If either throws, the exceptions
                    // come back together as one AggregateException, which the catch below logs.
                    Parallel.Invoke(
                        () => FlushMobileShortSublinks(),
                        () => RetryShortGuides());
                }
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        /// <summary>
        /// 短引导添加数据检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitGuideAddChecks()
        {
            // Filters the short-guide items checked for adding, then fetches the remaining ones in
            // parallel batches through a query context that points back to this helper.
            try
            {
                // One context object is shared by every batch below, so QueryShortGuides runs on
                // it from several threads at once.
                var tContext = new ShortGuideQueryContext();
                tContext.Helper = this;

                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                var tDataType = EUploadDataType.ShortGuides;
                tContext._UploadDataType = tDataType;
                var tTagType = ETagType.Add;

                // This returns early when the entry is null, has no Add list, or the list is
                // empty. The || operators stop at the first true test, so the later indexers are
                // never reached on a missing list.
                if (checkResult.Result[tDataType] == null
                    || !checkResult.Result[tDataType].ContainsKey(tTagType)
                    || checkResult.Result[tDataType][tTagType].Count == 0)
                    return;

                var tCheckItems = checkResult.Result[tDataType][tTagType];
                List<long> tUpdateItems = new List<long>();
                foreach (var vCheck in tCheckItems)
                {
                    // The checks are made in order: blocked, then locked, then skipped. An item
                    // matches only the first set that holds its plan or group UUID, so it is
                    // counted once. For example, an item with a blocked PlanUuid and a skipped
                    // GroupUuid gets ReportProgressChanged, not ReportProgress.
                    if (blockedUuids.ContainsKey(vCheck.PlanUuid)
                       || blockedUuids.ContainsKey(vCheck.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(tDataType);
                    }
                    else if (lockedUuids.ContainsKey(vCheck.PlanUuid)
                       || lockedUuids.ContainsKey(vCheck.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(tDataType);
                    }
                    else if (skippedUuids.ContainsKey(vCheck.PlanUuid)
                       || skippedUuids.ContainsKey(vCheck.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        // Skipped items are reported with ReportProgress, while blocked and locked
                        // items above use ReportProgressChanged.
                        ReportProgress(tDataType);
                    }
                    else
                    {
                        // Only the item's own Uuid is collected. The plan and group UUIDs were
                        // needed only for the filter above.
                        tUpdateItems.Add(vCheck.Uuid);
                    }
                }

                // If every item was filtered, no batches are started.
                if (tUpdateItems.Count == 0) return;

                // The UUIDs are split into batches according to EditorConfig.TaskCount, and the
                // batches run concurrently. The call returns when all of them have finished.
                Parallel.ForEach(
                    TaskSplitHelper<long>.SplitCollectionsByPer(
                    tUpdateItems, EditorConfig.TaskCount),
                    mBasic =>
                    {
                        tContext.QueryShortGuides(mBasic);
                    });
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        /// <summary>
        /// 短引导添加数据上传
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyGuideAddResult(object aData)
        {
            // Sends the guides to add through UploadShortGuides2 and queues the accepted ones with
            // the Add tag. DispatchGuideSave then sends them to AddGuideRecords.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                var tDataType = EUploadDataType.ShortGuides;
                var tTagType = ETagType.Add;
                var tU = aData as List<MShortGuides>;
                // Each tag uses a different service call: UploadShortGuides2 for add,
                // UpdateGuidesStatus for delete and UploadShortGuides for update.
                var tWork = uploadService.UploadShortGuides2(tU);

                // 成功数据
                if (tWork.SuccessItems != null && tWork.SuccessItems.Count > 0)
                {
                    var vItem = new UploadSaveItem();
                    vItem.UploadDataType = tDataType;
                    vItem.TagType = tTagType;
                    vItem.Items = tWork.SuccessItems;
                    EnqueueSaveItem(vItem);
                }

                // 错误数据
                if (tWork.ErrorItems != null && tWork.ErrorItems.Count > 0)
                {
                    foreach (var vError in tWork.ErrorItems)
                    {
                        // Each rejected guide advances the shared counter and is reported with its
                        // error.
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(tDataType, vError);
                    }
                }
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        /// <summary>
        /// 短引导删除数据检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitGuideDeleteChecks()
        {
            // Filters the short-guide items checked for deletion and passes the rest to
            // UploadShortGuides in parallel batches.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                var tDataType = EUploadDataType.ShortGuides;
                var tTagType = ETagType.Delete;

                if (checkResult.Result[tDataType] == null
                    || !checkResult.Result[tDataType].ContainsKey(tTagType)
                    || checkResult.Result[tDataType][tTagType].Count == 0)
                    return;

                var tCheckItems = checkResult.Result[tDataType][tTagType];
                List<long> tUpdateItems = new List<long>();
                foreach (var vCheck in tCheckItems)
                {
                    // Only the blocked and skipped sets are checked here. An item whose UUIDs are
                    // only in lockedUuids goes into the batches, unlike in the add and update
                    // checks.
                    if (blockedUuids.ContainsKey(vCheck.PlanUuid)
                      || blockedUuids.ContainsKey(vCheck.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(tDataType);
                    }
                    else if (skippedUuids.ContainsKey(vCheck.PlanUuid)
                     || skippedUuids.ContainsKey(vCheck.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(tDataType);
                    }
                    else
                    {
                        tUpdateItems.Add(vCheck.Uuid);
                    }
                }

                if (tUpdateItems.Count == 0) return;

                // The batches are split by EditorConfig.TaskCount and run in parallel. The method
                // returns after every batch has finished.
                Parallel.ForEach(
                    TaskSplitHelper<long>.SplitCollectionsByPer(
                    tUpdateItems, EditorConfig.TaskCount),
                    vItems =>
                    {
                        UploadShortGuides(vItems);
                    });
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        /// <summary>
        /// 短引导删除数据上传
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyGuideDeleteResult(object aData)
        {
            // Sends the deleted guides through UpdateGuidesStatus and queues the accepted ones
            // with the Delete tag for DeleteGuideRecords.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                var tDataType = EUploadDataType.ShortGuides;
                var tTagType = ETagType.Delete;
                var tU = aData as List<MShortGuides>;
                // A null cast result from the line above is passed to the service unchanged.
                var tWork = uploadService.UpdateGuidesStatus(tU);

                // 成功数据
                if (tWork.SuccessItems != null && tWork.SuccessItems.Count > 0)
                {
                    var vItem = new UploadSaveItem();
                    vItem.UploadDataType = tDataType;
                    vItem.TagType = tTagType;
                    vItem.Items = tWork.SuccessItems;
                    EnqueueSaveItem(vItem);
                }

                // 错误数据
                if (tWork.ErrorItems != null && tWork.ErrorItems.Count > 0)
                {
                    foreach (var vError in tWork.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        // Rejected items are counted and reported one by one, just as in the other
                        // apply methods.
                        ReportErrorProgress(tDataType, vError);
                    }
                }
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        /// <summary>
        /// 短引导更新数据检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SplitGuideUpdateChecks()
        {
            // Filters the short-guide items checked for updating with the same three-set order as
            // the add checks, then passes the rest to QueueShortGuidesUpload in parallel batches.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                var tDataType = EUploadDataType.ShortGuides;
                var tTagType = ETagType.Update;

                if (checkResult.Result[tDataType] == null
                    || !checkResult.Result[tDataType].ContainsKey(tTagType)
                    || checkResult.Result[tDataType][tTagType].Count == 0)
                    return;

                var tCheckItems = checkResult.Result[tDataType][tTagType];
                List<long> tUpdateItems = new List<long>();
                foreach (var vCheck in tCheckItems)
                {
                    // Blocked items are tested first, so an item found in both the blocked and
                    // locked sets is reported only once.
                    if (blockedUuids.ContainsKey(vCheck.PlanUuid)
                      || blockedUuids.ContainsKey(vCheck.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(tDataType);
                    }
                    else if (lockedUuids.ContainsKey(vCheck.PlanUuid)
                       || lockedUuids.ContainsKey(vCheck.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(tDataType);
                    }
                    else if (skippedUuids.ContainsKey(vCheck.PlanUuid)
                       || skippedUuids.ContainsKey(vCheck.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(tDataType);
                    }
                    else
                    {
                        tUpdateItems.Add(vCheck.Uuid);
                    }
                }

                if (tUpdateItems.Count == 0) return;

                Parallel.ForEach(
                    TaskSplitHelper<long>.SplitCollectionsByPer(
                    tUpdateItems, EditorConfig.TaskCount),
                    vItems =>
                    {
                        // Each batch gets its own list of UUIDs, so the batches share no list
                        // here.
                        QueueShortGuidesUpload(vItems);
                    });
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        /// <summary>
        /// 短引导更新数据上传
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyGuideUpdateResult(object aData)
        {
            // Sends updated guides through UploadShortGuides and queues the accepted ones with the
            // Update tag for UpdateGuideRecords.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                var tDataType = EUploadDataType.ShortGuides;
                var tTagType = ETagType.Update;
                var tU = aData as List<MShortGuides>;
                var tWork = uploadService.UploadShortGuides(tU);

                // 成功数据
                if (tWork.SuccessItems != null && tWork.SuccessItems.Count > 0)
                {
                    var vItem = new UploadSaveItem();
                    vItem.UploadDataType = tDataType;
                    vItem.TagType = tTagType;
                    vItem.Items = tWork.SuccessItems;
                    // If the reply holds no successes, nothing is queued and only the errors below
                    // are counted.
                    EnqueueSaveItem(vItem);
                }

                // 错误数据
                if (tWork.ErrorItems != null && tWork.ErrorItems.Count > 0)
                {
                    foreach (var vError in tWork.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(tDataType, vError);
                    }
                }
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        #endregion

        #region 短引导数据保存

        /// <summary>
        /// 短引导数据保存
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DispatchGuideSave(DbConnection dC, UploadSaveItem dWork)
        {
            // Routes a queued guide item to its writer by tag and returns that writer's result. An
            // unknown tag returns false without touching the database.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;

                switch (dWork.TagType)
                {
                    case ETagType.Update:
                        return UpdateGuideRecords(dC, dWork);
                    case ETagType.Add:
                        return AddGuideRecords(dC, dWork);
                    case ETagType.Delete:
                        return DeleteGuideRecords(dC, dWork);
                    default:
                        return false;
                }
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        #endregion

        #region 短引导数据添加

        /// <summary>
        /// 短引导数据添加
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AddGuideRecords(DbConnection dC, UploadSaveItem dWork)
        {
            // Writes each accepted guide into the local table with its UUID, PlanID, GroupID and
            // ID, using the cached add command.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;

                var tDataType = EUploadDataType.ShortGuides;
                // 提交数据命令
                DbCommand tCmd = null;
                // The cache key is ShortGuides, so this command is stored apart from the sublink
                // add command in the same dictionary.
                if (addCommands.ContainsKey(tDataType))
                {
                    tCmd = addCommands[tDataType];
                }
                else
                {
                    tCmd = DalFactory.EditorDB.ShortGuides.GetUploadAddCommand(dC, 0);
                    addCommands[tDataType] = tCmd;
                }

                foreach (var vItem in dWork.Items)
                {
                    mTreeModify.SetChildModify(EDataType.ShortGuides, vItem.GroupUUID);

                    // These are the same four parameter names as in the sublink add, set again for
                    // each item before it runs.
                    DalFactory.EditorDB.ShortGuides.SetParameter(tCmd, StringTable.GetString(12488), vItem.UUID);
                    DalFactory.EditorDB.ShortGuides.SetParameter(tCmd, StringTable.GetString(21660), vItem.PlanID);
                    DalFactory.EditorDB.ShortGuides.SetParameter(tCmd, StringTable.GetString(21676), vItem.GroupID);
                    DalFactory.EditorDB.ShortGuides.SetParameter(tCmd, StringTable.GetString(21694), vItem.ID);

                    // As with sublinks, a failure partway through leaves the earlier rows written
                    // and makes the method return false.
                    DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(tCmd);
                }

                return true;
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        #endregion

        #region 短引导数据删除

        /// <summary>
        /// 短引导数据删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DeleteGuideRecords(DbConnection dC, UploadSaveItem dWork)
        {
            // Removes each accepted guide locally by UUID, using the cached delete command.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;

                var tDataType = EUploadDataType.ShortGuides;

                // 提交数据命令
                DbCommand tCmd = null;
                if (deleteCommands.ContainsKey(tDataType))
                {
                    tCmd = deleteCommands[tDataType];
                }
                else
                {
                    tCmd = DalFactory.EditorDB.ShortGuides.GetDeleteCommand(dC, 0);
                    deleteCommands[tDataType] = tCmd;
                }

                foreach (var vItem in dWork.Items)
                {
                    // The parent group is flagged even for a delete, so the tree change is
                    // recorded for removals too.
                    mTreeModify.SetChildModify(EDataType.ShortGuides, vItem.GroupUUID);

                    DalFactory.EditorDB.ShortGuides.SetParameter(tCmd, StringTable.GetString(12488), vItem.UUID);
                    DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(tCmd);
                }

                return true;
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        #endregion

        #region 短引导数据更新

        /// <summary>
        /// 短引导数据更新
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UpdateGuideRecords(DbConnection dC, UploadSaveItem dWork)
        {
            // Applies each accepted guide update locally by UUID, using the cached update command.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return false;

                var tDataType = EUploadDataType.ShortGuides;

                // 提交数据命令
                DbCommand tCmd = null;
                if (updateCommands.ContainsKey(tDataType))
                {
                    tCmd = updateCommands[tDataType];
                }
                else
                {
                    tCmd = DalFactory.EditorDB.ShortGuides.GetUploadUpdateCommand(dC, 0);
                    updateCommands[tDataType] = tCmd;
                }

                foreach (var vItem in dWork.Items)
                {
                    mTreeModify.SetChildModify(EDataType.ShortGuides, vItem.GroupUUID);

                    DalFactory.EditorDB.ShortGuides.SetParameter(tCmd, StringTable.GetString(12488), vItem.UUID);
                    // Rows are updated one at a time on the shared connection, and an exception
                    // stops the loop at the failing item.
                    DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(tCmd);
                }

                return true;
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        #endregion

        #region 后续数据处理

        /// <summary>
        /// 后续数据处理
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunSecondaryTasks()
        {
            // Runs the stage that follows the guide work, but only when the check result has a
            // Phone entry.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                var tDataType = EUploadDataType.Phone;

                if (checkResult.Result.ContainsKey(tDataType))
                {
                    // The type-three phone checks finish before the guides are flushed and the
                    // type-two checks start.
                    DispatchPhoneCheckTypeThree();

                    // Both jobs run at the same time, and the method waits for both. Their
                    // exceptions are collected and logged by the catch below.
                    Parallel.Invoke(
                        () => FlushShortGuides(),
                        () => DispatchPhoneCheckTypeTwo());
                }
            }
            catch (Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        #endregion
    }
}
