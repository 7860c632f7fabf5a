/*
 * Runs the application's main window, which stays hidden until a login flow chosen by
 * ProductConfig.LogonWayType succeeds. The login dialogs call back into InitializeLogon, which
 * stores the current user and takes a per-user named mutex so the same account cannot run twice.
 * On the UI thread it then adds the report center module, fills the user label, runs
 * MainWindow_Initialize and shows the window. MainWindow_Initialize fetches API keys and settings,
 * starts the ad and MQ services, builds the tray menu and arms a one-shot timer that re-arms
 * itself to refresh permissions and user info. The Closing handler uses two AppSetting flags to
 * choose between a prompt dialog, hiding to the tray, or a real close that ends the process in
 * Closed.
 */
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Enums;
using Privonex.MainSDK.Models;
using Pro.Common;
using Pro.ExControls.Windows;
using Pro.Launcher;
using Pro.QH360API.Common;
using Editor.Domain.Config;
using Editor.Domain.Setting;
using Privonex.AdSDK;
using Privonex.MQSDK;
using Pro.ReportQH360Client.Config;
using Pro.ReportQH360Client.Manager;
using Pro.ReportQH360Client.Module;
using Pro.ReportQH360Client.ProSystem;
using Pro.ReportQH360Client.Update;
using Editor.Domain.Common;
using Report.Model.Log;
using Privonex.Tracking;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Media;

using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Privonex.Tracking.model;

