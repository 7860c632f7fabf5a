/*
 * Hosts the account list control and exposes internal methods that other code reaches through
 * MianManager.AccountModule to add, remove, refresh and restyle accounts. Init registers this
 * instance in MianManager and defers the first fill to the Loaded event, so the list is filled
 * from UserManager only once the control is shown. Each method wraps its single call to
 * mAccountControl in a try/catch that logs the exception and returns, so callers never see the
 * failure.
 */
using Privonex.MainSDK;
using Privonex.MainSDK.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Editor.Domain.CommEnum;
using Pro.EditorQH360Enterprise.Manager;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// ModuleAccount.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleAccount : UserControl
    {
        public ModuleAccount()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            try
            {
                // Registering in the constructor makes the module reachable before it is ever
                // loaded; if several instances are created, the last one registered wins.
                MianManager.AccountModule = this;
                // 仅当显示在GUI时执行
                this.Loaded += ModuleLoaded;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Guards ModuleLoaded because WPF raises Loaded again each time the control is re-added to
        /// the visual tree. Without it, accounts would be re-read and button visibility reset on
        /// every reattach.
        /// </summary>
        private bool hasLoaded;
        private void ModuleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!hasLoaded)
                {
                    hasLoaded = true;

                    mAccountControl.Visibility = Visibility.Visible;

                    // When user initialization did not succeed, the list is shown but disabled and
                    // never filled. The add-button checks below still run in both cases.
                    if (UserManager.InitResult.Status != EResutStatus.Success)
                    {
                        mAccountControl.IsEnabled = false;
                    }
                    else
                    {
                        mAccountControl.UpdateAccounts(UserManager.UserAccounts);
                    }

                    bool isShowAddAgentAccount = MianManager.ShowAddAgentAccountCheck();
                    bool isShowAddCustomerAccount = MianManager.ShowAddCustomerAccountCheck();

                    // These go through MianManager.AccountModule, which Init pointed at this
                    // control, so they normally reach ShowAddAgentAccount and
                    // ShowAddCustomerAccount on this same instance.
                    MianManager.AccountModule.ShowAddAgentAccount(isShowAddAgentAccount);
                    MianManager.AccountModule.ShowAddCustomerAccount(isShowAddCustomerAccount);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 增加账户
        /// </summary>
        internal void AddAccount(List<ResGetAccList> accounts)
        {
            try
            {
                // Hands the list to UpdateAccounts, the same call that ModuleLoaded uses for the
                // first fill.
                mAccountControl.UpdateAccounts(accounts);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }

        }

        internal void DeleteAccount(List<long> pids)
        {
            try
            {
                mAccountControl.RemoveAccounts(pids);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        internal void RefreshToken(ResGetAccList account)
        {
            try
            {
                mAccountControl.UpdateAccount(account);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 修改账户登录状态
        /// </summary>
        internal void ChangeAccountLoginStatus(long oid, EOnlineStatus onlineStatus)
        {
            try
            {
                // Identifies the account by its oid and passes the new online status to the list
                // control.
                mAccountControl.UpdateAccountStatus(oid, onlineStatus);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 展示增加客户账户
        /// </summary>
        internal void ShowAddCustomerAccount(bool isShowAddCustomerAccount)
        {
            try
            {
                mAccountControl.ModuleAddVisibility(isShowAddCustomerAccount);
            }
            catch (Exception ex)
            {
                Log.Print.Error("ShowAddCustomerAccount", ex);
            }
        }

        /// <summary>
        /// 展示增加代理账户
        /// </summary>
        internal void ShowAddAgentAccount(bool isShowAddAgentAccount)
        {
            try
            {
                mAccountControl.ModuleAgentVisibility(isShowAddAgentAccount);
            }
            catch (Exception ex)
            {
                Log.Print.Error("ShowAddCustomerAccount", ex);
            }
        }

        /// <summary>
        /// 打开账号管理
        /// </summary>
        internal void ShowAccountManger()
        {
            try
            {
                // Only forwards to MianManager; nothing in this control changes.
                MianManager.GotoAccountManage();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 付款完成后刷新权限信息栏
        /// </summary>
        internal void UpdateAccountCharge()
        {
            try
            {
                mAccountControl.UpdatePermissionStatus();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }
    }
}
