/*
 * Runs the pre-upload check for a selection of ids of one data kind and gathers the findings in
 * one UploadCheckResult. The constructor stores the task command, selection, string cache and
 * all-account flag. Check then sizes the progress total, checks the account when the selection has
 * one, and dispatches on the data type to one of two handler sets chosen by that flag. For
 * windows, guides and lists, parent plan and group ids are first loaded in parallel chunks and
 * checked, and only then are the item ids themselves sent in parallel chunks. Every method except
 * the constructor catches and logs its own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.Domain.Common.Upload;
using EditorBLL = Editor.BLL.EditorDB;
namespace Editor.BLL.Online.Upload
{
    public partial class UploadCheckData
    {
        /// <summary>
        /// The selection being checked; its UuidList, DataType, HasAccount and UploadSubset drive
        /// everything Check does.
        /// </summary>
        private UploadSelectResult selectResult;
        /// <summary>
        /// Supplies the Key used for the account check and the database reads, and receives the
        /// final progress report.
        /// </summary>
        private TaskCommand taskCommand;
        /// <summary>
        /// Created once in the constructor and never reset by Check, so calling Check again on the
        /// same instance returns the same object.
        /// </summary>
        private UploadCheckResult checkResult;
        /// <summary>
        /// Chooses which of Check's two dispatch tables runs.
        /// </summary>
        private bool downloadAllAccount;
        /// <summary>
        /// Progress counters passed to taskCommand.ReportValue at the end of Check; each Check call
        /// zeroes processedCount and recomputes totalCount.
        /// </summary>
        private int processedCount;
        private int totalCount;
        /// <summary>
        /// Every error DataType, Name and Desc string in the validators below goes through
        /// GetReference on this object before being stored.
        /// </summary>
        private StringReference stringReference;
        /// <summary>
        /// Concurrent map from a long id to a string, created empty for each instance.
        /// </summary>
        private ConcurrentDictionary<long, string> idNameMap;

        /// <summary>
        /// Only stores its arguments and creates the empty result and map; no database work happens
        /// until Check is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UploadCheckData(TaskCommand aComm, StringReference aSameString, UploadSelectResult aSelectResult, bool aIsDownloadAllAccount)
        {
            checkResult = new UploadCheckResult();
            taskCommand = aComm;
            selectResult = aSelectResult;
            stringReference = aSameString;
            downloadAllAccount = aIsDownloadAllAccount;
            idNameMap = new ConcurrentDictionary<long, string>();
        }

        /// <summary>
        /// Returns the shared result, or null when an exception escapes to this method's catch;
        /// handlers that log their own exceptions still let Check return the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UploadCheckResult Check()
        {
            try
            {
                // Zeroed so a repeated Check starts its progress count again.
                processedCount = 0;
                // The progress total is one unit per selected id, plus one for the account check,
                // plus fixed extra steps for the plan and group paths. For example, 100 ids with an
                // account on the plan path gives 100 + 1 + 12 = 113.
                totalCount = selectResult.UuidList.Count;
                if (selectResult.HasAccount)
                {
                    totalCount++;
                }

                // Only Plan and Group change the total; every other listed type leaves it at the
                // id count, plus one when there is an account.
                switch (selectResult.DataType)
                {
                    case EDataType.Plan:
                        // The plan path adds twelve extra progress units on top of its ids.
                        totalCount += 12;
                        break;
                    case EDataType.Group:
                        // The group path adds eleven extra progress units on top of its ids.
                        totalCount += 11;
                        break;
                    case EDataType.Idea:
                        break;
                    case EDataType.Keyword:
                        break;
                    case EDataType.Phone:
                        break;
                    case EDataType.ShortGuides:
                        break;
                    case EDataType.Windows:
                        break;
                    case EDataType.Guides:
                        break;
                    case EDataType.Links:
                        break;
                    case EDataType.Lists:
                        break;
                    case EDataType.PCShortSublinks:
                        break;
                    case EDataType.Sublink:
                        break;
                    case EDataType.MobileShortSublinks:
                        break;
                }

                // The account check runs and finishes before any per-type handler starts.
                if (selectResult.HasAccount)
                {
                    CheckAccount(taskCommand.Key);
                }

                // With the flag set, item types all go through CheckByType with their own
                // EDataType, plan and group use the dedicated runners, and an unlisted type does
                // nothing.
                if (downloadAllAccount)
                {
                    switch (selectResult.DataType)
                    {
                        case EDataType.Plan:
                            // The plan and group paths also pass UploadSubset, which limits which child
                            // kinds are checked. The other types pass only their ids.
                            RunGroupChecks(selectResult.UuidList, selectResult.UploadSubset);
                            break;
                        case EDataType.Group:
                            RunPlanChecks(selectResult.UuidList, selectResult.UploadSubset);
                            break;
                        case EDataType.Idea:
                            CheckByType(selectResult.UuidList, EDataType.Idea);
                            break;
                        case EDataType.Keyword:
                            CheckByType(selectResult.UuidList, EDataType.Keyword);
                            break;
                        case EDataType.Phone:
                            CheckByType(selectResult.UuidList, EDataType.Phone);
                            break;
                        case EDataType.ShortGuides:
                            CheckByType(selectResult.UuidList, EDataType.ShortGuides);
                            break;
                        case EDataType.Windows:
                            CheckByType(selectResult.UuidList, EDataType.Windows);
                            break;
                        case EDataType.Guides:
                            CheckByType(selectResult.UuidList, EDataType.Guides);
                            break;
                        case EDataType.Lists:
                            CheckByType(selectResult.UuidList, EDataType.Lists);
                            break;
                        case EDataType.Links:
                            CheckByType(selectResult.UuidList, EDataType.Links);
                            break;
                        case EDataType.PCShortSublinks:
                            CheckByType(selectResult.UuidList, EDataType.PCShortSublinks);
                            break;
                        case EDataType.Sublink:
                            CheckByType(selectResult.UuidList, EDataType.Sublink);
                            break;
                        case EDataType.MobileShortSublinks:
                            CheckByType(selectResult.UuidList, EDataType.MobileShortSublinks);
                            break;
                        default: break;
                    }
                }
                else
                {
                    // Without the flag each type has its own handler; windows, guides and lists
                    // use the parent-first handlers defined in this file.
                    switch (selectResult.DataType)
                    {
                        case EDataType.Plan:
                            CheckPlans(selectResult.UuidList, selectResult.UploadSubset);
                            break;
                        case EDataType.Group:
                            CheckAll(selectResult.UuidList, selectResult.UploadSubset);
                            break;
                        case EDataType.Idea:
                            ValidateGroupBatches(selectResult.UuidList);
                            break;
                        case EDataType.Keyword:
                            ScanKeywordBatches(selectResult.UuidList);
                            break;
                        case EDataType.Phone:
                            CheckSublinkParentBatches(selectResult.UuidList);
                            break;
                        case EDataType.ShortGuides:
                            CheckGuideParentBatches(selectResult.UuidList);
                            break;
                        case EDataType.Windows:
                            ProcessDataType10(selectResult.UuidList);
                            break;
                        case EDataType.Guides:
                            ProcessDataType11(selectResult.UuidList);
                            break;
                        case EDataType.Lists:
                            ProcessDataType13(selectResult.UuidList);
                            break;
                        case EDataType.Links:
                            ProcessLinkIdsWithParents(selectResult.UuidList);
                            break;
                        case EDataType.PCShortSublinks:
                            ProcessShortSublinkIdsWithParents(selectResult.UuidList);
                            break;
                        case EDataType.Sublink:
                            RunSublinkChecks(selectResult.UuidList);
                            break;
                        case EDataType.MobileShortSublinks:
                            CheckIdsInBatches(selectResult.UuidList);
                            break;
                        default:
                            break;
                    }
                }

                // Reached only when nothing threw out of the switch; on an exception the catch
                // returns null without this final report.
                taskCommand.ReportValue(processedCount, totalCount, null);

                return checkResult;
            }
            catch (Exception ex)
            {
                // The exception is logged and turned into a null result, so callers must treat
                // null as a failed check.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Windows path: parent plans and groups are checked first, because ProcessParentIds
        /// returns only after its parallel load and follow-up batches finish; then the window ids
        /// are split by EditorConfig.TaskCount and each sublist goes to _SendData_URL in parallel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessDataType10(List<long> c)
        {
            try
            {
                // ProcessParentIds logs its own exceptions, so a failure there still lets the
                // window ids be sent below.
                ProcessParentIds(c);
                // Parallel.ForEach blocks until every sublist is done; if a worker throws, the
                // resulting AggregateException is logged by the catch here.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount), new Action<List<long>>(_SendData_URL));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Collects the parent campaign and group ids of the given window ids and checks them as
        /// plans and groups.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessParentIds(List<long> c)
        {
            try
            {
                // LoadWindowData runs on several threads at once through Parallel.ForEach, so the
                // maps handed to the collector are concurrent ones.
                ParentCollector collector = new ParentCollector();
                collector.WindowsUploadCheck = this;
                collector._DicParentGroup = new ConcurrentDictionary<long, long>();
                collector._DicParentPlan = new ConcurrentDictionary<long, long>();

                List<List<long>> array = TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount);

                // Only these three id columns are requested for each row.
                collector._SqlColumn = new SqlColumn[]{
                    new SqlColumn() { ColumnName  = "WindowId" },
                    new SqlColumn() { ColumnName  = "CampaignId" },
                    new SqlColumn() { ColumnName  = "GroupId" }
                };

                // ForEach returns only when all sublists are loaded, so both maps are complete
                // before the checks below read them.
                Parallel.ForEach(array, new Action<List<long>>(collector.LoadWindowData));

                // Parent ids are map keys and so distinct: five windows spread over two campaigns
                // give two plan ids, each checked once. Plans are processed before groups.
                if (collector._DicParentPlan != null && collector._DicParentPlan.Count > 0)
                {
                    ProcessPlanBatches(collector._DicParentPlan.Keys.ToList(), EDataType.Plan);
                }

                // An empty group map skips the group batch entirely.
                if (collector._DicParentGroup != null && collector._DicParentGroup.Count > 0)
                {
                    ProcessGroupBatches(collector._DicParentGroup.Keys.ToList(), EDataType.Group);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Splits the ids by EditorConfig.TaskCount and hands each sublist to _SendData_URL2 in
        /// parallel, without the parent pass that ProcessDataType10 runs first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessChunks(List<long> c)
        {
            try
            {
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount), new Action<List<long>>(_SendData_URL2));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Same parallel split as ProcessChunks, with each sublist going to _SendData_URL3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessChunksWithHandler(List<long> c)
        {
            try
            {
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount), new Action<List<long>>(_SendData_URL3));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Streams window rows that match sqlWheres for the task key and lets
        /// WindowsQuery.CheckWindowRows handle each read. The query object carries this instance as
        /// owner, the advanced-creative permission result computed once up front, and the Windows
        /// upload type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckWindowsData(List<SqlWhere> sqlWheres)
        {
            try
            {
                WindowsQuery query = new WindowsQuery();
                query.WindowsChecksOwner = this;
                query._HasPermission = Permission_AdvancedCreative();
                query._DataType = EUploadDataType.Windows;
                // The same seven-column array is stored on the query and passed to GetDataReader,
                // so the callback works with the column set that was read.
                query._SqlColumn = new SqlColumn[]{
                    new SqlColumn() { ColumnName  = "CampaignId" },
                    new SqlColumn() { ColumnName  = "WindowId" },
                    new SqlColumn() { ColumnName  = "WindowLayoutId" },
                    new SqlColumn() { ColumnName  = "GroupId" },
                    new SqlColumn() { ColumnName  = "KeywordId" },
                    new SqlColumn() { ColumnName  = "IdeaId" },
                    new SqlColumn() { ColumnName  = "AdDimensionId" }
                };

                EditorBLL.BWindows.GetDataReader(taskCommand.Key, sqlWheres, null, null, new IDbDataReaderCallBack(query.CheckWindowRows), query._SqlColumn);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Returns true when the row passes and false when it has an error, filling error with the
        /// first problem found in the order conflict status, repeat status, local status. With
        /// IgnoreValidate set to 1 it returns true and error stays null; otherwise error is always
        /// created and carries DataType and Name even when the row passes, with Code and Desc left
        /// unset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateWindowsRow(EUploadDataType dataType, MWindows mWindows, out UploadCheckErrorItem error)
        {
            // Assigned first so the out parameter has a value on every return path, including the
            // ignore-validate shortcut.
            error = null;
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }
                bool flag = false;
                error = new UploadCheckErrorItem();
                error.DataType = stringReference.GetReference(dataType.GetAttachBinderData());
                error.Name = stringReference.GetReference(EUploadDataType.Windows.GetAttachBinderData());
                // Conflict status wins: a row with both a non-default conflict status and a repeat
                // status of 5 reports the conflict code, because flag is already true when the
                // repeat check runs.
                if (!flag && mWindows.ConflictsStatus != EConflictsStatus.Default)
                {
                    error.Code = (long)mWindows.ConflictsStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult((long)mWindows.ConflictsStatus).Message);
                    flag = true;
                }
                if (!flag && mWindows.RepeatStatus != 0)
                {
                    error.Code = mWindows.RepeatStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(mWindows.RepeatStatus).Message);
                    flag = true;
                }
                // LocalStatus holds a JSON list; only the first entry's ErrorCode is reported, and
                // a null or empty list leaves the row passing.
                if (!flag && !string.IsNullOrEmpty(mWindows.LocalStatus))
                {
                    List<LocalStatusModel> list3 = JsonHelper.Deserialize<List<LocalStatusModel>>(mWindows.LocalStatus);
                    if (list3 != null && list3.Count > 0)
                    {
                        error.Code = list3[0].ErrorCode;
                        error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(list3[0].ErrorCode).Message);
                        flag = true;
                    }
                }
                if (flag)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the row counts as failing, with error possibly left
                // partly filled.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Guides path, in the same order as the windows path: LoadParentIdsType11 checks parent
        /// plans and groups first, then the guide ids go in parallel sublists to
        /// _SendData_URLGuide.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessDataType11(List<long> c)
        {
            try
            {
                LoadParentIdsType11(c);
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount), new Action<List<long>>(_SendData_URLGuide));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Same parent collection as ProcessParentIds, but rows are loaded by
        /// GuidesDataLoader.LoadGuideData using the WindowId, CampaignId and GroupId columns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadParentIdsType11(List<long> c)
        {
            try
            {
                GuidesDataLoader loader = new GuidesDataLoader();
                loader.GuidesUploadCheck = this;
                loader._DicParentGroup = new ConcurrentDictionary<long, long>();
                loader._DicParentPlan = new ConcurrentDictionary<long, long>();

                List<List<long>> array = TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount);

                loader._SqlColumn = new SqlColumn[]{
                    new SqlColumn() { ColumnName  = "WindowId" },
                    new SqlColumn() { ColumnName  = "CampaignId" },
                    new SqlColumn() { ColumnName  = "GroupId" }
                };

                // Blocks until every sublist has been loaded, so the maps are final before the
                // parent checks below.
                Parallel.ForEach(array, new Action<List<long>>(loader.LoadGuideData));

                // Plans are checked before groups, and ids shared by many guides collapse into one
                // map key.
                if (loader._DicParentPlan != null && loader._DicParentPlan.Count > 0)
                {
                    ProcessPlanBatches(loader._DicParentPlan.Keys.ToList(), EDataType.Plan);
                }

                if (loader._DicParentGroup != null && loader._DicParentGroup.Count > 0)
                {
                    ProcessGroupBatches(loader._DicParentGroup.Keys.ToList(), EDataType.Group);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Sends the ids in parallel sublists to _SendData_URLGuide2, with no parent pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessChunksBatch(List<long> c)
        {
            try
            {
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount), new Action<List<long>>(_SendData_URLGuide2));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Sends the ids in parallel sublists to _SendData_URLGuide3, with no parent pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessChunksParallel(List<long> c)
        {
            try
            {
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount), new Action<List<long>>(_SendData_URLGuide3));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Mirrors CheckWindowsData for guides: streams matching rows for the task key into
        /// GuidesQuery.CheckGuideRows, with the Guides upload type, the permission result and the
        /// same seven columns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckGuidesData(List<SqlWhere> sqlWheres)
        {
            try
            {
                GuidesQuery query = new GuidesQuery();
                query.GuidesChecksOwner = this;
                query._HasPermission = Permission_AdvancedCreative();
                query._DataType = EUploadDataType.Guides;
                query._SqlColumn = new SqlColumn[]{
                    new SqlColumn() { ColumnName  = "CampaignId" },
                    new SqlColumn() { ColumnName  = "WindowId" },
                    new SqlColumn() { ColumnName  = "WindowLayoutId" },
                    new SqlColumn() { ColumnName  = "GroupId" },
                    new SqlColumn() { ColumnName  = "KeywordId" },
                    new SqlColumn() { ColumnName  = "IdeaId" },
                    new SqlColumn() { ColumnName  = "AdDimensionId" }
                };

                EditorBLL.BGuides.GetDataReader(taskCommand.Key, sqlWheres, null, null, new IDbDataReaderCallBack(query.CheckGuideRows), query._SqlColumn);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Same rules and priority as ValidateWindowsRow, applied to an MGuides row, with the error
        /// Name taken from the Guides upload type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateGuidesRow(EUploadDataType dataType, MGuides mGuides, out UploadCheckErrorItem error)
        {
            error = null;
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }
                bool flag = false;
                error = new UploadCheckErrorItem();
                error.DataType = stringReference.GetReference(dataType.GetAttachBinderData());
                error.Name = stringReference.GetReference(EUploadDataType.Guides.GetAttachBinderData());
                if (!flag && mGuides.ConflictsStatus != EConflictsStatus.Default)
                {
                    error.Code = (long)mGuides.ConflictsStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult((long)mGuides.ConflictsStatus).Message);
                    flag = true;
                }
                if (!flag && mGuides.RepeatStatus != 0)
                {
                    error.Code = mGuides.RepeatStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(mGuides.RepeatStatus).Message);
                    flag = true;
                }
                // Reached only when neither the conflict nor the repeat status has flagged the
                // row.
                if (!flag && !string.IsNullOrEmpty(mGuides.LocalStatus))
                {
                    List<LocalStatusModel> list3 = JsonHelper.Deserialize<List<LocalStatusModel>>(mGuides.LocalStatus);
                    if (list3 != null && list3.Count > 0)
                    {
                        error.Code = list3[0].ErrorCode;
                        error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(list3[0].ErrorCode).Message);
                        flag = true;
                    }
                }
                if (flag)
                {
                    return false;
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
        /// Lists path: LoadParentIdsType13 checks parent plans and groups through ListsDataLoader,
        /// then the list ids go in parallel sublists to _SendData_ShortSublink.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessDataType13(List<long> c)
        {
            try
            {
                LoadParentIdsType13(c);
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount), new Action<List<long>>(_SendData_ShortSublink));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Same shape as the windows and guides parent passes; only the loader type and its
        /// LoadListData callback differ.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadParentIdsType13(List<long> c)
        {
            try
            {
                ListsDataLoader loader = new ListsDataLoader();
                loader.ListsUploadCheck = this;
                loader._DicParentGroup = new ConcurrentDictionary<long, long>();
                loader._DicParentPlan = new ConcurrentDictionary<long, long>();

                List<List<long>> array = TaskSplitHelper<long>.SplitCollectionsByPer(c, EditorConfig.TaskCount);

                loader._SqlColumn = new SqlColumn[]{
                    new SqlColumn() { ColumnName  = "WindowId" },
                    new SqlColumn() { ColumnName  = "CampaignId" },
                    new SqlColumn() { ColumnName  = "GroupId" }
                };

                // Returns only after all sublists are loaded, so the parent maps are complete
                // before they are read.
                Parallel.ForEach(array, new Action<List<long>>(loader.LoadListData));

                // As in the other parent passes, plan ids are checked before group ids, and an
                // empty map skips its batch.
                if (loader._DicParentPlan != null && loader._DicParentPlan.Count > 0)
                {
                    ProcessPlanBatches(loader._DicParentPlan.Keys.ToList(), EDataType.Plan);
                }

                if (loader._DicParentGroup != null && loader._DicParentGroup.Count > 0)
                {
                    ProcessGroupBatches(loader._DicParentGroup.Keys.ToList(), EDataType.Group);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
