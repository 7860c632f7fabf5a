/*
 * Runs one account's download on the caller's thread, in order: connect to the account API,
 * request the account's objects to get a file id, poll until the server has generated the data
 * file, download it, unpack it into one JSON file, and hand that file to a DataCollector that
 * writes the tables. Each step returns false on failure or cancel, and Download stops at the first
 * false. A background thread reads currentStep and the write counters to report an estimated 0–70
 * progress. A one-shot timer reports the file generation state. Both stop once currentStep is
 * Complate or the task ends.
 */
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Editor.Domain.EditorDB;
using Editor.Domain.Setting;
using Privonex.MainSDK;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.Common;
using Pro.Common.FileHelper;
using Pro.Common.Tools;
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Media;
using AccountResponse = Pro.QH360API.Model.Response.AccountResponse;

namespace Editor.BLL.Online.Download.DownloadData
{
    /// <summary>
    /// 单个账户下载
    /// </summary>
    public class DownloadData
    {
        #region      字段      

        /// <summary>
        /// 下载任务
        /// </summary>
        private TaskCommand task = null;

        /// <summary>
        /// 下载选择信息
        /// </summary>
        private DownloadSelectInfo selectInfo = null;

        /// <summary>
        /// 当前账户API
        /// </summary>
        private AccountService accountService = null;

        /// <summary>
        /// 后台数据文件地址
        /// </summary>
        private string dataFilePath = "";

        /// <summary>
        /// 下载文件地址
        /// </summary>
        private string downloadFilePath = "";

        /// <summary>
        /// 下载文件夹
        /// </summary>
        private string downloadFolder = "";

        /// <summary>
        /// 获取账户中所有对象
        /// </summary>
        private AccountResponse.GetAllObjectsType allObjects = null;

        /// <summary>
        /// 获取数据的状态
        /// </summary>
        private AccountResponse.GetFileStateType fileState = null;

        /// <summary>
        /// 是否已重新下载
        /// </summary>
        private bool isRedownloaded = false;

        /// <summary>
        /// 数据统计
        /// </summary>
        private ConcurrentDictionary<EDataType, DownloadReportSaveData> dataCounts = new ConcurrentDictionary<EDataType, DownloadReportSaveData>();

        /// <summary>
        /// 当前步骤
        /// </summary>
        private DownloadReportValueStep currentStep = 0;

        /// <summary>
        /// 步骤最大值
        /// </summary>
        private double stepMaxValue = 0;

        /// <summary>
        /// 步骤当前值
        /// </summary>
        private double stepCurrentValue = 0;

        /// <summary>
        /// 总最大值
        /// </summary>
        private double totalMaxValue = 0;

        /// <summary>
        /// 总当前值
        /// </summary>
        private double totalCurrentValue = 0;

        /// <summary>
        /// 写入数据当前值
        /// </summary>
        private double writeCurrentValue = 0;

        /// <summary>
        /// 写入数据最大值
        /// </summary>
        private double writeMaxValue = 0;

        /// <summary>
        /// 进度线程
        /// </summary>
        private Thread progressThread;

        /// <summary>
        /// 回调处理锁
        /// </summary>
        private readonly object stateLock = MyTools.NewGuid();

        /// <summary>
        /// 更新状态计时器
        /// </summary>
        private Timer stateTimer;

        /// <summary>
        /// 更新状态时间间隔（单位：毫秒）
        /// </summary>
        private int stateTimerInterval = 500;

        /// <summary>
        /// 线程计时器
        /// </summary>
        private Stopwatch stateStopwatch;

        #endregion

