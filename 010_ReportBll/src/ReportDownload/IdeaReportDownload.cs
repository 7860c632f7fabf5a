/*
 * Downloads creative-level report data for one account key from a report service and stores it in
 * the report database. It covers both history ranges and the current day. StartMission clamps the
 * requested range to a 90-day window and splits it into history and today entries for Download.
 * Download takes the database writer lock, opens one transaction on a shared connection, clears
 * rows left by the previous real-time download, and runs PC and mobile downloads in parallel.
 * History downloads ask CalcDate for day ranges with no stored rows, then fetch a page count and
 * every page; real-time downloads fetch pages directly. All pages go through WriteIdeaList, which
 * serializes writes and flags failures so Download can roll back.
 */
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.ReportRequest;
using Pro.QH360API.Model.Response.ReportResponse;
using Pro.QH360API.Services;
using Report.Bll.BLLManager;
using Report.Bll.IdeaReport;
using Report.Bll.Log;
using Report.Bll.ReportDownload.Report;
using Report.DataInterface.Basic;
using Report.Model;
using Report.Model.Common;
using Report.Model.CommEnum;
using Report.Model.ReportDB;
using Report.Model.SQL.Enum;
using Report.Model.SQL.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Pro.Common;
namespace Report.Bll.ReportDownload
{
    /// <summary>
    /// 创意数据
    /// </summary>
    public class IdeaReportDownload : IReportManager
    {
        /// <summary>
        /// 操作的DB的Key
        /// </summary>
        private DBKey _dbKey;
        /// <summary>
        /// Client for the report API, built from the auth header looked up by the account key; it
        /// is shared by every parallel request.
        /// </summary>
        private ReportService _reportService;

        /// <summary>
        /// Connection opened by Download and reused by ClearOldData and WriteIdeaList, so those
        /// methods only work while a Download call is running.
        /// </summary>
        private DbConnection _connection;
        /// <summary>
        /// Serializes WriteIdeaList calls, since parallel page downloads would otherwise issue
        /// commands on the one shared connection at the same time.
        /// </summary>
        private readonly object _writeLock = new object();
        /// <summary>
        /// Reset at the start of each Download and set by a worker thread when a write throws.
        /// Download reads it after all parallel work has finished; volatile so that read sees the
        /// worker's write.
        /// </summary>
        private volatile bool _writeFailed;
        /// <summary>
        /// Holds the cancel and complete flags polled during the download; it stays null when the
        /// constructor returns early.
        /// </summary>
        private TaskCommand _command;

        /// <summary>
        /// Raised with the failed API result, the device, and whether the page count or a page
        /// request failed. Handlers run on the parallel worker threads that made the request.
        /// </summary>
        public event Action<APIResult, DeviceType, ReportOrCount> APIFailureCallBack;

        /// <summary>
        /// When the command has no key, logs and returns early, leaving the key, service and
        /// command unset. Any exception while building the service is swallowed, with the same
        /// effect.
        /// </summary>
        public IdeaReportDownload(TaskCommand aCommand)
        {
            try
            {
                if (aCommand.Key == null)
                {
                    BllLog.Bll.Print.Error("\u9519\u8bef");
                    return;
                }
                _command = aCommand;
                var serviceInfo = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(aCommand.Key.Key);
                _dbKey = new DBKey();
                _dbKey.DBType = EDBType.Report;
                _dbKey.Key = aCommand.Key.Key;
                _reportService = new ReportService(serviceInfo);
            }
            catch (Exception ex)
            {

            }
        }