namespace Pro.ReportQH360Client
{
    public partial class MainWindow : ProWindow
    {
        #region 字段
        /// <summary>
        /// Created already owned in InitializeLogon under a name that includes the user id; holding
        /// it for the life of the process is what makes a second login with the same account fail.
        /// </summary>
        private Mutex _ProductMutex;
        private Result<Object> _LauncherResult;
        /// <summary>
        /// One-shot timer. It is created with period -1, so it fires once and
        /// UpdateVerTimer_Callback re-arms it each time.
        /// </summary>
        private System.Threading.Timer _UpdateVerTimer;
        /// <summary>
        /// Delay in milliseconds between timer runs: 12 * 60 * 60 * 1000 = 43,200,000 ms, or 12
        /// hours, which fits in an Int32.
        /// </summary>
        private Int32 _OpportunisticTimeSpan;
        /// <summary>
        /// True only while MainWindow_Closing runs, so MainWindow_Activated does not re-show the
        /// window while the close prompt is open; the finally block in MainWindow_Closing resets
        /// it.
        /// </summary>
        private bool _Closing;
        private ModuleReportCenter _ModuleReportCenter;
        /// <summary>
        /// Module now shown in ModuleContainer; P_ChangeModuleCentr collapses it when another
        /// control takes its place.
        /// </summary>
        private FrameworkElement _CurrentControl;
        /// <summary>
        /// Tray icon, created lazily by _ShowWindowsTimeIcon, so it stays null until the window
        /// first goes to the tray.
        /// </summary>
        private NotifyIcon _TopRightIcon;
        /// <summary>
        /// Becomes true once the tray icon has been shown; the close paths check it before hiding
        /// and disposing _TopRightIcon.
        /// </summary>
        private bool _ShowWindowBool;
        /// <summary>
        /// Built by _ShowWindowsTime and attached to the tray icon only when _ShowWindowsTimeIcon
        /// first creates it.
        /// </summary>
        private static ContextMenuStrip _contextMenu;
        private SystemClosingTip _ClosingTip;
        #endregion
        #region 构造
        /// <summary>
        /// The window is made maximized but hidden; it only becomes visible inside InitializeLogon
        /// after a successful login.
        /// </summary>
        public MainWindow()
        {
            _LauncherResult = new Result<object>();
            //定时器启动策略
            _OpportunisticTimeSpan = 12 * 60 * 60 * 1000;
            try
            {
                Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Tracking gets the full four-part version, while MainWindow_Initialize passes
                // only three parts to the ad and MQ services.
                TrackingManager.SoftOpen(ProductConfig.TrackingProductCode, ver.ToString());
                InitializeComponent();
                MianManager.Main = this;
                this.WindowState = System.Windows.WindowState.Maximized;
                this.Visibility = Visibility.Hidden;
                this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
                this.Closed += new EventHandler(MainWindow_Closed);
                this.Activated += new EventHandler(MainWindow_Activated);
                #region 是否需要登录界面登录
                // For any value other than these two cases, neither dialog runs and this
                // constructor never calls InitializeLogon.
                switch (ProductConfig.LogonWayType)
                {
                    //需要首页登录
                    case ELogonWayType.UserPassword:
                        // The dialog receives InitializeLogon as its callback, so per-user setup
                        // runs inside the dialog before its ReturnResult is set.
                        PlatManagerLogin loginDlg = new PlatManagerLogin(ProductConfig.ProductType, EProductUserType.System, InitializeLogon);
                        loginDlg.ShowDialog();
                        if (loginDlg.ReturnResult.Status != EResutStatus.Success)
                        {
                            // Exiting clears both close flags, so Close goes straight through to
                            // MainWindow_Closed and Environment.Exit. The return skips hooking the
                            // menu buttons.
                            SystemMenu_Set_Exit(null, null);
                            return;
                        }
                        break;

                    //跳过登录直接进入
                    case ELogonWayType.WebClient:
                        // The update check is queued on the thread pool so it does not hold up the
                        // loading dialog that follows.
                        System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
                        {
                            UpdateManager.StartUpdate();
                        });
                        Title = ProductConfig.ProductName + ProductConfig.PlatResSession.Title;
                        // PlatLoading calls MainWindow_InitializeLogonWindow, which runs
                        // InitializeLogon with the UserManager.CurrrentUser that is already set.
                        PlatLoading _Dlg = new PlatLoading(MainWindow_InitializeLogonWindow);
                        _Dlg.ShowDialog();
                        if (!_Dlg.Result.Equals(PlatLoading.ELoginUserStatus.Success))
                        {
                            SystemMenu_Set_Exit(null, null);
                            return;
                        }
                        break;
                }
                #endregion

                MianManager.ShowReportRightADCheck();
                //退出系统
                SystemMenu_Set.Button_Exit.Click += new RoutedEventHandler(SystemMenu_Set_Exit);
                //切换账户
                SystemMenu_Set.Button_Change.Click += new RoutedEventHandler(SystemMenu_Set_Change);
            }
            catch (Exception ex)
            {
                // Exceptions here are only logged, so a failure before InitializeLogon completes
                // leaves the window hidden.
                MyLog.Log.Print.Error(ex);
            }
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// Called from inside InitializeLogon's UI-thread action, after UserManager.CurrrentUser is
        /// set. It reads that user id for the ad and MQ services.
        /// </summary>
        private void MainWindow_Initialize()
        {
            try
            {
                UploadSetting uploadSetting;
                Version ver;
                string ver_string;
                #region 获取点睛数据
                try
                {
                    SoftService sverv = new SoftService();
                    SoftAppSetDJ param = new SoftAppSetDJ();
                    param.Type = EAppDianjingInfo.ReportQH360Client;
                    // On success, five key fields are copied into APIConfig. On failure, or if the
                    // call throws, APIConfig keeps whatever values it already held and setup goes
                    // on.
                    Result<ResSoftDianjing> res_dj = sverv.AppSettingDianjing(param);
                    if (res_dj != null && res_dj.Body != null)
                    {
                        ResSoftDianjing body = res_dj.Body;
                        if(body!=null)
                        {
                            APIConfig.ApiKey= body.k;
                            APIConfig.ApiSecretID= body.s;
                            APIConfig.ApiVersion= body.v;
                            APIConfig.OAuthAppkey= body.ok;
                            APIConfig.OAuthAppsecret= body.os;
                        }
                    }
                    else
                    {
                        // Each link is null-checked so that only a failure with a first message is
                        // sent to tracking; every failure is still logged below.
                        if (res_dj != null && res_dj.Header != null && res_dj.Header.Falures != null && res_dj.Header.Falures.Length > 0 && res_dj.Header.Falures[0].Mess != null)
                        {
                            TrackingManager.Click(EModuleCode.AppMessages, 10000, "MainWindow_Initialize",
                                Privonex.Tracking.EDepth.Prompt, res_dj.Header.Falures[0].Mess);
                        }
                        MyLog.Log.Print.Error("AppSettingDianjing 获取点睛数据失败");
                    }
                }
                catch (Exception ex)
                {

                    MyLog.Log.Print.Error("点睛数据获取失败。",ex);
                }
                #endregion
                //加载上传配置
                uploadSetting = EditorSettingManager.LoadUploadSetting();
                // Falls back to a default UploadSetting, so OnlineConfig.Upload is never null
                // after this point.
                if (uploadSetting != null)
                {
                    OnlineConfig.Upload = uploadSetting;
                }
                else
                {
                    OnlineConfig.Upload = new UploadSetting();
                }
                ver = Assembly.GetExecutingAssembly().GetName().Version;
                ver_string = string.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);

                AdConfig.Initialize(UserManager.CurrrentUser.Id, ver_string);
                MQService.Initialize(UserManager.CurrrentUser.Id, ProductConfig.ProductType, ver_string, null);

                //API回调监听
                APICommon.APIResultEvent += APICommon_APIResultEvent;
                // Builds the tray context menu now, so it is ready before any close path creates
                // the tray icon.
                _ShowWindowsTime();

                //开启定时器
                if (_UpdateVerTimer == null)
                {
                    // The null check keeps a single timer. The first run comes 43,200,000 ms after
                    // login, and -1 disables periodic firing.
                    _UpdateVerTimer = new System.Threading.Timer(UpdateVerTimer_Callback, null, _OpportunisticTimeSpan, -1);
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Reacts to API results that carry auth data; results that are null or have no Auth are
        /// ignored.
        /// </summary>
        private void APICommon_APIResultEvent(APIResult e)
        {
            try
            {
                if (e == null)
                    return;
                if (e.Auth == null)
                    return;
                // For codes 80101 and 80102, the account id is parsed from Auth, the account is
                // marked logged out in LoginManager, and the matching cached account gets
                // OnlineStatus 10000. If no account matches, only the login status changes.
                if (e.ResultCode == 80101 || e.ResultCode == 80102)
                {
                    long id = e.Auth.accountID.ToLong();
                    LoginManager.SetLoginStatus(id,false);
                    if (UserManager.UserAccounts != null)
                    {
                        var _item = UserManager.UserAccounts.Find(p => p.AccID == id);
                        if (_item != null)
                        {
                            _item.QH360Data.OnlineStatus = 10000;
                        }
                    }
                }
                // For code 90401, only the cached account's OnlineStatus is set, to 10001;
                // LoginManager is not touched.
                if (e.ResultCode == 90401)
                {
                    long id = e.Auth.accountID.ToLong();
                    if (UserManager.UserAccounts != null)
                    {
                        var _item = UserManager.UserAccounts.Find(p => p.AccID == id);
                        if (_item != null)
                        {
                            _item.QH360Data.OnlineStatus = 10001;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }
        /// <summary>
        /// Callback run by the login dialogs. The result starts as Failure and becomes Success only
        /// after every step passes; any exception becomes an Error result carrying the exception
        /// message.
        /// </summary>
        private Result<ResGetInfo> InitializeLogon(ResGetInfo aUser)
        {
            Result<ResGetInfo> _Result = new Result<ResGetInfo> { Status = EResutStatus.Failure };
            try
            {
                // The null check covers only tracking. A null aUser makes the Id read below throw,
                // and that ends in the Error result from the catch.
                if (aUser != null)
                {
                    TrackingManager.Logon(aUser.Id, "InitializeLogon");
                }
                //将登录用户标识放到本地缓冲
                long _UserIndex = aUser.Id;
                DBKey.UserIndex = _UserIndex.ToString();
                UserManager.CurrrentUser = aUser;
                //初始化用户数据
                Result<object> uResult = UserManager.ToInitialization();
                // If user data fails to load, its failure header is passed back to the caller
                // without taking the mutex.
                if (uResult.Status != EResutStatus.Success)
                {
                    _Result.Header = uResult.Header;
                    return _Result;
                }
                //App唯一运行检查
                bool _ProductCheck;
                // The mutex name is per user; for example, id 42 gives ProductMutexCode + "_42".
                // So different accounts can run side by side, but createdNew comes back false if
                // another process already created that name.
                this._ProductMutex = new Mutex(true, ProductConfig.ProductMutexCode + "_" + aUser.Id.ToString(), out _ProductCheck);
                if (!_ProductCheck)
                {
                    // Dispatcher.Invoke runs the dialog on the UI thread whatever thread this
                    // callback is on, and blocks until the user closes it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new MessageWindow { Desc = aUser.Mobile + "  已登录，无需重复打开!", WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen, Title = "提示", ButtonType = MessageBoxButton.OK }.ShowDialog();
                    });
                    return new Result<ResGetInfo>() { Status = EResutStatus.Error, Header = new ResutHeader { Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure { Mess = "该账户已被占用!" } } } };
                }
                //初始化导航操作
                InvokeHelper.InvokeOnCheck(this, new System.Action(() =>
                {
                    _ModuleReportCenter = new ModuleReportCenter();
                    _ModuleReportCenter.Visibility = System.Windows.Visibility.Collapsed;
                    ModuleContainer.Children.Add(_ModuleReportCenter);
                }));
                P_ChangeModuleCentr(_ModuleReportCenter);
                InvokeHelper.InvokeOnCheck(this, new System.Action(() =>
                {
                    if (UserManager.CurrrentUser != null)
                    {
                        // The label shows the mobile number first, then the email, then UName;
                        // null or whitespace-only values count as missing.
                        if (UserManager.CurrrentUser.Mobile != null && UserManager.CurrrentUser.Mobile.Trim() != "")
                        {
                            this.Label_UserName.Content = UserManager.CurrrentUser.Mobile;
                        }
                        else if (UserManager.CurrrentUser.Email != null && UserManager.CurrrentUser.Email.Trim() != "")
                        {
                            this.Label_UserName.Content = UserManager.CurrrentUser.Email;
                        }
                        else
                        {
                            this.Label_UserName.Content = UserManager.CurrrentUser.UName;
                        }
                    }
                    // Initialization runs before the window becomes visible, so the API keys and
                    // settings are in place before the user can act.
                    MainWindow_Initialize();
                    this.Visibility = Visibility.Visible;
                }));
                _Result.Status = EResutStatus.Success;
                _Result.Body = aUser;
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
                _Result = new Result<ResGetInfo>() { Status = EResutStatus.Error, Header = new ResutHeader { Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure { Mess = ex.Message } } } };
            }
            return _Result;
        }
        /// <summary>
        /// Adapts InitializeLogon to the status type PlatLoading expects. Any failure or exception
        /// shows the same message and returns Failure.
        /// </summary>
        private PlatLoading.ELoginUserStatus MainWindow_InitializeLogonWindow(object obj)
        {
            PlatLoading.ELoginUserStatus _ReturnStatus = PlatLoading.ELoginUserStatus.Failure;
            try
            {
                Result<ResGetInfo> iResult = InitializeLogon(UserManager.CurrrentUser);
                if (iResult.Status != EResutStatus.Success)
                {
                    // The message is marshalled to the UI thread; setting _ReturnStatus inside the
                    // delegate only repeats the Failure value it already holds.
                    InvokeHelper.Invoke(this, new System.Action(() =>
                    {
                        MessageDialog.Show("用户登录初始化失败!");
                        _ReturnStatus = PlatLoading.ELoginUserStatus.Failure;
                    }));
                    return _ReturnStatus;
                }
                _ReturnStatus = PlatLoading.ELoginUserStatus.Success;
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("创意工具用户初始化失败", ex);
                InvokeHelper.Invoke(this, new System.Action(() =>
                {
                    MessageDialog.Show("用户登录初始化失败!");
                    _ReturnStatus = PlatLoading.ELoginUserStatus.Failure;
                }));
            }
            return _ReturnStatus;
        }

        /// <summary>
        /// Starts the update and returns a boxed true no matter how the update turns out.
        /// </summary>
        private object Update_CheckNewValue()
        {
            UpdateManager.StartUpdate();
            return true;
        }
        /// <summary>
        /// Any activation shows the window again and puts it back in the taskbar, unless a close is
        /// in progress.
        /// </summary>
        private void MainWindow_Activated(object obj, EventArgs args)
        {
            try
            {
                if (_Closing)
                    return;
                this.ShowInTaskbar = true;
                if (!this.IsVisible)
                {
                    this.Show();
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("登录窗口激活事件出错", ex);
            }
        }
        private void MainWindow_Closed(object obj, EventArgs args)
        {
            try
            {
                // Ends the whole process, including thread-pool work and the timer, once the
                // window has really closed.
                Environment.Exit(1);
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }
        /// <summary>
        /// Three paths. With TipsValue, the close is cancelled and a prompt decides. With
        /// MinimizeValue, the close is cancelled and the window hides to the tray. Otherwise the
        /// close goes ahead, the tray icon is removed, and MainWindow_Closed exits.
        /// </summary>
        private void MainWindow_Closing(object obj, System.ComponentModel.CancelEventArgs args)
        {
            try
            {
                _Closing = true;
                if (ProductConfig.AppSetting.TipsValue)
                {
                    args.Cancel = true;
                    _ClosingTip = new SystemClosingTip();
                    if (this.IsLoaded && this.Visibility == Visibility.Visible)
                    {
                        _ClosingTip.Owner = this;
                    }
                    _ClosingTip.ShowDialog();
                    // If the prompt is dismissed, or neither option is checked, the close stays
                    // cancelled and the window is left unchanged.
                    if (_ClosingTip.DialogResult == true)
                    {
                        // Choosing not to exit minimizes the window and drops its taskbar entry;
                        // the tray icon becomes the only way back.
                        if (_ClosingTip.noExit.IsChecked == true)
                        {
                            _ClosingTip.Close();
                            this.WindowState = System.Windows.WindowState.Minimized;
                            this.ShowInTaskbar = false;
                            if (!this._ShowWindowBool)
                            {
                                _ShowWindowsTimeIcon();
                            }
                        }
                        //退出应用程序
                        if (_ClosingTip.Exit.IsChecked == true)
                        {
                            // The tray icon is hidden and disposed only if it was ever shown;
                            // otherwise _TopRightIcon could still be null.
                            Application.Current.Shutdown();
                            if (_ShowWindowBool)
                            {
                                this._TopRightIcon.Visible = false;
                                this._TopRightIcon.Dispose();
                            }
                        }
                    }
                }
                else if (ProductConfig.AppSetting.MinimizeValue)
                {
                    args.Cancel = true;
                    this.Visibility = Visibility.Hidden;
                    //右下角托盘显示
                    if (!this._ShowWindowBool)
                    {
                        _ShowWindowsTimeIcon();
                    }
                }
                else
                {
                    // Disposing a shown icon removes it from the notification area before the
                    // process ends.
                    if (_ShowWindowBool)
                    {
                        this._TopRightIcon.Visible = false;
                        this._TopRightIcon.Dispose();
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("登录窗关闭逻辑执行出错!", ex);
                return;
            }
            finally
            {
                // Reset even after a cancelled close, so later activations can show the window
                // again.
                _Closing = false;
            }
        }
        #region 系统菜单事件
        //系统退出操作
        private void SystemMenu_Set_Exit(object obj, RoutedEventArgs ars)
        {
            // Clearing both flags makes MainWindow_Closing take its plain-close path.
            ProductConfig.AppSetting.TipsValue = false;
            ProductConfig.AppSetting.MinimizeValue = false;
            this.Close();
        }
        //系统切换用户
        private void SystemMenu_Set_Change(object obj, RoutedEventArgs ars)
        {
            try
            {
                ProductConfig.AppSetting.TipsValue = false;
                ProductConfig.AppSetting.MinimizeValue = false;
                // Starts a fresh copy of the same executable, then closes this one. The new copy
                // goes through login again.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(System.Windows.Forms.Application.ExecutablePath) { UseShellExecute = true });
                this.Close();
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("程序切换用户出现错误!", ex);
            }
        }
        #endregion
        #endregion
        #region 系统托盘
        /// <summary>
        /// Builds the tray menu in this order: settings, a separator, switch account, then exit
        /// with an icon loaded from the application resources.
        /// </summary>
        private void _ShowWindowsTime()
        {
            //设置右键菜单
            _contextMenu = new System.Windows.Forms.ContextMenuStrip();
            System.Windows.Forms.ToolStripMenuItem _MenuToolStripItem1 = new ToolStripMenuItem();
            _MenuToolStripItem1.Text = "系统设置";
            _contextMenu.Items.Add(_MenuToolStripItem1);
            _MenuToolStripItem1.Click += new EventHandler(_RightMenuToolStripMenu_Click);
            _contextMenu.Items.Add(new System.Windows.Forms.ToolStripSeparator());
            System.Windows.Forms.ToolStripMenuItem _MenuToolStripItem2 = new System.Windows.Forms.ToolStripMenuItem();
            _MenuToolStripItem2.Text = "切换账户";
            _contextMenu.Items.Add(_MenuToolStripItem2);
            _MenuToolStripItem2.Click += new EventHandler(_ChangeRightMenuToolStripMenuItem_Click);

            System.Windows.Forms.ToolStripMenuItem _MenuToolStripItem3 = new System.Windows.Forms.ToolStripMenuItem();
            _MenuToolStripItem3.Text = "退出应用程序";
            // A relative pack resource; if the resource is missing, the error reaches the catch in
            // MainWindow_Initialize and the rest of that setup is skipped.
            var imgStream = System.Windows.Application.GetResourceStream(new Uri("Resource/PluginResource/Exit.png", UriKind.Relative));
            _MenuToolStripItem3.Image = System.Drawing.Image.FromStream(imgStream.Stream);
             _MenuToolStripItem3.Click += new EventHandler(_MenuItem3_Click);
            _contextMenu.Items.Add(_MenuToolStripItem3);
        }

        /// <summary>
        /// Opens the options dialog modally, centred on the application's main window.
        /// </summary>
        private void _RightMenuToolStripMenu_Click(object sender, EventArgs e)
        {
            OptionWindow build = new OptionWindow();
            build.Owner = System.Windows.Application.Current.MainWindow;
            build.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            build.ShowDialog();
        }
        private void _ChangeRightMenuToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses the same relaunch-and-close path as the window's switch-account button.
            SystemMenu_Set_Change(sender, null);
        }
        private void _MenuItem3_Click(object sender, EventArgs e)
        {
            try
            {
                // Hiding the icon first keeps a stale icon from staying in the notification area.
                // Environment.Exit then ends the process without running MainWindow_Closing.
                _TopRightIcon.Visible = false;
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("退出系统异常", ex);
            }
        }
        //创建系统托盘图标
        private void _ShowWindowsTimeIcon()
        {
            // The icon is created once, with the executable's own icon and a 1000 ms balloon.
            // Later calls only make it visible again.
            try
            {
                if (_TopRightIcon == null)
                {
                    _TopRightIcon = new System.Windows.Forms.NotifyIcon();
                    _TopRightIcon.BalloonTipText = this.Title + " 集成应用程序";
                    _TopRightIcon.Text = this.Title;
                    _TopRightIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
                    _TopRightIcon.Visible = true;
                    _TopRightIcon.ShowBalloonTip(1000);
                    _TopRightIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(MsgTrayIcon_MouseClick);
                    // A right click opens this menu; left clicks go to MsgTrayIcon_MouseClick.
                    _TopRightIcon.ContextMenuStrip = _contextMenu;
                }
                _TopRightIcon.Visible = true;
                _ShowWindowBool = true;
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("ql360创意，创建系统右下角托盘出现错误。", ex);
            }
        }
        // 系统托盘图标单击的处理
        private void MsgTrayIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A left click toggles between minimized with no taskbar entry and restored, shown and
            // focused.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (this.WindowState == System.Windows.WindowState.Minimized)
                {
                    this.ShowInTaskbar = true;
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.ShowActivated = true;
                    this.Show();
                    this.Focus();
                }
                else
                {
                    this.WindowState = System.Windows.WindowState.Minimized;
                    this.ShowInTaskbar = false;
                }
            }
        }
        #endregion
        #region 定时刷新版本检测
        /// <summary>
        /// Runs on a thread-pool thread, refreshing permissions and then account info.
        /// </summary>
        private void UpdateVerTimer_Callback(object obj)
        {
            try
            {
                //权限校验
                UserManager.InitPermissions();
                //账户信息
                UserManager.InitUserInfo();
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("系统用户更新版本号出现错误", ex);
            }
            finally
            {
                // Re-arming in finally schedules the next run 12 hours later even after a failure.
                if (_UpdateVerTimer != null)
                {
                    _UpdateVerTimer.Change(_OpportunisticTimeSpan, -1);
                }
            }
        }
        #endregion
        /// <summary>
        /// Collapses the current control, adds aControl to the container if it is not already
        /// there, and makes it the visible current control. The work runs on the UI thread.
        /// </summary>
        private void P_ChangeModuleCentr(FrameworkElement aControl)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(this, new System.Action(() =>
                {
                    if (_CurrentControl != null)
                    {
                        _CurrentControl.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (!ModuleContainer.Children.Contains(aControl))
                    {
                        ModuleContainer.Children.Add(aControl);
                    }
                    _CurrentControl = aControl;
                    _CurrentControl.Visibility = System.Windows.Visibility.Visible;
                }));
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }
    }
}
