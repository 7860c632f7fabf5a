/*
 * Wires the system menu's six buttons to their actions. Four open modal windows: change password,
 * purchase or renew, the about view and options. The other two call out to open an online contact
 * and to check for updates. Every handler wraps its work in a try block and logs any exception, so
 * a failing action does not propagate out of the click event.
 */
using Pro.EditorQH360Enterprise.Manager;
using Pro.EditorQH360Enterprise.ProSystem.About;
using Pro.EditorQH360Enterprise.Update;
using Pro.UtilHelper.Logs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Pro.EditorQH360Enterprise.ProSystem
{
    /// <summary>
    /// SystemMenu.xaml 的交互逻辑
    /// </summary>
    public partial class SystemMenu : UserControl
    {
        public SystemMenu()
        {
            InitializeComponent();

            this.Button_Option.Click += Button_Option_Click;
            this.Button_Update.Click += Button_Update_Click;
            this.Button_Online.Click += Button_Online_Click;
            this.Button_About.Click += Button_About_Click;
            this.Button_Purchase.Click += Button_Purchase_Click;
            this.Button_ChangePassword.Click += Button_ChangePassword_Click;
        }

        private void Button_ChangePassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog blocks this handler until the window closes; setting Owner beforehand
                // ties the dialog to MianManager.Main.
                ChangePassword cp = new ChangePassword();
                cp.Owner = MianManager.Main;
                cp.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }

        private void Button_Purchase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                new PurchaseOrRenew
                {
                    Owner = MianManager.Main
                }.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }

        private void Button_About_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UserManager.SoftAboutUs is read on each click, so the window shows whatever that
                // value holds at the moment the button is pressed.
                new AboutWindow(UserManager.SoftAboutUs)
                {
                    Owner = MianManager.Main
                }.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }

        private void Button_Online_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FileManager.OpenOfficerQQ();
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }
        private void Button_Update_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs synchronously inside the click handler; any exception it throws is caught
                // and logged here.
                UpdateManager.CheckUpdate();
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }

        private void Button_Option_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the other dialogs, this one is owned by Application.Current.MainWindow
                // rather than MianManager.Main, and it is centred on that owner.
                new OptionWindow
                {
                    Owner = Application.Current.MainWindow, // 指定父窗体  
                    WindowStartupLocation = WindowStartupLocation.CenterOwner // 窗体出现的位置：父窗体中间  
                }.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }
    }
}
