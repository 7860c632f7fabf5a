/*
 * Sets up the embedded editor. Init registers this module in MianManager, copies product and
 * permission settings from ProductConfig and UserManager into EditorConfig, and wires callbacks in
 * both directions. AccountManager delegates let the editor call host account, payment and login
 * code, while MianManager delegates let the host notify the editor. The editor control stays
 * hidden until the first Loaded event, when it is shown and then disabled if user initialization
 * failed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Editor.BLL.Factory;
using Editor.Domain.Config;
using Pro.EditorQH360Enterprise.Config;
using Pro.EditorQH360Enterprise.Manager;
using Pro.EditorQH360Enterprise.Common;
using EditorMainManager = Editor.Application.Manager.MainManager;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// ModuleEditor.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleEditor : UserControl
    {
        public ModuleEditor()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            try
            {
                //系统模块赋值
                MianManager.EditorModule = this;
                //Editor隐藏时不执行
                mControl.Visibility = Visibility.Hidden;
                this.Loaded += EditorLoaded;

                //本系统初始化设置
                EditorConfig.ProductUserType = ProductConfig.ProductUserType;

                // The permission is looked up by the current edit type. An exception here, or
                // anywhere in this block, skips every assignment after it, because they all share
                // one catch that only logs.
                EditorConfig.ProductPermission = UserManager.CurrrentPermission[ProductConfig.EditType];
                EditorConfig.LogonWayType = ProductConfig.LogonWayType;
                EditorConfig.ProductType = ProductConfig.ExecProductType;
                EditorConfig.EditType = ProductConfig.EditType;

                //编辑器内账号操作回调
                AccountManager.GetAccountByID = MianManager.GetAccountByOID;
                AccountManager.GetAccountList = MianManager.GetAccountList;
                AccountManager.GotoAccountManage = MianManager.GotoAccountManage;
                AccountManager.AccountRelogin = MianManager.RetryLoginAccount;
                AccountManager.RefreshPermission = MianManager.RefreshPermission;
                AccountManager.GetPermission = MianManager.GetPermission;
                //展示支付窗口
                AccountManager.ShowPaymentWindow = PaymentManager.ShowPaymentWindow;
                //权限不足支付
                AccountManager.ShowPermissionDenied = PaymentManager.ShowPermissionDenied;
                //显示已过期
                AccountManager.ShowExpiredWindow = PaymentManager.ShowExpiredWindow;
                AccountManager.ShowLeft7DaysWindow = PaymentManager.ShowLeft7DaysWindow;

                AccountManager.NotifyGetInfo = MianManager.NotifyGetInfo;
                AccountManager.RefreshUserInfo = MianManager.RefreshAccountInfo;
                AccountManager.GetUserInfo = MianManager.GetUserInfo;
                //刷新账号列表
                AccountManager.ReloadAccountList = MianManager.ReloadAccountList;

                //登录检查
                AccountManager.CheckClientLoginStatus = LoginManager.CheckLoginStatus;

                AccountManager.CheckClientBanedStatus = LoginManager.CheckBanedStatus;

                AccountManager.GetLoginStatus = LoginManager.GetLoginStatus;

                //添加QQ群
                AccountManager.OpenOfficerQQ = OpenFileHelper.OpenOfficerQQ;
                //编辑器账户回调
                MianManager.D_Editor_AddAccount = EditorMainManager.F_Editor_AddAccount;
                // Like the line above, these assign the editor's MainManager functions to
                // MianManager's delegates, so host-side account changes, deletion checks and
                // completed payments reach the editor.
                MianManager.D_Editor_RefreshToken = EditorMainManager.F_Editor_RefreshToken;
                MianManager.D_Editor_CheckDeleteAccount = EditorMainManager.F_Editor_CheckDeleteAccount;
                MianManager.D_Editor_DeleteAccount = EditorMainManager.F_Editor_DeleteAccount;
                MianManager.D_Editor_PaymentComplate = EditorMainManager.F_Editor_PaymentComplate;
                //高级设置是否开启
                MianManager.ShowTreeAD += EditorMainManager.ShowAdvancedTreeAD;
                // Events are subscribed with +=, so they add to any existing handlers, whereas the
                // delegate assignments above replace whatever was set before.
                MianManager.ShowEditorRightAD += EditorMainManager.ShowAdvancedRightAD;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Guards against WPF raising Loaded again when the control is re-added to the visual tree,
        /// so the visibility change and the enabled check run once.
        /// </summary>
        private bool hasLoaded = false;
        private void EditorLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!this.hasLoaded)
                {
                    this.hasLoaded = true;
                    mControl.Visibility = Visibility.Visible;
                    if (UserManager.InitResult.Status != Privonex.MainSDK.EResutStatus.Success)
                    {
                        mControl.IsEnabled = false;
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
