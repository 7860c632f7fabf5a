/*
 * Acts as a static hub linking the main window with the account, editor, report center, bidding,
 * app store and legal modules, through public static fields and delegate slots that each module
 * fills in. Account data lives in UserManager.UserAccounts. Login, relogin, reload and delete
 * operations read or change that list, then pass the result on to the module delegates;
 * D_AddAccount and D_RefreshToken wrap each delegate call so one failing module does not stop the
 * rest. Remote work goes through LoginManager, ServiceClient and the API service classes, and most
 * methods log exceptions and return null or false. Ad and permission checks read
 * UserManager.CurrrentPermission, then toggle ad panels or a backdrop on Main.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Pro.EditorQH360Enterprise.Module;
using Pro.EditorQH360Enterprise.Common;
using Pro.QH360API.Common;
using Editor.Domain.Common;
using System.Windows.Threading;
using Privonex.MainSDK;
using Privonex.MainSDK.Models;
using Editor.BLL.EditorUser;
using Editor.Domain;
using Editor.Domain.EditorDB;
using Report.Model.ReportDB;
using Pro.Common;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.PlatformQH360;
using Pro.EditorQH360Enterprise.Config;
using Privonex.MainSDK.Models.DetailPermission;
using Editor.Domain.CommEnum;
using Pro.QH360API.Model.Response.ReportResponse;
using Pro.EditorQH360Enterprise.Controls.Account;
using Pro.QH360API.Model.Response.AccountResponse;
using Privonex.AdSDK;
using Privonex.AdSDK.MyEnum;
using Pro.Common.Helper;
using ExAttachedProperty = Pro.Common.ExAttachedProperty;

namespace Pro.EditorQH360Enterprise.Manager
{
    /// <summary>
    /// Every member is static, so a field or delegate set by one module is seen by all of them.
    /// Each delegate stays null until its module assigns it, and the D_ delegates this class
    /// invokes are null-checked before each call.
    /// </summary>
    public class MianManager
    {
        #region 成员
        /// <summary>
        /// AppStore模块
        /// </summary>
        public static ModuleAppStore AppStoreModule = null;

        /// <summary>
        /// 证照模块
        /// </summary>
        public static ModuleLegal LegalModule = null;
        /// <summary>
        /// 账户管理模块
        /// </summary>
        public static ModuleAccount AccountModule = null;
        /// <summary>
        /// 出价中心模块
        /// </summary>
        public static ModuleBidding BiddingModule = null;
        /// <summary>
        /// 编辑器模块
        /// </summary>
        public static ModuleEditor EditorModule = null;

        /// <summary>
        /// 主界面
        /// </summary>
        public static MainWindow Main = null;

        /// <summary>
        /// 报表模块
        /// </summary>
        public static ModuleReportCenter ReportCenterModule = null;

        #region 代理

        /// <summary>
        /// 委托给竞价验证账户删除
        /// </summary>
        public static Func<long, bool> D_Bidding_CheckDeleteAccount;

        /// <summary>
        /// 委托给竞价删除账户
        /// </summary>
        public static Func<List<long>, bool> D_Bidding_DeleteAccount;

        /// <summary>
        /// 委托给编辑器验证账户删除
        /// </summary>
        public static Func<long, bool> D_Editor_CheckDeleteAccount;

        /// <summary>
        /// 委托给编辑器删除账户
        /// </summary>
        public static Func<List<long>, bool> D_Editor_DeleteAccount;

        /// <summary>
        /// 委托给报表中心验证账户删除
        /// </summary>
        public static Func<long, bool> D_ReportCenter_CheckDeleteAccount;

        /// <summary>
        /// 委托给报表中心删除账户
        /// </summary>
        public static Func<List<long>, bool> D_ReportCenter_DeleteAccount;

        /// <summary>
        /// 委托给账户部报表删除账户
        /// </summary>
        public static Func<Dictionary<string, List<long>>, bool> D_AccountRepot_DeleteAccount;

        /// <summary>
        /// 委托给竞价添加账户
        /// </summary>
        public static Action<ResGetAccList> D_Bidding_AddAccount;

        /// <summary>
        /// 委托给编辑器添加账户
        /// </summary>
        public static Action<List<ResGetAccList>> D_Editor_AddAccount;

        /// <summary>
        /// 委托给报表中心添加账户
        /// </summary>
        public static Action<List<ResGetAccList>> D_ReportCenter_AddAccount;

        /// <summary>
        /// 委托给竞价中心账户信息刷新
        /// </summary>
        public static Action<GetInfoType> D_Bidding_RefreshAccountInfo;

        /// <summary>
        /// 委托给出价中心刷新Token
        /// </summary>
        public static Action<long, string> D_Bidding_RefreshToken;

        /// <summary>
        /// 委托给编辑器刷新Token
        /// </summary>
        public static Action<long, string> D_Editor_RefreshToken;

        /// <summary>
        /// 委托给报表中心刷新Token
        /// </summary>
        public static Action<long, string> D_ReportCenter_RefreshToken;

        /// <summary>
        /// 委托给编辑器付款通知流程
        /// </summary>
        public static Action D_Editor_PaymentComplate;

        /// <summary>
        /// 委托给报表中心付款通知流程
        /// </summary>
        public static Action D_ReportCenter_PaymentComplate;
        
        /// <summary>
        /// 显示编辑器右侧广告
        /// </summary>
        public static Action<bool> ShowEditorRightAD;

        /// <summary>
        /// 显示报表中心右侧广告
        /// </summary>
        public static Action<bool> ShowReportRightAD;
        
        /// <summary>
        /// 显示编辑树型广告位
        /// </summary>
        public static Action<bool> ShowTreeAD;

        #endregion 代理
        /// <summary>
        /// 当前是否前端屏蔽
        /// </summary>
        static bool _IsCurrentBackground = false;
        #endregion 成员

        #region 通用属性

        /// <summary>
        /// 当前商品条款项
        /// </summary>
        public static Dictionary<int, Goods_Legal> GoodsLegals = new Dictionary<int, Goods_Legal>();

        /// <summary>
        /// 当前商品条款 关于价格、退款表是
        /// </summary>
        public static string LegalsAbout = string.Empty;

        /// <summary>
        /// AppStore数据
        /// </summary>
        public static ResultAppstor MApps = new ResultAppstor();

        /// <summary>
        /// 初始化商店
        /// </summary>
        public static Action InitStor = null;

        #endregion 通用属性

        #region 模块公用方法

        /// <summary>
        /// 发通知账户添加了
        /// </summary>
        /// <param name="a"></param>
        private static void D_AddAccount(List<ResGetAccList> a)
        {
            // Each module delegate runs in its own try block. An exception in one is logged, and
            // the remaining modules are still told about the new accounts.
            if (D_Editor_AddAccount != null)
            {
                try
                {
                    D_Editor_AddAccount(a);
                }
                catch (Exception ex)
                {
                    Log.Print.Error("编辑器添加账户方式报错！", ex);
                }
            }

            if (D_ReportCenter_AddAccount != null)
            {
                try
                {
                    D_ReportCenter_AddAccount(a);
                }
                catch (Exception ex)
                {
                    Log.Print.Error("报表中心添加账户方式报错！", ex);
                }
            }

            // Bidding takes one account per call, so the list is walked here. The try wraps the
            // whole loop, so a throw on one item also skips the later items for bidding only; the
            // editor and report center have already been notified.
            if (D_Bidding_AddAccount != null)
            {
                try
                {
                    foreach (ResGetAccList R in a)
                    {
                        D_Bidding_AddAccount(R);
                    }
                }
                catch (Exception ex)
                {
                    Log.Print.Error("竞价添加账户方式报错！", ex);
                }
            }
        }

        /// <summary>
        /// 发通知账户Token刷新了
        /// </summary>
        /// <param name="oData"></param>
        /// <param name="aToken"></param>
        public static void D_RefreshToken(Int64 oData, string aToken)
        {
            // Same isolation as D_AddAccount: the editor, the report center and bidding each get
            // the account id and its new token, in that order. A failure in one is logged and does
            // not block the next.
            if (D_Editor_RefreshToken != null)
            {
                try
                {
                    D_Editor_RefreshToken(oData, aToken);
                }
                catch (Exception ex)
                {
                    Log.Print.Error("编辑器刷新token报错！", ex);
                }
            }

            if (D_ReportCenter_RefreshToken != null)
            {
                try
                {
                    D_ReportCenter_RefreshToken(oData, aToken);
                }
                catch (Exception ex)
                {
                    Log.Print.Error("报表中心刷新token报错！", ex);
                }
            }

            if (D_Bidding_RefreshToken != null)
            {
                try
                {
                    D_Bidding_RefreshToken(oData, aToken);
                }
                catch (Exception ex)
                {
                    Log.Print.Error("竞价刷新token报错！", ex);
                }
            }
        }

        #endregion 模块公用方法

        #region 模块直接访问使用的方法

        /// <summary>
        /// 获得账户信息通过OID
        /// </summary>
        /// <param name="aOID"></param>
        /// <returns></returns>
        public static ResGetAccList GetAccountByOID(long aOID)
        {
            try
            {
                if (UserManager.UserAccounts != null)
                {
                    // Returns the first account whose AccID matches. The result is null when the
                    // list is not loaded, when nothing matches, or when the lookup throws, so
                    // callers must handle null.
                    return UserManager.UserAccounts.Find(a =>
                    {
                        return a.AccID == aOID;
                    });
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取账户列表
        /// </summary>
        /// <returns></returns>
        public static List<ResGetAccList> GetAccountList()
        {
            try
            {
                // Hands back the shared UserManager list itself, not a new list, so a caller that
                // adds or removes items changes the account list every other method here searches.
                return UserManager.UserAccounts;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获得用户的指定产品权限
        /// </summary>
        /// <returns></returns>
        public static ResPermissions GetPermission(EProduct aProduct)
        {
            try
            {
                ResPermissions aResult = null;

                // When no permissions are loaded, or the product has no entry, TryGetValue leaves
                // aResult null. A null return therefore means either no permission data at all or
                // no entry for that product.
                if (UserManager.CurrrentPermission != null)
                {
                    UserManager.CurrrentPermission.TryGetValue(aProduct, out aResult);
                }
                return aResult;
            }
            catch (Exception ex)
            {
                Log.Print.Error("获得当前用户权限报错！", ex);
                return null;
            }
        }

        /// <summary>
        /// 获取当前用户信息
        /// </summary>
        /// <returns></returns>
        internal static ResGetInfo GetUserInfo()
        {
            return UserManager.CurrrentUser;
        }

        /// <summary>
        /// 获取微信的二维码
        /// </summary>
        /// <param name="aKey"></param>
        /// <returns></returns>
        public static BitmapImage GetWeixinCode(string aKey)
        {
            try
            {
                // Any exception from the lookup, such as an unknown key, is logged and turned into
                // null, so callers see a missing code as null rather than an exception.
                return UserManager.CurrntWeixinCode[aKey];
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 刷新账户权限
        /// </summary>
        public static void RefreshPermission()
        {
            try
            {
                // Reloads permissions into UserManager. The ad and permission checks further down
                // read CurrrentPermission, so they reflect new rights only after this has run.
                UserManager.InitPermissions();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 重新加载账户
        /// </summary>
        /// <param name="aIDList"></param>
        internal static void ReloadAccount(List<long> aIDList,bool aIsDelay)
        {
            try
            {
                // With aIsDelay set, the refresh runs on a thread-pool thread and this method
                // returns at once. Otherwise each account is refreshed on the caller's thread,
                // which then waits for the login check and the remote info call of every id in
                // turn.
                if (aIsDelay)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(o =>
                    {
                        try
                        {
                            // Ids not present in UserManager.UserAccounts are skipped;
                            // ReloadByDelay repeats the same lookup itself before doing any work.
                            foreach (long item in aIDList)
                            {
                                if (UserManager.UserAccounts.Find(a =>
                                {
                                    return a.AccID == item;
                                }) != null)
                                {
                                    //账户异步延迟刷新
                                    ReloadByDelay(item);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions on the pool thread have to be caught inside the work
                            // item, because the outer try only covers queueing it and cannot see
                            // later failures.
                            Log.Print.Error("延迟刷新账户出现异常！", ex);
                        }
                    });
                }
                else
                {
                    foreach (long item in aIDList)
                    {
                        if (UserManager.UserAccounts.Find(a =>
                        {
                            return a.AccID == item;
                        }) != null)
                        {
                            ReloadByDelay(item);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Refreshes one stored account. It checks the login status; for a usable session it pulls
        /// account info from the remote API, copies it into the stored entry and refreshes the
        /// token in the account module. Otherwise it marks the account as TokenExpire.
        /// </summary>
        internal static void ReloadByDelay(long a)
        {
            try
            {
                ResGetAccList _UserAccount = UserManager.UserAccounts.Find(s =>
                {
                    return s.AccID == a;
                });

                if (_UserAccount != null)
                {
                    CheckLoginResult ClentLoginStatus = LoginManager.CheckLoginStatus(_UserAccount.AccID, false);

                    // TokenError is treated like Success here: the info call is still tried and
                    // the account module's token refresh still runs. Only the other result types
                    // lead to the TokenExpire status.
                    if (ClentLoginStatus.ResultType == LoginResultType.Success ||
                        ClentLoginStatus.ResultType == LoginResultType.TokenError)
                    {
                        var _UserInfo = GetAccountInfo(_UserAccount);

                        // A null result or a non-success status skips the field copy and the
                        // bidding notice, but RefreshToken below still runs with the account as it
                        // was.
                        if (_UserInfo != null && _UserInfo.Status == ResultStatus.Success)
                        {
                            // The payload is parsed as JSON from Data.ToString(). The fields
                            // copied next match those in NotifyGetInfo, so a field added to one
                            // place has to be added to the other as well.
                            GetInfoType _Info = Pro.Common.MyJson.Deserialize<GetInfoType>(_UserInfo.Data.ToString());
                            _UserAccount.QH360Data.CompanyName = _Info.companyName;
                            _UserAccount.QH360Data.Industry1 = _Info.industry1;
                            _UserAccount.QH360Data.Industry2 = _Info.industry2;
                            _UserAccount.QH360Data.Budget = _Info.budget;
                            _UserAccount.QH360Data.MvBudget = _Info.mvBudget;
                            _UserAccount.QH360Data.AppBudget = _Info.appBudget;
                            _UserAccount.QH360Data.OnlineStatus = _Info.status;
                            _UserAccount.QH360Data.Balance = _Info.balance;
                            // Quota comes from QuotaRemain on the result wrapper, not from the
                            // parsed payload.
                            _UserAccount.QH360Data.Quota = _UserInfo.QuotaRemain;
                            _UserAccount.QH360Data.IsMedical = _Info.isMedical;
                            // AccID is overwritten with the uid from the reply. Accounts are found
                            // by AccID everywhere in this class, so a different uid changes how
                            // this entry is found afterwards.
                            _UserAccount.AccID = _Info.uid;
                            _UserAccount.AccName = _Info.userName;

                            if(D_Bidding_RefreshAccountInfo != null)
                            {
                                D_Bidding_RefreshAccountInfo(_Info);
                            }
                        }

                        // Runs after the fields are updated, so the account module works with the
                        // refreshed account data.
                        AccountModule.RefreshToken(_UserAccount);
                    }
                    else
                    {
                        // A session that failed the check is not refreshed; the account module is
                        // only told to show it as TokenExpire.
                        AccountModule.ChangeAccountLoginStatus(_UserAccount.AccID, EOnlineStatus.TokenExpire);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 刷新账户信息
        /// </summary>
        internal static void RefreshAccountInfo()
        {
            try
            {
                // Reloads the signed-in user's info into UserManager. Errors are logged and not
                // rethrown.
                UserManager.InitUserInfo();
            }
            catch( Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 重新载入用户的账户（云端与本地），交给账户列表和各模块
        /// </summary>
        internal static void ReloadAccountList()
        {
            try
            {
                UserManager.InitAccounts();
                // A separate list is built after InitAccounts, so the account module and the other
                // modules iterate a snapshot that later additions or removals in
                // UserManager.UserAccounts do not alter. The account objects in it are still the
                // shared ones.
                List<ResGetAccList> _Accounts = new List<ResGetAccList>(UserManager.UserAccounts);
                if (AccountModule != null)
                {
                    // The account module receives the snapshot first. D_AddAccount then hands the
                    // same list to the editor, the report center and bidding.
                    Editor.Domain.Common.InvokeHelper.Invoke(AccountModule, () => AccountModule.AddAccount(_Accounts));
                }
                D_AddAccount(_Accounts);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 刷新账户编辑器查询条件
        /// </summary>
        internal static void RefreshAccountConfigParamentor()
        {
            try
            {
                // Only raises NeedReload on the account control; nothing is reloaded here. While
                // the module or its control has not been created yet, the call does nothing.
                if (AccountModule != null &&
                    AccountModule.mAccountControl != null)
                {
                    AccountModule.mAccountControl.NeedReload = true;
                }
            }
            catch(Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 打开客服QQ聊天
        /// </summary>
        internal static void OpenSupport()
        {
            // Has no try block, so a failure inside OpenFileHelper reaches the caller.
            OpenFileHelper.OpenOfficerQQ();
        }

        #endregion 模块直接访问使用的方法

        #region 代理调用的方法

        /// <summary>
        /// 接收首次获得的账户信息
        /// </summary>
        /// <param name="aAPIResult"></param>
        public static void NotifyGetInfo(APIResult aAPIResult)
        {
            try
            {
                // Only a non-null, successful result is processed. Parsing and the update run on a
                // thread-pool thread, so this method returns before the account has changed.
                if(aAPIResult != null &&
                    aAPIResult.Status == ResultStatus.Success)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(o =>
                    {
                        try
                        {
                            GetInfoType _Info = Pro.Common.MyJson.Deserialize<GetInfoType>(aAPIResult.Data.ToString());

                            // The stored account is matched by the uid inside the payload, not by
                            // an id from the caller. When no stored account has that uid, the info
                            // is dropped without any notice.
                            ResGetAccList _UserAccount = UserManager.UserAccounts.Find(a =>
                            {
                                return a.AccID == _Info.uid;
                            });

                            if (_UserAccount != null)
                            {
                                _UserAccount.QH360Data.CompanyName = _Info.companyName;
                                _UserAccount.QH360Data.Industry1 = _Info.industry1;
                                _UserAccount.QH360Data.Industry2 = _Info.industry2;
                                _UserAccount.QH360Data.Budget = _Info.budget;
                                _UserAccount.QH360Data.MvBudget = _Info.mvBudget;
                                _UserAccount.QH360Data.AppBudget = _Info.appBudget;
                                _UserAccount.QH360Data.OnlineStatus = _Info.status;
                                _UserAccount.QH360Data.Balance = _Info.balance;
                                // Quota is taken from QuotaRemain on the API result, as in
                                // ReloadByDelay, not from the parsed payload.
                                _UserAccount.QH360Data.Quota = aAPIResult.QuotaRemain;
                                _UserAccount.QH360Data.IsMedical = _Info.isMedical;
                                _UserAccount.AccID = _Info.uid;
                                _UserAccount.AccName = _Info.userName;

                                // The token refresh and the bidding info refresh happen only when
                                // a matching account was found above.
                                if (AccountModule != null)
                                {
                                    AccountModule.RefreshToken(_UserAccount);
                                }

                                if (D_Bidding_RefreshAccountInfo != null)
                                {
                                    D_Bidding_RefreshAccountInfo(_Info);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches failures on the pool thread, such as a payload that does not
                            // parse; the outer try has already returned by then.
                            Log.Print.Error("处理账户信息时出现异常！", ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("通知获得账户信息时出现异常！", ex);
            }
        }

        /// <summary>
        /// 发通知Token刷新了
        /// </summary>
        /// <param name="aAID"></param>
        /// <param name="aToken"></param>
        public static void NotifyRefreshToken(long aAID, string aToken)
        {
            try
            {
                // Hands the new token to LoginManager.SyncNotification. The module delegates are
                // not called from this method.
                LoginManager.SyncNotification(aAID, aToken);
            }
            catch (Exception ex)
            {
                Log.Print.Error("通知刷新token时出现异常！", ex);
            }
        }

        /// <summary>
        /// 转到账户选择区域
        /// </summary>
        public static void GotoAccountManage()
        {
            try
            {
                // Calls the main window's account button handler with a null sender and null args,
                // so the main window behaves as if the account button had been clicked.
                Editor.Domain.Common.InvokeHelper.Invoke(Main, () =>
                {
                    Main.Button_Account_Click(null, null);
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        #endregion 代理调用的方法

        #region 账户操作

        /// <summary>
        ///  重试登录账户
        /// </summary>
        /// <param name="aID"></param>
        /// <returns></returns>
        internal static ResGetAccList RetryLoginAccount(long aID)
        {
            try
            {
                var _ExistModel = UserManager.UserAccounts.Find(a =>
                {
                    return a.AccID == aID;
                });

                // An id not in the local account list gives null with no login attempt.
                if (_ExistModel == null)
                    return null;

                // An account with no PA_Name is logged in again as a client account. One with a
                // PA_Name is logged in again through its agent, which returns the agent's whole
                // client list.
                if (string.IsNullOrEmpty(_ExistModel.PA_Name))
                {
                    return ToReloginAccount(_ExistModel.AccID);
                }
                else
                {
                    ResGetAccList aAccount = null;

                    //重新登录
                    List<ResGetAccList> aAgentList = ToReloginAgent(_ExistModel.AccID);
                    if (aAgentList != null &&
                        aAgentList.Count > 0)
                    {
                        // Only the entry with the same AccID is returned. Null comes back when the
                        // agent login fails, returns an empty list, or no longer contains this
                        // account.
                        aAccount = aAgentList.Find(n => { return n.AccID == _ExistModel.AccID; });
                    }
                    return aAccount;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("切换代理账户异常！", ex);
                return null;
            }
        }

        /// <summary>
        /// 代理登录
        /// </summary>
        /// <param name="aUserName">代理账户账户的名称</param>
        /// <returns>账户登录结果</returns>
        public static List<ResGetAccList> ToLoginAgent(string aUserName, bool aIsRelogin)
        {
            try
            {
                List<ResGetAccList> aAccList = null;

                // ManagerLogin fills aAccList with the agent's client accounts. On failure nothing
                // is tracked or passed to the modules, and null is returned.
                LoginResult _LoginResult = LoginManager.ManagerLogin(aUserName, aIsRelogin, out aAccList);

                if (!_LoginResult.Result)
                {
                    return null;
                }

                // The tracking click is recorded only after a successful login.
                TrackingManager.Click(EModuleCode.Account, 9, "切换代理", EDepth.Branch, "");

                // Modules receive the accounts before the token round below, so each module has
                // been handed an account before a token for that account reaches it.
                D_AddAccount(aAccList);

                //全部发通知Token刷新了
                foreach (var aData in aAccList)
                {
                    // Each account's token goes out in its own D_RefreshToken call. Three accounts
                    // mean three rounds, each reaching the editor, the report center and bidding.
                    D_RefreshToken(aData.AccID, aData.AccessToken);
                }

                return aAccList;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 代理登录ID
        /// </summary>
        /// <param name="aID">代理账户的ID</param>
        /// <returns>代理账户的客户账户账户登录结果</returns>
        public static List<ResGetAccList> ToReloginAgent(Int64 aID)
        {
            try
            {
                var _ExistModel = UserManager.UserAccounts.Find(a =>
                {
                    return a.AccID == aID;
                });

                // An id not in the local account list gives null with no login attempt.
                if (_ExistModel == null)
                    return null;
                string aUserName = "";
                if (!string.IsNullOrEmpty(_ExistModel.PA_Name))
                {
                    aUserName = _ExistModel.PA_Name;
                }
                else
                {
                    aUserName = _ExistModel.PA_Name;
                }

                // Logs in again by agent name with aIsRelogin set, so ToLoginAgent also passes the
                // refreshed accounts and tokens to every module.
                return ToLoginAgent(aUserName, true);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// 客户账户登录
        /// </summary>
        /// <param name="name">账户账户的名称</param>
        /// <returns>账户登录结果</returns>
        public static ResGetAccList ToLoginAccount(string name,int aIsCloud)
        {
            try
            {
                ResGetAccList aResult;
                // ClientLogin fills aResult only on success. Every failure path below returns
                // null, so callers see null for any failed login.
                LoginResult _LoginResult = LoginManager.ClientLogin(name, aIsCloud, out aResult);

                if (!_LoginResult.Result)
                {
                    // Result code 10007 opens a limit window instead of showing the message text.
                    // A VAS product user type gets AccountCountLimit; any other type gets
                    // AgentAccountCountLimit. Both are modeless and centred on Main, so the method
                    // returns null without waiting for them to close.
                    if (_LoginResult.Code == 10007)
                    {
                        if (Config.ProductConfig.ProductUserType == EProductUserType.VAS)
                        {
                            Window aWindow = new AccountCountLimit(UserManager.CurrrentUser);
                            aWindow.Owner = Main;
                            aWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            aWindow.Show();
                        }
                        else
                        {
                            Window aWindow = new AgentAccountCountLimit(UserManager.CurrrentUser);
                            aWindow.Owner = Main;
                            aWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            aWindow.Show();
                        }
                    }
                    else
                    {
                        // Other failures show the server message only when it is not empty; an
                        // empty message fails silently.
                        if (!string.IsNullOrEmpty(_LoginResult.Message))
                        {
                            Pro.ExControls.Windows.MessageDialog.Show(_LoginResult.Message);
                        }
                    }
                    return null;
                }

                TrackingManager.Click(EModuleCode.Account, 8, "切换账户", EDepth.Branch, "");

                // The single account is wrapped in a list because D_AddAccount takes a list.
                // Bidding still receives it through its one-account delegate.
                D_AddAccount(new List<ResGetAccList>(){ aResult });

                D_RefreshToken(aResult.AccID,aResult.AccessToken);

                return aResult;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 客户账户重新登录
        /// </summary>
        /// <param name="aID">账户账户的ID</param>
        /// <returns>账户登录结果</returns>
        public static ResGetAccList ToReloginAccount(Int64 aID)
        {
            try
            {
                var _ExistModel = UserManager.UserAccounts.Find(a =>
                {
                    return a.AccID == aID;
                });

                // An id not in the local account list gives null with no login attempt.
                if (_ExistModel == null)
                    return null;
                string name = "";
                // The login name prefers LName and falls back to AccName when LName is null or
                // empty. For example, an empty LName with AccName set logs in by AccName. The
                // stored IsCloud flag is passed through unchanged.
                if (!string.IsNullOrEmpty(_ExistModel.LName))
                {
                    name = _ExistModel.LName;
                }
                else
                {
                    name = _ExistModel.AccName;
                }

                return ToLoginAccount(name, _ExistModel.QH360Data.IsCloud);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 删除账户
        /// </summary>
        /// <param name="aIDList"></param>
        /// <returns></returns>
        public static List<DeleteResult> ToDeleteAccount(List<Int64> aIDList)
        {
            // Only rejected ids get an entry in the result. Ids that pass the checks and are
            // deleted on the server get none, so an empty list after a normal run means every
            // requested id was removed.
            List<DeleteResult> aResultList = new List<DeleteResult>();

            List<Int64> _NeedDeleteList = new List<long>();

            Dictionary<string, List<Int64>> aGroupByLoginName = new Dictionary<string, List<long>>();

            // Accepted ids are also grouped by agent name, with "所有账户" holding every accepted id
            // and accounts with no PA_Name grouped under "无". For example, ids 1 and 2 under agent
            // A and id 3 with no agent give {"所有账户":[1,2,3], "A":[1,2], "无":[3]}.
            aGroupByLoginName["所有账户"] = new List<long>();

            try
            {
                foreach (Int64 aID in aIDList)
                {
                    DeleteResult _Result = new DeleteResult();
                    _Result.Result = false;
                    _Result.AccountID = aID;
                    var _ExistModel = UserManager.UserAccounts.Find(a =>
                    {
                        return a.AccID == aID;
                    });

                    // An id missing from the local list is reported as failed, and the loop moves
                    // on to the next id.
                    if (_ExistModel == null)
                    {
                        _Result.Result = false;
                        _Result.Message = "未找到名称或已被删除，APIServerNameNull";
                        aResultList.Add(_Result);
                        continue;
                    }

                    // ToDeleteCheck asks bidding, the editor and the report center in turn. Its
                    // DeleteResult replaces the one built above, and the first refusal becomes
                    // this id's entry.
                    _Result = ToDeleteCheck(_ExistModel.AccID);

                    if (!_Result.Result)
                    {
                        aResultList.Add(_Result);
                        continue;
                    }

                    _NeedDeleteList.Add(aID);

                    string aGroupKey = _ExistModel.PA_Name;

                    if (string.IsNullOrEmpty(aGroupKey))
                    {
                        aGroupKey = "无";
                    }

                    if (!aGroupByLoginName.ContainsKey(aGroupKey))
                    {
                        aGroupByLoginName[aGroupKey] = new List<long>();
                    }
                    aGroupByLoginName[aGroupKey].Add(aID);
                    aGroupByLoginName["所有账户"].Add(aID);
                }


                // When nothing passed the checks, the server is not called and only the rejection
                // entries are returned.
                if( _NeedDeleteList == null || _NeedDeleteList.Count == 0)
                {
                    return aResultList;
                }

                string aErrorMessage = "";

                // One server call covers every accepted id. If it fails, each of them gets a
                // failure entry with the server's message, and no module or local user data is
                // touched.
                if (!DataToServer(_NeedDeleteList, out aErrorMessage))
                {
                    foreach (Int64 aID in _NeedDeleteList)
                    {
                        DeleteResult _Result = new DeleteResult();
                        _Result.Result = false;
                        _Result.AccountID = aID;
                        _Result.Message = aErrorMessage;
                        aResultList.Add(_Result);
                    }
                    return aResultList;
                }

                // Modules are told only after the server delete has succeeded and the ids have
                // left the local list, in the order editor, report center, bidding. The boolean
                // returned by each delete delegate is not read.
                NewParallel.SerialInvoke(new Action[] { () =>
                {
                    if (D_Editor_DeleteAccount != null)
                    {
                        D_Editor_DeleteAccount(_NeedDeleteList);
                    }
                }, () =>
                {
                    if (D_ReportCenter_DeleteAccount != null)
                    {
                        D_ReportCenter_DeleteAccount(_NeedDeleteList); 
                    }
                },()=>
                {
                    if(D_Bidding_DeleteAccount != null)
                    {
                        D_Bidding_DeleteAccount(_NeedDeleteList);
                    }
                } });

                // Local user data for the ids is removed after the modules have been told; the
                // account module then drops the ids from its own list.
                BUser.DeleteUserData(_NeedDeleteList);

                if (AccountModule != null)
                {
                    AccountModule.DeleteAccount(_NeedDeleteList);
                }

                return aResultList;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return aResultList;
            }
        }

        /// <summary>
        /// 账户删除检查
        /// </summary>
        /// <param name="aID"></param>
        /// <returns></returns>
        public static DeleteResult ToDeleteCheck(Int64 aID)
        {
            // The result starts as a refusal, so every early exit, including the catch, reports
            // false together with a message.
            DeleteResult _Result = new DeleteResult();
            _Result.Result = false;
            _Result.AccountID = aID;

            try
            {
                var _ExistModel = UserManager.UserAccounts.Find(a =>
                {
                    return a.AccID == aID;
                });

                if (_ExistModel == null)
                {
                    _Result.Result = false;
                    _Result.Message = "未找到名称或已被删除，APIServerNameNull";
                    return _Result;
                }

                // The checks run in the order bidding, editor, report center. A missing delegate
                // counts as no objection, and the first false stops the chain with that module's
                // message.
                if (D_Bidding_CheckDeleteAccount != null)
                {
                    _Result.Result = D_Bidding_CheckDeleteAccount(_ExistModel.AccID);
                    if (!_Result.Result)
                    {
                        _Result.Message = "账户正被竞价使用！";
                        return _Result;
                    }
                }

                if (D_Editor_CheckDeleteAccount != null)
                {
                    _Result.Result = D_Editor_CheckDeleteAccount(_ExistModel.AccID);
                    if (!_Result.Result)
                    {
                        _Result.Message = "账户正被编辑器使用！";
                        return _Result;
                    }
                }

                if (D_ReportCenter_CheckDeleteAccount != null)
                {
                    _Result.Result = D_ReportCenter_CheckDeleteAccount(_ExistModel.AccID);
                    if (!_Result.Result)
                    {
                        _Result.Message = "账户正被报表中心使用！";
                        return _Result;
                    }
                }

                // Reached only when every registered module agreed, or when no module is
                // registered at all.
                _Result.Result = true;

                return _Result;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                _Result.Result = false;
                _Result.Message = ex.Message;
                return _Result;
            }
        }

        /// <summary>
        /// 在服务器删除账户
        /// </summary>
        /// <param name="aID"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        static bool DataToServer(List<long> aID, out string error)
        {
            error = "";

            try
            {
                // A null or empty list counts as success and makes no server call.
                if (aID == null || aID.Count == 0)
                    return true;

                var Result = ServiceClient.DeleteAccount(new UserAccDeletes()
                {
                    AccIds = aID,
                    Platform = EPlatform.Office,
                    PT = Pro.EditorQH360Enterprise.Config.ProductConfig.ExecProductType,
                });

                // A non-success header returns the server's Desc as the error and leaves the local
                // state unchanged.
                if (Result.Header.Status != EResutStatus.Success)
                {
                    error = Result.Header.Desc;
                    return false;
                }

                // After the server delete, user info is reloaded and the ids are removed from the
                // in-memory list, so later lookups by AccID no longer find them.
                UserManager.InitUserInfo();

                if (UserManager.UserAccounts != null)
                {
                    UserManager.UserAccounts.RemoveAll(c =>
                    {
                        return aID.Contains(c.AccID);
                    });
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Print.Error(e);
                error = e.Message;
                return false;
            }
        }

        #endregion 账户操作

        #region 与360的10个特定接口交互

        /// <summary>
        /// 获得账户信息
        /// </summary>
        /// <param name="aAccount"></param>
        /// <returns></returns>
        public static APIResult GetAccountInfo(ResGetAccList aAccount)
        {
            try
            {
                // The auth header is built from the account's id and stored token. The object
                // parsed by getInfo is discarded; callers parse Data from the returned APIResult
                // themselves, as ReloadByDelay does.
                APIAuthHeader aHeader = new APIAuthHeader(aAccount.AccID, aAccount.AccessToken, "");
                if (aHeader == null)
                    return null;
                var aService = new Pro.QH360API.Services.AccountService(aHeader);

                GetInfoType aObj = null;
                return aService.getInfo(out aObj);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取账户报表数据
        /// </summary>
        /// <param name="aAccount">账户数据</param>
        /// <param name="aStartDate"></param>
        /// <param name="aEndDate"></param>
        /// <param name="aDeviceType"></param>
        /// <returns></returns>
        public static List<MAccountRpt> GetAccountReport(ResGetAccList aAccount, DateTime aStartDate,
            DateTime aEndDate, EDeviceType aDeviceType = EDeviceType.All)
        {
            try
            {
                var Result = new APIResult();

                var aHeader = new APIAuthHeader(aAccount.AccID, aAccount.AccessToken, "");
                if (aHeader == null)
                    return null;
                var aService = new Pro.QH360API.Services.ReportService(aHeader);
                var aParam = new Pro.QH360API.Model.Request.ReportRequest.AccountDailyType();
                // Both dates are sent as yyyy-MM-dd, so any time of day in the arguments is
                // dropped.
                aParam.startDate = aStartDate.ToString("yyyy-MM-dd");
                aParam.endDate = aEndDate.ToString("yyyy-MM-dd");
                // Each EDeviceType maps to the ReportDeviceType with the same name. Any value not
                // listed falls back to All.
                switch (aDeviceType)
                {
                    case EDeviceType.PC:
                        aParam.type = ReportDeviceType.PC.ToString();
                        break;
                    case EDeviceType.Mobile:
                        aParam.type = ReportDeviceType.Mobile.ToString();
                        break;
                    case EDeviceType.All:
                        aParam.type = ReportDeviceType.All.ToString();
                        break;
                    default:
                        aParam.type = ReportDeviceType.All.ToString();
                        break;
                }

                AccountDailyType aResponse;
                Result = aService.accountDaily(aParam, out aResponse);

                // Null is returned both for a failed call and for a successful call with no daily
                // rows, so callers cannot tell these cases apart from the return value alone.
                if (Result.Status == ResultStatus.Success &&
                    aResponse != null &&
                    aResponse.dailyList != null &&
                    aResponse.dailyList.Count > 0)
                {
                    var aList = new List<MAccountRpt>();
                    foreach (var aOnlyData in aResponse.dailyList)
                    {
                        var aRptModel = new MAccountRpt();
                        aRptModel.RDate = aOnlyData.date;
                        aRptModel.RImpression = aOnlyData.views;
                        aRptModel.RClick = aOnlyData.clicks;
                        aRptModel.RCost = aOnlyData.totalCost;
                        // CTR is clicks divided by views, scaled by MyTools.CtrMultiples and
                        // truncated to Int64. Taking a multiplier of 10000 for the example, 5
                        // clicks on 200 views give 0.025 × 10000 = 250. Zero clicks or zero views
                        // give 0, which also avoids dividing by zero.
                        if (aOnlyData.clicks == 0 || aOnlyData.views == 0)
                        {
                            aRptModel.RCtr = 0;
                        }
                        else
                        {
                            aRptModel.RCtr = (Int64)((aOnlyData.clicks / (double)aOnlyData.views) * MyTools.CtrMultiples);
                        }
                        // CPC is totalCost divided by clicks, set to 0 when either is zero so
                        // there is no division by zero. For example, a cost of 300 over 4 clicks
                        // gives 75.
                        if (aOnlyData.clicks == 0 || aOnlyData.totalCost == 0)
                        {
                            aRptModel.RCpc = 0;
                        }
                        else
                        {
                            aRptModel.RCpc = aOnlyData.totalCost / aOnlyData.clicks;
                        }
                        aList.Add(aRptModel);
                    }
                    return aList;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return null;
            }
        }

        #endregion 与360的10个特定接口交互

        #region 广告操作

        /// <summary>
        /// 显示开屏广告
        /// </summary>
        public static void ShowOpenScreenADCheck()
        {
            try
            {
                // The open-screen ad is shown by default. It is suppressed only when the edit
                // product's permission details are a PermissionQH360Edit with HAD true.
                bool _IsNeedShowAD = true;

                ResPermissions _QH360Permission = null;

                if (UserManager.CurrrentPermission.ContainsKey(Config.ProductConfig.EditType))
                {
                    _QH360Permission = UserManager.CurrrentPermission[Config.ProductConfig.EditType];
                }

                if (_QH360Permission != null)
                {
                    var _QH360EditPermission = _QH360Permission.Details as PermissionQH360Edit;

                    if (_QH360EditPermission != null &&
                        _QH360EditPermission.HAD == true)
                    {
                        _IsNeedShowAD = false;
                    }
                }

                if (_IsNeedShowAD)
                {
                    // The ad window is built through InvokeHelper with Main as the target. Its
                    // callbacks wire the backdrop: ShowADAll runs once the ad is initialised, and
                    // HideADAll runs once it has closed.
                    Editor.Domain.Common.InvokeHelper.Invoke(Main, () =>
                    {
                        try
                        {
                            //显示广告条
                            var aADWindow = new Privonex.AdSDK.AdWindow()
                            {
                                Owner = Application.Current.MainWindow,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                AdDisplayID = 101001003,
                                AdWidth = 680,
                                AdHeight = 550,
                                AdClickCallback = OpenScreenADClick,
                                AdClosingCallback = OpenScreenADClosing,
                                AdClosedCallback = HideADAll,
                                AdInitedCallback = ShowADAll
                            };

                            aADWindow.ToShowAdWindow();
                        }
                        catch (Exception ex)
                        {
                            Log.Print.Error("显示开屏广告出现异常！", ex);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("开屏广告通知报错！", ex);
            }
        }

        /// <summary>
        /// 广告初始化后设置蒙版
        /// </summary>
        static void ShowADAll()
        {
            try
            {
                // SetMainBackground records whether it switched the backdrop on, so HideADAll
                // later clears only a backdrop that this ad set.
                SetMainBackground();
            }
            catch (Exception ex)
            {
                Log.Print.Error("显示所有广告异常！", ex);
            }
        }

        /// <summary>
        /// 广告关闭后恢复蒙版
        /// </summary>
        static void HideADAll()
        {
            try
            {
                RestoreMainBackground();
            }
            catch (Exception ex)
            {
                Log.Print.Error("隐藏所有广告异常！", ex);
            }
        }

        /// <summary>
        /// Always lets the ad window close.
        /// </summary>
        static EActionResult OpenScreenADClosing(Privonex.AdSDK.Model.Response.Res_Ad_Conf conf, Privonex.AdSDK.Model.Response.Res_Ad_Get data)
        {
            return EActionResult.OK;
        }

        static EActionResult OpenScreenADClick(Privonex.AdSDK.Model.Response.Res_Ad_Conf conf, Privonex.AdSDK.Model.Response.Res_Ad_Get data)
        {
            try
            {
                // The click is tracked before the action is examined, so every click is counted,
                // even one that ends as Failed.
                TrackingManager.Click(EModuleCode.eBidder, 177, "开屏广告点击", EDepth.Branch, "");
                EActionResult aEActionResult = EActionResult.Failed;

                // Only action 2 is handled; any other action returns Failed.
                switch (data.action)
                {
                    case 2:
                        {
                            // When CheckPayment passes, the payment window opens, and the click is
                            // reported to ad stats with OK only if ShowPaymentWindow returns true.
                            // Otherwise a web page opens through the shell, and the result stays
                            // Failed.
                            if (PaymentManager.CheckPayment())
                            {
                                if (PaymentManager.ShowPaymentWindow("开屏广告点击"))
                                {
                                    Privonex.AdSDK.AdOperate.Stats(conf, data, Privonex.AdSDK.MyEnum.EStatsType.CLICK);
                                    aEActionResult = EActionResult.OK;
                                }
                            }
                            else
                            {
                                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://bid.360.cn/?ppm=@bidqh360.client.start.minalog|start") { UseShellExecute = true });
                            }
                        }
                        break;
                    default:
                        aEActionResult = EActionResult.Failed;
                        break;
                }

                return aEActionResult;
            }
            catch (Exception ex)
            {
                Log.Print.Error("广告点击异常！", ex);
                return EActionResult.Failed;
            }
        }

        /// <summary>
        /// 显示右侧广告
        /// </summary>
        public static void ShowRightADCheck()
        {
            try
            {
                // Same pattern as the open-screen check, keyed on ISRAD: the editor's right ad
                // shows unless that flag is true. ShowEditorRightAD has to be assigned before this
                // runs; if it is null the call throws and the exception is logged.
                bool _IsNeedShowAD = true;

                ResPermissions _QH360EditPermission = null;

                if (UserManager.CurrrentPermission.ContainsKey(Pro.EditorQH360Enterprise.Config.ProductConfig.EditType))
                {
                    _QH360EditPermission = UserManager.CurrrentPermission[Pro.EditorQH360Enterprise.Config.ProductConfig.EditType];
                }

                if (_QH360EditPermission != null)
                {
                    var _QH360Permission = _QH360EditPermission.Details as PermissionQH360Edit;
                    if (_QH360Permission != null &&
                        _QH360Permission.ISRAD == true)
                    {
                        _IsNeedShowAD = false;
                    }
                }

                ShowEditorRightAD(_IsNeedShowAD);
            }
            catch (Exception ex)
            {
                Log.Print.Error("右侧广告通知报错！", ex);
            }
        }

        /// <summary>
        /// 显示树型广告
        /// </summary>
        public static void ShowTreeADCheck()
        {
             try
             {
                 // Same pattern keyed on ADT for the tree ad. ShowTreeAD has to be assigned before
                 // this runs; if it is null the call throws and the exception is logged.
                 bool _IsNeedShowAD = true;

                 ResPermissions _QH360EditPermission = null;

                 if (UserManager.CurrrentPermission.ContainsKey(Pro.EditorQH360Enterprise.Config.ProductConfig.EditType))
                 {
                     _QH360EditPermission = UserManager.CurrrentPermission[Pro.EditorQH360Enterprise.Config.ProductConfig.EditType];
                 }

                 if (_QH360EditPermission != null)
                 {
                     var _QH360Permission = _QH360EditPermission.Details as PermissionQH360Edit;
                     if (_QH360Permission != null &&
                         _QH360Permission.ADT == true)
                     {
                         _IsNeedShowAD = false;
                     }
                 }

                 ShowTreeAD(_IsNeedShowAD);
             }
             catch (Exception ex)
             {
                 Log.Print.Error("树型广告通知报错！", ex);
             }
        }

        /// <summary>
        /// 显示报表中心右侧广告
        /// </summary>
        public static void ShowReportRightADCheck()
        {
            try
            {
                // Reads the report product's details as PermissionQH360Report and passes the flag
                // to ShowReportRightAD, which has to be assigned already.
                bool _IsNeedShowAD = false;

                ResPermissions _QH360ReportPermission = null;

                if (UserManager.CurrrentPermission.ContainsKey(EProduct.QH360Report))
                {
                    _QH360ReportPermission = UserManager.CurrrentPermission[EProduct.QH360Report];
                }

                if (_QH360ReportPermission != null)
                {
                    var _QH360Permission = _QH360ReportPermission.Details as PermissionQH360Report;
                    if (_QH360Permission != null &&
                        _QH360Permission.ISRAD == true)
                    {
                        _IsNeedShowAD = false;
                    }
                }

                ShowReportRightAD(_IsNeedShowAD);
            }
            catch (Exception ex)
            {
                Log.Print.Error("报表中心右侧广告通知报错！", ex);
            }
        }

        #endregion 广告操作

        #region 权限控制

        /// <summary>
        /// 验证是否可以显示新增代理账户按钮
        /// </summary>
        /// <returns></returns>
        public static bool ShowAddAgentAccountCheck()
        {
            try
            {
                // Defaults to hidden. The agent button shows only when the edit product's details
                // are a PermissionQH360Edit with AddAgent true; a missing entry, another detail
                // type or an exception all give false.
                ResPermissions _QH360EditPermission = null;

                if (UserManager.CurrrentPermission.ContainsKey(Pro.EditorQH360Enterprise.Config.ProductConfig.EditType))
                {
                    _QH360EditPermission = UserManager.CurrrentPermission[Pro.EditorQH360Enterprise.Config.ProductConfig.EditType];
                }

                bool _IsShow = false;

                if (_QH360EditPermission == null)
                {
                    _IsShow = false;
                }
                else
                {
                    var _QH360Permission = _QH360EditPermission.Details as PermissionQH360Edit;
                    if (_QH360Permission != null &&
                        _QH360Permission.AddAgent == true)
                    {
                        _IsShow = true;
                    }
                }

                return _IsShow;
            }
            catch (Exception ex)
            {
                Log.Print.Error("增加代理权限验证异常！", ex);
                return false;
            }
        }

        /// <summary>
        /// 验证是否可以显示新增账户按钮
        /// </summary>
        /// <returns></returns>
        public static bool ShowAddCustomerAccountCheck()
        {
            try
            {
                // Same rule as ShowAddAgentAccountCheck, keyed on AddCustomer: the button shows
                // only for a PermissionQH360Edit detail with that flag true.
                ResPermissions _QH360EditPermission = null;

                if (UserManager.CurrrentPermission.ContainsKey(Pro.EditorQH360Enterprise.Config.ProductConfig.EditType))
                {
                    _QH360EditPermission = UserManager.CurrrentPermission[Pro.EditorQH360Enterprise.Config.ProductConfig.EditType];
                }

                bool _IsShow = false;

                if (_QH360EditPermission == null)
                {
                    _IsShow = false;
                }
                else
                {
                    var _QH360Permission = _QH360EditPermission.Details as PermissionQH360Edit;
                    if (_QH360Permission != null &&
                        _QH360Permission.AddCustomer == true)
                    {
                        _IsShow = true;
                    }
                }

                return _IsShow;
            }
            catch (Exception ex)
            {
                Log.Print.Error("增加账户权限验证异常！", ex);
                return false;
            }
        }

        #endregion 权限控制

        #region 付款

        /// <summary>
        /// 付款成功通知
        /// </summary>
        public static void PaymentComplate()
        {
            try
            {
                // Tells the editor, calls UpdateAccountCharge on the account module, then runs the
                // right and tree ad checks again. Those checks read CurrrentPermission, so they
                // can hide the ads only once the permissions have been refreshed.
                if (D_Editor_PaymentComplate != null)
                {
                    D_Editor_PaymentComplate();
                }

                // AccountModule has to be set here. If it is null, the call throws and the two ad
                // checks below are skipped as well.
                AccountModule.UpdateAccountCharge();

                ShowRightADCheck();

                ShowTreeADCheck();
            }
            catch (Exception ex)
            {
                Log.Print.Error("成功付款后通知账户变化异常！", ex);
            }
        }

        #endregion 付款

        #region 蒙版
        /// <summary>
        /// 广告显示前设置主界面蒙版
        /// </summary>
        static void SetMainBackground()
        {
             // Turns the backdrop on only when it is off and records that in _IsCurrentBackground.
             // If something else had already turned it on, the flag stays false and
             // RestoreMainBackground leaves it on.
             if(!ExAttachedProperty.ExWindow.GetIsBackground(Main))
             {
                 ExAttachedProperty.ExWindow.SetIsBackground(Main, true);
                 _IsCurrentBackground = true;
             }
        }

        /// <summary>
        /// 广告关闭后恢复主界面蒙版
        /// </summary>
        static void RestoreMainBackground()
        {
            // Clears the backdrop only when SetMainBackground turned it on, then resets the flag
            // so a second call does nothing.
            if (_IsCurrentBackground)
            {
                ExAttachedProperty.ExWindow.SetIsBackground(Main, false);

                _IsCurrentBackground = false;
            }
        }

        #endregion
    }
}
