/*
 * Popup window where the user picks customer accounts under an agent login and then registers the
 * picked ones. LoadData keeps the full customer list, and LoadSearchData turns it into
 * AccountSelectModel rows with every row selected. A MemoryGridHelper holds the rows and the
 * selection, and calls back into this window to copy rows, set selection flags and report counts.
 * Search text restarts a DispatcherTimer whose tick filters the full list and rebinds the grid.
 * Save maps the selected rows back to ManagerLoginItem. On a worker thread, AddDataAllInfo then
 * fills ReturnData and ReturnResult before the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Domain.Common;
using Pro.Common;
using Pro.EditorQH360Enterprise.Common;
using Pro.EditorQH360Enterprise.Manager;
using Pro.ExControls.Windows;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.PlatformQH360;
using Editor.Application.Manager;
using Pro.ExControls.UserControls;
using Privonex.MainSDK;
using Privonex.MainSDK.Models;
using Editor.Domain.Config;

namespace Pro.EditorQH360Enterprise.Controls.Account
{
    /// <summary>
    /// 代理账户选择
    /// </summary>
    public partial class AgentAccountSelect : PopupWindow
    {
        /// <summary>
        /// Customer entries chosen at the last save. Button_Ok_Click clears and rebuilds this list,
        /// and AddDataAllInfo reads it on the worker thread.
        /// </summary>
        public List<ManagerLoginItem> mSelectAccountData = new List<ManagerLoginItem>();
        /// <summary>
        /// Accounts produced by AddDataAllInfo: existing UserManager entries plus the rows returned
        /// by the add call. Each save attempt replaces it with a new list.
        /// </summary>
        public List<ResGetAccList> ReturnData = new List<ResGetAccList>();
        /// <summary>
        /// Set true only when AddDataAllInfo succeeds; cancel sets it false. The save path assigns
        /// it from a thread-pool thread.
        /// </summary>
        public bool ReturnResult;

        /// <summary>
        /// 母账户数据
        /// </summary>
        ManagerLoginModel mManagerLoginModel;

        /// <summary>
        /// Debounce timer for the search box. It is started on each text change and stopped after
        /// one tick.
        /// </summary>
        DispatcherTimer _Timer;

        /// <summary>
        /// Holds the grid rows, scroll bar and selection, and calls the Grid* methods below as
        /// callbacks.
        /// </summary>
        MemoryGridHelper<AccountSelectModel> _MemoryHelper;

        /// <summary>
        /// Unfiltered customer list from LoadData. Searches filter from it, and save maps selected
        /// IDs back to it.
        /// </summary>
        List<ManagerLoginItem> _AccountLoginItems = new List<ManagerLoginItem>();

        /// <summary>
        /// Command bound to Ctrl+A in Init. Its Executed handler runs SelectAll.
        /// </summary>
        private RoutedCommand SelectAllShortcut = new RoutedCommand();

        /// <summary>
        /// 正在以代码设置全选框状态
        /// </summary>
        private bool _IsDefaultSelect = false;

        /// <summary>
        /// The owner, when given, is used to center the popup. InitializeComponent must run before
        /// Init because Init wires events on the XAML controls.
        /// </summary>
        public AgentAccountSelect(Window aOwner , ManagerLoginModel aManagerLoginModel)
        {
            mManagerLoginModel = aManagerLoginModel;
            if (aOwner != null)
            {
                this.Owner = aOwner;
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
            else
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Called by the caller after construction. With no customers it shows a label and disables
        /// Save. _AccountLoginItems then stays empty, so Cancel closes without asking.
        /// </summary>
        public void LoadData(List<ManagerLoginItem> aCustomerList)
        { 
            try
            {
                if (aCustomerList == null || aCustomerList == null || aCustomerList.Count == 0)
                {
                    Label_Account.Content= "此账号下没有客户账户";
                    Label_Account.Visibility = Visibility.Visible;
                    Button_Save.IsEnabled = false;
                    return;
                }
                // Stored before binding so that later searches and the save step work from the
                // full list, not the filtered one.
                _AccountLoginItems = aCustomerList;
                LoadSearchData(aCustomerList);
            }
            catch (Exception ex)
            {

                Log.Print.Error("加载客户数据", ex);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            try
            {
                // Init wires the buttons, the search debounce, the select-all box, the Ctrl+A
                // binding and the grid helper callbacks.
                Button_Save.Click += new RoutedEventHandler(Button_Ok_Click);
                Button_Cancel.Click += new RoutedEventHandler(Button_Cancel_Click);
                _Timer = new DispatcherTimer();
                // The delay is in milliseconds. For example, with TextSearchDelay 500 the search
                // runs half a second after the last keystroke.
                _Timer.Interval = new TimeSpan(0, 0, 0, 0, EditorConfig.TextSearchDelay);
                _Timer.Tick += new EventHandler(_Timer_Tick);
                TextBox_Search.TextChanged += new System.Windows.Controls.TextChangedEventHandler(TextBox_Search_TextChanged);
                SelectAllCheck.Checked += new RoutedEventHandler(SelectAllCheck_Checked);
                SelectAllCheck.Unchecked += new RoutedEventHandler(SelectAllCheck_Unchecked);
                //注册快捷键
                HotkeyModel k = new HotkeyModel() { Key = Key.A, Modifier = ModifierKeys.Control };
                if (k != null)
                {
                    // Ctrl+A is routed through MyCustomerCommand to the same SelectAll used by the
                    // select-all checkbox.
                    this.MyCustomerCommand.Command = SelectAllShortcut;
                    this.MyCustomerCommand.Executed += new ExecutedRoutedEventHandler(MyCustomerCommand_Executed);
                    this.myKeyBinding.Key = k.Key;
                    this.myKeyBinding.Modifiers = k.Modifier;
                    this.myKeyBinding.Command = this.MyCustomerCommand.Command;
                }
                // The callbacks are assigned before InitControl so the helper has them when it
                // starts.
                _MemoryHelper = new MemoryGridHelper<AccountSelectModel>(this, MyGrid, MyScrollBar);
                _MemoryHelper.GridClearMateInfo = GridClearMateInfo;
                _MemoryHelper.GridCopyItem = GridCopyItem;
                _MemoryHelper.GridSelectCountChanged = GridSelectCountChanged;
                _MemoryHelper.GridSetSelectValue = GridSetSelectValue;
                _MemoryHelper.InitControl();
            }
            catch (Exception ex)
            {

                Log.Print.Error("初始化", ex);
            }
        }

        /// <summary>
        /// 取消事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // With nothing loaded the window closes at once. Otherwise the user must confirm. In
            // both cases ReturnResult is false.
            if (_AccountLoginItems == null || _AccountLoginItems.Count == 0)
            {
                ReturnResult = false;
                Close();
                return;
            }
            else if (MessageDialog.Show("未选择任何客户账户，确定取消吗？", "开户进度", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                ReturnResult = false;
                Close();
            }
        }

        /// <summary>
        /// 添加按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Selected rows carry only an ID, so each is matched back to the ManagerLoginItem with
            // the same uid. Any ID not found in the full list is dropped.
            var selectdatas = _MemoryHelper.ToGetSelectedDatas();
            mSelectAccountData.Clear();
            if (selectdatas != null && selectdatas.Count > 0)
            {
                foreach (AccountSelectModel data in selectdatas)
                {
                    ManagerLoginItem temp = _AccountLoginItems.Find(c => c.uid == data.ID);
                    if (temp != null)
                    {
                        mSelectAccountData.Add(temp);
                    }
                }
            }
            // With nothing matched, a message is shown and the window stays open.
            if (mSelectAccountData == null || mSelectAccountData.Count == 0)
            {
                MessageDialog.Show("您没有选择任何客户账户，请认真检查后再次提交！");
                return;
            }
            // The add runs on a thread-pool thread. ShowProcess(false) disables both buttons, and
            // the finally block re-enables them. The window closes through the dispatcher only on
            // success; on failure it stays open, and AddDataAllInfo has already queued its error
            // dialog.
            ThreadPool.QueueUserWorkItem(new WaitCallback(
                                    delegate(object a)
                                    {
                                        try
                                        {
                                            ShowProcess(false);
                                            ReturnResult = AddDataAllInfo();
                                            if (ReturnResult)
                                            {
                                                Editor.Domain.Common.InvokeHelper.Invoke(this, delegate()
                                                {
                                                    Close();
                                                }, System.Windows.Threading.DispatcherPriority.Normal);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Print.Error("保存客户数据异常", ex);
                                        }
                                        finally
                                        {
                                            ShowProcess(true);
                                        }
                                    }));
        }

        /// <summary>
        /// 绑定主数据
        /// </summary>
        private void LoadSearchData(List<ManagerLoginItem> aCustomerList)
        {
            try
            {
                // Builds one row per customer, with a display name showing user name and uid.
                List<AccountSelectModel> _temp = new List<AccountSelectModel>();
                foreach (var item in aCustomerList)
                {
                    AccountSelectModel temp = new AccountSelectModel();
                    temp.ID = item.uid;
                    temp.Name = string.Format("用户名：{0} 客户ID：{1}", item.userName, item.uid);
                    // A customer whose uid already appears in UserManager.UserAccounts is marked
                    // 添加中 and moved to the top.
                    if (UserManager.UserAccounts.Find(c=>c.AccID == item.uid) != null)
                    {
                        temp.SelectStatus = "添加中";
                        // Insert(0) reverses the order among known accounts. Example: customers 1,
                        // 2, 3 with 2 and 3 known bind as 3, 2, 1.
                        _temp.Insert(0,temp);
                    }
                    else
                    { 
                        temp.SelectStatus = "";
                        _temp.Add(temp);
                    }
                }
                // The sequence is clear, load, select each index, then update. Every bound row
                // starts selected, so each new search reselects all matching rows.
                _MemoryHelper.ToBindingDataClear();
                _MemoryHelper.ToLoadBindingDataIndex(_temp);
                if (_temp != null && _temp.Count > 0)
                {
                    for (int i = 0; i < _temp.Count; i++)
                    {
                        _MemoryHelper.ToSetSelect(i);
                    }
                }
                _MemoryHelper.ToBindingDataUpdate();
            }
            catch (Exception ex)
            {
                Log.Print.Error("绑定数据错误", ex);
            }
        }

        /// <summary>
        /// 清空信息
        /// </summary>
        private void GridClearMateInfo()
        {
            try
            {
                // Resets both the selected and total count displays to zero.
                SetRecordCount(0, 0);
            }
            catch (Exception ex)
            {

                Log.Print.Error("清空信息", ex);
            }
        }

        /// <summary>
        /// 复制数据
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        private void GridCopyItem(object obj1, object obj2)
        {
            try
            {
                // The helper supplies the target and source rows, and AccountSelectModel.Copy
                // moves the data across.
                AccountSelectModel target = obj1 as AccountSelectModel;
                AccountSelectModel data = obj2 as AccountSelectModel;
                target.Copy(data);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 数据集合改变
        /// </summary>
        /// <param name="aSelectCount"></param>
        /// <param name="aTotalCount"></param>
        private void GridSelectCountChanged(int aSelectCount, int aTotalCount)
        {
            try
            {
                SetRecordCount(aSelectCount, aTotalCount);
                // Maps counts to the tri-state select-all box. Zero total or zero selected gives
                // unchecked, all selected gives checked, and anything else gives null. Example: 3
                // of 5 selected gives the indeterminate state.
                if (aTotalCount == 0 || aSelectCount == 0)
                {
                    SetSelectAll(false);
                }
                else
                {
                    if (aSelectCount == aTotalCount)
                    {
                        SetSelectAll(true);
                    }
                    else
                    {
                        SetSelectAll(null);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置数据选择状态
        /// </summary>
        /// <param name="aData"></param>
        /// <param name="value"></param>
        private void GridSetSelectValue(object aData, bool value)
        {
            try
            {
                // Keeps SelectStatus in step with selection. Selecting a row with empty status
                // sets 添加中, and unselecting clears only 添加中, so any other status text is kept.
                AccountSelectModel item = aData as AccountSelectModel;
                item.ProSelected = value;
                if (value)
                {
                    if (item.SelectStatus == "")
                    {
                        item.SelectStatus = "添加中";
                    }
                }
                else
                {
                    if (item.SelectStatus == "添加中")
                    {
                        item.SelectStatus = "";
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置数据总量
        /// </summary>
        /// <param name="aSelectCount"></param>
        /// <param name="aTotalCount"></param>
        public void SetRecordCount(int aSelectCount, int aTotalCount)
        {
            try
            {
                //刷新数据总量
                Editor.Domain.Common.InvokeHelper.Invoke(RecordCount, delegate()
                {
                    RecordCount.RecordCountTextStr = aTotalCount.ToString();
                    RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                Log.Print.Error("设置数据总量", ex);
            }
        }

        /// <summary>
        /// 快捷键命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyCustomerCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Ctrl+A selects all rows, just like checking the box.
                SelectAll();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // This also fires when SetSelectAll checks the box from code. SelectAll then
                // returns at once because _IsDefaultSelect is true.
                SelectAll();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 取消全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // This also fires when SetSelectAll clears the box from code. UnselectAll then
                // returns at once through the _IsDefaultSelect guard.
                UnselectAll();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置选中所有
        /// </summary>
        /// <param name="value"></param>
        private void SetSelectAll(bool? value)
        {
            if (this != null)
            {
                // The checkbox is set on its own dispatcher through InvokeHelper.InvokeOnCheck.
                Editor.Domain.Common.InvokeHelper.InvokeOnCheck(SelectAllCheck, delegate()
                {
                    // The flag is raised around the assignment because setting IsChecked raises
                    // Checked or Unchecked inside it. Without the flag, a count update would
                    // trigger a full select or clear.
                    _IsDefaultSelect = true;
                    SelectAllCheck.IsChecked = value;
                    _IsDefaultSelect = false;
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAll()
        {
            try
            {
                // Skips the work when the checkbox change came from SetSelectAll rather than the
                // user.
                if (_IsDefaultSelect)
                {
                    return;
                }
                // Clears the selection first, then selects every index of the rows the helper
                // holds, which after a search are only the filtered rows.
                _MemoryHelper.ToClearSelect();
                List<AccountSelectModel> list = _MemoryHelper.ToGetAllDatas();
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        _MemoryHelper.ToSetSelect(i);
                    }
                }
                _MemoryHelper.ToBindingDataUpdate();
                // Forces the box to checked, which matters when Ctrl+A rather than the box started
                // the call.
                SetSelectAll(true);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 取消选择所有
        /// </summary>
        private void UnselectAll()
        {
            try
            {
                if (_IsDefaultSelect)
                {
                    return;
                }
                // Acts only when something is selected; SetSelectAll(false) then syncs the box.
                if (_MemoryHelper.ToGetSelectCount() != 0)
                {
                    _MemoryHelper.ToClearSelect();
                    //刷新UI
                    _MemoryHelper.ToBindingDataUpdate();
                    SetSelectAll(false);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 查询线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The search runs once per tick, and the timer is stopped in finally, so it
                // behaves as a one-shot delay.
                LoadDataSearch();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
            finally
            {
                _Timer.Stop();
            }
        }

        /// <summary>
        /// 等待搜索线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Restarting the timer on each keystroke resets the countdown, so typing "abc"
                // quickly gives one search, not three.
                if (_Timer.IsEnabled)
                {
                    _Timer.Stop();
                }
                _Timer.Start();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 进度查询
        /// </summary>
        private void LoadDataSearch()
        {
            try
            {
                string _text = "";
                // The search text is read on MyGrid's dispatcher through InvokeHelper before
                // filtering.
                Editor.Domain.Common.InvokeHelper.Invoke(MyGrid, delegate()
                {
                    _text = TextBox_Search.Text;
                }, System.Windows.Threading.DispatcherPriority.Normal);
                //根据用户名
                List<ManagerLoginItem> _CustomerInfo = _AccountLoginItems.FindAll(c => c.userName.Contains(_text) || c.uid.ToString().Contains(_text));
                // Matches are substring and case-sensitive, on user name or on uid as text. Empty
                // text matches every customer. Example: text "12" matches uid 3124.
                LoadSearchData(_CustomerInfo);
            }
            catch (Exception ex)
            {
                Log.Print.Error("加载所有客户账户", ex);
            }
        }

        /// <summary>
        /// 添加所有账户
        /// </summary>
        /// <returns></returns>
        private bool AddDataAllInfo()
        {
            try
            {
                // Reset on each call so a retry does not keep results from a failed attempt.
                ReturnData = new List<ResGetAccList>();
                List<UserAccAddItem> _Temp = new List<UserAccAddItem>();
                foreach (var item in mSelectAccountData)
                {
                    //如果添加中 直接添加
                    ResGetAccList _TempData = UserManager.UserAccounts.Find(c => c.AccID == item.uid);
                    // An account already in UserManager.UserAccounts is updated in place with the
                    // current name, token and agent login name, and OnlineStatus is set to 9999.
                    // It is then returned without an add call.
                    if (_TempData != null)
                    {
                        _TempData.AccID = item.uid;
                        _TempData.AccName = item.userName;
                        _TempData.AccessToken = item.accessToken;
                        _TempData.PA_Name = mManagerLoginModel.login_name;
                        _TempData.QH360Data.OnlineStatus = 9999;
                        ReturnData.Add(_TempData);
                        continue;
                    }

                    //不在添加中才添加
                    UserAccAddItem _TempAdd = new UserAccAddItem();
                    // Customers not yet known are gathered into one batch request, carrying the
                    // agent login name.
                    _TempAdd.AccID = item.uid;
                    _TempAdd.AccName = item.userName;
                    _TempAdd.LName = mManagerLoginModel.login_name;
                    _Temp.Add(_TempAdd);
                }
                // When nothing new is left, the method returns true with ReturnData holding only
                // existing accounts.
                if (_Temp != null && _Temp.Count > 0)
                {
                    //添加信息
                    UserAccAdds _Add = new UserAccAdds();
                    // The agent name is lower-cased here, while each item's LName keeps the login
                    // name as given.
                    _Add.AgentName = mManagerLoginModel.login_name.ToLower();
                    _Add.AgentPwd = mManagerLoginModel.login_password;
                    _Add.Platform = EPlatform.QH360;
                    _Add.PT = Pro.EditorQH360Enterprise.Config.ProductConfig.ExecProductType;
                    _Add.Accs = _Temp;
                    Result<List<ResGetAccList>> _AddResult = UserAccComp.AddUserAccs(_Add);
                    if (_AddResult.Status == EResutStatus.Success)
                    {
                        if (_AddResult.Body!=null && _AddResult.Body.Count>0)
                        {
                            for (int i = 0; i < _AddResult.Body.Count; i++)
                            { 
                                // A returned account with no access token gets the token of the
                                // selected customer with the same uid.
                                if (string.IsNullOrEmpty(_AddResult.Body[i].AccessToken))
                                {
                                    var tempdata = mSelectAccountData.Find(c => c.uid == _AddResult.Body[i].AccID);
                                    _AddResult.Body[i].AccessToken = tempdata.accessToken;
                                }
                            }
                        }
                        // Added accounts are appended after any reused ones, and success is
                        // reported.
                        ReturnData.AddRange(_AddResult.Body);
                        return true;
                    }
                    else
                    {
                        // Failure dialogs are raised on the window's dispatcher. Failure code
                        // 10007 opens AgentAccountCountLimit, owned by MianManager.Main; other
                        // codes show the first failure's message, or a default text when it is
                        // empty.
                        Editor.Domain.Common.InvokeHelper.Invoke(this, delegate()
                        {
                            //添加结果
                            if (_AddResult.Header != null && _AddResult.Header.Falures != null && _AddResult.Header.Falures.Length > 0)
                            {
                                if (_AddResult.Header.Falures[0].Code == 10007)
                                {
                                    AgentAccountCountLimit _w = new AgentAccountCountLimit(UserManager.CurrrentUser);
                                    _w.Owner = MianManager.Main;
                                    _w.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                    _w.Show();
                                }
                                else
                                {
                                    string errorStr = "开户失败，请稍后再试";
                                    if (!string.IsNullOrEmpty(_AddResult.Header.Falures[0].Mess))
                                    {
                                        errorStr = _AddResult.Header.Falures[0].Mess;
                                    }
                                    MessageDialog.Show(errorStr);
                                }
                            }
                            else
                            {
                                MessageDialog.Show("开户失败，请稍后再试");
                            }
                        },System.Windows.Threading.DispatcherPriority.Normal);
                    }
                    // Any non-success status ends the save with false, so the window stays open.
                    return false;
                }
                else
                {
                    //全部添加成功
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("添加所有账户", ex);
            }
            // Reached only after an exception was logged, which makes the save fail.
            return false;
        }

        /// <summary>
        /// Passing false disables Save and Cancel while the worker thread runs, and passing true
        /// re-enables them. The change runs on the window's dispatcher.
        /// </summary>
        private void ShowProcess(bool b)
        {
            Editor.Domain.Common.InvokeHelper.Invoke(this, delegate()
            {
                Button_Save.IsEnabled = b;
                Button_Cancel.IsEnabled = b;
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }
    }
}
