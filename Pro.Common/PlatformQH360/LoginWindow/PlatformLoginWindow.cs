using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Pro.QH360API.Common;

namespace Pro.PlatformQH360.LoginWindow
{
    /// <summary>
    /// 平台登录框：用户名与密码交给平台登录（派生类的 Login，在后台线程执行），结果在 ReturnResult
    /// </summary>
    public abstract class PlatformLoginWindow : Window
    {
        /// <summary>
        /// 登录结果（未登录或关闭时为失败，不带失败项）
        /// </summary>
        public APIResult ReturnResult { get; protected set; }

        private readonly TextBox _UserName = new TextBox() { Margin = new Thickness(0, 4, 0, 8) };
        private readonly PasswordBox _Password = new PasswordBox() { Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBlock _Message = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) };
        private readonly Button _Login = new Button() { Content = "登录", IsDefault = true, Padding = new Thickness(16, 4, 16, 4), Margin = new Thickness(0, 8, 0, 0) };

        protected PlatformLoginWindow(string aTitle, string aUserName)
        {
            this.ReturnResult = new APIResult() { Status = ResultStatus.Failure };
            this.Title = aTitle;
            this.Width = 360;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            this._UserName.Text = aUserName ?? "";

            StackPanel _Panel = new StackPanel() { Margin = new Thickness(16) };
            _Panel.Children.Add(new TextBlock() { Text = "用户名" });
            _Panel.Children.Add(this._UserName);
            _Panel.Children.Add(new TextBlock() { Text = "密码" });
            _Panel.Children.Add(this._Password);
            _Panel.Children.Add(this._Login);
            _Panel.Children.Add(this._Message);
            this.Content = _Panel;

            this._Login.Click += this.Button_Login_Click;
        }

        /// <summary>
        /// 平台登录并交给产品的登录回调
        /// </summary>
        protected abstract APIResult Login(string aUserName, string aPassword);

        private async void Button_Login_Click(object sender, RoutedEventArgs e)
        {
            string _Name = this._UserName.Text.Trim();
            string _Pwd = this._Password.Password;
            if (string.IsNullOrEmpty(_Name) || string.IsNullOrEmpty(_Pwd))
            {
                this._Message.Text = "请输入用户名和密码";
                return;
            }
            this._Login.IsEnabled = false;
            this._Message.Text = "正在登录…";
            try
            {
                APIResult _Result = await Task.Run(() => this.Login(_Name, _Pwd));
                this.ReturnResult = _Result;
                if (_Result.Status == ResultStatus.Success)
                {
                    this.DialogResult = true;
                    return;
                }
                this._Message.Text = _Result.Failures != null && _Result.Failures.Count > 0 ? _Result.Failures[0].message ?? _Result.Failures[0].desc : "登录失败";
            }
            catch (Exception ex)
            {
                this._Message.Text = ex.Message;
            }
            this._Login.IsEnabled = true;
        }
    }

    /// <summary>
    /// 账户登录框：经平台的账户登录（OAuthService）取得授权，再交给产品的登录回调
    /// </summary>
    public class OAuthLoginWindow : PlatformLoginWindow
    {
        private readonly Func<ClientLoginModel, APIResult> _LoginCallback;

        public OAuthLoginWindow(string aUserName, Func<ClientLoginModel, APIResult> aLoginCallback)
            : base("账户登录", aUserName)
        {
            this._LoginCallback = aLoginCallback;
        }

        protected override APIResult Login(string aUserName, string aPassword)
        {
            APIResult _Result = new Pro.QH360API.Services.OAuthService().login(aUserName, aPassword, out var _Info, out string _Token);
            if (_Result.Status != ResultStatus.Success)
            {
                return _Result;
            }
            return this._LoginCallback(new ClientLoginModel() { accountinfo = _Info, access_token = _Token, login_name = aUserName, login_password = aPassword });
        }
    }

    /// <summary>
    /// 代理（管家）登录框：经 LoginHelper.ManagerLogin 登录，客户账户交给产品的回调（由它选择账户）
    /// </summary>
    public class ManagerLoginWindow : PlatformLoginWindow
    {
        private readonly bool _IsRelogin;
        private readonly Func<Window, ManagerLoginModel, APIResult> _LoginCallback;

        public ManagerLoginWindow(string aUserName, bool aIsRelogin, Func<Window, ManagerLoginModel, APIResult> aLoginCallback)
            : base("代理登录", aUserName)
        {
            this._IsRelogin = aIsRelogin;
            this._LoginCallback = aLoginCallback;
        }

        protected override APIResult Login(string aUserName, string aPassword)
        {
            APIResult _Result = LoginHelper.ManagerLogin(aUserName, aPassword, out var _LoginData);
            if (_Result.Status != ResultStatus.Success)
            {
                return _Result;
            }
            return this._LoginCallback(this, new ManagerLoginModel() { login_name = aUserName, login_password = aPassword, isRelogin = this._IsRelogin, customerList = _LoginData.customerList });
        }
    }
}
