/*
 * Downloads city-level report data from the report API for PC and mobile and stores it in the
 * report database. StartMission clips the requested period to the last 90 days and splits it into
 * a past range and a same-day range. Download then handles these inside one transaction on a
 * single shared connection, holding the database writer lock. GetBatchDates narrows past ranges to
 * days with no stored rows; those are fetched page by page in parallel, deduplicated and mapped by
 * AnalysisJson and SetJson, and each day is then marked in the day table. Same-day data is stored
 * under a fixed placeholder date that DelCityReport clears at the start of each run, and
 * cancellation or a failure flagged in _pageFailed rolls the run back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Report.Bll.Log;
using Report.Model.Common;
using Report.Model;
using Report.Model.CommEnum;
using Report.Model.ReportDB;
using Report.Model.SQL.Model;
using Report.Model.SQL.Enum;
using System.Threading.Tasks;
using Report.DataInterface.Basic;
using Pro.Common;
using Pro.QH360API.Services;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.ReportRequest;
using Pro.QH360API.Model.Response.ReportResponse;
using Pro.QH360API.Model;
using RegionItem = Editor.Domain.Common.RegionItem;

namespace Report.Bll.ReportDownload.Report
{
    /// <summary>
    /// The connection, the failure flag and the write lock of a run live in instance fields, so
    /// Download calls on one instance share them.
    /// </summary>
    public class CityReportManager : IReportManager
    {
        /// <summary>
        /// 数据库Key
        /// </summary>
        private DBKey _db = null;
        /// <summary>
        /// Supplies the cancel flag that IsCanceled reads; it stays null when the task has no key.
        /// </summary>
        private TaskCommand _TaskCommand = null;
        /// <summary>
        /// api 接口
        /// </summary>
        private ReportService _api = null;
        /// <summary>
        /// 数据库连接信息（避免多次创建连接，容易锁表）
        /// </summary>
        private DbConnection _con = null;
        /// <summary>
        /// 写入锁（同一连接上的命令依次执行）
        /// </summary>
        private readonly object _writeLock = new object();
        /// <summary>
        /// Set when a page request or a write fails during the current Download call.
        /// </summary>
        private volatile bool _pageFailed = false;
        /// <summary>
        /// 丢失
        /// </summary>
        public event Action<APIResult, DeviceType, ReportOrCount> APIFailureCallBack = null;

        /// <summary>
        /// Resolves the API auth header from the task's key, points _db at the report database of
        /// that header's account, and builds the API client from the same header. A missing key or
        /// any exception is only logged; fields not reached keep their null values.
        /// </summary>
        public CityReportManager(TaskCommand taskCommand = null)
        {
            try
            {
                DBKey dbkey = taskCommand.Key;
                if (dbkey == null)
                {
                    BllLog.Bll.Print.Error("taskCommand.Key 未设置！");
                    return;
                }
                _TaskCommand = taskCommand;
                APIAuthHeader auth = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(dbkey.Key);
                _db = new DBKey() { DBType = EDBType.Report, Key = auth.accountID};
                _api = new ReportService(auth);
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error("初始化失败" + e);
            }
        }

        /// <summary>
        /// 开始任务
        /// </summary>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                DateTime date90 = aStartdate;
                // Days are counted inclusively, so a start 89 days ago gives 90 and is kept, while
                // 90 days ago gives 91 and triggers clipping. If the end is also outside the
                // window nothing is downloaded; otherwise the start moves to 89 days before now,
                // keeping the current time of day.
                if ((DateTime.Now.Date - aStartdate.Date).Days + 1 > 90)
                {
                    if ((DateTime.Now.Date - aEnddate.Date).Days + 1 > 90)
                    {
                        return;
                    }
                    date90 = DateTime.Now.AddDays(-89);
                }

                // Three cases follow. An end date other than today gives one past range. A start
                // and end both today give the single pair today to today, which Download sends to
                // the real-time path. Otherwise the period is split: a start three days ago and an
                // end today become {three days ago to yesterday, today to today}.
                DateTime dateNow = DateTime.Now;

                //判断是否同一天
                if (aEnddate.Date != dateNow.Date)
                {
                    //比较大小
                    Dictionary<DateTime, DateTime> dic = new Dictionary<DateTime, DateTime>()
                    {
                        {date90,aEnddate},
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
                else if (date90.Date == dateNow.Date)
                {
                    // Reached only when both the clipped start and the end fall on today.
                    Dictionary<DateTime, DateTime> dic = new Dictionary<DateTime, DateTime>();
                    dic[date90] = aEnddate;
                    this.Download(dic);
                }
                else
                {
                    Dictionary<DateTime, DateTime> dic = new Dictionary<DateTime, DateTime>()
                    {
                        {date90,aEnddate.AddDays(-1)},
                    };
                    // This second entry, with start and end both today, takes the real-time path
                    // in Download.
                    dic[aEnddate] = aEnddate;
                    this.Download(dic);
                }
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error(e);
            }
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="aDicDate"></param>
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            //检查是否手动停止
            if (this.IsCanceled())
            {
                return;
            }
            // A null or empty map returns before the writer lock is taken, so nothing is deleted
            // and no transaction is opened.
            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }

            DbConnection con = null;
            DbTransaction tran = null;
            // The lock is taken before the try block; the finally block releases it on every later
            // path, including the rollback and commit returns.
            BLLManager.BLLFactory.DBManager.DBLock.AcquireWriter(_db);

            try
            {
                con = BLLManager.BLLFactory.DBManager.DbCon.GetConn(_db);
                // Publishing the connection in _con lets DelCityReport and the parallel page
                // writes in AnalysisJson use this same connection; both depend on Download having
                // set it first.
                _con = con;
                tran = con.BeginTransaction();
                // Reset on each run, so a failure flagged during an earlier call does not block
                // this call's commit.
                _pageFailed = false;
                // Clears the rows stored under the placeholder date before any download, so the
                // same-day data left in the table is only what this run writes.
                this.DelCityReport();
                // One replace command serves every day-marker row; SetParameter loads new values
                // into it before each execution.
                DbCommand dbCommand = BLLManager.BLLFactory.ReportDay.GetReplaceCommand(con);
                foreach (var dic in aDicDate)
                {
                    DateTime _StartDate = dic.Key;
                    DateTime _EndDate = dic.Value;
                    // Only a range that both starts and ends today goes to the real-time
                    // endpoints, and it writes no day markers. Every other range goes through the
                    // date-range downloads, including one that ends today.
                    if (_StartDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                    {
                        if (_EndDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                        {
                            Parallel.Invoke(
                                () => this.DownloadCityNow_PC(),
                                () => this.DownloadCityNow_Mobile()
                            );
                            continue;
                        }
                    }
                    //并行
                    Parallel.Invoke(
                    () => this.DownloadCity_PC(_StartDate, _EndDate),
                    () => this.DownloadCity_Mobile(_StartDate, _EndDate)
                    );

                    // Runs after both device downloads for the range have returned. It writes one
                    // marker row per calendar day and device type, so a three-day range writes six
                    // rows, whether or not those days had data.
                    for (DateTime dt = _StartDate.Date; dt <= _EndDate.Date; dt = dt.AddDays(1))
                    {
                        MReportDay day = new MReportDay()
                        {
                            RDateTime = dt,
                            RType = (long)DeviceType.PC
                        };
                        MReportDay day2 = new MReportDay()
                        {
                            RDateTime = dt,
                            RType = (long)DeviceType.Mobile
                        };
                        foreach (var info in new MReportDay[] { day, day2 })
                        {
                            BLLManager.BLLFactory.ReportDay.SetParameter(dbCommand, info);
                            dbCommand.ExecuteNonQuery();
                        }
                    }
                }

                // The download methods return early when cancelled. This rollback discards the
                // partial report rows and the day markers together, so a cancelled or failed run
                // stores nothing.
                if (this.IsCanceled() || _pageFailed)
                {
                    tran.Rollback();
                    return;
                }
                tran.Commit();
                return;
            }
            catch (Exception e)
            {
                // tran is still null only when getting the connection or beginning the transaction
                // threw.
                if (tran != null)
                {
                    tran.Rollback();
                }
                BllLog.Bll.Print.Error(e);
                return;
            }
            finally
            {
                BLLManager.BLLFactory.DBManager.DBLock.ReleaseWriter(_db);
            }
        }

        /// <summary>
        /// 检查是否取消执行
        /// </summary>
        /// <returns></returns>
        private bool IsCanceled()
        {
            // A null _TaskCommand counts as not cancelled, so a manager built without a task runs
            // to the end.
            if (this._TaskCommand != null && this._TaskCommand.IsCancel)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 按地域跳数下载
        /// </summary>
        public void DownloadCity_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                // With aDay 0, GetBatchDates returns only the sub-ranges of days that have no PC
                // rows in the city table yet, so stored days are not requested again. An empty map
                // means nothing is fetched.
                Dictionary<DateTime, DateTime> dic2 = this.GetBatchDates(_db, aStartDate, aEndDate, 0, DeviceType.PC);

                //并行下载    
                Parallel.ForEach(dic2, date =>
                {
                    //检查是否手动停止
                    if (this.IsCanceled())
                    {
                        // Returning from the lambda skips only this range; the other ranges check
                        // the flag themselves.
                        return;
                    }
                    var cityTypeParam = new CityCountType();
                    cityTypeParam.startDate = date.Key.ToString("yyyy-MM-dd");
                    cityTypeParam.endDate = date.Value.ToString("yyyy-MM-dd");
                    cityTypeParam.type = ReportDeviceType.PC.ToString();
                    ReportCountType result;
                    APIResult apiStatusResult = _api.cityCount(cityTypeParam, out result);
                    // cityCount gives the page count for the range. A failed call or zero pages
                    // skips the range without setting _pageFailed.
                    if (apiStatusResult.Status == ResultStatus.Success && result.totalPage > 0)
                    {
                        // Pages are numbered from 1, so totalPage 3 gives pages 1, 2 and 3. They
                        // are requested in parallel, so their rows reach AnalysisJson in no fixed
                        // order.
                        List<int> ls = new List<int>();
                        for (int i = 1; i <= result.totalPage; i++)
                        {
                            ls.Add(i);
                        }
                        Parallel.ForEach(ls, (_page) =>
                        {
                            //检查是否手动停止
                            if (this.IsCanceled())
                            {
                                return;
                            }
                            try
                            {
                                var cityParam = new Pro.QH360API.Model.Request.ReportRequest.CityType();
                                cityParam.startDate = date.Key.ToString("yyyy-MM-dd");
                                cityParam.endDate = date.Value.ToString("yyyy-MM-dd");
                                cityParam.type = ReportDeviceType.PC.ToString();
                                cityParam.page = _page;
                                Pro.QH360API.Model.Response.ReportResponse.CityType cityresult;
                                APIResult cityAPIStatusResult = _api.city(cityParam, out cityresult);
                                // An empty or unsuccessful page is skipped quietly; only an
                                // exception, here or inside AnalysisJson, marks the run as failed.
                                if (cityAPIStatusResult.Status == ResultStatus.Success && cityresult != null && cityresult.cityList != null && cityresult.cityList.Count > 0)
                                {
                                    AnalysisJson(DeviceType.PC, cityresult.cityList);
                                }
                            }
                            catch (Exception e)
                            {
                                // The flag makes Download roll back the whole transaction once all
                                // downloads have finished.
                                _pageFailed = true;
                                BllLog.Bll.Print.Error(e);
                            }
                        }
                        );
                    }

                });
            }
            catch (Exception e)
            {

                // An exception outside the page loop, such as one from cityCount, lands here and
                // is only logged; _pageFailed stays unchanged.
                BllLog.Bll.Print.Error(e);
            }

        }

        /// <summary>
        /// 批下载-按跳数
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadCity_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                // Same flow as DownloadCity_PC, with Mobile as the device type for both the API
                // requests and the stored-day lookup in GetBatchDates.
                Dictionary<DateTime, DateTime> dic2 = this.GetBatchDates(_db, aStartDate, aEndDate, 0, DeviceType.Mobile);
                Parallel.ForEach(dic2, (date) =>
                {
                    //检查是否手动停止
                    if (this.IsCanceled())
                    {
                        return;
                    }
                    var cityTypeParam = new CityCountType();
                    cityTypeParam.startDate = date.Key.ToString("yyyy-MM-dd");
                    cityTypeParam.endDate = date.Value.ToString("yyyy-MM-dd");
                    cityTypeParam.type = ReportDeviceType.Mobile.ToString();
                    ReportCountType result;
                    APIResult apiStatusResult = _api.cityCount(cityTypeParam, out result);
                    if (apiStatusResult.Status == ResultStatus.Success && result.totalPage > 0)
                    {
                        List<int> ls = new List<int>();
                        for (int i = 1; i <= result.totalPage; i++)
                        {
                            ls.Add(i);
                        }
                        Parallel.ForEach(ls, (_page) =>
                        {
                            //检查是否手动停止
                            if (this.IsCanceled())
                            {
                                return;
                            }
                            try
                            {
                                var cityParam = new Pro.QH360API.Model.Request.ReportRequest.CityType();
                                cityParam.startDate = date.Key.ToString("yyyy-MM-dd");
                                cityParam.endDate = date.Value.ToString("yyyy-MM-dd");
                                cityParam.type = ReportDeviceType.Mobile.ToString();
                                cityParam.page = _page;
                                Pro.QH360API.Model.Response.ReportResponse.CityType cityresult;
                                APIResult cityAPIStatusResult = _api.city(cityParam, out cityresult);
                                if (cityAPIStatusResult.Status == ResultStatus.Success && cityresult != null && cityresult.cityList != null && cityresult.cityList.Count > 0)
                                {
                                    AnalysisJson(DeviceType.Mobile, cityresult.cityList);
                                }
                            }
                            catch (Exception e)
                            {
                                // Marks the run failed exactly as in the PC path, so Download
                                // rolls back.
                                _pageFailed = true;
                                BllLog.Bll.Print.Error(e);
                            }
                        }
                        );
                    }
                }
                );
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error(e);
            }

        }

        /// <summary>
        /// 按地域下载当前
        /// </summary>
        public void DownloadCityNow_PC()
        {
            try
            {
                //检查是否手动停止
                if (this.IsCanceled())
                {
                    return;
                }
                // The real-time requests carry only the device type and, for pages, a page number;
                // they carry no dates.
                var cityTypeParam = new CityNowCountType();
                cityTypeParam.type = ReportDeviceType.PC.ToString();
                ReportCountType result;
                APIResult apiStatusResult = _api.cityNowCount(cityTypeParam, out result);
                if (apiStatusResult.Status == ResultStatus.Success && result.totalPage > 0)
                {
                    List<int> ls = new List<int>();
                    for (int i = 1; i <= result.totalPage; i++)
                    {
                        ls.Add(i);
                    }
                    // Pages run in parallel without a cancel check of their own; AnalysisJson
                    // still checks the flag before writing.
                    Parallel.ForEach(ls, (_page) =>
                    {
                        try
                        {
                            var cityNowType = new Pro.QH360API.Model.Request.ReportRequest.CityNowType();
                            cityNowType.type = ReportDeviceType.PC.ToString();
                            cityNowType.page = _page;
                            Pro.QH360API.Model.Response.ReportResponse.CityNowType cityresult;
                            APIResult cityAPIStatusResult = _api.cityNow(cityNowType, out cityresult);
                            if (cityAPIStatusResult.Status == ResultStatus.Success && cityresult != null && cityresult.cityNowList != null && cityresult.cityNowList.Count > 0)
                            {
                                AnalysisJson(DeviceType.PC, cityresult.cityNowList);
                            }
                        }
                        catch (Exception e)
                        {
                            // Unlike the date-range downloads, a failing page here is only logged
                            // and leaves _pageFailed unchanged, so on its own it does not roll the
                            // run back.
                            BllLog.Bll.Print.Error(e);
                        }
                    }
                    );
                }
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error("PC端,按照地域进行统计接口报异常：", e);
            }
        }

        /// <summary>
        /// 按地域进行实时数据统计
        /// </summary>
        public void DownloadCityNow_Mobile()
        {
            try
            {
                //检查是否手动停止
                if (this.IsCanceled())
                {
                    return;
                }
                // Mobile counterpart of DownloadCityNow_PC, with the same flow and the same
                // failure handling.
                var cityTypeParam = new CityNowCountType();
                cityTypeParam.type = ReportDeviceType.Mobile.ToString();
                ReportCountType result;
                APIResult apiStatusResult = _api.cityNowCount(cityTypeParam, out result);
                if (apiStatusResult.Status == ResultStatus.Success && result.totalPage > 0)
                {
                    List<int> ls = new List<int>();
                    for (int i = 1; i <= result.totalPage; i++)
                    {
                        ls.Add(i);
                    }
                    Parallel.ForEach(ls, (_page) =>
                    {
                        try
                        {
                            var cityNowType = new Pro.QH360API.Model.Request.ReportRequest.CityNowType();
                            cityNowType.type = ReportDeviceType.Mobile.ToString();
                            cityNowType.page = _page;
                            Pro.QH360API.Model.Response.ReportResponse.CityNowType cityresult;
                            APIResult cityAPIStatusResult = _api.cityNow(cityNowType, out cityresult);
                            if (cityAPIStatusResult.Status == ResultStatus.Success && cityresult != null && cityresult.cityNowList != null && cityresult.cityNowList.Count > 0)
                            {
                                AnalysisJson(DeviceType.Mobile, cityresult.cityNowList);
                            }
                        }
                        catch (Exception e)
                        {
                            BllLog.Bll.Print.Error(e);
                        }
                    }
                    );
                }
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error("手机端按照地域进行统计接口报异常:", e);
            }
        }

        /// <summary>
        /// 删除实时城市数据
        /// </summary>
        private void DelCityReport()
        {
            try
            {
                List<SqlWhere> listWheres = new List<SqlWhere>();
                // Matches rows whose RDATE equals the placeholder minimum date, which SetJson
                // assigns to every row dated today, so only same-day rows are removed. It runs on
                // _con and so needs Download to have set it; a failure is only logged and the run
                // continues.
                SqlWhere where = BLLManager.BLLFactory.CityReport.GetWhereEqual(ESqlConnectionSign.And, ReportDataConfigKeys.RDATE, Pro.Common.MyConvert.ToDateTime(Pro.Common.MyTools.MinDate));
                listWheres.Add(where);
                DbCommand dbCommand = BLLManager.BLLFactory.CityReport.GetDeleteCommand(_con, listWheres);
                ((IBasic)BLLManager.BLLFactory.CityReport).ExecuteNonQuery(dbCommand);
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error(e);
            }
        }

        /// <summary>
        /// 分析Json
        /// </summary>
        private void AnalysisJson(DeviceType aType, List<CityItem> aData)
        {
            try
            {
                //检查是否手动停止
                if (this.IsCanceled())
                {
                    return;
                }
                DbCommand dbCommand = null;
                //避免重复插入      
                var rd = aData.GroupBy(d => d.provinceName + d.cityId.ToString() + d.campaignId.ToString() + d.groupId.ToString() + d.date.ToShortDateString()).ToList();
                List<CityItem> aData2 = new List<CityItem>();
                foreach (var d in rd)
                {
                    var eg = d.ToList();
                    aData2.Add(eg[0]);
                }
                // Every page writes through the shared _con, so this lock makes the writes run one
                // after another; the grouping above runs outside the lock.
                lock (_writeLock)
                {
                    dbCommand = BLLManager.BLLFactory.CityReport.GetReplaceCommand(_con);
                    foreach (CityItem d in aData2)
                    {
                        //检查是否手动停止
                        if (this.IsCanceled())
                        {
                            return;
                        }

                        MCityReport Info = this.SetJson(aType, d);
                        // SetJson returns null for a null item or a mapping error; such rows are
                        // skipped without marking the run failed.
                        if (Info != null)
                        {
                            BLLManager.BLLFactory.CityReport.SetParameter(dbCommand, Info);
                            ((IBasic)BLLManager.BLLFactory.CityReport).ExecuteNonQuery(dbCommand);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A write error marks the run failed, so Download rolls back instead of committing
                // a partial report.
                _pageFailed = true;
                BllLog.Bll.Print.Error(e);
            }
        }

        /// <summary>
        /// 分析Json
        /// </summary>
        private MCityReport SetJson(DeviceType aType, CityItem d)
        {
            try
            {
                if (d == null)
                {
                    return null;
                }
                MCityReport Info = new MCityReport();
                // A nonzero city ID is copied as is. A zero ID needs a derived ID. An empty name
                // becomes 其他 and gets the province area code times 1000, so area code 11 gives
                // 11000. Province 海外 gets the fixed ID 99999, and any other name gets the bare
                // province area code. The 其他 check comes first, so an overseas row without a city
                // name also goes through the province lookup.
                if (d.cityId == 0)
                {
                    if (string.IsNullOrEmpty(d.cityName))
                    {
                        d.cityName = "其他";
                    }
                    if (d.cityName.Equals("其他"))
                    {
                        RegionItem dregion = BReportFactory.RegionFactory.GetRegionByAreaName(d.provinceName);
                        Info.CityID = dregion.areacode * 1000;
                        Info.CityName = "其他";
                    }
                    else if (d.provinceName.Equals("海外"))
                    {
                        Info.CityID = 99999;
                        Info.CityName = d.cityName;
                    }
                    else
                    {
                        RegionItem dregion = BReportFactory.RegionFactory.GetRegionByAreaName(d.provinceName);
                        Info.CityID = dregion.areacode;
                        Info.CityName = d.cityName;
                    }
                }
                else
                {
                    Info.CityID = d.cityId;
                    Info.CityName = d.cityName;
                }

                Info.ProvinceName = d.provinceName;
                Info.PlanID = d.campaignId;
                Info.PlanName = d.campaignName;
                Info.GroupID = d.groupId;
                Info.GroupName = d.groupName;
                Info.RDate = d.date;

                //是否属于流式处理
                if (Info.RDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    // Today's rows are stored under the placeholder minimum date. This keeps them
                    // outside the date range GetBatchDates queries and lets DelCityReport remove
                    // them on the next run.
                    Info.RDate = Pro.Common.MyConvert.ToDateTime(Pro.Common.MyTools.MinDate);
                }
                Info.RType = (short)aType;
                Info.RCost = d.totalCost;
                Info.RImpression = d.views;
                Info.RClick = d.clicks;
                // Both ratios guard against zero. A cost of 60 over 4 clicks gives a CPC of 15.
                // For 3 clicks over 200 views, the CTR is 0.015 scaled by CtrMultiples, then cut
                // to a whole number by the long cast.
                Info.RCpc = d.clicks == 0 ? 0 : d.totalCost / d.clicks;
                Info.RCtr = d.views == 0 ? 0 : (long)((d.clicks / (decimal)d.views) * Pro.Common.MyTools.CtrMultiples);
                return Info;
            }
            catch (Exception e)
            {
                // Any exception while mapping, for example from the region lookup, is logged and
                // the row is dropped by the caller.
                BllLog.Bll.Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 获取日期集合
        /// </summary>
        /// <param name="aDay"></param>
        /// <returns></returns>
        private Dictionary<DateTime, DateTime> GetBatchDates(DBKey aDbKey ,DateTime aStartDate, DateTime aEndDate, int aDay, DeviceType aType)
        {
            try
            {
                Dictionary<DateTime, DateTime> retDic = new Dictionary<DateTime, DateTime>(); //最终返回查询区间 
                List<DateTime> retLst = new List<DateTime>();   //必须统计的日期区间 

                // Start and end are reduced to midnight, so the day loop below steps over whole
                // calendar dates.
                DateTime date90 = new DateTime(aStartDate.Date.Year, aStartDate.Date.Month, aStartDate.Date.Day);
                DateTime dateNow = new DateTime(aEndDate.Date.Year, aEndDate.Date.Month, aEndDate.Date.Day);
                DateTime queryStart = date90;
                // A nonzero aDay marks every day after today minus aDay for download even if it is
                // stored; both callers pass 0, so only missing days are returned.
                if (aDay != 0)
                {
                    queryStart = DateTime.Now.Date.AddDays(0 - aDay).Date;
                    queryStart = new DateTime(queryStart.Date.Year, queryStart.Date.Month, queryStart.Date.Day);
                }

                Dictionary<DateTime, DateTime> dic = new Dictionary<DateTime, DateTime>();
                Dictionary<DateTime, DateTime> dic2 = new Dictionary<DateTime, DateTime>();

                List<SqlWhere> listWhere = new List<SqlWhere>();
                //日期范围
                SqlWhere where1 = BLLManager.BLLFactory.CityReport.GetWhereBetweenAnd(ESqlConnectionSign.And, ReportDataConfigKeys.RDATE, aStartDate, aEndDate);
                listWhere.Add(where1);
                //传入类型
                SqlWhere where3 = BLLManager.BLLFactory.CityReport.GetWhereEqual(ESqlConnectionSign.And, ReportDataConfigKeys.RTYPE, (short)aType);
                listWhere.Add(where3);
                // Reads only the RDATE column of city rows in the range for this device type; each
                // date found counts as a day that already has data.
                List<MCityReport> cDevice = RegionReport.BCityReport.GetList(aDbKey, listWhere, null, null, new SqlColumn[] { new SqlColumn() { ColumnName = ReportDataConfigKeys.RDATE } });

                if (cDevice != null && cDevice.Count > 0)
                {
                    foreach (var info in cDevice)
                    {
                        dic2[info.RDate] = info.RDate;
                    }
                }

                //从本地获取
                for (DateTime dt = date90; dt <= dateNow; dt = dt.AddDays(1))
                {
                    DateTime parseTime = default(DateTime);
                    if (dic.TryGetValue(dt.Date, out parseTime))
                    {
                        continue;
                    }
                    if (aDay != 0 && dt > queryStart)
                    {
                        retLst.Add(dt);
                        continue;
                    }
                    // A day is collected only if no stored row has exactly that date. With stored
                    // rows on the 2nd and 4th of a range from the 1st to the 5th, the 1st, 3rd and
                    // 5th are collected.
                    if (!dic2.TryGetValue(dt.Date, out parseTime))
                    {
                        retLst.Add(dt);
                    }
                }

                retDic.Clear();
                if (retLst.Count > 0)
                {
                    // Consecutive missing days are merged into start-to-end pairs. For days 1, 2,
                    // 3, 5 and 6 the open range grows from 1 to 3. The gap before 5 stores 1 to 3
                    // and restarts at 5, and the last pair, 5 to 6, is stored after the loop,
                    // giving {1 to 3, 5 to 6}.
                    DateTime fristDateTime = retLst[0];
                    DateTime nextDateTime = retLst[0];
                    for (int i = 1; i < retLst.Count; i++)
                    {
                        DateTime dt = retLst[i];
                        if ((dt - nextDateTime).Days > 1)
                        {
                            retDic[fristDateTime] = nextDateTime;
                            fristDateTime = dt;
                            nextDateTime = dt;
                        }
                        else
                        {
                            nextDateTime = retLst[i];
                        }
                    }

                    // Stores the last open range; a single missing day gives a pair with equal
                    // start and end.
                    if (nextDateTime >= fristDateTime)
                    {
                        retDic[fristDateTime] = nextDateTime;
                    }
                }
                return retDic;
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error(e);
            }
            // On an error the method returns null rather than an empty map; Parallel.ForEach then
            // throws in the calling download, whose catch logs it, so nothing is fetched for that
            // device.
            return null;
        }
    }
}
