/*
 * Checks sublinks, ideas and keywords before upload, and runs the parent-first checks for the
 * groups and plans above them. The Load* methods give a row checker the columns to request and
 * pass its CheckRows method as the callback for the matching data reader. The Validate* methods
 * turn one record's conflict, repeat and local status into a single UploadCheckErrorItem. The Run*
 * methods first collect parent ids and check those parents, then split the child ids into chunks
 * governed by EditorConfig.TaskCount and check the chunks in parallel. Each method wraps its work
 * in a try/catch that logs through the service locator's logger and does not rethrow, so callers
 * never see a failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.Common.Helper;
#pragma warning disable 1591
namespace Editor.BLL.Online.Upload
{
    public partial class UploadCheckData
    {
        /// <summary>
        /// Reads the sublink rows for the current task that match sqlWhere, and checks them as they
        /// are delivered to a new SublinkRowChecker.
        /// </summary>
        private void LoadSublinks(List<SqlWhere> sqlWhere)
        {
            try
            {
                // The checker gets a back reference to this instance through Owner, and a data
                // type that labels any errors it reports.
                var checker = new SublinkRowChecker();
                checker.Owner = this;
                checker._DataType = EUploadDataType.Sublink;
                // Column names come from the string table, not literals. The shared ids are 19130,
                // 19108, 12488 and 19150 at the front and 19160, 19186 and 19214 at the end.
                // Sublinks add two type-specific ids in between, while ideas and keywords add one
                // each.
                checker._SqlColumn = new SqlColumn[] { new SqlColumn { ColumnName = StringTable.StringTable.GetString(19130) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19108) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(12488) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19150) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19258) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19270) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19160) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19186) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19214) }};
                // The same array object is passed here and kept on the checker, so the columns
                // requested always match what the checker was configured with.
                BSublink.GetDataReader(taskCommand.Key, sqlWhere, null, null, checker.CheckRows, checker._SqlColumn);
            }
            catch (Exception ex)
            {
                // A failure in the reader or in any CheckRows callback ends the whole read here;
                // rows already checked keep whatever results they produced.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Returns true when the sublink passes. Otherwise it returns false and sets error to the
        /// first problem found, with Desc taken from ErrorManager for that code.
        /// </summary>
        private bool ValidateSublink(EUploadDataType dataType, MSublink sublink, out UploadCheckErrorItem error)
        {
            // Assigned first so the out parameter is set even when the early return or the catch
            // is taken.
            error = null;
            try
            {
                // With IgnoreValidate set to 1, every record passes and error stays null, so
                // callers must not assume a non-null error item.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }
                bool hasError = false;
                // The item is created before any problem is found, so a passing record still
                // returns true with a filled DataType and Name but no Code; only the return value
                // tells pass from fail.
                error = new UploadCheckErrorItem();
                error.DataType = stringReference.GetReference(dataType.GetAttachBinderData());
                error.Name = stringReference.GetReference(sublink.Desc);
                // The checks run in a fixed order: conflict status, then repeat status, then local
                // status. The hasError guards keep only the first hit. For example, if
                // ConflictsStatus is Default and RepeatStatus is 5, Code becomes 5 and LocalStatus
                // is never parsed.
                if (!hasError && sublink.ConflictsStatus != EConflictsStatus.Default)
                {
                    error.Code = (long)sublink.ConflictsStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult((long)sublink.ConflictsStatus).Message);
                    hasError = true;
                }
                // Any non-zero RepeatStatus is used directly as the error code.
                if (!hasError && sublink.RepeatStatus != 0)
                {
                    error.Code = sublink.RepeatStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(sublink.RepeatStatus).Message);
                    hasError = true;
                }
                // LocalStatus holds a JSON list of LocalStatusModel. Null or empty text skips the
                // parse.
                if (!hasError && !string.IsNullOrEmpty(sublink.LocalStatus))
                {
                    var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(sublink.LocalStatus);
                    // Only the first entry's ErrorCode is reported. A null or empty list counts as
                    // no error, and an exception from the parse lands in the catch below, which
                    // marks the record as failed.
                    if (localStatus != null && localStatus.Count > 0)
                    {
                        error.Code = localStatus[0].ErrorCode;
                        error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(localStatus[0].ErrorCode).Message);
                        hasError = true;
                    }
                }
                // Reached with hasError false only when none of the three checks fired.
                return !hasError;
            }
            catch (Exception ex)
            {
                // Any exception counts as a failure. At this point error may be null or only
                // partly filled, depending on where the exception occurred.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Parents must be checked first: LoadSublinkParents completes, including its own parallel
        /// checks, before any chunk of the given ids reaches _SendData_Sublink.
        /// </summary>
        private void RunSublinkChecks(List<long> lstGroupUuids)
        {
            try
            {
                // This call blocks until the parent lookups and the follow-up checks on the
                // parents have finished.
                LoadSublinkParents(lstGroupUuids);
                // Parallel.ForEach returns only when every chunk is done. If a chunk throws, no
                // new chunks are started and the combined AggregateException is logged once below.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(lstGroupUuids, EditorConfig.TaskCount),
                    chunk => _SendData_Sublink(chunk));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Looks up, in parallel chunks, the plan and group parents of the given ids, then checks
        /// those parents: plans first, then groups.
        /// </summary>
        private void LoadSublinkParents(List<long> lstGroupUuids)
        {
            try
            {
                // Each call gets its own loader, so the parent maps are never shared between runs.
                var loader = new IdeaParentLoader();
                loader.Owner = this;
                // Concurrent dictionaries are needed because LoadParents runs on several chunks at
                // once and writes to both maps. The code only uses the keys, so a parent reached
                // from many children is checked once.
                loader._DicParentGroup = new ConcurrentDictionary<long, long>();
                loader._DicParentPlan = new ConcurrentDictionary<long, long>();
                // The chunking here matches the chunking used for the child checks in
                // RunSublinkChecks.
                var lstGroups = TaskSplitHelper<long>.SplitCollectionsByPer(lstGroupUuids, EditorConfig.TaskCount);
                loader._SqlColumn = new SqlColumn[] { new SqlColumn { ColumnName = StringTable.StringTable.GetString(19108) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19130) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19150) }};
                // Blocks until every chunk's parents are recorded, so the dictionaries are
                // complete before the checks below read them.
                Parallel.ForEach(lstGroups, chunk => loader.LoadParents(chunk));
                // The Count > 0 guards skip the follow-up when no parents were recorded. The plan
                // parents are checked before the group parents because the two calls run one after
                // the other.
                if(loader._DicParentPlan != null && loader._DicParentPlan.Count > 0)
                {
                    CheckGroupsInParallel(loader._DicParentPlan.Keys.ToList());
                }
                // The group parent ids go through ScanGroupBatches, which hands chunks to
                // ValidateGroupEntries.
                if (loader._DicParentGroup != null && loader._DicParentGroup.Count > 0)
                {
                    ScanGroupBatches(loader._DicParentGroup.Keys.ToList());
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Splits the ids into chunks and runs _SendData_Idea2 on each chunk in parallel. It
        /// returns after all chunks finish, or logs the first failure set.
        /// </summary>
        private void ValidateSublinkBatches(List<long> lstGroups)
        {
            try
            {
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(lstGroups, EditorConfig.TaskCount),
                                chunk => _SendData_Idea2(chunk));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Same chunked fan-out, with ValidateIdeas as the work for each chunk.
        /// </summary>
        private void ValidateGroupBatches(List<long> lstGroups)
        {
            try
            {
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(lstGroups, EditorConfig.TaskCount),
                                chunk => ValidateIdeas(chunk));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Reads the idea rows that match sqlWhere for the current task into an IdeaRowChecker. The
        /// setup matches LoadSublinks apart from the reader, the data type and one type-specific
        /// column.
        /// </summary>
        private void LoadIdeas(List<SqlWhere> sqlWhere)
        {
            try
            {
                var checker = new IdeaRowChecker();
                checker.Owner = this;
                checker._DataType = EUploadDataType.Idea;
                // This keeps the sublink column layout, with 19294 as the single type-specific id
                // in place of the sublink pair.
                checker._SqlColumn = new SqlColumn[] { new SqlColumn { ColumnName = StringTable.StringTable.GetString(19130) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19108) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(12488) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19150) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19294) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19160) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19186) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19214) }};
                // CheckRows of this checker receives the idea rows; exceptions from it are logged
                // below and end the read.
                BIdea.GetDataReader(taskCommand.Key, sqlWhere, null, null, checker.CheckRows, checker._SqlColumn);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Follows the same rules as ValidateSublink, using the idea Title as the reported name:
        /// conflict, then repeat, then the first local status entry, with IgnoreValidate == 1
        /// passing everything.
        /// </summary>
        private bool ValidateIdea(EUploadDataType dataType, MIdea idea, out UploadCheckErrorItem error)
        {
            error = null;
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }
                bool hasError = false;
                error = new UploadCheckErrorItem();
                error.DataType = stringReference.GetReference(dataType.GetAttachBinderData());
                // The title becomes the name shown against the error, even when the record later
                // passes.
                error.Name = stringReference.GetReference(idea.Title);
                if (!hasError && idea.ConflictsStatus != EConflictsStatus.Default)
                {
                    error.Code = (long)idea.ConflictsStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult((long)idea.ConflictsStatus).Message);
                    hasError = true;
                }
                if (!hasError && idea.RepeatStatus != 0)
                {
                    error.Code = idea.RepeatStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(idea.RepeatStatus).Message);
                    hasError = true;
                }
                if (!hasError && !string.IsNullOrEmpty(idea.LocalStatus))
                {
                    var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(idea.LocalStatus);
                    if (localStatus != null && localStatus.Count > 0)
                    {
                        error.Code = localStatus[0].ErrorCode;
                        error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(localStatus[0].ErrorCode).Message);
                        hasError = true;
                    }
                }
                return !hasError;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks the parents first through LoadIdeaParents, then runs ValidateKeywords on chunks
        /// of the given ids in parallel.
        /// </summary>
        private void RunIdeaChecks(List<long> lstGroupUuids)
        {
            try
            {
                // This must finish before the chunked checks start; the call blocks until then.
                LoadIdeaParents(lstGroupUuids);
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(lstGroupUuids, EditorConfig.TaskCount),
                    chunk => ValidateKeywords(chunk));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Same flow as LoadSublinkParents but with a KeywordParentLoader: parent plan and group
        /// ids are collected concurrently, then plan parents are checked before group parents.
        /// </summary>
        private void LoadIdeaParents(List<long> lstGroupUuids)
        {
            try
            {
                // The loader is new for each call, so results from an earlier call never leak into
                // the dictionaries.
                var loader = new KeywordParentLoader();
                loader.Owner = this;
                loader._DicParentGroup = new ConcurrentDictionary<long, long>();
                loader._DicParentPlan = new ConcurrentDictionary<long, long>();
                var lstGroups = TaskSplitHelper<long>.SplitCollectionsByPer(lstGroupUuids, EditorConfig.TaskCount);
                loader._SqlColumn = new SqlColumn[] { new SqlColumn { ColumnName = StringTable.StringTable.GetString(19108) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19130) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19150) }};
                // All chunks must finish writing the maps before the keys are read in the next
                // statements.
                Parallel.ForEach(lstGroups, chunk => loader.LoadParents(chunk));
                if (loader._DicParentPlan != null && loader._DicParentPlan.Count > 0)
                {
                    CheckGroupsInParallel(loader._DicParentPlan.Keys.ToList());
                }
                if (loader._DicParentGroup != null && loader._DicParentGroup.Count > 0)
                {
                    ScanGroupBatches(loader._DicParentGroup.Keys.ToList());
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Runs ValidateKeywordItems on chunks of the ids in parallel and logs any failure from a
        /// chunk once.
        /// </summary>
        private void ScanIdeaBatches(List<long> lstGroups)
        {
            try
            {
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(lstGroups, EditorConfig.TaskCount),
                                chunk => ValidateKeywordItems(chunk));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Runs ValidateKeywordEntries on chunks in parallel, using the same chunk size rule as the
        /// other fan-out methods.
        /// </summary>
        private void ScanKeywordBatches(List<long> lstGroups)
        {
            try
            {
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(lstGroups, EditorConfig.TaskCount),
                                chunk => ValidateKeywordEntries(chunk));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Reads the keyword rows that match sqlWhere into a KeywordRowChecker. The structure
        /// matches LoadIdeas, with 18164 as the keyword-specific column id.
        /// </summary>
        private void LoadKeywords(List<SqlWhere> sqlWhere)
        {
            try
            {
                var checker = new KeywordRowChecker();
                checker.Owner = this;
                checker._DataType = EUploadDataType.Keyword;
                checker._SqlColumn = new SqlColumn[] { new SqlColumn { ColumnName = StringTable.StringTable.GetString(19130) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19108) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(12488) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19150) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(18164) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19160) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19186) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19214) }};
                BKeyword.GetDataReader(taskCommand.Key, sqlWhere, null, null, checker.CheckRows, checker._SqlColumn);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Follows the same rules as ValidateIdea, with keyword.Word as the reported name. Only the
        /// first problem is kept, and an exception returns false.
        /// </summary>
        private bool ValidateKeyword(EUploadDataType dataType, MKeyword keyword, out UploadCheckErrorItem error)
        {
            error = null;
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }
                bool hasError = false;
                error = new UploadCheckErrorItem();
                error.DataType = stringReference.GetReference(dataType.GetAttachBinderData());
                error.Name = stringReference.GetReference(keyword.Word);
                if (!hasError && keyword.ConflictsStatus != EConflictsStatus.Default)
                {
                    error.Code = (long)keyword.ConflictsStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult((long)keyword.ConflictsStatus).Message);
                    hasError = true;
                }
                if (!hasError && keyword.RepeatStatus != 0)
                {
                    error.Code = keyword.RepeatStatus;
                    error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(keyword.RepeatStatus).Message);
                    hasError = true;
                }
                if (!hasError && !string.IsNullOrEmpty(keyword.LocalStatus))
                {
                    var localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(keyword.LocalStatus);
                    if (localStatus != null && localStatus.Count > 0)
                    {
                        error.Code = localStatus[0].ErrorCode;
                        error.Desc = stringReference.GetReference(ErrorManager.GetValidationResult(localStatus[0].ErrorCode).Message);
                        hasError = true;
                    }
                }
                return !hasError;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks the plan parents first, then runs ValidateGroups on chunks of the group ids. Only
        /// when checkGroups is true does it also run the group-wide steps over the full list.
        /// </summary>
        private void RunPlanChecks(List<long> lstGroupUuids, bool checkGroups)
        {
            try
            {
                // Blocks until the plan parents of these groups have been collected and checked.
                LoadPlanParents(lstGroupUuids);
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(lstGroupUuids, EditorConfig.TaskCount),
                    chunk => ValidateGroups(chunk));
                // ValidateGroupsParallel gets the whole list, not chunks; it starts only after
                // every ValidateGroups chunk has returned.
                if (checkGroups)
                {
                    ValidateGroupsParallel(lstGroupUuids);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Collects only plan parents, since GroupParentLoader gets no group map and only two
        /// columns. Any plans found are then checked through CheckGroupsInParallel.
        /// </summary>
        private void LoadPlanParents(List<long> lstGroupUuids)
        {
            try
            {
                var loader = new GroupParentLoader();
                loader.Owner = this;
                // A concurrent dictionary, because the chunks below write to it at the same time.
                loader._DicParentPlan = new ConcurrentDictionary<long, long>();
                var lstGroups = TaskSplitHelper<long>.SplitCollectionsByPer(lstGroupUuids, EditorConfig.TaskCount);
                // The two-column request is the 19130 and 19150 pair that the other parent loaders
                // also ask for.
                loader._SqlColumn = new SqlColumn[] { new SqlColumn { ColumnName = StringTable.StringTable.GetString(19130) },
                                                    new SqlColumn { ColumnName = StringTable.StringTable.GetString(19150) }};
                Parallel.ForEach(lstGroups, chunk => loader.LoadParents(chunk));
                if (loader._DicParentPlan != null && loader._DicParentPlan.Count > 0)
                {
                    CheckGroupsInParallel(loader._DicParentPlan.Keys.ToList());
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Builds the group filters for the given plans in parallel chunks, bumps the progress
        /// count once, and then runs eleven plan-level stages at the same time on one shared
        /// runner.
        /// </summary>
        private void ValidateAllData(List<long> lstPlanUuids)
        {
            // The runner is created outside the try. Its state, including aPlanUuids and whatever
            // BuildGroupFilter records, is shared by all eleven stage delegates below.
            var runner = new PlanUploadRunner();
            runner.Owner = this;
            runner.aPlanUuids = lstPlanUuids;
            try
            {
                // Parallel.ForEach blocks, so every chunk's filter work is complete before any
                // stage starts.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(runner.aPlanUuids, EditorConfig.TaskCount),
                    chunk => runner.BuildGroupFilter(chunk));
                // The count rises by one per call of this method, not per plan. processedCount is
                // passed by ref so CountIncrement updates the field itself before the report reads
                // it.
                Pro.Common.MyTools.CountIncrement(ref this.processedCount);
                taskCommand.ReportValue(this.processedCount, this.totalCount, null);
                // Parallel.Invoke starts the five RunStage actions and the six CheckPlanStep
                // actions with no set order among them. It returns only when all eleven are done,
                // and any exceptions arrive together as one AggregateException.
                Parallel.Invoke(new Action[]
                {
                    runner.RunStageOne,
                    runner.RunStageTwo,
                    runner.RunStageThree,
                    runner.RunStageFour,
                    runner.RunStageFive,
                    runner.CheckPlanStepOne,
                    runner.CheckPlanStepTwo,
                    runner.CheckPlanStepThree,
                    runner.CheckPlanStepFour,
                    runner.CheckPlanStepFive,
                    runner.CheckPlanStepSix
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Runs eleven group-level check steps at the same time on one GroupCheckRunner holding the
        /// full list of group ids.
        /// </summary>
        private void ValidateGroupsParallel(List<long> lstGroupUuids)
        {
            // A new runner per call means the steps of one call share state with each other but
            // not with other calls.
            var runner = new GroupCheckRunner();
            runner.Owner = this;
            runner.aGroupUuids = lstGroupUuids;
            try
            {
                // There is no ordering among these eleven steps, so none can rely on another's
                // results. The method returns after all of them finish or fail.
                Parallel.Invoke(new Action[]
                {
                    runner.CheckGroupStepOne,
                    runner.CheckGroupStepTwo,
                    runner.CheckGroupStepThree,
                    runner.CheckGroupStepFour,
                    runner.CheckGroupStepFive,
                    runner.CheckGroupStepSix,
                    runner.CheckGroupStepSeven,
                    runner.CheckGroupStepEight,
                    runner.CheckGroupStepNine,
                    runner.CheckGroupStepTen,
                    runner.CheckGroupStepEleven
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Splits the group ids into chunks and runs ValidateGroupEntries on each in parallel. Both
        /// parent loaders that collect group parents call it for their group ids.
        /// </summary>
        private void ScanGroupBatches(List<long> lstGroupUuids)
        {
            try
            {
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(lstGroupUuids, EditorConfig.TaskCount),
                                chunk => ValidateGroupEntries(chunk));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
