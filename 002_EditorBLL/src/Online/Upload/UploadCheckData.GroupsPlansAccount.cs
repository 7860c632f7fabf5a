/*
 * Checks groups, plans and an account before upload. Loaders stream selected group or plan columns
 * from the database into per-type context objects, whose callbacks handle each row. ValidateGroup
 * and ValidatePlan turn a record's conflict, repeat and local status into at most one error item.
 * The orchestrating methods split id lists into batches based on EditorConfig.TaskCount and fan
 * the work out with Parallel.ForEach or Parallel.Invoke, sharing taskCommand and the
 * processedCount/totalCount progress counters. Exceptions raised inside each method's try block
 * are logged and swallowed rather than rethrown, so a failed step does not stop its caller.
 */
using System.Linq;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadCheckData
    {
        /// <summary>
        /// Streams group rows that match the where clauses into a GroupDataContext. The reader
        /// hands each row to context.ProcessGroupRows as it arrives, so nothing is returned here
        /// and any results live wherever that callback records them.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void LoadGroupData(global::System.Collections.Generic.List<Editor.Domain.SQL.Model.SqlWhere> wheres)
        {
            try
            {
                GroupDataContext context = new GroupDataContext();
                // Owner lets the callback reach back into this instance's shared state while the
                // reader is running.
                context.Owner = this;
                context._DataType = Editor.Domain.CommEnum.EUploadDataType.Group;
                // The column array is kept on the context as well as passed to the reader, so the
                // callback can rely on the same column set. LoadPlanData uses this list without
                // its first entry.
                context._SqlColumn = new Editor.Domain.SQL.Model.SqlColumn[]
                                     {
                                         new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19130) },
                                         new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(12488) },
                                         new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19150) },
                                         new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19308) },
                                         new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19160) },
                                         new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19186) },
                                         new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19214) }
                                     };
                // taskCommand.Key is the same key that CollectUuids hands to DBHelper, tying this
                // read to the current task's database.
                Editor.BLL.EditorDB.BGroup.GetDataReader(taskCommand.Key, wheres, null, null, new Editor.Domain.SQL.Model.IDbDataReaderCallBack(context.ProcessGroupRows), context._SqlColumn);
            }
            catch (global::System.Exception ex)
            {
                // A failed load is only logged, so callers continue with whatever rows the
                // callback had already received.
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// Returns true when the group passes and false when errorItem holds the reason. Checks run
        /// in a fixed priority: conflict status, then repeat status, then the first entry of the
        /// LocalStatus JSON. hasError skips every later check, so only the first failure is
        /// reported. When IgnoreValidate is 1 it returns true with errorItem null. When every check
        /// passes it also returns true, but errorItem is a non-null item carrying only type and
        /// name. Callers must therefore test the return value, not errorItem for null.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool ValidateGroup(Editor.Domain.CommEnum.EUploadDataType dataType, Editor.Domain.EditorDB.MGroup group, out Editor.Domain.Common.Upload.UploadCheckErrorItem errorItem)
        {
            errorItem = null;
            try
            {
                if (Editor.Domain.Config.EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }
                bool hasError = false;
                errorItem = new Editor.Domain.Common.Upload.UploadCheckErrorItem();
                // The type label and name are filled in before any check runs, so every failing
                // item carries them whichever check fires.
                errorItem.DataType = stringReference.GetReference(Pro.Common.AttachBinderDataExtension.GetAttachBinderData(dataType));
                errorItem.Name = stringReference.GetReference(group.Name);
                // Example: a group whose ConflictsStatus is not Default and whose RepeatStatus is
                // also abnormal reports only the conflict value, cast to long, as both the code
                // and the message lookup key.
                if (!hasError && group.ConflictsStatus != Editor.Domain.CommEnum.EConflictsStatus.Default)
                {
                    errorItem.Code = (long)group.ConflictsStatus;
                    errorItem.Desc = stringReference.GetReference(Editor.Domain.Error.ErrorManager.GetValidationResult((long)group.ConflictsStatus).Message);
                    hasError = true;
                }
                // RepeatStatus is stored as an int. Any value other than Normal is itself the
                // error code handed to ErrorManager.
                if (!hasError && group.RepeatStatus != (int)Editor.Domain.CommEnum.ERepeatStatus.Normal)
                {
                    errorItem.Code = group.RepeatStatus;
                    errorItem.Desc = stringReference.GetReference(Editor.Domain.Error.ErrorManager.GetValidationResult(group.RepeatStatus).Message);
                    hasError = true;
                }
                // LocalStatus holds a JSON list of LocalStatusModel. An empty string, a null
                // deserialization result or an empty list all count as no error. Otherwise only
                // the first entry's ErrorCode is reported.
                if (!hasError && !string.IsNullOrEmpty(group.LocalStatus))
                {
                    var statusList = global::Editor.Domain.Common.JsonHelper.Deserialize<global::System.Collections.Generic.List<Editor.Domain.Common.LocalStatusModel>>(group.LocalStatus);
                    if (statusList != null && statusList.Count > 0)
                    {
                        errorItem.Code = statusList[0].ErrorCode;
                        errorItem.Desc = stringReference.GetReference(Editor.Domain.Error.ErrorManager.GetValidationResult(statusList[0].ErrorCode).Message);
                        hasError = true;
                    }
                }
                if (hasError)
                {
                    return false;
                }
                return true;
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Any exception, including one thrown while parsing LocalStatus, counts as a
                // failed validation. errorItem may then be null (if the failure came before it was
                // created) or partly filled.
                return false;
            }
        }
        /// <summary>
        /// Validates the ids in concurrent batches through ValidatePlans. Only when checkAll is
        /// true does it go on to the full CheckGroups pass. Parallel.ForEach blocks until every
        /// batch is done, so that pass never overlaps the batch work.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RunGroupChecks(global::System.Collections.Generic.List<long> uuids, bool checkAll)
        {
            try
            {
                // SplitCollectionsByPer turns the list into sub-collections governed by TaskCount.
                // Each sub-collection becomes one call of the ForEach body, and an exception from
                // any body surfaces here as an AggregateException.
                global::System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(uuids, Editor.Domain.Config.EditorConfig.TaskCount), ValidatePlans);
                if (checkAll)
                {
                    CheckGroups(uuids);
                }
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// Same batch fan-out as RunGroupChecks, but it runs ValidatePlanEntries on each batch and
        /// has no follow-up pass.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CheckGroupsInParallel(global::System.Collections.Generic.List<long> uuids)
        {
            try
            {
                global::System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(uuids, Editor.Domain.Config.EditorConfig.TaskCount), ValidatePlanEntries);
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// Wraps ValidateAllData so its failure is logged here and does not reach RunGroupChecks.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CheckGroups(global::System.Collections.Generic.List<long> uuids)
        {
            try
            {
                ValidateAllData(uuids);
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// Counterpart of LoadGroupData for plans. Rows are streamed to
        /// PlanDataContext.ProcessPlanRows, with the data type set to Plan so error items are
        /// labelled accordingly.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void LoadPlanData(global::System.Collections.Generic.List<Editor.Domain.SQL.Model.SqlWhere> wheres)
        {
            try
            {
                PlanDataContext context = new PlanDataContext();
                context.Owner = this;
                context._DataType = Editor.Domain.CommEnum.EUploadDataType.Plan;
                // Same columns as the group loader except its first one.
                context._SqlColumn = new Editor.Domain.SQL.Model.SqlColumn[]
                                {
                                    new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(12488) },
                                    new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19150) },
                                    new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19308) },
                                    new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19160) },
                                    new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19186) },
                                    new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19214) }
                                };
                Editor.BLL.EditorDB.BPlan.GetDataReader(taskCommand.Key, wheres, null, null, new Editor.Domain.SQL.Model.IDbDataReaderCallBack(context.ProcessPlanRows), context._SqlColumn);
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// Applies the same priority rules as ValidateGroup to a plan: conflict status first, then
        /// repeat status, then the first LocalStatus entry. It has the same results: true with a
        /// null item when IgnoreValidate is 1, true with a code-less item when all checks pass, and
        /// false otherwise.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool ValidatePlan(Editor.Domain.CommEnum.EUploadDataType dataType, Editor.Domain.EditorDB.MPlan plan, out Editor.Domain.Common.Upload.UploadCheckErrorItem errorItem)
        {
            errorItem = null;
            try
            {
                if (Editor.Domain.Config.EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }
                bool hasError = false;
                errorItem = new Editor.Domain.Common.Upload.UploadCheckErrorItem();
                errorItem.DataType = stringReference.GetReference(Pro.Common.AttachBinderDataExtension.GetAttachBinderData(dataType));
                errorItem.Name = stringReference.GetReference(plan.Name);
                if (!hasError && plan.ConflictsStatus != Editor.Domain.CommEnum.EConflictsStatus.Default)
                {
                    errorItem.Code = (long)plan.ConflictsStatus;
                    errorItem.Desc = stringReference.GetReference(Editor.Domain.Error.ErrorManager.GetValidationResult((long)plan.ConflictsStatus).Message);
                    hasError = true;
                }
                if (!hasError && plan.RepeatStatus != (int)Editor.Domain.CommEnum.ERepeatStatus.Normal)
                {
                    errorItem.Code = plan.RepeatStatus;
                    errorItem.Desc = stringReference.GetReference(Editor.Domain.Error.ErrorManager.GetValidationResult(plan.RepeatStatus).Message);
                    hasError = true;
                }
                if (!hasError && !string.IsNullOrEmpty(plan.LocalStatus))
                {
                    var statusList = global::Editor.Domain.Common.JsonHelper.Deserialize<global::System.Collections.Generic.List<Editor.Domain.Common.LocalStatusModel>>(plan.LocalStatus);
                    if (statusList != null && statusList.Count > 0)
                    {
                        errorItem.Code = statusList[0].ErrorCode;
                        errorItem.Desc = stringReference.GetReference(Editor.Domain.Error.ErrorManager.GetValidationResult(statusList[0].ErrorCode).Message);
                        hasError = true;
                    }
                }
                if (hasError)
                {
                    return false;
                }
                return true;
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// Advances progress by one step whether or not the account exists. If the account is
        /// found, its key, converted to long, goes through the upload-tag check for the Account
        /// data type. If it is missing, an error is reported with code -1.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CheckAccount(Editor.Domain.Common.DBKey accountKey)
        {
            try
            {
                Editor.Domain.CommEnum.EUploadDataType dataType = Editor.Domain.CommEnum.EUploadDataType.Account;
                Editor.Domain.EditorDB.MAccount account = Editor.BLL.EditorDB.BAccount.GetByAccountID(accountKey);
                // CountIncrement takes the shared counter by ref because other checks in this
                // class bump it from parallel workers. Progress is reported before the outcome of
                // this check is known.
                Pro.Common.MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount);
                if (null != account)
                {
                    CheckUploadTags(new global::System.Collections.Generic.List<long> { Pro.Common.MyConvert.ToLong(accountKey.Key) }, Editor.Domain.CommEnum.EDataType.Account);
                }
                else
                {
                ReportErrorByValues(dataType, global::StringTable.StringTable.GetString(19320), -1, global::StringTable.StringTable.GetString(19332));
                }
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// Runs the plan ids through ProcessPlanBatches with the Plan data type. Only when checkAll
        /// is set does it follow with the eleven-part RunPlanChecks, which starts after the batches
        /// finish.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CheckPlans(global::System.Collections.Generic.List<long> uuids, bool checkAll)
        {
            try
            {
                ProcessPlanBatches(uuids, Editor.Domain.CommEnum.EDataType.Plan);
                if (checkAll)
                {
                    RunPlanChecks(uuids);
                }
            }
            catch (global::System.Exception ex)
            {
                // The log entry pairs a fixed message from the string table with the exception.
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(global::StringTable.StringTable.GetString(19348), ex);
            }
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RunPlanChecks(global::System.Collections.Generic.List<long> uuids)
        {
            try
            {
                RunPlanTasks(uuids);
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(global::StringTable.StringTable.GetString(19380), ex);
            }
        }
        /// <summary>
        /// First re-forwards the same ids with the Group data type, then advances progress once for
        /// the whole list, then runs eleven plan checks concurrently. Parallel.Invoke returns only
        /// after all eleven finish. An exception in any of them arrives as one AggregateException
        /// in the catch below, after the other actions have completed.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RunPlanTasks(global::System.Collections.Generic.List<long> uuids)
        {
            PlanTaskContext context = new PlanTaskContext();
            context.Owner = this;
            // All eleven actions share this same List instance rather than copies, so it has to
            // stay unchanged while they run.
            context.aPlanUuids = uuids;
            try
            {
                ProcessPlanBatches(context.aPlanUuids, Editor.Domain.CommEnum.EDataType.Group);
                Pro.Common.MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount);
                global::System.Threading.Tasks.Parallel.Invoke(
                     new global::System.Action[]
                     {
                     context.CheckPlanTypeOne
                     , context.CheckPlanTypeTwo
                     , context.CheckPlanTypeThree
                     , context.CheckPlanTypeFour
                     , context.CheckPlanTypeFive
                     , context.CheckPlanTypeSix
                     , context.CheckPlanTypeSeven
                     , context.CheckPlanTypeEight
                     , context.CheckPlanTypeNine
                     , context.CheckPlanTypeTen
                     , context.CheckPlanTypeEleven
                     });
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(global::StringTable.StringTable.GetString(19424), ex);
            }
        }
        /// <summary>
        /// Order matters here. CollectUuids first gathers ids linked through tag data and, for the
        /// Group type, forwards only linked plans. Then the given group ids go through
        /// ProcessGroupBatches. Finally, when checkAll is set, the eleven group checks run.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CheckAll(global::System.Collections.Generic.List<long> uuids, bool checkAll)
        {
            try
            {
                CollectUuids(uuids, Editor.Domain.CommEnum.EDataType.Group);
                ProcessGroupBatches(uuids, Editor.Domain.CommEnum.EDataType.Group);
                if (checkAll)
                {
                    RunGroupTasks(uuids);
                }
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void RunGroupTasks(global::System.Collections.Generic.List<long> uuids)
        {
            GroupTaskContext context = new GroupTaskContext();
            context.Owner = this;
            // The id list is shared by reference with every action.
            context.aGroupUuid = uuids;
            try
            {
                global::System.Threading.Tasks.Parallel.Invoke(
                    new global::System.Action[]
                    {
                     context.CheckGroupTypeOne
                     , context.CheckGroupTypeTwo
                     , context.CheckGroupTypeThree
                     , context.CheckGroupTypeFour
                     , context.CheckGroupTypeFive
                     , context.CheckGroupTypeSix
                     , context.CheckGroupTypeSeven
                     , context.CheckGroupTypeEight
                     , context.CheckGroupTypeNine
                     , context.CheckGroupTypeTen
                     , context.CheckGroupTypeEleven
                    });
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(global::StringTable.StringTable.GetString(19424), ex);
            }
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CheckByType(global::System.Collections.Generic.List<long> uuids, Editor.Domain.CommEnum.EDataType dataType)
        {
            try
            {
                CollectUuids(uuids, dataType);
                ProcessDataBatches(uuids, dataType);
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(global::StringTable.StringTable.GetString(19478), ex);
            }
        }
        /// <summary>
        /// Hands each batch to GroupCheckForwarder.ForwardGroupCheck. The forwarder carries Owner
        /// and the data type, because a ForEach body receives only the batch. It is called with
        /// Plan from CheckPlans and CollectUuids, and with Group from RunPlanTasks.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ProcessPlanBatches(global::System.Collections.Generic.List<long> uuids, Editor.Domain.CommEnum.EDataType dataType)
        {
            GroupCheckForwarder forwarder = new GroupCheckForwarder();
            forwarder.Owner = this;
            forwarder.aType = dataType;
            try
            {
                global::System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(uuids, Editor.Domain.Config.EditorConfig.TaskCount), forwarder.ForwardGroupCheck);
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(global::StringTable.StringTable.GetString(19502), ex);
            }
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ProcessGroupBatches(global::System.Collections.Generic.List<long> uuids, Editor.Domain.CommEnum.EDataType dataType)
        {
            // One forwarder serves every concurrent batch, so it holds only the fixed Owner and
            // type and keeps no per-batch state.
            DataSyncForwarder forwarder = new DataSyncForwarder();
            forwarder.Owner = this;
            forwarder.aType = dataType;
            try
            {
                global::System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(uuids, Editor.Domain.Config.EditorConfig.TaskCount), forwarder.ForwardDataSync);
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(global::StringTable.StringTable.GetString(19502), ex);
            }
        }
        /// <summary>
        /// Same fan-out shape as the two methods above, but each batch goes to
        /// DataBatchContext.ForwardPlanCheck.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void ProcessDataBatches(global::System.Collections.Generic.List<long> uuids, Editor.Domain.CommEnum.EDataType dataType)
        {
            DataBatchContext context = new DataBatchContext();
            context.Owner = this;
            context.aType = dataType;
            try
            {
                global::System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(uuids, Editor.Domain.Config.EditorConfig.TaskCount), context.ForwardPlanCheck);
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(global::StringTable.StringTable.GetString(19502), ex);
            }
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void CollectUuids(global::System.Collections.Generic.List<long> uuids, Editor.Domain.CommEnum.EDataType dataType)
        {
            UploadTagCriteria criteria = new UploadTagCriteria();
            criteria.aType = dataType;
            try
            {
                TagUuidLoader loader = new TagUuidLoader();
                loader.Criteria = criteria;
                // ConcurrentDictionary is used because LoadTagUuids runs on several threads that
                // write into the same maps. Keys also merge an id found by more than one batch,
                // and only the keys are read afterwards.
                loader._PlanUUID = new global::System.Collections.Concurrent.ConcurrentDictionary<long, long>();
                loader._GroupUUID = new global::System.Collections.Concurrent.ConcurrentDictionary<long, long>();
                var batches = Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(uuids, Editor.Domain.Config.EditorConfig.TaskCount);
                loader._SqlColumn = new Editor.Domain.SQL.Model.SqlColumn[]
                      {
                          new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19130) },
                          new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19108) },
                          new Editor.Domain.SQL.Model.SqlColumn { ColumnName = global::StringTable.StringTable.GetString(19150) },
                      };
                // A single DBHelper, built from the task's key, is shared by all batches.
                loader._Helper = new Editor.BLL.Factory.DBHelper(taskCommand.Key);
                global::System.Threading.Tasks.Parallel.ForEach(batches, loader.LoadTagUuids);
                // Linked groups are forwarded only when the requested type ranks after Group in
                // EDataType. Example: with aType Group, (int)Group > (int)Group is false, so any
                // gathered group ids are skipped and only plans can be forwarded.
                if ((int)criteria.aType > (int)Editor.Domain.CommEnum.EDataType.Group && null != loader._GroupUUID && loader._GroupUUID.Count > 0)
                {
                    ProcessGroupBatches(loader._GroupUUID.Keys.ToList(), Editor.Domain.CommEnum.EDataType.Group);
                }
                // Linked plans are forwarded for any data type, as long as at least one was found.
                if (null != loader._PlanUUID && loader._PlanUUID.Count > 0)
                {
                    ProcessPlanBatches(loader._PlanUUID.Keys.ToList(), Editor.Domain.CommEnum.EDataType.Plan);
                }
            }
            catch (global::System.Exception ex)
            {
                global::Bootstrap2.ServiceLocator.GetLogParent().Print.Error(global::StringTable.StringTable.GetString(19546), ex);
            }
        }
    }
}
