/*
 * Runs a membership payment dialog. It loads one goods package, places an order for the chosen
 * plan and payment method, and shows the returned code as a QR image. It then waits on a separate
 * thread for the payment state and, on success, closes itself after a short countdown. Refresh is
 * the producer: it stamps each order with the static taskCode counter and queues it. A background
 * consumer thread takes each order, calls the API and starts the state query. Every step compares
 * its stamp with taskCode, so a newer selection silently discards older orders and their results.
 * A DispatcherTimer reorders every three minutes while the code is shown.
 */
#region using

using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Editor.Domain;
using Editor.Domain.Common;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.Common;
using Pro.Common.ExAttachedProperty;
using Pro.EditorQH360Enterprise.Common;
using Pro.EditorQH360Enterprise.Manager;
using Pro.ExControls.Windows;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

#endregion

namespace Pro.EditorQH360Enterprise.Controls.NoticeWindow
{
    /// <summary>
    ///     PaymentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PaymentWindow : Window
    {
        // 加载提示
        private const string MessageLoading = "正在加载...";

        // 单位更新间隔
        private const int TimerInterval = 500;

        //定时请求间隔  毫秒
        private const int RequestTimeout = 3000;

        // 计时器
        private Stopwatch stopwatch;

        //取消的任务id
        private static string removeId = "";

        //请求次数
        private readonly int requestCount = 2;

        // 锁
        private readonly object locker = MyTools.NewGuid();

        // 支付对象
        private readonly BlockingCollection<PaymentTaskModel> paymentTasks;

        // 取消
        private bool iscanel = false;

        // 请求结果
        public bool ReturnResult { get; set; }

        //开通的商品
        private ResUserGetGoods payGoods { get; set; }

        // 线程
        private Thread threadMsg;

        //任务码
        private static int taskCode = 0;

        //来源描述
        private string sourceDesc = "";

        //关闭倒计时
        private TimeSpan time = new TimeSpan(0, 0, 4);

        //二维码显示刷新间隔
        private int qrCodeRefreshInterval = 180000;

        //倒计时文本
        private string txtTimer = "";

        //自动刷新次数
        private int refreshCount = 0;

        // 计时器
        private System.Threading.Timer timer;

        // 二维码刷新计时器
        private DispatcherTimer timerHelper;

        // 是否修改了主窗体背景状态
        private bool isUpdateIsBackground;

        /// <summary>
        ///     构造函数
        /// </summary>
        public PaymentWindow(string aSourceDesc = "")
        {
            // This queue hands orders from Refresh, on the UI or thread-pool side, to the single
            // QueryPaymentTasks thread; Take blocks the consumer until an order is added.
            paymentTasks = new BlockingCollection<PaymentTaskModel>();

            this.sourceDesc = aSourceDesc;
            InitializeComponent();
            // Runs after InitializeComponent because it wires handlers on named XAML controls and
            // starts work that updates them.
            RegisterEventHandler();
        }

        /// <summary>
        ///     注册窗体事件
        /// </summary>
        private void RegisterEventHandler()
        {
            try
            {
                TrackingManager.ShowV2(EModuleCodeV2.付款页面, 2001000, sourceDesc);
                TrackingManager.Click(EModuleCode.云盘_收藏, 176, sourceDesc);
                // The consumer thread is started only once. As a background thread it does not
                // keep the process alive, and it idles inside Take until the first order arrives.
                if (threadMsg == null)
                {
                    //初始化线程执行查询付款任务
                    threadMsg = new Thread(QueryPaymentTasks);
                    threadMsg.IsBackground = true;
                    threadMsg.Start();
                }

                // The QR refresh timer is created but not started; LeaveTimeCount(true) starts it
                // only after a code is displayed. The interval of 180000 ms is three minutes.
                timerHelper = new DispatcherTimer();
                timerHelper.Interval = new TimeSpan(0, 0, 0, 0, qrCodeRefreshInterval);
                timerHelper.Tick += new EventHandler(RefreshTimer_Tick);

                //初始化商品
                InitGoods();
                // Loaded marks the main window as background and Closing restores it, so the two
                // handlers work as a pair.
                this.Loaded += new RoutedEventHandler(Window_Loaded);
                this.MouseMove += new MouseEventHandler(Window_MouseMove);
                Image_Close.MouseLeftButtonDown += new MouseButtonEventHandler(Image_Close_MouseLeftButtonDown);
                Button_Contact.Click += new RoutedEventHandler(Button_Contact_Click);
                Button_Refresh.Click += new RoutedEventHandler(Button_Refresh_Click);
                TextBlock_Agreement.MouseLeftButtonDown += new MouseButtonEventHandler(TextBlock_Agreement_MouseLeftButtonDown);
                Closing += new CancelEventHandler(Window_Closing);
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-RegisterEventHandler出现异常", ex);
            }
        }

        /// <summary>
        ///     初始化商品
        /// </summary>
        private void InitGoods()
        {
            try
            {
                // The plan selector stays disabled with placeholder captions until the goods
                // arrive. This prevents a selection change from placing an order before payGoods
                // exists.
                Grid_Select.IsEnabled = false;
                RadioButton_Year.Content = "正在租用...";
                RadioButton_Month.Content = "正在租用...";
                ShowMessage(MessageLoading);
                // The goods request runs on the thread pool so the UI thread is not blocked, and
                // every control change goes back through InvokeHelper.
                ThreadPool.QueueUserWorkItem((a) =>
                {
                    try
                    {
                        //获取匹配源的商品
                        var userService = new UserService();
                        var goodsRequest = new UserGetGoods();
                        goodsRequest.goodid = 117001;

                        var apiResult = userService.GetGoods(goodsRequest);
                        // Success needs a Success status and a non-empty body, and only the first
                        // package is used. On failure the message is shown and no order is placed,
                        // so no QR code appears until the window is reopened.
                        if (apiResult.Status == EResutStatus.Success && apiResult.Body != null && apiResult.Body.Count > 0)
                        {
                            //关闭加载
                            ShowMessage("");
                            var result = apiResult.Body;

                            //获取商品包
                            payGoods = result[0];

                            InvokeHelper.Invoke(this, () =>
                            {
                                if (!string.IsNullOrEmpty(payGoods.Note))
                                {
                                    StackPanel_Notice.Visibility = Visibility.Visible;
                                    TextBlock_Notice.Text = payGoods.Note;
                                }
                                else
                                {
                                    StackPanel_Notice.Visibility = Visibility.Hidden;
                                }

                                Grid_Select.IsEnabled = true;
                                // Prices are shown with two decimals; for example, a DisYearPrice
                                // of 99 becomes "年会员(￥99.00/年)".
                                RadioButton_Year.Content = string.Format("年会员(￥{0}/年)", payGoods.DisYearPrice.ToString("0.00"));
                                RadioButton_Month.Content = string.Format("月会员(￥{0}/月)", payGoods.DisPrice.ToString("0.00"));

                                //默认选择
                                RadioButton_Year.IsChecked = true;
                                RadioButton_WX.IsChecked = true;

                                //增加事件监听
                                RadioButton_Year.Checked += new RoutedEventHandler(RadioButton_Year_Checked);
                                RadioButton_Month.Checked += new RoutedEventHandler(RadioButton_Month_Checked);
                                RadioButton_WX.Checked += new RoutedEventHandler(RadioButton_WX_Checked);
                                RadioButton_ZFB.Checked += new RoutedEventHandler(RadioButton_ZFB_Checked);
                            });
                            // This is the first order for the default plan, year with WeChat,
                            // stamped with the next taskCode.
                            Refresh();
                        }
                        else
                        {
                            ShowMessage("查询服务失败,请重试！");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Print.Error("PaymentWindow-InitGoods出现异常", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-InitGoods出现异常", ex);
            }
        }

        /// <summary>
        ///     查询请求
        /// </summary>
        private void QueryPaymentTasks()
        {
            // The loop ends only when iscanel is set by Closing. The flag is checked between
            // iterations, while Take itself waits for the next order.
            while (!iscanel)
            {
                try
                {
                    var paymentTask = paymentTasks.Take();
                    if (paymentTask != null)
                    {
                        // Refresh increments taskCode for each new order, so a task whose stamp
                        // differs is stale. The check is repeated after every slow step because
                        // the user can change the selection mid-request. For example, task 3 is in
                        // flight, the user picks month, taskCode becomes 4, task 3's result is
                        // dropped, and task 4 is processed next.
                        if (paymentTask.TaskState != taskCode)
                        {
                            //任务已取消-重新下单
                            continue;
                        }

                        // This blocks this thread for up to two attempts; see NewPayment.
                        var apiResult = NewPayment(paymentTask);
                        if (paymentTask.TaskState != taskCode)
                        {
                            //任务已取消-重新下单
                            continue;
                        }

                        if (apiResult.Status == EResutStatus.Success && apiResult.Body != null)
                        {
                            ResUserPayment obj = apiResult.Body;
                            if (paymentTask.TaskState != taskCode)
                            {
                                //任务已取消-重新下单
                                continue;
                            }

                            // The state query runs on its own thread so this loop can immediately
                            // take a newer order if the user changes the selection.
                            if (SetQrCode(obj.code_url))
                            {
                                var aEntity = new PaymentStateModel();
                                aEntity.Payment = obj;
                                aEntity.TaskState = paymentTask.TaskState;

                                //执行查询状态操作
                                var thread = new Thread(QueryPaymentState);
                                thread.IsBackground = true;
                                thread.Start(aEntity);

                                //先暂停二维码超时
                                LeaveTimeCount(false);

                                // The timer is stopped just before this so that each new code gets
                                // a full three-minute countdown. It is not restarted once the
                                // window is closing.
                                if (!iscanel)
                                {
                                    //二维码倒计时
                                    LeaveTimeCount(true);
                                }

                                ShowImage(true);
                            }
                            else
                            {
                                //结果置空-重新下单
                                LeaveTimeCount(false);
                                // When no image could be built, the refresh button replaces the QR
                                // code and the timer stays stopped, so only a manual refresh
                                // places a new order.
                                ShowImage(false);
                            }
                        }
                        else
                        {
                            //结果置空-重新下单
                            LeaveTimeCount(false);
                            // The same fallback applies when the order request failed or returned
                            // no body.
                            ShowImage(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Print.Error("PaymentWindow-QueryPaymentTasks错误", ex);
                }
            }
        }

        /// <summary>
        ///     执行查询状态
        /// </summary>
        /// <param name="a"></param>
        private void QueryPaymentState(object a)
        {
            try
            {
                // A query whose order has already been superseded does nothing.
                var a_PaymentState = a as PaymentStateModel;
                if (a_PaymentState != null && a_PaymentState.TaskState == taskCode)
                {
                    var service = new MessageService();

                    var stateRequest = new PaymentState();
                    stateRequest.uniqueid = a_PaymentState.Payment.uniqueid;
                    // The uniqueid of the previous state query is sent as removeId, and this
                    // order's id is stored for the next query. The field is static, so it carries
                    // over between windows.
                    stateRequest.removeId = removeId;
                    removeId = a_PaymentState.Payment.uniqueid;

                    // This is a single blocking request. Its result is used only if the order is
                    // still current afterwards.
                    var stateResult = service.PaymentState(stateRequest);
                    if (a_PaymentState.TaskState != taskCode)
                    {
                        //任务已取消-重新下单
                        return;
                    }

                    // On success, permissions are refreshed and tracking records the plan and
                    // method read from the radio buttons. The completion panel replaces the QR
                    // code. ReturnResult becomes true, which stops automatic reordering and skips
                    // the close confirmation.
                    if (stateResult.Status == EResutStatus.Success)
                    {
                        if (a_PaymentState.TaskState == taskCode)
                        {
                            TrackingManager.Click(EModuleCode.云盘_收藏, 178, sourceDesc); // 支付成功
                            //刷新权限
                            MianManager.RefreshPermission();
                            ShowMessage("");
                            InvokeHelper.Invoke(this, () =>
                            {
                                if (RadioButton_Year.IsChecked == true)
                                {
                                    TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2008000, "年", sourceDesc);
                                }
                                else
                                {
                                    TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2008000, "月", sourceDesc);
                                }

                                if (RadioButton_WX.IsChecked == true)
                                {
                                    TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2008000, "微信", sourceDesc);
                                }
                                else
                                {
                                    TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2008000, "支付宝", sourceDesc);
                                }

                                Button_Refresh.Visibility = Visibility.Hidden;
                                Image_QRCode.Visibility = Visibility.Hidden;
                                StackPanel_Complete.Visibility = Visibility.Visible;
                            });
                            //支付成功关闭窗体
                            ReturnResult = true;
                            //执行倒计时自动关闭窗体
                            stopwatch = new Stopwatch();
                            stopwatch.Start();
                            // The timer is created disarmed, and Change(0, Infinite) fires the
                            // first tick at once. Each tick reschedules itself as a one-shot, so
                            // ticks never overlap.
                            timer = new System.Threading.Timer(CountdownTimer_Tick, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                            timer.Change(0, System.Threading.Timeout.Infinite);
                        }
                    }
                    else
                    {
                        // A failed state query hides the QR area and asks the user to refresh
                        // manually.
                        InvokeHelper.Invoke(this, () => { Grid_QRCode.Visibility = Visibility.Hidden; });
                        ShowMessage("支付状态查询失败,请刷新重试！");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-QueryPaymentState错误", ex);
            }
        }

        /// <summary>
        ///     刷新
        /// </summary>
        private void Refresh()
        {
            try
            {
                // Incrementing taskCode makes every queued order and running state query stale
                // before the new one is built.
                taskCode++;

                //下单
                ShowLoading();

                // payGoods must already be set by InitGoods. If it is not, the exception is caught
                // and logged and no order is queued.
                var paymentTask = new PaymentTaskModel();
                var paymentData = new UserPayment();
                paymentData.describe = payGoods.GoodsName;
                paymentData.goodsid = payGoods.GoodsId;
                InvokeHelper.InvokeOnCheck(this, () =>
                {
                    // The Alipay radio button sends payway 1 and anything else sends 2. Year sends
                    // unit 2 with DisYearPrice, and month sends unit 1 with DisPrice.
                    if (RadioButton_ZFB.IsChecked == true)
                    {
                        paymentData.payway = 1;
                    }
                    else
                    {
                        paymentData.payway = 2;
                    }

                    if (RadioButton_Year.IsChecked == true)
                    {
                        paymentData.price = payGoods.DisYearPrice;
                        paymentData.unit = 2;
                    }
                    else
                    {
                        paymentData.price = payGoods.DisPrice;
                        paymentData.unit = 1;
                    }
                });

                paymentTask.Payment = paymentData;
                paymentTask.TaskState = taskCode;
                // Adding the order wakes the consumer thread blocked in Take.
                paymentTasks.Add(paymentTask);
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-查询", ex);
            }
        }

        /// <summary>
        ///     显示消息
        /// </summary>
        private void ShowMessage(string aText)
        {
            try
            {
                InvokeHelper.Invoke(this, () =>
                {
                    // There are three display modes. Empty text hides both the message and the
                    // spinner, MessageLoading shows only the spinner, and any other text shows
                    // only the message.
                    if (string.IsNullOrEmpty(aText))
                    {
                        TextBlock_Message.Visibility = Visibility.Hidden;
                        ImageAwesome_Spinner.Visibility = Visibility.Hidden;
                    }
                    else if (aText == MessageLoading)
                    {
                        TextBlock_Message.Visibility = Visibility.Hidden;
                        ImageAwesome_Spinner.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        TextBlock_Message.Visibility = Visibility.Visible;
                        ImageAwesome_Spinner.Visibility = Visibility.Hidden;
                    }
                    TextBlock_Message.Text = aText;
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-ShowMessage错误", ex);
            }
        }

        /// <summary>
        ///     显示加载
        /// </summary>
        private void ShowLoading()
        {
            try
            {
                // The QR timer is stopped while an order is pending so it cannot fire another
                // Refresh mid-request. The old code is also hidden.
                ShowMessage(MessageLoading);
                LeaveTimeCount(false);
                InvokeHelper.Invoke(this, () => { Grid_QRCode.Visibility = Visibility.Hidden; });
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-二维码显示错误", ex);
            }
        }

        /// <summary>
        ///     显示二维码或刷新按钮
        /// </summary>
        /// <param name="isShow"></param>
        private void ShowImage(bool isShow)
        {
            try
            {
                // Clearing the message hides the spinner. When isShow is false, the refresh button
                // takes the QR image's place.
                ShowMessage("");
                InvokeHelper.Invoke(this, () =>
                {
                    Grid_QRCode.Visibility = Visibility.Visible;
                    if (isShow)
                    {
                        Button_Refresh.Visibility = Visibility.Hidden;
                        Image_QRCode.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Button_Refresh.Visibility = Visibility.Visible;
                        Image_QRCode.Visibility = Visibility.Hidden;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-二维码显示错误", ex);
            }
        }

        /// <summary>
        ///     关闭窗体
        /// </summary>
        private void FinishMessage()
        {
            // Close raises Closing, so Window_Closing runs its cleanup on every close path.
            InvokeHelper.InvokeOnCheck(this, Close);
        }

        /// <summary>
        ///     发起支付
        /// </summary>
        private Result<ResUserPayment> NewPayment(PaymentTaskModel aPaymentTask)
        {
            // The result starts as NetError so an exception before any response still returns a
            // failed result to the caller.
            var apiResult = new Result<ResUserPayment>() { Status = EResutStatus.NetError };
            try
            {
                var userService = new UserService();
                // There are at most requestCount (2) attempts, and each waits longer: i=0 gives
                // 3000 ms and i=1 gives 4000 ms. The loop stops at the first Success.
                for (var i = 0; i < requestCount; i++)
                {
                    var timeout = RequestTimeout + (i * 1000);
                    apiResult = userService.Payment(aPaymentTask.Payment, timeout);
                    if (apiResult != null && apiResult.Status == EResutStatus.Success)
                    {
                        break;
                    }
                    else
                    {
                        var error = "未知异常";
                        if (apiResult != null)
                        {
                            error = apiResult.GetFirstErroMsg();
                        }

                        if (string.IsNullOrEmpty(error))
                        {
                            error = "未知异常";
                        }

                        Log.Print.Error("PaymentWindow-NewPayment失败,异常信息:" + error);
                        // A short 10 ms pause comes before the next attempt; the last failed
                        // result is what gets returned.
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-NewPayment错误", ex);
            }

            return apiResult;
        }


        /// <summary>
        ///     设置主窗体背景状态
        /// </summary>
        private void SetMainBackground()
        {
            // The flag is set only if the main window was not already marked, and the change is
            // recorded. RestoreMainBackground then undoes only what this window changed.
            if (!ExWindow.GetIsBackground(MianManager.Main))
            {
                ExWindow.SetIsBackground(MianManager.Main, true);
                isUpdateIsBackground = true;
            }
        }

        /// <summary>
        ///     恢复主窗体背景状态
        /// </summary>
        private void RestoreMainBackground()
        {
            // This resets only when this window set the flag, and clears the record so a second
            // call does nothing.
            if (isUpdateIsBackground)
            {
                ExWindow.SetIsBackground(MianManager.Main, false);
                isUpdateIsBackground = false;
            }
        }

        /// <summary>
        ///     设置二维码
        /// </summary>
        /// <returns></returns>
        private bool SetQrCode(string aCode)
        {
            try
            {
                // ZXing draws a 200×200 QR code with no margin from code_url, and the result is
                // converted for WPF.
                InvokeHelper.Invoke(this, () =>
                {
                    var write = new BarcodeWriter
                    {
                        Format = BarcodeFormat.QR_CODE,
                        Options =
                            new QrCodeEncodingOptions
                            {
                                Height = 200,
                                Width = 200,
                                Margin = 0
                            }
                    };

                    var image = write.Write(aCode);
                    Image_QRCode.BeginInit();
                    Image_QRCode.Source = BitmapToBitmapImage(image);
                    Image_QRCode.EndInit();
                });
                // This returns true when no exception reaches this method's catch; the consumer
                // then shows the image and starts the state query.
                return true;
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-SetQrCode错误", ex);
            }

            return false;
        }

        /// <summary>
        ///     图片转换
        /// </summary>
        /// <param name="aBitImage"></param>
        /// <returns></returns>
        private BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap aBitImage)
        {
            try
            {
                // The bitmap is written as BMP into memory and rewound. OnLoad makes the pixels
                // decode during EndInit, so the stream can be disposed when the using block ends.
                using (var memoryStream = new MemoryStream())
                {
                    aBitImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                    memoryStream.Position = 0;
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    return bitmapImage;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-BitmapToBitmapImage错误", ex);
                // On failure the QR image gets a null source.
                return null;
            }
        }

        /// <summary>
        ///     转分钟
        /// </summary>
        /// <param name="aRunSpan"></param>
        /// <returns></returns>
        private string FormatTimeSpan(TimeSpan aRunSpan)
        {
            // A unit is appended only when the span reaches it, and seconds are always appended.
            // For example, 90 s gives "1分30秒" and 3.4 s gives "3秒"; hours carry a trailing space.
            var sb = new StringBuilder();
            try
            {
                if ((int)aRunSpan.TotalDays > 0)
                {
                    sb.Append(aRunSpan.Days + "天");
                }

                if ((int)aRunSpan.TotalHours > 0)
                {
                    sb.Append(aRunSpan.Hours + "时 ");
                }

                if ((int)aRunSpan.TotalMinutes > 0)
                {
                    sb.Append(aRunSpan.Minutes + "分");
                }

                sb.Append(aRunSpan.Seconds + "秒");
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }

            return sb.ToString();
        }

        #region Event

        /// <summary>
        ///     计时改变事件
        /// </summary>
        /// <param name="a"></param>
        private void CountdownTimer_Tick(object a)
        {
            // The remaining time is the 4-second close delay minus the elapsed time. For example,
            // after 0.6 s it is 3.4 s.
            var countdownTime = time - stopwatch.Elapsed;

            try
            {
                if (timer != null)
                {
                    // Only the whole-seconds component is tested. At 3.4 s, Seconds is 3 and the
                    // text updates; at 0.8 s, Seconds is 0 and the window closes.
                    if (countdownTime.Seconds > 0)
                    {
                        txtTimer = FormatTimeSpan(countdownTime);
                        InvokeHelper.Invoke(this, () => { TextBlock_Second.Text = txtTimer.ToString(); });
                    }
                    else
                    {
                        FinishMessage();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
            finally
            {
                // The tick is rescheduled after 500 ms only while seconds remain, so no tick
                // follows the one that closes the window.
                if (countdownTime.Seconds > 0)
                {
                    timer.Change(TimerInterval, -1);
                }
            }
        }

        /// <summary>
        ///     热刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // While unpaid, each three-minute tick places a new order, up to 10 times, which
                // is roughly thirty minutes. After that the refresh button replaces the code.
                if (!iscanel)
                {
                    if (refreshCount < 10)
                    {
                        if (!ReturnResult)
                        {
                            refreshCount++;
                            Refresh();
                        }
                    }
                    else
                    {
                        ShowImage(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow-二维码刷新错误", ex);
            }
            finally
            {
                // The timer is always stopped here and restarts only when the consumer shows the
                // next code, so it never fires during a pending order.
                LeaveTimeCount(false);
            }
        }

        /// <summary>
        ///     二维码倒计时
        /// </summary>
        /// <param name="isStart"></param>
        private void LeaveTimeCount(bool isStart)
        {
            // The lock serializes start and stop calls that come from both the consumer thread and
            // the UI thread.
            lock (locker)
            {
                if (isStart)
                {
                    if (timerHelper != null)
                    {
                        timerHelper.Start();
                    }
                }
                else
                {
                    if (timerHelper != null)
                    {
                        if (timerHelper.IsEnabled)
                        {
                            timerHelper.Stop();
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Setting iscanel ends the consumer loop at its next check and disables automatic
            // reordering. The main window background is also restored.
            InvokeHelper.InvokeOnCheck(this, () =>
            {
                try
                {
                    LeaveTimeCount(false);
                    iscanel = true;
                    RestoreMainBackground();
                }
                catch (Exception ex)
                {
                    Log.Print.Error("PaymentWindow-Closing错误", ex);
                }
            });
        }

        /// <summary>
        ///     点击联系我们
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Contact_Click(object sender, RoutedEventArgs e)
        {
            TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2002000, "点击联系微信客户");
            // Opens the contact channel through OpenFileHelper after recording the click.
            OpenFileHelper.OpenOfficerQQ();
        }

        /// <summary>
        ///     点击刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Refresh_Click(object sender, RoutedEventArgs e)
        {
            // A manual refresh resets the counter, so automatic reordering gets another 10 rounds.
            refreshCount = 0;
            Refresh();
        }

        /// <summary>
        ///     点击关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_Close_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2007000, "点击关闭");
            // An unpaid window asks for confirmation, and only Yes closes it. After payment it
            // closes directly. The tracking codes distinguish the two answers.
            if (!ReturnResult)
            {
                if (MessageDialog.Show("现在退出，已经支付将丢失服务，是否退出则当前窗口？", "提示", MessageBoxButton.YesNo) ==
                    MessageBoxResult.Yes)
                {
                    TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2007003, "点击关闭");
                    FinishMessage();
                }
                else
                {
                    TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2007002, "点击关闭");
                }
            }
            else
            {
                FinishMessage();
            }
        }


        /// <summary>
        ///     加载时设置主窗体背景状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Pairs with RestoreMainBackground, which Closing calls.
            SetMainBackground();
        }

        /// <summary>
        ///     窗体移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove is called only while the left button is held; any exception it throws
                // is logged and the drag is skipped.
                if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("PaymentWindow.TitleBarMouseMove", ex);
            }
        }

        /// <summary>
        ///     选择月
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Month_Checked(object sender, RoutedEventArgs e)
        {
            // Each selection change places a new order with the current selection, and the new
            // taskCode discards the previous order.
            TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2004000, "年-选择年模块");
            Refresh();
        }

        /// <summary>
        ///     选择微信
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_WX_Checked(object sender, RoutedEventArgs e)
        {
            TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2005000, "月-选择月模块");
            Refresh();
        }

        /// <summary>
        ///     选择年
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Year_Checked(object sender, RoutedEventArgs e)
        {
            TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2003000, "微信-选择微信模块");
            Refresh();
        }

        /// <summary>
        ///     支付宝
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_ZFB_Checked(object sender, RoutedEventArgs e)
        {
            TrackingManager.ClickV2(EModuleCodeV2.付款页面, 2006000, "支付宝-选择支付宝模块");
            Refresh();
        }

        /// <summary>
        ///     打开连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_Agreement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the agreement target held in TabPlatform.vip_xieyi; failures are only
                // logged.
                OpenFileHelper.OpenFilePath(TabPlatform.vip_xieyi);
            }
            catch (Exception ex)
            {
                Log.Print.Error("TextBlock_Agreement_MouseLeftButtonDown错误", ex);
            }
        }

        #endregion
    }
}
