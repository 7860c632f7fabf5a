/*
 * Runs a payment dialog that loads one product, turns the chosen plan and pay method into an
 * order, shows the returned payment link as a QR code, and closes itself a few seconds after
 * payment is confirmed. UserPayment queues each order request on _TaskQueue. A single background
 * thread in CheckPaymentQueue calls the payment service, draws the QR code, then starts one thread
 * per order to ask for its payment state. UserPaymentTaskCode works as a generation counter: each
 * new request raises it, and work tagged with an older value is dropped at every checkpoint. A
 * DispatcherTimer re-places the order while it is unpaid, and a one-shot threading timer drives
 * the closing countdown.
 */
using Editor.Domain.Common;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.EditorQH360Enterprise.Common;
using Pro.EditorQH360Enterprise.Manager;
using Pro.ExControls.Windows;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Pro.EditorQH360Enterprise.Controls.NoticeWindow
{
    /// <summary>
    /// 报告付费
    /// </summary>
    public partial class ReportPaymentWindow : Window
    {
        /// <summary>
        /// Set only by Window_Closing; the queue loop and the re-order tick test it to stop doing
        /// work.
        /// </summary>
        Boolean _isClose = false;
        /// <summary>
        /// Becomes true once CheckPaymentState sees a successful payment state; from then on the
        /// close button skips the confirmation and the re-order tick does nothing.
        /// </summary>
        Boolean _ReturnResult = false;
        public bool ReturnResult { get { return _ReturnResult; } set { _ReturnResult = value; } }
        ResUserGetGoods _GoodsData = null;
        ResUserGetGoods GoodsData { get { return _GoodsData; } set { _GoodsData = value; } }
        Thread UserPaymentThread = null;
        /// <summary>
        /// Handed from UserPayment to the CheckPaymentQueue thread; Take blocks that thread until a
        /// task arrives.
        /// </summary>
        BlockingCollection<PaymentTaskModel> _TaskQueue = new BlockingCollection<PaymentTaskModel>();
        /// <summary>
        /// Generation counter for orders, raised by each UserPayment call; any task or state check
        /// whose TaskState differs from it is stale and is skipped.
        /// </summary>
        static Int32 UserPaymentTaskCode = 0;
        /// <summary>
        /// Base time value passed to the payment call; the second attempt adds 1000, giving 3000
        /// then 4000.
        /// </summary>
        Int32 _baseTime = 3000;
        Int32 _maxPaymentCount = 2;
        /// <summary>
        /// Uniqueid of the last order whose state was checked, sent as removeId with the next state
        /// check.
        /// </summary>
        static string _checkUniqueid = "";
        string _SourceDesc = "";
        /// <summary>
        /// Re-arm delay in ms for the closing countdown, so the seconds label is updated about
        /// twice a second.
        /// </summary>
        Int32 _checkOutTime = 500;
        /// <summary>
        /// Length of the countdown after a successful payment before the window closes.
        /// </summary>
        TimeSpan _checkCloseTime = new TimeSpan(0, 0, 4);
        Stopwatch _checkWathch = null;
        System.Threading.Timer _CheckCloseTimer = null;
        string _showTest = "";
        /// <summary>
        /// Used only as the monitor object for StartCheckTimer.
        /// </summary>
        object _checkTimerLock = Pro.Common.MyTools.NewGuid();
        System.Windows.Threading.DispatcherTimer _checkTimer = null;
        /// <summary>
        /// 180000 ms, so an unpaid order is re-placed every three minutes.
        /// </summary>
        Int32 _checkInterval = 180000;
        /// <summary>
        /// Number of automatic re-orders done by _checkTimer_Tick; the refresh button resets it to
        /// 0.
        /// </summary>
        Int32 _CheckTime = 0;
        /// <summary>
        /// Records whether this window turned on the main window's background flag, so that only
        /// this window turns it off again.
        /// </summary>
        bool _isActivePartnerV4 = false;

        public ReportPaymentWindow(string aSourceDesc = "")
        {
            _SourceDesc = aSourceDesc;
            InitializeComponent();
            InitView();
        }
        #region 支付
        /// <summary>
        /// 初始化视图
        /// </summary>
        void InitView()
        {
            try
            {
                TrackingManager.ShowV2(EModuleCodeV2.PaymentCP, 2001000, _SourceDesc);
                TrackingManager.Click(EModuleCode.EditorV4_1, 176, _SourceDesc);
                // Only one queue thread is ever started per window; it lives as a background
                // thread and so does not keep the process alive.
                if (UserPaymentThread == null)
                {
                    UserPaymentThread = new Thread(CheckPaymentQueue);
                    UserPaymentThread.IsBackground = true;
                    UserPaymentThread.Start();
                }
                // Created but not started here; CheckPaymentQueue starts it only after a QR code
                // is shown.
                _checkTimer = new System.Windows.Threading.DispatcherTimer();
                _checkTimer.Interval = new TimeSpan(0, 0, 0, 0, _checkInterval);
                _checkTimer.Tick += _checkTimer_Tick;
                // Runs before the event wiring below; the goods request it queues runs on the
                // thread pool, so the window keeps loading in the meantime.
                InitSelect();
                Loaded += ReportPaymentWindow_Loaded;
                MouseMove += ReportPaymentWindow_MouseMove;
                Image_Close.MouseLeftButtonDown += Image_Close_MouseLeftButtonDown;
                Button_Contact.Click += Button_Contact_Click;
                Button_Refresh.Click += Button_Refresh_Click;
                TextBlock_Agreement.MouseLeftButtonDown += TextBlock_Agreement_MouseLeftButtonDown;
                Closing += Window_Closing;
            }
            catch (Exception ex)
            {
                Log.Print.Error("支付窗口初始化报错", ex);
            }
        }
        /// <summary>
        /// 初始化选项
        /// </summary>
        void InitSelect()
        {
            try
            {
                // The options stay disabled and show "--" until InitGoodsView has a product to
                // fill them with.
                Grid_Select.IsEnabled = false;
                RadioButton_Year.Content = "--";
                RadioButton_Month.Content = "--";
                ShowUserStatus(VIPLoading);
                System.Threading.ThreadPool.QueueUserWorkItem(InitGoodsView);
            }
            catch (Exception ex)
            {
                Log.Print.Error("支付选项初始化报错", ex);
            }
        }
        /// <summary>
        /// 支付检查队列
        /// </summary>
        void CheckPaymentQueue()
        {
            // _isClose is tested only between tasks, so a closed window's thread stays blocked in
            // Take until another task is added.
            while (!_isClose)
            {
                try
                {
                    PaymentTaskModel task = _TaskQueue.Take();
                    if (task != null)
                    {
                        // Staleness is checked again after each slow step (the order call and the
                        // QR drawing), because the user may pick another option in the meantime
                        // and raise UserPaymentTaskCode.
                        if (task.TaskState != UserPaymentTaskCode)
                            continue;
                        var paymentResult = UserPaymentAction(task);
                        if (task.TaskState != UserPaymentTaskCode)
                            continue;
                        if (paymentResult.Status == EResutStatus.Success && paymentResult.Body != null)
                        {
                            var paymentData = paymentResult.Body;
                            if (task.TaskState != UserPaymentTaskCode)
                                continue;
                            if (CreateQRCode(paymentData.code_url))
                            {
                                PaymentStateModel qrCodeData = new PaymentStateModel();
                                qrCodeData.Payment = paymentData;
                                qrCodeData.TaskState = task.TaskState;
                                // Each shown QR code gets its own state-check thread, carrying the
                                // generation it belongs to so that it can tell whether it was
                                // superseded.
                                Thread _UserPaymentStateThread = new Thread(CheckPaymentState);
                                _UserPaymentStateThread.IsBackground = true;
                                _UserPaymentStateThread.Start(qrCodeData);
                                // Stopping before starting makes the three-minute interval count
                                // from the moment this QR code appears.
                                StartCheckTimer(false);
                                if (!_isClose)
                                    StartCheckTimer(true);
                                ShowQRCodeView(true);
                            }
                            else
                            {
                                // Both failure paths leave the re-order timer stopped and show the
                                // refresh button in place of the QR code, so the user must retry
                                // by hand.
                                StartCheckTimer(false);
                                ShowQRCodeView(false);
                            }
                        }
                        else
                        {
                            StartCheckTimer(false);
                            ShowQRCodeView(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Print.Error("我的页面支付检查队列报错", ex);
                }
            }
        }
        /// <summary>
        /// 检查付款状态
        /// </summary>
        /// <param name="a"></param>
        void CheckPaymentState(object a)
        {
            try
            {
                PaymentStateModel state = a as PaymentStateModel;
                // A check started for an older generation does nothing, so a superseded QR code
                // can never mark the window as paid.
                if (state != null && state.TaskState == UserPaymentTaskCode)
                {

                    MessageService msg = new MessageService();
                    PaymentState paymentState = new PaymentState();
                    paymentState.uniqueid = state.Payment.uniqueid;
                    // Passes the previously checked order as removeId and records this one, so
                    // each check names both the new order and the one it replaces.
                    paymentState.removeId = _checkUniqueid;
                    _checkUniqueid = state.Payment.uniqueid;
                    // This is a single call; whether it waits for the payment to finish depends on
                    // MessageService, and its result decides between the success view and the
                    // failure message.
                    var stateResult = msg.PaymentState(paymentState);
                    if (state.TaskState != UserPaymentTaskCode)
                        return;
                    if (stateResult.Status == EResutStatus.Success)
                    {
                        // Rechecked because the state call may take long enough for the user to
                        // start a newer order.
                        if (state.TaskState == UserPaymentTaskCode)
                        {
                            TrackingManager.Click(EModuleCode.EditorV4_0, 178, _SourceDesc);
                            // Permissions are refreshed before the completion view is shown and
                            // ReturnResult is set.
                            MianManager.RefreshPermission();
                            ShowUserStatus("");
                            ShowCompleteView();
                            ReturnResult = true;
                            // The stopwatch measures how much of the four-second _checkCloseTime
                            // has passed; CheckWathch reads it on each tick.
                            _checkWathch = new Stopwatch();
                            _checkWathch.Start();
                            // This is a one-shot timer with no period, started with due time 0
                            // once the field is assigned. CheckWathch
                            // re-arms it itself every _checkOutTime ms until the 4-second
                            // countdown runs out.
                            _CheckCloseTimer = new System.Threading.Timer(CheckWathch, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                            _CheckCloseTimer.Change(0, System.Threading.Timeout.Infinite);
                        }
                    }
                    else
                    {
                        // Any non-success state hides the whole QR area and shows the failure
                        // text.
                        HideQRCodeView();
                        ShowUserStatus(PayWeiShiBai);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("我的页面支付检查状态报错", ex);
            }
        }

        /// <summary>
        /// 用户购买动作
        /// </summary>
        void UserPayment()
        {
            try
            {
                // Raised before anything else so that every queued task, running order call and
                // state check from earlier generations turns stale at once.
                UserPaymentTaskCode++;
                // Also stops the re-order timer; the queue thread restarts it only when the new QR
                // code is ready.
                ShowLoadingView();
                PaymentTaskModel aTask = new PaymentTaskModel();

                var _PaymentData = new UserPayment();
                // Requires GoodsData, which InitGoodsView sets; if it is still null the exception
                // is logged and no task is queued.
                _PaymentData.describe = GoodsData.GoodsName;
                _PaymentData.goodsid = GoodsData.GoodsId;
                // The radio buttons are read through InvokeHelper because this method is called
                // from the thread pool and from the queue thread as well as from UI events.
                Editor.Domain.Common.InvokeHelper.InvokeOnCheck(this, () =>
                {
                    if (RadioButton_ZFB.IsChecked == true)
                        _PaymentData.payway = 1;//微信2  支付宝1
                    else
                        _PaymentData.payway = 2;
                    // Year selected sends DisYearPrice with unit 2; anything else sends DisPrice
                    // with unit 1.
                    if (RadioButton_Year.IsChecked == true)
                    {
                        _PaymentData.price = GoodsData.DisYearPrice;
                        _PaymentData.unit = 2;//1月度2年度
                    }
                    else
                    {
                        _PaymentData.price = GoodsData.DisPrice;
                        _PaymentData.unit = 1;//1月度2年度
                    }
                });
                aTask.Payment = _PaymentData;
                aTask.TaskState = UserPaymentTaskCode;
                // The task carries the generation it was made for; CheckPaymentQueue compares it
                // against the live counter.
                _TaskQueue.Add(aTask);
            }
            catch (Exception e1)
            {
                Log.Print.Error("购买会员按钮界面关闭", e1);
            }
        }
        #endregion
        #region ToolMethod
        /// <summary>
        /// 询问
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Editor.Domain.Common.InvokeHelper.InvokeOnCheck(this, () =>
            {
                try
                {
                    // The timer is stopped first so that no re-order tick fires while the window
                    // is closing.
                    StartCheckTimer(false);
                    _isClose = true;
                    // Clears the main window's background flag only if MakeParentGridBackground
                    // set it for this window.
                    RemoveParentGridBackground();
                }
                catch (Exception ex)
                {
                    Log.Print.Error("", ex);
                }
            });
        }

        /// <summary>
        /// 联系我们
        /// </summary>
        private void Button_Contact_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2002000, _SourceDesc);
            OpenFileHelper.OpenOfficerQQ();
        }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void Button_Refresh_Click(object a, RoutedEventArgs b)
        {
            // A manual refresh gives the user a fresh run of ten automatic re-orders.
            _CheckTime = 0;
            UserPayment();
        }
        /// <summary>
        /// 关闭
        /// </summary>
        void Image_Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2007000, _SourceDesc);
            // Once paid, the window closes without asking; otherwise the user must confirm, and
            // both answers are tracked.
            if (ReturnResult)
                CloseUI(); 
            else if (MessageDialog.Show("确定要关闭支付窗口吗？", "提示", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2007003, _SourceDesc);
                CloseUI();
            }
            else
            {
                TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2007002, _SourceDesc);
            }
        }
        /// <summary>
        /// 移动
        /// </summary>
        void ReportPaymentWindow_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove is only valid while the left button is down, so the window moves only
                // during a left-button drag.
                if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("", ex);
            }
        }
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void ReportPaymentWindow_Loaded(object a, RoutedEventArgs b)
        {
            // Done on Loaded and not in the constructor, and paired with
            // RemoveParentGridBackground in Window_Closing.
            MakeParentGridBackground();
        }
        /// <summary>
        /// 用户协议
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void TextBlock_Agreement_MouseLeftButtonDown(object a, MouseButtonEventArgs b)
        {
            try
            {
                OpenFileHelper.OpenFilePath("");
            }
            catch (Exception ex)
            {
                Log.Print.Error("", ex);
            }
        }
        /// <summary>
        /// 年
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void Chang_Year(object a, RoutedEventArgs b)
        {
            TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2003000, _SourceDesc);
            // Each option handler places a new order because the plan and pay method are part of
            // the order, so the QR code must be made again; they fire only on Checked, and
            // InitGoodsView attaches them after setting the defaults.
            UserPayment();
        }
        /// <summary>
        /// 月
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void Chang_Month(object a, RoutedEventArgs b)
        {
            TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2004000, _SourceDesc);
            UserPayment();
        }
        /// <summary>
        /// 微信
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void Chang_WeChat(object a, RoutedEventArgs b)
        {
            TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2005000, _SourceDesc);
            UserPayment();
        }
        /// <summary>
        /// 支付宝
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        void Chang_ZFB(object a, RoutedEventArgs b)
        {
            TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2006000, _SourceDesc);
            UserPayment();
        }

        /// <summary>
        /// 生成二维码
        /// </summary>
        /// <param name="aText"></param>
        /// <returns></returns>
        Boolean CreateQRCode(String aText)
        {
            try
            {
                // Drawing happens on the window's thread through InvokeHelper; the method returns
                // false only when an exception reaches this catch.
                Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
                {
                    // Produces a 200×200 QR code with no quiet-zone margin from the order's
                    // payment link.
                    BarcodeWriter barcodeWriter = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = new QrCodeEncodingOptions { Height = 200, Width = 200, Margin = 0 } }; //实例化BarcodeWriter对象    

                    //创建二维码  
                    Image_QRCode.BeginInit();
                    Image_QRCode.Source = Cbitmap2BitmapImage(barcodeWriter.Write(aText));
                    Image_QRCode.EndInit();
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error("生成二维码：报错", ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 转换方法
        /// </summary>
        BitmapImage Cbitmap2BitmapImage(Bitmap bitmap)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The bitmap is round-tripped through an in-memory BMP because WPF cannot show
                    // a System.Drawing bitmap directly.
                    bitmap.Save(ms, ImageFormat.Bmp);
                    ms.Position = 0;
                    BitmapImage bitmapimage = new BitmapImage();
                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = ms;
                    // OnLoad makes EndInit read all pixels right away, so the image stays valid
                    // after the using block disposes the stream.
                    bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapimage.EndInit();
                    return bitmapimage;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("Cbitmap2BitmapImage二维码报错", ex);
                return null;
            }
        }
        /// <summary>
        /// 倒计时
        /// </summary>
        string GetSnapshotTime(TimeSpan aTime)
        {
            StringBuilder result = new StringBuilder();
            try
            {
                // Each larger unit is added only when the span reaches it, and seconds are always
                // added. For example, 1 day 2 h 3 min 4 s gives "1天2小时3分4秒", while 3.6 s gives
                // "3秒".
                if ((int)aTime.TotalDays > 0)
                    result.Append(aTime.Days + "天");
                if ((int)aTime.TotalHours > 0)
                    result.Append(aTime.Hours + "小时");
                if ((int)aTime.TotalMinutes > 0)
                    result.Append(aTime.Minutes + "分");
                result.Append(aTime.Seconds + "秒");
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
            return result.ToString();
        }
        #endregion

        #region  查看VIP相关

        //定时重新下单
        void _checkTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Each tick re-places the unpaid order, up to ten times; after that the refresh
                // button is shown instead.
                if (!_isClose)
                {
                    if (_CheckTime < 10)
                    {
                        if (!ReturnResult)
                        {
                            _CheckTime++;
                            UserPayment();
                        }
                    }
                    else
                    {
                        ShowQRCodeView(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("VIP支付状态检查总超时（10分钟）报错", ex);
            }
            finally
            {
                // The finally block stops the timer on every tick, so it acts as a one-shot that
                // only CheckPaymentQueue restarts when the next QR code is shown.
                StartCheckTimer(false);
            }
        }
        //开始倒计时
        void StartCheckTimer(bool aStart)
        {
            // The lock serializes starts and stops coming from the queue thread, the tick handler
            // and Closing.
            lock (_checkTimerLock)
            {
                if (aStart)
                {
                    if (_checkTimer != null)
                        _checkTimer.Start();
                }
                else
                {
                    // Stop is called only when the timer is running.
                    if (_checkTimer != null && _checkTimer.IsEnabled)
                        _checkTimer.Stop();
                }
            }
        }

        #endregion

        #region ToolMethod
        /// <summary>
        /// 关闭
        /// </summary>
        void CloseUI()
        {
            Editor.Domain.Common.InvokeHelper.InvokeOnCheck(this, () =>
            {
                Close();
            });
        }
        #endregion

        #region  初始数据
        /// <summary>
        /// 获取商品数据
        /// </summary>
        /// <param name="a"></param>
        void InitGoodsView(object a)
        {
            try
            {
                UserService service = new UserService();
                UserGetGoods aUser = new UserGetGoods();
                aUser.goodid = 133001;
                // Uses only the first product returned; an empty list, a null body or a
                // non-success status all show LoadOrderFail and place no order.
                var resultGoodes = service.GetGoods(aUser);
                if (resultGoodes.Status == EResutStatus.Success && resultGoodes.Body != null && resultGoodes.Body.Count > 0)
                {
                    ShowUserStatus("");
                    var goodsResults = resultGoodes.Body;
                    GoodsData = goodsResults[0];
                    Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
                    {
                        if (!string.IsNullOrEmpty(GoodsData.Note))
                        {
                            StackPanel_Notice.Visibility = Visibility.Visible;
                            TextBlock_Notice.Text = GoodsData.Note;
                        }
                        else StackPanel_Notice.Visibility = Visibility.Collapsed;
                        Grid_Select.IsEnabled = true;
                        // When IsMP is false the monthly option is hidden and only the yearly
                        // price is shown, so orders always use the yearly price.
                        if (GoodsData.IsMP)
                        {
                            RadioButton_Month.Visibility = Visibility.Visible;
                            RadioButton_Year.Content = string.Format("年付{0}元", GoodsData.DisYearPrice.ToString("f0"));
                            RadioButton_Month.Content = string.Format("月付{0}元", GoodsData.DisPrice.ToString("f0"));

                        }
                        else
                        {
                            RadioButton_Month.Visibility = Visibility.Collapsed;
                            RadioButton_Year.Content = string.Format("年付{0}元", GoodsData.DisYearPrice.ToString("f0"));
                        }
                        // The defaults are set before the Checked handlers are attached so that
                        // they do not each trigger an order; the single UserPayment call below
                        // places the first one.
                        RadioButton_Year.IsChecked = true;
                        RadioButton_WX.IsChecked = true;
                        RadioButton_Year.Checked += Chang_Year;
                        RadioButton_Month.Checked += Chang_Month;
                        RadioButton_WX.Checked += Chang_WeChat;
                        RadioButton_ZFB.Checked += Chang_ZFB;
                    });
                    UserPayment();
                }
                else
                {
                    ShowUserStatus(LoadOrderFail);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("支付选项初始化报错", ex);
            }

        }
        #endregion

        #region ExternalMethod
        /// <summary>
        /// 显示支付完成
        /// </summary>
        void ShowCompleteView()
        {
            Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
            {
                // Records which plan and which pay method were paid for by reading the radio
                // buttons as they are at completion.
                if (RadioButton_Year.IsChecked == true)
                    TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2008000, "Year", _SourceDesc);
                else
                    TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2008000, "Month", _SourceDesc);
                if (RadioButton_WX.IsChecked == true)
                    TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2008000, "WeChat", _SourceDesc);
                else
                    TrackingManager.ClickV2(EModuleCodeV2.PaymentCP, 2008000, "Alipay", _SourceDesc);
                // The refresh button and QR code are hidden so that the completion panel is the
                // only thing left in the QR area.
                Button_Refresh.Visibility = Visibility.Collapsed;
                Image_QRCode.Visibility = Visibility.Collapsed;
                StackPanel_Complete.Visibility = Visibility.Visible;
            });
        }
        /// <summary>
        /// 隐藏二维码页面
        /// </summary>
        void HideQRCodeView()
        {
            Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
            {
                Grid_QRCode.Visibility = Visibility.Collapsed;
            });
        }
        /// <summary>
        /// 显示加载页面
        /// </summary>
        void ShowLoadingView()
        {
            try
            {
                ShowUserStatus(VIPLoading);
                StartCheckTimer(false);
                Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
                {
                    // Only the QR area is hidden here; ShowUserStatus above has already switched
                    // on the spinner.
                    Grid_QRCode.Visibility = Visibility.Collapsed;
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error("刷新VIP支付状态报错", ex);
            }
        }
        /// <summary>
        /// 显示二维码或刷新页面
        /// </summary>
        /// <param name="aShow"></param>
        void ShowQRCodeView(bool aShow)
        {
            try
            {
                // Clears the spinner or message first; the QR grid is then always made visible,
                // showing either the code or the refresh button.
                ShowUserStatus("");
                Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
                {
                    Grid_QRCode.Visibility = Visibility.Visible;
                    if (aShow)
                    {
                        Button_Refresh.Visibility = Visibility.Collapsed;
                        Image_QRCode.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Button_Refresh.Visibility = Visibility.Visible;
                        Image_QRCode.Visibility = Visibility.Collapsed;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error("刷新VIP支付状态报错", ex);
            }
        }
        /// <summary>
        /// 显示支付状态
        /// </summary>
        /// <param name="aText"></param>
        void ShowUserStatus(string aText)
        {
            try
            {
                Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
                {
                    // Three display states: empty text hides both, VIPLoading shows only the
                    // spinner, and any other text shows only the message.
                    if (string.IsNullOrEmpty(aText))
                    {
                        TextBlock_Message.Visibility = Visibility.Collapsed;
                        ImageAwesome_Spinner.Visibility = Visibility.Collapsed;
                    }
                    else if (aText == VIPLoading)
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
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error("显示支付状态报错", ex);
            }
        }
        /// <summary>
        /// 支付动作
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        Result<ResUserPayment> UserPaymentAction(PaymentTaskModel a)
        {
            // Starts as NetError, so an exception thrown before the first call returns still
            // yields a non-success result.
            Result<ResUserPayment> paymentResult = new Result<ResUserPayment> { Status = EResutStatus.NetError };
            try
            {
                UserService userService = new UserService();
                // Two attempts with time values 3000 and 4000. The loop stops at the first
                // success; each failure is logged and followed by a 10 ms pause, and the last
                // result is returned.
                for (Int32 i = 0; i < _maxPaymentCount; i++)
                {
                    Int32 aTime = _baseTime + i * 1000;
                    paymentResult = userService.Payment(a.Payment, aTime);
                    if (paymentResult != null && paymentResult.Status == EResutStatus.Success)
                    {
                        break;
                    }
                    string aError = "API_500";
                    if (paymentResult != null)
                        aError = paymentResult.GetFirstErroMsg();
                    // Falls back to "API_500" when there is no result or its first error message
                    // is empty.
                    if (string.IsNullOrEmpty(aError))
                        aError = "API_500";
                    Log.Print.Error("API_500:支付动作：报错" + aError);
                    System.Threading.Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("支付动作：报错", ex);
            }
            return paymentResult;
        }
        /// <summary>
        /// 制造父控件背景
        /// </summary>
        void MakeParentGridBackground()
        {
            // Sets the flag only if it is not set already, and records ownership so that a flag
            // set by someone else is never cleared by this window.
            if (!Pro.Common.ExAttachedProperty.ExWindow.GetIsBackground(MianManager.Main))
            {
                Pro.Common.ExAttachedProperty.ExWindow.SetIsBackground(MianManager.Main,true);
                _isActivePartnerV4 = true;
            }
        }
        /// <summary>
        /// 去掉父控件背景
        /// </summary>
        void RemoveParentGridBackground()
        {
            if (_isActivePartnerV4)
            {
                Pro.Common.ExAttachedProperty.ExWindow.SetIsBackground(MianManager.Main,false);
                _isActivePartnerV4 = false;
            }
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        void CheckWathch(object a)
        {
            // Remaining time is measured against the stopwatch. Just after a 4 s start it is about
            // 3.99 s, so Seconds is 3 and "3秒" is shown; once under 1 s, Seconds is 0 and the
            // window closes.
            TimeSpan timeSpan = _checkCloseTime - _checkWathch.Elapsed;
            try
            {
                if (_CheckCloseTimer != null)
                {
                    if (timeSpan.Seconds > 0)
                    {
                        _showTest = GetSnapshotTime(timeSpan);
                        Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
                        {
                            TextBlock_Second.Text = _showTest.ToString();
                        }, DispatcherPriority.Normal);
                    }
                    else
                    {
                        CloseUI();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
            finally
            {
                // Re-arms only while time remains, so after CloseUI the timer never fires again.
                if (timeSpan.Seconds > 0)
                    _CheckCloseTimer.Change(_checkOutTime, Timeout.Infinite);
            }
        }
        #endregion
    }

}
