// Stand-in for the separate bidding product: the global state the main program hands it
// (user, accounts, tokens, permission) and the callbacks it calls back through.

using System;
using System.Collections.Generic;
using System.Reflection;
using Pro.BidQH360.AccountManager.AccountHandler;
using Pro.BidQH360.DAL.Local.SysData.Roles;

namespace Pro.BidQH360.Common
{
    /// <summary>
    /// 竞价全局
    /// </summary>
    public static class AppGlobal
    {
        private static readonly object mLock = new object();

        private static readonly Dictionary<long, BidAccount> mAccounts = new Dictionary<long, BidAccount>();

        /// <summary>
        /// 竞价中的一个账户
        /// </summary>
        private class BidAccount
        {
            public object Source;
            public string Token;
            public int Status;
            public double Balance;
        }

        public static object CurrentUser { get; private set; }

        public static object Permission { get; private set; }

        public static PermissionBid PermissionBid { get; private set; }

        /// <summary>
        /// 产品用户类型（主程序设置）
        /// </summary>
        public static object ProductUserType { get; set; }

        /// <summary>
        /// 账户 token 变化时通知主程序
        /// </summary>
        public static Action<long, string> AccountTokenUpdater { get; set; }

        /// <summary>
        /// 向主程序确认账户的登录状态
        /// </summary>
        public static Func<AccountCallbackHandlerEvent, LoginResult> AccountCallBackHandler { get; set; }

        public static int AccountCount
        {
            get
            {
                lock (mLock)
                {
                    return mAccounts.Count;
                }
            }
        }

        /// <summary>
        /// 主程序传入用户、账户与权限
        /// </summary>
        public static void SetIniEditor(object aUser, System.Collections.IEnumerable aAccounts, object aPermission, PermissionBid aPermissionBid)
        {
            CurrentUser = aUser;
            Permission = aPermission;
            PermissionBid = aPermissionBid;
            lock (mLock)
            {
                mAccounts.Clear();
            }
            if (aAccounts != null)
            {
                foreach (object tAccount in aAccounts)
                {
                    AddAccount(tAccount);
                }
            }
        }

        /// <summary>
        /// 添加账户（读取其 AccID 与 AccessToken）
        /// </summary>
        public static void AddAccount(object aAccount)
        {
            long tId = Convert.ToInt64(Read(aAccount, "AccID") ?? 0L);
            if (tId <= 0)
            {
                return;
            }
            lock (mLock)
            {
                mAccounts[tId] = new BidAccount() { Source = aAccount, Token = Convert.ToString(Read(aAccount, "AccessToken")) };
            }
        }

        public static void UpdateAccount(long aAccountId, int aStatus, double aBalance)
        {
            lock (mLock)
            {
                BidAccount tAccount;
                if (mAccounts.TryGetValue(aAccountId, out tAccount))
                {
                    tAccount.Status = aStatus;
                    tAccount.Balance = aBalance;
                }
            }
        }

        public static void UpdateAccountToken(long aAccountId, string aToken)
        {
            lock (mLock)
            {
                BidAccount tAccount;
                if (mAccounts.TryGetValue(aAccountId, out tAccount))
                {
                    tAccount.Token = aToken;
                }
            }
        }

        /// <summary>
        /// 删除前检查：账户在竞价中才可删除
        /// </summary>
        public static bool DeletePreCheckAccount(long aAccountId)
        {
            lock (mLock)
            {
                return mAccounts.ContainsKey(aAccountId);
            }
        }

        public static bool DeleteAccount(List<long> aAccountIds)
        {
            if (aAccountIds == null)
            {
                return false;
            }
            lock (mLock)
            {
                foreach (long tId in aAccountIds)
                {
                    mAccounts.Remove(tId);
                }
            }
            return true;
        }

        /// <summary>
        /// 支付后刷新用户权限：向主程序确认每个账户
        /// </summary>
        public static void UpdateUserRight()
        {
            List<long> tIds;
            lock (mLock)
            {
                tIds = new List<long>(mAccounts.Keys);
            }
            if (AccountCallBackHandler == null)
            {
                return;
            }
            foreach (long tId in tIds)
            {
                LoginResult tResult = AccountCallBackHandler(new AccountCallbackHandlerEvent() { AccountId = tId, IsShow = false });
                if (tResult != null && tResult.Status == ResultStaus.Success && tResult.Data != null)
                {
                    AddAccount(tResult.Data);
                }
            }
        }

        private static object Read(object aSource, string aName)
        {
            if (aSource == null)
            {
                return null;
            }
            PropertyInfo tProperty = aSource.GetType().GetProperty(aName);
            if (tProperty != null)
            {
                return tProperty.GetValue(aSource);
            }
            FieldInfo tField = aSource.GetType().GetField(aName);
            return tField == null ? null : tField.GetValue(aSource);
        }
    }
}
