/*
 * Downloads sublink-level report data for the PC and mobile device types from the report API and
 * writes it into the report database inside one transaction. StartMission clamps the requested
 * range to the last 90 days, splits today into its own range, deletes rows carrying the today
 * marker, and passes the ranges to the public Download. Download takes a writer lock and a
 * transaction on the shared connection, runs the PC and mobile fetchers in parallel, writes
 * ReportDay rows for past days, then commits or rolls back. Each fetcher asks the private Download
 * which days are still missing, reads a page count, fetches pages in parallel and hands each page
 * to InsertData, which serializes writes and flags failures. Rows for today are stored under a
 * marker date built from strKey, so a later run can delete and rewrite them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Pro.Common;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.ReportRequest;
using Pro.QH360API.Model.Response.ReportResponse;
using Pro.QH360API.Services;
using Report.Bll.BLLManager;
using Report.Bll.Log;
using Report.DataInterface.Basic;
using Report.Model;
using Report.Model.Common;
using Report.Model.ReportDB;
using Report.Model.SQL.Enum;
using Report.Model.SQL.Model;

namespace Report.Bll.ReportDownload
{
    /// <summary>
    /// 推广单元维度，报告数据下载
    /// </summary>
    public class SublinkReportDownload : global::Report.Bll.ReportDownload.Report.IReportManager
    {
        /// <summary>
        /// DBKey
        /// </summary>
        private DBKey _DBKey;
        /// <summary>
        /// API client built in the constructor from the auth header for the command's key; it stays
        /// null if the constructor returned early or failed.
        /// </summary>
        private ReportService _rptSvr;
        /// <summary>
        /// One connection opened by Download and shared by every parallel page worker; InsertData
        /// and DelNowReport build their commands on it, so it must be set before any fetcher runs.
        /// </summary>
        private DbConnection _Conn;
        /// <summary>
        /// Serializes InsertData across the parallel PC, mobile and page workers so that only one
        /// command runs on _Conn at a time.
        /// </summary>
        private readonly object _InsertLock = new object();
        /// <summary>
        /// Reset to false at the start of each Download run and set by any worker whose insert
        /// throws; Download reads it after all workers finish and rolls back when it is true. It is
        /// volatile because it is written and read on different threads.
        /// </summary>
        private volatile bool _InsertFailed;
        /// <summary>
        /// command
        /// </summary>
        private TaskCommand _Command;
        /// <summary>
        /// 主键
        /// </summary>
        private string strKey = "-11000170";
        /// <summary>
        /// API调用错误事件
        /// </summary>
        public event Action<APIResult, DeviceType, ReportOrCount> APIFailureCallBack;
        /// <summary>
        /// API调用错误事件
        /// </summary>
        /// <param name="res"></param>
        /// <param name="_DeviceType"></param>
        /// <param name="aReportOrCount"></param>
        private void OnAPIFailureCallBack(APIResult res, DeviceType _DeviceType, ReportOrCount aReportOrCount)
        {
            // The event is raised only when it has at least one subscriber; with none, the failure
            // is still logged by ApiFailure.
            if (APIFailureCallBack != null)
            {
                APIFailureCallBack(res, _DeviceType, aReportOrCount);
            }
        }
        /// <summary>
        /// With a null key the constructor logs and returns, leaving _Command, _DBKey and _rptSvr
        /// null. IsCancel then reports false, and later calls that use the key or the API client
        /// throw inside their own try blocks and are only logged.
        /// </summary>
        public SublinkReportDownload(TaskCommand aCommand)
        {
            try
            {
                if (aCommand.Key == null)
                {
                    BllLog.Bll.Print.Error("SublinkReportDownload,aCommand.Key=null");
                    return;
                }
                this._Command = aCommand;
                // The same key selects the API credentials here and the report database below, so
                // the downloaded data and its target database belong to one account.
                APIAuthHeader _APIAuthHeader = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(aCommand.Key.Key);
                this._DBKey = new DBKey();
                this._DBKey.DBType = Model.CommEnum.EDBType.Report;
                this._DBKey.Key = aCommand.Key.Key;

                this._rptSvr = new ReportService(_APIAuthHeader);
            }
            catch (Exception _Exception)
            {
                BllLog.Bll.Print.Error("SublinkReportDownload.SublinkReportDownload,异常！", _Exception);
                return;
            }
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        /// <param name="aStartdate"></param>
        /// <param name="aEnddate"></param>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                DateTime _StartDate = aStartdate;
                #region 计算开始时间
                // Counts today as day 1. A start date 120 days back gives 121, which is over 90
                // and so triggers the clamp below.
                int _AddDays = (DateTime.Now.Date - aStartdate.Date).Days + 1;
                if (_AddDays > 90)
                {
                    // When the end date is also more than 89 days back, the whole range lies
                    // outside the window and the mission does nothing: no delete, no download.
                    if ((DateTime.Now.Date - aEnddate.Date).Days + 1 > 90)
                    {
                        return;
                    }

                    // Moves the start to 89 days before now, so the range covers 90 days counting
                    // today. With a start 120 days back and an end 10 days back, the download
                    // starts 89 days back instead.
                    _StartDate = DateTime.Now.AddDays(-89);
                }
                #endregion
                #region 计算下载时间段
                DateTime _sdtNow = DateTime.Now;
                Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>();
                // Today's rows come from a different API call than past days. So when the range
                // ends today and starts earlier, it is split into two ranges: start to yesterday,
                // and today to today. A range that does not end today, or that is only today,
                // stays whole.
                if (aEnddate.Date != _sdtNow.Date)//结束时间不等于当前时间
                {
                    dicDate[_StartDate] = aEnddate;
                }
                else
                {
                    if (_StartDate.Date == _sdtNow.Date)//开始时间及结束时间都是当前时间
                    {
                        dicDate[_StartDate] = aEnddate;
                    }
                    else//结束时间是当前时间，开始时间不是
                    {
                        dicDate[_StartDate] = aEnddate.AddDays(-1);
                        dicDate[aEnddate] = aEnddate;
                    }
                }
                #endregion
                #region 假如这个时间段有记录，则删除
                List<SqlWhere> wheres = new List<SqlWhere>();
                // Matches rows whose RDate equals strKey, which GetEntity uses as the marker for
                // today's rows. Only rows left from an earlier today-download are removed here,
                // not past days in the requested range.
                SqlWhere where = BLLManager.BLLFactory.SublinkRpt.GetWhereEqual(ESqlConnectionSign.And, nameof(MSublinkRpt.RDate), this.strKey);
                wheres.Add(where);

                List<MSublinkRpt> _lst = Bll.ReportDB.BSublink.GetList(this._DBKey, wheres, null, null, new SqlColumn[]{
                    new SqlColumn(){ ColumnName=nameof(MSublinkRpt.SublinkID)}, new SqlColumn(){ ColumnName=nameof(MSublinkRpt.RDate)}
                });
                // The delete runs only when the lookup found marked rows. It goes through BSublink
                // with the DBKey and not through the transaction that Download opens later, so it
                // is not undone by that transaction's rollback.
                if (_lst != null && _lst.Count > 0)
                {
                    try
                    {
                        // A zero row count after a non-empty lookup is logged but does not stop
                        // the download.
                        if (Bll.ReportDB.BSublink.Delete(this._DBKey, wheres) == 0)
                        {
                            BllLog.Bll.Print.Error("假如这个时间段有记录，则删除受影响的行数：0");
                        }
                    }
                    catch (Exception _Exception)
                    {
                        BllLog.Bll.Print.Error(_Exception);
                    }
                }
                #endregion
                // dicDate always has at least one entry at this point, so the download runs
                // whenever the method gets this far.
                if (dicDate != null && dicDate.Count > 0)
                {
                    this.Download(dicDate);
                }
            }
            catch (Exception _Exception)
            {
                BllLog.Bll.Print.Error(_Exception);
            }
        }
        /// <summary>
        /// 判断是否取消
        /// </summary>
        /// <returns></returns>
        private bool IsCancel()
        {
            // A null command counts as not cancelled, so a half-built instance keeps running until
            // a call on a null member throws.
            if (this._Command != null)
            {
                if (this._Command.IsCancel)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// API调用Fail处理
        /// </summary>
        /// <param name="res"></param>
        private void ApiFailure(APIResult res)
        {
            string strFailInfo = string.Empty;
            // Only the first failure's code and message are logged. With no failures listed, an
            // empty line is logged.
            if (res.Failures != null && res.Failures.Count > 0)
            {
                strFailInfo = res.Failures[0].code + "；" + res.Failures[0].message;
            }
            BllLog.Bll.Print.Error(strFailInfo);
        }
        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="aDicDate"></param>
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            // Expects ranges keyed by start date with the end date as value, as StartMission
            // builds them. An empty or null dictionary returns before the writer lock is taken.
            if (this.IsCancel())
            {
                return;
            }
            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }
            // Acquired before the try so the finally below releases only a lock that was taken.
            // Every exit after this point, including the cancel rollback, passes through the
            // finally.
            BLLManager.BLLFactory.DBManager.DBLock.AcquireWriter(this._DBKey);
            DbTransaction _Transaction = null;
            try
            {
                this._Conn = BLLManager.BLLFactory.DBManager.DbCon.GetConn(this._DBKey);
                // Every write in this run, from the fetchers, InsertData and ReportDay, is meant
                // to share this one transaction on _Conn. Commit or rollback happens only after
                // all parallel work below has returned.
                _Transaction = this._Conn.BeginTransaction();
                // Cleared per run so a failure from an earlier run on the same instance does not
                // force a rollback now.
                this._InsertFailed = false;
                #region 删除现在的报告报告
                // Removes rows carrying the today marker before any new data is written, so the
                // today fetchers can write the current figures again. Errors are logged inside and
                // the run continues.
                this.DelNowReport();
                #endregion
                #region 启动日志报告

                // One replace command is reused for every ReportDay row, and its parameters are
                // reset for each day and device below.
                DbCommand _ReportDay = BLLManager.BLLFactory.ReportDay.GetReplaceCommand(this._Conn);
                foreach (var item in aDicDate)
                {
                    DateTime _StartDate = item.Key;
                    DateTime _EndDate = item.Value;

                    // Dates are compared through their short date strings, so only the calendar
                    // day counts, not the time. A range that is today only goes to the today
                    // fetchers and skips the ReportDay rows.
                    if (_StartDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                    {
                        if (_EndDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                        {
                            // Parallel.Invoke returns only after both device fetchers have
                            // finished, so the cancel and failure check below sees the result of
                            // all their inserts.
                            Parallel.Invoke(() => { this.DownloadIdeaNow_PC(); },
                                () => { this.DownloadIdeaNow_Mobile(); }
                            );
                            continue;
                        }
                    }

                    // Both device downloads for this range finish before its ReportDay rows are
                    // written.
                    Parallel.Invoke(() => { this.DownloadIdea_PC(_StartDate, _EndDate); },
                        () => { this.DownloadIdea_Mobile(_StartDate, _EndDate); }
                    );

                    // Writes one ReportDay row per calendar day and device. A range from the 1st
                    // to the 3rd gives six rows: PC and Mobile for each of the three days.
                    for (DateTime i = _StartDate.Date; i <= _EndDate.Date; i = i.AddDays(1))
                    {
                        foreach (var rtype in new MReportDay[] { 
                            new MReportDay(){
                                RDateTime=i,  RType=(long)DeviceType.PC
                            }
                            , new MReportDay(){
                                RDateTime=i,  RType=(long)DeviceType.Mobile
                            }                        
                        })
                        {
                            BLLFactory.ReportDay.SetParameter(_ReportDay, rtype);
                            _ReportDay.ExecuteNonQuery();
                        }
                    }
                }
                #endregion
                // A cancel or a failed insert seen after the downloads rolls back everything
                // written in this run, including the ReportDay records.
                if (this.IsCancel() || this._InsertFailed)
                {
                    // The cancel rollback returns from inside the try, and the writer lock is
                    // still released by the finally.
                    _Transaction.Rollback();
                    return;
                }
                _Transaction.Commit();
            }
            catch (Exception _Exception)
            {
                // The transaction is null only when getting the connection or beginning the
                // transaction threw, and then there is nothing to roll back.
                if (_Transaction != null)
                {
                    _Transaction.Rollback();
                }
                BllLog.Bll.Print.Error(_Exception);
            }
            finally
            {
                // Released on every path after the acquire, so a failed run does not block later
                // writers on the same DBKey.
                BLLManager.BLLFactory.DBManager.DBLock.ReleaseWriter(this._DBKey);
            }
        }
        /// <summary>
        /// 获取日志报告
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadIdea_PC(DateTime aStartDate, DateTime aEndDate)
        {
            // Fetches past sublink reports for PC for the given range, but only for the days that
            // have no stored PC rows yet. Any exception outside the page workers, including one
            // from a null gap result, is logged and ends the PC download without marking the run
            // as failed.
            try
            {
                #region 获取要更新日志报告
                Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>();

                // A single-entry dictionary, so the loop below runs exactly once and dicDate ends
                // up holding the private Download's result for the whole range.
                Dictionary<DateTime, DateTime> _TmpDictionary = new Dictionary<DateTime, DateTime>() { { aStartDate, aEndDate } };

                foreach (var dItemDate in _TmpDictionary)
                {
                    // Offset 0 means only days with no stored PC rows are requested. The result
                    // holds runs of consecutive missing days, for example 1st to 3rd and 5th to
                    // 6th.
                    dicDate = this.Download(this._DBKey, dItemDate.Key, dItemDate.Value, 0, DeviceType.PC);
                }
                #endregion

                // Each run of missing days is fetched independently and in parallel. Their inserts
                // are serialized later by InsertData.
                Parallel.ForEach(dicDate, date =>
                {
                    // Cancellation is checked once per run before its API calls. Pages already
                    // started are not stopped here, but InsertData checks again before writing.
                    if (this.IsCancel())
                    {
                        return;
                    }
                    SublinkCountType _SublinkCountType = new SublinkCountType();
                    _SublinkCountType.startDate = date.Key.ToString("yyyy-MM-dd");
                    _SublinkCountType.endDate = date.Value.ToString("yyyy-MM-dd");
                    _SublinkCountType.type = ReportDeviceType.PC.ToString();
                    _SublinkCountType.level = ReportLevel.Sublink.ToString();

                    ReportCountType _ReportCountType;
                    // The count call gives the number of pages for this run. The page numbers from
                    // 1 to totalPage are then requested one by one.
                    var aResult = this._rptSvr.sublinkCount(_SublinkCountType, out _ReportCountType);
                    if (aResult.Status == ResultStatus.Success)
                    {
                        // A successful count with zero pages goes to the same callback and log as
                        // a failed count, marked as a Count failure.
                        if (_ReportCountType.totalPage > 0)
                        {
                            List<int> lstPages = new List<int>();
                            for (int i = 1; i <= _ReportCountType.totalPage; i++)
                            {
                                lstPages.Add(i);
                            }
                            // Pages are fetched concurrently. A failed page raises a Report
                            // failure and is skipped, while the other pages still insert, so a run
                            // can commit with some pages missing.
                            Parallel.ForEach(lstPages, _page =>
                            {
                                try
                                {
                                    Pro.QH360API.Model.Request.ReportRequest.SublinkType _SublinkType = new Pro.QH360API.Model.Request.ReportRequest.SublinkType();
                                    _SublinkType.startDate = date.Key.ToString("yyyy-MM-dd");
                                    _SublinkType.endDate = date.Value.ToString("yyyy-MM-dd");
                                    _SublinkType.type = ReportDeviceType.PC.ToString();
                                    _SublinkType.level = ReportLevel.Sublink.ToString();
                                    _SublinkType.page = _page;
                                    Pro.QH360API.Model.Response.ReportResponse.SublinkType _ResultType;
                                    var aResult2 = this._rptSvr.sublink(_SublinkType, out _ResultType);
                                    if (aResult2.Status == ResultStatus.Success)
                                    {
                                        if (_ResultType != null && _ResultType.sublinkList != null && _ResultType.sublinkList.Count > 0)
                                        {
                                            // Each non-empty page is written as soon as it
                                            // arrives. An empty or null page list is skipped
                                            // without any callback.
                                            this.InsertData(DeviceType.PC, _ResultType.sublinkList);
                                        }
                                    }
                                    else
                                    {
                                        // Report marks a failure on a page fetch, and Count marks
                                        // a failure on the page-count call.
                                        this.OnAPIFailureCallBack(aResult2, DeviceType.PC, ReportOrCount.Report);
                                        this.ApiFailure(aResult2);
                                    }
                                }
                                catch (Exception _Exception)
                                {
                                    BllLog.Bll.Print.Error(_Exception);
                                }
                            }
                            );
                        }
                        else
                        {
                            this.OnAPIFailureCallBack(aResult, DeviceType.PC, ReportOrCount.Count);
                            this.ApiFailure(aResult);
                        }
                    }
                    else
                    {
                        this.OnAPIFailureCallBack(aResult, DeviceType.PC, ReportOrCount.Count);
                        this.ApiFailure(aResult);
                    }
                }
                );
            }
            catch (Exception _Exception)
            {
                BllLog.Bll.Print.Error(_Exception);
            }
        }
        /// <summary>
        /// 获取日志报告
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadIdea_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Works the same way as DownloadIdea_PC but for the Mobile type: gap detection reads
            // only stored Mobile rows, and requests and inserted rows carry the Mobile type.
            try
            {
                #region 获取要更新日志报告
                Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>();

                Dictionary<DateTime, DateTime> _TmpDictionary = new Dictionary<DateTime, DateTime>() { { aStartDate, aEndDate } };

                foreach (var dItemDate in _TmpDictionary)
                {
                    // Stored PC rows do not hide missing Mobile days, because the gap query
                    // filters on RType.
                    dicDate = this.Download(this._DBKey, dItemDate.Key, dItemDate.Value, 0, DeviceType.Mobile);
                }

                #endregion

                // A null gap result makes this loop throw, and the outer catch logs it.
                Parallel.ForEach(dicDate, date =>
                {
                    if (this.IsCancel())
                    {
                        return;
                    }
                    #region 1、获取总数
                    SublinkCountType _SublinkCountType = new SublinkCountType();
                    _SublinkCountType.startDate = date.Key.ToString("yyyy-MM-dd");
                    _SublinkCountType.endDate = date.Value.ToString("yyyy-MM-dd");
                    _SublinkCountType.type = ReportDeviceType.Mobile.ToString();
                    _SublinkCountType.level = ReportLevel.Sublink.ToString();
                    ReportCountType _ReportCountType;
                    var aResult = this._rptSvr.sublinkCount(_SublinkCountType, out _ReportCountType);
                    #endregion
                    #region 2、获取日志信息
                    if (aResult.Status == ResultStatus.Success)
                    {
                        if (_ReportCountType.totalPage > 0)
                        {
                            List<int> lstPages = new List<int>();
                            for (int i = 1; i <= _ReportCountType.totalPage; i++)
                            {
                                lstPages.Add(i);
                            }

                            Parallel.ForEach(lstPages, _page =>
                            {
                                try
                                {
                                    Pro.QH360API.Model.Request.ReportRequest.SublinkType _SublinkType = new Pro.QH360API.Model.Request.ReportRequest.SublinkType();
                                    _SublinkType.startDate = date.Key.ToString("yyyy-MM-dd");
                                    _SublinkType.endDate = date.Value.ToString("yyyy-MM-dd");
                                    _SublinkType.type = ReportDeviceType.Mobile.ToString();
                                    _SublinkType.level = ReportLevel.Sublink.ToString();
                                    _SublinkType.page = _page;
                                    Pro.QH360API.Model.Response.ReportResponse.SublinkType _ResultType;
                                    var aResult2 = this._rptSvr.sublink(_SublinkType, out _ResultType);
                                    if (aResult2.Status == ResultStatus.Success)
                                    {
                                        if (_ResultType != null && _ResultType.sublinkList != null && _ResultType.sublinkList.Count > 0)
                                        {
                                            this.InsertData(DeviceType.Mobile, _ResultType.sublinkList);
                                        }
                                    }
                                    else
                                    {
                                        this.OnAPIFailureCallBack(aResult2, DeviceType.Mobile, ReportOrCount.Report);
                                        this.ApiFailure(aResult2);
                                    }
                                }
                                catch (Exception _Exception)
                                {
                                    BllLog.Bll.Print.Error(_Exception);
                                }
                            }
                            );
                        }
                        else
                        {
                            this.OnAPIFailureCallBack(aResult, DeviceType.Mobile, ReportOrCount.Count);
                            this.ApiFailure(aResult);
                        }
                    }
                    else
                    {
                        this.OnAPIFailureCallBack(aResult, DeviceType.Mobile, ReportOrCount.Count);
                        this.ApiFailure(aResult);
                    }
                    #endregion
                }
                );
            }
            catch (Exception _Exception)
            {
                BllLog.Bll.Print.Error(_Exception);
            }
        }
        /// <summary>
        /// 获取日志报告
        /// </summary>
        public void DownloadIdeaNow_PC()
        {
            try
            {
                // Unlike the past-day fetchers, this also stops when the command is marked
                // complete. It touches _Command directly, so a null command throws and the
                // exception is only logged.
                if (this._Command.IsCancel || this._Command.IsComplate)
                {
                    return;
                }
                #region 获取要更新的html报告时间
                SublinkNowCountType _SublinkNowCountType = new SublinkNowCountType();
                _SublinkNowCountType.type = ReportDeviceType.PC.ToString();
                _SublinkNowCountType.level = ReportLevel.Sublink.ToString();
                ReportCountType _ResultType2;
                // The today count and page calls take no date range. The rows they return carry
                // today's date, which GetEntity replaces with the marker date.
                var aResult = this._rptSvr.sublinkNowCount(_SublinkNowCountType, out _ResultType2);
                if (aResult.Status == ResultStatus.Success)
                {
                    if (_ResultType2.totalPage > 0)
                    {
                        List<int> lstPages = new List<int>();
                        for (int i = 1; i <= _ResultType2.totalPage; i++)
                        {
                            lstPages.Add(i);
                        }
                        // Pages are fetched in parallel like the past-day fetchers, but a failed
                        // count or a failed page here raises no callback and logs nothing. It is
                        // simply skipped.
                        Parallel.ForEach(lstPages, _page =>
                        {
                            try
                            {
                                SublinkNowType _SublinkType = new SublinkNowType();
                                _SublinkType.level = ReportLevel.Sublink.ToString();
                                _SublinkType.type = ReportDeviceType.PC.ToString();
                                _SublinkType.page = _page;
                                Pro.QH360API.Model.Response.ReportResponse.SublinkType _ResultType;
                                var aResult2 = this._rptSvr.sublinkNow(_SublinkType, out _ResultType);
                                if (aResult2.Status == ResultStatus.Success)
                                {
                                    if (_ResultType != null && _ResultType.sublinkList != null && _ResultType.sublinkList.Count > 0)
                                    {
                                        this.InsertData(DeviceType.PC, _ResultType.sublinkList);
                                    }
                                }
                            }
                            catch (Exception _Exception)
                            {
                                BllLog.Bll.Print.Error(_Exception);
                            }
                        });
                    }
                }
                #endregion
            }
            catch (Exception _Exception)
            {
                BllLog.Bll.Print.Error("SitePlanReportDownload.DownloadIdeaNow_PC,异常！", _Exception);
            }
        }
        /// <summary>
        /// 获取日志报告
        /// </summary>
        public void DownloadIdeaNow_Mobile()
        {
            try
            {
                // Mobile counterpart of DownloadIdeaNow_PC, with the same stop conditions and the
                // same silent skip on API failure.
                if (this._Command.IsCancel || this._Command.IsComplate)
                {
                    return;
                }
                #region 获取要更新html报告，时间
                SublinkNowCountType _SublinkNowCountType = new SublinkNowCountType();
                _SublinkNowCountType.type = ReportDeviceType.Mobile.ToString();
                _SublinkNowCountType.level = ReportLevel.Sublink.ToString();
                ReportCountType _ResultType2;
                var aResult = this._rptSvr.sublinkNowCount(_SublinkNowCountType, out _ResultType2);
                if (aResult.Status == ResultStatus.Success)
                {
                    if (_ResultType2.totalPage > 0)
                    {

                        List<int> lstPages = new List<int>();
                        for (int i = 1; i <= _ResultType2.totalPage; i++)
                        {
                            lstPages.Add(i);
                        }
                        Parallel.ForEach(lstPages, _page =>
                        {
                            try
                            {
                                SublinkNowType _SublinkType = new SublinkNowType();
                                _SublinkType.level = ReportLevel.Sublink.ToString();
                                _SublinkType.type = ReportDeviceType.Mobile.ToString();
                                _SublinkType.page = _page;
                                Pro.QH360API.Model.Response.ReportResponse.SublinkType _ResultType;
                                var aResult2 = this._rptSvr.sublinkNow(_SublinkType, out _ResultType);
                                if (aResult2.Status == ResultStatus.Success)
                                {
                                    if (_ResultType != null && _ResultType.sublinkList != null && _ResultType.sublinkList.Count > 0)
                                    {
                                        this.InsertData(DeviceType.Mobile, _ResultType.sublinkList);
                                    }
                                }
                            }
                            catch (Exception _Exception)
                            {
                                BllLog.Bll.Print.Error(_Exception);
                            }
                        }
                        );
                    }
                }
                #endregion
            }
            catch (Exception _Exception)
            {
                BllLog.Bll.Print.Error("SitePlanReportDownload.DownloadIdeaNow_Mobile,异常！", _Exception);
            }
        }
        /// <summary>
        /// 写数据
        /// </summary>
        /// <param name="_Driver"></param>
        /// <param name="aData"></param>
        private void InsertData(DeviceType _Driver, List<SublinkItem> aData)
        {
            // The lock covers the whole body, so a page from PC and a page from Mobile are never
            // written to _Conn at the same time. The return statements inside still release the
            // lock.
            lock (this._InsertLock)
            {
            try
            {
                // A cancel here returns without setting _InsertFailed. Download still rolls back,
                // because it checks IsCancel as well.
                if (this.IsCancel())
                {
                    return;
                }
                // A new replace command is built on the shared connection for each page. How it
                // treats a row that already exists depends on that command.
                DbCommand _ReplaceCommand = BLLManager.BLLFactory.SublinkRpt.GetReplaceCommand(this._Conn);

                #region 合并id相同的项
                #region 组建新对像
                List<SublinkItem> lstNewData = new List<SublinkItem>();
                // Removes duplicates within this page only: items with the same sublink, campaign,
                // group and date are grouped by the joined text of those values, and the first
                // item of each group is kept. Duplicates across different pages are not merged
                // here.
                foreach (var _Split in aData.GroupBy(d => d.sublinkId.ToString() + d.campaignId.ToString() + d.groupId.ToString() + d.date.ToShortDateString()).ToList())
                {
                    List<SublinkItem> lstTmp = _Split.ToList();
                    lstNewData.Add(lstTmp[0]);
                }
                #endregion
                #endregion

                // The cancel check inside the loop can stop a page halfway. The rows already
                // written are discarded by the rollback in Download.
                foreach (var item in lstNewData)
                {
                    if (this.IsCancel())
                    {
                        return;
                    }
                    // GetEntity returns null on a null item or a mapping error, and that item is
                    // skipped without marking the run as failed.
                    MSublinkRpt _MSublinkRpt = GetEntity(_Driver, item);
                    if (_MSublinkRpt != null)
                    {
                        Bll.BLLManager.BLLFactory.SublinkRpt.SetParameter(_ReplaceCommand, _MSublinkRpt);
                        ((IBasic)Bll.BLLManager.BLLFactory.SublinkRpt).ExecuteNonQuery(_ReplaceCommand);
                    }
                }
            }
            catch (Exception _Exception)
            {
                // Only database or grouping errors reach this catch. Setting the flag makes
                // Download roll back the entire run, not just this page.
                this._InsertFailed = true;
                BllLog.Bll.Print.Error(_Exception);
            }
            }
        }
        /// <summary>
        /// 是理现实的转成要显示的
        /// </summary>
        /// <param name="aArgs"></param>
        /// <returns></returns>
        private MSublinkRpt GetEntity(DeviceType _type, SublinkItem aArgs)
        {
            try
            {
                // A null item yields null, and InsertData skips it.
                if (aArgs == null)
                {
                    return null;
                }


                MSublinkRpt _MSublinkRpt = new MSublinkRpt();

                _MSublinkRpt.SublinkID = aArgs.sublinkId;
                _MSublinkRpt.PlanID = aArgs.campaignId;
                _MSublinkRpt.PlanName = aArgs.campaignName;


                _MSublinkRpt.GroupID = aArgs.groupId;
                _MSublinkRpt.GroupName = aArgs.groupName;

                _MSublinkRpt.RDate = aArgs.date;
                // Rows dated today are stored under the marker date built from strKey rather than
                // under today's date. DelNowReport and StartMission find them by that marker and
                // delete them before the next write.
                if (_MSublinkRpt.RDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    // MyConvert converts strKey with an empty second argument. The resulting value
                    // must match the one DelNowReport builds the same way, or today's rows would
                    // not be deleted.
                    _MSublinkRpt.RDate = MyConvert.ToDateTime(this.strKey, "");
                }

                // RType stores the device type passed by the caller, not anything reported by the
                // API, so PC and Mobile rows for the same sublink and date stay distinct.
                _MSublinkRpt.RType = (short)_type;
                _MSublinkRpt.RCost = aArgs.totalCost;
                _MSublinkRpt.RImpression = aArgs.views;
                _MSublinkRpt.RClick = aArgs.clicks;
                // Cost per click is totalCost divided by clicks, set to 0 when there are no clicks
                // so a zero count cannot cause a division by zero.
                _MSublinkRpt.RCpc = aArgs.clicks == 0 ? 0 : aArgs.totalCost / aArgs.clicks;
                // The click rate is computed in decimal, multiplied by CtrMultiples and truncated
                // to long. For example, 3 clicks and 200 views give 0.015 times CtrMultiples with
                // the fraction dropped. Zero views give 0.
                _MSublinkRpt.RCtr = aArgs.views == 0 ? 0 : (long)((aArgs.clicks * 1.0M / aArgs.views) * MyTools.CtrMultiples);
                _MSublinkRpt.Description = string.Empty;
                return _MSublinkRpt;
            }
            catch (Exception _Exception)
            {
                BllLog.Bll.Print.Error(_Exception);
                return null;
            }
        }
        #region 计算要更新的数据时间段
        /// <summary>
        /// 计算要更新数据的时间段
        /// </summary>
        /// <param name="aDBKey"></param>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        /// <param name="aOffsetDay">日期偏离</param>
        /// <returns>key=更新起始日期，value=更新结束日期</returns>
        private Dictionary<DateTime, DateTime> Download(DBKey aDBKey, DateTime aStartDate, DateTime aEndDate, int aOffsetDay, Model.DeviceType _type)
        {
            // Finds the days in a range that have no stored rows for one device type and merges
            // them into runs of consecutive days. Returns null if anything throws, which the
            // callers then pass straight to Parallel.ForEach.
            try
            {
                Dictionary<DateTime, DateTime> result = new Dictionary<DateTime, DateTime>();
                #region 获得时间段里已缓存的日期键值
                List<DateTime> lstDays = new List<DateTime>();

                // The dates are cut to midnight so the day loop below steps through whole calendar
                // days, no matter what time the caller passed.
                DateTime sdate = aStartDate.Date;
                DateTime edate = aEndDate.Date;
                sdate = new DateTime(sdate.Year, sdate.Month, sdate.Day);
                edate = new DateTime(edate.Year, edate.Month, edate.Day);

                // With a non-zero offset, every day after today minus the offset is requested
                // again even if it is already stored. The shown callers pass 0, so only missing
                // days are requested.
                DateTime dtOffsetDay = sdate;
                if (aOffsetDay != 0)
                {
                    dtOffsetDay = DateTime.Now.Date.AddDays(0 - aOffsetDay);
                    dtOffsetDay = dtOffsetDay.Date;
                    dtOffsetDay = new DateTime(dtOffsetDay.Year, dtOffsetDay.Month, dtOffsetDay.Day);
                }

                Dictionary<DateTime, DateTime> dicUp_ItemDate = new Dictionary<DateTime, DateTime>();
                Dictionary<DateTime, DateTime> dicWS_ItemDate = new Dictionary<DateTime, DateTime>();
                List<SqlWhere> wheres = new List<SqlWhere>();
                // The range filter uses the original start and end values, with their time of day,
                // while the day loop uses the midnight dates.
                SqlWhere where = BLLManager.BLLFactory.SublinkRpt.GetWhereBetweenAnd(ESqlConnectionSign.And, nameof(MSublinkRpt.RDate), aStartDate, aEndDate);
                wheres.Add(where);
                SqlWhere where2 = BLLManager.BLLFactory.SublinkRpt.GetWhereEqual(ESqlConnectionSign.And, nameof(MSublinkRpt.RType), (short)_type);
                wheres.Add(where2);
                List<MSublinkRpt> _lstEntities = Bll.ReportDB.BSublink.GetList(aDBKey, wheres, null, null, new SqlColumn[]{
                    new SqlColumn(){ ColumnName=nameof(MSublinkRpt.RDate)}
                });

                // Only the RDate column is read, and the stored dates become lookup keys. Repeated
                // dates from several sublinks collapse into one key.
                if (_lstEntities != null && _lstEntities.Count > 0)
                {
                    foreach (var item in _lstEntities)
                    {
                        dicWS_ItemDate[item.RDate] = item.RDate;
                    }
                }
                // The loop includes both ends, so a single-day range checks exactly one day.
                for (DateTime i = sdate; i <= edate; i = i.AddDays(1))
                {
                    DateTime m;
                    if (!dicUp_ItemDate.TryGetValue(i.Date, out m))
                    {
                        if (aOffsetDay != 0 && i > dtOffsetDay)
                        {
                            lstDays.Add(i);
                        }
                        else if (!dicWS_ItemDate.TryGetValue(i.Date, out m))
                        {
                            lstDays.Add(i);
                        }
                    }
                }
                result.Clear();
                // Merges the sorted missing days into runs. For days 1, 2, 3, 5 and 6: the run
                // grows 1 to 3, the gap of two days to 5 closes it as {1→3}, a new run goes 5 to
                // 6, and the final check adds {5→6}.
                if (lstDays.Count > 0)
                {
                    DateTime sdDate = lstDays[0];
                    DateTime ndDate = lstDays[0];
                    for (int i = 1; i < lstDays.Count; i++)
                    {
                        DateTime ccc = lstDays[i];
                        TimeSpan tsDate = ccc - ndDate;
                        // A gap of one day continues the current run, and anything larger closes
                        // it. lstDays is in ascending order, so the gap is never negative.
                        if (tsDate.Days <= 1)
                        {
                            ndDate = lstDays[i];
                        }
                        else
                        {
                            // Each closed run is keyed by its first day. Keys stay unique because
                            // runs never overlap.
                            result[sdDate] = ndDate;
                            sdDate = ccc;
                            ndDate = ccc;
                        }
                    }
                    // Adds the run still open after the loop, which is the only run when all the
                    // missing days are consecutive.
                    if (ndDate >= sdDate)
                    {
                        result[sdDate] = ndDate;
                    }
                }

                // An empty result means every day in the range is already stored. The caller's
                // Parallel.ForEach then does nothing and makes no API calls for this device.
                return result;
                #endregion
            }
            catch (Exception _Exception)
            {
                BllLog.Bll.Print.Error(_Exception);
                return null;
            }
        }
        #endregion
        /// <summary>
        /// 删除现在的报告
        /// </summary>
        private void DelNowReport()
        {
            // Called by Download after the transaction has started and before any fetcher runs. It
            // removes today's marked rows for both device types at once, because the filter does
            // not include RType.
            try
            {
                List<SqlWhere> wheres = new List<SqlWhere>();
                // Builds the marker date from strKey the same way GetEntity does, so it matches
                // exactly the rows GetEntity stored for today.
                SqlWhere where = BLLManager.BLLFactory.SublinkRpt.GetWhereEqual(ESqlConnectionSign.And, nameof(MSublinkRpt.RDate), MyConvert.ToDateTime(this.strKey, ""));
                wheres.Add(where);
                // The delete command is built on the shared _Conn, the same connection the inserts
                // use. A failure is logged and not rethrown, so the download continues and does
                // not trigger a rollback.
                DbCommand cm = BLLManager.BLLFactory.SublinkRpt.GetDeleteCommand(this._Conn, wheres);
                ((IBasic)Bll.BLLManager.BLLFactory.SublinkRpt).ExecuteNonQuery(cm);
            }
            catch (Exception _Exception)
            {
                BllLog.Bll.Print.Error(_Exception);
            }
        }
    }
}
