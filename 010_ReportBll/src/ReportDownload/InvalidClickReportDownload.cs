/*
 * Downloads invalid-click report data for one account from the report service, for PC and mobile,
 * and writes it to the account's report database inside one transaction. The date-pair entry
 * points clamp the requested range to the last 90 days and split today off, then pass a
 * start-to-end map to Download(Dictionary). That method takes the account's writer lock, clears
 * rows stored under today's marker date, and runs the PC and mobile downloads in parallel. Ranged
 * downloads first ask DownloadBothDateRepeate which days have no stored rows, then fetch page
 * counts and pages in parallel. Each non-empty page goes to SaveInvalidClickList, which writes
 * under a lock on the shared connection; a failed save or a cancellation leads to rollback instead
 * of commit.
 */
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.ReportRequest;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Report.Model;
using Report.Model.Common;
using Report.Model.CommEnum;
using Report.Model.SQL.Enum;
using Report.Model.SQL.Model;
using Pro.QH360API.Services;
using Report.Bll.BLLManager;
using Report.Bll.Log;
using Pro.Common;
using Pro.QH360API.Model.Response.ReportResponse;
using Report.Model.ReportDB;

namespace Report.Bll.ReportDownload
{
    public class InvalidClickReportDownload
    {
        /// <summary>
        /// Built from the task key in the constructor. Every service call depends on it, and so
        /// does the null check in the ranged downloads.
        /// </summary>
        private APIAuthHeader authHeader;
        /// <summary>
        /// Checked for IsCancel/IsComplate before and during each stage. It also receives progress
        /// through ReportValue.
        /// </summary>
        private TaskCommand task;
        /// <summary>
        /// Opened once per Download(Dictionary) call and shared by all parallel workers.
        /// SaveInvalidClickList holds m_SaveLock while using it, so commands on this connection
        /// never run at the same time.
        /// </summary>
        private DbConnection m_Conn;
        /// <summary>
        /// Account-scoped key used for the writer lock, for getting the connection and for the
        /// query of already stored dates.
        /// </summary>
        private DBKey m_PKDBKey;
        /// <summary>
        /// Used by the today downloads. The ranged downloads create their own service for each date
        /// range.
        /// </summary>
        private ReportService _ReportService;
        /// <summary>
        /// Progress denominator. Download(Dictionary) sets it before each run.
        /// </summary>
        private int totalCount;
        /// <summary>
        /// Incremented once per ranged PC or mobile download, in that method's finally block.
        /// </summary>
        private int processedCount = 0;
        /// <summary>
        /// Guards the whole body of SaveInvalidClickList, which may be called from many page
        /// workers at once.
        /// </summary>
        private readonly object m_SaveLock = new object();
        /// <summary>
        /// Volatile so that a flag set by a worker thread after a failed save is seen when
        /// Download(Dictionary) chooses between commit and rollback.
        /// </summary>
        private volatile bool m_SaveFailed;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="taskCommand"></param>
        public InvalidClickReportDownload(TaskCommand taskCommand = null)
        {
            try
            {
                var tkey = taskCommand.Key;
                // A task without a key is logged and the constructor returns early. In that case
                // task, authHeader, m_PKDBKey and _ReportService all stay null.
                if (tkey == null)
                {
                    BllLog.Bll.Print.Error("未获取到帐户ID的相关信息！");
                    return;
                }

                task = taskCommand;
                // The database key below is built from this header's account ID, so the header
                // lookup must succeed first.
                authHeader = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(tkey.Key);//权限信息
                m_PKDBKey = new DBKey { DBType = EDBType.Report, Key = authHeader.accountID };//主键信息
                _ReportService = new ReportService(authHeader);
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error("InvalidClickReportDownload 构造函数：" + e);
            }
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="aStartdate"></param>
        /// <param name="aEnddate"></param>
        public void Download(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                //1
                DateTime teadDate = aStartdate;

                // Counts the days from the start date to today, both ends included. Example: a
                // start 100 days ago gives 101 > 90. If the end is also beyond the window, the
                // request is dropped. Otherwise the start moves to 89 days before now, a 90-day
                // window including today. That new start keeps the current time of day rather than
                // midnight.
                if ((DateTime.Now.Date - aStartdate.Date).Days + 1 > 90)
                {
                    if ((DateTime.Now.Date - aEnddate.Date).Days + 1 > 90)
                    {
                        return;
                    }

                    teadDate = DateTime.Now.AddDays(-89);
                }

                //2
                DateTime today = DateTime.Now;
                // A range that ends before today goes out as one pair. A range that ends today is
                // split, because today's data comes from the separate "now" endpoints.
                if (aEnddate.Date != today.Date)
                {
                    Dictionary<DateTime, DateTime> dateDic = new Dictionary<DateTime, DateTime>() 
                                                  {
                                                      {teadDate, aEnddate}
                                                  };

                    if (dateDic != null && dateDic.Count > 0)
                    {
                        Download(dateDic);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // When start and end are both today, the result is a single today-to-today
                    // pair. Download(Dictionary) recognizes it by comparing short date strings and
                    // routes it to the now downloads.
                    if (teadDate.Date == today.Date)
                    {
                        Dictionary<DateTime, DateTime> dateDic = new Dictionary<DateTime, DateTime>();
                        dateDic.Add(teadDate, aEnddate);

                        Download(dateDic);
                    }
                    else
                    {
                        // Otherwise the history part ends yesterday and today gets its own pair.
                        // Example: start on the 1st and end today, the 5th, gives {1st→4th,
                        // 5th→5th}.
                        Dictionary<DateTime, DateTime> dateDic = new Dictionary<DateTime, DateTime>()
                                       {
                                          {teadDate, aEnddate.AddDays(-1)}
                                       };
                        dateDic[aEnddate] = aEnddate;

                        Download(dateDic);
                    }
                }
            }
            catch (Exception ee)
            {
                // Exceptions are logged and not rethrown, so callers get no failure signal.
                BllLog.Bll.Print.Error(ee);
            }
        }

        /// <summary>
        /// 启动任务
        /// </summary>
        /// <param name="aStartdate"></param>
        /// <param name="aEnddate"></param>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            // Same 90-day clamping and today split as Download(DateTime, DateTime), step for step,
            // ending in the same Download(Dictionary) calls.
            try
            {
                //1
                DateTime teadDate = aStartdate;

                if ((DateTime.Now.Date - aStartdate.Date).Days + 1 > 90)
                {
                    if ((DateTime.Now.Date - aEnddate.Date).Days + 1 > 90)
                    {
                        return;
                    }

                    teadDate = DateTime.Now.AddDays(-89);
                }

                //2
                DateTime today = DateTime.Now;
                if (aEnddate.Date != today.Date)
                {

                    Dictionary<DateTime, DateTime> dateDic = new Dictionary<DateTime, DateTime>() 
                                                  {
                                                      {teadDate, aEnddate}
                                                  };

                    if (dateDic != null && dateDic.Count > 0)
                    {
                        Download(dateDic);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    if (teadDate.Date == today.Date)
                    {
                        Dictionary<DateTime, DateTime> dateDic = new Dictionary<DateTime, DateTime>();
                        dateDic.Add(teadDate, aEnddate);

                        Download(dateDic);
                    }
                    else
                    {
                        Dictionary<DateTime, DateTime> dateDic = new Dictionary<DateTime, DateTime>()
                                       {
                                          {teadDate, aEnddate.AddDays(-1)}
                                       };
                        dateDic[aEnddate] = aEnddate;

                        Download(dateDic);
                    }
                }
            }
            catch (Exception ee)
            {
                BllLog.Bll.Print.Error(ee);
            }
        }

        /// <summary>
        /// 多时间下载
        /// </summary>
        /// <param name="aDicDate"></param>
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            // Returns before the writer lock is taken, so a cancelled or completed task touches no
            // database state.
            if (task.IsCancel || task.IsComplate) return;

            if (aDicDate == null || aDicDate.Count == 0) return;

            //加锁
            BLLFactory.DBManager.DBLock.AcquireWriter(m_PKDBKey);

            // Declared outside the try so the catch can roll back. It stays null if getting the
            // connection fails, and the catch then only logs.
            DbTransaction useTransaction = null;

            try
            {
                //获取数据库连接
                m_Conn = BLLFactory.DBManager.DbCon.GetConn(m_PKDBKey);

                //开启事务
                useTransaction = m_Conn.BeginTransaction();

                //清空当天非法点击数据
                Delete_InvalidClick();

                // Each ranged PC or mobile download reports once, so one historical pair moves
                // progress to 2 of 8. Today's downloads report nothing.
                totalCount = 8;

                processedCount = 0;

                // Reset per run, so a failure from an earlier call on this instance cannot force a
                // rollback now.
                m_SaveFailed = false;

                //获取非法点击的Command
                DbCommand InvalidClickCommand = BLLFactory.ReportDay.GetReplaceCommand(m_Conn);

                // Pairs are processed one after another. Only the two device downloads inside a
                // pair run in parallel.
                foreach (KeyValuePair<DateTime, DateTime> dateItem in aDicDate)
                {
                    DateTime _StartDate = dateItem.Key;
                    DateTime _EndDate = dateItem.Value;

                    // ToShortDateString comparison ignores the time of day. Today-only pairs use
                    // the now endpoints, which take no dates, and skip the ReportDay rows below.
                    if (_StartDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()) && _EndDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                    {
                        //下载当天非法点击数据  电脑 
                        Parallel.Invoke(() => DownloadInvalidClickNow_PC(),
                            () => DownloadInvalidClickNow_Mobile()
                        );

                        continue;
                    }
                    //下载非法点击数据  电脑 
                    Parallel.Invoke(() => DownloadInvalidClick_PC(_StartDate, _EndDate),
                        () => DownloadInvalidClick_Mobile(_StartDate, _EndDate)
                    );

                    // Writes one ReportDay row per day and device, so a 3-day pair gives 6
                    // executions. These rows are written for every day in the pair, including days
                    // DownloadBothDateRepeate found already stored.
                    for (DateTime day = _StartDate.Date; day <= _EndDate.Date; day = day.AddDays(1))
                    {
                        foreach (var model in new MReportDay[] { new MReportDay() { RDateTime = day, RType = (int)DeviceType.PC }, new MReportDay() { RDateTime = day, RType = (int)DeviceType.Mobile } })
                        {
                            //以下设置添加到数据库
                            BLLFactory.ReportDay.SetParameter(InvalidClickCommand, model);
                            InvalidClickCommand.ExecuteNonQuery();
                        }
                    }
                }

                // Rolls back if the task was cancelled or completed during the run, or if any
                // worker's save set m_SaveFailed. Otherwise the run is committed.
                if (task.IsCancel || task.IsComplate || m_SaveFailed) { useTransaction.Rollback(); return; }

                useTransaction.Commit();
            }
            catch (Exception ee)
            {
                // An exception after the transaction started rolls it back before logging. The
                // exception is not rethrown.
                if (useTransaction != null) useTransaction.Rollback();
                BllLog.Bll.Print.Error(ee);
            }
            finally
            {
                // The finally runs on every exit after the lock is taken, including the early
                // rollback return, so the account's writer lock is released.
                BLLFactory.DBManager.DBLock.ReleaseWriter(m_PKDBKey);
            }
        }

     
        /// <summary>
        /// Download_InvalidClick_PC
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadInvalidClick_PC(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                //分割成多个日期
                Dictionary<DateTime, DateTime> tempDatePair = new Dictionary<DateTime, DateTime>();

                // The single range is wrapped in a one-entry map, and the loop runs once.
                // tempDatePair ends up holding DownloadBothDateRepeate's runs of days with no
                // stored PC rows. If that call returns null, Parallel.ForEach throws
                // ArgumentNullException; the outer catch logs it and the finally still reports
                // progress.
                Dictionary<DateTime, DateTime> dateSpan = new Dictionary<DateTime, DateTime>();
                dateSpan.Add(aStartDate, aEndDate);

                foreach (KeyValuePair<DateTime, DateTime> dateItem in dateSpan)
                {
                    tempDatePair = DownloadBothDateRepeate(m_PKDBKey, dateItem.Key, dateItem.Value, 0, DeviceType.PC);
                }

                // Each missing run of days is fetched concurrently.
                Parallel.ForEach(tempDatePair, new ParallelOptions { }, date =>
                {
                    if (authHeader == null) return;

                    // Checked once per range. Pages already in flight are not stopped here;
                    // SaveInvalidClickList checks again before writing.
                    if (task.IsCancel || task.IsComplate) return;

                    // This local service shadows the _ReportService field, and all pages of this
                    // range share it.
                    ReportService _ReportService = new ReportService(authHeader);

                    InvalidClickCountType _InvalidClickCountType = new InvalidClickCountType();
                    _InvalidClickCountType.startDate = date.Key.ToString(MyTools.FormatData);
                    _InvalidClickCountType.endDate = date.Value.ToString(MyTools.FormatData);
                    _InvalidClickCountType.type = ReportDeviceType.PC.ToString();

                    ReportCountType _ReportCountType;
                    // The count call supplies totalPage, and pages are numbered from 1. For
                    // example, totalPage 3 gives requests for pages 1, 2 and 3, all in parallel. A
                    // failed count call skips the range without setting m_SaveFailed.
                    if (_ReportService.invalidClickCount(_InvalidClickCountType, out _ReportCountType).Status == ResultStatus.Success)
                    {
                        if (_ReportCountType.totalPage > 0)
                        {
                            List<int> PageSorces = new List<int>();
                            for (int i = 1; i <= _ReportCountType.totalPage; i++)
                            {
                                PageSorces.Add(i);
                            }

                            Parallel.ForEach(PageSorces, new ParallelOptions { }, _page =>
                            {
                                // Each page has its own try, so a failing page is logged and does
                                // not stop the other pages or set m_SaveFailed.
                                try
                                {

                                    Pro.QH360API.Model.Request.ReportRequest.InvalidClickType _InvalidClickType = new Pro.QH360API.Model.Request.ReportRequest.InvalidClickType();
                                    _InvalidClickType.startDate = date.Key.ToString(MyTools.FormatData);
                                    _InvalidClickType.endDate = date.Value.ToString(MyTools.FormatData);
                                    _InvalidClickType.type = ReportDeviceType.PC.ToString();
                                    _InvalidClickType.page = _page;

                                    Pro.QH360API.Model.Response.ReportResponse.InvalidClickType _InvalidClickReport;
                                    if (_ReportService.invalidClick(_InvalidClickType, out _InvalidClickReport).Status == ResultStatus.Success)
                                    {
                                        // Null or empty result lists are not passed on to the
                                        // save.
                                        if (_InvalidClickReport != null && _InvalidClickReport.invalidClickList != null && _InvalidClickReport.invalidClickList.Count > 0)
                                        {
                                            SaveInvalidClickList(DeviceType.PC, _InvalidClickReport.invalidClickList);
                                        }
                                    }
                                }
                                catch (Exception ee)
                                {
                                    BllLog.Bll.Print.Error(ee);
                                }
                            });
                        }
                    }
                });
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error(e);
            }
            finally
            {
                // Runs whether the download succeeded or not, so progress moves by one for this
                // device and range.
                processedCount++;

                task.ReportValue(processedCount, totalCount);
            }
        }

