using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Privonex.MainSDK.Models;

namespace Pro.EditorQH360Enterprise.Update
{
    /// <summary>
    /// 更新窗口：显示当前与最新版本；有更新时下载版本记录所给的安装包（Soft_Config.url）到临时文件夹，
    /// 下载完成后 DialogResult 为 true，SaveFileName 为安装包、Install 为是否立即安装
    /// </summary>
    public class UpdateForm : Window
    {
        /// <summary>没有取到版本信息时的提示区</summary>
        public StackPanel Panel_Tip_Warning = new StackPanel();

        /// <summary>有新版本</summary>
        public bool IsUpdate { get; set; }

        /// <summary>当前版本低于最低可用版本，必须更新</summary>
        public bool IsFoceUpdate { get; set; }

        /// <summary>下载后立即安装</summary>
        public bool Install { get; private set; }

        /// <summary>下载的安装包</summary>
        public string SaveFileName { get; private set; }

        private readonly Soft_Config mConfig;
        private readonly TextBlock mMessage = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 8) };
        private readonly Button mUpdate = new Button() { Content = "立即更新", Padding = new Thickness(16, 4, 16, 4), Margin = new Thickness(0, 0, 8, 0) };
        private readonly Button mCancel = new Button() { Content = "关闭", Padding = new Thickness(16, 4, 16, 4) };

        public UpdateForm(Soft_Config aConfig, string aVersion)
        {
            mConfig = aConfig;
            Title = "检查更新";
            Width = 380;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;

            Panel_Tip_Warning.Children.Add(new TextBlock() { Text = "未能取得版本信息，请稍后重试。", TextWrapping = TextWrapping.Wrap });
            Panel_Tip_Warning.Visibility = aConfig == null ? Visibility.Visible : Visibility.Collapsed;

            mMessage.Text = "当前版本：" + aVersion + (aConfig == null ? "" : Environment.NewLine + "最新版本：" + aConfig.vc);
            StackPanel _Buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            _Buttons.Children.Add(mUpdate);
            _Buttons.Children.Add(mCancel);
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(16) };
            _Panel.Children.Add(Panel_Tip_Warning);
            _Panel.Children.Add(mMessage);
            _Panel.Children.Add(_Buttons);
            Content = _Panel;

            Loaded += (s, e) =>
            {
                mUpdate.Visibility = IsUpdate ? Visibility.Visible : Visibility.Collapsed;
                mCancel.IsEnabled = !IsFoceUpdate;
            };
            mUpdate.Click += Button_Update_Click;
            mCancel.Click += (s, e) => Close();
        }

        private async void Button_Update_Click(object sender, RoutedEventArgs e)
        {
            mUpdate.IsEnabled = false;
            mMessage.Text = "正在下载安装包...";
            string _File = await Task.Run(() => DownloadInstaller(mConfig, Path.Combine(Path.GetTempPath(), "Pro.EditorQH360Enterprise.Update")));
            if (string.IsNullOrEmpty(_File))
            {
                mMessage.Text = "下载安装包失败，请稍后重试。";
                mUpdate.IsEnabled = true;
                return;
            }
            SaveFileName = _File;
            Install = true;
            DialogResult = true;
        }

        /// <summary>
        /// 把版本记录所给的安装包下载到 aFolder，答出文件路径；没有地址或下载失败为 null
        /// </summary>
        public static string DownloadInstaller(Soft_Config aConfig, string aFolder)
        {
            try
            {
                if (aConfig == null || string.IsNullOrEmpty(aConfig.url))
                    return null;
                Uri _Uri = new Uri(aConfig.url);
                Directory.CreateDirectory(aFolder);
                string _File = Path.Combine(aFolder, Path.GetFileName(_Uri.LocalPath));
                using (HttpClient _Client = new HttpClient())
                using (Stream _Source = _Client.GetStreamAsync(_Uri).GetAwaiter().GetResult())
                using (FileStream _Target = File.Create(_File))
                {
                    _Source.CopyTo(_Target);
                }
                return _File;
            }
            catch (Exception ex)
            {
                Log.Print.Error("UpdateForm.DownloadInstaller", ex);
                return null;
            }
        }
    }
}
