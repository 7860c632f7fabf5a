/*
 * Downloads one account's daily, keyword, search-term and region reports through ReportService for
 * a date range and stores them in that account's report database; GetDailyList reads the stored
 * daily rows back. The date-based Download turns the range into start/end pairs. The
 * dictionary-based Download opens one transaction, clears the four report tables and, for each
 * pair, runs per-device workers at the same time with Parallel.Invoke. Each worker asks a count
 * endpoint for the page total, fetches the pages in parallel or day by day, and passes each item
 * list to a Save method, which converts the items with a ToModel overload and writes them on the
 * shared connection. The workers share mDBHelper, the progress counters and mFailed, and the
 * transaction is committed only when no call failed and the task was not stopped.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using QHResultCode = Pro.QH360API.Common.ResultStatus;
using CommEnum = Editor.Domain.CommEnum;
using EDeviceType = Editor.Domain.CommEnum.EDeviceType;
using ETriggerType = Editor.Domain.CommEnum.ETriggerType;
using AccountDailyType = Pro.QH360API.Model.Request.ReportRequest.AccountDailyType;
using KeywordCountType = Pro.QH360API.Model.Request.ReportRequest.KeywordCountType;
using KeywordNowCountType = Pro.QH360API.Model.Request.ReportRequest.KeywordNowCountType;
using KeywordNowType = Pro.QH360API.Model.Request.ReportRequest.KeywordNowType;
using KeywordType = Pro.QH360API.Model.Request.ReportRequest.KeywordType;
using QuerywordCountType = Pro.QH360API.Model.Request.ReportRequest.QuerywordCountType;
using QuerywordType = Pro.QH360API.Model.Request.ReportRequest.QuerywordType;
using RegionCountType = Pro.QH360API.Model.Request.ReportRequest.RegionCountType;
using RegionType = Pro.QH360API.Model.Request.ReportRequest.RegionType;
using RegionNowCountType = Pro.QH360API.Model.Request.ReportRequest.RegionNowCountType;
using RegionNowType = Pro.QH360API.Model.Request.ReportRequest.RegionNowType;
using AccountDailyTypeResponse = Pro.QH360API.Model.Response.ReportResponse.AccountDailyType;
using AccountDailyItem = Pro.QH360API.Model.Response.ReportResponse.AccountDailyItem;
using ReportCountType = Pro.QH360API.Model.Response.ReportResponse.ReportCountType;
using KeywordTypeResponse = Pro.QH360API.Model.Response.ReportResponse.KeywordType;
using KeywordItem = Pro.QH360API.Model.Response.ReportResponse.KeywordItem;
using QuerywordTypeResponse = Pro.QH360API.Model.Response.ReportResponse.QuerywordType;
using QuerywordItem = Pro.QH360API.Model.Response.ReportResponse.QuerywordItem;
using RegionTypeResponse = Pro.QH360API.Model.Response.ReportResponse.RegionType;
using RegionItem = Pro.QH360API.Model.Response.ReportResponse.RegionItem;
using Editor.Domain.Common;
using Pro.QH360API.Services;
using Pro.QH360API.Common;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using Pro.Common;
using Editor.Domain.EditorReport;

namespace Editor.BLL.Report
{
    /// <summary>
    /// 账户报告 列表下载
    /// </summary>
    public class BAccountReport
    {

        /// <summary>
        /// Source of the IsCancel and IsComplate flags that every method polls, of the account key,
        /// and of the ReportValue progress sink.
        /// </summary>
        private TaskCommand mComm;

        /// <summary>
        /// Points DBHelper at the report database of the account in mComm; built once in the
        /// constructor and reused by each Download run.
        /// </summary>
        private DBKey mKey;

        /// <summary>
        /// Credentials for every ReportService created here. When it is null, each download method
        /// returns at once and Download starts the run with mFailed already set.
        /// </summary>
        private APIAuthHeader mBase;

        //数据库操作类
        DBHelper mDBHelper = null;

        /// <summary>
        /// 账户下载类
        /// </summary>
        public BAccountReport(TaskCommand aComm)
        {
            mComm = aComm;

            // Looked up by the account key alone; the result may be null, and the null checks in
            // Download and in every worker depend on that.
            mBase = AuthHeaderFactory.GetAuthHeaderByID(aComm.Key.Key);

            // The report tables live in the per-account report database, so the key is the account key
            // with the report database type.
            mKey = new DBKey();
            mKey.DBType = CommEnum.EDBType.EditorReport;
            mKey.Key = aComm.Key.Key;
        }

        /// <summary>
        /// Denominator passed to ReportValue; Download resets it to 8 at the start of each run, one
        /// step per historical worker.
        /// </summary>
        private int Num;
        /// <summary>
        /// Number of finished steps; workers run on several threads, so each one increments it with
        /// Interlocked in its finally block before reporting progress.
        /// </summary>
        private int TotleCount;
        /// <summary>
        /// Set when the credentials are missing, a service call fails or a save fails; the run is then rolled back.
        /// </summary>
        private volatile bool mFailed;

        #region 下载
        /// <summary>
        /// 启动下载
        /// </summary>
        public void Download(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                // Read once so that every branch below compares against the same moment, even if
                // midnight passes while this runs.
                DateTime _TimeNow = DateTime.Now;

                // When the range does not end today, the whole range is sent as a single pair, and
                // only the historical per-day endpoints are used for it.
                if (aEnddate.Date != _TimeNow.Date)
                {                              

                    Dictionary<DateTime, DateTime> _DicDate = new Dictionary<DateTime, DateTime>();

                    _DicDate[aStartdate] = aEnddate;

                    Download(_DicDate);
                }
                //开始时间是今天，直接下载点到点实时数据
                else if (aStartdate.Date == _TimeNow.Date)
                {

                    // Start and end are both today, so the pair is (today, today), and the
                    // dictionary overload picks the real-time endpoints for it.
                    Dictionary<DateTime, DateTime> _DicDate = new Dictionary<DateTime, DateTime>();

                    _DicDate[aStartdate] = aEnddate;

                    Download(_DicDate);

                }
                else
                {
                    // The range ends today but starts earlier, so it is split: the past days go
                    // through the historical endpoints and today goes through the real-time ones.
                    Dictionary<DateTime, DateTime> _DicDate = new Dictionary<DateTime, DateTime>();

                    // For a start three days back and an end of today, this first pair covers the
                    // start up to yesterday, which is three days in all.
                    _DicDate[aStartdate] = aEnddate.AddDays(-1);

                    // The second pair is (today, today). Its key differs from the first key, so
                    // both entries survive in the dictionary.
                    _DicDate[aEnddate] = aEnddate;

                    Download(_DicDate);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends up here, including one from the dictionary overload; it is
                // only logged, and the caller gets no signal.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 启动下载
        /// </summary>
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {

            //被要求退出
            if (mComm.IsCancel || mComm.IsComplate)
            {
                // A stopped task returns before a transaction is opened, so nothing needs to be
                // released.
                return;
            }

            // An empty range also returns before the transaction; the report tables stay as they
            // are.
            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }

            // A new helper for each run. The workers and the Save methods all reach the connection
            // through this field, so it has to be set before any worker starts.
            mDBHelper = new DBHelper(mKey);

            // One transaction covers the table clear, every saved row and the log row, which lets
            // a failed or stopped run leave the earlier data in place.
            mDBHelper.BeginTransaction();

            try
            {

                //清空所有当天统计数据
                DeleteRptData();

                //设置总个数
                this.Num = 8;

                // Both counters are fields, so they are reset here; otherwise a second run on the
                // same instance would begin from the first run's values.
                this.TotleCount = 0;
                // Missing credentials make every worker return early without setting the flag, so
                // the run is marked failed here; this forces the rollback later and keeps the
                // cleared tables from being committed empty.
                this.mFailed = (mBase == null);

                //根据时间，一个时间，再下载一次。避免因为数据量太大，下载失败
                foreach (KeyValuePair<DateTime, DateTime> _DateTime in aDicDate)
                {
                    // Days are compared as short date strings against the current clock. A key of
                    // today means this pair came from the today-only or split branch of the date
                    // overload.
                    if (_DateTime.Key.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                    {
                        // Only a (today, today) pair takes the real-time path: account daily data
                        // through the normal endpoint, and keywords and regions through the Now
                        // endpoints, which take no dates.
                        if (_DateTime.Value.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                        {
                            // Parallel.Invoke returns only when all six delegates have finished,
                            // so the next pair and the commit check always come after this pair's
                            // writes.
                            Parallel.Invoke(() => this.DownloadAccountDaily_PC(_DateTime.Key, _DateTime.Value),
                                               () => this.DownloadAccountDaily_Mobile(_DateTime.Key, _DateTime.Value),
                                               () => this.DownloadKeywordNow_PC(),
                                               () => this.DownloadKeywordNow_Mobile(),
                                               () => this.DownloadRegionNow_PC(),
                                               () => this.DownloadRegionNow_Mobile());
                        }
                        else
                        {
                            // The key is today but the end is a different day, so the full
                            // historical set of eight workers runs for the pair.
                            Parallel.Invoke(() => this.DownloadAccountDaily_PC(_DateTime.Key, _DateTime.Value),
                                               () => this.DownloadAccountDaily_Mobile(_DateTime.Key, _DateTime.Value),
                                               () => this.DownloadKeyword_PC(_DateTime.Key, _DateTime.Value),                                              
                                               () => this.DownloadKeyword_Mobile(_DateTime.Key, _DateTime.Value),
                                               () => this.DownloadQueryword_PC(_DateTime.Key, _DateTime.Value),
                                               () => this.DownloadQueryword_Mobile(_DateTime.Key, _DateTime.Value),
                                               () => this.DownloadRegion_PC(_DateTime.Key, _DateTime.Value),
                                               () => this.DownloadRegion_Mobile(_DateTime.Key, _DateTime.Value)
                                               );
                        }
                    }
                    else
                    {
                        // For a past pair the eight historical workers run, two devices for each
                        // of the four reports; pairs are handled one after another and never
                        // overlap.
                        Parallel.Invoke(() => this.DownloadAccountDaily_PC(_DateTime.Key, _DateTime.Value),
                                           () => this.DownloadAccountDaily_Mobile(_DateTime.Key, _DateTime.Value),
                                           () => this.DownloadKeyword_PC(_DateTime.Key, _DateTime.Value),
                                           () => this.DownloadKeyword_Mobile(_DateTime.Key, _DateTime.Value),
                                           () => this.DownloadQueryword_PC(_DateTime.Key, _DateTime.Value),
                                           () => this.DownloadQueryword_Mobile(_DateTime.Key, _DateTime.Value),
                                           () => this.DownloadRegion_PC(_DateTime.Key, _DateTime.Value),
                                           () => this.DownloadRegion_Mobile(_DateTime.Key, _DateTime.Value)
                                           );
                    }
                    
                }

                // Marks today's date as downloaded; it uses the run's connection and is written
                // before the commit check.
                MLogRpt _LogRpt = new MLogRpt();
                _LogRpt.ReportDate = DateTime.Now.Date;
                // Status 1 is written for every run that gets this far, whatever mFailed holds at
                // that point.
                _LogRpt.Status = 1;
                // Replace is given a one-item list, so a second run on the same day writes the
                // same report date again instead of adding a second entry.
                BLogRpt.Replace(this.mDBHelper.Conn, new List<MLogRpt>() { _LogRpt });

                // This check comes after all workers have finished. A cancel or a failed worker can
                // leave cleared or partial tables, so they are discarded instead of committed.
                if (mComm.IsCancel || mComm.IsComplate || mFailed)
                {
                    // 回滚事务
                    this.mDBHelper.Rollback();
                    // The return still runs the finally block, so the writer is released after a
                    // rollback too.
                    return;
                }

                // 提交事务
                this.mDBHelper.Commit();
            }
            catch (Exception ex)
            {
                // 回滚事务
                this.mDBHelper.Rollback();

                // Exceptions from DeleteRptData do not come here, since it catches its own; this
                // handler sees failures from Parallel.Invoke, from the log write or from Commit.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Runs on every path after BeginTransaction: commit, rollback with return, and an
                // exception.
                mDBHelper.ReleaseWriter();
            }

        }

        /// <summary>
        /// Whether a service call succeeded; a failed call marks the run failed.
        /// </summary>
        private bool Succeeded(APIResult aResult)
        {
            // The flag is only ever set, never cleared, so one failed call on any thread keeps the
            // whole run from being committed.
            if (aResult.Status != QHResultCode.Success)
            {
                mFailed = true;
            }
            // Callers put this call first in a && chain, so the status is recorded even when the
            // other checks on the response would fail.
            return aResult.Status == QHResultCode.Success;
        }

        /// <summary>
        /// 清空所有当天统计数据
        /// </summary>
        private void DeleteRptData()
        {
            // Clears the account, keyword, search-term and region tables inside the open
            // transaction; a later rollback brings the old rows back.
            try
            {
                //清空表
                DbCommand cmd = DalFactory.EditorReport.AccountDailyRpt.GetDeleteCommand(this.mDBHelper.Conn, null);
                // Each delete runs in turn on the transaction connection, before any worker
                // starts, so no new row can be removed by it.
                DalFactory.EditorReport.AccountDailyRpt.ExecuteNonQuery(cmd);

                // The command variable is reused; each GetDeleteCommand call gives a fresh command
                // for the next table.
                cmd = DalFactory.EditorReport.KeywordRpt.GetDeleteCommand(this.mDBHelper.Conn, null);
                DalFactory.EditorReport.KeywordRpt.ExecuteNonQuery(cmd);

                cmd = DalFactory.EditorReport.QuerywordRpt.GetDeleteCommand(this.mDBHelper.Conn, null);
                DalFactory.EditorReport.QuerywordRpt.ExecuteNonQuery(cmd);

                cmd = DalFactory.EditorReport.RegionRpt.GetDeleteCommand(this.mDBHelper.Conn, null);
                DalFactory.EditorReport.RegionRpt.ExecuteNonQuery(cmd);

            }
            catch (Exception ex)
            {
                // A failed delete is logged but does not set mFailed, so the download goes on and
                // the new rows are written beside whatever was left.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #region 账户报告

        /// <summary>
        /// 拉取PC账户日数据
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束日期</param>
        public void DownloadAccountDaily_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                // Returning here still runs the finally block, so a missing credential still
                // counts one step toward Num.
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    // A task stopped before the call makes no request, but the step is still
                    // counted in the finally block.
                    return;
                }

                // Each worker makes its own service object, so the parallel workers share no
                // service state.
                ReportService _Service = new ReportService(mBase);
                AccountDailyType _Type = new AccountDailyType();
                // Both dates are formatted with StringDefine.DateConvertFormat, and the time of
                // day is left to that format.
                _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                // The device is sent as the enum name, and the rows saved from the reply are
                // tagged with the matching EDeviceType.
                _Type.type = ReportDeviceType.PC.ToString();

                AccountDailyTypeResponse _Response;
                // Saving happens only on a success status with a non-empty list. Any failure
                // status marks the run failed, without logging.
                if (Succeeded(_Service.accountDaily(_Type, out _Response)) && _Response != null && _Response.dailyList != null && _Response.dailyList.Count > 0)
                {
                    //保存到数据库
                    SaveAccountDaily(EDeviceType.PC, _Response.dailyList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                // Reports finished steps out of Num. In a historical pair, each of the eight
                // workers adds at least one step.
                mComm.ReportValue(TotleCount, Num, null);
            }
        }

        /// <summary>
        /// 拉取mobile账户日数据
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束日期</param>
        public void DownloadAccountDaily_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                ReportService _Service = new ReportService(mBase);
                AccountDailyType _Type = new AccountDailyType();
                _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                // The only difference from the PC version is the device type, which is sent here
                // and passed on to SaveAccountDaily.
                _Type.type = ReportDeviceType.Mobile.ToString();

                AccountDailyTypeResponse _Response;
                // Same gate as the PC version: a failure status sets mFailed, and an empty or
                // missing list saves nothing and does not count as a failure.
                if (Succeeded(_Service.accountDaily(_Type, out _Response)) && _Response != null && _Response.dailyList != null && _Response.dailyList.Count > 0)
                {
                    //保存到数据库
                    SaveAccountDaily(EDeviceType.Mobile, _Response.dailyList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                mComm.ReportValue(TotleCount, Num, null);
            }
        }

        /// <summary>
        /// 保存账户数据
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aList"></param>
        private void SaveAccountDaily(EDeviceType aType, List<AccountDailyItem> aList)
        {
            // Runs on a worker thread and writes through the shared connection inside the open
            // transaction, holding the connection's lock so parallel saves take turns.
            lock (this.mDBHelper.Conn)
            try
            {

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    // Returning from inside the try also leaves the lock, so a stopped task frees
                    // the connection for the other workers.
                    return;
                }

                // One replace command serves the whole list; each row only sets new parameters on
                // it before it runs.
                System.Data.Common.DbCommand cmd = DalFactory.EditorReport.AccountDailyRpt.GetReplaceCommand(this.mDBHelper.Conn);
                foreach (AccountDailyItem _Item in aList)
                {

                    //被要求退出
                    if (mComm.IsCancel || mComm.IsComplate)
                    {
                        // Cancellation is checked again for each row, so a long list stops
                        // partway, and the rollback in Download then drops the partial rows.
                        return;
                    }

                    // A null model means the conversion threw and was logged; that row is skipped
                    // and the rest of the list is still saved.
                    MAccountDailyRpt _Daily = ToModel(aType, _Item);
                    if (_Daily != null)
                    {
                        // The replace command writes each row as it comes, and a repeat of an
                        // earlier key overwrites that row instead of failing.
                        DalFactory.EditorReport.AccountDailyRpt.SetParameter(cmd, _Daily);
                        DalFactory.EditorReport.AccountDailyRpt.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed write sets the flag, so Download rolls back the whole run instead of
                // committing some of the rows.
                mFailed = true;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aItem"></param>
        /// <returns></returns>
        private MAccountDailyRpt ToModel(EDeviceType aType,AccountDailyItem aItem)
        {
            try
            {
                MAccountDailyRpt _Model = new MAccountDailyRpt();

                _Model.Click = aItem.clicks;
                _Model.Cost = aItem.totalCost;
                // Cost per click is set to 0 when either factor is zero, which avoids dividing by
                // zero clicks; for example, a cost of 30 over 10 clicks gives 3.
                if (aItem.clicks == 0 || aItem.totalCost == 0)
                {
                    _Model.Cpc = 0;
                }
                else
                {
                    _Model.Cpc = aItem.totalCost / aItem.clicks;
                }
                // Click-through rate is the share of views that led to a click, and it is 0 when
                // there are no clicks or no views.
                if (aItem.clicks == 0 || aItem.views == 0)
                {
                    _Model.Ctr = 0;
                }
                else
                {
                    // The cast makes the division fractional, so 5 clicks over 200 views gives
                    // 0.025 instead of 0.
                    _Model.Ctr = (double)aItem.clicks / aItem.views;
                }
                _Model.DeviceType = aType;
                _Model.Impression = aItem.views;
                // The stamp is taken when the row is converted, which can differ from row to row
                // within a single run.
                _Model.LastUpdateTime = DateTime.Now;
                // The date comes from the service item, so one ranged reply can fill many report
                // dates.
                _Model.ReportDate = aItem.date;

                return _Model;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Returning null makes the Save loop skip the row; the run is not marked failed
                // for it.
                return null;
            }
        }

        #endregion

        #region 关键词报告

        /// <summary>
        /// 拉取PC关键词日数据
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束日期</param>
        public void DownloadKeyword_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                ReportService _Service = new ReportService(mBase);
                KeywordCountType _Type = new KeywordCountType();
                _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                _Type.type = ReportDeviceType.PC.ToString();
                // Every keyword request here asks for data at account level.
                _Type.level = ReportLevel.account.ToString();

                ReportCountType _Response;
                // The count decides the path: under 10000 rows, DownloadKeyword_Pages fetches the
                // whole range page by page in parallel; at 10000 or more, DownloadKeyword_One
                // walks the range one day at a time. Each helper sends its own count request
                // again.
                if (Succeeded(_Service.keywordCount(_Type, out _Response)) && _Response.totalPage > 0)
                {
                    //判断是一次获取还是分批获取
                    if (_Response.totalNumber < 10000)
                    {
                        //一次拉取

                        DownloadKeyword_Pages(aStartDate, aEndDate, EDeviceType.PC);


                    }
                    else
                    {
                        //分批拉取
                        DownloadKeyword_One(aStartDate, aEndDate, EDeviceType.PC);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                // Counted whether or not a helper ran, so a range with no pages still moves
                // progress forward.
                mComm.ReportValue(TotleCount, Num, null);
            }

        }


        /// <summary>
        /// 拉取mobile关键词日数据
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束日期</param>
        public void DownloadKeyword_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                ReportService _Service = new ReportService(mBase);
                KeywordCountType _Type = new KeywordCountType();
                _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                _Type.type = ReportDeviceType.Mobile.ToString();
                _Type.level = ReportLevel.account.ToString();

                ReportCountType _Response;
                // Same routing as the PC version, with the mobile device type passed on to the
                // helpers and to the saved rows.
                if (Succeeded(_Service.keywordCount(_Type, out _Response)) && _Response.totalPage > 0)
                {
                    //判断是一次获取还是分批获取
                    if (_Response.totalNumber < 10000)
                    {
                        //一次拉取

                        DownloadKeyword_Pages(aStartDate, aEndDate, EDeviceType.Mobile);
                    }
                    else
                    {
                        //分批拉取
                        DownloadKeyword_One(aStartDate, aEndDate, EDeviceType.Mobile);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                mComm.ReportValue(TotleCount, Num, null);
            }

        }

        /// <summary>
        /// 拉取实时关键词数据 PC
        /// </summary>
        public void DownloadKeywordNow_PC()
        {
            try
            {

                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                // The real-time count request has no dates, so it reports on the current moment;
                // this worker runs only for a (today, today) pair.
                KeywordNowCountType _Count = new KeywordNowCountType();
                _Count.type = ReportDeviceType.PC.ToString();
                _Count.level = ReportLevel.account.ToString();
                ReportService _ReportService = new ReportService(mBase);
                ReportCountType _response;
                // Pages are only fetched after a successful count with at least one page; a failed
                // count sets mFailed and fetches nothing.
                if (Succeeded(_ReportService.keywordNowCount(_Count, out _response)) && _response.totalPage > 0)
                {

                    //分批拉取
                    List<int> _listPages = new List<int>();
                    // Pages are numbered from 1 to totalPage, so a total of 3 gives the list 1, 2,
                    // 3 for the parallel loop.
                    for (int _page = 1; _page <= _response.totalPage; _page++)
                    {
                        _listPages.Add(_page);
                    }
                    // All page tasks share the one service object created above, and their saves
                    // queue up on the connection lock in SaveKeyword.
                    System.Threading.Tasks.Parallel.ForEach(_listPages, (_page) =>
                    {
                        try
                        {
                            KeywordNowType _Type = new KeywordNowType();
                            _Type.type = ReportDeviceType.PC.ToString();
                            _Type.level = ReportLevel.account.ToString();
                            // Each page request differs only by this page number; the device and
                            // level are the same on every request.
                            _Type.page = _page;

                            KeywordTypeResponse _KeywordResponse;
                            if (Succeeded(_ReportService.keywordNow(_Type, out _KeywordResponse)) && _KeywordResponse != null && _KeywordResponse.keywordList != null && _KeywordResponse.keywordList.Count > 0)
                            {
                                //保存到数据库
                                SaveKeyword(EDeviceType.PC, _KeywordResponse.keywordList);
                            }
                        }
                        catch (Exception ex)
                        {

                            // A failure on one page is logged and the other pages go on; only a
                            // non-success status or a failed save sets mFailed.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // This catch covers the count call and any exception that escapes
                // Parallel.ForEach; it logs without setting mFailed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("拉取实时关键词数据 PC出现异常：", ex);
            }

        }

        /// <summary>
        /// 拉取实时关键词数据Mobile
        /// </summary>
        public void DownloadKeywordNow_Mobile()
        {
            try
            {

                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                KeywordNowCountType _Count = new KeywordNowCountType();
                _Count.type = ReportDeviceType.Mobile.ToString();
                _Count.level = ReportLevel.account.ToString();
                ReportService _ReportService = new ReportService(mBase);
                ReportCountType _response;
                // The mobile count; as with PC, no dates are sent and only a successful count with
                // pages goes on to fetch.
                if (Succeeded(_ReportService.keywordNowCount(_Count, out _response)) && _response.totalPage > 0)
                {

                    //分批拉取
                    List<int> _listPages = new List<int>();
                    for (int _page = 1; _page <= _response.totalPage; _page++)
                    {
                        _listPages.Add(_page);
                    }
                    // Page tasks run at once and share one service object; SaveKeyword tags their
                    // rows as mobile.
                    System.Threading.Tasks.Parallel.ForEach(_listPages, (_page) =>
                    {
                        try
                        {
                            KeywordNowType _Type = new KeywordNowType();
                            _Type.type = ReportDeviceType.Mobile.ToString();
                            _Type.level = ReportLevel.account.ToString();
                            _Type.page = _page;

                            KeywordTypeResponse _KeywordResponse;
                            if (Succeeded(_ReportService.keywordNow(_Type, out _KeywordResponse)) && _KeywordResponse != null && _KeywordResponse.keywordList != null && _KeywordResponse.keywordList.Count > 0)
                            {
                                //保存到数据库
                                SaveKeyword(EDeviceType.Mobile, _KeywordResponse.keywordList);
                            }
                        }
                        catch (Exception ex)
                        {

                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Logs only, so an error here does not stop the commit.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("拉取实时关键词数据 PC出现异常：", ex);
            }

        }

        /// <summary>
        /// 一次拉取
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        private void DownloadKeyword_Pages(DateTime aStartDate, DateTime aEndDate, EDeviceType aDeviceType)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                // Maps the stored device enum to the service enum. PC is the starting value, so a
                // device other than PC or Mobile is requested as PC.
                Pro.QH360API.Common.ReportDeviceType _ReportDeviceType = ReportDeviceType.PC;
                switch (aDeviceType)
                {
                    case EDeviceType.PC:
                        _ReportDeviceType = ReportDeviceType.PC;
                        break;
                    case EDeviceType.Mobile:
                        _ReportDeviceType = ReportDeviceType.Mobile;
                        break;
                }

                ReportService _Service = new ReportService(mBase);
                KeywordCountType _Count = new KeywordCountType();
                _Count.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Count.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                _Count.type = _ReportDeviceType.ToString();
                _Count.level = ReportLevel.account.ToString();

                ReportCountType _response;
                // The count is requested again here because the caller passes only the dates and
                // the device on, not its count reply.
                if (Succeeded(_Service.keywordCount(_Count, out _response)) && _response.totalPage > 0)
                {
                    //分批拉取
                    List<int> _listPages = new List<int>();
                    for (int _page = 1; _page <= _response.totalPage; _page++)
                    {
                        _listPages.Add(_page);
                    }
                    // Every page covers the full date range, and the rows take their dates from
                    // the items, so one page can hold rows for several days.
                    System.Threading.Tasks.Parallel.ForEach(_listPages, (_page) =>
                    {
                        try
                        {
                            KeywordType _Type = new KeywordType();
                            _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                            _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                            _Type.type = _ReportDeviceType.ToString();
                            _Type.level = ReportLevel.account.ToString();
                            // The page number is the only request field that changes between
                            // tasks.
                            _Type.page = _page;

                            KeywordTypeResponse _KeywordResponse;
                            if (Succeeded(_Service.keyword(_Type, out _KeywordResponse)) && _KeywordResponse != null && _KeywordResponse.keywordList != null && _KeywordResponse.keywordList.Count > 0)
                            {
                                //保存到数据库
                                SaveKeyword(aDeviceType, _KeywordResponse.keywordList);
                            }
                        }
                        catch (Exception ex)
                        {

                            // A page that throws is logged and skipped, while pages that already
                            // finished keep their saved rows.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                // This helper also counts a step when it ends, in addition to the step counted by
                // the public worker that called it.
                mComm.ReportValue(TotleCount, Num, null);
            }
        }

        /// <summary>
        /// 分批拉取
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        private void DownloadKeyword_One(DateTime aStartDate, DateTime aEndDate, EDeviceType aDeviceType)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                Pro.QH360API.Common.ReportDeviceType _ReportDeviceType = ReportDeviceType.PC;
                switch (aDeviceType)
                {
                    case EDeviceType.PC:
                        _ReportDeviceType = ReportDeviceType.PC;
                        break;
                    case EDeviceType.Mobile:
                        _ReportDeviceType = ReportDeviceType.Mobile;
                        break;
                }

                List<DateTime> _ListResult = new List<DateTime>();
                // Builds the list of calendar days, both ends included; a start three days back
                // and an end of today gives four days.
                for (DateTime _Date = aStartDate.Date; _Date <= aEndDate.Date; _Date = _Date.AddDays(1))
                {
                    _ListResult.Add(_Date.Date);
                }

                // Days are processed one after another, as are the pages of each day, so only one
                // request from this worker is in flight at a time.
                foreach (var _Date in _ListResult)
                {
                    KeywordCountType _Count = new KeywordCountType();
                    _Count.startDate = _Date.ToString(StringDefine.DateConvertFormat);
                    _Count.endDate = _Date.ToString(StringDefine.DateConvertFormat);
                    _Count.type = _ReportDeviceType.ToString();
                    _Count.level = ReportLevel.account.ToString();

                    ReportService _Service = new ReportService(mBase);
                    ReportCountType _response;
                    // Each day gets its own count request, so a day with no data is skipped
                    // without any page calls.
                    if (Succeeded(_Service.keywordCount(_Count, out _response)) && _response.totalPage > 0)
                    {
                        for (int _page = 1; _page <= _response.totalPage; _page++)
                        {
                            try
                            {
                                KeywordType _Type = new KeywordType();
                                _Type.startDate = _Date.ToString(StringDefine.DateConvertFormat);
                                // Start and end are the same day, which keeps each request small
                                // enough for the rows of that single day.
                                _Type.endDate = _Date.ToString(StringDefine.DateConvertFormat);
                                _Type.type = _ReportDeviceType.ToString();
                                _Type.level = ReportLevel.account.ToString();
                                _Type.page = _page;

                                KeywordTypeResponse _KeywordResponse;
                                if (Succeeded(_Service.keyword(_Type, out _KeywordResponse)) && _KeywordResponse != null && _KeywordResponse.keywordList != null && _KeywordResponse.keywordList.Count > 0)
                                {
                                    //保存到数据库
                                    SaveKeyword(aDeviceType, _KeywordResponse.keywordList);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed page is logged, and the loop moves on to the next page
                                // of the same day.
                                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                mComm.ReportValue(TotleCount, Num, null);
            }
        }

        /// <summary>
        /// 保存关键词数据
        /// </summary>
        /// <param name="aListKeyword"></param>
        private void SaveKeyword(EDeviceType aDeviceType, List<KeywordItem> aListKeyword)
        {
            // This can be called at the same time from several page tasks; each call makes its own
            // command on the shared connection and holds its lock.
            lock (this.mDBHelper.Conn)
            try
            {

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                // One command for each call; parallel callers wait on the lock, so two commands
                // never run at once on this connection.
                System.Data.Common.DbCommand cmd = DalFactory.EditorReport.KeywordRpt.GetReplaceCommand(this.mDBHelper.Conn);
                foreach (KeywordItem _Item in aListKeyword)
                {

                    //被要求退出
                    if (mComm.IsCancel || mComm.IsComplate)
                    {
                        return;
                    }

                    // Conversion can query the group table for each row, and this all happens
                    // while the connection lock is held.
                    MKeywordRpt _Model = ToModel(aDeviceType, _Item);
                    if (_Model != null)
                    {
                        DalFactory.EditorReport.KeywordRpt.SetParameter(cmd, _Model);
                        DalFactory.EditorReport.KeywordRpt.ExecuteNonQuery(cmd);
                    }
                }

            }
            catch (Exception ex)
            {
                // A failed write stops this list and marks the run failed; rows already written
                // are left to the rollback in Download.
                mFailed = true;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aItem"></param>
        /// <returns></returns>
        private MKeywordRpt ToModel(EDeviceType aType, KeywordItem aItem)
        {
            try
            {
                MKeywordRpt _Model = new MKeywordRpt();
                // Positions are stored as whole numbers through MyConvert.ToInt, and the mobile
                // position further down is converted the same way.
                _Model.AvgPosition = MyConvert.ToInt(aItem.avgPosition);
                _Model.Click = aItem.clicks;
                _Model.Cost = aItem.totalCost;
                if (aItem.clicks == 0 || aItem.totalCost == 0)
                {
                    _Model.Cpc = 0;
                }
                else
                {
                    _Model.Cpc = aItem.totalCost / aItem.clicks;
                }
                if (aItem.clicks == 0 || aItem.views == 0)
                {
                    _Model.Ctr = 0;
                }
                else
                {
                    _Model.Ctr = (double)aItem.clicks / aItem.views;
                }
                _Model.DeviceType = aType;
                // The keyword ID from the service becomes the row ID, so on replace a repeat of
                // that keyword overwrites the earlier row.
                _Model.ID = aItem.keywordId;
                _Model.Impression = aItem.views;
                _Model.Word = aItem.keyword;
                _Model.LastUpdateTime = DateTime.Now;
                _Model.MobileAvgPosition = MyConvert.ToInt(aItem.mavgPosition);
                _Model.PlanID = aItem.campaignId;
                _Model.GroupID = aItem.groupId;
                _Model.GroupName = aItem.groupName;
                _Model.PlanName = aItem.campaignName;

                //报告里面没有计划名称和推广组名称
                if (string.IsNullOrEmpty(_Model.PlanName) || string.IsNullOrEmpty(_Model.GroupName))
                {
                    // When either name is missing, both names are looked up by the account key
                    // (read as a long) and the group ID, and the lookup replaces both, not just
                    // the empty one.
                    CommonGroupModel commonModel = BGroup.GetModelByID(MyConvert.ToLong(mComm.Key.Key), _Model.GroupID);
                    if (commonModel != null)
                    {
                        _Model.GroupName = commonModel.GroupName;
                        _Model.PlanName = commonModel.PlanName;
                    }
                    else
                    {
                        // When no group is found, both names are stored as empty strings, so the
                        // row never holds a null name.
                        _Model.GroupName = string.Empty;
                        _Model.PlanName = string.Empty;
                    }
                }

                // The date comes from the item, so in a ranged request each row keeps its own day.
                _Model.ReportDate = aItem.date;

                return _Model;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // A null return makes SaveKeyword skip this keyword while the rest of the page is
                // still saved.
                return null;
            }
        }

        #endregion


        #region 搜索词报告

        /// <summary>
        /// 拉取PC搜索词日数据
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束日期</param>
        public void DownloadQueryword_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                ReportService _Service = new ReportService(mBase);
                // The search-term count sets no level field, unlike the keyword and region
                // requests.
                QuerywordCountType _Type = new QuerywordCountType();
                _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                _Type.type = ReportDeviceType.PC.ToString();

                ReportCountType _Response;
                // Uses the same 10000-row split as keywords: a smaller total fetches the whole
                // range in parallel pages, a larger one goes day by day.
                if (Succeeded(_Service.querywordCount(_Type, out _Response)) && _Response.totalPage > 0)
                {
                    //判断是一次获取还是分批获取
                    if (_Response.totalNumber < 10000)
                    {
                        //一次拉取
                        DownloadQueryword_Pages(aStartDate, aEndDate, EDeviceType.PC);
                    }
                    else
                    {
                        //分批拉取
                        DownloadQueryword_One(aStartDate, aEndDate, EDeviceType.PC);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                // One step per device is counted whatever path was taken, even when the range held
                // no pages.
                mComm.ReportValue(TotleCount, Num, null);
            }
        }


        /// <summary>
        /// 拉取Mobile搜索词日数据
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束日期</param>
        public void DownloadQueryword_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                ReportService _Service = new ReportService(mBase);
                QuerywordCountType _Type = new QuerywordCountType();
                _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                _Type.type = ReportDeviceType.Mobile.ToString();

                ReportCountType _Response;
                if (Succeeded(_Service.querywordCount(_Type, out _Response)) && _Response.totalPage > 0)
                {
                    //判断是一次获取还是分批获取
                    if (_Response.totalNumber < 10000)
                    {
                        //一次拉取
                        DownloadQueryword_Pages(aStartDate, aEndDate, EDeviceType.Mobile);
                    }
                    else
                    {
                        //分批拉取
                        DownloadQueryword_One(aStartDate, aEndDate, EDeviceType.Mobile);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                mComm.ReportValue(TotleCount, Num, null);
            }
        }


        /// <summary>
        /// 分批拉取
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        private void DownloadQueryword_Pages(DateTime aStartDate, DateTime aEndDate, EDeviceType aDeviceType)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                Pro.QH360API.Common.ReportDeviceType _ReportDeviceType = ReportDeviceType.PC;
                switch (aDeviceType)
                {
                    case EDeviceType.PC:
                        _ReportDeviceType = ReportDeviceType.PC;
                        break;
                    case EDeviceType.Mobile:
                        _ReportDeviceType = ReportDeviceType.Mobile;
                        break;
                }

                ReportService _Service = new ReportService(mBase);
                QuerywordCountType _Count = new QuerywordCountType();
                _Count.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Count.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                _Count.type = _ReportDeviceType.ToString();


                ReportCountType _response;
                // Recounts over the whole range; a failure status sets mFailed, and zero pages
                // saves nothing.
                if (Succeeded(_Service.querywordCount(_Count, out _response)) && _response.totalPage > 0)
                {

                    //分批拉取
                    List<int> _listPages = new List<int>();
                    for (int _page = 1; _page <= _response.totalPage; _page++)
                    {
                        _listPages.Add(_page);
                    }
                    // Pages run in parallel, and their saves take turns on the connection lock in
                    // SaveQueryword.
                    System.Threading.Tasks.Parallel.ForEach(_listPages, (_page) =>
                    {
                        try
                        {
                            QuerywordType _Type = new QuerywordType();
                            _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                            _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                            _Type.type = _ReportDeviceType.ToString();
                            _Type.page = _page;

                            QuerywordTypeResponse _QuerywordResponse;
                            // Search-term items carry no date, so this path stamps every row of
                            // the range with aEndDate; a three-day range stores all of its rows
                            // under the last day.
                            if (Succeeded(_Service.queryword(_Type, out _QuerywordResponse)) && _QuerywordResponse != null && _QuerywordResponse.querywordList != null && _QuerywordResponse.querywordList.Count > 0)
                            {
                                //保存到数据库
                                SaveQueryword(aDeviceType, aEndDate, _QuerywordResponse.querywordList);
                            }
                        }
                        catch (Exception ex)
                        {

                            // Errors from one page are logged and do not stop the others.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                // This helper counts its own step, apart from the one counted by its caller.
                mComm.ReportValue(TotleCount, Num, null);
            }
        }

        /// <summary>
        /// 一次拉取
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        private void DownloadQueryword_One(DateTime aStartDate, DateTime aEndDate, EDeviceType aDeviceType, bool isParallel)
        {
            // Same steps as the three-argument overload, except that it covers the whole range at
            // once and isParallel picks a parallel or a sequential page loop.
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                Pro.QH360API.Common.ReportDeviceType _ReportDeviceType = ReportDeviceType.PC;
                switch (aDeviceType)
                {
                    case EDeviceType.PC:
                        _ReportDeviceType = ReportDeviceType.PC;
                        break;
                    case EDeviceType.Mobile:
                        _ReportDeviceType = ReportDeviceType.Mobile;
                        break;
                }

                QuerywordCountType _Count = new QuerywordCountType();
                _Count.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Count.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                _Count.type = _ReportDeviceType.ToString();

                ReportService _Service = new ReportService(mBase);
                ReportCountType _response;
                // One count covers the whole range, and the choice below only changes how its
                // pages are fetched.
                if (Succeeded(_Service.querywordCount(_Count, out _response)) && _response.totalPage > 0)
                {
                    // True sends the pages through Parallel.ForEach on the shared service object;
                    // false fetches them one at a time on this thread.
                    if (isParallel)
                    {
                        //分批拉取
                        List<int> _listPages = new List<int>();
                        for (int _page = 1; _page <= _response.totalPage; _page++)
                        {
                            _listPages.Add(_page);
                        }
                        System.Threading.Tasks.Parallel.ForEach(_listPages, (_page) =>
                        {
                            try
                            {
                                QuerywordType _Type = new QuerywordType();
                                _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                                _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                                _Type.type = _ReportDeviceType.ToString();
                                _Type.page = _page;

                                QuerywordTypeResponse _QuerywordResponse;
                                // Both branches date every row with aEndDate, the same as the
                                // parallel helper does.
                                if (Succeeded(_Service.queryword(_Type, out _QuerywordResponse)) && _QuerywordResponse != null && _QuerywordResponse.querywordList != null && _QuerywordResponse.querywordList.Count > 0)
                                {
                                    //保存到数据库
                                    SaveQueryword(aDeviceType, aEndDate, _QuerywordResponse.querywordList);
                                }
                            }
                            catch (Exception ex)
                            {
                                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            }
                        });

                    }
                    else
                    {
                        //分批拉取
                        for (int _page = 1; _page <= _response.totalPage; _page++)
                        {
                            // In the sequential branch, a failing page is logged and the loop
                            // continues with the next page number.
                            try
                            {
                                QuerywordType _Type = new QuerywordType();
                                _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                                _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                                _Type.type = _ReportDeviceType.ToString();
                                _Type.page = _page;

                                QuerywordTypeResponse _QuerywordResponse;
                                if (Succeeded(_Service.queryword(_Type, out _QuerywordResponse)) && _QuerywordResponse != null && _QuerywordResponse.querywordList != null && _QuerywordResponse.querywordList.Count > 0)
                                {
                                    //保存到数据库
                                    SaveQueryword(aDeviceType, aEndDate, _QuerywordResponse.querywordList);
                                }
                            }
                            catch (Exception ex)
                            {

                                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                // Counts one step when it ends, like the other helpers.
                mComm.ReportValue(TotleCount, Num, null);
            }
        }

        /// <summary>
        /// 保存搜索词数据
        /// </summary>
        /// <param name="aListKeyword"></param>
        private void SaveQueryword(EDeviceType aDeviceType, DateTime aEndDate, List<QuerywordItem> aListQueryword)
        {
            // May be called on several threads at once (they take turns on the connection); the
            // report date is given by the caller because the items carry none.
            lock (this.mDBHelper.Conn)
            try
            {

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                // The command is built after the lock is taken, so commands from concurrent
                // callers are never mixed on this connection.
                System.Data.Common.DbCommand cmd = DalFactory.EditorReport.QuerywordRpt.GetReplaceCommand(this.mDBHelper.Conn);
                foreach (QuerywordItem _Item in aListQueryword)
                {

                    //被要求退出
                    if (mComm.IsCancel || mComm.IsComplate)
                    {
                        // Checked for each row, so a stop request cuts a long page short; the
                        // rollback then removes its partial rows.
                        return;
                    }

                    // The date is the one the caller chose, either the range end or the single day
                    // in the day-by-day path.
                    MQuerywordRpt _Model = ToModel(aDeviceType, _Item, aEndDate);
                    if (_Model != null)
                    {
                        DalFactory.EditorReport.QuerywordRpt.SetParameter(cmd, _Model);
                        DalFactory.EditorReport.QuerywordRpt.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                // A write error marks the run failed, and the whole transaction is discarded at
                // the end.
                mFailed = true;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aItem"></param>
        /// <returns></returns>
        private MQuerywordRpt ToModel(EDeviceType aType, QuerywordItem aItem, DateTime aDate)
        {
            try
            {
                MQuerywordRpt _Model = new MQuerywordRpt();
                _Model.Click = aItem.clicks;
                _Model.Cost = aItem.totalCost;
                if (aItem.clicks == 0 || aItem.totalCost == 0)
                {
                    _Model.Cpc = 0;
                }
                else
                {
                    _Model.Cpc = aItem.totalCost / aItem.clicks;
                }
                if (aItem.clicks == 0 || aItem.views == 0)
                {
                    _Model.Ctr = 0;
                }
                else
                {
                    _Model.Ctr = (double)aItem.clicks / aItem.views;
                }
                // The service returns the trigger type as text; GetTriggerType maps it to
                // ETriggerType, falling back to Other.
                _Model.TriggerType = GetTriggerType(aItem.triggerType);
                _Model.DeviceType = aType;
                _Model.GroupID = aItem.groupId;
                _Model.GroupName = aItem.groupName;
                // Creative fields from the service are stored in the Idea columns.
                _Model.IdeaID = aItem.creativeId;
                _Model.IdeaTitle = aItem.creativeName;
                _Model.Impression = aItem.views;
                _Model.Keyword = aItem.keyword;
                _Model.Queryword = aItem.queryword;
                _Model.LastUpdateTime = DateTime.Now;
                _Model.PlanID = aItem.campaignId;
                _Model.PlanName = aItem.campaignName;
                // The time part is dropped, so every row fetched for the same day gets the same
                // report date.
                _Model.ReportDate = aDate.Date;
                return _Model;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // A null result skips this search term in SaveQueryword and does not mark the run
                // failed.
                return null;
            }
        }

        /// <summary>
        /// 逐日拉取搜索词数据
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        /// <param name="aDeviceType"></param>
        private void DownloadQueryword_One(DateTime aStartDate, DateTime aEndDate, EDeviceType aDeviceType)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                Pro.QH360API.Common.ReportDeviceType _ReportDeviceType = ReportDeviceType.PC;
                switch (aDeviceType)
                {
                    case EDeviceType.PC:
                        _ReportDeviceType = ReportDeviceType.PC;
                        break;
                    case EDeviceType.Mobile:
                        _ReportDeviceType = ReportDeviceType.Mobile;
                        break;
                }

                List<DateTime> _ListResult = new List<DateTime>();
                // Both ends are included; a single-day range gives a list with one day.
                for (DateTime _Date = aStartDate.Date; _Date <= aEndDate.Date; _Date = _Date.AddDays(1))
                {
                    _ListResult.Add(_Date.Date);
                }

                foreach (var _Date in _ListResult)
                {
                    QuerywordCountType _Count = new QuerywordCountType();
                    _Count.startDate = _Date.ToString(StringDefine.DateConvertFormat);
                    _Count.endDate = _Date.ToString(StringDefine.DateConvertFormat);
                    _Count.type = _ReportDeviceType.ToString();

                    ReportService _Service = new ReportService(mBase);
                    ReportCountType _response;
                    // The count for each day is requested on its own; one failed day sets mFailed,
                    // and the loop goes on to the next day.
                    if (Succeeded(_Service.querywordCount(_Count, out _response)) && _response.totalPage > 0)
                    {
                        for (int _page = 1; _page <= _response.totalPage; _page++)
                        {
                            try
                            {
                                QuerywordType _Type = new QuerywordType();
                                _Type.startDate = _Date.ToString(StringDefine.DateConvertFormat);
                                _Type.endDate = _Date.ToString(StringDefine.DateConvertFormat);
                                _Type.type = _ReportDeviceType.ToString();
                                _Type.page = _page;

                                QuerywordTypeResponse _QuerywordResponse;
                                // Here the current day is passed as the report date, so each row
                                // gets the day it was fetched for and not the range end.
                                if (Succeeded(_Service.queryword(_Type, out _QuerywordResponse)) && _QuerywordResponse != null && _QuerywordResponse.querywordList != null && _QuerywordResponse.querywordList.Count > 0)
                                {
                                    //保存到数据库
                                    SaveQueryword(aDeviceType, _Date, _QuerywordResponse.querywordList);
                                }
                            }
                            catch (Exception ex)
                            {

                                // A page error is logged, and the loop continues with the next
                                // page of the same day.
                                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                // Counts this helper's own step, as the other helpers do.
                mComm.ReportValue(TotleCount, Num, null);
            }
        }

        #endregion


        #region 地域报告

        /// <summary>
        /// 拉取PC地域日数据
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束日期</param>
        public void DownloadRegion_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(mBase);

                RegionCountType _Count = new RegionCountType();
                _Count.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Count.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                _Count.type = ReportDeviceType.PC.ToString();
                _Count.level = ReportLevel.account.ToString();
                ReportCountType _response;
                // Regions are never split by day; every range is fetched as parallel pages,
                // whatever its size.
                if (Succeeded(_ReportService.regionCount(_Count, out _response)) && _response.totalPage > 0)
                {
                    //分批拉取
                    List<int> _listPages = new List<int>();
                    for (int _page = 1; _page <= _response.totalPage; _page++)
                    {
                        _listPages.Add(_page);
                    }
                    // Page tasks share _ReportService, and their saves take turns on the
                    // connection lock in SaveRegion.
                    System.Threading.Tasks.Parallel.ForEach(_listPages, (_page) =>
                    {
                        try
                        {
                            RegionType _Type = new RegionType();
                            _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                            _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                            _Type.type = ReportDeviceType.PC.ToString();
                            _Type.level = ReportLevel.account.ToString();
                            _Type.page = _page;

                            RegionTypeResponse _RegionResponse;
                            // A failed page status sets mFailed; an empty page saves nothing and
                            // is not counted as a failure.
                            if (Succeeded(_ReportService.region(_Type, out _RegionResponse)) && _RegionResponse != null && _RegionResponse.regionList != null && _RegionResponse.regionList.Count > 0)
                            {
                                //保存到数据库
                                SaveRegion(EDeviceType.PC, _RegionResponse.regionList);
                            }
                        }
                        catch (Exception ex)
                        {

                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                // One step for the PC region worker, counted on every path.
                mComm.ReportValue(TotleCount, Num, null);
            }
        }

        /// <summary>
        /// 拉取Mobile地域日数据
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束日期</param>
        public void DownloadRegion_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(mBase);

                RegionCountType _Count = new RegionCountType();
                _Count.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                _Count.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                _Count.type = ReportDeviceType.Mobile.ToString();
                _Count.level = ReportLevel.account.ToString();
                ReportCountType _response;
                // Same flow as the PC version, with the mobile device sent to the service and
                // stored on each row.
                if (Succeeded(_ReportService.regionCount(_Count, out _response)) && _response.totalPage > 0)
                {
                    //分批拉取
                    List<int> _listPages = new List<int>();
                    for (int _page = 1; _page <= _response.totalPage; _page++)
                    {
                        _listPages.Add(_page);
                    }
                    System.Threading.Tasks.Parallel.ForEach(_listPages, (_page) =>
                    {
                        try
                        {
                            RegionType _Type = new RegionType();
                            _Type.startDate = aStartDate.ToString(StringDefine.DateConvertFormat);
                            _Type.endDate = aEndDate.ToString(StringDefine.DateConvertFormat);
                            _Type.type = ReportDeviceType.Mobile.ToString();
                            _Type.level = ReportLevel.account.ToString();
                            _Type.page = _page;

                            RegionTypeResponse _RegionResponse;
                            if (Succeeded(_ReportService.region(_Type, out _RegionResponse)) && _RegionResponse != null && _RegionResponse.regionList != null && _RegionResponse.regionList.Count > 0)
                            {
                                //保存到数据库
                                SaveRegion(EDeviceType.Mobile, _RegionResponse.regionList);
                            }
                        }
                        catch (Exception ex)
                        {
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                //更新进度
                System.Threading.Interlocked.Increment(ref TotleCount);
                // One step for the mobile region worker, counted on every path.
                mComm.ReportValue(TotleCount, Num, null);
            }
        }

        /// <summary>
        /// 拉取PC实时地域数据,所以的推广渠道的概览信息
        /// </summary>
        public void DownloadRegionNow_PC()
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(mBase);

                // The real-time count sends no dates, so this runs only for a (today, today) pair.
                RegionNowCountType _Count = new RegionNowCountType();
                _Count.type = ReportDeviceType.PC.ToString();
                _Count.level = ReportLevel.account.ToString();
                ReportCountType _response;
                if (Succeeded(_ReportService.regionNowCount(_Count, out _response)) && _response.totalPage > 0)
                {
                    //分批拉取
                    List<int> _listPages = new List<int>();
                    for (int _page = 1; _page <= _response.totalPage; _page++)
                    {
                        _listPages.Add(_page);
                    }
                    // Every page of the real-time data is saved through the same SaveRegion as the
                    // historical data, so both land in the same table.
                    System.Threading.Tasks.Parallel.ForEach(_listPages, (_page) =>
                    {
                        try
                        {
                            // Only level, device and page are sent, since the real-time endpoint
                            // takes no dates.
                            RegionNowType _Type = new RegionNowType();
                            _Type.level = ReportLevel.account.ToString();
                            _Type.type = ReportDeviceType.PC.ToString();
                            _Type.page = _page;

                            RegionTypeResponse _RegionResponse;
                            if (Succeeded(_ReportService.regionNow(_Type, out _RegionResponse)) && _RegionResponse != null && _RegionResponse.regionList != null && _RegionResponse.regionList.Count > 0)
                            {
                                //保存到数据库
                                SaveRegion(EDeviceType.PC, _RegionResponse.regionList);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed page is logged and the other pages go on.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }

            }
            catch (Exception ex)
            {
                // This only logs and does not mark the run failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("拉取实时地域数据，所以的推广渠道的概览信息 出现异常：", ex);
            }
        }



        /// <summary>
        /// 拉取mobile实时地域数据,所以的推广渠道的概览信息
        /// </summary>
        public void DownloadRegionNow_Mobile()
        {
            try
            {
                if (mBase == null)
                {
                    return;
                }

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(mBase);

                RegionNowCountType _Count = new RegionNowCountType();
                _Count.type = ReportDeviceType.Mobile.ToString();
                _Count.level = ReportLevel.account.ToString();
                ReportCountType _response;
                // Mobile real-time count; a failure status sets mFailed through Succeeded.
                if (Succeeded(_ReportService.regionNowCount(_Count, out _response)) && _response.totalPage > 0)
                {
                    //分批拉取
                    List<int> _listPages = new List<int>();
                    for (int _page = 1; _page <= _response.totalPage; _page++)
                    {
                        _listPages.Add(_page);
                    }
                    System.Threading.Tasks.Parallel.ForEach(_listPages, (_page) =>
                    {
                        try
                        {
                            RegionNowType _Type = new RegionNowType();
                            _Type.level = ReportLevel.account.ToString();
                            _Type.type = ReportDeviceType.Mobile.ToString();
                            _Type.page = _page;

                            RegionTypeResponse _RegionResponse;
                            // Saves each non-empty page under the mobile device type.
                            if (Succeeded(_ReportService.regionNow(_Type, out _RegionResponse)) && _RegionResponse != null && _RegionResponse.regionList != null && _RegionResponse.regionList.Count > 0)
                            {
                                //保存到数据库
                                SaveRegion(EDeviceType.Mobile, _RegionResponse.regionList);
                            }
                        }
                        catch (Exception ex)
                        {
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Logs only, and sets no failure flag for the run.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("拉取实时地域数据，所以的推广渠道的概览信息 出现异常：", ex);
            }
        }

        /// <summary>
        /// 保存地域数据
        /// </summary>
        /// <param name="aListKeyword"></param>
        private void SaveRegion(EDeviceType aDeviceType, List<RegionItem> aListRegion)
        {
            // May be called at the same time from several page tasks; they take turns on the connection.
            lock (this.mDBHelper.Conn)
            try
            {

                //被要求退出
                if (mComm.IsCancel || mComm.IsComplate)
                {
                    return;
                }

                // One replace command per call, built only after the connection lock is held.
                System.Data.Common.DbCommand cmd = DalFactory.EditorReport.RegionRpt.GetReplaceCommand(this.mDBHelper.Conn);
                foreach (RegionItem _Item in aListRegion)
                {

                    //被要求退出
                    if (mComm.IsCancel || mComm.IsComplate)
                    {
                        // Checked for each row; returning here also frees the lock for the next
                        // waiting page.
                        return;
                    }

                    // A null model is skipped, so one bad item does not stop the rest of the
                    // region page.
                    MRegionRpt _Model = ToModel(aDeviceType, _Item);
                    if (_Model != null)
                    {
                        DalFactory.EditorReport.RegionRpt.SetParameter(cmd, _Model);
                        DalFactory.EditorReport.RegionRpt.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                mFailed = true;
                // A failed write marks the whole run for rollback.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aItem"></param>
        /// <returns></returns>
        private MRegionRpt ToModel(EDeviceType aType, RegionItem aItem)
        {
            try
            {
                MRegionRpt _Model = new MRegionRpt();
                _Model.Click = aItem.clicks;
                _Model.Cost = aItem.totalCost;
                // Uses the same zero guards as the other converters; a cost of 30 over 10 clicks
                // gives a CPC of 3.
                if (aItem.clicks == 0 || aItem.totalCost == 0)
                {
                    _Model.Cpc = 0;
                }
                else
                {
                    _Model.Cpc = aItem.totalCost / aItem.clicks;
                }
                if (aItem.clicks == 0 || aItem.views == 0)
                {
                    _Model.Ctr = 0;
                }
                else
                {
                    // With the double cast, 5 clicks over 200 views gives 0.025.
                    _Model.Ctr = (double)aItem.clicks / aItem.views;
                }
                _Model.DeviceType = aType;
                _Model.Impression = aItem.views;
                // Region, group and plan IDs and names are copied from the item as they are, with
                // no database lookup like the keyword converter's.
                _Model.RegionID = aItem.regionId;
                _Model.GroupID = aItem.groupId;
                _Model.GroupName = aItem.groupName;
                _Model.PlanID = aItem.campaignId;
                _Model.PlanName = aItem.campaignName;
                // The date comes from the item, so a ranged reply keeps each row's own day.
                _Model.ReportDate = aItem.date;
                _Model.Impression = aItem.views;
                _Model.LastUpdateTime = DateTime.Now;
                _Model.ReportDate = aItem.date;

                return _Model;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // A null return makes SaveRegion skip this item.
                return null;
            }
        }

        #endregion

        private ETriggerType GetTriggerType(string aInput)
        {
            // The match is exact and case-sensitive; any text not listed, including null, reaches
            // the default and gives Other.
            switch (aInput)
            {
                case "搜索引擎":
                    return ETriggerType.SearchEngine;
                case "比价":
                    return ETriggerType.Compare;
                case "浏览器":
                    return ETriggerType.Browser;
                // This listed value maps to Other, the same result as the default.
                case "百科":
                    return ETriggerType.Other;
                default:
                    return ETriggerType.Other;
            }
        }


        #endregion

        #region 读取

        /// <summary>
        /// 账户的每日报告（报告库 JW_AccountDailyRpt，按日期、设备排序；失败为空列表）
        /// </summary>
        public static List<MAccountDailyRpt> GetDailyList(DBKey aAccountKey)
        {
            // Created before the try, so a failure still returns an empty list and never null.
            List<MAccountDailyRpt> _Result = new List<MAccountDailyRpt>();
            try
            {
                // Opens its own helper on the account's report database, separate from any
                // Download run.
                DBHelper _Helper = new DBHelper(new DBKey() { DBType = CommEnum.EDBType.EditorReport, Key = aAccountKey.Key });
                // Rows are ordered by report date and then by device, so the devices for each day
                // appear together.
                List<Editor.Domain.SQL.Model.SqlSort> _Sorts = new List<Editor.Domain.SQL.Model.SqlSort>()
                {
                    new Editor.Domain.SQL.Model.SqlSort() { ColumnName = "ReportDate", Order = Editor.Domain.SQL.Enum.ESqlOrder.Asc },
                    new Editor.Domain.SQL.Model.SqlSort() { ColumnName = "DeviceType", Order = Editor.Domain.SQL.Enum.ESqlOrder.Asc },
                };
                // Null filter and null paging read every row; both the command and the reader are
                // disposed when the block ends.
                using (DbCommand _Comm = DalFactory.EditorReport.AccountDailyRpt.GetSelectCommand(_Helper.Conn, null, _Sorts, null))
                using (DbDataReader _Reader = DalFactory.EditorReport.AccountDailyRpt.ExecuteReader(_Comm))
                {
                    while (_Reader.Read())
                    {
                        // Only the date, device and the five figures are read back; the update
                        // stamp is not read.
                        _Result.Add(new MAccountDailyRpt()
                        {
                            ReportDate = Convert.ToDateTime(_Reader["ReportDate"]),
                            DeviceType = (EDeviceType)Convert.ToInt32(_Reader["DeviceType"]),
                            Click = MyConvert.ToLong(_Reader["Click"]),
                            Cost = MyConvert.ToDouble(_Reader["Cost"]),
                            Impression = MyConvert.ToLong(_Reader["Impression"]),
                            Cpc = MyConvert.ToDouble(_Reader["Cpc"]),
                            Ctr = MyConvert.ToDouble(_Reader["Ctr"]),
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read error is logged, and the rows read before it are still returned.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            // This is an empty list when the table is empty or the first read fails.
            return _Result;
        }

        #endregion

    }

}
