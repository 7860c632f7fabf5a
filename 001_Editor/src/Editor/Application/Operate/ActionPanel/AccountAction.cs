using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.BLL.EditorDB;
using Pro.EditorShenmaEnterprise.ProSystem;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 账户页的操作栏：从平台更新账户信息、查看操作日志
    /// </summary>
    public class AccountAction : UserControl
    {
        public Button Button_Refresh { get; } = new Button() { Content = "更新账户信息", Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 4, 0) };

        public Button Button_OperationLog { get; } = new Button() { Content = "操作日志", Padding = new Thickness(8, 2, 8, 2) };

        public AccountAction()
        {
            StackPanel _Panel = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            _Panel.Children.Add(this.Button_Refresh);
            _Panel.Children.Add(this.Button_OperationLog);
            this.Content = _Panel;
        }
    }

    /// <summary>
    /// 账户操作栏的处理：更新账户信息后各页重新显示
    /// </summary>
    public class AccountActionHelper
    {
        private readonly AccountAction mControl;

        public AccountActionHelper(AccountAction aControl)
        {
            this.mControl = aControl;
            this.mControl.Button_Refresh.Click += this.Button_Refresh_Click;
            this.mControl.Button_OperationLog.Click += this.Button_OperationLog_Click;
        }

        private void Button_Refresh_Click(object sender, RoutedEventArgs e)
        {
            Domain.Common.DBKey _Key = MainManager.CurrentKey;
            if (_Key == null)
            {
                return;
            }
            this.mControl.IsEnabled = false;
            Task.Run(() =>
            {
                try
                {
                    BAccount.GetAccountInfo(Convert.ToInt64(_Key.Key));
                    MainManager.ToDisplayCenter(_Key);
                }
                catch (Exception ex)
                {
                    EditorLogger.Logger.Print.Error(ex);
                }
                this.mControl.Dispatcher.BeginInvoke(new Action(() => this.mControl.IsEnabled = true));
            });
        }

        private void Button_OperationLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainManager.CurrentKey != null)
                {
                    new OperationLogInterface(MainManager.CurrentKey) { Owner = Window.GetWindow(this.mControl) }.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
    }
}
