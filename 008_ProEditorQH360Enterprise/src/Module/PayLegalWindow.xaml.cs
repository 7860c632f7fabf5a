/*
 * Runs a payment window for one product. The product is fetched by GoodsID from
 * MianManager.GoodsLegals on a thread pool thread. Each payment request then becomes a stamped
 * task on a blocking queue, and one background thread per window works through that queue. That
 * thread calls the payment API, draws the returned code_url as a ZXing QR code, and starts a
 * further thread that asks for that order's payment state. Every CreateQRCodeV2 call bumps the
 * static TaskTimesState, and workers drop any task or result whose stamp no longer matches, so
 * only the newest request reaches the screen. A DispatcherTimer regenerates the code every three
 * minutes, up to ten times; a confirmed payment starts a four-second countdown that closes the
 * window.
 */
using System;
using System.Collections.Concurrent;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Pro.BidQH360;
using Pro.BidQH360.Client;
using Pro.Common;
using Pro.Common.ExAttachedProperty;
using Pro.ExControls.Windows;
using Pro.Launcher;
using Pro.EditorQH360Enterprise.Common;
using Pro.EditorQH360Enterprise.Manager;
using Privonex.Tracking;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// PayWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class PayLegalWindow : Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// 保证区分任务的版本号
        /// </summary>
        static int TaskTimesState = 0;
        /// <summary>
        /// 支付返回结果
        /// </summary>
        bool Result = false;
        /// <summary>
        /// Set to true only by PaymentState once the server reports success. After that, timer
        /// ticks no longer regenerate the code and the close button closes without asking.
        /// </summary>
        public bool ReturnResult
        {
            get
            {
                return Result;
            }
            set
            {
                Result = value;
            }
        }
        /// <summary>
        /// 商品ID
        /// </summary>
        int GoodsID;
        /// <summary>
        /// 当前商品
        /// </summary>
        Privonex.MainSDK.Models.Goods_Legal GoodsItem { get; set; }
        /// <summary>
        /// 服务器请求超时时间
        /// </summary>
        int TimeOut = 3 * 1000;
        /// <summary>
        /// 请求次数
        /// </summary>
        int ReqAllowTimes = 2;
        /// <summary>
        /// 生成二维码线程
        /// </summary>
        Thread _ThreadCreatwQRCode = null;
        /// <summary>
        /// 生成二维码队列
        /// </summary>
        private BlockingCollection<PaymentTaskModel> _PaymentTaskQueue = new BlockingCollection<PaymentTaskModel>();
        /// <summary>
        /// 定时刷新二维码的次数
        /// </summary>
        private int lastPostId = 0;
        /// <summary>
        /// Set by UpdateClose when the window begins closing. It ends the worker loop after its
        /// current iteration, turns CheckPayResultWithTimer into a no-op, and keeps the worker from
        /// restarting the refresh timer.
        /// </summary>
        private bool needStop = false;
        /// <summary>
        /// Caller-supplied text passed to the tracking calls in InitWindow and prefixed to the
        /// payment-complete tracking label.
        /// </summary>
        private string sourceDesc = "";
        /// <summary>
        /// Delay before the one-shot countdown timer runs again, so the remaining-seconds text is
        /// refreshed twice a second.
        /// </summary>
        private int CheckMaxTimes = 500;//倒计时刷新间隔（毫秒）
        /// <summary>
        /// Static, so it is shared by every instance of this window. Each status check sends the
        /// previously checked uniqueid as removeId and then stores its own; for orders A then B,
        /// the check for B sends A.
        /// </summary>
        private static string removeId = "";//用于移除已经支付成功的
        /// <summary>
        /// 剩余秒数显示文本
        /// </summary>
        private string secondsString = "";
        /// <summary>
        /// 定时器
        /// </summary>
        private System.Threading.Timer creatTimer = null;
        /// <summary>
        /// 过期时间
        /// </summary>
        TimeSpan CreateTime = new System.TimeSpan(0, 0, 4);
        /// <summary>
        /// 倒计时计时器
        /// </summary>
        private Stopwatch stopwatch = null;
        /// <summary>
        /// Guid对象
        /// </summary>
        object o_Guid = Pro.Common.MyTools.NewGuid();
        /// <summary>
        /// 生成二维码定时器
        /// </summary>
        DispatcherTimer DispatcherTimer_CreateQrCode = null;
        /// <summary>
        /// 生成二维码时间间隔
        /// </summary>
        int CreateTime_milliseconds = 180000;// 3 * 60 * 1000;
        /// <summary>
        /// 是否由本窗口打开了主窗口背景模糊
        /// </summary>
        bool IsOpenMainBackground = false;
        /// <summary>
        /// 加载中提示
        /// </summary>
        private const string LoadingMessage = "正在加载...";

        /// <summary>
        /// The fields are set before InitializeComponent and InitWindow because InitWindow's
        /// tracking call reads sourceDesc and the goods lookup it starts reads GoodsID.
        /// </summary>
        public PayLegalWindow(int GoodsID, string aSourceDesc = "")
        {
            sourceDesc = aSourceDesc;
            this.GoodsID = GoodsID;
            InitializeComponent();
            InitWindow();
        }

        /// <summary>
        /// 定时器处理倒计时关闭
        /// </summary>
        /// <param name="state"></param>
        void _TimerTimeOutState(object state)
        {
            // Remaining countdown is the four seconds in CreateTime minus the time elapsed since
            // PaymentState saw the payment succeed.
            TimeSpan timeSpan = CreateTime - stopwatch.Elapsed;
            try
            {
                if (creatTimer != null)
                {
                    // Uses the Seconds component, not TotalSeconds. At 0.5 s elapsed the remaining
                    // 3.5 s gives Seconds 3 and shows "3秒"; at 3.5 s elapsed the remaining 0.5 s
                    // gives 0 and the window closes.
                    if (timeSpan.Seconds > 0)
                    {
                        secondsString = GetTimeString(timeSpan);
                        Editor.Domain.Common.InvokeHelper.Invoke(this, UpdateUI_Second, DispatcherPriority.Normal);
                    }
                    else
                    {
                        TimeOutState();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
            finally
            {
                // The timer was made with period -1, so each run fires once and is rescheduled
                // only here; callbacks therefore never overlap. Once Seconds reaches 0, nothing
                // reschedules it and the countdown stops.
                if (timeSpan.Seconds > 0)
                {
                    creatTimer.Change(CheckMaxTimes, -1);
                }
            }
        }

        /// <summary>
        /// DispatcherTimer 定时器刷新支付二维码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckPayResultWithTimer(object sender, EventArgs e)
        {
            try
            {
                // After closing has begun, a tick that was already queued does nothing beyond
                // stopping the timer in the finally block.
                if (!needStop)
                {
                    // lastPostId counts automatic refreshes. With a three-minute interval, ten
                    // refreshes cover about thirty minutes before the refresh button is shown
                    // instead.
                    if (lastPostId < 10)
                    {
                        if (!ReturnResult)
                        {
                            lastPostId++;
                            CreateQRCodeV2();
                        }
                    }
                    else
                    {
                        _PayResult(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("错误：支付计时器异常", ex);
            }
            finally
            {
                // The timer is always stopped here. The worker thread starts it again only after
                // it has successfully drawn a new code, so after the tenth tick it stays off until
                // a manual refresh succeeds.
                SetTastState(false);
            }
        }
        /// <summary>
        /// 轮询方式计时器支付结果
        /// </summary>
        /// <param name="type"></param>
        void SetTastState(bool type)
        {
            // Start and Stop come both from the UI-thread tick and from the worker thread, so they
            // are serialized on this lock.
            lock (o_Guid)
            {
                if (type == true)
                {
                    if (DispatcherTimer_CreateQrCode != null)
                    {
                        // The worker calls Stop and then Start, so the three-minute interval is
                        // counted from the moment the newest code was drawn.
                        DispatcherTimer_CreateQrCode.Start();
                    }
                }
                else
                {
                    if (DispatcherTimer_CreateQrCode != null && DispatcherTimer_CreateQrCode.IsEnabled)
                    {
                        DispatcherTimer_CreateQrCode.Stop();
                    }
                }
            }
        }
        /// <summary>
        /// 支付完成查看详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PayLegalWindow_Closed(object sender, System.EventArgs e)
        {
            try
            {
                // This handler is attached only in PaymentState after a successful payment.
                // Closing the window any other way shows nothing.
                var view = new PaySuccess();
                view.Owner = Application.Current.MainWindow;
                view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Print.Error("支持完成查看详情异常", ex);
            }
        }
        /// <summary>
        /// 窗口关闭前事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PayLegalWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Stops the refresh timer, raises needStop and undoes the background blur that this
            // window turned on.
            Editor.Domain.Common.InvokeHelper.InvokeOnCheck(this, UpdateClose, DispatcherPriority.Normal);
        }
        /// <summary>
        /// 联系客服
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Contact_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Pro.EditorQH360Enterprise.Common.OpenFileHelper.OpenLegalQQ();
            }
            catch (Exception ex)
            {
                Log.Print.Error("联系客服异常", ex);
            }
        }
        /// <summary>
        /// 手动刷新二维码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Refresh_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Resetting the counter gives a manual refresh another ten automatic refreshes.
            lastPostId = 0;
            CreateQRCodeV2();
        }
        /// <summary>
        /// 退出关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_Close_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.支付提示, 2007000L, "支付提示对话框.关闭.支付提示对话框", "", Privonex.Tracking.EDepth.Level1);
            // Before payment, answering Yes closes the window through TimeOutState and answering
            // No leaves it open. After payment it closes without asking.
            if (!ReturnResult)
            {
                if (MessageDialog.Show("是否继续支付？", "支付窗口", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.支付提示, 2007003L, "支付提示对话框.关闭.支付提示对话框", "", Privonex.Tracking.EDepth.Level1);
                    TimeOutState();
                }
                else
                {
                    Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.支付提示, 2007002L, "支付提示对话框.关闭.支付提示对话框", "", Privonex.Tracking.EDepth.Level1);
                }
            }
            else
            {
                TimeOutState();
            }
        }
        /// <summary>
        /// 窗口加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PayLegalWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Runs on Loaded rather than in the constructor, and only turns on the main window's
            // background flag if it is not already on.
            IsOpenBackground();
        }
        /// <summary>
        /// 鼠标按下可以拖动父窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PayLegalWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is down, so it is called only while the
                // button is pressed; any other exception is logged.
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
        /// 选择定价方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Price_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.支付提示, 2003000L, "支付提示对话框.支付宝.支付提示对话框", "", Privonex.Tracking.EDepth.Level1);
            // Each option change issues a new stamped request, which makes any request still in
            // flight stale. These handlers are attached in ShowGoodsItem only after the initial
            // checks are set, so those checks do not start extra requests.
            CreateQRCodeV2();
        }
        /// <summary>
        /// 切换成微信支付方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_WX_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.支付提示, 2005000L, "支付提示对话框.微信.支付提示对话框", "", Privonex.Tracking.EDepth.Level1);
            CreateQRCodeV2();
        }
        /// <summary>
        /// 切换成支付宝支付方式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_ZFB_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.支付提示, 2006000L, "支付提示对话框.无需支付.支付提示对话框", "", Privonex.Tracking.EDepth.Level1);
            CreateQRCodeV2();
        }
        /// <summary>
        /// 点击查看详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_Agreement_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Shows a fixed two-line description; nothing else depends on this click.
                MessageDialog.Show(string.Format("1.支付后变更为企业级用户（可永久使用）.{0}" +
                    "2.企业级账户可以免费申请保证金（可参与全网招投标金额≤企业保证保证金×20倍）", Environment.NewLine), "企业版");
            }
            catch (Exception ex)
            {
                Log.Print.Error("点击查看详情异常", ex);
            }
        }
        #region 支付身份
        /// <summary>
        /// 初始化窗口
        /// </summary>
        private void InitWindow()
        {
            try
            {
                Privonex.Tracking.TrackingManager.ShowV2(Privonex.Tracking.model.EModuleCodeV2.支付提示, 2001000L, sourceDesc, "", Privonex.Tracking.EDepth.Level1);
                Privonex.Tracking.TrackingManager.Click(Privonex.Tracking.model.EModuleCode.支付, 176L, sourceDesc, Privonex.Tracking.EDepth.Level1, "");
                // Starts one worker per window. It is a background thread, so it does not keep the
                // process alive.
                if (_ThreadCreatwQRCode == null)
                {
                    _ThreadCreatwQRCode = new Thread(_ThreadPayCode);
                    _ThreadCreatwQRCode.IsBackground = true;
                    _ThreadCreatwQRCode.Start();
                }
                // Created on the constructing thread, so its ticks run on that thread's
                // dispatcher. The 180000 ms interval normalizes to three minutes. It is not
                // started here; the worker starts it once a code has been drawn.
                DispatcherTimer_CreateQrCode = new DispatcherTimer();
                DispatcherTimer_CreateQrCode.Interval = new TimeSpan(0, 0, 0, 0, CreateTime_milliseconds);
                DispatcherTimer_CreateQrCode.Tick += CheckPayResultWithTimer;
                // Goods loading starts before the event hookups, but its UI work is marshalled
                // through InvokeHelper, and the radio handlers are attached later in
                // ShowGoodsItem.
                LoadGoods();
                this.Loaded += PayLegalWindow_Loaded;
                this.MouseMove += PayLegalWindow_MouseMove;
                Image_Close.MouseLeftButtonDown += Image_Close_MouseLeftButtonDown;
                Button_Contact.Click += Button_Contact_Click;
                Button_Refresh.Click += Button_Refresh_Click;
                TextBlock_Agreement.MouseLeftButtonDown += TextBlock_Agreement_MouseLeftButtonDown;
                Closing += PayLegalWindow_Closing;
            }
            catch (Exception ex)
            {
                Log.Print.Error("初始化支付窗口异常", ex);
            }
        }
        /// <summary>
        /// 加载商品信息
        /// </summary>
        private void LoadGoods()
        {
            try
            {
                // Options stay disabled with a placeholder price until the product is known,
                // because CreateQRCodeV2 reads GoodsItem.
                Grid_Select.IsEnabled = false;
                RadioButton_Price.Content = "--";
                _UpdateMessage(LoadingMessage);
                // The dictionary lookup and the first QR request run off the UI thread.
                ThreadPool.QueueUserWorkItem(LoadGoodsItem);
            }
            catch (Exception ex)
            {
                Log.Print.Error("加载商品信息异常", ex);
            }
        }
        /// <summary>
        /// 后台获取当前商品
        /// </summary>
        /// <param name="state"></param>
        private void LoadGoodsItem(object state)
        {
            try
            {
                // If the lookup throws, the catch only logs, and the window keeps showing the
                // loading spinner.
                GoodsItem = MianManager.GoodsLegals[GoodsID];
                if (GoodsItem != null)
                {
                    _UpdateMessage("");
                    Editor.Domain.Common.InvokeHelper.Invoke(this, ShowGoodsItem, DispatcherPriority.Normal);
                    // The first QR request is issued here; it uses the default options, which
                    // ShowGoodsItem checks on the UI thread.
                    CreateQRCodeV2();
                }
                else
                {
                    _UpdateMessage("获取商品信息失败！");
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("加载商品信息异常", ex);
            }
        }
        /// <summary>
        /// 创建二维码线程
        /// </summary>
        private void _ThreadPayCode()
        {
            // The loop condition is tested only between tasks, so after needStop is set the thread
            // still waits in Take until another task arrives.
            while (!needStop)
            {
                try
                {
                    // Take blocks until CreateQRCodeV2 adds a task. A task is skipped when its
                    // stamp no longer matches the current TaskTimesState.
                    PaymentTaskModel task = _PaymentTaskQueue.Take();
                    if (task == null)
                        continue;
                    //检查任务对象是否为当前正在执行的任务
                    if (task.TaskState != TaskTimesState)
                    {
                        continue;
                    }
                    // The API call can span two attempts, with timeouts of 3000 and 4000 ms, so
                    // the stamp is checked again afterwards to drop results for options the user
                    // has since changed.
                    Privonex.MainSDK.Result<Privonex.MainSDK.Models.ResUserPayment> result = _StartCall(task);
                    //检查任务对象是否为当前正在执行的任务
                    if (task.TaskState != TaskTimesState)
                    {
                        continue;
                    }
                    if (result.Status == Privonex.MainSDK.EResutStatus.Success && result.Body != null)
                    {
                        var resPayment = result.Body;
                        //检查任务对象是否为当前正在执行的任务
                        if (task.TaskState != TaskTimesState)
                        {
                            continue;
                        }
                        // The code is drawn only for a current task. On success, a status thread
                        // is started and the refresh timer is restarted.
                        if (_CreateQRCodeImg(resPayment.code_url))
                        {
                            PaymentStateModel model = new PaymentStateModel();
                            model.Payment = resPayment;
                            model.TaskState = task.TaskState;
                            // A separate thread per code keeps the worker free to take the next
                            // task while the payment state is awaited.
                            Thread thread = new Thread(PaymentState) { IsBackground = true };
                            thread.Start(model);
                            // Stop followed by Start restarts the interval from now. Start is
                            // skipped when the window is closing, so a closed window gets no
                            // further ticks.
                            SetTastState(false);
                            if (!needStop)
                            {
                                SetTastState(true);
                            }
                            _PayResult(true);
                        }
                        else
                        {
                            // Drawing failed, so the timer stays off and _PayResult(false) shows
                            // the manual refresh button.
                            SetTastState(false);
                            _PayResult(false);
                        }
                    }
                    else
                    {
                        // A failed or empty API result takes the same path as a failed drawing.
                        SetTastState(false);
                        _PayResult(false);
                    }
                }
                catch (Exception ex)
                {
                    Log.Print.Error("创建二维码线程异常", ex);
                }
            }
        }
        /// <summary>
        /// 检查支付订单状态
        /// </summary>
        /// <param name="state"></param>
        private void PaymentState(object state)
        {
            try
            {
                PaymentStateModel model = state as PaymentStateModel;
                // A stale model is ignored, so a newer code's status thread is the only one that
                // can report success.
                if (model != null && model.TaskState == TaskTimesState)
                {
                    Privonex.MainSDK.Api.MessageService service = new Privonex.MainSDK.Api.MessageService();
                    Privonex.MainSDK.Models.PaymentState paymentState = new Privonex.MainSDK.Models.PaymentState();
                    paymentState.uniqueid = model.Payment.uniqueid;
                    // Sends the previous uniqueid and records this one for the next check.
                    paymentState.removeId = removeId;
                    removeId = model.Payment.uniqueid;
                    var result = service.PaymentState(paymentState);
                    // The status call may take a while; if the user requested a new code
                    // meanwhile, this older order's result is discarded.
                    if (model.TaskState != TaskTimesState)
                    {
                        return;
                    }
                    if (result.Status == Privonex.MainSDK.EResutStatus.Success)
                    {
                        if (model.TaskState == TaskTimesState)
                        {
                            // Permissions are refreshed before the success view is shown.
                            MianManager.RefreshPermission();
                            _UpdateMessage("");
                            Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.支付登录, 2002001L, this.sourceDesc + "支付登录.微信支付完成.支付完成", "", Privonex.Tracking.EDepth.Level1);
                            Editor.Domain.Common.InvokeHelper.Invoke(this, ShowPaySuccess, DispatcherPriority.Normal);

                            // Marked paid before the countdown starts, so later timer ticks and
                            // the close button treat the window as finished.
                            ReturnResult = true;
                            // The success dialog is shown only after this window has actually
                            // closed.
                            this.Closed += PayLegalWindow_Closed;
                            stopwatch = new Stopwatch();
                            stopwatch.Start();
                            // The timer is created disabled and only then started, so creatTimer
                            // is assigned before the first callback, which reads it and
                            // reschedules through it.
                            creatTimer = new System.Threading.Timer(_TimerTimeOutState, null, -1, -1);
                            creatTimer.Change(0, -1);
                        }
                    }
                    else
                    {
                        // A non-success status hides the code area and asks the user to try again.
                        Editor.Domain.Common.InvokeHelper.Invoke(this, HidePaySuccess, DispatcherPriority.Normal);
                        _UpdateMessage("创建二维码失败，请重试！");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("检查付款状态失败！", ex);
            }
        }
        /// <summary>
        /// 创建二维码图片
        /// </summary>
        private void CreateQRCodeV2()
        {
            try
            {
                // The new stamp makes every queued or running task stale, including tasks from
                // other open instances, because the field is static.
                TaskTimesState++;
                // This stops the refresh timer and shows the spinner until the worker reports
                // back.
                ResetQRCode();
                PaymentTaskModel queueState = new PaymentTaskModel();
                Privonex.MainSDK.Models.UserPayment paymentData = new Privonex.MainSDK.Models.UserPayment();
                // GoodsItem must already be loaded. If it is still null, the resulting exception
                // is logged and no task is queued.
                paymentData.describe = GoodsItem.ProName;
                paymentData.goodsid = GoodsItem.GoodsId;
                // The radio states are read on the UI thread, because this method also runs on
                // thread pool and timer threads.
                Editor.Domain.Common.InvokeHelper.InvokeOnCheck(this, () =>
                {
                    if (RadioButton_ZFB.IsChecked == true)
                    {
                        // payway is 1 when RadioButton_ZFB is checked and 2 for any other state.
                        paymentData.payway = 1;
                    }
                    else
                    {
                        paymentData.payway = 2;
                    }
                    // price is set only when RadioButton_Price is checked; otherwise it keeps
                    // UserPayment's default.
                    if (RadioButton_Price.IsChecked == true)
                    {
                        paymentData.price = GoodsItem.Price;
                    }
                }, DispatcherPriority.Normal);
                queueState.Payment = paymentData;
                // The task carries the stamp current at enqueue time; the worker compares against
                // it at each step.
                queueState.TaskState = TaskTimesState;
                _PaymentTaskQueue.Add(queueState);
            }
            catch (Exception ex)
            {
                Log.Print.Error("创建二维码图片失败！", ex);
            }
        }
        /// <summary>
        /// 重置二维码显示为加载中
        /// </summary>
        private void ResetQRCode()
        {
            try
            {
                // Passing LoadingMessage shows the spinner and hides the text.
                _UpdateMessage(LoadingMessage);
                SetTastState(false);
                Editor.Domain.Common.InvokeHelper.Invoke(this, HideQRCodeGrid, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                Log.Print.Error("更新二维码状态异常", ex);
            }
        }
        /// <summary>
        /// 显示二维码获取结果
        /// </summary>
        /// <param name="success"></param>
        private void _PayResult(bool success)
        {
            try
            {
                // Clears the spinner and message, then shows either the QR image (success) or the
                // refresh button (failure).
                _UpdateMessage("");
                Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
                {
                    Grid_QRCode.Visibility = Visibility.Visible;
                    if (success)
                    {
                        Button_Refresh.Visibility = Visibility.Collapsed;
                        Image_QRCode.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Button_Refresh.Visibility = Visibility.Visible;
                        Image_QRCode.Visibility = Visibility.Collapsed;
                    }
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                Log.Print.Error("更新二维码状态异常", ex);
            }
        }
        /// <summary>
        /// 请求API获取支付二维码url
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private Privonex.MainSDK.Result<Privonex.MainSDK.Models.ResUserPayment> _StartCall(PaymentTaskModel task)
        {
            // Starts as Failure, so an exception before the first response still returns a failure
            // result.
            Privonex.MainSDK.Result<Privonex.MainSDK.Models.ResUserPayment> ret = new Privonex.MainSDK.Result<Privonex.MainSDK.Models.ResUserPayment> 
            { Status = Privonex.MainSDK.EResutStatus.Failure };
            try
            {
                Privonex.MainSDK.Api.UserService service = new Privonex.MainSDK.Api.UserService();

                // With ReqAllowTimes 2 and TimeOut 3000, i=0 uses a 3000 ms timeout and i=1 uses
                // 4000 ms. The loop stops at the first Success; if neither succeeds, the last
                // response is returned.
                for (int i = 0; i < ReqAllowTimes; i++)
                {
                    int itimout = TimeOut + i * 1000;
                    ret = service.Payment(task.Payment, itimout);
                    if (ret != null && ret.Status == Privonex.MainSDK.EResutStatus.Success)
                    {
                        break;
                    }
                    else
                    {
                        string msg = "请求超时";
                        if (ret != null)
                        {
                            // Uses the response's first error message when there is one; otherwise
                            // it logs the timeout text.
                            msg = ret.GetFirstErroMsg();
                        }
                        msg = string.IsNullOrEmpty(msg) ? "请求超时" : msg;
                        Log.Print.Error("创建二维码超时" + msg);
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Print.Error("提交支付数据失败！", e);
            }
            return ret;
        }
        /// <summary>
        /// 更新提示信息
        /// </summary>
        /// <param name="aText"></param>
        private void _UpdateMessage(string aText)
        {
            try
            {
                Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
                {
                    // Empty text hides both the message and the spinner. Text equal to
                    // LoadingMessage shows only the spinner. Any other text shows the message.
                    if (string.IsNullOrEmpty(aText))
                    {
                        TextBlock_Message.Visibility = Visibility.Collapsed;
                        ImageAwesome_Spinner.Visibility = Visibility.Collapsed;
                    }
                    else if (aText == LoadingMessage)
                    {
                        TextBlock_Message.Visibility = Visibility.Collapsed;
                        ImageAwesome_Spinner.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        TextBlock_Message.Visibility = Visibility.Visible;
                        ImageAwesome_Spinner.Visibility = Visibility.Collapsed;
                    }
                    // The text is stored even when hidden, so the spinner case still holds
                    // LoadingMessage.
                    TextBlock_Message.Text = aText;
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                Log.Print.Error("更新提示信息失败！", ex);
            }
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void TimeOutState()
        {
            Editor.Domain.Common.InvokeHelper.InvokeOnCheck(this, CloseWindow, DispatcherPriority.Normal);
        }
        #endregion
        #region 界面方法
        /// <summary>
        /// 获取是否打开背景模糊
        /// </summary>
        void IsOpenBackground()
        {
            // The blur flag is recorded only when this window turned it on, so CloseBackground
            // never clears a blur set by someone else.
            if (!ExWindow.GetIsBackground(MianManager.Main))
            {
                ExWindow.SetIsBackground(MianManager.Main, true);
                IsOpenMainBackground = true;
            }
        }
        /// <summary>
        /// 关闭背景模糊
        /// </summary>
        void CloseBackground()
        {
            // Runs from UpdateClose during Closing, and undoes the blur only if IsOpenBackground
            // set it.
            if (IsOpenMainBackground)
            {
                ExWindow.SetIsBackground(MianManager.Main, false);
                IsOpenMainBackground = false;
            }
        }
        /// <summary>
        /// 显示二维码
        /// </summary>
        private bool _CreateQRCodeImg(string text)
        {
            try
            {
                // Encoding and image assignment run through InvokeHelper because Image_QRCode is a
                // UI element and this method is called from the worker thread.
                Editor.Domain.Common.InvokeHelper.Invoke(this, () =>
                {
                    ZXing.BarcodeWriter writer = new ZXing.BarcodeWriter();
                    writer.Format = ZXing.BarcodeFormat.QR_CODE;
                    // A 200 by 200 pixel code with no quiet-zone margin.
                    writer.Options = new ZXing.QrCode.QrCodeEncodingOptions
                    {
                        Height = 200,
                        Width = 200,
                        Margin = 0,
                    };
                    Image_QRCode.BeginInit();
                    Image_QRCode.Source = ConvertWritableBitmapToBitmapSource(writer.Write(text));
                    Image_QRCode.EndInit();
                }, DispatcherPriority.Normal);
                // Returns false only when an exception reaches the catch here; the worker then
                // shows the refresh button.
                return true;
            }
            catch (Exception ex)
            {
                Log.Print.Error("显示二维码异常", ex);
                return false;
            }
        }
        /// <summary>
        /// Bitmap 转换为 BitmapImage
        /// </summary>
        private ImageSource ConvertWritableBitmapToBitmapSource(Bitmap bmp)
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // The Bitmap is saved as BMP into memory, and the stream is rewound because
                    // Save leaves its position at the end.
                    bmp.Save(memoryStream, ImageFormat.Bmp);
                    memoryStream.Position = 0;

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    // OnLoad makes EndInit read all pixels now, so the BitmapImage stays usable
                    // after the using block disposes the stream.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();

                    return bitmapImage;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("关闭图片异常", ex);
                // On failure, null is returned and assigned as the image source.
                return null;
            }
        }
        /// <summary>
        /// 获取时间格式化字符串
        /// </summary>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        private string GetTimeString(TimeSpan timeSpan)
        {
            StringBuilder builder = new StringBuilder();
            try
            {
                // Larger units appear only when the total reaches them, but then every smaller
                // unit follows. For example, 90 s gives "1分30秒", 3661 s gives "1时1分1秒", and
                // exactly one day gives "1天0时0分0秒".
                if ((int)timeSpan.TotalDays > 0)
                {
                    builder.Append(timeSpan.Days + "天");
                }
                if ((int)timeSpan.TotalHours > 0)
                {
                    builder.Append(timeSpan.Hours + "时");
                }
                if ((int)timeSpan.TotalMinutes > 0)
                {
                    builder.Append(timeSpan.Minutes + "分");
                }
                // Seconds are always appended, so an empty result only occurs if formatting
                // throws.
                builder.Append(timeSpan.Seconds + "秒");
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
            return builder.ToString();
        }
        /// <summary>
        /// 更新剩余秒数
        /// </summary>
        private void UpdateUI_Second()
        {
            // secondsString is written by the countdown timer thread and read here on the UI
            // thread.
            TextBlock_Second.Text = secondsString.ToString();
        }
        /// <summary>
        /// 窗口关闭时停止任务
        /// </summary>
        private void UpdateClose()
        {
            try
            {
                // Order matters: the timer is stopped and needStop raised before the blur is
                // removed, so a late tick or worker step cannot restart refreshing.
                SetTastState(false);
                needStop = true;
                CloseBackground();
            }
            catch (Exception ex)
            {
                Log.Print.Error("关闭窗口异常", ex);
            }
        }
        /// <summary>
        /// 隐藏二维码区域
        /// </summary>
        private void HideQRCodeGrid()
        {
            Grid_QRCode.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 显示商品信息
        /// </summary>
        private void ShowGoodsItem()
        {
            Grid_Select.IsEnabled = true;
            RadioButton_Price.Content = string.Format("{0}元", GoodsItem.Price.ToString("0.00"));
            TextBlock_Title.Text = GoodsItem.ProName;
            // These checks are set before the handlers are attached, so they do not trigger
            // another CreateQRCodeV2.
            RadioButton_Price.IsChecked = true;
            RadioButton_WX.IsChecked = true;
            RadioButton_Price.Checked += RadioButton_Price_Checked;
            RadioButton_WX.Checked += RadioButton_WX_Checked;
            RadioButton_ZFB.Checked += RadioButton_ZFB_Checked;
        }
        /// <summary>
        /// 显示支付成功
        /// </summary>
        private void ShowPaySuccess()
        {
            // Only the tracking label depends on the option; both branches use the same event
            // code.
            if (RadioButton_WX.IsChecked == true)
            {
                Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.支付提示, 2008000L, "支付提示对话框.微信支付成功.支付提示对话框", "", Privonex.Tracking.EDepth.Level1);
            }
            else
            {
                Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.支付提示, 2008000L, "支付提示对话框.支付宝支付成功.支付提示对话框", "", Privonex.Tracking.EDepth.Level1);
            }
            // Hides the code and the refresh button and shows the completion panel, where the
            // countdown text appears.
            Button_Refresh.Visibility = Visibility.Collapsed;
            Image_QRCode.Visibility = Visibility.Collapsed;
            StackPanel_Complete.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 隐藏支付结果
        /// </summary>
        private void HidePaySuccess()
        {
            // Collapses the whole code area, as HideQRCodeGrid does; the error text is set
            // separately by the caller.
            Grid_QRCode.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            // Raises Closing and then Closed, which run UpdateClose and, after a payment, show
            // PaySuccess.
            Close();
        }
        #endregion
    }
}
