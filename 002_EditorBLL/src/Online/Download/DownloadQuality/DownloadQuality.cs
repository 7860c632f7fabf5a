/*
 * Runs one report download task from start to finish. It gets the account's API credentials from
 * the task key, asks the account service for the objects to report on, polls the server until the
 * report file is generated, downloads the file, unpacks it to a single file ending in
 * ".excel.excel", and hands that file to DownloadRunner to save the data. Download calls these
 * steps in order; each step checks the task's cancel flag first and returns false to stop the run.
 * A background thread turns the shared _CurrentValueStep field into progress values, while a
 * one-shot timer that re-arms itself from its own callback shows the elapsed polling time.
 */
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.Common;
using Pro.Common.Tools;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Media;

namespace Editor.BLL.Online.Download.DownloadQuality
{
    /// <summary>
    /// Holds the state of a single run. _SetToken builds the account service, _GetAllPlan sets the
    /// fileId, polling sets the file state, and the download and unpack steps set the paths. Each
    /// field is written by one step and read by later ones, so the steps only work in the order
    /// Download calls them. The progress fields are shared with the background thread and the timer
    /// callback without locks. Only the switches on the file state, in the poll loop and in the
    /// timer callback, run under _MessageLockObj.
    /// </summary>
    public class DownloadQuality
    {
        #region  ================变量区================
        /// <summary>
        /// 任务关联的对象
        /// </summary>
        private TaskCommand _TaskComm;

        /// <summary>
        /// 任务下载的数据选择说明
        /// </summary>
        private DownloadSelectInfo _SelectInfo;

        /// <summary>
        /// 账户API服务
        /// </summary>
        private AccountService _AccountAPI;

        /// <summary>
        /// 当前下载的数据文件路径
        /// </summary>
        private string _CurrentDownloadFilePath = "";


        /// <summary>
        /// 数据压缩包存放路径
        /// </summary>
        private string _FilePath = "";

        /// <summary>
        /// 报告下载文件夹
        /// </summary>
        private string _FileDirectory = "";

        /// <summary>
        /// 报告下载时返回的文件ID
        /// </summary>
        private GetAllObjectsType _CreateReportInfo;

        /// <summary>
        /// 获取文件状态
        /// </summary>
        private GetFileStateType _FileStateType;

        /// <summary>
        /// 是否已尝试重新下载
        /// </summary>
        private bool _IsHaveReCompatibility = false;

        /// <summary>
        /// 当前报告内部各个数据的统计
        /// </summary>
        private ConcurrentDictionary<EDataType, DownloadReportSaveData> _NumberDatas = new ConcurrentDictionary<EDataType, DownloadReportSaveData>();


        /// <summary>
        /// 日志报告的当前执行位置
        /// </summary>
        private DownloadReportValueStep _CurrentValueStep;

        /// <summary>
        /// 当前步骤对应的总数
        /// </summary>
        private double _CurrentingStepTotalValue = 0;

        /// <summary>
        /// 当前步骤对应的值
        /// </summary>
        private double _CurrentingStepValue = 0;

        /// <summary>
        /// 下载完成之前 百分比最大值
        /// </summary>
        private double _DownloadPertMax = 0;


        /// <summary>
        /// 下载完成之前 百分比当前值
        /// </summary>
        private double _DownloadPertCurrent = 0;

        /// <summary>
        /// 数据保存的当前进度
        /// </summary>
        private double _TryDownloadCurrent;

        /// <summary>
        /// 数据保存的总进度
        /// </summary>
        private double _TryDownloadMax;

        /// <summary>
        /// 进度计算线程
        /// </summary>
        private Thread _ValueCalculateThread;

        /// <summary>
        /// 消息锁对象
        /// </summary>
        private object _MessageLockObj;

        /// <summary>
        /// 日志时间统计计时器，报告详情中计时的刷新
        /// </summary>
        private System.Threading.Timer _MessageTimer;

        /// <summary>
        /// 计时器刷新间隔（毫秒）
        /// </summary>
        private int _SwitchDownloadReportMillisecond;

        /// <summary>
        /// 报告文件生成的耗时
        /// </summary>
        private System.Diagnostics.Stopwatch _ReportEplase;

        #endregion


