using Editor.Application.MainWindow;
using Editor.BLL.Factory;
using Editor.BLL.Report;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Privonex.MainSDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Manager
{
    /// <summary>
    /// 编辑器主控：宿主的账户、打开的账户与其树、通知各表格显示；宿主（主程序的 ModuleEditor）读取 F_Editor_* 回调
    /// </summary>
    public static class MainManager
    {
        private static readonly object mLock = new object();

        /// <summary>
        /// 宿主交给编辑器的账户
        /// </summary>
        public static List<ResGetAccList> Accounts { get; } = new List<ResGetAccList>();

        /// <summary>
        /// 打开的账户的库（未打开为 null）
        /// </summary>
        public static DBKey CurrentKey { get; private set; }

        /// <summary>
        /// 打开的账户的树
        /// </summary>
        public static AccountTree Tree { get; } = new AccountTree();

        /// <summary>
        /// 账户列表有变化
        /// </summary>
        public static event Action AccountsChanged;

        /// <summary>
        /// 各表格按库显示（null 为清空）
        /// </summary>
        public static event Action<DBKey> DisplayCenter;

        /// <summary>
        /// 在树中选中节点
        /// </summary>
        public static event Action<long> SelectTreeItem;

        /// <summary>
        /// 是否显示树下方与右侧的广告位（广告 SDK 的替身不显示内容）
        /// </summary>
        public static bool IsShowTreeAD { get; private set; }

        public static bool IsShowRightAD { get; private set; }

        #region 打开账户

        /// <summary>
        /// 打开账户：载入其树，报表开关打开时按其日期范围下载该账户的报表（同报表开关），各表格显示该账户
        /// </summary>
        public static void OpenAccount(long aAccountID)
        {
            DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = aAccountID.ToString() };
            ResGetAccList _Account;
            lock (mLock)
            {
                CurrentKey = _Key;
                _Account = Accounts.FirstOrDefault(aItem => aItem.AccID == aAccountID);
            }
            Tree.Load(_Key, _Account == null ? _Key.Key : _Account.AccName);
            if (FilterManager.ReportFilter.IsShowReport)
            {
                new BEditorReport(new TaskCommand() { Key = _Key }).Download(FilterManager.ReportFilter.StartDate, FilterManager.ReportFilter.EndDate);
            }
            ToDisplayCenter(_Key);
        }

        /// <summary>
        /// 各表格重新显示（换库或条件变化后）
        /// </summary>
        public static void ToDisplayCenter(DBKey aKey)
        {
            DisplayCenter?.Invoke(aKey);
        }

        /// <summary>
        /// 在树中选中节点（表格中双击一行）
        /// </summary>
        public static void ToSelectTreeItem(long aUUID)
        {
            SelectTreeItem?.Invoke(aUUID);
        }

        #endregion

        #region 宿主的回调

        /// <summary>
        /// 宿主加入账户
        /// </summary>
        public static void F_Editor_AddAccount(List<ResGetAccList> aAccounts)
        {
            lock (mLock)
            {
                foreach (ResGetAccList _Account in aAccounts ?? new List<ResGetAccList>())
                {
                    Accounts.RemoveAll(aItem => aItem.AccID == _Account.AccID);
                    Accounts.Add(_Account);
                }
            }
            AccountsChanged?.Invoke();
        }

        /// <summary>
        /// 宿主刷新了账户的授权
        /// </summary>
        public static void F_Editor_RefreshToken(long aAccountID, string aToken)
        {
            lock (mLock)
            {
                foreach (ResGetAccList _Account in Accounts.Where(aItem => aItem.AccID == aAccountID))
                {
                    _Account.AccessToken = aToken;
                }
            }
        }

        /// <summary>
        /// 账户能否删除：其本地库正在写（下载、上传、编辑）时不能
        /// </summary>
        public static bool F_Editor_CheckDeleteAccount(long aAccountID)
        {
            DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = aAccountID.ToString() };
            if (!DalFactory.DBManager.DBLock.AcquireWriter(_Key, 0))
            {
                return false;
            }
            DalFactory.DBManager.DBLock.ReleaseWriter(_Key);
            return true;
        }

        /// <summary>
        /// 宿主删除了账户：从列表中去掉，打开的账户随之关闭
        /// </summary>
        public static bool F_Editor_DeleteAccount(List<long> aAccountIDs)
        {
            bool _Close;
            lock (mLock)
            {
                Accounts.RemoveAll(aItem => aAccountIDs.Contains(aItem.AccID));
                _Close = CurrentKey != null && aAccountIDs.Any(aID => aID.ToString() == CurrentKey.Key);
                if (_Close)
                {
                    CurrentKey = null;
                }
            }
            AccountsChanged?.Invoke();
            if (_Close)
            {
                ToDisplayCenter(null);
            }
            return true;
        }

        /// <summary>
        /// 付款完成：权限可能变化，各表格重新显示
        /// </summary>
        public static void F_Editor_PaymentComplate()
        {
            ToDisplayCenter(CurrentKey);
        }

        public static void ShowAdvancedTreeAD(bool aShow)
        {
            IsShowTreeAD = aShow;
        }

        public static void ShowAdvancedRightAD(bool aShow)
        {
            IsShowRightAD = aShow;
        }

        #endregion
    }
}
