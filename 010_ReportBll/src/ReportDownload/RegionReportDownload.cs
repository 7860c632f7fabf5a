/*
 * Downloads an account's region report from the 360 report API and writes it into the account's
 * report database. StartMission first limits the requested range to the last 90 days. It then
 * splits off today when the range ends today and hands date ranges to Download. Download takes the
 * account's writer lock, opens one transaction on a shared connection and clears today's stored
 * rows. For each range it fetches PC and Mobile data in parallel: today's data through the
 * realtime calls, and older days through DownloadRegionDate, which asks only for days not yet
 * stored. Every fetched page goes through InsertOrUpdateData, which takes _WriteLock before it
 * touches the shared connection. A cancel or any write exception rolls back the whole transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Report.Bll.Log;
using Pro.Common;
using Report.Model;
using Report.Model.CommEnum;
using Report.Model.Common;
using Report.Model.ReportDB;
using Report.Model.SQL.Model;
using Pro.QH360API.Services;
using Pro.QH360API.Common;
using ReportRequest = Pro.QH360API.Model.Request.ReportRequest;
using ReportResponse = Pro.QH360API.Model.Response.ReportResponse;
using Report.Bll.ReportDownload.Report;
using System.Threading.Tasks;

namespace Report.Bll.ReportDownload
{
    /// <summary>
    /// 地域报告下载
    /// </summary> 
    public class RegionReportDownload
    {
        #region Member Fileds

        /// <summary>
        /// 360账户的认证头文件
        /// </summary>
        private Pro.QH360API.Common.APIAuthHeader authHeader;
        /// <summary>
        /// TaskCommand
        /// </summary>
        private TaskCommand taskCommand;
        /// <summary>
        /// DBCon 增删改
        /// </summary>
        private DbConnection _Conn;
        /// <summary>
        /// 账户的DBKey
        /// </summary>
        private DBKey key;
        /// <summary>
        /// ReportService
        /// </summary>
        private ReportService _ReportService = null;
        /// <summary>
        /// 进度条-总进度
        /// </summary>
        private int JDMaxValue = 0;
        /// <summary>
        /// 默认值-传值
        /// </summary>
        private string _MrJTJ = "";
        /// <summary>
        /// 下载条数
        /// </summary>
        private int CurrentDownValue = 0;
        /// <summary>
        /// 共享连接写入锁
        /// </summary>
        private readonly object _WriteLock = new object();
        /// <summary>
        /// 写入失败
        /// </summary>
        private volatile bool _WriteFailed;
        #endregion

        #region Construction

        /// <summary>
        /// RegionReportDownload
        /// </summary>
        /// <param name="taskCommand"></param>
        public RegionReportDownload(TaskCommand taskCommand = null)
        {
            // Fallback plan and group name that GetRegion uses when neither the API item nor the
            // editor database supplies one.
            _MrJTJ = Name.Default;
            #region Init Config
            try
            {
                // If taskCommand is null, reading Key throws and the catch below logs it. In that
                // case, and on the null-key return, authHeader, key and _ReportService all stay
                // unset.
                DBKey _key = taskCommand.Key;
                if (_key == null)
                {
                    BllLog.Bll.Print.Error(Name._28208);
                    return;
                }
                this.taskCommand = taskCommand;
                this.authHeader = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(_key.Key);
                // The report DB key is built from the auth header's accountID, not from the task's
                // key. Locks, connections, queries and the group lookup in GetRegion all use it.
                this.key = new DBKey() { DBType = EDBType.Report, Key = this.authHeader.accountID };

                // Shared by both realtime methods and their parallel page calls, while
                // DownloadRegionDate creates its own service for each range.
                _ReportService = new ReportService(this.authHeader);
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(Name._28209 + ex);
            }
            #endregion
        }

        #endregion

        #region Methods

        /// <summary>
        /// 开始下载(从startDate到endDate,如果startDate和endDate之间有连续区间存在数据库中，则不再请求网络)
        /// </summary>
        /// <param name="aStartdate">开始时间</param>
        /// <param name="aEnddate">结束时间</param>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                // Worked example: start 100 days ago gives 100 + 1 = 101 > 90. If the end is 10
                // days ago (11 ≤ 90), the start moves to 89 days ago. If the end is also older
                // than 90 days, nothing is downloaded.
                DateTime tmpStartDate = aStartdate;

                //设置正确更新日期
                if ((DateTime.Now.Date - aStartdate.Date).Days + 1 > 90)
                {
                    if ((DateTime.Now.Date - aEnddate.Date).Days + 1 > 90)
                    {
                        return;
                    }
                    else
                    {
                        // AddDays on Now keeps the current time of day; Download only compares
                        // dates, so the time part does not matter there.
                        tmpStartDate = DateTime.Now.AddDays(-89);
                    }
                }

                DateTime nowDate = DateTime.Now;

                // Three cases: the range ends before today, it is today only, or it runs from an
                // earlier day through today.
                if (aEnddate.Date != nowDate.Date)//结束日期不是当天
                {
                    Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>() { { tmpStartDate, aEnddate } };
                    if (dicDate != null && dicDate.Count > 0)
                    {
                        Download(dicDate);
                    }
                    else
                    {
                        return;
                    }
                }
                else//结束日期是当天
                {
                    if (tmpStartDate.Date == nowDate.Date)//开始日期也是当天
                    {
                        Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>();
                        dicDate[tmpStartDate] = aEnddate;
                        Download(dicDate);
                    }
                    else
                    {
                        // Example: start 3 days ago and end today gives two entries, {3 days ago →
                        // yesterday} and {today → today}. Download sends the second entry to the
                        // realtime calls.
                        Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>() { { tmpStartDate, aEnddate.AddDays(-1) } };
                        dicDate[aEnddate] = aEnddate;
                        Download(dicDate);
                    }
                }
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 按日期段下载
        /// </summary>
        public void Download(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                // Passes interval 0 and forwards only a non-empty result, so nothing is locked or
                // downloaded when ReportHelper.GetDate returns null or no ranges.
                Dictionary<DateTime, DateTime> dicDate = ReportHelper.GetDate(key, aStartdate, aEnddate, 0);

                if (dicDate != null && dicDate.Count > 0)
                {
                    Download(dicDate);
                }
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="aDicDate">下载日期，最大范围是接口日期范围</param>
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            // Checked before the lock is taken, so a cancelled task never opens a connection or
            // transaction.
            if (taskCommand.IsCancel || taskCommand.IsComplate)
            {
                return;
            }

            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }

            //锁定
            BLLManager.BLLFactory.DBManager.DBLock.AcquireWriter(this.key);

            DbTransaction trans;
            try
            {
                // _Conn is a field because InsertOrUpdateData and DeleteData use it from parallel
                // worker threads. _WriteLock keeps those writes from overlapping.
                this._Conn = BLLManager.BLLFactory.DBManager.DbCon.GetConn(this.key);

                trans = _Conn.BeginTransaction();
                // Reset at the start of each run; page writers set it from any thread, and the
                // commit decision below reads it.
                _WriteFailed = false;
            }
            catch
            {
                BLLManager.BLLFactory.DBManager.DBLock.ReleaseWriter(this.key);
                throw;
            }

            try
            {
                // Runs after the transaction starts and on the same connection, before any new
                // rows are written, so this run's today rows are not deleted.
                DeleteData();//先删除（今天）

                // Progress runs against a fixed total of 8. Each DownloadRegionDate call adds 1 in
                // its finally, so one historical range reports 2 of 8. The realtime path adds
                // nothing.
                JDMaxValue = 8;
                CurrentDownValue = 0;

                // One ReportDay replace command is created for the run and reused for every day
                // row written below.
                DbCommand comm = BLLManager.BLLFactory.ReportDay.GetReplaceCommand(_Conn);

                foreach (var date in aDicDate)
                {
                    DateTime _StartDate = date.Key;
                    DateTime _EndDate = date.Value;

                    // Only an entry that both starts and ends today uses the realtime calls. An
                    // entry that starts today but ends on another day falls through to the ranged
                    // download.
                    if (_StartDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                    {
                        if (_EndDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                        {
                            // PC and Mobile run at the same time; Parallel.Invoke returns only
                            // after both finish, and both write through InsertOrUpdateData under
                            // _WriteLock.
                            Parallel.Invoke(
                                () => DownloadRegionNow_PC(),
                                () => DownloadRegionNow_Mobile()
                                );
                            continue;
                        }
                    }

                    // Both device downloads have finished when Invoke returns. That means the
                    // ReportDay writes below run on _Conn without any other thread writing, which
                    // is why they skip _WriteLock.
                    Parallel.Invoke(
                        () => DownloadRegion_PC(_StartDate, _EndDate),
                        () => DownloadRegion_Mobile(_StartDate, _EndDate)
                        );

                    // Writes two ReportDay rows per day, with RType 2 and 1. A range of 3 days
                    // executes the command 6 times.
                    for (DateTime tmpdate = _StartDate.Date; tmpdate <= _EndDate.Date; tmpdate = tmpdate.AddDays(1))
                    {
                        foreach (MReportDay reportDay in new List<MReportDay>()
                        {
                            new MReportDay(){RDateTime=tmpdate,RType=2},
                            new MReportDay(){RDateTime=tmpdate,RType=1}
                        })
                        {

                            BLLManager.BLLFactory.ReportDay.SetParameter(comm, reportDay);

                            comm.ExecuteNonQuery();
                        }
                    }
                }

                // A cancel or a failed write during download rolls back everything, so a partial
                // set of pages is never committed.
                if (taskCommand.IsCancel || taskCommand.IsComplate || _WriteFailed)
                {
                    trans.Rollback();
                    return;
                }
                else
                {
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the caller only sees that no data was
                // committed.
                trans.Rollback();
                BllLog.Bll.Print.Error(ex);
            }
            finally
            {
                //释放
                BLLManager.BLLFactory.DBManager.DBLock.ReleaseWriter(this.key);
            }
        }
        /// <summary>
        /// 查询时间
        /// </summary>
        /// <param name="key">快车账户DBKey</param>
        /// <param name="aStartdate">开始日期</param>
        /// <param name="aEnddate">结束日期</param>
        /// <param name="aDateInterval">接口时间范围</param>
        /// <param name="iDevice">设备类型</param>
        /// <returns>key是起始日期，value是终止日期</returns>
        private Dictionary<DateTime, DateTime> QueryTime_List(DBKey key, DateTime aStartdate, DateTime aEnddate, int aDateInterval, DeviceType iDevice)
        {
            try
            {
                // Returns the days between aStartdate and aEnddate that have no stored region row
                // for iDevice, merged into ranges of consecutive days (start as key, end as
                // value).
                Dictionary<DateTime, DateTime> dicRet = new Dictionary<DateTime, DateTime>();

                List<DateTime> aSearhDateList = new List<DateTime>();

                // Drops the time of day so the loop below steps through whole calendar days.
                DateTime dStartDate = new DateTime(aStartdate.Date.Year, aStartdate.Date.Month, aStartdate.Date.Day);
                DateTime dEndDate = new DateTime(aEnddate.Date.Year, aEnddate.Date.Month, aEnddate.Date.Day);
                DateTime dInitDate = dStartDate;

                // With a non-zero interval, every day after today minus that many days is
                // re-fetched whether or not it is stored. DownloadRegionDate passes 0, so there
                // only missing days count.
                if (aDateInterval != 0)
                {
                    dInitDate = DateTime.Now.Date.AddDays(0 - aDateInterval);
                    dInitDate = new DateTime(dInitDate.Date.Year, dInitDate.Date.Month, dInitDate.Date.Day);
                }

                Dictionary<DateTime, DateTime> dicDateinDB = new Dictionary<DateTime, DateTime>();
                Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>();

                // Asks the region table for RDATE values only, between the raw start and end and
                // limited to this device type.
                List<SqlWhere> lstWheres = new List<SqlWhere>();
                SqlWhere sqlWhere1 = BLLManager.BLLFactory.AccountRegion.GetWhereBetweenAnd(Model.SQL.Enum.ESqlConnectionSign.And, ReportDataConfigKeys.RDATE, aStartdate, aEnddate);
                lstWheres.Add(sqlWhere1);
                SqlWhere sqlWhere2 = BLLManager.BLLFactory.AccountRegion.GetWhereEqual(Model.SQL.Enum.ESqlConnectionSign.And, ReportDataConfigKeys.RTYPE, (short)iDevice);
                lstWheres.Add(sqlWhere2);
                List<MAccountRegion> lstAccountRegion = RegionReport.BAccountRegion.GetList(key,
                    lstWheres, null, null, new SqlColumn[] { new SqlColumn() { ColumnName = ReportDataConfigKeys.RDATE } });
                if (lstAccountRegion != null && lstAccountRegion.Count > 0)
                {
                    foreach (var aRd in lstAccountRegion)
                    {
                        // Used as a set of stored days; duplicate dates from several rows just
                        // overwrite one entry.
                        dicDateinDB[aRd.RDate] = aRd.RDate;
                    }
                }

                for (DateTime dTmp = dStartDate; dTmp <= dEndDate; dTmp = dTmp.AddDays(1))
                {
                    DateTime dv = new DateTime();

                    if (dicDate.TryGetValue(dTmp.Date, out dv))
                    {
                        continue;
                    }
                    else
                    {
                        // A day is queued either because it is inside the forced re-fetch window
                        // or because no stored row has that date.
                        if (aDateInterval != 0 && dTmp > dInitDate)
                        {
                            aSearhDateList.Add(dTmp);
                        }
                        else
                        {
                            if (!dicDateinDB.TryGetValue(dTmp.Date, out dv))
                            {
                                aSearhDateList.Add(dTmp);
                            }
                        }
                    }
                }

                dicRet.Clear();
                if (aSearhDateList.Count > 0)
                {
                    // Merges queued days into runs. Example: missing days 1, 2, 3 and 5 give {1 →
                    // 3, 5 → 5}. A gap greater than one day closes the current run and starts a
                    // new one.
                    DateTime aDateKey = aSearhDateList[0];
                    DateTime aDateValue = aSearhDateList[0];

                    for (int i = 1; i < aSearhDateList.Count; i++)
                    {
                        DateTime aDate = aSearhDateList[i];

                        if ((aDate - aDateValue).Days <= 1)
                        {
                            aDateValue = aSearhDateList[i];
                        }
                        else
                        {
                            dicRet[aDateKey] = aDateValue;
                            aDateKey = aDate;
                            aDateValue = aDate;
                        }
                    }

                    // Adds the run that is still open when the loop ends; with one queued day this
                    // is the only entry.
                    if (aDateValue >= aDateKey)
                    {
                        dicRet[aDateKey] = aDateValue;
                    }
                }

                return dicRet;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
                // A null return makes Parallel.ForEach in DownloadRegionDate throw. Its catch logs
                // the error, so that device downloads nothing for the range.
                return null;
            }
        }
        /// <summary>
        /// 请求多天 PC地域报表
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束时间</param>
        public void DownloadRegion_PC(DateTime aStartDate, DateTime aEndDate)
        {
            // DeviceType is the local type stored in rows and queries; ReportDeviceType is the
            // value sent to the API.
            DownloadRegionDate(DeviceType.PC, ReportDeviceType.PC, aStartDate, aEndDate);
        }
        /// <summary>
        /// 请求多天 Mobile地域报表
        /// </summary>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">结束时间</param>
        public void DownloadRegion_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            DownloadRegionDate(DeviceType.Mobile, ReportDeviceType.Mobile, aStartDate, aEndDate);
        }
        /// <summary>
        /// 下载当天PC的地域报告
        /// </summary>
        public void DownloadRegionNow_PC()
        {
            try
            {
                // Returns before any API call when the task is already cancelled or complete.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                ReportRequest.RegionNowCountType regionNowCountType = new ReportRequest.RegionNowCountType();
                regionNowCountType.type = ReportDeviceType.PC.ToString();
                regionNowCountType.level = ReportLevel.account.ToString();
                ReportResponse.ReportCountType reportCountType;
                // First asks for the page count of today's account-level PC data; the count and
                // page requests must use the same type and level.
                APIResult result = _ReportService.regionNowCount(regionNowCountType, out reportCountType);
                // A failed count or a count of zero pages ends the method without writing;
                // short-circuiting means reportCountType is read only after a successful status.
                if (result.Status == ResultStatus.Success && reportCountType.totalPage > 0)
                {
                    List<int> lstPages = new List<int>() { };
                    // API pages are numbered from 1 through totalPage inclusive; 3 pages give the
                    // list 1, 2, 3.
                    for (int i = 1; i <= reportCountType.totalPage; i++)
                    {
                        lstPages.Add(i);
                    }

                    // Pages are fetched concurrently through the shared _ReportService and may be
                    // written in any order.
                    Parallel.ForEach(lstPages, (page) =>
                    {
                        try
                        {
                            ReportRequest.RegionNowType regionNowType = new ReportRequest.RegionNowType();
                            regionNowType.level = ReportLevel.account.ToString();
                            regionNowType.type = ReportDeviceType.PC.ToString();
                            regionNowType.page = page;
                            ReportResponse.RegionType regionResponse;
                            APIResult pageResult = _ReportService.regionNow(regionNowType, out regionResponse);
                            if (pageResult.Status == ResultStatus.Success)
                            {
                                if (regionResponse != null)
                                {
                                    if (regionResponse.regionList != null && regionResponse.regionList.Count > 0)
                                    {
                                        // Return only ends this page's lambda; other pages still
                                        // check the flag on their own.
                                        if (taskCommand.IsCancel || taskCommand.IsComplate)
                                        {
                                            return;
                                        }
                                        InsertOrUpdateData(DeviceType.PC, regionResponse.regionList);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed page is logged and does not set _WriteFailed, so the
                            // remaining pages can still be committed.
                            BllLog.Bll.Print.Error(ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Catches failures of the count call and of Parallel.ForEach itself.
                BllLog.Bll.Print.Error(Name._28210, ex);
            }
        }
        /// <summary>
        /// 下载当天Mobile的地域报告
        /// </summary>
        public void DownloadRegionNow_Mobile()
        {
            // Same flow as DownloadRegionNow_PC, with Mobile in both the API type and the stored
            // device type.
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                ReportRequest.RegionNowCountType regionNowCountType = new ReportRequest.RegionNowCountType();
                regionNowCountType.type = ReportDeviceType.Mobile.ToString();
                regionNowCountType.level = ReportLevel.account.ToString();
                ReportResponse.ReportCountType reportCountType;
                APIResult result = _ReportService.regionNowCount(regionNowCountType, out reportCountType);
                if (result.Status == ResultStatus.Success && reportCountType.totalPage > 0)
                {
                    List<int> lstPages = new List<int>() { };
                    for (int i = 1; i <= reportCountType.totalPage; i++)
                    {
                        lstPages.Add(i);
                    }

                    // Mobile pages run concurrently and share _ReportService with any PC pages
                    // running at the same moment.
                    Parallel.ForEach(lstPages, (page) =>
                    {
                        try
                        {
                            ReportRequest.RegionNowType regionNowType = new ReportRequest.RegionNowType();
                            regionNowType.level = ReportLevel.account.ToString();
                            regionNowType.type = ReportDeviceType.Mobile.ToString();
                            regionNowType.page = page;
                            ReportResponse.RegionType regionResponse;
                            APIResult pageResult = _ReportService.regionNow(regionNowType, out regionResponse);
                            if (pageResult.Status == ResultStatus.Success)
                            {
                                if (regionResponse != null)
                                {
                                    if (regionResponse.regionList != null && regionResponse.regionList.Count > 0)
                                    {
                                        // Checked again after the network call, because
                                        // cancellation can happen while a page is in flight.
                                        if (taskCommand.IsCancel || taskCommand.IsComplate)
                                        {
                                            return;
                                        }
                                        InsertOrUpdateData(DeviceType.Mobile, regionResponse.regionList);
                                    }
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
                BllLog.Bll.Print.Error(Name._28210, ex);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// 补全基础信息，插入数据
        /// </summary>
        /// <param name="aDeviceType"></param>
        /// <param name="aData"></param>
        private void InsertOrUpdateData(DeviceType aDeviceType, List<ReportResponse.RegionItem> aData)
        {
            try
            {
                // Returns before creating a command or writing anything if the task was cancelled.
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }

                DbCommand comm;
                // Each call gets its own replace command. It is created under the lock because
                // _Conn is shared by all page threads.
                lock (_WriteLock)
                {
                    comm = BLLManager.BLLFactory.AccountRegion.GetReplaceCommand(_Conn);
                }

                //根据key去重
                List<ReportResponse.RegionItem> todayData = new List<ReportResponse.RegionItem>();
                // Items with the same region, campaign, group and short date form one group, and
                // only the first item of each group is written. Two rows for the same region and
                // group on one day become one row.
                foreach (var item in aData.GroupBy(o => o.regionId.ToString() + o.campaignId.ToString() + o.groupId.ToString() + o.date.ToShortDateString()).ToList())
                {
                    List<ReportResponse.RegionItem> aCampaignDataList = item.ToList();
                    todayData.Add(aCampaignDataList[0]);
                }
                //写入去重后的数据
                foreach (var item in todayData)
                {
                    // Checked per row, so a cancel stops mid-page. Download then sees the cancel
                    // flag and rolls back.
                    if (taskCommand.IsCancel || taskCommand.IsComplate)
                    {
                        return;
                    }

                    // A null from GetRegion (null item or a failed lookup) skips that row without
                    // marking a failure.
                    MAccountRegion aRegion = GetRegion(aDeviceType, item);
                    if (aRegion != null)
                    {
                        // Setting parameters and executing stay in one lock, so another thread
                        // cannot run a command on the shared connection between the two steps.
                        lock (_WriteLock)
                        {
                            BLLManager.BLLFactory.AccountRegion.SetParameter(comm, aRegion);

                            BLLManager.BLLFactory.AccountRegion.ExecuteNonQuery(comm);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while writing a page flags the run. Download then rolls back the
                // whole transaction instead of committing a partial set of pages.
                _WriteFailed = true;
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// 根据RegionItem补全数据
        /// </summary>
        private MAccountRegion GetRegion(DeviceType aDeviceType, ReportResponse.RegionItem item)
        {
            try
            {
                if (item == null)
                {
                    return null;
                }

                MAccountRegion aRegion = new MAccountRegion();
                aRegion.RegionID = item.regionId;

                // Only the region ID is stored; the name is left empty.
                aRegion.RegionName = "";
                aRegion.PlanID = item.campaignId;
                aRegion.PlanName = item.campaignName;
                aRegion.GroupID = item.groupId;
                aRegion.GroupName = item.groupName;
                aRegion.RDate = item.date;
                // Rows dated today are stored under the date converted from Name._28211 instead of
                // the real date. DeleteData uses that same value, so the next run clears them
                // before writing fresh ones.
                if (aRegion.RDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    aRegion.RDate = Pro.Common.MyConvert.ToDateTime(Name._28211, "");
                }
                // The stored device type comes from the item's own type field, not from
                // aDeviceType.
                aRegion.RType = (short)BCommons.BCommon.ConvertToDeviceType(item.type);
                aRegion.RCost = item.totalCost;
                aRegion.RImpression = item.views;
                aRegion.RClick = item.clicks;
                // Both ratios guard against zero divisors and store 0 instead. For CTR, 3 clicks
                // and 200 views give 0.015, which is multiplied by MyTools.CtrMultiples and
                // truncated toward zero into a long.
                aRegion.RCpc = item.clicks == 0 ? 0 : item.totalCost / item.clicks;
                aRegion.RCtr = item.views == 0 ? 0 : (long)(item.clicks / (decimal)(item.views) * Pro.Common.MyTools.CtrMultiples);

                // If either name is missing, both are replaced together: first from the editor
                // database's group record, else with the _MrJTJ fallback.
                if (string.IsNullOrEmpty(aRegion.PlanName) || string.IsNullOrEmpty(aRegion.GroupName))
                {
                    // key.Key holds the auth header's accountID, converted to long for the group
                    // lookup by group ID.
                    var mGroup = EditorDBHelper.GetMGroupByID(Pro.Common.MyConvert.ToLong(key.Key), aRegion.GroupID);
                    if (mGroup != null)
                    {
                        aRegion.PlanName = mGroup.PlanName;
                        aRegion.GroupName = mGroup.GroupName;
                    }
                    else
                    {
                        aRegion.PlanName = _MrJTJ;
                        aRegion.GroupName = _MrJTJ;
                    }
                }

                return aRegion;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
                // Errors are logged and turned into null, which InsertOrUpdateData skips.
                return null;
            }
        }
        /// <summary>
        /// 删除数据（今天）
        /// </summary>
        private void DeleteData()
        {
            try
            {
                //删除脏数据
                List<SqlWhere> sqlwheres = new List<SqlWhere>();
                // Deletes rows whose RDATE equals the same converted Name._28211 value that
                // GetRegion gives today's rows. It runs on the shared connection opened in
                // Download.
                SqlWhere sqlWhere1 = BLLManager.BLLFactory.AccountRegion.GetWhereEqual(Model.SQL.Enum.ESqlConnectionSign.And, ReportDataConfigKeys.RDATE, Pro.Common.MyConvert.ToDateTime(Name._28211, ""));
                sqlwheres.Add(sqlWhere1);
                DbCommand comm3 = BLLManager.BLLFactory.AccountRegion.GetDeleteCommand(_Conn, sqlwheres);
                BLLManager.BLLFactory.AccountRegion.ExecuteNonQuery(comm3);
            }
            catch (Exception ex)
            {
                // A failed delete is logged only; the download goes on and _WriteFailed is not
                // set.
                BllLog.Bll.Print.Error(ex);
            }
        }
        /// <summary>
        /// 下载指定日期段PC或Mobile的报告
        /// </summary>
        /// <param name="deviceType">本地设备类型</param>
        /// <param name="reportDeviceType">接口设备类型</param>
        private void DownloadRegionDate(DeviceType deviceType, ReportDeviceType reportDeviceType, DateTime qsTime, DateTime jsTime)
        {
            try
            {
                // A single-entry dictionary, so the loop runs once and dic ends up holding the
                // missing-day ranges for qsTime to jsTime.
                Dictionary<DateTime, DateTime> dicDate = new Dictionary<DateTime, DateTime>() { { qsTime, jsTime } };
                Dictionary<DateTime, DateTime> dic = new Dictionary<DateTime, DateTime>();
                foreach (var item in dicDate)
                {
                    // Only days with no stored row for this device are requested, so already
                    // stored history is not downloaded again.
                    dic = QueryTime_List(key, item.Key, item.Value, 0, deviceType);
                }

                // Each missing range runs on its own worker. The two checks inside return for that
                // range only.
                Parallel.ForEach(dic, (date) =>
                  {
                      if (authHeader == null)
                      {
                          return;
                      }
                      if (taskCommand.IsCancel || taskCommand.IsComplate)
                      {
                          return;
                      }

                      // Each range gets its own ReportService built from the same auth header,
                      // instead of sharing the instance field.
                      ReportService _ReportService = new ReportService(authHeader);
                      ReportRequest.RegionCountType region = new ReportRequest.RegionCountType();
                      // Both request dates use DATE_FORMAT_HandleData; the page requests below
                      // repeat the same dates, type and level as this count request.
                      region.startDate = date.Key.ToString(ReportDataConfigKeys.DATE_FORMAT_HandleData);
                      region.endDate = date.Value.ToString(ReportDataConfigKeys.DATE_FORMAT_HandleData);
                      region.type = reportDeviceType.ToString();
                      region.level = ReportLevel.account.ToString();

                      ReportResponse.ReportCountType reportCountType;
                      APIResult result = _ReportService.regionCount(region, out reportCountType);
                      // Pages are requested only when the count succeeds and reports at least one
                      // page; numbering starts at 1.
                      if (result.Status == ResultStatus.Success && reportCountType.totalPage > 0)
                      {
                          List<int> lstPages = new List<int>() { };
                          for (int i = 1; i <= reportCountType.totalPage; i++)
                          {
                              lstPages.Add(i);
                          }
                          // Pages within a range also run in parallel, so writes from several
                          // ranges and pages interleave under _WriteLock.
                          Parallel.ForEach(lstPages, (_page) =>
                            {
                                try
                                {
                                    ReportRequest.RegionType region2 = new ReportRequest.RegionType();
                                    region2.startDate = date.Key.ToString(ReportDataConfigKeys.DATE_FORMAT_HandleData);
                                    region2.endDate = date.Value.ToString(ReportDataConfigKeys.DATE_FORMAT_HandleData);
                                    region2.type = reportDeviceType.ToString();
                                    region2.level = ReportLevel.account.ToString();
                                    region2.page = _page;
                                    ReportResponse.RegionType regionResponse;
                                    APIResult pageResult = _ReportService.region(region2, out regionResponse);
                                    if (pageResult.Status == ResultStatus.Success)
                                    {
                                        if (regionResponse != null)
                                        {
                                            if (regionResponse.regionList != null && regionResponse.regionList.Count > 0)
                                            {
                                                // No cancel check here; InsertOrUpdateData checks
                                                // before and during its writes.
                                                InsertOrUpdateData(deviceType, regionResponse.regionList);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    BllLog.Bll.Print.Error(ex);
                                }
                            });
                      }
                  });
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
            finally
            {
                // Runs even after an error, so progress always advances. PC and Mobile each add 1,
                // reporting for example 1 then 2 of the total of 8.
                CurrentDownValue = CurrentDownValue + 1;
                taskCommand.ReportValue(CurrentDownValue, JDMaxValue, null);
            }
        }
        #endregion
    }
}
