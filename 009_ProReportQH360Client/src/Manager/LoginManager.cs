/*
 * Tracks and restores login state for the accounts held in UserManager.UserAccounts.
 * CheckLoginStatus is the entry point. It picks a lock object for the account, and inside that
 * lock it tries four things in order: the cached status in _LoginResultDic, a token probe against
 * the account API, a token refresh through AccountService.DianjingTokens, and finally a modal
 * login window. The window calls back into ClientLogin or OfflineLogin depending on IsCloud, and
 * the outer ClientLogin merges the returned account into UserManager.UserAccounts. Fresh tokens
 * from login or refresh go through SyncNotification, which stores the token, marks the account
 * logged in and passes it to MianManager.D_RefreshToken.
 */
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using Pro.Common;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.ReportQH360Client.Config;
using Pro.PlatformQH360;
using Pro.PlatformQH360.LoginWindow;
using static Report.Model.Log.MyLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows;


namespace Pro.ReportQH360Client.Manager
{
    public class LoginManager
    {
        /// <summary>
        /// Cached login outcome per account ID. True means the token was confirmed or refreshed,
        /// false means it was missing or rejected, and an absent key means unknown, which makes
        /// CheckLoginStatus probe the server again.
        /// </summary>
        static ConcurrentDictionary<long, bool> _LoginResultDic = new ConcurrentDictionary<long, bool>();

