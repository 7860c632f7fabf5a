using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Pro.Launcher
{
    /// <summary>
    /// 登录等待窗口：显示时在后台执行登录，完成后关闭
    /// </summary>
    public class PlatLoading : Window
    {
        /// <summary>
        /// 登录结果
        /// </summary>
        public enum ELoginUserStatus
        {
            None,
            Success,
            Failure
        }

        /// <summary>登录结果</summary>
        public ELoginUserStatus Result { get; private set; }

        private readonly Func<object, ELoginUserStatus> _Login;

        public PlatLoading(Func<object, ELoginUserStatus> aLogin)
        {
            this._Login = aLogin;
            this.Result = ELoginUserStatus.None;
            this.Title = "登录";
            this.Width = 300;
            this.Height = 120;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Content = new TextBlock() { Text = "正在登录…", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            this.Loaded += this.PlatLoading_Loaded;
        }

        private async void PlatLoading_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Result = this._Login == null ? ELoginUserStatus.Failure : await Task.Run(() => this._Login(null));
            }
            catch (Exception)
            {
                this.Result = ELoginUserStatus.Failure;
            }
            this.Close();
        }
    }
}
