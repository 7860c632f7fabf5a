/*
 * Shows a popup telling the user that their login has reached its limit of QH360 sub-accounts,
 * with one button that opens the payment page and one that closes the window. The constructor
 * stores the passed info object and then calls Init. Init records a tracking click, reads the
 * QH360 account total from the info to build the message, and wires both buttons. An exception
 * there is only logged, so the window may appear without its message or button handlers.
 */
using System;
using System.Windows;
using System.Diagnostics;

namespace Pro.EditorQH360Enterprise.Controls.Account
{
    /// <summary>
    /// AccountCountLimit.xaml 的交互逻辑
    /// </summary>
    public partial class AccountCountLimit : Pro.ExControls.Windows.PopupWindow
    {
        private Privonex.MainSDK.Models.ResGetInfo _info;
        public AccountCountLimit(Privonex.MainSDK.Models.ResGetInfo aInfo)
        {
            InitializeComponent();
            _info = new Privonex.MainSDK.Models.ResGetInfo();
            _info = aInfo;
            // Init must run after _info is assigned, because it reads the per-platform account
            // total from it.
            Init();
        }

        private void Init()
        {
            try
            {
                Privonex.Tracking.TrackingManager.Click(Privonex.Tracking.model.EModuleCode.直通车模拟器IMP, 6, "账户管理-添加限制", Privonex.Tracking.EDepth.Level1, "");
                int lCount = _info.GetPerByPT(Privonex.MainSDK.EPlatform.QH360).AccTotal;
                this.TextBlock_Desc.Text = string.Format("抱歉！您正在使用的登录账户最多只能添加{0}个直通车子账户！", lCount);

                this.Button_Add.Click += new RoutedEventHandler(Button_Add_Click);
                this.Button_OK.Click += new RoutedEventHandler(Button_OK_Click);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }  
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Add_Click(object sender, RoutedEventArgs e)
        {
            Privonex.Tracking.TrackingManager.Click(Privonex.Tracking.model.EModuleCode.直通车模拟器IMP, 7, "账户管理-添加限制-立即提升", Privonex.Tracking.EDepth.Level1, "");
            // The payment URL is filled in with the value GetUName returns. UseShellExecute = true
            // makes the system open the URL in the default handler, such as a browser, instead of
            // treating it as an executable path.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(string.Format(Privonex.AdSDK.URL.sURL.PayURL, Privonex.MainSDK.SUser.SUserInfo.GetUName("001"))) { UseShellExecute = true });
        }
    }
}