        /// <summary>
        /// 用来下载启动或者启动7天之内的
        /// </summary>
        /// <param name="aStartdate"></param>
        /// <param name="aEnddate"></param>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            // Builds the dictionary of date ranges for Download. When the start is more than 89
            // days back, start becomes now minus 89 days: with today June 10 and a start of
            // January 1, start becomes March 13. If the end is also that old, nothing is
            // downloaded. The clamped start keeps the current time of day, which Download drops by
            // taking .Date.
            try
            {
                var start = aStartdate;
                if ((DateTime.Now.Date - aStartdate.Date).Days + 1 > 90)//下载时间段超90天，更改
                {
                    if ((DateTime.Now.Date - aEnddate.Date).Days + 1 > 90) //左右都不满足下载时间
                    {
                        return;
                    }
                    start = DateTime.Now.AddDays(-89);
                }


                var now = DateTime.Now;
                // An end date other than today yields one history range. This also covers a start
                // of today with a later end, which Download treats as history because both ends
                // must be today for a real-time download.
                if (aEnddate.Date != now.Date)
                {
                    var dic = new Dictionary<DateTime, DateTime>()
                    {
                        {start,aEnddate}
                    };
                    if (dic != null && dic.Count > 0)
                    {
                        Download(dic);
                    }
                    else
                    {
                        return;
                    }
                }
                else if (start.Date == now.Date)
                {
                    // Here the end is today; with the start also today, the single today-to-today
                    // entry makes Download use the real-time requests.
                    var dic = new Dictionary<DateTime, DateTime>();
                    dic[start] = aEnddate;
                    Download(dic);
                }
                else
                {
                    // A range ending today is split into a history range up to yesterday and a
                    // separate today-to-today entry. For example, June 1 to June 10 becomes June
                    // 1–9 plus June 10–10, so today comes from the real-time API and earlier days
                    // from the history API.
                    var dic = new Dictionary<DateTime, DateTime>
                    {
                        { start, aEnddate.AddDays(-1) }
                    };
                    dic[aEnddate] = aEnddate;
                    Download(dic);
                }
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// Returns false when no command was set, so downloads then run without cancellation.
        /// </summary>
        private bool CheckCancel()
        {
            if (_command != null && _command.IsCancel)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Invokes the failure event only when a handler is attached.
        /// </summary>
        private void RaiseAPIFailure(APIResult d, DeviceType e, ReportOrCount f)
        {
            if (APIFailureCallBack != null)
            {
                APIFailureCallBack(d, e, f);
            }
        }

        /// <summary>
        /// Logs the first failure as code---message; with no failures it logs an empty string.
        /// </summary>
        private void LogFailure(APIResult aResult)
        {
            string error = string.Empty;
            if (aResult.Failures != null && aResult.Failures.Count > 0)
            {
                error = $"{aResult.Failures[0].code}---{aResult.Failures[0].message}";
            }
            BllLog.Bll.Print.Error(error);
        }


        /// <summary>
        /// Runs every range in the dictionary inside one transaction while holding the writer lock
        /// for this key. The lock is released in finally, even on error. A cancel before the lock,
        /// or an empty dictionary, returns without touching the database.
        /// </summary>
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            if (CheckCancel())
            {
                return;
            }
            //为空则返回
            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }
            BLLFactory.DBManager.DBLock.AcquireWriter(_dbKey);
            DbTransaction transaction = null;
            try
            {
                // The connection must be stored before any download starts, because WriteIdeaList
                // reads it from the field.
                _connection = BLLFactory.DBManager.DbCon.GetConn(_dbKey);
                transaction = _connection.BeginTransaction();
                // Cleared here so a failure flag left by an earlier call on this instance cannot
                // roll back this one.
                _writeFailed = false;
                //清除老数据
                ClearOldData();

                // Command for the per-day rows in the ReportDay table, reused for every day of
                // every range.
                var replaceCommand = BLLFactory.ReportDay.GetReplaceCommand(_connection);
                foreach (var item in aDicDate)
                {
                    DateTime sStart = item.Key.Date; //开始日期
                    DateTime sEnd = item.Value.Date; //结束日期
                    // Compares dates as short date strings against the current day. Only a range
                    // whose start and end are both today goes to the real-time downloads, and that
                    // path adds no ReportDay rows.
                    if (sStart.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))//如果开始时间是当天
                    {
                        if (sEnd.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))//结束时间也是当天
                        {
                            var actions = new Action[]
                            {
                                () => { DownloadIdeaNow_PC(); },
                                () => { DownloadIdeaNow_Mobile(); }
                            };
                            // Parallel.Invoke returns only after both device downloads finish, so
                            // the next range or the commit never overlaps with them.
                            Parallel.Invoke(actions);
                            continue;
                        }
                    }

                    var historyActions = new Action[]
                    {
                        () => { DownloadIdea_PC(sStart, sEnd); },
                        () => { DownloadIdea_Mobile(sStart, sEnd); }
                    };
                    // Both history downloads complete before the per-day loop below records the
                    // days.
                    Parallel.Invoke(historyActions);

                    // Writes one ReportDay row per device for each day of the range, both ends
                    // included; June 1 to June 3 writes six rows. These rows are written whether
                    // or not the API calls for those days succeeded.
                    while (sStart <= sEnd)
                    {
                        //创意的人群数据就不要了

                        //电脑端1-网页端2(数据库2-手机)
                        var arrs = new MReportDay[]
                        {
                            new MReportDay(){RDateTime = sStart, RType = (short) DeviceType.PC},
                            new MReportDay(){RDateTime = sStart, RType = (short) DeviceType.Mobile}
                        };
                        foreach (var model in arrs)
                        {
                            BLLFactory.ReportDay.SetParameter(replaceCommand, model);
                            replaceCommand.ExecuteNonQuery();
                        }
                        sStart = sStart.AddDays(1); //天数按天循环 
                    }
                }
                // A cancel or a failed write raised during the downloads discards everything
                // written in this call, including the cleared old data.
                if (CheckCancel() || _writeFailed)
                {
                    transaction.Rollback();
                    return;
                }
                // Failed API calls only raise the event and log; they do not set _writeFailed, so
                // the transaction still commits what was written.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // The transaction is null when getting the connection or beginning the transaction
                // throws, so there is nothing to roll back.
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                BllLog.Bll.Print.Error(ex);
            }
            finally
            {
                BLLFactory.DBManager.DBLock.ReleaseWriter(_dbKey);
            }
        }
        /// <summary>
        /// 下载历史PC端
        /// </summary>
        /// <param name="aStartDate">起始日期</param>
        /// <param name="aEndDate">结束日期</param>
        public void DownloadIdea_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                var ds = new Dictionary<DateTime, DateTime>();
                // With a preview of 0, CalcDate returns only ranges of days with no stored PC
                // rows, so days already downloaded are skipped. Each range is then downloaded in
                // parallel. If CalcDate returns null after an error, Parallel.ForEach throws and
                // the outer catch logs it.
                var td = CalcDate(_dbKey, aStartDate, aEndDate, 0, DeviceType.PC);
                Parallel.ForEach(td, date =>
                {
                    // A return here only skips this range; ranges already started keep running.
                    if (CheckCancel())
                    {
                        return;
                    }
                    var areq = new CreativeCountType();
                    areq.startDate = date.Key.ToString(Format.DateStr);
                    areq.endDate = date.Value.ToString(Format.DateStr);
                    areq.type = ReportDeviceType.PC.ToString();
                    areq.level = ReportLevel.creative.ToString();
                    APIResult result;
                    ReportCountType resp;
                    // The count request reports how many pages the range has. resp is read only
                    // after a successful status, since the && stops before touching it otherwise.
                    result = _reportService.creativeCount(areq, out resp);
                    if (result.Status == ResultStatus.Success && resp.totalPage > 0)
                    {
                        var list = new List<int>();
                        // Pages are numbered from 1 to totalPage inclusive; totalPage 3 gives
                        // pages 1, 2 and 3, each requested in parallel.
                        for (var i = 1; i <= resp.totalPage; i++)
                        {
                            list.Add(i);
                        }
                        // Each page is written as soon as it arrives, and the lock in
                        // WriteIdeaList serializes the writes, so pages may reach the database in
                        // any order.
                        Parallel.ForEach(list, _page =>
                        {
                            try
                            {
                                var req = new Pro.QH360API.Model.Request.ReportRequest.CreativeType()
                                {
                                    startDate = date.Key.ToString(Format.DateStr),
                                    endDate = date.Value.ToString(Format.DateStr),
                                    type = ReportDeviceType.PC.ToString(),
                                    level = ReportLevel.creative.ToString(),
                                    page = _page
                                };
                                Pro.QH360API.Model.Response.ReportResponse.CreativeType resp1;
                                var result1 = _reportService.creative(req, out resp1);
                                if (result1.Status != ResultStatus.Success)
                                {
                                    // A failed page is reported as ReportOrCount.Report, while a
                                    // failed or empty page count is reported as
                                    // ReportOrCount.Count.
                                    RaiseAPIFailure(result1, DeviceType.PC, ReportOrCount.Report);
                                    LogFailure(result1);
                                    // Skips only this page; the other pages of the range still
                                    // download.
                                    return;
                                }
                                if (resp1 != null && resp1.creativeList != null && resp1.creativeList.Count > 0)
                                {
                                    WriteIdeaList(DeviceType.PC, resp1.creativeList);
                                }

                            }
                            catch (Exception ex)
                            {
                                BllLog.Bll.Print.Error(ex);
                            }
                        });
                        // Skips the failure path below, which is reached both when the count
                        // request fails and when it succeeds with zero pages.
                        return;
                    }
                    // For a successful count with zero pages, the raised result carries a success
                    // status, and the log line is empty unless the result lists failures.
                    RaiseAPIFailure(result, DeviceType.PC, ReportOrCount.Count);
                    LogFailure(result);
                });
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 下载历史手机端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadIdea_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                // Follows the same steps as DownloadIdea_PC with mobile requests and rows, raising
                // failures with DeviceType.Mobile.
                var ds = new Dictionary<DateTime, DateTime>();
                // Gaps are looked up with DeviceType.PC even though this downloads mobile
                // data, so mobile gaps follow the PC rows stored for those days.
                var td = CalcDate(_dbKey, aStartDate, aEndDate, 0, DeviceType.PC);
                Parallel.ForEach(td, date =>
                {
                    // A return here only skips this range; other ranges keep running.
                    if (CheckCancel())
                    {
                        return;
                    }
                    var areq = new CreativeCountType();
                    areq.startDate = date.Key.ToString(Format.DateStr);
                    areq.endDate = date.Value.ToString(Format.DateStr);
                    areq.type = ReportDeviceType.Mobile.ToString();
                    areq.level = ReportLevel.creative.ToString();
                    ReportCountType resp;
                    var result = _reportService.creativeCount(areq, out resp);
                    //根据总条数获取总页数
                    if (result.Status == ResultStatus.Success && resp.totalPage > 0)
                    {
                        // Pages 1 to totalPage are fetched in parallel and written under the write
                        // lock.
                        var list = new List<int>();
                        for (var i = 1; i <= resp.totalPage; i++)
                        {
                            list.Add(i);
                        }
                        Parallel.ForEach(list, _page =>
                        {
                            try
                            {
                                //请求获取当前日期的数据
                                var req = new Pro.QH360API.Model.Request.ReportRequest.CreativeType()
                                {
                                    startDate = date.Key.ToString(Format.DateStr),
                                    endDate = date.Value.ToString(Format.DateStr),
                                    type = ReportDeviceType.Mobile.ToString(),
                                    level = ReportLevel.creative.ToString(),
                                    page = _page
                                };
                                Pro.QH360API.Model.Response.ReportResponse.CreativeType resp1;
                                var result1 = _reportService.creative(req, out resp1);
                                if (result1.Status != ResultStatus.Success)
                                {
                                    RaiseAPIFailure(result1, DeviceType.Mobile, ReportOrCount.Report);
                                    LogFailure(result1);
                                    // Skips only this page; the other pages still download.
                                    return;
                                }
                                if (resp1 != null && resp1.creativeList != null && resp1.creativeList.Count > 0)
                                {
                                    WriteIdeaList(DeviceType.Mobile, resp1.creativeList);
                                }

                            }
                            catch (Exception ex)
                            {
                                BllLog.Bll.Print.Error(ex);
                            }
                        });
                        return;
                    }
                    // As in the PC version, a zero-page success also reaches this failure path.
                    RaiseAPIFailure(result, DeviceType.Mobile, ReportOrCount.Count);
                    LogFailure(result);
                });
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 下载实时PC端
        /// </summary>
        public void DownloadIdeaNow_PC()
        {
            //如果此时取消，直接返回
            try
            {
                // Reads _command directly, unlike CheckCancel, so it relies on the constructor
                // having set it. It also stops when the command is marked complete. The requests
                // carry only the device type and page, with no date range.
                if (_command.IsCancel || _command.IsComplate)
                {
                    return;
                }
                var datelist = new List<DateTime>();
                var request = new CreativeNowCountType();
                request.type = ReportDeviceType.PC.ToString();
                //先检查可调用总页数
                ReportCountType ares;
                // Unlike the history downloads, a failed or empty count is neither raised through
                // the event nor logged; the method just ends.
                if (_reportService.creativeNowCount(request, out ares).Status == ResultStatus.Success && ares.totalPage > 0)
                {
                    var list = new List<int>();
                    for (var i = 1; i <= ares.totalPage; i++)
                    {
                        list.Add(i);
                    }
                    // Pages 1 to totalPage are fetched in parallel. A failed page is skipped
                    // silently, and an exception in one page is logged without stopping the
                    // others.
                    Parallel.ForEach(list, _page =>
                    {
                        try
                        {
                            var req = new CreativeNowType()
                            {
                                type = ReportDeviceType.PC.ToString(),
                                page = _page
                            };
                            Pro.QH360API.Model.Response.ReportResponse.CreativeType resp;
                            if (_reportService.creativeNow(req, out resp).Status == ResultStatus.Success)
                            {
                                if (resp != null && resp.creativeList != null && resp.creativeList.Count > 0)
                                {
                                    WriteIdeaList(DeviceType.PC, resp.creativeList);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            BllLog.Bll.Print.Error(ex);
                        }
                    });

                }
            }
            catch (Exception ex)
            {
                // Catches errors thrown before the page loop, such as a null command.
                global::Report.Bll.Log.BllLog.Bll.Print.Error("PC端实时下载错误", ex);
            }
        }

        /// <summary>
        /// 下载实时手机端
        /// </summary>
        public void DownloadIdeaNow_Mobile()
        {
            try
            {
                // Same steps as DownloadIdeaNow_PC with mobile requests and rows.
                if (_command.IsCancel || _command.IsComplate)
                {
                    return;
                }
                var datelist = new List<DateTime>();
                var request = new CreativeNowCountType();
                request.type = ReportDeviceType.Mobile.ToString();
                ReportCountType ares;
                // A failed or zero-page count ends the method without raising the failure event.
                if (_reportService.creativeNowCount(request, out ares).Status == ResultStatus.Success && ares.totalPage > 0)
                {
                    var list = new List<int>();
                    for (var i = 1; i <= ares.totalPage; i++)
                    {
                        list.Add(i);
                    }
                    // Each page is written under the write lock; failed pages are skipped without
                    // logging.
                    Parallel.ForEach(list, _page =>
                    {
                        try
                        {
                            var req = new CreativeNowType()
                            {
                                type = ReportDeviceType.Mobile.ToString(),
                                page = _page
                            };
                            Pro.QH360API.Model.Response.ReportResponse.CreativeType resp;
                            if (_reportService.creativeNow(req, out resp).Status == ResultStatus.Success)
                            {
                                if (resp != null && resp.creativeList != null && resp.creativeList.Count > 0)
                                {
                                    WriteIdeaList(DeviceType.Mobile, resp.creativeList);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            BllLog.Bll.Print.Error(ex);
                        }
                    });

                }
            }
            catch (Exception ex)
            {
                global::Report.Bll.Log.BllLog.Bll.Print.Error("Mobile端实时下载错误", ex);
            }
        }
        /// <summary>
        /// 写创意列表
        /// </summary>
        /// <param name="deviceType">设备类型</param>
        /// <param name="data">创意对象</param>
        private void WriteIdeaList(DeviceType deviceType, List<CreativeItem> data)
        {
            // The lock covers the whole try, so one page's list is written completely before
            // another thread can use the connection.
            lock (_writeLock)
            try
            {
                // Checked before and during the loop so a cancel stops writing soon. Rows already
                // written stay in the transaction until Download rolls it back.
                if (CheckCancel())
                {
                    return;
                }

                // A new replace command on the shared connection; each item's values are set on it
                // and executed one row at a time.
                var replaceCommand = BLLFactory.IdeaRpt.GetReplaceCommand(_connection);
                foreach (var c in data)
                {
                    if (CheckCancel())
                    {
                        return;
                    }

                    var model = ToIdeaRpt(deviceType, c);

                    // Items that ToIdeaRpt could not convert are skipped without failing the
                    // write.
                    if (model == null)
                    {
                        continue;
                    }

                    BLLFactory.IdeaRpt.SetParameter(replaceCommand, model);
                    ((IBasic)BLLFactory.IdeaRpt).ExecuteNonQuery(replaceCommand);

                }
            }
            catch (Exception ex)
            {
                // Any exception here marks the whole Download for rollback.
                _writeFailed = true;
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// Maps one API item to a database row, returning null for a null item or when mapping
        /// throws.
        /// </summary>
        private MIdeaRpt ToIdeaRpt(DeviceType deviceType, CreativeItem creativeItem)
        {
            try
            {
                if (creativeItem == null)
                {
                    return null;
                }
                // RCost is rounded to four decimals by formatting and parsing, so 12.345678
                // becomes 12.3457. RCpc is cost per click: cost 10 over 4 clicks gives 2.5, and no
                // clicks gives 0. RCtr divides in decimal so clicks over views is not cut to 0; 3
                // clicks over 200 views is 0.015, which is multiplied by MyTools.CtrMultiples with
                // the fraction dropped. No views gives 0.
                var model = new MIdeaRpt
                {
                    IdeaID = creativeItem.creativeId,
                    PlanID = creativeItem.campaignId,
                    PlanName = creativeItem.campaignName,
                    GroupID = creativeItem.groupId,
                    GroupName = creativeItem.groupName,
                    //当天数据存于 2000-01-01（与计划报告相同），下次下载时清除
                    RDate = creativeItem.date.Date == DateTime.Now.Date ? Pro.Common.MyConvert.ToDateTime("2000-01-01") : creativeItem.date,
                    RType = (short)deviceType,
                    RCost = MyConvert.ToDouble(creativeItem.totalCost.ToString("0.0000")),
                    RImpression = creativeItem.views,
                    RClick = creativeItem.clicks,
                    RCpc = creativeItem.clicks == 0 ? 0 : creativeItem.totalCost / creativeItem.clicks,
                    RCtr = creativeItem.views == 0 ? 0 : (long)((decimal)creativeItem.clicks / creativeItem.views * MyTools.CtrMultiples),
                };
                return model;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes every row stamped with the 2000-01-01 placeholder, which ToIdeaRpt uses for the
        /// current day. Each Download therefore replaces the previous real-time data instead of
        /// adding to it. Errors are swallowed, so a failed delete does not stop the download.
        /// </summary>
        private void ClearOldData()
        {
            try
            {
                var where = new List<SqlWhere>();
                var w = BLLFactory.IdeaRpt.GetWhereEqual(ESqlConnectionSign.And, nameof(MIdeaRpt.RDate), Pro.Common.MyConvert.ToDateTime("2000-01-01"));
                where.Add(w);
                var command = BLLFactory.IdeaRpt.GetDeleteCommand(_connection, where);
                ((IBasic)BLLFactory.IdeaRpt).ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 确定开始时间段和结束时间
        /// </summary>
        /// <param name="aDbKey"></param>
        /// <param name="aStartDate">需要对比的开始时间</param>
        /// <param name="aEndDate">需要对比的结束时间</param>
        /// <param name="aPreviewDay">小于这个天数，则不做比较</param>
        /// <param name="aDeviceType">两种设备都算出</param>
        /// <returns></returns>
        private Dictionary<DateTime, DateTime> CalcDate(DBKey aDbKey, DateTime aStartDate,
            DateTime aEndDate, int aPreviewDay, DeviceType aDeviceType)
        {
            // Returns the day ranges between start and end, both included, that still need
            // downloading for the given device; on error it logs and returns null.
            try
            {
                var dic = new Dictionary<DateTime, DateTime>();
                var newList = new List<DateTime>();
                // Both bounds are cut to midnight so the day loop below steps over whole days.
                var startDate = new DateTime(aStartDate.Date.Year, aStartDate.Date.Month, aStartDate.Date.Day); //开始时间
                var endDate = new DateTime(aEndDate.Date.Year, aEndDate.Date.Month, aEndDate.Date.Day); //结束时间
                var previewDay = startDate;
                // With a preview of 0, as both callers pass, every day is checked against stored
                // rows. With a positive value, days later than that many days before today are
                // always included.
                if (aPreviewDay != 0)
                {
                    previewDay = System.DateTime.Now.Date.AddDays(0 - aPreviewDay);
                    previewDay = new DateTime(previewDay.Date.Year, previewDay.Date.Month, previewDay.Date.Day);
                }
                var oldDictionary = new Dictionary<DateTime, DateTime>();
                var oldCost = new Dictionary<DateTime, DateTime>();
                var where = new List<SqlWhere>();
                var w3 = BLLFactory.IdeaRpt.GetWhereBetweenAnd(ESqlConnectionSign.And, nameof(MIdeaRpt.RDate), aStartDate,
                    aEndDate);
                where.Add(w3);
                //PC(0)，MOBILE(1)
                var w4 = BLLFactory.IdeaRpt.GetWhereEqual(ESqlConnectionSign.And, nameof(MIdeaRpt.RType), (short)aDeviceType);
                where.Add(w4);
                // Reads only the RDate column of stored rows for the range and device, through the
                // key rather than the shared connection.
                var oldCostList = BIdeaRpt.GetList(aDbKey, where, null, null,
                    new SqlColumn[] { new SqlColumn() { ColumnName = nameof(MIdeaRpt.RDate) } });

                //重新建立字典表
                if (oldCostList != null && oldCostList.Count > 0)
                {
                    foreach (var item in oldCostList)
                    {
                        // Duplicate dates collapse into one key, so oldCost acts as the set of
                        // days that already have rows.
                        oldCost[item.RDate] = item.RDate;
                    }
                }

                // Collects, in ascending order, each day that has no stored row or falls inside
                // the preview window.
                for (var ts = startDate; ts <= endDate; ts = ts.AddDays(1))
                {
                    var aDate = new DateTime();
                    if (!oldDictionary.TryGetValue(ts.Date, out aDate)) //没有的话
                    {
                        if (aPreviewDay != 0 && ts > previewDay)
                        {
                            newList.Add(ts);
                        }
                        else
                        {
                            if (!oldCost.TryGetValue(ts.Date, out aDate)) //没有的话
                            {
                                newList.Add(ts);
                            }
                        }
                    }
                }
                dic.Clear();

                //计算下时间段，缩小起始时间
                if (newList.Count > 0)
                {
                    // Joins consecutive days into ranges keyed by their first day. Missing days
                    // June 1, 2, 3 and 5 give June 1–3 and June 5–5, because June 5 is two days
                    // after June 3.
                    var keyDate = newList[0];
                    var valueDate = newList[0];
                    for (var i = 1; i < newList.Count; i++)
                    {
                        var aDate = newList[i];
                        if ((aDate - valueDate).Days <= 1)
                        {
                            valueDate = newList[i];
                        }
                        else
                        {
                            dic[keyDate] = valueDate;
                            keyDate = aDate;
                            valueDate = aDate;
                        }
                    }
                    // Closes the last range, which the loop always leaves open.
                    if (valueDate >= keyDate)
                    {
                        dic[keyDate] = valueDate;
                    }
                }
                return dic;
            }
            catch (Exception ex)
            {
                global::Report.Bll.Log.BllLog.Bll.Print.Error(ex);
                return null;
            }
        }
    }
}
