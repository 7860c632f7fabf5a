/*
 * Downloads per-day search-query reports for one account from a remote report service and stores
 * them in the report database. StartMission limits the requested range to the last 90 days, ending
 * yesterday. It then asks GetByDateFromCountByWebApi for the days not yet recorded in ReportDay,
 * merged into contiguous ranges, and passes them to Download. Download holds a writer lock for the
 * account and opens one transaction on the shared DBCon field. For each range it runs the PC and
 * mobile downloads in parallel, then records each day in ReportDay, rolling back if the task was
 * cancelled or any insert failed. The device methods fan out by day in parallel, page through the
 * results and hand each page to Queryword, which serializes writes on DBConLock; API failures
 * raise APIFailureCallBack and are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pro.QH360API.Services;
using Pro.QH360API.Model.Request.ReportRequest;
using Pro.QH360API.Common;
using Report.Model.ReportDB;
using Pro.QH360API.Model.Response.ReportResponse;
using System.Threading.Tasks;
using Report.Model.Common;
using System.Data.Common;
using Report.Model;
using Report.Bll.Log;

namespace Report.Bll.ReportDownload.Report
{
    public class SingleQuerywordReportManager : IReportManager
    {
        #region 类变量

        /// <summary>
        /// Identifies the account's report database: the lock, the connection and the AccountID of
        /// every stored row all come from it. It stays null if the constructor returns early or
        /// throws.
        /// </summary>
        private DBKey mNetworkKeyInfo = null;
        /// <summary>
        /// Assigned in Download and read by Queryword on worker threads, so it is only usable while
        /// Download holds the writer lock and its transaction is open.
        /// </summary>
        private DbConnection DBCon = null;
        /// <summary>
        /// Serializes Queryword, so the day and page workers of both devices never use the single
        /// DBCon at the same time.
        /// </summary>
        private readonly object DBConLock = new object();
        /// <summary>
        /// Volatile so a failure flagged on a worker thread is seen by Download once the parallel
        /// calls return; Download resets it at the start of every run.
        /// </summary>
        private volatile bool mSaveFailed;
        private ReportService mReportService { get; set; }
        /// <summary>
        /// Supplies the account key at construction and the cancellation flag that IsCancel polls
        /// throughout the download.
        /// </summary>
        private TaskCommand mTaskCommand = null;

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造方法
        /// </summary>
        public SingleQuerywordReportManager(TaskCommand taskCommand = null)
        {
            // Any exception here is logged and swallowed, so the object can exist with
            // mReportService and mNetworkKeyInfo still null.
            try
            {
                mTaskCommand = taskCommand;
                // With no key the constructor returns early, leaving the service and the database
                // key unset.
                var _key = taskCommand.Key;
                if (_key == null)
                {
                    BllLog.Bll.Print.Error("单元鉴定API认证数据为空，单元报告无法下载");
                    return;
                }
                //初始化授权时间间隔
                var _apiAuth = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(_key.Key);
                // The account ID from the auth header becomes the database key, and the same
                // header builds the service, so the stored rows and the API calls refer to one
                // account.
                mNetworkKeyInfo = new DBKey() { DBType = Model.CommEnum.EDBType.Report, Key = _apiAuth.accountID };
                mReportService = new ReportService(_apiAuth);
            }
            catch (Exception ex)
            {
                Bll.Log.BllLog.Bll.Print.Error("单元报告管理器初始化-报错：" + ex);
            }
        }

        #endregion

        #region 公共函数

        /// <summary>
        /// 启动下载任务
        /// </summary>
        /// <param name="aStartdate"></param>
        /// <param name="aEnddate"></param>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                // Reports are taken only up to yesterday, so a start of today means there is
                // nothing to fetch; comparing short date strings compares calendar days and
                // ignores the time of day.
                if (aStartdate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    return;
                }
                //结束时间如果是今天则为昨天
                if (aEnddate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    aEnddate = DateTime.Now.AddDays(-1);
                }
                //开始时间到现在是否超过90天
                var _startDate = aStartdate;
                // Days are counted inclusively. Example: a start 95 days ago gives 95+1=96 > 90.
                // If the end is also more than 90 days back the call ends; otherwise the start
                // moves to today minus 89, a 90-day window including today.
                if ((DateTime.Now.Date - aStartdate.Date).Days + 1 > 90)
                {
                    if ((DateTime.Now.Date - aEnddate.Date).Days + 1 > 90)
                    {
                        return;
                    }
                    _startDate = DateTime.Now.AddDays(-89);
                }

                // adays is 0, so a day counts as missing only when it has no ReportDay row; the
                // method also drops the time of day from both dates.
                var _aDic = GetByDateFromCountByWebApi(mNetworkKeyInfo, _startDate, aEnddate, 0, DeviceType.PC);

                // Null means the lookup threw; an empty dictionary means every day in the range is
                // already recorded.
                if (_aDic != null && _aDic.Count > 0)
                {
                    Download(_aDic);
                }
            }
            catch (Exception ex)
            {
                Bll.Log.BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 判断是否中断下载任务
        /// </summary>
        /// <returns></returns>
        private bool IsCancel()
        {
            if (mTaskCommand != null && mTaskCommand.IsCancel)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 下载报告
        /// </summary>
        /// <param name="aDicDate"></param>
        public  void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            #region 验证

            // Cancellation is checked before the lock is taken, so a cancelled task never touches
            // the database.
            if (IsCancel())
            {
                return;
            }
            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }

            #endregion
            // Acquired before the try and released in finally, so the lock is freed on every exit,
            // including the return after a rollback.
            Bll.BLLManager.BLLFactory.DBManager.DBLock.AcquireWriter(mNetworkKeyInfo);
            DbTransaction mTransaction = null;
            try
            {
                // Kept in a field rather than a local so that Queryword, called from parallel
                // workers, writes through this same connection.
                DBCon = Bll.BLLManager.BLLFactory.DBManager.DbCon.GetConn(mNetworkKeyInfo);

                // One transaction spans all ranges, so the outcome is committed or rolled back as
                // a whole.
                mTransaction = DBCon.BeginTransaction();
                mSaveFailed = false;
                foreach (var item in aDicDate)
                {
                    DateTime _StartDate = item.Key;
                    DateTime _EndDate = item.Value;
                    #region 下载报告

                    // Parallel.Invoke blocks until both device downloads finish, so the day
                    // records below are written after all rows for the range. Both methods catch
                    // their own exceptions, so failures reach this point only through mSaveFailed.
                    Parallel.Invoke(() => { DownloadQueryword_PC(_StartDate, _EndDate); }, () => { DownloadQueryword_Mobile(_StartDate, _EndDate); });
                    //添加下载日志
                    DbCommand ReportDayCmd = Bll.BLLManager.BLLFactory.ReportDay.GetReplaceCommand(DBCon);
                    // Writes one ReportDay row per calendar day, e.g. a range from the 1st to the
                    // 3rd writes three rows with RType PC. These rows are what
                    // GetByDateFromCountByWebApi reads on later runs to skip days already
                    // downloaded.
                    for (DateTime _IndexDateimte = _StartDate.Date; _IndexDateimte <= _EndDate.Date; _IndexDateimte = _IndexDateimte.AddDays(1))
                    {
                        foreach (var mDeviceType in new MReportDay[] { new MReportDay { RDateTime = _IndexDateimte, RType=(byte)DeviceType.PC } })
                        {
                            Bll.BLLManager.BLLFactory.ReportDay.SetParameter(ReportDayCmd, mDeviceType);
                            ReportDayCmd.ExecuteNonQuery();
                        }
                    }
                    #endregion
                }

                // Cancellation or a failed insert during the downloads discards everything
                // inserted for all ranges, including rows already written.
                if (IsCancel() || mSaveFailed)
                {
                    mTransaction.Rollback();
                    return;
                }
                mTransaction.Commit();
            }
            catch (Exception ex)
            {
                // Null when getting the connection or starting the transaction threw, in which
                // case there is nothing to roll back.
                if (mTransaction != null)
                {
                    mTransaction.Rollback();
                }
                BllLog.Bll.Print.Error(ex);
            }
            finally
            {
                Bll.BLLManager.BLLFactory.DBManager.DBLock.ReleaseWriter(mNetworkKeyInfo);
            }
        }
        /// <summary>
        /// 下载关键词
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public  void DownloadQueryword_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                if (IsCancel())
                {
                    return;
                }
                // Lists every day from start to end inclusive; any time of day on the start is
                // dropped later, when each date is formatted as yyyyMMdd.
                List<DateTime> _All = new List<DateTime>();
                for (DateTime StartDate = aStartDate; StartDate <= aEndDate; StartDate = StartDate.AddDays(1))
                {
                    _All.Add(StartDate);
                }
                // Days are processed in parallel with each other, while the pages of a single day
                // are fetched one after another.
                Parallel.ForEach(_All, _date =>
                {
                    QuerywordCountType _querywordType = new QuerywordCountType();
                    // Start and end are the same date, so every request covers exactly one day and
                    // its rows are stored under that date.
                    _querywordType.startDate = _date.ToString("yyyyMMdd");
                    _querywordType.endDate = _date.ToString("yyyyMMdd");
                    _querywordType.type = ReportDeviceType.PC.ToString();

                    ReportCountType _reportTotalCount = null;
                    var _result = mReportService.querywordCount(_querywordType, out _reportTotalCount);
                    // The count call reports the number of pages through its out parameter. A
                    // successful call with zero pages also goes to the else branch and is reported
                    // through the failure callback as a Count failure.
                    if (_result.Status == ResultStatus.Success && _reportTotalCount.totalPage > 0)
                    {

                        // Pages are numbered from 1, e.g. totalPage 3 requests pages 1, 2 and 3.
                        List<int> _AllPage = new List<int>();
                        for (int i = 1; i <= _reportTotalCount.totalPage; i++)
                        {
                            _AllPage.Add(i);
                        }

                        foreach (var pageIndex in _AllPage)
                        {
                            // A page whose request throws is logged and skipped without setting
                            // mSaveFailed, so the transaction can still commit without it;
                            // exceptions from Queryword are caught inside Queryword itself.
                            try
                            {
                                Pro.QH360API.Model.Request.ReportRequest.QuerywordType _queryword = new Pro.QH360API.Model.Request.ReportRequest.QuerywordType();
                                _queryword.startDate = _date.ToString("yyyyMMdd");
                                _queryword.endDate = _date.ToString("yyyyMMdd");
                                _queryword.type = ReportDeviceType.PC.ToString();
                                _queryword.page = pageIndex;
                                Pro.QH360API.Model.Response.ReportResponse.QuerywordType _reportTotal = null;
                                var _resultList = mReportService.queryword(_queryword, out _reportTotal);
                                if (_resultList.Status == ResultStatus.Success)
                                {
                                    // A successful page with no items is skipped silently.
                                    if (_reportTotal != null && _reportTotal.querywordList != null && _reportTotal.querywordList.Count > 0)
                                    {
                                        this.Queryword(Model.DeviceType.PC, _reportTotal.querywordList, _date);
                                    }
                                }
                                else
                                {
                                    // A failed page request is reported as Report; a failed count
                                    // request, further down, is reported as Count.
                                    this.OnAPIFailureCallBack(_resultList, Model.DeviceType.PC, ReportOrCount.Report);
                                    ShowAPIFailureCallBack(_resultList);
                                }
                            }
                            catch (Exception ex)
                            {
                                Bll.Log.BllLog.Bll.Print.Error(ex);
                            }
                        }
                    }
                    else
                    {
                        this.OnAPIFailureCallBack(_result, Model.DeviceType.PC, ReportOrCount.Count);
                        ShowAPIFailureCallBack(_result);
                    }
                });

            }
            catch (Exception ex)
            {
                // Exceptions escaping Parallel.ForEach arrive here wrapped in an
                // AggregateException; they are logged and not rethrown.
                Bll.Log.BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// Logs only the code and message of the first failure; when the result carries no
        /// failures, an empty message is logged.
        /// </summary>
        void ShowAPIFailureCallBack(APIResult aResult)
        {
            string _msg = "";
            if (aResult.Failures != null && aResult.Failures.Count > 0)
            {
                _msg = aResult.Failures[0].code + " - " + aResult.Failures[0].message;
            }
            BllLog.Bll.Print.Error(_msg);
        }
        /// <summary>
        /// 下载关键词
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public  void DownloadQueryword_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Same flow as DownloadQueryword_PC, with Mobile used as the request type, the stored
            // RType and the device reported in the failure event.
            try
            {
                if (IsCancel())
                {
                    return;
                }
                List<DateTime> _All = new List<DateTime>();
                for (DateTime StartDate = aStartDate; StartDate <= aEndDate; StartDate = StartDate.AddDays(1))
                {
                    _All.Add(StartDate);
                }
                Parallel.ForEach(_All, _date =>
                {
                    QuerywordCountType _querywordType = new QuerywordCountType();
                    _querywordType.startDate = _date.ToString("yyyyMMdd");
                    _querywordType.endDate = _date.ToString("yyyyMMdd");
                    _querywordType.type = ReportDeviceType.Mobile.ToString();

                    ReportCountType _reportTotalCount = null;
                    var _result = mReportService.querywordCount(_querywordType, out _reportTotalCount);
                    if (_result.Status == ResultStatus.Success && _reportTotalCount.totalPage > 0)
                    {

                        List<int> _AllPage = new List<int>();
                        for (int i = 1; i <= _reportTotalCount.totalPage; i++)
                        {
                            _AllPage.Add(i);
                        }

                        foreach (var pageIndex in _AllPage)
                        {
                            try
                            {
                                Pro.QH360API.Model.Request.ReportRequest.QuerywordType _queryword = new Pro.QH360API.Model.Request.ReportRequest.QuerywordType();
                                _queryword.startDate = _date.ToString("yyyyMMdd");
                                _queryword.endDate = _date.ToString("yyyyMMdd");
                                _queryword.type = ReportDeviceType.Mobile.ToString();
                                _queryword.page = pageIndex;
                                Pro.QH360API.Model.Response.ReportResponse.QuerywordType _reportTotal = null;
                                var _resultList = mReportService.queryword(_queryword, out _reportTotal);
                                if (_resultList.Status == ResultStatus.Success)
                                {
                                    if (_reportTotal != null && _reportTotal.querywordList != null && _reportTotal.querywordList.Count > 0)
                                    {
                                        this.Queryword(Model.DeviceType.Mobile, _reportTotal.querywordList, _date);
                                    }
                                }
                                else
                                {
                                    this.OnAPIFailureCallBack(_resultList, Model.DeviceType.Mobile, ReportOrCount.Report);
                                    ShowAPIFailureCallBack(_resultList);
                                }
                            }
                            catch (Exception ex)
                            {
                                Bll.Log.BllLog.Bll.Print.Error(ex);
                            }
                        }
                    }
                    else
                    {
                        this.OnAPIFailureCallBack(_result, Model.DeviceType.Mobile, ReportOrCount.Count);
                        ShowAPIFailureCallBack(_result);
                    }
                });

            }
            catch (Exception ex)
            {
                Bll.Log.BllLog.Bll.Print.Error(ex);
            }
        }
        #endregion

        #region 事件

        /// <summary>
        /// Raised on whichever worker thread hit the failure, so handlers may run concurrently and
        /// must tolerate that.
        /// </summary>
        public event Action<Pro.QH360API.Common.APIResult, Model.DeviceType, Model.ReportOrCount> APIFailureCallBack;

        private void OnAPIFailureCallBack(APIResult aResult, Model.DeviceType aType, ReportOrCount aReportOrCount)
        {
            if (APIFailureCallBack != null)
            {
                APIFailureCallBack(aResult, aType, aReportOrCount);
            }
        }

        #endregion

        #region 私有函数      
        /// <summary>
        /// 记录关键词和搜索词信息
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aData"></param>
        /// <param name="aDate"></param>
        private void Queryword(Model.DeviceType aType, List<QuerywordItem> aData, DateTime aDate)
        {
            // The lock covers the whole try, so each page is written as one unit, and the early
            // returns and the catch all release it.
            lock (DBConLock)
            try
            {
                if (IsCancel())
                {
                    return;
                }
                //新建搜索词对象集合
                DbCommand cmdQueryword = Bll.BLLManager.BLLFactory.SingleQueryword.GetReplaceCommand(DBCon);
                //重复过滤
                List<QuerywordItem> addList = new List<QuerywordItem>();
                // Items with the same creative, keyword, queryword, campaign, group and trigger
                // type collapse into one, keeping the first of each group in the order received.
                foreach (var datas in aData.GroupBy(data => data.creativeId.ToString() + data.keyword.ToString() + data.queryword.ToString() + data.campaignId.ToString() + data.groupId.ToString() + data.triggerType).ToList())
                {
                    List<QuerywordItem> data = datas.ToList();
                    
                    addList.Add(data[0]);
                }
                foreach (var item in addList)
                {
                    // Cancelling part way through a page leaves some rows written. Download sees
                    // IsCancel afterwards and rolls the transaction back.
                    if (IsCancel())
                    {
                        return;
                    }
                    // Items that fail conversion come back as null and are skipped without marking
                    // the save as failed.
                    var _query = this.GetMSingleQueryword(aType, item, aDate);
                    if (_query == null)
                    {
                        continue;
                    }
                    //设置命令
                    Bll.BLLManager.BLLFactory.SingleQueryword.SetParameter(cmdQueryword, _query);
                    //添加
                    Bll.BLLManager.BLLFactory.SingleQueryword.ExecuteNonQuery(cmdQueryword);
                }
            }
            catch (Exception ex)
            {
                // Any write failure marks the whole run, so Download rolls back every range rather
                // than committing partial data.
                mSaveFailed = true;
                Bll.Log.BllLog.Bll.Print.Error(ex);
                return;
            }
        }
        /// <summary>
        /// 转换为搜索词报告对象
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aItem"></param>
        /// <param name="aDate"></param>
        /// <returns></returns>
        private MSingleQueryword GetMSingleQueryword(Model.DeviceType aType, QuerywordItem aItem, DateTime aDate)
        {
            try
            {
                if (aItem == null)
                {
                    return null;
                }
                // Each row gets a new ID and ReportUuid, so inserting the same day twice produces
                // separate records instead of matching earlier ones.
                MSingleQueryword _query = new MSingleQueryword()
                {
                    ID = Pro.Common.MyTools.GuidToLongID(),
                    ReportUuid = Pro.Common.MyTools.NewGuid(),
                    RDate = aDate,
                    AccountID = Pro.Common.MyConvert.ToLong(mNetworkKeyInfo.Key),

                    PlanID = aItem.campaignId,
                    PlanName = aItem.campaignName,
                    GroupID = aItem.groupId,
                    GroupName = aItem.groupName,
                    IdeaID = aItem.creativeId,
                    IdeaName = aItem.creativeName,
                    Keyword = aItem.keyword,
                    Queryword = aItem.queryword,
                    TriggerType = aItem.triggerType,
                    RType = (short)aType,
                    RCost = aItem.totalCost,
                    RImpression = aItem.views,
                    RClick = aItem.clicks,
                    RCpc = aItem.clicks == 0 ? 0 : (aItem.totalCost / aItem.clicks),
                    RCtr = aItem.views == 0 ? 0 : (long)((aItem.clicks / (decimal)aItem.views) * Pro.Common.MyTools.CtrMultiples),
                };
                return _query;
            }
            catch (Exception ex)
            {
                // A conversion error is logged and returns null, which Queryword treats as a
                // skipped item.
                BllLog.Bll.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 报告统计日志接口
        /// </summary>
        /// <param name="aNetworkKeyInfo"></param>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        /// <param name="adays"></param>
        /// <param name="aro"></param>
        /// <returns></returns>
        private Dictionary<DateTime, DateTime> GetByDateFromCountByWebApi(DBKey aNetworkKeyInfo,
            DateTime aStartDate, DateTime aEndDate,
            int adays, DeviceType aro = DeviceType.PC)
        {
            try
            {
                // Maps the first day of each run of missing days to its last day, both inclusive.
                Dictionary<DateTime, DateTime> _dic = new Dictionary<DateTime, DateTime>();
                List<DateTime> _NotDateTimes = new List<DateTime>();
                //确定初始日期
                //开始日期:调整为日期类型(默认)
                DateTime mStartDate = new DateTime(aStartDate.Date.Year, aStartDate.Date.Month, aStartDate.Date.Day);
                //结束日期:调整为日期类型
                DateTime mEndDate = new DateTime(aEndDate.Date.Year, aEndDate.Date.Month, aEndDate.Date.Day);
                //默认相等
                DateTime mCountStartDatetime = mStartDate;
                //如果请求小于设定天数(x0天展示)
                if (adays != 0)
                {
                    // With a non-zero adays, every day after today minus adays counts as missing
                    // whatever ReportDay holds, so recent days are fetched again; StartMission
                    // always passes 0.
                    mCountStartDatetime = DateTime.Now.Date.AddDays(0 - adays);
                    mCountStartDatetime = new DateTime(mCountStartDatetime.Date.Year, mCountStartDatetime.Date.Month, mCountStartDatetime.Date.Day);
                }

                //初始化可下载时间点
                Dictionary<DateTime, DateTime> _CountList = new Dictionary<DateTime, DateTime>();
                Dictionary<DateTime, DateTime> _DbList = new Dictionary<DateTime, DateTime>();

                //where条件
                List<Model.SQL.Model.SqlWhere> mWhere = new List<Model.SQL.Model.SqlWhere>();
                // Reads only the RDateTime column of ReportDay rows between the requested dates.
                Model.SQL.Model.SqlWhere mDateTimeWhere = Bll.BLLManager.BLLFactory.ReportDay.GetWhereBetweenAnd(Model.SQL.Enum.ESqlConnectionSign.And, "RDateTime", aStartDate, aEndDate);
                mWhere.Add(mDateTimeWhere);

                //可下载时间
                List<MReportDay> _DownList = Bll.ReportDB.BReportDay.GetList(aNetworkKeyInfo, mWhere, null, null, new Model.SQL.Model.SqlColumn[] { new Model.SQL.Model.SqlColumn { ColumnName = "RDateTime" } });
                if (_DownList != null && _DownList.Count > 0)
                {
                    foreach (var item in _DownList)
                    {
                        // Used as a set of recorded days. Lookups below use midnight dates, which
                        // match the midnight values that Download writes.
                        _DbList[item.RDateTime] = item.RDateTime;
                    }
                }

                //获取不存在的时间
                for (DateTime ix = mStartDate; ix <= mEndDate; ix = ix.AddDays(1))
                {
                    DateTime _cc;
                    if (!_CountList.TryGetValue(ix.Date, out _cc))
                    {
                        // Without adays, a day is missing only when ReportDay has no row for it.
                        if (adays != 0 && ix > mCountStartDatetime)
                        {
                            _NotDateTimes.Add(ix);
                        }
                        else if (!_DbList.TryGetValue(ix.Date, out _cc)) { _NotDateTimes.Add(ix); }
                    }
                }

                _dic.Clear();
                if (_NotDateTimes.Count > 0)
                {
                    DateTime _GroupStrart = _NotDateTimes[0];
                    DateTime _GroupEnd = _NotDateTimes[0];
                    // Merges the ascending missing days into ranges. Example: days 1, 2, 3, 7 and
                    // 8; the gap (7-3).Days=4 closes 1→3, and 7→8 is added after the loop, giving
                    // {1:3, 7:8}.
                    for (int i = 1; i < _NotDateTimes.Count; i++)
                    {
                        DateTime _add = _NotDateTimes[i];
                        // Because the list is ascending and has no repeats, a difference of 1 day
                        // means the next calendar day, which extends the current range.
                        if ((_add - _GroupEnd).Days <= 1)
                        {
                            _GroupEnd = _NotDateTimes[i];
                        }
                        else
                        {
                            _dic[_GroupStrart] = _GroupEnd;
                            _GroupStrart = _add;
                            _GroupEnd = _add;
                        }
                    }
                    // The last open range is never closed inside the loop, so it is added here; a
                    // single missing day yields a range whose start equals its end.
                    if (_GroupEnd >= _GroupStrart)
                    {
                        _dic[_GroupStrart] = _GroupEnd;
                    }
                }
                return _dic;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
                // Any failure returns null, which StartMission treats as having nothing to
                // download.
                return null;
            }
        }
        #endregion
    }
}
