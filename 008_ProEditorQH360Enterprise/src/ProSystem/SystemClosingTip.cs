/*
 * Small dialog that edits MinimizeValue, ExitValue and TipsValue. It reads them from
 * ProductConfig's in-memory copy and, on Sure, saves them to both AppSystemConfig and
 * ProductConfig.
 */
using Pro.Launcher;
using System;
using System.Windows.Controls;
using Pro.EditorQH360Enterprise.Config;

namespace Pro.EditorQH360Enterprise.ProSystem
{
    /// <summary>
    /// SystemClosingTip.xaml 的交互逻辑
    /// </summary>
    public partial class SystemClosingTip : Pro.ExControls.Windows.PopupWindow
    {
        public SystemClosingTip()
        {
            this.InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.noExit.IsChecked = ProductConfig.AppSetting.MinimizeValue;
            this.Exit.IsChecked = ProductConfig.AppSetting.ExitValue;
            // The checkbox shows the negation of TipsValue and Sure negates it back, so checking
            // it stores TipsValue as false.
            this.IsTips.IsChecked = !ProductConfig.AppSetting.TipsValue;

            this.Sure.Click += new System.Windows.RoutedEventHandler(Sure_Click);
            this.Cancel.Click += new System.Windows.RoutedEventHandler(Cancel_Click);
        }
        void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            this.DialogResult = false;
        }
        void Sure_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Starts from the stored setting so other fields are kept; only the three edited
                // values are replaced.
                AppBidSettingItem setting = AppSystemConfig.GetAppSetting();
                setting.TipsValue = !this.IsTips.IsChecked.Value;
                setting.ExitValue = this.Exit.IsChecked.Value;
                setting.MinimizeValue = this.noExit.IsChecked.Value;
                AppSystemConfig.SetAppSetting(setting);
                ProductConfig.SetAppSetting(setting);
                // On an exception DialogResult stays unset, so the dialog remains open after the
                // error is logged.
                this.DialogResult = true;

            }
            catch (Exception ex)
            {
                Log.Print.Error("保存设置出现错误：", ex);
            }
        }
    }
}
