/*
 * User control that registers itself with MianManager as the app-store module. The first time it
 * loads, it shows its inner app-store control. If the user manager's initialization result was not
 * a success, that control is shown but disabled. Registration happens in the constructor, and the
 * Loaded handler does the visibility work.
 */
using Editor.Application;
using Pro.Common;
using Pro.EditorQH360Enterprise.Manager;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// ModuleAppStore.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleAppStore : UserControl
    {
        public ModuleAppStore()
        {
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            try
            {
                MianManager.AppStoreModule = this;
                this.Loaded += ModuleLegal_Loaded;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// WPF raises Loaded each time the control enters the visual tree, so this flag lets only
        /// the first event run the setup.
        /// </summary>
        bool LoadFirst = false;
        private void ModuleLegal_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LoadFirst)
                {
                    LoadFirst = true;
                    this.mAppStoreControl.Visibility = Visibility.Visible;
                    if (UserManager.InitResult.Status != Privonex.MainSDK.EResutStatus.Success)
                    {
                        this.mAppStoreControl.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }
    }
}
