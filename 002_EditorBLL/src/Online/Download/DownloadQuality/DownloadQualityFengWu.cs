/*
 * Pulls the review status of ad extension items for a set of plan IDs from the FengWu service and
 * writes each item's online status and cause into the local editor database. The constructor only
 * stores its inputs, and Download does the work: it removes duplicate plan IDs, splits them into
 * groups and runs the groups in parallel, while each group handles its plans one after another.
 * For each plan, Download requests pages of 200 items and works out the page count from the total
 * the server reports. Each item is routed by its lower-cased adType to one of six update commands,
 * which are built on first use against the shared connection and reused after that. A shared
 * success flag and the command's cancel flag stop every group, and progress is reported through
 * the callback after each page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Editor.Domain.Common;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.Domain.EditorDB;
using Editor.Domain.Common.Download;
using Editor.Domain.Config;
using Editor.Domain.SQL.Model;
using Pro.QH360API;
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using Pro.QH360API.Model.Response.FengWuResponse;
using Editor.Domain.CommEnum;

namespace Editor.BLL.Online.Download.DownloadQuality
{
    /// <summary>
    /// Runs one status download over the plan IDs it was given. An instance keeps its prepared
    /// update commands between items, so they are reused across all plans and groups within a
    /// Download call.
    /// </summary>
    public class DownloadQualityFengWu
    {
        /// <summary>
        /// Supplies the cancel flag, which is checked before each group, plan and page, and the key
        /// used to look up the API auth header.
        /// </summary>
        TaskCommand mCommand;
        DownloadSelectInfo mSelectInfo;
        /// <summary>
        /// The connection on which all update commands are built, and the object locked around each
        /// database write.
        /// </summary>
        DbConnection mConn;
        /// <summary>
        /// Plan IDs to query. These may contain duplicates, which Download removes before fetching.
        /// </summary>
        List<long> mFengWuPlanList;
        /// <summary>
        /// Created in Download from the auth header, so it is null until Download gets past its
        /// early returns.
        /// </summary>
        FengWuService fengWuService;

        /// <summary>
        /// Running total of items across all plans, summed from each plan's server-reported
        /// fengwuCount. It is the second argument to the progress callback.
        /// </summary>
        double count;
        /// <summary>
        /// Count of items with a non-empty adType that have been processed. It is the first
        /// argument to the progress callback.
        /// </summary>
        double downloaded;
        /// <summary>
        /// Optional callback that receives (downloaded, count) after each page. It may be null.
        /// </summary>
        Action<double, double> progressCallback;

        /// <summary>
        /// Only stores the arguments; no network or database work happens here. Any exception is
        /// logged and swallowed, so an instance is always returned.
        /// </summary>
        internal DownloadQualityFengWu(TaskCommand aCommand, DbConnection aConn, DownloadSelectInfo aSelectInfo, List<long> aFengWuPlanList, Action<double, double> aCallback)
        {
            try
            {
                mCommand = aCommand;
                progressCallback = aCallback;
                mConn = aConn;
                mSelectInfo = aSelectInfo;
                mFengWuPlanList = aFengWuPlanList;
            }  
            catch (Exception Ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(Ex);
            }
        }

        /// <summary>
        /// Update commands for the six item types, one per table, each created the first time an
        /// item of that type appears. Because they live on the instance, later items only rebind
        /// parameters instead of rebuilding the SQL.
        /// </summary>
        DbCommand oWindowCmd = null;
        DbCommand oGuideCmd = null;
        DbCommand oListCmd = null;
        DbCommand oLinkCmd = null;
        DbCommand oShortGuideCmd = null;
        DbCommand oPCShortSubCmd = null;

        /// <summary>
        ///  下载备份
        /// </summary>
        /// <returns></returns>
        public bool Download()
        {
            // Returns false on cancel, on a missing auth header, on any failed page request or on
            // any exception. It returns true when the plan list is null or empty, and when every
            // page of every plan was fetched.
            try
            {
                if (mCommand.IsCancel)
                {
                    return false;
                }

                // Nothing to download counts as success, not failure.
                if (mFengWuPlanList == null || mFengWuPlanList.Count == 0)
                {
                    return true;
                }

                // The auth header is looked up by the task key. Without it, no service can be
                // created and the download fails immediately.
                APIAuthHeader apiAuthHeader = AuthHeaderFactory.GetAuthHeaderByID(mCommand.Key.Key);
                if (apiAuthHeader == null)
                {
                    return false;
                }
                fengWuService = new FengWuService(apiAuthHeader);

                // Copies the list before removing duplicates, so the caller's list is left
                // untouched. For example, plans [5, 7, 5] become [5, 7], so plan 5 is fetched and
                // counted only once.
                List<long> tmpPlanList = new List<long>();
                foreach (long pid in mFengWuPlanList)
                {
                    tmpPlanList.Add(pid);
                }
                tmpPlanList = tmpPlanList.Distinct().ToList();
                // Shared by every parallel group. Any group that sets it to false makes the others
                // stop at their next plan or page check. Nothing sets it back to true.
                bool downloadResult = true;
                // 多计划并行进行获取
                var splitPlanLists = TaskSplitHelper<long>.SplitCollectionsByGroup(tmpPlanList, OnlineConfig.FengWuDownloadThreadCount);
                // Groups run concurrently, but the plans inside one group run sequentially. The
                // number of groups is driven by OnlineConfig.FengWuDownloadThreadCount.
                Parallel.ForEach(splitPlanLists, PlanList =>
                {
                    try
                    {
                        // Returning from the lambda ends only this group. The cancel is still
                        // reported through downloadResult.
                        if (mCommand.IsCancel)
                        {
                            downloadResult = false;
                            return;
                        }

                        foreach (long planId in PlanList)
                        {
                            if (mCommand.IsCancel)
                            {
                                downloadResult = false;
                                return;
                            }

                            // Another group, or an earlier plan in this group, has failed, so the
                            // remaining plans in this group are skipped.
                            if (!downloadResult)
                            {
                                break;
                            }
                            // Per-plan paging state. loopCount starts at 1 so that the first page
                            // is always requested, and it is replaced once the server reports a
                            // total. currentCount remembers the last total that was added to
                            // count.
                            int loopCount = 1;
                            int loopIndex = 1;
                            int pageSize = 200;
                            int currentCount = 0;
                            // Pages are 1-based and run up to loopCount inclusive.
                            while (loopIndex <= loopCount)
                            {
                                if (mCommand.IsCancel)
                                {
                                    downloadResult = false;
                                    return;
                                }

                                if (!downloadResult)
                                {
                                    break;
                                }
                                // Only the campaign ID and the page number change from call to
                                // call. The other filter fields are fixed for every request.
                                Pro.QH360API.Model.Request.FengWuRequest.GetInfoByConditionType request = new Pro.QH360API.Model.Request.FengWuRequest.GetInfoByConditionType();
                                request.campaignId = planId;
                                request.groupId = 0;
                                request.adType = "";
                                request.status = "";
                                request.includingAuto = 0;
                                request.page = loopIndex;
                                request.pageSize = pageSize;

                                Pro.QH360API.Model.Response.FengWuResponse.GetInfoByConditionType response = null;
                                APIResult result = new APIResult();
                                // The service is given OnlineConfig.FengWuDownloadTryCount as its
                                // retry count. The page's data comes back through the out
                                // parameter.
                                result = fengWuService.getInfoByCondition(request, OnlineConfig.FengWuDownloadTryCount, out response);

                                // A null result or a non-success status fails the whole download.
                                // The break leaves this plan's page loop, and the !downloadResult
                                // check then ends the group.
                                if (result == null || result.Status != ResultStatus.Success)
                                {
                                    downloadResult = false;
                                    break;
                                }
                                // If the response is null, no items are written, but loopIndex
                                // still advances. With loopCount still at 1, paging for this plan
                                // then ends.
                                if (response != null)
                                {
                                    // Adds the plan's total only when it differs from the total
                                    // last seen. This keeps later pages reporting the same total
                                    // from adding it again. A total of 0 never differs from the
                                    // starting currentCount of 0, so it adds nothing and leaves
                                    // loopCount at 1.
                                    if (currentCount != response.fengwuCount)
                                    {
                                        count = count + response.fengwuCount;
                                        // A total below one page needs only one request. For
                                        // example, a total of 150 with pageSize 200 gives
                                        // loopCount 1.
                                        if (response.fengwuCount < pageSize)
                                        {
                                            loopCount = 1;
                                        }
                                        else
                                        {
                                            // Rounds up the page count. For example, 450 / 200 = 2
                                            // with a remainder of 50, so 3 pages. A total of 400
                                            // gives exactly 2 pages.
                                            int shang = response.fengwuCount / pageSize;
                                            int yushu = response.fengwuCount % pageSize;
                                            if (yushu != 0)
                                            {
                                                shang = shang + 1;
                                            }
                                            loopCount = shang;
                                        }
                                        currentCount = response.fengwuCount;
                                    }
                                    if (response.fengwuList != null && response.fengwuList.Count > 0)
                                    {
                                        foreach (FengWuType fengwu in response.fengwuList)
                                        {
                                            // Items with no adType are skipped, and they are not
                                            // counted in downloaded either.
                                            if (!string.IsNullOrEmpty(fengwu.adType))
                                            {
                                                DbCommand cmd = null;
                                                // adType is lower-cased before matching, so the
                                                // OnlineType constants are compared against the
                                                // lower-case form. The parallel groups share these
                                                // commands and the connection, so they write in turn.
                                                lock (this.mConn)
                                                switch (fengwu.adType.ToLower())
                                                {
                                                    case OnlineType.Windows://窗口扩展
                                                        // Built once per instance. The ID condition's value
                                                        // is overwritten by SetParameter for every item, and
                                                        // only OnlineStatus and Cause are updated.
                                                        if (oWindowCmd == null)
                                                        {
                                                            List<SqlWhere> oWhereList = new List<SqlWhere>();
                                                            SqlWhere oWhere = DalFactory.EditorDB.Windows.GetWhereEqual(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Windows.ID, 0L);
                                                            oWhereList.Add(oWhere);
                                                            string[] UpdateFields = { "OnlineStatus", "Cause" };
                                                            oWindowCmd = DalFactory.EditorDB.Windows.GetUpdateCommand(this.mConn, oWhereList, UpdateFields);
                                                        }
                                                        cmd = oWindowCmd;
                                                        MWindows oWin = new MWindows();
                                                        oWin.ID = fengwu.id;
                                                        // The server's status string is mapped through
                                                        // GetEOnlineStatus, and the enum is stored as an int
                                                        // parameter.
                                                        oWin.OnlineStatus = GetEOnlineStatus(fengwu.status);
                                                        oWin.Cause = fengwu.cause;

                                                        // Rebinding the ID, status and cause on the shared
                                                        // command before each execute is why all three
                                                        // parameter sets must be bound together inside the
                                                        // lock.
                                                        DalFactory.EditorDB.Windows.SetParameter(cmd, JW_Windows.ID, oWin.ID);
                                                        DalFactory.EditorDB.Windows.SetParameter(cmd, "OnlineStatus", (int)oWin.OnlineStatus);
                                                        DalFactory.EditorDB.Windows.SetParameter(cmd, "Cause", oWin.Cause);

                                                        DalFactory.EditorDB.Windows.ExecuteNonQuery(cmd);
                                                        break;
                                                    case OnlineType.Guides://指南针扩展
                                                        if (oGuideCmd == null)
                                                        {
                                                            List<SqlWhere> oWhereList = new List<SqlWhere>();
                                                            SqlWhere oWhere = DalFactory.EditorDB.Guides.GetWhereEqual(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Guides.ID, 0L);
                                                            oWhereList.Add(oWhere);
                                                            string[] UpdateFields = { "OnlineStatus", "Cause" };
                                                            oGuideCmd = DalFactory.EditorDB.Guides.GetUpdateCommand(this.mConn, oWhereList, UpdateFields);
                                                        }
                                                        cmd = oGuideCmd;
                                                        MGuides oGud = new MGuides();
                                                        oGud.ID = fengwu.id;
                                                        oGud.OnlineStatus = GetEOnlineStatus(fengwu.status);
                                                        oGud.Cause = fengwu.cause;

                                                        DalFactory.EditorDB.Guides.SetParameter(cmd, JW_Guides.ID, oGud.ID);
                                                        DalFactory.EditorDB.Guides.SetParameter(cmd, "OnlineStatus", (int)oGud.OnlineStatus);
                                                        DalFactory.EditorDB.Guides.SetParameter(cmd, "Cause", oGud.Cause);

                                                        DalFactory.EditorDB.Guides.ExecuteNonQuery(cmd);
                                                        break;
                                                    case OnlineType.Lists://右侧创意
                                                        if (oListCmd == null)
                                                        {
                                                            List<SqlWhere> oWhereList = new List<SqlWhere>();
                                                            SqlWhere oWhere = DalFactory.EditorDB.Lists.GetWhereEqual(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Lists.ID, 0L);
                                                            oWhereList.Add(oWhere);
                                                            string[] UpdateFields = { "OnlineStatus", "Cause" };
                                                            oListCmd = DalFactory.EditorDB.Lists.GetUpdateCommand(this.mConn, oWhereList, UpdateFields);
                                                        }
                                                        cmd = oListCmd;
                                                        MLists oList = new MLists();
                                                        oList.ID = fengwu.id;
                                                        oList.OnlineStatus = GetEOnlineStatus(fengwu.status);
                                                        oList.Cause = fengwu.cause;

                                                        DalFactory.EditorDB.Lists.SetParameter(cmd, JW_Lists.ID, oList.ID);
                                                        DalFactory.EditorDB.Lists.SetParameter(cmd, "OnlineStatus", (int)oList.OnlineStatus);
                                                        DalFactory.EditorDB.Lists.SetParameter(cmd, "Cause", oList.Cause);

                                                        DalFactory.EditorDB.Lists.ExecuteNonQuery(cmd);
                                                        break;
                                                    case OnlineType.Links://卡片扩展
                                                        if (oLinkCmd == null)
                                                        {
                                                            List<SqlWhere> oWhereList = new List<SqlWhere>();
                                                            SqlWhere oWhere = DalFactory.EditorDB.Links.GetWhereEqual(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Links.ID, 0L);
                                                            oWhereList.Add(oWhere);
                                                            string[] UpdateFields = { "OnlineStatus", "Cause" };
                                                            oLinkCmd = DalFactory.EditorDB.Links.GetUpdateCommand(this.mConn, oWhereList, UpdateFields);
                                                        }
                                                        cmd = oLinkCmd;
                                                        MLinks oLink = new MLinks();
                                                        oLink.ID = fengwu.id;
                                                        oLink.OnlineStatus = GetEOnlineStatus(fengwu.status);
                                                        oLink.Cause = fengwu.cause;

                                                        DalFactory.EditorDB.Links.SetParameter(cmd, JW_Links.ID, oLink.ID);
                                                        DalFactory.EditorDB.Links.SetParameter(cmd, "OnlineStatus", (int)oLink.OnlineStatus);
                                                        DalFactory.EditorDB.Links.SetParameter(cmd, "Cause", oLink.Cause);

                                                        DalFactory.EditorDB.Links.ExecuteNonQuery(cmd);
                                                        break;
                                                    case OnlineType.ShortGuides://右侧短扩
                                                        if (oShortGuideCmd == null)
                                                        {
                                                            List<SqlWhere> oWhereList = new List<SqlWhere>();
                                                            SqlWhere oWhere = DalFactory.EditorDB.ShortGuides.GetWhereEqual(Domain.SQL.Enum.ESqlConnectionSign.And, JW_ShortGuides.ID, 0L);
                                                            oWhereList.Add(oWhere);
                                                            string[] UpdateFields = { "OnlineStatus", "Cause" };
                                                            oShortGuideCmd = DalFactory.EditorDB.ShortGuides.GetUpdateCommand(this.mConn, oWhereList, UpdateFields);
                                                        }
                                                        cmd = oShortGuideCmd;
                                                        MShortGuides oShort = new MShortGuides();
                                                        oShort.ID = fengwu.id;
                                                        oShort.OnlineStatus = GetEOnlineStatus(fengwu.status);
                                                        oShort.Cause = fengwu.cause;

                                                        DalFactory.EditorDB.ShortGuides.SetParameter(cmd, JW_ShortGuides.ID, oShort.ID);
                                                        DalFactory.EditorDB.ShortGuides.SetParameter(cmd, "OnlineStatus", (int)oShort.OnlineStatus);
                                                        DalFactory.EditorDB.ShortGuides.SetParameter(cmd, "Cause", oShort.Cause);

                                                        DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(cmd);
                                                        break;
                                                    case OnlineType.PCShortSublinks://右侧子链
                                                        if (oPCShortSubCmd == null)
                                                        {
                                                            List<SqlWhere> oWhereList = new List<SqlWhere>();
                                                            SqlWhere oWhere = DalFactory.EditorDB.PCShortSublinks.GetWhereEqual(Domain.SQL.Enum.ESqlConnectionSign.And, JW_PCShortSublinks.ID, 0L);
                                                            oWhereList.Add(oWhere);
                                                            string[] UpdateFields = { "OnlineStatus", "Cause" };
                                                            oPCShortSubCmd = DalFactory.EditorDB.PCShortSublinks.GetUpdateCommand(this.mConn, oWhereList, UpdateFields);
                                                        }
                                                        cmd = oPCShortSubCmd;
                                                        MPCShortSublinks oPCShort = new MPCShortSublinks();
                                                        oPCShort.ID = fengwu.id;
                                                        oPCShort.OnlineStatus = GetEOnlineStatus(fengwu.status);
                                                        oPCShort.Cause = fengwu.cause;

                                                        DalFactory.EditorDB.PCShortSublinks.SetParameter(cmd, JW_PCShortSublinks.ID, oPCShort.ID);
                                                        DalFactory.EditorDB.PCShortSublinks.SetParameter(cmd, "OnlineStatus", (int)oPCShort.OnlineStatus);
                                                        DalFactory.EditorDB.PCShortSublinks.SetParameter(cmd, "Cause", oPCShort.Cause);

                                                        DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(cmd);
                                                        break;
                                                }
                                                // Runs for any non-empty adType, including one that
                                                // matches none of the six cases. So downloaded can
                                                // grow without a row being written.
                                                downloaded += 1;
                                            }
                                        }
                                    }

                                }
                                // Advances even when no response came back, so the while loop
                                // always moves toward loopCount.
                                loopIndex += 1;
                                // Called once per page requested. A page that failed reaches the
                                // break before this point and is not reported.
                                if (progressCallback != null)
                                {
                                    progressCallback(downloaded, count);
                                }
                            }
                        }
                    }  
                    catch (Exception Ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(Ex);
                        // An exception in one group is logged and fails the whole download. The
                        // other groups see the flag and stop at their next check.
                        downloadResult = false;
                    }
                });
                // Parallel.ForEach returns only after all groups finish, so the flag holds the
                // combined outcome.
                return downloadResult;
            }
            catch (Exception ex)
            {
                // Catches failures outside the parallel loop, such as creating the service or
                // reading the plan list, and reports them as a failed download.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Maps the status code string from the server to the local enum. "0" through "4" map one
        /// to one.
        /// </summary>
        private EOnlineStatus GetEOnlineStatus(string fengwuStatus){
            switch(fengwuStatus){
                case "0":
                    return EOnlineStatus.FengWu_NotDelivering;
                case "1":
                    return EOnlineStatus.FengWu_Effective;
                case "2":
                    return EOnlineStatus.FengWu_Pause;
                case "3":
                    return EOnlineStatus.FengWu_Waiting;
                case "4":
                    return EOnlineStatus.FengWu_PlanNotDelivering;
                // Any other code, including null, is treated the same as "0".
                default:
                    return EOnlineStatus.FengWu_NotDelivering;
            }
        }
    }
}
