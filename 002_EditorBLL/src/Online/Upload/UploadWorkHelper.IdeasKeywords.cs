/*
 * Runs the idea and keyword upload passes of the upload worker and writes the uploaded idea
 * results back to the local database. For each data type and change kind, a dispatch method reads
 * the pending items from checkResult and drops those whose plan or group is in a filter set, while
 * still advancing currentIndex and progress for them. It then splits the remaining uuids into
 * chunks and processes the chunks in parallel. Result methods send a batch of rows to
 * uploadService, queue the successes through EnqueueSaveItem as an UploadSaveItem, and count and
 * report each error. ExecuteSaveItem later takes a queued item and a DbConnection and runs cached
 * commands row by row, flagging the parent group in mTreeModify. Every method checks taskCommand
 * for cancel or completion first and logs an exception rather than letting it escape.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

using Pro.Common;
using Pro.Common.Helper;

using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.EditorDB;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    ///     推广创意、关键词
    /// </summary>
    public partial class UploadWorkHelper
    {
        #region 推广创意：新增

        /// <summary>
        /// Collects the uuids of pending idea additions and hands them in chunks to an
        /// IdeaTaskLoader running in parallel. An item is skipped when its plan or its group is in
        /// blockedUuids, lockedUuids or skippedUuids. The checks run in that order and the first
        /// hit wins, so an item that matches several sets is still counted only once. Nothing is
        /// done when the task is cancelled or complete, or when ideas have no Add list or that list
        /// is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchIdeaAddChecks()
        {
            try
            {
                // The loader is created, and given this helper as Owner, before the cancel check.
                // Its LoadIdeaTasks method is the body each parallel chunk runs.
                IdeaTaskLoader loader = new IdeaTaskLoader();
                loader.Owner = this;

                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                loader._UploadDataType = EUploadDataType.Idea;
                ETagType _TagType = ETagType.Add;

                // The guards are: no entry for the data type, no Add key, or an empty list. The ||
                // operators short-circuit, so the Add list is indexed only after its key has been
                // found.
                if (this.checkResult.Result[loader._UploadDataType] == null ||
                    !this.checkResult.Result[loader._UploadDataType].ContainsKey(_TagType) ||
                    this.checkResult.Result[loader._UploadDataType][_TagType].Count == 0) return;

                // Each entry supplies its own Uuid plus the PlanUuid and GroupUuid that are tested
                // against the filter sets.
                var camlingTrees = this.checkResult.Result[loader._UploadDataType][_TagType];

                //待上传的：
                List<long> unUploadUuids = new List<long>();

                foreach (var item in camlingTrees)
                {
                    // A skipped item still advances currentIndex and reports progress, so the
                    // progress count covers every checked item, not only those sent. Example: of
                    // five items, two under a blocked plan raise currentIndex by two here, and the
                    // other three uuids go on to upload.
                    if (this.blockedUuids.ContainsKey(item.PlanUuid) ||
                        this.blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(loader._UploadDataType);
                        continue;
                    }
                    // Additions and updates also skip items under a locked plan or group; both
                    // delete paths leave this check out.
                    if (this.lockedUuids.ContainsKey(item.PlanUuid) ||
                        this.lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(loader._UploadDataType);
                        continue;
                    }
                    // Every earlier branch ends in continue, so reaching the else means none of
                    // the three sets matched the plan or the group.
                    if (this.skippedUuids.ContainsKey(item.PlanUuid) ||
                        this.skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(loader._UploadDataType);
                        continue;
                    }
                    else
                    {
                        // Only the item's Uuid is kept; the chunk workers receive plain id lists,
                        // not the check entries.
                        unUploadUuids.Add(item.Uuid);
                    }
                }

                // Returns before splitting when every item was filtered out; currentIndex has
                // already been advanced for all of them.
                if (unUploadUuids.Count == 0) return;

                // Splits the remaining uuids into lists according to EditorConfig.TaskCount; each
                // inner list becomes one unit of work for the parallel loop.
                List<List<long>> treess =
                   TaskSplitHelper<long>.SplitCollectionsByPer(unUploadUuids, EditorConfig.TaskCount);

                // Parallel.ForEach blocks until every chunk has returned, so the method ends only
                // after all chunks were loaded. The same loader instance serves all chunks at
                // once, so any state it holds is shared between them.
                Parallel.ForEach(treess, loader.LoadIdeaTasks);
            }
            catch (Exception e)
            {
                // Any failure, including an AggregateException from the parallel loop, is logged
                // and swallowed; the caller gets no signal.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        /// <summary>
        /// Sends one batch of ideas to uploadService.AddIdeas and splits the reply: successes are
        /// queued for the database write, and errors are counted and reported one by one. The batch
        /// arrives as object and is cast with as, so a value that is not a List&lt;MIdea&gt;
        /// reaches AddIdeas as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveIdeaAddResult(Object obj)
        {
            try
            {
                // A batch that finishes after cancellation or completion is dropped before the
                // service call, so its rows are neither queued nor counted.
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Idea;
                ETagType _TagType = ETagType.Add;

                List<MIdea> rows = obj as List<MIdea>;

                // SuccessItems and ErrorItems are each tested for null and empty, so a reply may
                // carry successes, errors, both or neither.
                UploadDataResult items = this.uploadService.AddIdeas(rows);

                //成功处理：
                if (items.SuccessItems != null &&
                    items.SuccessItems.Count > 0)
                {
                    // All successes of the batch travel together as one UploadSaveItem tagged Idea
                    // and Add; ExecuteSaveItem later picks its branch from that tag.
                    UploadSaveItem saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = _UploadDataType;
                    saveItem.TagType = _TagType;
                    saveItem.Items = items.SuccessItems;
                    this.EnqueueSaveItem(saveItem);
                }

                //异常处理：
                if (items.ErrorItems != null &&
                    items.ErrorItems.Count > 0)
                {
                    // Each failed row advances currentIndex by one and is reported with its error
                    // item; successful rows are not counted at this point.
                    foreach (UploadWorkErrorItem item in items.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, item);
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        #endregion

        #region 推广创意：删除

        /// <summary>
        /// Filters pending idea deletions in the same way as additions, but without the lockedUuids
        /// check, and runs ProcessIdeaUpload for each chunk. Example: an idea whose group is only
        /// in lockedUuids passes both checks here and its uuid is still sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchIdeaDeleteChecks()
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Idea;
                ETagType _TagType = ETagType.Delete;

                if (this.checkResult.Result[_UploadDataType] == null ||
                    !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType) ||
                    this.checkResult.Result[_UploadDataType][_TagType].Count == 0) return;

                var camlingTrees = this.checkResult.Result[_UploadDataType][_TagType];

                //待上传的：
                List<long> unUploadUuids = new List<long>();

                foreach (var item in camlingTrees)
                {
                    // Blocked is checked before skipped; either match on the plan or the group
                    // counts the item and moves on without adding it.
                    if (this.blockedUuids.ContainsKey(item.PlanUuid) ||
                        this.blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    if (this.skippedUuids.ContainsKey(item.PlanUuid) ||
                        this.skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    else
                    {
                        unUploadUuids.Add(item.Uuid);
                    }
                }

                if (unUploadUuids.Count == 0) return;

                List<List<long>> treess =
                   TaskSplitHelper<long>.SplitCollectionsByPer(unUploadUuids, EditorConfig.TaskCount);

                // ProcessIdeaUpload runs once per chunk, and the method returns only when all
                // chunks are done.
                Parallel.ForEach(treess, ProcessIdeaUpload);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        /// <summary>
        /// Deletion counterpart of SaveIdeaAddResult: the rows go to uploadService.DeleteIdeas,
        /// successes are queued as Idea and Delete, and errors are counted and reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveIdeaDeleteResult(Object obj)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Idea;
                ETagType _TagType = ETagType.Delete;

                List<MIdea> rows = obj as List<MIdea>;

                UploadDataResult items = this.uploadService.DeleteIdeas(rows);

                //成功处理：
                if (items.SuccessItems != null &&
                    items.SuccessItems.Count > 0)
                {
                    UploadSaveItem saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = _UploadDataType;
                    saveItem.TagType = _TagType;
                    saveItem.Items = items.SuccessItems;
                    // Tagged Delete, so ExecuteSaveItem routes this item to ApplyIdeaDeletes.
                    this.EnqueueSaveItem(saveItem);
                }

                //异常处理：
                if (items.ErrorItems != null &&
                    items.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem item in items.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, item);
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        #endregion

        #region 推广创意：修改

        /// <summary>
        /// Filters pending idea updates with all three sets, as the add path does, and runs
        /// QueueIdeaUpload for each remaining chunk.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchIdeaUpdateChecks()
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Idea;
                ETagType _TagType = ETagType.Update;

                if (this.checkResult.Result[_UploadDataType] == null ||
                    !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType) ||
                    this.checkResult.Result[_UploadDataType][_TagType].Count == 0) return;

                var camlingTrees = this.checkResult.Result[_UploadDataType][_TagType];

                //待上传的：
                List<long> unUploadUuids = new List<long>();

                foreach (var item in camlingTrees)
                {
                    if (this.blockedUuids.ContainsKey(item.PlanUuid) ||
                        this.blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    if (this.lockedUuids.ContainsKey(item.PlanUuid) ||
                        this.lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    if (this.skippedUuids.ContainsKey(item.PlanUuid) ||
                        this.skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    else
                    {
                        unUploadUuids.Add(item.Uuid);
                    }
                }

                if (unUploadUuids.Count == 0) return;

                List<List<long>> treess =
                   TaskSplitHelper<long>.SplitCollectionsByPer(unUploadUuids, EditorConfig.TaskCount);

                // Blocks until QueueIdeaUpload has returned for every chunk; an exception from any
                // chunk arrives here as one AggregateException.
                Parallel.ForEach(treess, QueueIdeaUpload);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        /// <summary>
        /// Update counterpart: the rows go to uploadService.UpdateIdeas, and successes queued as
        /// Idea and Update are later written by ApplyIdeaUpdates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveIdeaUpdateResult(Object obj)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Idea;
                ETagType _TagType = ETagType.Update;

                List<MIdea> rows = obj as List<MIdea>;

                UploadDataResult items = this.uploadService.UpdateIdeas(rows);

                //成功处理：
                if (items.SuccessItems != null &&
                    items.SuccessItems.Count > 0)
                {
                    UploadSaveItem saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = _UploadDataType;
                    saveItem.TagType = _TagType;
                    saveItem.Items = items.SuccessItems;
                    this.EnqueueSaveItem(saveItem);
                }

                //异常处理：
                if (items.ErrorItems != null &&
                    items.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem item in items.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, item);
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        #endregion

        #region 推广创意：入库

        /// <summary>
        /// Writes one queued save item to the local database over conn and returns whether it went
        /// through. The branch is chosen from TagType, and an unknown tag returns false without
        /// touching the database. Cancellation, completion or any exception also yield false; an
        /// exception is logged first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ExecuteSaveItem(DbConnection conn, UploadSaveItem saveItem)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return false;

                switch (saveItem.TagType)
                {
                    case ETagType.Add:
                        {
                            return this.ApplyIdeaAdds(conn, saveItem);
                        }
                    case ETagType.Update:
                        {
                            return this.ApplyIdeaUpdates(conn, saveItem);
                        }
                    case ETagType.Delete:
                        {
                            return this.ApplyIdeaDeletes(conn, saveItem);
                        }
                    default: return false;
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                return false;
            }
        }

        /// <summary>
        /// Writes each successful addition with the cached add command. For each row, the parent
        /// group is flagged in mTreeModify, then UUID, PlanID, GroupID and ID from the success item
        /// are set on the command, which is executed once. Returns true after the last row. An
        /// exception stops the loop at that row, is logged and yields false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ApplyIdeaAdds(DbConnection conn, UploadSaveItem saveItem)
        {
            try
            {
                // Cancellation is checked once for the whole item, not per row; once the loop has
                // started, every row is attempted.
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return false;

                EUploadDataType _UploadDataType = EUploadDataType.Idea;

                DbCommand cmd = null;

                // The command is built once per data type, cached in addCommands and reused for
                // every later batch. It stays bound to the connection passed on the first call, so
                // a later call with another connection still gets the cached command.
                if (this.addCommands.ContainsKey(_UploadDataType))
                {
                    cmd = this.addCommands[_UploadDataType];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Idea.GetUploadAddCommand(conn,
                        0, 0, 0, 0);

                    this.addCommands[_UploadDataType] = cmd;
                }

                // Enqueued items always carry at least one success, so the loop writes at least
                // one row.
                foreach (UploadWorkSuccessItem item in saveItem.Items)
                {
                    // The group is flagged before its row is written, so it stays marked even if
                    // the statement then throws.
                    this.mTreeModify.SetChildModify(
                        EDataType.Idea, item.GroupUUID);

                    // Parameter names are looked up in StringTable. The uuid parameter uses the
                    // same entry in the add, update and delete commands.
                    DalFactory.EditorDB.Idea.SetParameter(cmd, StringTable.StringTable.GetString(12488), item.UUID);
                    DalFactory.EditorDB.Idea.SetParameter(cmd, StringTable.StringTable.GetString(21660), item.PlanID);
                    DalFactory.EditorDB.Idea.SetParameter(cmd, StringTable.StringTable.GetString(21676), item.GroupID);

                    // ID, PlanID and GroupID come from the success item returned by the upload
                    // service, and they are stored with the local UUID.
                    DalFactory.EditorDB.Idea.SetParameter(cmd, StringTable.StringTable.GetString(21694), item.ID);

                    // One ExecuteNonQuery per row; the same command object is reused, with its
                    // parameters overwritten for each row.
                    DalFactory.EditorDB.Idea.ExecuteNonQuery(cmd);
                }

                return true;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                return false;
            }
        }
        /// <summary>
        /// Runs the delete command once per successful row, binding only the UUID, after flagging
        /// the parent group in mTreeModify. The command is built with conn on first use and kept in
        /// deleteCommands for reuse, as the add command is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ApplyIdeaDeletes(DbConnection conn, UploadSaveItem saveItem)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return false;

                EUploadDataType _UploadDataType = EUploadDataType.Idea;

                DbCommand cmd = null;

                if (this.deleteCommands.ContainsKey(_UploadDataType))
                {
                    cmd = this.deleteCommands[_UploadDataType];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Idea.GetDeleteCommand(conn, 0);

                    this.deleteCommands[_UploadDataType] = cmd;
                }

                foreach (UploadWorkSuccessItem item in saveItem.Items)
                {
                    this.mTreeModify.SetChildModify(
                        EDataType.Idea, item.GroupUUID);

                    DalFactory.EditorDB.Idea.SetParameter(cmd, StringTable.StringTable.GetString(12488), item.UUID);

                    DalFactory.EditorDB.Idea.ExecuteNonQuery(cmd);
                }

                return true;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                return false;
            }
        }
        /// <summary>
        /// Same shape as ApplyIdeaDeletes, using the command from GetUploadUpdateCommand, which is
        /// cached in updateCommands. For each row, the group is flagged and only the UUID is bound
        /// before one execute; no other field of the success item reaches the update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean ApplyIdeaUpdates(DbConnection conn, UploadSaveItem saveItem)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return false;

                EUploadDataType _UploadDataType = EUploadDataType.Idea;

                DbCommand cmd = null;

                if (this.updateCommands.ContainsKey(_UploadDataType))
                {
                    cmd = this.updateCommands[_UploadDataType];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Idea.GetUploadUpdateCommand(conn, 0);

                    this.updateCommands[_UploadDataType] = cmd;
                }

                foreach (UploadWorkSuccessItem item in saveItem.Items)
                {
                    this.mTreeModify.SetChildModify(
                        EDataType.Idea, item.GroupUUID);

                    DalFactory.EditorDB.Idea.SetParameter(cmd, StringTable.StringTable.GetString(12488), item.UUID);

                    DalFactory.EditorDB.Idea.ExecuteNonQuery(cmd);
                }

                return true;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                return false;
            }
        }

        #endregion

        #region 关键词：上传

        /// <summary>
        /// Entry point for the keyword pass. Parallel.Invoke returns only after both StartIdeaQueue
        /// and StartKeywordQueue have returned, so this method ends when both queues have finished.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunKeywordUploads()
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Keyword;

                // Without a keyword entry in checkResult, nothing runs here, not even the idea
                // queue.
                if (this.checkResult.Result.ContainsKey(_UploadDataType))
                {
                    // Keyword deletions are dispatched and finish first, before StartIdeaQueue and
                    // StartKeywordQueue are handed to System.Threading.Tasks.Parallel.Invoke.
                    DispatchKeywordDeleteChecks();
                    System.Threading.Tasks.Parallel.Invoke(StartIdeaQueue, StartKeywordQueue);
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        #endregion

        #region 关键词：新增

        /// <summary>
        /// Keyword counterpart of DispatchIdeaAddChecks. Pending additions pass the blocked, locked
        /// and skipped checks on plan and group, and the remaining uuids run in chunks through
        /// LoadKeywords on a KeywordLoadContext.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DispatchKeywordAddChecks()
        {
            try
            {
                // As with ideas, the loader is created and given this helper as Owner before the
                // cancel check.
                KeywordLoadContext loader = new KeywordLoadContext();
                loader.Owner = this;

                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                loader._UploadDataType = EUploadDataType.Keyword;
                ETagType _TagType = ETagType.Add;

                if (this.checkResult.Result[loader._UploadDataType] == null ||
                    !this.checkResult.Result[loader._UploadDataType].ContainsKey(_TagType) ||
                    this.checkResult.Result[loader._UploadDataType][_TagType].Count == 0) return;

                var camlingTrees = this.checkResult.Result[loader._UploadDataType][_TagType];

                //待上传的：
                List<long> unUploadUuids = new List<long>();

                foreach (var item in camlingTrees)
                {
                    if (this.blockedUuids.ContainsKey(item.PlanUuid) ||
                        this.blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(loader._UploadDataType);
                        continue;
                    }
                    // Locked plans and groups block keyword additions, as they do idea additions
                    // and updates.
                    if (this.lockedUuids.ContainsKey(item.PlanUuid) ||
                        this.lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(loader._UploadDataType);
                        continue;
                    }
                    if (this.skippedUuids.ContainsKey(item.PlanUuid) ||
                        this.skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(loader._UploadDataType);
                        continue;
                    }
                    else
                    {
                        unUploadUuids.Add(item.Uuid);
                    }
                }

                if (unUploadUuids.Count == 0) return;

                List<List<long>> treess =
                   TaskSplitHelper<long>.SplitCollectionsByPer(unUploadUuids, EditorConfig.TaskCount);

                // One loader instance serves every chunk concurrently, and the call returns only
                // after all chunks are done.
                Parallel.ForEach(treess, loader.LoadKeywords);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// Sends one keyword batch to uploadService.AddKeywords. Successes are queued as a single
        /// Keyword and Add save item, and each error advances currentIndex and is reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TreesItem_UploadKeyword_NewSaveAsync(object obj)
        {
            try
            {
                // A batch arriving after cancellation or completion is dropped before the service
                // call.
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Keyword;
                ETagType _TagType = ETagType.Add;

                List<MKeyword> rows = obj as List<MKeyword>;

                UploadDataResult items = this.uploadService.AddKeywords(rows);

                //成功处理：
                if (items.SuccessItems != null &&
                    items.SuccessItems.Count > 0)
                {
                    UploadSaveItem saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = _UploadDataType;
                    saveItem.TagType = _TagType;
                    saveItem.Items = items.SuccessItems;
                    this.EnqueueSaveItem(saveItem);
                }

                //异常处理：
                if (items.ErrorItems != null &&
                    items.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem item in items.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, item);
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        #endregion

        #region 关键词：删除

        /// <summary>
        /// Filters pending keyword deletions by blocked and skipped plans and groups only, as the
        /// idea delete path does, and runs ProcessKeywordUpload for each chunk. RunKeywordUploads
        /// calls it and waits for it before it starts the two queues.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DispatchKeywordDeleteChecks()
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Keyword;
                ETagType _TagType = ETagType.Delete;

                if (this.checkResult.Result[_UploadDataType] == null ||
                    !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType) ||
                    this.checkResult.Result[_UploadDataType][_TagType].Count == 0) return;

                var camlingTrees = this.checkResult.Result[_UploadDataType][_TagType];

                //待上传的：
                List<long> unUploadUuids = new List<long>();

                foreach (var item in camlingTrees)
                {
                    if (this.blockedUuids.ContainsKey(item.PlanUuid) ||
                        this.blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    if (this.skippedUuids.ContainsKey(item.PlanUuid) ||
                        this.skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    else
                    {
                        unUploadUuids.Add(item.Uuid);
                    }
                }

                if (unUploadUuids.Count == 0) return;

                List<List<long>> treess =
                   TaskSplitHelper<long>.SplitCollectionsByPer(unUploadUuids, EditorConfig.TaskCount);

                // Blocks until ProcessKeywordUpload has returned for every chunk, which is what
                // lets the queues start only after the deletions have finished.
                Parallel.ForEach(treess, ProcessKeywordUpload);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// Deletion counterpart of the keyword add result: the rows go to
        /// uploadService.DeleteKeywords, successes are queued as Keyword and Delete, and errors are
        /// counted and reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TreesItem_UploadKeyword_DeleteAsync(object obj)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Keyword;
                ETagType _TagType = ETagType.Delete;

                List<MKeyword> rows = obj as List<MKeyword>;

                UploadDataResult items = this.uploadService.DeleteKeywords(rows);

                //成功处理：
                if (items.SuccessItems != null &&
                    items.SuccessItems.Count > 0)
                {
                    UploadSaveItem saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = _UploadDataType;
                    saveItem.TagType = _TagType;
                    saveItem.Items = items.SuccessItems;
                    this.EnqueueSaveItem(saveItem);
                }

                //异常处理：
                if (items.ErrorItems != null &&
                    items.ErrorItems.Count > 0)
                {
                    foreach (UploadWorkErrorItem item in items.ErrorItems)
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportErrorProgress(_UploadDataType, item);
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        #endregion

        #region 关键词：修改

        /// <summary>
        /// Keyword updates use all three filters, as keyword additions do, and each remaining chunk
        /// is passed to QueueKeywordUpload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DispatchKeywordUpdateChecks()
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate) return;

                EUploadDataType _UploadDataType = EUploadDataType.Keyword;
                ETagType _TagType = ETagType.Update;

                if (this.checkResult.Result[_UploadDataType] == null ||
                    !this.checkResult.Result[_UploadDataType].ContainsKey(_TagType) ||
                    this.checkResult.Result[_UploadDataType][_TagType].Count == 0) return;

                var camlingTrees = this.checkResult.Result[_UploadDataType][_TagType];

                //待上传的：
                List<long> unUploadUuids = new List<long>();

                foreach (var item in camlingTrees)
                {
                    if (this.blockedUuids.ContainsKey(item.PlanUuid) ||
                        this.blockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    if (this.lockedUuids.ContainsKey(item.PlanUuid) ||
                        this.lockedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    if (this.skippedUuids.ContainsKey(item.PlanUuid) ||
                        this.skippedUuids.ContainsKey(item.GroupUuid))
                    {
                        MyTools.CountIncrement(ref currentIndex);
                        ReportProgress(_UploadDataType);
                        continue;
                    }
                    else
                    {
                        unUploadUuids.Add(item.Uuid);
                    }
                }

                if (unUploadUuids.Count == 0) return;

                List<List<long>> treess =
                   TaskSplitHelper<long>.SplitCollectionsByPer(unUploadUuids, EditorConfig.TaskCount);

                // Returns after QueueKeywordUpload has run for every chunk. Exceptions from the
                // chunks surface as one AggregateException, which is caught and logged below.
                Parallel.ForEach(treess, QueueKeywordUpload);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        #endregion
    }
}
