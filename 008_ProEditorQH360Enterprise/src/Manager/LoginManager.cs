/*
 * Decides whether an account in UserManager.UserAccounts can be used as it is, needs a fresh
 * token, or must go through a login dialog, and applies the results of those logins.
 * CheckLoginStatus chooses a lock object for the account and then takes one of two paths. Accounts
 * with an empty PA_Name are checked by their own token and refreshed by AccID. Accounts that carry
 * a PA_Name are refreshed by logging in again with the stored credentials of their PA_ID. Every
 * path shares two static caches: the last known login status for each AccID, and the lower-cased
 * manager names whose stored password failed. Successful logins update UserAccounts in place and
 * then pass the tokens to SyncNotification. SyncNotification records the accounts as logged in on
 * a thread pool thread and refreshes the account module.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Threading;
using System.Security.Cryptography;

using System.Runtime.CompilerServices;

using Editor.Domain;
using Editor.Domain.Common;
using Editor.BLL;

using Pro.Common;
using Pro.EditorQH360Enterprise.Config;
using Pro.PlatformQH360;
using Pro.PlatformQH360.Controls;
using Pro.PlatformQH360.LoginWindow;

using Pro.QH360API.Common;

//外部接口对象
using Privonex.MainSDK;
using Privonex.MainSDK.Models;
using Privonex.MainSDK.Api;

using Editor.Application;
using EditorUser = Editor.BLL.EditorUser;
using Privonex.MQSDK;


namespace Pro.EditorQH360Enterprise.Manager
{
    /// <summary>
    /// 登录管理类(包括自动登录)
    /// </summary>
    public class LoginManager
    {
        #region "---------------Private 属性-----------------"
        /// <summary>
        /// 无效密码的用户
        ///     Key：用户名
        /// </summary>
        private static ConcurrentDictionary<string, bool> m_UnValidPassword
            = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// 用户的登录状态
        /// </summary>
        private static ConcurrentDictionary<long, bool> m_LoginStatus
            = new ConcurrentDictionary<long, bool>();
        /// <summary>
        /// 批量验证账户是否合法时使用，控制登录窗口弹出
        /// </summary>
        private static bool m_ShowLoginDlg = false;
        /// <summary>
        /// 操作账户的锁定
        /// </summary>
        private static ConcurrentDictionary<long, object> m_CheckLockDict
            = new ConcurrentDictionary<long, object>();
        /// <summary>
        /// 管理员账户操作锁定
        /// </summary>
        private static ConcurrentDictionary<string, object> m_MangerLockDict
            = new ConcurrentDictionary<string, object>();
        #endregion

        #region "---------------Private 方法-----------------"
        /// <summary>
        /// 获取用户名是否无效信息
        /// </summary>
        /// <param name="aUserName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool GetUserNameStatus(string aUserName)
        {
            // Returns true when the name may be used for a login and false when it is cached as
            // having a failed password. A null or empty name counts as usable. An exception counts
            // as unusable.
            try
            {
                // An empty name has no cache entry to match, so it is reported as usable and
                // ValidatingPassword(int) goes on to check the password.
                if (string.IsNullOrEmpty(aUserName)) return true;
                // Names are folded to lower case here and in SetUserNameStatus, so "Admin" and
                // "admin" share one cache entry.
                var _name = aUserName.ToLower();

                //本地有存储，且为无效，则返回无效
                lock (m_UnValidPassword)
                    if (m_UnValidPassword.ContainsKey(_name))
                        return false;
                return true;
            }
            catch (Exception ex)
            {
                // Returning false on an error makes ValidatingPassword(int) reject the manager as
                // invalid instead of attempting a login.
                Log.Print.Error("", ex);
                return false;
            }
        }
        /// <summary>
        /// 设置用户名是否无效信息
        /// </summary>
        /// <param name="aUserName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetUserNameStatus(string aUserName, bool aValidPwd)
        {
            // Records a name as bad when aValidPwd is false and clears it when true. Only whether
            // the key is present matters, not the stored value. Null or empty names are ignored.
            try
            {
                if (!string.IsNullOrEmpty(aUserName))
                {
                    var _name = aUserName.ToLower();

                    // Locking the dictionary itself keeps this add or remove from running between
                    // the lock-guarded ContainsKey check in GetUserNameStatus.
                    lock (m_UnValidPassword)
                    {
                        if (aValidPwd == false)
                        {
                            // The value false is only a placeholder. GetUserNameStatus tests key
                            // presence, so a repeated failure just overwrites the same entry.
                            m_UnValidPassword[_name] = false;
                        }
                        else
                        {
                            bool removeOut;
                            // Removing a name that is not present is harmless, so a success can
                            // always clear the flag.
                            m_UnValidPassword.TryRemove(_name, out removeOut);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("", ex);
            }
        }
        /// <summary>
        /// 获取在设备上登录状态
        /// </summary>
        /// <param name="aID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? GetLoginStatus(long aID)
        {
            // Returns three states. Null means the account has no recorded status, and the check
            // paths then probe the server with the stored token. True means a token check or sync
            // succeeded. False means a known failure.
            try
            {
                // Keys are AccIDs set only through SetLoginStatus, so an account stays absent
                // until its first check or sync.
                if (m_LoginStatus.ContainsKey(aID))
                    return m_LoginStatus[aID];
                return null;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                // An exception reports false rather than null, which sends CheckLoginStatus to
                // token refresh instead of a server probe.
                return false;
            }
        }
        /// <summary>
        /// 设置登录状态
        /// </summary>
        /// <param name="aID"></param>
        /// <param name="aResult"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetLoginStatus(long aID, bool aResult)
        {
            // Overwrites the last status for the account. True is written by CheckIsLogin and by
            // SyncNotification, false by the failure branches of the validation methods.
            try
            {
                // The status map is locked here, while GetLoginStatus reads it without this lock.
                lock (m_LoginStatus)
                {
                    m_LoginStatus[aID] = aResult;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }
        #endregion

        #region "----------------------点睛进销存-------------------"
        #region "---------------检查账户是否可以登录-----------------"
        /// <summary>
        /// 通过账户ID，检查该账户是否到需要自动登录
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CheckLoginResult CheckLoginStatus(long aID, bool aShowDlg)
        {
            //验证账户是否有效
            var _User = UserManager.UserAccounts
                .Find((p) => p.AccID == aID);

            // An ID missing from UserAccounts yields Error with no Data, so callers must not read
            // Data without checking ResultType.
            if (_User == null)
            {
                return new CheckLoginResult()
                {
                    ResultType = LoginResultType.Error,
                };
            }

            #region "------------自动登录操作------------"
            //如果账户已经有了登录验证锁，等待同步完成
            //批量验证，锁需要进行更改，这个过程可能会死锁，故进行单独处理
            object _Lock = null;
            // The monitor on m_CheckLockDict guards both lock maps and m_ShowLoginDlg while this
            // call picks which object to lock for the real check.
            lock (m_CheckLockDict)
            {
                // Once any caller asks for a dialog, the flag stays set until a check finishes.
                // While it is set, accounts with the same PA_Name share one lock, so their checks
                // and manager dialogs run one after another. Otherwise each AccID has its own
                // lock.
                if (aShowDlg) m_ShowLoginDlg = true;
                //单点账户
                if (!string.IsNullOrEmpty(_User.PA_Name) && m_ShowLoginDlg)
                {
                    //检查是否已经存在此用户的锁
                    if (m_MangerLockDict.ContainsKey(_User.PA_Name))
                        _Lock = m_MangerLockDict[_User.PA_Name];
                    else
                    {
                        // The value from MyTools.NewGuid is stored and reused as the monitor for
                        // every later check under this PA_Name. Entries are never removed, so the
                        // same name always maps to the same lock.
                        _Lock = MyTools.NewGuid();
                        m_MangerLockDict[_User.PA_Name] = _Lock;
                    }
                }
                //普通账户
                else
                {
                    //检查是否已经存在此用户的锁
                    if (m_CheckLockDict.ContainsKey(_User.AccID))
                        _Lock = m_CheckLockDict[_User.AccID];
                    else
                    {
                        // The same scheme applies per AccID. Two threads checking one account both
                        // get the stored object, so the second waits for the first to finish.
                        _Lock = MyTools.NewGuid();
                        m_CheckLockDict[_User.AccID] = _Lock;
                    }
                }
            }
            #endregion

            // The branch inside the lock follows PA_Name. Empty goes to CheckLoginStatusUsing,
            // otherwise to CheckLoginStatusUsingMager. After the check the dialog flag is reset,
            // so later calls without aShowDlg lock per AccID again.
            var _Return = new CheckLoginResult()
            {
                ResultType = LoginResultType.Error,
                Data = _User
            };

            //如果账户已经有了登录验证锁，等待同步完成
            lock (_Lock)
            {
                //单点
                if (string.IsNullOrEmpty(_User.PA_Name))
                    _Return = CheckLoginStatusUsing(_User, aShowDlg);
                //客服
                else
                    _Return = CheckLoginStatusUsingMager(_User, aShowDlg);
                //清除标志
                if (m_ShowLoginDlg) m_ShowLoginDlg = false;
            }//Lock_End

            // The result types are Success (the same account is usable), ChangeUser (the token was
            // refreshed and Data is the re-read entry), PasswordChanged (a dialog logged in as
            // someone else) and Error.
            return _Return;
        }
        /// <summary>
        /// 点睛进销存-账户检查
        /// </summary>
        /// <param name="aUser"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static CheckLoginResult CheckLoginStatusUsing(ResGetAccList aUser, bool aShowDlg)
        {
            // The status decides the route. No token sets false. A cached true returns Success at
            // once. A cached false tries a cloud token refresh and then the dialog. An unknown
            // status probes the server with the stored token, then tries the refresh and then the
            // dialog.
            try
            {
                var _User = aUser;

                #region  " ----检查是否处于登录状态-------------"

                //检查本地账户是否具备token
                bool? _LoginStatus = null;
                // Without a token there is nothing to probe, so the account is recorded as logged
                // out and sent to refresh or dialog.
                if (string.IsNullOrEmpty(_User.AccessToken))
                {
                    _LoginStatus = false;
                    SetLoginStatus(_User.AccID, false);
                }
                else
                    _LoginStatus = GetLoginStatus(_User.AccID);

                //存在已登录，则直接进入后台
                if (_LoginStatus == true)
                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.Success,
                        Data = _User
                    };

                #endregion

                //不存在，进入下一步，验证账户是否有效
                if (_LoginStatus == false)
                {
                    #region "----------------验证账户密码是否有效-----------"

                    // Only accounts whose IsCloud equals OpenCloud can fetch a new token from the
                    // server. For other accounts no refresh is made, and the outcome rests on the
                    // dialog step.
                    var _LoginResult = new LoginResult();

                    if (_User.QH360Data.IsCloud == (int)CloudConfigEnum.OpenCloud)
                    {
                        //验证账户、密码是否有效
                        _LoginResult = ValidatingPassword(_User.AccID);
                    }

                    //令牌已重新获取，返回更新后的账户
                    if (_LoginResult.Result)
                    {
                        // ValidatingPassword writes the new token into UserAccounts before
                        // returning, so this fresh lookup hands the caller the updated entry under
                        // ChangeUser.
                        var _RUser = UserManager.UserAccounts
                            .Find((p) => p.AccID == _User.AccID);
                        return new CheckLoginResult()
                        {
                            ResultType = LoginResultType.ChangeUser,
                            Data = _RUser
                        };
                    }

                    //继续进入下一步
                    if (aShowDlg)
                    {
                        //弹出账户验证框
                        _LoginResult = ClientLogin(_User.LName, _User.QH360Data.IsCloud, out ResGetAccList _RUser);
                        //账户密码有效
                        if (_LoginResult.Result)
                        {
                            //账户和传入的账户ID一致，为成功
                            if (_RUser.AccID == _User.AccID)
                            {
                                // The dialog logged in the same AccID that was checked, so the
                                // account counts as usable again, with the dialog's entry as Data.
                                return new CheckLoginResult()
                                {
                                    ResultType = LoginResultType.Success,
                                    Data = _RUser
                                };
                            }
                            //账户修改，为账户不正确
                            else
                            {
                                // The dialog succeeded but for a different AccID. For example,
                                // checking 1001 while the user signs in as 1002 yields
                                // PasswordChanged carrying 1002's entry.
                                return new CheckLoginResult()
                                {
                                    ResultType = LoginResultType.PasswordChanged,
                                    Data = _RUser
                                };
                            }
                        }
                        //第一次不弹出密码，现在第二次弹出，用户取消
                        else
                        {
                            // This is the second chance, and the dialog was cancelled or failed,
                            // so the check ends in Error.
                            return new CheckLoginResult()
                            {
                                ResultType = LoginResultType.Error
                            };
                        }
                    }
                    else
                    {
                        // Without permission to show a dialog, a failed refresh ends here with
                        // Error.
                        return new CheckLoginResult()
                        {
                            ResultType = LoginResultType.Error
                        };
                    }

                    #endregion
                }

                #region "-----------检查是否更新了账户token----------------"

                // This point is reached only when the cached status was null, because true and
                // false both returned above. The token is then non-empty, since an empty token
                // forced false.
                var _LoginResult_Token = new LoginResult();
                if (!string.IsNullOrEmpty(_User.AccessToken))
                {
                    //检查本地账户是否具备token,检查token是否有效
                    _LoginResult_Token = CheckIsLogin(_User.AccID, _User.AccessToken);
                }

                // CheckIsLogin has already recorded true, so the next check of this account
                // returns Success from the cache without calling the server.
                if (_LoginResult_Token.Result)
                {
                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.Success,
                        Data = _User
                    };
                }

                //为云ID且token失效，进行重新登录
                if (_User.QH360Data.IsCloud == (int)CloudConfigEnum.OpenCloud)
                {
                    // The token probe failed, so cloud accounts try the same refresh used in the
                    // cached-false branch.
                    _LoginResult_Token = ValidatingPassword(_User.AccID);
                }

                //令牌已重新获取，返回更新后的账户
                if (_LoginResult_Token.Result)
                {
                    // Re-reads the account so ChangeUser carries the entry whose token the refresh
                    // just replaced.
                    var tempAcc = UserManager.UserAccounts
                        .Find((p) => p.AccID == _User.AccID);

                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.ChangeUser,
                        Data = tempAcc
                    };
                }

                //如果账户无效，进入账户不正确提示
                if (aShowDlg)
                {
                    // The dialog is the last resort. Its outcome is mapped as above: the same
                    // AccID gives Success, another AccID gives PasswordChanged, and cancel gives
                    // Error.
                    _LoginResult_Token = ClientLogin(_User.LName, _User.QH360Data.IsCloud, out ResGetAccList _RUser);
                    //账户密码有效
                    if (_LoginResult_Token.Result)
                    {
                        //账户和传入的账户ID一致，为成功
                        if (_RUser.AccID == _User.AccID)
                        {
                            return new CheckLoginResult()
                            {
                                ResultType = LoginResultType.Success,
                                Data = _RUser
                            };
                        }
                        //账户修改，为账户不正确
                        else
                        {
                            return new CheckLoginResult()
                            {
                                ResultType = LoginResultType.PasswordChanged,
                                Data = _RUser
                            };
                        }
                    }
                    else
                    {
                        // The user cancelled the dialog or the login failed.
                        return new CheckLoginResult()
                        {
                            ResultType = LoginResultType.Error
                        };
                    }
                }
                else
                {
                    // No dialog was allowed and neither the token nor a refresh worked.
                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.Error
                    };
                }

                #endregion

            }
            catch (Exception ex)
            {
                // Any exception ends the check as Error without Data. The lock and dialog flag in
                // CheckLoginStatus are still released by its lock block.
                Log.Print.Error("", ex);
                return new CheckLoginResult()
                {
                    ResultType = LoginResultType.Error
                };
            }
        }
        /// <summary>
        /// 客服管理系统-账户检查
        /// </summary>
        /// <param name="aUser"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static CheckLoginResult CheckLoginStatusUsingMager(ResGetAccList aUser, bool aShowDlg)
        {
            // Has the same structure as CheckLoginStatusUsing, with two differences. Refresh goes
            // through ValidatingPassword with the account's PA_ID, which logs in the manager and
            // resyncs all of its customers. The dialog is ManagerLogin, which returns a list, and
            // success needs this AccID to be in that list.
            try
            {
                var _User = aUser;

                #region  " ----检查是否处于登录状态-------------"
                //检查本地账户是否具备token
                bool? _LoginStatus = null;
                if (string.IsNullOrEmpty(_User.AccessToken))
                {
                    _LoginStatus = false;
                    SetLoginStatus(_User.AccID, false);
                }
                else
                    _LoginStatus = GetLoginStatus(_User.AccID);
                //存在已登录，则直接进入后台
                if (_LoginStatus == true)
                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.Success,
                        Data = _User
                    };
                #endregion

                //不存在，进入下一步，验证账户是否有效
                if (_LoginStatus == false)
                {
                    #region "----------------验证账户密码是否有效-----------"

                    // Refresh is attempted for every account on this path, whatever its IsCloud
                    // value.
                    var _LoginResult = new LoginResult();

                    //验证账户、密码是否有效
                    _LoginResult = ValidatingPassword(_User.PA_ID);

                    //令牌已重新获取，返回更新后的账户
                    if (_LoginResult.Result)
                    {
                        // A manager relogin replaced tokens for the customers it found, so the
                        // account is re-read and returned as ChangeUser.
                        var _RUser = UserManager.UserAccounts
                            .Find((p) => p.AccID == _User.AccID);
                        return new CheckLoginResult()
                        {
                            ResultType = LoginResultType.ChangeUser,
                            Data = _RUser
                        };
                    }

                    //继续进入下一步
                    if (aShowDlg)
                    {
                        //弹出账户验证框
                        _LoginResult = ManagerLogin(_User.LName, true, out  List<ResGetAccList> _RUserList);
                        //账户密码有效
                        bool _IsValid = false;
                        // Result true with a null list can occur, and then the account is not
                        // found and the outcome is PasswordChanged.
                        if (_LoginResult.Result)
                        {
                            ResGetAccList _RUser = null;
                            if (_RUserList != null)
                            {
                                //检查是否有可登录账户
                                var _Customer = _RUserList.Find((p) => p.AccID == _User.AccID);
                                if (_Customer != null)
                                {
                                    _IsValid = true;
                                    _RUser = _Customer;
                                }
                            }
                            //账户和传入的账户ID一致，为成功
                            if (_IsValid)
                            {
                                return new CheckLoginResult()
                                {
                                    ResultType = LoginResultType.Success,
                                    Data = _RUser
                                };
                            }
                            //账户修改，为账户不正确
                            else
                            {
                                // The manager login worked but this AccID was not among the
                                // returned customers. Unlike the single-account path, Data is null
                                // here.
                                return new CheckLoginResult()
                                {
                                    ResultType = LoginResultType.PasswordChanged,
                                    Data = _RUser
                                };
                            }
                        }
                        //第一次不弹出密码，现在第二次弹出，用户取消
                        else
                        {
                            // Manager dialog cancelled or failed.
                            return new CheckLoginResult()
                            {
                                ResultType = LoginResultType.Error
                            };
                        }
                    }
                    else
                    {
                        // A dialog was not allowed, so the failed refresh gives Error.
                        return new CheckLoginResult()
                        {
                            ResultType = LoginResultType.Error
                        };
                    }

                    #endregion
                }

                #region "-----------检查是否更新了账户token----------------"

                // As in the other path, only an unrecorded status with a token reaches here, and
                // the stored token is probed first.
                var _LoginResult_Token = new LoginResult();
                if (!string.IsNullOrEmpty(_User.AccessToken))
                {
                    //检查本地账户是否具备token,检查token是否有效
                    _LoginResult_Token = CheckIsLogin(_User.AccID, _User.AccessToken);
                }

                // The token still works. CheckIsLogin has cached true for this AccID.
                if (_LoginResult_Token.Result)
                {
                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.Success,
                        Data = _User
                    };
                }

                //token失效，进行重新登录
                _LoginResult_Token = ValidatingPassword(_User.PA_ID);

                //令牌已重新获取，返回更新后的账户
                if (_LoginResult_Token.Result)
                {
                    // Re-reads the entry so the caller gets the token just written by the manager
                    // relogin.
                    var tempAcc = UserManager.UserAccounts
                            .Find((p) => p.AccID == _User.AccID);

                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.ChangeUser,
                        Data = tempAcc
                    };
                }

                //如果账户无效，进入账户不正确提示
                if (aShowDlg)
                {
                    // Falls back to the manager dialog, shown with aIsRelogin set to true.
                    _LoginResult_Token = ManagerLogin(_User.LName, true, out List<ResGetAccList> _RUserList);
                    //账户密码有效
                    if (_LoginResult_Token.Result)
                    {
                        ResGetAccList _RUser = null;
                        // A null list leaves _RUser null, which leads to PasswordChanged below.
                        if (_RUserList != null)
                            _RUser = _RUserList.Find((p) => p.AccID == _User.AccID);
                        //账户和传入的账户ID一致，为成功
                        if (_RUser != null)
                        {
                            return new CheckLoginResult()
                            {
                                ResultType = LoginResultType.Success,
                                Data = _RUser
                            };
                        }
                        //账户修改，为账户不正确
                        else
                        {
                            // Data is always null here, because this branch runs only when _RUser
                            // is null.
                            return new CheckLoginResult()
                            {
                                ResultType = LoginResultType.PasswordChanged,
                                Data = _RUser
                            };
                        }
                    }
                    else
                    {
                        // The dialog failed or was cancelled.
                        return new CheckLoginResult()
                        {
                            ResultType = LoginResultType.Error
                        };
                    }
                }
                else
                {
                    // No dialog is allowed, so a manager whose relogin failed gives Error.
                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.Error
                    };
                }

                #endregion

            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as Error without Data.
                Log.Print.Error("", ex);
                return new CheckLoginResult()
                {
                    ResultType = LoginResultType.Error
                };
            }
        }

        /// <summary>
        /// 通过账户ID，检查该账户是否到未封停
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CheckLoginResult CheckBanedStatus(long aID, bool aShowDlg)
        {
            //验证账户是否有效
            var _User = UserManager.UserAccounts
                .Find((p) => p.AccID == aID);

            // An unknown ID gives Error without Data, the same as in CheckLoginStatus.
            if (_User == null)
            {
                return new CheckLoginResult()
                {
                    ResultType = LoginResultType.Error,
                };
            }

            // No lock is taken here, unlike CheckLoginStatus. This check may run while a login
            // check for the same account is in progress.
            var _Return = new CheckLoginResult()
            {
                ResultType = LoginResultType.Error,
                Data = _User
            };

            //单点录账户
            if (string.IsNullOrEmpty(_User.PA_Name))
                _Return = CheckBanedStatusUsing(_User, aShowDlg);
            //客服账户
            else
                _Return = new CheckLoginResult()
                {
                    ResultType = LoginResultType.Success,
                    Data = _User
                };

            // Accounts that carry a PA_Name are never checked for suspension and always return
            // Success with their current entry.
            return _Return;
        }
        /// <summary>
        /// 点睛进销存-账户封停检查
        /// </summary>
        /// <param name="aUser"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static CheckLoginResult CheckBanedStatusUsing(ResGetAccList aUser, bool aShowDlg)
        {
            // Non-cloud accounts pass at once. For cloud accounts,
            // AccountManager.ExcludeCloudStatus decides. When it returns true, only a dialog login
            // as the same AccID restores Success.
            try
            {
                var _User = aUser;

                #region "-----------检查是否被封停token----------------"

                var _LoginResult_Ban = new LoginResult();

                // An IsCloud value of 0 is treated as a local account that has nothing to check.
                if (_User.QH360Data.IsCloud == 0)
                {
                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.Success,
                        Data = _User
                    };
                }

                // A true result from ExcludeCloudStatus means the account cannot be used until the
                // user signs in again.
                if (AccountManager.ExcludeCloudStatus(_User.AccID))
                {
                    if (aShowDlg)
                    {
                        // The dialog uses the cloud or local login callback according to the
                        // account's IsCloud value.
                        _LoginResult_Ban = ClientLogin(_User.LName, _User.QH360Data.IsCloud, out ResGetAccList _RUser);
                        //账户密码有效
                        if (_LoginResult_Ban.Result)
                        {
                            //账户和传入的账户ID一致，为成功
                            if (_RUser.AccID == _User.AccID)
                            {
                                // A dialog login as the same account clears the block.
                                return new CheckLoginResult()
                                {
                                    ResultType = LoginResultType.Success,
                                    Data = _RUser
                                };
                            }
                            //账户修改，为账户不正确
                            else
                            {
                                // A login as another account gives PasswordChanged with that
                                // account's entry.
                                return new CheckLoginResult()
                                {
                                    ResultType = LoginResultType.PasswordChanged,
                                    Data = _RUser
                                };
                            }
                        }
                        else
                        {
                            // The user cancelled, so the account stays blocked.
                            return new CheckLoginResult()
                            {
                                ResultType = LoginResultType.Error
                            };
                        }
                    }
                    else
                    {
                        // Without a dialog, a blocked account gives Error.
                        return new CheckLoginResult()
                        {
                            ResultType = LoginResultType.Error
                        };
                    }
                }
                else
                {
                    // ExcludeCloudStatus returned false, so the account is usable.
                    return new CheckLoginResult()
                    {
                        ResultType = LoginResultType.Success,
                        Data = _User
                    };
                }


                #endregion

            }
            catch (Exception ex)
            {
                // Any exception is reported as Error.
                Log.Print.Error("", ex);
                return new CheckLoginResult()
                {
                    ResultType = LoginResultType.Error
                };
            }
        }


        #endregion

        #region "---------------点睛进销存 -登录-----------------"
        /// <summary>
        /// 登录请求-单点账户类型
        /// </summary>
        /// <param name="aUserName"></param>
        /// <param name="aIsCloud"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LoginResult ClientLogin(string aUserName, int aIsCloud, out ResGetAccList oData)
        {
            // oData is non-null only when the login succeeded and the callback returned an
            // account.
            oData = null;
            var _LoginResult = new LoginResult();

            try
            {
                APIResult _LoginResult_ = new APIResult();
                ResGetAccList _LoginData = null;

                // The captured result is read right after this call, so InvokeOnCheck must run the
                // delegate to completion on the main window's thread before it returns. ShowDialog
                // keeps it there until the window closes.
                InvokeHelper.InvokeOnCheck(MianManager.Main, () =>
                {
                    try
                    {
                        var _LoginWindow = default(OAuthLoginWindow);

                        // The window is given the callback that performs the login with the
                        // entered credentials. Cloud accounts register through SignJoLogin, others
                        // are saved locally by AddJoLogin.
                        if (aIsCloud == (int)CloudConfigEnum.OpenCloud)
                        {
                            _LoginWindow = new OAuthLoginWindow(aUserName, (p) =>
                            {
                                return LoginManager.SignJoLogin(p);
                            });
                        }
                        else
                        {
                            _LoginWindow = new OAuthLoginWindow(aUserName, (p) =>
                            {
                                return LoginManager.AddJoLogin(p);
                            });
                        }

                        // Owning the dialog by the main window keeps it modal over that window and
                        // centred on it.
                        _LoginWindow.Owner = MianManager.Main;
                        _LoginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        _LoginWindow.ShowDialog();
                        // The window's ReturnResult becomes the outcome that is checked below.
                        _LoginResult_ = _LoginWindow.ReturnResult;
                    }
                    catch (Exception ex)
                    {
                        // An exception while showing the window becomes a Failure carrying its
                        // message, so the failure branch below reports it.
                        _LoginResult_.Status = ResultStatus.Failure;
                        _LoginResult_.Failures = new List<FailureItem>() {
                                    new FailureItem(){message = ex.Message }
                                };
                        Log.Print.Error(ex);
                    }
                }, DispatcherPriority.Normal);

                // Success also needs non-null Data. Both login callbacks place a single
                // ResGetAccList in Data, which the cast relies on.
                if (_LoginResult_.Status == ResultStatus.Success
                    && _LoginResult_.Data != null)
                {
                    //转换json对象
                    _LoginData = (ResGetAccList)_LoginResult_.Data;
                    //登录信息添加到列表
                    var exist_ = UserManager.UserAccounts.Find(p => p.AccID == _LoginData.AccID);
                    // An existing entry is updated in place so code holding that object sees the
                    // new token. Clearing PA_Name routes later checks of this account to
                    // CheckLoginStatusUsing.
                    if (exist_ != null)
                    {
                        exist_.AccessToken = _LoginData.AccessToken;
                        exist_.PA_Name = "";
                        exist_.AccName = _LoginData.AccName;
                        exist_.QH360Data.OnlineStatus = _LoginData.QH360Data.OnlineStatus;
                    }
                    else
                    {
                        // A new account is appended to the shared list so later lookups by AccID
                        // find it.
                        UserManager.UserAccounts.Add(_LoginData);
                    }

                    //通知写入令牌至JAVA服务
                    LoginManager.SyncNotification(new List<ResGetAccList>() { _LoginData });

                    // SyncNotification runs on the thread pool, so when this returns the login
                    // status may not yet be recorded as true.
                    oData = _LoginData;

                    _LoginResult.Result = true;
                }
                else
                {
                    oData = null;
                    // Code and message come from the failures list of the dialog's result.
                    _LoginResult.Code = APIFailureHelper.GetFailureCode(_LoginResult_.Failures);
                    _LoginResult.Message = APIFailureHelper.GetFailureMessage(_LoginResult_.Failures);
                    _LoginResult.Result = false;
                }

                return _LoginResult;
            }
            catch (Exception ex)
            {
                // An exception here yields Result false with the exception message and oData null.
                Log.Print.Error(ex);

                _LoginResult.Message = ex.Message;
                _LoginResult.Result = false;

                return _LoginResult;
            }
        }
        /// <summary>
        /// 登录请求-客服账户类型
        /// </summary>
        /// <param name="aUserName"></param>
        /// <param name="aIsRelogin"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LoginResult ManagerLogin(string aUserName, bool aIsRelogin, out List<ResGetAccList> oData)
        {
            // oData is set only on success with non-null Data, and may then hold several customer
            // accounts.
            oData = null;
            var _LoginResult = new LoginResult();

            try
            {
                APIResult _LoginResult_ = new APIResult();
                List<ResGetAccList> _LoginData = null;

                InvokeHelper.InvokeOnCheck(MianManager.Main, () =>
                {
                    try
                    {
                        // The callback receives the window as owner, so the account-selection
                        // dialog it may open stays on top of the login window.
                        var _LoginWindow = new ManagerLoginWindow(aUserName, aIsRelogin, (owner, p) =>
                        {
                            return SelectManageTitleShow(owner, p);
                        });
                        // The login window is made modal to the main window and centred on it.
                        _LoginWindow.Owner = MianManager.Main;
                        _LoginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        _LoginWindow.ShowDialog();
                        _LoginResult_ = _LoginWindow.ReturnResult;
                    }
                    catch (Exception ex)
                    {
                        // Errors while showing the window become a Failure so the caller sees
                        // Result false.
                        _LoginResult_.Status = ResultStatus.Failure;
                        _LoginResult_.Failures = new List<FailureItem>() {
                                    new FailureItem(){message = ex.Message }
                                };
                        Log.Print.Error(ex);
                    }
                }, DispatcherPriority.Normal);

                // A Success with null Data still gives Result true and a null oData.
                // CheckLoginStatusUsingMager then reports PasswordChanged.
                if (_LoginResult_.Status == ResultStatus.Success)
                {
                    // Casting a null Data is allowed, so the cast comes before the null check.
                    _LoginData = (List<ResGetAccList>)_LoginResult_.Data;

                    if (_LoginResult_.Data != null)
                    {
                        //登录信息添加到列表
                        foreach (var item in _LoginData)
                        {
                            // Customers are merged by AccID. Unlike ClientLogin, PA_Name is copied
                            // from the returned item, which keeps the entry on the manager path.
                            var exist_ = UserManager.UserAccounts.Find(p => p.AccID == item.AccID);
                            if (exist_ != null)
                            {
                                exist_.AccessToken = item.AccessToken;
                                exist_.PA_Name = item.PA_Name;
                                exist_.AccName = item.AccName;
                                exist_.QH360Data.OnlineStatus = item.QH360Data.OnlineStatus;
                            }
                            else
                            {
                                // Customers not yet known are appended as new entries.
                                UserManager.UserAccounts.Add(item);
                            }
                        }

                        // Every returned customer is queued for a token refresh and marked logged
                        // in, not only the one being checked.
                        LoginManager.SyncNotification(_LoginData);

                        oData = _LoginData;
                    }

                    _LoginResult.Result = true;
                }
                else
                {
                    oData = null;
                    // The failure list may be null here, and then Code and Message keep their
                    // defaults.
                    if (_LoginResult_.Failures != null)
                    {
                        _LoginResult.Code = APIFailureHelper.GetFailureCode(_LoginResult_.Failures);
                        _LoginResult.Message = APIFailureHelper.GetFailureMessage(_LoginResult_.Failures);
                    }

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

        /// <summary>
        /// 登录动作（云数据）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static APIResult SignJoLogin(ClientLoginModel aLoginData)
        {
            // Login callback for cloud accounts. It first queues the credentials to
            // SyncNotifyService. An existing cloud entry only has its fields and token replaced,
            // with no server call. Otherwise the account is registered through
            // AccountManager.AddAccountDJ. On success a local non-cloud entry with the same ID is
            // removed, and the returned body is marked as cloud.
            var _Result = new APIResult();

            try
            {
                //初始化系统
                UserManager.InitPermissions();

                //同步通知JAVA服务账户状态
                //获取登录的账户密码信息
                long _ID = aLoginData.accountinfo.uid;
                // The login name prefers login_name and falls back to accountinfo.userName. The
                // same rule is applied to LName below.
                string _LName = "";
                if (!string.IsNullOrEmpty(aLoginData.login_name))
                {
                    _LName = aLoginData.login_name;
                }
                else
                {
                    _LName = aLoginData.accountinfo.userName;
                }

                // An empty password later makes SyncNotifyService skip its request.
                string _LPassword = aLoginData.login_password;

                //通知JAVA服务添加云账户
                SyncNotifyService(_ID, _LName, _LPassword);

                //查询账户是否已经存在
                ResGetAccList exist = null;
                // UserAccounts is tested for null here, while ClientLogin and the check methods
                // call it directly.
                if (UserManager.UserAccounts != null)
                {
                    exist = UserManager.UserAccounts
                        .Find(p => p.AccID == aLoginData.accountinfo.uid);
                }

                //如果查询到用户，且是云账户，则变更Token
                if (exist != null && exist.QH360Data.IsCloud == 1)
                {
                    // AccID is reassigned with the value it was found by, so the entry keeps its
                    // key.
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

                    // The new token and cleared PA_Name go into the shared object, so later checks
                    // use this token and take the single-account path.
                    exist.AccessToken = aLoginData.access_token;
                    exist.PA_Name = "";
                    exist.QH360Data.OnlineStatus = aLoginData.accountinfo.status;

                    // An existing cloud account skips server registration and returns its own
                    // updated entry as Data.
                    _Result.Status = ResultStatus.Success;
                    _Result.Failures = null;
                    _Result.Data = exist;

                    return _Result;
                }

                //提交账户信息到服务器进行验证
                var _AccAdd = new UserAccAdd();
                _AccAdd.AccID = aLoginData.accountinfo.uid;
                _AccAdd.AccName = aLoginData.accountinfo.userName;
                if (!string.IsNullOrEmpty(aLoginData.login_name))
                {
                    _AccAdd.LName = aLoginData.login_name;
                }
                else
                {
                    _AccAdd.LName = aLoginData.accountinfo.userName;
                }

                // The registration request carries the enterprise platform, the running product
                // type and the password typed in the dialog.
                _AccAdd.Platform = EPlatform.Enterprise;
                _AccAdd.PT = ProductConfig.ExecProductType;
                _AccAdd.Pwd = aLoginData.login_password;

                // Only this server call decides whether a new cloud account is accepted.
                Result<ResGetAccList> _Response = AccountManager.AddAccountDJ(_AccAdd);

                //验证账户是否有效
                if (_Response.Status != EResutStatus.Success)
                {
                    // On rejection the first header failure supplies code and description when
                    // present. Otherwise one empty failure item is added, so the list is never
                    // empty.
                    _Result.Status = ResultStatus.Failure;
                    _Result.Failures = new List<FailureItem>();

                    FailureItem _Failures = new FailureItem();
                    if (_Response.Header != null
                        && _Response.Header.Falures != null
                        && _Response.Header.Falures.Length > 0)
                    {
                        _Failures.code = _Response.Header.Falures[0].Code;
                        _Failures.desc = _Response.Header.Falures[0].Mess;
                    }

                    _Result.Failures.Add(_Failures);

                    return _Result;
                }

                //删除本地不是云用户账号信息
                //检查账户是否曾经用管理员身份登录过
                //单点计费账户
                if (exist != null && exist.QH360Data.IsCloud == 0)
                {
                    //如果账户存在，则删除之前添加的账户
                    if (UserManager.UserAccounts != null)
                    {
                        // A local entry with the same ID is removed from the list, its cached data
                        // deleted and it is dropped from the account module, so the cloud account
                        // replaces it.
                        UserManager.UserAccounts.RemoveAll(p => p.AccID == exist.AccID);
                    }

                    //清除缓存的账户信息
                    EditorUser.BUser.DeleteUserData(exist.AccID);
                    // The account module receives the ID in a one-item list.
                    MianManager.AccountModule.DeleteAccount(new List<long>() { exist.AccID });
                }

                // Status is Success even if Body is null, but then Data is null and ClientLogin
                // treats the login as failed.
                _Result.Status = ResultStatus.Success;
                _Result.Failures = null;
                if (_Response.Body != null)
                {
                    // The returned account always gets a new QH360Data marked OpenCloud. It keeps
                    // the server's token, or takes the dialog's access_token when the server sent
                    // none.
                    _Response.Body.QH360Data = new QH360AttachData();
                    _Response.Body.QH360Data.IsCloud = (int)CloudConfigEnum.OpenCloud;

                    if (string.IsNullOrEmpty(_Response.Body.AccessToken))
                    {
                        _Response.Body.AccessToken = aLoginData.access_token;
                    }
                }

                // The new account is not added to UserAccounts here. ClientLogin adds it after
                // this callback succeeds.
                _Result.Data = _Response.Body;

                //写入ID列表
                UserManager.InitUserInfo();

                // UserManager.InitUserInfo has refreshed the ID list before the result is
                // returned.
                return _Result;
            }
            catch (Exception ex)
            {
                // Errors become one failure with code 0 and the exception message as desc.
                Log.Print.Error(ex);

                _Result.Status = ResultStatus.Failure;
                _Result.Failures = new List<FailureItem>();

                FailureItem _Failures = new FailureItem();
                _Failures.code = 0;
                _Failures.desc = ex.Message;

                _Result.Failures.Add(_Failures);

                return _Result;
            }
        }
        /// <summary>
        /// 登录动作（普通账户）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static APIResult AddJoLogin(ClientLoginModel aLoginData)
        {
            // Login callback for local accounts. It never contacts the account server for
            // registration and saves the account through EditorUser.BUser. An entry already marked
            // cloud is refused. An existing local entry is updated and saved. An unknown ID is
            // created as a ClosedCloud account.
            var _Result = new APIResult();

            try
            {
                //初始化系统
                UserManager.InitPermissions();

                //同步通知JAVA服务账户状态
                //获取登录的账户密码信息
                long _ID = aLoginData.accountinfo.uid;
                // The name falls back to accountinfo.userName when login_name is empty.
                string _LName = "";
                if (!string.IsNullOrEmpty(aLoginData.login_name))
                {
                    _LName = aLoginData.login_name;
                }
                else
                {
                    _LName = aLoginData.accountinfo.userName;
                }

                // The credentials are still queued to SyncNotifyService, as in the cloud callback.
                string _LPassword = aLoginData.login_password;

                //通知JAVA服务添加云账户
                SyncNotifyService(_ID, _LName, _LPassword);

                //查询账户是否已经存在
                ResGetAccList exist = null;
                // UserAccounts is guarded against null before it is searched.
                if (UserManager.UserAccounts != null)
                {
                    exist = UserManager.UserAccounts
                        .Find(p => p.AccID == aLoginData.accountinfo.uid);
                }

                //如果查询到用户，只认为产品文件删除，还是需要添加云账户
                if (exist != null)
                {
                    //已是云账户，返回错误信息
                    if (exist.QH360Data.IsCloud == (int)CloudConfigEnum.OpenCloud)
                    {
                        // An ID that already belongs to a cloud account cannot be reused as a
                        // local one, so the login fails with fixed code 5.
                        _Result.Status = ResultStatus.Failure;
                        _Result.Failures = new List<FailureItem>();
                        var _Failures = new FailureItem() { code = 5, desc = "此账号曾云账户" };
                        _Result.Failures.Add(_Failures);

                        return _Result;
                    }

                    //如果查询到用户，非客服账户，则变更Token
                    exist.AccID = aLoginData.accountinfo.uid;
                    // The entry's fields come from the dialog, and the name uses the same fallback
                    // rule as above.
                    exist.AccName = aLoginData.accountinfo.userName;
                    if (!string.IsNullOrEmpty(aLoginData.login_name))
                    {
                        exist.LName = aLoginData.login_name;
                    }
                    else
                    {
                        exist.LName = aLoginData.accountinfo.userName;
                    }

                    // The new token goes into the shared entry before saving. PA_Name is cleared
                    // so checks use the single-account path.
                    exist.AccessToken = aLoginData.access_token;
                    exist.PA_Name = "";
                    exist.QH360Data.OnlineStatus = aLoginData.accountinfo.status;

                    //保存账户信息
                    if (EditorUser.BUser.UpdateUserData(exist))
                    {
                        // Success only after the updated entry was stored by UpdateUserData.
                        _Result.Status = ResultStatus.Success;
                        _Result.Failures = null;
                        _Result.Data = exist;

                        return _Result;
                    }
                    else
                    {
                        // A failed save returns code 3 with its message. The in-memory entry keeps
                        // the new token regardless.
                        _Result.Status = ResultStatus.Failure;
                        _Result.Failures = new List<FailureItem>();
                        var _Failures = new FailureItem() { code = 3, desc = "保存失败", message = "插入单机用户失败!" };
                        _Result.Failures.Add(_Failures);

                        return _Result;
                    }
                }
                //如果没有用户数据也进行保存
                else
                {
                    // Builds a fresh local account from the dialog data. It is added to
                    // UserAccounts later by ClientLogin, not here.
                    var _Account = new ResGetAccList();
                    _Account.AccessToken = aLoginData.access_token;
                    _Account.AccID = aLoginData.accountinfo.uid;
                    _Account.AccName = aLoginData.accountinfo.userName;
                    if (!string.IsNullOrEmpty(aLoginData.login_name))
                    {
                        _Account.LName = aLoginData.login_name;
                    }
                    else
                    {
                        _Account.LName = aLoginData.accountinfo.userName;
                    }
                    _Account.PA_Name = "";
                    _Account.Platform = EPlatform.Enterprise;
                    _Account.QH360Data = new QH360AttachData();
                    // ClosedCloud keeps later checks from attempting a cloud token refresh for
                    // this account.
                    _Account.QH360Data.IsCloud = (int)CloudConfigEnum.ClosedCloud;

                    //保存账户信息
                    if (EditorUser.BUser.AddUserData(_Account))
                    {
                        // Success carries the new account so ClientLogin can append it.
                        _Result.Status = ResultStatus.Success;
                        _Result.Failures = null;
                        _Result.Data = _Account;

                        return _Result;
                    }
                    else
                    {
                        // AddUserData failed, so the login fails with code 3.
                        _Result.Status = ResultStatus.Failure;
                        _Result.Failures = new List<FailureItem>();
                        var _Failures = new FailureItem() { code = 3, desc = "保存失败", message = "插入单机用户失败!" };
                        _Result.Failures.Add(_Failures);

                        return _Result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors become a single failure with code 0.
                Log.Print.Error(ex);

                _Result.Status = ResultStatus.Failure;
                _Result.Failures = new List<FailureItem>();

                FailureItem _Failures = new FailureItem();
                _Failures.code = 0;
                _Failures.desc = ex.Message;

                _Result.Failures.Add(_Failures);

                return _Result;
            }
        }
        /// <summary>
        /// 选择下层显示界面
        /// </summary>
        /// <param name="aOwner"></param>
        /// <param name="aLoginData"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static APIResult SelectManageTitleShow(Window aOwner,
            ManagerLoginModel aLoginData)
        {
            // Callback for the manager login window. On a first login it lets the user pick
            // customer accounts from the returned list. On a relogin no dialog is shown and Data
            // stays null.
            var _Result = new APIResult();

            try
            {
                //初始化系统
                UserManager.InitPermissions();

                // This stays null when isRelogin is true, so a relogin reports Success with null
                // Data.
                List<ResGetAccList> _SelectReturnData = null;

                //核查是否存在要登录的账户信息
                //前台登录不需要检查，登录成功后一定存在客户列表
                if (!aLoginData.isRelogin)
                {
                    // Remains false if the dialog throws, so an error while selecting is handled
                    // like a cancel.
                    bool _SelectReturnResult = false;
                    InvokeHelper.InvokeOnCheck(MianManager.Main, () =>
                    {
                        try
                        {
                            // The selection dialog is owned by the login window passed in, not by
                            // the main window.
                            var _AgentAccountSelect = new Pro.EditorQH360Enterprise.Controls.Account.AgentAccountSelect(aOwner, aLoginData);
                            //初始化
                            _AgentAccountSelect.LoadData(aLoginData.customerList);
                            //是否弹出选择框
                            _AgentAccountSelect.ShowDialog();
                            //数据和结果
                            _SelectReturnResult = _AgentAccountSelect.ReturnResult;
                            // Only the accounts the user picked are returned, not the whole
                            // customer list.
                            _SelectReturnData = _AgentAccountSelect.ReturnData;
                        }
                        catch (Exception ex)
                        {
                            Log.Print.Error(ex);
                        }
                    }, DispatcherPriority.Normal);

                    // A cancel is reported as Success with an empty list, so the login counts as
                    // done with no accounts added.
                    if (_SelectReturnResult == false)
                    {
                        _Result.Data = new List<ResGetAccList>();
                        _Result.Status = ResultStatus.Success;

                        return _Result;
                    }
                }

                // Data holds the selected accounts, or null on a relogin.
                _Result.Data = _SelectReturnData;
                _Result.Status = ResultStatus.Success;

                return _Result;
            }
            catch (Exception ex)
            {
                // Errors become a single failure with code 0 and the exception message.
                Log.Print.Error(ex);

                _Result.Status = ResultStatus.Failure;
                _Result.Failures = new List<FailureItem>();

                FailureItem _Failures = new FailureItem();
                _Failures.code = 0;
                _Failures.desc = ex.Message;

                _Result.Failures.Add(_Failures);

                return _Result;
            }
        }
        #endregion

        #region "-------------点睛进销存- 客户端Token验证-----------------"
        /// <summary>
        /// 通过账户密码重新验证Token
        /// </summary>
        /// <param name="aAccountID">账户ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LoginResult ValidatingPassword(long aAccountID)
        {
            // Asks the account service for a fresh token for one AccID. The first token returned
            // goes to SyncNotification(long, string), which writes it into the shared entry before
            // returning. Callers that re-read the account therefore see the new token at once.
            var _LoginResult = new LoginResult();

            try
            {
                //查询是否存在账户密码
                var _RUser = UserManager.UserAccounts
                    .Find((p) => p.AccID == aAccountID);

                // An unknown account is recorded as logged out and reported as failed without any
                // server call.
                if (_RUser == null)
                {
                    SetLoginStatus(aAccountID, false);
                    _LoginResult.Message = "未找到账户信息!";
                    _LoginResult.Result = false;
                    return _LoginResult;
                }

                // The request lists just this AccID and uses token type Invalid.
                var _AccountService = new AccountService();
                var _Request = new AccountDJTokens();
                _Request.Accids = new List<long>();
                _Request.Accids.Add(aAccountID);
                _Request.Type = ETokenTypeDJ.Invalid;
                Result<List<ResDJToken>> _Response = _AccountService.DianjingTokens(_Request);

                //服务请求成功
                if (_Response.Status == EResutStatus.Success
                    && _Response.Body != null)
                {
                    var _AccountTokens = _Response.Body;

                    // A successful response with an empty token list gives false, but leaves the
                    // cached status and online status unchanged.
                    if (_AccountTokens != null && _AccountTokens.Count > 0)
                    {
                        // Only the first token is used, which matches the single AccID in the
                        // request.
                        SyncNotification(aAccountID, _AccountTokens[0].AT);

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
                    // A failed request marks the account logged out, sets its online status to
                    // AuthFailure and queues a TokenExpire status change to the account module.
                    SetLoginStatus(aAccountID, false);
                    _RUser.QH360Data.OnlineStatus = (int)ClientStatus.AuthFailure;
                    SyncNotifyAccountStatus(_RUser.AccID, Editor.Domain.CommEnum.EOnlineStatus.TokenExpire);
                    if (_Response.Header.Falures != null
                    && _Response.Header.Falures.Length > 0)
                    {
                        // The first header failure supplies the code and message returned to the
                        // caller.
                        _LoginResult.Code = _Response.Header.Falures[0].Code;
                        _LoginResult.Message = _Response.Header.Falures[0].Mess;
                    }

                    _LoginResult.Result = false;
                    return _LoginResult;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);

                // An exception gives false with its message and leaves the cached status
                // unchanged.
                _LoginResult.Message = ex.Message;
                _LoginResult.Result = false;

                return _LoginResult;
            }
        }
        /// <summary>
        /// 通过账户密码重新验证Token
        /// </summary>
        /// <param name="aAgentID">管理账户ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LoginResult ValidatingPassword(int aAgentID)
        {
            // Logs a manager in again with its stored name and password, fetched by
            // UserService.GetAgent. A name cached as having failed, or an empty password, ends it
            // early. On a successful login with customers, tokens of customers already in
            // UserAccounts are replaced and synced. Otherwise every account with this PA_ID is
            // marked logged out.
            var _LoginResult = new LoginResult();

            try
            {
                //验证账户是否有效
                bool _IsValidAgent = false;
                var _ReqAgent = new UserAgent();
                _ReqAgent.Plat = EPlatform.Enterprise;
                _ReqAgent.AgentId = aAgentID;
                // The agent lookup is made for the enterprise platform.
                var _ResAgent = new UserService().GetAgent(_ReqAgent);
                // A failed lookup skips the login and falls through to the code that marks the
                // manager's accounts logged out.
                if (_ResAgent.Status == EResutStatus.Success
                    && _ResAgent.Body != null)
                {
                    //验证管理员账户名
                    if (!GetUserNameStatus(_ResAgent.Body.PA_Name))
                    {
                        // A cached bad password stops the attempt without calling the server, so
                        // repeated checks do not retry a known failure.
                        _LoginResult.Message = "无效的管理员账户!";
                        _LoginResult.Result = false;
                        return _LoginResult;
                    }

                    //验证管理员密码
                    if (string.IsNullOrEmpty(_ResAgent.Body.PA_Pwd))
                    {
                        // Without a stored password no login is attempted. This branch returns
                        // without marking the manager's accounts logged out.
                        _LoginResult.Message = "无效的管理员账户!";
                        _LoginResult.Result = false;
                        return _LoginResult;
                    }

                    //登录动作
                    var _LoginResult_ = LoginHelper.ManagerLogin(_ResAgent.Body.PA_Name, _ResAgent.Body.PA_Pwd, out QH360API.Model.Response.AccountResponse.ManagerLoginType _LoginData);

                    // A successful login clears any cached failure for this name. A failed one
                    // caches it, so later relogins of this manager stop at the name check.
                    if (_LoginResult_.Status == QH360API.Common.ResultStatus.Success)
                    {
                        //同步账户修改标志
                        SetUserNameStatus(_ResAgent.Body.PA_Name, true);

                        //如果有可登录账户，则修改缓存状态，并结束验证
                        if (_LoginData.customerList != null && _LoginData.customerList.Count > 0)
                        {
                            // Setting this flag skips the code below that marks the manager's
                            // accounts logged out.
                            _IsValidAgent = true;

                            //将返回的ID列表进行比对
                            var _SyncData = new List<ResGetAccList>();
                            // Only customers already in the local list are notified. Each entry
                            // takes its new token from the login response and is marked logged in.
                            foreach (var customerItem in _LoginData.customerList)
                            {
                                var exist = UserManager.UserAccounts
                                    .Find((p) => p.AccID == customerItem.uid);

                                if (exist != null)
                                {
                                    // The token is written straight into the shared entry.
                                    // SyncNotification then copies the same value and marks the
                                    // account logged in on its worker thread.
                                    exist.AccessToken = customerItem.accessToken;
                                    _SyncData.Add(exist);
                                }
                            }

                            //通知写入令牌至JAVA服务
                            LoginManager.SyncNotification(_SyncData);


                            // True even if none of the returned customers is in UserAccounts, in
                            // which case the sync list is empty.
                            _LoginResult.Result = true;
                            return _LoginResult;
                        }
                    }
                    else
                    {
                        //同步账户修改标志
                        SetUserNameStatus(_ResAgent.Body.PA_Name, false);
                    }
                }

                //停用账户有效性
                if (!_IsValidAgent)
                {
                    // Reached when the lookup failed, the login failed, or the login succeeded
                    // with no customers. For example, a manager whose login returns an empty
                    // customer list still has all its accounts set to AuthFailure.
                    var _Accounts = UserManager.UserAccounts.FindAll((p) => p.PA_ID == aAgentID);

                    if (_Accounts != null && _Accounts.Count > 0)
                    {
                        foreach (var item in _Accounts)
                        {
                            if (item != null)
                            {
                                // Each affected account is recorded logged out, flagged
                                // AuthFailure and queued a TokenExpire status change for the
                                // account module.
                                SetLoginStatus(item.AccID, false);
                                item.QH360Data.OnlineStatus = (int)ClientStatus.AuthFailure;
                                SyncNotifyAccountStatus(item.AccID, Editor.Domain.CommEnum.EOnlineStatus.TokenExpire);
                            }
                        }
                    }

                }

                // Every route that does not resync customers reports false.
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
        /// <summary>
        /// 通过Token更新账户状态
        /// </summary>
        /// <param name="aAccountID">账户ID</param>
        /// <param name="aAccountToken">账户Token</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LoginResult CheckIsLogin(long aAccountID, string aAccountToken)
        {
            // Probes the stored token by calling getInfoForTest with a header built from the AccID
            // string and the token. Success caches true. Result code 80101 or 80102 caches false.
            // Any other failure leaves the cached status as it was, so the next check probes
            // again, and returns the failure code and message.
            var _LoginResult = new LoginResult();

            try
            {
                string _ID = "";
                string _Token = "";
                _ID = aAccountID.ToString();
                _Token = aAccountToken;
                Pro.QH360API.Common.APIAuthHeader _AC = new QH360API.Common.APIAuthHeader();
                // The header is built from the account ID as text and its token, with an empty
                // third value.
                _AC.SetValue(_ID, _Token, "");
                Pro.QH360API.Services.AccountService _Service = new QH360API.Services.AccountService(_AC);
                Pro.QH360API.Model.Response.AccountResponse.GetInfoType cAccountData = null;
                Pro.QH360API.Common.APIResult _AsyncLogin = _Service.getInfoForTest(out cAccountData);

                //服务请求成功
                if (_AsyncLogin.Status == QH360API.Common.ResultStatus.Success)
                {
                    // Caching true lets later checks of this account return Success without a
                    // server call.
                    SetLoginStatus(aAccountID, true);

                    _LoginResult.Result = true;
                    return _LoginResult;
                }
                else
                {
                    // For these two codes the account is recorded as logged out and no code or
                    // message is returned.
                    if (_AsyncLogin.ResultCode == 80101 || _AsyncLogin.ResultCode == 80102)
                    {
                        SetLoginStatus(aAccountID, false);

                        _LoginResult.Result = false;
                        return _LoginResult;
                    }

                    // Other failures pass their code and message on, but leave the cached status
                    // as it was.
                    _LoginResult.Code = APIFailureHelper.GetFailureCode(_AsyncLogin.Failures);
                    _LoginResult.Message = APIFailureHelper.GetFailureMessage(_AsyncLogin.Failures);
                    _LoginResult.Result = false;

                    return _LoginResult;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);

                // An exception gives false with its message and no status change.
                _LoginResult.Message = ex.Message;
                _LoginResult.Result = false;

                return _LoginResult;
            }
        }
        #endregion
        #endregion

        #region "----------------同步通知-------------------"
        /// <summary>
        /// 同步账户Token
        /// </summary>
        /// <param name="aAID"></param>
        /// <param name="aToken"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SyncNotification(long aAID, string aToken)
        {
            // Writes the token into the shared entry at once, then queues the rest of the sync. An
            // ID missing from UserAccounts is ignored without error.
            try
            {
                var selAccids = UserManager.UserAccounts
                    .Find((p) => p.AccID == aAID);
                if (selAccids == null) return;

                selAccids.AccessToken = aToken;

                // The one-item list goes through the same background path as a login result.
                LoginManager.SyncNotification(new List<ResGetAccList>() { selAccids });
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers never see a sync failure.
                Log.Print.Error("通知写入令牌至JAVA服务失败！", ex);
            }
        }

        /// <summary>
        /// 同步账户Token
        /// </summary>
        /// <param name="aAccList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SyncNotification(List<ResGetAccList> aAccList)
        {
            // Returns as soon as the work is queued. Callers cannot rely on the cached status
            // being true or on the token refresh having run when this returns.
            try
            {
                ThreadPool.QueueUserWorkItem(p =>
                {
                    try
                    {
                        // A null or empty list does nothing, not even the account list refresh.
                        if (aAccList == null || aAccList.Count == 0)
                            return;

                        foreach (var item in aAccList)
                        {
                            // Each entry is matched by AccID in the shared list. Entries not found
                            // are skipped for token, status and D_RefreshToken.
                            var selAccids = UserManager.UserAccounts
                                .Find((x) => x.AccID == item.AccID);
                            if (selAccids == null) continue;

                            selAccids.AccessToken = item.AccessToken;
                            // This is the only place outside CheckIsLogin where the login status
                            // becomes true, and so where later checks can return Success from the
                            // cache.
                            LoginManager.SetLoginStatus(selAccids.AccID, true);
                            // D_RefreshToken receives the token from the item, which equals the
                            // one just copied into the shared entry.
                            MianManager.D_RefreshToken(item.AccID, item.AccessToken);
                        }

                        //刷新账户列表
                        InvokeHelper.Invoke(MianManager.AccountModule, new Action(() => 
                        {
                            // AccountModule is tested inside the delegate, and the whole list,
                            // including entries skipped above, goes to AddAccount.
                            if(MianManager.AccountModule!=null)
                               MianManager.AccountModule.AddAccount(aAccList);
                        }), DispatcherPriority.Normal);

                    }
                    catch (Exception ex)
                    {
                        // Errors on the worker thread are logged and stop the rest of the loop,
                        // including the account list refresh.
                        Log.Print.Error("通知写入令牌至JAVA服务失败！", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                // Only errors while queuing are caught here. Failures during the sync are handled
                // inside the worker.
                Log.Print.Error("通知写入令牌至JAVA服务失败！", ex);
            }
        }

        /// <summary>
        /// 同步账户通知
        /// </summary>
        /// <param name="aAID"></param>
        /// <param name="aLName"></param>
        /// <param name="aLPassword"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SyncNotifyService(long aAID, string aLName, string aLPassword)
        {
            // Sends the login name and password to the account service on a thread pool thread.
            // The caller continues at once and never learns the outcome.
            ThreadPool.QueueUserWorkItem((p) =>
            {
                try
                {
                    var _AccountService = new AccountService();
                    var _Request = new AccountDJAddLogon();
                    _Request.AccId = aAID;
                    _Request.LogonName = aLName;
                    _Request.LogonPwd = aLPassword;

                    // The request is always built, but it is sent only when a password was given.
                    // An empty password sends nothing.
                    if (!string.IsNullOrEmpty(aLPassword))
                    {                        
                        _AccountService.DianjingAdd(_Request);
                    }
                }
                catch (Exception ex)
                {
                    // Failures of DianjingAdd are only logged, so the login callbacks continue
                    // regardless.
                    Log.Print.Error("", ex);
                }
            });
        }

        /// <summary>
        /// 同步账户信息状态
        /// </summary>
        /// <param name="aID">账户ID</param>
        /// <param name="aStatus">账户状态</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SyncNotifyAccountStatus(long aID, Editor.Domain.CommEnum.EOnlineStatus aStatus)
        {
            // Queues the status change at Background priority with BeginInvoke, so it runs after
            // pending higher-priority work and the caller does not wait for it.
            try
            {
                InvokeHelper.BeginInvoke(MianManager.AccountModule, new Action(() =>
                {
                    try
                    {
                        // AccountModule is checked again when the delegate runs, because it may be
                        // null by then.
                        if(MianManager.AccountModule!=null)
                           MianManager.AccountModule.ChangeAccountLoginStatus(aID, aStatus);
                    }
                    catch (Exception ex)
                    {
                        Log.Print.Error("通知写入令牌至JAVA服务失败！", ex);
                    }
                }), DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                // Only errors while queuing reach this handler.
                Log.Print.Error("通知写入令牌至JAVA服务失败！", ex);
            }
        }

        #endregion

    }
}
