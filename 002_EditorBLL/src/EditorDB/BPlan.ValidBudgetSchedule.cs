/*
 * Holds the plan-level business operations on the JW_Plan table: finding a plan by its Repeat tag,
 * filling defaults for a new plan, validating column values with FormValidateFactory, resetting
 * the default flags with raw UPDATE statements, fetching active campaigns from the remote account
 * and campaign services, building JSON summaries of schedules and regions for selected UUIDs, and
 * bulk-editing budget or schedule. The bulk methods split the UUID list with TaskSplitHelper into
 * batches of EditorConfig.TaskCount. They run the batches through Parallel.ForEach, read rows
 * through GetDataReader, and write each row with GetDataExecuteNonQuery on one DBHelper
 * transaction. Every touched UUID is recorded in a TreeEditStatusFactory, which is committed only
 * after the database commit succeeds. Most methods catch exceptions, log them through
 * ServiceLocator.GetLogParent(), and hand back null, an empty string or false in place of
 * throwing.
 */
using Bootstrap2;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Editor.Domain.Error;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Validate;
using Pro.Common;
using Pro.QH360API.Common;
using System.Runtime.CompilerServices;

namespace Editor.BLL.EditorDB
{
    public partial class BPlan
    {
        /// <summary>
        /// 获取
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aRepeat"></param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MPlan GetByRepeat(Editor.Domain.Common.DBKey aKey, string aRepeat, params string[] aColumns)
        {
            // The outer and inner catch both log and return null, so a failure anywhere, including
            // building the DBHelper, looks to the caller exactly like "no plan with this Repeat".
            try
            {
                // Only the Conn of this helper is used, to build the select command for the given
                // database key.
                DBHelper helper = new DBHelper(aKey);
                try
                {
                    List<SqlWhere> whereList = new List<SqlWhere>();
                    // The filter is a single equality test on the Repeat column; And is the
                    // joining sign, but no other condition is added.
                    SqlWhere re = PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.Repeat, aRepeat);
                    whereList.Add(re);
                    List<SqlColumn> columnList = new List<SqlColumn>();
                    // The same SqlColumn array drives both the SELECT list and ReaderToModel, so
                    // only the properties named in aColumns are filled on the returned MPlan.
                    foreach (var item in aColumns)
                    {
                        columnList.Add(new SqlColumn() { ColumnName = item, TableName = JW_Plan.TableName });
                    }

                    List<MPlan> listResults = new List<MPlan>();
                    DbCommand selectCommand = PlanDal.GetSelectCommand(helper.Conn, whereList, null, null, columnList.ToArray());
                    using (DbDataReader readers = PlanDal.ExecuteReader(selectCommand))
                    {
                        // A null reader skips the loop, and the method then returns null as if no
                        // row matched.
                        if (readers != null)
                        {
                            // The loop body runs at most once because of the break below, so
                            // listResults holds zero or one plan.
                            while (readers.Read())
                            {
                                MPlan item = new MPlan();
                                ReaderToModel(readers, item, columnList.ToArray());
                                listResults.Add(item);
                                // If several rows share this Repeat value, only the first row the
                                // reader returns is kept; the rest are never read.
                                break;
                            }
                        }
                    }
                    // The list is used only to carry that single row out of the using block: the
                    // first element, or null when nothing was read.
                    if (listResults.Count > 0)
                    {
                        return listResults[0];
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 设置默认值
        /// </summary>
        /// <param name="aSource"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefault(Editor.Domain.Common.DBKey aKey, MPlan aSource)
        {
            // Exceptions are logged and swallowed, so on failure aSource may be left with only
            // part of its defaults set.
            try
            {
                if (aSource != null)
                {
                    // The shared base defaults are applied first, so the plan-specific assignments
                    // after it take precedence over anything the base sets for the same fields.
                    SetAddDefaultBase(aKey, aSource);
                    // StartDate becomes today's local date at midnight, and its Bak twin is set to
                    // the same value so both start out equal.
                    aSource.StartDate = DateTime.Now.Date;
                    aSource.StartDateBak = aSource.StartDate;
                    // EndDate comes from DafaultValueConfig.DafaultEndTime() rather than from the
                    // start date, and is mirrored into EndDateBak in the same way.
                    aSource.EndDate = Domain.Config.DafaultValueConfig.DafaultEndTime();
                    aSource.EndDateBak = aSource.EndDate;
                    // Zero is treated as "not set" and becomes 100 for both PriceRatio and
                    // PriceRatioBak; a non-zero ratio such as 80 is kept, and its Bak field is
                    // left untouched.
                    if (aSource.PriceRatio == 0)
                    {
                        aSource.PriceRatio = 100;
                        aSource.PriceRatioBak = 100;
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新Repeat
        /// </summary>
        /// <param name="aSource"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateRepeat(MPlan aSource)
        {
            try
            {
                if (aSource != null)
                {
                    // The tag is computed from the lowercased name, so "Plan A" and "plan a" hand
                    // GetRepeatTag the same text, matching how GetOnlinePlansInfo derives Repeat
                    // for remote plans.
                    if (!String.IsNullOrEmpty(aSource.Name))
                    {
                        aSource.Repeat = MyTools.GetRepeatTag(aSource.Name.ToLower());
                    }
                    else
                    {
                        // A null or empty name is passed through unchanged, so whatever
                        // GetRepeatTag returns for that input becomes the Repeat value.
                        aSource.Repeat = MyTools.GetRepeatTag(aSource.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aItem"></param>
        /// <param name="aColumns"></param>
        /// <param name="aValidAll"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ValidResult> ToValid(Editor.Domain.Common.DBKey aKey, MPlan aItem, List<string> aColumns, bool aValidAll)
        {
            // Column checks run in parallel and add to this one List under a lock. The order of
            // results is not fixed and follows whichever thread finishes first.
            List<ValidResult> ValidationResultList = new List<ValidResult>();
            try
            {
                // When the global IgnoreValidate setting equals 1, no check runs and an empty list
                // (meaning "no errors") is returned.
                if (Domain.Config.EditorConfig.IgnoreValidate == 1)
                {
                    return ValidationResultList;
                }
                // Null items and items tagged Delete are not validated and yield an empty list.
                if (aItem == null || aItem.Tag == Domain.CommEnum.ETagType.Delete)
                {
                    return ValidationResultList;
                }
                // With no columns requested, the five columns ID, Name, StartDate, EndDate and
                // Schedule are checked.
                if (aColumns == null || aColumns.Count == 0)
                {
                    aColumns = new List<string>() { JW_Plan.ID, JW_Plan.Name, JW_Plan.StartDate, JW_Plan.EndDate, JW_Plan.Schedule };
                }
                // Both flags are shared by all parallel column bodies: the Name branch writes
                // them, and the date branches and the early exit read them, so what the date
                // branches do depends on whether the Name branch ran before them.
                bool needBreak = false;
                bool verified = false;
                Parallel.ForEach(aColumns, column =>
                {
                    // Once needBreak is set, columns that have not started yet return here and
                    // contribute no result at all, not even for Add items.
                    if (needBreak)
                    {
                        return;
                    }
                    else {
                        // A column that matches no case below keeps this fresh ValidResult; it
                        // still gets its ColumnName and is added for Add items.
                        ValidResult result = new ValidResult();
                        FormValidateFactory aFac = new FormValidateFactory();
                        switch (column)
                        {
                            case Editor.Domain.EditorDB.JW_Plan.ID:
                                {
                                    // The ID is converted to its string form and checked as a
                                    // BigInt value.
                                    result = (ValidResult)aFac.ValidateValue(EVlidateType.BigInt, (string)Convert.ChangeType(aItem.ID, typeof(string)), true).Data;

                                    break;
                                }
                            case Editor.Domain.EditorDB.JW_Plan.Name:
                                {
                                    // Name is first checked against the Varchar128 rule; the
                                    // Unique check runs only if that passes, and both calls
                                    // receive the item's ID as an extra argument.
                                    result = (ValidResult)aFac.ValidateValue(EVlidateType.Varchar128, (string)Convert.ChangeType(aItem.Name, typeof(string)), true, aItem.ID).Data;
                                    if (!result.IsError)
                                    {
                                        result = (ValidResult)aFac.ValidateValue(EVlidateType.Unique, (string)Convert.ChangeType(aItem.Name, typeof(string)), true, aItem.ID).Data;
                                    }
                                    // Trace with aValidAll false and a valid name: verified
                                    // becomes true and needBreak true here, then the else below
                                    // sets verified back to false, leaving only needBreak set.
                                    // With aValidAll true, verified ends up true for a valid name
                                    // and false for an invalid one.
                                    if (!result.IsError && !aValidAll)
                                    {
                                        verified = true;
                                        needBreak = true;
                                    }
                                    if (aValidAll && !result.IsError)
                                    {
                                        verified = true;
                                    }
                                    else
                                    {
                                        verified = false;
                                    }
                                    break;
                                }
                            case Editor.Domain.EditorDB.JW_Plan.StartDate:
                                {
                                    // StartDate is converted to DateTime and formatted as
                                    // yyyy-MM-dd before the basic Date check.
                                    result = (ValidResult)aFac.ValidateValue(EVlidateType.Date, ((DateTime)Convert.ChangeType(aItem.StartDate, typeof(DateTime))).ToString("yyyy-MM-dd"), true).Data;

                                    if (!result.IsError)
                                    {
                                        // The DateStartTime check runs only when aValidAll is true
                                        // and verified is true, or when aValidAll is false and
                                        // needBreak is still false. The returns skip the lock
                                        // block below, so a date that passed the basic check then
                                        // records nothing.
                                        if (aValidAll && verified == false)
                                        {
                                            return;
                                        }
                                        if (!aValidAll && needBreak)
                                        {
                                            return;
                                        }
                                        result = (ValidResult)aFac.ValidateValue(EVlidateType.DateStartTime, ((DateTime)Convert.ChangeType(aItem.StartDate, typeof(DateTime))).ToString("yyyy-MM-dd"), true).Data;
                                    }
                                    break;
                                }
                            case Editor.Domain.EditorDB.JW_Plan.EndDate:
                                {
                                    // EndDate gets the basic Date check, passes the same gate as
                                    // StartDate, runs the identical Date check once more, and then
                                    // runs DateBeginEnd.
                                    result = (ValidResult)aFac.ValidateValue(EVlidateType.Date, ((DateTime)Convert.ChangeType(aItem.EndDate, typeof(DateTime))).ToString("yyyy-MM-dd"), true).Data;

                                    if (!result.IsError)
                                    {
                                        if (aValidAll && verified == false)
                                        {
                                            return;
                                        }
                                        if (!aValidAll && needBreak)
                                        {
                                            return;
                                        }
                                        result = (ValidResult)aFac.ValidateValue(EVlidateType.Date, ((DateTime)Convert.ChangeType(aItem.EndDate, typeof(DateTime))).ToString("yyyy-MM-dd"), true).Data;
                                        if (!result.IsError)
                                        {
                                            // DateBeginEnd receives StartDate as the value and
                                            // EndDate as the extra argument, both formatted as
                                            // yyyy-MM-dd.
                                            result = (ValidResult)aFac.ValidateValue(EVlidateType.DateBeginEnd, ((DateTime)Convert.ChangeType(aItem.StartDate, typeof(DateTime))).ToString("yyyy-MM-dd"), true, ((DateTime)Convert.ChangeType(aItem.EndDate, typeof(DateTime))).ToString("yyyy-MM-dd")).Data;
                                        }
                                    }
                                    break;
                                }
                            case Editor.Domain.EditorDB.JW_Plan.Schedule:
                                {
                                    // The raw Schedule string is checked with the PlanSchedule
                                    // rule; the fourth argument here is the boolean true instead
                                    // of an ID.
                                    result = (ValidResult)aFac.ValidateValue(EVlidateType.PlanSchedule, (string)Convert.ChangeType(aItem.Schedule, typeof(string)), true, true).Data;
                                    break;
                                }
                            default:
                                break;
                        }
                        // Every result that reaches this point is stamped with its column, so
                        // callers can map each error back to a field.
                        result.ColumnName = column;
                        // List<T> is not thread-safe, so additions from the parallel bodies are
                        // serialised with a lock on the list itself.
                        lock (ValidationResultList)
                        {
                            // For Add items every result, passing or failing, is recorded. For
                            // other tags only errors are kept, so an empty list means every
                            // checked column passed or was skipped.
                            if (aItem.Tag == Editor.Domain.CommEnum.ETagType.Add)
                            {
                                ValidationResultList.Add(result);
                            }
                            else
                            {
                                if (result.IsError)
                                {
                                    ValidationResultList.Add(result);
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ValidationResultList;
        }


        /// <summary>
        /// 冲突性检测
        /// </summary>
        /// <param name="aConn"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConflictValid(DbConnection aConn)
        {
            try {
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }   
        }

        /// <summary>
        /// 更新默认标记
        /// </summary>
        /// <param name="aIndexs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateDefaultTag(DbConnection aConn, List<long> aIndexs)
        {
            try
            {
                // A null or empty list returns at once without issuing any SQL.
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return;
                }
                // The UUIDs are cut into chunks of TaskCount, and each chunk becomes one UPDATE
                // statement; chunks run in parallel on the same aConn. An exception inside the
                // loop surfaces as an AggregateException, which the outer catch logs.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, Domain.Config.EditorConfig.TaskCount), item =>
                {
                    // This builds the IN list by string concatenation, with each value wrapped in
                    // double quotes: a chunk [5, 7] becomes ("5","7"), with the comma prefix
                    // skipped only for index 0.
                    String sign = "(";
                    for (int i = 0; i < item.Count; i++)
                    {
                        if (i == 0)
                        {
                            sign += "\"" + item[i] + "\"";
                            continue;
                        }
                        sign += ",\"" + item[i] + "\"";
                    }
                    sign += ")";
                    StringBuilder sb = new StringBuilder();
                    // DefaultRegion becomes 1 when the CampaignRegion text is empty and 0
                    // otherwise; the CampaignRegion and CampaignSchedule names are written
                    // literally rather than taken from JW_Plan constants.
                    sb.Append(" update " + JW_Plan.TableName + " ");
                    sb.Append(" set " + JW_Plan.DefaultRegion + " = ");
                    sb.Append(" case when Length(CampaignRegion) = 0 then 1 else 0 end ");

                    // DefaultSchedule is derived in the same way from the length of
                    // CampaignSchedule.
                    sb.Append(" ,  " + JW_Plan.DefaultSchedule + " = ");
                    sb.Append(" case when Length(CampaignSchedule) = 0 then 1 else 0 end ");

                    // DefaultDevice becomes 1 only when DeviceType equals the integer value of
                    // EPlanDeviceType.All.
                    sb.Append(" ,  " + JW_Plan.DefaultDevice + " =  ");
                    sb.Append(" case when " + JW_Plan.DeviceType + "= " + (int)EPlanDeviceType.All + " then 1 else 0 end ");
                    sb.Append(" where ");
                    sb.Append(" " + JW_Plan.UUID + " in " + sign + " ");

                    // The finished text is run as a custom command with no parameter list, and its
                    // affected-row count is not checked.
                    DbCommand command = PlanDal.GetCustomCommand(aConn, sb.ToString(), null);
                    PlanDal.ExecuteNonQuery(command);

                });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 获取计划的对外值
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPlan> GetOnlinePlansInfo(Editor.Domain.Common.DBKey aKey, out String error)
        {
            // The out parameter is set up front so that it has a value on every return path,
            // including the exception path.
            error = "";
            List<Editor.Domain.EditorDB.MPlan> plansOnline = new List<Editor.Domain.EditorDB.MPlan>();
            int resultCode = 0;
            try
            {
                String errormessage = "";
                plansOnline = new List<MPlan>();
                List<long> camgainIDs = null;
                // The auth header is looked up by aKey.Key and shared by both the account and the
                // campaign service.
                Pro.QH360API.Common.APIAuthHeader apiAuth = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(aKey.Key);
                Pro.QH360API.Services.AccountService apiAccount = new Pro.QH360API.Services.AccountService(apiAuth);
                Pro.QH360API.Model.Response.AccountResponse.GetCampaignIdListType CampaignIdList = null;
                // The first remote call lists every campaign ID of the account; plan details are
                // fetched only for those IDs.
                Pro.QH360API.Common.APIResult aResult = apiAccount.getCampaignIdList(out CampaignIdList);
                // Only a successful call with a non-empty ID list continues. A success with an
                // empty list falls to the else branch, which logs only when Failures is set and
                // then returns null.
                if (aResult.Status == Pro.QH360API.Common.ResultStatus.Success && CampaignIdList.campaignIdList != null && CampaignIdList.campaignIdList.Count > 0)
                {
                    camgainIDs = new List<long>();
                    camgainIDs.AddRange(CampaignIdList.campaignIdList);
                }
                if (camgainIDs != null && camgainIDs.Count > 0)
                {
                    Pro.QH360API.Services.CampaignService apiCam = new Pro.QH360API.Services.CampaignService(apiAuth);
                    // The IDs are divided by SplitCollectionsByGroup with 4, and each group
                    // becomes one getPlanInfo request; the requests run in parallel.
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByGroup(camgainIDs.ToList(), 4), item =>
                    {
                        Pro.QH360API.Model.Response.CampaignResponse.PlanInfoResponseType aResultPlan = null;
                        APIResult res = apiCam.getPlanInfo(out aResultPlan, item);
                        // For a successful group, only campaigns whose SIStatus equals "active" in
                        // any letter case (such as "Active" or "ACTIVE") are turned into plans;
                        // the rest are ignored.
                        if (res.Status == ResultStatus.Success && aResultPlan.CampaignPlanInfoList != null)
                        {
                            for (int i = 0; i < aResultPlan.CampaignPlanInfoList.CampaignPlanInfo.Count; i++)
                            {
                                Pro.QH360API.Model.Response.CampaignResponse.CampaignPlanInfo item1 = aResultPlan.CampaignPlanInfoList.CampaignPlanInfo[i];
                                if (!String.IsNullOrEmpty(item1.SIStatus))
                                {
                                    if (item1.SIStatus.ToLower() == "active")
                                    {
                                        MPlan newplan = new MPlan();
                                        newplan.ID = item1.CampaignId;
                                        newplan.Name = item1.CampaignName;
                                        // Repeat is computed from the lowercased campaign name,
                                        // the same way UpdateRepeat does for local plans, so
                                        // remote and local tags can be compared.
                                        newplan.Repeat = Pro.Common.MyTools.GetRepeatTag(item1.CampaignName.ToLower());
                                        plansOnline.Add(newplan);
                                    }
                                }
                            }
                            return;
                        }else
                        {
                            // A failed group logs its code and text and stores its failure text in
                            // errormessage; when several groups fail, the last one to write leaves
                            // its text in errormessage.
                            if (res.Failures != null)
                            {
                                errormessage = Editor.Domain.Common.APIFailureHelper.GetFailureMessage(res.Failures);
                                String strErrorMessage = Domain.Error.ErrorManager.GetErrorMessage(res.ResultCode);
                                resultCode = res.ResultCode;
                                ServiceLocator.GetLogParent().Print.Error(String.Format("Code:{0}  Message:{1}", resultCode, strErrorMessage));
                            }
                        }
                    });
                    // Plans from the groups that succeeded are still returned, so the caller can
                    // get a non-empty list together with a non-empty error. On this path the
                    // result is a list, possibly empty, never null.
                    error = errormessage;
                    return plansOnline;
                }
                else
                {
                    // This branch is reached when no campaign IDs were obtained; it logs failures
                    // if there are any, and the method returns null with whatever error text was
                    // gathered.
                    if (aResult.Failures != null)
                    {
                        errormessage = Editor.Domain.Common.APIFailureHelper.GetFailureMessage(aResult.Failures);
                        String strErrorMessage = Domain.Error.ErrorManager.GetErrorMessage(aResult.ResultCode);
                        resultCode = aResult.ResultCode;
                        ServiceLocator.GetLogParent().Print.Error(String.Format("Code:{0}  Message:{1}", resultCode, strErrorMessage));
                    }
                }
                error = errormessage;
                return null;

            }
            catch (Exception ex)
            {
                // An exception sets error to its message and returns null, the same result as the
                // no-IDs path.
                error = ex.Message;
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取排期
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String GetSchedule(Editor.Domain.Common.DBKey aKey, List<long> aSelectedUuid)
        {
            try
            {
                // A null or empty selection returns an empty string without touching the database.
                if (aSelectedUuid == null || aSelectedUuid.Count == 0)
                {
                    return "";
                }
                // Only the ScheduleType and UUID columns are selected for each row.
                List<SqlColumn> listColumn = new List<SqlColumn>();
                listColumn.Add(new SqlColumn() { ColumnName = JW_Plan.ScheduleType });
                listColumn.Add(new SqlColumn() { ColumnName = JW_Plan.UUID });
                bool first = true;
                var _AllSchedule = new List<PlanScheduleModel>();
                // Unlike the edit methods, these batches run one after another in a plain foreach,
                // and each batch is one query with a Contain filter on UUID.
                foreach (var item in TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, Domain.Config.EditorConfig.TaskCount))
                {
                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere re = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, item);
                    whereList.Add(re);
                    GetDataReader(aKey, whereList, null, null, ((reader) => {
                        try
                        {
                            int _id = 0;
                            string scheduletype, schedule;
                            List<int> IdList = new List<int>();
                            #region ** 从原始数据中取出 计算所需要的数据**
                            while (reader.Read())
                            {
                                bool timeInterval = false;
                                var res = new PlanScheduleModel();

                                // The variable named schedule holds the row's UUID column value,
                                // and that value is what the dedup check and GetScheduleModel
                                // below receive.
                                scheduletype = reader[JW_Plan.ScheduleType].ToString();
                                schedule = reader[JW_Plan.UUID].ToString();

                                if (!string.IsNullOrEmpty(scheduletype))
                                {
                                    try
                                    {
                                        // Text that does not parse as an int makes _id fall back
                                        // to Fullday for the mapping below.
                                        _id = int.Parse(scheduletype);
                                    }
                                    catch (Exception)
                                    {
                                        _id = (int)Domain.Common.EPlanScheduleType.Fullday;
                                    }
                                    res.ScheduleType = Convert.ToInt32(scheduletype);
                                    // Mapping of the type to its base type: Weekly stays Weekly,
                                    // Fullday stays Fullday, WeeklyTime becomes Weekly and also
                                    // sets timeInterval, and Hourly stays Hourly; any other value
                                    // leaves BaseScheduleType at its default.
                                    if (_id == (int)Domain.Common.EPlanScheduleType.Weekly)
                                        res.BaseScheduleType = (int)Domain.Common.EPlanScheduleType.Weekly;
                                    else if (_id == (int)Domain.Common.EPlanScheduleType.Fullday)
                                        res.BaseScheduleType = (int)Domain.Common.EPlanScheduleType.Fullday;
                                    else if (_id == (int)Domain.Common.EPlanScheduleType.WeeklyTime)
                                        res.BaseScheduleType = (int)Domain.Common.EPlanScheduleType.Weekly;
                                    else if (_id == (int)Domain.Common.EPlanScheduleType.Hourly)
                                        res.BaseScheduleType = (int)Domain.Common.EPlanScheduleType.Hourly;

                                    if (_id == (int)Domain.Common.EPlanScheduleType.WeeklyTime)
                                        timeInterval = true;
                                }
                                else
                                {
                                    // An empty ScheduleType sets BaseScheduleType to Fullday and
                                    // leaves ScheduleType at its default.
                                    res.BaseScheduleType = Convert.ToInt32(((int)Domain.Common.EPlanScheduleType.Fullday));
                                }

                                // IdList is created fresh for each batch, so a UUID value is added
                                // only once within a batch, and only rows that pass this test
                                // reach _AllSchedule.
                                if (schedule != null && IdList.Contains(Convert.ToInt32(schedule)) == false)
                                {
                                    IdList.Add(Convert.ToInt32(schedule));
                                    // GetScheduleModel is asked for the ScheduleArray form, with
                                    // the timeInterval flag set only for WeeklyTime rows.
                                    res.Schedule = GetScheduleModel(schedule, timeInterval, Domain.CommEnum.EScheduleNeed.ScheduleArray);
                                    _AllSchedule.Add(res);
                                }

                                first = false;
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    }), listColumn.ToArray());
                    // _AllSchedule accumulates across batches, so this break fires only when the
                    // first batch yields nothing, and the later batches are then never queried.
                    if (_AllSchedule.Count == 0)
                    {
                        break;
                    }
                }
                if (_AllSchedule == null || _AllSchedule.Count == 0)
                {
                    return "";
                }
                // The result is a JSON array of PlanScheduleModel, one entry per accepted row.
                return MyJson.SerializeObject(_AllSchedule);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("获取最终排期数组错误:", ex);
                return "";
            }
        }

        /// <summary>
        /// 获取计划分地域结果
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String GetRegions(Editor.Domain.Common.DBKey aKey, List<long> aSelectedUuid)
        {
            try
            {
                Dictionary<long, List<long>> _Region = new Dictionary<long, List<long>>();
                // A null or empty selection returns an empty string before any query runs.
                if (aSelectedUuid == null || aSelectedUuid.Count == 0)
                {
                    return "";
                }
                List<SqlColumn> listColumn = new List<SqlColumn>();
                listColumn.Add(new SqlColumn() { ColumnName = JW_Plan.Regions });

                // _AllRegion collects the area codes of every region at Province level, in the
                // order RegionFactory returns them; it is used both to pick keys and for the
                // all-regions test at the end.
                List<long> _AllRegion = new List<long>();
                var regionList = RegionFactory.GetAllRegion();
                foreach (var item in regionList)
                {
                    if (item.arealevel == (int)Editor.Domain.Common.ERegionLevel.Province)
                    {
                        _AllRegion.Add(item.areacode);
                    }
                }
                bool first = true;
                // The batches run one after another, each querying only the Regions column for its
                // slice of UUIDs.
                foreach (var item in TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, Domain.Config.EditorConfig.TaskCount))
                {
                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere re = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, item);
                    whereList.Add(re);
                    GetDataReader(aKey, whereList, null, null, ((reader) =>
                    {
                        try
                        {
                            String regionstring;
                            List<int> IdList = new List<int>();
                            #region ** 从原始数据中取出 计算所需要的数据**
                            while (reader.Read())
                            {

                                regionstring = reader[JW_Plan.Regions].ToString();
                                // The row's Regions text goes through Convert.ToInt32 for the
                                // per-batch dedup check and is then deserialized as a JSON list of
                                // long values.
                                if (regionstring != null && IdList.Contains(Convert.ToInt32(regionstring)) == false)
                                {
                                    IdList.Add(Convert.ToInt32(regionstring));
                                    List<long> aRegion = Pro.Common.MyJson.Deserialize<List<long>>(regionstring);
                                    if (aRegion != null)
                                    {
                                        // The key is the first province code, in _AllRegion order,
                                        // that appears in the row's list, or 0 when none does; the
                                        // value is null. Dictionary.Add throws ArgumentException
                                        // on a repeated key, which the lambda's catch logs, and
                                        // the rest of that batch's rows are not read.
                                        _Region.Add(_AllRegion.Where(c => aRegion.Contains(c)).FirstOrDefault(), null);
                                    }
                                }
                                first = false;
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    }), listColumn.ToArray());
                    // _Region accumulates across batches, so the loop stops here only if the first
                    // batch adds nothing.
                    if (_Region.Count == 0)
                    {
                        break;
                    }
                }
                if (_Region == null || _Region.Count == 0)
                {
                    return "";
                }
                List<long> _Regions = new List<long>();
                // Every value added above is null, so the else branch runs for each entry and only
                // the keys end up in _Regions.
                foreach (var item in _Region)
                {
                    List<long> itemLong = item.Value;
                    if (itemLong != null && itemLong.Count > 0)
                    {
                        _Regions.AddRange(itemLong);
                    }else
                    {
                        _Regions.Add(item.Key);
                    }
                }
                String strRegions = MyJson.SerializeObject(_Regions);
                // If every province code appears in _Regions, the result is the literal
                // "AllRegion" in place of JSON. Example: provinces {11, 12} with keys {11, 12}
                // gives "AllRegion", while keys {11} give "[11]".
                IEnumerable<long> listNoSelectRegion = _AllRegion.Except(_Regions);
                if (listNoSelectRegion==null||listNoSelectRegion.Count() == 0)
                {
                        strRegions = "AllRegion";
                }
                return strRegions;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("获取计划地域错误:", ex);
                return "";
            }
        }

        /// <summary>
        /// 编辑预算
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditBudget(Editor.Domain.Common.TaskCommand aComm, Editor.Domain.Common.DBKey aKey, List<long> aSelectedUuid, double aData)
        {
            // The helper and its transaction are created before the try, so an exception here
            // propagates to the caller. After this point every path ends in the finally that
            // releases the writer.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // A cancel seen before any work returns false at once; the finally block still
                // releases the writer.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only UUID and Tag are read from each row, because the new budget value comes
                // from aData, not from the stored row.
                SqlColumn[] _SelectColumns = new Editor.Domain.SQL.Model.SqlColumn[]
                            {
                                new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName }
                            };

                String[] _UpdateColumns = new String[] { JW_Plan.Budget, JW_Plan.Tag, JW_Plan.LastUpdateTime };
                String ValidColumn = Editor.Domain.EditorDB.JW_Plan.Budget;
                // The budget is validated once for the whole call. A failing value does not stop
                // the edit; it only yields a LocalStatusModel naming the Budget column and the
                // error code.
                Editor.Domain.Error.ValidResult validResult = Validate.PlanBudgetValidate.Validate(aData);
                Editor.Domain.Common.LocalStatusModel _ErrorModel = null;
                if (validResult.IsError == true)
                {
                    _ErrorModel = new Domain.Common.LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = validResult.ErrorCode;
                }

                // 更新修改日期为当前时间

                DateTime UpdateTime = DateTime.Now;
                // Progress is counted in UUIDs, not batches, so the reported values run up to the
                // size of the selection.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                // Batches run in parallel and share _TaskResult: once any batch sets it false,
                // batches that have not started yet return at the top.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, Domain.Config.EditorConfig.TaskCount), item =>
                {
                    if (!_TaskResult)
                    {
                        return;
                    }

                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                        return;
                    }

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere re = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, item);
                    whereList.Add(re);

                    // 在本地生成数据
                    bool result = true;
                    GetDataReader(aKey, whereList, null, null, ((DbDataReader reader) =>
                    {
                        List<MPlan> listModels = new List<MPlan>();
                        #region ** 从原始数据中取出 计算所需要的数据**
                        while (reader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return;
                            }
                            MPlan item1 = new MPlan();
                            ReaderToModel(reader, item1, _SelectColumns);
                            #region ** 根据操作确定数据来源**

                            // Only rows tagged Default or Update are edited, and they are retagged
                            // Update; rows with any other tag, such as Add or Delete, are skipped
                            // and are not recorded in the tree status.
                            if (item1.Tag == Editor.Domain.CommEnum.ETagType.Default || item1.Tag == Editor.Domain.CommEnum.ETagType.Update)
                            {
                                item1.Tag = Domain.CommEnum.ETagType.Update; // 更新数据 更新TAG
                                // The first timestamp is immediately overwritten by UpdateTime, so
                                // every row in one call gets the same LastUpdateTime.
                                item1.LastUpdateTime = System.DateTime.Now;
                                // LocalStatus is set on the in-memory model only; the update map
                                // below writes just Budget, Tag and LastUpdateTime.
                                item1.LocalStatus = _ErrorModel == null ? "" : JsonHelper.SerializeObject(new List<LocalStatusModel> { _ErrorModel });

                                _MapUpdate.Clear();
                                item1.LastUpdateTime = UpdateTime;
                                // 从原始数据中 复制相关字段
                                foreach (var column in _UpdateColumns)
                                {
                                    switch (column)
                                    {
                                        // Of the listed update columns only Budget needs a new
                                        // value here, because Tag and LastUpdateTime were already
                                        // set above.
                                        case Editor.Domain.EditorDB.JW_Plan.Budget:
                                            {
                                                item1.Budget = aData;
                                                break;
                                            }
                                        default:
                                            break;
                                    }

                                }
                                listModels.Add(item1);

                            }

                            #endregion
                        }
                        #region ** 执行MAP操作**


                        // 更新
                        foreach (var model in listModels)
                        {
                            if (aComm.IsCancel)
                            {
                                _TaskResult = false;
                                return;
                            }
                            // The map is cleared and refilled for each row so that only this row's
                            // three values go into its UPDATE.
                            _MapUpdate.Clear();
                            _MapUpdate.Add(JW_Plan.Budget, model.Budget);
                            // Tag is written as its numeric value through the "d" format, and the
                            // timestamp to millisecond precision as yyyy-MM-dd HH:mm:ss.fff.
                            _MapUpdate.Add(JW_Plan.Tag, model.Tag.ToString("d"));
                            _MapUpdate.Add(JW_Plan.LastUpdateTime, model.LastUpdateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"));

                            SqlWhere whrUUID = PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, model.UUID);
                            // Each row is updated by UUID on the transaction's connection; a false
                            // return marks the whole task failed and stops this batch.
                            if (GetDataExecuteNonQuery(_DBHelper.Conn, _MapUpdate, new SqlWhere[] { whrUUID }) == false)
                            {
                                _TaskResult = false;
                                return;
                            }

                            // The UUID is queued in the tree status, which is committed only after
                            // the database commit below.
                            _TreeStatus.Add(EDataType.Plan, model.UUID);

                            if (aComm.IsCancel)
                            {
                                _TaskResult = false;
                                return;
                            }
                        }
                        #endregion

                        #endregion
                    }));
                    if (!result)
                    {
                        _TaskResult = result;
                        return;
                    }
                    // Example: 250 UUIDs with TaskCount 100 report 100, 200 and 250 out of 250 as
                    // the batches finish, in whatever order they complete.
                    _TaskCurrentCount = _TaskCurrentCount + item.Count;
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });
                // Any cancellation or row failure rolls back the whole transaction, so no budget
                // change from this call is kept, and the tree status is not committed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // An exception after the transaction began rolls it back, logs the error and
                // returns false; the tree status is not committed.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // The writer is released on every path, including the early cancel return and the
                // exception path.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 编辑排期
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditSchedule(Editor.Domain.Common.TaskCommand aComm, Editor.Domain.Common.DBKey aKey, List<long> aSelectedUuid, ScheduleEditModel aData)
        {
            // All merges against the existing schedules. Clear is handed to EditReplaceSchedule
            // with a fresh model that carries only the Clear edit type, so the caller's other
            // fields are not passed on. Any other edit type returns false without touching the
            // database.
            switch (aData.EditType)
            {
                case PlanEditType.All: return EditScheduleAll(aComm, aKey, aSelectedUuid, aData);
                case PlanEditType.Clear: return EditReplaceSchedule(aComm, aKey, aSelectedUuid, new ScheduleEditModel() { EditType = PlanEditType.Clear });
                default: return false;
            }
        }

        /// <summary>
        /// 编辑全部排期
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool EditScheduleAll(Editor.Domain.Common.TaskCommand aComm, Editor.Domain.Common.DBKey aKey, List<long> aSelectedUuid, ScheduleEditModel aData)
        {
            // This follows the same transaction, cancellation and tree-status pattern as
            // EditBudget; only the per-row schedule computation differs.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Schedule is also read here, because the new value is derived from the stored
                // schedule instead of being replaced outright.
                SqlColumn[] _SelectColumns = new Editor.Domain.SQL.Model.SqlColumn[]
                            {
                                new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName },
                                new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = JW_Plan.Schedule, TableName = JW_Plan.TableName }
                            };

                String[] _UpdateColumns = new String[] { JW_Plan.Schedule, JW_Plan.Tag, JW_Plan.LastUpdateTime };
                DateTime UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, Domain.Config.EditorConfig.TaskCount), item =>
                {
                    if (!_TaskResult)
                    {
                        return;
                    }

                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                        return;
                    }

                    List<SqlWhere> whereList = new List<SqlWhere>();
                    SqlWhere re = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, item);
                    whereList.Add(re);

                    // 在本地生成数据
                    bool result = true;
                    GetDataReader(aKey, whereList, null, null, ((DbDataReader reader) =>
                    {
                        List<MPlan> listModels = new List<MPlan>();
                        #region ** 从原始数据中取出 计算所需要的数据**
                        while (reader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return;
                            }
                            MPlan item1 = new MPlan();
                            ReaderToModel(reader, item1, _SelectColumns);
                            #region ** 根据操作确定数据来源**

                            if (item1.Tag == Editor.Domain.CommEnum.ETagType.Default || item1.Tag == Editor.Domain.CommEnum.ETagType.Update)
                            {
                                item1.Tag = Domain.CommEnum.ETagType.Update; // 更新数据 更新TAG
                                item1.LastUpdateTime = System.DateTime.Now;
                                // LocalStatus is cleared on the model, but as in EditBudget only
                                // the three mapped columns are written.
                                item1.LocalStatus = null;

                                _MapUpdate.Clear();
                                item1.LastUpdateTime = UpdateTime;
                                // 从原始数据中 复制相关字段
                                foreach (var column in _UpdateColumns)
                                {
                                    switch (column)
                                    {
                                        case Editor.Domain.EditorDB.JW_Plan.Schedule:
                                            {
                                                // A null, "" or "0" schedule becomes an empty
                                                // string, so a plan without a schedule ends with an
                                                // empty schedule rather than one built from aData.
                                                if (item1.Schedule != null && item1.Schedule != "" && item1.Schedule != "0") {
                                                    List<PlanScheduleModel> model = new List<PlanScheduleModel>();
                                                    // Whitespace-only text passes the first test but not
                                                    // this one. Example: " " skips parsing, model stays
                                                    // empty, and the row's Schedule becomes "[]".
                                                    if (item1.Schedule != null && item1.Schedule.Trim() != "" && item1.Schedule.Trim() != "0")
                                                    {
                                                        var model1 = JsonHelper.Deserialize<List<PlanScheduleModel>>(item1.Schedule);

                                                        if (model1 != null)
                                                        {
                                                            model = model1;
                                                        } else {
                                                            // When the JSON does not deserialize, this continue
                                                            // moves to the next update column; the row keeps its
                                                            // original Schedule text but is still updated with
                                                            // the new Tag and time.
                                                            continue;
                                                        }
                                                    }
                                                    List<PlanScheduleModel> listAdd = model.ToList();
                                                    var sches = aData.ReplaceSchedule;
                                                    // Nothing from aData is added. For each entry of
                                                    // ReplaceSchedule whose hour list is null or lacks
                                                    // the value 1, every stored entry with the same week
                                                    // is removed.
                                                    for (int i = 0; i < sches.Count; i++)
                                                    {
                                                        var itemSche = sches[i];
                                                        if (itemSche != null)
                                                        {
                                                            var week = itemSche.week;
                                                            #region ** 不选中时步骤**
                                                            if (itemSche.hour == null || !itemSche.hour.Contains(1))
                                                            {
                                                                // The list is walked backwards so that removing an
                                                                // element does not shift the indexes that have not
                                                                // been visited yet.
                                                                for (int j = listAdd.Count - 1; j >= 0; j--)
                                                                {
                                                                    var itemAdd = listAdd[j];
                                                                    if (itemAdd != null)
                                                                    {
                                                                        if (itemAdd.week == week)
                                                                        {
                                                                            listAdd.Remove(itemAdd);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            #endregion
                                                        }
                                                    }

                                                    // 循环删除没有SchTimeList的SchID(整天)
                                                    for (int j = listAdd.Count - 1; j >= 0; j--)
                                                    {
                                                        var itemAdd = listAdd[j];
                                                        // Whatever survives is kept only if its hour list
                                                        // contains 1. Example: stored
                                                        // [{week:1,hour:[0,1]},{week:2,hour:[0,0]}] with
                                                        // ReplaceSchedule [{week:1,hour:[0,0]}] loses week 1
                                                        // above and week 2 here, leaving "[]".
                                                        if (itemAdd.hour == null || !itemAdd.hour.Contains(1))
                                                        {
                                                            listAdd.Remove(itemAdd);
                                                        }
                                                    }
                                                    model = listAdd;
                                                    // The filtered list is serialized back to JSON with
                                                    // JsonHelper and becomes the row's new Schedule
                                                    // value.
                                                    item1.Schedule = JsonHelper.SerializeObject(model);
                                                }
                                                else
                                                {
                                                    item1.Schedule = "";
                                                }
                                                break;
                                            }
                                        default:
                                            break;
                                    }

                                }
                                listModels.Add(item1);

                            }

                            #endregion
                        }
                        #region ** 执行MAP操作**


                        // 更新
                        foreach (var planModel in listModels)
                        {
                            if (aComm.IsCancel)
                            {
                                _TaskResult = false;
                                return;
                            }
                            _MapUpdate.Clear();
                            // The computed Schedule is written as a string together with the
                            // numeric Tag and the shared timestamp, keyed by UUID.
                            _MapUpdate.Add(JW_Plan.Schedule, planModel.Schedule);
                            _MapUpdate.Add(JW_Plan.Tag, planModel.Tag.ToString("d"));
                            _MapUpdate.Add(JW_Plan.LastUpdateTime, planModel.LastUpdateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"));

                            SqlWhere whrUUID = PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, planModel.UUID);
                            if (GetDataExecuteNonQuery(_DBHelper.Conn, _MapUpdate, new SqlWhere[] { whrUUID }) == false)
                            {
                                _TaskResult = false;
                                return;
                            }

                            _TreeStatus.Add(EDataType.Plan, planModel.UUID);

                            if (aComm.IsCancel)
                            {
                                _TaskResult = false;
                                return;
                            }
                        }
                        #endregion

                        #endregion
                    }));
                    if (!result)
                    {
                        _TaskResult = result;
                        return;
                    }
                    _TaskCurrentCount = _TaskCurrentCount + item.Count;
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });
                // As in EditBudget, a cancel or any failed row discards every schedule change from
                // this call.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
