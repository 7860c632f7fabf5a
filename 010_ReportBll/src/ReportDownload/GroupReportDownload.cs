/*
 * Downloads ad-group performance reports for PC and Mobile from a remote report service and writes
 * them into a per-account report database. StartMission limits the requested range to the last 90
 * days and splits off today, then Download takes the account's writer lock, opens one transaction
 * and first deletes the previous real-time rows, which are stored under the 1900-01-01 placeholder
 * date. Each dated range is fetched for both devices in parallel: a count call gives the page
 * total, the pages are fetched in parallel, and each page's rows go through DownloadGroup, which
 * serializes writes on the shared connection. Today alone is fetched through the real-time
 * endpoints, and GetDbEntity stores those rows under the placeholder date. The transaction commits
 * at the end unless the command was cancelled or completed, or a row write failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pro.QH360API.Services;
using Pro.QH360API.Common;
using Report.Model.Common;
using Report.Bll.Log;
using Report.Model;
using Report.Model.ReportDB;
using Pro.QH360API.Model.Response.ReportResponse;
using Report.Bll.GroupReport;
using System.Data.Common;
using Pro.QH360API.Model.Request.ReportRequest;
using Pro.Common;
using Report.Model.CommEnum;
using Report.Model.SQL.Model;
using Report.Model.SQL.Enum;
using System.Threading.Tasks;

namespace Report.Bll.ReportDownload
{
    /// <summary>
    /// 获取推广计划报告
    /// </summary>
    public class GroupReportDownload : Report.IReportManager
    {
        /// <summary>
        /// 报告失败处理
        /// </summary>
        public event Action<APIResult, DeviceType, ReportOrCount> APIFailureCallBack;

        /// <summary>
        /// Supplies the cancel and complete flags checked before each step, and receives progress
        /// through ReportValue.
        /// </summary>
        private TaskCommand mCommand;
        /// <summary>
        /// Opened by Download and shared by every page worker, which touch it only inside mConLock.
        /// </summary>
        private DbConnection mCon;
        /// <summary>
        /// Serializes all row writes from parallel page workers onto the single connection and
        /// transaction.
        /// </summary>
        private readonly object mConLock = new object();
        /// <summary>
        /// Set by any worker whose write throws and read after all fetches to choose rollback;
        /// volatile so that read sees writes from worker threads. Download resets it on each call.
        /// </summary>
        private volatile bool mSaveFailed;
        
        /// <summary>
        /// Database key built from the session's account ID; it also keys the writer lock taken in
        /// Download.
        /// </summary>
        private DBKey mQH360Key = null;

        /// <summary>
        /// API
        /// </summary>
        ReportService mRSService = null;

        /// <summary>
        /// Denominator passed to ReportValue; Download sets it.
        /// </summary>
        private int mTotalCount;
        private APIAuthHeader mQH360Session;
        /// <summary>
        /// Numerator passed to ReportValue; each dated PC or Mobile fetch adds one step when it
        /// ends.
        /// </summary>
        private int mStatus;

        /// <summary>
        /// 初始化,为下载做基本参数的准备
        /// </summary>
        /// <param name="aCommand"></param>
        public GroupReportDownload(TaskCommand aCommand)
        {
            // A null command key is only logged, and every field then stays null.
            try
            {
                DBKey key = aCommand.Key;
                if (key == null)
                {
                    BllLog.Bll.Print.Error(Ci18n.Langlanguage.BLL_ReportDownload_GroupReport_DownloadError);
                    return;
                }
                mCommand = aCommand;
                // The report database key comes from the account ID of the session looked up by
                // the command key, not from the command key itself.
                mQH360Session = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(key.Key);
                mQH360Key = new DBKey() { DBType = EDBType.Report, Key = mQH360Session.accountID };
                mRSService = new ReportService(mQH360Session);
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(Ci18n.Langlanguage.BLL_ReportDownload_GroupReport_DownloadError + ex);
            }
        }


        #region 开始执行
        /// <summary>
        /// 开始执行
        /// </summary>
        /// <param name="aStartdate"></param>
        /// <param name="aEnddate"></param>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                //判断是否所选日期都不在有效范围内
                DateTime StartDate = aStartdate;
                // The current day counts as day 1. A start 100 days back gives 100 + 1 = 101,
                // which is over 90, so the end date is then tested the same way.
                if ((DateTime.Now.Date - aStartdate.Date).Days + 1 > 90)
                {
                    if ((DateTime.Now.Date - aEnddate.Date).Days + 1 > 90)
                    {
                        // Both ends are older than the 90-day window, so nothing is downloaded.
                        return;
                    }
                    else
                    {
                        // Moves the start to 89 days back, so together with today the window is
                        // exactly 90 days. The time of day is kept here, but Download truncates
                        // it.
                        StartDate = DateTime.Now.AddDays(-89);
                    }
                }
                DateTime TempDate = DateTime.Now;
                Dictionary<DateTime, DateTime> TempDateDic = null;

                // An end date other than today gives one dated range from start to end.
                if (aEnddate.Date != TempDate.Date)
                {
                    TempDateDic = new Dictionary<DateTime, DateTime>() { { StartDate, aEnddate } };
                    if (TempDateDic != null && TempDateDic.Count > 0)
                    {
                        Download(TempDateDic);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // When start and end are both today, the single today-to-today entry is routed
                    // by Download to the real-time endpoints.
                    if (StartDate.Date == TempDate.Date)
                    {
                        TempDateDic = new Dictionary<DateTime, DateTime>();
                        TempDateDic[StartDate] = aEnddate;
                        Download(TempDateDic);
                    }
                    else
                    {
                        // A range ending today is split into a dated range ending yesterday plus a
                        // today-to-today entry. For example, a start 3 days back gives {3 days
                        // back: yesterday, today: today}.
                        TempDateDic = new Dictionary<DateTime, DateTime>() { { StartDate, aEnddate.AddDays(-1) } };
                        TempDateDic[aEnddate] = aEnddate;
                        Download(TempDateDic);
                    }
                }

                // Replaces the service with a new one bound to the same session once the download
                // has run.
                this.mRSService = new ReportService(this.mQH360Session);
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        #endregion

        #region 下载推广计划单元指定时间段的数据
        /// <summary>
        /// 下载推广计划单元指定时间段的数据
        /// </summary>
        /// <param name="aStartdate">开始日期</param>
        /// <param name="aEnddate">结束日期</param>
        public void Download(DateTime aStartdate, DateTime aEnddate)
        {
            try
            {
                // Only a non-empty result from the helper starts a download; a null or empty
                // result does nothing.
                Dictionary<DateTime, DateTime> dic = ReportHelper.GetDate(mQH360Key, aStartdate, aEnddate, 0);
                if (dic != null && dic.Count > 0)
                {
                    Download(dic);
                }
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        #endregion


        /// <summary>
        /// 下载推广组报告
        /// </summary>
        /// <param name="aDicDate"></param>
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            // Returns before the lock is taken, so a cancelled or completed command never blocks
            // other writers.
            if (mCommand.IsCancel || mCommand.IsComplate)
            {
                return;
            }
            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }
            //获取数据库访问权
            BLLManager.BLLFactory.DBManager.DBLock.AcquireWriter(mQH360Key);
            // The writer lock acquired just above is released in finally on every path, including
            // rollback and exceptions.
            DbTransaction dt = null;
            try
            {
                //获取数据库连接
                mCon = BLLManager.BLLFactory.DBManager.DbCon.GetConn(mQH360Key);
                //Reportday事物
                dt = mCon.BeginTransaction();
                // Cleared per call so that a failure from an earlier call cannot force a rollback
                // here.
                mSaveFailed = false;
                // Runs inside the new transaction, so a rollback restores the old real-time rows.
                // Its errors are only logged and do not set mSaveFailed.
                DeleteDatebase();

                // Each dated range adds two steps, one for PC and one for Mobile; the real-time
                // fetches report no progress.
                mTotalCount = 8;
                mStatus = 0;

                //dayReportStatistic
                DbCommand dbcomDayReportStatistic = BLLManager.BLLFactory.ReportDay.GetReplaceCommand(mCon);
                //循环开展推广组Group 报告下载
                foreach (KeyValuePair<DateTime, DateTime> date in aDicDate)
                {
                    DateTime sStart = date.Key;
                    DateTime sEnd = date.Value;
                    // Truncated to whole days so the comparisons and the per-day loop below work
                    // on dates only.
                    sStart = sStart.Date;
                    sEnd = sEnd.Date;
                    // Only an entry whose start and end are both today uses the real-time
                    // endpoints. A range that starts today and ends later falls through to the
                    // dated endpoints.
                    if (sStart.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                    {
                        if (sEnd.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                        {
                            Parallel.Invoke(() => { DownloadGroupNow_PC(); }, () =>
                            {
                                DownloadGroupNow_Mobile();
                            });

                            continue;
                        }
                    }

                    // Parallel.Invoke returns only after both device fetches finish, so all their
                    // rows are written before the day markers below.
                    Parallel.Invoke(() => { DownloadGroup_PC(sStart, sEnd); }, () => { DownloadGroup_Mobile(sStart, sEnd); });
                    // Writes two report-day rows per day, with RType 2 and 1, through a replace
                    // command; an inclusive 3-day range writes 6 rows.
                    while (sStart <= sEnd)
                    {
                        MReportDay[] nReportDay = new MReportDay[]
                            {
                                new MReportDay(){RDateTime = sStart, RType = 2},
                                new MReportDay(){RDateTime = sStart, RType = 1}
                            };

                        foreach (MReportDay item in nReportDay)
                        {
                            BLLManager.BLLFactory.ReportDay.SetParameter(dbcomDayReportStatistic, item);
                            dbcomDayReportStatistic.ExecuteNonQuery();
                        }

                        sStart = sStart.AddDays(1);
                    }
                }

                // A cancel, a completion or a failed write raised during the download throws away
                // every write from this call, markers included.
                if (mCommand.IsCancel || mCommand.IsComplate || mSaveFailed)
                {
                    // The markers and rows written in this call are discarded, but the writer lock
                    // is still released in finally.
                    dt.Rollback();

                    return;
                }

                dt.Commit();
            }
            catch (Exception ex)
            {
                // dt stays null when getting the connection or BeginTransaction threw, so there is
                // nothing to roll back.
                if (dt != null)
                {
                    dt.Rollback();
                }

                BllLog.Bll.Print.Error(ex);
            }
            finally
            {
                //释放权限
                BLLManager.BLLFactory.DBManager.DBLock.ReleaseWriter(mQH360Key);
            }
        }

        /// <summary>
        /// 下载计划组(PC)
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadGroup_PC(DateTime aStartDate, DateTime aEndDate)
        {
            // GetDate narrows the range to contiguous sub-ranges of days with no stored PC rows.
            // Each sub-range is processed in parallel: one count call, then its pages in parallel.
            try
            {
                //查询条件
                Dictionary<DateTime, DateTime> aDicDate = new Dictionary<DateTime, DateTime>();
                Parallel.ForEach(GetDate(mQH360Key, aStartDate, aEndDate, 0, DeviceType.PC), (date) =>
                {
                    // Checked per sub-range before any request; pages already running continue,
                    // and DownloadGroup checks again before writing.
                    if (mCommand.IsCancel || mCommand.IsComplate)
                    {
                        return;
                    }

                    GroupCountType aCondition = new GroupCountType();
                    aCondition.startDate = date.Key.ToString("yyyy-MM-dd");
                    aCondition.endDate = date.Value.ToString("yyyy-MM-dd");
                    aCondition.type = ReportDeviceType.PC.ToString();

                    ReportCountType aData;
                    // totalPage is read only after a successful status; a failed count or a zero
                    // total skips the sub-range.
                    if (this.mRSService.groupCount(aCondition, out aData).Status == ResultStatus.Success && aData.totalPage > 0)
                    {
                        List<int> pages = new List<int>();
                        // Pages are 1-based and inclusive; a totalPage of 3 gives [1, 2, 3].
                        for (int page = 1; page <= aData.totalPage; page++)
                        {
                            pages.Add(page);
                        }
                        Parallel.ForEach(pages, (_page) =>
                        {
                            try
                            {
                                Pro.QH360API.Model.Request.ReportRequest.GroupType aCondition_Group = new Pro.QH360API.Model.Request.ReportRequest.GroupType();
                                aCondition_Group.startDate = date.Key.ToString("yyyy-MM-dd");
                                aCondition_Group.endDate = date.Value.ToString("yyyy-MM-dd");
                                aCondition_Group.type = ReportDeviceType.PC.ToString();
                                aCondition_Group.page = _page;

                                Pro.QH360API.Model.Response.ReportResponse.GroupType aData_Group;
                                // A failed or empty page writes nothing and does not set
                                // mSaveFailed, so the transaction can still commit without it.
                                if (this.mRSService.group(aCondition_Group, out aData_Group).Status == ResultStatus.Success && aData_Group != null && aData_Group.groupList != null && aData_Group.groupList.Count > 0)
                                {
                                    DownloadGroup(DeviceType.PC, aData_Group.groupList);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failing page is logged and the other pages continue.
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
                // Runs even after an exception or a cancel, so each dated fetch counts as exactly
                // one step. The PC and Mobile fetches increment from separate threads.
                this.mStatus++;
                mCommand.ReportValue(this.mStatus, this.mTotalCount, null);
            }
        }

        /// <summary>
        /// 下载计划组(Mobile)
        /// </summary>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        public void DownloadGroup_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            try
            {
                //查询条件
                Dictionary<DateTime, DateTime> aDicDate = new Dictionary<DateTime, DateTime>();
                // Mirrors the PC path with the Mobile device type. GetDate filters on Mobile
                // RType, so missing days are found for each device separately.
                Parallel.ForEach(GetDate(mQH360Key, aStartDate, aEndDate, 0, DeviceType.Mobile), (date) =>
                {
                    if (mCommand.IsCancel || mCommand.IsComplate)
                    {
                        return;
                    }

                    GroupCountType aCondition = new GroupCountType();
                    aCondition.startDate = date.Key.ToString("yyyy-MM-dd");
                    aCondition.endDate = date.Value.ToString("yyyy-MM-dd");
                    aCondition.type = ReportDeviceType.Mobile.ToString();

                    ReportCountType aData;
                    // totalPage is read only after a successful status.
                    if (this.mRSService.groupCount(aCondition, out aData).Status == ResultStatus.Success && aData.totalPage > 0)
                    {
                        List<int> pages = new List<int>();
                        for (int page = 1; page <= aData.totalPage; page++)
                        {
                            pages.Add(page);
                        }
                        Parallel.ForEach(pages, (_page) =>
                        {
                            try
                            {
                                Pro.QH360API.Model.Request.ReportRequest.GroupType aCondition_Group = new Pro.QH360API.Model.Request.ReportRequest.GroupType();
                                aCondition_Group.startDate = date.Key.ToString("yyyy-MM-dd");
                                aCondition_Group.endDate = date.Value.ToString("yyyy-MM-dd");
                                aCondition_Group.type = ReportDeviceType.Mobile.ToString();
                                aCondition_Group.page = _page;

                                Pro.QH360API.Model.Response.ReportResponse.GroupType aData_Group;
                                if (this.mRSService.group(aCondition_Group, out aData_Group).Status == ResultStatus.Success && aData_Group != null && aData_Group.groupList != null && aData_Group.groupList.Count > 0)
                                {
                                    // Rows are stored with the Mobile device type, which
                                    // GetDbEntity writes into RType.
                                    DownloadGroup(DeviceType.Mobile, aData_Group.groupList);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failing page is logged and the other pages continue.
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
                // Counts one progress step whatever the outcome.
                this.mStatus++;
                mCommand.ReportValue(this.mStatus, this.mTotalCount, null);
            }
        }

        /// <summary>
        /// 下载实时计划组数据(PC)
        /// </summary>
        public void DownloadGroupNow_PC()
        {
            // Fetches today's PC rows from the real-time endpoints, which take no dates: a count
            // call gives the page total, then the pages are fetched in parallel into
            // DownloadGroup.
            try
            {
                if (mCommand.IsCancel || mCommand.IsComplate)
                {
                    return;
                }

                List<DateTime> aDicDate = new List<DateTime>();

                GroupNowCountType aCondition = new GroupNowCountType();
                aCondition.type = ReportDeviceType.PC.ToString();

                ReportCountType aData;
                // A failed count or a zero page total writes nothing.
                if (this.mRSService.groupNowCount(aCondition, out aData).Status == ResultStatus.Success && aData.totalPage > 0)
                {
                    List<int> pages = new List<int>();
                    for (int page = 1; page <= aData.totalPage; page++)
                    {
                        pages.Add(page);
                    }
                    Parallel.ForEach(pages, (_page) =>
                    {
                        try
                        {
                            GroupNowType aCondition_GroupNow = new GroupNowType();
                            aCondition_GroupNow.type = ReportDeviceType.PC.ToString();
                            aCondition_GroupNow.page = _page;
                            Pro.QH360API.Model.Response.ReportResponse.GroupType aData_GroupNow;
                            // Only a successful, non-empty page is written.
                            if (this.mRSService.groupNow(aCondition_GroupNow, out aData_GroupNow).Status == ResultStatus.Success && aData_GroupNow != null && aData_GroupNow.groupList != null && aData_GroupNow.groupList.Count > 0)
                            {
                                DownloadGroup(DeviceType.PC, aData_GroupNow.groupList);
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
                // Logs with the PC-specific real-time message.
                global::Report.Bll.Log.BllLog.Bll.Print.Error(Ci18n.Langlanguage.BLL_ReportDownload_GroupReport_GEC_PCError, ex);
            }
        }

        /// <summary>
        /// 下载实时计划日志(Mobile)
        /// </summary>
        public void DownloadGroupNow_Mobile()
        {
            // Mirrors DownloadGroupNow_PC with the Mobile device type.
            try
            {
                if (mCommand.IsCancel || mCommand.IsComplate)
                {
                    return;
                }

                List<DateTime> aDicDate = new List<DateTime>();

                GroupNowCountType aCondition = new GroupNowCountType();
                aCondition.type = ReportDeviceType.Mobile.ToString();

                ReportCountType aData;
                // A failed count or a zero page total writes nothing.
                if (this.mRSService.groupNowCount(aCondition, out aData).Status == ResultStatus.Success && aData.totalPage > 0)
                {
                    List<int> pages = new List<int>();
                    for (int page = 1; page <= aData.totalPage; page++)
                    {
                        pages.Add(page);
                    }
                    Parallel.ForEach(pages, (_page) =>
                    {
                        try
                        {
                            GroupNowType aCondition_GroupNow = new GroupNowType();
                            aCondition_GroupNow.type = ReportDeviceType.Mobile.ToString();
                            aCondition_GroupNow.page = _page;

                            Pro.QH360API.Model.Response.ReportResponse.GroupType aData_GroupNow;
                            if (this.mRSService.groupNow(aCondition_GroupNow, out aData_GroupNow).Status == ResultStatus.Success && aData_GroupNow != null && aData_GroupNow.groupList != null && aData_GroupNow.groupList.Count > 0)
                            {
                                DownloadGroup(DeviceType.Mobile, aData_GroupNow.groupList);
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
                // Logs with the Mobile-specific real-time message.
                global::Report.Bll.Log.BllLog.Bll.Print.Error(Ci18n.Langlanguage.BLL_ReportDownload_GroupReport_GEC_MobileError, ex);
            }
        }

        #region 下载报告
        /// <summary>
        /// 下载报告
        /// </summary>
        /// <param name="aDeviceType"></param>
        /// <param name="aData"></param>
        void DownloadGroup(DeviceType aDeviceType, List<GroupItem> aData)
        {
            // Converts one page of items and writes them with a replace command under mConLock,
            // inside the transaction that Download opened.
            try
            {
                if (mCommand.IsCancel || mCommand.IsComplate)
                {
                    return;
                }


                // Only one page is written at a time, because all workers share the same
                // connection and transaction.
                lock (mConLock)
                {
                    DbCommand commGroup = BLLManager.BLLFactory.Group.GetReplaceCommand(mCon);

                    #region 数据去解
                    //如果在同一天有两条相同记录.则剔除其中一条
                    List<GroupItem> nDataItems = aData.Where(((d1) => aData.Count(d2 => d2.campaignId == d1.campaignId && d2.groupId == d1.groupId && (d2.date - d1.date).Days == 0) > 1)).ToList();

                    List<GroupItem> nGroupItems = new List<GroupItem>();
                    // Items are grouped by campaign ID, group ID and date text, and the first item
                    // of each group is kept. This removes duplicates within this page only, not
                    // across pages.
                    List<IGrouping<string, GroupItem>> goupItems = aData.GroupBy(d => d.campaignId.ToString() + d.groupId.ToString() + d.date.ToShortDateString()).ToList();
                    foreach (IGrouping<string, GroupItem> item in goupItems)
                    {
                        List<GroupItem> nItems = item.ToList();

                        nGroupItems.Add(nItems[0]);
                    }
                    #endregion

                    foreach (GroupItem item in nGroupItems)
                    {
                        // Returning here leaves earlier rows in the transaction, but Download then
                        // rolls back because the same flag is set.
                        if (mCommand.IsCancel || mCommand.IsComplate)
                        {
                            return;
                        }

                        // A null entity means the conversion failed and was already logged; that
                        // row is skipped.
                        MGroup mEntity = GetDbEntity(aDeviceType, item);
                        if (mEntity != null)
                        {
                            BLLManager.BLLFactory.Group.SetParameter(commGroup, mEntity);
                            BLLManager.BLLFactory.Group.ExecuteNonQuery(commGroup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any write failure forces Download to roll back every write from the whole call.
                mSaveFailed = true;
                BllLog.Bll.Print.Error(ex);
            }
        }
        #endregion

        #region GetDbEntity
        /// <summary>
        /// 转换为数据库实体
        /// </summary>
        /// <param name="aDeviceType"></param>
        /// <param name="adata"></param>
        /// <returns></returns>
        MGroup GetDbEntity(DeviceType aDeviceType, GroupItem adata)
        {
            // Maps an API item to a database row; a null item or a conversion error returns null.
            try
            {
                if (adata == null)
                {
                    return null;
                }

                MGroup mPlan = new MGroup();
                mPlan.GroupID = adata.groupId;
                mPlan.GroupName = adata.groupName;
                mPlan.PlanID = adata.campaignId;
                mPlan.PlanName = adata.campaignName;
                mPlan.RDate = adata.date;
                // A row dated today is stored under the 1900-01-01 placeholder, which
                // DeleteDatebase clears at the start of the next Download. Rows for earlier days
                // keep their real date.
                if (mPlan.RDate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    mPlan.RDate = MyConvert.ToDateTime("1900-01-01", "");
                }
                // The DeviceType value is cast to short and stored as RType, which GetDate filters
                // on.
                mPlan.RType = (short)aDeviceType;
                mPlan.RCost = adata.totalCost;
                mPlan.RImpression = adata.views;
                mPlan.RClick = adata.clicks;
                // Cost per click is totalCost divided by clicks, or 0 with no clicks; a cost of 50
                // over 20 clicks gives 50 / 20.
                mPlan.RCpc = adata.clicks == 0 ? 0 : adata.totalCost / adata.clicks;
                // Click rate is clicks over views, computed as a decimal, multiplied by
                // CtrMultiples and truncated to long. For example, 3 clicks over 200 views gives
                // 0.015 times that multiple; with no views it is 0.
                mPlan.RCtr = adata.views == 0 ? 0 : (long)(adata.clicks / ((decimal)adata.views) * Pro.Common.MyTools.CtrMultiples);

                return mPlan;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);

                return null;
            }
        }
        #endregion

        #region 删除当前日志
        /// <summary>
        /// 删除当前日志
        /// </summary>
        void DeleteDatebase()
        {
            // Deletes every group row whose RDate equals the placeholder, on mCon, which Download
            // has just given a transaction. Errors are only logged.
            try
            {
                //GroupNow日志
                DateTime currTime = MyConvert.ToDateTime("1900-01-01", "");
                List<SqlWhere> wheres = new List<SqlWhere>();
                SqlWhere whereUrl = BLLManager.BLLFactory.Group.GetWhereEqual(ESqlConnectionSign.And, "RDate", currTime);
                wheres.Add(whereUrl);

                DbCommand dbcommD = BLLManager.BLLFactory.Group.GetDeleteCommand(mCon, wheres);
                BLLManager.BLLFactory.Group.ExecuteNonQuery(dbcommD);
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }
        #endregion

        #region 获取时间片段通用
        /// <summary>
        /// 获取时间片段通用
        /// </summary>
        /// <param name="aDBKey">数据库信息</param>
        /// <param name="aStartdate">开始时间</param>
        /// <param name="aEnddate">结束时间</param>
        /// <param name="aDay">倒退天数</param>
        /// <param name="aDeviceType">设备类型</param>
        /// <returns>最新的时间片段通用</returns>
        Dictionary<DateTime, DateTime> GetDate(DBKey aDBKey, DateTime aStartdate, DateTime aEnddate, int aDay, DeviceType aDeviceType)
        {
            // Returns contiguous date ranges within start and end that have no stored rows for the
            // given device. It returns null on error, which makes the caller's Parallel.ForEach
            // throw; the caller's catch then logs it.
            try
            {
                Dictionary<DateTime, DateTime> dirDate = new Dictionary<DateTime, DateTime>();
                List<DateTime> lstdate = new List<DateTime>();

                DateTime sStart = new DateTime(aStartdate.Date.Year, aStartdate.Date.Month, aStartdate.Date.Day);
                DateTime sEnd = new DateTime(aEnddate.Date.Year, aEnddate.Date.Month, aEnddate.Date.Day);
                DateTime dayStart = sStart;
                // With a non-zero aDay, days after today minus aDay are fetched again even if
                // stored. Callers in this class pass 0, so only missing days are returned.
                if (aDay != 0)
                {
                    dayStart = DateTime.Now.Date.AddDays(0 - aDay);
                    dayStart = new DateTime(dayStart.Date.Year, dayStart.Date.Month, dayStart.Date.Day);
                }

                Dictionary<DateTime, DateTime> dictDate = new Dictionary<DateTime, DateTime>();

                Dictionary<DateTime, DateTime> dictDateDB = new Dictionary<DateTime, DateTime>();


                List<SqlWhere> wheres = new List<SqlWhere>();
                // The query uses the untruncated start and end arguments, while the loop below
                // uses their dates.
                SqlWhere sqlwDate = BLLManager.BLLFactory.Group.GetWhereBetweenAnd(ESqlConnectionSign.And, "RDate", aStartdate, aEnddate);
                wheres.Add(sqlwDate);

                SqlWhere sqlReportType = BLLManager.BLLFactory.Group.GetWhereEqual(ESqlConnectionSign.And, "RType", (short)aDeviceType);
                wheres.Add(sqlReportType);

                List<MGroup> LstModel = BGroup.GetList(aDBKey, wheres, null, null, new SqlColumn[] { new SqlColumn() { ColumnName = "RDate" } });
                if (LstModel != null && LstModel.Count > 0)
                {
                    foreach (var item in LstModel)
                    {
                        // Keyed by RDate, so several rows on the same date count as one stored
                        // day.
                        dictDateDB[item.RDate] = item.RDate;
                    }
                }

                // Walks each day from start to end inclusive.
                for (DateTime i = sStart; i <= sEnd; i = i.AddDays(1))
                {
                    DateTime t;
                    if (!dictDate.TryGetValue(i.Date, out t))
                    {
                        //在指定范围内数据是否收集
                        if (aDay != 0 && i > dayStart)
                        {
                            lstdate.Add(i);
                        }
                        else if (!dictDateDB.TryGetValue(i.Date, out t))
                        {
                            // A day is missing when no stored RDate equals that date exactly.
                            lstdate.Add(i);
                        }
                    }
                }

                dirDate.Clear();
                DateTime key = new DateTime();
                DateTime value = new DateTime();
                if (lstdate.Count > 0)
                {
                    // Joins consecutive missing days into one range and starts a new range at each
                    // gap. Missing days 1, 2, 3, 6 and 7 give {1: 3, 6: 7}.
                    key = lstdate[0];
                    value = lstdate[0];
                    DateTime currtDate = new DateTime();
                    for (int i = 1; i < lstdate.Count; i++)
                    {
                        currtDate = lstdate[i];
                        // The list is ascending, so a difference of at most one day means the day
                        // is adjacent and extends the current range.
                        if ((currtDate - value).Days <= 1)
                        {
                            value = lstdate[i];
                        }
                        else
                        {
                            dirDate[key] = value;
                            key = currtDate;
                            value = currtDate;
                        }
                    }
                    // Stores the last open range, which the loop never writes.
                    if (value >= key)
                    {
                        dirDate[key] = value;
                    }
                }

                // The dictionary is empty when no day is missing, so the caller makes no requests.
                return dirDate;
            }
            catch (Exception ex)
            {
                global::Report.Bll.Log.BllLog.Bll.Print.Error(ex);

                return null;
            }
        }
        #endregion

    }
}
