/*
 * Writes the results of an online upload back into the local editor database and reports upload
 * progress, as part of the partial UploadWorkHelper class. Plan save items are routed by tag type
 * to cached per-item DbCommands that also mark plans in mTreeModify. A plan delete additionally
 * starts ten concurrent cascade deletes over dependent tables, each splitting its ID list into
 * batches run on Parallel.ForEach over the one connection. Account changes found in checkResult
 * are queued on uploadQueue, sent through uploadService, and come back as save items via
 * EnqueueSaveItem. Upload failures advance currentIndex and are reported through taskCommand. Each
 * worker method checks taskCommand's cancel and complete flags first and logs exceptions instead
 * of rethrowing them.
 */
namespace Editor.BLL.Online.Upload
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Data;
    /// <summary>
    /// 数据上传工作助手
    /// </summary>
   public partial class UploadWorkHelper
    {
        #region 执行

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">保存项</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private bool SaveByTagType2(System.Data.Common.DbConnection c, Editor.Domain.Common.Upload.UploadSaveItem d)
        {
            try
            {
                // Returns false before any database work when the task has been cancelled or
                // already marked complete. The same check opens each worker method here, but the
                // item loops themselves never re-check it, so a cancel takes effect only at the
                // next method entry.
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }
                // Routes a plan save item by tag: Add goes to SaveAddPlans, Update to UpdatePlans
                // and Delete to DeletePlans. Any other tag returns false, so the caller sees the
                // item as not saved.
                switch (d.TagType)
                {
                    case Editor.Domain.CommEnum.ETagType.Add:
                        {
                            return this.SaveAddPlans(c, d);
                        }
                    case Editor.Domain.CommEnum.ETagType.Update:
                        {
                            return this.UpdatePlans(c, d);
                        }
                    case Editor.Domain.CommEnum.ETagType.Delete:
                        {
                            return this.DeletePlans(c, d);
                        }
                    default: return false;
                }
            }
            catch (Exception e)
            {
                // The routed methods catch their own exceptions, so this catch mostly sees
                // failures in the switch itself. For example, a null d throws when TagType is
                // read, and the method logs it and reports false.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 执行新增
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">保存项</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private bool SaveAddPlans(System.Data.Common.DbConnection c, Editor.Domain.Common.Upload.UploadSaveItem d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }
                Editor.Domain.CommEnum.EUploadDataType dataType = Editor.Domain.CommEnum.EUploadDataType.Plan;
                System.Data.Common.DbCommand t_PlanAdd_command = null;
                // Commands are cached per data type in addCommands. Once built, the same command is
                // reused for every later save item, even when a different connection is passed in.
                if (addCommands.ContainsKey(dataType))
                {
                    t_PlanAdd_command = addCommands[dataType];
                }
                else
                {
                    t_PlanAdd_command = Factory.DalFactory.EditorDB.Plan.GetUploadAddCommand(c, 0, 0);
                    addCommands[dataType] = t_PlanAdd_command;
                }
                // A second command, cached under the same key in UpdateChildIdCommands, is run
                // right after each add with the same UUID and ID values.
                System.Data.Common.DbCommand t_PlanUpdate_command = null;
                if (UpdateChildIdCommands.ContainsKey(dataType))
                {
                    t_PlanUpdate_command = UpdateChildIdCommands[dataType];
                }
                else
                {
                    t_PlanUpdate_command = Factory.DalFactory.EditorDB.Plan.GetUploadUpdateChildIDCommand(c, 0, 0);
                    UpdateChildIdCommands[dataType] = t_PlanUpdate_command;
                }
                // For each item, the plan is first marked modified in mTreeModify. The add command
                // then gets UUID and ID and runs, then the child-ID command gets the same pair and
                // runs. If any execution throws, the loop stops and the catch returns false. Rows
                // written for earlier items stay in place, because nothing in this method undoes
                // them.
                foreach (var t_Value in d.Items)
                {
                    mTreeModify.SetPlanModify(t_Value.UUID);
                    Factory.DalFactory.EditorDB.Plan.SetParameter(t_PlanAdd_command, "UUID", t_Value.UUID);
                    Factory.DalFactory.EditorDB.Plan.SetParameter(t_PlanAdd_command, "ID", t_Value.ID);
                    Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_PlanAdd_command);
                    Factory.DalFactory.EditorDB.Plan.SetParameter(t_PlanUpdate_command, "UUID", t_Value.UUID);
                    Factory.DalFactory.EditorDB.Plan.SetParameter(t_PlanUpdate_command, "ID", t_Value.ID);
                    Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_PlanUpdate_command);
                }
                // An empty Items list also reaches this line, so it yields true with nothing
                // executed.
                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 执行删除
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">保存项</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private bool DeletePlans(System.Data.Common.DbConnection c, Editor.Domain.Common.Upload.UploadSaveItem d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }
                Editor.Domain.CommEnum.EUploadDataType dataType = Editor.Domain.CommEnum.EUploadDataType.Plan;
                System.Data.Common.DbCommand t_delete_command = null;
                // The delete command is cached under the Plan key of deleteCommands in the same
                // way as the add command, and is built from the first connection passed in.
                if (deleteCommands.ContainsKey(dataType))
                {
                    t_delete_command = deleteCommands[dataType];
                }
                else
                {
                    t_delete_command = Factory.DalFactory.EditorDB.Plan.GetDeleteCommand(c, 0);
                    deleteCommands[dataType] = t_delete_command;
                }
                // Each row is marked deleted in mTreeModify first. The cached delete command then
                // runs with only UUID set; the item's ID is not passed here.
                foreach (var t_Value in d.Items)
                {
                    mTreeModify.SetPlanDelete(t_Value.UUID);
                    Factory.DalFactory.EditorDB.Plan.SetParameter(t_delete_command, "UUID", t_Value.UUID);
                    Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_delete_command);
                }
                // The cascade runs only when there is at least one item. It works on the items' ID
                // values, not their UUIDs, and one list instance is handed to all ten actions. For
                // example, three items with IDs 7, 8 and 9 give the list [7, 8, 9] in every
                // action.
                if (d.Items != null && d.Items.Count > 0)
                {
                    var _AppIDs = d.Items.Select(p => p.ID).ToList();
                     // Parallel.Invoke starts the ten cascade deletes together, fixes no order
                     // among them, and returns only after all have finished. Each action logs and
                     // swallows its own errors, so DeletePlans still returns true when a cascade
                     // batch fails.
                     System.Threading.Tasks.Parallel.Invoke(() =>
                    {
                        ProcessPlanBatches(c, _AppIDs);
                    },
                    () =>
                    {
                        RemoveByPlanWorkPackIDs(c, _AppIDs);
                    },
                    () =>
                    {
                        ProcessStructureBatches(c, _AppIDs);
                    },
                    () =>
                    {
                        ProcessAccountBatches(c, _AppIDs);
                    },
                    () =>
                    {
                        ProcessCheckBatches(c, _AppIDs);
                    },
                    () =>
                    {
                        ProcessFolderBatches(c, _AppIDs);
                    },
                    () =>
                    {
                        ProcessItemBatches(c, _AppIDs);
                    },
                    () =>
                    {
                        ProcessRelationBatches(c, _AppIDs);
                    },
                    () =>
                    {
                        ProcessTaskBatches(c, _AppIDs);
                    },
                    () =>
                    {
                        ProcessLogBatches(c, _AppIDs);
                    });
                  
                }
                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        #region 删除
        /// <summary>
        /// 删除:计划(申请书)
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">当前数据委托单ID</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ProcessPlanBatches(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                // Cancellation is checked once, before batching. Batches already handed to
                // Parallel.ForEach run to the end even if the task is cancelled while they run.
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                // TaskSplitHelper splits the ID list according to EditorConfig.TaskCount. Each
                // resulting batch becomes one DELETE statement executed on its own
                // Parallel.ForEach iteration, and the call returns only when every batch is done.
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
               {
                   // The SQL text is declared inside the lambda, so each batch starts from the
                   // unreplaced template. If it were declared outside, the first Replace would
                   // consume the placeholder and every later batch would reuse the first batch's
                   // list.
                   string t_Sql = @"delete from S_Plan where UUID in @UUIDS";
                   try
                   {
                       // A null or empty batch is skipped, so no statement with an empty IN list
                       // is ever built.
                       if (c2 != null && c2.Any())
                       {
                           // The placeholder is replaced as plain text with the list that
                           // NumberSqlIn builds from the batch, and no parameters are attached to
                           // the command. The literal passed to Replace must match the placeholder
                           // in the SQL exactly, or the raw placeholder text is sent to the
                           // database.
                           t_Sql = t_Sql.Replace("@UUIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                           System.Data.Common.DbCommand t_Command = null;
                           // Every batch of all ten cascade methods creates its command on the
                           // single connection c. The objCommand lock serializes creating the
                           // command and setting its text, while execution itself happens outside
                           // the lock.
                           lock (objCommand)
                           {
                               t_Command = c.CreateCommand();
                               t_Command.CommandText = t_Sql;
                           }
                           Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                       }
                   }
                   catch (Exception e)
                   {
                       // A failing batch is logged here and the other batches carry on. The outer
                       // catch only sees errors from splitting the list or starting the loop.
                       Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                   }
               });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 删除:工作包
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">当前数据委托单ID</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void RemoveByPlanWorkPackIDs(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                // Same entry check as ProcessPlanBatches: the method returns before splitting if
                // the task is cancelled or complete.
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
                {
                    #region SQL
                    // Removes the S_WorkPack rows whose PlanUUID is in the batch. Splitting, the
                    // per-batch template, the lock and the per-batch logging all follow
                    // ProcessPlanBatches.
                    string t_Sql = @"
delete from S_WorkPack where PlanUUID in @PlanUUIDS";
                    #endregion
                    try
                    {
                        if (c2 != null && c2.Any())
                        {
                            // The placeholder name here is @PlanUUIDS, not @UUIDS as in
                            // ProcessPlanBatches, and the Replace literal matches it.
                            t_Sql = t_Sql.Replace("@PlanUUIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                            System.Data.Common.DbCommand t_Command = null;
                            lock (objCommand)
                            {
                                t_Command = c.CreateCommand();
                                t_Command.CommandText = t_Sql;
                            }
                            Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                        }
                    }
                    catch (Exception e)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    }
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 删除:工作包明细
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">当前数据委托单ID</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ProcessStructureBatches(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
                {
                    #region SQL
                    // Removes S_WorkPackDetail rows two levels down: the subquery first finds the
                    // S_WorkPack UUIDs for the batch's PlanUUID values, then the details with
                    // those WorkPackUUID values are deleted.
                    string t_Sql = @"
delete from S_WorkPackDetail where WorkPackUUID in (
 select UUID from S_WorkPack where PlanUUID in @PlanUUIDS
)";
                    #endregion
                    try
                    {
                        if (c2 != null && c2.Any())
                        {
                            t_Sql = t_Sql.Replace("@PlanUUIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                            System.Data.Common.DbCommand t_Command = null;
                            lock (objCommand)
                            {
                                t_Command = c.CreateCommand();
                                t_Command.CommandText = t_Sql;
                            }
                            Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are logged per batch, as in the other cascade methods, so one bad
                        // batch does not stop the rest.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    }
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 删除:申请单
        /// </summary>
        /// <param name="c">连接</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ProcessAccountBatches(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
                {
                    #region SQL
                    // Removes A_App rows whose ItemUUID belongs to an A_AppItem row with a
                    // PlanUUID in the batch. The A_AppItem rows themselves are only read here.
                    string t_Sql = @"
delete from A_App where A_App.ItemUUID in (
  Select A_AppItem.UUID from A_AppItem where A_AppItem.PlanUUID in  @PlanUUIDS
)
";
                    #endregion
                    try
                    {
                        if (c2 != null && c2.Any())
                        {
                            // The template is still intact at this point, because each batch
                            // declares its own copy of the SQL text.
                            t_Sql = t_Sql.Replace("@PlanUUIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                            System.Data.Common.DbCommand t_Command = null;
                            lock (objCommand)
                            {
                                t_Command = c.CreateCommand();
                                t_Command.CommandText = t_Sql;
                            }
                            Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                        }
                    }
                    catch (Exception e)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    }
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 删除:传真书
        /// </summary>
        /// <param name="c">连接</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ProcessCheckBatches(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
                {
                    #region SQL
                    // Removes A_AppFaximile rows three levels down. A_AppItem rows are matched by
                    // PlanUUID, then the A_App rows under those items, then the faximile rows
                    // sharing their ItemUUID.
                    string t_Sql = @"
delete from A_AppFaximile where A_AppFaximile.ItemUUID in (
  select A_App.ItemUUID from A_App where A_App.ItemUUID in (
    Select A_AppItem.UUID from A_AppItem where A_AppItem.PlanUUID in @PlanUUIDS
  )
) 
";
                    #endregion
                    try
                    {
                        if (c2 != null && c2.Any())
                        {
                            t_Sql = t_Sql.Replace("@PlanUUIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                            System.Data.Common.DbCommand t_Command = null;
                            lock (objCommand)
                            {
                                t_Command = c.CreateCommand();
                                t_Command.CommandText = t_Sql;
                            }
                            Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                        }
                    }
                    catch (Exception e)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    }
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 删除:新增计划
        /// </summary>
        /// <param name="c">连接</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ProcessFolderBatches(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
                {
                    #region SQL
                    // Removes B_FinalPlan rows that refer directly to the plans by PlanUUID.
                    string t_Sql = @"
delete from B_FinalPlan where PlanUUID in @PlanUUIDS
";
                    #endregion
                    try
                    {
                        if (c2 != null && c2.Any())
                        {
                            t_Sql = t_Sql.Replace("@PlanUUIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                            System.Data.Common.DbCommand t_Command = null;
                            lock (objCommand)
                            {
                                t_Command = c.CreateCommand();
                                t_Command.CommandText = t_Sql;
                            }
                            Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                        }
                    }
                    catch (Exception e)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    }
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
     
        /// <summary>
        /// 删除:续费书(部分登陆PlanUUID非空,部分登陆PlanID非空)
        /// </summary>
        /// <param name="c">连接</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ProcessItemBatches(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
                {
                    #region SQL
                    // Removes V_TrancheDetail rows whose RenewUUID names a V_Renew row with a
                    // PlanUUID in the batch.
                    string t_Sql = @"
delete from V_TrancheDetail where RenewUUID in (
  Select UUID from V_Renew where PlanUUID in @PlanUUIDS
)
";
                    #endregion
                    try
                    {
                        if (c2 != null && c2.Any())
                        {
                            t_Sql = t_Sql.Replace("@PlanUUIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                            System.Data.Common.DbCommand t_Command = null;
                            lock (objCommand)
                            {
                                t_Command = c.CreateCommand();
                                t_Command.CommandText = t_Sql;
                            }
                            Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                        }
                    }
                    catch (Exception e)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    }
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 删除:续费书明细
        /// </summary>
        /// <param name="c">连接</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ProcessRelationBatches(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
                {
                    #region SQL
                    // Unlike the other cascades, this chain joins on ID columns. V_Renew rows are
                    // matched by PlanID, V_RenewDetail rows by RenewID, and V_RenewSchemeDetail
                    // rows by RenewDetailID. The placeholder is therefore @PlanIDS.
                    string t_Sql = @"
delete from V_RenewSchemeDetail where RenewDetailID in (
	select ID from V_RenewDetail RenewDetailTable where RenewDetailTable.RenewID in (
      Select ID from V_Renew where PlanID in @PlanIDS
    )
)";
                    #endregion
                    try
                    {
                        if (c2 != null && c2.Any())
                        {
                            // The Replace literal here is @PlanIDS, matching this template's
                            // placeholder. Reusing @PlanUUIDS from the other methods would leave
                            // the placeholder unreplaced.
                            t_Sql = t_Sql.Replace("@PlanIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                            System.Data.Common.DbCommand t_Command = null;
                            lock (objCommand)
                            {
                                t_Command = c.CreateCommand();
                                t_Command.CommandText = t_Sql;
                            }
                            Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                        }
                    }
                    catch (Exception e)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    }
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        /// <summary>
        /// 删除:续费书(部分登陆PlanUUID非空,部分登陆PlanID非空)
        /// </summary>
        /// <param name="c">连接</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ProcessTaskBatches(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
                {
                    #region SQL
                    // Removes V_RenewWorkPackDetail rows in two steps: it finds the
                    // V_RenewWorkPack rows of the V_Renew rows that match by PlanUUID, then
                    // deletes the details of those work packs.
                    string t_Sql = @"
delete from V_RenewWorkPackDetail where RenewWorkPackID in (
  Select UUID from V_RenewWorkPack where RenewID in (
    Select UUID from V_Renew where PlanUUID in @PlanUUIDS
  )
)
";
                    #endregion
                    try
                    {
                        if (c2 != null && c2.Any())
                        {
                            t_Sql = t_Sql.Replace("@PlanUUIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                            System.Data.Common.DbCommand t_Command = null;
                            lock (objCommand)
                            {
                                t_Command = c.CreateCommand();
                                t_Command.CommandText = t_Sql;
                            }
                            Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                        }
                    }
                    catch (Exception e)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    }
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 删除:续费书明细
        /// </summary>
        /// <param name="c">连接</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ProcessLogBatches(System.Data.Common.DbConnection c, System.Collections.Generic.List<long> d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(d, Editor.Domain.Config.EditorConfig.TaskCount), (c2) =>
                {
                    #region SQL
                    // Removes V_RenewWorkPackSchemeDetail rows four levels below V_Renew. The
                    // chain runs from V_Renew by PlanUUID to V_RenewWorkPack, then to
                    // V_RenewWorkPackDetail, then to the scheme details.
                    string t_Sql = @"
delete from V_RenewWorkPackSchemeDetail where RenewWorkPackDetailID in (
  select UUID from V_RenewWorkPackDetail where RenewWorkPackID in (
    Select UUID from V_RenewWorkPack where RenewID in (
      Select UUID from V_Renew where PlanUUID in @PlanUUIDS
    )
  )
)";
                    #endregion
                    try
                    {
                        if (c2 != null && c2.Any())
                        {
                            t_Sql = t_Sql.Replace("@PlanUUIDS", Editor.BLL.StringHelper.KWSql.NumberSqlIn(c2, true));
                            System.Data.Common.DbCommand t_Command = null;
                            lock (objCommand)
                            {
                                t_Command = c.CreateCommand();
                                t_Command.CommandText = t_Sql;
                            }
                            Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_Command);
                        }
                    }
                    catch (Exception e)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                    }
                });
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion
     
        /// <summary>
        /// 执行修改
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">保存项</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private bool UpdatePlans(System.Data.Common.DbConnection c, Editor.Domain.Common.Upload.UploadSaveItem d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }
                Editor.Domain.CommEnum.EUploadDataType dataType = Editor.Domain.CommEnum.EUploadDataType.Plan;
                System.Data.Common.DbCommand t_update_command = null;
                if (updateCommands.ContainsKey(dataType))
                {
                    t_update_command = updateCommands[dataType];
                }
                else
                {
                    // The plan update command sits under the Plan key of updateCommands.
                    // UpdateAccounts stores its command under the Account key of the same
                    // dictionary, so the two never pick up each other's command.
                    t_update_command = Factory.DalFactory.EditorDB.Plan.GetUploadUpdateCommand(c, 0);
                    updateCommands[dataType] = t_update_command;
                }
                // Each item is marked modified, then the update runs with only UUID set. Unlike
                // SaveAddPlans, the item's ID is not passed.
                foreach (var t_Value in d.Items)
                {
                    mTreeModify.SetPlanModify(t_Value.UUID);
                    Factory.DalFactory.EditorDB.Plan.SetParameter(t_update_command, "UUID", t_Value.UUID);
                    Factory.DalFactory.EditorDB.Plan.ExecuteNonQuery(t_update_command);
                }
                // True once every item has run; an empty list also returns true.
                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        #endregion

        #region 检查本地

        /// <summary>
        /// 检查本地
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void RunPostUploadTasks()
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                // The three sync tasks start only when the upload check found an Account entry.
                // Other data types in checkResult do not trigger them.
                var t_UploadDataType = Editor.Domain.CommEnum.EUploadDataType.Account;
                if (checkResult.Result.ContainsKey(t_UploadDataType))
                {
                    // The three sync calls run concurrently in no fixed order, and this method
                    // waits until all three return. An exception escaping any of them surfaces
                    // here as an AggregateException and is logged.
                    System.Threading.Tasks.Parallel.Invoke(() =>
                    {
                        StartPlanSync();
                    },
                    () =>
                    {
                        StartWindowsSync();
                    },
                    () =>
                    {
                        StartGuidesSync();
                    });
                }
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ExecuteNoOpA()
        {
            try
            {
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ExecuteNoOpB()
        {
            try
            {
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 检查资料变化
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void QueueAccountTask()
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                // Only account changes tagged Update are considered here. The guard below returns
                // unless checkResult holds a non-null Account entry that contains an Update list
                // with at least one element.
                var eUploadDataType = Editor.Domain.CommEnum.EUploadDataType.Account;
                var t_ETagType = Editor.Domain.CommEnum.ETagType.Update;
                if (checkResult.Result[eUploadDataType] == null || (!checkResult.Result[eUploadDataType].ContainsKey(t_ETagType)) || checkResult.Result[eUploadDataType][t_ETagType].Count == 0)
                {
                    return;
                }
                // The account is looked up by taskCommand.Key and handed to uploadQueue through
                // AsynAddTask, which runs HandleUploadResult with it as the argument.
                var accountInfo = Editor.BLL.EditorDB.BAccount.GetByAccountID(this.taskCommand.Key);
                uploadQueue.AsynAddTask(HandleUploadResult, accountInfo);
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 检查资料修改
        /// </summary>
        /// <param name="c"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void HandleUploadResult(object c)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return;
                }
                var t_UploadDataType = Editor.Domain.CommEnum.EUploadDataType.Account;
                var t_ETagType = Editor.Domain.CommEnum.ETagType.Update;
                // The queued argument is cast with as, so any argument that is not an MAccount
                // arrives at UpdateAccount as null.
                var t_AccountInfo = c as Editor.Domain.EditorDB.MAccount;
                var t_UploadDataResult = uploadService.UpdateAccount(t_AccountInfo);
                // Successful items are wrapped in one save item tagged Account and Update and
                // queued for saving. When such an item is passed to DispatchAccountSave, it is
                // routed to UpdateAccounts.
                if (t_UploadDataResult.SuccessItems != null && t_UploadDataResult.SuccessItems.Count > 0)
                {
                    var saveItem = new Editor.Domain.Common.Upload.UploadSaveItem();
                    saveItem.UploadDataType = t_UploadDataType;
                    saveItem.TagType = t_ETagType;
                    saveItem.Items = t_UploadDataResult.SuccessItems;
                    this.EnqueueSaveItem(saveItem);
                }
                // Each failed item first advances currentIndex, then is reported. For example,
                // with currentIndex at 5 and two errors, the reports carry 6 and then 7, each
                // against totalCount.
                if (t_UploadDataResult.ErrorItems != null && t_UploadDataResult.ErrorItems.Count > 0)
                {
                    foreach (var t_Value in t_UploadDataResult.ErrorItems)
                    {
                        Pro.Common.MyTools.CountIncrement(ref this.currentIndex);
                        ReportErrorProgress(t_UploadDataType, t_Value);
                    }
                }
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        #endregion

        #region 保存数据

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">保存项</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private bool DispatchAccountSave(System.Data.Common.DbConnection c, Editor.Domain.Common.Upload.UploadSaveItem d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }
                // Account save items use the same tag routing as plans. Only Update does database
                // work; Add and Delete go to methods that do nothing.
                switch (d.TagType)
                {
                    case Editor.Domain.CommEnum.ETagType.Add:
                        {
                            // SkipAddPlans returns true without any SQL, so account Add items
                            // count as saved.
                            return this.SkipAddPlans(c, d);
                        }
                    case Editor.Domain.CommEnum.ETagType.Update:
                        {
                            return this.UpdateAccounts(c, d);
                        }
                    case Editor.Domain.CommEnum.ETagType.Delete:
                        {
                            return this.SkipDeletePlans(c, d);
                        }
                    default: return false;
                }
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 执行新增
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">保存项</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private bool SkipAddPlans(System.Data.Common.DbConnection c, Editor.Domain.Common.Upload.UploadSaveItem d)
        {
            // Always reports success and never uses c or d.
            return true;
        }

        /// <summary>
        /// 执行删除
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">保存项</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private bool SkipDeletePlans(System.Data.Common.DbConnection c, Editor.Domain.Common.Upload.UploadSaveItem d)
        {
            // Always reports success without touching the database, so account Delete items count
            // as saved.
            return true;
        }

        /// <summary>
        /// 执行修改
        /// </summary>
        /// <param name="c">连接</param>
        /// <param name="d">保存项</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private bool UpdateAccounts(System.Data.Common.DbConnection c, Editor.Domain.Common.Upload.UploadSaveItem d)
        {
            try
            {
                if (this.taskCommand.IsCancel || this.taskCommand.IsComplate)
                {
                    return false;
                }
                Editor.Domain.CommEnum.EUploadDataType dataType = Editor.Domain.CommEnum.EUploadDataType.Account;
                System.Data.Common.DbCommand t_update_command = null;
                if (updateCommands.ContainsKey(dataType))
                {
                    t_update_command = updateCommands[dataType];
                }
                else
                {
                    // The account update command is built from the first connection passed in and
                    // cached under the Account key. It never shares a slot with the Plan update
                    // command.
                    t_update_command = Factory.DalFactory.EditorDB.Account.GetUploadUpdateCommand(c, 0);
                    updateCommands[dataType] = t_update_command;
                }
                // Only the first item's UUID is used, and the command runs once whatever the item
                // count. An empty Items list throws on index 0, is logged, and yields false.
                Factory.DalFactory.EditorDB.Account.SetParameter(t_update_command, "UUID", d.Items[0].UUID);
                Factory.DalFactory.EditorDB.Account.ExecuteNonQuery(t_update_command);
                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        #region 队列

        /// <summary>
        /// 设置保存队列数据
        /// </summary>
        /// <param name="c">保存项</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void EnqueueSaveItem(Editor.Domain.Common.Upload.UploadSaveItem c)
        {
            // A null item is still added to saveQueue but is not counted in mSaveWorkedCount.
            if (c != null)
            {
                // Interlocked keeps the count exact when handlers on uploadQueue threads enqueue
                // items at the same time.
                System.Threading.Interlocked.Increment(ref this.mSaveWorkedCount);
            }
            this.saveQueue.Add(c);
        }
        #endregion

        #endregion

        #region 其他方法

        /// <summary>
        /// 获得上传总数
        /// </summary>
        /// <param name="c">数据项</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private int GetWorkedTotalCount(Editor.Domain.Common.Upload.UploadCheckResult c)
        {
            try
            {
                int total = 0;
                // Sums the list counts over every data type and every tag. For example, Plan with
                // Add 3 and Delete 2 plus Account with Update 1 gives 6.
                foreach (var item in c.Result)
                {
                    int totalTag = 0;
                    foreach (var item2 in item.Value)
                    {
                        totalTag += item2.Value.Count;
                    }
                    total += totalTag;
                }
                return total;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                // Any exception gives 0 for the whole total, not a partial sum. This includes a
                // null c and a null list inside Result.
                return 0;
            }
        }

        /// <summary>
        /// 报告变化
        /// </summary>
        /// <param name="c">上传类型枚举</param>
        /// <param name="d">错误项</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ReportErrorProgress(Editor.Domain.CommEnum.EUploadDataType c, Editor.Domain.Common.Upload.UploadWorkErrorItem d)
        {
            // currentIndex is read once into a local, so the value reported and the value stored
            // in reportedIndex agree even if other threads advance the counter meanwhile.
            try
            {
                //累计进度
                int t_SuccessWorkedCount = this.currentIndex;
                //获得上传项
                var t_UploadItem = new Editor.Domain.Common.Upload.UploadWorkProgressItem();
                // The error report is tagged with c, the upload type being processed, while
                // ErrorData.DataType is copied from the failed item itself.
                t_UploadItem.DataType = c;
                t_UploadItem.isError = true;
                // A new error object is built and four fields are copied into it. Later changes to
                // d therefore do not alter what was reported.
                t_UploadItem.ErrorData = new Editor.Domain.Common.Upload.UploadWorkErrorItem();
                t_UploadItem.ErrorData.DataType = d.DataType;
                t_UploadItem.ErrorData.Desc = d.Desc;
                t_UploadItem.ErrorData.Name = d.Name;
                t_UploadItem.ErrorData.Code = d.Code;
                //报告进度
                this.taskCommand.ReportValue(t_SuccessWorkedCount, this.totalCount, t_UploadItem);
                //保存
                this.reportedIndex = t_SuccessWorkedCount;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 报告变化
        /// </summary>
        /// <param name="c">上传类型枚举</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
       private void ReportProgressChanged(Editor.Domain.CommEnum.EUploadDataType c)
        {
            // Same snapshot of currentIndex as in ReportErrorProgress, so the reported value and
            // reportedIndex match.
            try
            {
                //累计进度
                int t_SuccessWorkedCount = this.currentIndex;
                //获得上传项
                var t_UploadItem = new Editor.Domain.Common.Upload.UploadWorkProgressItem();
                t_UploadItem.DataType = c;
                // isError is left null here, while ReportErrorProgress sets it to true. This keeps
                // plain progress reports apart from error reports, and no ErrorData is attached.
                t_UploadItem.isError = null;
                //报告进度
                this.taskCommand.ReportValue(t_SuccessWorkedCount, this.totalCount, t_UploadItem);
                //保存
                this.reportedIndex = t_SuccessWorkedCount;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion
    }
}
