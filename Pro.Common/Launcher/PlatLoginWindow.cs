using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;

namespace Pro.Launcher
{
    /// <summary>
    /// 平台登录窗口：用户名和密码经 Privonex 登录（UserService.Login），成功后交给产品的登录回调
    /// </summary>
    public class PlatLoginWindow : Window
    {
        /// <summary>记住密码</summary>
        public CheckBox CheckBox_RememberPwd = new CheckBox() { Content = "记住密码", Margin = new Thickness(0, 0, 12, 0) };

        /// <summary>自动登录</summary>
        public CheckBox CheckBox_AutoLogin = new CheckBox() { Content = "自动登录" };

        /// <summary>登录前的更新检查</summary>
        public Func<object> mLoginUpdateCallback;

        /// <summary>登录结果（未登录时为 Warn）</summary>
        public Result<ResGetInfo> ReturnResult { get; private set; }

        private readonly EProduct _Product;
        private readonly EProductUserType _UserType;
        private readonly Func<ResGetInfo, Result<ResGetInfo>> _LoginCallback;
        private readonly TextBox _UserName = new TextBox() { Margin = new Thickness(0, 4, 0, 8) };
        private readonly PasswordBox _Password = new PasswordBox() { Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBlock _Message = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) };
        private readonly ContentControl _OptionMenu = new ContentControl();
        private readonly Button _Login = new Button() { Content = "登录", IsDefault = true, Padding = new Thickness(16, 4, 16, 4), Margin = new Thickness(0, 8, 0, 0) };

        public PlatLoginWindow(EProduct aProduct, EProductUserType aUserType, Func<ResGetInfo, Result<ResGetInfo>> aLoginCallback)
        {
            this._Product = aProduct;
            this._UserType = aUserType;
            this._LoginCallback = aLoginCallback;
            this.ReturnResult = new Result<ResGetInfo>() { Status = EResutStatus.Warn };

            this.Title = "登录";
            this.Width = 360;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            StackPanel _Options = new StackPanel() { Orientation = Orientation.Horizontal };
            _Options.Children.Add(this.CheckBox_RememberPwd);
            _Options.Children.Add(this.CheckBox_AutoLogin);

            StackPanel _Panel = new StackPanel() { Margin = new Thickness(16) };
            _Panel.Children.Add(this._OptionMenu);
            _Panel.Children.Add(new TextBlock() { Text = "用户名 / 手机号" });
            _Panel.Children.Add(this._UserName);
            _Panel.Children.Add(new TextBlock() { Text = "密码" });
            _Panel.Children.Add(this._Password);
            _Panel.Children.Add(_Options);
            _Panel.Children.Add(this._Login);
            _Panel.Children.Add(this._Message);
            this.Content = _Panel;

            this._Login.Click += this.Button_Login_Click;
        }

        /// <summary>
        /// 设置选项菜单
        /// </summary>
        public void SetOptionMenu(UserControl aMenu)
        {
            this._OptionMenu.Content = aMenu;
        }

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
                if (this.mLoginUpdateCallback != null)
                {
                    this.mLoginUpdateCallback();
                }

                Result<ResGetInfo> _Result = await Task.Run(() =>
                {
                    Result<ResGetInfo> _Logon = new UserService().Login(_Name, _Pwd);
                    if (_Logon.Status == EResutStatus.Success && this._LoginCallback != null)
                    {
                        _Logon = this._LoginCallback(_Logon.Body);
                    }
                    return _Logon;
                });

                this.ReturnResult = _Result;
                if (_Result.Status == EResutStatus.Success)
                {
                    this.DialogResult = true;
                    return;
                }
                this._Message.Text = _Result.GetFirstErroMsg();
            }
            catch (Exception ex)
            {
                this.ReturnResult = new Result<ResGetInfo>();
                this.ReturnResult.SetErro(EResutStatus.Error, 0, ex.Message);
                this._Message.Text = ex.Message;
            }
            this._Login.IsEnabled = true;
        }
    }

    /// <summary>
    /// 管理员登录窗口：与平台登录相同的登录方式
    /// </summary>
    public class PlatManagerLogin : PlatLoginWindow
    {
        public PlatManagerLogin(EProduct aProduct, EProductUserType aUserType, Func<ResGetInfo, Result<ResGetInfo>> aLoginCallback)
            : base(aProduct, aUserType, aLoginCallback)
        {
        }
    }
}
