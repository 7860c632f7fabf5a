/*
 * Uploads PC and mobile short sublink changes found by an earlier check, and records the accepted
 * ones in the local database. For each data type and tag (add, update, delete), a Process method
 * reads uuids from checkResult.Result. It drops items whose plan or group uuid is in blockedUuids,
 * lockedUuids (add and update only) or skippedUuids, advancing currentIndex for each one dropped,
 * then hands the rest to workers in batches through Parallel.ForEach. The Handle methods send a
 * list of records to uploadService, queue the successes as one UploadSaveItem through
 * EnqueueSaveItem, and count and report each error. SaveByTagType4 routes an UploadSaveItem by tag
 * to a Save method, which runs one cached DbCommand per success and marks the item's group as
 * modified in mTreeModify; every method first returns when taskCommand is cancelled or complete,
 * and logs and swallows its own exceptions.
 */
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common;
using Pro.Common.Helper;
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 上传帮助类
    /// </summary>
    public partial class UploadWorkHelper
    {
        #region 方法

        /// <summary>
        /// 处理短链新增的数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessAddTasks()
        {
            // Runs the PC add pass: filters the checked uuids, loads their records in batches and
            // uploads them through HandleAddResults. It returns only after every parallel batch
            // has finished, and any exception is logged here, including an AggregateException
            // raised by Parallel.ForEach.
            try
            {
                // Cancellation is checked once at entry; batches already running below go on until
                // their own handler checks the flag at its start.
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.PCShortSublinks;
                ETagType _TagType = ETagType.Add;

                // Returns when the data type's entry is null, has no Add tag, or holds an empty
                // list. Result is indexed by data type without a ContainsKey test, unlike the tag
                // level.
                if (this.checkResult.Result[_UploadDataType] == null || !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType)
                    || this.checkResult.Result[_UploadDataType][_TagType].Count == 0)
                {
                    return;
                }

                List<UploadCheckItem> _ResultItems = this.checkResult.Result[_UploadDataType][_TagType];
                List<long> _FilterResultItems = new List<long>();
                // Example: with five items, where one has a blocked plan uuid and one a skipped
                // group uuid, currentIndex rises by two, two progress reports are sent and three
                // uuids go on. Blocked is tested before locked and locked before skipped, so an
                // item found in several sets takes only the first matching branch.
                foreach (UploadCheckItem _Item in _ResultItems)
                {
                    if (this.blockedUuids.ContainsKey(_Item.PlanUuid) || this.blockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        // Excluded items still advance the shared currentIndex, just as upload
                        // errors do in HandleAddResults, even though they are never uploaded.
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.lockedUuids.ContainsKey(_Item.PlanUuid) || this.lockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        // Locked items are reported the same way as blocked ones, through
                        // ReportProgressChanged.
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.skippedUuids.ContainsKey(_Item.PlanUuid) || this.skippedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        // Skipped items use ReportProgress instead of ReportProgressChanged; this
                        // is the only branch whose report call differs.
                        this.ReportProgress(_UploadDataType);
                    }
                    else
                    {
                        // Only the item's own Uuid is kept; the plan and group uuids matter only
                        // to the filter above.
                        _FilterResultItems.Add(_Item.Uuid);
                    }
                }

                // If every item was excluded, nothing is loaded or uploaded, but the exclusions
                // have already been counted.
                if (_FilterResultItems.Count == 0)
                {
                    return;
                }

                // The uuids are grouped into batches by EditorConfig.TaskCount, and each batch
                // runs in its own Parallel.ForEach iteration, so the lambdas below touch this
                // instance's fields from several threads.
                List<List<long>> _WorkItems = TaskSplitHelper<long>.SplitCollectionsByPer(_FilterResultItems, EditorConfig.TaskCount);
                Parallel.ForEach(_WorkItems, (_WorkItemsBatch) =>
                {
                    // Loads the full records for this batch of uuids under taskCommand.Key. A null
                    // or empty result ends only this batch, not the others.
                    List<MPCShortSublinks> _2000Items = BPCShortSublinks.GetList(this.taskCommand.Key, _WorkItemsBatch);
                    if (_2000Items == null || _2000Items.Count == 0)
                    {
                        return;
                    }

                    // The loaded records are split again by 1000 and uploaded in a nested parallel
                    // loop, so HandleAddResults, EnqueueSaveItem and the progress calls all run
                    // concurrently.
                    Parallel.ForEach(TaskSplitHelper<MPCShortSublinks>.SplitCollectionsByPer(_2000Items, 1000), (_2000ItemsBatch) =>
                    {
                        this.HandleAddResults(_2000ItemsBatch);
                    });
                });

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller cannot tell that the
                // pass stopped early.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理短链新增数据
        /// </summary>
        /// <param name="c"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleAddResults(object c)
        {
            // Uploads one list of PC records as new items and splits the result: all successes go
            // on together as one queued save item, and each error is counted and reported on its
            // own.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.PCShortSublinks;
                ETagType _TagType = ETagType.Add;

                // The parameter is typed object and cast with as, so a list of any other type
                // becomes null and is passed to the service as null.
                List<MPCShortSublinks> _Items = c as List<MPCShortSublinks>;

                // The service returns both outcomes at once; a null result would throw at the next
                // check and be logged by the catch.
                UploadDataResult _DataResult = this.uploadService.UploadShortSublinks2(_Items);

                //结果集
                if (_DataResult.SuccessItems != null && _DataResult.SuccessItems.Count > 0)
                {
                    // Tagging the item Add is what later lets SaveByTagType4 route it to
                    // SaveAddItems3.
                    UploadSaveItem _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _TagType;
                    _UploadSaveItem.Items = _DataResult.SuccessItems;

                    this.EnqueueSaveItem(_UploadSaveItem);
                }

                // 处理错误数据
                if (_DataResult.ErrorItems != null && _DataResult.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem _ErrorItem in _DataResult.ErrorItems)
                    {
                        // Each failed item advances currentIndex once; successes do not advance it
                        // in this method.
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportErrorProgress(_UploadDataType, _ErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // A throw here is caught inside the batch, so Parallel.ForEach in ProcessAddTasks
                // never sees it and the other batches continue.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理短链删除的数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessDeleteTasks()
        {
            // Mirrors ProcessAddTasks for PC deletes, except that it has no lockedUuids branch and
            // hands raw uuid batches to a worker instead of loading records here.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.PCShortSublinks;
                ETagType _TagType = ETagType.Delete;

                if (this.checkResult.Result[_UploadDataType] == null || !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType)
                    || this.checkResult.Result[_UploadDataType][_TagType].Count == 0)
                {
                    return;
                }

                List<UploadCheckItem> _ResultItems = this.checkResult.Result[_UploadDataType][_TagType];
                List<long> _FilterResultItems = new List<long>();
                foreach (UploadCheckItem _Item in _ResultItems)
                {
                    // Example: an item whose group uuid is in lockedUuids but in neither of the
                    // two sets tested here lands in the else branch and is queued for deletion.
                    if (this.blockedUuids.ContainsKey(_Item.PlanUuid) || this.blockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.skippedUuids.ContainsKey(_Item.PlanUuid) || this.skippedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        // Skipped deletes are reported through ReportProgress, as in the add pass.
                        this.ReportProgress(_UploadDataType);
                    }
                    else
                    {
                        _FilterResultItems.Add(_Item.Uuid);
                    }
                }

                if (_FilterResultItems.Count == 0)
                {
                    return;
                }

                // Each batch of uuids goes to the instance method UploadPcShortSublinks, one
                // Parallel.ForEach iteration per batch, and this method waits until all of them
                // return.
                List<List<long>> _WorkItems = TaskSplitHelper<long>.SplitCollectionsByPer(_FilterResultItems, EditorConfig.TaskCount);
                Parallel.ForEach(_WorkItems, this.UploadPcShortSublinks);

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理短链删除数据
        /// </summary>
        /// <param name="c"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDeleteResults(object c)
        {
            // Delete handler for PC records: it calls UpdateShortSublinks on the list and queues
            // the successes tagged Delete, which SaveByTagType4 routes to SaveDeleteItems.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.PCShortSublinks;
                ETagType _TagType = ETagType.Delete;

                // Same as-cast as in HandleAddResults: a list of the wrong type reaches the
                // service as null.
                List<MPCShortSublinks> _Items = c as List<MPCShortSublinks>;

                UploadDataResult _DataResult = this.uploadService.UpdateShortSublinks(_Items);

                //结果集
                if (_DataResult.SuccessItems != null && _DataResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _TagType;
                    _UploadSaveItem.Items = _DataResult.SuccessItems;

                    // All successes from this one service call are queued as a single save item.
                    this.EnqueueSaveItem(_UploadSaveItem);
                }

                // 处理错误数据
                if (_DataResult.ErrorItems != null && _DataResult.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem _ErrorItem in _DataResult.ErrorItems)
                    {
                        // Errors advance currentIndex once each, matching the add handler.
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportErrorProgress(_UploadDataType, _ErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理短链修改的数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessUpdateTasks()
        {
            // Update pass for PC records: the same three filters, in the same order, as the add
            // pass, after which uuid batches go to QueuePcShortSublinksUpload.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.PCShortSublinks;
                ETagType _TagType = ETagType.Update;

                // The guard is the same as in the add pass but keyed on the Update tag, so an
                // update list that is present but empty is also a no-op.
                if (this.checkResult.Result[_UploadDataType] == null || !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType)
                    || this.checkResult.Result[_UploadDataType][_TagType].Count == 0)
                {
                    return;
                }

                List<UploadCheckItem> _ResultItems = this.checkResult.Result[_UploadDataType][_TagType];
                List<long> _FilterResultItems = new List<long>();
                foreach (UploadCheckItem _Item in _ResultItems)
                {
                    if (this.blockedUuids.ContainsKey(_Item.PlanUuid) || this.blockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.lockedUuids.ContainsKey(_Item.PlanUuid) || this.lockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.skippedUuids.ContainsKey(_Item.PlanUuid) || this.skippedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        // Skipped updates use ReportProgress, while blocked and locked ones use
                        // ReportProgressChanged.
                        this.ReportProgress(_UploadDataType);
                    }
                    else
                    {
                        _FilterResultItems.Add(_Item.Uuid);
                    }
                }

                if (_FilterResultItems.Count == 0)
                {
                    return;
                }

                List<List<long>> _WorkItems = TaskSplitHelper<long>.SplitCollectionsByPer(_FilterResultItems, EditorConfig.TaskCount);
                // Each batch is handed to QueuePcShortSublinksUpload in its own parallel
                // iteration; this method returns only after all of them finish.
                Parallel.ForEach(_WorkItems, this.QueuePcShortSublinksUpload);

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理短链修改数据
        /// </summary>
        /// <param name="c"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleUpdateResults2(object c)
        {
            // Update handler for PC records: it calls the service's UploadPcShortSublinks, which
            // is separate from the instance method of the same name used by ProcessDeleteTasks,
            // and queues the successes tagged Update for SaveUpdateItems2.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.PCShortSublinks;
                ETagType _TagType = ETagType.Update;

                List<MPCShortSublinks> _Items = c as List<MPCShortSublinks>;

                // A null _Items from the cast above is passed straight to the service call.
                UploadDataResult _DataResult = this.uploadService.UploadPcShortSublinks(_Items);

                //结果集
                if (_DataResult.SuccessItems != null && _DataResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _TagType;
                    _UploadSaveItem.Items = _DataResult.SuccessItems;

                    this.EnqueueSaveItem(_UploadSaveItem);
                }

                // 处理错误数据
                if (_DataResult.ErrorItems != null && _DataResult.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem _ErrorItem in _DataResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        // Each error gets its own increment and report, so a batch with three
                        // errors advances currentIndex by three.
                        this.ReportErrorProgress(_UploadDataType, _ErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 保存上传结果
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveByTagType4(DbConnection c, UploadSaveItem d)
        {
            // Routes a save item by TagType alone; d.UploadDataType is not read, and all three
            // targets use PC short sublink commands. It returns false on cancel, on an unknown tag
            // or on an exception, and otherwise returns whatever the chosen save returns.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }

                // A null d throws here and comes back as false through the catch.
                switch (d.TagType)
                {
                    case ETagType.Add:
                        return this.SaveAddItems3(c, d);
                    case ETagType.Update:
                        return this.SaveUpdateItems2(c, d);
                    case ETagType.Delete:
                        return this.SaveDeleteItems(c, d);
                    default:
                        // Any tag other than Add, Update or Delete is not saved and reports false.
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
        /// 保存新增上传结果
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveAddItems3(DbConnection c, UploadSaveItem d)
        {
            // Writes each successful add with one execution of a cached DbCommand whose parameters
            // are reset for every item. It returns true only when every item ran; after an
            // exception, the items executed before it are not undone here and the result is false.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }

                // The cache key is always PCShortSublinks, whatever d.UploadDataType holds.
                EUploadDataType _UploadDataType = EUploadDataType.PCShortSublinks;
                DbCommand _Command = null;
                // The command is built once per data type and cached in addCommands. The zeros are
                // placeholder values that are overwritten for every item. It is created with the
                // connection passed on the first call, and later calls reuse it whatever c is.
                if (this.addCommands.ContainsKey(_UploadDataType))
                {
                    _Command = this.addCommands[_UploadDataType];
                }
                else
                {
                    _Command = DalFactory.EditorDB.PCShortSublinks.GetUploadAddCommand(c, 0, 0, 0, 0);
                    this.addCommands[_UploadDataType] = _Command;
                }

                // A null d.Items throws here, and the method returns false through the catch.
                foreach (UploadWorkSuccessItem _Item in d.Items)
                {
                    // Marks the item's group as changed in the tree, with EDataType.PCShortSublinks.
                    this.mTreeModify.SetChildModify(EDataType.PCShortSublinks, _Item.GroupUUID);
                    // All four parameters are set before each execute; because the command object
                    // is reused across items and calls, any parameter left unset would keep the
                    // previous item's value.
                    DalFactory.EditorDB.PCShortSublinks.SetParameter(_Command, JW_PCShortSublinks.UUID, _Item.UUID);
                    DalFactory.EditorDB.PCShortSublinks.SetParameter(_Command, JW_PCShortSublinks.PlanID, _Item.PlanID);
                    DalFactory.EditorDB.PCShortSublinks.SetParameter(_Command, JW_PCShortSublinks.GroupID, _Item.GroupID);
                    DalFactory.EditorDB.PCShortSublinks.SetParameter(_Command, JW_PCShortSublinks.ID, _Item.ID);

                    // Runs once per item with no batching, so n successes mean n calls to
                    // ExecuteNonQuery.
                    DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(_Command);
                }

                // True means every item was executed; the row counts returned by ExecuteNonQuery
                // are not checked.
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 保存删除上传结果
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveDeleteItems(DbConnection c, UploadSaveItem d)
        {
            // Delete counterpart of SaveAddItems3. It has its own cache, deleteCommands, holding a
            // command built by GetDeleteCommand with a single placeholder, and binds only UUID for
            // each item.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }

                EUploadDataType _UploadDataType = EUploadDataType.PCShortSublinks;
                DbCommand _Command = null;
                // As with the add cache, the command is built with the first c seen, and later
                // calls reuse it whatever connection they pass.
                if (this.deleteCommands.ContainsKey(_UploadDataType))
                {
                    _Command = this.deleteCommands[_UploadDataType];
                }
                else
                {
                    _Command = DalFactory.EditorDB.PCShortSublinks.GetDeleteCommand(c, 0);
                    this.deleteCommands[_UploadDataType] = _Command;
                }

                foreach (UploadWorkSuccessItem _Item in d.Items)
                {
                    // The group is marked modified before the execute, so an item whose execute
                    // throws still leaves its group marked.
                    this.mTreeModify.SetChildModify(EDataType.PCShortSublinks, _Item.GroupUUID);
                    DalFactory.EditorDB.PCShortSublinks.SetParameter(_Command, JW_PCShortSublinks.UUID, _Item.UUID);
                    DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(_Command);
                }

                // Reached only when every item in d.Items was executed without an exception.
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 保存修改上传结果
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveUpdateItems2(DbConnection c, UploadSaveItem d)
        {
            // Update counterpart, using updateCommands and a command from GetUploadUpdateCommand
            // with one placeholder; only the UUID parameter is bound for each item.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }

                EUploadDataType _UploadDataType = EUploadDataType.PCShortSublinks;
                DbCommand _Command = null;
                // The cache is separate from addCommands and deleteCommands, so each tag keeps its
                // own command for the PC data type.
                if (this.updateCommands.ContainsKey(_UploadDataType))
                {
                    _Command = this.updateCommands[_UploadDataType];
                }
                else
                {
                    _Command = DalFactory.EditorDB.PCShortSublinks.GetUploadUpdateCommand(c, 0);
                    this.updateCommands[_UploadDataType] = _Command;
                }

                foreach (UploadWorkSuccessItem _Item in d.Items)
                {
                    // Same order as the other saves: mark the tree, set the parameter, execute,
                    // once per item.
                    this.mTreeModify.SetChildModify(EDataType.PCShortSublinks, _Item.GroupUUID);
                    DalFactory.EditorDB.PCShortSublinks.SetParameter(_Command, JW_PCShortSublinks.UUID, _Item.UUID);
                    DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(_Command);
                }

                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Any failure, including one from building the command, is logged and reported as
                // false.
                return false;
            }
        }

        /// <summary>
        /// 处理移动短链的数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessType17Tasks()
        {
            // Entry for the mobile pass. When checkResult.Result has a MobileShortSublinks key, it
            // runs the mobile delete pass to completion first, then runs FlushPcShortSublinks and
            // RetryMobileShortSublinks together and waits for both.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.MobileShortSublinks;
                // Unlike the per-tag methods, this level tests ContainsKey before indexing, so
                // ProcessDeleteTasksType17 runs only when the key exists.
                if (this.checkResult.Result.ContainsKey(_UploadDataType))
                {
                    // This call blocks until its parallel batches finish, so the delete pass ends
                    // before either action below starts.
                    this.ProcessDeleteTasksType17();

                    // Parallel.Invoke may run the two actions on separate threads and returns only
                    // after both end; an exception from either comes back as an AggregateException
                    // and is logged by the catch.
                    Parallel.Invoke(() =>
                    {
                        this.FlushPcShortSublinks();
                    },
                    () =>
                    {
                        this.RetryMobileShortSublinks();
                    });
                }

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理移动短链新增的数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessAddTasksType17()
        {
            // Mobile add pass with the same flow as ProcessAddTasks but for MobileShortSublinks
            // records: three filters, batches loaded through BMobileShortSublinks.GetList, then
            // split by 1000 for HandleAddResultsType17.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.MobileShortSublinks;
                ETagType _TagType = ETagType.Add;

                // Result is indexed directly here, so unless MobileShortSublinks is present, this
                // line fails and the catch logs it.
                if (this.checkResult.Result[_UploadDataType] == null || !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType)
                    || this.checkResult.Result[_UploadDataType][_TagType].Count == 0)
                {
                    return;
                }

                List<UploadCheckItem> _ResultItems = this.checkResult.Result[_UploadDataType][_TagType];
                List<long> _FilterResultItems = new List<long>();
                foreach (UploadCheckItem _Item in _ResultItems)
                {
                    if (this.blockedUuids.ContainsKey(_Item.PlanUuid) || this.blockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        // Progress reports here carry MobileShortSublinks, so excluded mobile
                        // items are reported under the mobile type.
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.lockedUuids.ContainsKey(_Item.PlanUuid) || this.lockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.skippedUuids.ContainsKey(_Item.PlanUuid) || this.skippedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgress(_UploadDataType);
                    }
                    else
                    {
                        _FilterResultItems.Add(_Item.Uuid);
                    }
                }

                if (_FilterResultItems.Count == 0)
                {
                    return;
                }

                // The uuids are batched by EditorConfig.TaskCount, as in the PC passes.
                List<List<long>> _WorkItems = TaskSplitHelper<long>.SplitCollectionsByPer(_FilterResultItems, EditorConfig.TaskCount);
                Parallel.ForEach(_WorkItems, (_WorkItemsBatch) =>
                {
                    // Loads the mobile records under taskCommand.Key; an empty load skips only
                    // this batch.
                    List<MMobileShortSublinks> _2000Items = BMobileShortSublinks.GetList(this.taskCommand.Key, _WorkItemsBatch);
                    if (_2000Items == null || _2000Items.Count == 0)
                    {
                        return;
                    }

                    // The nested parallel loop means HandleAddResultsType17 calls run concurrently
                    // and share currentIndex and the save queue.
                    Parallel.ForEach(TaskSplitHelper<MMobileShortSublinks>.SplitCollectionsByPer(_2000Items, 1000), (_2000ItemsBatch) =>
                    {
                        this.HandleAddResultsType17(_2000ItemsBatch);
                    });
                });

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理移动短链新增数据
        /// </summary>
        /// <param name="c"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleAddResultsType17(object c)
        {
            // Sends mobile records to the service's UploadMobileShortSublinks and queues the
            // successes tagged Add with data type MobileShortSublinks.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.MobileShortSublinks;
                ETagType _TagType = ETagType.Add;

                // Same as-cast pattern as the PC handlers: a list of the wrong type becomes null.
                List<MMobileShortSublinks> _Items = c as List<MMobileShortSublinks>;

                UploadDataResult _DataResult = this.uploadService.UploadMobileShortSublinks(_Items);

                //结果集
                if (_DataResult.SuccessItems != null && _DataResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _TagType;
                    _UploadSaveItem.Items = _DataResult.SuccessItems;

                    this.EnqueueSaveItem(_UploadSaveItem);
                }

                // 处理错误数据
                if (_DataResult.ErrorItems != null && _DataResult.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem _ErrorItem in _DataResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        // Errors are reported under the mobile data type, and each one advances
                        // currentIndex.
                        this.ReportErrorProgress(_UploadDataType, _ErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理移动短链删除的数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessDeleteTasksType17()
        {
            // Mobile delete pass. Like the PC delete pass, it filters only on blockedUuids and
            // skippedUuids, then hands uuid batches to the instance method
            // UploadMobileShortSublinks.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.MobileShortSublinks;
                ETagType _TagType = ETagType.Delete;

                // When reached through ProcessType17Tasks, the data type key is already confirmed;
                // the null, missing-tag and empty-list checks still apply.
                if (this.checkResult.Result[_UploadDataType] == null || !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType)
                    || this.checkResult.Result[_UploadDataType][_TagType].Count == 0)
                {
                    return;
                }

                List<UploadCheckItem> _ResultItems = this.checkResult.Result[_UploadDataType][_TagType];
                List<long> _FilterResultItems = new List<long>();
                foreach (UploadCheckItem _Item in _ResultItems)
                {
                    // Items under a locked plan or group are not excluded here and go on to
                    // deletion.
                    if (this.blockedUuids.ContainsKey(_Item.PlanUuid) || this.blockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.skippedUuids.ContainsKey(_Item.PlanUuid) || this.skippedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgress(_UploadDataType);
                    }
                    else
                    {
                        _FilterResultItems.Add(_Item.Uuid);
                    }
                }

                if (_FilterResultItems.Count == 0)
                {
                    return;
                }

                List<List<long>> _WorkItems = TaskSplitHelper<long>.SplitCollectionsByPer(_FilterResultItems, EditorConfig.TaskCount);
                // The worker receives raw uuid batches and this method waits for all of them; the
                // worker is separate from the service method of the same name used by the mobile
                // add handler.
                Parallel.ForEach(_WorkItems, this.UploadMobileShortSublinks);

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理移动短链删除数据
        /// </summary>
        /// <param name="c"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleDeleteResultsType17(object c)
        {
            // Mobile delete handler: it calls UpdateMobileStatus and queues the successes tagged
            // Delete; errors are counted and reported as in the other handlers.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.MobileShortSublinks;
                ETagType _TagType = ETagType.Delete;

                List<MMobileShortSublinks> _Items = c as List<MMobileShortSublinks>;

                // The delete outcome comes from a status update call instead of an upload call.
                UploadDataResult _DataResult = this.uploadService.UpdateMobileStatus(_Items);

                //结果集
                if (_DataResult.SuccessItems != null && _DataResult.SuccessItems.Count > 0)
                {
                    UploadSaveItem _UploadSaveItem = new UploadSaveItem();
                    _UploadSaveItem.UploadDataType = _UploadDataType;
                    _UploadSaveItem.TagType = _TagType;
                    _UploadSaveItem.Items = _DataResult.SuccessItems;

                    this.EnqueueSaveItem(_UploadSaveItem);
                }

                // 处理错误数据
                if (_DataResult.ErrorItems != null && _DataResult.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem _ErrorItem in _DataResult.ErrorItems)
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        // Each mobile delete error advances currentIndex once and is reported
                        // under MobileShortSublinks.
                        this.ReportErrorProgress(_UploadDataType, _ErrorItem);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 处理移动短链修改的数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessUpdateTasksType17()
        {
            // Mobile update pass with the full three-filter order; uuid batches go to
            // QueueMobileShortSublinksUpload, and the method waits for all of them.
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }

                EUploadDataType _UploadDataType = EUploadDataType.MobileShortSublinks;
                ETagType _TagType = ETagType.Update;

                // Same guard as the other mobile passes, keyed on the Update tag.
                if (this.checkResult.Result[_UploadDataType] == null || !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType)
                    || this.checkResult.Result[_UploadDataType][_TagType].Count == 0)
                {
                    return;
                }

                List<UploadCheckItem> _ResultItems = this.checkResult.Result[_UploadDataType][_TagType];
                List<long> _FilterResultItems = new List<long>();
                foreach (UploadCheckItem _Item in _ResultItems)
                {
                    if (this.blockedUuids.ContainsKey(_Item.PlanUuid) || this.blockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.lockedUuids.ContainsKey(_Item.PlanUuid) || this.lockedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        this.ReportProgressChanged(_UploadDataType);
                    }
                    else if (this.skippedUuids.ContainsKey(_Item.PlanUuid) || this.skippedUuids.ContainsKey(_Item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref this.currentIndex);
                        // Skipped mobile updates use ReportProgress, matching the PC update pass.
                        this.ReportProgress(_UploadDataType);
                    }
                    else
                    {
                        _FilterResultItems.Add(_Item.Uuid);
                    }
                }

                if (_FilterResultItems.Count == 0)
                {
                    return;
                }

                List<List<long>> _WorkItems = TaskSplitHelper<long>.SplitCollectionsByPer(_FilterResultItems, EditorConfig.TaskCount);
                // Each batch runs in its own parallel iteration; any exception escaping a worker
                // arrives here as an AggregateException and is logged.
                Parallel.ForEach(_WorkItems, this.QueueMobileShortSublinksUpload);

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion
    }
}
