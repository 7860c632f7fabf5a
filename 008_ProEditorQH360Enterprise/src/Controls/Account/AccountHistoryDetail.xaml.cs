/*
 * Shows a popup comparing the QH360 accounts in current use with historical accounts, measured
 * against the login's allowed total. The constructor starts a background thread that fetches the
 * history. Meanwhile the Loaded handler fills the current list from UserManager.UserAccounts. When
 * the fetch succeeds, UpdateHistoryData runs on the UI thread through the Dispatcher. It binds the
 * history grid and works out how many accounts have been added and how many remain. Both paths
 * share the two list fields. The added and remaining figures use whatever _currentAccount holds at
 * the moment the dispatched update runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using Pro.EditorQH360Enterprise.Manager;
using Privonex.MainSDK.Models;

namespace Pro.EditorQH360Enterprise.Controls.Account
{
    /// <summary>
    /// AccountHistoryDetail.xaml 的交互逻辑
    /// </summary>
    public partial class AccountHistoryDetail : Pro.ExControls.Windows.PopupWindow
    {
        private List<ResGetAccList> _currentAccount;
        private List<ResGetAccList> _hisromyAccount;
        public AccountHistoryDetail()
        {
            // Both lists start empty, so the Loaded handler and the later count sums can read them
            // before the history fetch returns.
            _currentAccount = new List<ResGetAccList>();
            _hisromyAccount = new List<ResGetAccList>();
            InitializeComponent();
            // As a background thread, it does not keep the process alive if the application exits
            // while the request is still pending.
            System.Threading.Thread _thread = new System.Threading.Thread(new System.Threading.ThreadStart(ThreadInit))
            {
                IsBackground = true
            };
            _thread.Start();
            this.Loaded += new RoutedEventHandler(AccountHistoryDetail_Loaded);
        }
        void AccountHistoryDetail_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (UserManager.UserAccounts != null)
                {
                    foreach (var item in UserManager.UserAccounts)
                    {
                        // An account counts as current only when its QH360Data exists and its
                        // IsCloud value equals 1.
                        if (item.QH360Data != null && item.QH360Data.IsCloud == 1)
                        {
                            _currentAccount.Add(item);
                        }
                    }
                    // When nothing matches, the current grid and its count label keep their XAML
                    // defaults.
                    if (_currentAccount != null && _currentAccount.Count > 0)
                    {
                        this.DataGrid_Current.ItemsSource = _currentAccount;
                        this.Label_CurrentCount.Content = _currentAccount.Count;
                    }
                }
                if (Pro.EditorQH360Enterprise.Manager.UserManager.CurrrentUser != null)
                {
                    this.Label_Count.Content =Pro.EditorQH360Enterprise.Manager.UserManager.CurrrentUser.GetPerByPT(Privonex.MainSDK.EPlatform.QH360).AccTotal;
                }
                else
                {
                    this.Label_Count.Content = "未登录";
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("获取账户信息异常：", ex);
            }
        }

        /// <summary>
        /// 获取账户信息
        /// </summary>
        void ThreadInit()
        {
            try
            {
                var lResult = Services.UserApiHelper.GetAccountHistory();
                // On a failed status or a null body nothing is dispatched, so the history grid and
                // the added and remaining labels are never set.
                if (lResult.Status != Privonex.MainSDK.EResutStatus.Success || lResult.Body == null)
                {
                    Log.Print.Error("获取历史账户失败：" + lResult.Status);
                    return;
                }
                _hisromyAccount = lResult.Body;
                // Controls may only be touched on their dispatcher thread. BeginInvoke queues the
                // update there without blocking this worker.
                this.Dispatcher.BeginInvoke(new Action(UpdateHistoryData));
            }
            catch (Exception ex)
            {
                Log.Print.Error("获取历史账户异常:", ex);
            }
        }

        void UpdateHistoryData()
        {
            this.DataGrid_History.ItemsSource = _hisromyAccount;
            this.Label_HistoryCount.Content = _hisromyAccount.Count;

            if (UserManager.CurrrentUser != null)
            {
                this.Label_Count.Content = UserManager.CurrrentUser.GetPerByPT(Privonex.MainSDK.EPlatform.QH360).AccTotal;
                int _total = UserManager.CurrrentUser.GetPerByPT(Privonex.MainSDK.EPlatform.QH360).AccTotal;
                int _hisromyAccountCout = 0;
                int _currentAccountCout = 0;
                if (_hisromyAccount != null)
                {
                    _hisromyAccountCout = _hisromyAccount.Count;
                }
                if (_currentAccount != null)
                {
                    _currentAccountCout = _currentAccount.Count;
                }
                // With a total of 10, 3 current and 4 historical accounts, 3 remain. With a total
                // of 5 and the same lists, the result is -2, which is clamped to 0. Added shows 7
                // in both cases.
                int _unAdd = _total - _currentAccountCout - _hisromyAccountCout;
                if (_unAdd <= 0) _unAdd = 0;
                this.Label_Added.Content = _currentAccountCout + _hisromyAccountCout;
                this.Label_UnAdd.Content = _unAdd;
            } 
        }
    }
}
