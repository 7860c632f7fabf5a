using System;
using System.Collections.Generic;
using System.Linq;
using Editor.Domain.Common.Upload;
using System.Data.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using System.Threading.Tasks;
using Editor.Domain.CommEnum;
using Editor.DalInterface.Basic;
using System.Data;
using Editor.Domain.Config;
using Pro.Common.Helper;
using Pro.Launcher;
using System.Collections.Concurrent;
using Editor.Domain;
using Editor.DalInterface;
using Editor.BLL.Factory;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        #region Save

        /// <summary>
        /// NoInlining keeps each of these methods as its own stack frame, so logged exceptions name
        /// the method that failed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SaveByTagType3(DbConnection c, UploadSaveItem d)
        {
            try
            {
                // Checked before any database work, so a cancelled or finished job returns false
                // without touching the batch.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return false;

                // Routing depends only on TagType. Save items queued by the plan handlers carry
                // the Plan data type but still land in these group save methods.
                switch (d.TagType)
                {
                    case ETagType.Add:
                        return SaveAddItems(c, d);
                    case ETagType.Update:
                        return SaveGroupUpdate(c, d);
                    case ETagType.Delete:
                        return SaveGroupDeleteItems(c, d);
                    // Any tag other than the three group tags is left unsaved and reported as
                    // false.
                    default:
                        return false;

                }
            }
            catch (Exception ex)
            {
                // All failures are logged and turned into false, so callers see no exception from
                // a save.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SaveAddItems(DbConnection c, UploadSaveItem d)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return false;

                var eType = EUploadDataType.Group;
                DbCommand tcmd = null;
                if (addCommands.ContainsKey(eType))
                    tcmd = addCommands[eType];
                else
                {
                    // The command is built once with placeholder zeros, cached under the Group
                    // type and reused for every later batch. Only the parameters are reset for
                    // each item. The cache key is always Group, whatever d.UploadDataType holds.
                    tcmd = DalFactory.EditorDB.Group.GetUploadAddCommand(c, 0, 0, 0);
                    addCommands[eType] = tcmd;
                }

                DbCommand tcmdUpdate = null;
                if (UpdateChildIdCommands.ContainsKey(eType))
                    tcmdUpdate = UpdateChildIdCommands[eType];
                else
                {
                    tcmdUpdate = DalFactory.EditorDB.Group.GetUploadUpdateChildIDCommand(c, 0, 0);
                    UpdateChildIdCommands[eType] = tcmdUpdate;
                }

                foreach (var item in d.Items)
                {
                    // The tree is marked before the database write. If the write throws, this item
                    // stays marked while the rest of the batch is skipped, and the method returns
                    // false.
                    mTreeModify.SetGroupModify(item.UUID, item.PlanUUID);

                    DalFactory.EditorDB.Group.SetParameter(tcmd, JW_Group.UUID, item.UUID);
                    DalFactory.EditorDB.Group.SetParameter(tcmd, JW_Group.PlanID, item.PlanID);
                    DalFactory.EditorDB.Group.SetParameter(tcmd, JW_Group.ID, item.ID);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(tcmd);


                    // This runs after the add command for the same item, setting the child ID from
                    // the same UUID and work ID pair. Both statements run once per item, so a
                    // batch of 3 items issues 6 statements.
                    DalFactory.EditorDB.Group.SetParameter(tcmdUpdate, JW_Group.UUID, item.UUID);
                    DalFactory.EditorDB.Group.SetParameter(tcmdUpdate, JW_Group.ID, item.ID);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(tcmdUpdate);

                }

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SaveGroupDeleteItems(DbConnection c, UploadSaveItem d)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return false;

                var eType = EUploadDataType.Group;
                DbCommand tcmd = null;
                // The delete command is cached in its own dictionary, separate from the add,
                // child-ID and update caches, and it is also keyed only by the Group type.
                if (deleteCommands.ContainsKey(eType))
                    tcmd = deleteCommands[eType];
                else
                {
                    tcmd = DalFactory.EditorDB.Group.GetDeleteCommand(c, 0);
                    deleteCommands[eType] = tcmd;
                }

                foreach (var item in d.Items)
                {
                    // The tree records the delete before the row is removed. Items before a
                    // failing row remain deleted, and the method then returns false.
                    mTreeModify.SetGroupDelete(item.UUID, item.PlanUUID);

                    DalFactory.EditorDB.Group.SetParameter(tcmd, JW_Group.UUID, item.UUID);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(tcmd);
                }
#if GROUP_POI_RESET
                //更新 Group , Poi值
                if (d.Items != null && d.Items.Count > 0)
                {
                    var _GroupIDs = d.Items.Select(f => f.ID).ToList();
                    // All eleven resets run at once with the same ID list and take turns on the
                    // same connection. Each one catches and logs its own failure, so one failing
                    // column group neither stops the others nor changes the true result below.
                    Parallel.Invoke(() => { RunUpdateChildBatches(c, _GroupIDs); },
                        () => { RunBatchStepTwo(c, _GroupIDs); },
                        () => { RunBatchStepThree(c, _GroupIDs); },
                        () => { RunBatchStepFour(c, _GroupIDs);},
                        () => { Update_GroupLHValue(c, _GroupIDs);},
                        () => { Update_GroupConditionValue(c, _GroupIDs); },
                        () => { RunBatchStepSeven(c, _GroupIDs); },
                        () => { Update_GroupBusinessValue(c, _GroupIDs); },
                        () => { RunBatchStepNine(c, _GroupIDs);},
                        () => { RunBatchStepTen(c, _GroupIDs);},
                        () => { RunBatchStepEleven(c, _GroupIDs);}
                        );

                }
#endif

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SaveGroupUpdate(DbConnection c, UploadSaveItem d)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return false;

                var eType = EUploadDataType.Group;
                DbCommand tcmd = null;
                if (updateCommands.ContainsKey(eType))
                    tcmd = updateCommands[eType];
                else
                {
                    tcmd = DalFactory.EditorDB.Group.GetUploadUpdateCommand(c, 0);
                    updateCommands[eType] = tcmd;
                }

                // Only the UUID parameter is set, so every item in the batch goes through the same
                // cached update command.
                foreach (var item in d.Items)
                {
                    mTreeModify.SetGroupModify(item.UUID, item.PlanUUID);

                    DalFactory.EditorDB.Group.SetParameter(tcmd, JW_Group.UUID, item.UUID);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(tcmd);
                }

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }

        }

