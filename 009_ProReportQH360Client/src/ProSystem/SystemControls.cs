using System.Windows;
using System.Windows.Controls;
using Pro.Launcher;
using Pro.ReportQH360Client.Config;

namespace Pro.ReportQH360Client.ProSystem
{
    /// <summary>
    /// 系统菜单：设置、切换账户、退出（后两者由主窗口处理）
    /// </summary>
    public class SystemMenu : UserControl
    {
        public Button Button_Option = new Button() { Content = "系统设置", Margin = new Thickness(4, 0, 0, 0) };

        public Button Button_Change = new Button() { Content = "切换账户", Margin = new Thickness(4, 0, 0, 0) };

        public Button Button_Exit = new Button() { Content = "退出", Margin = new Thickness(4, 0, 0, 0) };

        public SystemMenu()
        {
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
            StackPanel _Panel = new StackPanel() { Orientation = Orientation.Horizontal };
            _Panel.Children.Add(this.Button_Option);
            _Panel.Children.Add(this.Button_Change);
            _Panel.Children.Add(this.Button_Exit);
            this.Content = _Panel;
            this.Button_Option.Click += (s, e) => new OptionWindow() { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }
    }

    /// <summary>
    /// 关闭主窗口时的提示：最小化到托盘或退出
    /// </summary>
    public class SystemClosingTip : Window
    {
        public RadioButton noExit = new RadioButton() { Content = "最小化到托盘，不退出程序", IsChecked = true, Margin = new Thickness(0, 4, 0, 4) };

        public RadioButton Exit = new RadioButton() { Content = "退出程序", Margin = new Thickness(0, 4, 0, 4) };

        public SystemClosingTip()
        {
            this.Title = "提示";
            this.Width = 300;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Button _Ok = new Button() { Content = "确定", IsDefault = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            _Ok.Click += (s, e) => this.DialogResult = true;
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(16) };
            _Panel.Children.Add(this.noExit);
            _Panel.Children.Add(this.Exit);
            _Panel.Children.Add(_Ok);
            this.Content = _Panel;
        }
    }

    /// <summary>
    /// 系统设置：关闭时提示、关闭时最小化（写入 AppSystemConfig 的设置文件）
    /// </summary>
    public class OptionWindow : Window
    {
        public OptionWindow()
        {
            this.Title = "系统设置";
            this.Width = 300;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            AppBidSettingItem _Setting = ProductConfig.AppSetting;
            CheckBox _Tips = new CheckBox() { Content = "关闭时提示", IsChecked = _Setting.TipsValue, Margin = new Thickness(0, 4, 0, 4) };
            CheckBox _Minimize = new CheckBox() { Content = "关闭时最小化到托盘", IsChecked = _Setting.MinimizeValue, Margin = new Thickness(0, 4, 0, 4) };
            Button _Ok = new Button() { Content = "保存", IsDefault = true, Width = 80, HorizontalAlignment = HorizontalAlignment.Right };
            _Ok.Click += (s, e) =>
            {
                _Setting.TipsValue = _Tips.IsChecked == true;
                _Setting.MinimizeValue = _Minimize.IsChecked == true;
                AppSystemConfig.SetAppSetting(_Setting);
                this.DialogResult = true;
            };
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(16) };
            _Panel.Children.Add(_Tips);
            _Panel.Children.Add(_Minimize);
            _Panel.Children.Add(_Ok);
            this.Content = _Panel;
        }
    }
}
