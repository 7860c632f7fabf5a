/*
 * Downloads campaign ("plan") report rows for PC and mobile devices from the report API and writes
 * them into a per-account report database. StartMission limits the requested range to the last 90
 * days and splits off today. Download then opens one connection and transaction under a writer
 * lock and hands each range to the device-specific fetchers, which run in parallel and page
 * through the API. Every fetched page goes through SaveData, which serializes writes on the shared
 * connection and flags failures so Download can roll back. GetDownloadDate narrows a range to the
 * days not yet stored, and today's rows are kept under a fixed placeholder date so each run can
 * delete and refresh them.
 */
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using Report.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pro.QH360API.Model.Request.ReportRequest;
using Pro.QH360API.Model.Response.ReportResponse;
using Report.Bll.BLLManager;
using System.Data.Common;
using Pro.Common;
using Report.Bll.Log;
using Report.Model.ReportDB;
using Report.Model.SQL.Model;
using Report.Model.SQL.Enum;
using CampaignRequest = Pro.QH360API.Model.Request.ReportRequest.CampaignType;
using CampaignResponse = Pro.QH360API.Model.Response.ReportResponse.CampaignType;

namespace Report.Bll.ReportDownload.Report
{
    /// <summary>
    /// Each instance serves the one account set up by its constructor. The connection and failure
    /// flag are per-instance and shared by all parallel workers of a Download call, so one Download
    /// must finish before the next one starts on the same instance.
    /// </summary>
    public class PlanReportManager : IReportManager
    {
        /// <summary>
        /// Key of the report database for this account. The constructor builds it from the auth
        /// header's account ID, and it is used both for the writer lock and for opening the
        /// connection.
        /// </summary>
        private global::Report.Model.Common.DBKey mDBKey;
        /// <summary>
        /// API client created from the account's auth header; it stays null if the constructor
        /// fails.
        /// </summary>
        private ReportService service;
        /// <summary>
        /// Opened by Download and reused from many threads by SaveData and DeleteTodayData; it is
        /// only meaningful while a Download call is running.
        /// </summary>
        private DbConnection myConn;
        /// <summary>
        /// Guards myConn so that parallel page workers issue their inserts one at a time.
        /// </summary>
        private readonly object myConnLock = new object();
        /// <summary>
        /// Set by any worker whose SaveData throws, and reset at the start of each Download. It is
        /// volatile because it is written on pool threads and read on the calling thread after the
        /// parallel work joins.
        /// </summary>
        private volatile bool mySaveFailed;
        /// <summary>
        /// Source of the cancellation flag polled by IsCancel; when it is null the run can't be
        /// cancelled.
        /// </summary>
        private global::Report.Model.Common.TaskCommand taskCommand;
        /// <summary>
        /// Raised with the failing result, the device, and whether the count call or a page call
        /// failed. It can fire from several pool threads at once.
        /// </summary>
        public event Action<APIResult, DeviceType, ReportOrCount> APIFailureCallBack;

        /// <summary>
        /// 方案数据获取类
        /// </summary>
        /// <param name="taskCommand">任务通信对象</param>
        public PlanReportManager(global::Report.Model.Common.TaskCommand taskCommand = null)
        {
            try
            {
                // The caller's key picks the auth header to load; without a key nothing is set up,
                // and later downloads have no service or database key.
                global::Report.Model.Common.DBKey key = taskCommand.Key;
                if (key == null)
                {
                    BllLog.Bll.Print.Error(MyTools.ResourceManager("0810200001"));
                    return;
                }

                this.taskCommand = taskCommand;

                // mDBKey takes the account ID from the auth header, not the task's key, so data
                // lands in that account's report database.
                APIAuthHeader authHeader = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(key.Key);

                mDBKey = new global::Report.Model.Common.DBKey()
                {
                    DBType = Model.CommEnum.EDBType.Report,
                    Key = authHeader.accountID,
                };

                service = new ReportService(authHeader);
            }
            catch (Exception ex)
            {
                // Any failure while loading the auth header is logged and swallowed, which leaves
                // the instance only partly built.
                BllLog.Bll.Print.Error(MyTools.ResourceManager("0810200002") + ex);
            }
        }

