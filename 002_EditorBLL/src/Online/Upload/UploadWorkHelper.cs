/*
 * Uploads the checked edit results for one task and writes what the server accepted back into the
 * local database. Upload first computes the expected item count. It then runs RunUploadPipeline on
 * the calling thread, which dispatches upload work in phases. Meanwhile a background thread
 * started by the constructor drains saveQueue and writes every accepted batch inside one database
 * transaction. Upload workers put each accepted batch on saveQueue as an UploadSaveItem and count
 * rejected items at once, so both paths feed the shared progress counters; the pipeline ends the
 * save thread with a null item and Upload returns the flag that thread sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common;
using Pro.Common.Helper;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 上传操作类
    /// </summary>
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// 检查结果
        /// </summary>
        private UploadCheckResult checkResult;
        /// <summary>
        /// 任务指令
        /// </summary>
        private TaskCommand taskCommand;
        /// <summary>
        /// 数据库信息
        /// </summary>
        private DBKey dbKey;
        /// <summary>
        /// 上传服务操作类
        /// </summary>
        private UploadServiceData uploadService;
        /// <summary>
        /// 上传成功的ID缓存
        /// </summary>
        private ConcurrentDictionary<long, long> SuccessIds = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 删除指令缓存
        /// </summary>
        private ConcurrentDictionary<EUploadDataType, DbCommand> deleteCommands = new ConcurrentDictionary<EUploadDataType, DbCommand>();
        /// <summary>
        /// 新增指令缓存
        /// </summary>
        private ConcurrentDictionary<EUploadDataType, DbCommand> addCommands = new ConcurrentDictionary<EUploadDataType, DbCommand>();
        /// <summary>
        /// 修改子ID指令缓存
        /// </summary>
        private ConcurrentDictionary<EUploadDataType, DbCommand> UpdateChildIdCommands = new ConcurrentDictionary<EUploadDataType, DbCommand>();
        /// <summary>
        /// 修改指令缓存
        /// </summary>
        private ConcurrentDictionary<EUploadDataType, DbCommand> updateCommands = new ConcurrentDictionary<EUploadDataType, DbCommand>();
        /// <summary>
        /// 已处理而无需上传的UUID缓存
        /// </summary>
        private ConcurrentDictionary<long, long> skippedUuids = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 不能上传的UUID缓存
        /// </summary>
        private ConcurrentDictionary<long, long> blockedUuids = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 锁定的UUID缓存
        /// </summary>
        private ConcurrentDictionary<long, long> lockedUuids = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 相同字符串
        /// </summary>
        private StringReference sameString;
        /// <summary>
        /// 需要保存的数量
        /// </summary>
        public int mSaveWorkedCount = 0;
        /// <summary>
        /// 已报告的数量
        /// </summary>
        private int reportedIndex = 0;
        /// <summary>
        /// 已处理的数量
        /// </summary>
        private int currentIndex = 0;
        /// <summary>
        /// 处理总数
        /// </summary>
        private int totalCount = 1;
        /// <summary>
        /// 保存线程是否已结束
        /// </summary>
        private bool saveFinished = false;
        /// <summary>
        /// 是否有保存结果
        /// </summary>
        private bool uploadSucceeded = false;
        /// <summary>
        /// 待保存队列
        /// </summary>
        private BlockingCollection<UploadSaveItem> saveQueue;
        /// <summary>
        /// 保存线程
        /// </summary>
        private Thread saveThread;
        /// <summary>
        /// 上传队列
        /// </summary>
        private LimitTaskQueue uploadQueue;
        /// <summary>
        /// 树修改标识
        /// </summary>
        public UploadTreeModify mTreeModify = new UploadTreeModify();

        /// <summary>
        /// 写入上传结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunSaveLoop()
        {
            // One DBHelper and one transaction cover the whole save loop, so every batch written
            // by the dispatch methods below is committed or rolled back together at the end; the
            // connection is opened from taskCommand.Key and handed to each writer as db.Conn.
            DBHelper db = new DBHelper(taskCommand.Key);
            db.BeginTransaction();
            try
            {
                // Runs until the task is cancelled or completed, or until the null end marker
                // arrives; each iteration handles one UploadSaveItem, which carries a whole batch
                // of accepted items of a single data type.
                while (true)
                {
                    // The flags are checked before Take, so a cancel or completion that happens
                    // while Take is waiting is only seen after the next item or the end marker has
                    // been dequeued.
                    if (taskCommand.IsCancel || taskCommand.IsComplate)
                    {
                        break;
                    }
                    // Take blocks this background thread until an upload worker or
                    // RunUploadPipeline adds an item, so the loop idles without polling while the
                    // queue is empty.
                    UploadSaveItem workItem = saveQueue.Take();
                    // RunUploadPipeline enqueues null after all phases have drained; that marker
                    // ends the loop normally and leads to the commit below.
                    if (workItem == null)
                    {
                        break;
                    }
                    // Routes the batch to the writer for its data type; all writers share the one
                    // connection and transaction, and their bool results are not read here. A data
                    // type with no case below writes nothing, but its items are still counted
                    // after the switch.
                    switch (workItem.UploadDataType)
                    {
                        case EUploadDataType.Account:
                            DispatchAccountSave(db.Conn, workItem);
                            break;
                        case EUploadDataType.Plan:
                            SaveByTagType2(db.Conn, workItem);
                            break;
                        case EUploadDataType.Group:
                            SaveByTagType3(db.Conn, workItem);
                            break;
                        case EUploadDataType.Keyword:
                            SaveByTagType(db.Conn, workItem);
                            break;
                        case EUploadDataType.Idea:
                            ExecuteSaveItem(db.Conn, workItem);
                            break;
                        case EUploadDataType.Sublink:
                            SaveItemByTagType(db.Conn, workItem);
                            break;
                        case EUploadDataType.Phone:
                            SavePhoneItem(db.Conn, workItem);
                            break;
                        case EUploadDataType.MobileSublink:
                            SaveSublinkItemByTagType(db.Conn, workItem);
                            break;
                        case EUploadDataType.Windows:
                            // Windows batches go to WriteType12Item, which picks the add, update
                            // or delete writer from the batch's TagType.
                            WriteType12Item(db.Conn, workItem);
                            break;
                        case EUploadDataType.Guides:
                            SaveItem(db.Conn, workItem);
                            break;
                        case EUploadDataType.Lists:
                            SaveListItem(db.Conn, workItem);
                            break;
                        case EUploadDataType.Links:
                            SaveLinkItem(db.Conn, workItem);
                            break;
                        case EUploadDataType.PCShortSublinks:
                            SaveByTagType4(db.Conn, workItem);
                            break;
                        case EUploadDataType.MobileShortSublinks:
                            DispatchSublinkSave(db.Conn, workItem);
                            break;
                        case EUploadDataType.ShortGuides:
                            DispatchGuideSave(db.Conn, workItem);
                            break;
                    }
                    // Progress advances once per item only after the batch has been handed to its
                    // writer, whichever branch ran; for a batch of 3 items currentIndex is passed
                    // to MyTools.CountIncrement 3 times and ReportProgress is called 3 times.
                    foreach (var item in workItem.Items)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(workItem.UploadDataType);
                    }
                    // Marks one queued save as handled; the wait loops in RunUploadPipeline poll
                    // mSaveWorkedCount and move on only when it and the upload queue's WorkedCount
                    // both reach zero.
                    Interlocked.Decrement(ref mSaveWorkedCount);
                }
                // A cancel discards every write of this run; leaving the loop through completion
                // or through the end marker keeps them.
                if (taskCommand.IsCancel)
                {
                    uploadSucceeded = false;
                    db.Rollback();
                    return;
                }
                else
                {
                    // Commit happens once, after the last batch, so either all saved results of
                    // the run reach the database or, on cancel or an exception, none of them do.
                    db.Commit();
                    uploadSucceeded = true;
                }
            }
            catch (Exception e)
            {
                // An exception thrown by Take or by a writer rolls back the whole transaction and
                // reports the upload as failed.
                uploadSucceeded = false;
                db.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
            finally
            {
                // Runs on every exit path, including the early return after a cancel, so
                // saveFinished is always set and the wait loop in Upload can end.
                db.ReleaseWriter();
                // Set last, after uploadSucceeded already holds its final value, because Upload
                // reads uploadSucceeded as soon as it sees this flag.
                saveFinished = true;
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="aComm">指令</param>
        /// <param name="aKey">数据库信息</param>
        /// <param name="aCheckResult">检查结果</param>
        /// <param name="aSameString">相同字符串</param>
        /// <param name="alogHelper">日志信息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UploadWorkHelper(
            TaskCommand aComm,
            DBKey aKey,
            UploadCheckResult aCheckResult,
            StringReference aSameString, CsvLogHelper alogHelper)
        {
            // The upload queue is sized from OnlineConfig.UploadQueueCount; its WorkedCount is
            // what the pipeline's wait loops poll together with mSaveWorkedCount.
            uploadQueue = new LimitTaskQueue(OnlineConfig.UploadQueueCount);
            taskCommand = aComm;
            dbKey = aKey;
            checkResult = aCheckResult;
            sameString = aSameString;
            // The upload service is built from the same database key and string reference as this
            // helper, plus the CSV log helper passed in.
            uploadService = new UploadServiceData(dbKey, sameString, alogHelper);
            // The queue must exist before the save thread starts, because RunSaveLoop calls Take
            // on it straight away.
            saveQueue = new BlockingCollection<UploadSaveItem>();
            if (saveThread == null)
            {
                // The save thread starts here and waits in Take for the first batch, so it is
                // already running when Upload begins dispatching work; as a background thread it
                // does not keep the process alive.
                saveThread = new Thread(RunSaveLoop);
                saveThread.IsBackground = true;
                saveThread.Start();
            }
        }

        /// <summary>
        /// 开始上传
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Upload()
        {
            try
            {
                // totalCount starts at 1 and is replaced here by the count derived from
                // checkResult; the last wait loop of the pipeline compares reportedIndex against
                // it.
                totalCount = GetWorkedTotalCount(checkResult);
                // Runs every upload phase on this thread and finishes by enqueuing the null end
                // marker that lets the save thread commit.
                RunUploadPipeline();
                //等待保存线程完成
                while (!saveFinished)
                {
                    // Polls every millisecond; saveFinished is set in the finally block of
                    // RunSaveLoop whether it committed, rolled back or hit an exception.
                    Thread.Sleep(1);
                }
                Thread.Sleep(100);
                // True only when the save thread committed; a cancel or an exception in the save
                // loop leaves it false.
                return uploadSucceeded;
            }
            catch (Exception e)
            {
                // Failures here are logged and also passed to the task as a message, and the
                // method then returns false.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                taskCommand.ReportMessage(e.Message);
                return false;
            }
        }

        /// <summary>
        /// 执行上传流程
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunUploadPipeline()
        {
            try
            {
                // The first two phases run one after the other before any later phase starts.
                RunPostUploadTasks();
                RunPostCheckTasks();
                //等待线程池队列工作项和保存缓存队列执行完
                while (uploadQueue.WorkedCount != 0 || mSaveWorkedCount != 0)
                {
                    // Each wait loop also gives up on cancel or completion, so in that case the
                    // next phase can start while work of the previous one is still queued.
                    if (taskCommand.IsCancel || taskCommand.IsComplate)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                // Groups are processed only after uploads and saves from the first two phases have
                // drained to zero.
                ProcessCheckedGroups();
                //等待线程池队列工作项和保存缓存队列执行完
                while (uploadQueue.WorkedCount != 0 || mSaveWorkedCount != 0)
                {
                    if (taskCommand.IsCancel || taskCommand.IsComplate)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                //并行处理其他任务
                Parallel.Invoke(
                    RunKeywordUploads,
                    RunCheckPipelinesForTypeFour,
                    RunCheckPipelinesForTypeSix,
                    ProcessSublinkUploads,
                    RunSecondaryTasks,
                    RunType12SpecialTasks,
                    RunType13SpecialTasks,
                    ProcessListBatches,
                    ProcessLinkChecks,
                    ProcessNodeChecks,
                    ProcessType17Tasks,
                    RunGuideTasks
                );
                //等待线程池队列工作项和保存缓存队列执行完
                while (uploadQueue.WorkedCount != 0 || mSaveWorkedCount != 0 || reportedIndex != totalCount)
                {
                    // Parallel.Invoke above returns only when all twelve branches have returned,
                    // yet they can leave queued uploads and saves behind. Besides both queue
                    // counters, this last wait requires reportedIndex to equal totalCount, so
                    // every counted item must be reported before the end marker is sent; with
                    // totalCount 500 and 498 reported, polling continues even with empty queues.
                    if (taskCommand.IsCancel || taskCommand.IsComplate)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                // After the final wait the pipeline pauses briefly, then the null enqueued below
                // makes RunSaveLoop leave its loop.
                Thread.Sleep(100);
                //结束保存队列
                EnqueueSaveItem(null);
            }
            catch (Exception e)
            {
                // An exception from any phase is logged here and clears uploadSucceeded.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                uploadSucceeded = false;
            }
        }

        /// <summary>
        /// 上传买点数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunType12SpecialTasks()
        {
            try
            {
                // Every branch of the pipeline checks the task flags on entry and returns without
                // work when the task is cancelled or completed.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType dataType = EUploadDataType.Windows;
                // Windows work runs only when checkResult has an entry for that data type; this
                // check also covers the checkResult.Result[Windows] indexer reads in the dispatch
                // methods called below.
                if (checkResult.Result.ContainsKey(dataType))
                {
                    // Deletes are dispatched first and their Parallel.ForEach returns before
                    // ContinueUploadCycle and the update dispatch start side by side.
                    DispatchType12Tag3Tasks();
                    Parallel.Invoke(
                        ContinueUploadCycle,
                        DispatchType12Tag2Tasks
                    );
                }
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 分配买点新增任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchType12Tag1Tasks()
        {
            try
            {
                // The loader is given this helper and the Windows data type, so its
                // LoadWindowsByIds callback, run per chunk below, works against this upload run.
                WindowsUnionLoader loader = new WindowsUnionLoader();
                loader.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                //取得数据类型
                loader._UploadDataType = EUploadDataType.Windows;
                //取得上传数据类型
                ETagType tagType = ETagType.Add;
                // Returns without work when there is no Add list or it is empty; the outer indexer
                // assumes checkResult.Result has a Windows entry.
                if (checkResult.Result[loader._UploadDataType] == null || !checkResult.Result[loader._UploadDataType].ContainsKey(tagType) || checkResult.Result[loader._UploadDataType][tagType].Count == 0)
                {
                    return;
                }
                List<UploadCheckItem> _Items = checkResult.Result[loader._UploadDataType][tagType];
                List<long> _AddItems = new List<long>();
                // Each Add item is sorted by its plan and group: a blocked or locked parent counts
                // it as done through ReportProgressChanged, a skipped parent counts it through
                // ReportProgress, and only items whose plan and group are in none of the three
                // sets are uploaded. Example: an item whose GroupUuid is in lockedUuids is counted
                // and never reaches the loader.
                foreach (var item in _Items)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) || blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(loader._UploadDataType);
                    }
                    else if (lockedUuids.ContainsKey(item.PlanUuid) || lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(loader._UploadDataType);
                    }
                    else if (skippedUuids.ContainsKey(item.PlanUuid) || skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(loader._UploadDataType);
                    }
                    //买点需要新增
                    else
                    {
                        _AddItems.Add(item.Uuid);
                    }
                }
                // Nothing is left to upload when every item was already counted in the loop above.
                if (_AddItems.Count == 0)
                {
                    return;
                }
                // The ids are split into chunks by EditorConfig.TaskCount and each chunk is loaded
                // in parallel; Parallel.ForEach returns only after every chunk callback has
                // returned.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(_AddItems, EditorConfig.TaskCount), loader.LoadWindowsByIds);
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 上传买点新增数据
        /// </summary>
        /// <param name="aState">参数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveType12Tag1Results(object aState)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                //取得数据类型
                EUploadDataType dataType = EUploadDataType.Windows;
                //取得上传数据类型
                ETagType tagType = ETagType.Add;
                // The state arrives as object; the as cast yields null for any other type, and the
                // result is passed to the upload service unchanged.
                List<MWindows> _WindowItems = aState as List<MWindows>;
                //批量上传
                UploadDataResult result = uploadService.UploadWindowsAdds(_WindowItems);
                // Accepted items are not written here: they travel as one UploadSaveItem to the
                // save thread, which writes them inside its transaction and counts their progress.
                // A batch is enqueued only when at least one item succeeded.
                if (result.SuccessItems != null && result.SuccessItems.Count > 0)
                {
                    //保存到惰性队列
                    UploadSaveItem saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = dataType;
                    saveItem.TagType = tagType;
                    saveItem.Items = result.SuccessItems;
                    EnqueueSaveItem(saveItem);
                }
                // Rejected items are counted and reported here, since they never reach the save
                // loop; a batch of 10 with 7 accepted and 3 rejected adds 3 here and 7 later in
                // RunSaveLoop.
                if (result.ErrorItems != null && result.ErrorItems.Count > 0)
                {
                    foreach (var item in result.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(dataType, item);
                    }
                }
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 分配买点删除任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchType12Tag3Tasks()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                //取得数据类型
                EUploadDataType dataType = EUploadDataType.Windows;
                //取得上传数据类型
                ETagType tagType = ETagType.Delete;
                // Deletes need a non-empty Delete list under Windows; the caller has already
                // confirmed that the Windows entry exists.
                if (checkResult.Result[dataType] == null || !checkResult.Result[dataType].ContainsKey(tagType) || checkResult.Result[dataType][tagType].Count == 0)
                {
                    return;
                }
                List<UploadCheckItem> _Items = checkResult.Result[dataType][tagType];
                List<long> _UpdateItems = new List<long>();
                // Unlike the add and update paths, this filter does not consult lockedUuids, so
                // items under a locked plan or group are still sent for deletion. Blocked parents
                // count through ReportProgressChanged, skipped ones through ReportProgress.
                foreach (var item in _Items)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) || blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(dataType);
                    }
                    else if (skippedUuids.ContainsKey(item.PlanUuid) || skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(dataType);
                    }
                    else
                    {
                        _UpdateItems.Add(item.Uuid);
                    }
                }
                if (_UpdateItems.Count == 0)
                {
                    return;
                }
                // Chunks sized by EditorConfig.TaskCount go to UploadWindows in parallel; this
                // call returns once all chunk callbacks have returned, which is why updates in
                // RunType12SpecialTasks start only afterwards.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(_UpdateItems, EditorConfig.TaskCount), UploadWindows);
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 上传买点删除数据
        /// </summary>
        /// <param name="aState">参数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveType12Tag3Results(object aState)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                //取得数据类型
                EUploadDataType dataType = EUploadDataType.Windows;
                //取得上传数据类型
                ETagType tagType = ETagType.Delete;
                // Deletions are sent through UploadWindowsStatus; the batch keeps the Windows type
                // and the Delete tag, so WriteType12Item routes it to WriteType12Delete.
                List<MWindows> _WindowItems = aState as List<MWindows>;
                //批量上传
                UploadDataResult result = uploadService.UploadWindowsStatus(_WindowItems);
                // Same split as the add path: accepted items are saved and counted by the save
                // thread, rejected ones are counted below.
                if (result.SuccessItems != null && result.SuccessItems.Count > 0)
                {
                    //保存到惰性队列
                    UploadSaveItem saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = dataType;
                    saveItem.TagType = tagType;
                    saveItem.Items = result.SuccessItems;
                    EnqueueSaveItem(saveItem);
                }
                if (result.ErrorItems != null && result.ErrorItems.Count > 0)
                {
                    foreach (var item in result.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(dataType, item);
                    }
                }
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 分配买点修改任务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchType12Tag2Tasks()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                //取得数据类型
                EUploadDataType dataType = EUploadDataType.Windows;
                //取得上传数据类型
                ETagType tagType = ETagType.Update;
                // Update work needs a non-empty Update list under Windows.
                if (checkResult.Result[dataType] == null || !checkResult.Result[dataType].ContainsKey(tagType) || checkResult.Result[dataType][tagType].Count == 0)
                {
                    return;
                }
                List<UploadCheckItem> _Items = checkResult.Result[dataType][tagType];
                List<long> _UpdateItems = new List<long>();
                // Uses the add path's three-way filter in the order blocked, locked, skipped, so
                // an item whose plan is both blocked and skipped is reported through
                // ReportProgressChanged only.
                foreach (var item in _Items)
                {
                    if (blockedUuids.ContainsKey(item.PlanUuid) || blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(dataType);
                    }
                    else if (lockedUuids.ContainsKey(item.PlanUuid) || lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgressChanged(dataType);
                    }
                    else if (skippedUuids.ContainsKey(item.PlanUuid) || skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(dataType);
                    }
                    //买点需要修改
                    else
                    {
                        _UpdateItems.Add(item.Uuid);
                    }
                }
                if (_UpdateItems.Count == 0)
                {
                    return;
                }
                // The remaining ids go in TaskCount-sized chunks to QueueWindowsUpload in
                // parallel.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(_UpdateItems, EditorConfig.TaskCount), QueueWindowsUpload);
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 上传买点修改数据
        /// </summary>
        /// <param name="aState">参数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveType12Tag2Results(object aState)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                //取得数据类型
                EUploadDataType dataType = EUploadDataType.Windows;
                //取得上传数据类型
                ETagType tagType = ETagType.Update;
                // Updates go through UploadWindowsUpdates; tagging the batch Update sends it to
                // WriteType12Update in the save loop.
                List<MWindows> _WindowItems = aState as List<MWindows>;
                //批量上传
                UploadDataResult result = uploadService.UploadWindowsUpdates(_WindowItems);
                if (result.SuccessItems != null && result.SuccessItems.Count > 0)
                {
                    //保存到惰性队列
                    UploadSaveItem saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = dataType;
                    saveItem.TagType = tagType;
                    saveItem.Items = result.SuccessItems;
                    EnqueueSaveItem(saveItem);
                }
                // Each rejected update advances currentIndex once and is reported together with
                // its error item.
                if (result.ErrorItems != null && result.ErrorItems.Count > 0)
                {
                    foreach (var item in result.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(dataType, item);
                    }
                }
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 保存上传买点结果
        /// </summary>
        /// <param name="aConn">连接</param>
        /// <param name="aWorkItem">工作项</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteType12Item(DbConnection aConn, UploadSaveItem aWorkItem)
        {
            try
            {
                // Runs on the save thread; after a cancel or completion the batch is skipped and
                // false returned, and RunSaveLoop stops at its next flag check.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                // Picks the writer from the tag set by the result method that built the batch; a
                // tag other than Add, Update or Delete writes nothing and returns false.
                switch (aWorkItem.TagType)
                {
                    case ETagType.Add:
                        return WriteType12Add(aConn, aWorkItem);
                    case ETagType.Update:
                        return WriteType12Update(aConn, aWorkItem);
                    case ETagType.Delete:
                        return WriteType12Delete(aConn, aWorkItem);
                    default:
                        return false;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and turned into false here, so they never reach the catch in
                // RunSaveLoop and do not roll back the transaction.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 保存上传买点新增结果
        /// </summary>
        /// <param name="aConn">连接</param>
        /// <param name="aWorkItem">工作项</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteType12Add(DbConnection aConn, UploadSaveItem aWorkItem)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                // The Windows add command is built once with zero arguments on the save connection
                // and cached in addCommands; later batches reuse the same command and only reset
                // its parameters for each row.
                EUploadDataType dataType = EUploadDataType.Windows;
                DbCommand commWindow = null;
                if (addCommands.ContainsKey(dataType))
                {
                    commWindow = addCommands[dataType];
                }
                else
                {
                    commWindow = DalFactory.EditorDB.Windows.GetUploadAddCommand(aConn, 0, 0, 0, 0);
                    addCommands[dataType] = commWindow;
                }
                // Each row first flags its group in mTreeModify as having modified Windows
                // children, then sets UUID, PlanID, GroupID and ID and executes; all four
                // parameters are set again for every row.
                foreach (var item in aWorkItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Windows, item.GroupUUID);
                    DalFactory.EditorDB.Windows.SetParameter(commWindow, "UUID", item.UUID);
                    DalFactory.EditorDB.Windows.SetParameter(commWindow, "PlanID", item.PlanID);
                    DalFactory.EditorDB.Windows.SetParameter(commWindow, "GroupID", item.GroupID);
                    DalFactory.EditorDB.Windows.SetParameter(commWindow, "ID", item.ID);
                    DalFactory.EditorDB.Windows.ExecuteNonQuery(commWindow);
                }
                return true;
            }
            catch (Exception e)
            {
                // A failing row stops the rest of this batch; rows already executed stay in the
                // open transaction.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 保存上传买点删除结果
        /// </summary>
        /// <param name="aConn">连接</param>
        /// <param name="aWorkItem">工作项</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteType12Delete(DbConnection aConn, UploadSaveItem aWorkItem)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType dataType = EUploadDataType.Windows;
                DbCommand commWindow = null;
                // The delete command is cached per data type in deleteCommands, created once on
                // the save connection and reused by later batches.
                if (deleteCommands.ContainsKey(dataType))
                {
                    commWindow = deleteCommands[dataType];
                }
                else
                {
                    commWindow = DalFactory.EditorDB.Windows.GetDeleteCommand(aConn, 0);
                    deleteCommands[dataType] = commWindow;
                }
                // Only the UUID parameter is set per row; the group of each deleted item is still
                // flagged in mTreeModify before its row executes.
                foreach (var item in aWorkItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Windows, item.GroupUUID);
                    DalFactory.EditorDB.Windows.SetParameter(commWindow, "UUID", item.UUID);
                    DalFactory.EditorDB.Windows.ExecuteNonQuery(commWindow);
                }
                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 保存上传买点修改结果
        /// </summary>
        /// <param name="aConn">连接</param>
        /// <param name="aWorkItem">工作项</param>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteType12Update(DbConnection aConn, UploadSaveItem aWorkItem)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return false;
                }
                EUploadDataType dataType = EUploadDataType.Windows;
                DbCommand commWindow = null;
                // The update command lives in updateCommands, apart from the add and delete
                // caches, so each tag keeps its own prepared command.
                if (updateCommands.ContainsKey(dataType))
                {
                    commWindow = updateCommands[dataType];
                }
                else
                {
                    commWindow = DalFactory.EditorDB.Windows.GetUploadUpdateCommand(aConn, 0);
                    updateCommands[dataType] = commWindow;
                }
                // Like deletes, updates set only the UUID parameter per row, after flagging the
                // item's group in mTreeModify.
                foreach (var item in aWorkItem.Items)
                {
                    mTreeModify.SetChildModify(EDataType.Windows, item.GroupUUID);
                    DalFactory.EditorDB.Windows.SetParameter(commWindow, "UUID", item.UUID);
                    DalFactory.EditorDB.Windows.ExecuteNonQuery(commWindow);
                }
                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 上传指引数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunType13SpecialTasks()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                EUploadDataType dataType = EUploadDataType.Guides;
                // Guide work runs only when checkResult has a Guides entry.
                if (checkResult.Result.ContainsKey(dataType))
                {
                    // ScheduleGuideDeleteChecks returns before FlushWindowsQueue and
                    // FlushGuidesQueue run side by side.
                    ScheduleGuideDeleteChecks();
                    Parallel.Invoke(
                        FlushWindowsQueue,
                        FlushGuidesQueue
                    );
                }
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
    }
}
