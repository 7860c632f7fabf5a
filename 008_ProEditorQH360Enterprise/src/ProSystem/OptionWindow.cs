/*
 * Full options dialog. The constructor loads the stored setting and the editor configuration and
 * shows them in checkboxes, radio buttons and two combo boxes; Submit saves both back and then
 * closes. Submit re-reads the stored setting, overlays the control values, and writes the result
 * to AppSystemConfig and to ProductConfig, whose in-memory copy SystemClosingTip reads.
 * Start-with-computer is kept as a shortcut in the Startup folder rather than taken from the
 * stored flag. Three extra buttons open the program, log and per-user data folders.
 */
using Pro.Common;
using Pro.Launcher;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows.Forms;
using Pro.EditorQH360Enterprise.Config;

namespace Pro.EditorQH360Enterprise.ProSystem
{
    /// <summary>
    /// OptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OptionWindow : Pro.ExControls.Windows.PopupWindow
    {
        /// <summary>
        /// Filled from the stored setting during construction and replaced again on Submit; only
        /// Submit's copy is saved.
        /// </summary>
        AppBidSettingItem _appSetting;
        public OptionWindow()
        {
            _appSetting = new AppBidSettingItem();
            
            this.InitializeComponent();
            try
            {
                _appSetting = Pro.Launcher.AppSystemConfig.GetAppSetting();

                CheckBox_AutoComputerStart.IsChecked = CheckAutoStart();
                CheckBox_AutoLogin.IsChecked = _appSetting.IsAutoLogin;
                CheckBox_AutoBid.IsChecked = _appSetting.IsAutoBidding;
               
                // The noExit and Exit radio buttons map to MinimizeValue and ExitValue;
                // SystemClosingTip edits the same pair.
                RadioButton_noExit.IsChecked = _appSetting.MinimizeValue;
                RadioButton_Exit.IsChecked = _appSetting.ExitValue;
                // Here the checkbox equals TipsValue, while SystemClosingTip shows its negation.
                CheckBox_IsTips.IsChecked = _appSetting.TipsValue;

               
                CheckBox_Log.IsChecked = _appSetting.IsRecordOperationLog;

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

                // Keys are protocol codes listed out of numeric order, so the loop below selects
                // by key; an unmatched stored code leaves nothing selected and Submit then throws
                // at value.Key.
                List<KeyValue> SecurityProtocolTypeList = new List<KeyValue>();
                SecurityProtocolTypeList.Add(new KeyValue { Key = 3, Value = "系统默认" });
                SecurityProtocolTypeList.Add(new KeyValue { Key = 0, Value = "SSL 3.0" });
                SecurityProtocolTypeList.Add(new KeyValue { Key = 1, Value = "TLS 1.0" });
                SecurityProtocolTypeList.Add(new KeyValue { Key = 2, Value = "TLS 1.2" });
                ComboBox_SecurityProtocol.ItemsSource = SecurityProtocolTypeList;
                ComboBox_SecurityProtocol.SelectedValuePath = "Key";
                ComboBox_SecurityProtocol.DisplayMemberPath = "Value";
                foreach (var item in SecurityProtocolTypeList)
                {
                    if (MyConvert.ToInt(item.Key) == _appSetting.SecurityProtocolType)
                    {
                        ComboBox_SecurityProtocol.SelectedItem = item;
                    }
                }


                // Handlers are attached inside the try after loading, so an exception in any
                // earlier step leaves Submit, Cancel and the folder buttons with no handler.
                this.Button_Submit.Click += new System.Windows.RoutedEventHandler(Button_Submit_Click);
                this.Button_Cancel.Click += new System.Windows.RoutedEventHandler(Button_Cancel_Click);
                this.Button_OpenDBPath.Click += new System.Windows.RoutedEventHandler(Button_OpenDBPath_Click);
                this.Button_OpenLog.Click += new System.Windows.RoutedEventHandler(Button_OpenLog_Click);
                this.Button_OpenProgramPath.Click += new System.Windows.RoutedEventHandler(Button_OpenProgramPath_Click);

                // Editor configuration is loaded here and saved first thing in Submit, separately
                // from the setting object.
                MyEditorSetting.LoadConfig();
            }
            catch (Exception ex)
            {
                Log.Print.Error("加载设置出现错误：", ex);
            }
        }

        void Button_OpenProgramPath_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Manager.FileManager.OpenFilePath(Manager.FileManager.ProgramPath);
        }

        void Button_OpenLog_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Manager.FileManager.OpenFilePath(Manager.FileManager.ProgramLogPath);
        }

        void Button_OpenDBPath_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Without a logged-in user there is no data folder to open, so the click does nothing.
            // For example, a base directory ending in App\ and user Id 7 gives App\UserData\7.
            if (Manager.UserManager.CurrrentUser != null)
            {
                             
                Manager.FileManager.OpenFilePath(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "UserData\\" + Manager.UserManager.CurrrentUser.Id));
            }
        }
        void Button_Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        
        void Button_Submit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Saved before the setting; if it throws, the catch skips all the setting updates
                // below and the window stays open.
                MyEditorSetting.SaveConfig();

                // Re-reads the stored setting so that fields this window does not edit keep any
                // changes made since construction.
                _appSetting = Pro.Launcher.AppSystemConfig.GetAppSetting();
                _appSetting.IsAutoSystemStart = CheckBox_AutoComputerStart.IsChecked.Value;
                // The shortcut changes before the setting is saved, so a later exception leaves
                // the Startup folder and the stored flag out of step.
                CreateShortcut(_appSetting.IsAutoSystemStart);
                _appSetting.IsAutoLogin = CheckBox_AutoLogin.IsChecked.Value;
                _appSetting.IsAutoBidding = CheckBox_AutoBid.IsChecked.Value;
                _appSetting.MinimizeValue = RadioButton_noExit.IsChecked.Value;
                _appSetting.ExitValue = RadioButton_Exit.IsChecked.Value;
                _appSetting.TipsValue = CheckBox_IsTips.IsChecked.Value;
                // Index 1 is the system-proxy entry; 0 or -1 means a direct connection.
                _appSetting.IsProxyOpen = ComboBox_WebSet.SelectedIndex == 1;
                _appSetting.IsRecordOperationLog = CheckBox_Log.IsChecked.Value;
                KeyValue value = ComboBox_SecurityProtocol.SelectedItem as KeyValue;
                _appSetting.SecurityProtocolType = MyConvert.ToInt(value.Key);
                AppSystemConfig.SetAppSetting(_appSetting);
                // Also updates ProductConfig's copy, which SystemClosingTip reads when it opens.
                ProductConfig.SetAppSetting(_appSetting);
                // Closes without setting DialogResult, so a ShowDialog caller gets false.
                this.Close();
            }
            catch (Exception ex)
            {
                Log.Print.Error("保存设置出现错误：", ex);
            }
        }
        /// <summary>
        /// Same as in LoginOptionWindow: true writes a ProductName shortcut to the running
        /// executable, false deletes it if present; errors are logged and swallowed.
        /// </summary>
        private void CreateShortcut(bool value)
        {
            try
            {
                if (value)
                {
                    string shortcut = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\" + ProductConfig.ProductName + ".lnk";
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
            // Auto-start is judged by whether the shortcut file exists, not by the stored
            // IsAutoSystemStart.
            return File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\" + ProductConfig.ProductName + ".lnk");
        }
    }
   
}
