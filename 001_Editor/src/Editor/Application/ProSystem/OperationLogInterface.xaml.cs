/*
 * Code-behind for the account operation log window. The constructor stores the incoming key and
 * then wires the view. That wiring fills the account selector from AccountManager, then attaches
 * the selection handler, builds the view model over the grid, and hooks the button, hover and
 * close events. Choosing an account swaps in a new EditorLog key and reloads the view model with
 * it. The open-folder button opens the directory under EditorLogDataPath named by the current key.
 * Closing the window clears the view model's filters.
 */
using Editor.Application.Selector;
using Editor.Domain.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Editor.Application.Logging;
using Pro.ExControls.Windows;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Editor.Application.ViewModels;
using Editor.Domain.Config;
using System.IO;
namespace Pro.EditorShenmaEnterprise.ProSystem
{
    /// <summary>
    /// 账户操作日志弹窗
    /// </summary>
    public partial class OperationLogInterface
    {
        #region 变量
        /// <summary>
        /// 账户信息页面操作类
        /// </summary>
        private OperationLogViewModle _ViewModel;

        /// <summary>
        /// Current account key. Its Key string is compared with account IDs and used as the log
        /// folder name, and it is replaced on every account selection.
        /// </summary>
        private DBKey _DBKey;
        #endregion
        #region 方法
        /// <summary>
        /// 构造函数
        /// </summary>
        public OperationLogInterface(DBKey dBKey)
        {
            // Must run before ViewInit, which uses the named controls it creates.
            InitializeComponent();

            // Stored before ViewInit because DataInit and the view model constructor both read it.
            _DBKey = dBKey;

            ViewInit();
        }

        /// <summary>
        /// 视图初始化
        /// </summary>
        private void ViewInit()
        {
            // 数据初始化，初始化为全账户
            DataInit();

            //选择账户事件修改
            Gailan_AccountSelect.SelectionChanged += Gailan_AccountSelect_SelectChanged;

            //初始化操作
            _ViewModel = new OperationLogViewModle(
                CenterGrid_OperationLog,
                _DBKey);

            //按钮加载绑定方法
            Button_OpenDir.Click += Button_OpenDir_Click;

            //鼠标可以访问的范围
            StackPanel.MouseEnter += M_mouseEnter;

            //窗体关闭触发
            Closed += OperationLogInterface_Closed;
        }

        /// <summary>
        /// 数据初始化，获取账户信息；
        /// </summary>
        void DataInit()
        {
            // Any failure is logged and swallowed, which can leave the selector empty or partly
            // set.
            try
            {
                // A null or empty list leaves the selector without items and without a title.
                List<Privonex.MainSDK.Models.ResGetAccList> _GetList = Editor.BLL.Factory.AccountManager.GetAccountList();

                //将不同账户显示在列表上
                if (_GetList != null && _GetList.Count > 0)
                {
                    List<MAccountSelect> _Accounts = new List<MAccountSelect>();

                    //账户视图模型加载
                    foreach (Privonex.MainSDK.Models.ResGetAccList item in _GetList)
                    {
                        MAccountSelect _Account = new MAccountSelect();
                        _Account.AccountID = item.AccID;
                        _Account.AccountName = item.AccName;
                        //列表添加数据
                        _Accounts.Add(_Account);

                        //设置当前账户名
                        InvokeHelper.Invoke(this, () =>
                        {
                            // Matching is by string: an AccID of 1001 matches a Key of "1001". If
                            // no account matches, the title is left unset.
                            if (this._DBKey.Key == item.AccID.ToString())
                            {
                                this.Gailan_AccountSelect.ToSetTile(item.AccName);
                            }
                        }, DispatcherPriority.Normal);
                    }

                    // The full list is bound once, after every account has been converted.
                    InvokeHelper.Invoke(this, () =>
                    {
                        this.Gailan_AccountSelect.LoadData(_Accounts);
                    }, DispatcherPriority.Normal);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex.ToString(), ex);
            }
        }
        #endregion

        #region 事件

        /// <summary>
        /// 账户选择切换事件触发方法
        /// </summary>
        /// <param name="AccID">账户ID</param>
        public void Gailan_AccountSelect_SelectChanged(long AccID)
        {
            try
            {
                // The AccID argument is not used. The selected item is read instead, and a null
                // selection does nothing.
                if (Gailan_AccountSelect.SelectedItem == null)
                {
                    return;
                }
                MAccountSelect _Account = Gailan_AccountSelect.SelectedItem;
                // The new key is always typed EditorLog, whatever type the constructor's key had.
                DBKey _DBKey = new DBKey();
                _DBKey.DBType = Editor.Domain.CommEnum.EDBType.EditorLog;
                _DBKey.Key = _Account.AccountID.ToString();
                // Replacing the field makes the open-folder button use the newly chosen account.
                this._DBKey = _DBKey;

                // The view model is cleared first and then reloaded with the new key, in that
                // order.
                _ViewModel.DataClear();
                _ViewModel.TotalChange(_DBKey);

                this.Gailan_AccountSelect.ToSetTile(_Account.AccountName);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex.ToString(), ex);
            }
        }

        /// <summary>
        /// 鼠标进入事件处理
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">鼠标参数</param>
        private void M_mouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Closing and then reopening makes the popup show again on every entry, even when
                // it is already open.
                ToolTipPopup.IsOpen = false;
                ToolTipPopup.IsOpen = true;
                ToolTipPopup.HorizontalOffset = 15;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex.ToString(), ex);
            }
        }

        /// <summary>
        /// 打开日志目录
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">事件参数</param>
        private void Button_OpenDir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Records the click for tracking before any path checks, so it is counted even
                // when no folder opens.
                TrackingManager.ClickV2(EModuleCodeV2.account_info, 2034001L);
                string LogPath = EditorConfig.EditorLogDataPath; //获取日志路径
                // An empty configured path stops silently with no message.
                if(LogPath == string.Empty)
                {
                    return;
                }
                //将路径与账户ID进行拼接
                LogPath = Path.Combine(LogPath, _DBKey.Key);
                // The folder is the base path joined with the account key, for example base\1001.
                // If it is missing, the user sees a message instead.
                if (!Directory.Exists(LogPath))
                {
                    MessageDialog.Show("操作日志不存在，请先完成策略上传", "提示");
                    return;
                }
                // Quotes keep a path containing spaces as one explorer argument.
                System.Diagnostics.Process.Start("explorer.exe", "\"" + LogPath + "\"");
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 界面关闭
        /// </summary>
        /// <param name="sender">触发事件的对象</param>
        /// <param name="e">事件参数</param>
        private void OperationLogInterface_Closed(object sender, EventArgs e)
        {
            try
            {
                _ViewModel.FilterClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex.ToString(), ex);
            }
        }
        #endregion
    }
}
