/*
 * Pastes copied or cut plans inside one database transaction, then rechecks the pasted plans'
 * local validation status before committing. Each method opens the writer transaction and creates
 * a grid index, a tree node and a tree edit status factory. These are shared by the copy or move
 * step and by the parallel recheck, so everything commits together or the database rolls back. The
 * plan indexes are split by EditorConfig.TaskCount and handled with Parallel.ForEach. Each chunk
 * loads its plans, revalidates fields, normalises Regions, marks the edit tag and writes Regions,
 * Tag and LocalStatus back. The duplicate check runs last, before commit, when
 * EditorConfig.IgnoreRepeatCheck is 0.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Pro.Common;
using Editor.Domain.Common;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Model;
using Editor.Domain.EditorDB;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.Error;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.DalInterface.EditorDB;
using System.Threading.Tasks;
using System.Data.Common;
using Pro.QH360API.Services;
using System.Collections.Concurrent;
using Pro.QH360API.Model.Response.CampaignResponse;
using CsvHelper.Configuration;

namespace Editor.BLL.EditorDB
{
    public partial class BPlan
    {
        #region 事物

        /// <summary>
        /// Copies the rows for every selected index, then revalidates Name, an empty Negative and
        /// Regions on the plans loaded by those indexes. Returns true only when nothing was
        /// cancelled or failed and the database and the three factories were committed. A cancel
        /// seen at the start returns false before any work; the finally block still releases the
        /// writer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCopiedPlans(TaskCommand c, DBKey d, CopyCutPasteModel e)
        {
            var _DBHelper = new DBHelper(d);
            // The transaction is opened before the try block, so every copy and status write below
            // goes through this one connection and a single Rollback covers all of it.
            _DBHelper.BeginTransaction();
            // Changes queued on these three factories are committed only after the database commit
            // at the end; on any failure path they are never committed.
            var _GridAgent = new GridIndexFactory(d);
            var _TreeAgent = new TreeNodeFactory(d);
            var _TreeStatus = new TreeEditStatusFactory(d);
            try
            {
                if (c.IsCancel)
                {
                    return false;
                }

                var _SelectColumns = new[] { new SqlColumn() { ColumnName = JW_Plan.Name, TableName = JW_Plan.TableName }, new SqlColumn() { ColumnName = JW_Plan.Negative, TableName = JW_Plan.TableName }, 
                    new SqlColumn() { ColumnName = JW_Plan.Regions, TableName = JW_Plan.TableName } };
                // Only these columns are written back for each plan; Name and Negative are
                // validated but their values are not changed, so they are not in this list.
                var _UpdateColumns = new[] { JW_Plan.Regions, JW_Plan.Tag, JW_Plan.LocalStatus };

                // Progress is counted in plan indexes: each finished chunk adds its own count, so
                // with 250 indexes the reported value reaches 250 of 250 once every chunk is done.
                var _TaskTotalCount = e.Indexs.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                // The copies are made first (BPlan.PasteRowsWorker's PasteRows: each plan with its groups as new
                // rows); the recheck below runs over the source plans.
                var _Copy = new PasteCutTaskState() { _TaskResult = true, _TaskTotalCount = _TaskTotalCount, DeleteContext = new DeleteTaskContext() { aComm = c, _DBHelper = _DBHelper, _GridAgent = _GridAgent, _TreeAgent = _TreeAgent, aKey = d, _TreeStatus = _TreeStatus } };
                // PasteRows runs over the same chunks and shares the DBHelper, factories, key and
                // task command through DeleteContext; its outcome is read from _Copy._TaskResult
                // once every chunk has finished.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(e.Indexs, EditorConfig.TaskCount), _Copy.PasteRows);
                // The recheck below still runs when the copy reported failure; the flag keeps that
                // failure so the transaction is rolled back after the recheck.
                _TaskResult = _Copy._TaskResult;
                // Each chunk is a list of plan indexes; its plans are loaded, checked and written
                // on the shared connection.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(e.Indexs, EditorConfig.TaskCount), taskUuid =>
                   {
                       try
                       {
                           string ValidColumn;
                           LocalStatusModel _ErrorModel;
                           DateTime _UpdateTime = DateTime.Now;

                           // Matches a status entry that records a Negative error; it is used to
                           // avoid repeating the Negative check when such an entry already exists.
                           Predicate<LocalStatusModel> isNegativeEmpty = (item) =>
                           {
                               return item.ErrorCode != 0 && item.ColumnName == JW_Plan.Negative;
                           };
                           var plans = GetList(_DBHelper.Conn, taskUuid);
                           foreach (var plan in plans)
                           {
                               // The status read with a null column comes first. If it already
                               // holds a Name error, that error is kept and Name is not
                               // revalidated; otherwise the Name-specific status replaces it and
                               // decides whether Name is checked.
                               _ErrorModel = GetLocalStatus(plan, null);
                               if (_ErrorModel != null)
                               {
                                   bool skip = false;
                                   if (_ErrorModel.ErrorCode != 0)
                                   {
                                       if (_ErrorModel.ColumnName == JW_Plan.Name)
                                       {
                                           skip = true;
                                       }
                                   }
                                   if (!skip)
                                   {
                                       _ErrorModel = GetLocalStatus(plan, JW_Plan.Name);
                                   }
                               }

                               // Name is checked when no status was found or its ErrorCode is 0; a
                               // pass clears the Name status and a failure stores it, and either
                               // way the plan's UUID is added to the tree edit status.
                               if (_ErrorModel == null || _ErrorModel.ErrorCode == 0)
                               {
                                   ValidColumn = JW_Plan.Name;
                                   ValidResult v = PlanNameValidate.Validate(plan.Name);
                                   if (!v.IsError)
                                   {
                                       DeleteLocalStatus(plan, ValidColumn);
                                       _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                   }
                                   else
                                   {
                                       UpdateLocalStatus(plan, ValidColumn, v);
                                       _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                   }
                               }

                               // Only a null or empty Negative is validated here; a non-empty
                               // Negative keeps its status. When _ErrorModel shows no error, an
                               // existing Negative error entry skips the check. When _ErrorModel
                               // holds an error, such as a kept Name error, the check runs
                               // regardless.
                               if (string.IsNullOrEmpty(plan.Negative))
                               {
                                   bool skip = false;
                                   if (_ErrorModel == null || _ErrorModel.ErrorCode == 0)
                                   {
                                       var Errors = GetLocalStatusList(plan);
                                       if (Errors.Exists(isNegativeEmpty))
                                       {
                                           skip = true;
                                       }
                                   }
                                   if (!skip)
                                   {
                                       ValidColumn = JW_Plan.Negative;
                                       ValidResult v = PlanNegativeValidate.Validate(d, plan.Negative, plan.ExactNegative);
                                       if (!v.IsError)
                                       {
                                           DeleteLocalStatus(plan, ValidColumn);
                                           _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                       }
                                       else
                                       {
                                           UpdateLocalStatus(plan, ValidColumn, v);
                                           _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                       }
                                   }
                               }

                               // Empty Regions are left alone. The unChoseArea value is only
                               // re-stored with its Regions status cleared; any other value is
                               // normalised and then validated.
                               if (!string.IsNullOrEmpty(plan.Regions))
                               {
                                   if (!plan.Regions.Equals(unChoseArea))
                                   {
                                       ValidColumn = JW_Plan.Regions;
                                       // Iterating a ToList copy lets areas change inside the
                                       // loop. For a level-0 region, its areacode is removed, and
                                       // the looked-up code is added at the end unless the parent
                                       // code is listed. If region 1001 has areacode 1001, level 0
                                       // and parent 10, then [10, 1001] becomes [10] and [1001]
                                       // ends as [1001].
                                       var areas = JsonHelper.Deserialize<List<long>>(plan.Regions);
                                       if (areas != null)
                                           foreach (var areaCode in areas.ToList())
                                           {
                                               var areaItem = RegionFactory.GetRegionByAreaCode(areaCode);
                                               if (areaItem != null && areaItem.arealevel == 0)
                                               {
                                                   areas.Remove(areaItem.areacode);
                                                   if (!areas.Contains(areaItem.parentareacode))
                                                   {
                                                       areas.Add(areaCode);
                                                   }
                                               }
                                           }
                                       // A null or empty list leaves Regions as it was read. A
                                       // list holding code 1 is replaced by unChoseArea, and any
                                       // other list is serialized back.
                                       if (areas != null && areas.Count > 0)
                                       {
                                           if (areas.Contains(1L))
                                           {
                                               plan.Regions = unChoseArea;
                                           }
                                           else
                                           {
                                               plan.Regions = JsonHelper.SerializeObject(areas);
                                           }
                                       }

                                       // Region validation follows IgnoreRepeatCheck: 0 runs it,
                                       // while 1 and any other value skip it. An exception here is
                                       // logged and swallowed, so the plan is still saved with its
                                       // normalised Regions.
                                       try
                                       {
                                           if (EditorConfig.IgnoreRepeatCheck == 1)
                                           {
                                               //Do nothing
                                           }
                                           else if (EditorConfig.IgnoreRepeatCheck == 0)
                                           {
                                               var v = PlanRegionValidate.Validate(plan.Regions);
                                               if (!v.IsError)
                                               {
                                                   DeleteLocalStatus(plan, ValidColumn);
                                                   _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                               }
                                               else
                                               {
                                                   UpdateLocalStatus(plan, ValidColumn, v);
                                                   _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                               }
                                           }
                                       }
                                       catch (Exception Err)
                                       {
                                           ServiceLocator.GetLogParent().Print.Error(Err);
                                       }
                                   }
                                   else
                                   {
                                       // Regions already equal unChoseArea: any Regions status is
                                       // cleared without running the validator.
                                       plan.Regions = unChoseArea;
                                       ValidColumn = JW_Plan.Regions;
                                       DeleteLocalStatus(plan, ValidColumn);
                                       _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                   }
                               }

                               // Every loaded plan gets its Tag passed through
                               // SetSettingEditStatus, whether or not any check ran.
                               plan.Tag = EditorStatusHelper.SetSettingEditStatus(plan.Tag);
                           }
                           // Writes happen only after the whole chunk is processed, so an
                           // exception inside the loop leaves none of this chunk's plans written;
                           // only the three update columns are sent.
                           plans.ForEach(m => UpdateByColumns(_DBHelper.Conn, m, _UpdateColumns));
                           // The lock on the task command serialises changes to the counter shared
                           // by all chunks.
                           lock (c)
                           {
                               _TaskCurrentCount += taskUuid.Count;
                           }
                           c.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                       }
                       catch (Exception)
                       {
                           // The flag is cleared and the exception rethrown. Parallel.ForEach then
                           // ends with an AggregateException that reaches the outer catch, which
                           // rolls back and returns false.
                           _TaskResult = false;
                           throw;
                       }
                       finally { }
                   });
                // This check covers a cancel during the work and a failure reported by PasteRows,
                // since an exception in the recheck has already left through the outer catch.
                if (c.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // The duplicate check runs on the open connection inside the transaction, after
                // all chunks, so it sees every copied and rechecked plan.
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    BPlan.RepeatValid(_DBHelper.Conn);
                }

                // The database commits first; the grid, tree and edit-status factories commit only
                // after it succeeds.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including the AggregateException from the recheck, rolls back the
                // transaction and is logged; the factories are not committed.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // The writer is released on every path, including the early return on cancel.
                _DBHelper.ReleaseWriter();
            }

        }

        /// <summary>
        /// Moves the selected plans with LocalPasteDataRequest, then rechecks Negative and Regions
        /// on the plans loaded by the same indexes. It uses the same transaction, factories,
        /// progress counting and commit order as PasteCopiedPlans. Name is not revalidated here,
        /// and a field is checked only when its current status holds no error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCutPlans(TaskCommand c, DBKey d, CopyCutPasteModel e)
        {
            var _DBHelper = new DBHelper(d);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(d);
            var _TreeAgent = new TreeNodeFactory(d);
            var _TreeStatus = new TreeEditStatusFactory(d);
            try
            {
                if (c.IsCancel)
                {
                    return false;
                }

                var _SelectColumns = new[] { new SqlColumn() { ColumnName = JW_Plan.Name, TableName = JW_Plan.TableName }, new SqlColumn() { ColumnName = JW_Plan.Negative, TableName = JW_Plan.TableName }, 
                    new SqlColumn() { ColumnName = JW_Plan.Regions, TableName = JW_Plan.TableName } };
                var _UpdateColumns = new[] { JW_Plan.Regions, JW_Plan.Tag, JW_Plan.LocalStatus };

                var _TaskTotalCount = e.Indexs.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                // The plans are moved first (BPlan.WordModelLocalPaste's LocalPasteDataRequest: each plan with its
                // groups copied as new rows, the source removed or tagged deleted).
                _TaskResult = LocalPasteDataRequest(c, _DBHelper, d, e.Indexs, _GridAgent, _TreeAgent, _TreeStatus);
                // The move runs on the whole index list before this parallel recheck. A false
                // result stays in _TaskResult, because the chunks can only clear the flag, and it
                // causes a rollback after the recheck.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(e.Indexs, EditorConfig.TaskCount), taskUuid =>
                {
                    try
                    {
                        string ValidColumn;
                        LocalStatusModel _ErrorModel;
                        DateTime _UpdateTime = DateTime.Now;

                        Predicate<LocalStatusModel> isNegativeEmpty = (item) =>
                        {
                            return item.ErrorCode != 0 && item.ColumnName == JW_Plan.Negative;
                        };
                        var plans = GetList(_DBHelper.Conn, taskUuid);
                        foreach (var plan in plans)
                        {
                            // Negative is considered only when it is not null. A Negative error
                            // found by the null-column lookup is kept; otherwise the
                            // Negative-specific status is read.
                            if (plan.Negative != null)
                            {
                                _ErrorModel = GetLocalStatus(plan, null);
                                if (_ErrorModel != null)
                                {
                                    bool skip = false;
                                    if (_ErrorModel.ErrorCode != 0)
                                    {
                                        if (_ErrorModel.ColumnName == JW_Plan.Negative)
                                        {
                                            skip = true;
                                        }
                                    }
                                    if (!skip)
                                    {
                                        _ErrorModel = GetLocalStatus(plan, JW_Plan.Negative);
                                    }
                                }
                                // The validator runs only for an empty Negative with no error
                                // status and no existing Negative error entry; unlike the copy
                                // path, an error on another column does not force the check.
                                if (string.IsNullOrEmpty(plan.Negative) && (_ErrorModel == null || _ErrorModel.ErrorCode == 0))
                                {
                                    bool skip = false;
                                    var Errors = GetLocalStatusList(plan);
                                    if (Errors.Exists(isNegativeEmpty))
                                    {
                                        skip = true;
                                    }
                                    if (!skip)
                                    {
                                        ValidColumn = JW_Plan.Negative;
                                        ValidResult v = PlanNegativeValidate.Validate(d, plan.Negative, plan.ExactNegative);
                                        if (!v.IsError)
                                        {
                                            DeleteLocalStatus(plan, ValidColumn);
                                            _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                        }
                                        else
                                        {
                                            UpdateLocalStatus(plan, ValidColumn, v);
                                            _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                        }
                                    }
                                }
                            }

                            // Regions is handled only when not null and only when its status holds
                            // no error, so a plan whose Regions already carries an error keeps
                            // both value and status. An empty string is not excluded here, unlike
                            // the copy path.
                            if (plan.Regions != null)
                            {
                                _ErrorModel = GetLocalStatus(plan, null);
                                if (_ErrorModel != null)
                                {
                                    bool skip = false;
                                    if (_ErrorModel.ErrorCode != 0)
                                    {
                                        if (_ErrorModel.ColumnName == JW_Plan.Regions)
                                        {
                                            skip = true;
                                        }
                                    }
                                    if (!skip)
                                    {
                                        _ErrorModel = GetLocalStatus(plan, JW_Plan.Regions);
                                    }
                                }
                                if (_ErrorModel == null || _ErrorModel.ErrorCode == 0)
                                {
                                    if (!plan.Regions.Equals(unChoseArea))
                                    {
                                        ValidColumn = JW_Plan.Regions;
                                        // Same normalisation as the copy path: level-0 codes are
                                        // dropped when their parent is listed, and a list holding
                                        // code 1 becomes unChoseArea.
                                        var areas = JsonHelper.Deserialize<List<long>>(plan.Regions);
                                        if (areas != null)
                                            foreach (var areaCode in areas.ToList())
                                            {
                                                var areaItem = RegionFactory.GetRegionByAreaCode(areaCode);
                                                if (areaItem != null && areaItem.arealevel == 0)
                                                {
                                                    areas.Remove(areaItem.areacode);
                                                    if (!areas.Contains(areaItem.parentareacode))
                                                    {
                                                        areas.Add(areaCode);
                                                    }
                                                }
                                            }
                                        if (areas != null && areas.Count > 0)
                                        {
                                            if (areas.Contains(1L))
                                            {
                                                plan.Regions = unChoseArea;
                                            }
                                            else
                                            {
                                                plan.Regions = JsonHelper.SerializeObject(areas);
                                            }
                                        }

                                        try
                                        {
                                            // As in the copy path, only an IgnoreRepeatCheck of 0
                                            // runs the validator, and an exception is logged
                                            // without stopping the plan's save.
                                            if (EditorConfig.IgnoreRepeatCheck == 1)
                                            {
                                                //Do nothing
                                            }
                                            else if (EditorConfig.IgnoreRepeatCheck == 0)
                                            {
                                                var v = PlanRegionValidate.Validate(plan.Regions);
                                                if (!v.IsError)
                                                {
                                                    DeleteLocalStatus(plan, ValidColumn);
                                                    _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                                }
                                                else
                                                {
                                                    UpdateLocalStatus(plan, ValidColumn, v);
                                                    _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                                }
                                            }
                                        }
                                        catch (Exception Err)
                                        {
                                            ServiceLocator.GetLogParent().Print.Error(Err);
                                        }
                                    }
                                    else
                                    {
                                        // Regions already equal unChoseArea: the Regions status is
                                        // cleared and the validator is not run.
                                        plan.Regions = unChoseArea;
                                        ValidColumn = JW_Plan.Regions;
                                        DeleteLocalStatus(plan, ValidColumn);
                                        _TreeStatus.Add(EDataType.Plan, plan.UUID);
                                    }
                                }
                            }

                            // Every loaded plan gets its Tag updated, including plans whose checks
                            // were skipped.
                            plan.Tag = EditorStatusHelper.SetSettingEditStatus(plan.Tag);
                        }
                        // The chunk's plans are written only after the loop, using the same three
                        // columns as the copy path.
                        plans.ForEach(m => UpdateByColumns(_DBHelper.Conn, m, _UpdateColumns));
                        lock (c)
                        {
                            _TaskCurrentCount += taskUuid.Count;
                        }
                        c.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                    catch (Exception ex)
                    {
                        // Unlike the copy path, the exception is logged and not rethrown. The
                        // other chunks keep running, and their writes stay in the transaction
                        // until the rollback below.
                        _TaskResult = false;
                        ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                    finally { }
                });
                // A failed move, a failed chunk or a cancel all roll back here.
                if (c.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // The duplicate check runs inside the transaction after all chunks, and only when
                // IgnoreRepeatCheck is 0.
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    BPlan.RepeatValid(_DBHelper.Conn);
                }

                // The factories commit only after the database commit has succeeded.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // An exception here rolls back the transaction and is logged, and the method
                // returns false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // The writer is released on every path, including the early return on cancel.
                _DBHelper.ReleaseWriter();
            }

        }

        #endregion
    }
}
