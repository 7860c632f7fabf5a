/*
 * Downloads search-query report rows for one account from the report API and stores them in the
 * queryword table of a report database. StartMission trims the date range so it never includes
 * today. It asks QuerywordReportCRUD whether PC rows for that exact range already exist, and
 * passes the range to Download only when none do. Download takes the account's writer lock, opens
 * a transaction, deletes the range's PC and Mobile rows and runs both device downloads in
 * parallel. Each device download gets a page count, fetches the pages in parallel and hands each
 * page to QuerywordCRUD, which removes duplicate rows and writes them under a lock. A cancelled
 * task stops each stage at its next check and makes Download roll back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pro.QH360API.Services;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.ReportRequest;
using System.Threading.Tasks;
using Pro.Common;
using Report.Bll.BLLManager;
using Report.Bll.Log;
using Report.Model;
using Report.Model.Common;
using Report.Model.ReportDB;
using System.Data.Common;

namespace Report.Bll.ReportDownload.Report
{
    /// <summary>
    /// Holds the account key, the API client and the task for one account; the download methods
    /// share the _Conn field and _WriteLock across their parallel workers.
    /// </summary>
    public class QuerywordReportManager : IReportManager
    {
        /// <summary>
        /// Report-database key whose Key is the API account ID. It selects the writer lock and
        /// connection in Download and in the existence check, and GetModel converts it to each
        /// row's AccountID. It stays null when the constructor returns early or fails.
        /// </summary>
        private DBKey _DBKey;

        /// <summary>
        /// Opened by Download and used by QuerywordCRUD from every parallel page worker, which is
        /// why writes through it are serialized by _WriteLock. It is assigned only in Download, so
        /// QuerywordCRUD has to run inside a Download call.
        /// </summary>
        private DbConnection _Conn;

        /// <summary>
        /// Shared by the PC and Mobile workers, so at most one page is written through _Conn at a
        /// time.
        /// </summary>
        private readonly object _WriteLock = new object();

        /// <summary>
        /// 接口调用
        /// </summary>
        private ReportService _ReportService;

        /// <summary>
        /// Source of cancellation; when it is null, IsCancelTask always reports false and the work
        /// runs to the end.
        /// </summary>
        private TaskCommand _Task;

        /// <summary>
        /// API调用失败触发的事件
        /// </summary>
        public event Action<APIResult, DeviceType, ReportOrCount> APIFailureCallBack;

        /// <summary>
        /// Looks up the account's API auth header from the task key, then keys the report database
        /// by the header's account ID and builds the API client from the same header. With no key
        /// it logs and returns, leaving _DBKey and _ReportService null. Any exception is logged
        /// rather than thrown, so the caller gets an instance either way.
        /// </summary>
        public QuerywordReportManager(TaskCommand taskCommand = null)
        {
            try
            {
                _Task = taskCommand;

                DBKey dbKey = taskCommand.Key;
                if (dbKey == null)
                {
                    BllLog.Bll.Print.Error("无法获取帐户信息！");
                    return;
                }

                Pro.QH360API.Common.APIAuthHeader apiFac = Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(dbKey.Key);
                _DBKey = new DBKey() { DBType = Model.CommEnum.EDBType.Report, Key = apiFac.accountID };
                _ReportService = new ReportService(apiFac);
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error("创意维度报告构造函数异常！" + ex);
            }
        }

        /// <summary>
        /// 下载启动器
        /// </summary>
        public void StartMission(DateTime aStartdate, DateTime aEnddate)
        {
            // Dates are compared as short date strings, so only the calendar day matters. For
            // example, a range starting today is skipped outright, and a range ending today is cut
            // to end yesterday.
            try
            {
                //如果传进来的日期是今天，就直接跳过
                if (aStartdate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    return;
                }
                //如果aEnddate是今天，则顺移1天
                if (aEnddate.ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
                {
                    // AddDays(-1) keeps the current time of day, but SetQueryParameters binds only
                    // the yyyy-MM-dd part, so that time does not affect the delete or lookup
                    // conditions.
                    aEnddate = DateTime.Now.AddDays(-1);
                }

                // Returns the exact start/end pair if PC rows for it are stored. An empty result,
                // which is also what comes back when the lookup throws, lets the download go
                // ahead.
                Dictionary<DateTime, DateTime> dic = QuerywordReportCRUD(aStartdate, aEnddate);

                //如果存在则不做任何操作
                if (dic != null && dic.Count > 0)
                {
                    return;
                }

                //执行与帐户的同步
                dic = new Dictionary<DateTime, DateTime>()
                {
                    {aStartdate, aEnddate}
                };

                // Download accepts several ranges, but this path always sends exactly one.
                Download(dic);
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// True only when a task was supplied and has been cancelled. Every stage checks it, so a
        /// cancel takes effect at the next check rather than at once.
        /// </summary>
        private bool IsCancelTask()
        {
            if (_Task != null && _Task.IsCancel)
            { return true; }

            return false;
        }

        /// <summary>
        /// 下载报告
        /// </summary>
        /// <param name="aDicDate">待下载日期</param>
        public void Download(Dictionary<DateTime, DateTime> aDicDate)
        {
            //判断当前任务是否已经被取消
            if (IsCancelTask())
            { return; }

            // Both early returns happen before the writer lock is taken, so nothing needs
            // releasing.
            if (aDicDate == null || aDicDate.Count == 0)
            {
                return;
            }

            //获取写锁
            BLLFactory.DBManager.DBLock.AcquireWriter(_DBKey);

            // Declared outside the try so the catch can roll back only a transaction that was
            // actually begun; a failure in GetConn leaves it null.
            DbTransaction tracsaction = null;

            // The writer lock taken above is released in the finally block whatever happens here,
            // including a cancel or an exception.
            try
            {
                //尝试获取连接
                _Conn = BLLFactory.DBManager.DbCon.GetConn(_DBKey);
                //开启事务
                tracsaction = _Conn.BeginTransaction();

                // Filled in by SetQueryParameters; it removes the rows of one device type whose
                // stored start and end dates equal the range.
                string delSql = "delete FROM queryword where (Rtype=@RType"
                    + " and RStartDate=@RStartDate"
                    + " and REndDate=@REndDate)";

                foreach (KeyValuePair<DateTime, DateTime> item in aDicDate)
                {
                    #region New
                    DateTime _StartDate = item.Key;
                    DateTime _EndDate = item.Value;

                    // The range's rows of both devices are cleared in this transaction, so a
                    // repeated range is stored once and a rolled-back download keeps them.
                    foreach (DeviceType _Type in new DeviceType[] { DeviceType.PC, DeviceType.Mobile })
                    {
                        // A new command is built for each device because SetQueryParameters adds
                        // parameters rather than replacing them. Reusing one command would give it
                        // duplicate @RType and date parameters.
                        DbCommand cmd1 = BLLFactory.Queryword.GetCustomCommand(_Conn, delSql, null);
                        SetQueryParameters(cmd1, _Type, _StartDate, _EndDate);
                        BLLFactory.Queryword.ExecuteNonQuery(cmd1);
                    }

                    // Parallel.Invoke returns only after both device downloads finish, so the
                    // commit below covers every page of every range. Each download catches its own
                    // failures, so one device failing does not stop the other.
                    Parallel.Invoke(
                        //PC与移动端并行下载
                        () => { DownloadQueryword_PC(_StartDate, _EndDate); },
                        () => { DownloadQueryword_Mobile(_StartDate, _EndDate); }
                    );
                    #endregion
                }

                // A cancel during the downloads discards the deletes and every row written so far
                // for all ranges, because they share this one transaction.
                if (IsCancelTask())
                {
                    tracsaction.Rollback();
                }
                else
                {
                    tracsaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so apart from the log and the
                // failure event, the caller cannot tell a failed download from a finished one.
                if (tracsaction != null)
                {
                    tracsaction.Rollback();
                }
                BllLog.Bll.Print.Error(ex);
            }
            finally
            {
                //释放写锁
                BLLFactory.DBManager.DBLock.ReleaseWriter(_DBKey);
            }
        }

        /// <summary>
        /// 下载PC关键词报告
        /// </summary>
        public void DownloadQueryword_PC(DateTime aStartDate, DateTime aEndDate)
        {
            // Works in two steps: a count request gives totalPage, then each page from 1 to
            // totalPage is requested in parallel and each non-empty page is written. The Count
            // failure callback fires when the count call fails and also when it succeeds with zero
            // pages.
            try
            {
                //判断当前任务是否已经被取消
                if (IsCancelTask())
                { return; }

                QuerywordCountType aClientReportRequest = new QuerywordCountType
                {
                    startDate = aStartDate.ToString("yyyy-MM-dd"),
                    endDate = aEndDate.ToString("yyyy-MM-dd"),
                    type = ReportDeviceType.PC.ToString()
                };

                Pro.QH360API.Model.Response.ReportResponse.ReportCountType _ReportCountType;
                //获取PC数据
                APIResult result = _ReportService.querywordCount(aClientReportRequest, out _ReportCountType);
                if (result.Status == ResultStatus.Success && _ReportCountType.totalPage > 0)
                {
                    // Example: a totalPage of 3 gives pages 1, 2 and 3, which Parallel.ForEach may
                    // fetch in any order and at the same time.
                    List<int> listPage = new List<int>();
                    for (int i = 1; i <= _ReportCountType.totalPage; i++)
                    {
                        listPage.Add(i);
                    }
                    Parallel.ForEach(listPage, _page =>
                    {
                        // Each page catches its own exceptions, so a bad page is logged and the
                        // remaining pages still run.
                        try
                        {
                            QuerywordType _ClientReportRequest = new QuerywordType
                            {
                                startDate = aStartDate.ToString("yyyy-MM-dd"),
                                endDate = aEndDate.ToString("yyyy-MM-dd"),
                                type = ReportDeviceType.PC.ToString(),
                                page = _page
                            };

                            Pro.QH360API.Model.Response.ReportResponse.QuerywordType clientReportResponse;
                            //获取PC数据
                            APIResult _result = _ReportService.queryword(_ClientReportRequest, out clientReportResponse);

                            // A successful page with no rows writes nothing and raises no event;
                            // only a failed page status raises the Report failure callback.
                            if (_result.Status == ResultStatus.Success)
                            {
                                if (clientReportResponse != null && clientReportResponse.querywordList != null && clientReportResponse.querywordList.Count > 0)
                                {
                                    //写入数据
                                    QuerywordCRUD(DeviceType.PC, clientReportResponse.querywordList, aStartDate, aEndDate);
                                }
                            }
                            else
                            {
                                OnAPIFailureCallBack(_result, DeviceType.PC, ReportOrCount.Report);
                                PrintAPIFailureMessage(_result);
                            }
                        }
                        catch (Exception ex)
                        {
                            BllLog.Bll.Print.Error(ex);
                        }
                    });
                }
                else
                {
                    OnAPIFailureCallBack(result, DeviceType.PC, ReportOrCount.Count);
                    PrintAPIFailureMessage(result);
                }
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// Raises APIFailureCallBack with the failed result, the device and which request failed
        /// (the page count or a report page); with no subscriber nothing happens. Because pages run
        /// in parallel, subscribers may be called from several threads at once.
        /// </summary>
        private void OnAPIFailureCallBack(APIResult result, DeviceType deviceType, ReportOrCount reportOrCount)
        {
            if (APIFailureCallBack != null)
            {
                APIFailureCallBack(result, deviceType, reportOrCount);
            }
        }

        /// <summary>
        /// Logs the first failure as its code, a full-width colon and its message. When no failures
        /// are listed, it logs an empty message.
        /// </summary>
        private void PrintAPIFailureMessage(APIResult result)
        {
            string message = string.Empty;
            if (result.Failures != null && result.Failures.Count > 0)
            {
                message = result.Failures[0].code + "：" + result.Failures[0].message;
            }
            BllLog.Bll.Print.Error(message);
        }

        /// <summary>
        /// 下载移动端关键词报告
        /// </summary>
        public void DownloadQueryword_Mobile(DateTime aStartDate, DateTime aEndDate)
        {
            // Follows the same flow as the PC download, using the Mobile device type in the count
            // request, the page requests, the stored rows and the failure events. A change to one
            // usually belongs in both.
            try
            {
                //判断当前任务是否已经被取消
                if (IsCancelTask())
                { return; }

                QuerywordCountType aClientReportRequest = new QuerywordCountType
                {
                    startDate = aStartDate.ToString("yyyy-MM-dd"),
                    endDate = aEndDate.ToString("yyyy-MM-dd"),
                    type = ReportDeviceType.Mobile.ToString()
                };

                Pro.QH360API.Model.Response.ReportResponse.ReportCountType _ReportCountType;
                //获取移动端数据
                APIResult result = _ReportService.querywordCount(aClientReportRequest, out _ReportCountType);
                if (result.Status == ResultStatus.Success && _ReportCountType.totalPage > 0)
                {
                    List<int> listPage = new List<int>();
                    for (int i = 1; i <= _ReportCountType.totalPage; i++)
                    {
                        listPage.Add(i);
                    }
                    // These Mobile pages write while the PC pages run under Download's
                    // Parallel.Invoke, and both sides wait on the same _WriteLock.
                    Parallel.ForEach(listPage, _page =>
                    {
                        try
                        {
                            QuerywordType _ClientReportRequest = new QuerywordType
                            {
                                startDate = aStartDate.ToString("yyyy-MM-dd"),
                                endDate = aEndDate.ToString("yyyy-MM-dd"),
                                type = ReportDeviceType.Mobile.ToString(),
                                page = _page
                            };

                            Pro.QH360API.Model.Response.ReportResponse.QuerywordType clientReportResponse;
                            //获取移动端数据
                            APIResult _result = _ReportService.queryword(_ClientReportRequest, out clientReportResponse);

                            if (_result.Status == ResultStatus.Success)
                            {
                                if (clientReportResponse != null && clientReportResponse.querywordList != null && clientReportResponse.querywordList.Count > 0)
                                {
                                    //写入数据
                                    QuerywordCRUD(DeviceType.Mobile, clientReportResponse.querywordList, aStartDate, aEndDate);
                                }
                            }
                            else
                            {
                                OnAPIFailureCallBack(_result, DeviceType.Mobile, ReportOrCount.Report);
                                PrintAPIFailureMessage(_result);
                            }
                        }
                        catch (Exception ex)
                        {
                            BllLog.Bll.Print.Error(ex);
                        }
                    });
                }
                else
                {
                    OnAPIFailureCallBack(result, DeviceType.Mobile, ReportOrCount.Count);
                    PrintAPIFailureMessage(result);
                }
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// 各种关键词报告写入数据库
        /// </summary>
        /// <param name="aData"></param>
        /// <returns></returns>
        private void QuerywordCRUD(DeviceType aType, List<Pro.QH360API.Model.Response.ReportResponse.QuerywordItem> aData, DateTime aStartDate, DateTime aEndDate)
        {
            // The lock covers the whole write, so pages from both devices go through the shared
            // _Conn one after another. A cancel returns early with part of a page written, and
            // Download then rolls the transaction back.
            lock (_WriteLock)
            try
            {
                //判断当前任务是否已经被取消
                if (IsCancelTask())
                { return; }

                // One command is reused for every row of the page, with SetParameter filling in
                // its values before each execute.
                DbCommand _DbCommand = BLLFactory.Queryword.GetReplaceCommand(_Conn);

                //接口返回了重复信息，需要对数据进行过滤
                List<Pro.QH360API.Model.Response.ReportResponse.QuerywordItem> list = new List<Pro.QH360API.Model.Response.ReportResponse.QuerywordItem>();
                //最后返回的是 很多的 distinctKeywordSearch List  
                foreach (var distinctKeywordSearch in aData.GroupBy(ks => ks.creativeId.ToString() + ks.keyword.ToString() + ks.queryword.ToString() + ks.campaignId.ToString() + ks.groupId.ToString() + ks.triggerType).ToList())
                {
                    // Items are grouped by the joined text of creative ID, keyword, query word,
                    // campaign ID, group ID and trigger type, and only the first item of each
                    // group is kept. For example, two items with all six values equal become one
                    // row that keeps the first item's cost, views and clicks.
                    var kss = distinctKeywordSearch.ToList();

                    list.Add(kss[0]);
                }

                foreach (Pro.QH360API.Model.Response.ReportResponse.QuerywordItem item in list)
                {
                    //判断当前任务是否已经被取消
                    if (IsCancelTask())
                    { return; }

                    // A null model, from a null item or a failed mapping, is skipped rather than
                    // written.
                    MQueryword data = GetModel(aType, item, aStartDate, aEndDate);
                    if (data != null)
                    {
                        BLLFactory.Queryword.SetParameter(_DbCommand, data);
                        BLLFactory.Queryword.ExecuteNonQuery(_DbCommand);
                    }
                }
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
        }

        /// <summary>
        /// 获取实体对象
        /// </summary>
        /// <param name="aType"></param>
        /// <param name="aItem"></param>
        /// <returns></returns>
        private MQueryword GetModel(DeviceType aType, Pro.QH360API.Model.Response.ReportResponse.QuerywordItem aItem, DateTime aStartDate, DateTime aEndDate)
        {
            // Maps one API row to a stored row with fresh IDs, the account taken from _DBKey and
            // the device stored as RType. It returns null for a null item, and also when mapping
            // throws, in which case the error is logged.
            try
            {
                if (aItem == null)
                {
                    return null;
                }

                // RCpc is cost per click, and RCtr is clicks over views scaled by
                // MyTools.CtrMultiples and truncated to a whole number. Each is zero instead of
                // dividing by zero. Views are cast to decimal so the ratio is kept as a fraction.
                // Example: with the 10000 multiple named in the trailing comment, 3 clicks over
                // 200 views gives 0.015 × 10000 = 150.
                MQueryword model = new MQueryword()
                {
                    ID = MyTools.GuidToLongID(),
                    ReportUuid = MyTools.NewGuid(),
                    RStartDate = aStartDate,
                    REndDate = aEndDate,
                    AccountID = MyConvert.ToLong(_DBKey.Key),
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
                    RCpc = aItem.clicks == 0 ? 0 : aItem.totalCost / aItem.clicks,
                    RCtr = aItem.views == 0 ? 0 : (long)((aItem.clicks / (decimal)aItem.views) * MyTools.CtrMultiples) //ctr需要*1W的倍数（万次）
                };

                return model;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// 检查源数据是否存在
        /// </summary>
        private Dictionary<DateTime, DateTime> QuerywordReportCRUD(DateTime aStartDate, DateTime aEndDate)
        {
            // The catch returns whatever was gathered, normally an empty dictionary, which
            // StartMission reads as nothing stored, so it downloads the range.
            Dictionary<DateTime, DateTime> dic = null;
            try
            {
                dic = new Dictionary<DateTime, DateTime>();

                // The stored-range check matches rows with the PC type, using the same numeric
                // value that GetModel stores in RType.
                DeviceType aType = DeviceType.PC;

                // GROUP BY folds all matching rows into one, so the dictionary holds at most the
                // requested pair.
                string querySql = "SELECT RStartDate,REndDate FROM `queryword` where (Rtype=@RType"
                    + " and RStartDate=@RStartDate"
                    + " and REndDate=@REndDate"
                    + ") group by RStartDate,REndDate";
                // Gets a connection for the key directly instead of using _Conn, and does so
                // without the writer lock that Download takes.
                System.Data.Common.DbConnection conn = BLLFactory.DBManager.DbCon.GetConn(_DBKey);
                //++执行脚本
                System.Data.Common.DbCommand cmd2 = BLLFactory.Queryword.GetCustomCommand(conn, querySql, null);
                SetQueryParameters(cmd2, aType, aStartDate, aEndDate);
                System.Data.Common.DbDataReader _DbDataReader = BLLFactory.Queryword.ExecuteReader(cmd2);

                if (_DbDataReader != null)
                {
                    while (_DbDataReader.Read())
                    {
                        // Stored dates are read back with the yyyy-MM-dd format. The indexer
                        // assignment overwrites a repeated start date rather than throwing.
                        DateTime _StartDate = MyConvert.ToDateTime(_DbDataReader["RStartDate"], "yyyy-MM-dd");
                        DateTime _EndDate = MyConvert.ToDateTime(_DbDataReader["REndDate"], "yyyy-MM-dd");

                        dic[_StartDate] = _EndDate;
                    }
                }

                return dic;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error("检查源数据是否存在异常,异常原因：" + ex);
                return dic;
            }
        }

        /// <summary>
        /// Binds the device as its int value, the same number GetModel stores as a short. Both
        /// dates are bound as yyyy-MM-dd strings, so only the calendar day of each takes part in
        /// the match.
        /// </summary>
        private void SetQueryParameters(DbCommand aCommand, DeviceType aType, DateTime aStartDate, DateTime aEndDate)
        {
            AddParameter(aCommand, "@RType", (int)aType);
            AddParameter(aCommand, "@RStartDate", getFormatDate(aStartDate));
            AddParameter(aCommand, "@REndDate", getFormatDate(aEndDate));
        }

        /// <summary>
        /// Appends a new parameter on each call, without checking whether one of the same name
        /// already exists.
        /// </summary>
        private static void AddParameter(DbCommand aCommand, string aName, object aValue)
        {
            DbParameter parameter = aCommand.CreateParameter();
            parameter.ParameterName = aName;
            parameter.Value = aValue;
            aCommand.Parameters.Add(parameter);
        }

        /// <summary>
        /// Produces the same yyyy-MM-dd text that the API requests send for their dates.
        /// </summary>
        private string getFormatDate(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd");
        }
    }
}