        /// <summary>
        /// Returns the cached outcome, or null when the ID has no entry yet. An exception is logged
        /// and reported as false, so callers treat it as "not logged in" rather than "unknown".
        /// </summary>
        public static bool? GetLoginStatus(long aID)
        {
            try
            {
                if (_LoginResultDic.ContainsKey(aID))
                {
                    return _LoginResultDic[aID];
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Overwrites any earlier value for the ID, so the last writer wins. The lock on the
        /// dictionary is taken only here, so readers in GetLoginStatus never wait on it.
        /// </summary>
        public static void SetLoginStatus(long aID,bool aResult)
        {
            try
            {
                lock (_LoginResultDic)
                {
                    _LoginResultDic[aID] = aResult;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        #region 检测登陆
        /// <summary>
        /// 检测登陆
        /// </summary>
        public static CheckLoginResult CheckLoginStatus(long aID,bool aShowDlg)
        {
            // An account ID missing from UserManager.UserAccounts returns Error with no Data,
            // before any lock is taken.
            ResGetAccList _User = UserManager.UserAccounts.Find(u => u.AccID == aID);
            if (_User == null)
            {
                return new CheckLoginResult { ResultType = LoginResultType.Error };
            }
            // Chooses the lock that serializes checks. When a dialog may be shown (by this call or
            // another one in progress) and the account has a PA_Name, every account with that
            // PA_Name shares one lock, so only one login window is open for them at a time.
            // Otherwise each AccID gets its own lock.
            object _LoginLockObj = null;
            // Lock objects in both dictionaries are created only under this lock, so two threads
            // can't end up holding different lock objects for the same key.
            lock (_ReLoginLockDic)
            {
                if (aShowDlg)
                {
                    // Once set, this flag also makes concurrent calls that don't show a dialog
                    // route through the PA_Name lock until the dialog call finishes.
                    _ShowingLoginWindow = true;
                }
                if (!string.IsNullOrEmpty(_User.PA_Name) && _ShowingLoginWindow)
                {
                    if (_AccNameLockDic.ContainsKey(_User.PA_Name))
                    {
                        _LoginLockObj = _AccNameLockDic[_User.PA_Name];
                    }
                    else
                    {
                        // A new object from MyTools.NewGuid is stored in the dictionary, so later
                        // calls for the same name fetch and lock the same instance.
                        _LoginLockObj = MyTools.NewGuid();
                        _AccNameLockDic[_User.PA_Name] = _LoginLockObj;
                    }
                }
                else 
                {
                    if (_ReLoginLockDic.ContainsKey(_User.AccID))
                    {
                        _LoginLockObj = _ReLoginLockDic[_User.AccID];
                    }
                    else
                    {
                        _LoginLockObj = MyTools.NewGuid();
                        _ReLoginLockDic[_User.AccID] = _LoginLockObj;
                    }
                }
            }
            CheckLoginResult _CheckLoginResult = new CheckLoginResult { ResultType = LoginResultType.Error, Data = _User };
            // A second caller for the same account blocks here until the first finishes. It then
            // usually hits the cached status the first one set. For example, after a successful
            // token probe the cache holds true, and the second caller returns Success without
            // another request.
            lock (_LoginLockObj)
            {
                _CheckLoginResult = CheckLoginStatus(_User, aShowDlg);
                // The flag is cleared after any check made under it, so later calls without
                // aShowDlg go back to per-AccID locks.
                if (_ShowingLoginWindow)
                {
                    _ShowingLoginWindow = false;
                }
            }
            return _CheckLoginResult;
        }
        /// <summary>
        /// One flag shared by all accounts, read and written by CheckLoginStatus.
        /// </summary>
        static bool _ShowingLoginWindow = false;
        static ConcurrentDictionary<long, object> _ReLoginLockDic = new ConcurrentDictionary<long, object>();
        static ConcurrentDictionary<string, object> _AccNameLockDic = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// 检测登陆
        /// </summary>
        static CheckLoginResult CheckLoginStatus(ResGetAccList _User,bool aShowDlg)
        {
            try
            {
                // Three-way status. An empty token forces false. Otherwise the cached value is
                // used: true skips all network work, false goes to the login window or fails, and
                // null falls through to the token probe and refresh below.
                bool? _LoginResultCheck = null;
                //判断是否已经登录
                if (string.IsNullOrEmpty(_User.AccessToken))
                {
                    _LoginResultCheck = false;
                    // Caching false for an empty token makes later checks take the "not logged in"
                    // branch straight away as well.
                    LoginManager.SetLoginStatus(_User.AccID, false);
                }
                else
                {
                    //获取判断在别处登陆的缓存状态
                    _LoginResultCheck = LoginManager.GetLoginStatus(_User.AccID);
                }
                //在线登录
                if (_LoginResultCheck != null && _LoginResultCheck == true)
                {
                    // A cached true is trusted without contacting the server.
                    return new CheckLoginResult { ResultType = LoginResultType.Success, Data = _User };
                }
                //不是在线登录状态
                else if (_LoginResultCheck == false)
                {
                    //显示登录窗口模式
                    if (aShowDlg)
                    {
                        // Only when a dialog is allowed does the user log in again. If the window
                        // returns a different AccID than the one being checked, the result is
                        // PasswordChanged and carries the newly logged-in account.
                        var _LoginResult = ClientLogin(_User.LName, _User.QH360Data.IsCloud,out ResGetAccList aData);
                        if (_LoginResult.Result)
                        {
                            if (aData.AccID == _User.AccID)
                            {
                                return new CheckLoginResult { ResultType = LoginResultType.Success, Data = aData };
                            }
                            else
                            {
                                return new CheckLoginResult { ResultType = LoginResultType.PasswordChanged, Data = aData };
                            }
                        }
                        else
                        {
                            return new CheckLoginResult { ResultType = LoginResultType.Error };
                        }
                    }
                    else
                    {
                        // Without a dialog, a cached false fails at once with no network call.
                        return new CheckLoginResult { ResultType = LoginResultType.Error };
                    }
                }
                //无状态信息
                //判断接口结构再判断
                LoginResult _LoginStatus = new LoginResult();
                //token登录
                if (!string.IsNullOrEmpty(_User.AccessToken))
                {
                    // Only reached when the cache held null, and the token is non-empty at this
                    // point because the empty-token case already returned above.
                    _LoginStatus = tryClientLogin(_User.AccID, _User.AccessToken);
                }
                if (_LoginStatus.Result)
                {
                    return new CheckLoginResult { ResultType = LoginResultType.Success, Data = _User };
                }
                //点睛登录
                _LoginStatus = ReLoadLoginStatus(_User.AccID);
                // The refresh replaced the token inside the cached account object, so the entry is
                // looked up again and returned with ChangeUser instead of Success.
                if (_LoginStatus.Result)
                {
                    ResGetAccList aData = UserManager.UserAccounts.Find(u => u.AccID == _User.AccID);
                    return new CheckLoginResult { ResultType = LoginResultType.ChangeUser, Data = aData };
                }
                // Same final fallback as the cached-false branch: a login window when allowed,
                // otherwise Error.
                if (aShowDlg)
                {
                    ResGetAccList nData;
                    _LoginStatus = ClientLogin(_User.LName, _User.QH360Data.IsCloud, out nData);
                    if (_LoginStatus.Result)
                    {
                        if (nData.AccID == _User.AccID)
                        {
                            return new CheckLoginResult { ResultType = LoginResultType.Success, Data = nData };
                        }
                        else
                        {
                            return new CheckLoginResult { ResultType = LoginResultType.PasswordChanged, Data = nData };
                        }
                    }
                    else
                    {
                        return new CheckLoginResult { ResultType = LoginResultType.Error };
                    }
                }
                else
                {
                    return new CheckLoginResult { ResultType = LoginResultType.Error };
                }
            }
            catch (Exception ex)
            {
                // Any exception along the way, including a null QH360Data on the account, is
                // logged and reported as Error.
                Log.Print.Error("LoginManager CheckLoginStatus Exception", ex);
                return new CheckLoginResult { ResultType = LoginResultType.Error };
            }
        }
        #endregion

        #region 客户端登录

        public static LoginResult ClientLogin(string aUserName,int aIsCloud,out ResGetAccList oData)
        {
            // oData stays null on every failure path, and callers read it only when Result is
            // true.
            oData = null;
            LoginResult _LoginResult = new LoginResult();
            try
            {
                APIResult _LoginResult1 = new APIResult();
                ResGetAccList _LoginData1 = null;
                // Builds and shows the login window through InvokeHelper.InvokeOnCheck with
                // MianManager.Main as owner. Its outcome is written into the captured
                // _LoginResult1 and read below.
                Editor.Domain.Common.InvokeHelper.InvokeOnCheck(MianManager.Main, delegate
                {
                    try
                    {
                        OAuthLoginWindow _LoginWindow = null;
                        // An IsCloud of 1 selects the server-registering callback. Any other
                        // value, including 0, selects the local-store callback.
                        if (aIsCloud == 1)
                        {
                            _LoginWindow = new OAuthLoginWindow(aUserName, ClientLogin);
                        }
                        else
                        {
                            _LoginWindow = new OAuthLoginWindow(aUserName, OfflineLogin);
                        }
                        _LoginWindow.Owner = MianManager.Main;
                        _LoginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        _LoginWindow.ShowDialog();
                        _LoginResult1 = _LoginWindow.ReturnResult;
                    }
                    catch (Exception ex)
                    {
                        // A failure to build or show the window becomes a Failure result carrying
                        // the exception message, so the code below treats it like a rejected
                        // login.
                        _LoginResult1.Status = ResultStatus.Failure;
                        _LoginResult1.Failures = new List<FailureItem> { new FailureItem { message = ex.Message } };
                        Log.Print.Error(ex);
                    }
                }, System.Windows.Threading.DispatcherPriority.Normal);
                // Success needs both a Success status and non-null Data, and Data is cast to
                // ResGetAccList.
                if (_LoginResult1.Status == ResultStatus.Success && _LoginResult1.Data != null)
                {
                    _LoginData1 = (ResGetAccList)_LoginResult1.Data;
                    ResGetAccList exist1 = UserManager.UserAccounts.Find(u => u.AccID == _LoginData1.AccID);
                    // For a known AccID the token, display name and online status are copied into
                    // the existing entry and PA_Name is cleared. Other fields keep their old
                    // values. An unknown AccID is appended as a new entry.
                    if (exist1 != null)
                    {
                        exist1.AccessToken = _LoginData1.AccessToken;
                        exist1.PA_Name = "";
                        exist1.AccName = _LoginData1.AccName;
                        exist1.QH360Data.OnlineStatus = _LoginData1.QH360Data.OnlineStatus;
                    }
                    else
                    {
                        UserManager.UserAccounts.Add(_LoginData1);
                    }
                    //增加更新登录服务器缓存
                    SyncNotification(new List<ResGetAccList> { _LoginData1 });
                    // After SyncNotification the account's cached status is true, so an immediate
                    // CheckLoginStatus returns Success.
                    oData = _LoginData1;
                    _LoginResult.Result = true;
                }
                else
                {
                    oData = null;
                    // The failure code and message are taken from the Failures list returned by
                    // the window.
                    _LoginResult.Code = Editor.Domain.Common.APIFailureHelper.GetFailureCode(_LoginResult1.Failures);
                    _LoginResult.Message = Editor.Domain.Common.APIFailureHelper.GetFailureMessage(_LoginResult1.Failures);
                    _LoginResult.Result = false;
                }
                return _LoginResult;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                _LoginResult.Message = ex.Message;
                _LoginResult.Result = false;
                return _LoginResult;
            }
        }

        #region 网络版客户端登录

        /// <summary>
        /// 客户端登录
        /// </summary>
        static APIResult ClientLogin(ClientLoginModel aLoginData)
        {
            // Callback for cloud accounts. It returns an APIResult whose Data is a ResGetAccList
            // on success.
            APIResult _RResult = new APIResult();
            try
            {
                // Permissions are reinitialized before any lookup, on every path through this
                // callback.
                UserManager.InitPermissions();
                ResGetAccList exist = null;
                if (UserManager.UserAccounts != null)
                {
                    exist = UserManager.UserAccounts.Find(u => u.AccID == aLoginData.accountinfo.uid);
                }
                // An existing cloud account is updated in place from the login data and returned
                // without any server call.
                if ((exist != null) && (exist.QH360Data.IsCloud == 1))
                {
                    exist.AccID = aLoginData.accountinfo.uid;
                    exist.AccName = aLoginData.accountinfo.userName;
                    // LName prefers the entered login name and falls back to the account's user
                    // name when that is empty.
                    if (!string.IsNullOrEmpty(aLoginData.login_name))
                    {
                        exist.LName = aLoginData.login_name;
                    }
                    else
                    {
                        exist.LName = aLoginData.accountinfo.userName;
                    }
                    exist.AccessToken = aLoginData.access_token;
                    exist.PA_Name = "";

                    _RResult.Status = ResultStatus.Success;
                    _RResult.Failures = null;
                    _RResult.Data = exist;
                    return _RResult;  
                }
                // New accounts and existing offline ones are registered or updated on the server
                // through UserService.AddOrEdit, with the entered password.
                UserAccAdd aUser = new UserAccAdd()
                {
                    AccID = aLoginData.accountinfo.uid,
                    AccName = aLoginData.accountinfo.userName,                    
                    Platform = EPlatform.QH360,
                    PT = ProductConfig.ProductType,
                    Pwd = aLoginData.login_password,
                };
                if (!string.IsNullOrEmpty(aLoginData.login_name))
                {
                    aUser.LName = aLoginData.login_name;
                }
                else
                {
                    aUser.LName = aLoginData.accountinfo.userName;
                }
                var _Result1 = new UserService().AddOrEdit(aUser);
                // On failure only the first header failure is copied. If the header has no
                // failures, the added FailureItem keeps its default code and description.
                if (_Result1.Status != EResutStatus.Success)
                {
                    _RResult.Status = ResultStatus.Failure;
                    _RResult.Failures = new List<FailureItem>();
                    FailureItem _Failes = new FailureItem();
                    if (_Result1.Header != null && _Result1.Header.Falures != null && _Result1.Header.Falures.Length > 0)
                    {
                        _Failes.code = _Result1.Header.Falures[0].Code;
                        _Failes.desc = _Result1.Header.Falures[0].Mess;
                    }
                    _RResult.Failures.Add(_Failes);
                    return _RResult;
                }
                // An offline account with the same ID is removed from the list and its local data
                // deleted, but only after server registration succeeded, so a failed registration
                // leaves the offline account intact.
                if ((exist != null) && (exist.QH360Data.IsCloud == 0))
                {
                    if (UserManager.UserAccounts != null)
                    {
                        UserManager.UserAccounts.RemoveAll(u=> exist.AccID == u.AccID);
                    }
                    //本地用户名下的覆盖数据更新
                    Editor.BLL.EditorUser.BUser.DeleteUserData(exist.AccID);
                }                

                _RResult.Status = ResultStatus.Success;
                _RResult.Failures = null;                
                // The server's account is marked as cloud, and it keeps the login token unless the
                // server supplied its own.
                if (_Result1.Body != null)
                {
                    _Result1.Body.QH360Data = new QH360AttachData
                    {
                        IsCloud = 1
                    };
                    if (string.IsNullOrEmpty(_Result1.Body.AccessToken))
                    {
                        _Result1.Body.AccessToken = aLoginData.access_token;
                    }
                }
                _RResult.Data = _Result1.Body;
                // The user info is reinitialized after the offline copy is removed and before
                // returning the new account.
                UserManager.InitUserInfo();
                return _RResult;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                _RResult.Status = ResultStatus.Failure;
                _RResult.Failures = new List<FailureItem>();
                FailureItem _Failes = new FailureItem();
                _Failes.code = 0;
                _Failes.desc = ex.Message;
                _RResult.Failures.Add(_Failes);
                return _RResult;
            }
        }
        #endregion

        #region 离线版登录

        /// <summary>
        /// 客户端登录
        /// </summary>
        static APIResult OfflineLogin(ClientLoginModel aLoginData)
        {
            // Callback for offline accounts. It stores accounts through
            // Editor.BLL.EditorUser.BUser instead of registering them on the server.
            APIResult _RResult = new APIResult();
            try
            {
                //初始化用户的权限
                UserManager.InitPermissions();
                ResGetAccList exist = null;
                if (UserManager.UserAccounts != null)
                {
                    exist = UserManager.UserAccounts.Find(u => u.AccID == aLoginData.accountinfo.uid);
                }
                if (exist != null)
                {
                    // An ID already known as a cloud account is refused with failure code 5, so
                    // the two kinds are never mixed.
                    if (exist.QH360Data.IsCloud == 1)
                    {
                        _RResult.Status = ResultStatus.Failure;
                        _RResult.Failures = new List<FailureItem>();
                        FailureItem _Failes1 = new FailureItem { code = 5, desc = "离线版与网络版无法互转, 登录失败" };
                        _RResult.Failures.Add(_Failes1);
                        return _RResult;
                    }
                    exist.AccID = aLoginData.accountinfo.uid;
                    exist.AccName = aLoginData.accountinfo.userName;
                    if (!string.IsNullOrEmpty(aLoginData.login_name))
                    {
                        exist.LName = aLoginData.login_name;
                    }
                    else
                    {
                        exist.LName = aLoginData.accountinfo.userName;
                    }
                    exist.AccessToken = aLoginData.access_token;
                    exist.PA_Name = "";
                    //数据自动提交到Notify Service
                    SyncNotifyService(exist.AccID, exist.LName, aLoginData.login_password);
                    // The existing entry has already been changed in memory before UpdateUserData
                    // runs, so a failed save leaves the in-memory account updated but reports
                    // Failure with code 3.
                    if (Editor.BLL.EditorUser.BUser.UpdateUserData(exist))
                    {
                        _RResult.Status = ResultStatus.Success;
                        _RResult.Failures = null;
                        _RResult.Data = exist;
                        return _RResult;
                    }
                    else
                    {
                        _RResult.Status = ResultStatus.Failure;
                        _RResult.Failures = new List<FailureItem>();
                        FailureItem _Failes = new FailureItem { code = 3, desc = "更新离线数据出错", message = "更新离线数据出错" };
                        _RResult.Failures.Add(_Failes);
                        return _RResult;
                    }
                }
                else
                {
                    // A new offline account starts with IsCloud 0 and an empty PA_Name. It isn't
                    // added to UserManager.UserAccounts here, because the outer ClientLogin adds
                    // it when the callback succeeds.
                    ResGetAccList aLData = new ResGetAccList()
                    {
                        AccessToken = aLoginData.access_token,
                        AccID = aLoginData.accountinfo.uid,
                        AccName = aLoginData.accountinfo.userName,
                        PA_Name = "",
                        Platform = EPlatform.QH360,
                        QH360Data = new QH360AttachData()
                        {
                            IsCloud = 0
                        }
                    };
                    if (!string.IsNullOrEmpty(aLoginData.login_name))
                    {
                        aLData.LName = aLoginData.login_name;
                    }
                    else
                    {
                        aLData.LName = aLoginData.accountinfo.userName;
                    }
                    //数据自动提交到Notify Service
                    SyncNotifyService(aLData.AccID, aLData.LName, aLoginData.login_password);

                    // Success depends only on AddUserData. The background Notify Service call
                    // queued above has no effect on the result.
                    if (Editor.BLL.EditorUser.BUser.AddUserData(aLData))
                    {
                        _RResult.Status = ResultStatus.Success;
                        _RResult.Failures = null;
                        _RResult.Data = aLData;
                        return _RResult;
                    }
                    else
                    {
                        _RResult.Status = ResultStatus.Failure;
                        _RResult.Failures = new List<FailureItem>();
                        FailureItem _Failes = new FailureItem { code = 3, desc = "更新离线数据出错", message = "更新离线数据出错" };
                        _RResult.Failures.Add(_Failes);
                        return _RResult;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                _RResult.Status = ResultStatus.Failure;
                _RResult.Failures = new List<FailureItem>();
                FailureItem _Failes = new FailureItem();
                _Failes.code = 0;
                _Failes.desc = ex.Message;
                _RResult.Failures.Add(_Failes);
                return _RResult;
            }
        }
        #endregion

        #endregion

        #region 点睛登陆

        /// <summary>
        /// 获取点睛AT并存登录状态
        /// </summary>
        /// <param name="aAccountID"></param>
        private static LoginResult ReLoadLoginStatus(long aAccountID)
        {
            // Asks the account service for a fresh token for one account and, on success, installs
            // it through SyncNotification, which also caches true.
            LoginResult _LoginResult = new LoginResult();
            try
            {
                // An ID missing from UserManager.UserAccounts caches false and fails with a prompt
                // to log in again.
                ResGetAccList _Account = UserManager.UserAccounts.Find(u => u.AccID == aAccountID);
                if (_Account == null)
                {
                    SetLoginStatus(aAccountID, false);
                    _LoginResult.Message = "没有找到相关用户信息，请重新登陆";
                    _LoginResult.Result = false;
                    return _LoginResult;
                }
                // The request carries a single-element ID list, so at most the first returned
                // token is used.
                var _Result = new AccountService().DianjingTokens(new AccountDJTokens { Accids = new List<long> { aAccountID }, Type = ETokenTypeDJ.QH360 });
                if (_Result.Status == EResutStatus.Success && _Result.Body != null)
                {
                    List<ResDJToken> _Atss = _Result.Body;
                    // A successful call with an empty list fails without changing the cached
                    // status, so the next check probes the server again.
                    if (_Atss != null && _Atss.Count > 0)
                    {
                        SyncNotification(aAccountID, _Atss[0].AT);
                        _LoginResult.Result = true;
                        return _LoginResult;
                    }
                    else
                    {
                        _LoginResult.Result = false;
                        return _LoginResult;
                    }
                }
                else
                {
                    // A failed request caches false, so the next CheckLoginStatus skips probing
                    // and goes straight to the login window or Error.
                    SetLoginStatus(aAccountID, false);
                    _Account.QH360Data.OnlineStatus = 10000;
                    // Only the first header failure is copied into the result code and message.
                    if (_Result.Header.Falures != null && _Result.Header.Falures.Length > 0)
                    {
                        _LoginResult.Code = _Result.Header.Falures[0].Code;
                        _LoginResult.Message = _Result.Header.Falures[0].Mess;
                    }
                    _LoginResult.Result = false;
                    return _LoginResult;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                _LoginResult.Message = ex.Message;
                _LoginResult.Result = false;
                return _LoginResult;
            }
        }

        /// <summary>
        /// 通过代理商登录刷新登录状态
        /// </summary>
        /// <param name="aAgentID"></param>
        private static LoginResult ReLoadLoginStatusByAgentId(int aAgentID)
        {
            // Refreshes tokens for every account under an agent ID. A manager login with the
            // agent's PA_Name and PA_Pwd returns a customer list carrying access tokens.
            LoginResult _LoginResult = new LoginResult();
            try
            {
                bool _OnLoad = false;
                var _Result = new UserService().GetAgent(new Privonex.MainSDK.Models.UserAgent
                {
                    Plat = EPlatform.QH360,
                    AgentId = aAgentID
                });
                if (_Result.Status == EResutStatus.Success && _Result.Body != null)
                {
                    // Both PA_Name and PA_Pwd must be non-empty. Otherwise no manager login is
                    // tried and control falls through to the failure handling below.
                    if (!string.IsNullOrEmpty(_Result.Body.PA_Name) && !string.IsNullOrEmpty(_Result.Body.PA_Pwd))
                    {
                        ManagerLoginType aManagerLoginResult;
                        var aManagerLoginResultType = LoginHelper.ManagerLogin(_Result.Body.PA_Name, _Result.Body.PA_Pwd, out aManagerLoginResult);
                        if (aManagerLoginResultType.Status == ResultStatus.Success && aManagerLoginResult.customerList != null && aManagerLoginResult.customerList != null && aManagerLoginResult.customerList.Count > 0)
                        {
                            _OnLoad = true;
                            List<ResGetAccList> _AccountList = new List<ResGetAccList>();
                            // Tokens are copied only for customer uids already present in
                            // UserManager.UserAccounts. Unknown uids are skipped.
                            foreach (var customerItem in aManagerLoginResult.customerList)
                            {
                                var _Acc = UserManager.UserAccounts.Find(u => u.AccID == customerItem.uid);
                                if (_Acc != null)
                                {
                                    _Acc.AccessToken = customerItem.accessToken;
                                    _AccountList.Add(_Acc);
                                }
                            }
                            //增加更新登录服务器缓存
                            SyncNotification(_AccountList);
                            // Returns success once the refreshed accounts have been passed to
                            // SyncNotification.
                            _LoginResult.Result = true;
                            return _LoginResult;
                        }
                    }
                }
                // Reached whenever the refresh did not succeed. Every account whose PA_ID matches
                // the agent is then cached as not logged in and gets the same OnlineStatus as in
                // ReLoadLoginStatus.
                if (!_OnLoad)
                {
                    List<ResGetAccList> _AccList2 = UserManager.UserAccounts.FindAll(u => u.PA_ID == aAgentID);
                    if (_AccList2 != null && _AccList2.Count > 0)
                    {
                        foreach (var _Item in _AccList2)
                        {
                            if (_Item != null)
                            {
                                SetLoginStatus(_Item.AccID, false);
                                _Item.QH360Data.OnlineStatus = 10000;
                            }
                        }
                    }
                }
                _LoginResult.Result = false;
                return _LoginResult;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                _LoginResult.Message = ex.Message;
                _LoginResult.Result = false;
                return _LoginResult;
            }
        }

        private static LoginResult tryClientLogin(long aAccountID,string aToken)
        {
            // Probes a token by calling getInfoForTest with an auth header built from the account
            // ID and token. Only the returned status and code are used, and the info itself is
            // discarded.
            LoginResult _LoginResult = new LoginResult();
            try
            {
                APIAuthHeader _AuthHeader = new APIAuthHeader();
                _AuthHeader.SetValue(aAccountID.ToString(), aToken, "");
                Pro.QH360API.Services.AccountService _AccountService = new Pro.QH360API.Services.AccountService(_AuthHeader);
                GetInfoType _Info = null;
                APIResult _Result = _AccountService.getInfoForTest(out _Info);
                if (_Result.Status == ResultStatus.Success)
                {
                    // A successful probe caches true, so later checks skip the network.
                    SetLoginStatus(aAccountID, true);
                    _LoginResult.Result = true;
                    return _LoginResult;
                }
                //Token失效
                if (_Result.ResultCode == 80101 || _Result.ResultCode == 80102)
                {
                    // Only these two codes cache false. Any other failure leaves the cache
                    // unchanged and returns the API's failure code and message.
                    SetLoginStatus(aAccountID, false);
                    _LoginResult.Result = false;
                    return _LoginResult;
                }
                _LoginResult.Code = Editor.Domain.Common.APIFailureHelper.GetFailureCode(_Result.Failures);
                _LoginResult.Message = Editor.Domain.Common.APIFailureHelper.GetFailureMessage(_Result.Failures);
                _LoginResult.Result = false;
                return _LoginResult;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                _LoginResult.Message = ex.Message;
                _LoginResult.Result = false;
                return _LoginResult;
            }
        }
        #region SyncNotification

        public static void SyncNotification(long aAID, string aToken)
        {
            // Single-account form: it writes the token into the cached account, then delegates to
            // the list form, which writes it again and marks the account logged in.
            try
            {
                //1.更新缓存
                ResGetAccList _Account = UserManager.UserAccounts.Find(u => u.AccID == aAID);
                // An ID missing from UserManager.UserAccounts is ignored without logging.
                if (_Account == null)
                {
                    return;
                }
                _Account.AccessToken = aToken;
                //2.更新服务器缓存
                SyncNotification(new List<ResGetAccList> { _Account });
            }
            catch (Exception ex)
            {
                Log.Print.Error("更新数据失败", ex);
            }
        }

        public static void SyncNotification(List<ResGetAccList> aAccList)
        {
            try
            {
                // A null or empty list does nothing.
                if (aAccList == null || aAccList.Count == 0)
                {
                    return;
                }
                // Each entry is matched to the cached account by AccID. The cached account gets
                // the entry's token, its status is cached as true, and MianManager.D_RefreshToken
                // receives the new token.
                foreach (var item in aAccList)
                {
                    //1.更新缓存
                    ResGetAccList _Account = UserManager.UserAccounts.Find(u => u.AccID == item.AccID);
                    if (_Account == null)
                    {
                        return;
                    }
                    _Account.AccessToken = item.AccessToken;
                    //2.更新服务器缓存
                    SetLoginStatus(_Account.AccID, true);
                    MianManager.D_RefreshToken(item.AccID, item.AccessToken);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("更新数据失败", ex);
            }
        }
        
        #endregion

        #endregion

        #region SyncNotifyService
        public static void SyncNotifyService(long aAID, string aLName, string aLPassword)
        {
            // The work runs on the thread pool and the caller returns immediately. The service
            // result is discarded, and exceptions are only logged.
            ThreadPool.QueueUserWorkItem(delegate(object o)
            {
                try
                {
                    AccountService aService = new AccountService();
                    AccountDJAddLogon aAccountDJAddLogon = new AccountDJAddLogon();
                    aAccountDJAddLogon.AccId = aAID;
                    aAccountDJAddLogon.LogonName = aLName;
                    aAccountDJAddLogon.LogonPwd = aLPassword;
                    // An empty password sends nothing, so re-logins that don't carry a password
                    // leave the stored credentials untouched.
                    if (!string.IsNullOrEmpty(aLPassword))
                    {
                        var _Result = aService.DianjingAdd(aAccountDJAddLogon);
                    }
                }
                catch (Exception ex)
                {
                    Log.Print.Error("", ex);
                }
            });
        }
        #endregion
    }
}
