/*
 * Builds a comparison report that sets each account's totals for a chosen date range beside an
 * earlier reference range. The user picks an account group in the combo box, a device type with
 * radio buttons, and two date ranges. The create-report click stores the date filter in mFilter
 * and hands RefreshDataGrid to ReportCommand.DownloadAccountsReport as its callback.
 * RefreshDataGrid turns the returned accounts into VCompareAccounts rows, and ToLoad sorts a copy
 * of them and binds it through MemoryGridHelper. mAccountInfoDict and the combo items are kept in
 * step by loadAccount, AddAccount and RemoveAccount. The select-all checkbox and the grid helper
 * update each other, and _IsLoading stops that loop from repeating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections.Concurrent;
using Privonex.Tracking;
using  Report.Model;
using Privonex.Tracking.model;
using Report.Model.Common;
using Report.Bll;
using Report.Model.Config;
using Report.MainReport.Command;
using Report.Model.ReportDB;
using Report.Model.SQL.Enum;
using MyLog = Report.Model.Log.MyLog;
using Report.MainReport.Manage;
using Report.MainReport.Model.Export;
using Report.MainReport.Controls;
using Pro.ExControls.Windows;
using Report.MainReport.CustomControls.CustomControls.MemoryGrid;
using Report.Model.Search;
using Privonex.MainSDK.Models;
using Report.Model.CommonEnum;
using BLLManager = Report.Bll.BLLManager;
using InvokeHelper = Editor.Domain.Common.InvokeHelper;

namespace Report.MainReport.View.AccountRportControls
{
    /// <summary>
    /// AccountReports.xaml 的交互逻辑
    /// </summary>
    public partial class AccountReports : UserControl
    {
        /// <summary>
        /// Device filter passed to the report download. EquipmentType_Checked sets it, and it keeps
        /// its default value until one of the three radio buttons raises Checked.
        /// </summary>
        private DeviceType mCurrDevice;
        /// <summary>
        /// Date ranges captured by the last create-report click. RefreshDataGrid later reads them
        /// to build each row's date-range labels.
        /// </summary>
        private DateFilter mFilter;
        /// <summary>
        /// 行政商权限信息
        /// </summary>

        public static Func<PermissionConfig> GetPermission = null;

        /// <summary>
        /// Unsorted rows rebuilt by RefreshDataGrid. ToLoad sorts a copy, so this list keeps the
        /// order in which the accounts arrived.
        /// </summary>
        private List<VCompareAccounts> mEntityCollection = new List<VCompareAccounts>();
        /// <summary>
        /// Created in VSInit over CenterAccountGrid and MyScrollBar. This control feeds it rows and
        /// supplies the callbacks it uses for copying, selection counts, selecting and sorting.
        /// </summary>
        private MemoryGridHelper<VCompareAccounts> _GridHelper;
        /// <summary>
        /// Combo items. "AllAccount" has Value 0, "ShareAccount" has 1, and every named group has
        /// 2. Text doubles as the key into mAccountInfoDict.
        /// </summary>
        private ObservableCollection<AccountComboxItem> _dictComboxAgent = new ObservableCollection<AccountComboxItem>();
        /// <summary>
        /// Bound rows keyed by AccountID, rebuilt after each bind. If an AccountID appears twice,
        /// the later row overwrites the earlier one.
        /// </summary>
        private ConcurrentDictionary<long, VCompareAccounts> mBindingDataDictionary = new ConcurrentDictionary<long, VCompareAccounts>();
        /// <summary>
        /// Account groups. "AllAccount" holds every grouped account, "ShareAccount" holds those
        /// with an empty PA_Name, and any other key is a PA_Name. Each account therefore sits in
        /// "AllAccount" plus exactly one other list.
        /// </summary>
        private Dictionary<string, List<ResGetAccList>> mAccountInfoDict = new Dictionary<string, List<ResGetAccList>>();
        /// <summary>
        /// Command behind the Ctrl+A key binding set up in VSInit; executing it selects every grid
        /// row.
        /// </summary>
        private RoutedCommand mRoutedCommand = new RoutedCommand();
        /// <summary>
        /// True only while SetSelectAllCheckValue changes the checkbox in code. The Checked and
        /// Unchecked handlers fired by that change see it and return early, so they don't select or
        /// clear rows again.
        /// </summary>
        private bool _IsLoading;

        public AccountReports()
        {
            // InitializeComponent has to run first because VSInit reads and wires the named XAML
            // elements.
            InitializeComponent();
            VSInit();
        }
        private void VSInit()
        {
            HotkeyManager.LoadConfig("");

            #region 功能按钮
            // All three radio buttons share one handler, which picks the device from the sender's
            // Name.
            AllEquipment.Checked += new RoutedEventHandler(EquipmentType_Checked);
            PC.Checked += new RoutedEventHandler(EquipmentType_Checked);
            Mobile.Checked += new RoutedEventHandler(EquipmentType_Checked);

            // Both pickers are limited to the last 365 days. Only the main picker gets a change
            // handler, so editing the reference picker by hand never moves the main range.
            AccReport_Date.StartDate = DateTime.Now.AddDays(-365);
            AccReport_Date.EndDate = DateTime.Now;
            AccReport_Date.SelectedDateChanged += new RoutedEventHandler(AccReport_Date_SelectedDateChanged);
            AccReport_RefDate.StartDate = DateTime.Now.AddDays(-365);
            AccReport_RefDate.EndDate = DateTime.Now;

            Button_CreateReport.Click += new RoutedEventHandler(Button_CreateReport_Click);
            Button_Export.Click += new RoutedEventHandler(Button_Export_Click);

            // Every named group shares Value 2, so GetSelectAccountIDs identifies the selection by
            // the item's Text, not by SelectedValue.
            ComboBox_AgentAccount.SelectedValuePath = "Value";
            ComboBox_AgentAccount.DisplayMemberPath = "Text";
            // The two fixed entries are added first, so named groups appended later always come
            // after them.
            _dictComboxAgent.Add(new AccountComboxItem() { Text = "AllAccount", Value = 0 });
            _dictComboxAgent.Add(new AccountComboxItem() { Text = "ShareAccount", Value = 1 });
            ComboBox_AgentAccount.ItemsSource = _dictComboxAgent;
            #endregion

            #region DataGrid
            SelectAllCheck.Checked += new RoutedEventHandler(SelectAllCheck_Checked);
            SelectAllCheck.Unchecked += new RoutedEventHandler(SelectAllCheck_UnChecked);

            // Ctrl+A is routed through mRoutedCommand to
            // AccountReportC_CenterAccountGrid_Executed, which selects every row.
            var hKey = new HotkeyModel() { Key = Key.A, Modifier = ModifierKeys.Control };
            if (hKey != null)
            {
                HotkeyCommandBinding.Command = mRoutedCommand;
                HotkeyCommandBinding.Executed += new ExecutedRoutedEventHandler(AccountReportC_CenterAccountGrid_Executed);
                HotkeyKeyBinding.Key = hKey.Key;
                HotkeyKeyBinding.Modifiers = hKey.Modifier;
                HotkeyKeyBinding.Command = HotkeyCommandBinding.Command;
            }

            // The helper calls back into this control through the delegates assigned below to copy
            // rows, set selection, report selection counts and re-sort.
            _GridHelper = new MemoryGridHelper<VCompareAccounts>(this, CenterAccountGrid, MyScrollBar);
            _GridHelper.GridClearMateInfo = ToClearData;
            _GridHelper.GridCopyItem = ToCopyItem;
            _GridHelper.GridSelectCountChanged = GridSelectCountChanged;
            _GridHelper.GridSetSelectValue = ToSetSelected;
            _GridHelper.GridSortBindingDataIndex = ToSortBindingDataIndex;
            _GridHelper.InitControl();

            #endregion

            // The defaults are two adjacent seven-day windows. The current range runs from today
            // minus 7 to today minus 1, and the reference range from today minus 14 to today minus
            // 8.
            AccReport_Date.SelectedStartDate = DateTime.Now.AddDays(-7).Date;
            AccReport_Date.SelectedEndDate = DateTime.Now.AddDays(-1).Date;
            AccReport_RefDate.SelectedStartDate = DateTime.Now.AddDays(-14).Date;
            AccReport_RefDate.SelectedEndDate = DateTime.Now.AddDays(-8).Date;


        }
        
        /// <summary>
        /// 加载账户列表信息
        /// </summary>
        public void loadAccount()
        {            
            try
            {
                // Clears the dictionary and recreates both fixed keys, so every group is rebuilt
                // from the account list fetched below.
                if (mAccountInfoDict != null && mAccountInfoDict.Count > 0)
                {
                    mAccountInfoDict.Clear();
                }
                mAccountInfoDict["AllAccount"] = new List<ResGetAccList>();
                mAccountInfoDict["ShareAccount"] = new List<ResGetAccList>();
                //获取账户列表
                List<ResGetAccList> accList = BLLManager.AccountManager.D_GetAccountList();
                if (accList != null && accList.Count > 0)
                {
                    // Only accounts whose QH360Data.IsCloud is 1 are grouped; all others appear in
                    // no list.
                    foreach (ResGetAccList model in accList.FindAll(a =>a.QH360Data.IsCloud==1))
                    {
                        string paName = model.PA_Name;
                        if (!String.IsNullOrEmpty(paName))
                        {
                            if (!mAccountInfoDict.ContainsKey(paName))
                            {
                                mAccountInfoDict[paName] = new List<ResGetAccList>();
                                // Combo items change only through InvokeHelper.Invoke on the combo
                                // box, while the dictionary is written on the calling thread.
                                InvokeHelper.Invoke(ComboBox_AgentAccount, () =>
                                {
                                    _dictComboxAgent.Add(new AccountComboxItem() { Text = paName, Value = 2 });
                                });
                            }
                            mAccountInfoDict[paName].Add(model);
                        }
                        else
                        {
                            mAccountInfoDict["ShareAccount"].Add(model);
                        }
                        // Every grouped account is also added to "AllAccount", whatever its
                        // PA_Name.
                        mAccountInfoDict["AllAccount"].Add(model);
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }
        #region 功能按钮

        void Button_CreateReport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TrackingManager.ClickV2(EModuleCodeV2.QH_Account, 5002000, "点击生成账户分析报告", "", EDepth.DEPTH_0);

                var model = GetPermission();
                // A dialog is shown only when a config is returned and it denies the account
                // report. If CheckManager.GeneralCheck fails first, the method returns without
                // showing it. A null config lets generation continue.
                if (model != null && !model.IsShowAccountReport)
                {
                    if (!CheckManager.GeneralCheck())
                    {
                        return;
                    }
                    var fileLimit = new FileTypeLimit(FileExtension.xlsx);
                    fileLimit.TextBlock_Desc.Text = "NoPermissionType";
                    fileLimit.Owner = Application.Current.MainWindow;
                    fileLimit.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    fileLimit.Show();
                    return;
                }

                // mFilter is assigned here, before the download starts, because the
                // RefreshDataGrid callback reads it for the row labels.
                List<long> accIdList = GetSelectAccountIDs();
                mFilter = GetFilterInfo();
                // When the download is accepted, the button stays disabled until the finally block
                // in RefreshDataGrid re-enables it. That finally runs even when the result list is
                // empty.
                if (ReportCommand.DownloadAccountsReport(accIdList, mFilter, mCurrDevice, RefreshDataGrid))
                {
                    InvokeHelper.Invoke(this, () =>
                    {
                        Button_CreateReport.IsEnabled = false;
                    });
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        void Button_Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TrackingManager.ClickV2(EModuleCodeV2.QH_Account, 5003000, "点击导出数据", "", EDepth.DEPTH_0);

                // Only the rows selected in the grid are exported; if none are selected, a
                // "NoData" message is shown instead.
                var selectedItems = _GridHelper.ToGetSelectedDatas();
                if (selectedItems == null || selectedItems.Count == 0)
                {
                    InvokeHelper.Invoke(this, () =>
                    {
                        MessageDialog.Show("NoData");
                    });
                    return;
                }

                // Column titles follow the key order in ExportColumnConfig.CompareAccountRpt. A
                // key missing from CompareAccountsColumn throws, and the error is logged, so
                // nothing is exported.
                List<string> keyList = new List<string>();
                keyList.AddRange(ExportColumnConfig.CompareAccountRpt);
                List<string> titleList = new List<string>();
                foreach (string key in keyList)
                {
                    titleList.Add(ExportColumnSource.CompareAccountsColumn[key].Title.ToString());
                }
                ReportCommand.ExportCompareAccountReport(selectedItems, titleList);
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("账户导出失败:", ex);
            }
        }

        void EquipmentType_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only Checked is handled, so the device is set by whichever radio button became
                // checked. A name matching none of the three cases falls back to Mobile.
                RadioButton RadioButton = sender as RadioButton;
                if (RadioButton != null)
                {
                    var temp = RadioButton.Name;
                    switch (temp)
                    {
                        case "AllEquipment":
                            mCurrDevice = DeviceType.All;
                            break;
                        case "PC":
                            mCurrDevice = DeviceType.PC;
                            break;
                        case "Mobile":
                            mCurrDevice = DeviceType.Mobile;
                            break;
                        default:
                            mCurrDevice = DeviceType.Mobile;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("获取设备类型出错:", ex);
            }
        }

        void AccReport_Date_SelectedDateChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // When SelectedDateType is 0, the reference range is left as it is.
                if (AccReport_Date.SelectedDateType != 0)
                {

                    DateTime startDate = AccReport_Date.SelectedStartDate;
                    // Builds an equally long window that ends just before the current one. If the
                    // current range is day 10 to day 16, days is 6, so the reference range becomes
                    // day 3 to day 9.
                    var days = (AccReport_Date.SelectedEndDate - startDate).Days;
                    DateTime compareStartDate = startDate.AddDays(-(days + 1));
                    DateTime compareEndDate = compareStartDate.AddDays(days);
                    if (AccReport_RefDate.StartDate.HasValue)
                    {
                        // If that window would start on or before the reference picker's earliest
                        // allowed date, the start is clamped to that date. The end is then
                        // recomputed so the length stays days + 1, and the window may overlap the
                        // current range.
                        if (compareStartDate.Date <= AccReport_RefDate.StartDate.Value.Date)
                        {
                            compareStartDate = AccReport_RefDate.StartDate.Value;
                        }
                        compareEndDate = compareStartDate.AddDays(days);
                    }
                    AccReport_RefDate.SelectedStartDate = compareStartDate;
                    AccReport_RefDate.SelectedEndDate = compareEndDate;
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("更新时间比较出错:", ex);
            }
        }
        #endregion

        #region 分页功能块

        void ToClearData()
        {
        }

        void ToCopyItem(object oFrom, object oTo)
        {
            try
            {
                // Delegates the copy to VCompareAccounts.Copy. If either object is not a
                // VCompareAccounts, the cast gives null and the resulting exception is logged.
                VCompareAccounts from = oFrom as VCompareAccounts;
                VCompareAccounts to = oTo as VCompareAccounts;
                from.Copy(to);
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        void GridSelectCountChanged(int selectCount, int totalCount)
        {
            try
            {
                // Maps counts to the checkbox's three states. No rows or none selected means
                // unchecked, all selected means checked, and a partial selection means null
                // (indeterminate). For example, 3 selected out of 10 gives null.
                if (totalCount == 0 || selectCount == 0)
                {
                    SetSelectAllCheckValue(false);
                }
                else if (selectCount == totalCount)
                {
                    SetSelectAllCheckValue(true);
                }
                else
                {
                    SetSelectAllCheckValue(null);
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        void ToSetSelected(object o, bool v)
        {
            try
            {
                (o as VCompareAccounts).ProSelected = v;
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Current sort column and direction. They start as "ReportIndex" descending and are reused
        /// by every ToLoad, including the one after new data arrives.
        /// </summary>
        string mOrderBy = "ReportIndex";
        ESqlOrder mOrderType = ESqlOrder.Desc;
        void ToSortBindingDataIndex(string orderby, ListSortDirection? listSortDirection)
        {
            mOrderBy = orderby;
            // An empty column name resets to the default order. Otherwise a null or unrecognised
            // direction is treated as ascending. Either way the full collection is re-sorted and
            // rebound.
            if (string.IsNullOrEmpty(mOrderBy))
            {
                mOrderBy = "ReportIndex";
                mOrderType = ESqlOrder.Desc;
            }
            else
            {
                switch (listSortDirection)
                {
                    case ListSortDirection.Ascending:
                        {
                            mOrderType = ESqlOrder.Asc;
                        }
                        break;
                    case ListSortDirection.Descending:
                        {
                            mOrderType = ESqlOrder.Desc;
                        }
                        break;
                    default:
                        {
                            mOrderType = ESqlOrder.Asc;
                        }
                        break;
                }
            }
            ToLoad();
        }

        #endregion
        #region 根据全选设置状态控制按钮的显示与否

        void AccountReportC_CenterAccountGrid_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ToSelectAll();
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        void SelectAllCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ToSelectAll();
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        void SelectAllCheck_UnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                ToUnSelectAll();
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        void SetSelectAllCheckValue(bool? value)
        {
            InvokeHelper.InvokeOnCheck(SelectAllCheck, () =>
            {
                // Sets _IsLoading around the change so the Checked or Unchecked event it raises
                // doesn't call ToSelectAll or ToUnSelectAll again. Without it, ToSelectAll setting
                // the box to true would re-enter itself.
                _IsLoading = true;
                SelectAllCheck.IsChecked = value;
                _IsLoading = false;
            });
        }

        void ToSelectAll()
        {
            try
            {
                if (_IsLoading)
                {
                    return;
                }

                // Selection is cleared, then every index from 0 to Count - 1 is selected, and the
                // grid is refreshed once at the end rather than once per row.
                _GridHelper.ToClearSelect();

                var bindingDatas = _GridHelper.ToGetAllDatas();
                if (bindingDatas != null)
                {
                    for (int i = 0; i < bindingDatas.Count; i++)
                    {
                        _GridHelper.ToSetSelect(i);
                    }
                }

                _GridHelper.ToBindingDataUpdate();
                SetSelectAllCheckValue(true);
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        void ToUnSelectAll()
        {
            try
            {
                if (_IsLoading)
                {
                    return;
                }

                // Does nothing when no rows are selected, so the checkbox is left as it was.
                if (_GridHelper.ToGetSelectCount() != 0)
                {
                    _GridHelper.ToClearSelect();
                    _GridHelper.ToBindingDataUpdate();
                    SetSelectAllCheckValue(false);
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        #endregion
        #region 数据查询

        /// <summary>
        /// 查询
        /// </summary>
        public void ToLoad()
        {
            try
            {
                //搜索数据               
                List<VCompareAccounts> data = new List<VCompareAccounts>();
                // Copies the rows so that sorting never reorders mEntityCollection.
                foreach (VCompareAccounts model in mEntityCollection)
                {
                   
                    data.Add(model);
                }

                if (!string.IsNullOrEmpty(mOrderBy))
                {

                    // i flips the sign of every comparison. For example, with RCost 5 and 8 in
                    // descending order, i * (5 compared to 8) = -1 * -1 = 1, so the 8 row comes
                    // first.
                    int i = 1;
                    if (mOrderType == ESqlOrder.Desc)
                    {
                        i = -1;
                    }
                    data.Sort((x, y) =>
                    {
                        switch (mOrderBy)
                        {
                            case "VAccountName":
                                {
                                    return i * x.VAccountName.CompareTo(y.VAccountName);
                                }
                            case "RDate":
                                {
                                    return i * x.RDate.CompareTo(y.RDate);
                                }
                            case "VRefDateRange":
                                {
                                    return i * x.VRefDateRange.CompareTo(y.VRefDateRange);
                                }
                            case "RImpression":
                                {
                                    return i * x.RImpression.CompareTo(y.RImpression);
                                }
                            case "RefReportImpression":
                                {
                                    return i * x.RefReportImpression.CompareTo(y.RefReportImpression);
                                }
                            case "RClick":
                                {
                                    return i * x.RClick.CompareTo(y.RClick);
                                }
                            case "RefReportClick":
                                {
                                    return i * x.RefReportClick.CompareTo(y.RefReportClick);
                                }
                            case "RCtr":
                                {
                                    return i * x.RCtr.CompareTo(y.RCtr);
                                }
                            case "RefReportCtr":
                                {
                                    return i * x.RefReportCtr.CompareTo(y.RefReportCtr);
                                }
                            case "RCost":
                                {
                                    return i * x.RCost.CompareTo(y.RCost);
                                }
                            case "RefReportCost":
                                {
                                    return i * x.RefReportCost.CompareTo(y.RefReportCost);
                                }
                            case "RCpc":
                                {
                                    return i * x.RCpc.CompareTo(y.RCpc);
                                }
                            case "RefReportCpc":
                                {
                                    return i * x.RefReportCpc.CompareTo(y.RefReportCpc);
                                }
                            default:
                                {
                                    return 1;
                                }
                        }

                    });
                }

                BindGridData(data);
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="data"></param>
        void BindGridData(List<VCompareAccounts> data)
        {
            try
            {
                // Returns early when the helper has not been created yet.
                if (_GridHelper == null)
                {
                    return;
                }
                // Order matters here. The old data is cleared, the new list is loaded, the grid is
                // refreshed, and only then is the AccountID lookup rebuilt from the helper's data.
                _GridHelper.ToBindingDataClear();
                _GridHelper.ToLoadBindingDataIndex(data);
                _GridHelper.ToBindingDataUpdate();

                mBindingDataDictionary.Clear();
                var allDatas = _GridHelper.ToGetAllDatas();
                if (allDatas != null && allDatas.Count > 0)
                {
                    foreach (var model in allDatas)
                    {
                        mBindingDataDictionary[model.AccountID] = model;
                    }
                }

            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("账户维度查询绑定数据出错:", ex);
            }
        }
        #endregion

        #region 返回该商户下的所有账户名
        /// <summary>
        /// 返回该商户下的所有账户名
        /// </summary>
        public List<string> ReturnAgentName()
        {
            // Returns a new list of every group key, including "AllAccount" and "ShareAccount", so
            // callers can't change the dictionary's keys through it.
            return mAccountInfoDict.Keys.ToList();
        }

        #endregion

        #region 增加一个账户，更新账户
        /// <summary>
        /// 增加一个账户
        /// </summary>
        /// <param name="aAccount"></param>
        public void AddAccount(ResGetAccList aAccount)
        {
            try
            {
                if (aAccount == null)
                {
                    return;
                }
                // An empty PA_Name is filed under "ShareAccount". Unlike loadAccount, this method
                // doesn't check IsCloud. The fixed "AllAccount" key must already exist, as
                // loadAccount creates it, or the add below throws and is logged.
                string paName = aAccount.PA_Name;
                if (string.IsNullOrEmpty(paName))
                {
                    paName = "ShareAccount";
                }
                // A new group name also adds a combo item with Value 2, marshalled through
                // InvokeHelper.
                if (!mAccountInfoDict.ContainsKey(paName))
                {
                    mAccountInfoDict[paName] = new List<ResGetAccList>();
                    InvokeHelper.Invoke(ComboBox_AgentAccount, () =>
                    {
                        _dictComboxAgent.Add(new AccountComboxItem() { Text = paName, Value = 2 });
                    });
                }
                mAccountInfoDict[paName].Add(aAccount);
                mAccountInfoDict["AllAccount"].Add(aAccount);
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }
        /// <summary>
        /// 删除账户
        /// </summary>
        /// <param name="aIdList"></param>
        public void RemoveAccount(List<long> aIdList)
        {
            try
            {
                if (aIdList == null || aIdList.Count == 0)
                {
                    return;
                }
                // Looks each account up in a freshly fetched account list first, then in the
                // cached "AllAccount" list. IDs found in neither are skipped.
                List<ResGetAccList> accList = BLLManager.AccountManager.D_GetAccountList();
                if (accList != null && accList.Count > 0)
                {
                    foreach (var item in aIdList)
                    {
                        var account = accList.Find(a => a.AccID == item) ?? mAccountInfoDict["AllAccount"].Find(a => a.AccID == item);
                        if (account == null)
                        {
                            continue;
                        }
                        string paName = account.PA_Name;
                        if (!string.IsNullOrEmpty(paName))
                        {
                            if (mAccountInfoDict.ContainsKey(paName))
                            {
                                mAccountInfoDict[paName].Remove(account);
                                // When a named group becomes empty, its key is removed, and so is
                                // the first combo item whose Text matches it.
                                if (mAccountInfoDict[paName] == null || mAccountInfoDict[paName].Count == 0)
                                {
                                    mAccountInfoDict.Remove(paName);
                                    InvokeHelper.Invoke(ComboBox_AgentAccount, () =>
                                    {
                                        foreach (var agent in _dictComboxAgent)
                                        {
                                            if (agent.Text.Equals(paName))
                                            {
                                                _dictComboxAgent.Remove(agent);
                                                break;
                                            }
                                        }
                                    });
                                }
                            }
                        }
                        else
                        {
                            mAccountInfoDict["ShareAccount"].Remove(account);
                        }
                        // Every account found is also removed from "AllAccount", whichever group
                        // it belonged to.
                        mAccountInfoDict["AllAccount"].Remove(account);
                    }
                }
                else
                {
                    // With no accounts returned, every group is dropped, and the two fixed keys
                    // are recreated empty. The combo keeps only its "AllAccount" and "ShareAccount" entries.
                    mAccountInfoDict.Clear();
                    mAccountInfoDict["AllAccount"] = new List<ResGetAccList>();
                    mAccountInfoDict["ShareAccount"] = new List<ResGetAccList>();
                    InvokeHelper.Invoke(ComboBox_AgentAccount, () =>
                    {
                        int count = _dictComboxAgent.Count;
                        // Stepping count and j back after each removal keeps the index on the item
                        // that shifted into the freed slot. With [AllAccount, ShareAccount, A, B],
                        // removing A at j = 2 moves B to index 2, and the next pass checks index 2
                        // again.
                        for (int j = 0; j < count; j++)
                        {
                            if (!_dictComboxAgent[j].Text.Equals("AllAccount") && !_dictComboxAgent[j].Text.Equals("ShareAccount"))
                            {
                                _dictComboxAgent.Remove(_dictComboxAgent[j]);
                                count--;
                                j--;
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }
        /// <summary>
        /// Removes the listed IDs from each named group by replacing its list with a filtered copy.
        /// Unknown group names are ignored. "AllAccount" and the combo items are not touched, and
        /// emptied groups keep their keys.
        /// </summary>
        public void RemoveAccount(Dictionary<string, List<long>> aDic)
        {
            try
            {
                if (aDic == null || aDic.Count == 0)
                {
                    return;
                }
                foreach (var item in aDic)
                {
                    if (mAccountInfoDict.ContainsKey(item.Key))
                    {
                        var _DelIDs = item.Value.ToList();
                        var _Infos = mAccountInfoDict[item.Key].ToList();
                        _Infos.RemoveAll(a => _DelIDs.Contains(a.AccID));
                        mAccountInfoDict[item.Key] = _Infos;
                    }
                }

            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("批量更新分组报错:", ex);
            }
        }
        #endregion

        #region 获取更新数据
        /// <summary>
        /// 获取选中的账户
        /// </summary>
        /// <returns></returns>
        List<long> GetSelectAccountIDs()
        {
            List<long> accIDList = new List<long>();
            try
            {
                // The selected item's Text is the dictionary key, so a group such as "AllAccount"
                // yields all its cloud accounts. With nothing selected, the list is empty. A Text
                // missing from the dictionary throws, and the method returns null.
                AccountComboxItem agent = ComboBox_AgentAccount.SelectedItem as AccountComboxItem;
                if (agent != null)
                {                    
                    string agentName = agent.Text;
                    List<ResGetAccList> accInfo = mAccountInfoDict[agentName];
                    if (accInfo != null && accInfo.Count > 0)
                    {
                        foreach (ResGetAccList acc in accInfo)
                        {
                            // Only accounts with IsCloud equal to 1 are sent to the report
                            // download.
                            if (acc.QH360Data.IsCloud == 1)
                            {
                                accIDList.Add(acc.AccID);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                accIDList = null;
                MyLog.Log.Print.Error("账户维度获取选中账户失败:", ex);
            }
            return accIDList;
        }
        /// <summary>
        /// 获取选中时间范围
        /// </summary>
        /// <returns></returns>
        DateFilter GetFilterInfo()
        {
            // Copies both pickers' selected ranges into a new filter. If reading them throws, the
            // method returns null instead.
            var dateFilter = new DateFilter();
            try
            {
                dateFilter.CurrentDate = new DateRange();
                dateFilter.CurrentDate.StartDate = AccReport_Date.SelectedStartDate;
                dateFilter.CurrentDate.EndDate = AccReport_Date.SelectedEndDate;
                dateFilter.RefDate = new DateRange();
                dateFilter.RefDate.StartDate = AccReport_RefDate.SelectedStartDate;
                dateFilter.RefDate.EndDate = AccReport_RefDate.SelectedEndDate;
            }
            catch (Exception ex)
            {
                dateFilter = null;
                MyLog.Log.Print.Error("账户维度获取日期范围失败:", ex);
            }

            return dateFilter;
        }
        #endregion

        #region 刷新数据Grid
        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="aDataList"></param>
        public void RefreshDataGrid(List<ResGetAccList> aDataList)
        {
            try
            {
                // A null or empty result leaves the existing rows on screen. The finally block
                // still re-enables the create button.
                if (aDataList == null || aDataList.Count == 0)
                {
                    return;
                }
                mEntityCollection.Clear();
                foreach (var acc in aDataList)
                {
                    VCompareAccounts vAccRpt = new VCompareAccounts();
                    vAccRpt.AccountID = acc.AccID;
                    vAccRpt.VAccountName = acc.AccName;
                    // Each range label is the short start date, the separator "至", and the short
                    // end date, taken from the mFilter captured at click time.
                    vAccRpt.VDataRange = mFilter.CurrentDate.StartDate.ToShortDateString() + "至" + mFilter.CurrentDate.EndDate.ToShortDateString();
                    vAccRpt.VRefDateRange = mFilter.RefDate.StartDate.ToShortDateString() + "至" + mFilter.RefDate.EndDate.ToShortDateString();

                    var data = acc.QH360Data.ReportData as AccountReportData;
                    if (data != null && data.SelectReport != null && data.ComparedReport != null)
                    {
                        // Totals are summed across the report entries, and CPC and CTR are derived
                        // from those totals. For example, cost 150, 30 clicks and 1200 impressions
                        // give a CPC of 5 and a CTR of 0.025.
                        vAccRpt.RCost = data.SelectReport.Select(acc2 => acc2.RCost).Sum();                        
                        vAccRpt.RImpression = data.SelectReport.Select(acc2 => acc2.RImpression).Sum();
                        vAccRpt.RClick = data.SelectReport.Select(acc2 => acc2.RClick).Sum();
                        vAccRpt.RCpc = Get(vAccRpt.RCost, vAccRpt.RClick);
                        vAccRpt.RCtr = Get(vAccRpt.RClick, vAccRpt.RImpression);
                        vAccRpt.RefReportCost = data.ComparedReport.Select(acc2 => acc2.RCost).Sum();
                        vAccRpt.RefReportImpression = data.ComparedReport.Select(acc2 => acc2.RImpression).Sum();
                        vAccRpt.RefReportClick = data.ComparedReport.Select(acc2 => acc2.RClick).Sum();
                        vAccRpt.RefReportCpc = Get(vAccRpt.RefReportCost, vAccRpt.RefReportClick);
                        vAccRpt.RefReportCtr = Get(vAccRpt.RefReportClick, vAccRpt.RefReportImpression);
                    }
                    // Runs even when the report data is missing or incomplete. In that case the
                    // metric fields keep their defaults.
                    vAccRpt.SetRefReportData();
                    mEntityCollection.Add(vAccRpt);
                }
                //开始查询
                ToLoad();

            }
            catch (Exception ex)
            {
                // Any failure while building the rows is logged. The rows built up to that point
                // stay in mEntityCollection but are not rebound.
                MyLog.Log.Print.Error("账户维度刷新数据出错:", ex);
            }
            finally
            {
                InvokeHelper.Invoke(this, () =>
                {
                    Button_CreateReport.IsEnabled = true;
                });
            }
        }
        /// <summary>
        /// 除数不能为0，否则会报错
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        static double Get(double a, double b)
        {
            try
            {
                // Double division by zero gives infinity or NaN rather than throwing, so this
                // check is what keeps a row's ratio at 0 when it has no clicks or impressions.
                if (b == 0)
                {
                    return 0d;
                }
                return a / b;
            }
            catch (Exception)
            {
                return 0d;
            }
        }
        #endregion

        #region 导出

        /// <summary>
        /// 获取需要导出的数据
        /// </summary>
        /// <param name="ORpt"></param>
        /// <returns></returns>
        public static List<string> GetContentData(VCompareAccounts ORpt)
        {
            // Builds 13 strings in a fixed order. They are the name, the current range and the
            // reference range, then current and reference pairs for impressions, clicks, CTR text,
            // cost and CPC text. A null row yields an empty list.
            List<string> ListContent = new List<string>();
            try
            {
                if (ORpt != null)
                {
                    ListContent.Add(ORpt.VAccountName.ToString());
                    ListContent.Add(ORpt.VDataRange);
                    ListContent.Add(ORpt.VRefDateRange);
                    ListContent.Add(ORpt.RImpression.ToString());
                    ListContent.Add(ORpt.RefReportImpression.ToString());
                    ListContent.Add(ORpt.RClick.ToString());
                    ListContent.Add(ORpt.RefReportClick.ToString());
                    ListContent.Add(ORpt.VReportCtr);
                    ListContent.Add(ORpt.VRefReportCtr);
                    ListContent.Add(ORpt.RCost.ToString());
                    ListContent.Add(ORpt.RefReportCost.ToString());
                    ListContent.Add(ORpt.VReportCpc);
                    ListContent.Add(ORpt.VRefReportCpc);
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error("构造导出数据出错", ex);
            }
            return ListContent;
        }
        #endregion
    }

}
