/*
 * Hosts the bidding control and connects it to the main shell. Construction hides the inner
 * control and registers this module and the main form with MianManager and SetMainManager. It then
 * builds the bidding permission from the login data and hands the user, accounts and permissions
 * to AppGlobal. Static delegates installed on MianManager route account additions, deletions,
 * status refreshes and token updates to AppGlobal, each through InvokeHelper.Invoke on the main
 * window. AppGlobal in turn gets a token updater pointing back to MianManager, plus
 * AccountCallBackHandler, which rechecks an account's login and returns fresh data.
 */
using Editor.Application;
using Editor.Domain.Common;
using Privonex.MainSDK;
using Privonex.MainSDK.Models;
using Privonex.MainSDK.Models.DetailPermission;
using Pro.BidQH360;
using Pro.BidQH360.AccountManager.AccountHandler;
using LoginResult = Pro.BidQH360.AccountManager.AccountHandler.LoginResult;
using Pro.BidQH360.Client.BidKeyword;
using Pro.BidQH360.Common;
using Pro.BidQH360.DAL.Local.SysData.Roles;
using Pro.Common;
using Pro.EditorQH360Enterprise.Config;
using Pro.EditorQH360Enterprise.Manager;
using Pro.PlatformQH360;
using Pro.QH360API.Model.Response;
using Pro.QH360API.Model.Response.AccountResponse;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// ModuleBidding.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleBidding : UserControl
    {
        public ModuleBidding()
        {
            InitializeComponent();
            Initialize();
        }
               
        private void Initialize()
        {
            try
            {
                // Stays collapsed until ModuleBidding_Loaded makes it visible on the first load.
                this.mControl.Visibility = Visibility.Collapsed;
                MianManager.BiddingModule = this;
                SetMainManager.MainForm = MianManager.Main;
                SetMainManager.mCenter = mControl;

                // Both start as empty objects, so SetIniEditor gets non-null values even when the
                // login data has no bidding entry or its details produce nothing.
                ResPermissions biddingPermission = new ResPermissions();
                PermissionBid permissionBid = new PermissionBid();
                if (UserManager.CurrrentPermission.ContainsKey(EProduct.Bidding))
                {
                    biddingPermission = UserManager.CurrrentPermission[EProduct.Bidding];
                    if(biddingPermission.Details != null)
                    {
                        // Details is turned into a string and parsed as JSON; when Details is
                        // null, the empty default from above is kept.
                        permissionBid = MyJson.Deserialize<PermissionBid>(biddingPermission.Details.ToString());
                    }
                    // A deserialization that yields null falls back to an empty PermissionBid and
                    // is logged.
                    if (permissionBid == null)
                    {
                        permissionBid = new PermissionBid();
                        Log.Print.Error("在登陆返回用户权限信息中，没有获取指定产品模块的权限值 " + EProduct.Bidding);
                    }
                }
                else 
                {
                    // With no bidding entry, the empty defaults are passed on and the absence is
                    // logged.
                    Log.Print.Error("在登陆返回用户权限信息中，没有获取指定产品模块的权限值 " + EProduct.Bidding);
                }

                AppGlobal.SetIniEditor(UserManager.CurrrentUser, UserManager.UserAccounts, biddingPermission, permissionBid);

                this.Loaded += ModuleBidding_Loaded;


                //第三方回调
                MianManager.D_Bidding_AddAccount = (obj) => { D_Bidding_AddAccount(obj); };
                // Each lambda forwards to the static method of the same purpose; the delete-check
                // and delete delegates return its bool so the caller learns the outcome.
                MianManager.D_Bidding_CheckDeleteAccount = (accountId) => { return D_Bidding_Check_DeleteAccount(accountId); };
                MianManager.D_Bidding_DeleteAccount = (accountIdList) => { return D_Bidding_DeleteAccount(accountIdList); };
                MianManager.D_Bidding_RefreshAccountInfo = (obj) => { D_Bidding_RefreshAccountInfo(obj); };
                MianManager.D_Bidding_RefreshToken = (accountid, token) => { D_Bidding_RefreshToken(accountid, token); };
                AppGlobal.ProductUserType = ProductConfig.ProductUserType;
                // A token change reported by AppGlobal is passed on to
                // MianManager.NotifyRefreshToken.
                AppGlobal.AccountTokenUpdater = (accountid, token) => { MianManager.NotifyRefreshToken(accountid,token); };
                AppGlobal.AccountCallBackHandler = AccountCallBackHandler;
            }
            catch (Exception ex)
            {
                Log.Print.Error("控件初始化失败", ex);
            }
        }

        /// <summary>
        /// Only the first Loaded event reveals mControl; later ones, raised when WPF re-attaches
        /// the control, do nothing.
        /// </summary>
        private bool LoadFirst = false;
        private void ModuleBidding_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!LoadFirst)
                {
                    LoadFirst = true;
                    this.mControl.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 添加账户
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static void D_Bidding_AddAccount(ResGetAccList obj)
        {
            // Does nothing unless the account data exists and its IsCloud flag equals 1; a value
            // of 0 or a missing QH360Data returns without adding.
            if (obj == null || obj.QH360Data == null || obj.QH360Data.IsCloud != 1) return;
            // The AppGlobal update runs through InvokeHelper.Invoke with the main window, as do
            // the other account delegates below.
            Editor.Domain.Common.InvokeHelper.Invoke(MianManager.Main, () =>
            {
                AppGlobal.AddAccount(obj);
            });
        }

        /// <summary>
        /// 刷新账户状态
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static void D_Bidding_RefreshAccountInfo(GetInfoType obj)
        {
            // A null refresh is dropped; otherwise the account with that uid gets the new status
            // and balance.
            if (obj == null) return;
            Editor.Domain.Common.InvokeHelper.Invoke(MianManager.Main, () =>
            {
                AppGlobal.UpdateAccount(obj.uid, obj.status, obj.balance);
            });
        }

        /// <summary>
        /// 更新账户token
        /// </summary>
        /// <param name="accountid"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public static void D_Bidding_RefreshToken(long accountid, string token)
        {
            // A null or empty token returns early, so it never reaches UpdateAccountToken.
            if (string.IsNullOrEmpty(token)) return;
            Editor.Domain.Common.InvokeHelper.Invoke(MianManager.Main, () =>
            {
                AppGlobal.UpdateAccountToken(accountid, token);
            });
        }

        /// <summary>
        /// 删除账户前的验证
        /// </summary>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public static bool D_Bidding_Check_DeleteAccount(long accountId)
        {
            // Ids of zero or below are refused without consulting AppGlobal; an id of 0 returns
            // false.
            if (accountId <= 0) return false;
            // Starts as false, and that is what is returned if the delegate has not set it by the
            // time Invoke returns.
            bool isSucessed = false;
            Editor.Domain.Common.InvokeHelper.Invoke(MianManager.Main, () =>
            {
                isSucessed = AppGlobal.DeletePreCheckAccount(accountId);
            });
            return isSucessed;
        }

        /// <summary>
        /// 删除账户
        /// </summary>
        /// <param name="accountIdList"></param>
        /// <returns></returns>
        public static bool D_Bidding_DeleteAccount(List<long> accountIdList)
        {
            // No id check happens here; the list goes straight to AppGlobal.DeleteAccount.
            bool isSucessed = false;
            Editor.Domain.Common.InvokeHelper.Invoke(MianManager.Main, () =>
            {
                isSucessed = AppGlobal.DeleteAccount(accountIdList);
            });
            return isSucessed;
        }


        /// <summary>
        /// Rechecks the login of callevent.AccountId. It reports Success with the account data only
        /// when the check gave Success or NonLogin and the returned account has the same positive
        /// id. Every other case gives Failed with no Data.
        /// </summary>
        public static LoginResult AccountCallBackHandler(AccountCallbackHandlerEvent callevent)
        {
            LoginResult result = new LoginResult();
            CheckLoginResult checkResult = LoginManager.CheckLoginStatus(callevent.AccountId, callevent.IsShow);
            // NonLogin is accepted alongside Success, so the returned data is inspected in both
            // cases.
            if (checkResult.ResultType == LoginResultType.Success || checkResult.ResultType == LoginResultType.NonLogin)
            {
                ResGetAccList loginInfo = checkResult.Data;
                if (loginInfo == null || loginInfo.AccID <= 0)//没有账户
                {
                    result.Status = ResultStaus.Failed;
                    return result;
                }
                else if (callevent.AccountId != loginInfo.AccID) //账户已经变更
                {
                    // A different id means the login now belongs to another account; for example,
                    // a request for 12 that gets data for 15 returns Failed.
                    result.Status = ResultStaus.Failed;
                    return result;
                }

                // Pushes the fresh access token into AppGlobal along the same path as other token
                // refreshes; an empty token is skipped.
                ModuleBidding.D_Bidding_RefreshToken(loginInfo.AccID, loginInfo.AccessToken);
                result.Data = loginInfo;
                result.Status = ResultStaus.Success;
                return result;
            }
            else
            {
                result.Status = ResultStaus.Failed;
                return result;
            }
        }
        
    }
}