        /// <summary>
        /// DownloadInvalidClick_Mobile
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadInvalidClick_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Same flow as DownloadInvalidClick_PC, but the missing-day query and the saved rows
            // use DeviceType.Mobile, and the requests use the mobile report type.
            try
            {
                //分割成多个日期
                Dictionary<DateTime, DateTime> tempDatePair = new Dictionary<DateTime, DateTime>();

                Dictionary<DateTime, DateTime> dateSpan = new Dictionary<DateTime, DateTime>();
                dateSpan.Add(aStartDate, aEndDate);

                foreach (KeyValuePair<DateTime, DateTime> dateItem in dateSpan)
                {
                    tempDatePair = DownloadBothDateRepeate(m_PKDBKey, dateItem.Key, dateItem.Value, 0, DeviceType.Mobile);
                }

                Parallel.ForEach(tempDatePair, new ParallelOptions { }, date =>
                {
                    if (authHeader == null) return;

                    if (task.IsCancel || task.IsComplate) return;

                    ReportService _ReportService = new ReportService(authHeader);
                    InvalidClickCountType _InvalidClickCountType = new InvalidClickCountType();
                    _InvalidClickCountType.startDate = date.Key.ToString(MyTools.FormatData);
                    _InvalidClickCountType.endDate = date.Value.ToString(MyTools.FormatData);
                    _InvalidClickCountType.type = ReportDeviceType.Mobile.ToString();

                    ReportCountType _ReportCountType;
                    if (_ReportService.invalidClickCount(_InvalidClickCountType, out _ReportCountType).Status == ResultStatus.Success)
                    {
                        if (_ReportCountType.totalPage > 0)
                        {
                            List<int> PageSorces = new List<int>();
                            for (int i = 1; i <= _ReportCountType.totalPage; i++)
                            {
                                PageSorces.Add(i);
                            }

                            Parallel.ForEach(PageSorces, new ParallelOptions { }, _page =>
                            {
                                try
                                {
                                    Pro.QH360API.Model.Request.ReportRequest.InvalidClickType _InvalidClickType = new Pro.QH360API.Model.Request.ReportRequest.InvalidClickType();
                                    _InvalidClickType.startDate = date.Key.ToString(MyTools.FormatData);
                                    _InvalidClickType.endDate = date.Value.ToString(MyTools.FormatData);
                                    _InvalidClickType.type = ReportDeviceType.Mobile.ToString();
                                    _InvalidClickType.page = _page;

                                    Pro.QH360API.Model.Response.ReportResponse.InvalidClickType _InvalidClickReport;
                                    if (_ReportService.invalidClick(_InvalidClickType, out _InvalidClickReport).Status == ResultStatus.Success)
                                    {
                                        if (_InvalidClickReport != null && _InvalidClickReport.invalidClickList != null && _InvalidClickReport.invalidClickList.Count > 0)
                                        {
                                            SaveInvalidClickList(DeviceType.Mobile, _InvalidClickReport.invalidClickList);
                                        }
                                    }
                                }
                                catch (Exception ee)
                                {
                                    BllLog.Bll.Print.Error(ee);
                                }
                            });
                        }
                    }
                });
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error(e);
            }
            finally
            {
                processedCount++;

                task.ReportValue(processedCount, totalCount);
            }

        }

        //当天数据下载  电脑
        public void DownloadInvalidClickNow_PC()
        {
            // Today's PC data: no dates are sent, and the now count and page calls are used with
            // the shared _ReportService field. Unlike the ranged downloads, this method reports no
            // progress and does not consult DownloadBothDateRepeate, so today is fetched on every
            // run. Download(Dictionary) has already cleared rows stored under today's marker date.
            try
            {
                if (task.IsCancel || task.IsComplate) return;

                InvalidClickNowCountType _InvalidClickCountType = new InvalidClickNowCountType();
                _InvalidClickCountType.type = ReportDeviceType.PC.ToString();

                ReportCountType _ReportCountType;
                // If the count call fails, today's PC data is left unfetched and no failure is
                // flagged.
                if (_ReportService.invalidClickNowCount(_InvalidClickCountType, out _ReportCountType).Status == ResultStatus.Success)
                {
                    if (_ReportCountType.totalPage > 0)
                    {
                        List<int> PageSorce = new List<int>();
                        for (int i = 1; i <= _ReportCountType.totalPage; i++)
                        {
                            PageSorce.Add(i);
                        }

                        // Pages are fetched in parallel, and each non-empty page is saved as PC
                        // rows.
                        Parallel.ForEach(PageSorce, new ParallelOptions { }, _page =>
                        {

                            try
                            {
                                InvalidClickNowType _InvalidClickType = new InvalidClickNowType();
                                _InvalidClickType.type = ReportDeviceType.PC.ToString();
                                _InvalidClickType.page = _page;

                                Pro.QH360API.Model.Response.ReportResponse.InvalidClickType _InvalidClickReport;
                                if (_ReportService.invalidClickNow(_InvalidClickType, out _InvalidClickReport).Status == ResultStatus.Success)
                                {
                                    if (_InvalidClickReport != null && _InvalidClickReport.invalidClickList != null && _InvalidClickReport.invalidClickList.Count > 0)
                                    {
                                        SaveInvalidClickList(DeviceType.PC, _InvalidClickReport.invalidClickList);
                                    }
                                }
                            }
                            catch (Exception ee)
                            {
                                BllLog.Bll.Print.Error(ee);
                            }
                        });


                    }
                }
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error("DownloadInvalidClickNow_PC", e);
            }
        }
        //当天数据下载  移动
        public void DownloadInvalidClickNow_Mobile()
        {
            // Mobile counterpart of DownloadInvalidClickNow_PC, with the same flow and the mobile
            // report type.
            try
            {
                if (task.IsCancel || task.IsComplate) return;

                InvalidClickNowCountType _InvalidClickCountType = new InvalidClickNowCountType();
                _InvalidClickCountType.type = ReportDeviceType.Mobile.ToString();

                ReportCountType _ReportCountType;
                if (_ReportService.invalidClickNowCount(_InvalidClickCountType, out _ReportCountType).Status == ResultStatus.Success)
                {
                    if (_ReportCountType.totalPage > 0)
                    {
                        List<int> PageSorce = new List<int>();
                        for (int i = 1; i <= _ReportCountType.totalPage; i++)
                        {
                            PageSorce.Add(i);
                        }

                        Parallel.ForEach(PageSorce, new ParallelOptions { }, _page =>
                        {

                            try
                            {
                                InvalidClickNowType _InvalidClickType = new InvalidClickNowType();
                                _InvalidClickType.type = ReportDeviceType.Mobile.ToString();
                                _InvalidClickType.page = _page;

                                Pro.QH360API.Model.Response.ReportResponse.InvalidClickType _InvalidClickReport;
                                if (_ReportService.invalidClickNow(_InvalidClickType, out _InvalidClickReport).Status == ResultStatus.Success)
                                {
                                    if (_InvalidClickReport != null && _InvalidClickReport.invalidClickList != null && _InvalidClickReport.invalidClickList.Count > 0)
                                    {
                                        SaveInvalidClickList(DeviceType.Mobile, _InvalidClickReport.invalidClickList);
                                    }
                                }
                            }
                            catch (Exception ee)
                            {
                                BllLog.Bll.Print.Error(ee);
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error("DownloadInvalidClickNow_PC", e);
            }
        }


        /// <summary>
        /// 保存无效点击数据
        /// </summary>
        /// <param name="_devType"></param>
        /// <param name="tempInvalidClickList"></param>
        void SaveInvalidClickList(DeviceType _devType, List<InvalidClickItem> tempInvalidClickList)
        {
            // The lock statement's body is the whole try, early returns included, so saves run one
            // at a time on the shared m_Conn.
            lock (m_SaveLock)
            try
            {
                // Cancellation returns without error and leaves m_SaveFailed false.
                // Download(Dictionary) then makes its own cancel check and rolls back.
                if (task.IsCancel || task.IsComplate) return;

                // A fresh replace command is built for each call, on the connection opened by
                // Download(Dictionary).
                DbCommand InvalidClickCommand = BLLFactory.InvalidClick.GetReplaceCommand(m_Conn);

                List<InvalidClickItem> ModelList = new List<InvalidClickItem>();

                // Keeps only the first item for each key formed by joining campaignId, groupId and
                // the short date string. Later items with the same key in this page are dropped;
                // items repeated across pages each reach the command.
                foreach (var tempGroupItem in tempInvalidClickList.GroupBy(a => a.campaignId.ToString() + a.groupId.ToString() + a.date.ToShortDateString()).ToList())
                {
                    var kwList = tempGroupItem.ToList();
                    ModelList.Add(kwList[0]);
                }

                foreach (var invalidClickItem in ModelList)
                {
                    // Checked per row, so a cancel in the middle of a page stops further writes.
                    if (task.IsCancel || task.IsComplate) return;

                    MInvalidClick extCampaignModel = ConvertModel(_devType, invalidClickItem);

                    // Items whose conversion failed are skipped and do not count as a failed save.
                    if (extCampaignModel == null) continue;

                    BLLFactory.InvalidClick.SetParameter(InvalidClickCommand, extCampaignModel);
                    BLLFactory.InvalidClick.ExecuteNonQuery(InvalidClickCommand);
                }
            }
            catch (Exception e)
            {
                // Any exception here, for example from executing the command, flags the run so
                // Download(Dictionary) rolls back instead of committing.
                m_SaveFailed = true;
                BllLog.Bll.Print.Error(e);
            }
        }

        /// <summary>
        /// 转换下载数据
        /// </summary>
        /// <param name="invalidClickItem"></param>
        /// <returns></returns>
        private MInvalidClick ConvertModel(DeviceType _devType, InvalidClickItem invalidClickItem)
        {
            try
            {
                if (invalidClickItem == null) return null;

                MInvalidClick extAdGroupModel = new MInvalidClick();
                extAdGroupModel.PlanID = invalidClickItem.campaignId;//计划id
                extAdGroupModel.PlanName = invalidClickItem.campaignName;//计划名称
                extAdGroupModel.GroupID = invalidClickItem.groupId;//推广组id
                extAdGroupModel.GroupName = invalidClickItem.groupName;//推广组名称
                extAdGroupModel.RDate = invalidClickItem.date;//某天
                // Rows dated today are stored under MyConvert.ToDateTime("") instead of their
                // date. Delete_InvalidClick filters on the result of the same call, so each run
                // clears and rewrites them, provided that call returns the same value each time.
                if (extAdGroupModel.RDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString())) extAdGroupModel.RDate = MyConvert.ToDateTime("");
                extAdGroupModel.RType = (short)_devType;//设备类型
                extAdGroupModel.Clicks = invalidClickItem.clicks;
                extAdGroupModel.InvalidClicks = invalidClickItem.invalidClicks;
                extAdGroupModel.InvalidCost = invalidClickItem.invalidCost;
                // Decimal division keeps the fraction before scaling. Example: 3 invalid clicks
                // out of 40 gives 0.075 times MyTools.CtrMultiples, and the cast to long drops any
                // remainder. Zero clicks yields 0 instead of a division by zero.
                extAdGroupModel.InvalidCtr = invalidClickItem.clicks == 0 ? 0 : (long)((decimal)invalidClickItem.invalidClicks / invalidClickItem.clicks * MyTools.CtrMultiples);

                return extAdGroupModel;
            }
            catch (Exception e)
            {
                // Conversion errors are logged and returned as null, which SaveInvalidClickList
                // skips.
                BllLog.Bll.Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 下载非重叠的日期数据
        /// </summary>
        Dictionary<DateTime, DateTime> DownloadBothDateRepeate(DBKey _PKDBKey, DateTime _TeadDate, DateTime _EndDate, int _IntervalDay, DeviceType _devType)
        {
            // Returns the days in the range that have no stored rows for the device, merged into
            // runs of consecutive days as start-to-end pairs. Returns null if anything throws.
            try
            {
                Dictionary<DateTime, DateTime> _RepeateDate = new Dictionary<DateTime, DateTime>();

                List<DateTime> noExistDate = new List<DateTime>();

                // Drops the time of day, so the day loop below steps from midnight to midnight.
                DateTime _StartDate = new DateTime(_TeadDate.Date.Year, _TeadDate.Date.Month, _TeadDate.Day);
                DateTime _EndDatetime = new DateTime(_EndDate.Date.Year, _EndDate.Date.Month, _EndDate.Day);

                DateTime _Now = _StartDate;
                // Both calls in this class pass 0, so _Now stays the start date and this branch is
                // not taken. A non-zero value would make days after today minus that many days
                // count as missing even when stored.
                if (_IntervalDay != 0)
                {
                    _Now = DateTime.Now.Date.AddDays(0 - _IntervalDay);
                    _Now = new DateTime(_Now.Date.Year, _Now.Date.Month, _Now.Date.Day);
                }

                //读取历史数据
                Dictionary<DateTime, DateTime> nowExistDate = new Dictionary<DateTime, DateTime>();
                // beforExistDate collects dates already in the database. nowExistDate above is
                // never filled, so its lookup below always misses.
                Dictionary<DateTime, DateTime> beforExistDate = new Dictionary<DateTime, DateTime>();

                List<SqlWhere> _ListWhere = new List<SqlWhere>();

                // The query uses the original arguments, not the midnight copies, plus an equality
                // filter on the device type.
                SqlWhere WhereBetweenAnd = BLLFactory.InvalidClick.GetWhereBetweenAnd(ESqlConnectionSign.And, "RDate", _TeadDate, _EndDate);
                _ListWhere.Add(WhereBetweenAnd);

                SqlWhere WhereEqual = BLLFactory.InvalidClick.GetWhereEqual(ESqlConnectionSign.And, "RType", (short)_devType);
                _ListWhere.Add(WhereEqual);

                // Only RDate is selected. A day counts as stored only if some row's RDate equals
                // that midnight value exactly.
                List<MInvalidClick> _Model = Bll.InvalidClickReport.BInvalidClick.GetList(_PKDBKey, _ListWhere, null, null, new SqlColumn { ColumnName = "RDate" });
                if (_Model != null && _Model.Count > 0)
                {
                    foreach (var _Item in _Model)
                    {
                        beforExistDate[_Item.RDate] = _Item.RDate;
                    }
                }

                // Example: for a range from the 1st to the 6th with rows stored only for the 4th
                // and 5th, this loop puts the 1st, 2nd, 3rd and 6th into noExistDate.
                for (DateTime day = _StartDate; day <= _EndDatetime; day = day.AddDays(1))
                {
                    DateTime returnDate = new DateTime();
                    if (!nowExistDate.TryGetValue(day.Date, out returnDate))
                    {
                        if (_IntervalDay != 0 && day > _Now)
                        {
                            noExistDate.Add(day);
                        }
                        else
                        {
                            if (!beforExistDate.TryGetValue(day.Date, out returnDate))
                            {
                                noExistDate.Add(day);
                            }
                        }
                    }
                }

                //合并日期时间段 文件是按照查询时间存放数据的
                _RepeateDate.Clear();
                if (noExistDate.Count > 0)
                {
                    DateTime tempStartDate = noExistDate[0];
                    DateTime tempEndDate = noExistDate[0];

                    for (int i = 1; i < noExistDate.Count; i++)
                    {
                        var itemDate = noExistDate[i];

                        // A day at most one day after the current run's end extends the run; a
                        // larger gap closes it. Continuing the example, the 1st to 3rd form one
                        // run and the 6th starts another, giving {1st→3rd, 6th→6th}.
                        if ((itemDate - tempEndDate).Days <= 1)
                        {
                            //相邻
                            tempEndDate = noExistDate[i];
                        }
                        else
                        {
                            // 不相邻
                            _RepeateDate[tempStartDate] = tempEndDate;
                            tempStartDate = itemDate;
                            tempEndDate = itemDate;
                        }
                    }

                    // Closes the last open run, which the loop itself never writes.
                    if (tempEndDate >= tempStartDate) _RepeateDate[tempStartDate] = tempEndDate;
                }

                return _RepeateDate;
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 清空当天无效点击数据
        /// </summary>
        private void Delete_InvalidClick()
        {
            // Runs on m_Conn on every Download(Dictionary) call, before any saving. It deletes
            // rows whose RDate equals MyConvert.ToDateTime(""), the value ConvertModel stores for
            // today's rows. Errors are only logged, and the download continues.
            try
            {
                List<SqlWhere> _ListWhereAll = new List<SqlWhere>();

                var where11 = BLLFactory.InvalidClick.GetWhereEqual(ESqlConnectionSign.And, "RDate", MyConvert.ToDateTime(""));
                _ListWhereAll.Add(where11);

                var delCmd = BLLFactory.InvalidClick.GetDeleteCommand(m_Conn, _ListWhereAll);
                BLLFactory.InvalidClick.ExecuteNonQuery(delCmd);
            }
            catch (Exception e)
            {
                BllLog.Bll.Print.Error(e);
            }
        }

    }
}
