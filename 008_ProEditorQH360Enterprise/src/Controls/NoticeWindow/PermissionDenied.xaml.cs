/*
 * Shows a notice window saying an action is blocked, records a tracking event when it appears and
 * when each button is clicked, and lets the user pay, contact, cancel, close or drag the window.
 * The constructor stores its arguments and then wires all handlers. The pay handler uses those
 * stored values and reports its outcome through ReturnResult, closing the window only when that
 * result is true.
 */
using Pro.EditorQH360Enterprise.Common;
using Pro.EditorQH360Enterprise.Manager;
using Editor.Application.Manager;
using Editor.BLL.Factory;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privonex.Tracking;
using Privonex.Tracking.model;

namespace Pro.EditorQH360Enterprise.Controls.NoticeWindow
{
    /// <summary>
    /// PermissionDenied.xaml 的交互逻辑
    /// </summary>
    public partial class PermissionDenied : Window
    {
        
        /// <summary>
        /// Returns result.
        /// </summary>
        public bool ReturnResult { get; set; }
        /// <summary>
        /// Passed both to the display tracking call and to the payment window delegate, so both
        /// receive the same origin value.
        /// </summary>
        private string _source;
        private string _contentText;
        private string _contentTitle;
        /// <summary>
        /// When false, the pay button skips PaymentManager.CheckPayment and goes straight to the
        /// payment window.
        /// </summary>
        private bool _isNeedPayCheck;
        #region 构造函数源码
        public PermissionDenied(string aSource, string aContent,string aContentTitle="",bool aWithPayCheck=true)
        {
            InitializeComponent();
            _source = aSource;
            _contentText = aContent;
            _contentTitle = aContentTitle;
            _isNeedPayCheck = aWithPayCheck;
            // Runs after InitializeComponent because it uses named XAML elements that only exist
            // once the component is built.
            OnLoaded();
        }
        #endregion
        private void OnLoaded()
        {
            try
            {

                TrackingManager.ShowV2(EModuleCodeV2.通用, 1001000L, _source);



                this.Button_Go.Click += this.OnClickPay;
                this.Button_Cancel.Click += this.OnCancelClick;
                this.Button_Close.Click += this.OnCloseClick;
                this.TextBlock_Content.Text = _contentText;
                this.Button_Contact.Click += this.OnContactClick;
                this.MouseMove += new MouseEventHandler(Window_MouseMove);
                // A null or empty title leaves whatever title text the XAML already sets.
                if (!String.IsNullOrEmpty(_contentTitle))
                {
                    TextBlock_ContentTitle.Text = _contentTitle;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so any handlers after the failing step
                // stay unwired and those buttons do nothing.
                Log.Print.Error("错误日志", ex);
            }
        }
        private void OnContactClick(object sender, RoutedEventArgs e)
        {
            TrackingManager.ClickV2(EModuleCodeV2.通用, 1004000L, "点击联系按钮");

            OpenFileHelper.OpenOfficerQQ();
        }
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            TrackingManager.ClickV2(EModuleCodeV2.通用, 1003000L, "点击关闭按钮");

            this.Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Cancel and close log the same event code and both only close the window, leaving
            // ReturnResult unchanged.
            TrackingManager.ClickV2(EModuleCodeV2.通用, 1003000L, "点击取消按钮");

            this.Close();
        }

        private void OnClickPay(object sender, RoutedEventArgs e)
        {
            try
            {
                TrackingManager.ClickV2(EModuleCodeV2.通用, 1002000L, "点击解锁下载按钮");
                if (_isNeedPayCheck)
                {
                    if (PaymentManager.CheckPayment())
                    {
                        // If no payment window delegate is registered, ReturnResult keeps its
                        // previous value (false on a new window) and the window stays open.
                        if (AccountManager.ShowPaymentWindow != null)
                        {
                            ReturnResult = AccountManager.ShowPaymentWindow(_source);
                        }
                    }
                    else
                    {
                        // When CheckPayment fails, a web page opens through the shell instead, and
                        // the window stays open for another try.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://service.example/") { UseShellExecute = true });
                        ReturnResult = false;
                    }
                }
                else
                {
                    if (AccountManager.ShowPaymentWindow != null)
                    {
                        ReturnResult = AccountManager.ShowPaymentWindow(_source);
                    }
                }
                // Only a true result closes the window, so a declined payment leaves the notice
                // visible.
                if (ReturnResult)
                {
                    Close();
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error($@"{GetType().FullName}.{nameof(OnClickPay)}=>", ex);
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove needs the left button held down, so it is called only while that button is
            // pressed.
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