#if GROUP_POI_RESET
        /// <summary>
        /// 更新GroupPoiValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunUpdateChildBatches(DbConnection c, List<long> GroupIDs)
        {
            try
            {
                // Cancellation is checked once before splitting. Batches already handed to
                // Parallel.ForEach still run after a cancel.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;
                // IDs are split into chunks and each chunk becomes one UPDATE with an IN list. For
                // example, ids 5 and 9 give "in (5,9)". Empty chunks are skipped, so an empty ID
                // list issues no statement.
                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                // An exception in any batch surfaces as an AggregateException and is logged by the
                // catch below. Batches that already ran stay written.
                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        string sql = string.Format("Update MGroup set C_PoiValue=-1 where C_GroupID in ({0})",
                            string.Join(",", ids));
                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        /// <summary>
        /// 更新GroupDetailValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunBatchStepTwo(DbConnection c, List<long> GroupIDs)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        // This column is set to the quoted text '-1', while the other reset
                        // columns are set to the number -1.
                        string sql = string.Format("Update MGroup set C_DetailValue='-1' Where C_GroupID in( {0});",
                            string.Join(",", ids));

                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        /// <summary>
        /// 更新GroupUpdateDate
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunBatchStepThree(DbConnection c, List<long> GroupIDs)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        //更新groupUpdateDate
                        string sqlUpdate2 = string.Format("Update MGroup set C_UpdateDate='{1}' where C_GroupID in ({0});",
                            string.Join(",", ids), Pro.Common.MyDate.UnityTime);

                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sqlUpdate2, null);
                    }
                });

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新GroupInfoValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunBatchStepFour(DbConnection c, List<long> GroupIDs)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {

                        string sql = string.Format("Update MGroup set C_InfoValue=-1 where C_GroupID in ({0});",
                            string.Join(",", ids));
                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });


            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新GroupLHValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Update_GroupLHValue(DbConnection c, List<long> GroupIDs)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        string sql = string.Format("Update MGroup set C_LhValue=-1 where C_GroupID in ({0});",
                            string.Join(",", ids));
                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });


            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        /// <summary>
        /// 更新GroupConditionValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Update_GroupConditionValue(DbConnection c, List<long> GroupIDs)
        {

            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        string sql = string.Format("Update MGroup set C_ConditionValue=-1 where C_GroupID in ({0});",
                            string.Join(",", ids));

                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        /// <summary>
        /// 更新GroupContributeValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunBatchStepSeven(DbConnection c, List<long> GroupIDs)
        {

            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        string sql = string.Format("Update MGroup set C_ContributeValue=-1 where C_GroupID in ({0});",
                            string.Join(",", ids));
                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }


        }

        /// <summary>
        /// 更新GroupBusinessValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Update_GroupBusinessValue(DbConnection c, List<long> GroupIDs)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        string sql = string.Format("Update MGroup set C_BusinessValue=-1 where C_GroupID in ({0});",
                             string.Join(",", ids));
                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新GroupEditStepValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunBatchStepNine(DbConnection c, List<long> GroupIDs)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        string sql = string.Format("Update MGroup set C_EditStepValue=-1 where C_GroupID in ({0});",
                            string.Join(",", ids));
                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        /// <summary>
        /// 更新GroupSDITURNSchemaValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunBatchStepTen(DbConnection c, List<long> GroupIDs)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        // The three turn-schema columns are reset together in one statement per
                        // batch.
                        string sql =
                                  string.Format(
                                      "Update MGroup set C_SdiTurnSchemaValue=-1,C_SdiTurnSchemaIDValue=-1,C_TurnSchemaValue=-1 where C_GroupID in ({0});",
                                       string.Join(",", ids));

                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }


        }

        /// <summary>
        /// 更新GroupAttachedValue
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunBatchStepEleven(DbConnection c, List<long> GroupIDs)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                List<List<long>> idsList = TaskSplitHelper<long>.SplitCollectionsByPer(GroupIDs, EditorConfig.TaskCount);

                Parallel.ForEach(idsList, ids =>
                {
                    if (ids != null && ids.Count > 0)
                    {
                        string sql = string.Format("Update MGroup set C_AttachedValue=-1 where C_GroupID in ({0});",
                            string.Join(",", ids));
                        lock (c)
                        DalFactory.EditorDB.Group.ExecuteScript(c, sql, null);
                    }
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }
#endif

        #endregion

        #region Upate

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunPostCheckTasks()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                var eType = EUploadDataType.Plan;
                // The Process*CheckItems methods index checkResult.Result[Plan] directly, so they
                // rely on the Plan key being present, as checked here.
                if (checkResult.Result.ContainsKey(eType))
                {
                    // Deletes are processed to completion before group persistence and the plan
                    // queue start. Those two then run in parallel, and the method returns only
                    // after both have finished.
                    ProcessDeleteCheckItems();
                    Parallel.Invoke(() => { StartGroupPersist(); }, () => { StartPlanQueue(); });
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessAddCheckItems()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                var eType = EUploadDataType.Plan;
                var eTagerType = ETagType.Add;
                // The check covers a null Plan entry, a missing tag and an empty list, and returns
                // early in each case. A missing Plan key is not guarded here.
                if (checkResult.Result[eType] == null || !checkResult.Result[eType].ContainsKey(eTagerType) ||
                    checkResult.Result[eType][eTagerType].Count == 0)
                    return;

                Parallel.ForEach(
                    TaskSplitHelper<long>.SplitCollectionsByPer(
                        checkResult.Result[eType][eTagerType].Select(f => f.Uuid).ToList(),
                        EditorConfig.TaskCount), QueuePlanLoad);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessDeleteCheckItems()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                var eType = EUploadDataType.Plan;
                var eTagerType = ETagType.Delete;
                if (checkResult.Result[eType] == null || !checkResult.Result[eType].ContainsKey(eTagerType) ||
                    checkResult.Result[eType][eTagerType].Count == 0)
                    return;

                Parallel.ForEach(
                    TaskSplitHelper<long>.SplitCollectionsByPer(
                        checkResult.Result[eType][eTagerType].Select(f => f.Uuid).ToList(),
                        EditorConfig.TaskCount), LoadPlansByIds);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessUpdateCheckItems()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                var eType = EUploadDataType.Plan;
                var eTagerType = ETagType.Update;
                if (checkResult.Result[eType] == null || !checkResult.Result[eType].ContainsKey(eTagerType) ||
                    checkResult.Result[eType][eTagerType].Count == 0)
                    return;

                // Update IDs go to LoadPlansByIdsForQueue, while delete IDs go to LoadPlansByIds.
                // Both use the same chunk size.
                Parallel.ForEach(
                    TaskSplitHelper<long>.SplitCollectionsByPer(
                        checkResult.Result[eType][eTagerType].Select(f => f.Uuid).ToList(), EditorConfig.TaskCount),
                    LoadPlansByIdsForQueue);

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region Update

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandlePlanAddResults(object c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                var eType = EUploadDataType.Plan;
                var eTagerType = ETagType.Add;
                // c arrives as object so the method can be used as a task or callback state. If c
                // is not an MPlan, plan is null and is passed on to the service as null.
                MPlan plan = c as MPlan;
                var res = uploadService.AddPlan(plan);

                if (res.SuccessItems != null && res.SuccessItems.Count > 0)
                {
                    foreach (var item in res.SuccessItems)
                    {
                        // A later success for the same UUID overwrites the earlier ID. Only
                        // successes are stored here, and the progress counter is not advanced for
                        // them in this method.
                        SuccessIds[item.UUID] = item.ID;
                    }

                    var saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = eType;
                    saveItem.TagType = eTagerType;
                    saveItem.Items = res.SuccessItems;
                    // The success list from the service is passed on as the save item's list
                    // without copying.
                    EnqueueSaveItem(saveItem);
                }
                if (res.ErrorItems != null && res.ErrorItems.Count > 0)
                {
                    foreach (var item in res.ErrorItems)
                    {
                        // Failed adds are remembered by UUID and both advance the shared progress
                        // counter and report the error. Handlers run in parallel, so the counter
                        // is only changed through CountIncrement by reference.
                        blockedUuids[item.Uuid] = item.Uuid;
                        Pro.Common.MyTools.CountIncrement(ref this.currentIndex);
                        ReportErrorProgress(eType, item);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleDeleteResults2(object c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                var eType = EUploadDataType.Plan;
                var eTagerType = ETagType.Delete;
                MPlan plan = c as MPlan;
                var res = uploadService.DeletePlan(plan);

                if (res.SuccessItems != null && res.SuccessItems.Count > 0)
                {
                    foreach (var item in res.SuccessItems)
                    {
                        // Successful deletes map UUID to server ID in skippedUuids, not in
                        // SuccessIds.
                        skippedUuids[item.UUID] = item.ID;
                    }

                    var saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = eType;
                    saveItem.TagType = eTagerType;
                    saveItem.Items = res.SuccessItems;
                    EnqueueSaveItem(saveItem);
                }
                if (res.ErrorItems != null && res.ErrorItems.Count > 0)
                {
                    // This collects only the code-30101 failures. It is queued only when at least
                    // one is found.
                    var eItems = new UploadSaveItem();
                    eItems.UploadDataType = eType;
                    eItems.TagType = eTagerType;
                    eItems.Items = new List<UploadWorkSuccessItem>();
                    foreach (var item in res.ErrorItems)
                    {
                        // A delete that fails with code 30101 is not counted or reported as an
                        // error. Only its UUID is set, and it is queued for local deletion
                        // together with the successful deletes.
                        if (item.Code == 30101)
                        {
                            eItems.Items.Add(new UploadWorkSuccessItem() { UUID = item.Uuid });
                        }
                        else
                        {
                            Pro.Common.MyTools.CountIncrement(ref this.currentIndex);
                            ReportErrorProgress(eType, item);
                        }
                    }
                    // When no failure has code 30101, nothing extra is queued, so an error-only
                    // response adds no save item.
                    if (eItems.Items.Count > 0)
                    {
                        EnqueueSaveItem(eItems);
                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleUpdateResults(object c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                    return;

                var eType = EUploadDataType.Plan;
                var eTagerType = ETagType.Update;
                MPlan plan = c as MPlan;
                var res = uploadService.UpdatePlan(plan);

                // Successful updates are queued for saving without being recorded in any UUID map.
                if (res.SuccessItems != null && res.SuccessItems.Count > 0)
                {
                    var saveItem = new UploadSaveItem();
                    saveItem.UploadDataType = eType;
                    saveItem.TagType = eTagerType;
                    saveItem.Items = res.SuccessItems;
                    EnqueueSaveItem(saveItem);
                }
                if (res.ErrorItems != null && res.ErrorItems.Count > 0)
                {
                    foreach (var item in res.ErrorItems)
                    {
                        // Unlike the delete path, code 30101 here records the UUID in lockedUuids.
                        // The item is still counted and reported as an error like every other
                        // failure.
                        if (item.Code == 30101)
                        {
                            lockedUuids[item.Uuid] = item.Uuid;
                        }
                        Pro.Common.MyTools.CountIncrement(ref this.currentIndex);
                        ReportErrorProgress(eType, item);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }
        #endregion
    }
}