        #region      构造方法      

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="aComm">下载任务</param>
        /// <param name="aSelectInfo">下载选择信息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DownloadData(TaskCommand aComm, DownloadSelectInfo aSelectInfo)
        {
            // Only stores the task and the selection; no API connection, thread or file work
            // starts until Download is called.
            try
            {
                this.selectInfo = aSelectInfo;
                this.task = aComm;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region      方法      

        /// <summary>
        /// 写入数据回调，记录数据统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDataSaved(double aCurrentValue, double aMaxValue, EDataType aDataType)
        {
            // Passed to DataCollector as its progress callback. Each call counts one more item of
            // aDataType and stores the write position that UpdateProgress turns into the SaveData
            // share of the bar.
            try
            {
                // These two values are read by the progress thread; while either is 0 the SaveData
                // slice stays empty.
                this.writeCurrentValue = aCurrentValue;
                this.writeMaxValue = aMaxValue;
                // The first call for a data type creates its counter, named with a prefix plus the
                // type's bound text; later calls reuse it, so each type has exactly one entry.
                if (!this.dataCounts.ContainsKey(aDataType))
                {
                    this.dataCounts[aDataType] = new DownloadReportSaveData() { Name = "写入" + aDataType.GetAttachBinderData(), Count = 0 };
                }

                DownloadReportSaveData tSaveData = this.dataCounts[aDataType];
                // Counts calls rather than using aCurrentValue, so the stored number is how many
                // times this type was reported; three calls for Keyword give Count 3.
                tSaveData.Count = tSaveData.Count + 1;

                // Each call sends one report line carrying the running count for that type.
                this.ReportMessage(this.dataCounts[aDataType].Name, "数量：" + this.dataCounts[aDataType].Count.ToString(), "", null);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新下载进度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateProgress()
        {
            // Runs on the background thread started by Download and loops every 100 ms until
            // currentStep becomes Complate or the task is cancelled or complete. The bar is an
            // estimate: the total spans 0 to 70, each step owns a slice of it, and only the
            // SaveData slice follows real write counts.
            try
            {
                if (this.task.IsCancel || this.task.IsComplate)
                {
                    return;
                }

                // tStep is the step this thread last reported; comparing it with currentStep
                // detects when Download has moved on.
                DownloadReportValueStep tStep = 0;
                this.stepCurrentValue = 0;
                this.stepMaxValue = 10;
                this.totalCurrentValue = 0;
                this.totalMaxValue = 70;
                int tStepStartValue = 0;

                // currentStep is written by Download on another thread; this loop only reads it,
                // and Download's finally block guarantees it eventually becomes Complate.
                while (this.currentStep != DownloadReportValueStep.Complate)
                {
                    if (this.task.IsCancel || this.task.IsComplate)
                    {
                        return;
                    }

                    // On a step change the previous step is first reported as full, with current
                    // equal to its max, so its bar visibly finishes before the next one starts.
                    if (this.currentStep != tStep)
                    {
                        DownloadReportValueModel tValueModel = new DownloadReportValueModel();
                        tValueModel.Step = tStep;
                        tValueModel.StepCurrentValue = this.stepMaxValue;
                        tValueModel.StepMaxValue = this.stepMaxValue;
                        ReportValue(this.totalCurrentValue, this.totalMaxValue, tValueModel);

                        this.stepCurrentValue = 0;
                        // Steps whose value is below 3 get a 10-wide slice, later ones a 20-wide
                        // slice.
                        if ((int)this.currentStep < 3)
                        {
                            this.stepMaxValue = 10;
                        }
                        else
                        {
                            this.stepMaxValue = 20;
                        }

                        tStep = this.currentStep;

                        // A step's start on the total bar is its value times 10, so a step cast to
                        // 2 starts at 20. SaveData's start is moved 10 further, past the extra
                        // width of the 20-wide slice before it.
                        tStepStartValue = (int)tStep * 10;
                        if (tStep == DownloadReportValueStep.SaveData)
                        {
                            tStepStartValue += 10;
                        }
                        this.totalCurrentValue = tStepStartValue;
                    }

                    // Every tick reports the current step's position, including the first tick of
                    // a new step at 0.
                    DownloadReportValueModel tValueModel2 = new DownloadReportValueModel();
                    tValueModel2.Step = tStep;
                    tValueModel2.StepCurrentValue = this.stepCurrentValue;
                    tValueModel2.StepMaxValue = this.stepMaxValue;
                    ReportValue(this.totalCurrentValue, this.totalMaxValue, tValueModel2);

                    // Steps below 2 close half the remaining gap each tick. With max 10 the value
                    // goes 0, 5, 7.5, 8.75 and approaches 10 without reaching it, so these quick
                    // steps look almost done within a few ticks.
                    if ((int)tStep < 2)
                    {
                        double tCurrValueStep = (this.stepMaxValue - this.stepCurrentValue) / 2;
                        this.stepCurrentValue = this.stepCurrentValue + tCurrValueStep;
                        // Halving the gap cannot pass the max; the clamp only keeps the value
                        // inside the slice.
                        if (this.stepCurrentValue > this.stepMaxValue)
                        {
                            this.stepCurrentValue = this.stepMaxValue;
                        }
                        this.totalCurrentValue = tStepStartValue + this.stepCurrentValue;
                    }
                    else if ((int)tStep < 4)
                    {
                        // Steps 2 and 3 creep by 1/700 of the remaining gap per tick and stop once
                        // past 70 % of the slice. With max 20 the first tick adds about 0.029, and
                        // the value halts just above 14, so a long wait or download never shows as
                        // finished.
                        if (this.stepCurrentValue <= this.stepMaxValue * 0.7)
                        {
                            double tCurrValueStep = (this.stepMaxValue - this.stepCurrentValue) / 700;
                            this.stepCurrentValue = this.stepCurrentValue + tCurrValueStep;
                        }
                        this.totalCurrentValue = tStepStartValue + this.stepCurrentValue;
                    }
                    else if (tStep == DownloadReportValueStep.SaveData)
                    {
                        // Until DataCollector has reported, or if it reports a zero max, the slice
                        // stays at 0 rather than dividing by zero.
                        if (this.writeCurrentValue == 0 || this.writeMaxValue == 0)
                        {
                            this.stepCurrentValue = 0;
                        }
                        else
                        {
                            // Real progress scaled to the 20-wide slice: 300 of 1200 written gives
                            // 20 × 0.25 = 5.
                            this.stepCurrentValue = 20 * (this.writeCurrentValue / this.writeMaxValue);
                        }
                        this.totalCurrentValue = tStepStartValue + this.stepCurrentValue;
                    }

                    // The 100 ms pause sets both the report rate and the speed of the simulated
                    // creep above.
                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 定时报告文件生成状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStateTimer(object aState)
        {
            // Timer callback created by GetFileState with no period. Each run reports the
            // generation state with the elapsed time, and the finally block re-arms the timer for
            // one more run, so runs never overlap.
            try
            {
                // All conditions are rechecked on every run because the task can end, or the poll
                // can replace fileState, between runs.
                if (this.task != null && this.stateTimer != null && !this.task.IsCancel && !this.task.IsComplate && this.fileState != null)
                {
                    string tTime = FormatTime(this.stateStopwatch.Elapsed);
                    string tStepName = "获取文件信息";
                    lock (this.stateLock)
                    {
                        // Only these three states produce a line; expired, failed or any other
                        // value is reported by GetFileState itself.
                        switch (this.fileState.isGenerated)
                        {
                            case "success":
                                this.ReportMessage(tStepName, "成功", tTime, null);
                                break;
                            case "waiting":
                                this.ReportMessage(tStepName, "开始", tTime, null);
                                break;
                            case "generating":
                                this.ReportMessage(tStepName, "生成中", tTime, null);
                                break;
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
                if (this.task != null && this.stateTimer != null && !this.task.IsCancel && !this.task.IsComplate && this.fileState != null)
                {
                    // Re-arming only while the file is waiting or generating means the timer stops
                    // once the poll sees a final state or marks an API error as failed.
                    if (this.fileState.isGenerated == "waiting" || this.fileState.isGenerated == "generating")
                    {
                        // Schedules a single run 500 ms later; Timeout.Infinite keeps the timer
                        // one-shot.
                        this.stateTimer.Change(this.stateTimerInterval, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// 格式化耗时
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FormatTime(TimeSpan aTime)
        {
            // Builds a days, hours, minutes and seconds text. A unit is shown once the whole span
            // reaches it, using the component value, so lower units appear even when they are
            // zero: 1 day 3 hours 0 minutes 5 seconds gives 1天3小时0分5秒, and 45 seconds gives only
            // 45秒.
            StringBuilder tStr = new StringBuilder();
            try
            {
                if ((int)aTime.TotalDays > 0)
                {
                    tStr.Append(aTime.Days + "天");
                }
                if ((int)aTime.TotalHours > 0)
                {
                    tStr.Append(aTime.Hours + "小时");
                }
                if ((int)aTime.TotalMinutes > 0)
                {
                    tStr.Append(aTime.Minutes + "分");
                }
                tStr.Append(aTime.Seconds + "秒");
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            // On an exception the partial text built so far is returned.
            return tStr.ToString();
        }

        /// <summary>
        /// 下载数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EDownloadResult Download()
        {
            // The steps must run in this order because each one fills state the next reads.
            // ConnectAccount sets accountService. CreateTask fills allObjects with the file id.
            // GetFileState fills fileState with path, md5 and size. DownloadFile sets
            // downloadFilePath. UnzipFile sets dataFilePath for WriteData.
            try
            {
                // Reset to 0 so the progress thread starts at the first slice; the thread is
                // created only while the field is null, so a repeated call on the same instance
                // starts no new thread.
                this.currentStep = 0;
                if (this.progressThread == null)
                {
                    this.progressThread = new Thread(new ThreadStart(UpdateProgress));
                    this.progressThread.IsBackground = true;
                    this.progressThread.Start();
                }

                // The task key holds the account id as text; it selects the auth header.
                long tUid = MyConvert.ToLong(this.task.Key.Key);

                //连接账户API
                if (!ConnectAccount("连接账户API。", tUid))
                {
                    return EDownloadResult.Fail;
                }

                //创建任务
                if (!CreateTask("创建任务"))
                {
                    return EDownloadResult.Fail;
                }

                // Each currentStep value is set once the preceding call has succeeded, and the
                // progress thread picks it up on its next tick.
                this.currentStep = DownloadReportValueStep.CreateTask;
                //获取账户信息
                if (!GetFileUrl("获取账户信息"))
                {
                    return EDownloadResult.Fail;
                }

                this.currentStep = DownloadReportValueStep.CreateData;
                //获取文件
                if (!GetFileState("获取文件信息"))
                {
                    return EDownloadResult.Fail;
                }
                // Sends the full generated file state as JSON to tracking before the download
                // starts.
                TrackingManager.Click(EModuleCode.更新, 111, "文件信息", EDepth.文件列表, JsonHelper.SerializeObject(this.fileState));

                this.currentStep = DownloadReportValueStep.DownloadFile;
                //下载文件
                if (!DownloadFile("开始下载文件"))
                {
                    return EDownloadResult.Fail;
                }

                // 解压数据
                if (!UnzipFile("开始解压文件"))
                {
                    return EDownloadResult.Fail;
                }

                // WriteData's result is held in a variable so that the account sync below still
                // runs when writing fails.
                this.currentStep = DownloadReportValueStep.SaveData;
                //写入表
                bool tWriteResult = WriteData();

                //更新账户信息
                if (this.selectInfo.ClearOther || this.selectInfo.IsAllAccount)
                {
                    SyncAccount(this.task.Key);
                }

                if (!tWriteResult)
                {
                    return EDownloadResult.Fail;
                }

                // These three only record results. Each checks for a whole-account data download
                // itself and logs its own errors, so none of them can turn the result into Fail.
                SaveAccountDataCount();
                SaveDownloadSetting();
                TrackDataCount();

                //删除下载的文件
                DeleteDownloadFile("删除下载文件");

                // Setting Complate ends the progress thread's loop; the bar is then reported full
                // at 70 of 70, with SaveData at 20 of 20.
                this.currentStep = DownloadReportValueStep.Complate;
                DownloadReportValueModel tValueModel3 = new DownloadReportValueModel();
                tValueModel3.Step = DownloadReportValueStep.SaveData;
                tValueModel3.StepCurrentValue = 20;
                tValueModel3.StepMaxValue = 20;
                ReportValue(70, 70, tValueModel3);

                return EDownloadResult.Success;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return EDownloadResult.Fail;
            }
            finally
            {
                // Setting Complate on every exit, including failures and exceptions, is what ends
                // the progress thread; without it the thread would keep looping.
                this.currentStep = DownloadReportValueStep.Complate;
            }
        }

        /// <summary>
        /// 等待后台生成数据文件
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetFileState(string aStepName)
        {
            // Polls the server every 2 seconds until the data file for allObjects.fileId is
            // reported generated. Only success returns true. Expired, failed, an API error, an
            // exception or a cancel return false. Any other state, such as waiting or generating,
            // keeps the loop going.
            string tStepName = aStepName;

            try
            {
                if (this.task.IsCancel)
                {
                    this.ReportMessage(tStepName, "失败：", "任务已经取消", Brushes.Red);
                    return false;
                }

                this.ReportMessage(tStepName, "开始", "", null);

                // fileState is seeded with waiting before the timer starts, because the timer's
                // first run fires at once and needs a state to report and to decide whether to
                // re-arm.
                this.fileState = new AccountResponse.GetFileStateType();
                this.fileState.isGenerated = "waiting";
                // Due time 0 and period Infinite give one immediate run, after which OnStateTimer
                // re-arms itself.
                this.stateTimer = new Timer(new TimerCallback(OnStateTimer), null, 0, Timeout.Infinite);
                // Measures the time since polling began; the timer reads it for its elapsed-time
                // text.
                this.stateStopwatch = new Stopwatch();
                this.stateStopwatch.Start();

                APIResult tResult = null;
                while (true)
                {
                    if (this.task.IsCancel)
                    {
                        this.ReportMessage(tStepName, "失败：", "任务已经取消", Brushes.Red);
                        return false;
                    }

                    AccountResponse.GetFileStateType tState = new AccountResponse.GetFileStateType();
                    tResult = this.accountService.getFileState(this.allObjects.fileId, out tState);
                    if (tResult.Status != ResultStatus.Success)
                    {
                        // Marking failed makes the timer stop re-arming on its next check.
                        this.fileState.isGenerated = "failed";
                        this.ReportMessage(tStepName, "失败：", APIFailureHelper.GetFailureMessage(tResult.Failures), Brushes.Red);
                        return false;
                    }

                    // Replacing fileState lets the timer see the new state; it also carries the
                    // path, md5 and size that DownloadFile reads later.
                    this.fileState = tState;
                    // The lock keeps this check from interleaving with the timer's report of the
                    // same state.
                    lock (this.stateLock)
                    {
                        switch (this.fileState.isGenerated)
                        {
                            case "success":
                                return true;
                            case "expired":
                                this.ReportMessage(tStepName, "失败：", "数据文件已失效", Brushes.Red);
                                return false;
                            case "failed":
                                this.ReportMessage(tStepName, "失败：", APIFailureHelper.GetFailureMessage(tResult.Failures), Brushes.Red);
                                return false;
                        }
                    }

                    Thread.Sleep(2000);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                this.ReportMessage(tStepName, "失败：", ex.Message, Brushes.Red);
                return false;
            }
        }

        /// <summary>
        /// 报告数据文件地址
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetFileUrl(string aStepName)
        {
            // Makes no network call. It only builds a web address from the file id obtained by
            // CreateTask and reports it as the step result; an exception here, for example with no
            // allObjects, is reported as a failure.
            string tStepName = aStepName;

            try
            {
                if (this.task.IsCancel)
                {
                    this.ReportMessage(tStepName, "失败：", "任务已经取消", Brushes.Red);
                    return false;
                }

                this.ReportMessage(tStepName, "开始", "", null);

                string tUrl = "https://www.baidu.com/search/sem/check-keywords?uid=" + this.allObjects.fileId;
                this.ReportMessage(tStepName, "成功", tUrl, null);

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                this.ReportMessage(tStepName, "失败：", ex.Message, Brushes.Red);
                return false;
            }
        }

        /// <summary>
        /// 更新账户信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncAccount(DBKey aKey)
        {
            // Refreshes the stored record for the account from the API. It opens its own
            // AccountService from the key rather than reusing accountService. It returns quietly
            // on cancel, a missing auth header or a failed info call, and nothing it does changes
            // the download result.
            try
            {
                if (this.task.IsCancel)
                {
                    return;
                }

                APIAuthHeader tAPIAuthHeader = AuthHeaderFactory.GetAuthHeaderByID(MyConvert.ToLong(aKey.Key));
                if (tAPIAuthHeader == null)
                {
                    return;
                }

                AccountService tService = new AccountService(tAPIAuthHeader);
                AccountResponse.GetInfoType tInfo = null;
                // An info call that fails or returns nothing leaves the stored account untouched.
                if (tService.getInfo(out tInfo).Status != ResultStatus.Success || tInfo == null)
                {
                    return;
                }

                string tExcludeIps = "";
                AccountResponse.GetExcludeIpType tExcludeIp = null;
                // Exclude IPs are stored as a JSON array only when the call succeeds with a
                // non-empty list; otherwise an empty string is stored.
                if (tService.getExcludeIp(out tExcludeIp).Status == ResultStatus.Success && tExcludeIp.excludeIpList != null && tExcludeIp.excludeIpList.Count > 0)
                {
                    tExcludeIps = JsonHelper.SerializeObject(tExcludeIp.excludeIpList);
                }

                // Checked again after the two API calls so that a cancel during them skips the
                // local write.
                if (this.task.IsCancel)
                {
                    return;
                }

                try
                {
                    // SetAddDefault fills the defaults first, and the API values below then
                    // overwrite most fields.
                    MAccount tAccount = new MAccount();
                    BAccount.SetAddDefault(aKey, tAccount);
                    tAccount.Tag = ETagType.Default;
                    tAccount.TagBak = ETagType.Default;
                    tAccount.Balance = tInfo.balance;

                    // The domain text becomes a JSON array: "A.com,b.com " is lowered and trimmed,
                    // then split to ["a.com","b.com"], while a single host becomes ["a.com"].
                    // Parts are not trimmed after the split, and a comma at index 0 takes the
                    // single-host path. An empty value is kept as received.
                    string tDomain = tInfo.allowDomain;
                    if (!string.IsNullOrEmpty(tDomain))
                    {
                        tDomain = tDomain.ToLower().Trim();
                        if (tDomain.IndexOf(",") > 0)
                        {
                            tDomain = JsonHelper.SerializeObject(tDomain.Split(new char[] { ',' }));
                        }
                        else
                        {
                            tDomain = "[\"" + tDomain + "\"]";
                        }
                    }
                    tAccount.Domain = tDomain;

                    // Mobile domains get the same conversion, then four fixed host names are
                    // removed from the list; if nothing is left the field becomes an empty string.
                    string tMobileDomain = tInfo.allowMobileDomain;
                    if (!string.IsNullOrEmpty(tMobileDomain))
                    {
                        tMobileDomain = tMobileDomain.ToLower().Trim();
                        if (tMobileDomain.IndexOf(",") > 0)
                        {
                            tMobileDomain = JsonHelper.SerializeObject(tMobileDomain.Split(new char[] { ',' }));
                        }
                        else
                        {
                            tMobileDomain = "[\"" + tMobileDomain + "\"]";
                        }

                        List<string> tMobileDomainList = JsonHelper.Deserialize<List<string>>(tMobileDomain);
                        if (tMobileDomainList != null && tMobileDomainList.Count > 0)
                        {
                            tMobileDomainList.Remove("m.default-site-1.example");
                            tMobileDomainList.Remove("m.default-site-2.example");
                            tMobileDomainList.Remove("m.default-site-3.example");
                            tMobileDomainList.Remove("m.default-site-4.example");
                        }

                        if (tMobileDomainList.Count > 0)
                        {
                            tMobileDomain = JsonHelper.SerializeObject(tMobileDomainList);
                        }
                        else
                        {
                            tMobileDomain = "";
                        }
                    }
                    tAccount.MobileDomain = tMobileDomain;

                    tAccount.Budget = tInfo.budget;
                    tAccount.MvBudget = tInfo.mvBudget;
                    tAccount.AppBudget = tInfo.appBudget;
                    tAccount.OnlineStatus = (EOnlineStatus)tInfo.status;
                    tAccount.ID = tInfo.uid;
                    tAccount.Name = tInfo.userName;
                    tAccount.ComName = tInfo.companyName;
                    tAccount.Industry1 = tInfo.industry1;
                    tAccount.Industry2 = tInfo.industry2;
                    tAccount.ExcludeIps = tExcludeIps;

                    // The two lists derived above are also registered through AllowDomainFactory
                    // under the account key.
                    List<string> tDomains = JsonHelper.Deserialize<List<string>>(tAccount.Domain);
                    List<string> tMobileDomains = JsonHelper.Deserialize<List<string>>(tAccount.MobileDomain);
                    AllowDomainFactory.SetAllowDomain(aKey, tDomains, tMobileDomains);

                    tAccount.AllowDevice = tInfo.allowDevice;
                    tAccount.IsMedical = (EIsMedical)tInfo.isMedical;
                    BAccount.UpdateBak(tAccount);

                    // Reusing the UUID of the first stored account keeps the record's identity
                    // across downloads; a new one is made from the key only when none is stored.
                    List<MAccount> tAccountList = BAccount.GetList(aKey, null, null, null);
                    if (tAccountList != null && tAccountList.Count > 0)
                    {
                        tAccount.UUID = tAccountList[0].UUID;
                    }
                    else
                    {
                        tAccount.UUID = GuidFactory.GetGuid(aKey);
                    }

                    // Replace writes the single refreshed record for this key.
                    BAccount.Replace(aKey, new List<MAccount>() { tAccount });
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除下载的文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteDownloadFile(string aStepName)
        {
            // Deletes downloadFilePath with its contents only if it is a directory, which is what
            // the zip branch of UnzipFile creates. After a gzip or plain JSON download the path is
            // a file, and nothing is removed here. The step line is reported whether or not
            // anything was deleted.
            try
            {
                if (!string.IsNullOrEmpty(this.downloadFilePath) && Directory.Exists(this.downloadFilePath))
                {
                    Directory.Delete(this.downloadFilePath, true);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("DeleteDownloadFileError!", ex);
            }

            this.ReportMessage(aStepName, "", "", null);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DownloadFile(string aStepName)
        {
            // Downloads the generated file described by fileState into a folder named after the
            // current time, as a file named after the account key and the time. If the result's
            // format cannot be recognised, the method downloads once more by calling itself;
            // isRedownloaded limits this to one retry per instance.
            string tStepName = aStepName;
            string tFileName;
            bool tIsComplete;
            DownloadFileInfo tFileInfo;

            try
            {
                if (this.task.IsCancel)
                {
                    this.ReportMessage(tStepName, "失败：", "任务已经取消", Brushes.Red);
                    return false;
                }

                this.ReportMessage(tStepName, "开始", "", null);

                // Each call, including the retry, recomputes the folder and path from the current
                // second, and downloadFilePath ends up pointing at the last attempt. A leftover
                // file already at that path is deleted first.
                this.downloadFolder = Path.Combine(EditorConfig.DownloadFilePath, DateTime.Now.ToString("yyyy年MM月dd日 HH时mm分ss秒"));
                tFileName = this.task.Key.Key.ToString() + DateTime.Now.ToString(" yyyy-MM-dd-HH-mm-ss");
                if (!Directory.Exists(this.downloadFolder))
                {
                    Directory.CreateDirectory(this.downloadFolder);
                }
                this.downloadFilePath = Path.Combine(this.downloadFolder, tFileName);
                if (File.Exists(this.downloadFilePath))
                {
                    try
                    {
                        File.Delete(this.downloadFilePath);
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                }

                tIsComplete = false;
                tFileInfo = new DownloadFileInfo();
                tFileInfo.fileMd5 = this.fileState.fileMd5;
                tFileInfo.filePath = this.fileState.filePath;
                tFileInfo.fileSize = this.fileState.fileSize;

                // The helper receives the md5, server path and size from fileState, and calls
                // ReportDownLoadCallback with progress while it runs.
                APIResult tResult = DownloadFileHelper.DownloadFile(this.task, tStepName, tFileInfo, this.downloadFilePath, true, ReportDownLoadCallback);

                if (tResult.Status != ResultStatus.Success)
                {
                    this.ReportMessage(tStepName, "失败：", APIFailureHelper.GetFailureMessage(tResult.Failures), Brushes.Red);
                    return false;
                }

                if (this.task.IsCancel)
                {
                    this.ReportMessage(tStepName, "失败：", "任务已经取消", Brushes.Red);
                    return false;
                }

                if (MyFileExtension.GetFileExtension(this.downloadFilePath) == FileExtension.CustomError)
                {
                    //文件格式无法识别时，重新下载一次
                    string tStepNameResult = "找到下载URL地址：" + tStepName;

                    this.ReportMessage(tStepNameResult, "开始", "", null);

                    // On the first unrecognised file the method retries through a recursive call;
                    // on a second one tIsComplete stays false and the method fails. Inside the
                    // retry isRedownloaded is already true, so it cannot recurse again.
                    if (!this.isRedownloaded)
                    {
                        this.isRedownloaded = true;
                        tIsComplete = DownloadFile(tStepName);
                    }

                    if (!tIsComplete)
                    {
                        return false;
                    }

                    // After a retry the format is checked again, now on the retried file's path.
                    if (MyFileExtension.GetFileExtension(this.downloadFilePath) == FileExtension.CustomError)
                    {
                        this.ReportMessage(tStepNameResult, "失败：", "未找到到下载URL地址", Brushes.Red);
                        return false;
                    }

                    tIsComplete = true;
                    FileInfo tFileInfo3 = new FileInfo(this.downloadFilePath);
                    String tMsg = "文件大小:" + MyTools.GetFileSizeStr(tFileInfo3.Length);
                    this.ReportMessage(tStepName, "成功", tMsg, null);

                    return tIsComplete;
                }
                else
                {
                    tIsComplete = true;
                    FileInfo tFileInfo2 = new FileInfo(this.downloadFilePath);
                    String tMsg = "文件大小:" + MyTools.GetFileSizeStr(tFileInfo2.Length);
                    this.ReportMessage(tStepName, "成功", tMsg, null);

                    return tIsComplete;
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                this.ReportMessage(tStepName, "失败：", ex.Message, null);
                return false;
            }
        }

        /// <summary>
        /// 接收下载文件回调
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportDownLoadCallback(String aStep, DownloadCallbackInfo aInfo)
        {
            // Called by DownloadFileHelper during the download. Each call reports the bytes
            // received so far as a size text under the step name; a null info is ignored.
            string tStepName = aStep;

            try
            {
                if (aInfo != null)
                {
                    long tFileSize = MyConvert.ToLong(aInfo.FileInfo.fileSize);
                    string tFileSizeStr = MyTools.GetFileSizeStr(aInfo.DownloadByteSize);
                    this.ReportMessage(tStepName, "开始", tFileSizeStr, null);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                this.ReportMessage(tStepName, "失败：", ex.Message, null);
            }
        }

        /// <summary>
        /// 连接账户API
        /// </summary>
        /// <param name="aStepName"></param>
        /// <param name="aUid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConnectAccount(string aStepName, long aUid)
        {
            // Looks up the stored auth header for the account id and builds the AccountService
            // that CreateTask and GetFileState use. With no header the step fails with a
            // missing-authorization message, and no service is made.
            string tStepName = aStepName;

            try
            {
                if (this.task.IsCancel)
                {
                    this.ReportMessage(tStepName, "失败：", "任务已经取消", Brushes.Red);
                    return false;
                }

                this.ReportMessage(tStepName, "开始", "", null);

                APIAuthHeader tAPIAuthHeader = AuthHeaderFactory.GetAuthHeaderByID(aUid);
                if (tAPIAuthHeader == null)
                {
                    this.ReportMessage(tStepName, "失败：", "未找到授权文件", Brushes.Red);
                    return false;
                }

                this.accountService = new AccountService(tAPIAuthHeader);
                this.ReportMessage(tStepName, "成功", "", null);

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                this.ReportMessage(tStepName, "失败：", ex.Message, Brushes.Red);
                return false;
            }
        }

        /// <summary>
        /// 写入数据
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteData()
        {
            // Has no try block of its own, so an exception from DataCollector reaches Download's
            // catch, which logs it and returns Fail. The collector reads dataFilePath set by
            // UnzipFile and reports each saved item through OnDataSaved.
            if (this.task.IsCancel)
            {
                this.ReportMessage("写入数据", "失败：", "任务已经取消", null);
                return false;
            }

            DataCollector tCollector = new DataCollector(this.task, this.selectInfo, this.dataFilePath, new Action<double, double, EDataType>(this.OnDataSaved));
            return tCollector.Collect();
        }

        /// <summary>
        /// 创建任务
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateTask(string aStepName)
        {
            // Asks the API for the account's objects and stores the answer in allObjects, whose
            // fileId GetFileUrl and GetFileState use. A whole-account download passes null for the
            // plan list; otherwise only the selected plan ids are sent.
            string tStepName = aStepName;

            try
            {
                if (this.task.IsCancel)
                {
                    this.ReportMessage(tStepName, "失败：", "任务已经取消", Brushes.Red);
                    return false;
                }

                this.ReportMessage(tStepName, "开始", "", null);

                APIResult tStateResult = new APIResult();

                if (this.selectInfo.IsAllAccount)
                {
                    tStateResult = this.accountService.getAllObjects(null, this.selectInfo.IsDownloadFengWu, out this.allObjects);
                }
                else
                {
                    tStateResult = this.accountService.getAllObjects(this.selectInfo.PlanIDs, this.selectInfo.IsDownloadFengWu, out this.allObjects);
                }

                if (tStateResult.Status != ResultStatus.Success)
                {
                    this.ReportMessage(tStepName, "失败：", APIFailureHelper.GetFailureMessage(tStateResult.Failures), Brushes.Red);
                    return false;
                }
                this.ReportMessage(tStepName, "成功", "", null);

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                this.ReportMessage(tStepName, "失败：", ex.Message, Brushes.Red);
                return false;
            }
        }

        /// <summary>
        /// 解压下载的文件并验证文件类型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool UnzipFile(string aStepName)
        {
            // Detects the downloaded file's format through MyFileExtension and turns the file into
            // one JSON file at dataFilePath. On any failure the step reports the error and returns
            // false, which stops Download before writing.
            string tStepName = aStepName;

            try
            {
                if (this.task.IsCancel)
                {
                    this.ReportMessage(tStepName, "失败：", "任务已经取消", null);
                    return false;
                }

                this.ReportMessage(tStepName, "开始", "", null);

                FileExtension tExtension = MyFileExtension.GetFileExtension(this.downloadFilePath);

                if (tExtension == FileExtension.CustomError)
                {
                    this.ReportMessage(tStepName, "格式错误", "无法识别下载文件的格式", null);
                    return false;
                }

                bool tIsComplate = false;
                string tError = "";
                switch (tExtension)
                {
                    // Zip: the file is renamed with a .zip suffix so that a directory can be
                    // created at its old path, and the archive is extracted there. A download path
                    // X thus becomes X.zip plus folder X, and the first .json file found inside
                    // becomes dataFilePath.
                    case FileExtension.Zip:
                        string tZipFilePath = this.downloadFilePath + ".zip";
                        string tZipFileDir = this.downloadFilePath;
                        System.IO.File.Move(this.downloadFilePath, tZipFilePath);
                        if (!Directory.Exists(tZipFileDir))
                        {
                            Directory.CreateDirectory(tZipFileDir);
                        }

                        String tFilePath = "";
                        tIsComplate = MyCompression.UnMakeZipFile(tZipFilePath, tZipFileDir, "");

                        if (tIsComplate)
                        {
                            foreach (string tFilePathTemp in Directory.GetFiles(tZipFileDir))
                            {
                                // Both tests run on the lowered path and require the name to end
                                // in .json, so data.JSON matches and data.json.bak does not.
                                if (tFilePathTemp.ToLower().IndexOf(".json") > 0 && tFilePathTemp.ToLower().EndsWith(".json"))
                                {
                                    tFilePath = Path.Combine(tZipFileDir, tFilePathTemp);
                                    break;
                                }
                            }
                            // With no .json file in the archive the step fails even though
                            // extraction worked.
                            if (!string.IsNullOrEmpty(tFilePath))
                            {
                                this.dataFilePath = tFilePath;
                            }
                            else
                            {
                                tError = "解压后文件中没有json格式的文件";
                                tIsComplate = false;
                            }
                        }
                        break;
                    // Gzip is decompressed into the same path plus .json, and the original file
                    // stays in place.
                    case FileExtension.Gzip:
                        this.dataFilePath = this.downloadFilePath + ".json";
                        tIsComplate = MyCompression.UnMakeGZipFile(this.downloadFilePath, this.dataFilePath);
                        break;
                    // Plain JSON is copied to the same path plus .json, overwriting any earlier
                    // copy, so every accepted format leaves dataFilePath ending in .json.
                    case FileExtension.Json:
                        this.dataFilePath = this.downloadFilePath + ".json";
                        File.Copy(this.downloadFilePath, this.dataFilePath, true);
                        tIsComplate = true;
                        break;
                    case FileExtension.CustomError:
                        tError = "未找到入口文件";
                        tIsComplate = false;
                        break;
                }

                if (!tIsComplate)
                {
                    this.ReportMessage(tStepName, "失败：", tError, null);
                    return false;
                }

                // The size reported is that of the resulting JSON file, not of the download.
                System.IO.FileInfo tFilePathInfo = new System.IO.FileInfo(this.dataFilePath);
                String tMsg = "文件大小:" + MyTools.GetFileSizeStr(tFilePathInfo.Length);
                this.ReportMessage(tStepName, "成功", tMsg, null);

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                this.ReportMessage(tStepName, "失败：", ex.Message, null);
                return false;
            }
        }

        /// <summary>
        /// 报告消息
        /// </summary>
        /// <param name="title"></param>
        /// <param name="content"></param>
        /// <param name="desc"></param>
        /// <param name="color"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportMessage(string title, string content = "", string desc = "", SolidColorBrush color = null)
        {
            try
            {
                // Every step line goes through here. Title is the step name, content the status
                // and desc the detail; a null color keeps the default text color, while failures
                // pass red. Reporting errors are logged and swallowed, so they never stop a step.
                DownloadReportDetailItemModel tItemModel = new DownloadReportDetailItemModel();
                tItemModel.Title = title;
                tItemModel.Content = content;
                tItemModel.Desc = desc;
                tItemModel.TextColor = color;

                this.task.ReportMessage(tItemModel);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 报告进度
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReportValue(double aCurrentValue, double aMaxValue, DownloadReportValueModel aValueModel)
        {
            try
            {
                // Forwards progress to the task; exceptions are logged and swallowed so the
                // progress thread keeps running.
                this.task.ReportValue(aCurrentValue, aMaxValue, aValueModel);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 记录数据统计到账户
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveAccountDataCount()
        {
            try
            {
                // Runs only for whole-account data downloads. Each counted type is copied into its
                // matching field of the stats model, and types never written keep the model's
                // default. The model is then sent through StatService with the account id.
                if (this.selectInfo.Type == DownloadType.Data && this.selectInfo.IsAllAccount)
                {
                    StatService tProxy = new StatService();
                    AccountDataCount tModel = new AccountDataCount();
                    tModel.AccID = MyConvert.ToLong(this.task.Key.Key);
                    tModel.Platform = EPlatform.百度;
                    tModel.ProName = EditorConfig.EditType.ToString();

                    if (dataCounts.ContainsKey(EDataType.Plan))
                    {
                        tModel.P = dataCounts[EDataType.Plan].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.Group))
                    {
                        tModel.G = dataCounts[EDataType.Group].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.Keyword))
                    {
                        tModel.K = dataCounts[EDataType.Keyword].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.Idea))
                    {
                        tModel.I = dataCounts[EDataType.Idea].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.Windows))
                    {
                        tModel.F_W = dataCounts[EDataType.Windows].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.Guides))
                    {
                        tModel.F_G = dataCounts[EDataType.Guides].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.Lists))
                    {
                        tModel.F_Lis = dataCounts[EDataType.Lists].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.Links))
                    {
                        tModel.F_Lin = dataCounts[EDataType.Links].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.PCShortSublinks))
                    {
                        tModel.F_PCSS = dataCounts[EDataType.PCShortSublinks].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.MobileShortSublinks))
                    {
                        tModel.F_MSS = dataCounts[EDataType.MobileShortSublinks].Count;
                    }
                    if (dataCounts.ContainsKey(EDataType.ShortGuides))
                    {
                        tModel.F_SG = dataCounts[EDataType.ShortGuides].Count;
                    }
                    tProxy.AccData(tModel);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("AccountDataCountSaveError!", ex);
            }
        }

        /// <summary>
        /// 保存最后一次下载数据文件的信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveDownloadSetting()
        {
            try
            {
                if (this.selectInfo.Type == DownloadType.Data && this.selectInfo.IsAllAccount)
                {
                    // Stores the account id, the time and downloadFilePath as JSON in the
                    // application settings file. The section is for download settings and the key
                    // is the account id, so each account keeps one entry that its next
                    // whole-account download replaces.
                    IniFileHelper tIni = new IniFileHelper(EditorConfig.AppSettingFilePath);
                    if (tIni == null)
                    {
                        return;
                    }

                    DownloadSetting tSetting = new DownloadSetting();
                    tSetting.AccountID = MyConvert.ToLong(this.task.Key.Key);
                    tSetting.DownloadTime = DateTime.Now;
                    tSetting.FilePath = this.downloadFilePath;
                    string tDataJson = JsonHelper.SerializeObject(tSetting);

                    tIni.WriteString("DownloadSetting", tSetting.AccountID.ToString(), tDataJson);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("DownloadSettingSaveError!", ex);
            }
        }

        /// <summary>
        /// 记录下载数据统计
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TrackDataCount()
        {
            try
            {
                // Builds one text of "name：count;" pairs, one per counted type; two types give
                // something like "A：120;B：3;", with names taken from each type's bound text. The
                // text is sent to tracking, and nothing is sent when no type was counted.
                if (this.selectInfo.Type == DownloadType.Data && this.selectInfo.IsAllAccount && dataCounts.Count > 0)
                {
                    StringBuilder tStr = new StringBuilder();
                    foreach (var item in dataCounts)
                    {
                        tStr.Append(string.Format("{0}：{1};", item.Key.GetAttachBinderData(), item.Value.Count));
                    }
                    TrackingManager.ClickV2(EModuleCodeV2.账户下载, 1001001, tStr.ToString(), "", EDepth.文件列表);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("DownloadDataCountError!", ex);
            }
        }

        #endregion
    }
}