        /// <summary>
        /// 开始方案数据下载
        /// </summary>
        /// <param name="aStartdate">开始时间</param>
        /// <param name="aEnddate">结束时间</param>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                // sStart may be moved later so the range never reaches back more than 90 days
                // counting today; the end date is never moved.
                DateTime sStart = aStartdate;
                // Age is counted inclusively: a start 120 days ago gives 121 > 90. If the end is
                // that old too, the whole range is out of reach and nothing runs. If the end is 10
                // days ago (11), the start becomes 89 days ago, so the window is today plus 89
                // earlier days.
                if (((DateTime.Now.Date - aStartdate.Date).Days + 1) > 90)
                {
                    if (((DateTime.Now.Date - aEnddate.Date).Days + 1) > 90)
                        return;
                    // This keeps the current time of day, but Download and GetDownloadDate only
                    // use the date part.
                    sStart = DateTime.Now.AddDays(-89);
                }

                DateTime sNow = DateTime.Now;
                // There are three cases. An end date other than today gives one range. Start and
                // end both today give a single today range, which Download sends to the real-time
                // calls. Otherwise the range is split into start..yesterday and today..today, so
                // past days and today go through different API calls.
                if(aEnddate.Date != sNow.Date)
                {
                    Dictionary<DateTime, DateTime> dic = new Dictionary<DateTime, DateTime>();
                    dic[sStart] = aEnddate;
                    if (dic != null && dic.Count > 0)
                    {
                        this.Download(dic);
                    }
                    else
                    {
                        return;
                    }
                }else if(sStart.Date == sNow.Date)
                {
                    Dictionary<DateTime, DateTime> dic = new Dictionary<DateTime, DateTime>();
                    dic[sStart] = aEnddate;
                    this.Download(dic);
                }else
                {
                    Dictionary<DateTime, DateTime> dic = new Dictionary<DateTime, DateTime>();
                    dic[sStart] = aEnddate.AddDays(-1);
                    // This entry is keyed by aEnddate itself and keeps its time of day; Download
                    // compares only date parts.
                    dic[aEnddate] = aEnddate;
                    this.Download(dic);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only; the caller gets no signal.
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// Returns true only when a task command was supplied and its IsCancel flag is set. It is
        /// polled between steps, so an API call already in flight still finishes.
        /// </summary>
        private bool IsCancel()
        {
            if (taskCommand != null)
            {
                if (taskCommand.IsCancel == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Raises APIFailureCallBack when it has subscribers; it is called from inside parallel
        /// loops.
        /// </summary>
        private void OnAPIFailureCallBack(APIResult aResult, DeviceType aType, ReportOrCount aFlag)
        {
            if (APIFailureCallBack != null)
            {
                APIFailureCallBack(aResult, aType, aFlag);
            }
        }

        /// <summary>
        /// Logs the code and message of only the first failure; when no failures are listed it logs
        /// an empty line.
        /// </summary>
        private void Log(APIResult aResult)
        {
            string sLog = string.Empty;
            if (aResult.Failures != null && aResult.Failures.Count > 0)
            {
                sLog = aResult.Failures[0].code + " " + aResult.Failures[0].message;
            }
            BllLog.Bll.Print.Error(sLog);
        }

        /// <summary>
        /// 下载计划数据（DimDay）
        /// </summary>

        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            // Cancel and an empty range map are checked before the lock is taken, so these exits
            // hold no lock.
            if (IsCancel()) return;
            if (aDicDate == null || aDicDate.Count == 0)
                return;
            // Writer lock on this account's database for the whole run. The finally block releases
            // it, so every path after this line frees it.
            BLLFactory.DBManager.DBLock.AcquireWriter(this.mDBKey);
            DbTransaction myTrans = null;
            try
            {
                // The connection is stored in myConn for SaveData and DeleteTodayData, which run
                // on parallel workers. mySaveFailed is cleared here so a flag left by an earlier
                // run can't roll back this one.
                this.myConn = BLLFactory.DBManager.DbCon.GetConn(mDBKey);
                myTrans = myConn.BeginTransaction();
                mySaveFailed = false;
                // Removes the rows GetItem stored under the placeholder date for today, so today's
                // figures are replaced rather than added to.
                DeleteTodayData();//删除当天数据
                // One reusable command that writes ReportDay rows marking which days have been
                // downloaded.
                DbCommand replaceCommand = BLLFactory.ReportDay.GetReplaceCommand(myConn);
                foreach (KeyValuePair<DateTime, DateTime> tDto in aDicDate)
                {
                    DateTime sStart = tDto.Key.Date;
                    DateTime sEnd = tDto.Value.Date;

                    // Both ends today means only today is wanted, which the real-time calls cover;
                    // no ReportDay rows are written in this case.
                    if (sStart.ToShortDateString().Equals(DateTime.Now.ToShortDateString())
                        && sEnd.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                    {
                        // PC and mobile fetches run side by side, and Invoke returns only when
                        // both are done, so every write is issued before the commit decision.
                        System.Threading.Tasks.Parallel.Invoke(
                                () => DownloadPlanNow_PC(),
                                () => DownloadPlanNow_Mobile());
                        continue;
                    }
                    // Past ranges fetch both devices in parallel and then mark each day as
                    // downloaded.
                    System.Threading.Tasks.Parallel.Invoke(
                            () => DownloadPlan_PC(sStart, sEnd),
                            () => DownloadPlan_Mobile(sStart, sEnd));
                    // One ReportDay row per day for each of RType 2 and 1; for example, a
                    // three-day range writes six rows.
                    while (sStart <= sEnd)
                    {
                        MReportDay[] mReportDaies = new MReportDay[]{
                            new MReportDay(){RDateTime = sStart, RType = 2},
                            new MReportDay(){RDateTime = sStart, RType = 1}
                        };
                        foreach (MReportDay mReportDay in mReportDaies)
                        {
                            BLLFactory.ReportDay.SetParameter(replaceCommand, mReportDay);
                            replaceCommand.ExecuteNonQuery();
                        }
                        sStart = sStart.AddDays(1);
                    }
                }
                // A cancel or a failed save that happens during the download rolls back
                // everything written so far, so a partly fetched range is never committed.
                if (IsCancel() || mySaveFailed)
                {
                    myTrans.Rollback();
                    return;
                }
                myTrans.Commit(); // 提交事务
            }
            catch (Exception ex)
            {
                // myTrans is null if getting the connection or beginning the transaction threw; in
                // that case there is nothing to roll back.
                if (myTrans != null)
                {
                    myTrans.Rollback();
                }
                BllLog.Bll.Print.Error(ex);
            }
            finally
            {
                BLLFactory.DBManager.DBLock.ReleaseWriter(this.mDBKey);
            }
        }

        /// <summary>
        /// 下载计划数据PC
        /// </summary>
        public void DownloadPlan_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                // With criticalCount 0, only days with no stored PC rows in the range are fetched,
                // grouped into contiguous ranges. Each range becomes one count call plus its
                // pages.
                var _dateList = GetDownloadDate(mDBKey, aStartDate, aEndDate, 0, DeviceType.PC);

                // Each missing range runs on its own pool thread; a cancel stops ranges that
                // haven't started yet.
                Parallel.ForEach(_dateList, date =>
                {
                    if (IsCancel())
                        return;

                    CampaignCountType _DataCountRequest = new CampaignCountType();
                    _DataCountRequest.startDate = date.Key.ToString("yyyy-MM-dd");
                    _DataCountRequest.endDate = date.Value.ToString("yyyy-MM-dd");
                    _DataCountRequest.type = ReportDeviceType.PC.ToString();
                    ReportCountType dataCount;
                    // The count call gives the number of pages for this range and device, and
                    // pages 1..totalPage are then fetched.
                    var _result = service.campaignCount(_DataCountRequest, out dataCount);
                    if (_result.Status == ResultStatus.Success && dataCount.totalPage > 0)
                    {
                        //生成页码集合
                        List<int> _pageList = new List<int>();
                        // For example, totalPage 3 gives pages 1, 2 and 3. These are fetched in
                        // parallel with no fixed order, so pages may be saved in any order.
                        for (int _page = 1; _page <= dataCount.totalPage; _page++)
                        {
                            _pageList.Add(_page);
                        }
                        //并行最大化查询数据
                        Parallel.ForEach(_pageList, _page =>
                        {
                            try
                            {
                                CampaignRequest _DataRequest = new CampaignRequest();
                                _DataRequest.startDate = date.Key.ToString("yyyy-MM-dd");
                                _DataRequest.endDate = date.Value.ToString("yyyy-MM-dd");
                                _DataRequest.type = ReportDeviceType.PC.ToString();
                                _DataRequest.page = _page;
                                CampaignResponse data;
                                // A successful page with rows is saved at once and an empty page
                                // is skipped silently. A failed page raises the callback as a
                                // Report failure and is logged, while the other pages go on.
                                var _result2 = service.campaign(_DataRequest, out data);
                                if (_result2.Status == ResultStatus.Success)
                                {
                                    if (data != null && data.campaignList != null && data.campaignList.Count > 0)
                                    {
                                        SaveData(DeviceType.PC, data.campaignList);
                                    }
                                }
                                else
                                {
                                    OnAPIFailureCallBack(_result2, DeviceType.PC, ReportOrCount.Report);
                                    Log(_result2);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Exceptions are logged per page so one bad page doesn't stop the
                                // others. This path does not set mySaveFailed, so Download still
                                // commits.
                                BllLog.Bll.Print.Error(ex);
                            }
                        });
                        // Leaves only this range's lambda, skipping the count-failure report
                        // below.
                        return;
                    }
                    // Reached both when the count call fails and when it succeeds with zero pages;
                    // both cases are reported as a Count failure.
                    OnAPIFailureCallBack(_result, DeviceType.PC, ReportOrCount.Count);
                    Log(_result);
                });
            }
            catch (Exception ex)
            {
                // Also catches exceptions that Parallel.ForEach rethrows from any range, which end
                // the whole PC download.
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// 下载计划数据Mobile
        /// </summary>
        public void DownloadPlan_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                // Same flow as DownloadPlan_PC, using the mobile device type in both the
                // stored-day lookup and the API requests. Download runs the two at the same time,
                // and they share SaveData's lock.
                var _dateList = GetDownloadDate(mDBKey, aStartDate, aEndDate, 0, DeviceType.Mobile);
                Parallel.ForEach(_dateList, date =>
                {
                    if (IsCancel())
                        return;

                    CampaignCountType _DataCountRequest = new CampaignCountType();
                    _DataCountRequest.startDate = date.Key.ToString("yyyy-MM-dd");
                    _DataCountRequest.endDate = date.Value.ToString("yyyy-MM-dd");
                    _DataCountRequest.type = ReportDeviceType.Mobile.ToString();
                    ReportCountType dataCount;
                    var _result = service.campaignCount(_DataCountRequest, out dataCount);
                    // A count failure or a zero-page result is reported below as a Count failure
                    // for Mobile.
                    if (_result.Status == ResultStatus.Success && dataCount.totalPage > 0)
                    {
                        //生成页码集合
                        List<int> _pageList = new List<int>();
                        for (int _page = 1; _page <= dataCount.totalPage; _page++)
                        {
                            _pageList.Add(_page);
                        }
                        //并行最大化查询数据
                        Parallel.ForEach(_pageList, _page =>
                        {
                            try
                            {
                                CampaignRequest _DataRequest = new CampaignRequest();
                                _DataRequest.startDate = date.Key.ToString("yyyy-MM-dd");
                                _DataRequest.endDate = date.Value.ToString("yyyy-MM-dd");
                                _DataRequest.type = ReportDeviceType.Mobile.ToString();
                                _DataRequest.page = _page;
                                CampaignResponse data;
                                var _result2 = service.campaign(_DataRequest, out data);
                                if (_result2.Status == ResultStatus.Success)
                                {
                                    if (data != null && data.campaignList != null && data.campaignList.Count > 0)
                                    {
                                        SaveData(DeviceType.Mobile, data.campaignList);
                                    }
                                }
                                else
                                {
                                    // A failed page is reported as a Report failure; the other
                                    // pages continue.
                                    OnAPIFailureCallBack(_result2, DeviceType.Mobile, ReportOrCount.Report);
                                    Log(_result2);
                                }
                            }
                            catch (Exception ex)
                            {
                                BllLog.Bll.Print.Error(ex);
                            }
                        });
                        return;
                    }
                    OnAPIFailureCallBack(_result, DeviceType.Mobile, ReportOrCount.Count);
                    Log(_result);
                });
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// 下载提前获取计划数据PC
        /// </summary>
        public void DownloadPlanNow_PC()
        {
            try
            {
                // Real-time variant: the requests carry no dates, so the API decides which period
                // it returns. GetItem stores rows dated today under the placeholder date.
                if (IsCancel())
                    return;
                CampaignNowCountType _DataCountRequest = new CampaignNowCountType();
                _DataCountRequest.type = ReportDeviceType.PC.ToString();
                ReportCountType dataCount;
                var _result = service.campaignNowCount(_DataCountRequest, out dataCount);
                // Unlike the dated download, a failed count or page is not reported through
                // APIFailureCallBack or logged; it just saves nothing.
                if (_result.Status == ResultStatus.Success)
                {
                    if (dataCount.totalPage > 0)
                    {
                        //生成页码集合
                        List<int> _pageList = new List<int>();
                        for (int _page = 1; _page <= dataCount.totalPage; _page++)
                        {
                            _pageList.Add(_page);
                        }
                        //并行最大化查询数据
                        Parallel.ForEach(_pageList, _page =>
                        {
                            try
                            {
                                CampaignNowType _DataRequest = new CampaignNowType();
                                _DataRequest.type = ReportDeviceType.PC.ToString();
                                _DataRequest.page = _page;
                                CampaignResponse data;
                                var _result2 = service.campaignNow(_DataRequest, out data);
                                if (_result2.Status == ResultStatus.Success)
                                {
                                    if (data != null && data.campaignList != null && data.campaignList.Count > 0)
                                    {
                                        SaveData(DeviceType.PC, data.campaignList);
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
            }
            catch (Exception ex)
            {
                // The exception is logged after a resource message.
                BllLog.Bll.Print.Error(MyTools.ResourceManager("0810200003"), ex);
            }
        }

        /// <summary>
        /// 下载提前获取计划数据Mobile
        /// </summary>
        public void DownloadPlanNow_Mobile()
        {
            try
            {
                // Mirrors DownloadPlanNow_PC with the mobile device type; Download starts both
                // together when only today is requested.
                if (IsCancel())
                    return;
                CampaignNowCountType _DataCountRequest = new CampaignNowCountType();
                _DataCountRequest.type = ReportDeviceType.Mobile.ToString();
                ReportCountType dataCount;
                var _result = service.campaignNowCount(_DataCountRequest, out dataCount);
                if (_result.Status == ResultStatus.Success)
                {
                    if (dataCount.totalPage > 0)
                    {
                        //生成页码集合
                        List<int> _pageList = new List<int>();
                        for (int _page = 1; _page <= dataCount.totalPage; _page++)
                        {
                            _pageList.Add(_page);
                        }
                        //并行最大化查询数据
                        Parallel.ForEach(_pageList, _page =>
                        {
                            try
                            {
                                CampaignNowType _DataRequest = new CampaignNowType();
                                _DataRequest.type = ReportDeviceType.Mobile.ToString();
                                _DataRequest.page = _page;
                                CampaignResponse data;
                                var _result2 = service.campaignNow(_DataRequest, out data);
                                // Failed pages are dropped with no callback or log.
                                if (_result2.Status == ResultStatus.Success)
                                {
                                    if (data != null && data.campaignList != null && data.campaignList.Count > 0)
                                    {
                                        SaveData(DeviceType.Mobile, data.campaignList);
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
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(MyTools.ResourceManager("0810200003"), ex);
            }
        }

        /// <summary>
        /// 保存方案数据
        /// </summary>
        private void SaveData(DeviceType aDevice, List<CampaignItem> aData)
        {
            // The lock covers the whole try/catch, so only one worker at a time uses myConn and
            // its commands, whatever device or page the data came from.
            lock (myConnLock)
            try
            {
                if (IsCancel())
                    return;

                // A new replace command is created on the shared connection for each page.
                DbCommand replaceCommand = BLLFactory.Plan.GetReplaceCommand(myConn);

                //拆分同一计划同一天的数据  new{计划ID ，时间}
                List<CampaignItem> _targetData = new List<CampaignItem>();
                // Groups rows by campaign ID plus short date text and keeps the first item of each
                // group. For example, two rows for campaign 7 on the same day keep only the one
                // listed first.
                foreach (var item in aData.GroupBy(d => d.campaignId.ToString() + d.date.ToShortDateString()).ToList())
                {
                    var _data = item.ToList();
                    _targetData.Add(_data[0]);
                }

                foreach (CampaignItem iCampaign in _targetData)
                {
                    // Cancel is checked per row, so rows already written from this page stay in
                    // the transaction. Download then rolls back, because it checks IsCancel too.
                    if (IsCancel())
                        return;

                    MPlan mPlan = GetItem(aDevice, iCampaign);
                    // Items GetItem couldn't convert are skipped without marking the run as
                    // failed.
                    if (mPlan != null)
                    {
                        BLLFactory.Plan.SetParameter(replaceCommand, mPlan);
                        BLLFactory.Plan.ExecuteNonQuery(replaceCommand);
                    }
                }
            }
            catch (Exception ex)
            {
                // Marks the run as failed so Download rolls back the whole transaction instead of
                // committing a partial set; the rest of this page is not written.
                mySaveFailed = true;
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// 转换等效实体计划
        /// </summary>
        private MPlan GetItem(DeviceType aDevice, CampaignItem aData)
        {
            try
            {
                // Returns null for a missing item or on any error, and SaveData skips null.
                if (aData == null)
                {
                    return null;
                }
                MPlan mPlan = new MPlan();
                mPlan.PlanID = aData.campaignId;
                mPlan.PlanName = aData.campaignName;
                mPlan.RDate = aData.date;
                //临时处理时间存储数据问题
                if (mPlan.RDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    mPlan.RDate = MyConvert.ToDateTime("2000-01-01 00:00:00", "");
                }
                // The device enum's numeric value is stored as the row type; GetDownloadDate
                // filters on the same value.
                mPlan.RType = (short)aDevice;
                mPlan.RCost = aData.totalCost;
                mPlan.RImpression = aData.views;
                mPlan.RClick = aData.clicks;
                // Cost per click is total cost divided by clicks, or 0 when there are no clicks.
                mPlan.RCpc = (aData.clicks == 0) ? 0 : (aData.totalCost / aData.clicks);
                // Click-through rate is clicks over views, scaled by CtrMultiples and truncated to
                // a whole number, or 0 when there are no views. For example, 3 clicks on 200 views
                // gives 0.015 times CtrMultiples, cut toward zero. The decimal cast on views keeps
                // the division decimal.
                mPlan.RCtr = (aData.views == 0) ? 0 : (long)((aData.clicks / ((decimal)aData.views) * MyTools.CtrMultiples));
                return mPlan;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 删除当天计划数据
        /// </summary>
        private void DeleteTodayData()
        {
            try
            {
                // Matches only rows whose RDate equals the placeholder date that GetItem uses for
                // today's data.
                List<SqlWhere> whereList = new List<SqlWhere>();
                SqlWhere where = BLLFactory.Plan.GetWhereEqual(ESqlConnectionSign.And,
                    nameof(MPlan.RDate), MyConvert.ToDateTime("2000-01-01 00:00:00", ""));
                whereList.Add(where);

                // Runs on the shared connection, so it must be called after Download has set
                // myConn.
                DbCommand deleteCommand = BLLFactory.Plan.GetDeleteCommand(myConn, whereList);
                BLLFactory.Plan.ExecuteNonQuery(deleteCommand);
            }
            catch (Exception ex)
            {
                // A failed delete is logged and ignored; the download continues and mySaveFailed
                // is not set.
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除计划数据
        /// </summary>
        private bool DeletePlanData(DateTime aStartDate, DateTime aEndDate, DeviceType aType)
        {
            // Builds an RDate range condition and a device condition, then deletes through mDBKey
            // instead of myConn.
            List<SqlWhere> whereList = new List<SqlWhere>();
            SqlWhere where = new SqlWhere();
            where.ColumnName = nameof(MPlan.RDate);
            where.Connection = ESqlConnectionSign.And;
            where.Search = ESqlSearchSign.Between;
            where.Value = (new object[] { aStartDate, aEndDate });
            whereList.Add(where);

            // DeviceType.All becomes an IN over the PC and mobile codes; any other type matches
            // only its own code.
            if (aType == DeviceType.All)
            {
                SqlWhere where2 = new SqlWhere();
                where2.ColumnName = nameof(MPlan.RType);
                where2.Connection = ESqlConnectionSign.And;
                where2.Search = ESqlSearchSign.IN;
                where2.Value = (new object[] { (short)DeviceType.PC, (short)DeviceType.Mobile });
                whereList.Add(where2);
            }
            else
            {
                SqlWhere where2 = new SqlWhere();
                where2.ColumnName = nameof(MPlan.RType);
                where2.Connection = ESqlConnectionSign.And;
                where2.Search = ESqlSearchSign.Equal;
                where2.Value = ((short)aType);
                whereList.Add(where2);
            }
            int result = BLLFactory.Plan.Delete(mDBKey, whereList);
            // Delete returns -1 on failure, which is logged and turned into false; any other
            // count, including 0, returns true.
            if (result == -1)
            {
                BllLog.Bll.Print.Error(MyTools.ResourceManager("0810200005"));
                return false;
            }
            return true;
        }


        /// <summary>
        /// 客户端获取需要下载计划报表的日期范围集合
        /// </summary>
        /// <returns></returns>
        public Dictionary<DateTime, DateTime> GetDownloadDate(global::Report.Model.Common.DBKey aKey, DateTime aStartDate, DateTime aEndDate, int criticalCount, DeviceType deviceType)
        {
            try
            {
                Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>();
                List<DateTime> ldate = new List<DateTime>();
                // Both ends are cut to midnight so the day loop steps in whole days and stops on
                // the end day.
                DateTime sStartDate = new DateTime(aStartDate.Date.Year, aStartDate.Date.Month, aStartDate.Date.Day);
                DateTime sEndDate = new DateTime(aEndDate.Date.Year, aEndDate.Date.Month, aEndDate.Date.Day);
                DateTime sCriticalDate = sStartDate;
                // With criticalCount N, every day after today minus N is fetched again even if
                // already stored. For example, N = 3 refetches the last two days and today. With
                // 0, as the fetchers pass, only days lacking rows are fetched.
                if (criticalCount != 0)
                {
                    sCriticalDate = DateTime.Now.Date.AddDays(0 - criticalCount);
                    sCriticalDate = new DateTime(sCriticalDate.Date.Year, sCriticalDate.Date.Month, sCriticalDate.Date.Day);
                }
                Dictionary<DateTime, DateTime> dicDate2 = new Dictionary<DateTime, DateTime>();
                Dictionary<DateTime, DateTime> dicPlan = new Dictionary<DateTime, DateTime>();
                List<SqlWhere> whereList = new List<SqlWhere>();
                // Loads the stored rows for this device in the range; their dates form the set of
                // days already downloaded.
                var wDBWhere = BLLFactory.Plan.GetWhereBetweenAnd(ESqlConnectionSign.And, nameof(MPlan.RDate), aStartDate, aEndDate);
                whereList.Add(wDBWhere);

                var wDBWhere2 = BLLFactory.Plan.GetWhereEqual(ESqlConnectionSign.And, nameof(MPlan.RType), (short)deviceType);
                whereList.Add(wDBWhere2);

                List<MPlan> mDatas = PlanReport.BPlan.GetList(aKey, whereList, null, null);
                if (mDatas != null && mDatas.Count > 0)
                {
                    foreach (MPlan item in mDatas)
                    {
                        DateTime tDateTime = item.RDate;
                        dicPlan[tDateTime] = item.RDate;
                    }
                }
                // Each day goes into the to-fetch list if it lies after the critical date or has
                // no stored row.
                for (DateTime date_str = sStartDate; date_str <= sEndDate; date_str = date_str.AddDays(1))
                {
                    DateTime data;

                    if (!dicDate2.TryGetValue(date_str.Date, out data))
                    {
                        if (criticalCount != 0 && date_str > sCriticalDate)
                            ldate.Add(date_str);
                        else
                        {
                            if (!dicPlan.TryGetValue(date_str.Date, out data))
                                ldate.Add(date_str);
                        }
                    }
                }
                dicDate.Clear();
                // Merges the ascending day list into contiguous ranges, where a gap of more than
                // one day closes the current range. For example, missing days D, D+1, D+2 and D+5
                // give {D→D+2, D+5→D+5}.
                if (ldate.Count > 0)
                {
                    DateTime left = ldate[0];
                    DateTime right = ldate[0];
                    for (int day = 1; day < ldate.Count; day++)
                    {
                        DateTime datevar = ldate[day];
                        if ((datevar - right).Days <= 1)
                        {
                            right = ldate[day];
                        }
                        else
                        {
                            dicDate[left] = right;
                            left = datevar;
                            right = datevar;
                        }
                    }
                    // Adds the last open range. right starts equal to left and only moves forward,
                    // so this runs whenever the list is non-empty.
                    if (right >= left)
                    {
                        dicDate[left] = right;
                    }
                }

                // An empty map means every day is already stored; null means the lookup failed and
                // was logged.
                return dicDate;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
                return null;
            }
        }
    }
}