        #region  ================构造方法================
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DownloadQuality(TaskCommand aComm, DownloadSelectInfo aSelectInfo)
        {
            // Resets the path fields and the per-type counters. _AccountAPI stays null until
            // _SetToken runs, so no server call can come before that step.
            _CurrentDownloadFilePath = "";
            _FilePath = "";
            _FileDirectory = "";
            _NumberDatas = new ConcurrentDictionary<EDataType, DownloadReportSaveData>();
            // The value from MyTools.NewGuid is stored once in an object field and is the lock
            // shared by the poll loop and the timer callback. The 500 ms value is the delay
            // between timer ticks while the server builds the report.
            _MessageLockObj = MyTools.NewGuid();
            _SwitchDownloadReportMillisecond = 500;

            // Only field assignments sit inside this block; any exception is logged and not
            // rethrown, so the instance is still built.
            try
            {
                _SelectInfo = aSelectInfo;
                _TaskComm = aComm;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        #region  ================方法区================

        /// <summary>
        /// 下载数据，返回下载结果
        /// </summary>
        /// <returns>下载结果</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EDownloadResult Download()
        {
            // Each step sends its own status line and returns false on cancel or failure, so this
            // method only maps that result to Fail. Exceptions are logged and also give Fail.
            try
            {
                // The background thread reads _CurrentValueStep every 100 ms. Each assignment
                // below moves the progress bar into a new phase, so the step must be set before
                // the matching call starts.
                _CurrentValueStep = DownloadReportValueStep.SendReques;
                // The null check stops a second Download call on the same instance from starting a
                // second progress thread. As a background thread, it does not keep the process
                // alive on exit.
                if (_ValueCalculateThread == null)
                {
                    _ValueCalculateThread = new Thread(_ValueCalculateThreadWork);
                    _ValueCalculateThread.IsBackground = true;
                    _ValueCalculateThread.Start();
                }

                // The task key is converted to the account ID used to look up credentials. Both
                // _SetToken and _GetAllPlan run while the step is still SendReques.
                long ID = MyConvert.ToLong(_TaskComm.Key.Key);
                // Must run first, because it builds _AccountAPI and every later server call goes
                // through that field.
                if (!_SetToken("报告下载进程开始启动", ID))
                {
                    return EDownloadResult.Fail;
                }

                // Fills _CreateReportInfo, whose fileId the polling step asks about.
                if (!_GetAllPlan("任务初始化"))
                {
                    return EDownloadResult.Fail;
                }


                _CurrentValueStep = DownloadReportValueStep.CreateTask;
                // Only reports the fileId already returned by _GetAllPlan; no server call happens
                // in this step.
                if (!_CreateReport("发起服务器报告生成请求"))
                {
                    return EDownloadResult.Fail;
                }

                _CurrentValueStep = DownloadReportValueStep.CreateData;
                // Blocks and polls every 2 seconds until the server marks the file as generated.
                // On success, _FileStateType holds the path, size and MD5 that the download uses.
                if (!_LopReportFile("轮询报告文件生成状态"))
                {
                    return EDownloadResult.Fail;
                }
                // Sends a tracking event that carries the final file state serialized as JSON.
                TrackingManager.Click(EModuleCode.Invest, 111, "轮询报告文件生成状态成功", default(EDepth), JsonHelper.SerializeObject(_FileStateType));

                _CurrentValueStep = DownloadReportValueStep.DownloadFile;
                // Downloads to a dated zip path under EditorConfig.DownloadFilePath and sets
                // _FilePath. If the file comes back classified as ExcPendingAccount, the method
                // retries once by itself.
                if (!_DownloadFile("下载由服务器生成的报告文件"))
                {
                    return EDownloadResult.Fail;
                }




                // No step change happens here, so unpacking still counts as DownloadFile on the
                // progress bar. This step sets _CurrentDownloadFilePath for the saver.
                if (!_UnMakeReportFile("解压报告文件"))
                {
                    return EDownloadResult.Fail;
                }

                this._CurrentValueStep = DownloadReportValueStep.SaveData;
                // Runs synchronously. Progress during saving comes from _DataSavedCallBack, which
                // updates the fields the progress thread reads.
                if (!_SaveDownloadData())
                {
                    return EDownloadResult.Fail;
                }

                // Cleanup runs only when every step succeeded. On any earlier return, the
                // downloaded files stay where they are.
                _DeleteDownLoadFilesPath("清理临时文件");

                // Setting Complate ends the progress thread's loop. The explicit report of 70 of
                // 70, with SaveData at 20 of 20, then shows a full bar, because the thread's last
                // SaveData value is 20 × current / max and can be below 20.
                this._CurrentValueStep = DownloadReportValueStep.Complate;
                DownloadReportValueModel _ValueReportModel = new DownloadReportValueModel();
                _ValueReportModel.Step = DownloadReportValueStep.SaveData;
                _ValueReportModel.StepCurrentValue = 20;
                _ValueReportModel.StepMaxValue = 20;
                _ValueChanged(70, 70, _ValueReportModel);
                return EDownloadResult.Success;

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return EDownloadResult.Fail;
            }
            finally
            {
                // Runs on every exit, including failures and exceptions, so the progress thread's
                // loop condition is always met afterwards.
                this._CurrentValueStep = DownloadReportValueStep.Complate;
            }
        }

        /// <summary>
        /// 获取当前账户的全部计划ID
        /// </summary>
        /// <param name="aTitle"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool _GetAllPlan(string aTitle)
        {
            string _Title = aTitle;

            // The step methods share one pattern: check cancel, send a starting status line, do
            // the work, then send an ending line, or send a red failure line and return false.
            try
            {
                if (this._TaskComm.IsCancel)
                {
                    _ReportMessage(_Title, "取消报告生成", "", System.Windows.Media.Brushes.Red);
                    return false;
                }

                _ReportMessage(_Title, "开始执行", "", null);

                APIResult _Result = new APIResult();
                // With IsAllAccount the plan list passed is null; otherwise the selected PlanIDs
                // are passed. Unless the call throws, the out parameter overwrites
                // _CreateReportInfo even when the status is not success.
                if (this._SelectInfo.IsAllAccount)
                {
                    _Result = _AccountAPI.getAllObjects(null, 0, out this._CreateReportInfo);
                }
                else
                {
                    _Result = _AccountAPI.getAllObjects(this._SelectInfo.PlanIDs, 0, out this._CreateReportInfo);
                }

                // A non-success status stops the run and shows the API's failure text as the
                // detail.
                if (_Result.Status != ResultStatus.Success)
                {
                    _ReportMessage(_Title, "取消报告生成", APIFailureHelper.GetFailureMessage(_Result.Failures), System.Windows.Media.Brushes.Red);
                    return false;
                }

                _ReportMessage(_Title, "结束", "", null);
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ReportMessage(_Title, "取消报告生成", ex.Message, System.Windows.Media.Brushes.Red);
                return false;
            }

        }

        /// <summary>
        /// 获取到所有计划之后，开始发起报告请求
        /// </summary>
        /// <param name="aTitle"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool _CreateReport(string aTitle)
        {
            string _Title = aTitle;

            try
            {
                // If _CreateReportInfo were null, reading fileId below would throw, and the catch
                // would turn that into a red failure line.
                if (this._TaskComm.IsCancel)
                {
                    _ReportMessage(_Title, "取消报告生成", "", System.Windows.Media.Brushes.Red);
                    return false;
                }
                _ReportMessage(_Title, "开始执行", "", null);


                string _Messsage = "创建报告成功，ID：" + this._CreateReportInfo.fileId;
                _ReportMessage(_Title, "结束", _Messsage, null);

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ReportMessage(_Title, "取消报告生成", ex.Message, System.Windows.Media.Brushes.Red);
                return false;
            }

        }

        /// <summary>
        /// 删除下载文件所在文件夹
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void _DeleteDownLoadFilesPath(string aTitle)
        {
            // After a Zip extraction, _FilePath names the directory the archive was unpacked into,
            // so this removes the extracted files. After Gzip or Json it names a file,
            // Directory.Exists is false, and nothing is deleted.
            try
            {
                if (!string.IsNullOrEmpty(this._FilePath) && Directory.Exists(this._FilePath))
                {
                    Directory.Delete(_FilePath, true);
                }
            }
            catch (Exception ex)
            {
                // Deletion errors are only logged; Download still returns Success.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("删除下载文件夹失败", ex);
            }

            // The status line is sent whether or not the deletion worked.
            _ReportMessage(aTitle, "", "", null);

        }

        /// <summary>
        /// 下载报告
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool _DownloadFile(string aTitle)
        {
            string _Title = aTitle;


            try
            {
                if (this._TaskComm.IsCancel)
                {
                    _ReportMessage(_Title, "取消报告生成", "", System.Windows.Media.Brushes.Red);
                    return false;
                }
                _ReportMessage(_Title, "下载中", "", null);


                // Files go into a folder named by today's date. The file name is the task key plus
                // the same date, so task key 42 gives "42" + yyyyMMdd + ".zip", and a second
                // download of the same task on the same day uses the same path.
                this._FileDirectory = Path.Combine(EditorConfig.DownloadFilePath, DateTime.Now.ToString("yyyyMMdd"));
                string _FileName = this._TaskComm.Key.Key.ToString() + DateTime.Now.ToString("yyyyMMdd") + ".zip";
                if (!Directory.Exists(this._FileDirectory))
                {
                    Directory.CreateDirectory(this._FileDirectory);
                }

                this._FilePath = Path.Combine(_FileDirectory, _FileName);

                // Any file already at the path is deleted first, so the download starts without an
                // old target. If that deletion fails, it is logged and the download still goes
                // ahead.
                if (File.Exists(_FilePath))
                {
                    try
                    {
                        File.Delete(_FilePath);
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                }


                // _FirstIs2 holds the value returned at the end. It becomes true only once a
                // downloaded file is accepted and its size is reported.
                bool _FirstIs2 = false;
                DownloadFileInfo _DownloadFileInfo = new DownloadFileInfo();

                // Path, size and MD5 come from the last successful poll. The helper also gets the
                // task, the title, and _DownloadCallBack for byte counts during the transfer.
                _DownloadFileInfo.fileMd5 = this._FileStateType.fileMd5;
                _DownloadFileInfo.filePath = this._FileStateType.filePath;
                _DownloadFileInfo.fileSize = this._FileStateType.fileSize;

                var _Result = DownloadFileHelper.DownloadFile(this._TaskComm, _Title, _DownloadFileInfo, this._FilePath, true,
                    _DownloadCallBack);

                if (_Result.Status != ResultStatus.Success)
                {
                    _ReportMessage(_Title, "取消报告生成", APIFailureHelper.GetFailureMessage(_Result.Failures), System.Windows.Media.Brushes.Red);
                    return false;
                }

                // Cancel is checked again because the task can be cancelled while the transfer
                // runs.
                if (this._TaskComm.IsCancel)
                {
                    _ReportMessage(_Title, "取消报告生成", "", System.Windows.Media.Brushes.Red);
                    return false;
                }

                // MyFileExtension classifies the downloaded path. ExcPendingAccount leads to one
                // more full download attempt. Any other type is accepted here and left to the
                // unpacking step.
                switch (MyFileExtension.GetFileExtension(this._FilePath))
                {
                    case FileExtension.ExcPendingAccount:
                        {
                            string _SubTitle = "尝试重新生成报告:" + _Title;
                            _ReportMessage(_SubTitle, "", "", null);

                            // _IsHaveReCompatibility limits the retry to one. The recursive call
                            // deletes and re-downloads the same path. If it also gets
                            // ExcPendingAccount, the flag is already set, its _FirstIs2 stays
                            // false, and it returns false, which makes this call return false too.
                            if (!_IsHaveReCompatibility)
                            {
                                _IsHaveReCompatibility = true;
                                _FirstIs2 = _DownloadFile(_Title);
                            }

                            if (!_FirstIs2)
                            {
                                return false;
                            }

                            // Checks the file left by the recursive call once more. If it still
                            // has that type, the run fails with a red message asking the user to
                            // try again later.
                            switch (MyFileExtension.GetFileExtension(this._FilePath))
                            {
                                case FileExtension.ExcPendingAccount:
                                    {
                                        _ReportMessage(_SubTitle, "取消报告生成", "文件在账户和预选账户之间切换的频次过高，请稍后重试。下载失败", System.Windows.Media.Brushes.Red);
                                        _FirstIs2 = false;
                                        return _FirstIs2;
                                    }
                                default:
                                    break;
                            }

                            _FirstIs2 = true;


                            FileInfo _File = new FileInfo(this._FilePath);
                            string _Messsage = "文件大小：" + MyTools.GetFileSizeStr(_File.Length);

                            _ReportMessage(_Title, "结束", _Messsage, null);
                            break;
                        }
                    // Any type other than ExcPendingAccount, including types the unpacking step
                    // has no case for, counts as a successful download. The size line reads the
                    // file on disk.
                    default:
                        _FirstIs2 = true;

                        FileInfo _Files = new FileInfo(this._FilePath);
                        string _Messsages = "文件大小：" + MyTools.GetFileSizeStr(_Files.Length);

                        _ReportMessage(_Title, "结束", _Messsages, null);
                        break;
                }



                return _FirstIs2;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ReportMessage(_Title, "取消报告生成", ex.Message, null);
                return false;
            }
        }

        /// <summary>
        /// DownloadFileHelper calls this during the transfer. Each call sends a status line with
        /// the bytes received so far, formatted by MyTools.GetFileSizeStr. A null info object is
        /// ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void _DownloadCallBack(string aTitle, DownloadCallbackInfo aMessageCBI)
        {
            string _Title = aTitle;
            try
            {

                if (aMessageCBI != null)
                {

                    long _NLongTotalLength = MyConvert.ToLong(aMessageCBI.FileInfo.fileSize);//总数值 (文件总大小)

                    string _TotalSpeed = MyTools.GetFileSizeStr(aMessageCBI.DownloadByteSize);

                    _ReportMessage(_Title, "下载中", _TotalSpeed, null);

                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ReportMessage(_Title, "取消报告生成", ex.Message, null);
            }
        }

        /// <summary>
        /// 创建账户API服务
        /// </summary>
        /// <param name="aTitle"></param>
        /// <param name="aID"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool _SetToken(string aTitle, long aID)
        {
            string _Title = aTitle;

            try
            {
                if (this._TaskComm.IsCancel)
                {
                    _ReportMessage(_Title, "取消报告生成", "", System.Windows.Media.Brushes.Red);
                    return false;
                }
                _ReportMessage(_Title, "开始执行", "", null);



                // Credentials are looked up by the account ID taken from the task key. A null
                // header stops the run with an invalid-account message.
                APIAuthHeader _AuthHeader = Factory.AuthHeaderFactory.GetAuthHeaderByID(aID);
                if (_AuthHeader == null)
                {
                    _ReportMessage(_Title, "取消报告生成", "无效账户", System.Windows.Media.Brushes.Red);
                    return false;
                }

                // The service is stored in the field, not a local variable, because _GetAllPlan
                // and _LopReportFile call it later.
                _AccountAPI = new AccountService(_AuthHeader);
                _ReportMessage(_Title, "结束", "", null);
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ReportMessage(_Title, "取消报告生成", ex.Message, System.Windows.Media.Brushes.Red);
                return false;
            }

        }

        /// <summary>
        /// 同步账户信息到本地库
        /// </summary>
        /// <param name="aDBKey"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void _CreateAccount(DBKey aDBKey)
        {
            // Fetches the account's info and its excluded IP list through its own local
            // AccountService. It builds an MAccount from them and writes it to the local account
            // table. Cancel, a missing header or a failed info call simply returns, without any
            // status line.
            try
            {

                if (this._TaskComm.IsCancel)
                {
                    return;
                }

                APIAuthHeader _AuthHeader = Factory.AuthHeaderFactory.GetAuthHeaderByID(MyConvert.ToLong(aDBKey.Key));
                if (_AuthHeader == null)
                {
                    return;
                }


                AccountService _AccountAPI = new AccountService(_AuthHeader);
                GetInfoType _InfoAPI = null;
                // Without account info nothing is written. A failed call or an empty excluded IP
                // list only leaves ExcludeIps as an empty string.
                APIResult _InfoStatus = _AccountAPI.getInfo(out _InfoAPI);
                if (_InfoStatus.Status != ResultStatus.Success || _InfoAPI == null)
                {
                    return;
                }

                string _ExcludeIp = "";


                GetExcludeIpType _Type = null;
                APIResult _Stauts = _AccountAPI.getExcludeIp(out _Type);
                if (_Stauts.Status == ResultStatus.Success && _Type.excludeIpList != null && _Type.excludeIpList.Count > 0)
                {
                    _ExcludeIp = JsonHelper.SerializeObject(_Type.excludeIpList);
                }
                if (this._TaskComm.IsCancel)
                {
                    return;
                }


                try
                {
                    MAccount _Account = new MAccount();
                    EditorDB.BAccount.SetAddDefault(aDBKey, _Account);
                    _Account.Tag = ETagType.Default;
                    _Account.TagBak = ETagType.Default;
                    _Account.Balance = _InfoAPI.balance;
                    // Domains are stored as a JSON string array. The value is lower-cased and
                    // trimmed, then split on commas if a comma appears after the first character,
                    // or else wrapped as a single element. For example, "X,Y" becomes ["x","y"],
                    // "X" becomes ["x"], and a value starting with a comma is wrapped whole.
                    // Spaces after commas are kept.
                    string _Domain = _InfoAPI.allowDomain;
                    if (!string.IsNullOrEmpty(_Domain))
                    {
                        _Domain = _Domain.ToLower().Trim();
                        if (_Domain.IndexOf(",") > 0)
                        {
                            _Domain = JsonHelper.SerializeObject(_Domain.Split(','));
                        }
                        else
                        {
                            _Domain = "[\"" + _Domain + "\"]";
                        }
                    }
                    _Account.Domain = _Domain;

                    // Mobile domains get the same conversion. Then four fixed entries are removed
                    // from the list, and an empty result is stored as an empty string instead of
                    // an array.
                    string _MobileDomain = _InfoAPI.allowMobileDomain;
                    if (!string.IsNullOrEmpty(_MobileDomain))
                    {
                        _MobileDomain = _MobileDomain.ToLower().Trim();
                        if (_MobileDomain.IndexOf(",") > 0)
                        {
                            _MobileDomain = JsonHelper.SerializeObject(_MobileDomain.Split(','));
                        }
                        else
                        {
                            _MobileDomain = "[\"" + _MobileDomain + "\"]";
                        }

                        List<string> _MobileDomainList = JsonHelper.Deserialize<List<string>>(_MobileDomain);
                        if (_MobileDomainList != null && _MobileDomainList.Count > 0)
                        {
                            _MobileDomainList.Remove("3gtest.3g.cn");
                            _MobileDomainList.Remove("cmwaptest.com");
                            _MobileDomainList.Remove("cmtest.com");
                            _MobileDomainList.Remove("n39.com");
                        }
                        if (_MobileDomainList.Count > 0)
                        {//正式账户
                            _MobileDomain = JsonHelper.SerializeObject(_MobileDomainList);
                        }
                        else
                        {//测试账户
                            _MobileDomain = "";
                        }
                    }
                    _Account.MobileDomain = _MobileDomain;
                    _Account.Budget = _InfoAPI.budget;
                    _Account.MvBudget = _InfoAPI.mvBudget;

                    _Account.AppBudget = _InfoAPI.appBudget;
                    // Status and isMedical are cast straight to the local enums, so their numeric
                    // values must line up with the API's values.
                    _Account.OnlineStatus = (EOnlineStatus)_InfoAPI.status;
                    _Account.ID = _InfoAPI.uid;
                    _Account.Name = _InfoAPI.userName;
                    _Account.ComName = _InfoAPI.companyName;
                    _Account.Industry1 = _InfoAPI.industry1;
                    _Account.Industry2 = _InfoAPI.industry2;

                    _Account.ExcludeIps = _ExcludeIp;
                    _Account.AllowDevice = _InfoAPI.allowDevice;

                    _Account.IsMedical = (EIsMedical)_InfoAPI.isMedical;

                    // The stored JSON strings are read back as lists to register the allowed
                    // domains for this key before the account record is written.
                    List<string> _Domains = JsonHelper.Deserialize<List<string>>(_Account.Domain);
                    List<string> _MobileDomains = JsonHelper.Deserialize<List<string>>(_Account.MobileDomain);
                    Factory.AllowDomainFactory.SetAllowDomain(aDBKey, _Domains, _MobileDomains);

                    EditorDB.BAccount.UpdateBak(_Account);

                    // An existing row for the key keeps its UUID; otherwise GuidFactory supplies a
                    // new one. Replace then writes the single record.
                    List<MAccount> _SelectList = EditorDB.BAccount.GetList(aDBKey, null, null, null);
                    if (_SelectList != null && _SelectList.Count > 0)
                    {
                        _Account.UUID = _SelectList[0].UUID;
                    }
                    else
                    {
                        _Account.UUID = Factory.GuidFactory.GetGuid(aDBKey);
                    }

                    EditorDB.BAccount.Replace(aDBKey, new List<MAccount> { _Account });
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
        /// 解压下载的文件
        /// </summary>
        /// <param name="aTitle"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool _UnMakeReportFile(string aTitle)
        {
            string _Title = aTitle;

            try
            {
                if (this._TaskComm.IsCancel)
                {
                    _ReportMessage(_Title, "取消报告生成", "", null);
                    return false;
                }
                _ReportMessage(_Title, "开始执行", "", null);


                // A file still classified as ExcPendingAccount is not unpacked, and the step stops
                // with a compatibility status line.
                FileExtension Extensions = MyFileExtension.GetFileExtension(this._FilePath);
                if (Extensions == FileExtension.ExcPendingAccount)
                {
                    _ReportMessage(_Title, "数据兼容中", "", null);
                    return false;
                }


                bool _Is = false;
                string _Message = "";


                // Each case must set _CurrentDownloadFilePath to the file DownloadRunner will
                // read. A type with no case leaves _Is false, and the run stops with an empty
                // detail.
                switch (Extensions)
                {
                    case FileExtension.Zip:
                        // The archive is renamed to its path plus ".srf" so that its old path can
                        // become the extraction directory. For example, 42x.zip moves to
                        // 42x.zip.srf and is unpacked into a folder named 42x.zip.
                        string _DownZipFile = this._FilePath + ".srf";

                        string _DownUnMakeFile = this._FilePath;

                        // A leftover .srf file from an earlier run is removed first, because
                        // File.Move throws when the target already exists.
                        if (File.Exists(_DownZipFile))
                        {
                            File.Delete(_DownZipFile);
                        }

                        File.Move(this._FilePath, _DownZipFile);

                        if (!Directory.Exists(_DownUnMakeFile))
                        {
                            Directory.CreateDirectory(_DownUnMakeFile);
                        }

                        string _FileExlPath = "";

                        _Is = MyCompression.UnMakeZipFile(_DownZipFile, _DownUnMakeFile, "");
                        if (_Is)
                        {
                            // Only the top level of the extraction folder is searched, and the
                            // first name ending in ".excel.excel" is used. GetFiles returns full
                            // paths, and Path.Combine with a rooted second part returns that part,
                            // so _FileExlPath ends up as the file's full path.
                            string[] _Files = Directory.GetFiles(_DownUnMakeFile);
                            foreach (var item in _Files)
                            {
                                if (item.ToLower().IndexOf(".excel.excel") > 0 && item.ToLower().EndsWith(".excel.excel"))
                                {
                                    _FileExlPath = Path.Combine(_DownUnMakeFile, item);
                                    break;
                                }
                            }

                            if (!string.IsNullOrEmpty(_FileExlPath))
                            {
                                this._CurrentDownloadFilePath = _FileExlPath;
                            }
                            else
                            {
                                // An archive without such a file fails the step with its own
                                // message, even though the unzip itself worked.
                                _Message = "解压文件的时候出现错误：没有找到后缀必须为.excel.excel的新文件";
                                _Is = false;
                            }

                        }
                        break;
                    case FileExtension.Gzip:
                        // Gzip and plain JSON files are written next to the download with the
                        // ".excel.excel" suffix, so the saver always gets one naming form.
                        this._CurrentDownloadFilePath = this._FilePath + ".excel.excel";
                        _Is = MyCompression.UnMakeGZipFile(this._FilePath, this._CurrentDownloadFilePath);
                        break;
                    // Json needs no unpacking. It is copied to the same suffixed name, overwriting
                    // any earlier copy.
                    case FileExtension.Json:
                        this._CurrentDownloadFilePath = this._FilePath + ".excel.excel";

                        File.Copy(this._FilePath, this._CurrentDownloadFilePath, true);

                        _Is = true;
                        break;
                    case FileExtension.ExcPendingAccount:
                        _Message = "解压文件的时候出现错误：可能是文件损坏。";
                        _Is = false;
                        break;
                }


                // _Message stays empty when the Gzip unpack fails, so that failure line has no
                // detail.
                if (!_Is)
                {
                    _ReportMessage(_Title, "取消报告生成", _Message, null);
                    return false;
                }

                // The size reported is that of the unpacked file, not the downloaded one.
                FileInfo _File = new FileInfo(this._CurrentDownloadFilePath);

                string _FileSize = "文件大小：" + MyTools.GetFileSizeStr(_File.Length);
                _ReportMessage(_Title, "结束", _FileSize, null);
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ReportMessage(_Title, "取消报告生成", ex.Message, null);
                return false;
            }
        }

        /// <summary>
        /// 保存下载的数据
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool _SaveDownloadData()
        {
            // Unlike the other steps, this method has no try/catch. An exception from
            // DownloadRunner reaches the catch in Download, which logs it and returns Fail. The
            // runner reports progress through _DataSavedCallBack.
            if (this._TaskComm.IsCancel)
            {
                _ReportMessage("数据保存", "取消报告生成", "", null);
                return false;
            }

            DownloadRunner _Runner = new DownloadRunner(this._TaskComm, this._SelectInfo, this._CurrentDownloadFilePath, _DataSavedCallBack);
            return _Runner.Run();
        }

        /// <summary>
        /// 执行轮询
        /// </summary>
        /// <param name="aTitle"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool _LopReportFile(string aTitle)
        {
            string _Title = aTitle;

            try
            {
                if (this._TaskComm.IsCancel)
                {
                    _ReportMessage(_Title, "取消报告生成", "", System.Windows.Media.Brushes.Red);
                    return false;
                }
                _ReportMessage(_Title, "开始执行", "", null);


                this._FileStateType = new GetFileStateType();

                // Starts in state "waiting", so the first timer tick shows the "in progress" message.
                _FileStateType.isGenerated = "waiting";
                // A due time of 0 and a period of -1 make a one-shot timer that fires at once. The
                // callback re-arms it every 500 ms while polling goes on.
                _MessageTimer = new System.Threading.Timer(_MessageTimeCallback, null, 0, -1);
                _ReportEplase = new System.Diagnostics.Stopwatch();
                _ReportEplase.Start();
                APIResult _Result = null;

                //开始轮询报告文件是否生成完成
                while (true)
                {
                    if (this._TaskComm.IsCancel)
                    {
                        _ReportMessage(_Title, "取消报告生成", "", System.Windows.Media.Brushes.Red);
                        return false;
                    }

                    // Each poll asks for the state of the fileId from _GetAllPlan. The returned
                    // object replaces _FileStateType, which the timer callback reads to choose its
                    // message.
                    GetFileStateType _FileState = new GetFileStateType();
                    _Result = _AccountAPI.getFileState(_CreateReportInfo.fileId, out _FileState);
                    if (_Result.Status != ResultStatus.Success)
                    {
                        // Sets state "failed" so the timer callback reports a generation failure.
                        _FileStateType.isGenerated = "failed";
                        _ReportMessage(_Title, "取消报告生成", APIFailureHelper.GetFailureMessage(_Result.Failures), System.Windows.Media.Brushes.Red);
                        return false;
                    }

                    _FileStateType = _FileState;
                    // The lock keeps this switch and the timer callback's switch from running at
                    // the same time on the shared state.
                    lock (_MessageLockObj)
                    {
                        switch (_FileStateType.isGenerated)
                        {
                            // "success" means the file is built. Only this state lets the run go on to
                            // the download.
                            case "success"://生成成功
                                return true;
                            case "failed"://生成失败
                                _ReportMessage(_Title, "取消报告生成", APIFailureHelper.GetFailureMessage(_Result.Failures), System.Windows.Media.Brushes.Red);
                                return false;
                            default:
                                break;
                        }
                    }

                    // Polls every 2 seconds with no cap on attempts. The loop ends only on state
                    // "success", state "failed", a failed call, an exception or cancel.
                    Thread.Sleep(2000);
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ReportMessage(_Title, "取消报告生成", ex.Message, System.Windows.Media.Brushes.Red);
                return false;
            }
        }

        /// <summary>
        /// 数据保存进度回调
        /// </summary>
        /// <param name="aCurrent">当前进度</param>
        /// <param name="aMax">总进度</param>
        /// <param name="aType">数据类型</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void _DataSavedCallBack(double aCurrent, double aMax, EDataType aType)
        {
            // Stores the runner's current and total values for the progress thread, which turns
            // them into a step value from 0 to 20. It also counts calls per data type: the count
            // grows by one per call, whatever aCurrent is, so the third call for a type shows a
            // count of 3.
            try
            {
                _TryDownloadCurrent = aCurrent;
                _TryDownloadMax = aMax;
                // The first call for a type creates its counter, named from the type's attached
                // binder data. Later calls reuse it.
                if (!_NumberDatas.ContainsKey(aType))
                {
                    _NumberDatas[aType] = new DownloadReportSaveData() { Name = "保存" + aType.GetAttachBinderData(), Count = 0 };
                }

                _NumberDatas[aType].Count++;
                _ReportMessage(_NumberDatas[aType].Name, "条数：" + _NumberDatas[aType].Count.ToString(), "", null);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 进度计算线程执行的方法
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void _ValueCalculateThreadWork()
        {
            try
            {
                if (this._TaskComm.IsCancel || this._TaskComm.IsComplate)
                {
                    return;
                }

                // Starts in SendReques with a 10-point step on a 70-point bar. Every 100 ms it
                // reports the bar value and the step's own value, then moves them forward by rules
                // that depend on the current step.
                DownloadReportValueStep _Step = DownloadReportValueStep.SendReques;
                _CurrentingStepValue = 0;
                _CurrentingStepTotalValue = 10;
                _DownloadPertCurrent = 0;
                _DownloadPertMax = 70;
                int _StepBaseValue = 0;

                while (_CurrentValueStep != DownloadReportValueStep.Complate)
                {
                    if (this._TaskComm.IsCancel || this._TaskComm.IsComplate)
                    {
                        return;
                    }

                    // When Download moves to a new step, the old step is first reported as full.
                    // The new step then gets 10 points if it comes before DownloadFile, and 20
                    // points from DownloadFile on.
                    if (_CurrentValueStep != _Step)
                    {
                        //上一步骤结束
                        DownloadReportValueModel _EndModel = new DownloadReportValueModel();
                        _EndModel.Step = _Step;
                        _EndModel.StepCurrentValue = _CurrentingStepTotalValue;
                        _EndModel.StepMaxValue = _CurrentingStepTotalValue;
                        _ValueChanged(_DownloadPertCurrent, _DownloadPertMax, _EndModel);

                        _CurrentingStepValue = 0;
                        if (_CurrentValueStep < DownloadReportValueStep.DownloadFile)
                        {
                            _CurrentingStepTotalValue = 10;
                        }
                        else
                        {
                            _CurrentingStepTotalValue = 20;
                        }

                        _Step = _CurrentValueStep;
                        // The bar restarts at ten times the step's enum value, plus 10 more for
                        // SaveData. For example, a DownloadFile value of 3 gives a base of 30 and
                        // room for its 20 points up to 50. A SaveData value of 4 gives 40 + 10 =
                        // 50, and adding its 20 points reaches the 70 maximum.
                        _StepBaseValue = (int)_Step * 10;
                        if (_Step == DownloadReportValueStep.SaveData)
                        {
                            _StepBaseValue += 10;
                        }
                        _DownloadPertCurrent = _StepBaseValue;
                    }

                    DownloadReportValueModel _ValueReportModel = new DownloadReportValueModel();
                    _ValueReportModel.Step = _Step;
                    _ValueReportModel.StepCurrentValue = _CurrentingStepValue;
                    _ValueReportModel.StepMaxValue = _CurrentingStepTotalValue;
                    _ValueChanged(_DownloadPertCurrent, _DownloadPertMax, _ValueReportModel);

                    // Before CreateData, the step value closes half of the remaining gap on each
                    // tick. With a total of 10, the reported values run 0, 5, 7.5, 8.75,
                    // approaching the total without jumping past it.
                    if (_Step < DownloadReportValueStep.CreateData)
                    {
                        double _Add = (_CurrentingStepTotalValue - _CurrentingStepValue) / 2;
                        _CurrentingStepValue += _Add;
                        if (_CurrentingStepValue > _CurrentingStepTotalValue)
                        {
                            _CurrentingStepValue = _CurrentingStepTotalValue;
                        }
                        _DownloadPertCurrent = _StepBaseValue + _CurrentingStepValue;
                    }
                    else if (_Step < DownloadReportValueStep.SaveData)
                    {
                        if (_CurrentingStepValue <= _CurrentingStepTotalValue * 0.7)
                        {
                            double _Add = (_CurrentingStepTotalValue - _CurrentingStepValue) / 700;
                            _CurrentingStepValue += _Add;
                        }
                        _DownloadPertCurrent = _StepBaseValue + _CurrentingStepValue;
                    }
                    else if (_Step == DownloadReportValueStep.SaveData)
                    {
                        if (_TryDownloadCurrent == 0 || _TryDownloadMax == 0)
                        {
                            _CurrentingStepValue = 0;
                        }
                        else
                        {
                            _CurrentingStepValue = 20 * (_TryDownloadCurrent / _TryDownloadMax);
                        }
                        _DownloadPertCurrent = _StepBaseValue + _CurrentingStepValue;
                    }

                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 消息提示
        /// </summary>
        /// <param name="aTitle">消息标题</param>
        /// <param name="aContent">消息内容</param>
        /// <param name="aDesc">详细描述</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void _ReportMessage(string aTitle, string aContent = "", string aDesc = "", SolidColorBrush aTextColor = null)
        {
            // Wraps the four values in one detail item and passes it to the task. Errors are
            // logged and swallowed, so a failing display never aborts a step.
            try
            {
                DownloadReportDetailItemModel _Model = new DownloadReportDetailItemModel();
                _Model.Title = aTitle;
                _Model.Content = aContent;
                _Model.Desc = aDesc;
                _Model.TextColor = aTextColor;
                _TaskComm.ReportMessage(_Model);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 当前进度的值修改动作
        /// </summary>
        /// <param name="aValue"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void _ValueChanged(double aValue, double aValueMax, DownloadReportValueModel aValueReport)
        {
            // Forwards the bar value, its maximum and the step detail to the task. Like
            // _ReportMessage, it logs errors instead of throwing.
            try
            {
                _TaskComm.ReportValue(aValue, aValueMax, aValueReport);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 计算一下总秒数
        /// </summary>
        /// <param name="aTime"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string _GetTimeToString(TimeSpan aTime)
        {
            // Parts are added only when the total span reaches them, and seconds are always added.
            // For example, 1 h 2 min 5 s gives "1小时2分5秒", 45 s gives "45秒", and 1 h 0 min 5 s
            // still includes "0分" because the total minutes are 60.
            StringBuilder _Builder = new StringBuilder();
            try
            {
                if ((int)aTime.TotalDays > 0)
                {
                    _Builder.Append(aTime.Days + "天");
                }

                if ((int)aTime.TotalHours > 0)
                {
                    _Builder.Append(aTime.Hours + "小时");
                }
                if ((int)aTime.TotalMinutes > 0)
                {
                    _Builder.Append(aTime.Minutes + "分");
                }
                _Builder.Append(aTime.Seconds + "秒");
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return _Builder.ToString();
        }

        /// <summary>
        /// 计时器记录日志
        /// </summary>
        /// <param name="obj"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void _MessageTimeCallback(object obj)
        {
            try
            {
                // These early returns send no message. The finally block still decides whether to
                // fire again, so a null state or a finished task ends the ticks there.
                if (this._TaskComm == null || _MessageTimer == null)
                {
                    return;
                }

                if (this._TaskComm.IsCancel || this._TaskComm.IsComplate)
                {
                    return;
                }


                if (this._FileStateType == null)
                {
                    return;
                }

                // Elapsed time comes from the stopwatch that _LopReportFile starts.
                string _TimeToString = _GetTimeToString(_ReportEplase.Elapsed);
                string _Title = "轮询报告文件生成状态";

                lock (_MessageLockObj)
                {

                    // "waiting" shows the elapsed time as in progress, "success" shows it as
                    // ended, and "failed" shows it as a generation failure. Any other state string
                    // sends nothing.
                    switch (this._FileStateType.isGenerated)
                    {
                        case "waiting":
                            _ReportMessage(_Title, "开始执行", _TimeToString, null);
                            break;
                        case "success":
                            _ReportMessage(_Title, "结束", _TimeToString, null);
                            break;
                        case "failed":
                            _ReportMessage(_Title, "文件生成失败", _TimeToString, null);
                            break;
                        default:
                            break;
                    }



                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Re-arming happens in finally, so a failed tick does not stop the clock display.
                // It stops on cancel, on completion, or once the state is "success".
                if (this._TaskComm != null && _MessageTimer != null && !this._TaskComm.IsCancel && !this._TaskComm.IsComplate)
                {
                    // A state of "failed" also keeps the timer ticking. A null state, or a string
                    // other than "waiting" or "failed", stops the re-arming.
                    if (this._FileStateType != null)
                    {
                        if (this._FileStateType.isGenerated == "waiting" || this._FileStateType.isGenerated == "failed") //文件仍在生成中时继续计时
                        {
                            this._MessageTimer.Change(_SwitchDownloadReportMillisecond, -1);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
