/*
 * Shows a purchase dialog: product versions come from a user service, the chosen version, billing
 * period and payment method become a payment order, and the returned link is drawn as a QR code.
 * Each selection calls LoadingPayInfo, which bumps the static counter _NewTaskState and queues a
 * task stamped with it; a single background thread drops tasks whose stamp is no longer current.
 * After a code appears, another thread queries the payment state and a DispatcherTimer reloads the
 * order every three minutes. On success, permissions are refreshed and a countdown closes the
 * window; closing sets _DisposeState and releases the main-window lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Pro.BidQH360.Client.Common;
using Pro.BidQH360.Common;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using Privonex.Tracking;
using System.Threading;
using System.Diagnostics;
using Pro.EditorQH360Enterprise.Common;
using Pro.EditorQH360Enterprise.Manager;
using Pro.BidQH360.Client.BidKeyword;
using Privonex.MainSDK;

namespace Pro.EditorQH360Enterprise.Controls.NoticeWindow
{
    /// <summary>
    /// BiddingPaymentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BiddingPaymentWindow : Window
    {
        /// <summary>
        /// 是否返回了结果[已经生成了支付订单并点击了确定按钮]
        /// </summary>
        public bool ReturnResult { get; set; }

        /// <summary>
        /// Set once by ReleaseWindow when the window closes. The worker loop, the reload timer tick
        /// and the timer restart after a QR code is shown all check it, so no new work starts after
        /// closing.
        /// </summary>
        private bool _DisposeState = false;
        private Thread _Thread1;
        /// <summary>
        /// Queue between LoadingPayInfo, which adds from any thread, and _Thread1Method, its single
        /// consumer; Take blocks the worker while the queue is empty.
        /// </summary>
        private BlockingCollection<PaymentTaskModel> _Tasks = new BlockingCollection<PaymentTaskModel>();
        /// <summary>
        /// Generation counter: each LoadingPayInfo call increments it and stamps the new task, and
        /// any task or payment-state result whose stamp differs is dropped. Being static, the
        /// counter is shared by every instance of this window.
        /// </summary>
        private static int _NewTaskState = 0;
        /// <summary>
        /// Together with _MultiPower this drives SendPaymentToSever: attempt i passes _BaseLoop + i
        /// * 1000 to UserService.Payment, so with 3000 and 2 the two attempts pass 3000 and 4000.
        /// </summary>
        private int _BaseLoop = 3000;
        private int _MultiPower = 2;
        /// <summary>
        /// Delay in milliseconds between the one-shot ticks of the success countdown.
        /// </summary>
        private int _MillisecondsInterval = 500;
        /// <summary>
        /// Length of the success countdown; the window closes once less than one whole second of it
        /// remains.
        /// </summary>
        private TimeSpan _LoadFailDuration = new TimeSpan(0, 0, 4);
        private Stopwatch _Stopwatch;
        private System.Threading.Timer _Timer;
        private string _TimerText = "";
        /// <summary>
        /// Static, so it carries across windows: LoadPayState sends it as removeId and then
        /// replaces it with the current order's uniqueid.
        /// </summary>
        private static string _LastPaymentuniqueid = "";
        /// <summary>
        /// Chooses which version is pre-selected when the list is built: true selects the last
        /// returned item, false the first. It only has an effect if set before the goods request
        /// finishes.
        /// </summary>
        public bool IsHighSelected = false;
        /// <summary>
        /// Guards starting and stopping _LoadPayInfoTimer, which is touched from both the UI thread
        /// and the worker thread.
        /// </summary>
        private object _Lock = Pro.Common.MyTools.NewGuid();
        private DispatcherTimer _LoadPayInfoTimer;
        /// <summary>
        /// 180000 ms, that is three minutes between automatic reloads of the payment order.
        /// </summary>
        private int _MillisecondsIntervalLoadPayInfo = 180000;
        /// <summary>
        /// Counts the automatic reloads made by Timer_Elapsed; the refresh button resets it.
        /// </summary>
        private int CountLoadSever;
        /// <summary>
        /// True only when this window put the main window into background state, so
        /// OperationLockOff undoes only its own change.
        /// </summary>
        private bool _IsLock;

        #region 构造方法

        /// <summary>
        /// Load wires control events and starts background work, so it has to follow
        /// InitializeComponent, which creates the named controls.
        /// </summary>
        public BiddingPaymentWindow()
        {
            InitializeComponent();
            Load();
        }

        #endregion

        #region 窗口方法

        /// <summary>
        /// 支付成功后倒计时，到时关闭窗口
        /// </summary>
        private void _Timer_Elapsed(object sender)
        {
            // Runs on a thread-pool thread. The check uses the Seconds component of the remaining
            // time, so with 4 s: the first tick at about 0 s elapsed gives 3.99 s, shown as 3; a
            // tick at 1.2 s gives 2.8 s, shown as 2; once more than 3 s have elapsed the value is
            // 0 and the window closes.
            TimeSpan tempTimeSpan = _LoadFailDuration - _Stopwatch.Elapsed;
            try
            {
                if (!(_Timer is null))
                {
                    if (tempTimeSpan.Seconds > 0)
                    {
                        _TimerText = GetTimerText(tempTimeSpan);
                        // Controls belong to the UI thread, so the text is kept in _TimerText and
                        // applied through the dispatcher.
                        Dispatcher.Invoke(new Action(SetTimerText));
                    }
                    else
                    {
                        CloseWindow();
                    }
                }
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error(ex);
            }
            finally
            {
                //未超出限制，则继续计时
                if (tempTimeSpan.Seconds > 0)
                {
                    // The timer was created one-shot, so each tick re-arms it for one more 500 ms
                    // period. Once the countdown reaches zero it is not re-armed and stops.
                    _Timer.Change(_MillisecondsInterval, -1);
                }
            }
        }


        private void Timer_Elapsed(object sender, EventArgs e)
        {
            // Fires every three minutes while a QR code is shown. Up to ten unpaid ticks each
            // re-request the order; the tick after that, with the count already at 10, switches to
            // the failure view with the refresh button instead. A tick after payment or after
            // closing does nothing.
            try
            {
                if (!this._DisposeState)
                {
                    if (this.CountLoadSever < 10)
                    {
                        if (!this.ReturnResult)
                        {
                            this.CountLoadSever++;
                            this.LoadingPayInfo();
                        }
                    }
                    else
                    {
                        this.TimeoutExit(false);
                    }
                }
            }
            catch (System.Exception exception)
            {
                BidQH360ClientLog.Client.Print.Error("定时器去服务器请求当前版本支付二维码出现异常", exception);
            }
            finally
            {
                // Every tick stops the timer. The worker thread starts it again only after a new
                // QR code is displayed, so the next reload is timed from that moment.
                this.DisableTimer(false);
            }
        }

        private void DisableTimer(bool enable)
        {
            // Despite the name, true starts the reload timer and false stops it. Both do nothing
            // while the timer has not been created, and stopping first checks IsEnabled.
            lock (this._Lock)
            {
                if (enable)
                {
                    if (this._LoadPayInfoTimer != null)
                    {
                        this._LoadPayInfoTimer.Start();
                    }
                }
                else if (this._LoadPayInfoTimer != null && this._LoadPayInfoTimer.IsEnabled)
                {
                    this._LoadPayInfoTimer.Stop();
                }
            }
        }

        /// <summary>
        /// 窗口关闭时执行
        /// </summary>
        private void BiddingPaymentWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing already runs on the UI thread, so this call runs ReleaseWindow synchronously
            // before the window goes away.
            Dispatcher.Invoke(new Action(ReleaseWindow));
        }

        /// <summary>
        /// 移动窗口
        /// </summary>
        private void StackPanel_Title_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove works only while the left button is down, hence the check; any
                // exception it still throws is logged.
                if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("移动窗口", ex);
            }
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void Image_Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Before payment succeeds, closing asks for confirmation. After success, when
            // LoadPayState has set ReturnResult, the window closes directly.
            if (!ReturnResult)
            {
                if (Pro.ExControls.Windows.MessageDialog.Show("尚未完成支付，请确认是否关闭？", "温馨提示", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    CloseWindow();
                }
            }
            else
            {
                CloseWindow();
            }
        }

        /// <summary>
        /// 联系客服
        /// </summary>
        private void Button_Contact_Click(object sender, RoutedEventArgs e)
        {
            ManagerFile.OpenOfficerQQ();
        }

        /// <summary>
        /// 刷新请求支付
        /// </summary>
        private void Button_Refresh_Click(object sender, RoutedEventArgs e)
        {
            // Resetting the counter gives the automatic reload another ten rounds after a manual
            // refresh.
            CountLoadSever = 0;
            //获取支付信息
            LoadingPayInfo();
        }

        #endregion

        #region 加载版本列表

        /// <summary>
        /// 选中版本
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Every selection handler re-requests the order. LoadGoodsList attaches these handlers
            // only after setting the initial selection, so building the list triggers no request
            // by itself.
            LoadingPayInfo();
        }

        /// <summary>
        /// 选中按年付费
        /// </summary>
        private void RadioButton_Year_Checked(object sender, RoutedEventArgs e)
        {
            LoadingPayInfo();
        }

        /// <summary>
        /// 选中按月付费
        /// </summary>
        private void RadioButton_Month_Checked(object sender, RoutedEventArgs e)
        {
            // Checking one button of a group unchecks the other, which raises Unchecked rather
            // than Checked, so a switch makes exactly one request.
            LoadingPayInfo();
        }

        /// <summary>
        /// 选中微信支付
        /// </summary>
        private void RadioButton_WX_Checked(object sender, RoutedEventArgs e)
        {
            LoadingPayInfo();
        }

        /// <summary>
        /// 选中支付宝支付
        /// </summary>
        private void RadioButton_ZFB_Checked(object sender, RoutedEventArgs e)
        {
            LoadingPayInfo();
        }

        #endregion

        #region 事件

        /// <summary>
        /// 用户协议
        /// </summary>
        private void TextBlock_Agreement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the user agreement page through ManagerFile; any failure is logged, not
                // shown to the user.
                ManagerFile.OpenFilePath("http://s.vendor-site.example/ProTou.html");
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("协议", ex);
            }
        }

        /// <summary>
        /// 更多详情
        /// </summary>
        private void Button_MoreDetails_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ManagerFile.OpenFilePath("https://www.vendor-site.example/Skill");
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("更多详情", ex);
            }
        }

        #endregion

        #region 共用方法

        #region 加载数据方法

        /// <summary>
        /// 加载
        /// </summary>
        private void Load()
        {
            try
            {
                // Records the opening of the payment window with the tracking module before any
                // loading starts.
                TrackingManager.Click(Privonex.Tracking.model.EModuleCode.会员设置, 175, "购买专业版 支付窗口初始化", Privonex.Tracking.EDepth.功能, "");
                // The worker is created once per window as a background thread, so it does not
                // keep the process alive after the UI exits.
                if (_Thread1 is null)
                {
                    _Thread1 = new Thread(_Thread1Method);
                    _Thread1.IsBackground = true;
                    _Thread1.Start();
                }
                // The reload timer is created here but not started; _Thread1Method starts it once
                // a QR code appears.
                this._LoadPayInfoTimer = new DispatcherTimer();
                this._LoadPayInfoTimer.Interval = new TimeSpan(0, 0, 0, 0, this._MillisecondsIntervalLoadPayInfo);
                this._LoadPayInfoTimer.Tick += new EventHandler(this.Timer_Elapsed);
                // The goods request runs asynchronously, so the handlers below are attached while
                // it may still be in flight.
                LoadGoodsList();
                Loaded += new RoutedEventHandler(BiddingPaymentWindow_Loaded);
                this.MouseMove += new MouseEventHandler(this.StackPanel_Title_MouseMove);
                this.Image_Close.MouseLeftButtonDown += new MouseButtonEventHandler(this.Image_Close_MouseLeftButtonDown);
                this.Button_Contact.Click += new RoutedEventHandler(this.Button_Contact_Click);
                this.Button_Refresh.Click += new RoutedEventHandler(this.Button_Refresh_Click);
                this.TextBlock_Agreement.MouseLeftButtonDown += new MouseButtonEventHandler(this.TextBlock_Agreement_MouseLeftButtonDown);
                this.Button_MoreDetails.Click += new RoutedEventHandler(this.Button_MoreDetails_Click);
                Closing += new System.ComponentModel.CancelEventHandler(BiddingPaymentWindow_Closing);
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("加载数据方法", ex);
            }
        }

        /// <summary>
        /// 加载商品列表
        /// </summary>
        private void LoadGoodsList()
        {
            try
            {
                // Selection stays disabled until the version list exists, so a click cannot reach
                // GetUserPayment while the list is empty.
                Grid_Select.IsEnabled = false;
                RadioButton_Year.Content = "加载中...";
                RadioButton_Month.Content = "加载中...";
                ErrorText("加载中...");
                // The network call runs on a pool thread; the UI updates inside it go through
                // ErrorText and Dispatcher.Invoke.
                System.Threading.ThreadPool.QueueUserWorkItem((aa) =>
                {
                    try
                    {
                        UserService tempService = new UserService();
                        UserGetGoods tempArg = new UserGetGoods();
                        // Product 113 by default. When the configured user type is GoodIds, the
                        // request names two goods ids instead and sets proid to 0.
                        tempArg.proid = 113;
                        if (EditorQH360Enterprise.Config.ProductConfig.ProductUserType == EProductUserType.GoodIds)
                        {
                            tempArg.proid = 0;
                            tempArg.goodids = new List<int>() { 113004, 113005 };
                        }
                        Result<List<ResUserGetGoods>> _GetGoodsResult = tempService.GetGoods(tempArg);
                        // Success needs an OK status and a non-empty body; anything else shows the
                        // error text and leaves selection disabled.
                        if (_GetGoodsResult.Status == EResutStatus.Success && !(_GetGoodsResult.Body is null) && _GetGoodsResult.Body.Count > 0)
                        {
                            ErrorText("");
                            Dispatcher.Invoke(new Action(() =>
                            {
                                WrapPanel_VersionList.Children.Clear();
                                var resultList = _GetGoodsResult.Body;
                                if (resultList.Count <= 0)
                                {
                                    BidQH360ClientLog.Client.Print.Error("股票商品加载出现异常");
                                    this.Close();
                                    return;
                                }
                                // tempIndex counts down from the item count, so the first item
                                // sees Count-1 and the last sees 0. With three items the indices
                                // are 2, 1, 0: by default the first item is checked, with
                                // IsHighSelected the last.
                                int tempIndex = resultList.Count;
                                foreach (var item in resultList)
                                {
                                    tempIndex--;
                                    VersionItemControl tempControl = new VersionItemControl();
                                    tempControl.radioButton.Content = item.ProVersion;
                                    tempControl.radioButton.Tag = item;
                                    if (IsHighSelected)
                                    {
                                        if (tempIndex == 0)
                                        {
                                            tempControl.radioButton.IsChecked = true;
                                        }
                                    }
                                    else
                                    {
                                        if (tempIndex == resultList.Count - 1)
                                        {
                                            tempControl.radioButton.IsChecked = true;
                                        }
                                    }
                                    // The handler is attached after IsChecked is set, so the
                                    // initial check makes no request.
                                    tempControl.radioButton.Checked += RadioButton_Checked;
                                    WrapPanel_VersionList.Children.Add(tempControl);
                                }
                                Grid_Select.IsEnabled = true;
                                // Year and WX are the initial defaults. Their Checked handlers are
                                // attached afterwards for the same reason, so the one explicit
                                // LoadingPayInfo call below makes the first request.
                                this.RadioButton_Year.IsChecked = true;
                                this.RadioButton_WX.IsChecked = true;
                                RadioButton_Year.Checked += RadioButton_Year_Checked;
                                RadioButton_Month.Checked += RadioButton_Month_Checked;
                                RadioButton_WX.Checked += RadioButton_WX_Checked;
                                RadioButton_ZFB.Checked += RadioButton_ZFB_Checked;
                            }));
                            // Dispatcher.Invoke is synchronous, so the list has already been built
                            // when this runs on the pool thread, and GetUserPayment will find the
                            // checked version.
                            LoadingPayInfo();
                        }
                        else
                        {
                            ErrorText("加载出现异常");
                        }
                    }
                    catch (Exception ex)
                    {
                        BidQH360ClientLog.Client.Print.Error("加载商品列表", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("加载商品列表", ex);
            }
        }

        /// <summary>
        /// 专门负责支付工作的线程
        /// </summary>
        private void _Thread1Method()
        {
            // The loop condition is tested only between tasks; while the queue is empty the thread
            // waits inside Take.
            while (!this._DisposeState)
            {
                try
                {
                    var tempTask = _Tasks.Take();
                    if (!(tempTask is null))
                    {
                        // Stale check: a newer LoadingPayInfo call has bumped _NewTaskState, so
                        // this selection is no longer wanted. The same check is repeated after the
                        // network call and before display, because the user may change the
                        // selection while the request is pending.
                        if (tempTask.TaskState != _NewTaskState)
                        {
                            continue;
                        }
                        //同步获取数据
                        var tempResult = SendPaymentToSever(tempTask);
                        if (tempTask.TaskState != _NewTaskState)
                        {
                            continue;
                        }
                        //请求成功，进行显示
                        if (tempResult.Status == EResutStatus.Success && !(tempResult.Body is null))
                        {
                            var tempPayment = tempResult.Body;
                            if (tempTask.TaskState != _NewTaskState)
                            {
                                continue;
                            }
                            // ShowQRCode returns false only when the dispatcher call throws.
                            if (ShowQRCode(tempPayment.code_url))
                            {
                                PaymentStateModel OperationData = new PaymentStateModel();
                                OperationData.Payment = tempPayment;
                                OperationData.TaskState = tempTask.TaskState;
                                // The payment-state query runs on its own background thread and
                                // carries the task's stamp, so it can detect a later selection.
                                var thread = new Thread(LoadPayState)
                                {
                                    IsBackground = true
                                };
                                thread.Start(OperationData);
                                // Stopping and then starting restarts the three-minute reload
                                // interval from now; the start is skipped once the window is
                                // closing.
                                DisableTimer(false);
                                if (!this._DisposeState)
                                {
                                    DisableTimer(true);
                                }
                                // Shows the QR grid with the code visible and the refresh button
                                // hidden.
                                TimeoutExit(true);
                            }
                            else
                            {
                                //加载二维码出现异常
                                DisableTimer(false);
                                // On failure the refresh button replaces the code and the reload
                                // timer stays stopped, so only a manual refresh or a new selection
                                // tries again.
                                TimeoutExit(false);
                            }
                        }
                        else
                        {
                            //加载当前支付信息异常
                            DisableTimer(false);
                            TimeoutExit(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and the loop goes on with the next task.
                    BidQH360ClientLog.Client.Print.Error("支付方法", ex);
                }
            }
        }

        /// <summary>
        /// 轮询支付结果在独立线程中执行
        /// </summary>
        private void LoadPayState(object aArg)
        {
            try
            {
                // The argument arrives from Thread.Start as an object; a null model or one that is
                // already stale does nothing.
                PaymentStateModel tempModel = aArg as PaymentStateModel;
                if (!(tempModel is null) && tempModel.TaskState == _NewTaskState)
                {
                    MessageService tempService = new MessageService();
                    var tempArg = new Privonex.MainSDK.Models.PaymentState();
                    tempArg.uniqueid = tempModel.Payment.uniqueid;
                    // The previous order's id is sent as removeId, and this order becomes the one
                    // to remove next time.
                    tempArg.removeId = _LastPaymentuniqueid;
                    _LastPaymentuniqueid = tempModel.Payment.uniqueid;
                    // A single blocking call; its result is used only if the selection is still
                    // current afterwards.
                    var tempResult = tempService.PaymentState(tempArg);
                    //用户已经切换了版本，就不管了
                    if (tempModel.TaskState != _NewTaskState)
                    {
                        return;
                    }
                    // On success, permissions are reloaded first, then the view switches to the
                    // completed panel, and ReturnResult lets the close button skip confirmation.
                    if (tempResult.Status == EResutStatus.Success)//支付成功
                    {
                        if (tempModel.TaskState == _NewTaskState)
                        {
                            MianManager.RefreshPermission();
                            AppGlobal.UpdateUserRight();
                            ErrorText("");
                            Dispatcher.Invoke(new Action(SwitchSuccessfulStateStyle));
                            ReturnResult = true;
                            //启动计时器
                            _Stopwatch = new Stopwatch();
                            _Stopwatch.Start();
                            // Created disabled and then fired once immediately, so _Timer is
                            // already assigned when _Timer_Elapsed runs, checks it and re-arms it.
                            _Timer = new System.Threading.Timer(_Timer_Elapsed, null, -1, -1);
                            _Timer.Change(0, -1);
                        }
                    }
                    else
                    {
                        // Any status other than success hides the QR area and shows the failure
                        // message.
                        Dispatcher.Invoke(new Action(SwitchFailStateStyle));
                        ErrorText("支付失败，请联系客服");
                    }
                }
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("轮询支付结果方法", ex);
            }
        }

        /// <summary>
        /// 加载支付信息
        /// </summary>
        private void LoadingPayInfo()
        {
            try
            {
                UserPayment tempData = null;
                // Bumping the generation first makes every queued or in-flight task stale before
                // the new one is built. Example: the counter is 4 and a task stamped 4 is pending;
                // after this line the counter is 5 and the worker skips that task.
                _NewTaskState += 1;
                // Shows the spinner, stops the reload timer and hides the QR area until the worker
                // reports.
                LoadingStateStyle();
                PaymentTaskModel task = new PaymentTaskModel();
                // GetUserPayment reads controls, so it runs on the UI thread. Callers include the
                // UI thread (handlers and the timer) and the goods-loading pool thread.
                Dispatcher.Invoke(new Action(() => { tempData = GetUserPayment(); }));
                // Null means no version is checked. The request is dropped, but the counter was
                // already bumped, so older tasks are still skipped.
                if (tempData is null)
                {
                    BidQH360ClientLog.Client.Print.Error("请求创建生成支付单时参数出现异常");
                    return;
                }
                task.Payment = tempData;
                // Stamped with the current generation so the worker can tell it apart from later
                // requests.
                task.TaskState = _NewTaskState;
                _Tasks.Add(task);
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("加载支付信息", ex);
            }
        }

        /// <summary>
        /// 获取用户配置支付添加
        /// </summary>
        private UserPayment GetUserPayment()
        {
            ResUserGetGoods tempGoods = null;
            // Takes the first checked version control; its Tag holds the ResUserGetGoods item set
            // in LoadGoodsList.
            foreach (var item in WrapPanel_VersionList.Children)
            {
                VersionItemControl tempControl = item as VersionItemControl;
                if (tempControl.radioButton.IsChecked.Value)
                {
                    tempGoods = tempControl.radioButton.Tag as ResUserGetGoods;
                    break;
                }
            }
            if (tempGoods is null)
            {
                return null;
            }
            // The default of 100 is used when there is no monthly price to compare against.
            decimal Positive = 100;
            UserPayment tempPayment = new UserPayment();
            //专业版
            tempPayment.describe = tempGoods.GoodsName;
            tempPayment.goodsid = tempGoods.GoodsId;
            // payway is 1 for the ZFB button and 2 otherwise, that is for the WX button.
            if (RadioButton_ZFB.IsChecked == true)
            {
                tempPayment.payway = 1;
            }
            else //weixin
            {
                tempPayment.payway = 2;
            }
            // Year billing uses DisYearPrice with unit 2; month billing uses DisPrice with unit 1.
            if (RadioButton_Year.IsChecked == true)
            {
                tempPayment.price = tempGoods.DisYearPrice;
                tempPayment.unit = 2;
            }
            else
            {
                tempPayment.price = tempGoods.DisPrice;
                tempPayment.unit = 1;
            }
            if (tempGoods.DisPrice != 0)
            {
                // The yearly price as a percentage of twelve monthly payments. Example: DisPrice
                // 100 and DisYearPrice 960 give 960 / 1200 * 100 = 80, written as 80.0 in the Year
                // button's Tag text.
                Positive = (decimal)((tempGoods.DisYearPrice / (tempGoods.DisPrice * 12)) * 100);
            }
            // Besides building the order, this refreshes the period buttons for the chosen
            // version. With IsMP both prices are shown, and the year button is hidden when IsYP is
            // false; otherwise only the yearly price appears and the month button is hidden.
            if (tempGoods.IsMP)
            {
                RadioButton_Month.Visibility = Visibility.Visible;
                RadioButton_Month.Content = string.Format("￥{0}/月", tempGoods.DisPrice.ToString("F0"));
                if (!tempGoods.IsYP)
                {
                    RadioButton_Year.Visibility = Visibility.Collapsed;
                }
                RadioButton_Year.Content = string.Format("￥{0}/年", tempGoods.DisYearPrice.ToString("F0"));
                RadioButton_Year.Tag = string.Format("省 {0} %", Positive.ToString("F1"));
            }
            else
            {
                RadioButton_Month.Visibility = Visibility.Collapsed;
                RadioButton_Year.Content = string.Format("￥{0}/年", tempGoods.DisYearPrice.ToString("F0"));
                RadioButton_Year.Tag = null;
            }
            return tempPayment;
        }
        #endregion

        #region 统一样式

        /// <summary>
        /// 设置提示文字
        /// </summary>
        private void ErrorText(string aText)
        {
            try
            {
                // Callable from worker threads because the update is marshalled to the UI thread;
                // the visibility rules live in SetErrorTextStyle.
                Dispatcher.Invoke(new Action(() => SetErrorTextStyle(aText)));
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("设置提示文字", ex);
            }
        }


        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            // Called from the countdown timer thread as well as from the UI, hence the dispatcher
            // hop; Close then raises Closing and so ReleaseWindow.
            Dispatcher.Invoke(new Action(IsCloseWindow));
        }
        #endregion

        #region 网络请求

        /// <summary>
        /// 提交请求创建支付
        /// </summary>
        /// <returns></returns>
        private Result<ResUserPayment> SendPaymentToSever(PaymentTaskModel aModel)
        {
            // Starts as an Error result, so an exception before any reply still returns a failure
            // the worker can read.
            Result<ResUserPayment> tempResult = new Result<ResUserPayment>() { Status = EResutStatus.Error };
            try
            {
                UserService tempService = new UserService();

                // Makes up to _MultiPower attempts and stops at the first success. Each failure
                // logs the first error message, or a fixed fallback text when there is none, then
                // waits 10 ms.
                for (int i = 0; i < _MultiPower; i++)
                {
                    // Example: attempt 0 passes 3000 and attempt 1 passes 4000.
                    int powerCount = _BaseLoop + i * 1000;
                    tempResult = tempService.Payment(aModel.Payment, powerCount);
                    if (!(tempResult is null) && tempResult.Status == EResutStatus.Success)
                    {
                        break;
                    }
                    string tempErrorMessage = "请求创建支付出现异常";
                    if (!(tempResult is null))
                    {
                        tempErrorMessage = tempResult.GetFirstErroMsg();
                    }
                    if (string.IsNullOrEmpty(tempErrorMessage))
                    {
                        tempErrorMessage = "请求创建支付出现异常";
                    }
                    BidQH360ClientLog.Client.Print.Error("请求创建支付方法出现异常：" + tempErrorMessage);
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("请求创建支付方法", ex);
            }
            return tempResult;
        }



        #endregion

        #region 用户安全中心

        /// <summary>
        /// 窗口加载时设置锁定
        /// </summary>
        private void OperationLockOn()
        {
            // Takes the lock only when the main window is not already in background state, so a
            // background state set elsewhere is left alone.
            if (!Pro.Common.ExAttachedProperty.ExWindow.GetIsBackground(MianManager.Main))
            {
                Pro.Common.ExAttachedProperty.ExWindow.SetIsBackground(MianManager.Main, true);
                _IsLock = true;
            }
        }

        /// <summary>
        /// 窗口关闭时解除锁定
        /// </summary>
        private void OperationLockOff()
        {
            if (_IsLock)
            {
                // Clears background state on SetMainManager.MainForm, and only when
                // OperationLockOn set it.
                Pro.Common.ExAttachedProperty.ExWindow.SetIsBackground(SetMainManager.MainForm, false);
                _IsLock = false;
            }
        }

        #endregion

        #region 图片处理

        /// <summary>
        /// 为创建好的图片加载比特图图片
        /// </summary>
        /// <returns></returns>
        private System.Windows.Media.Imaging.BitmapImage InitialImageLoad(Bitmap image)
        {
            try
            {
                using (MemoryStream msInit = new MemoryStream())
                {
                    // Encodes the bitmap as BMP into memory; Position is rewound so the decoder
                    // reads from the start.
                    image.Save(msInit, ImageFormat.Bmp);
                    msInit.Position = 0;
                    System.Windows.Media.Imaging.BitmapImage img = new System.Windows.Media.Imaging.BitmapImage();
                    img.BeginInit();
                    img.StreamSource = msInit;
                    // OnLoad decodes during EndInit, so the returned image no longer needs the
                    // stream that the using block disposes.
                    img.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    img.EndInit();
                    return img;
                }
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("处理图片出现异常", ex);
                // On failure null is returned, and ShowQRCodeStateStyle assigns it to
                // Image_QRCode.Source as it is.
                return null;
            }
        }
        #endregion

        #region 倒计时

        private void SetTimerText()
        {
            TextBlock_Second.Text = _TimerText.ToString();
        }

        private string GetTimerText(TimeSpan timeSpan)
        {
            StringBuilder tempBuilder = new StringBuilder();
            try
            {
                // Larger units appear only when the whole span reaches them. Example: 2.8 s gives
                // 2秒, and 1 h 5 min 3 s gives 1时 5分3秒.
                if ((int)timeSpan.TotalDays > 0)
                {
                    tempBuilder.Append(timeSpan.Days + "天 ");
                }
                if ((int)timeSpan.TotalHours > 0)
                {
                    tempBuilder.Append(timeSpan.Hours + "时 ");
                }
                if ((int)timeSpan.TotalMinutes > 0)
                {
                    tempBuilder.Append(timeSpan.Minutes + "分");
                }
                tempBuilder.Append(timeSpan.Seconds + "秒");
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error(ex);
            }
            return tempBuilder.ToString();
        }
        #endregion

        #endregion

        private void BiddingPaymentWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The main-window lock is taken when the window has loaded, not in the constructor.
            OperationLockOn();
        }

        private void ReleaseWindow()
        {
            try
            {
                DisableTimer(false);
                // From here on, the worker loop, Timer_Elapsed and the timer restart after a QR
                // code is shown stop acting.
                this._DisposeState = true;
                OperationLockOff();
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("释放窗口资源出现异常", ex);
            }
        }

        /// <summary>
        /// 加载中样式
        /// </summary>
        private void LoadingStateStyle()
        {
            try
            {
                ErrorText("加载中...");
                DisableTimer(false);
                // Hiding the QR grid keeps the previous code off screen while the new order loads.
                Dispatcher.Invoke(new Action(() => { Grid_QRCode.Visibility = Visibility.Collapsed; }));
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("设置支付状态样式出现异常", ex);
            }
        }

        /// <summary>
        /// 显示支付信息加载结果样式
        /// </summary>
        private void TimeoutExit(bool aIsSuccess)
        {
            try
            {
                ErrorText("");
                // Clears the message, then ShowPayInfoStateStyle chooses the QR view (true) or the
                // refresh view (false).
                Dispatcher.Invoke(new Action(() => ShowPayInfoStateStyle(aIsSuccess)));
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("设置支付状态样式出现异常", ex);
            }
        }

        private void ShowPayInfoStateStyle(bool aIsSuccess)
        {
            Grid_QRCode.Visibility = Visibility.Visible;
            if (aIsSuccess)
            {
                Button_Refresh.Visibility = Visibility.Collapsed;
                Image_QRCode.Visibility = Visibility.Visible;
                return;
            }
            Button_Refresh.Visibility = Visibility.Visible;
            Image_QRCode.Visibility = Visibility.Collapsed;
        }

        private void SwitchFailStateStyle()
        {
            Grid_QRCode.Visibility = Visibility.Collapsed;
        }

        private void SwitchSuccessfulStateStyle()
        {
            Button_Refresh.Visibility = Visibility.Collapsed;
            Image_QRCode.Visibility = Visibility.Collapsed;
            StackPanel_Complete.Visibility = Visibility.Visible;
            // Also asks SetMainManager to refresh the permission-dependent controls; this runs
            // after the permission reload in LoadPayState.
            SetMainManager.ToFreshPermissionControl();
        }

        /// <summary>
        /// 显示二维供结果
        /// </summary>
        private bool ShowQRCode(string aText)
        {
            try
            {
                // Exceptions thrown inside the delegate come out of Dispatcher.Invoke and turn
                // into false here.
                Dispatcher.Invoke(new Action(() => ShowQRCodeStateStyle(aText)));
                return true;
            }
            catch (Exception ex)
            {
                BidQH360ClientLog.Client.Print.Error("显示二维供结果", ex);
                return false;
            }
        }


        /// <summary>
        /// 显示二维码状态样式
        /// </summary>
        private void ShowQRCodeStateStyle(string aText)
        {
            // A 200 × 200 QR code with no margin, encoded from the payment's code_url.
            ZXing.BarcodeWriter writer = new ZXing.BarcodeWriter()
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.QrCode.QrCodeEncodingOptions
                {
                    Height = 200,
                    Width = 200,
                    Margin = 0
                }
            };
            Image_QRCode.BeginInit();
            Image_QRCode.Source = InitialImageLoad(writer.Write(aText));
            Image_QRCode.EndInit();
        }


        /// <summary>
        /// 设置提示文字样式
        /// </summary>
        private void SetErrorTextStyle(string aText)
        {
            // Three states: empty text hides both the message and the spinner, the loading text
            // shows only the spinner, and any other text shows the message. The text is assigned
            // in every case.
            if (string.IsNullOrEmpty(aText))
            {
                TextBlock_Message.Visibility = Visibility.Collapsed;
                ImageAwesome_Spinner.Visibility = Visibility.Collapsed;
            }
            else if (aText == "加载中...")
            {
                TextBlock_Message.Visibility = Visibility.Collapsed;
                ImageAwesome_Spinner.Visibility = Visibility.Visible;
            }
            else
            {
                TextBlock_Message.Visibility = Visibility.Visible;
                ImageAwesome_Spinner.Visibility = Visibility.Collapsed;
            }
            TextBlock_Message.Text = aText;
        }


        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void IsCloseWindow()
        {
            // Close raises Closing, which runs ReleaseWindow.
            Close();
        }
    }
}
