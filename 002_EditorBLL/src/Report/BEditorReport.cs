/*
 * Pulls keyword, creative, group, campaign and sublink reports for PC and Mobile from
 * ReportService and stores them in the local report tables, with one transaction per batch.
 * Download asks GetDateList for the day ranges not yet logged and hands them to DownLoad. DownLoad
 * opens the transaction, purges rows kept under 1900-1-1, then runs ten downloads in parallel per
 * range, or the current-day variants when the range is today. Each download reads a page count,
 * fetches pages in parallel and passes each page to a Save method that locks the shared
 * connection. Failures set m_Failed, and DownLoad then rolls the whole batch back.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using Pro.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using System.Threading.Tasks;
using Editor.Domain.Common;

namespace Editor.BLL.Report
{
    /// <summary>
    /// 编辑器报表相关逻辑
    /// </summary>
    public class BEditorReport
    {
        #region 变量

        /// <summary>
        /// 元数据
        /// </summary>
        TaskCommand task;

        /// <summary>
        /// 授权头信息
        /// </summary>
        APIAuthHeader m_APIAuthHeader;

        /// <summary>
        /// 数据操作
        /// </summary>
        DBHelper m_db;

        /// <summary>
        /// 要下载的进度
        /// </summary>
        int m_TotalCount = 0;

        /// <summary>
        /// 当前下载的进度
        /// </summary>
        int m_DownloadCount = 0;

        /// <summary>
        /// Set when the credentials are missing, a service call fails or a save fails; the batch is then rolled back
        /// </summary>
        volatile bool m_Failed;
        #endregion

        #region 下载入口
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="aComm">进度条类</param>
        public BEditorReport(TaskCommand aComm)
        {
            // The TaskCommand is kept for the whole run. Every download and save method polls its
            // IsCancel and IsComplate flags, its Key opens the DBHelper in DownLoad and
            // GetDateList, and ReportValue receives progress.
            task = aComm;

            // Looked up once from the key's Key. When this yields null, every download method
            // returns at its first check and DownLoad marks the batch failed, so nothing from that
            // batch is committed.
            m_APIAuthHeader = AuthHeaderFactory.GetAuthHeaderByID(aComm.Key.Key);
        }


        /// <summary>
        /// Runs one batch for the ranges produced by GetDateList, where each entry maps a start
        /// date to an end date. Inside a single transaction it purges the 1900-1-1 rows, downloads
        /// each range, records finished days in the log table, and then commits or rolls back.
        /// Download is the only caller shown, and it passes only non-empty lists.
        /// </summary>
        private void DownLoad(Dictionary<DateTime, DateTime> aDateList)
        {
            // A task that is already cancelled or complete returns here before any connection or
            // transaction is opened, so there is nothing to roll back or release.
            if (task.IsCancel || task.IsComplate)
            {
                return;
            }
            // GetDateList returns null when it fails. Both null and an empty dictionary leave the
            // database untouched, and no DBHelper is created.
            if (aDateList == null || aDateList.Count == 0)
            {
                return;
            }

            // m_db is a field rather than a local because the Save and Delete_Day methods, running
            // on Parallel workers, write through this same connection and transaction. Each call
            // of DownLoad replaces it.
            m_db = new DBHelper(task.Key);
            // Every purge, report row and log row written below joins this transaction. It is
            // closed only by the Commit or Rollback further down, and ReleaseWriter in the finally
            // block runs in either case.
            m_db.BeginTransaction();

            try
            {
                //统计需要下载的数量
                m_TotalCount = 10;
                // Progress restarts for each batch. The denominator set just above is fixed at 10,
                // the number of calls in each dated Parallel.Invoke. Each of those calls, and each
                // keyword helper they call, adds one in its finally block. The current-day methods
                // add nothing.
                m_DownloadCount = 0;
                // A missing auth header fails the batch up front. The ranges still go through the
                // loop, but each download returns at once, so only the purge and the log rows are
                // written, and the check after the loop rolls them back.
                m_Failed = (m_APIAuthHeader == null);



                // Clears the rows stored under the 1900-1-1 placeholder in all five report tables
                // before any download, whether or not today is in the list. Current-day data from
                // an earlier run is therefore replaced rather than mixed with new data. Because
                // the purge is inside the transaction, a rollback brings the purged rows back.
                DowloadNow();

                //开始下载日期之前的
                foreach (var item in aDateList)
                {
                    // A range is treated as today only when both its start and its end format to
                    // today's short date, so a multi-day range that ends today takes the dated
                    // branch. The ten current-day calls run concurrently, and Parallel.Invoke
                    // returns only after all of them have finished.
                    if (item.Key.ToShortDateString().Equals(DateTime.Now.ToShortDateString())
                                && item.Value.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                    {

                        // No dates are passed. The Now methods ask the service for current-day
                        // data, and the mappers file rows dated today under 1900-1-1.
                        Parallel.Invoke(
                                        () => DownloadKeywordNow_PC()
                                        , () => DownloadKeywordNow_Mobile()

                                        , () => DownloadIdeaNow_PC()
                                        , () => DownloadIdeaNow_Mobile()

                                        , () => DownloadGroupNow_PC()
                                        , () => DownloadGroupNow_Mobile()

                                        , () => DownloadPlanNow_PC()
                                        , () => DownloadPlanNow_Mobile()

                                        , () => DownloadSublinkNow_PC()
                                        , () => DownloadSublinkNow_Mobile()
                         );
                        // Today's rows go under 1900-1-1 and change during the day, so today is not
                        // logged as done; the next run fetches it again.
                        continue;
                    }
                    else
                    {
                        // Each of the ten calls gets the full range. The calls run concurrently,
                        // and each one handles its own paging, saving and progress count before
                        // Parallel.Invoke returns.
                        Parallel.Invoke(
                                        () => DownloadKeyword_PC(item.Key, item.Value)
                                        , () => DownloadKeyword_Mobile(item.Key, item.Value)

                                        , () => DownloadIdea_PC(item.Key, item.Value)
                                        , () => DownloadIdea_Mobile(item.Key, item.Value)

                                        , () => DownloadSublink_PC(item.Key, item.Value)
                                        , () => DownloadSublink_Mobile(item.Key, item.Value)

                                        , () => DownloadGroup_PC(item.Key, item.Value)
                                        , () => DownloadGroup_Mobile(item.Key, item.Value)

                                        , () => DownloadPlan_PC(item.Key, item.Value)
                                        , () => DownloadPlan_Mobile(item.Key, item.Value)

                        );
                    }
                    // Every calendar day of a dated range is logged with status 1, so GetDateList
                    // skips it on the next run. For example, the range 3-1..3-3 logs 3-1, 3-2 and
                    // 3-3. These rows go into the same transaction, so a rollback also forgets
                    // them.
                    List<MLogRpt> tmpList = new List<MLogRpt>();

                    // Steps in whole days from the start's date to the end's date, end included,
                    // so any time of day on the dictionary keys does not change which days are
                    // logged.
                    for (DateTime tmpDate = item.Key.Date; tmpDate.Date <= item.Value.Date; tmpDate = tmpDate.AddDays(1))
                    {
                        MLogRpt tmpItem = new MLogRpt();
                        tmpItem.ReportDate = tmpDate.Date;
                        // Status 1 is the value written for a finished day. GetDateList treats any
                        // log row in its range as finished without reading Status.
                        tmpItem.Status = 1;
                        tmpList.Add(tmpItem);
                    }

                    // Written on m_db.Conn after Parallel.Invoke has returned, so no worker is
                    // using the connection at this point and no lock is taken.
                    BLogRpt.Replace(m_db.Conn, tmpList);
                }

                // A cancel or a failed download throws away everything written in this batch. The
                // dates stay unlogged and are fetched again next time.
                if (task.IsCancel || task.IsComplate || m_Failed)
                {
                    // Checked once, after every range has run. A cancel during the batch still
                    // lets the remaining ranges enter the loop, where each download returns at its
                    // first cancel check.
                    this.m_db.Rollback();
                }
                else
                {
                    // Commit runs only when no worker set m_Failed. A page whose request throws is
                    // logged inside its lambda and does not set m_Failed, so the commit goes ahead
                    // without that page's rows.
                    m_db.Commit();
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes rolls back the whole batch. The per-page and per-save
                // catch blocks below do not reach here; a failed service call or save sets
                // m_Failed, and the batch is rolled back above instead.
                m_db.Rollback();
                // The error is logged and not rethrown, so Download returns normally after a
                // rolled-back batch.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Runs after the commit path, the rollback path and the exception path. It is
                // reached only when m_db was created, because the early returns come before the
                // try.
                m_db.ReleaseWriter();
            }
        }

        /// <summary>
        /// 下载报表
        /// </summary>
        /// <param name="aStartdate">开始日期</param>
        /// <param name="aEnddate">结束日期</param>
        /// <param name="forceDownload">强制下载</param>
        public void Download(DateTime aStartdate, DateTime aEnddate, bool forceDownload = false)
        {
            // Splits the request so that today is fetched separately from earlier days. For
            // example, with today 3-5: 3-1..3-4 takes the first branch and 3-5..3-5 the second.
            // 3-1..3-5 takes the third, which sends 3-1..3-4 through the log filter and adds 3-5
            // as its own entry.
            try
            {
                DateTime now = DateTime.Now;
                // Only the date parts are compared, so the time of day on either argument does not
                // affect which branch is taken.
                if (aEnddate.Date != now.Date)//如果结束日期不是今天
                {
                    // aDay is 0 in every call from here. GetDateList therefore filters only
                    // against the log table, unless forceDownload makes it return the range as
                    // given.
                    Dictionary<DateTime, DateTime> tmpList = GetDateList(aStartdate, aEnddate, 0, forceDownload);
                    if (tmpList != null && tmpList.Count > 0)
                    {
                        // DownLoad is synchronous, so Download returns only after the batch has
                        // been committed or rolled back.
                        DownLoad(tmpList);
                    }
                }
                else if (aStartdate.Date == now.Date)
                {
                    // DownLoad's loop does not log a today-only range, so without forceDownload
                    // this lookup normally yields the single entry today to today.
                    Dictionary<DateTime, DateTime> tmpList = GetDateList(aStartdate, aEnddate, 0, forceDownload);
                    if (tmpList != null && tmpList.Count > 0)
                    {
                        DownLoad(tmpList);
                    }
                }
                else
                {
                    // Past days up to yesterday go through the log filter, so days already
                    // downloaded are skipped. Today is looked up on its own so that it never
                    // merges into a past range.
                    Dictionary<DateTime, DateTime> yesterDayList = GetDateList(aStartdate, aEnddate.AddDays(-1), 0, forceDownload);
                    Dictionary<DateTime, DateTime> todayList = GetDateList(aEnddate, aEnddate, 0, forceDownload);
                    //下载今天
                    if (todayList != null && todayList.Count > 0)
                    {
                        // Adds today as its own single-day entry, keyed by aEndDate with its time
                        // of day. DownLoad's short-date test then routes this entry to the
                        // current-day downloads.
                        yesterDayList[aEnddate] = aEnddate;
                    }

                    // Past days and today go into one dictionary, so they share one transaction
                    // and commit or roll back together.
                    if (yesterDayList != null && yesterDayList.Count > 0)
                    {
                        DownLoad(yesterDayList);
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller of Download gets no error
                // either way.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }
        #endregion


        #region 关键字报表

        /// <summary>
        /// 下载关键字电脑端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadKeyword_PC(DateTime aStartDate, DateTime aEndDate)
        {
            // Dated keyword download for PC. It asks keywordCount for the page and row totals over
            // the whole range, then chooses a paging helper by row count. The chosen helper
            // repeats the count request on its own. The finally block counts this call toward
            // progress even after an early return.
            try
            {
                // With no header there is no service to call. DownLoad has already set m_Failed
                // for this case.
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                // Polled again here because this method may start after a cancel issued while
                // earlier ranges were running.
                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                // This instance serves only the count request; the chosen helper creates its own
                // ReportService.
                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.KeywordCountType __KeywordCountType = new Pro.QH360API.Model.Request.ReportRequest.KeywordCountType();
                // Dates go to the service as yyyy-MM-dd strings, so the time part of the range
                // keys is dropped.
                __KeywordCountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                __KeywordCountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                // type and level are the enum member names as strings, here PC and keyword.
                __KeywordCountType.type = ReportDeviceType.PC.ToString();
                __KeywordCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // Succeeded marks the batch failed when the count call reports an error. A missing
                // count therefore rolls everything back rather than silently skipping keywords.
                if (Succeeded(_ReportService.keywordCount(__KeywordCountType, out __ReportCountType)))
                {
                    // A count with zero pages means no keyword data for the range. No helper is
                    // called and nothing is written.
                    if (__ReportCountType.totalPage > 0)
                    {
                        // The case is chosen by row total. For example, 2,500 rows go to
                        // Download_Keyword, which fetches all pages of the whole range in
                        // parallel. A total of 10,000 or more goes to Download_Keyword_Async,
                        // which walks the range one day at a time and fetches pages in order.
                        if (__ReportCountType.totalNumber < 10000)
                        {
                            Download_Keyword(aStartDate, aEndDate, EDeviceType.PC);
                        }
                        else
                        {
                            Download_Keyword_Async(aStartDate, aEndDate, EDeviceType.PC);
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
                // Interlocked keeps the shared counter correct while the ten dated downloads
                // finish on different threads. The helper called above has already added its own
                // increment.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                // Reports the shared counter against the fixed total of 10.
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载关键字移动端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadKeyword_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Mobile twin of DownloadKeyword_PC. It uses the same count request and the same row
            // threshold, with ReportDeviceType.Mobile on the request and EDeviceType.Mobile passed
            // on, so saved rows carry the Mobile device type.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.KeywordCountType __KeywordCountType = new Pro.QH360API.Model.Request.ReportRequest.KeywordCountType();
                __KeywordCountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                __KeywordCountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                // Only this value differs from the PC count request.
                __KeywordCountType.type = ReportDeviceType.Mobile.ToString();
                __KeywordCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                if (Succeeded(_ReportService.keywordCount(__KeywordCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        // The threshold is applied to the Mobile total alone, so the PC and Mobile
                        // calls for the same range may take different helpers.
                        if (__ReportCountType.totalNumber < 10000)
                        {
                            Download_Keyword(aStartDate, aEndDate, EDeviceType.Mobile);
                        }
                        else
                        {
                            Download_Keyword_Async(aStartDate, aEndDate, EDeviceType.Mobile);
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
                // Adds one for this call, independently of the PC call running beside it.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载关键字当前报表(电脑端)
        /// </summary>
        public void DownloadKeywordNow_PC()
        {
            // Current-day keyword download for PC. The count and page requests carry no dates, and
            // pages are fetched in parallel and saved as they arrive. There is no finally block,
            // so this method does not advance the progress counter.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                // KeywordNowCountType carries only device type and level; the service decides
                // which day is current.
                Pro.QH360API.Model.Request.ReportRequest.KeywordNowCountType __KeywordCountType = new Pro.QH360API.Model.Request.ReportRequest.KeywordNowCountType();
                __KeywordCountType.type = ReportDeviceType.PC.ToString();
                __KeywordCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // A failed count marks the batch failed through Succeeded and skips all pages.
                if (Succeeded(_ReportService.keywordNowCount(__KeywordCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        // Pages are numbered from 1. A totalPage of 3 gives the list 1, 2, 3, one
                        // worker item per page.
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }


                        // All workers share _ReportService, so requests may overlap. The database
                        // writes are serialised by the lock in Save_Keyword_List.
                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.KeywordNowType __KeywordType = new Pro.QH360API.Model.Request.ReportRequest.KeywordNowType();
                                        __KeywordType.type = ReportDeviceType.PC.ToString();
                                        __KeywordType.level = ReportLevel.keyword.ToString();
                                        // Each worker builds its own request object, so concurrent
                                        // requests differ only in their page number.
                                        __KeywordType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.KeywordType __Keyword;

                                        // A page is saved only if the call succeeded and returned
                                        // a non-empty list. An empty or null list is skipped
                                        // without marking failure, while an unsuccessful status
                                        // marks the batch failed.
                                        if (Succeeded(_ReportService.keywordNow(__KeywordType, out __Keyword))
                                          && null != __Keyword
                                            && null != __Keyword.keywordList
                                            && __Keyword.keywordList.Count > 0)
                                        {
                                            // Rows keep the date the service returns unless that
                                            // date is today; GetMKeywordRpt files those rows under
                                            // 1900-1-1.
                                            Save_Keyword_List(EDeviceType.PC, __Keyword.keywordList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Catching each page separately keeps one bad page from
                                        // stopping the other workers. The exception is logged, and
                                        // m_Failed is left as it is.
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                // Reached only by failures outside the page workers, such as the count request
                // throwing.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载关键字当前报表(电脑端)失败***", ex);
            }
        }

        /// <summary>
        /// 下载关键字当前报表(移动端)
        /// </summary>
        public void DownloadKeywordNow_Mobile()
        {
            // Mobile twin of DownloadKeywordNow_PC. The requests, the paging and the absence of a
            // progress increment are the same; only the device type on the requests and on the
            // saved rows differs.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.KeywordNowCountType __KeywordCountType = new Pro.QH360API.Model.Request.ReportRequest.KeywordNowCountType();
                // Only the device type separates this count from the PC one; no dates are sent.
                __KeywordCountType.type = ReportDeviceType.Mobile.ToString();
                __KeywordCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                if (Succeeded(_ReportService.keywordNowCount(__KeywordCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {

                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.KeywordNowType __KeywordType = new Pro.QH360API.Model.Request.ReportRequest.KeywordNowType();
                                        // Each Mobile page request again carries only device,
                                        // level and page number.
                                        __KeywordType.type = ReportDeviceType.Mobile.ToString();
                                        __KeywordType.level = ReportLevel.keyword.ToString();
                                        __KeywordType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.KeywordType __Keyword;

                                        if (Succeeded(_ReportService.keywordNow(__KeywordType, out __Keyword))
                                            && null != __Keyword
                                            && null != __Keyword.keywordList
                                            && __Keyword.keywordList.Count > 0)
                                        {
                                            // Saved under EDeviceType.Mobile, matching the device
                                            // on the request.
                                            Save_Keyword_List(EDeviceType.Mobile, __Keyword.keywordList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failing page is logged and the remaining Mobile pages
                                        // still run.
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                // Catches failures outside the page workers, such as the count request throwing;
                // these do not set m_Failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载关键字当前报表(电脑端)失败***", ex);
            }
        }

        /// <summary>
        /// 下载关键字报表
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        /// <param name="aDeviceType"></param>
        private void Download_Keyword(DateTime aStartDate, DateTime aEndDate, EDeviceType aDeviceType)
        {
            // Parallel paging helper for a dated keyword range, used when the row total is below
            // the threshold. It repeats the count request for the range, then fetches every page
            // concurrently with the same dates, device type and level. Each page is saved under
            // aDeviceType.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                // Starts as PC. An EDeviceType value other than PC or Mobile is therefore
                // requested as PC, while the rows are still saved under the value passed in.
                ReportDeviceType _ReportDeviceType = ReportDeviceType.PC;
                switch (aDeviceType)
                {
                    case EDeviceType.PC:
                        _ReportDeviceType = ReportDeviceType.PC;
                        break;
                    case EDeviceType.Mobile:
                        _ReportDeviceType = ReportDeviceType.Mobile;
                        break;
                }



                // A fresh service instance, separate from the caller's, shared by all the page
                // workers below.
                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.KeywordCountType __KeywordCountType = new Pro.QH360API.Model.Request.ReportRequest.KeywordCountType();
                __KeywordCountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                __KeywordCountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                __KeywordCountType.type = _ReportDeviceType.ToString();
                __KeywordCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // The count is fetched again here rather than passed in, so totalPage reflects
                // this request.
                if (Succeeded(_ReportService.keywordCount(__KeywordCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        // Example: a totalPage of 4 yields pages 1 to 4, each handled as one
                        // worker item.
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        // Page workers may run at the same time; the database writes are
                        // serialised by the lock in Save_Keyword_List.
                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.KeywordType __KeywordType = new Pro.QH360API.Model.Request.ReportRequest.KeywordType();
                                        // Each page request carries the whole range, so one page
                                        // can hold rows from several days, each row with its own
                                        // date.
                                        __KeywordType.startDate = aStartDate.ToString("yyyy-MM-dd");
                                        __KeywordType.endDate = aEndDate.ToString("yyyy-MM-dd");
                                        __KeywordType.type = _ReportDeviceType.ToString();
                                        __KeywordType.level = ReportLevel.keyword.ToString();
                                        __KeywordType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.KeywordType __Keyword;


                                        if (Succeeded(_ReportService.keyword(__KeywordType, out __Keyword))
                                             && null != __Keyword
                                            && null != __Keyword.keywordList
                                            && __Keyword.keywordList.Count > 0)
                                        {
                                            // aDeviceType, not _ReportDeviceType, is what the
                                            // saved rows carry.
                                            Save_Keyword_List(aDeviceType, __Keyword.keywordList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // One failing page is logged and the remaining pages still
                                        // run. The exception itself leaves m_Failed unchanged.
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                         );



                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // This increment comes on top of the one made by the calling DownloadKeyword_PC or
                // DownloadKeyword_Mobile.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// Day-by-day helper for keyword ranges at or above the row threshold. It splits the range
        /// into single days, and for each day requests a count and then every page in order on the
        /// calling thread. Only one request is in flight at a time for this device. Example:
        /// 3-1..3-3 gives three count requests, each followed by that day's pages.
        /// </summary>
        private void Download_Keyword_Async(DateTime aStartDate, DateTime aEndDate, EDeviceType aDeviceType)
        {
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                // Same device mapping as Download_Keyword; unmatched values stay PC.
                ReportDeviceType _ReportDeviceType = ReportDeviceType.PC;
                switch (aDeviceType)
                {
                    case EDeviceType.PC:
                        _ReportDeviceType = ReportDeviceType.PC;
                        break;
                    case EDeviceType.Mobile:
                        _ReportDeviceType = ReportDeviceType.Mobile;
                        break;
                }

                List<DateTime> __DownloadDateList = new List<DateTime>();

                // Dates are cut to midnight so the loop visits each calendar day once, including
                // the end day.
                for (DateTime tmpDate = aStartDate.Date; tmpDate <= aEndDate.Date; tmpDate = tmpDate.AddDays(1))
                {
                    __DownloadDateList.Add(tmpDate.Date);
                }


                foreach (var item in __DownloadDateList)
                {
                    // A new ReportService is created for each day.
                    ReportService _ReportService = new ReportService(m_APIAuthHeader);

                    Pro.QH360API.Model.Request.ReportRequest.KeywordCountType __KeywordCountType = new Pro.QH360API.Model.Request.ReportRequest.KeywordCountType();
                    // Start and end are the same day, so each count and each set of pages covers
                    // one day only.
                    __KeywordCountType.startDate = item.ToString("yyyy-MM-dd");
                    __KeywordCountType.endDate = item.ToString("yyyy-MM-dd");
                    __KeywordCountType.type = _ReportDeviceType.ToString();
                    __KeywordCountType.level = ReportLevel.keyword.ToString();


                    Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                    // A failed count for one day marks the batch failed but does not stop the
                    // loop; later days are still requested.
                    if (Succeeded(_ReportService.keywordCount(__KeywordCountType, out __ReportCountType)))
                    {
                        if (__ReportCountType.totalPage > 0)
                        {
                            // Pages run in order from 1 to totalPage. Each page's exception is
                            // caught inside the loop, so the next page is still tried.
                            for (int tmpPage = 1; tmpPage <= __ReportCountType.totalPage; tmpPage++)
                            {
                                try
                                {
                                    Pro.QH360API.Model.Request.ReportRequest.KeywordType __KeywordType = new Pro.QH360API.Model.Request.ReportRequest.KeywordType();
                                    __KeywordType.startDate = item.ToString("yyyy-MM-dd");
                                    __KeywordType.endDate = item.ToString("yyyy-MM-dd");
                                    __KeywordType.type = _ReportDeviceType.ToString();
                                    __KeywordType.level = ReportLevel.keyword.ToString();
                                    __KeywordType.page = tmpPage;

                                    Pro.QH360API.Model.Response.ReportResponse.KeywordType __Keyword;

                                    if (Succeeded(_ReportService.keyword(__KeywordType, out __Keyword))
                                        && null != __Keyword
                                        && null != __Keyword.keywordList
                                        && __Keyword.keywordList.Count > 0)
                                    {
                                        // Saving happens page by page, and each call takes the
                                        // connection lock for its own rows.
                                        Save_Keyword_List(aDeviceType, __Keyword.keywordList);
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

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // One increment for the whole helper, whatever the number of days.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// Writes one page of keyword rows through a single replace command built on the shared
        /// connection, resetting its parameters for each row. The whole body holds the lock on
        /// m_db.Conn, so pages saved by parallel workers go through the connection one at a time. A
        /// cancel returns partway and leaves earlier rows of the page written; DownLoad then rolls
        /// the batch back.
        /// </summary>
        private void Save_Keyword_List(EDeviceType aDeviceType, List<Pro.QH360API.Model.Response.ReportResponse.KeywordItem> aKeywordList)
        {
            // The lock statement's body is the try block, so returns and exceptions inside it
            // release the lock.
            lock (m_db.Conn)
            try
            {
                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                // The command is created once per page and reused for every row of that page.
                DbCommand mKeywordRptReplaceCommand = Editor.BLL.Factory.DalFactory.EditorDB.KeywordRpt.GetReplaceCommand(m_db.Conn);

                foreach (var item in aKeywordList)
                {
                    // Checked per row so that a cancel takes effect within a page.
                    if (task.IsCancel || task.IsComplate)
                    {
                        return;
                    }
                    // A null result means mapping threw and was logged. That row is skipped
                    // without failing the batch.
                    MKeywordRpt tmpMKeywordRpt = GetMKeywordRpt(aDeviceType, item);

                    if (tmpMKeywordRpt != null)
                    {
                        // SetParameter overwrites the previous row's values before each execution.
                        Editor.BLL.Factory.DalFactory.EditorDB.KeywordRpt.SetParameter(mKeywordRptReplaceCommand, tmpMKeywordRpt);

                        Editor.BLL.Factory.DalFactory.EditorDB.KeywordRpt.ExecuteNonQuery(mKeywordRptReplaceCommand);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed write stops the rest of this page and fails the batch, so DownLoad
                // rolls back instead of committing a partial page.
                m_Failed = true;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Maps one API keyword item to an MKeywordRpt. It computes cost per click and
        /// click-through rate and moves rows dated today to 1900-1-1. Returns null if any step
        /// throws.
        /// </summary>
        private MKeywordRpt GetMKeywordRpt(EDeviceType aDeviceType, Pro.QH360API.Model.Response.ReportResponse.KeywordItem aKeywordItem)
        {
            try
            {
                MKeywordRpt result = new MKeywordRpt();
                result.Click = aKeywordItem.clicks;
                result.Cost = aKeywordItem.totalCost;
                result.Impression = aKeywordItem.views;
                // Zero clicks would divide by zero, and zero cost gives 0 anyway. Example: a cost
                // of 30 over 6 clicks gives 5.
                if (aKeywordItem.clicks == 0 || aKeywordItem.totalCost == 0)
                {
                    result.Cpc = 0;
                }
                else
                {
                    result.Cpc = aKeywordItem.totalCost / aKeywordItem.clicks;
                }
                // Zero views would divide by zero. The cast to double gives a fractional rate: 3
                // clicks over 200 views gives 0.015.
                if (aKeywordItem.clicks == 0 || aKeywordItem.views == 0)
                {
                    result.Ctr = 0;
                }
                else
                {
                    result.Ctr = (double)aKeywordItem.clicks / aKeywordItem.views;
                }
                // Both positions pass through MyConvert.ToInt before storage.
                result.AvgPosition = MyConvert.ToInt(aKeywordItem.avgPosition);
                result.MobileAvgPosition = MyConvert.ToInt(aKeywordItem.mavgPosition);
                // The device type comes from the caller's request, not from the item.
                result.DeviceType = aDeviceType;
                result.ID = aKeywordItem.keywordId;
                result.ReportDate = aKeywordItem.date;
                // Compared as short-date strings in the current culture, so any time of day on the
                // item's date is ignored.
                if (result.ReportDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    // 1900-1-1 is the placeholder date for current-day rows. DowloadNow deletes
                    // rows with exactly this date at the start of each batch.
                    result.ReportDate = MyConvert.ToDateTime("1900-1-1", "");
                }
                // Stamped with local time at mapping, so the rows of one page carry slightly
                // different times.
                result.LastUpdateTime = DateTime.Now;

                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Callers treat null as an instruction to skip this row.
                return null;
            }

        }

        /// <summary>
        /// Deletes every keyword report row whose ReportDate equals the 1900-1-1 placeholder. It
        /// runs on the shared connection, inside the batch transaction.
        /// </summary>
        private void Delete_Day_Keyword()
        {
            // Locks the connection because DowloadNow runs all five deletes in parallel on it.
            lock (m_db.Conn)
            try
            {
                List<SqlWhere> wherelist = new List<SqlWhere>();

                // Tests equality with the exact placeholder value, so rows with real dates are not
                // touched.
                SqlWhere mSqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.KeywordRpt.GetWhereEqual(ESqlConnectionSign.And, "ReportDate", MyConvert.ToDateTime("1900-1-1", ""));
                wherelist.Add(mSqlWhere);

                DbCommand deleteComm = Editor.BLL.Factory.DalFactory.EditorDB.KeywordRpt.GetDeleteCommand(m_db.Conn, wherelist);
                Editor.BLL.Factory.DalFactory.EditorDB.KeywordRpt.ExecuteNonQuery(deleteComm);
            }
            catch (Exception ex)
            {
                // A failed delete is only logged. It does not set m_Failed, and the batch goes on.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("==删除当日关键字报表失败==", ex);
            }
        }
        #endregion

        #region 创意报表

        /// <summary>
        /// 下载创意电脑端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadIdea_PC(DateTime aStartDate, DateTime aEndDate)
        {
            // Dated creative download for PC. It first splits the range into at most two request
            // ranges. For each one it asks creativeCount and fetches the pages in parallel. One
            // progress increment covers the whole call.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                // Keys are start dates and values are end dates, the same shape DownLoad uses.
                Dictionary<DateTime, DateTime> __DownloadDateDic = new Dictionary<DateTime, DateTime>();

                // Only a range ending exactly yesterday is split; any other range is requested as
                // one.
                if (aEndDate.Date != DateTime.Now.AddDays(-1).Date)
                {
                    __DownloadDateDic[aStartDate] = aEndDate;
                }
                else
                {
                    // A one-day range ending yesterday is requested as it is.
                    if (aStartDate.Date == aEndDate.Date)
                    {
                        __DownloadDateDic[aStartDate] = aEndDate;
                    }
                    else
                    {
                        // Example with today 3-6: 3-1..3-5 becomes 3-1..3-4 and 3-5..3-5, so the
                        // last day is requested on its own.
                        __DownloadDateDic[aStartDate] = aEndDate.AddDays(-1);
                        __DownloadDateDic[aEndDate] = aEndDate;
                    }


                }


                // One service instance is shared by both sub-ranges and all their page workers.
                ReportService _ReportService = new ReportService(m_APIAuthHeader);
                foreach (var item in __DownloadDateDic)
                {
                    // Copied into locals so the page lambdas use this sub-range's dates.
                    DateTime _StartDate = item.Key;
                    DateTime _EndDate = item.Value;

                    Pro.QH360API.Model.Request.ReportRequest.CreativeCountType __CreativeCountType = new Pro.QH360API.Model.Request.ReportRequest.CreativeCountType();
                    __CreativeCountType.startDate = _StartDate.ToString("yyyy-MM-dd");
                    __CreativeCountType.endDate = _EndDate.ToString("yyyy-MM-dd");
                    __CreativeCountType.type = ReportDeviceType.PC.ToString();
                    // Creative requests use the keyword level, the same as keyword requests.
                    __CreativeCountType.level = ReportLevel.keyword.ToString();


                    Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;

                    // A failed count marks the batch failed and skips this sub-range's pages; the
                    // other sub-range is still requested.
                    if (Succeeded(_ReportService.creativeCount(__CreativeCountType, out __ReportCountType)))
                    {
                        if (__ReportCountType.totalPage > 0)
                        {
                            // One list entry per page, numbered from 1 up to totalPage.
                            List<int> _PageIndex = new List<int>();
                            for (int i = 1; i <= __ReportCountType.totalPage; i++)
                            {
                                _PageIndex.Add(i);
                            }



                            // Pages of one sub-range run in parallel. The second sub-range starts
                            // only after all pages of the first have returned.
                            Parallel.ForEach(_PageIndex, _page =>
                            {
                                try
                                {
                                    Pro.QH360API.Model.Request.ReportRequest.CreativeType __CreativeType = new Pro.QH360API.Model.Request.ReportRequest.CreativeType();
                                    // Every page of a sub-range repeats that sub-range's dates,
                                    // device type and level; only the page number changes.
                                    __CreativeType.startDate = _StartDate.ToString("yyyy-MM-dd");
                                    __CreativeType.endDate = _EndDate.ToString("yyyy-MM-dd");
                                    __CreativeType.type = ReportDeviceType.PC.ToString();
                                    __CreativeType.level = ReportLevel.keyword.ToString();
                                    __CreativeType.page = _page;

                                    Pro.QH360API.Model.Response.ReportResponse.CreativeType __Creative;

                                    if (Succeeded(_ReportService.creative(__CreativeType, out __Creative))
                                                 && null != __Creative
                                                    && null != __Creative.creativeList
                                                    && __Creative.creativeList.Count > 0)
                                    {
                                        // Save_Creative_List takes the connection lock, so
                                        // concurrent pages write one at a time.
                                        Save_Creative_List(EDeviceType.PC, __Creative.creativeList);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // A per-page exception is logged and the other pages continue;
                                    // m_Failed is not set here.
                                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                }
                            }
                          );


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
                // Counted once, whether one or two sub-ranges were requested.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载创意移动端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadIdea_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Mobile twin of DownloadIdea_PC, with the same split for ranges ending yesterday.
            // Only the device type on the requests and on the saved rows differs.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                Dictionary<DateTime, DateTime> __DownloadDateDic = new Dictionary<DateTime, DateTime>();

                // Yesterday is taken from DateTime.Now at the moment this method runs.
                if (aEndDate.Date != DateTime.Now.AddDays(-1).Date)
                {
                    __DownloadDateDic[aStartDate] = aEndDate;
                }
                else
                {
                    if (aStartDate.Date == aEndDate.Date)
                    {
                        __DownloadDateDic[aStartDate] = aEndDate;
                    }
                    else
                    {
                        // Same split as on PC: for a multi-day range ending yesterday, the last
                        // day is requested alone.
                        __DownloadDateDic[aStartDate] = aEndDate.AddDays(-1);
                        __DownloadDateDic[aEndDate] = aEndDate;
                    }


                }


                ReportService _ReportService = new ReportService(m_APIAuthHeader);
                foreach (var item in __DownloadDateDic)
                {
                    DateTime _StartDate = item.Key;
                    DateTime _EndDate = item.Value;

                    Pro.QH360API.Model.Request.ReportRequest.CreativeCountType __CreativeCountType = new Pro.QH360API.Model.Request.ReportRequest.CreativeCountType();
                    __CreativeCountType.startDate = _StartDate.ToString("yyyy-MM-dd");
                    __CreativeCountType.endDate = _EndDate.ToString("yyyy-MM-dd");
                    // The Mobile device type goes on the count; the page requests below repeat it.
                    __CreativeCountType.type = ReportDeviceType.Mobile.ToString();
                    __CreativeCountType.level = ReportLevel.keyword.ToString();


                    Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                    if (Succeeded(_ReportService.creativeCount(__CreativeCountType, out __ReportCountType)))
                    {
                        if (__ReportCountType.totalPage > 0)
                        {
                            List<int> _PageIndex = new List<int>();
                            for (int i = 1; i <= __ReportCountType.totalPage; i++)
                            {
                                _PageIndex.Add(i);
                            }



                            Parallel.ForEach(_PageIndex, _page =>
                            {
                                try
                                {
                                    Pro.QH360API.Model.Request.ReportRequest.CreativeType __CreativeType = new Pro.QH360API.Model.Request.ReportRequest.CreativeType();
                                    __CreativeType.startDate = _StartDate.ToString("yyyy-MM-dd");
                                    __CreativeType.endDate = _EndDate.ToString("yyyy-MM-dd");
                                    __CreativeType.type = ReportDeviceType.Mobile.ToString();
                                    __CreativeType.level = ReportLevel.keyword.ToString();
                                    __CreativeType.page = _page;

                                    Pro.QH360API.Model.Response.ReportResponse.CreativeType __Creative;

                                    if (Succeeded(_ReportService.creative(__CreativeType, out __Creative))
                                                 && null != __Creative
                                                    && null != __Creative.creativeList
                                                    && __Creative.creativeList.Count > 0)
                                    {
                                        // Saved under EDeviceType.Mobile, matching the device on
                                        // the request.
                                        Save_Creative_List(EDeviceType.Mobile, __Creative.creativeList);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                }
                            }
                          );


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
                // Adds one for this call, independently of the PC creative call.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载创意当前数据报表(电脑端)
        /// </summary>
        public void DownloadIdeaNow_PC()
        {
            // Current-day creative download for PC. The requests carry no dates, pages are fetched
            // in parallel, and there is no progress increment.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                // Only device type and level are set; the service decides which day is current.
                Pro.QH360API.Model.Request.ReportRequest.CreativeNowCountType __CreativeCountType = new Pro.QH360API.Model.Request.ReportRequest.CreativeNowCountType();
                __CreativeCountType.type = ReportDeviceType.PC.ToString();
                __CreativeCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // A failed count marks the batch failed and skips every page.
                if (Succeeded(_ReportService.creativeNowCount(__CreativeCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }



                        // All page workers share _ReportService; the writes are serialised by
                        // Save_Creative_List's lock.
                        Parallel.ForEach(_PageIndex, _page =>
                        {
                            try
                            {
                                Pro.QH360API.Model.Request.ReportRequest.CreativeNowType __CreativeType = new Pro.QH360API.Model.Request.ReportRequest.CreativeNowType();
                                __CreativeType.type = ReportDeviceType.PC.ToString();
                                __CreativeType.level = ReportLevel.keyword.ToString();
                                __CreativeType.page = _page;
                                Pro.QH360API.Model.Response.ReportResponse.CreativeType __Creative;
                                // A page is saved only when the call succeeded and returned a
                                // non-empty list.
                                if (Succeeded(_ReportService.creativeNow(__CreativeType, out __Creative))
                                    && null != __Creative
                                    && null != __Creative.creativeList
                                    && __Creative.creativeList.Count > 0)
                                {
                                    // Rows dated today are filed under 1900-1-1 by GetMIdeaRpt.
                                    Save_Creative_List(EDeviceType.PC, __Creative.creativeList);
                                }
                            }
                            catch (Exception ex)
                            {
                                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            }
                        }
                      );
                    }
                }

            }
            catch (Exception ex)
            {
                // Reached only by failures outside the page workers, such as the count request
                // throwing.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载当前创意报表(电脑端)失败***", ex);
            }
        }

        /// <summary>
        /// 下载创意当前数据报表(移动端)
        /// </summary>
        public void DownloadIdeaNow_Mobile()
        {
            // Mobile twin of DownloadIdeaNow_PC. It uses the same undated count and parallel
            // pages, with the Mobile device type on the requests and the rows.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.CreativeNowCountType __CreativeCountType = new Pro.QH360API.Model.Request.ReportRequest.CreativeNowCountType();
                // Only the device type separates this count from the PC one.
                __CreativeCountType.type = ReportDeviceType.Mobile.ToString();
                __CreativeCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                if (Succeeded(_ReportService.creativeNowCount(__CreativeCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }



                        Parallel.ForEach(_PageIndex, _page =>
                        {
                            try
                            {
                                Pro.QH360API.Model.Request.ReportRequest.CreativeNowType __CreativeType = new Pro.QH360API.Model.Request.ReportRequest.CreativeNowType();
                                __CreativeType.type = ReportDeviceType.Mobile.ToString();
                                __CreativeType.level = ReportLevel.keyword.ToString();
                                __CreativeType.page = _page;
                                Pro.QH360API.Model.Response.ReportResponse.CreativeType __Creative;
                                if (Succeeded(_ReportService.creativeNow(__CreativeType, out __Creative))
                                    && null != __Creative
                                    && null != __Creative.creativeList
                                    && __Creative.creativeList.Count > 0)
                                {
                                    // Saved under EDeviceType.Mobile, matching the device on the
                                    // request.
                                    Save_Creative_List(EDeviceType.Mobile, __Creative.creativeList);
                                }
                            }
                            catch (Exception ex)
                            {
                                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            }
                        }
                      );
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches failures outside the page workers; these do not set m_Failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载当前创意报表(电脑端)失败***", ex);
            }
        }

        /// <summary>
        /// Same scheme as Save_Keyword_List, applied to creative rows. It uses one replace command
        /// on the locked shared connection, checks for cancel before each row, skips null mappings,
        /// and sets m_Failed on any write failure.
        /// </summary>
        private void Save_Creative_List(EDeviceType aDeviceType, List<Pro.QH360API.Model.Response.ReportResponse.CreativeItem> aCreativeList)
        {
            lock (m_db.Conn)
            try
            {
                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                // One command per page; SetParameter refills it for each row.
                DbCommand mIdeaRptReplaceCommand = Editor.BLL.Factory.DalFactory.EditorDB.IdeaRpt.GetReplaceCommand(m_db.Conn);

                foreach (var item in aCreativeList)
                {
                    if (task.IsCancel || task.IsComplate)
                    {
                        return;
                    }
                    // Null means mapping threw and was logged; the row is skipped.
                    MIdeaRpt tmpMIdeaRpt = GetMIdeaRpt(aDeviceType, item);

                    if (tmpMIdeaRpt != null)
                    {
                        Editor.BLL.Factory.DalFactory.EditorDB.IdeaRpt.SetParameter(mIdeaRptReplaceCommand, tmpMIdeaRpt);

                        Editor.BLL.Factory.DalFactory.EditorDB.IdeaRpt.ExecuteNonQuery(mIdeaRptReplaceCommand);
                    }
                }
            }
            catch (Exception ex)
            {
                // Fails the batch, so DownLoad rolls back instead of committing this partial page.
                m_Failed = true;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Maps one creative item using the same cost-per-click, click-through and
        /// today-to-1900-1-1 rules as the keyword mapper, without the position fields. Returns null
        /// if any step throws.
        /// </summary>
        private MIdeaRpt GetMIdeaRpt(EDeviceType aDeviceType, Pro.QH360API.Model.Response.ReportResponse.CreativeItem aCreativeItem)
        {
            try
            {
                MIdeaRpt result = new MIdeaRpt();
                result.Click = aCreativeItem.clicks;
                result.Cost = aCreativeItem.totalCost;
                result.Impression = aCreativeItem.views;
                // Guards division by zero clicks. Example: a cost of 30 over 6 clicks gives 5.
                if (aCreativeItem.clicks == 0 || aCreativeItem.totalCost == 0)
                {
                    result.Cpc = 0;
                }
                else
                {
                    result.Cpc = aCreativeItem.totalCost / aCreativeItem.clicks;
                }
                // Guards division by zero views. Example: 3 clicks over 200 views gives 0.015.
                if (aCreativeItem.clicks == 0 || aCreativeItem.views == 0)
                {
                    result.Ctr = 0;
                }
                else
                {
                    result.Ctr = (double)aCreativeItem.clicks / aCreativeItem.views;
                }

                result.DeviceType = aDeviceType;
                // The creative id becomes the row id, and the device comes from the request.
                result.ID = aCreativeItem.creativeId;

                result.ReportDate = aCreativeItem.date;
                // A row dated today is moved to the placeholder, so the next batch's purge
                // replaces it.
                if (result.ReportDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    result.ReportDate = MyConvert.ToDateTime("1900-1-1", "");
                }
                result.LastUpdateTime = DateTime.Now;
                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes creative report rows stored under the 1900-1-1 placeholder, within the batch
        /// transaction.
        /// </summary>
        private void Delete_Day_Idea()
        {
            // The lock is needed because the five deletes run in parallel on one connection.
            lock (m_db.Conn)
            try
            {
                List<SqlWhere> wherelist = new List<SqlWhere>();

                // Matches only the exact placeholder date.
                SqlWhere mSqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.IdeaRpt.GetWhereEqual(ESqlConnectionSign.And, "ReportDate", MyConvert.ToDateTime("1900-1-1", ""));
                wherelist.Add(mSqlWhere);

                DbCommand deleteComm = Editor.BLL.Factory.DalFactory.EditorDB.IdeaRpt.GetDeleteCommand(m_db.Conn, wherelist);
                Editor.BLL.Factory.DalFactory.EditorDB.IdeaRpt.ExecuteNonQuery(deleteComm);
            }
            catch (Exception ex)
            {
                // Logged only; m_Failed is not set.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("==删除当日创意报表失败==", ex);
            }
        }

        #endregion

        #region 推广组报表

        /// <summary>
        /// 下载推广组电脑端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadGroup_PC(DateTime aStartDate, DateTime aEndDate)
        {
            // Dated group download for PC: one count over the full range, then all pages in
            // parallel with the same dates. Group requests set a device type but no level. One
            // progress increment covers the call.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                // A single ReportService is shared by the count request and all page workers.
                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                // The range goes to the service as yyyy-MM-dd strings for start and end.
                Pro.QH360API.Model.Request.ReportRequest.GroupCountType __GroupCountType = new Pro.QH360API.Model.Request.ReportRequest.GroupCountType();
                __GroupCountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                __GroupCountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                // The count uses the PC device type; the group count request has no level field
                // set.
                __GroupCountType.type = ReportDeviceType.PC.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // A failed count marks the batch failed through Succeeded, and no pages are
                // fetched.
                if (Succeeded(_ReportService.groupCount(__GroupCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        // Pages are numbered from 1; a totalPage of 2 gives pages 1 and 2.
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        // Pages run concurrently; Save_Group_List serialises the writes through
                        // its lock.
                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.GroupType __GroupType = new Pro.QH360API.Model.Request.ReportRequest.GroupType();
                                        // Each page repeats the full range, so one page can hold
                                        // rows from several days.
                                        __GroupType.startDate = aStartDate.ToString("yyyy-MM-dd");
                                        __GroupType.endDate = aEndDate.ToString("yyyy-MM-dd");
                                        __GroupType.type = ReportDeviceType.PC.ToString();
                                        __GroupType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.GroupType __Group;

                                        if (Succeeded(_ReportService.group(__GroupType, out __Group))
                                                && null != __Group
                                            && null != __Group.groupList
                                            && __Group.groupList.Count > 0)
                                        {
                                            // Only a successful, non-empty page is saved, and its
                                            // rows get the PC device type.
                                            Save_Group_List(EDeviceType.PC, __Group.groupList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A per-page exception is logged and the other pages
                                        // continue; m_Failed is unchanged.
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Counts this call toward the fixed total of 10, even after an early return.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载推广组移动端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadGroup_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Mobile twin of DownloadGroup_PC. The count and the page requests carry the Mobile
            // device type, and rows are saved as Mobile.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.GroupCountType __GroupCountType = new Pro.QH360API.Model.Request.ReportRequest.GroupCountType();
                __GroupCountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                __GroupCountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                // Only the device type separates this count from the PC one.
                __GroupCountType.type = ReportDeviceType.Mobile.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                if (Succeeded(_ReportService.groupCount(__GroupCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.GroupType __GroupType = new Pro.QH360API.Model.Request.ReportRequest.GroupType();
                                        __GroupType.startDate = aStartDate.ToString("yyyy-MM-dd");
                                        __GroupType.endDate = aEndDate.ToString("yyyy-MM-dd");
                                        __GroupType.type = ReportDeviceType.Mobile.ToString();
                                        __GroupType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.GroupType __Group;

                                        if (Succeeded(_ReportService.group(__GroupType, out __Group))
                                                && null != __Group
                                            && null != __Group.groupList
                                            && __Group.groupList.Count > 0)
                                        {
                                            // Saved under EDeviceType.Mobile, matching the device
                                            // on the request.
                                            Save_Group_List(EDeviceType.Mobile, __Group.groupList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Adds one for this call, independently of the PC group call.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载推广组报表(电脑端)
        /// </summary>
        public void DownloadGroupNow_PC()
        {
            // Current-day group download for PC. Undated count and page requests are sent, pages
            // are fetched in parallel, and there is no progress increment.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                // The current-day group count carries only the device type.
                Pro.QH360API.Model.Request.ReportRequest.GroupNowCountType __GroupNowCountType = new Pro.QH360API.Model.Request.ReportRequest.GroupNowCountType();
                __GroupNowCountType.type = ReportDeviceType.PC.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // A failed count marks the batch failed and skips every page.
                if (Succeeded(_ReportService.groupNowCount(__GroupNowCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        // Workers share _ReportService; the writes are serialised by
                        // Save_Group_List.
                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.GroupNowType __GroupType = new Pro.QH360API.Model.Request.ReportRequest.GroupNowType();
                                        __GroupType.type = ReportDeviceType.PC.ToString();
                                        __GroupType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.GroupType __Group;
                                        if (Succeeded(_ReportService.groupNow(__GroupType, out __Group))
                                           && null != __Group
                                            && null != __Group.groupList
                                            && __Group.groupList.Count > 0)
                                        {
                                            // Rows dated today are filed under 1900-1-1 by
                                            // GetMGroupRpt.
                                            Save_Group_List(EDeviceType.PC, __Group.groupList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                // Reached only by failures outside the page workers, such as the count request
                // throwing.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载推广组报表(电脑端)失败***", ex);
            }
        }

        /// <summary>
        /// 下载推广组报表(移动端)
        /// </summary>
        public void DownloadGroupNow_Mobile()
        {
            // Mobile twin of DownloadGroupNow_PC, with the Mobile device type on the requests and
            // the rows.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.GroupNowCountType __GroupNowCountType = new Pro.QH360API.Model.Request.ReportRequest.GroupNowCountType();
                // Only the device type separates this count from the PC one.
                __GroupNowCountType.type = ReportDeviceType.Mobile.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                if (Succeeded(_ReportService.groupNowCount(__GroupNowCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.GroupNowType __GroupType = new Pro.QH360API.Model.Request.ReportRequest.GroupNowType();
                                        __GroupType.type = ReportDeviceType.Mobile.ToString();
                                        __GroupType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.GroupType __Group;
                                        if (Succeeded(_ReportService.groupNow(__GroupType, out __Group))
                                           && null != __Group
                                            && null != __Group.groupList
                                            && __Group.groupList.Count > 0)
                                        {
                                            // Saved under EDeviceType.Mobile.
                                            Save_Group_List(EDeviceType.Mobile, __Group.groupList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载推广组报表(电脑端)失败***", ex);
            }
        }

        /// <summary>
        /// 保存推广组
        /// </summary>
        /// <param name="aDeviceType"></param>
        /// <param name="aGroupList"></param>
        private void Save_Group_List(EDeviceType aDeviceType, List<Pro.QH360API.Model.Response.ReportResponse.GroupItem> aGroupList)
        {
            // Same scheme as the other Save methods, applied to group rows. The shared connection
            // is locked for the whole page, one replace command is reused per row, cancel is
            // checked before each row, null mappings are skipped, and any write failure sets
            // m_Failed.
            lock (m_db.Conn)
            try
            {
                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                // The replace command is built once for this page.
                DbCommand mGroupRptReplaceCommand = Editor.BLL.Factory.DalFactory.EditorDB.GroupRpt.GetReplaceCommand(m_db.Conn);

                foreach (var item in aGroupList)
                {
                    if (task.IsCancel || task.IsComplate)
                    {
                        return;
                    }
                    // Null means mapping threw and was logged; the row is skipped without failing
                    // the batch.
                    MGroupRpt tmpMGroupRpt = GetMGroupRpt(aDeviceType, item);

                    if (tmpMGroupRpt != null)
                    {
                        Editor.BLL.Factory.DalFactory.EditorDB.GroupRpt.SetParameter(mGroupRptReplaceCommand, tmpMGroupRpt);

                        Editor.BLL.Factory.DalFactory.EditorDB.GroupRpt.ExecuteNonQuery(mGroupRptReplaceCommand);
                    }
                }
            }
            catch (Exception ex)
            {
                // Stops the rest of the page and fails the batch, leading to a rollback in
                // DownLoad.
                m_Failed = true;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 获取推广组实体
        /// </summary>
        /// <param name="aDeviceType"></param>
        /// <param name="aGroupItem"></param>
        /// <returns></returns>
        private MGroupRpt GetMGroupRpt(EDeviceType aDeviceType, Pro.QH360API.Model.Response.ReportResponse.GroupItem aGroupItem)
        {
            // Maps one group item using the same cost-per-click, click-through and
            // today-to-1900-1-1 rules as the other mappers. Returns null if any step throws.
            try
            {
                MGroupRpt result = new MGroupRpt();
                result.Impression = aGroupItem.views;
                result.Click = aGroupItem.clicks;
                result.Cost = aGroupItem.totalCost;
                // Guards division by zero clicks. Example: a cost of 30 over 6 clicks gives 5.
                if (aGroupItem.clicks == 0 || aGroupItem.totalCost == 0)
                {
                    result.Cpc = 0;
                }
                else
                {
                    result.Cpc = aGroupItem.totalCost / aGroupItem.clicks;
                }
                // Guards division by zero views. Example: 3 clicks over 200 views gives 0.015.
                if (aGroupItem.clicks == 0 || aGroupItem.views == 0)
                {
                    result.Ctr = 0;
                }
                else
                {
                    result.Ctr = (double)aGroupItem.clicks / aGroupItem.views;
                }

                result.DeviceType = aDeviceType;
                result.ID = aGroupItem.groupId;
                // The update time is local time at mapping.
                result.LastUpdateTime = DateTime.Now;
                result.ReportDate = aGroupItem.date;
                // Short-date string comparison ignores the time of day on the item's date.
                if (result.ReportDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    result.ReportDate = MyConvert.ToDateTime("1900-1-1", "");
                }
                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 删除当日推广组报表
        /// </summary>
        private void Delete_Day_Group()
        {
            // Deletes group report rows stored under the 1900-1-1 placeholder, inside the batch
            // transaction, holding the connection lock because the five deletes run in parallel.
            lock (m_db.Conn)
            try
            {
                List<SqlWhere> wherelist = new List<SqlWhere>();

                // Equality with the exact placeholder value only.
                SqlWhere mSqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.GroupRpt.GetWhereEqual(ESqlConnectionSign.And, "ReportDate", MyConvert.ToDateTime("1900-1-1", ""));
                wherelist.Add(mSqlWhere);

                DbCommand deleteComm = Editor.BLL.Factory.DalFactory.EditorDB.GroupRpt.GetDeleteCommand(m_db.Conn, wherelist);
                Editor.BLL.Factory.DalFactory.EditorDB.GroupRpt.ExecuteNonQuery(deleteComm);
            }
            catch (Exception ex)
            {
                // Logged only; the batch continues.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("==删除当日推广组报表失败==", ex);
            }
        }
        #endregion

        #region 推广计划

        /// <summary>
        /// 下载推广计划电脑端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadPlan_PC(DateTime aStartDate, DateTime aEndDate)
        {
            // Dated campaign download for PC: one campaignCount over the full range, then every
            // page fetched in parallel with the same dates. Campaign requests set a device type
            // but no level. One progress increment covers the call.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                // Start and end dates are sent as yyyy-MM-dd strings.
                Pro.QH360API.Model.Request.ReportRequest.CampaignCountType __CampaignCountType = new Pro.QH360API.Model.Request.ReportRequest.CampaignCountType();
                __CampaignCountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                __CampaignCountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                __CampaignCountType.type = ReportDeviceType.PC.ToString();




                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // A failed count marks the batch failed through Succeeded, and no pages are
                // fetched.
                if (Succeeded(_ReportService.campaignCount(__CampaignCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        // Pages run concurrently on the shared service; Save_Plan_List serialises
                        // the writes.
                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.CampaignType __CampaignType = new Pro.QH360API.Model.Request.ReportRequest.CampaignType();
                                        // Each page repeats the full range, so rows of several
                                        // days can share one page.
                                        __CampaignType.startDate = aStartDate.ToString("yyyy-MM-dd");
                                        __CampaignType.endDate = aEndDate.ToString("yyyy-MM-dd");
                                        __CampaignType.type = ReportDeviceType.PC.ToString();
                                        __CampaignType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.CampaignType __Campaign;

                                        if (Succeeded(_ReportService.campaign(__CampaignType, out __Campaign))
                                                && null != __Campaign
                                            && null != __Campaign.campaignList
                                            && __Campaign.campaignList.Count > 0)
                                        {
                                            // Only a successful, non-empty page is saved, with the
                                            // PC device type.
                                            Save_Plan_List(EDeviceType.PC, __Campaign.campaignList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Counts this call toward the fixed total of 10.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载推广计划移动端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadPlan_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Mobile twin of DownloadPlan_PC, with the Mobile device type on the count and page
            // requests and on the saved rows.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.CampaignCountType __CampaignCountType = new Pro.QH360API.Model.Request.ReportRequest.CampaignCountType();
                __CampaignCountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                __CampaignCountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                // Only the device type separates this count from the PC one.
                __CampaignCountType.type = ReportDeviceType.Mobile.ToString();

                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                if (Succeeded(_ReportService.campaignCount(__CampaignCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.CampaignType __CampaignType = new Pro.QH360API.Model.Request.ReportRequest.CampaignType();
                                        __CampaignType.startDate = aStartDate.ToString("yyyy-MM-dd");
                                        __CampaignType.endDate = aEndDate.ToString("yyyy-MM-dd");
                                        __CampaignType.type = ReportDeviceType.Mobile.ToString();
                                        __CampaignType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.CampaignType __Campaign;

                                        if (Succeeded(_ReportService.campaign(__CampaignType, out __Campaign))
                                                && null != __Campaign
                                            && null != __Campaign.campaignList
                                            && __Campaign.campaignList.Count > 0)
                                        {
                                            // Saved under EDeviceType.Mobile.
                                            Save_Plan_List(EDeviceType.Mobile, __Campaign.campaignList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Adds one for this call, independently of the PC campaign call.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载推广计划报表(电脑端)
        /// </summary>
        public void DownloadPlanNow_PC()
        {
            // Current-day campaign download for PC. Undated requests are sent, pages are fetched
            // in parallel, and there is no progress increment.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                // The current-day campaign count carries only the device type.
                Pro.QH360API.Model.Request.ReportRequest.CampaignNowCountType __CampaignNowCountType = new Pro.QH360API.Model.Request.ReportRequest.CampaignNowCountType();
                __CampaignNowCountType.type = ReportDeviceType.PC.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // A failed count marks the batch failed and skips every page.
                if (Succeeded(_ReportService.campaignNowCount(__CampaignNowCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        // Workers share _ReportService; the database writes are serialised by
                        // Save_Plan_List.
                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.CampaignNowType __CampaignType = new Pro.QH360API.Model.Request.ReportRequest.CampaignNowType();
                                        __CampaignType.type = ReportDeviceType.PC.ToString();
                                        __CampaignType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.CampaignType __Campaign;

                                        if (Succeeded(_ReportService.campaignNow(__CampaignType, out __Campaign))
                                                && null != __Campaign
                                            && null != __Campaign.campaignList
                                            && __Campaign.campaignList.Count > 0)
                                        {
                                            // Rows dated today are filed under 1900-1-1 by
                                            // GetMPlanRpt.
                                            Save_Plan_List(EDeviceType.PC, __Campaign.campaignList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                // Reached only by failures outside the page workers.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载推广计划报表(电脑端)失败***", ex);
            }
        }

        /// <summary>
        /// 下载推广计划报表(移动端)
        /// </summary>
        public void DownloadPlanNow_Mobile()
        {
            // Mobile twin of DownloadPlanNow_PC, with the Mobile device type on the requests and
            // the rows.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.CampaignNowCountType __CampaignNowCountType = new Pro.QH360API.Model.Request.ReportRequest.CampaignNowCountType();
                // Only the device type separates this count from the PC one.
                __CampaignNowCountType.type = ReportDeviceType.Mobile.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                if (Succeeded(_ReportService.campaignNowCount(__CampaignNowCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.CampaignNowType __CampaignType = new Pro.QH360API.Model.Request.ReportRequest.CampaignNowType();
                                        __CampaignType.type = ReportDeviceType.Mobile.ToString();
                                        __CampaignType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.CampaignType __Campaign;

                                        if (Succeeded(_ReportService.campaignNow(__CampaignType, out __Campaign))
                                                && null != __Campaign
                                              && null != __Campaign.campaignList
                                            && __Campaign.campaignList.Count > 0)
                                        {
                                            // Saved under EDeviceType.Mobile.
                                            Save_Plan_List(EDeviceType.Mobile, __Campaign.campaignList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载推广计划报表(电脑端)失败***", ex);
            }
        }

        /// <summary>
        /// 保存推广计划
        /// </summary>
        /// <param name="aDeviceType"></param>
        /// <param name="aPlanList"></param>
        private void Save_Plan_List(EDeviceType aDeviceType, List<Pro.QH360API.Model.Response.ReportResponse.CampaignItem> aPlanList)
        {
            // Writes one page of campaign rows using the scheme of the other Save methods. The
            // whole page holds the connection lock, one replace command is refilled per row,
            // cancel is checked before each row, and any write failure sets m_Failed.
            lock (m_db.Conn)
            try
            {
                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                DbCommand mPlanRptReplaceCommand = Editor.BLL.Factory.DalFactory.EditorDB.PlanRpt.GetReplaceCommand(m_db.Conn);

                foreach (var item in aPlanList)
                {
                    if (task.IsCancel || task.IsComplate)
                    {
                        return;
                    }
                    // Null means mapping threw and was logged; the row is skipped.
                    MPlanRpt tmpMPlanRpt = GetMPlanRpt(aDeviceType, item);

                    if (tmpMPlanRpt != null)
                    {
                        Editor.BLL.Factory.DalFactory.EditorDB.PlanRpt.SetParameter(mPlanRptReplaceCommand, tmpMPlanRpt);

                        Editor.BLL.Factory.DalFactory.EditorDB.PlanRpt.ExecuteNonQuery(mPlanRptReplaceCommand);
                    }
                }
            }
            catch (Exception ex)
            {
                // Fails the batch, so DownLoad rolls back instead of committing a partial page.
                m_Failed = true;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 获取推广计划实体
        /// </summary>
        /// <param name="aDeviceType"></param>
        /// <param name="aCampaignItem"></param>
        /// <returns></returns>
        private MPlanRpt GetMPlanRpt(EDeviceType aDeviceType, Pro.QH360API.Model.Response.ReportResponse.CampaignItem aCampaignItem)
        {
            // Maps one campaign item using the same cost-per-click, click-through and
            // today-to-1900-1-1 rules as the other mappers. Returns null if any step throws.
            try
            {
                MPlanRpt result = new MPlanRpt();
                result.Impression = aCampaignItem.views;
                result.Click = aCampaignItem.clicks;
                result.Cost = aCampaignItem.totalCost;
                // Guards division by zero clicks. Example: a cost of 30 over 6 clicks gives 5.
                if (aCampaignItem.clicks == 0 || aCampaignItem.totalCost == 0)
                {
                    result.Cpc = 0;
                }
                else
                {
                    result.Cpc = aCampaignItem.totalCost / aCampaignItem.clicks;
                }
                // Guards division by zero views. Example: 3 clicks over 200 views gives 0.015.
                if (aCampaignItem.clicks == 0 || aCampaignItem.views == 0)
                {
                    result.Ctr = 0;
                }
                else
                {
                    result.Ctr = (double)aCampaignItem.clicks / aCampaignItem.views;
                }

                result.DeviceType = aDeviceType;
                result.ID = aCampaignItem.campaignId;


                result.LastUpdateTime = DateTime.Now;
                result.ReportDate = aCampaignItem.date;
                // A row dated today is moved to the placeholder date, so the next batch's purge
                // replaces it.
                if (result.ReportDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    result.ReportDate = MyConvert.ToDateTime("1900-1-1", "");
                }
                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 删除当日推广计划报表
        /// </summary>
        private void Delete_Day_Plan()
        {
            // Deletes campaign report rows stored under the 1900-1-1 placeholder, inside the batch
            // transaction, holding the connection lock because the five deletes run in parallel.
            lock (m_db.Conn)
            try
            {
                List<SqlWhere> wherelist = new List<SqlWhere>();

                // Equality with the exact placeholder value only.
                SqlWhere mSqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.PlanRpt.GetWhereEqual(ESqlConnectionSign.And, "ReportDate", MyConvert.ToDateTime("1900-1-1", ""));
                wherelist.Add(mSqlWhere);

                DbCommand deleteComm = Editor.BLL.Factory.DalFactory.EditorDB.PlanRpt.GetDeleteCommand(m_db.Conn, wherelist);
                Editor.BLL.Factory.DalFactory.EditorDB.PlanRpt.ExecuteNonQuery(deleteComm);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("==删除当日推广计划报表失败==", ex);
            }
        }
        #endregion

        #region 外链报表

        /// <summary>
        /// 下载外链电脑端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadSublink_PC(DateTime aStartDate, DateTime aEndDate)
        {
            // Dated sublink download for PC: one sublinkCount over the full range, then all pages
            // fetched in parallel with the same dates and the keyword level. One progress
            // increment covers the call.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                // The count request sets the dates and the level only; the device type goes on
                // each page request.
                Pro.QH360API.Model.Request.ReportRequest.SublinkCountType __SublinkCountType = new Pro.QH360API.Model.Request.ReportRequest.SublinkCountType();
                __SublinkCountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                __SublinkCountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                __SublinkCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // A failed count marks the batch failed through Succeeded, and no pages are
                // fetched.
                if (Succeeded(_ReportService.sublinkCount(__SublinkCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        // Pages run concurrently on the shared service; Save_Sublink_List
                        // serialises the writes.
                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        // Each page request repeats the full range and adds the PC
                                        // device type and its page number.
                                        Pro.QH360API.Model.Request.ReportRequest.SublinkType __AccountType = new Pro.QH360API.Model.Request.ReportRequest.SublinkType();
                                        __AccountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                                        __AccountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                                        __AccountType.type = ReportDeviceType.PC.ToString();
                                        __AccountType.level = ReportLevel.keyword.ToString();
                                        __AccountType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.SublinkType __Account;

                                        if (Succeeded(_ReportService.sublink(__AccountType, out __Account))
                                                && null != __Account
                                            && null != __Account.sublinkList
                                            && __Account.sublinkList.Count > 0)
                                        {
                                            // Only a successful, non-empty page is saved, with the
                                            // PC device type.
                                            Save_Sublink_List(EDeviceType.PC, __Account.sublinkList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                                   );



                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Counts this call toward the fixed total of 10.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载外链移动端
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadSublink_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Mobile counterpart of DownloadSublink_PC. The count request is built the same way,
            // with no device type, and the page requests and saved rows carry Mobile.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.SublinkCountType __SublinkCountType = new Pro.QH360API.Model.Request.ReportRequest.SublinkCountType();
                __SublinkCountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                __SublinkCountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                // As on PC, only the dates and the level are set on the count.
                __SublinkCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                if (Succeeded(_ReportService.sublinkCount(__SublinkCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.SublinkType __AccountType = new Pro.QH360API.Model.Request.ReportRequest.SublinkType();
                                        __AccountType.startDate = aStartDate.ToString("yyyy-MM-dd");
                                        __AccountType.endDate = aEndDate.ToString("yyyy-MM-dd");
                                        // The Mobile device type is set here, on each page
                                        // request.
                                        __AccountType.type = ReportDeviceType.Mobile.ToString();
                                        __AccountType.level = ReportLevel.keyword.ToString();
                                        __AccountType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.SublinkType __Account;

                                        if (Succeeded(_ReportService.sublink(__AccountType, out __Account))
                                                && null != __Account
                                            && null != __Account.sublinkList
                                            && __Account.sublinkList.Count > 0)
                                        {
                                            // Saved under EDeviceType.Mobile.
                                            Save_Sublink_List(EDeviceType.Mobile, __Account.sublinkList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                                   );



                    }
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Adds one for this call, independently of the PC sublink call.
                System.Threading.Interlocked.Increment(ref this.m_DownloadCount);
                task.ReportValue(this.m_DownloadCount, this.m_TotalCount);
            }
        }

        /// <summary>
        /// 下载外链当前报表(电脑端)
        /// </summary>
        public void DownloadSublinkNow_PC()
        {
            // Current-day sublink download for PC. Undated count and page requests are sent, pages
            // are fetched in parallel, and there is no progress increment.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                // The current-day sublink count carries the device type and the keyword level.
                Pro.QH360API.Model.Request.ReportRequest.SublinkNowCountType __SublinkNowCountType = new Pro.QH360API.Model.Request.ReportRequest.SublinkNowCountType();
                __SublinkNowCountType.type = ReportDeviceType.PC.ToString();
                __SublinkNowCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                // A failed count marks the batch failed and skips every page.
                if (Succeeded(_ReportService.sublinkNowCount(__SublinkNowCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        // Workers share _ReportService; the writes are serialised by
                        // Save_Sublink_List.
                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.SublinkNowType __SublinkType = new Pro.QH360API.Model.Request.ReportRequest.SublinkNowType();
                                        __SublinkType.level = ReportLevel.keyword.ToString();
                                        __SublinkType.type = ReportDeviceType.PC.ToString();
                                        __SublinkType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.SublinkType __Sublink;

                                        if (Succeeded(_ReportService.sublinkNow(__SublinkType, out __Sublink))
                                                && null != __Sublink
                                              && null != __Sublink.sublinkList
                                            && __Sublink.sublinkList.Count > 0)
                                        {
                                            // Rows are saved with the date the service returns;
                                            // GetMSublinkRpt does not substitute the placeholder.
                                            Save_Sublink_List(EDeviceType.PC, __Sublink.sublinkList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                // Reached only by failures outside the page workers.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载外链报表(电脑端)失败***", ex);
            }
        }

        /// <summary>
        /// 下载外链报表(移动端)
        /// </summary>
        public void DownloadSublinkNow_Mobile()
        {
            // Mobile twin of DownloadSublinkNow_PC, with the Mobile device type on the requests
            // and the rows.
            try
            {
                if (m_APIAuthHeader == null)
                {
                    return;
                }

                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                ReportService _ReportService = new ReportService(m_APIAuthHeader);

                Pro.QH360API.Model.Request.ReportRequest.SublinkNowCountType __SublinkNowCountType = new Pro.QH360API.Model.Request.ReportRequest.SublinkNowCountType();
                // Only the device type separates this count from the PC one.
                __SublinkNowCountType.type = ReportDeviceType.Mobile.ToString();
                __SublinkNowCountType.level = ReportLevel.keyword.ToString();


                Pro.QH360API.Model.Response.ReportResponse.ReportCountType __ReportCountType;
                if (Succeeded(_ReportService.sublinkNowCount(__SublinkNowCountType, out __ReportCountType)))
                {
                    if (__ReportCountType.totalPage > 0)
                    {
                        List<int> _PageIndex = new List<int>();
                        for (int i = 1; i <= __ReportCountType.totalPage; i++)
                        {
                            _PageIndex.Add(i);
                        }

                        Parallel.ForEach(_PageIndex, _page =>
                                {
                                    try
                                    {
                                        Pro.QH360API.Model.Request.ReportRequest.SublinkNowType __SublinkType = new Pro.QH360API.Model.Request.ReportRequest.SublinkNowType();
                                        __SublinkType.level = ReportLevel.keyword.ToString();
                                        __SublinkType.type = ReportDeviceType.Mobile.ToString();
                                        __SublinkType.page = _page;

                                        Pro.QH360API.Model.Response.ReportResponse.SublinkType __Sublink;

                                        if (Succeeded(_ReportService.sublinkNow(__SublinkType, out __Sublink))
                                                && null != __Sublink
                                              && null != __Sublink.sublinkList
                                            && __Sublink.sublinkList.Count > 0)
                                        {
                                            // Saved under EDeviceType.Mobile.
                                            Save_Sublink_List(EDeviceType.Mobile, __Sublink.sublinkList);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                    }
                                }
                        );



                    }
                }

            }
            catch (Exception ex)
            {
                // Catches failures outside the page workers; these do not set m_Failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("***下载外链报表(移动端)失败***", ex);
            }
        }

        /// <summary>
        /// 保存外链
        /// </summary>
        /// <param name="aDeviceType"></param>
        /// <param name="aSublinkList"></param>
        private void Save_Sublink_List(EDeviceType aDeviceType, List<Pro.QH360API.Model.Response.ReportResponse.SublinkItem> aSublinkList)
        {
            // Writes one page of sublink rows using the scheme of the other Save methods. The
            // whole page holds the connection lock, one replace command is refilled per row,
            // cancel is checked before each row, and any write failure sets m_Failed.
            lock (m_db.Conn)
            try
            {
                if (task.IsCancel || task.IsComplate)
                {
                    return;
                }

                DbCommand mSublinkRptReplaceCommand = Editor.BLL.Factory.DalFactory.EditorDB.SublinkRpt.GetReplaceCommand(m_db.Conn);

                foreach (var item in aSublinkList)
                {
                    if (task.IsCancel || task.IsComplate)
                    {
                        return;
                    }
                    // Null means mapping threw and was logged; the row is skipped.
                    MSublinkRpt tmpMSublinkRpt = GetMSublinkRpt(aDeviceType, item);

                    if (tmpMSublinkRpt != null)
                    {
                        Editor.BLL.Factory.DalFactory.EditorDB.SublinkRpt.SetParameter(mSublinkRptReplaceCommand, tmpMSublinkRpt);

                        Editor.BLL.Factory.DalFactory.EditorDB.SublinkRpt.ExecuteNonQuery(mSublinkRptReplaceCommand);
                    }
                }
            }
            catch (Exception ex)
            {
                // Fails the batch, so DownLoad rolls back instead of committing a partial page.
                m_Failed = true;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 获取外链实体
        /// </summary>
        /// <param name="aDeviceType"></param>
        /// <param name="aSublinkItem"></param>
        /// <returns></returns>
        private MSublinkRpt GetMSublinkRpt(EDeviceType aDeviceType, Pro.QH360API.Model.Response.ReportResponse.SublinkItem aSublinkItem)
        {
            // Maps one sublink item using the same cost-per-click and click-through rules as the
            // other mappers. Returns null if any step throws.
            try
            {
                MSublinkRpt result = new MSublinkRpt();
                result.Impression = aSublinkItem.views;
                result.Click = aSublinkItem.clicks;
                result.Cost = aSublinkItem.totalCost;
                // Guards division by zero clicks. Example: a cost of 30 over 6 clicks gives 5.
                if (aSublinkItem.clicks == 0 || aSublinkItem.totalCost == 0)
                {
                    result.Cpc = 0;
                }
                else
                {
                    result.Cpc = aSublinkItem.totalCost / aSublinkItem.clicks;
                }
                // Guards division by zero views. Example: 3 clicks over 200 views gives 0.015.
                if (aSublinkItem.clicks == 0 || aSublinkItem.views == 0)
                {
                    result.Ctr = 0;
                }
                else
                {
                    result.Ctr = (double)aSublinkItem.clicks / aSublinkItem.views;
                }

                result.DeviceType = aDeviceType;
                result.ID = aSublinkItem.sublinkId;
                result.LastUpdateTime = DateTime.Now;
                // ReportDate is stored as the item's date with no 1900-1-1 substitution, so
                // sublink rows dated today keep the real date.
                result.ReportDate = aSublinkItem.date;

                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 删除当日外链计划报表
        /// </summary>
        private void Delete_Day_Sublink()
        {
            // Deletes sublink report rows stored under the 1900-1-1 placeholder, inside the batch
            // transaction, holding the connection lock because the five deletes run in parallel.
            lock (m_db.Conn)
            try
            {
                List<SqlWhere> wherelist = new List<SqlWhere>();

                // Equality with the exact placeholder value only.
                SqlWhere mSqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.SublinkRpt.GetWhereEqual(ESqlConnectionSign.And, "ReportDate", MyConvert.ToDateTime("1900-1-1", ""));
                wherelist.Add(mSqlWhere);

                DbCommand deleteComm = Editor.BLL.Factory.DalFactory.EditorDB.SublinkRpt.GetDeleteCommand(m_db.Conn, wherelist);
                Editor.BLL.Factory.DalFactory.EditorDB.SublinkRpt.ExecuteNonQuery(deleteComm);
            }
            catch (Exception ex)
            {
                // Logged only; m_Failed is not set, and the batch continues.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("==删除当日外链计划报表失败==", ex);
            }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// Whether a service call succeeded; a failed call marks the batch failed.
        /// </summary>
        private bool Succeeded(APIResult aResult)
        {
            // Called on every count and page response. Any non-success status sets m_Failed.
            // Within a batch the flag is cleared only when DownLoad starts, so one failure
            // anywhere decides the rollback.
            if (aResult.Status != ResultStatus.Success)
            {
                m_Failed = true;
            }
            // Returns the same test so that callers can put it first in their if conditions. On
            // failure, the short-circuit && then skips the null and count checks.
            return aResult.Status == ResultStatus.Success;
        }

        /// <summary>
        /// 并行删除当日报表
        /// </summary>
        private void DowloadNow()
        {
            // Runs the five purges in parallel, taking turns on the shared connection, and waits for
            // all of them. Each purge catches its own errors, so this outer catch only sees failures from
            // Parallel.Invoke itself.
            try
            {
                // Called from DownLoad before the range loop, inside the open transaction, so each
                // purge is rolled back along with the downloads.
                System.Threading.Tasks.Parallel.Invoke(
                    () => Delete_Day_Keyword()
                    , () => Delete_Day_Idea()
                    , () => Delete_Day_Group()
                    , () => Delete_Day_Plan()
                    , () => Delete_Day_Sublink()
                    );
            }
            catch (Exception ex)
            {
                // Logged without setting m_Failed, so the batch goes on to the downloads.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("==异步方式下载==", ex);
            }

        }

        /// <summary>
        /// 根据开始时间，结束时间，以及过滤天数，查询需要下载的日期列表
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        /// <param name="aDay"></param>
        /// <param name="forceDownload">强制下载</param>
        /// <returns></returns>
        private Dictionary<DateTime, DateTime> GetDateList(DateTime aStartDate, DateTime aEndDate, int aDay, bool forceDownload)
        {
            // Returns the ranges still to download between two dates, with consecutive missing
            // days merged into start-to-end entries, or null if anything throws. A day counts as
            // done when any log row exists for it. Every caller here passes 0 for aDay, which
            // makes the day filter below inactive.
            try
            {
                Dictionary<DateTime, DateTime> result = new Dictionary<DateTime, DateTime>();

                //需要强制下载
                if (forceDownload)
                {
                    // A forced download bypasses the log and returns the arguments as one entry,
                    // times of day included.
                    result[aStartDate] = aEndDate;
                    return result;
                }

                List<DateTime> __DownloadDateList = new List<DateTime>();
                // Cut to midnight so the day loop steps through whole calendar days.
                DateTime __StartDate = new DateTime(aStartDate.Date.Year, aStartDate.Date.Month, aStartDate.Date.Day);
                DateTime __EndDate = new DateTime(aEndDate.Date.Year, aEndDate.Date.Month, aEndDate.Date.Day);

                //根据Day 过滤天数
                DateTime Day = __StartDate;
                // When aDay is nonzero, days after today minus aDay are queued whatever the log
                // says. When aDay is 0, Day stays at the start date and the test below is skipped.
                if (aDay != 0)
                {
                    Day = DateTime.Now.Date.AddDays(0 - aDay);
                    Day = new DateTime(Day.Date.Year, Day.Date.Month, Day.Date.Day);
                }

                Dictionary<DateTime, DateTime> __FinishList = new Dictionary<DateTime, DateTime>();
                Dictionary<DateTime, DateTime> __FinishListForAll = new Dictionary<DateTime, DateTime>();
                //读取本地已经下载的
                List<SqlWhere> where = new List<SqlWhere>();
                // The log is filtered on ReportDate with the raw arguments, times of day included.
                SqlWhere mSqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.LogRpt.GetWhereBetweenAnd(ESqlConnectionSign.And, "ReportDate", aStartDate, aEndDate);
                where.Add(mSqlWhere);
                // A separate DBHelper, outside any batch transaction, reads the log.
                DBHelper tmpDbHelper = new DBHelper(task.Key);

                List<MLogRpt> tmpLogList = BLogRpt.GetList(tmpDbHelper.Conn, where);

                if (tmpLogList != null && tmpLogList.Count > 0)
                {
                    foreach (var item in tmpLogList)
                    {
                        // Only the dates are kept. Status is not read, so any logged day counts as
                        // finished.
                        __FinishListForAll[item.ReportDate] = item.ReportDate;
                    }
                }


                //获取需要下载的日期
                for (var item = __StartDate; item <= __EndDate; item = item.AddDays(1))
                {
                    DateTime outItem = new DateTime();

                    if (!__FinishList.TryGetValue(item.Date, out outItem))
                    {
                        if (aDay != 0 && item > Day)
                        {
                            __DownloadDateList.Add(item);
                        }
                        else
                        {
                            // A day without a log row is queued, and a logged day is dropped. Days
                            // are queued in ascending order.
                            if (!__FinishListForAll.TryGetValue(item.Date, out outItem))
                            {
                                __DownloadDateList.Add(item);
                            }
                        }
                    }
                }

                result.Clear();

                //合并日期
                if (__DownloadDateList.Count > 0)
                {
                    // Merging walks the ascending day list and extends the current run while the
                    // gap from the previous day is at most one day. Example: missing days 3-1,
                    // 3-2, 3-5 and 3-6 give {3-1: 3-2, 3-5: 3-6}. At 3-5 the gap from 3-2 is three
                    // days, so 3-1..3-2 is stored and a new run starts.
                    DateTime tmpStart = __DownloadDateList[0];
                    DateTime tmpEnd = __DownloadDateList[0];
                    for (int i = 1; i < __DownloadDateList.Count; i++)
                    {
                        DateTime tmpDateTime = __DownloadDateList[i];
                        if ((tmpDateTime - tmpEnd).Days <= 1)
                        {
                            tmpEnd = __DownloadDateList[i];
                        }
                        else
                        {
                            // A run is stored when a gap closes it.
                            result[tmpStart] = tmpEnd;
                            tmpStart = tmpDateTime;
                            tmpEnd = tmpDateTime;
                        }
                    }
                    // Stores the last open run, which the loop never closes. A single missing day
                    // gives an entry whose start and end are equal.
                    if (tmpEnd >= tmpStart)
                    {
                        result[tmpStart] = tmpEnd;
                    }

                }

                // An empty dictionary means every day is logged, and Download then skips DownLoad.
                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Null on failure; the null checks in Download skip that list.
                return null;
            }
        }
        #endregion
    }
}
