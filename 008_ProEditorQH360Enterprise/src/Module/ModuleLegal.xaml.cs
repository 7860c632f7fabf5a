/*
 * User control that registers itself with MianManager as the legal module. The first time it
 * loads, it shows its inner legal control. If the user manager's initialization did not succeed,
 * that control is shown but disabled.
 */
using Pro.EditorQH360Enterprise.Manager;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Pro.ExControls.Windows;
using Editor.Application;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// ModuleLegal.xaml 的交互逻辑     
    /// </summary>
    public partial class ModuleLegal : UserControl
    {
        public ModuleLegal()
        {
            InitializeComponent();
            Initialize();
        }

        private void Initialize()
        {
            try
            {
                MianManager.LegalModule = this;
                this.Loaded += ModuleLegal_Loaded;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Set on the first Loaded event, so later loads, raised whenever WPF re-attaches the
        /// control, skip the setup.
        /// </summary>
        bool LoadFirst = false;
        private void ModuleLegal_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LoadFirst)
                {
                    LoadFirst = true;
                    this.mLegalControl.Visibility = Visibility.Visible;
                    // After a failed initialization the control stays visible; only IsEnabled is
                    // turned off.
                    if (UserManager.InitResult.Status != Privonex.MainSDK.EResutStatus.Success)
                    {
                        this.mLegalControl.IsEnabled = false;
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
