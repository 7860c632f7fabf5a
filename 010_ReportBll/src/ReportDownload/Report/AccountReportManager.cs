/*
 * Downloads an account's daily statistics for PC and mobile from the report service and writes
 * them to the report database inside one transaction. The constructor turns the task's key into an
 * auth header and a report-database key. Download then takes that key's writer lock, opens a
 * connection and deletes the rows stored under the placeholder date used for the current day. In
 * parallel it writes a ReportDay row per day and device while the PC and Mobile downloaders run.
 * Each downloader asks GetRealTime which days have no saved row, fetches those ranges in parallel
 * and saves them through CreateAccountRpt and SaveAccountDailyList. All writers share one
 * connection, serialized by connLock; a cancelled task is rolled back.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Report.Model;
using Pro.Common;
using System.Threading.Tasks;
using Report.Bll.BCommons;
using Report.Bll.Log;
using Report.Model.Common;
using Report.Model.ReportDB;
using Report.Model.SQL.Model;
using Report.Bll.BLLManager;
using Report.Bll.ReportDB;
using Report.Model.SQL.Enum;
using Pro.QH360API.Services;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.ReportResponse;

namespace Report.Bll.ReportDownload.Report
{
    /// <summary>
    /// 账户/帐户日统计数据
    /// </summary>
    public class AccountReportManager : IReportManager
    {
        #region 常量
        #endregion

        #region 属性变量
        #endregion

        #region 事件
        /// <summary>
        /// Raised from the parallel download loops whenever an accountDaily call does not return
        /// Success, so subscribers may be invoked from several threads at once.
        /// </summary>
        public event Action<APIResult, DeviceType, ReportOrCount> APIFailureCallBack;
        /// <summary>
        /// Report-database key whose Key is the account ID from the auth header. It selects the
        /// writer lock and connection, and it fills AccountID on every saved row.
        /// </summary>
        private DBKey dbKey;
        private TaskCommand taskCommand;
        private ReportService _service;
        /// <summary>
        /// Opened in Download and shared by the ReportDay task and both downloaders running in
        /// parallel, so every command on it must run under connLock.
        /// </summary>
        private DbConnection conn;
        /// <summary>
        /// Serializes use of conn: ReportDay inserts run one row at a time under it, while
        /// SaveAccountDailyList holds it for a whole daily list.
        /// </summary>
        private readonly object connLock = new object();
        #endregion

        #region 类“生命周期”相关函数（构造、析构等）
        /// <summary>
        /// With the default null argument, reading taskCommand.Key throws; the catch only logs it,
        /// leaving dbKey, taskCommand and _service unset.
        /// </summary>
        public AccountReportManager(TaskCommand taskCommand = null)
        {
            try
            {
                DBKey dbKey = taskCommand.Key;
                // Returning here also leaves this.taskCommand unset, so IsCancelled will report
                // false for the rest of this object's life.
                if (dbKey == null)
                {
                    BllLog.Bll.Print.Error("下载服务出错。请检查账户和内部数据库账户是否对应！");
                    return;
                }
                this.taskCommand = taskCommand;
                // The header's accountID, not the task key itself, becomes the report-database key
                // built just below.
                APIAuthHeader header = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(dbKey.Key);
                this.dbKey = new DBKey
                {
                    DBType = Model.CommEnum.EDBType.Report,
                    Key = header.accountID,
                };
                _service = new ReportService(header);
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error("AccountReportManager构造函数" + ex);
            }
        }
        #endregion
        #region Public 函数
        /// <summary>
        /// 下载帐户数据
        /// </summary>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                // Wraps the single start/end pair in a one-entry dictionary, which is the form
                // Download and the per-device downloaders take; the null and count check below
                // always passes for it.
                Dictionary<DateTime, DateTime> timeRange = new Dictionary<DateTime, DateTime>()
                {
                    {aStartdate,aEnddate},
                };
                if (timeRange != null && timeRange.Count > 0)
                {
                    Download(timeRange);
                }
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }

        
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {

            #region 参数检查
            if (IsCancelled() == true)
            {
                return;
            }
            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }
            #endregion

            // Taken before the try so that the finally below releases it on every path after this
            // point, including cancellation and exceptions.
            BLLFactory.DBManager.DBLock.AcquireWriter(dbKey);
            DbTransaction tran = null;
            try
            {
                // Assigned to the field because DeleteCurrentDayAccountRpt and
                // SaveAccountDailyList read conn directly, so it must be set before either runs.
                conn = BLLFactory.DBManager.DbCon.GetConn(dbKey);
                tran = conn.BeginTransaction();
                {
                    #region 删除 日统计 数据

                    // Rows dated with the placeholder hold the current day's figures from an
                    // earlier run; deleting them first lets this run write fresh ones, since
                    // GetRealTime never counts today as already saved.
                    DeleteCurrentDayAccountRpt();

                    #endregion
                }
                // One command is reused for every ReportDay row; only its parameters change, which
                // is why setting them and executing must stay together under connLock.
                DbCommand cmdReportDay = BLLFactory.ReportDay.GetReplaceCommand(conn);
                // Parallel.Invoke returns only when all three actions finish. The two downloaders
                // catch and log their own exceptions, so only a failure in the ReportDay action
                // reaches the catch below and causes a rollback.
                Parallel.Invoke(
                    () =>
                    {
                        foreach (var dic in aDicDate)
                        {
                            DateTime startDateDt = dic.Key.Date;
                            DateTime endDateDt = dic.Value.Date;
                            // Both ends are truncated to midnight and the loop is inclusive, so a
                            // three-day range writes six ReportDay rows, one for PC and one for
                            // Mobile per day.
                            for (DateTime tmpDateDt = startDateDt; tmpDateDt <= endDateDt; tmpDateDt = tmpDateDt.AddDays(1))
                            {
                                foreach (MReportDay reportday in new MReportDay[]
                                {
                                    new MReportDay{RDateTime = tmpDateDt,RType = (long)DeviceType.PC},
                                    new MReportDay{RDateTime = tmpDateDt,RType = (long)DeviceType.Mobile},
                                })
                                {
                                    lock (connLock)
                                    {
                                        BLLFactory.ReportDay.SetParameter(cmdReportDay, reportday);
                                        cmdReportDay.ExecuteNonQuery();
                                    }
                                }
                            }

                        }
                    },
                    () => DownloadAccountDaily_PC(aDicDate),
                    () => DownloadAccountDaily_Mobile(aDicDate)
                    );


                // Checked after all work finishes: a cancel that arrives mid-run still lets the
                // downloads return early, and this discards whatever they had written.
                if (IsCancelled() == true)
                {
                    tran.Rollback();
                    return;
                }
                tran.Commit();
            }
            catch (Exception ex)
            {
                // tran is still null when GetConn or BeginTransaction throws, so there is nothing
                // to roll back in that case.
                if (tran != null)
                {
                    tran.Rollback();
                }
                BllLog.Bll.Print.Error(ex);
            }
            finally
            {
                BLLFactory.DBManager.DBLock.ReleaseWriter(dbKey);
            }
        }
        /// <summary>
        /// 错误捕获——判断是否取消任务
        /// </summary>
        private bool IsCancelled()
        {
            // A null taskCommand means the task cannot be cancelled.
            if (taskCommand != null && taskCommand.IsCancel == true)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 回调API错误信息
        /// </summary>
        private void RaiseAPIFailure(Pro.QH360API.Common.APIResult result, DeviceType aDeviceType, ReportOrCount aReportOrCount)
        {
            // Checking for null skips the call when nobody has subscribed.
            if (this.APIFailureCallBack != null)
            {
                this.APIFailureCallBack(result, aDeviceType, aReportOrCount);
            }
        }
        /// <summary>
        /// 把API的错误，打印到日志
        /// </summary>
        private void LogAPIError(Pro.QH360API.Common.APIResult result)
        {
            // Only the first failure is written; if the result carries no failures, an empty
            // message is logged.
            string errorMessage = string.Empty;
            if (result.Failures != null
                && result.Failures.Count > 0)
            {
                errorMessage = string.Format("{0}:{1}", result.Failures[0].code, result.Failures[0].message);
            }
            BllLog.Bll.Print.Error(errorMessage);
        }

        /// <summary>
        /// 下载 帐户日统计数据 PC
        /// </summary>
        public void DownloadAccountDaily_PC(Dictionary<DateTime, DateTime> downDate)
        {
            try
            {
                // Each pass overwrites timeRange, so only the result for the last entry of
                // downDate is downloaded; the single-entry dictionary from StartMission makes that
                // its only entry.
                Dictionary<DateTime, DateTime> timeRange = new Dictionary<DateTime, DateTime>();
                foreach (KeyValuePair<DateTime, DateTime> kv in downDate)
                {
                    timeRange = GetRealTime(dbKey, kv.Key, kv.Value, 0, DeviceType.PC);
                }

                // Each consecutive block of unsaved days becomes one API request, run in parallel.
                // If GetRealTime returned null, ForEach throws and the outer catch logs it.
                Parallel.ForEach(timeRange, (dic) =>
                {
                    #region 数据库操作
                    try
                    {
                        // A cancelled task skips any range not yet started, but requests already
                        // in flight still finish.
                        if (IsCancelled() == true)
                        {
                            return;
                        }
                        Pro.QH360API.Model.Request.ReportRequest.AccountDailyType parameter = new Pro.QH360API.Model.Request.ReportRequest.AccountDailyType();
                        // Both dates are formatted with Format.DateStr, so only the day part of
                        // the range reaches the API.
                        parameter.startDate = dic.Key.ToString(Format.DateStr);
                        parameter.endDate = dic.Value.ToString(Format.DateStr);
                        parameter.type = ReportDeviceType.PC.ToString();
                        Pro.QH360API.Model.Response.ReportResponse.AccountDailyType response;
                        // A Success status with an empty or null dailyList saves nothing and raises no
                        // failure.
                        var result = _service.accountDaily(parameter, out response);
                        if (result.Status == ResultStatus.Success)
                        {
                            if (response != null && response.dailyList != null && response.dailyList.Count > 0)
                            {
                                //保存组
                                SaveAccountDailyList(DeviceType.PC, response.dailyList);
                            }
                        }
                        else
                        {//API失败，处理日志
                            // The failure is reported to subscribers before it is logged. Other
                            // ranges keep running, and Download still commits what they saved.
                            RaiseAPIFailure(result, DeviceType.PC, ReportOrCount.Report);
                            //把API的错误，打印到日志
                            LogAPIError(result);
                        }
                    }
                    catch (Exception ex)
                    {
                        BllLog.Bll.Print.Error(ex);
                    }


                    #endregion
                }
                );
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }

        }
        /// <summary>
        /// 下载 帐户日统计数据 Mobile
        /// </summary>
        public void DownloadAccountDaily_Mobile(Dictionary<DateTime, DateTime> downDate)
        {
            try
            {
                Dictionary<DateTime, DateTime> timeRange = new Dictionary<DateTime, DateTime>();
                foreach (KeyValuePair<DateTime, DateTime> kv in downDate)
                {
                    // Same gap search as the PC path, but filtered to Mobile rows, so each device
                    // downloads only its own missing days.
                    timeRange = GetRealTime(dbKey, kv.Key, kv.Value, 0, DeviceType.Mobile);
                }

                // Mirrors the PC loop exactly; only the device type sent to the API, passed to the
                // callback and used when saving differs.
                Parallel.ForEach(timeRange, (dic) =>
                {
                    #region 数据库操作
                    try
                    {
                        if (IsCancelled() == true)
                        {
                            return;
                        }
                        Pro.QH360API.Model.Request.ReportRequest.AccountDailyType parameter = new Pro.QH360API.Model.Request.ReportRequest.AccountDailyType();
                        parameter.startDate = dic.Key.ToString(Format.DateStr);
                        parameter.endDate = dic.Value.ToString(Format.DateStr);
                        parameter.type = ReportDeviceType.Mobile.ToString();
                        Pro.QH360API.Model.Response.ReportResponse.AccountDailyType response;
                        var result = _service.accountDaily(parameter, out response);
                        if (result.Status == ResultStatus.Success)
                        {
                            if (response != null && response.dailyList != null && response.dailyList.Count > 0)
                            {
                                //保存组
                                SaveAccountDailyList(DeviceType.Mobile, response.dailyList);
                            }
                        }
                        else
                        {//API失败，处理日志
                            RaiseAPIFailure(result, DeviceType.Mobile, ReportOrCount.Report);
                            //把API的错误，打印到日志
                            LogAPIError(result);
                        }
                    }
                    catch (Exception ex)
                    {
                        BllLog.Bll.Print.Error(ex);
                    }
                    #endregion
                }
                );
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }

        }
        #endregion

        #region Private-1：功能块函数
        /// <summary>
        /// 删除 帐户日统计数据
        /// </summary>
        private void DeleteCurrentDayAccountRpt()
        {
            try
            {
                List<SqlWhere> whereList = new List<SqlWhere>();

                // Matches only rows whose RDate equals the placeholder date that CreateAccountRpt
                // gives to the current day, so rows for earlier days are kept.
                SqlWhere where = BLLFactory.AccountRpt.GetWhereEqual(ESqlConnectionSign.And, "RDate", MyConvert.ToDateTime(MyTools.MinDate));
                whereList.Add(where);

                // Runs on the shared conn, so Download must assign conn before calling this.
                var cmd = BLLFactory.AccountRpt.GetDeleteCommand(conn, whereList);
                BLLFactory.AccountRpt.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 保存 帐户日统计数据 list
        /// </summary>
        private void SaveAccountDailyList(DeviceType aDeviceType, List<AccountDailyItem> dailyList)
        {
            try
            {
                // Checked before taking the lock so a cancelled task does not wait on connLock.
                if (IsCancelled() == true)
                {
                    return;
                }
                // The lock is held for the whole list, so one device's rows are written together
                // and never interleave with the other device's rows or the ReportDay inserts.
                lock (connLock)
                {
                    var cmd = BLLFactory.AccountRpt.GetReplaceCommand(conn);
                    foreach (var item in dailyList)
                    {
                        // Returning mid-list leaves earlier rows written. Download's cancel check
                        // then rolls back the transaction.
                        if (IsCancelled() == true)
                        {
                            return;
                        }
                        MAccountRpt model = CreateAccountRpt(aDeviceType,item);
                        if (model != null)
                        {
                            BLLFactory.AccountRpt.SetParameter(cmd, model);
                            BLLFactory.AccountRpt.ExecuteNonQuery(cmd);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 保存 帐户日统计数据
        /// </summary>
        private MAccountRpt CreateAccountRpt(DeviceType aDeviceType, AccountDailyItem item)
        {
            try
            {
                if (item == null)
                {
                    return null;
                }

                MAccountRpt obj = new MAccountRpt();
                // Every row is stamped with this manager's account, taken from dbKey.Key, and not
                // with any account the API item might carry.
                obj.AccountID = MyConvert.ToLong(this.dbKey.Key);
                obj.RDate = item.date;
                // The comparison uses short date strings, so any time on today's date matches.
                // Such rows are stored under the placeholder date that the next Download deletes
                // and rewrites.
                if (obj.RDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {//如果是当天日期，改为默认时间
                    obj.RDate = MyConvert.ToDateTime(MyTools.MinDate);
                }
                // RType comes from the item's own type field through BCommon, not from
                // aDeviceType, which is only passed along here.
                obj.RType = BCommon.ConvertToDeviceType(item.type);
                obj.RCost = item.totalCost;
                obj.RImpression = item.views;
                obj.RClick = item.clicks;
                // Cost per click, forced to 0 when there are no clicks to avoid dividing by zero;
                // for example, a cost of 12.5 over 5 clicks gives 2.5.
                obj.RCpc = item.clicks == 0 ? 0 : item.totalCost / item.clicks;
                // Casting views to decimal gives a fractional ratio. For example, 3 clicks over
                // 200 views gives 0.015, which is scaled by MyTools.CtrMultiples and cut toward
                // zero by the long cast.
                obj.RCtr = (item.views == 0 ? 0 : (long)(item.clicks / (decimal)item.views * MyTools.CtrMultiples));
                return obj;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 过滤已下载的账户日统计数据
        /// </summary>
        private Dictionary<DateTime, DateTime> GetRealTime(DBKey dbKey, DateTime startDate, DateTime endDate, int retrogressionCountDays, DeviceType aDeviceType)
        {
            try
            {
                Dictionary<DateTime, DateTime> timeRange = new Dictionary<DateTime, DateTime>();
                List<DateTime> sourceTimeSpan = new List<DateTime>();

                //把开始、结束时间，都设为0点
                DateTime startDate1 = new DateTime(startDate.Date.Year, startDate.Date.Month, startDate.Date.Day);
                // Midnight bounds drive the day loop below, while the database query uses the
                // original start and end values.
                DateTime endDate1 = new DateTime(endDate.Date.Year, endDate.Date.Month, endDate.Date.Day);

                DateTime startDate2 = startDate1;
                // Both callers pass 0, so startDate2 stays equal to startDate1 and the look-back
                // branch is not taken.
                if (retrogressionCountDays != 0)
                {
                    //如果是当天，回溯天数，不去除重复数据
                    startDate2 = DateTime.Now.Date.AddDays(0 - retrogressionCountDays);
                    startDate2 = new DateTime(startDate2.Date.Year, startDate2.Date.Month, startDate2.Date.Day);
                }

                //开始日期、结束日期范围内，已保存的数据
                Dictionary<DateTime, DateTime> dicExistsDate = new Dictionary<DateTime, DateTime>();
                Dictionary<DateTime, DateTime> dicOtherExistsDate = new Dictionary<DateTime, DateTime>();//移动或电脑端，之外的另一个集合，都是一样的数据，时间跟类型无关的。
                // Only rows of the requested device type count as saved, so PC and Mobile each
                // detect their own missing days.
                List<SqlWhere> whereList = new List<SqlWhere>
                {
                    BLLFactory.AccountRpt.GetWhereBetweenAnd(ESqlConnectionSign.And, "RDate", startDate, endDate),
                    BLLFactory.AccountRpt.GetWhereEqual(ESqlConnectionSign.And, "RType", (short)aDeviceType),
                };

                //获取数据
                List<MAccountRpt> existsAccountRptList = BAccountRpt.GetList(dbKey, whereList, null, null, new SqlColumn[]{
                                                    new SqlColumn{ ColumnName = "RDate" },
                                                });
                if (existsAccountRptList != null && existsAccountRptList.Count > 0)
                {
                    foreach (var dbModel in existsAccountRptList)
                    {
                        // Keyed by stored RDate, so a day counts as saved only when its row's date
                        // equals that day at midnight; rows under the placeholder date never
                        // match, so today is always fetched again.
                        dicOtherExistsDate[dbModel.RDate] = dbModel.RDate;
                    }
                }
                //用当前的数据，进行筛选，找出没有保存的时间
                for (DateTime onedate = startDate1; onedate <= endDate1; onedate = onedate.AddDays(1))
                {
                    DateTime existItem = DateTime.Now.Date;
                    if (dicExistsDate.TryGetValue(onedate.Date, out existItem))
                    {
                        continue;
                    }
                    else
                    {
                        // With retrogressionCountDays of 0, only the inner test applies: a day is
                        // kept when no saved row for it was found.
                        if (retrogressionCountDays != 0 && onedate > startDate2)
                        {//如果回溯数大于0，超出范围的，一定添加
                            sourceTimeSpan.Add(onedate);
                        }
                        else
                        {
                            if (dicOtherExistsDate.TryGetValue(onedate.Date, out existItem) == false)
                            {
                                sourceTimeSpan.Add(onedate);
                            }
                        }
                    }
                }

                //回溯天数，强行添加的数据，进行重复data过滤
                timeRange.Clear();
                // Collapses the ascending list of missing days into ranges of consecutive days.
                // For example, days 1, 2, 3, 6, 7 give 1→3 and 6→7.
                if (sourceTimeSpan.Count > 0)
                {
                    DateTime timeFrom = sourceTimeSpan[0];
                    DateTime timeTo = sourceTimeSpan[0];
                    foreach (DateTime dateOne in sourceTimeSpan)
                    {
                        // A gap of at most one day extends the current range. On the first pass
                        // the gap is 0 because timeTo starts at the first day.
                        if ((dateOne - timeTo).Days <= 1)
                        {
                            // IndexOf finds dateOne itself because the loop added each day once in
                            // ascending order, so this just sets timeTo to dateOne.
                            timeTo = sourceTimeSpan[sourceTimeSpan.IndexOf(dateOne)];
                        }
                        else
                        {
                            // A longer gap closes the current range under its start day and opens
                            // a new one at dateOne.
                            timeRange[timeFrom] = timeTo;
                            timeFrom = dateOne;
                            timeTo = dateOne;
                        }
                    }
                    // Stores the last open range; timeTo never falls behind timeFrom here, so this
                    // always adds it.
                    if (timeTo >= timeFrom)
                    {
                        timeRange[timeFrom] = timeTo;
                    }
                }

                // An empty dictionary means every day is already saved, so the caller makes no API
                // requests.
                return timeRange;
            }
            catch (Exception ex)
            {
                // Returning null here makes the caller's Parallel.ForEach throw, which that
                // caller's outer catch logs.
                BllLog.Bll.Print.Error(ex);
                return null;
            }
        }
        #endregion

        #region Private-2：逻辑块函数
        #endregion

        #region Private-3：独立函数
        #endregion
    }
}
