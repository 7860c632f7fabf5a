/*
 * Reads rows from the editor database by UUID for several content tables (windows, guides, lists,
 * links, PC and mobile short sublinks, short guides) and passes them on to per-table handlers
 * during an upload task. Most tables have two entry points: an Upload method that runs its handler
 * on the calling thread, and a Queue method that posts the rows to uploadQueue with AsynAddTask so
 * the handler runs later. Every query is scoped by taskCommand.Key, and the query methods do
 * nothing once taskCommand reports cancel or completion. The one-line Continue, Flush and Retry
 * methods forward to the next check or dispatch step, so callers can move between stages by name.
 * Exceptions are logged and swallowed, so a failed stage does not stop the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Common.Download;
using System.Windows;
using Editor.Domain.Common.Upload;
using Editor.Domain.Common.TaskQueue;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// Sends the current position and the given data type to taskCommand as a non-error
        /// progress value, then records the position in reportedIndex.
        /// </summary>
        private void ReportProgress(EUploadDataType c)
        {
            try
            {
                // currentIndex is read once, so ReportValue and reportedIndex get the same number.
                // For example, with currentIndex 30 and totalCount 120, ReportValue receives (30,
                // 120, item) and reportedIndex becomes 30.
                int progress = currentIndex;
                UploadWorkProgressItem valueData = new UploadWorkProgressItem();
                valueData.DataType = c;
                // Only success progress is reported here, so isError is fixed to false.
                valueData.isError = false;
                taskCommand.ReportValue(progress, totalCount, valueData);
                // Set only after ReportValue returns, so if reporting throws, reportedIndex keeps
                // its previous value.
                reportedIndex = progress;
            }
            catch (Exception ex)
            {
                // A failure to report progress is logged and not rethrown, so the upload goes on
                // without it.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forwards to the type-12 tag-1 dispatch; ContinueWindowsCycle below does the same for tag
        /// 2.
        /// </summary>
        private void ContinueUploadCycle()
        {
            DispatchType12Tag1Tasks();
        }

        private void ContinueWindowsCycle()
        {
            DispatchType12Tag2Tasks();
        }

        /// <summary>
        /// Loads the windows rows whose UUID is in keys and hands them to SaveType12Tag3Results on
        /// this thread. This is the synchronous counterpart of QueueWindowsUpload.
        /// </summary>
        private void UploadWindows(List<long> keys)
        {
            try
            {
                // The context carries a back-reference to this helper, so its reader callback can
                // reach helper members while rows are streamed.
                WindowsDeleteBatcher context = new WindowsDeleteBatcher();
                context.Helper = this;
                // Returns before any query once the task is cancelled or complete, so nothing is
                // read or saved.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                // Builds an AND-joined condition that restricts JW_Windows.UUID to the values in
                // keys.
                var where = DalFactory.EditorDB.Windows.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MWindows>();
                // The rows are streamed to the context's callback. Only what is left in the
                // context's _DataList after the call is handled below.
                BWindows.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.CollectWindowRows);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    // Called directly rather than queued, so the rows are processed before this
                    // method returns.
                    SaveType12Tag3Results(context._DataList);
                }
            }
            catch (Exception ex)
            {
                // Query and handler errors are logged and swallowed. The caller cannot tell
                // whether the rows were processed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Unlike the other Queue methods, reads windows rows with an inline reader callback and
        /// posts each row to uploadQueue as soon as it is read.
        /// </summary>
        private void QueueWindowsUpload(List<long> keys)
        {
            try
            {
                if (taskCommand.IsCancel||taskCommand.IsComplate)
	            {
                    return;
	            }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.Windows.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, keys);
                tmpWhere.Add(where);
                List<MWindows> _DataList = new List<MWindows>();
                BWindows.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, (c) =>
                {
                    // Each row is mapped and enqueued inside the loop, so work for early rows can
                    // start while later rows are still being read.
                    while (c.Read())
                    {
                        // Checked for every row, so a cancel stops reading partway through. Rows
                        // already posted stay in uploadQueue.
                        if (taskCommand.IsCancel || taskCommand.IsComplate)
                        {
                            return;
                        }

                        MWindows item = new MWindows();
                        BWindows.ReaderToModel(c, item);
                        // PName and GName are read by column name and copied only when not DBNull.
                        // A NULL column leaves the property as ReaderToModel or the constructor
                        // left it.
                        var ss = c["PName"];
                        if (ss != DBNull.Value)
                        {
                            item.PName = ss.ToString();
                        }
                        ss = c["GName"];
                        if (ss != DBNull.Value)
                        {
                            item.GName = ss.ToString();
                        }
                        // Each row goes into its own single-item list, so SaveType12Tag2Results
                        // runs once per window.
                        uploadQueue.AsynAddTask(SaveType12Tag2Results, new List<MWindows>() { item });
                    }

                });
                if (_DataList != null && _DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(SaveType12Tag2Results, _DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        private void FlushWindowsQueue()
        {
            ScheduleGuideAddChecks();
        }

        private void FlushGuidesQueue()
        {
            ScheduleGuideUpdateChecks();
        }

        /// <summary>
        /// Loads the guides rows whose UUID is in keys through the context's CollectGuideRows
        /// callback, then passes the rows left in the context to HandleGuideDeleteResult on this
        /// thread.
        /// </summary>
        private void UploadGuides(List<long> keys)
        {
            try
            {
                GuidesDeleteBatcher context = new GuidesDeleteBatcher();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.Guides.GetWhereContain(ESqlConnectionSign.And, JW_Guides.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MGuides>();
                BGuides.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.CollectGuideRows);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    HandleGuideDeleteResult(context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Uses a separate context type and callback from UploadGuides. The remaining rows are
        /// handed to HandleGuideUpdateResult through uploadQueue instead of being processed inline.
        /// </summary>
        private void QueueGuidesUpload(List<long> keys)
        {
            try
            {
                GuidesAsyncState context = new GuidesAsyncState();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.Guides.GetWhereContain(ESqlConnectionSign.And, JW_Guides.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MGuides>();
                BGuides.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.CollectGuideUpdates);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    // Queued, so HandleGuideUpdateResult runs after this method returns, and
                    // errors it raises are not caught here.
                    uploadQueue.AsynAddTask(HandleGuideUpdateResult, context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Moves on to the list add checks; RetryLists moves on to the list update checks.
        /// </summary>
        private void RetryGuides()
        {
            ScheduleListAddChecks();
        }

        private void RetryLists()
        {
            ScheduleListUpdateChecks();
        }

        /// <summary>
        /// Synchronous lists step: reads rows whose JW_Lists.UUID is in keys and passes those left
        /// in the context to HandleListDeleteResult.
        /// </summary>
        private void UploadLists(List<long> keys)
        {
            try
            {
                ListsDeleteBatcher context = new ListsDeleteBatcher();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.Lists.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MLists>();
                BLists.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.CollectListRows);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    HandleListDeleteResult(context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Queued lists step: the rows left in the context are posted to uploadQueue for
        /// ProcessListUpload.
        /// </summary>
        private void QueueListsUpload(List<long> keys)
        {
            try
            {
                ListsAsyncState context = new ListsAsyncState();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.Lists.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MLists>();
                BLists.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.CollectListUpdates);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(ProcessListUpload, context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Link add checks and link update checks are reached through RetryLinks and
        /// FlushListsQueue respectively.
        /// </summary>
        private void RetryLinks()
        {
            CheckLinkAdds();
        }

        private void FlushListsQueue()
        {
            CheckLinkUpdates();
        }

        /// <summary>
        /// Synchronous links step built on LinkBatchDeleteContext. Rows the callback leaves in
        /// _DataList go to ProcessLinkDelete before returning.
        /// </summary>
        private void UploadLinks(List<long> keys)
        {
            try
            {
                LinkBatchDeleteContext context = new LinkBatchDeleteContext();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.Links.GetWhereContain(ESqlConnectionSign.And, JW_Links.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MLinks>();
                BLinks.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.BufferAndDeleteLinks);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    ProcessLinkDelete(context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Queued links step built on LinkBatchUpdateContext. Remaining rows are posted to
        /// uploadQueue for ProcessLinkUpdate.
        /// </summary>
        private void QueueLinksUpload(List<long> keys)
        {
            try
            {
                LinkBatchUpdateContext context = new LinkBatchUpdateContext();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.Links.GetWhereContain(ESqlConnectionSign.And, JW_Links.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MLinks>();
                BLinks.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.BufferAndUpdateLinks);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(ProcessLinkUpdate, context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// FlushLinks runs the add tasks and RetryShortSublinks runs the update tasks that follow
        /// the links stage.
        /// </summary>
        private void FlushLinks()
        {
            ProcessAddTasks();
        }

        private void RetryShortSublinks()
        {
            ProcessUpdateTasks();
        }

        /// <summary>
        /// PC short sublinks, synchronous: rows matched by JW_PCShortSublinks.UUID and left in the
        /// context go to HandleDeleteResults on this thread.
        /// </summary>
        private void UploadPcShortSublinks(List<long> keys)
        {
            try
            {
                PcShortSublinkBatchDeleteContext context = new PcShortSublinkBatchDeleteContext();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.PCShortSublinks.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MPCShortSublinks>();
                BPCShortSublinks.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.BufferAndDeletePcShortSublinks);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    HandleDeleteResults(context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// PC short sublinks, queued: the remaining rows are handed to HandleUpdateResults2 through
        /// uploadQueue.
        /// </summary>
        private void QueuePcShortSublinksUpload(List<long> keys)
        {
            try
            {
                PcShortSublinkBatchUpdateContext context = new PcShortSublinkBatchUpdateContext();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.PCShortSublinks.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MPCShortSublinks>();
                BPCShortSublinks.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.BufferAndUpdatePcShortSublinks);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(HandleUpdateResults2, context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forward to the type-17 add and update task steps.
        /// </summary>
        private void FlushPcShortSublinks()
        {
            ProcessAddTasksType17();
        }

        private void RetryMobileShortSublinks()
        {
            ProcessUpdateTasksType17();
        }

        /// <summary>
        /// Mobile short sublinks, synchronous: rows left after BufferAndDeleteMobileShortSublinks
        /// go to HandleDeleteResultsType17.
        /// </summary>
        private void UploadMobileShortSublinks(List<long> keys)
        {
            try
            {
                MobileShortSublinkBatchDeleteContext context = new MobileShortSublinkBatchDeleteContext();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MMobileShortSublinks>();
                BMobileShortSublinks.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.BufferAndDeleteMobileShortSublinks);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    HandleDeleteResultsType17(context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Mobile short sublinks, queued: the remaining rows are posted to uploadQueue for
        /// RunSublinkUpload.
        /// </summary>
        private void QueueMobileShortSublinksUpload(List<long> keys)
        {
            try
            {
                MobileShortSublinkBatchUpdateContext context = new MobileShortSublinkBatchUpdateContext();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MMobileShortSublinks>();
                BMobileShortSublinks.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.BufferAndUpdateMobileShortSublinks);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(RunSublinkUpload, context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forward to the guide add and update check splitting steps.
        /// </summary>
        private void FlushMobileShortSublinks()
        {
            SplitGuideAddChecks();
        }

        private void RetryShortGuides()
        {
            SplitGuideUpdateChecks();
        }

        /// <summary>
        /// Short guides, synchronous: rows matched by JW_ShortGuides.UUID and left in the context
        /// are applied by ApplyGuideDeleteResult before returning.
        /// </summary>
        private void UploadShortGuides(List<long> keys)
        {
            try
            {
                FengWuDeleteReader context = new FengWuDeleteReader();
                context.Helper = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.ShortGuides.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MShortGuides>();
                BShortGuides.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.ReadFengWuDeleteRows);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    ApplyGuideDeleteResult(context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Short guides, queued. This context takes the helper through Owner rather than Helper,
        /// and the remaining rows go to ApplyGuideUpdateResult through uploadQueue.
        /// </summary>
        private void QueueShortGuidesUpload(List<long> keys)
        {
            try
            {
                FengWuUpdateReader context = new FengWuUpdateReader();
                context.Owner = this;
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                var tmpWhere = new List<SqlWhere>();
                var where = DalFactory.EditorDB.ShortGuides.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, keys);
                tmpWhere.Add(where);
                context._DataList = new List<MShortGuides>();
                BShortGuides.GetDataReaderUnion(taskCommand.Key, tmpWhere, null, null, context.ReadFengWuUpdateRows);
                if (context._DataList != null && context._DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(ApplyGuideUpdateResult, context._DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forward to the phone check dispatch, type one from FlushShortGuides and type two from
        /// ContinueShortGuidesCycle.
        /// </summary>
        private void FlushShortGuides()
        {
            DispatchPhoneCheckTypeOne();
        }

        private void ContinueShortGuidesCycle()
        {
            DispatchPhoneCheckTypeTwo();
        }
    }
}
