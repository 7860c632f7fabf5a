/*
 * Shows the user's account allowance and trial-permission state, and gives three buttons for
 * buying, viewing history and opening the permission. init hooks the buttons to handlers that each
 * record a tracking click and then open the payment dialog, the history dialog or a web page. The
 * owner calls UpdateCloudCount and UpdatePermissionStatus to refresh the labels. Every handler and
 * update logs its exceptions and does not rethrow them, so a failure leaves the bar as it was.
 */
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.EditorQH360Enterprise.Controls.NoticeWindow;
using Pro.EditorQH360Enterprise.Manager;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Pro.EditorQH360Enterprise.Controls.Account
{
    /// <summary>
    /// PermissionInfoBar.xaml 的交互逻辑
    /// </summary>
    public partial class PermissionInfoBar : UserControl
    {
        public PermissionInfoBar()
        {
            InitializeComponent();
            // init must run after InitializeComponent, because the named buttons it hooks are
            // assigned while the XAML loads; before that they are null, and the exception would
            // only be logged.
            init();
        }

        private void init()
        {
            try
            {
                this.Button_BuyAccount.Click += new RoutedEventHandler(Button_BuyAccount_Click);
                this.Button_Detail.Click += new RoutedEventHandler(Button_Detail_Click);
                this.Button_OpenPermission.Click += new RoutedEventHandler(Button_OpenPermission_Click);
            }
            catch (Exception ex)
            {
                Log.Print.Error("Init Error", ex);
            }
        }

        private void Button_OpenPermission_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The click is recorded before the dialog opens, so it is counted even if building
                // or showing the window throws.
                TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.qh360enterprise_Bid, 1016000L, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                // ShowDialog blocks until the payment window closes, so ReturnResult is read only
                // after the user has finished.
                PaymentWindow paymentWindow = new PaymentWindow("账户信息") { Owner = MianManager.Main, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                paymentWindow.ShowDialog();
                // MianManager is told of a completed payment only when the dialog reports success;
                // a cancelled or failed payment changes nothing here.
                if (paymentWindow.ReturnResult)
                {
                    MianManager.PaymentComplate();
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("PermissionInfo Payment ERROR", ex);
            }
        }

        private void Button_Detail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.qh360enterprise_Bid, 1015000L, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                AccountHistoryDetail accountHistoryDetail = new AccountHistoryDetail() { Owner = MianManager.Main, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                accountHistoryDetail.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Print.Error("PermissionInfo ViewDetail ERROR", ex);
            }
        }

        private void Button_BuyAccount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.qh360enterprise_Bid, 1014000L, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                // UseShellExecute is set so the address opens in the default browser; on newer
                // .NET runtimes it defaults to false, and starting a web address would then throw
                // and be logged.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://code.so.com/trialword") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Log.Print.Error("PermissionInfo link ERROR", ex);
            }
        }

        /// <summary>
        /// 更新账户数量
        /// </summary>
        public void UpdateCloudCount()
        {
            try
            {
                // Both the limit and the used count come from the same per-platform permission
                // entry of the current user.
                int maxCount = UserManager.CurrrentUser.GetPerByPT(Privonex.MainSDK.EPlatform.QH360).AccTotal;
                int count = UserManager.CurrrentUser.GetPerByPT(Privonex.MainSDK.EPlatform.QH360).Acc;
                // Example: AccTotal 10 and Acc 12 give -2, which the next line clamps to 0, so the
                // label never shows a negative number.
                int leftCount = maxCount - count;
                if (leftCount <= 0) leftCount = 0;
                // The text is set through Label_Count's dispatcher, so this method can be called
                // from a thread other than the UI thread.
                Editor.Domain.Common.InvokeHelper.Invoke(Label_Count, () =>
                {
                    Label_Count.Dispatcher.Invoke(new Action(() =>
                    {
                        Label_Count.Text = leftCount + "";
                    }));
                });
            }
            catch (Exception ee)
            {
                Log.Print.Error(ee);
            }
        }

        public void UpdatePermissionStatus()
        {
            try
            {
                // The check runs on the calling thread; only its boolean result is carried into
                // the UI update.
                bool _Result = PaymentManager.CheckLocalAccount(false);
                Editor.Domain.Common.InvokeHelper.Invoke(Label_Count, () =>
                {
                    if (_Result)
                    {
                        // When the trial is on, the open-permission button is collapsed and takes
                        // no layout space; otherwise it is shown so the user can start payment.
                        Label_Permission.Content ="试用权限：已开启";
                        Button_OpenPermission.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        Label_Permission.Content = "试用权限：未开启";
                        Button_OpenPermission.Visibility = System.Windows.Visibility.Visible;
                    }
                });
            }
            catch (Exception ee)
            {
                Log.Print.Error("PermissionInfo ERROR", ee);
            }
        }
    }
}
