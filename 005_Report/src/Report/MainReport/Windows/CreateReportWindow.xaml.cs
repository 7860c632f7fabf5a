/*
 * Builds a report-creation dialog: the user picks an account, a month, week or custom date range
 * and cloud or local output, and on confirm the window checks date-range permission, account login
 * status and a process-wide busy flag. It then writes a task row and a report-file row that share
 * one GUID and starts a background command whose WorkEvent generates the file, finishes the
 * command, raises ReportFinished and closes the window. The DBKey set when an account is selected
 * is used for every insert and delete. The static IsRunning flag is set when a task starts and
 * cleared in OnCompleteEvent, so only one report can be created at a time across all instances.
 * OnClosing decides, from mTaskStatus, whether closing may go ahead, must wait for a cancel, or
 * should finish the command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Privonex.MainSDK.Models;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.Common;
using Report.Bll;
using Report.Model.ReportDB;
using BLLManager = Report.Bll.BLLManager;
using CommandManager = Report.MainReport.Manage.CommandManager;
using Report.Bll.BReportClient;
using Report.Bll.BReportFactory.OptimizeReport;
using Report.Bll.PlanReport;
using Pro.ExControls.Windows;
using Report.MainReport.Controls;
using Report.Model.Log;
using InvokeHelper = Editor.Domain.Common.InvokeHelper;
using Report.MainReport.Manage;
using Report.MainReport.Model;
using Report.MainReport.View;
using Report.Model;
using Report.Model.CommEnum;
using Report.Model.Common;
using Report.Model.CommonEnum;
using Report.Model.Config;
using Report.Model.MReportClient;
using Report.Model.SQL.Enum;
using Report.Model.SQL.Model;

namespace Report.MainReport.Windows
{
    /// <summary>
    /// CreateReportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateReportWindow : PopupWindow
    {
        #region #变量

        public bool ReturnResu = false;

        private ObservableCollection<ResGetAccList> mAccountInfoList =
            new ObservableCollection<ResGetAccList>();

        /// <summary>
        /// View models built by LoadAccounts from the account list; OnAccountSelectChange finds the
        /// selected account here by ID, so an account missing from this list cannot be selected for
        /// a report.
        /// </summary>
        private ObservableCollection<MoudleAccountViewModel> mViewAccountInfos =
            new ObservableCollection<MoudleAccountViewModel>();
        
        /// <summary>
        /// 报告的状态
        /// </summary>
        public VReportFileNew ReportStatus = new VReportFileNew();

        /// <summary>
        /// 后台任务命令
        /// </summary>
        private TaskCommand mCommand;

        /// <summary>
        /// 后台任务状态
        /// </summary>
        public ETaskStatus mTaskStatus;

                /// <summary>
        /// 后台任务结果
        /// </summary>
        public bool? mTaskResult = false;

        /// <summary>
        /// 报告管理界面对象
        /// </summary>
        public ReportListManage aMainControl = null;

        /// <summary>
        /// 数据库名称
        /// </summary>
        private DBKey mDBKey;
            
        /// <summary>
        /// 当前选择账户
        /// </summary>
        private MoudleAccountViewModel mSelectAccount;
        
        /// <summary>
        /// 最开始选择的账户
        /// </summary>
        private MoudleAccountViewModel mFirstSelect;
        
        /// <summary>
        /// 最开始选择的文件类型

        /// </summary>
        private FileExtension aFileType = FileExtension.xls;

        /// <summary>
        /// 进度变化通知
        /// </summary>
        public event Action<TaskCommand, double, double, object> ReportValueChanged;

        /// <summary>
        /// 任务完成通知
        /// </summary>
        public event Action<TaskCommand, bool> ReportFinished;
        
        /// <summary>
        /// 添加数据状态状态
        /// </summary>
        public event Action<MReportFile> AddFileEvent;

        /// <summary>
        /// 判断能否有其他报告在正在生成中
        /// </summary>
        private static volatile bool IsRunning = false;

        /// <summary>
        /// 权限
        /// </summary>
        private PermissionConfig mPermission;

        /// <summary>
        /// 日期类型状态
        /// </summary>
        private EDateType mDateType = EDateType.Month;

        #endregion

        #region ##构造方法
        /// <summary>
        /// The file extension chosen by the caller is fixed for the window's lifetime and is shown
        /// as a label. The permission config decides which date types JugeTimeIsLock allows, and a
        /// null permission allows all of them.
        /// </summary>
        public CreateReportWindow(MoudleAccountViewModel selectUser, FileExtension aFileType, PermissionConfig permission)
        {
            InitializeComponent();
            mFirstSelect = selectUser;
            this.aFileType = aFileType;
            mPermission = permission;
            // Accounts are loaded when the window is loaded rather than here, so the combo box is
            // filled only once the window is shown.
            this.Loaded += OnWindowLoad;
            this.Closing += OnClosing;
            //事件#
            this.cbAccount.SelectionChanged = OnAccountSelectChange;
            this.Button_Confirm.Click += OnConfirmClick;
            this.Button_Cancel.Click += OnCancelClick;
            this.RadioButton_Month.Checked += DateTypeChecked;
            this.RadioButton_Week.Checked += DateTypeChecked;
            this.RadioButton_Custom.Checked += DateTypeChecked;
            this.RadioButton_CloudYes.Checked += OnRadioIsCloudFile;
            this.RadioButton_CloudNo.Checked += OnRadioIsCloudFile;
            this.tipImg.MouseEnter += OnTooltipOver;
            this.CloudTip.MouseEnter += OnCloudTipOver;

            // Init only prepares the date pickers and the file-type label; no account is selected
            // until LoadAccounts runs in OnWindowLoad.
            Init();
        }

        /// <summary>
        /// Shows the help popup when the mouse enters the tip icon.
        /// </summary>
        private void OnTooltipOver(object sender, RoutedEventArgs e)
        {
            // IsOpen is set to false before true because setting true on an already open popup
            // changes nothing; the toggle makes it open again on each hover.
            pop.IsOpen = false;
            pop.IsOpen = true;
        }

        private void OnCloudTipOver(object sender, RoutedEventArgs e)
        {
            CloudPop.IsOpen = false;
            CloudPop.IsOpen = true;
        }

        #endregion

        #region ##事件方法

        /// <summary>
        /// Shared Checked handler for the three date radio buttons; it picks the date type by the
        /// sender's control name, and any other name leaves mDateType unchanged.
        /// </summary>
        private void DateTypeChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                var name = (sender as RadioButton).Name;
                switch (name)
                {
                    case "RadioButton_Month":
                        mDateType = EDateType.Month;
                        break;
                    case "RadioButton_Week":
                        mDateType = EDateType.Week;
                        break;
                    case "RadioButton_Custom":
                        // The custom-range button maps to EDateType.Step, which is the value
                        // JugeTimeIsLock checks against IsShowCustom.
                        mDateType = EDateType.Step;
                        break;
                }

            }
            catch (Exception es)
            {
                MyLog.Log.Print.Error(es);
            }
        }
        
        /// <summary>
        /// Cloud output is the default until a cloud radio button is checked; WorkEvent shows the
        /// cloud success dialog only when this is true.
        /// </summary>
        private bool mRadioIsCloud = true;
        /// <summary>
        /// Shared Checked handler for the cloud yes/no buttons, again picked by control name.
        /// </summary>
        private void OnRadioIsCloudFile(object sender, RoutedEventArgs e)
        {
            try
            {
                var name = (sender as RadioButton).Name;
                switch (name)
                {
                    case "RadioButton_CloudYes":
                        mRadioIsCloud = true;

                        break;
                    case "RadioButton_CloudNo":
                        mRadioIsCloud = false;
                        break;
                }
            }
            catch (Exception es)
            {
                MyLog.Log.Print.Error(es);
            }
        }

        #endregion

        #region ##业务方法

        /// <summary>
        /// 窗口初始化
        /// </summary>
        private void Init()
        {
            InitDatePicker();
            InitFileType();
        }

        /// <summary>
        /// 初始化文件类型，显示
        /// </summary>
        private void InitFileType()
        {
            // Shows the extension enum's name, such as xls, as the file-type label.
            Label_FileType.Content = aFileType.ToString();
        }


        /// <summary>
        /// 初始化日期筛选控件
        /// </summary>
        private void InitDatePicker()
        {
            // Every picker gets the current moment as its EndDate.
            this.DatePicker_Month.EndDate = DateTime.Now;
            this.DatePicker_Week.EndDate = DateTime.Now;
            this.DatePicker_Custom.EndDate = DateTime.Now;

        }

        #endregion

        #region #方法

        /// <summary>
        /// select更改调用
        /// </summary>
        /// <param name="obj"></param>
        private void OnAccountSelectChange(long obj)
        {
            // A null selection leaves the previous account and DBKey in place; only the report
            // name is refreshed.
            if (cbAccount.SelectedItem != null)
            {
                
                // First throws if no view model has the selected ID; that exception is not caught
                // here.
                mSelectAccount = mViewAccountInfos.First(a=>a.VAccountID == cbAccount.SelectedItem.AccounID);

                // The DBKey points at the client report database keyed by account ID; InsertTask,
                // DeleteTask, AddReportStatus and the background command all use it, so it must be
                // set before confirm can do anything.
                mDBKey = new DBKey()
                {
                    DBType = EDBType.ReportClientDB,
                    Key = mSelectAccount.VAccountID.ToString()
                };
            }
            //计划内显示新建报告
            SetReportName();
        }

        /// <summary>
        /// 设置报告名称
        /// </summary>
        private void SetReportName()
        {
            // With no account selected the name box keeps its current text.
            if (mSelectAccount != null)
            {
                // Default name is the prefix, the current time formatted with underscores between
                // hour, minute and second (colons are not allowed in Windows file names), an
                // underscore, the account name, and a trailing dot.
                TextBox_ReportName.Text = @"报告_" + DateTime.Now.ToString(@"yyyy-MM-dd HH_mm_ss") + @"_" + mSelectAccount.VAccountName  + @".";
            }
        }
        
        /// <summary>
        /// Creates and starts the background "create report" command for one task; this must run
        /// only after the task and file rows are written, because the worker and the Stop callback
        /// look rows up by the same UUID.
        /// </summary>
        private void RunBackTask(DBKey aKey, TaskMate aTaskMate)
        {
            // WorkEvent is the body the command runs; the type is Progress, so progress values
            // flow back through ReportValueEvent.
            this.mCommand = CommandManager.CreateCommand(aKey, @"创建报告",
                WorkEvent, ETaskType.Progress, false);

            //报告完成了，删除任务
            this.mCommand.CancelEvent += OnCancelevent;
            // Completion unsubscribes these handlers and clears IsRunning, so a report that never
            // completes keeps the busy flag set.
            this.mCommand.CompleteEvent += OnCompleteEvent;
            this.mCommand.HiddenEvent += OnHiddenEvent;
            this.mCommand.ReportValueEvent += OnReportValueEvent;

            // WorkEvent reads the TaskMate from index 1, so this array order must stay key first,
            // TaskMate second.
            this.mCommand.AsynExcute(new object[]
                {
                    aKey,
                    aTaskMate,
                });

            // Registers the command with the main manager's background task list; WorkEvent
            // removes it once the report is done.
            MainManager.AddBackTask(mCommand);

            // IsRunning is static, so this blocks report creation from every instance of this
            // window until OnCompleteEvent clears it.
            IsRunning = true;
        }
        
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Cancel before a task starts just closes; OnClosing sees mCommand null and lets the
            // close go ahead.
            ClosePopupWindow();
        }

        /// <summary>
        /// 时间类型是否已经锁定
        /// </summary>
        /// <returns></returns>
        private bool JugeTimeIsLock()
        {
            // Returns false only when a permission config exists and it hides the currently chosen
            // date type; a null config, an unknown date type or an exception all count as allowed.
            try
            {
                switch (mDateType)
                {
                    case EDateType.Month:
                        if (mPermission != null && !mPermission.IsShowMonth)
                            return false;
                        break;
                    case EDateType.Week:
                        if (mPermission != null && !mPermission.IsShowWeek)
                            return false;
                        break;
                    case EDateType.Step:
                        if (mPermission != null && !mPermission.IsShowCustom)
                            return false;
                        break;
                    default:
                        // Any date type other than Month, Week and Step is treated as allowed.
                        return true;
                }

                return true;
            }
            catch (Exception)
            {
                // On any error the range is treated as allowed rather than blocking creation.
                return true;
            }
        }

        /// <summary>
        /// 确认
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            // Without a selected account there is no DBKey, so confirm does nothing.
            if (mSelectAccount == null)
            {
                return;
            }

            // When the date type is not permitted, creation always stops: either the general check
            // fails, or the non-modal DateRangeLimit window is shown for that date type.
            if (!JugeTimeIsLock())
            {
                //提示权限不够
                //检查基础数据是否符合条件
                if (!CheckManager.GeneralCheck())
                    return;
                // The limit window is owned by the application's main window, not this dialog, so
                // it stays even if this dialog closes.
                var message = new DateRangeLimit(mDateType);
                message.Owner = Application.Current.MainWindow;
                message.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                message.Show();
                return;
            }

            //获取账户登录状态
            var loginStatus = BLLManager.AccountManager.CheckClientLoginStatus(mSelectAccount.VAccountID,true);
            // Only Success or ChangeUser lets creation continue; any other login result returns
            // silently.
            if (loginStatus.ResultType != Pro.PlatformQH360.LoginResultType.Success &&
                loginStatus.ResultType != Pro.PlatformQH360.LoginResultType.ChangeUser)
            {
                return;
            }

            // Checked after login so the busy message appears only for a usable account.
            if (IsRunning)
            {
                
                MessageDialog.Show("当前有其他报告正在创建中，请先处理！", @"提示");
                return;
            }

            TaskMate tMate = new TaskMate();

            //构建报告文件
            string name = TextBox_ReportName.Text.Trim();

            //构建参数
            OptimizeReportConfig para = new OptimizeReportConfig();
            // GetCalendarDate falls back to the last seven days up to yesterday when no date radio
            // button is checked.
            DateTime defStart, defEnd;
            
            GetCalendarDate(out defStart, out defEnd);

            // Times of day are dropped so every later day count works on whole days.
            defStart = defStart.Date;
            defEnd = defEnd.Date;

            // Days from the range start through today, inclusive; for example a start 100 days ago
            // gives 101.
            int rDays = (DateTime.Now - defStart).Days + 1;

            //验证选择时间范围，是否堪用报告的下载时间
            if (rDays > 90)
            {
                // The range to check for missing data ends at the chosen end date, unless that end
                // lies within the last 90 days; then it stops 90 days before now, so only the part
                // older than 90 days is checked.
                DateTime endRangDate = defEnd;
                if (((DateTime.Now.Date - defEnd.Date).Days) < 90)
                {
                    // Example: start 120 days ago and end 10 days ago gives rDays 121; since 10 is
                    // under 90, the check runs from 120 to 90 days ago.
                    endRangDate = DateTime.Now.AddDays(-90);
                }
                // Passing 0 as the critical count makes GetDownloadDate report every day in the
                // range with no plan row for PC, grouped into runs.
                var tt1 =
                    GetDownloadDate(new DBKey() { DBType = EDBType.Report, Key = mDBKey.Key }, defStart, endRangDate, 0);
                StringBuilder sTimers = new StringBuilder();
                // A null result (an error inside GetDownloadDate) or an empty one leaves the list
                // of periods blank, but the question is still asked.
                if (tt1 != null && tt1.Count != 0)
                {
                    foreach (var item in tt1)
                    {
                        sTimers.Append(item.Key.ToShortDateString() + @"-" + item.Value.ToShortDateString());
                        sTimers.Append("\n");
                    }

                    // Drops the last separator appended after the final period.
                    sTimers.Remove(sTimers.Length - 1, 1);
                }

                // Creation goes on only if the user answers Yes; closing the dialog or answering
                // No returns without writing anything.
                if (MessageDialog.Show(
                        @"默认下载时间范围只保留3个月内数据，以下时间段无法下载：" + sTimers + @"\n是否创建?", @"提示",
                        MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // The current period is the chosen range; the comparison period is the same number of
            // days right before it.
            para.CurrentStartDate = defStart;
            para.CurrentEndDate = defEnd;
            // Example: a 7-day range gives 7, so each comparison date is 7 days earlier and the
            // two periods touch without overlap.
            int tt2 = (defEnd - defStart).Days + 1;
            para.RelativeStartDate = defStart.AddDays(0 - tt2);
            para.RelativeEndDate = defEnd.AddDays(0 - tt2);
            // The file name is the trimmed text box value, so a user-edited name is used as typed
            // apart from surrounding spaces.
            para.Extension = aFileType;
            para.FileName = name;
            para.IsCloud = mRadioIsCloud;
            para.AccountID = mSelectAccount.VAccountID;
            para.AccountName = mSelectAccount.VAccountName;
            para.DateType = mDateType;
            
            // Every report section is switched on; the window offers no way to turn any of them
            // off.
            para.IsTotalView = true;
            para.IsBudget = true;
            para.IsCost = true;
            para.IsCostView = true;
            para.IsTopData = true;
            para.IsTopSearchword = true;
            para.IsCircleDate = true;

            // The task row stores the whole config as JSON in ReportDetails along with the date
            // range and an Undone status.
            MReportTask task = new MReportTask();
            task.AccountID = mSelectAccount.VAccountID;
            task.FileExtension = (int)aFileType;
            task.FileName = name;
            task.Remark = "";

            task.ReportDetails = MyJson.SerializeObject(para);
            task.ReportStartDate = defStart;
            task.ReportEndDate = defEnd;
            //创建时间设置
            task.TaskCreateTime = DateTime.Now;
            task.TaskStatus = (int) ETaskStatus.Undone;
            // One new GUID identifies the task row, the TaskMate and the report-file row, which
            // links all three.
            task.TaskUuid = Pro.Common.MyTools.NewGuid();

            tMate.TaskUuid = task.TaskUuid;
            tMate.TaskReportConfig = para;
            tMate.TaskAccountID = task.AccountID;
            // The callback is invoked by the report creation code; on Stop it deletes the task row
            // by this UUID.
            tMate.TaskStatusCallback = new Action<TaskMate>(TaskMateStatusCallback);

            // The task row is written before the file row; if it fails, nothing else is inserted
            // and no background task starts.
            if (!InsertTask(task))
            {
                return;
            }
            
            var InsData = new MReportFile();
            InsData.AccountID = task.AccountID;
            InsData.AccountName = this.mSelectAccount.VAccountName;
            InsData.FileCreateTime = DateTime.Now;
            InsData.FileExtension = (byte) task.FileExtension;
            InsData.FileName = name;
            InsData.FileStatus = 1;
            // The file row reuses the task UUID, so the report list can match the file to its
            // task.
            InsData.FileUuid = task.TaskUuid;
            InsData.ReportEndDate = defEnd;
            InsData.ReportStartDate = defStart;
            InsData.ReportDetails = task.ReportDetails;
            InsData.ReportType = 1; //固定为报告
            
            // On success AddReportStatus also raises AddFileEvent so listeners can show the new
            // file before it is generated.
            if (!AddReportStatus(InsData))
            {
                return;
            }
            
            // Hides the ad image in the owning report list once a report is on its way.
            if (aMainControl != null)
            {
                aMainControl.Grid_ImageADS.Visibility = Visibility.Collapsed;
            }
            ////埋点
            TrackingManager.Click(EModuleCode.GeneralReport, 1, @"创建报告", EDepth.Layer3_ModuleTabFirst,
                aFileType.ToString());

            // The window is hidden, not closed, before the task starts, so its handlers stay alive
            // while the report is generated and WorkEvent can close it later.
            IncValueDone();

            //启动后台任务
            RunBackTask(mDBKey, tMate);
        }

        /// <summary>
        /// 插入任务
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private bool InsertTask(MReportTask task)
        {
            // Returns false for a null task, a non-positive result from the insert, or any
            // exception, logging each failure except the null case.
            try
            {
                if (task == null)
                {
                    return false;
                }

                //添加任务事件
                int result = BReportTask.Insert(mDBKey, new List<MReportTask>() {task});
                // A result of zero or less is treated as no rows written.
                if (result <= 0)
                {
                    MyLog.Log.Print.Error(@"添加任务失败");
                    return false;
                }

                return true;
            }
            catch (Exception es)
            {
                MyLog.Log.Print.Error(@"添加任务失败：" + es);
                return false;
            }
        }

        /// <summary>
        /// 去掉任务数据
        /// </summary>
        /// <param name="state"></param>
        private void DeleteTask(object state)
        {
            // Runs on a thread pool thread from TaskMateStatusCallback; state is the task UUID and
            // a null state does nothing.
            try
            {
                if (state == null)
                    return;
                var myId = state.ToString();
                var where1 = new SqlWhere();
                // Deletes by an equality condition on the TaskUuid column, so only the row for
                // this task is removed.
                where1.ColumnName = ToList<MReportTask>.GetName(e => e.TaskUuid);
                where1.Connection = ESqlConnectionSign.And;
                where1.Search = ESqlSearchSign.Equal;
                where1.Value = myId;
                


                // A delete result of zero or less and any exception are only logged; the caller is
                // never told.
                if (BReportTask.Delete(mDBKey, new List<SqlWhere>() {where1}) <= 0)
                {
                    MyLog.Log.Print.Error(@"删除任务失败");
                }
            }
            catch (Exception es)
            {
                MyLog.Log.Print.Error(@"删除任务失败：" + es);
            }
        }
        
        /// <summary>
        /// 构建报告
        /// </summary>
        /// <param name="state"></param>
        private bool AddReportStatus(MReportFile state)
        {
            // Inserts the report-file row under mDBKey and raises AddFileEvent only after the
            // insert reports rows written; null input, a failed insert or an exception return
            // false.
            try
            {
                if (state == null)
                    return false;
                if (BReportFile.Insert(mDBKey, new List<MReportFile> {state}) <= 0)
                {
                    MyLog.Log.Print.Error(@"添加失败");
                    return false;
                }

                if (AddFileEvent != null)
                {
                    AddFileEvent(state);
                }
                return true;
            }
            catch (Exception es)
            {
                MyLog.Log.Print.Error(@"添加失败：" + es);
                return false;
            }
        }
        
        /// <summary>
        /// 任务状态修改并入库
        /// </summary>
        /// <param name="para"></param>
        private void TaskMateStatusCallback(TaskMate para)
        {
            // Only the Stop state is acted on; every other state change passed to this callback is
            // ignored.
            ReportTaskState state = para.TaskState;

            if (state == ReportTaskState.Stop)
            {
                // The delete is queued to the thread pool so the database work does not run on the
                // caller's thread.
                ThreadPool.QueueUserWorkItem(DeleteTask, para.TaskUuid);
            }
        }
        
        /// <summary>
        /// Returns the selected picker range for whichever date radio button is checked, checking
        /// month, then week, then custom.
        /// </summary>
        private void GetCalendarDate(out DateTime a, out DateTime b)
        {
            DateTime defStart, defEnd;
            // The default range still carries the current time of day; OnConfirmClick truncates
            // both dates.
            defStart = DateTime.Now.AddDays(-7);
            defEnd = DateTime.Now.AddDays(-1);

            if (RadioButton_Month.IsChecked == true)
            {
                defStart = DatePicker_Month.SelectedStartDate;
                defEnd = DatePicker_Month.SelectedEndDate;

            }
            else if (RadioButton_Week.IsChecked == true)
            {
                defStart = DatePicker_Week.SelectedStartDate;
                defEnd = DatePicker_Week.SelectedEndDate;
            }
            else if (RadioButton_Custom.IsChecked == true)
            {
                defStart = DatePicker_Custom.SelectedStartDate;
                defEnd = DatePicker_Custom.SelectedEndDate;
            }
            else
            {
                //未选择范围使用默认
            }

            // Both out values are always assigned, even when no radio button is checked.
            a = defStart;
            b = defEnd;
        }


        /// <summary>
        /// 加载账户信息
        /// </summary>
        private void LoadAccounts()
        {
            // Fills the account combo box from the account manager and selects the account saved
            // in report settings, or the first one if the saved ID is not found.
            try
            {
                // The account list provider is a delegate that may not be set yet; then the combo
                // box stays empty.
                if (BLLManager.AccountManager.D_GetAccountList == null)
                {
                    return;
                }

                var xn = BLLManager.AccountManager.D_GetAccountList();

                // An empty or null list leaves the existing view models untouched.
                if (xn != null && xn.Count > 0)
                {
                    mViewAccountInfos.Clear();
                    int selectIndex = 0;

                    // The saved ID is the account selected last time; when it matches an account,
                    // that account's index is used.
                    var aSelectID = ReportSettingManager.LoadIsSelectSetting();

                    for (int i = 0; i < xn.Count; i++)
                    {
                        var t = xn[i];
                        //获取上次选中的账户
                        if (aSelectID == t.AccID)
                        {
                            // If the same ID appears more than once, the last match wins.
                            selectIndex = i;
                        }

                        MoudleAccountViewModel xx = new MoudleAccountViewModel();
                        xx.LoginName = t.LName;
                        xx.VAccountName = t.AccName;
                        xx.VAccountID = t.AccID;
                        xx.VOnlineStatus = t.QH360Data.OnlineStatus;
                        mViewAccountInfos.Add(xx);
                    }

                    // selectIndex is always valid here because the list has at least one entry.
                    cbAccount.ToSelect(mViewAccountInfos[selectIndex]);
                }
            }
            catch (Exception es)
            {
            }
        }

        /// <summary>
        /// load窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowLoad(object sender, RoutedEventArgs e)
        {
            // Runs LoadAccounts on load and logs anything it lets escape.
            try
            {
                this.LoadAccounts();
            }
            catch (Exception es)
            {
                MyLog.Log.Print.Error(es);
            }
        }

        /// <summary>
        /// 隐藏窗口
        /// </summary>
        private void HideWindow()
        {
            // Hides the window without closing it, keeping the instance and its command handlers
            // alive.
            this.Hide();
        }

        /// <summary>
        /// 窗口关闭之前判断是否需要显示窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Decides whether the window may close based on the background task state; with no
            // command started the close always goes ahead.
            try
            {
                if (mCommand == null)
                {
                    return;
                }

                // mTaskStatus values other than Waiting, Runing and Complete fall through and
                // allow the close.
                switch (mTaskStatus)
                {
                    // A task that has not begun is finished as failed, and the window closes.
                    case ETaskStatus.Waiting:
                        //未开始
                        mCommand.Complate(false, null);
                        break;
                    // While running, the window stays open unless the task reached Complete while
                    // the question was shown.
                    case ETaskStatus.Runing:
                        //正在执行，但可能还在等待
                        if (!mCommand.IsCancel)
                        {
                            // The question is modal, so mTaskStatus may change to Complete on the
                            // worker side while it is open, which the next check handles.
                            var result = MessageDialog.Show(@"当前正在创建报告，还未创建完成，是否取消创建任务并退出窗口？",@"提示",MessageBoxButton.YesNo);
                            if (result == MessageBoxResult.Yes)
                            {
                                // If the worker finished while the user was answering, the command
                                // is finished with its result and the close proceeds.
                                if (mTaskStatus == ETaskStatus.Complete)
                                {
                                    mCommand.Complate(mTaskResult, null);
                                }
                                else
                                {
                                    //禁止关闭，等待
                                    e.Cancel = true;
                                    // The close is refused and a cancel is requested; the worker
                                    // sees IsCancel and the window is closed later by WorkEvent or
                                    // by the user.
                                    mCommand.Cancel();
                                }
                            }
                            else
                            {
                                // Answering No keeps the window and the task running.
                                e.Cancel = true;
                            }
                        }
                        else
                        {
                            //已经发送退出命令
                            e.Cancel = true;
                        }

                        break;
                    // A finished task is finished again with its stored result, which also covers
                    // the close that WorkEvent itself triggers.
                    case ETaskStatus.Complete:
                        //完成
                        mCommand.Complate(mTaskResult, null);
                        break;
                }
            }
            catch (Exception)
            {
                // Any exception is passed on to the caller of the close.
                throw;
            }
        }

        ////报告生产任务
        private void WorkEvent(TaskCommand aTask, params object[] args)
        {
            // Background body of the command: builds the report from the TaskMate in args[1],
            // finishes the command with the result, publishes status, and closes the window.
            try
            {
                //任务被取消，直接返回
                if (aTask.IsCancel)
                {
                    // A cancelled task counts as failed and creates nothing.
                    mTaskResult = false;
                    return;
                }

                //加载报告参数
                TaskMate aTaskMate = args[1] as TaskMate;
                //生成报告
                ReportFileCreate reportFile = new ReportFileCreate(aTask);
                
                // Create returns a nullable result; only true counts as success and anything else
                // finishes the command as failed.
                mTaskResult = reportFile.Create(aTaskMate);

                if (mTaskResult == true)
                {
                    mCommand.Complate(true, null);


                }
                else
                {
                    mCommand.Complate(false, null);
                }

                //移出后台任务
                MainManager.RemoveBackTask(mCommand);

                //报告状态
                ReportStatus.Copy(aTaskMate.ReportFileInfo);

                //创建完成

                mTaskStatus = ETaskStatus.Complete;
                
                // Listeners get the command and the result after the status has been set to
                // Complete.
                if (ReportFinished != null)
                {
                    ReportFinished(mCommand, mTaskResult.Value);
                }
                
                // The success dialog runs modally through InvokeHelper with the main window as
                // owner, and only when the report succeeded and cloud output was chosen.
                if (mTaskResult == true && mRadioIsCloud)
                {
                    InvokeHelper.Invoke(null,
                                        () =>
                                        {
                                            var info = new CloudReportSuccessWindow();
                                            info.Owner = Application.Current.MainWindow;
                                            info.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                            info.ShowDialog();
                                        });
                }
                // Closing runs through InvokeOnCheck on this window; OnClosing then sees Complete
                // and finishes the command with the stored result.
                InvokeHelper.InvokeOnCheck(this,
                                           () =>
                                           {
                                               this.Close();
                                           });
            }
            catch (Exception es)
            {
                // On failure the command is flagged as cancelled, so later progress events and
                // OnClosing treat it as cancelled.
                MyLog.Log.Print.Error(es);
                aTask.IsCancel = true;
            }
            finally
            {
                // The status is set to Complete in every case, including the early return for a
                // cancelled task, so OnClosing never waits on a worker that has ended.
                mTaskStatus = ETaskStatus.Complete;
            }
        }

        /// <summary>
        /// 消息变化
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void ReportMessageChanged(TaskCommand arg1, object arg2)
        {
            // Returns early when the command is cancelled and otherwise does nothing with the
            // message.
            try
            {
                if (arg1.IsCancel)
                {
                    return;
                }

            }
            catch (Exception es)
            {
                MyLog.Log.Print.Error(es);
            }
        }

        /// <summary>
        /// 后台任务取消
        /// </summary>
        /// <param name="obj"></param>
        private void OnCancelevent(TaskCommand obj)
        {
        }

        /// <summary>
        /// 任务完成
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <param name="arg4"></param>
        private void OnCompleteEvent(TaskCommand arg1, bool? arg2, string arg3, object arg4)
        {
            // Runs when the command completes: detaches this window's handlers so the command no
            // longer calls back into it.
            try
            {
                //去掉绑定
                mCommand.CancelEvent -= OnCancelevent;
                // OnHiddenEvent is not detached here and stays attached to the command.
                mCommand.CompleteEvent -= OnCompleteEvent;
                mCommand.ReportValueEvent -= OnReportValueEvent;
                mCommand.ReportMessageEvent -= ReportMessageChanged;
                

            }
            catch (System.Exception es)
            {
                MyLog.Log.Print.Error(es);
            }
            finally
            {
                // Cleared in finally so another report can be started even if detaching a handler
                // throws.
                IsRunning = false;
            }
        }

        /// <summary>
        /// 界面隐藏事件
        /// </summary>
        /// <param name="args"></param>
        private void OnHiddenEvent(TaskCommand args)
        {
            // When the command asks to hide its UI, the window is hidden on its own thread through
            // InvokeOnCheck.
            try
            {
                InvokeHelper.InvokeOnCheck(this,
                                           () =>
                                           {
                                               HideWindow();
                                           });
            }
            catch (System.Exception es)
            {
                MyLog.Log.Print.Error(es);
            }
        }

        /// <summary>
        /// 进度报告
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <param name="arg4"></param>
        private void OnReportValueEvent(TaskCommand aTask, double cur, double total, object para)
        {
            // Forwards progress to ReportValueChanged listeners only while the task is not
            // cancelled and the payload is non-null; other updates are dropped.
            try
            {
                if (aTask.IsCancel)
                {
                    return;
                }

                if (para != null)
                {
                    if (ReportValueChanged != null)
                    {
                        ReportValueChanged(aTask, cur, total, para);
                    }
                }
            }
            catch (System.Exception es)
            {
                MyLog.Log.Print.Error(es);
            }
        }

        /// <summary>
        /// 隐藏窗口
        /// </summary>
        private void IncValueDone()
        {
            // Hides the window on its own thread as the report is handed to the background task,
            // so the window can still be closed later by WorkEvent.
            try
            {
                InvokeHelper.InvokeOnCheck(this,
                                           () =>
                                           {
                                               this.Hide();
                                           });
            }
            catch (Exception es)
            {
                MyLog.Log.Print.Error(es);
            }
        }

        /// <summary>
        /// Closes through the window's Dispatcher, so it can be called from any thread; Invoke
        /// waits for the close to run.
        /// </summary>
        private void ClosePopupWindow()
        {
            try
            {
                base.Dispatcher.Invoke(new Action(() =>
                {
                    this.Close();
                }));
            }
            catch (System.Exception es)
            {
                MyLog.Log.Print.Error(es);
            }
        }
        /// <summary>
        /// 获取请求
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        /// <param name="criticalCount">临界值数量，数据库数据和客户端数据转化的临界值</param>
        /// <returns></returns>
        public Dictionary<DateTime, DateTime> GetDownloadDate(DBKey aKey,DateTime aStartDate,DateTime aEndDate,int criticalCount,DeviceType deviceType =  DeviceType.PC )
        {
            // Returns each unbroken run of days in the range that needs downloading as a
            // start-to-end pair, or null on error.
            try
            {
                // Keys are run start dates and values are run end dates, both with no time part.
                Dictionary<DateTime, DateTime> xUn = new Dictionary<DateTime, DateTime>();
                List<DateTime> needDownDate = new List<DateTime>();

                // min and max keep only the date parts, so the daily loop steps by whole days from
                // start to end inclusive.
                DateTime min =  new DateTime(aStartDate.Date.Year,aStartDate.Date.Month,aStartDate.Date.Day);

                DateTime max =new DateTime(aEndDate.Date.Year ,aEndDate.Date.Month,aEndDate.Date.Day);

                //需求创建日期

                DateTime runMin = min;
                // With a non-zero critical count, every day after today minus that count is marked
                // for download regardless of plan data; with zero, only plan data decides.
                if (criticalCount != 0 )
                {
                    //现在是否请求范围
                    runMin = DateTime.Now.Date.AddDays(0  - criticalCount);
                    //必须保持日期形式
                    runMin = new DateTime(runMin.Date.Year, runMin.Date.Month, runMin.Date.Day);
                }

                //昨日数据
                Dictionary<DateTime,DateTime> xUn2 = new Dictionary<DateTime, DateTime>();
                //计划数据
                Dictionary<DateTime, DateTime> xUn3 = new Dictionary<DateTime, DateTime>();

                //计划数据
                SqlWhere where = BLLManager.BLLFactory.Plan.GetWhereBetweenAnd(ESqlConnectionSign.And,
                    ToList<MPlan>.GetName(d => d.RDate),aStartDate,aEndDate);
                // Plan rows are filtered by RDate between the given dates and by RType equal to
                // the device type, PC unless told otherwise.
                List<SqlWhere> otherWhere = new List<SqlWhere>();
                otherWhere.Add(where);
                SqlWhere where1 = BLLManager.BLLFactory.Plan.GetWhereEqual(ESqlConnectionSign.And,
                    ToList<MPlan>.GetName(d => d.RType), (short)deviceType);
                otherWhere.Add(where1);

                // Only the RDate column is requested, since only the dates are used.
                List<MPlan> CostList = BPlan.GetList(aKey, otherWhere, null, null, new[]{ new SqlColumn()
                {
                    ColumnName =  ToList<MPlan>.GetName(d => d.RDate)
                }});

                // xUn3 becomes a set of dates that already have plan data; duplicate dates
                // collapse into one key.
                if (CostList != null && CostList.Count > 0)
                {
                    for (int i = 0; i < CostList.Count; i++)
                    {
                        
                        // The date is both key and value because only presence of the key is
                        // checked.
                        xUn3[CostList[i].RDate]= CostList[i].RDate;

                    }
                }

                //数据库总数据获取
                for (var i = min; i <= max; i = i.AddDays(1))
                {
                    // The out variable only receives lookup results and its value is never used.
                    DateTime a = new DateTime();
                    if (xUn2.TryGetValue(i.Date, out a))
                    {
                        continue;
                    }
                    //客户端日期顶格，
                    if (criticalCount != 0 && i > runMin)
                    {
                        // Recent days past the critical boundary always count as missing.
                        needDownDate.Add(i);
                    }
                    else
                    {
                        //计划
                        if (!xUn3.TryGetValue(i.Date, out a))
                        {
                            // Older days, or all days when the critical count is zero, count as
                            // missing only without a plan row.
                            needDownDate.Add(i);
                        }
                    }
                }

                //需要被使用的字典项
                xUn.Clear();
                
                // With no missing days the result stays empty rather than null.
                if (needDownDate.Count > 0)
                {
                    // Walks the ascending list, extending the current run while the next day is at
                    // most one day after its end, and closing the run on a gap.
                    DateTime xx1 = needDownDate[0];
                    DateTime xx2 = needDownDate[0];
                    for (int i = 1; i < needDownDate.Count; i++)
                    {
                        DateTime xx3 = needDownDate[i];
                        // Example: missing days 1, 2, 3 and 7 give runs 1 to 3 and 7 to 7.
                        if ((xx3 - xx2).Days <= 1)
                        {
                            xx2 = needDownDate[i];
                        }
                        else
                        {
                            // A gap ends the run: its start and end are stored and a new run
                            // begins at the current day.
                            xUn[xx1] = xx2;
                            xx1 = xx3;
                            xx2 = xx3;
                        }
                    }

                    // Stores the last open run, which the loop never stores itself.
                    if (xx2 >= xx1)
                    {
                        xUn[xx1] = xx2;
                    }
                }

                // The caller formats each pair as start-end for the warning shown before creation.
                return xUn;

            }
            catch (Exception es)
            {
                MyLog.Log.Print.Error(es);
                // Errors are logged and null is returned; OnConfirmClick then shows the warning
                // with no periods listed.
                return null;
            }
        }
        #endregion

        
    }
}
