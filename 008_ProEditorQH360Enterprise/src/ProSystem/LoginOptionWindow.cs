/*
 * Edits login-time options: start with the computer, auto-login, remember password, proxy and a
 * security protocol code. The constructor only wires events. The Loaded handler replaces the empty
 * setting object with the stored one and fills the controls, and Submit copies the controls back
 * into that object and saves it through AppSystemConfig. Start-with-computer is read from, and
 * saved as, a shortcut in the user's Startup folder rather than the stored flag.
 */
using Pro.Common;
using Pro.Launcher;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Controls;
using Pro.EditorQH360Enterprise.Config;

namespace Pro.EditorQH360Enterprise.ProSystem
{
    /// <summary>
    /// LoginOptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginOptionWindow : Pro.ExControls.Windows.PopupWindow
    {
        /// <summary>
        /// Submit writes this object back, and Loaded swaps in the stored object, so fields without
        /// a control here are saved unchanged.
        /// </summary>
        AppBidSettingItem _appSetting;
        public LoginOptionWindow()
        {
            _appSetting = new AppBidSettingItem();
            this.InitializeComponent();
            this.Loaded += LoginOptionWindow_Loaded;
            this.Button_Submit.Click += Button_Submit_Click;
            this.Button_Cancel.Click += Button_Cancel_Click;
        }
        void Button_Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        void Button_Submit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                _appSetting.IsAutoSystemStart = CheckBox_AutoComputerStart.IsChecked.Value;
                // The shortcut changes before saving, so if a later step throws, the Startup
                // folder has changed while the stored setting has not.
                CreateShortcut(_appSetting.IsAutoSystemStart);
                _appSetting.IsAutoLogin = CheckBox_AutoLogin.IsChecked.Value;
            
                _appSetting.IsRememberPWD = CheckBox_RemeberPWD.IsChecked.Value;

                // Index 1 is the system-proxy entry added in Loaded; any other index, including -1
                // for no selection, means a direct connection.
                if (ComboBox_WebSet.SelectedIndex == 1)
                {
                    _appSetting.IsProxyOpen = true;
                }
                else
                {
                    _appSetting.IsProxyOpen = false;
                }
                // If no protocol item is selected, value is null and reading Key throws; the catch
                // logs it, nothing is saved and DialogResult stays unset, so the window remains
                // open.
                KeyValue value = ComboBox_SecurityProtocol.SelectedItem as KeyValue;
                _appSetting.SecurityProtocolType = MyConvert.ToInt(value.Key);
                AppSystemConfig.SetAppSetting(_appSetting);
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                Log.Print.Error("保存设置出现错误：", ex);
            }
        }
        /// <summary>
        /// True writes a shortcut named after ProductName that points to the running executable,
        /// with its base directory as working directory; false deletes it if present. Failures are
        /// logged and swallowed.
        /// </summary>
        private void CreateShortcut(bool value)
        {
            try
            {
                if (value)
                {
                    string shortcut = System.Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\" + ProductConfig.ProductName + ".lnk";
                    Pro.Common.Helper.FileHelper.ShortCutHelper helper = new Pro.Common.Helper.FileHelper.ShortCutHelper();
                    helper.Path = System.Windows.Forms.Application.ExecutablePath.ToString();
                    helper.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    helper.Arguments = "";
                    helper.Description = this.Title;
                    helper.Save(shortcut);
                }
                else
                {
                    string shortcut = System.Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\" + ProductConfig.ProductName + ".lnk";
                    if (File.Exists(shortcut))
                    {
                        File.Delete(shortcut);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("创建或删除开机启动快捷方式出现错误：", ex);
            }
        }
        /// <summary>
        /// 检查开机自动启动是否已经配置
        /// </summary>
        /// <returns></returns>
        private bool CheckAutoStart()
        {
            // The checkbox reflects this file test, so a shortcut removed outside the program
            // shows as unchecked on the next load.
            return File.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\" + ProductConfig.ProductName + ".lnk");
           
        }
        void LoginOptionWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                _appSetting = Pro.Launcher.AppSystemConfig.GetAppSetting();

                CheckBox_AutoComputerStart.IsChecked = CheckAutoStart();
                CheckBox_AutoLogin.IsChecked = _appSetting.IsAutoLogin;
                CheckBox_RemeberPWD.IsChecked = _appSetting.IsRememberPWD;

                List<KeyValue> proxyList = new List<KeyValue>();
                proxyList.Add(new KeyValue() { Key = 0, Value = "直连" });
                proxyList.Add(new KeyValue() { Key = 1, Value = "开启系统代理" });
                ComboBox_WebSet.ItemsSource = proxyList;
                ComboBox_WebSet.SelectedValuePath = "Key";
                ComboBox_WebSet.DisplayMemberPath = "Value";

                if (_appSetting.IsProxyOpen)
                {
                    ComboBox_WebSet.SelectedIndex = 1;
                }
                else
                {
                    ComboBox_WebSet.SelectedIndex = 0;
                }

                List<KeyValue> SecurityProtocolTypeList = new List<KeyValue>();
                // Keys are protocol codes, not positions: the default entry has key 3 but is
                // listed first, so selection is matched by key rather than by index.
                SecurityProtocolTypeList.Add(new KeyValue { Key = 3, Value = "系统默认" });
                SecurityProtocolTypeList.Add(new KeyValue { Key = 0, Value = "SSL 3.0" });
                SecurityProtocolTypeList.Add(new KeyValue { Key = 1, Value = "TLS 1.0" });
                SecurityProtocolTypeList.Add(new KeyValue { Key = 2, Value = "TLS 1.2" });
                ComboBox_SecurityProtocol.ItemsSource = SecurityProtocolTypeList;
                ComboBox_SecurityProtocol.SelectedValuePath = "Key";
                ComboBox_SecurityProtocol.DisplayMemberPath = "Value";
                // Matches by key, so a stored 2 selects the TLS 1.2 entry; if no key matches,
                // nothing is selected and Submit then throws at value.Key.
                foreach (var item in SecurityProtocolTypeList)
                {
                    if (MyConvert.ToInt(item.Key) == _appSetting.SecurityProtocolType)
                    {
                        ComboBox_SecurityProtocol.SelectedItem = item;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("加载设置出现错误：", ex);
            }
        }
    }
    /// <summary>
    /// Item type for both combo boxes: Key is the selected value, converted with MyConvert.ToInt on
    /// save, and Value is the shown text.
    /// </summary>
    public class KeyValue
    {
        public object Key { get; set; }
        public object Value { get; set; }
    }
}
