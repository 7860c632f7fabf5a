/*
 * Hosts the main shell window. It logs the user in through a modal dialog, then swaps lazily
 * created module views in and out of one container as the side-bar toggle buttons are checked. The
 * constructor starts background work first: startup-folder tracking, unpacking a local data cache
 * and deleting stale editor database files. It then blocks on a login or loading dialog whose
 * callback, Login, initializes the user, allows one running login per user through a named mutex,
 * creates the first modules and finally calls SetupRun. SetupRun fetches API credentials, loads
 * local settings, wires navigation and API result events, hides buttons the user's permissions
 * don't grant, and starts a 12-hour user-info refresh timer plus two query jobs that fill
 * MianManager caches. Closing either asks through a tip dialog, hides to a tray icon or ends the
 * process, depending on two AppSetting flags that the exit and restart commands clear first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Threading;
using Editor.Application.Manager;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Setting;
using Privonex.AdSDK;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Enums;
using Privonex.MainSDK.Models;
using Privonex.MainSDK.Models.DetailPermission;
using Privonex.MainSDK.Models.Soft;
using Privonex.MQSDK;
using Privonex.MQSDK.Model.Response;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.Common;
using Pro.Common.Tools;
using Pro.EditorQH360Enterprise.Common;
using Pro.EditorQH360Enterprise.Config;
using Pro.EditorQH360Enterprise.Manager;
using Pro.EditorQH360Enterprise.Module;
using Pro.EditorQH360Enterprise.ProSystem;
using Pro.EditorQH360Enterprise.Update;
using Pro.ExControls.Windows;
using Pro.Launcher;
using Privonex.Startup.Common;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response;
using AccountResponse = Pro.QH360API.Model.Response.AccountResponse;

namespace Pro.EditorQH360Enterprise
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : ProWindow
    {
        /// <summary>
        /// Holds the per-user named mutex taken in Login; keeping it in a field keeps the Mutex
        /// object referenced for the window's lifetime, which the single-login check relies on.
        /// </summary>
        private Mutex SingleMutex = null;
        private Result<object> Res = new Result<object>();
        /// <summary>
        /// One-shot timer created in SetupRun; RefreshUserInfo re-arms it after each run, so
        /// refreshes repeat at OnlineTimerInterval.
        /// </summary>
        private Timer OnlineTime = null;
        /// <summary>
        /// 1000 * 60 * 60 * 12 = 43,200,000 ms, that is 12 hours; used both as the first due time
        /// and for every re-arm.
        /// </summary>
        private int OnlineTimerInterval = 1000 * 60 * 60 * 12;
        /// <summary>
        /// True only while Window_Closing runs (it is reset in its finally), so RefreshWindow
        /// ignores activations raised while the closing tip dialog opens and closes instead of
        /// showing the window again.
        /// </summary>
        private bool isClosing = false;

        /// <summary>
        /// Module views are created on first use and then kept, so switching away only collapses
        /// them and their state survives; moduleEditor and moduleAccount are created up front in
        /// Login.
        /// </summary>
        private ModuleAccount moduleAccount;
        private ModuleEditor moduleEditor;
        private ModuleBidding moduleBidding;
        private ModuleReportCenter moduleReportCenter;
        private ModulePrograms modulePrograms;
        private ModuleLegal moduleLegal;
        private ModuleAppStore moduleAppStore;
        /// <summary>
        /// The module currently visible in ModuleContainer; BaseView collapses it before showing
        /// the next one.
        /// </summary>
        private FrameworkElement currentModule;

        /// <summary>
        /// Tray icon, built once by notifyIcon1Show; notifyIconIsCreated tells the close paths
        /// whether there is an icon to hide and dispose.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private bool notifyIconIsCreated;
        /// <summary>
        /// Static, so it is shared by every MainWindow; InitNotifyIconMenu replaces it, and
        /// notifyIcon1Show attaches it when the icon is first built.
        /// </summary>
        private static System.Windows.Forms.ContextMenuStrip notifyIconMenu;

        /// <summary>
        /// Runs the whole startup sequence before the window is shown: the window is maximized but
        /// hidden, and the login dialog is modal, so the constructor does not return until that
        /// dialog closes. Any exception is logged and swallowed.
        /// </summary>
        public MainWindow()
        {
            try
            {
                //埋点
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                // Reports the open event with the assembly version's full four-part string, unlike
                // the three-part label built in SetupRun.
                TrackingManager.SoftOpen(ProductConfig.TrackingProductCode, version.ToString());
                // Queues the startup-folder check on the thread pool, so it does not hold up the
                // constructor.
                EditorSyncManager();

                //初始化
                Thread CheckThread = new Thread(UncompressLocalData);
                // Background, so this thread does not keep the process running once the foreground
                // threads end.
                CheckThread.IsBackground = true;
                CheckThread.Start();

                this.InitializeComponent();
                // Registered before the login dialog is shown, so MianManager.Main is already set
                // while Login runs.
                MianManager.Main = this;

                this.WindowState = WindowState.Maximized;
                // Kept hidden until Login has finished its UI setup and sets Visibility to
                // Visible.
                this.Visibility = Visibility.Hidden;

                this.Closing += new System.ComponentModel.CancelEventHandler(Window_Closing);
                this.Closed += new EventHandler(Window_Closed);
                // ShowAD puts the new-item marker on the AppStore button once the window has
                // loaded.
                this.Loaded += new RoutedEventHandler(ShowAD);

                //刷新激活
                this.Activated += new EventHandler(RefreshWindow);

                //登陆
                switch (ProductConfig.LogonWayType)
                {
                    // Username/password mode: Login is handed to PlatLoginWindow as its callback
                    // and runs when the user submits credentials.
                    case ELogonWayType.UserPassword:
                        {
                            // For this product type only the PlatManagerLogin dialog is shown, and
                            // the constructor returns right after it, skipping the ad checks, the
                            // title-bar button wiring and the stale-file cleanup below.
                            if (ProductConfig.ExecProductType == EProduct.QH360API_OLD)
                            {
                                new PlatManagerLogin(ProductConfig.ExecProductType, EProductUserType.EnterpriseUser, null).ShowDialog();
                                return;
                            }

                            Title = ProductConfig.ProductName;
                            PlatLoginWindow _LoginDlg = new PlatLoginWindow(ProductConfig.ExecProductType, ProductConfig.ProductUserType, Login);
                            // ApiUpdateCheck is attached to the dialog's update callback; it
                            // starts UpdateManager and returns true.
                            _LoginDlg.mLoginUpdateCallback += ApiUpdateCheck;
                            LoginMenu menu = new LoginMenu(_LoginDlg);
                            // Keeps the dialog's remember-password and auto-login check boxes in
                            // step with the option menu whenever the menu reports a change.
                            menu.Setting_Changed += delegate (object obj, System.Windows.RoutedEventArgs e) { _LoginDlg.CheckBox_RememberPwd.IsChecked = menu.RemeberPWD; _LoginDlg.CheckBox_AutoLogin.IsChecked = menu.AutoLogin; };
                            _LoginDlg.SetOptionMenu(menu);
                            _LoginDlg.ShowDialog();

                            // Anything but Success, including the Error Login returns for a
                            // duplicate login, ends the app through SystemMenu_Set_Close.
                            if (_LoginDlg.ReturnResult.Status != EResutStatus.Success)
                            {
                                SystemMenu_Set_Close(null, null);
                                return;
                            }
                        }
                        break;
                    // Client mode: the update check starts at once on the thread pool, and the
                    // user is logged in by PlatLoading through LoadingLogin rather than by a
                    // credential form.
                    case ELogonWayType.WebClient:
                        {
                            //编辑器更新
                            ThreadPool.QueueUserWorkItem(delegate (object obj) { UpdateManager.StartUpdate(); });

                            // The session title is appended directly to the product name to form
                            // the window title.
                            Title = ProductConfig.ProductName + ProductConfig.PlatResSession.Title;
                            PlatLoading _LoginDlg = new PlatLoading(LoadingLogin);
                            _LoginDlg.ShowDialog();

                            // Only Success continues; Failure or None ends the app the same way as
                            // a failed credential login.
                            if (_LoginDlg.Result != PlatLoading.ELoginUserStatus.Success)
                            {
                                SystemMenu_Set_Close(null, null);
                                return;
                            }
                        }
                        break;
                }
                //弹出广告
                MianManager.ShowOpenScreenADCheck();
                MianManager.ShowTreeADCheck();
                MianManager.ShowRightADCheck();

                // The title-bar exit and switch handlers are attached only after login has
                // succeeded.
                this.SystemMenu_Set.Button_Exit.Click += new RoutedEventHandler(SystemMenu_Set_Close);
                this.SystemMenu_Set.Button_Change.Click += new RoutedEventHandler(SystemMenu_Set_Change);

                // Second background thread clears files from EditorConfig.DelEditorDBDataPath; in
                // this sequence it starts after Login has already run UpdateDBHelper.ToUpdateDB.
                Thread CheckThread2 = new Thread(DelEditorDBData);
                CheckThread2.IsBackground = true;
                CheckThread2.Start();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 启动设置
        /// </summary>
        private void SetupRun()
        {
            // Called once from inside Login's final InvokeOnCheck delegate, after CurrrentUser and
            // CurrrentPermission are set, to finish window setup and start background refresh
            // work. The outer catch logs any failure, which leaves every later step in the method
            // undone.
            try
            {
                // This inner try keeps a failed credential fetch from stopping the rest of
                // SetupRun; APIConfig then keeps whatever values it already had.
                try
                {
                    SoftService softService = new SoftService();
                    SoftAppSetDJ setDJ = new SoftAppSetDJ() { Type = EAppDianjingInfo.QH360 };
                    Result<ResSoftDianjing> result = softService.AppSettingDianjing(setDJ);
                    // Credentials are copied only when the call returned a body; the five
                    // short-named fields map one-to-one onto the APIConfig settings.
                    if (result != null && result.Body != null)
                    {
                        ResSoftDianjing dianjing = result.Body;
                        if (dianjing != null)
                        {
                            APIConfig.ApiKey = dianjing.k;
                            APIConfig.ApiSecretID = dianjing.s;
                            APIConfig.ApiVersion = dianjing.v;
                            APIConfig.OAuthAppkey = dianjing.ok;
                            APIConfig.OAuthAppsecret = dianjing.os;
                        }
                    }
                    else
                    {
                        // Only the first failure message is reported, and only if the header
                        // carries one; the error is logged either way.
                        if (result != null && result.Header != null && result.Header.Falures != null && result.Header.Falures.Length != 0 && result.Header.Falures[0].Mess != null)
                        {
                            TrackingManager.Click(EModuleCode.点睛, 10000, "AppSettingDianjing", default(EDepth), result.Header.Falures[0].Mess);
                        }
                        Log.Print.Error("AppSettingDianjing");
                    }
                }
                catch (Exception ex)
                {
                    Log.Print.Error("AppSettingDianjing", ex);
                }

                // A missing upload setting falls back to a default-constructed UploadSetting, so
                // OnlineConfig.Upload is not left null here.
                UploadSetting uploadSetting = EditorSettingManager.LoadUploadSetting();
                if (uploadSetting != null)
                {
                    OnlineConfig.Upload = uploadSetting;
                }
                else
                {
                    OnlineConfig.Upload = new UploadSetting();
                }

                EditorConfigSetting configSetting = EditorSettingManager.LoadEditorConfigSetting();
                if (configSetting != null)
                {
                    // Both ignore flags take the single IgnoreValidate value; with no saved
                    // config, EditorConfig keeps its current values.
                    EditorConfig.IgnoreRepeatCheck = EditorConfig.IgnoreValidate = configSetting.IgnoreValidate;
                    EditorConfig.ChosedAccountCount = configSetting.ChosedAccount;
                }

                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                string versionText = string.Format("V{0}.{1}.{2}", version.Major, version.Minor, version.Build);
                Label_Version.Content = versionText;
                // The same key (ExecProductType) is checked and read, so a missing entry
                // leaves the version name unset and the rest of SetupRun still runs.
                if (UserManager.CurrrentPermission.ContainsKey(ProductConfig.ExecProductType))
                {
                    Label_VersionName.Content = UserManager.CurrrentPermission[ProductConfig.ExecProductType].PerName;
                }

                AdConfig.Initialize(UserManager.CurrrentUser.Id, versionText);
                MQService.Initialize(UserManager.CurrrentUser.Id, ProductConfig.ExecProductType, versionText, MQTaskReceived);
                // APICommon_APIResultEvent inspects API results for the expired-token and quota
                // codes, and AccountGetInfoCallback forwards account info.
                APICommon.APIResultEvent += new APICommon.APIResultEventHandler(APICommon_APIResultEvent);
                APICommon.AccountGetInfoCallback = AccountGetInfoCallback;

                // Navigation handlers are attached only here. Login checked the first button
                // before this point, so that initial check raised no handler, which is why Login
                // calls BaseView directly.
                Button_Editor.Checked += new RoutedEventHandler(Button_EditorAda_Click);
                Button_ReportCenter.Checked += new RoutedEventHandler(Button_ReportCenter_Click);
                Button_Account.Checked += new RoutedEventHandler(Button_Account_Click);
                Button_Bidding.Checked += new RoutedEventHandler(Button_Bidding_Click);
                Button_Programs.Checked += new RoutedEventHandler(Button_Programs_Click);
                Button_Legal.Checked += new RoutedEventHandler(Button_Legal_Click);
                Button_AppStore.Checked += new RoutedEventHandler(Button_AppStore_Click);
                Button_Support.Click += new RoutedEventHandler(Button_Support_Click);

                // The tray menu is built here, before any close path can call notifyIcon1Show and
                // attach it.
                InitNotifyIconMenu();

                // The null guard stops a repeated call from creating a second timer; a period of
                // -1 makes it one-shot, firing once after 12 hours.
                if (OnlineTime == null)
                {
                    OnlineTime = new Timer(RefreshUserInfo, null, OnlineTimerInterval, -1);
                }

                // Permission flags come from the ShellProductType entry, not the ExecProductType
                // entry used for the version name. No entry, or Details of another type, leaves
                // permission null and hides all four buttons below.
                PermissionQH360Enterprise permission = null;
                if (UserManager.CurrrentPermission.ContainsKey(ProductConfig.ShellProductType))
                {
                    permission = UserManager.CurrrentPermission[ProductConfig.ShellProductType].Details as PermissionQH360Enterprise;
                }
                if (permission == null || !permission.IsBid)
                {
                    Button_Bidding.Visibility = Visibility.Collapsed;
                }
                if (permission == null || !permission.IsEditor)
                {
                    Button_Editor.Visibility = Visibility.Collapsed;
                }
                if (permission == null || !permission.IsReport)
                {
                    Button_ReportCenter.Visibility = Visibility.Collapsed;
                }
                if (permission == null || !permission.IsWX)
                {
                    Button_Programs.Visibility = Visibility.Collapsed;
                }
                // This product type hides three buttons whatever the permission flags say; the
                // editor button still follows IsEditor.
                if (ProductConfig.ExecProductType == EProduct.QH360API_OLD)
                {
                    Button_Bidding.Visibility = Visibility.Collapsed;
                    Button_ReportCenter.Visibility = Visibility.Collapsed;
                    Button_Programs.Visibility = Visibility.Collapsed;
                }

                // Legal goods and the about link are fetched on a background thread and the
                // soft-center list on a Task, so neither blocks the UI.
                Thread queryThread = new Thread(QueryThread);
                queryThread.IsBackground = true;
                queryThread.Start();

                Task softCenterTask = new Task(LoadSoftCenter);
                softCenterTask.Start();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Set as APICommon.AccountGetInfoCallback in SetupRun. It copies the account info field by
        /// field into a DJ_Info and sends it with AccountService.SetDingjingInfo; any exception is
        /// logged and dropped.
        /// </summary>
        private void AccountGetInfoCallback(AccountResponse.GetInfoType info)
        {
            try
            {
                DJ_Info djInfo = new DJ_Info();
                djInfo.a = info.agency;
                djInfo.ad = info.allowDomain;
                djInfo.amd = info.allowMobileDomain;
                djInfo.ba = info.balance;
                djInfo.bu = info.budget;
                djInfo.c = info.category;
                djInfo.cn = info.companyName;
                djInfo.e = info.email;
                djInfo.i1 = info.industry1;
                djInfo.i2 = info.industry2;
                djInfo.mbu = info.mvBudget;
                djInfo.r = info.resources;
                djInfo.s = info.status;
                new AccountService().SetDingjingInfo(djInfo);
            }
            catch (Exception ex)
            {
                Log.Print.Error("AccountGetInfoCallback", ex);
            }
        }

        /// <summary>
        /// Reacts only to results that carry Auth. Accounts are matched by converting
        /// Auth.accountID to a long and comparing it with AccID; an account not found in
        /// UserAccounts is skipped.
        /// </summary>
        private void APICommon_APIResultEvent(APIResult apiResult)
        {
            try
            {
                if (apiResult != null && apiResult.Auth != null)
                {
                    // These two codes mark the account logged out in LoginManager, set its
                    // OnlineStatus to 10000 and show TokenExpire in the account module.
                    if (apiResult.ResultCode == 80101 || apiResult.ResultCode == 80102)
                    {
                        long offlineId = MyConvert.ToLong(apiResult.Auth.accountID);
                        LoginManager.SetLoginStatus(offlineId, false);
                        if (UserManager.UserAccounts != null)
                        {
                            ResGetAccList account = UserManager.UserAccounts.Find(p => p.AccID == offlineId);
                            if (account != null)
                            {
                                account.QH360Data.OnlineStatus = 10000;
                                // The view update is skipped when AccountModule is null; the data
                                // change above still stands.
                                if (MianManager.AccountModule != null)
                                {
                                    MianManager.AccountModule.ChangeAccountLoginStatus(account.AccID, EOnlineStatus.TokenExpire);
                                }
                            }
                        }
                    }
                    // This code leaves the login status alone; it only sets OnlineStatus to 10001
                    // and shows NotEnoughQuota.
                    if (apiResult.ResultCode == 90401)
                    {
                        long abnormalId = MyConvert.ToLong(apiResult.Auth.accountID);
                        if (UserManager.UserAccounts != null)
                        {
                            ResGetAccList account = UserManager.UserAccounts.Find(p => p.AccID == abnormalId);
                            if (account != null)
                            {
                                account.QH360Data.OnlineStatus = 10001;
                                if (MianManager.AccountModule != null)
                                {
                                    MianManager.AccountModule.ChangeAccountLoginStatus(account.AccID, EOnlineStatus.NotEnoughQuota);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Login callback for both login paths. On success it returns Success with the same user as
        /// Body. An initialization failure returns Failure with UserManager's header, while a
        /// duplicate login or an exception returns Error with one failure message. UI work is
        /// routed through InvokeHelper or the application dispatcher.
        /// </summary>
        private Result<ResGetInfo> Login(ResGetInfo aUser)
        {
            Result<ResGetInfo> result = new Result<ResGetInfo>() { Status = EResutStatus.Failure };
            try
            {
                if (aUser != null)
                {
                    TrackingManager.Logon(aUser.Id, "Login");
                }
                DBKey.UserIndex = aUser.Id.ToString();
                UserManager.CurrrentUser = aUser;
                Result<object> initResult = UserManager.ToInitialization();
                if (initResult.Status != EResutStatus.Success)
                {
                    result.Header = initResult.Header;
                    return result;
                }
                //升级用户各账户的本地数据库
                Editor.BLL.UpdateDB.UpdateDBHelper.ToUpdateDB(UserManager.UserAccounts);

                //单用户启动判断
                bool singleResult = false;
                // The mutex name joins ProductMutexCode and the user id; for example, code "M" and
                // id 42 give "M_42". Only a second login of the same user in the same session is
                // refused, because another user gets a different name. singleResult is false when
                // the named mutex already existed.
                SingleMutex = new Mutex(true, ProductConfig.ProductMutexCode + "_" + UserManager.CurrrentUser.Id, out singleResult);
                if (singleResult == false)
                {
                    // Dispatcher.Invoke runs the warning synchronously on the UI thread, so the
                    // Error result below is returned only after the user closes the warning.
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        PopupWindow popupWindow = new MessageWindow();
                        popupWindow.Desc = UserManager.CurrrentUser.Mobile + "已有好互动在线，不可重复登录";
                        popupWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        popupWindow.Title = "警告！";
                        popupWindow.ButtonType = MessageBoxButton.OK;
                        popupWindow.ShowDialog();
                    });
                    Result<ResGetInfo> repeatResult = new Result<ResGetInfo>();
                    repeatResult.Status = EResutStatus.Error;
                    ResutHeader repeatHeader = new ResutHeader();
                    repeatHeader.Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Mess = "不可重复登录" } };
                    repeatResult.Header = repeatHeader;
                    return repeatResult;
                }

                // Both branches create the editor and account modules collapsed; with at least one
                // account the editor view is shown first, otherwise the account view is.
                if (UserManager.UserAccounts != null && UserManager.UserAccounts.Count > 0)
                {
                    InvokeHelper.InvokeOnCheck(this, delegate ()
                    {
                        moduleEditor = new ModuleEditor();
                        moduleEditor.Visibility = Visibility.Collapsed;
                        ModuleContainer.Children.Add(moduleEditor);

                        moduleAccount = new ModuleAccount();
                        moduleAccount.Visibility = Visibility.Collapsed;
                        ModuleContainer.Children.Add(moduleAccount);

                        Button_Editor.IsChecked = true;
                    });
                    // BaseView is called outside the delegate here; it performs its own
                    // InvokeOnCheck.
                    BaseView(moduleEditor);
                }
                else
                {
                    InvokeHelper.InvokeOnCheck(this, delegate ()
                    {
                        moduleEditor = new ModuleEditor();
                        moduleEditor.Visibility = Visibility.Collapsed;
                        ModuleContainer.Children.Add(moduleEditor);

                        moduleAccount = new ModuleAccount();
                        moduleAccount.Visibility = Visibility.Collapsed;
                        ModuleContainer.Children.Add(moduleAccount);

                        BaseView(moduleAccount);
                        Button_Account.IsChecked = true;
                    });
                }

                // The user label prefers a non-blank mobile, then a non-blank email, then UName;
                // blank means empty or whitespace only.
                InvokeHelper.InvokeOnCheck(this, delegate ()
                {
                    if (UserManager.CurrrentUser != null)
                    {
                        if (UserManager.CurrrentUser.Mobile != null && UserManager.CurrrentUser.Mobile.Trim() != "")
                        {
                            Label_UserName.Content = UserManager.CurrrentUser.Mobile;
                        }
                        else if (UserManager.CurrrentUser.Email != null && UserManager.CurrrentUser.Email.Trim() != "")
                        {
                            Label_UserName.Content = UserManager.CurrrentUser.Email;
                        }
                        else
                        {
                            Label_UserName.Content = UserManager.CurrrentUser.UName;
                        }
                    }
                    //启动设置
                    SetupRun();
                    // The window becomes visible only after SetupRun, so navigation, permissions
                    // and the version label are in place before the user sees it.
                    Visibility = Visibility.Visible;
                });

                result.Status = EResutStatus.Success;
                result.Body = aUser;
                return result;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                Result<ResGetInfo> errorResult = new Result<ResGetInfo>();
                errorResult.Status = EResutStatus.Error;
                ResutHeader errorHeader = new ResutHeader();
                errorHeader.Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Mess = ex.Message } };
                errorResult.Header = errorHeader;
                result = errorResult;
                return result;
            }
        }

        /// <summary>
        /// Loading callback for client mode: runs Login for the user already in
        /// UserManager.CurrrentUser and maps its result to the dialog's status. On failure or
        /// exception, the message and the Failure status are set inside InvokeHelper.Invoke; if
        /// that delegate has not run when Invoke returns, None is returned, which the constructor
        /// also treats as failure.
        /// </summary>
        private PlatLoading.ELoginUserStatus LoadingLogin(object obj)
        {
            PlatLoading.ELoginUserStatus returnStatus = PlatLoading.ELoginUserStatus.None;
            try
            {
                if (Login(UserManager.CurrrentUser).Status != EResutStatus.Success)
                {
                    InvokeHelper.Invoke(this, delegate ()
                    {
                        MessageDialog.Show("登录失败");
                        returnStatus = PlatLoading.ELoginUserStatus.Failure;
                    });
                }
                else
                {
                    returnStatus = PlatLoading.ELoginUserStatus.Success;
                }
                return returnStatus;
            }
            catch (Exception ex)
            {
                Log.Print.Error("LoadingLogin", ex);
                InvokeHelper.Invoke(this, delegate ()
                {
                    MessageDialog.Show("登录异常");
                    returnStatus = PlatLoading.ELoginUserStatus.Failure;
                });
                return returnStatus;
            }
        }

        /// <summary>
        /// Used as the login dialog's update callback; the returned true is boxed as object.
        /// </summary>
        private object ApiUpdateCheck()
        {
            UpdateManager.StartUpdate();
            return true;
        }

        private void MQTaskReceived(Res_Task_Info taskInfo)
        {
        }

        /// <summary>
        /// Opens the support contact through OpenFileHelper; failures are only logged.
        /// </summary>
        private void Button_Support_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileHelper.OpenOfficerQQ();
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Support_Click", ex);
            }
        }

        /// <summary>
        /// 关闭程序
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Ends the process after the window has closed, reporting the same exit event as the
            // exit paths in Window_Closing.
            try
            {
                TrackingManager.ClickV2(EModuleCodeV2.后台, 3002000, string.Empty, string.Empty);
                Environment.Exit(1);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Recreated on each close attempt that shows the tip; the field refers only to the current
        /// attempt's dialog.
        /// </summary>
        SystemClosingTip SystemClosingTip_Control;

        /// <summary>
        /// Chooses among three behaviours from ProductConfig.AppSetting. With TipsValue set it
        /// cancels the close and asks the user; with MinimizeValue set it cancels and hides to the
        /// tray; otherwise it removes the tray icon and ends the process. SystemMenu_Set_Close and
        /// SystemMenu_Set_Change clear both flags to force the last branch.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                this.isClosing = true;

                if (ProductConfig.AppSetting.TipsValue)
                {
                    // The close is cancelled before the dialog opens, so the window stays open
                    // whatever the user picks; exiting happens only through Environment.Exit
                    // below.
                    e.Cancel = true;
                    SystemClosingTip_Control = new SystemClosingTip();
                    // WPF rejects an Owner window that has not been shown yet, so the owner is set
                    // only while this window is loaded and visible.
                    if (this.IsLoaded && this.Visibility == System.Windows.Visibility.Visible)
                    {
                        SystemClosingTip_Control.Owner = this;
                    }
                    SystemClosingTip_Control.ShowDialog();

                    if (SystemClosingTip_Control.DialogResult == true)
                    {
                        // Minimize option: the window is minimized without a taskbar entry, and
                        // the tray icon is created if it does not exist yet.
                        if (SystemClosingTip_Control.noExit.IsChecked == true)
                        {
                            SystemClosingTip_Control.Close();
                            this.WindowState = System.Windows.WindowState.Minimized;
                            this.ShowInTaskbar = false;
                            if (!notifyIconIsCreated)
                            {
                                notifyIcon1Show();
                            }
                        }
                        // Exit option: the tray icon is hidden and disposed before the process
                        // ends, so it does not linger in the tray.
                        if (SystemClosingTip_Control.Exit.IsChecked == true)
                        {
                            if (notifyIconIsCreated)
                            {
                                notifyIcon.Visible = false;
                                notifyIcon.Dispose();
                            }
                            TrackingManager.ClickV2(EModuleCodeV2.后台, 3002000, string.Empty, string.Empty);
                            Environment.Exit(1);
                        }
                    }
                }
                else if (ProductConfig.AppSetting.MinimizeValue)
                {
                    // Hide-to-tray without asking: the window is hidden rather than minimized, and
                    // RefreshWindow shows it again when it is activated.
                    e.Cancel = true;
                    this.Visibility = System.Windows.Visibility.Hidden;
                    if (!notifyIconIsCreated)
                    {
                        notifyIcon1Show();
                    }
                }
                else
                {
                    // The tray icon is removed before Environment.Exit. Exit code 1 is used here
                    // as in the other close exits, while the tray menu's full exit uses 0.
                    if (notifyIconIsCreated)
                    {
                        notifyIcon.Visible = false;
                        notifyIcon.Dispose();
                    }
                    TrackingManager.ClickV2(EModuleCodeV2.后台, 3002000, string.Empty, string.Empty);
                    Environment.Exit(1);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("Window_Closing", ex);
            }
            finally
            {
                // Reset in finally, so activations after this close attempt are handled by
                // RefreshWindow again.
                this.isClosing = false;
            }
        }

        /// <summary>
        /// 设置标题激活
        /// </summary>
        private void RefreshWindow(object sender, EventArgs e)
        {
            // Activation handler: re-adds the taskbar entry and shows the window if the tray paths
            // hid it; it does nothing while Window_Closing is running.
            try
            {
                if (this.isClosing)
                {
                    return;
                }
                this.ShowInTaskbar = true;

                if (!this.IsVisible)
                {
                    Show();
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("RefreshWindow", ex);
            }
        }

        /// <summary>
        /// 展示开屏广告
        /// </summary>
        private void ShowAD(object text, RoutedEventArgs e)
        {
            // Places the AdornerManager marker on Button_AppStore; Button_AppStore_Click removes
            // it with the same key string.
            AdornerManager.ShowNewAdorner("计划管理", Button_AppStore);
        }

        /// <summary>
        /// Swaps the visible module: it collapses the current one, adds the new control to
        /// ModuleContainer only if it is not already a child, because adding an element twice to a
        /// panel throws, then shows it and records it as current. Passing the current module again
        /// just keeps it visible.
        /// </summary>
        private void BaseView(FrameworkElement aControl)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(this, delegate ()
                {
                    if (currentModule != null)
                    {
                        currentModule.Visibility = Visibility.Collapsed;
                    }
                    if (!ModuleContainer.Children.Contains(aControl))
                    {
                        ModuleContainer.Children.Add(aControl);
                    }
                    currentModule = aControl;
                    currentModule.Visibility = Visibility.Visible;
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        #region 基础 Button 事件

        /// <summary>
        /// Public, and it sets IsChecked itself, so calling it from code also selects the button;
        /// when raised by Checked, the button is already checked and setting true again raises
        /// nothing. An existing account view is asked to ReloadIfNeeded before it is shown; a newly
        /// created one is not.
        /// </summary>
        public void Button_Account_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (moduleAccount != null && moduleAccount.mAccountControl != null)
                {
                    moduleAccount.mAccountControl.ReloadIfNeeded();
                }

                if (moduleAccount == null)
                {
                    moduleAccount = new ModuleAccount();
                    moduleAccount.Visibility = Visibility.Collapsed;
                }
                BaseView(moduleAccount);
                Button_Account.IsChecked = true;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Follows the same lazy create-then-BaseView pattern as the other navigation handlers.
        /// </summary>
        private void Button_ReportCenter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (moduleReportCenter == null)
                {
                    moduleReportCenter = new ModuleReportCenter();
                    moduleReportCenter.Visibility = Visibility.Collapsed;
                }

                BaseView(moduleReportCenter);
                Button_ReportCenter.IsChecked = true;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }
        private void Button_EditorAda_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (moduleEditor == null)
                {
                    moduleEditor = new ModuleEditor();
                    moduleEditor.Visibility = Visibility.Collapsed;
                }
                BaseView(moduleEditor);
                Button_Editor.IsChecked = true;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }

        }
        private void Button_Bidding_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (moduleBidding == null)
                {
                    moduleBidding = new ModuleBidding();
                    moduleBidding.Visibility = Visibility.Collapsed;
                }
                BaseView(moduleBidding);
                Button_Bidding.IsChecked = true;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }

        }
        private void Button_Programs_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (modulePrograms == null)
                {
                    modulePrograms = new ModulePrograms();
                    modulePrograms.Visibility = Visibility.Collapsed;
                }
                BaseView(modulePrograms);
                Button_Programs.IsChecked = true;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 法务
        /// </summary>
        private void Button_Legal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The legal view is tracked on every click, whereas the app-store handler tracks
                // only the click that first creates its module.
                TrackingManager.ClickV2(EModuleCodeV2.后台, 1006000, "侧边导航栏：法律中心");
                if (moduleLegal == null)
                {
                    moduleLegal = new ModuleLegal();
                    moduleLegal.Visibility = Visibility.Collapsed;
                }
                BaseView(moduleLegal);
                Button_Legal.IsChecked = true;
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Legal_Click", ex);
            }
        }

        /// <summary>
        /// 应用中心
        /// </summary>
        private void Button_AppStore_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Removes the marker placed by ShowAD on every click; the tracking event fires
                // only when the module is first created.
                AdornerManager.HideNewAdorner("计划管理", Button_AppStore);
                if (moduleAppStore == null)
                {
                    TrackingManager.ClickV2(EModuleCodeV2.后台, 1007000, "侧边导航栏：计划管理");
                    moduleAppStore = new ModuleAppStore();
                    moduleAppStore.Visibility = Visibility.Collapsed;
                }
                BaseView(moduleAppStore);
                Button_AppStore.IsChecked = true;
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_AppStore_Click", ex);
            }
        }

        #endregion

        #region 标题栏按钮事件
        /// <summary>
        /// Clears both close flags so Window_Closing skips the tip and tray branches and ends the
        /// process; the constructor uses this after a failed login.
        /// </summary>
        private void SystemMenu_Set_Close(object sender, RoutedEventArgs e)
        {
            ProductConfig.AppSetting.TipsValue = false;
            ProductConfig.AppSetting.MinimizeValue = false;
            Close();
        }

        /// <summary>
        /// Starts a new instance of the same executable through the shell, then closes this one
        /// with both close flags cleared. This process exits while the new one goes through the
        /// constructor's login sequence again.
        /// </summary>
        private void SystemMenu_Set_Change(object sender, RoutedEventArgs e)
        {
            try
            {
                ProductConfig.AppSetting.TipsValue = false;
                ProductConfig.AppSetting.MinimizeValue = false;
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(System.Windows.Forms.Application.ExecutablePath) { UseShellExecute = true });//重启自己  
                Close();
            }
            catch (Exception ex)
            {
                Log.Print.Error("SystemMenu_Set_Change", ex);
            }
        }
        #endregion

        #region 任务栏按钮图标

        /// <summary>
        /// Builds the tray context menu: settings, a separator, a restart entry and a full-exit
        /// entry whose image is loaded from the Skins resource.
        /// </summary>
        private void InitNotifyIconMenu()
        {
            notifyIconMenu = new System.Windows.Forms.ContextMenuStrip();

            System.Windows.Forms.ToolStripMenuItem settingItem = new System.Windows.Forms.ToolStripMenuItem();
            settingItem.Text = "设置";
            notifyIconMenu.Items.Add(settingItem);
            settingItem.Click += new EventHandler(MenuItem_Setting_Click);

            notifyIconMenu.Items.Add(new System.Windows.Forms.ToolStripSeparator());

            System.Windows.Forms.ToolStripMenuItem logoutItem = new System.Windows.Forms.ToolStripMenuItem();
            logoutItem.Text = "退出万众魔方";
            notifyIconMenu.Items.Add(logoutItem);
            logoutItem.Click += new EventHandler(MenuItem_Logout_Click);

            System.Windows.Forms.ToolStripMenuItem exitItem = new System.Windows.Forms.ToolStripMenuItem();
            exitItem.Text = "彻底退出万众魔方";
            StreamResourceInfo resourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/Skins/system-close.ico", UriKind.Absolute));
            // The icon is read from the application's resource pack.
            exitItem.Image = System.Drawing.Image.FromStream(resourceInfo.Stream);
            exitItem.Click += new EventHandler(MenuItem_Exit_Click);
            notifyIconMenu.Items.Add(exitItem);
        }

        /// <summary>
        /// Opens the options dialog owned by the application's main window and centred on it.
        /// </summary>
        private void MenuItem_Setting_Click(object sender, EventArgs e)
        {
            new OptionWindow()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog();
        }

        /// <summary>
        /// Logout from the tray reuses SystemMenu_Set_Change, so it restarts the application rather
        /// than signing out in place.
        /// </summary>
        private void MenuItem_Logout_Click(object sender, EventArgs e)
        {
            SystemMenu_Set_Change(sender, null);
        }

        /// <summary>
        /// Exits at once with code 0 and never goes through Window_Closing; the tray icon is hidden
        /// first.
        /// </summary>
        private void MenuItem_Exit_Click(object sender, EventArgs e)
        {
            try
            {
                notifyIcon.Visible = false;
                TrackingManager.ClickV2(EModuleCodeV2.后台, 3002000, string.Empty, string.Empty);
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Log.Print.Error("MenuItem_Exit_Click", ex);
            }
        }

        /// <summary>
        /// Builds the tray icon only on the first call, using the executable's associated icon and
        /// the window title, and shows a balloon with a requested 1000 ms timeout. Later calls just
        /// make the icon visible again.
        /// </summary>
        private void notifyIcon1Show()
        {
            try
            {
                if (notifyIcon == null)
                {
                    notifyIcon = new System.Windows.Forms.NotifyIcon();
                    notifyIcon.BalloonTipText = this.Title + "  已最小化至系统托盘！";//托盘气泡显示内容  
                    notifyIcon.Text = this.Title;//托盘图标上显示文字  
                    notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);//托盘中显示的图标  
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(1000);//托盘气泡显示时间  
                    notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(notifyIcon1_MouseClick);//托盘单机现实界面  
                    notifyIcon.ContextMenuStrip = notifyIconMenu;
                }
                notifyIcon.Visible = true;
                this.notifyIconIsCreated = true;
            }
            catch (Exception ex)
            {
                Log.Print.Error("notifyIcon1Show", ex);
            }
        }
        /// <summary>
        /// A left click toggles the window: a minimized window is restored to Normal, shown and
        /// focused; any other state is minimized with the taskbar entry removed. Other buttons are
        /// left to the attached ContextMenuStrip.
        /// </summary>
        private void notifyIcon1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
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

        /// <summary>
        /// Timer callback running on a thread-pool thread. It reloads permissions, then user info,
        /// and re-arms the one-shot timer in finally, so even a failed refresh schedules the next
        /// one 12 hours later.
        /// </summary>
        private void RefreshUserInfo(object state)
        {
            try
            {
                UserManager.InitPermissions();
                UserManager.InitUserInfo();
            }
            catch (Exception ex)
            {
                Log.Print.Error("RefreshUserInfo", ex);
            }
            finally
            {
                if (OnlineTime != null)
                {
                    OnlineTime.Change(OnlineTimerInterval, -1);
                }
            }
        }

        /// <summary>
        /// Deletes the top-level files in DelEditorDBDataPath; subfolders stay, and a missing
        /// folder does nothing. The first failed delete stops the remaining deletes and is logged.
        /// </summary>
        private void DelEditorDBData()
        {
            try
            {
                string delEditorDBDataPath = EditorConfig.DelEditorDBDataPath;
                if (!Directory.Exists(delEditorDBDataPath))
                {
                    return;
                }
                if (Directory.GetFiles(delEditorDBDataPath).Length != 0)
                {
                    Directory.GetFiles(delEditorDBDataPath).ToList().ForEach(File.Delete);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("初始化编辑器目录文件丢失", ex);
            }
        }

        /// <summary>
        /// Reports, from a pool thread, whether a file named ProductName plus ".exe" exists in the
        /// user's Startup folder, as an on or off event under one code.
        /// </summary>
        private void EditorSyncManager()
        {
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                try
                {
                    if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\" + ProductConfig.ProductName + ".exe"))
                    {
                        TrackingManager.ClickV2(EModuleCodeV2.后台, 4001000, "系统开机状态（开）");
                    }
                    else
                    {
                        TrackingManager.ClickV2(EModuleCodeV2.后台, 4001000, "系统开机状态（关）");
                    }
                }
                catch (Exception ex)
                {
                    Log.Print.Error("EditorSyncManager", ex);
                }
            });
        }

        /// <summary>
        /// Runs two fetches, each tried at most twice with a 1-second pause after each failed
        /// attempt. Legal goods go into MianManager.GoodsLegals by GoodsId, so a repeated id keeps
        /// the last item; the about link is the first link of the first entry returned. An
        /// exception ends the thread after logging and skips any fetch not yet done.
        /// </summary>
        private void QueryThread()
        {
            try
            {
                UserService userService = new UserService();
                for (int i = 0; i < 2; i++)
                {
                    Result<List<Goods_Legal>> result = userService.GetGoodsLegal(null);
                    if (result.Status == EResutStatus.Success)
                    {
                        foreach (Goods_Legal item in result.Body)
                        {
                            MianManager.GoodsLegals[item.GoodsId] = item;
                        }
                        break;
                    }
                    Thread.Sleep(1000);
                }

                SoftService softService = new SoftService();
                for (int i = 0; i < 2; i++)
                {
                    Result<List<AboutData>> result = softService.About(new About() { proid = 800 });
                    if (result.Status == EResutStatus.Success)
                    {
                        MianManager.LegalsAbout = result.Body[0].list[0].link;
                        break;
                    }
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("QueryThread", ex);
            }
        }

        /// <summary>
        /// Builds the app catalogue. For each soft-center item it deserializes the detail JSON,
        /// downloads the icon bytes and appends the product to AppDic under its Plat key, creating
        /// that key's list on first use. AppDic is then rebuilt in order of each key's integer
        /// value, so keys with values 3 and 1 end up as 1, then 3. IsComplete is set and InitStor,
        /// if registered, is called on this background thread.
        /// </summary>
        private void QueryWw()
        {
            try
            {
                SoftService softService = new SoftService();
                Result<List<SoftCenterItem>> softCenters = softService.getSoftCenter(null);
                if (softCenters.Status == EResutStatus.Success && softCenters.Body != null)
                {
                    foreach (SoftCenterItem item in softCenters.Body)
                    {
                        MProduct mProduct = new MProduct()
                        {
                            AppName = item.tn,
                            AppType = item.pt,
                            Detailed = JsonHelper.Deserialize<AppInfo>(item.ds)
                        };
                        byte[] DownValue;
                        using (WebClient wc = new WebClient())
                        {
                            // One blocking download per item. A failed download throws to the
                            // outer catch, so the remaining items are skipped and IsComplete is
                            // not set.
                            DownValue = wc.DownloadData(item.iu);
                        }

                        mProduct.AppIconByte = DownValue;
                        if (!MianManager.MApps.AppDic.Keys.Contains(mProduct.Detailed.Plat))
                        {
                            MianManager.MApps.AppDic[mProduct.Detailed.Plat] = new List<MProduct>();
                        }
                        MianManager.MApps.AppDic[mProduct.Detailed.Plat].Add(mProduct);
                    }
                    MianManager.MApps.AppDic = MianManager.MApps.AppDic.OrderBy(P => (int)P.Key).ToDictionary(P => P.Key, V => V.Value);
                    MianManager.MApps.IsComplete = true;
                    if (MianManager.InitStor != null)
                    {
                        MianManager.InitStor();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("QueryWw", ex);
            }
        }

        /// <summary>
        /// Task body started from SetupRun; Task.Start runs it on the default scheduler.
        /// </summary>
        private void LoadSoftCenter()
        {
            QueryWw();
        }

        /// <summary>
        /// Runs on the background thread started first in the constructor. If localdata_v3.cache
        /// exists in the base directory, it is unpacked there. The cache is deleted only after
        /// FolderCompression reports success, so a false result or an unpack exception leaves it
        /// for the next start. A failed delete is logged without undoing the unpack.
        /// </summary>
        private void UncompressLocalData()
        {
            try
            {
                string cacheFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localdata_v3.cache");
                if (File.Exists(cacheFile))
                {
                    try
                    {
                        if (!FolderCompression.UncompressFile(AppDomain.CurrentDomain.BaseDirectory, cacheFile, true))
                        {
                            Log.Print.Error("本地存库 默认缓存完毕 但是删除文件错误");
                            return;
                        }
                        try
                        {
                            File.Delete(cacheFile);
                        }
                        catch (Exception deleteEx)
                        {
                            Log.Print.Error("本地存库 默认缓存完毕 但是删除文件错误", deleteEx);
                        }
                    }
                    catch (Exception uncompressEx)
                    {
                        Log.Print.Error("本地存库 默认缓存完毕 但是删除文件错误", uncompressEx);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("本地存库 默认缓存错误", ex);
            }
        }
    }
}
