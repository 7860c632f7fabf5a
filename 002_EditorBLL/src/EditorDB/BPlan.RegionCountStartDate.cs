/*
 * Applies one bulk edit to many rows of the plan table: adding or removing region codes, replacing
 * the region list outright, or setting a new start date. All three methods follow the same path. A
 * batching helper hands over groups of plan UUIDs, and each UUID is read back through PlanDal with
 * only the columns it needs. The changed row is then checked by a validator, its per-column error
 * list in LocalStatus is merged with the result, and the row is written back with Tag and
 * LastUpdateTime. Progress is reported through aComm, and the plan is recorded in the tree-status
 * factory. Inside each method, the lambdas share a success flag and the progress counters. After
 * the first exception, every later callback does nothing.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using Editor.DalInterface;
using Editor.DalInterface.Basic;
using Editor.DalSQLite;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 推广计划表
    /// </summary>
    public partial class BPlan
    {
        /// <summary>
        /// Edits each selected plan's region list by expanding the all-regions marker, removing
        /// aData.CommonRegionDelete, adding aData.CommonRegionAdd, and de-duplicating. The result
        /// is validated and stored. Where it covers every known region, the unChoseArea value is
        /// stored instead.
        /// </summary>
        public void UpdateRegionCountByAdd(TaskCommand aComm, Factory.DBHelper _DBHelper, PlanRegionEditModel aData, Factory.TreeEditStatusFactory _TreeStatus)
        {


            // ReaderToModel fills only these four columns, so any other MPlan property stays at
            // its default. That is harmless, because the update writes only _UpdateColumns.
            SqlColumn[] _SelectColumns = new SqlColumn[]{
           new SqlColumn(JW_Plan.UUID, JW_Plan.TableName),
           new SqlColumn(JW_Plan.Tag, JW_Plan.TableName),
           new SqlColumn(JW_Plan.Regions, JW_Plan.TableName),
           new SqlColumn(JW_Plan.LocalStatus, JW_Plan.TableName)
         };

            // LastUpdateTime is written but never read. It is set from _UpdateTime rather than
            // taken from the row.
            string[] _UpdateColumns = { JW_Plan.Regions, JW_Plan.LocalStatus, JW_Plan.Tag, JW_Plan.LastUpdateTime };

            // Every known area code. It is used twice: to expand a stored [0] into a real list,
            // and to detect when the edited list covers everything.
            List<long> _AllRegion = Factory.RegionFactory.GetAllRegion().Select(x => x.areacode).ToList();

            // Taken once, so every plan changed in this call gets the same LastUpdateTime.
            DateTime _UpdateTime = DateTime.Now;
            // Captured by both lambdas. The catch block sets it to false, and each later UUID
            // callback and reader row then returns at once. As a result, one failure stops the
            // rest of the run.
            bool _TaskResult = true;
            int _TaskCurrentCount = 0, _TaskTotalCount = 0;


            #region 更新计划

            // The outer callback receives one batch of plan UUIDs at a time. GetCountAndTotalCount
            // assigns both progress counters from that batch before any rows are processed.
            SelectFactory.UpdateTaskForIEnumerableString(aData.CommonPlanAll, aComm, (aTask) =>
            {
                SelectFactory.GetCountAndTotalCount(aTask, out _TaskCurrentCount, out _TaskTotalCount);

                // The highest UUID in the batch is handed to the per-UUID helper together with the
                // callback.
                long lastTaskUuid = aTask.Max(t => t);

                SelectFactory.SelectTaskForIEnumerableString(aData.CommonPlanAll, (taskUuid) =>
                {
                    try
                    {
                        // Checked before any command is built, so a failed or cancelled run skips
                        // the database work for this UUID.
                        if (!_TaskResult) { return; }
                        if (aComm.IsCancel) { return; }

                        List<SqlWhere> wheres = new List<SqlWhere>();
                        SqlWhere where = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                        wheres.Add(where);
                        // All three commands are built anew for each UUID. The update and tag
                        // commands start with UUID 0L and are rebound to each row's UUID before
                        // they run.
                        DbCommand selectCmd = PlanDal.GetSelectCommand(_DBHelper.Conn, wheres, null, null, _SelectColumns);
                        DbCommand updateCmd = PlanDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                        DbCommand tagCmd = PlanDal.GetDefaultTagCommand(_DBHelper.Conn, 0L);

                        // The using block disposes the reader even when a return inside the loop
                        // leaves early.
                        using (DbDataReader dr = PlanDal.ExecuteReader(selectCmd))
                        {
                            if (dr != null)
                            {
                                while (dr.Read())
                                {
                                    // Checked again for every row, so a cancel stops partway
                                    // through a UUID's rows. Rows already written are not undone
                                    // here.
                                    if (!_TaskResult) { return; }
                                    if (aComm.IsCancel) { return; }

                                    MPlan model = new MPlan();
                                    ReaderToModel(dr, model, _SelectColumns);

                                    // A null deserialisation result, as from an empty column,
                                    // becomes an empty list. The later steps therefore never see
                                    // null.
                                    List<long> lstRegions = JsonHelper.Deserialize<List<long>>(model.Regions);
                                    if (lstRegions == null) { lstRegions = new List<long>(); }

                                    // A stored list of exactly [0] stands for all regions. It is
                                    // replaced by every area code so that deletions can remove
                                    // individual codes from it.
                                    if (lstRegions.Count == 1 && lstRegions[0] == 0)
                                    {
                                        lstRegions.Clear();
                                        lstRegions.AddRange(_AllRegion);
                                    }

                                    // Deletions run before additions. A code that appears in both
                                    // lists is therefore removed and then added back, unless the
                                    // parent rule below skips it.
                                    if (lstRegions != null && lstRegions.Count > 0 && aData.CommonRegionDelete != null && aData.CommonRegionDelete.Count > 0)
                                    {
                                        lstRegions.RemoveAll(e => aData.CommonRegionDelete.Contains(e));
                                    }

                                    //新增
                                    if (aData.CommonRegionAdd != null && aData.CommonRegionAdd.Count > 0)
                                    {
                                        foreach (long item in aData.CommonRegionAdd)
                                        {
                                            RegionItem region = Factory.RegionFactory.GetRegionByAreaCode(item);
                                            // A level-1 region is added only when its parent code
                                            // is absent. Other levels are always added. For
                                            // example, with [11, 31], adding level-1 code 1101
                                            // whose parent is 11 is skipped, while level-1 code
                                            // 3201 whose parent 32 is missing is added.
                                            if (region.arealevel != 1 || !lstRegions.Contains(region.parentareacode))
                                            {
                                                //为市 || 省不在列表中
                                                lstRegions.Add(item);
                                            }
                                        }
                                    }

                                    // Additions can repeat codes already present, so duplicates
                                    // are dropped here, before validation and storage.
                                    lstRegions = lstRegions.Distinct().ToList();

                                    // An empty list validates as "". The validated JSON is the
                                    // unsorted list, which can differ from the sorted or
                                    // unChoseArea text that is stored.
                                    string validRegion = "";
                                    if (lstRegions.Count > 0) { validRegion = JsonHelper.SerializeObject(lstRegions); }

                                    const string ValidColumn = "Regions";
                                    // The error, if any, is tagged with column name "Regions" so
                                    // that the merge below can replace only this column's entry.
                                    ValidResult validResult = Validate.PlanRegionValidate.Validate(validRegion);
                                    LocalStatusModel _ErrorModel = null;
                                    if (validResult.IsError)
                                    {
                                        _ErrorModel = new LocalStatusModel();
                                        _ErrorModel.ColumnName = ValidColumn;
                                        _ErrorModel.ErrorCode = validResult.ErrorCode;
                                    }

                                    // LocalStatus holds a JSON list of per-column errors. Entries
                                    // for other columns pass through the merge unchanged.
                                    List<LocalStatusModel> jw_local = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);

                                    // Any older "Regions" entry is always dropped, and the new
                                    // error is appended when validation failed. For example,
                                    // [Regions, Budget] with a valid result becomes [Budget].
                                    if (_ErrorModel != null)
                                    {
                                        if (jw_local == null) { jw_local = new List<LocalStatusModel>(); }
                                        else
                                        {
                                            jw_local.RemoveAll(e => e.ColumnName == ValidColumn);
                                        }
                                        jw_local.Add(_ErrorModel);
                                    }
                                    else if (jw_local != null)
                                    {
                                        jw_local.RemoveAll(e => e.ColumnName == ValidColumn);
                                    }

                                    //LocalStatus
                                    if (jw_local == null || jw_local.Count == 0)
                                    {
                                        model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        model.LocalStatus = JsonHelper.SerializeObject(jw_local);
                                    }

                                    // Only Default is promoted to Update. Any other tag value is
                                    // kept as read.
                                    if (model.Tag == ETagType.Default) { model.Tag = ETagType.Update; }

                                    string strReplaceRegion = "";
                                    if (lstRegions != null && lstRegions.Count > 0)
                                    {
                                        // Sorting gives the stored JSON a stable order whatever
                                        // the order of edits. For example, [31, 11, 44] is stored
                                        // as [11,31,44].
                                        lstRegions.Sort();
                                        strReplaceRegion = JsonHelper.SerializeObject(lstRegions);

                                        //根据地区全选字段判断Regions，保存省去物理地区
                                        var exceptRegions = _AllRegion.Except(lstRegions);
                                        // If no known code is missing from the list, the full list
                                        // is replaced by unChoseArea. For example, all regions
                                        // {1,2,3} with the list [1,2,3] gives an empty Except, so
                                        // unChoseArea is stored.
                                        if (exceptRegions == null || exceptRegions.Count() == 0)
                                        {
                                            strReplaceRegion = unChoseArea;
                                        }
                                    }

                                    // An empty list is stored as "", because strReplaceRegion
                                    // keeps its initial value.
                                    model.Regions = strReplaceRegion;
                                    model.LastUpdateTime = _UpdateTime;

                                    // The key parameter is bound first, and then the changed
                                    // columns from the model. The same updateCmd is reused for
                                    // every row of this UUID.
                                    PlanDal.SetParameter(updateCmd, JW_Plan.UUID, model.UUID);
                                    PlanDal.SetParameter(updateCmd, model, _UpdateColumns);
                                    PlanDal.ExecuteNonQuery(updateCmd);

                                    // The default-tag command runs only when IgnoreTagCheck is 0,
                                    // bound to the same UUID just updated.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        PlanDal.SetParameter(tagCmd, JW_Plan.UUID, model.UUID);
                                        PlanDal.ExecuteNonQuery(tagCmd);
                                    }

                                    //添加树状态
                                    _TreeStatus.Add(EDataType.Plan, model.UUID);

                                    // The counter continues from the value that
                                    // GetCountAndTotalCount set for this batch. After each row it
                                    // is reported against the batch total.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and the shared flag is cleared. Updates already
                        // executed in earlier rows or UUIDs are not rolled back in this method.
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }

                }, lastTaskUuid);

            });

            #endregion


        }

        /// <summary>
        /// Writes the single region string aData.Region into the Regions column of every selected
        /// plan, without merging it with each plan's existing regions. LocalStatus, Tag and
        /// LastUpdateTime are handled as in UpdateRegionCountByAdd.
        /// </summary>
        public void UpdateRegionCountByDelete(TaskCommand aComm, Factory.DBHelper _DBHelper, PlanRegionEditModel aData, Factory.TreeEditStatusFactory _TreeStatus)
        {

            SqlColumn[] _SelectColumns = new SqlColumn[]{
           new SqlColumn(JW_Plan.UUID, JW_Plan.TableName),
           new SqlColumn(JW_Plan.Tag, JW_Plan.TableName),
           new SqlColumn(JW_Plan.Regions, JW_Plan.TableName),
           new SqlColumn(JW_Plan.LocalStatus, JW_Plan.TableName)
         };

            string[] _UpdateColumns = { JW_Plan.Regions, JW_Plan.LocalStatus, JW_Plan.Tag, JW_Plan.LastUpdateTime };

            const string ValidColumn = "Regions";
            string strReplaceRegion = aData.Region;
            // The value is the same for every plan, so it is validated once before the loop. One
            // shared _ErrorModel instance is added to every plan's error list.
            ValidResult validResult = Validate.PlanRegionValidate.Validate(strReplaceRegion);
            LocalStatusModel _ErrorModel = null;
            if (validResult.IsError)
            {
                _ErrorModel = new LocalStatusModel();
                _ErrorModel.ColumnName = ValidColumn;
                _ErrorModel.ErrorCode = validResult.ErrorCode;
            }

            DateTime _UpdateTime = DateTime.Now;
            // Shared by the nested lambdas, as in UpdateRegionCountByAdd. The first exception
            // makes every later callback return.
            bool _TaskResult = true;
            int _TaskCurrentCount = 0, _TaskTotalCount = 0;


            #region 更新计划

            // The outer callback receives a batch of plan UUIDs, and the progress counters are
            // reset from that batch.
            SelectFactory.UpdateTaskForIEnumerableString(aData.CommonPlanAll, aComm, (aTask) =>
            {
                SelectFactory.GetCountAndTotalCount(aTask, out _TaskCurrentCount, out _TaskTotalCount);

                long lastTaskUuid = aTask.Max(t => t);

                SelectFactory.SelectTaskForIEnumerableString(aData.CommonPlanAll, (taskUuid) =>
                {
                    try
                    {
                        if (!_TaskResult) { return; }
                        if (aComm.IsCancel) { return; }

                        List<SqlWhere> wheres = new List<SqlWhere>();
                        SqlWhere where = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                        wheres.Add(where);
                        DbCommand selectCmd = PlanDal.GetSelectCommand(_DBHelper.Conn, wheres, null, null, _SelectColumns);
                        // The update and tag commands start with UUID 0L and are rebound to each
                        // row's UUID before they run.
                        DbCommand updateCmd = PlanDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                        DbCommand tagCmd = PlanDal.GetDefaultTagCommand(_DBHelper.Conn, 0L);

                        using (DbDataReader dr = PlanDal.ExecuteReader(selectCmd))
                        {
                            if (dr != null)
                            {
                                while (dr.Read())
                                {
                                    // Checked again per row, so a cancel or a failure elsewhere
                                    // stops the loop. Rows already updated stay changed.
                                    if (!_TaskResult) { return; }
                                    if (aComm.IsCancel) { return; }

                                    MPlan model = new MPlan();
                                    ReaderToModel(dr, model, _SelectColumns);

                                    List<LocalStatusModel> jw_local = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);

                                    // Merge rule: any older "Regions" entry is removed, and the
                                    // shared error is appended if validation failed. An empty
                                    // result is stored as "".
                                    if (_ErrorModel != null)
                                    {
                                        if (jw_local == null) { jw_local = new List<LocalStatusModel>(); }
                                        else
                                        {
                                            jw_local.RemoveAll(e => e.ColumnName == ValidColumn);
                                        }
                                        jw_local.Add(_ErrorModel);
                                    }
                                    else if (jw_local != null)
                                    {
                                        jw_local.RemoveAll(e => e.ColumnName == ValidColumn);
                                    }

                                    if (jw_local == null || jw_local.Count == 0)
                                    {
                                        model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        model.LocalStatus = JsonHelper.SerializeObject(jw_local);
                                    }

                                    // A Default tag becomes Update, and other tags are left as
                                    // they are.
                                    if (model.Tag == ETagType.Default) { model.Tag = ETagType.Update; }

                                    // The Regions value read from the row is overwritten with the
                                    // validated input text for every plan.
                                    model.Regions = strReplaceRegion;
                                    model.LastUpdateTime = _UpdateTime;

                                    PlanDal.SetParameter(updateCmd, JW_Plan.UUID, model.UUID);
                                    PlanDal.SetParameter(updateCmd, model, _UpdateColumns);
                                    PlanDal.ExecuteNonQuery(updateCmd);

                                    // The tag command runs only when IgnoreTagCheck is 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        PlanDal.SetParameter(tagCmd, JW_Plan.UUID, model.UUID);
                                        PlanDal.ExecuteNonQuery(tagCmd);
                                    }

                                    //添加树状态
                                    _TreeStatus.Add(EDataType.Plan, model.UUID);

                                    // Progress is counted and reported once per updated row.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged, and the shared flag stops the remaining work.
                        // Earlier writes are kept.
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }

                }, lastTaskUuid);

            });

            #endregion


        }
        /// <summary>
        /// Sets StartDate to aData on the selected plans. The date is validated, the "StartDate"
        /// error entry in LocalStatus is merged, Default tags are promoted, and LastUpdateTime is
        /// stamped with a shared timestamp.
        /// </summary>
        public void UpdateStartDate(TaskCommand aComm, Factory.DBHelper _DBHelper, DateTime aData, Factory.TreeEditStatusFactory _TreeStatus)
        {

            SqlColumn[] _SelectColumns = new SqlColumn[]{
           new SqlColumn(JW_Plan.UUID, JW_Plan.TableName),
           new SqlColumn(JW_Plan.Tag, JW_Plan.TableName),
           new SqlColumn(JW_Plan.StartDate, JW_Plan.TableName),
           new SqlColumn(JW_Plan.LocalStatus, JW_Plan.TableName)
         };

            string[] _UpdateColumns = { JW_Plan.StartDate, JW_Plan.LocalStatus, JW_Plan.Tag, JW_Plan.LastUpdateTime };

            DateTime _UpdateTime = DateTime.Now;
            bool _TaskResult = true;
            int _TaskCurrentCount = 0, _TaskTotalCount = 0;


            #region 更新计划

            // As in the region methods, the outer callback receives a batch of UUIDs and resets
            // the progress counters from it.
            SelectFactory.UpdateTaskForIEnumerableString(aData.ToString(), aComm, (aTask) =>
            {
                SelectFactory.GetCountAndTotalCount(aTask, out _TaskCurrentCount, out _TaskTotalCount);

                long lastTaskUuid = aTask.Max(t => t);

                // The per-UUID callback runs once for each UUID, with the highest UUID in the
                // batch passed alongside it.
                SelectFactory.SelectTaskForIEnumerableString(aData.ToString(), (taskUuid) =>
                {
                    try
                    {
                        if (!_TaskResult) { return; }
                        if (aComm.IsCancel) { return; }

                        List<SqlWhere> wheres = new List<SqlWhere>();
                        SqlWhere where = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                        wheres.Add(where);
                        DbCommand selectCmd = PlanDal.GetSelectCommand(_DBHelper.Conn, wheres, null, null, _SelectColumns);
                        // Both commands are created with UUID 0L and bound to the row's UUID
                        // before they run.
                        DbCommand updateCmd = PlanDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                        DbCommand tagCmd = PlanDal.GetDefaultTagCommand(_DBHelper.Conn, 0L);

                        using (DbDataReader dr = PlanDal.ExecuteReader(selectCmd))
                        {
                            if (dr != null)
                            {
                                while (dr.Read())
                                {
                                    // Checked per row so that cancellation or an earlier failure
                                    // stops the loop.
                                    if (!_TaskResult) { return; }
                                    if (aComm.IsCancel) { return; }

                                    MPlan model = new MPlan();
                                    ReaderToModel(dr, model, _SelectColumns);

                                    const string ValidColumn = "StartDate";
                                    // The input date is the same for every row, so each row gets
                                    // the same validation result. A fresh error object is built
                                    // for each row.
                                    ValidResult validResult = Validate.PlanStartDateValidate.Validate(aData);
                                    LocalStatusModel _ErrorModel = null;
                                    if (validResult.IsError)
                                    {
                                        _ErrorModel = new LocalStatusModel();
                                        _ErrorModel.ColumnName = ValidColumn;
                                        _ErrorModel.ErrorCode = validResult.ErrorCode;
                                    }

                                    List<LocalStatusModel> jw_local = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);

                                    // Any older "StartDate" entry is removed, and the new error is
                                    // appended only on failure. An empty list is stored as "".
                                    if (_ErrorModel != null)
                                    {
                                        if (jw_local == null) { jw_local = new List<LocalStatusModel>(); }
                                        else
                                        {
                                            jw_local.RemoveAll(e => e.ColumnName == ValidColumn);
                                        }
                                        jw_local.Add(_ErrorModel);
                                    }
                                    else if (jw_local != null)
                                    {
                                        jw_local.RemoveAll(e => e.ColumnName == ValidColumn);
                                    }

                                    //LocalStatus
                                    if (jw_local == null || jw_local.Count == 0)
                                    {
                                        model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        model.LocalStatus = JsonHelper.SerializeObject(jw_local);
                                    }

                                    if (model.Tag == ETagType.Default) { model.Tag = ETagType.Update; }
                                    // The same date is written to every row, whatever its previous
                                    // StartDate.
                                    model.StartDate = aData;
                                    model.LastUpdateTime = _UpdateTime;

                                    PlanDal.SetParameter(updateCmd, JW_Plan.UUID, model.UUID);
                                    PlanDal.SetParameter(updateCmd, model, _UpdateColumns);
                                    PlanDal.ExecuteNonQuery(updateCmd);

                                    // The default-tag command runs only when IgnoreTagCheck is 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        PlanDal.SetParameter(tagCmd, JW_Plan.UUID, model.UUID);
                                        PlanDal.ExecuteNonQuery(tagCmd);
                                    }

                                    //添加树状态
                                    _TreeStatus.Add(EDataType.Plan, model.UUID);

                                    // Progress is counted per written row against the current
                                    // batch total.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and the shared flag is cleared, so remaining
                        // UUIDs are skipped while earlier updates stay.
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }

                }, lastTaskUuid);

            });

            #endregion


        }
    }
}
