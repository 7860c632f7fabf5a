/*
 * Uploads added, deleted and updated guide and list records, then writes the results of successful
 * uploads to the local database. For each data type and tag, a scheduler reads the matching items
 * from checkResult and drops any whose plan or group is in the blocked, locked or skipped sets,
 * advancing the shared currentIndex for each one dropped. It splits the remaining ids using
 * EditorConfig.TaskCount and processes the chunks in parallel. The result handlers send a list of
 * records to uploadService, queue the successes as UploadSaveItem entries and report each error.
 * SaveItem later sends each queued entry to a save method that reuses a cached DbCommand for every
 * row.
 */
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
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
using System.Threading.Tasks;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// 上传-向导新增
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ScheduleGuideAddChecks()
        {
            try
            {
                // One loader instance serves every parallel chunk started below, and Helper gives
                // it a reference back to this helper.
                var _GuidesLoader = new GuidesUnionLoader();
                _GuidesLoader.Helper = this;

                // Checked before any work starts: a cancelled or completed task returns here and
                // schedules nothing. The non-short-circuit | gives the same result as || for these
                // two bool flags.
                if (taskCommand.IsCancel | taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Guides;

                _GuidesLoader._UploadDataType = _UploadDataType;

                // checkResult.Result maps a data type to a per-tag collection of check items. Only
                // the Add entry is read here.
                var _userStateResults = checkResult.Result[_UploadDataType];

                // A missing Add entry and an empty one both mean there is nothing to upload, so
                // the method returns without reporting progress.
                if (_userStateResults == null || !_userStateResults.ContainsKey(ETagType.Add))
                    return;

                if (_userStateResults[ETagType.Add].Count == 0)
                    return;

                var _MGuidesUploadItems = _userStateResults[ETagType.Add];

                var _newDatas = new List<long>();

                // Each check item either counts as handled now or has its Uuid collected for
                // upload. For example, 5 items with one blocked plan and one skipped group advance
                // currentIndex by 2, and 3 ids go on to the loader.
                foreach (var _UploadCheckItem in _MGuidesUploadItems)
                {
                    // An item is dropped when either its PlanUuid or its GroupUuid is blocked.
                    // Blocked is tested first, so an item that is also locked or skipped is still
                    // counted only once.
                    if (blockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || blockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }

                    // Locked items are counted and reported the same way as blocked ones, through
                    // ReportProgressChanged.
                    if (lockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || lockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }

                    // Skipped items also advance currentIndex, but they are reported through
                    // ReportProgress instead of ReportProgressChanged.
                    if (skippedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || skippedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }

                    // Only the item's own Uuid is kept. The plan and group ids served only for
                    // filtering.
                    _newDatas.Add(_UploadCheckItem.Uuid);
                }

                // If every item was filtered out, the upload stage is never started.
                if (_newDatas.Count == 0)
                    return;

                // The collected ids are divided into chunks using EditorConfig.TaskCount, so each
                // parallel call receives a subset of ids rather than the whole list.
                var _SplitAddData = TaskSplitHelper<long>.SplitCollectionsByPer(_newDatas, EditorConfig.TaskCount);

                // Parallel.ForEach returns only after every chunk has been processed. An exception
                // from any chunk reaches the catch below as an AggregateException.
                Parallel.ForEach(_SplitAddData, (_UploadDatas) => { _GuidesLoader.LoadGuidesByIds(_UploadDatas); });
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed guide-add pass does not stop the
                // caller from continuing with other work.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #region 不需要独占
        /// <summary>
        /// Uploads one batch of guides as additions and routes the outcome: successful items go to
        /// the save queue, and each failed item is counted and reported. The parameter is typed
        /// object and converted here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void HandleGuideAddResult(object _UploadObjs)
        {
            try
            {
                if (taskCommand.IsCancel | taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Guides;

                ETagType _UploadTagType = ETagType.Add;

                // The as cast yields null when the argument is not a List<MGuides>, and that null
                // is passed on to the upload service unchanged.
                var _UploadDatas = _UploadObjs as List<MGuides>;

                // The result divides the batch into SuccessItems and ErrorItems. Either list may
                // be null or empty, which is why both are checked below.
                var _uploadDataResult = uploadService.UploadGuidesAdd(_UploadDatas);

                // Successes are not written to the database here. They are wrapped with their data
                // type and tag and handed to EnqueueSaveItem, and SaveItem later uses the tag to
                // choose the save method.
                if (_uploadDataResult.SuccessItems != null && _uploadDataResult.SuccessItems.Count > 0)
                {
                    var _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _UploadTagType;
                    _UploadSaveItem.Items = _uploadDataResult.SuccessItems;
                    EnqueueSaveItem(_UploadSaveItem);
                }

                // Each error item advances currentIndex once and is reported with its own details,
                // so failed items still count toward progress.
                if (_uploadDataResult.ErrorItems != null && _uploadDataResult.ErrorItems.Count > 0)
                {
                    foreach (var _UploadWorkErrorItem in _uploadDataResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, _UploadWorkErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the upload service, is logged here and
                // nothing is queued for the batch.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// 上传-向导任务删除
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ScheduleGuideDeleteChecks()
        {
            try
            {
                // Same cancellation gate as the add scheduler. There is no loader here; chunks go
                // straight to UploadGuides.
                if (taskCommand.IsCancel | taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Guides;

                var _userStateResults = checkResult.Result[_UploadDataType];

                // Reads only the Delete entry of the guide results. If it is missing or empty, the
                // method returns without touching progress.
                if (_userStateResults == null || !_userStateResults.ContainsKey(ETagType.Delete))
                    return;

                if (_userStateResults[ETagType.Delete].Count == 0)
                    return;

                var _MGuidesUploadItems = _userStateResults[ETagType.Delete];

                var _newDatas = new List<long>();

                // Unlike the add and update schedulers, deletion does not consult lockedUuids: an
                // item whose plan or group is locked is still queued for deletion, and only
                // blocked and skipped items are filtered out.
                foreach (var _UploadCheckItem in _MGuidesUploadItems)
                {
                    if (blockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || blockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }

                    if (skippedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || skippedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }

                    _newDatas.Add(_UploadCheckItem.Uuid);
                }

                if (_newDatas.Count == 0)
                    return;

                // The surviving ids are split using EditorConfig.TaskCount and each chunk is
                // passed to UploadGuides in parallel. This call blocks until every chunk is
                // finished.
                var _SplitDeleteData = TaskSplitHelper<long>.SplitCollectionsByPer(_newDatas, EditorConfig.TaskCount);

                Parallel.ForEach(_SplitDeleteData, (_UploadDatas) => { UploadGuides(_UploadDatas); });
            }
            catch (Exception ex)
            {
                // Logged and swallowed, like the other schedulers.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #region 不需要独占
        /// <summary>
        /// Handles one batch of guide deletions. It mirrors the add handler but uses the Delete tag
        /// and a different service call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void HandleGuideDeleteResult(object _UploadObjs)
        {
            try
            {
                if (taskCommand.IsCancel | taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Guides;

                ETagType _UploadTagType = ETagType.Delete;

                var _UploadDatas = _UploadObjs as List<MGuides>;

                // Guide deletions are sent through UploadGuidesStatus, not through a dedicated
                // delete call. The result has the same success/error shape as the add upload.
                var _uploadDataResult = uploadService.UploadGuidesStatus(_UploadDatas);

                // Successful deletions are queued with the Delete tag, so SaveItem routes them to
                // SaveDeleteItems2.
                if (_uploadDataResult.SuccessItems != null && _uploadDataResult.SuccessItems.Count > 0)
                {
                    var _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _UploadTagType;
                    _UploadSaveItem.Items = _uploadDataResult.SuccessItems;
                    EnqueueSaveItem(_UploadSaveItem);
                }

                if (_uploadDataResult.ErrorItems != null && _uploadDataResult.ErrorItems.Count > 0)
                {
                    // Every rejected deletion is counted and reported individually.
                    foreach (var _UploadWorkErrorItem in _uploadDataResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, _UploadWorkErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// 上传-向导任务更新
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ScheduleGuideUpdateChecks()
        {
            try
            {
                // Guide update scheduling: the same filtering as for additions, including the
                // locked check, applied to the Update entry.
                if (taskCommand.IsCancel | taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Guides;

                var _userStateResults = checkResult.Result[_UploadDataType];

                if (_userStateResults == null || !_userStateResults.ContainsKey(ETagType.Update))
                    return;

                if (_userStateResults[ETagType.Update].Count == 0)
                    return;

                var _MGuidesUploadItems = _userStateResults[ETagType.Update];

                var _newDatas = new List<long>();

                // Blocked and locked items are reported through ReportProgressChanged and skipped
                // items through ReportProgress. Each one advances currentIndex by exactly one.
                foreach (var _UploadCheckItem in _MGuidesUploadItems)
                {
                    if (blockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || blockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }

                    if (lockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || lockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(_UploadDataType);
                        continue;
                    }

                    if (skippedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || skippedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }

                    _newDatas.Add(_UploadCheckItem.Uuid);
                }

                if (_newDatas.Count == 0)
                    return;

                var _SplitUpdateData = TaskSplitHelper<long>.SplitCollectionsByPer(_newDatas, EditorConfig.TaskCount);

                // Update chunks go to QueueGuidesUpload, not to a loader or a direct upload call.
                // This call blocks until every chunk returns.
                Parallel.ForEach(_SplitUpdateData, (_UploadDatas) => { QueueGuidesUpload(_UploadDatas); });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #region 不需要独占
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void HandleGuideUpdateResult(object _UploadObjs)
        {
            try
            {
                // Handles one batch of guide updates: successes are queued with the Update tag and
                // each error is counted and reported.
                if (taskCommand.IsCancel | taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Guides;

                ETagType _UploadTagType = ETagType.Update;

                var _UploadDatas = _UploadObjs as List<MGuides>;

                // Uses UploadGuidesUpdate. With a null result from the as cast, the list is passed
                // through as is.
                var _uploadDataResult = uploadService.UploadGuidesUpdate(_UploadDatas);

                // Queued with the Update tag, so SaveItem later sends these items to
                // SaveUpdateItems.
                if (_uploadDataResult.SuccessItems != null && _uploadDataResult.SuccessItems.Count > 0)
                {
                    var _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _UploadTagType;
                    _UploadSaveItem.Items = _uploadDataResult.SuccessItems;
                    EnqueueSaveItem(_UploadSaveItem);
                }

                if (_uploadDataResult.ErrorItems != null && _uploadDataResult.ErrorItems.Count > 0)
                {
                    foreach (var _UploadWorkErrorItem in _uploadDataResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, _UploadWorkErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ProcessListBatches()
        {
            try
            {
                // Unlike several other methods here, this check uses the short-circuit ||. Both
                // forms give the same result for these flags.
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                EUploadDataType uploadDataType = EUploadDataType.Lists;

                // Work starts only when the check result has an entry for Lists at all. Without
                // one, neither the delete pass nor the retries run.
                bool hasUploadData = checkResult.Result.ContainsKey(uploadDataType);

                if (hasUploadData)
                {
                    // List deletions are scheduled first and run to completion, because
                    // ScheduleListDeleteChecks blocks on its own Parallel.ForEach before
                    // returning.
                    ScheduleListDeleteChecks();

                    // The guide and list retries then run at the same time, and Parallel.Invoke
                    // returns only when both have finished.
                    Parallel.Invoke
                        (
                        RetryGuides
                        , RetryLists
                        );
                }
            }
            catch (Exception ex)
            {
                // Any exception from the delete pass or from either retry is logged, and the
                // method returns normally.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 上传-错题本任务新增
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ScheduleListAddChecks()
        {
            try
            {
                // A single ListsUnionLoader is shared by all parallel chunks. Its Helper and data
                // type are set before any chunk runs.
                var _ListsLoader = new ListsUnionLoader();
                _ListsLoader.Helper = this;

                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                EUploadDataType uploadDataType = EUploadDataType.Lists;

                _ListsLoader._UploadDataType = uploadDataType;

                // Reads the Lists entry from checkResult. A null entry or one without an Add tag
                // ends the method quietly.
                var uploadResult = checkResult.Result[uploadDataType];

                if (uploadResult == null || !uploadResult.ContainsKey(ETagType.Add))
                    return;

                if (uploadResult[ETagType.Add].Count == 0)
                    return;

                var _MGuidesUploadItems = uploadResult[ETagType.Add];

                var _newDatas = new List<long>();

                // Same three-step filter as for guide additions: blocked, then locked, then
                // skipped. The first set that matches decides how progress is reported.
                foreach (var _UploadCheckItem in _MGuidesUploadItems)
                {
                    if (blockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || blockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(uploadDataType);
                        continue;
                    }

                    if (lockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || lockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(uploadDataType);
                        continue;
                    }

                    if (skippedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || skippedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(uploadDataType);
                        continue;
                    }

                    _newDatas.Add(_UploadCheckItem.Uuid);
                }

                if (_newDatas.Count == 0)
                    return;

                // The remaining list ids are split using EditorConfig.TaskCount and loaded chunk
                // by chunk in parallel through the shared loader.
                var _SplitAddData = TaskSplitHelper<long>.SplitCollectionsByPer(_newDatas, EditorConfig.TaskCount);

                Parallel.ForEach(_SplitAddData, (_UploadDatas) => { _ListsLoader.LoadListsByIds(_UploadDatas); });
            }
            catch (Exception ex)
            {
                // Logged and swallowed. Ids already passed to the loader are not rolled back.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Uploads one batch of lists as additions. It follows the same success and error routing
        /// as the guide handlers, but works on MLists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void HandleListAddResult(object _UploadObjs)
        {
            try
            {
                if (taskCommand.IsCancel | taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Lists;

                ETagType _UploadTagType = ETagType.Add;

                // The argument must be a List<MLists>. Any other type becomes null through the as
                // cast.
                var _UploadDatas = _UploadObjs as List<MLists>;

                // UploadListsAdd returns the same SuccessItems/ErrorItems split that is consumed
                // below.
                var _uploadDataResult = uploadService.UploadListsAdd(_UploadDatas);

                // Successful list additions are queued with data type Lists and tag Add.
                if (_uploadDataResult.SuccessItems != null && _uploadDataResult.SuccessItems.Count > 0)
                {
                    var _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _UploadTagType;
                    _UploadSaveItem.Items = _uploadDataResult.SuccessItems;
                    EnqueueSaveItem(_UploadSaveItem);
                }

                // Each failed list item advances currentIndex and is reported with its error item.
                if (_uploadDataResult.ErrorItems != null && _uploadDataResult.ErrorItems.Count > 0)
                {
                    foreach (var _UploadWorkErrorItem in _uploadDataResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, _UploadWorkErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 上传-错题本任务删除
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ScheduleListDeleteChecks()
        {
            try
            {
                // List deletion scheduling. It is called from ProcessListBatches before the
                // retries start.
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                EUploadDataType uploadDataType = EUploadDataType.Lists;

                var uploadResult = checkResult.Result[uploadDataType];

                if (uploadResult == null || !uploadResult.ContainsKey(ETagType.Delete))
                    return;

                if (uploadResult[ETagType.Delete].Count == 0)
                    return;

                var deleteDatas = uploadResult[ETagType.Delete];

                var _newDatas = new List<long>();

                // As with guide deletion, only blocked and skipped items are filtered here. Locked
                // plans or groups do not stop a list deletion.
                foreach (var _UploadCheckItem in deleteDatas)
                {
                    if (blockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || blockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(uploadDataType);
                        continue;
                    }

                    if (skippedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || skippedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(uploadDataType);
                        continue;
                    }

                    _newDatas.Add(_UploadCheckItem.Uuid);
                }

                if (_newDatas.Count == 0)
                    return;

                // Chunks of the remaining ids are sent to UploadLists in parallel. This call
                // blocks until every chunk returns.
                var splitData = TaskSplitHelper<long>.SplitCollectionsByPer(_newDatas, EditorConfig.TaskCount);

                Parallel.ForEach(splitData, (_UploadDatas) => { UploadLists(_UploadDatas); });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Handles one batch of list deletions through UploadListsStatus. Successes are queued with
        /// the Delete tag and errors are reported one by one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void HandleListDeleteResult(object _UploadObjs)
        {
            try
            {
                if (taskCommand.IsCancel | taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Lists;

                ETagType _UploadTagType = ETagType.Delete;

                var _UploadDatas = _UploadObjs as List<MLists>;

                // List deletions also go through a status upload rather than a dedicated delete
                // call.
                var _uploadDataResult = uploadService.UploadListsStatus(_UploadDatas);

                // Only a non-empty SuccessItems list creates a save entry, so an entirely failed
                // batch queues nothing.
                if (_uploadDataResult.SuccessItems != null && _uploadDataResult.SuccessItems.Count > 0)
                {
                    var _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _UploadTagType;
                    _UploadSaveItem.Items = _uploadDataResult.SuccessItems;
                    EnqueueSaveItem(_UploadSaveItem);
                }

                if (_uploadDataResult.ErrorItems != null && _uploadDataResult.ErrorItems.Count > 0)
                {
                    foreach (var _UploadWorkErrorItem in _uploadDataResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, _UploadWorkErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 上传-错题本任务更新
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ScheduleListUpdateChecks()
        {
            try
            {
                // List update scheduling, with the full blocked/locked/skipped filter.
                if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                EUploadDataType uploadDataType = EUploadDataType.Lists;

                var updateDatas = checkResult.Result[uploadDataType];

                if (updateDatas == null || !updateDatas.ContainsKey(ETagType.Update))
                    return;

                if (updateDatas[ETagType.Update].Count == 0)
                    return;

                var updateWorkItems = updateDatas[ETagType.Update];

                var _newDatas = new List<long>();

                // Each filtered item advances currentIndex exactly once. Items that pass
                // contribute only their Uuid.
                foreach (var _UploadCheckItem in updateWorkItems)
                {
                    if (blockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || blockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(uploadDataType);
                        continue;
                    }

                    if (lockedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || lockedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(uploadDataType);
                        continue;
                    }

                    if (skippedUuids.ContainsKey(_UploadCheckItem.PlanUuid) || skippedUuids.ContainsKey(_UploadCheckItem.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(uploadDataType);
                        continue;
                    }

                    _newDatas.Add(_UploadCheckItem.Uuid);
                }

                if (_newDatas.Count == 0)
                    return;

                // Chunks are handed to QueueListsUpload in parallel, and this call waits for all
                // of them.
                var splitData = TaskSplitHelper<long>.SplitCollectionsByPer(_newDatas, EditorConfig.TaskCount);

                Parallel.ForEach(splitData, (_UploadDatas) => { QueueListsUpload(_UploadDatas); });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #region 不需要独占
        /// <summary>
        /// Chooses the save method from the item's TagType: Add, Update and Delete each have one
        /// save method. It returns false when the task is cancelled or complete, when the tag is
        /// none of these three, or when an exception is thrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool SaveItem(DbConnection _DBConnection, UploadSaveItem _UploadSaveItem)
        {
            try
            {
                if (taskCommand.IsCancel | taskCommand.IsComplate) return false;

                switch (_UploadSaveItem.TagType)
                {
                    case ETagType.Add:
                        return SaveAddItems2(_DBConnection, _UploadSaveItem);
                    case ETagType.Update:
                        return SaveUpdateItems(_DBConnection, _UploadSaveItem);
                    case ETagType.Delete:
                        return SaveDeleteItems2(_DBConnection, _UploadSaveItem);
                    // Any other tag value is ignored, and false is returned without touching the
                    // database.
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                // The save methods catch their own exceptions, so this catch only covers
                // exceptions thrown outside them.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes each successful addition to the local database with a cached insert-style
        /// command. Before each row, it marks the item's group as modified in mTreeModify.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool SaveAddItems2(DbConnection _DBConnection, UploadSaveItem _UploadSaveItem)
        {
            try
            {
                if (taskCommand.IsCancel | taskCommand.IsComplate) return false;

                // The command cache key is fixed to Guides here, whatever UploadDataType the save
                // item carries.
                EUploadDataType _UploadDataType = EUploadDataType.Guides;

                DbCommand _UploadAddDataCommand_Guide = null;

                // The cache is checked before a command is created, so GetUploadAddCommand runs
                // only on the first call.
                if (addCommands.ContainsKey(_UploadDataType))
                {
                    _UploadAddDataCommand_Guide = addCommands[_UploadDataType];
                }
                else
                {
                    // The command is built once per data type and cached in addCommands. Later
                    // calls reuse it with the connection given on the first call and only reset
                    // UUID, PlanID, GroupID and ID before each execute.
                    _UploadAddDataCommand_Guide = DalFactory.EditorDB.Guides.GetUploadAddCommand(_DBConnection, 0, 0, 0, 0);

                    addCommands[_UploadDataType] = _UploadAddDataCommand_Guide;
                }

                // Cancellation is checked only on entry. Once the loop starts, it executes one
                // statement for every item in the save entry.
                foreach (var _UploadWorkSuccessItem in _UploadSaveItem.Items)
                {
                    // The group is marked as changed before its row is written, so the tree is
                    // marked even if the execute below throws.
                    mTreeModify.SetChildModify(EDataType.Guides, _UploadWorkSuccessItem.GroupUUID);

                    // All four parameters are overwritten for every item, so no value carries over
                    // from the previous row on the reused command.
                    DalFactory.EditorDB.Guides.SetParameter(_UploadAddDataCommand_Guide, "UUID", _UploadWorkSuccessItem.UUID);

                    DalFactory.EditorDB.Guides.SetParameter(_UploadAddDataCommand_Guide, "PlanID", _UploadWorkSuccessItem.PlanID);

                    DalFactory.EditorDB.Guides.SetParameter(_UploadAddDataCommand_Guide, "GroupID", _UploadWorkSuccessItem.GroupID);

                    DalFactory.EditorDB.Guides.SetParameter(_UploadAddDataCommand_Guide, "ID", _UploadWorkSuccessItem.ID);

                    // One ExecuteNonQuery per item. Rows executed before a failure are not undone
                    // in this method.
                    DalFactory.EditorDB.Guides.ExecuteNonQuery(_UploadAddDataCommand_Guide);
                }

                // True only when every item in the entry has been executed without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // A failure partway through returns false after logging, and the remaining items
                // in the entry are not written.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes each successfully deleted item from the local database with a cached delete
        /// command keyed under Guides. Only the UUID parameter changes from row to row.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool SaveDeleteItems2(DbConnection _DBConnection, UploadSaveItem _UploadSaveItem)
        {
            try
            {
                if (taskCommand.IsCancel | taskCommand.IsComplate) return false;

                EUploadDataType _UploadDataType = EUploadDataType.Guides;

                DbCommand _UploadDeleteDataCommand_Guide = null;

                // Like the add path, the delete command is created once through GetDeleteCommand
                // and then reused from deleteCommands.
                if (deleteCommands.ContainsKey(_UploadDataType))
                {
                    _UploadDeleteDataCommand_Guide = deleteCommands[_UploadDataType];
                }
                else
                {
                    _UploadDeleteDataCommand_Guide = DalFactory.EditorDB.Guides.GetDeleteCommand(_DBConnection, 0);

                    deleteCommands[_UploadDataType] = _UploadDeleteDataCommand_Guide;
                }

                // Each item marks its group in mTreeModify, sets the UUID and executes, so an
                // entry with N items runs N deletes.
                foreach (var _UploadWorkSuccessItem in _UploadSaveItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Guides, _UploadWorkSuccessItem.GroupUUID);

                    DalFactory.EditorDB.Guides.SetParameter(_UploadDeleteDataCommand_Guide, "UUID", _UploadWorkSuccessItem.UUID);

                    DalFactory.EditorDB.Guides.ExecuteNonQuery(_UploadDeleteDataCommand_Guide);
                }

                // Reaching this point means every delete in the entry was executed.
                return true;
            }
            catch (Exception ex)
            {
                // Logged. Deletes already executed for earlier items remain in effect, and false
                // is returned.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Records each successful update in the local database with a cached update command keyed
        /// under Guides. As with deletion, only the UUID parameter is set per item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool SaveUpdateItems(DbConnection _DBConnection, UploadSaveItem _UploadSaveItem)
        {
            try
            {
                if (taskCommand.IsCancel | taskCommand.IsComplate) return false;

                EUploadDataType _UploadDataType = EUploadDataType.Guides;

                DbCommand _UploadUpdateDataCommand_Guide = null;

                // The update command is built through GetUploadUpdateCommand on the first use
                // only, then cached in updateCommands.
                if (updateCommands.ContainsKey(_UploadDataType))
                {
                    _UploadUpdateDataCommand_Guide = updateCommands[_UploadDataType];
                }
                else
                {
                    _UploadUpdateDataCommand_Guide = DalFactory.EditorDB.Guides.GetUploadUpdateCommand(_DBConnection, 0);

                    updateCommands[_UploadDataType] = _UploadUpdateDataCommand_Guide;
                }

                // For each item, its group is marked as modified and one update is executed for
                // its UUID.
                foreach (var _UploadWorkSuccessItem in _UploadSaveItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Guides, _UploadWorkSuccessItem.GroupUUID);

                    DalFactory.EditorDB.Guides.SetParameter(_UploadUpdateDataCommand_Guide, "UUID", _UploadWorkSuccessItem.UUID);

                    DalFactory.EditorDB.Guides.ExecuteNonQuery(_UploadUpdateDataCommand_Guide);
                }

                // Returns true only after all items have been executed.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported to SaveItem as false. Rows updated before
                // the failure stay updated.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        #endregion
    }
}
