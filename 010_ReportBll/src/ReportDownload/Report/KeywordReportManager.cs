/*
 * Downloads keyword-level report data for one account from the remote report service into the
 * local report database, for PC and mobile separately. StartMission clips the requested dates to a
 * 90-day window and splits today from earlier days. Download then takes the account's writer lock,
 * opens one transaction on a shared connection and clears today's placeholder rows. It runs the PC
 * and mobile downloads in parallel and commits, or rolls back when the task is cancelled or any
 * write failed. For past days only dates without stored rows are fetched: first a page count, then
 * each page. Today's data comes from the "now" endpoints and is stored under a MinDate placeholder
 * date. All worker threads write through AddDataToSqLite, which serializes database work with
 * _writeLock and records failures in _writeFailed. Failed API calls are logged and raised through
 * APIFailureCallBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Common;
using Report.Model;
using Report.Model.ReportDB;
using Pro.Common;
using Report.Model.CommEnum;
using Report.Bll.BLLManager;
using Pro.QH360API.Model.Request;
using Pro.QH360API.Services;
using Pro.QH360API.Common;
using Report.Bll.Log;
using Report.DataInterface.Basic;
using Report.Model.Common;
using Report.Model.SQL.Model;
using Report.Model.SQL.Enum;
using KeywordCountType = Pro.QH360API.Model.Request.ReportRequest.KeywordCountType;
using KeywordNowCountType = Pro.QH360API.Model.Request.ReportRequest.KeywordNowCountType;
using KeywordNowType = Pro.QH360API.Model.Request.ReportRequest.KeywordNowType;
using RequestKeywordType = Pro.QH360API.Model.Request.ReportRequest.KeywordType;
using ReportCountType = Pro.QH360API.Model.Response.ReportResponse.ReportCountType;
using ResponseKeywordType = Pro.QH360API.Model.Response.ReportResponse.KeywordType;
using KeywordItem = Pro.QH360API.Model.Response.ReportResponse.KeywordItem;

namespace Report.Bll.ReportDownload.Report
{
    /// <summary>
    /// _con and _writeFailed are set at the start of each Download call and read by every parallel
    /// branch that call starts, so their values only mean something while that call is running.
    /// </summary>
    public class KeywordReportManager : IReportManager
    {
        /// <summary>
        ///  数据库连接标识Key
        /// </summary>
        private DBKey _key;
        /// <summary>
        /// 接口服务
        /// </summary>
        private ReportService _service;
        /// <summary>
        /// 数据库存取连接
        /// </summary>
        private DbConnection _con;

        /// <summary>
        /// 串行化对共享连接的写入
        /// </summary>
        private readonly object _writeLock = new object();

        /// <summary>
        /// 写入失败
        /// </summary>
        private volatile bool _writeFailed;

        /// <summary>
        /// 任务属性
        /// </summary>
        private TaskCommand _taskCommand;

        /// <summary>
        /// 关键词标记
        /// </summary>
        private string BlabelStr = string.Empty;



        /// <summary>
        /// API失败后的回调
        /// </summary>
        public event Action<APIResult, DeviceType, ReportOrCount> APIFailureCallBack;

        /// <summary>
        /// taskCommand.Key.Key selects the auth header. The header's accountID becomes the report
        /// database key, and the header itself is handed to ReportService. If Key is null, or any
        /// step throws, the constructor logs the problem and leaves _key and _service null.
        /// </summary>
        public KeywordReportManager(TaskCommand taskCommand = null)
        {
            // Read before the try, so the unlabeled marker is set even when construction stops
            // early; TransToDBModel uses it as plan and group name when no other name is found.
            BlabelStr = ELabelID.UnLabled.GetAttachBinderData();
            try
            {
                var Key = taskCommand.Key;
                if (Key == null)
                {
                    BllLog.Bll.Print.Error("数据库zhanghu标识Key为null");
                    return;
                }

                // Stored only after the key check passes, so a manager whose key was null keeps a
                // null task command.
                _taskCommand = taskCommand;

                var authHeader = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(Key.Key);
                // The database key is the account ID from the auth header, not the task's key;
                // TransToDBModel also converts it to a number for the local group lookup.
                _key = new DBKey() { DBType = EDBType.Report, Key = authHeader.accountID };
                _service = new ReportService(authHeader);
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error("swsds错误:" + ex);
            }
        }


        /// <summary>
        ///  开始下载
        /// </summary>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                DateTime dateCurrent = aStartdate;
                // The window counts today as day 1, so a start 100 days ago gives 100 + 1 = 101 >
                // 90 and lies outside it, while a start 89 days ago gives exactly 90 and is kept.
                if ((DateTime.Now.Date - aStartdate.Date).Days + 1 > 90)
                {
                    // If the end date is also outside the window, nothing can be fetched, and the
                    // method returns without touching the database.
                    if ((DateTime.Now.Date - aEnddate.Date).Days + 1 > 90)
                    {
                        return;
                    }
                    else
                    {
                        // Only the start moves forward, to 89 days ago, which is the oldest day
                        // inside the window. This value keeps the current time of day rather than
                        // midnight.
                        dateCurrent = DateTime.Now.AddDays(-89);
                    }
                }

                // Today is handled apart from past days because today's figures come from the
                // "now" endpoints, while past days come from the dated endpoints.
                var dateSystem = DateTime.Now;
                if (aEnddate.Date != dateSystem.Date)
                {
                    // The end is not today, so one range from start to end goes to Download, which
                    // fetches it with the dated endpoints.
                    Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>() { { dateCurrent, aEnddate } };
                    if (dicDate != null && dicDate.Count > 0)
                    {
                        Download(dicDate);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // A range that starts and ends today becomes a single today-to-today pair,
                    // which Download recognizes and routes to the "now" downloads.
                    if (dateCurrent.Date == dateSystem.Date)
                    {
                        Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>();
                        dicDate[dateCurrent] = aEnddate;
                        Download(dicDate);
                    }
                    else
                    {
                        // A range that starts earlier and ends today is split in two: start to
                        // yesterday for the dated endpoints, and today to today for the "now"
                        // endpoints. For example, a start 3 days ago gives {start→yesterday,
                        // today→today}.
                        Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>() { { dateCurrent, aEnddate.AddDays(-1) } };
                        dicDate[aEnddate] = aEnddate;
                        Download(dicDate);
                    }
                }
            }
            catch (Exception ex)
            {

                // Exceptions are only logged; the caller gets no failure signal from this method.
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// 判断是否取消
        /// </summary>
        /// <returns>true：取消</returns>
        private bool IfCancel()
        {
            // With no task command the manager never reports a cancel.
            if (_taskCommand != null && _taskCommand.IsCancel)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// api调用失败回调
        /// </summary>
        /// <param name="arst"></param>
        private void ApiFailureCallBack(APIResult arst, DeviceType dType, ReportOrCount rType)
        {
            // Inside the download loops this runs on a Parallel worker thread, so subscribers are
            // called from whichever thread made the failing request.
            if (this.APIFailureCallBack != null)
            {
                this.APIFailureCallBack(arst, dType, rType);
            }
        }

        /// <summary>
        /// 输出API错误错误日志
        /// </summary>
        private void OutAPError(APIResult arst)
        {
            // Only the first failure entry is logged, as code:message; with no failure entries an
            // empty string is logged.
            string sErrorCode = string.Empty;
            if (arst.Failures != null && arst.Failures.Count > 0)
            {
                sErrorCode = arst.Failures[0].code + ":" + arst.Failures[0].message;
            }
            BllLog.Bll.Print.Error(sErrorCode);
        }

        /// <summary>
        /// 开始下载数据
        /// </summary>
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            // Checked before the lock is taken, so a cancelled task leaves the database untouched.
            if (IfCancel())
            {
                return;
            }
            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }
            // The account's writer lock is held from before the connection is taken until the
            // finally block. Other writers on the same key therefore wait until this call commits
            // or rolls back.
            BLLFactory.DBManager.DBLock.AcquireWriter(_key);
            DbTransaction xTransaction = null;

            try
            {
                // This connection is shared by every parallel branch started below; FillEmptyData,
                // AddDataToSqLite and the ReportDay writes all build their commands on it.
                _con = BLLFactory.DBManager.DbCon.GetConn(_key);
                xTransaction = _con.BeginTransaction();
                // Reset for each call. A failure in AddDataToSqLite on any worker thread sets it,
                // which turns the final commit into a rollback.
                _writeFailed = false;
                //清空填充的数据
                FillEmptyData();

                // The placeholder rows cleared just above are today's rows, because TransToDBModel
                // stores today's date as MinDate. Each Download therefore replaces today's data
                // instead of adding to it.
                foreach (var item in aDicDate)
                {
                    DateTime _StartDate = item.Key;
                    DateTime _EndDate = item.Value;
                    // An entry counts as today only when both ends print as today's short date.
                    // Any other entry, including one that starts earlier and ends today, goes to
                    // the dated endpoints.
                    if (_StartDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString())
                        && _EndDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                    {
                        // Parallel.Invoke returns only after both devices finish. Each device
                        // method catches its own exceptions, so its failures surface only through
                        // logs, the callback event and _writeFailed.
                        Parallel.Invoke(() => DownloadKeywordNow_PC(),
                                            () => DownloadKeywordNow_Mobile());
                    }
                    else
                    {
                        // The PC and mobile dated downloads run at the same time; each one checks
                        // for days already stored before asking the service.
                        Parallel.Invoke(() => { DownloadKeyword_PC(_StartDate, _EndDate); },
                                            () => { DownloadKeyword_Mobile(_StartDate, _EndDate); });
                        // One ReportDay row is written per day and per RType value 2 and 1,
                        // through one reused replace command; a 3-day range writes 6 rows. This
                        // runs after Parallel.Invoke has returned, so no worker is using _con at
                        // the same time.
                        DbCommand keywordRDC = BLLFactory.ReportDay.GetReplaceCommand(_con);
                        for (DateTime START_DATE = _StartDate.Date; START_DATE <= _EndDate.Date; START_DATE = START_DATE.AddDays(1))
                        {
                            foreach (MReportDay mk in new MReportDay[] { 
                                    new MReportDay() { RDateTime = START_DATE, RType = 2}, 
                                    new MReportDay() { RDateTime = START_DATE, RType = 1 }})
                            {

                                BLLFactory.ReportDay.SetParameter(keywordRDC, mk);
                                keywordRDC.ExecuteNonQuery();
                            }

                        }
                    }
                }

                // A cancel or a failed write during download discards every write made in this
                // call, including the deletion done by FillEmptyData.
                if (IfCancel() || _writeFailed)
                {
                    // Returning here still goes through finally, so the writer lock is released on
                    // this path as well.
                    xTransaction.Rollback();
                    return;
                }
                xTransaction.Commit();
            }
            catch (Exception ex)
            {
                // xTransaction is null when GetConn or BeginTransaction threw, and then there is
                // nothing to roll back.
                if (xTransaction != null)
                {
                    xTransaction.Rollback();
                }
                BllLog.Bll.Print.Error(ex);
            }
            finally
            {
                // Released on every path, including the rollback return and exceptions, so the
                // lock is freed when the call ends.
                BLLFactory.DBManager.DBLock.ReleaseWriter(_key);
            }
        }

        /// <summary>
        /// 下载关键词PC数据
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadKeyword_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                // The one-entry dictionary runs through the same validation loop as a multi-range
                // input; _allDic keeps the result for that single entry.
                Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>();
                dicDate.Add(aStartDate, aEndDate);
                Dictionary<DateTime, DateTime> _allDic = new Dictionary<DateTime, DateTime>();
                foreach (var item in dicDate)
                {
                    // With beforeDay 0, only the days in the range that have no stored PC rows
                    // come back, grouped into ranges of consecutive days.
                    _allDic = ValidateNewData_Keyword(_key, item.Key, item.Value, 0, DeviceType.PC);
                }

                // The ranges are flattened into single days so that each day becomes its own
                // request. For example, {d1→d3, d5→d5} becomes d1, d2, d3, d5.
                var _list = new List<DateTime>();
                foreach (var item in _allDic)
                {
                    for (DateTime ADate = item.Key; ADate <= item.Value; ADate = ADate.AddDays(1))
                    {
                        _list.Add(ADate);
                    }
                }

                // Days run in parallel. Each worker makes its own API calls and writes through
                // AddDataToSqLite, which serializes the database work under _writeLock.
                Parallel.ForEach(_list, ADate =>
                {
                    // A cancel only skips days that have not started yet; a day already in
                    // progress stops at AddDataToSqLite's own cancel checks.
                    if (IfCancel())
                    {
                        return;
                    }

                    // The count request asks for one day at account level (start equals end) and
                    // returns how many report pages that day has.
                    KeywordCountType _KeywordCount = new KeywordCountType();
                    _KeywordCount.startDate = ADate.ToString(Format.ShortDate);
                    _KeywordCount.endDate = ADate.ToString(Format.ShortDate);
                    _KeywordCount.type = ReportDeviceType.PC.ToString();
                    _KeywordCount.level = ReportLevel.account.ToString();
                    ReportCountType _KeywordCountRT = null;
                    var result = _service.keywordCount(_KeywordCount, out _KeywordCountRT);
                    // Pages are fetched only when the count call succeeded and reported at least
                    // one page. A successful count with zero pages also takes the else branch, so
                    // it is reported through the callback as a Count failure.
                    if (result.Status == ResultStatus.Success && _KeywordCountRT.totalPage > 0)
                    {
                        List<int> lstint = new List<int>();
                        ///通过COUNT条数量获取多少页数据
                        for (int i = 1; i <= _KeywordCountRT.totalPage; i++)
                        {
                            lstint.Add(i);
                        }
                        // The pages of one day are requested one after another, numbered from 1 to
                        // totalPage.
                        foreach (int _page in lstint)
                        {
                            // The per-page try keeps one failing page from stopping the remaining
                            // pages of the same day.
                            try
                            {
                                // The report request repeats the count request's day, device and
                                // level, so the pages match the count.
                                RequestKeywordType _Keyword = new RequestKeywordType();
                                _Keyword.startDate = ADate.ToString(Format.ShortDate);
                                _Keyword.endDate = ADate.ToString(Format.ShortDate);
                                _Keyword.type = ReportDeviceType.PC.ToString();
                                _Keyword.level = ReportLevel.account.ToString();
                                _Keyword.page = _page;

                                ResponseKeywordType _KeywordRT = null;
                                var result2 = _service.keyword(_Keyword, out _KeywordRT);
                                if (result2.Status == ResultStatus.Success)
                                {
                                    // A missing or empty list is skipped; only non-empty pages
                                    // reach the database.
                                    if (_KeywordRT != null && _KeywordRT.keywordList != null && _KeywordRT.keywordList.Count > 0)
                                    {
                                        AddDataToSqLite(DeviceType.PC, _KeywordRT.keywordList);
                                    }

                                }
                                else
                                {
                                    // Page failures are tagged Report so subscribers can tell them
                                    // apart from Count failures; the loop then continues with the
                                    // next page.
                                    ApiFailureCallBack(result2, DeviceType.PC, ReportOrCount.Report);
                                    OutAPError(result2);
                                }
                            }
                            catch (Exception ex_page)
                            {
                                BllLog.Bll.Print.Error(ex_page);
                            }
                        }
                    }
                    else
                    {
                        // The whole day is skipped; the other days in the parallel loop carry on.
                        ApiFailureCallBack(result, DeviceType.PC, ReportOrCount.Count);
                        OutAPError(result);
                    }
                }
                );
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 下载关键词Mobile数据
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadKeyword_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Same flow as DownloadKeyword_PC, but validation runs directly on the given range,
            // and every request and failure report uses the mobile device type.
            try
            {

                var _allDic = ValidateNewData_Keyword(_key, aStartDate, aEndDate, 0, DeviceType.Mobile);
                var _list = new List<DateTime>();
                foreach (var item in _allDic)
                {
                    for (DateTime ADate = item.Key; ADate <= item.Value; ADate = ADate.AddDays(1))
                    {
                        _list.Add(ADate);
                    }
                }
                // Each day is handled by its own parallel worker with sequential pages, as in the
                // PC method; writes still meet at AddDataToSqLite's lock.
                Parallel.ForEach(_list, ADate =>
                {
                    if (IfCancel())
                    {
                        return;
                    }

                    KeywordCountType _KeywordCount = new KeywordCountType();
                    _KeywordCount.startDate = ADate.ToString(Format.ShortDate);
                    _KeywordCount.endDate = ADate.ToString(Format.ShortDate);
                    _KeywordCount.type = ReportDeviceType.Mobile.ToString();
                    _KeywordCount.level = ReportLevel.account.ToString();
                    ReportCountType _KeywordCountRT = null;
                    var result = _service.keywordCount(_KeywordCount, out _KeywordCountRT);
                    // A successful count with zero pages also falls to the else branch and is
                    // reported as a Count failure.
                    if (result.Status == ResultStatus.Success && _KeywordCountRT.totalPage > 0)
                    {
                        List<int> lstint = new List<int>();
                        ///通过COUNT条数量获取多少页数据
                        for (int i = 1; i <= _KeywordCountRT.totalPage; i++)
                        {
                            lstint.Add(i);
                        }
                        foreach (int _page in lstint)
                        {
                            try
                            {
                                RequestKeywordType _Keyword = new RequestKeywordType();
                                _Keyword.startDate = ADate.ToString(Format.ShortDate);
                                _Keyword.endDate = ADate.ToString(Format.ShortDate);
                                _Keyword.type = ReportDeviceType.Mobile.ToString();
                                _Keyword.level = ReportLevel.account.ToString();
                                _Keyword.page = _page;

                                ResponseKeywordType _KeywordRT = null;
                                var result2 = _service.keyword(_Keyword, out _KeywordRT);
                                if (result2.Status == ResultStatus.Success)
                                {
                                    if (_KeywordRT != null && _KeywordRT.keywordList != null && _KeywordRT.keywordList.Count > 0)
                                    {
                                        AddDataToSqLite(DeviceType.Mobile, _KeywordRT.keywordList);
                                    }
                                }
                                else
                                {
                                    ApiFailureCallBack(result2, DeviceType.Mobile, ReportOrCount.Report);
                                    OutAPError(result2);
                                }
                            }
                            catch (Exception ex_page)
                            {
                                BllLog.Bll.Print.Error(ex_page);
                            }
                        }
                    }
                    else
                    {
                        ApiFailureCallBack(result, DeviceType.Mobile, ReportOrCount.Count);
                        OutAPError(result);
                    }
                }
                );
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 下载当天关键词(PC)数据
        /// </summary>
        public void DownloadKeywordNow_PC()
        {
            // Fetches today's PC keyword rows from the "now" endpoints; no dates are sent, because
            // those endpoints cover the current day.
            try
            {
                if (IfCancel())
                {
                    return;
                }
                KeywordNowCountType keywordNowCountType = new KeywordNowCountType();
                keywordNowCountType.type = ReportDeviceType.PC.ToString();
                keywordNowCountType.level = ReportLevel.account.ToString();
                ReportCountType reportCountType = null;
                var result = _service.keywordNowCount(keywordNowCountType, out reportCountType);
                // There is no else branch here, so a failed or zero-page count ends the method
                // without a callback or a log entry.
                if (result.Status == ResultStatus.Success && reportCountType.totalPage > 0)
                {
                    List<int> lstint = new List<int>();
                    ///通过COUNT条数量获取多少页数据
                    for (int i = 1; i <= reportCountType.totalPage; i++)
                    {
                        lstint.Add(i);
                    }
                    // Today's pages are fetched in parallel rather than one by one, but the writes
                    // still go through AddDataToSqLite's lock one page at a time.
                    Parallel.ForEach(lstint, _page =>
                    {
                        try
                        {
                            KeywordNowType keywordNowType = new KeywordNowType();
                            keywordNowType.type = ReportDeviceType.PC.ToString();
                            keywordNowType.level = ReportLevel.account.ToString();
                            keywordNowType.page = _page;

                            ResponseKeywordType keywordType = null;
                            var result2 = _service.keywordNow(keywordNowType, out keywordType);
                            // A failed page result is dropped without a callback or log entry;
                            // only exceptions are logged.
                            if (result2.Status == ResultStatus.Success)
                            {
                                if (keywordType != null && keywordType.keywordList != null && keywordType.keywordList.Count > 0)
                                {
                                    // TransToDBModel stores these rows under the MinDate
                                    // placeholder, which the next Download clears first.
                                    AddDataToSqLite(DeviceType.PC, keywordType.keywordList);
                                }
                            }
                        }
                        catch (Exception ex_page)
                        {
                            BllLog.Bll.Print.Error(ex_page);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                global::Report.Bll.Log.BllLog.Bll.Print.Error("下载当天客户端关键词数据错误", ex);
            }
        }
        /// <summary>
        /// 下载当天关键词(mobile)数据
        /// </summary>
        public void DownloadKeywordNow_Mobile()
        {
            // Same as DownloadKeywordNow_PC, but for mobile data; the rows are stored with the
            // mobile device type.
            try
            {
                if (IfCancel())
                {
                    return;
                }
                KeywordNowCountType keywordNowCountType = new KeywordNowCountType();
                keywordNowCountType.type = ReportDeviceType.Mobile.ToString();
                keywordNowCountType.level = ReportLevel.account.ToString();
                ReportCountType reportCountType = null;
                var result = _service.keywordNowCount(keywordNowCountType, out reportCountType);
                if (result.Status == ResultStatus.Success && reportCountType.totalPage > 0)
                {
                    List<int> lstint = new List<int>();
                    ///通过COUNT条数量获取多少页数据
                    for (int i = 1; i <= reportCountType.totalPage; i++)
                    {
                        lstint.Add(i);
                    }
                    Parallel.ForEach(lstint, _page =>
                    {
                        try
                        {
                            KeywordNowType keywordNowType = new KeywordNowType();
                            keywordNowType.type = ReportDeviceType.Mobile.ToString();
                            keywordNowType.level = ReportLevel.account.ToString();
                            keywordNowType.page = _page;

                            ResponseKeywordType keywordType = null;
                            var result2 = _service.keywordNow(keywordNowType, out keywordType);
                            if (result2.Status == ResultStatus.Success)
                            {
                                if (keywordType != null && keywordType.keywordList != null && keywordType.keywordList.Count > 0)
                                {
                                    AddDataToSqLite(DeviceType.Mobile, keywordType.keywordList);
                                }
                            }
                        }
                        catch (Exception ex_page)
                        {
                            BllLog.Bll.Print.Error(ex_page);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                global::Report.Bll.Log.BllLog.Bll.Print.Error("下载当天客户端关键词数据错误", ex);
            }
        }

        #region 数据处理
        /// <summary>
        ///  添加数据到SqLite
        /// </summary>
        private void AddDataToSqLite(DeviceType aType, List<KeywordItem> aData)
        {
            try
            {
                // Checked before any work, so a page that arrives after a cancel writes nothing.
                if (IfCancel())
                {
                    return;
                }
                // A command is built for each call, but all of them run on the shared _con, one
                // call at a time.
                DbCommand _cmd;
                // Building the command also uses _con, so it is done under the same lock as the
                // writes.
                lock (_writeLock)
                    _cmd = BLLFactory.Keyword.GetReplaceCommand(_con);
                List<KeywordItem> targetList = new List<KeywordItem>();
                // Rows are grouped by keyword ID, campaign ID, group ID and short date joined into
                // one string, and only the first row of each group is kept. For example, two items
                // with the same IDs on the same day leave one entry in targetList.
                var listGroup = aData.GroupBy(d1 => d1.keywordId.ToString() + d1.campaignId.ToString() + d1.groupId.ToString() + d1.date.ToShortDateString()).ToList();
                foreach (var dataGroup in listGroup)
                {
                    List<KeywordItem> listItem = dataGroup.ToList();
                    targetList.Add(listItem[0]);
                }
                // The lock is held for the whole page, so one page's rows are never interleaved
                // with another thread's rows; other threads wait until the full page is written.
                lock (_writeLock)
                foreach (KeywordItem item in targetList)
                {
                    // Cancelling mid-page stops the remaining rows. Leaving by return also
                    // releases the lock, and Download then rolls back.
                    if (IfCancel())
                    {
                        return;
                    }
                    // Items whose conversion fails come back null and are skipped without setting
                    // _writeFailed.
                    MKeyword mk = TransToDBModel(aType, item);
                    if (mk == null)
                    {
                        continue;
                    }
                    // The same command is reused for every row; SetParameter loads each row's
                    // values into it before execution.
                    BLLFactory.Keyword.SetParameter(_cmd, mk);
                    ((IBasic)BLLFactory.Keyword).ExecuteNonQuery(_cmd);
                }
            }
            catch (Exception ex)
            {
                // Any exception here, whether from building the command, grouping or a write,
                // marks the whole Download as failed, so it rolls back instead of committing.
                _writeFailed = true;
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// Maps one API row to the local MKeyword model and derives cost per click and
        /// click-through rate. It returns null for a null item or on any exception, and
        /// AddDataToSqLite skips such results.
        /// </summary>
        private MKeyword TransToDBModel(DeviceType aType, KeywordItem aItem)
        {
            try
            {
                if (aItem == null)
                {
                    return null;
                }
                MKeyword mk = new MKeyword();
                mk.KeywordID = aItem.keywordId;
                mk.KeywordName = aItem.keyword;
                mk.PlanID = aItem.campaignId;
                mk.PlanName = aItem.campaignName;
                mk.GroupID = aItem.groupId;
                mk.GroupName = aItem.groupName;
                mk.RDate = aItem.date;

                // Today's rows get the MinDate placeholder instead of the real date, so
                // FillEmptyData can find and delete them at the start of the next Download.
                if (mk.RDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    mk.RDate = MyConvert.ToDateTime(Pro.Common.MyTools.MinDate, "");
                }

                // RType holds the numeric DeviceType, the same value that ValidateNewData_Keyword
                // filters on.
                mk.RType = (short)aType;
                mk.RAvgPosition = MyConvert.ToDouble(aItem.avgPosition);
                mk.RmAvgPosition = MyConvert.ToDouble(aItem.mavgPosition);
                // The cost is formatted with FORMATE_COST and parsed back, so the stored value
                // carries that format's rounding.
                mk.RCost = MyConvert.ToDouble(aItem.totalCost.ToString(Pro.Common.MyTools.FORMATE_COST));
                mk.RImpression = aItem.views;
                mk.RClick = aItem.clicks;
                // Cost per click is total cost over clicks, or 0 when there are no clicks; for
                // example, a cost of 12.5 over 5 clicks gives 2.5.
                mk.RCpc = aItem.clicks == 0 ? 0 : aItem.totalCost / aItem.clicks;
                // Clicks over views is computed in decimal, scaled by CtrMultiples and truncated
                // toward zero by the long cast; zero views gives 0. For example, 3 clicks and 200
                // views give 0.015 × CtrMultiples before truncation.
                mk.RCtr = aItem.views == 0 ? 0 : (long)(aItem.clicks / (decimal)aItem.views * MyTools.CtrMultiples);
                // If either name is missing, both are replaced: first from the locally stored
                // group with this group ID for the account, otherwise with the unlabeled marker.
                if (string.IsNullOrEmpty(mk.PlanName) || string.IsNullOrEmpty(mk.GroupName))
                {
                    var countModel = EditorDBHelper.GetMGroupByID(MyConvert.ToLong(_key.Key), mk.GroupID);
                    if (countModel != null)
                    {
                        mk.PlanName = countModel.PlanName;
                        mk.GroupName = countModel.GroupName;
                    }
                    else
                    {
                        mk.PlanName = BlabelStr;
                        mk.GroupName = BlabelStr;
                    }
                }
                return mk;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
                return null;
            }
        }
        #endregion

        #region 数据校验

        /// <summary>
        /// 清空填充的数据
        /// </summary>
        private void FillEmptyData()
        {
            // Deletes every keyword row dated MinDate, which are the placeholder rows holding
            // today's data, using the shared connection.
            try
            {
                List<SqlWhere> listWhere = new List<SqlWhere>();
                SqlWhere where = BLLFactory.Keyword.GetWhereEqual(ESqlConnectionSign.And, ReportDataConfigKeys.RDATE, MyConvert.ToDateTime(Pro.Common.MyTools.MinDate, ""));
                listWhere.Add(where);
                DbCommand _cmd = BLLFactory.Keyword.GetDeleteCommand(_con, listWhere);
                ((IBasic)BLLFactory.Keyword).ExecuteNonQuery(_cmd);
            }
            catch (Exception ex)
            {
                // A failed delete is only logged. It does not set _writeFailed, so the download
                // can still commit.
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 根据任务下载时间删除本地数据库数据
        /// </summary>
        private bool DeleteSourceData(DateTime aStartDate, DateTime aEndDate, DeviceType aDeviceType)
        {
            // The filters describe the date range and the device type; DeviceType.All expands to
            // PC and Mobile with IN, and any other type uses equality.
            List<SqlWhere> listWhere = new List<SqlWhere>();

            SqlWhere sqlWhere = new SqlWhere();
            sqlWhere.ColumnName = ReportDataConfigKeys.RDATE;
            sqlWhere.Connection = ESqlConnectionSign.And;
            sqlWhere.Search = ESqlSearchSign.Between;
            sqlWhere.Value = new object[] { aStartDate, aEndDate };
            listWhere.Add(sqlWhere);

            if (aDeviceType == DeviceType.All)
            {
                SqlWhere sqlWhereRType = new SqlWhere();
                sqlWhereRType.ColumnName = ReportDataConfigKeys.RTYPE;
                sqlWhereRType.Connection = ESqlConnectionSign.And;
                sqlWhereRType.Search = ESqlSearchSign.IN;
                sqlWhereRType.Value = new object[] { (short)DeviceType.PC, (short)DeviceType.Mobile };
                listWhere.Add(sqlWhereRType);
            }
            else
            {
                SqlWhere sqlWhereRType = new SqlWhere();
                sqlWhereRType.ColumnName = ReportDataConfigKeys.RTYPE;
                sqlWhereRType.Connection = ESqlConnectionSign.And;
                sqlWhereRType.Search = ESqlSearchSign.Equal;
                sqlWhereRType.Value = (short)aDeviceType;
                listWhere.Add(sqlWhereRType);
            }

            // A result of -1 counts as failure and is logged; any other value, zero included,
            // returns true.
            int result = KeywordReport.BKeyword.Delete(_key, null);
            if (result != -1)
            {
                return true;
            }
            else
            {
                BllLog.Bll.Print.Error(Pro.Common.MyTools.DATA_SQLLITE_SAVE_ERROR);
                return false;
            }
        }
        /// <summary>
        /// 验证是否需要重新下载数据
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        /// <returns></returns>
        private Dictionary<DateTime, DateTime> ValidateNewData_Keyword(DBKey aKey, DateTime aStartDate, DateTime aEndDate, int beforeDay, DeviceType aType)
        {
            try
            {
                Dictionary<DateTime, DateTime> dicNewData = new Dictionary<DateTime, DateTime>();
                List<DateTime> listNewDate = new List<DateTime>();
                //开始校验日期
                DateTime _validateStartDate = new DateTime(aStartDate.Date.Year, aStartDate.Date.Month, aStartDate.Date.Day);
                // Both bounds are cut to midnight so the day loop below steps over whole days.
                DateTime _validateEndDate = new DateTime(aEndDate.Date.Year, aEndDate.Date.Month, aEndDate.Date.Day);
                DateTime _beforeDate = _validateStartDate;
                // beforeDay counts back from today. With beforeDay 3, days after today minus 3 are
                // always returned for re-download, even when rows exist. The download methods pass
                // 0, which leaves only days without stored rows.
                if (beforeDay != 0)
                {
                    _beforeDate = DateTime.Now.Date.AddDays(-beforeDay);
                    _beforeDate = new DateTime(_beforeDate.Date.Year, _beforeDate.Date.Month, _beforeDate.Date.Day);
                }
                // dicSourceData stays empty, so every lookup on it fails and each day goes on to
                // the checks below.
                Dictionary<DateTime, DateTime> dicSourceData = new Dictionary<DateTime, DateTime>();
                Dictionary<DateTime, DateTime> dicFillData = new Dictionary<DateTime, DateTime>();

                //查询制定日期内的数据
                List<SqlWhere> listWhere = new List<SqlWhere>();
                // Stored rows of this device type in the range are read with only the RDATE
                // column; their dates mark days that already have data.
                SqlWhere whereABetween = BLLFactory.Keyword.GetWhereBetweenAnd(ESqlConnectionSign.And, ReportDataConfigKeys.RDATE, aStartDate, aEndDate);
                listWhere.Add(whereABetween);
                SqlWhere whereRType = BLLFactory.Keyword.GetWhereEqual(ESqlConnectionSign.And, ReportDataConfigKeys.RTYPE, (short)aType);
                listWhere.Add(whereRType);

                List<MKeyword> allSource = KeywordReport.BKeyword.GetList(aKey, listWhere, null, null, new SqlColumn[] { new SqlColumn() { ColumnName = ReportDataConfigKeys.RDATE } });
                //添加空数据日期
                if (allSource != null && allSource.Count > 0)
                {

                    foreach (MKeyword mk in allSource)
                    {
                        // The keys are the stored RDate values, so a day matches below only when a
                        // stored value equals that day at midnight.
                        dicFillData[mk.RDate] = mk.RDate;
                    }
                }
                for (DateTime ADate = _validateStartDate; ADate <= _validateEndDate; ADate = ADate.AddDays(1))
                {
                    DateTime temp = new DateTime();
                    if (!dicSourceData.TryGetValue(ADate.Date, out temp))
                    {
                        if (beforeDay != 0 && ADate > _beforeDate)
                        {
                            listNewDate.Add(ADate);
                        }
                        else
                        {
                            // A day is returned for download when no stored row carries its date.
                            if (!dicFillData.TryGetValue(ADate.Date, out temp))
                            {
                                listNewDate.Add(ADate);
                            }
                        }

                    }
                }
                // Consecutive missing days are merged into ranges: a day joins the current range
                // when it is at most one day after the range's end. For example, missing days 1,
                // 2, 3, 5 and 6 give {1→3, 5→6}.
                dicNewData.Clear();
                if (listNewDate.Count > 0)
                {
                    DateTime aKeyDate = listNewDate[0];
                    DateTime aValueDate = listNewDate[0];
                    for (int i = 1; i < listNewDate.Count; i++)
                    {
                        DateTime _date = listNewDate[i];
                        if ((_date - aValueDate).Days <= 1)
                        {
                            aValueDate = listNewDate[i];
                        }
                        else
                        {
                            dicNewData[aKeyDate] = aValueDate;
                            aKeyDate = _date;
                            aValueDate = _date;
                        }
                    }
                    // Closes the last open range. aValueDate never falls behind aKeyDate, so the
                    // final range is always added.
                    if (aValueDate >= aKeyDate)
                    {
                        dicNewData[aKeyDate] = aValueDate;
                    }
                }

                // An empty dictionary means there is nothing to fetch; null is returned only after
                // an exception.
                return dicNewData;
            }
            catch (Exception ex)
            {
                global::Report.Bll.Log.BllLog.Bll.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 校验手机端的数据
        /// </summary>       
        /// <returns></returns>
        private void ValidateData_Mobile(Dictionary<DateTime, DateTime> dicDate)
        {
            // Unlike DownloadKeyword_Mobile, each missing range is requested as a whole, with the
            // range's first and last day as start and end, rather than day by day, and its pages
            // are fetched in parallel.
            try
            {
                Dictionary<DateTime, DateTime> _allDic = new Dictionary<DateTime, DateTime>();
                foreach (var item in dicDate)
                {
                    _allDic = ValidateNewData_Keyword(_key, item.Key, item.Value, 0, DeviceType.Mobile);
                }
                // Ranges, and pages within each range, run in nested parallel loops; all writes
                // still meet at AddDataToSqLite's lock.
                Parallel.ForEach(_allDic, date =>
                {
                    if (IfCancel())
                    {
                        return;
                    }

                    KeywordCountType _KeywordCount = new KeywordCountType();
                    _KeywordCount.startDate = date.Key.ToString(Format.ShortDate);
                    _KeywordCount.endDate = date.Value.ToString(Format.ShortDate);
                    _KeywordCount.type = ReportDeviceType.Mobile.ToString();
                    _KeywordCount.level = ReportLevel.account.ToString();
                    ReportCountType _KeywordCountRT = null;
                    var result = _service.keywordCount(_KeywordCount, out _KeywordCountRT);
                    // A successful count with zero pages also reaches the else branch and is
                    // reported as a Count failure for the whole range.
                    if (result.Status == ResultStatus.Success && _KeywordCountRT.totalPage > 0)
                    {
                        List<int> lstint = new List<int>();
                        ///通过COUNT条数量获取多少页数据
                        for (int i = 1; i <= _KeywordCountRT.totalPage; i++)
                        {
                            lstint.Add(i);
                        }
                        Parallel.ForEach(lstint, _page =>
                        {
                            try
                            {
                                RequestKeywordType _Keyword = new RequestKeywordType();
                                _Keyword.startDate = date.Key.ToString(Format.ShortDate);
                                _Keyword.endDate = date.Value.ToString(Format.ShortDate);
                                _Keyword.type = ReportDeviceType.Mobile.ToString();
                                _Keyword.level = ReportLevel.account.ToString();
                                _Keyword.page = _page;

                                ResponseKeywordType _KeywordRT = null;
                                var result2 = _service.keyword(_Keyword, out _KeywordRT);
                                if (result2.Status == ResultStatus.Success)
                                {
                                    if (_KeywordRT != null && _KeywordRT.keywordList != null && _KeywordRT.keywordList.Count > 0)
                                    {
                                        AddDataToSqLite(DeviceType.Mobile, _KeywordRT.keywordList);
                                    }
                                }
                                else
                                {
                                    // A failed page is reported and logged, and the other pages of
                                    // the range continue in parallel.
                                    ApiFailureCallBack(result2, DeviceType.Mobile, ReportOrCount.Report);
                                    OutAPError(result2);
                                }
                            }
                            catch (Exception ex_page)
                            {
                                BllLog.Bll.Print.Error(ex_page);
                            }
                        });
                    }
                    else
                    {
                        ApiFailureCallBack(result, DeviceType.Mobile, ReportOrCount.Count);
                        OutAPError(result);
                    }
                }
               );
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        #endregion
    }
}
