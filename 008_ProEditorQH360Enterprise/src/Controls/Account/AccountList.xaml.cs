/*
 * Shows the signed-in advertising accounts in a WPF grid that keeps its own in-memory cache and
 * can filter, sort, select, export and fetch reports for them. Outside callers push account data
 * in through UpdateAccounts, UpdateAccount, UpdateAccountStatus, UpdateAccountReport and
 * RemoveAccounts. Those methods fold the data into the master dictionary CDic. NeedLoadData then
 * filters and sorts a snapshot of CDic and hands it to MemoryGridHelper, and CDicGrid records
 * which view-model object the grid shows for each account ID so later updates can reach the
 * visible row. The helper reports selection, sorting, copying and row-button clicks back through
 * delegate callbacks set in InitControl. Long jobs (delete, refresh, report loading, CSV export)
 * run on thread-pool threads and marshal UI changes back through InvokeHelper; refresh and report
 * loading use the CRefreshStatus and CReportStatus flags so the user can cancel between accounts.
 */
using Editor.Application;
using Editor.Application.Manager;
using Editor.Application.AppSystem;
using Editor.Application.Selector;
using Editor.BLL;
using Editor.Domain;
using Editor.Domain.SQL.Enum;
using Privonex.MainSDK.Models;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Editor.Domain.CommEnum;
using Editor.Application.CustomControls.CustomDataGrid;
using Pro.EditorQH360Enterprise.Controls.Account.Model;
using Pro.EditorQH360Enterprise.Controls.Account.Report;
using MAccountRpt = Report.Model.ReportDB.MAccountRpt;
using System.Collections.ObjectModel;
using CsvHelper;
using System.IO;
using Microsoft.Win32;
using Editor.Domain.Setting;
using System.Windows.Documents;
using Pro.EditorQH360Enterprise.Common;
using Pro.PlatformQH360;
using Pro.EditorQH360Enterprise.Manager;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Privonex.Tracking.model;
using Pro.ExControls.Windows;
using Pro.ExControls.AttachedProperty;

namespace Pro.EditorQH360Enterprise.Controls.Account
{
    /// <summary>
    /// AccountList.xaml 的交互逻辑
    /// </summary>
    public partial class AccountList : UserControl
    {
        /// <summary>
        /// Pending-reload flag, read and cleared by two paths: AccountList_Loaded re-runs
        /// NeedLoadData when the flag is set, and ReloadIfNeeded re-reads the saved common/remark
        /// settings on a pool thread. Whichever path runs first clears the flag, so the other one
        /// then does nothing.
        /// </summary>
        public bool NeedReload = false;


        /// <summary>
        /// 缓存下拉过滤代理列表
        /// </summary>
        private Dictionary<string, string> CDicAgent = new Dictionary<string, string>();
        /// <summary>
        /// Items for ComboBox_SearchType. InitControl adds two fixed entries with Value 0 and 1,
        /// and UpdateAccounts appends one entry per agent with Value 2. UpdateSearchModel casts
        /// Value straight to AccountSearchItemType, so every entry's Value must be a valid member
        /// of that enum.
        /// </summary>
        private ObservableCollection<AccountComboxItem> CDataSource_AccountComboxItem = new ObservableCollection<AccountComboxItem>();
        /// <summary>
        /// 列表主缓存数据
        /// </summary>
        private ConcurrentDictionary<long, AccountItemViewModel> CDic = new ConcurrentDictionary<long, AccountItemViewModel>();
        /// <summary>
        /// 绑定界面列表缓存
        /// </summary>
        private ConcurrentDictionary<long, AccountItemViewModel> CDicGrid = new ConcurrentDictionary<long, AccountItemViewModel>();

        /// <summary>
        /// Created at the end of InitControl. It stays null until then, which is why BindGridData
        /// checks it before use.
        /// </summary>
        private MemoryGridHelper<AccountItemViewModel> MyGridHelper;

        /// <summary>
        /// Bound to Ctrl+A through SelectAllCommandBinding and SelectAllKeyBinding in InitControl.
        /// Executing it selects every row.
        /// </summary>
        private RoutedCommand SelectAllCommand = new RoutedCommand();
        /// <summary>
        /// True only while SetSelectAllCheck writes SelectAllCheck.IsChecked. That write raises
        /// Checked or Unchecked, whose handlers call SelectAllRows or ClearAllRows. Both return at
        /// once while this flag is set, so a check state set by code never changes the row
        /// selection a second time.
        /// </summary>
        private bool IsSettingSelectAllCheck;
        /// <summary>
        /// State of the batch refresh started by Button_Refresh_Click: NotStart when idle, Start
        /// while the worker runs, and Cancel after the user confirms cancelling. The worker tests
        /// for Cancel before each account and resets the value to NotStart on the UI thread when it
        /// ends.
        /// </summary>
        private ETaskStatus CRefreshStatus;
        /// <summary>
        /// State of the report batch in LoadReports, with the same NotStart/Start/Cancel values.
        /// Besides the per-account check in LoadReports, LoadAccountReport stops waiting for a
        /// fetch when it sees Cancel, and UpdateAccountReport ignores results while it is Cancel.
        /// </summary>
        private ETaskStatus CReportStatus;

        /// <summary>
        /// Can be called from any thread: the text update is marshalled to the RecordCount
        /// control's dispatcher. Both counts are shown as plain integer strings, for example 3
        /// selected of 120 total.
        /// </summary>
        public void SetRecordCount(int aSelectCount, int aTotalCount)
        {
            try
            {
                InvokeHelper.Invoke(RecordCount, () =>
                {
                    RecordCount.RecordCountTextStr = aTotalCount.ToString();
                    RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                });
            }
            catch (Exception ex)
            {
                Log.Print.Error("SetRecordCount", ex);
            }
        }

        /// <summary>
        /// 搜索条件模型
        /// </summary>
        private AccountSearchModel CAccountSearchModel = new AccountSearchModel
        {
            ItemType = AccountSearchItemType.All,
            Text = ""
        };



        /// <summary>
        /// Sort key for NeedLoadData. It must match one of the case labels in CompareItem. It
        /// starts as "Common" and falls back to "Common" whenever the grid reports an empty column
        /// name.
        /// </summary>
        private string CSortByColumnName = "Common";
        /// <summary>
        /// Paired with CSortByColumnName. NeedLoadData turns Desc into a multiplier of -1 and
        /// anything else into +1.
        /// </summary>
        private ESqlOrder CSqlOrder = ESqlOrder.Desc;


        /// <summary>
        /// ·¢ËÍÇëÇó£ºÇåÀíËùÓÐ±¨±í
        /// </summary>
        private void GridClearMateInfo()
        {
            try
            {
                // Called by the grid helper when it clears its rows; it resets both counters on
                // the record bar to zero.
                SetRecordCount(0, 0);
            }
            catch (Exception ex)
            {
                Log.Print.Error("GridClearMateInfo", ex);
            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÈ«²¿¸´ÖÆÃ¿Ò»ÐÐ
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void GridCopyItem(object a, object b)
        {
            try
            {
                // The helper passes untyped rows. If either cast yields null, the call below
                // throws, and the error is logged instead of being passed back into the helper.
                AccountItemViewModel aSource = a as AccountItemViewModel;
                AccountItemViewModel aTarget = b as AccountItemViewModel;
                // Delegates to AccountItemViewModel.Copy with the two rows in the order the helper
                // supplied them.
                aSource.Copy(aTarget);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£º±»Ñ¡ÖÐÐÐªÈÄ
        /// </summary>
        /// <param name="aSelectCount"></param>
        /// <param name="aTotalCount"></param>
        private void GridSelectCountChanged(int aSelectCount, int aTotalCount)
        {
            try
            {
                // Keeps the select-all box in three states that follow the counts. With 0 of 10 or
                // 0 of 0 rows selected it is unchecked. With 10 of 10 it is checked. With 3 of 10
                // it gets null, which a three-state CheckBox shows as indeterminate.
                // SetSelectAllCheck raises the guard flag, so these writes do not re-select rows.
                SetRecordCount(aSelectCount, aTotalCount);
                if (aTotalCount == 0 || aSelectCount == 0)
                {
                    SetSelectAllCheck(false);
                }
                else if (aSelectCount == aTotalCount)
                {
                    SetSelectAllCheck(true);

                }
                else
                {
                    SetSelectAllCheck(null);
                }
                // The report panels follow the current selection. The false argument is the value
                // this path passes on; the LoadReports completion path passes true.
                UpdateReportControls(false);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÉèÖÃÐÐÊôÐÔ
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void GridSetSelectValue(object a, bool b)
        {
            try
            {
                AccountItemViewModel aValue = a as AccountItemViewModel;
                // The helper stores selection on the row itself through ProSelected. A row that is
                // not an AccountItemViewModel makes this line throw, and the error is logged.
                aValue.ProSelected = b;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);

            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÑ¡¶¨ÅÅÐòÐÐ
        /// </summary>
        /// <param name="aColumnName">ÐèÒªÅÅÐòÐÐ</param>
        /// <param name="aListSortDirection"></param>
        private void GridSortBindingDataIndex(string aColumnName, ListSortDirection? aListSortDirection)
        {
            // An empty column name means the grid cleared its sort, so the default "Common"
            // descending order comes back. A column with no direction (null) sorts ascending. For
            // example, ("Balance", Descending) sets Desc, and ("Balance", null) sets Asc. The list
            // is then filtered, sorted and rebound again.
            CSortByColumnName = aColumnName;
            if (string.IsNullOrEmpty(CSortByColumnName))
            {
                CSortByColumnName = "Common";
                CSqlOrder = ESqlOrder.Desc;
            }
            else
            {
                switch (aListSortDirection)
                {
                    case ListSortDirection.Ascending:
                        CSqlOrder = ESqlOrder.Asc;
                        break;
                    case ListSortDirection.Descending:
                        CSqlOrder = ESqlOrder.Desc;
                        break;
                    default:
                        CSqlOrder = ESqlOrder.Asc;
                        break;
                }
            }
            NeedLoadData();
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£º°´Å¥±»µã»÷
        /// </summary>
        /// <param name="aButton"></param>
        /// <param name="aValue"></param>
        private void GridButtonClick(Button aButton, long aValue)
        {
            try
            {
                // The row button's Tag carries the account ID; the long argument is not read. The
                // relogin starts only when the ID is in CDic and also in UserManager.UserAccounts.
                // An account with an empty PA_Name is relogged directly, and any other account
                // through its agent, the same routing Button_Relogin_Click uses.
                if (CDic == null || aButton.Tag == null)
                    return;
                long aConvertId = Pro.Common.MyConvert.ToLong(aButton.Tag);
                // Uses the same pair of tracking codes, before and after the action, as
                // Button_Relogin_Click.
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1004000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                if (CDic.ContainsKey(aConvertId))
                {
                    ResGetAccList exist = UserManager.UserAccounts.Find(p => p.AccID == aConvertId);
                    if (exist != null)
                    {
                        if (string.IsNullOrEmpty(exist.PA_Name))
                        {
                            MianManager.ToReloginAccount(exist.AccID);
                        }
                        else
                        {
                            MianManager.ToReloginAgent(exist.AccID);
                        }
                    }
                }
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1004001, "", "", Privonex.Tracking.EDepth.DEPTH_0);

            }
            catch (Exception ex)
            {
                Log.Print.Error("VMForAccount_GridButtonClick", ex);
            }
        }

        /// <summary>
        /// Ctrl+A handler from the key binding set up in InitControl.
        /// </summary>
        private void SelectAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SelectAllRows();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// InvokeOnCheck runs the write on the checkbox's UI thread. The guard flag is set only
        /// around the assignment, so only the Checked/Unchecked events raised by this write are
        /// ignored.
        /// </summary>
        private void SetSelectAllCheck(bool? aValue)
        {
            InvokeHelper.InvokeOnCheck(SelectAllCheck, () =>
            {
                IsSettingSelectAllCheck = true;
                SelectAllCheck.IsChecked = aValue;
                IsSettingSelectAllCheck = false;
            });
        }

        /// <summary>
        /// Clears the selection first, then selects indexes 0 to Count-1 of the helper's full bound
        /// list, so only rows the current filter bound are selected. It then refreshes the binding
        /// and shows the box as checked.
        /// </summary>
        private void SelectAllRows()
        {
            try
            {
                if (IsSettingSelectAllCheck)
                    return;
                MyGridHelper.ToClearSelect();
                List<AccountItemViewModel> aAllDatas = MyGridHelper.ToGetAllDatas();
                if (aAllDatas != null)
                {
                    for (int i = 0; i < aAllDatas.Count; i++)
                    {
                        MyGridHelper.ToSetSelect(i);
                    }
                }
                MyGridHelper.ToBindingDataUpdate();
                SetSelectAllCheck(true);
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Does nothing when no row is selected, so unchecking an already empty selection causes no
        /// rebinding.
        /// </summary>
        private void ClearAllRows()
        {
            try
            {
                if (IsSettingSelectAllCheck)
                    return;
                if (MyGridHelper.ToGetSelectCount() != 0)
                {
                    MyGridHelper.ToClearSelect();
                    MyGridHelper.ToBindingDataUpdate();
                    SetSelectAllCheck(false);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because InitControl attaches handlers to named XAML
        /// elements that exist only after it.
        /// </summary>
        public AccountList()
        {
            this.InitializeComponent();
            InitControl();
        }

        private void InitControl()
        {
            try
            {
                // Loaded fires each time the control enters the visual tree. The handler uses it
                // to apply a reload that was requested while the control was not shown.
                base.Loaded += new RoutedEventHandler(AccountList_Loaded);
                // Button_AddCloud goes to Button_NewLogin_Click and Button_AddLocal to
                // Button_Login_Click; the names differ, so check the wiring here before renaming a
                // handler.
                Button_AddCloud.Click += new RoutedEventHandler(Button_NewLogin_Click);
                Button_AddLocal.Click += new RoutedEventHandler(Button_Login_Click);
                Button_AddAgent.Click += new RoutedEventHandler(Button_Agent_Click);

                Button_Relogin.Click += new RoutedEventHandler(Button_Relogin_Click);
                Button_Delete.Click += new RoutedEventHandler(Button_Delete_Click);
                Button_Refresh.Click += new RoutedEventHandler(Button_Refresh_Click);

                Button_SetCommon.Click += new RoutedEventHandler(Button_SetCommon_Click);
                Button_NotCommon.Click += new RoutedEventHandler(Button_NotCommon_Click);
                Button_Remark.Click += new RoutedEventHandler(Button_Remark_Click);
                Button_Column.Click += new RoutedEventHandler(Button_Column_Click);

                Button_Report.Click += new RoutedEventHandler(Button_Report_Click);

                Button_ExportSummary.Click += new RoutedEventHandler(Button_ExportSummary_Click);
                Button_ExportDaily.Click += new RoutedEventHandler(Button_ExportDaily_Click);
                Button_OperationLog.Click += new RoutedEventHandler(Button_OperationLog_Click);

                // Fills the permission bar once at construction; later refreshes come through
                // UpdatePermissionStatus.
                this.MyPermissionInfoBar.UpdateCloudCount();
                this.MyPermissionInfoBar.UpdatePermissionStatus();
                TabControl_Report.SelectionChanged += new SelectionChangedEventHandler(TabControl_Report_SelectionChanged);

                ComboBox_SearchType.SelectionChanged += new SelectionChangedEventHandler(ComboBox_SearchType_SelectionChanged);
                // These paths name AccountComboxItem's Value and Text properties, so the combo
                // shows Text and returns the item's Value.
                ComboBox_SearchType.SelectedValuePath = "Value";
                ComboBox_SearchType.DisplayMemberPath = "Text";
                // The Text of the two fixed entries is also compared literally in
                // UpdateIsQH360DataRelevance to tell them apart from agent entries. A change to
                // either string must be made in both places.
                CDataSource_AccountComboxItem.Add(new AccountComboxItem()
                {
                    Text = "ÉÌ»§Ãû",
                    Value = 0
                });
                CDataSource_AccountComboxItem.Add(new AccountComboxItem()
                {
                    Text = "´úÀíÉÌÃû",
                    Value = 1
                });
                ComboBox_SearchType.ItemsSource = CDataSource_AccountComboxItem;
                // The search box reports through a custom Action instead of a routed event; each
                // reported text re-runs the full filter and sort.
                TextBox_Search.SearchEvent = new Action<string>(TextBox_Search_TextChanged);


                // Keeps the first three columns in view while scrolling sideways.
                AccountGrid.FrozenColumnCount = 3;
                AccountGrid.Columns[2].MaxWidth = 600; //ÆóÒµÃû³ÆÉèÖÃ×î´ó¿í¶È£¬·ÀÖ¹¿í¶È¹ý´óÓ°ÏìÏÔÊ¾¿í¶È

                // The header's column-config button opens the same dialog as Button_Column.
                this.h_Column_Config.Click += new RoutedEventHandler(Button_Column_Click);
                // Saved visibility is keyed by trimmed header text, the same key
                // Button_Column_Click writes. Only string headers are matched. A column missing
                // from the saved settings keeps the visibility its XAML gives it.
                var exist = SettingManager.LoadGridColumnSettingDic("AccountGrid");
                if (exist != null)
                {
                    foreach (var c in AccountGrid.Columns)
                    {
                        if (c.Header.GetType() == typeof(string))
                        {
                            if (c.Header != null)
                            {
                                string header = c.Header.ToString().Trim();
                                if (exist.ContainsKey(header))
                                {
                                    c.Visibility = exist[header].IsShow ? Visibility.Visible : Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }

                // Checked selects every row and Unchecked clears them. Both handlers are muted
                // while SetSelectAllCheck writes the box.
                SelectAllCheck.Checked += new RoutedEventHandler(SelectAllCheck_Checked);
                SelectAllCheck.Unchecked += new RoutedEventHandler(SelectAllCheck_Checked_Cancel);

                // The hotkey is fixed at Ctrl+A; the model is always constructed here, so the
                // block below always runs.
                HotkeyModel _HotkeyModel = new HotkeyModel
                {
                    Key = Key.A,
                    Modifier = ModifierKeys.Control
                };
                if (_HotkeyModel != null)
                {
                    // hotkey
                    SelectAllCommandBinding.Command = SelectAllCommand;
                    // The key binding reuses the command binding's command, so pressing Ctrl+A
                    // reaches SelectAllCommand_Executed.
                    SelectAllCommandBinding.Executed += new ExecutedRoutedEventHandler(SelectAllCommand_Executed);
                    SelectAllKeyBinding.Key = _HotkeyModel.Key;
                    SelectAllKeyBinding.Modifiers = _HotkeyModel.Modifier;
                    SelectAllKeyBinding.Command = SelectAllCommandBinding.Command;
                }

                // The helper drives AccountGrid and MyScrollBar. Each callback is assigned before
                // the helper's own InitControl runs, so every callback it raises from then on has
                // a handler.
                MyGridHelper = new MemoryGridHelper<AccountItemViewModel>(this, AccountGrid, MyScrollBar);
                MyGridHelper.GridClearMateInfo = new Action(GridClearMateInfo);
                MyGridHelper.GridCopyItem = new Action<object, object>(GridCopyItem);
                MyGridHelper.GridSelectCountChanged = new Action<int, int>(GridSelectCountChanged);
                MyGridHelper.GridSetSelectValue = new Action<object, bool>(GridSetSelectValue);
                MyGridHelper.GridSortBindingDataIndex = new Action<string, ListSortDirection?>(GridSortBindingDataIndex);
                MyGridHelper.GridButtonClick = new Action<Button, long>(GridButtonClick);
                MyGridHelper.InitControl();
            }
            catch (Exception ex)
            {
                Log.Print.Error("VMForAccountInit", ex);
            }
        }

        /// <summary>
        /// 发送请求：显示次序改变
        /// </summary>
        private void ComboBox_SearchType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the search type re-runs the filter so the grid matches the new scope at
            // once.
            NeedLoadData();
        }
        private void TextBox_Search_TextChanged(string aValue)
        {
            NeedLoadData();
        }

        /// <summary>
        /// Reads UI controls, so NeedLoadData runs it on the combo's dispatcher. When no combo item
        /// is selected, ItemType and ItemText keep their previous values (All at start), and only
        /// the search text is refreshed.
        /// </summary>
        private void UpdateSearchModel()
        {
            if (ComboBox_SearchType.SelectedItem != null)
            {
                AccountComboxItem aItem = ComboBox_SearchType.SelectedItem as AccountComboxItem;
                CAccountSearchModel.ItemType = (AccountSearchItemType)aItem.Value;
                CAccountSearchModel.ItemText = aItem.Text;
            }
            CAccountSearchModel.Text = TextBox_Search.GetSearchTextTrim();
        }

        /// <summary>
        /// Is called from UI handlers and also from pool threads (the delete worker's finally block
        /// and ReloadIfNeeded). The search model is refreshed on the UI thread first, and then a
        /// ToList snapshot of CDic is filtered, so concurrent adds or removals do not break the
        /// loop.
        /// </summary>
        private void NeedLoadData()
        {
            try
            {
                InvokeHelper.Invoke(ComboBox_SearchType, new Action(UpdateSearchModel));
                List<AccountItemViewModel> aAll = CDic.Values.ToList();
                List<AccountItemViewModel> aList = new List<AccountItemViewModel>();
                foreach (AccountItemViewModel aValue in aAll)
                {
                    if (IsMatchSearch(aValue))
                    {
                        aList.Add(aValue);
                    }
                }
                // Turns the order into a sign for CompareItem. For example, Desc gives -1, so a
                // comparison result of -1 (x before y) becomes 1, and larger values come first.
                if (!string.IsNullOrEmpty(CSortByColumnName))
                {
                    int aDirection = 1;
                    if (CSqlOrder == ESqlOrder.Desc)
                    {
                        aDirection = -1;
                    }
                    // List.Sort with a comparison delegate. CompareItem reads CSortByColumnName on
                    // every call, so the sort key must not change while sorting.
                    aList.Sort((x, y) => CompareItem(x, y, aDirection));
                }
                BindGridData(aList);
            }
            catch (Exception ex)
            {
                Log.Print.Error("NeedLoadData", ex);
            }
        }

        private int CompareItem(AccountItemViewModel x, AccountItemViewModel y, int aDirection)
        {
            switch (CSortByColumnName)
            {
                case "Common":
                    // For the default "Common" sort, ties are broken by AccountName, and that
                    // tie-break is not multiplied by the direction. Common accounts come first
                    // under Desc, and each group stays in ascending name order either way.
                    if (x.Common.CompareTo(y.Common) == 0)
                    {
                        return x.AccountName.CompareTo(y.AccountName);
                    }
                    return aDirection * x.Common.CompareTo(y.Common);
                case "Remark":
                    return aDirection * x.Remark.CompareTo(y.Remark);
                case "AccountID":
                    return aDirection * x.AccountID.CompareTo(y.AccountID);
                case "AccountName":
                    return aDirection * x.AccountName.CompareTo(y.AccountName);
                case "CompanyName":
                    return aDirection * x.CompanyName.CompareTo(y.CompanyName);
                case "AgentName":
                    return aDirection * x.AgentName.CompareTo(y.AgentName);
                case "Status":
                    return aDirection * x.Status.CompareTo(y.Status);
                case "Balance":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.Balance).CompareTo(Pro.Common.MyConvert.ToDouble(y.Balance));
                case "Quota":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.Quota).CompareTo(Pro.Common.MyConvert.ToDouble(y.Quota));
                case "RClick":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RClick).CompareTo(Pro.Common.MyConvert.ToDouble(y.RClick));
                case "RCost":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RCost).CompareTo(Pro.Common.MyConvert.ToDouble(y.RCost));
                case "RImpression":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RImpression).CompareTo(Pro.Common.MyConvert.ToDouble(y.RImpression));
                case "RCpc":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RCpc).CompareTo(Pro.Common.MyConvert.ToDouble(y.RCpc));
                case "RCtr":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RCtr).CompareTo(Pro.Common.MyConvert.ToDouble(y.RCtr));
                case "RClickCompared":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RClickCompared).CompareTo(Pro.Common.MyConvert.ToDouble(y.RClickCompared));
                case "RCostCompared":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RCostCompared).CompareTo(Pro.Common.MyConvert.ToDouble(y.RCostCompared));
                case "RImpressionCompared":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RImpressionCompared).CompareTo(Pro.Common.MyConvert.ToDouble(y.RImpressionCompared));
                case "RCpcCompared":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RCpcCompared).CompareTo(Pro.Common.MyConvert.ToDouble(y.RCpcCompared));
                case "RCtrCompared":
                    return aDirection * Pro.Common.MyConvert.ToDouble(x.RCtrCompared).CompareTo(Pro.Common.MyConvert.ToDouble(y.RCtrCompared));
                case "VRDateRangeCompared":
                    return aDirection * x.VRDateRangeCompared.CompareTo(y.VRDateRangeCompared);
                case "VRDateRange":
                    return aDirection * x.VRDateRange.CompareTo(y.VRDateRange);
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Re-applies the saved common flags and remarks to every cached account and then
        /// refilters. Every account not in the saved common list gets Common 0, and every account
        /// with no saved remark gets an empty string. An empty CDic skips everything, including the
        /// reload.
        /// </summary>
        private void ReloadCommonAndRemark()
        {
            try
            {
                if (CDic != null && CDic.Count > 0)
                {
                    List<long> exist_CommonSetting = SettingManager.LoadIsCommonSetting();
                    // The saved ID list becomes a dictionary used only as a set, so each account's
                    // lookup below is a hash test instead of a list scan.
                    Dictionary<long, long> d_CommonSetting = new Dictionary<long, long>();
                    if (exist_CommonSetting != null && exist_CommonSetting.Count > 0)
                    {
                        foreach (var _CommonSetting in exist_CommonSetting)
                        {
                            d_CommonSetting[_CommonSetting] = _CommonSetting;
                        }
                    }

                    List<RemarkSetting> exist_RemarkSetting = SettingManager.LoadRemarkSetting();
                    Dictionary<long, string> d_RemarkSetting = new Dictionary<long, string>();
                    if (exist_RemarkSetting != null && exist_RemarkSetting.Count > 0)
                    {
                        foreach (var _RemarkSetting in exist_RemarkSetting)
                        {
                            // If the saved list holds the same account twice, the later remark
                            // wins.
                            d_RemarkSetting[_RemarkSetting.AccountID] = _RemarkSetting.Remark;
                        }
                    }

                    foreach (AccountItemViewModel aValue in CDic.Values)
                    {
                        if (d_CommonSetting.ContainsKey(aValue.AccountID))
                        {
                            aValue.Common = 1;
                        }
                        else
                        {
                            aValue.Common = 0;
                        }
                        if (d_RemarkSetting.ContainsKey(aValue.AccountID))
                        {
                            aValue.Remark = d_RemarkSetting[aValue.AccountID];
                        }
                        else
                        {
                            aValue.Remark = "";
                        }
                    }
                    NeedLoadData();
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("ReloadCommonAndRemark", ex);
            }
        }

        /// <summary>
        /// Matching ignores case: the search text is lowercased once, and each field is lowercased
        /// before Contains. The account ID is matched as a substring of its decimal form, so "123"
        /// matches 41234. Any exception while matching returns false, which hides that row.
        /// </summary>
        private bool IsMatchSearch(AccountItemViewModel aValue)
        {
            try
            {
                if (CAccountSearchModel == null)
                    return true;

                string aText = "";
                if (!string.IsNullOrEmpty(CAccountSearchModel.Text))
                {
                    aText = CAccountSearchModel.Text.ToLower();
                }
                switch (CAccountSearchModel.ItemType)
                {
                    // All scope: an empty search text matches everything. Otherwise a hit in the
                    // remark, agent name, account name, company name or ID is enough.
                    case AccountSearchItemType.All:
                        if (string.IsNullOrEmpty(CAccountSearchModel.Text))
                            return true;
                        return aValue.Remark.ToLower().Contains(aText)
                            || aValue.AgentName.ToLower().Contains(aText)
                            || aValue.AccountName.ToLower().Contains(aText)
                            || aValue.CompanyName.ToLower().Contains(aText)
                            || aValue.AccountID.ToString().Contains(aText);
                    // Custom scope keeps only accounts with no agent name. The text then searches
                    // the same fields as All, except the agent name.
                    case AccountSearchItemType.Custom:
                        if (!string.IsNullOrEmpty(aValue.AgentName))
                            return false;
                        if (string.IsNullOrEmpty(CAccountSearchModel.Text))
                            return true;
                        return aValue.Remark.ToLower().Contains(aText)
                            || aValue.AccountName.ToLower().Contains(aText)
                            || aValue.CompanyName.ToLower().Contains(aText)
                            || aValue.AccountID.ToString().Contains(aText);
                    // Agent scope keeps only accounts whose agent name equals, ignoring case, the
                    // Text of the selected combo entry. ItemText is stored in UpdateSearchModel
                    // from that entry. The search text then narrows the list as in Custom.
                    case AccountSearchItemType.Agent:
                        if (string.IsNullOrEmpty(aValue.AgentName) || !aValue.AgentName.ToLower().Equals(CAccountSearchModel.ItemText.ToLower()))
                            return false;
                        if (string.IsNullOrEmpty(CAccountSearchModel.Text))
                            return true;
                        return aValue.Remark.ToLower().Contains(aText)
                            || aValue.AccountName.ToLower().Contains(aText)
                            || aValue.CompanyName.ToLower().Contains(aText)
                            || aValue.AccountID.ToString().Contains(aText);
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("IsMatchSearch", ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces the grid contents in three helper steps: clear, load the list, push to the
        /// binding. CDicGrid is then rebuilt from the objects the helper now holds, not from aList,
        /// so later updates find exactly the row objects that are displayed.
        /// </summary>
        private void BindGridData(List<AccountItemViewModel> aList)
        {
            try
            {
                if (MyGridHelper == null)
                    return;
                MyGridHelper.ToBindingDataClear();
                MyGridHelper.ToLoadBindingDataIndex(aList);
                MyGridHelper.ToBindingDataUpdate();
                CDicGrid.Clear();
                List<AccountItemViewModel> aAllDatas = MyGridHelper.ToGetAllDatas();
                if (aAllDatas != null && aAllDatas.Count > 0)
                {
                    foreach (AccountItemViewModel aValue in aAllDatas)
                    {
                        CDicGrid[aValue.AccountID] = aValue;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("BindGridData", ex);
            }
        }

        #region ¹¦ÄÜ

        /// <summary>
        /// Only records a tracking click when the total or compared report tab becomes selected; it
        /// does not change the grid.
        /// </summary>
        private void TabControl_Report_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    TabItem aTabItem = e.AddedItems[0] as TabItem;
                    if (aTabItem != null)
                    {
                        switch (aTabItem.Name)
                        {
                            case "TabTotalReport":
                                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 2001000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                                break;
                            case "TabComparedReport":
                                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 2002000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                                break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Print.Error("Page_TabControl_Report_SelectionChanged", ex);
            }
        }

        /// <summary>
        /// ·¢ËÍÇëÇó£º³õÊ¼»¯ÇëÇó
        /// </summary>
        private void AccountList_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A reload requested while the control was not shown is applied when it loads, and
                // the flag is then cleared so later Loaded events do not repeat it.
                if (NeedReload)
                {
                    NeedLoadData();
                    NeedReload = false;
                }


            }
            catch (Exception ex)
            {
                Log.Print.Error("AccountList_Loaded", ex);
            }
        }

        /// <summary>
        /// User-driven check of the select-all box; when code sets the box, SelectAllRows returns
        /// early.
        /// </summary>
        private void SelectAllCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectAllRows();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// Unchecking by the user clears the selection. ClearAllRows skips the work when nothing is
        /// selected.
        /// </summary>
        private void SelectAllCheck_Checked_Cancel(object sender, RoutedEventArgs e)
        {
            try
            {
                ClearAllRows();
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }


        /// <summary>
        /// Only the first selected row is edited, and the dialog opens with that row's current
        /// remark. The remark is written to the selected object and to the CDic entry with the same
        /// ID, because they may be separate objects. Every non-empty remark in CDic is then saved
        /// as a full list, and this save also runs when the dialog is cancelled.
        /// </summary>
        private void Button_Remark_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1009000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                var aSelectModels = GetSelectModel();
                if (aSelectModels == null || aSelectModels.Count == 0)
                    return;

                AccountSetRemark aAccountSetRemark = new AccountSetRemark(aSelectModels[0].Remark) { Owner = System.Windows.Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                aAccountSetRemark.ShowDialog();
                if (aAccountSetRemark.ReturnResult)
                {
                    aSelectModels[0].Remark = aAccountSetRemark.ReturnData;
                    if (CDic.ContainsKey(aSelectModels[0].AccountID))
                    {
                        CDic[aSelectModels[0].AccountID].Remark = aAccountSetRemark.ReturnData;
                    }
                }

                // SaveRemarkSetting receives the whole set. Accounts whose remark is empty are
                // left out, which removes their saved remark.
                List<RemarkSetting> aLit = new List<RemarkSetting>();
                foreach (var aValue in CDic.Values)
                {
                    if (!string.IsNullOrEmpty(aValue.Remark))
                    {
                        RemarkSetting aSetting = new RemarkSetting();
                        aSetting.AccountID = aValue.AccountID;
                        aSetting.Remark = aValue.Remark;
                        aLit.Add(aSetting);
                    }

                }
                SettingManager.SaveRemarkSetting(aLit);


                // Only refreshes the binding without refiltering, so the row stays where it is
                // even when the new remark no longer matches the search.
                MyGridHelper.ToBindingDataUpdate();
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Remark_Click", ex);
            }
        }

        #region µÇÂ¼/ÐÂÔöÕÊºÅ
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÊÖ¹¤µÇÂ¼¿ªÊ¼
        /// </summary>
        private void Button_Login_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The second tracking code is sent only when the login call returns without
                // throwing; a failed CheckLocalAccount returns before either the login or that
                // code.
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1001000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                // PaymentManager.CheckLocalAccount(true) must pass before the login window opens;
                // when it returns false the click ends here.
                if (!Pro.EditorQH360Enterprise.Manager.PaymentManager.CheckLocalAccount(true))
                    return;
                MianManager.ToLoginAccount("", 0);

                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1001001, "", "", Privonex.Tracking.EDepth.DEPTH_0);

            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Login_Click", ex);
            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÐÂÔö360
        /// </summary>
        private void Button_NewLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1002000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                // Same login entry as Button_Login_Click but with second argument 1 and without
                // the payment check.
                MianManager.ToLoginAccount("", 1);

                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1002001, "", "", Privonex.Tracking.EDepth.DEPTH_0);

            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_NewLogin_Click", ex);
            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÐÂÔö´úÀí
        /// </summary>
        private void Button_Agent_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1003000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                // Opens the agent login with an empty name and false as the second argument.
                MianManager.ToLoginAgent("", false);

                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1003001, "", "", Privonex.Tracking.EDepth.DEPTH_0);
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Agent_Click", ex);
            }
        }
        #endregion

        #region Ö±½Ó²Ù×÷°´Å¥

        /// <summary>
        /// ·¢ËÍÇëÇó£ºÉ¾³ýÕÊ»§
        /// </summary>
        #region Button_Delete_Click
        private void Button_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The confirmation and background work start only when at least one row is
                // selected; GetSelectModel has already shown a message otherwise.
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1005000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                List<AccountItemViewModel> _SelectModels = GetSelectModel();
                if (_SelectModels == null || _SelectModels.Count == 0)
                    return;

                if (MessageDialog.Show("ÊÇ·ñÈ·¶¨É¾³ýÕÊ»§£¿", "°üÀ¨ÓÅ»¯×¨¼ÒÔÚÄÚµÄÏà¹ØÅäÖÃÎ¬»¤ÉèÖÃÒ²½«±»É¾³ý¡£", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return;
                // ActionPanel stays disabled until the worker's finally block runs on the UI
                // thread, so no second delete can start while one is running.
                ActionPanel.IsEnabled = false;
                Button_Delete.Content = string.Format("...");
                // Collects per-account messages from both the pre-check and the delete call. It is
                // keyed by account ID, so a later message for the same ID replaces an earlier one.
                Dictionary<long, string> _DicError = new Dictionary<long, string>();
                ThreadPool.QueueUserWorkItem(new WaitCallback(
                    delegate (Object o)
                    {
                        try
                        {
                            List<long> accs = new List<long>();
                            foreach (var item in _SelectModels)
                            {
                                // Each account is pre-checked on its own. Accounts that fail are
                                // recorded with their message and not deleted, and the rest are
                                // collected for one batch delete.
                                var res = MianManager.ToDeleteCheck(item.AccountID);
                                if (!res.Result)
                                {
                                    _DicError[item.AccountID] = res.Message;
                                }
                                else
                                {
                                    accs.Add(item.AccountID);
                                }
                            }

                            // One call deletes every account that passed the check. Each returned
                            // DeleteResult is recorded, whatever its message says. For example, 5
                            // selected, 1 failing the check and 1 returned result give a message
                            // count of 2.
                            var delResults = MianManager.ToDeleteAccount(accs);
                            if (delResults != null && delResults.Count > 0)
                            {
                                foreach (DeleteResult r in delResults)
                                {
                                    _DicError[r.AccountID] = r.Message;
                                }
                            }
                            if (_DicError != null && _DicError.Count > 0)
                            {
                                string message = "¹²" + _DicError.Count + "¸öÕÊ»§ÓÐÌáÊ¾£¬Ð§¹ûÈçÏÂ";
                                // The summary dialog must be shown on the UI thread, because this
                                // code runs on a pool thread.
                                InvokeHelper.Invoke(Button_Delete, () =>
                                {
                                    MessageDialog.Show(message, "°üÀ¨ÓÅ»¯×¨¼ÒÔÚÄÚµÄÏà¹ØÅäÖÃÎ¬»¤ÉèÖÃÒ²½«±»É¾³ý¡£", MessageBoxButton.OK);
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Print.Error(ex);
                        }
                        finally
                        {
                            // Runs even after an exception, so the panel is always re-enabled and
                            // the button text restored.
                            InvokeHelper.Invoke(Button_Delete, () =>
                            {
                                ActionPanel.IsEnabled = true;
                                Button_Delete.Content = "É¾³ý";
                            });

                            // Runs on the pool thread after the UI restore is queued; NeedLoadData
                            // marshals its own control reads.
                            NeedLoadData();
                        }
                    }));

            }
            catch (Exception ex)
            {
                Log.Print.Error("VMForAccount_DeleteAccount", ex);
            }
        }
        #endregion

        /// <summary>
        /// ·¢ËÍÇëÇó£ºÖØÐÂµÇÂ¼
        /// </summary>
        #region Button_Relogin_Click
        private void Button_Relogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the first selected row is relogged. The routing by PA_Name matches
                // GridButtonClick: empty means a direct account relogin, anything else an agent
                // relogin.
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1004000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                List<AccountItemViewModel> _SelectModels = GetSelectModel();
                if (_SelectModels == null || _SelectModels.Count == 0)
                    return;

                if (CDic.ContainsKey(_SelectModels[0].AccountID))
                {
                    ResGetAccList exist = UserManager.UserAccounts.Find(p => p.AccID == _SelectModels[0].AccountID);
                    if (exist != null)
                    {
                        if (string.IsNullOrEmpty(exist.PA_Name))
                        {
                            MianManager.ToReloginAccount(exist.AccID);
                        }
                        else
                        {
                            MianManager.ToReloginAgent(exist.AccID);
                        }
                    }
                }
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1004001, "", "", Privonex.Tracking.EDepth.DEPTH_0);

            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Relogin_Click", ex);
            }
        }
        #endregion

        /// <summary>
        /// ·¢ËÍÇëÇó£ºË¢ÐÂÐÅÏ¢
        /// </summary>
        #region Button_Refresh_Click
        private void Button_Refresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1006000, "", "", Privonex.Tracking.EDepth.DEPTH_0);

                // While a refresh is running, a second click only offers to cancel. Confirming
                // sets Cancel, which the worker sees before its next account; the current
                // account's reload is not interrupted.
                if (CRefreshStatus != ETaskStatus.NotStart)
                {
                    if (MessageDialog.Show("ÊÇ·ñ¾ö¶¨È¡Ïûµ±Ç°²Ù×÷£¿", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        CRefreshStatus = ETaskStatus.Cancel;
                    }
                    return;
                }
                List<AccountItemViewModel> _SelectModels = GetSelectModel();
                if (_SelectModels == null || _SelectModels.Count == 0)
                {
                    // Nothing selected: the status is set back to idle and no worker is queued.
                    CRefreshStatus = ETaskStatus.NotStart;
                    return;
                }



                int count = 0;
                TextBlock_Refresh_Default.Visibility = System.Windows.Visibility.Collapsed;
                TextBlock_Refresh_Count.Visibility = System.Windows.Visibility.Visible;
                // Progress label in the form done/total, starting at 0 of the selected count.
                Label_Refresh_Count.Text = string.Format("±»Ñ¡{0}/¹²{1}", count, _SelectModels.Count);
                ThreadPool.QueueUserWorkItem(new WaitCallback(
                    delegate (Object o)
                    {
                        try
                        {
                            // The state is set to Start on the worker thread.
                            CRefreshStatus = ETaskStatus.Start;
                            System.Threading.Thread.Sleep(1);
                            foreach (AccountItemViewModel aSelect in _SelectModels)
                            {
                                try
                                {
                                    // Cancellation is checked once per account. After break, the
                                    // remaining accounts are skipped and the finally block resets
                                    // the state.
                                    if (CRefreshStatus == ETaskStatus.Cancel)
                                        break;
                                    // Accounts are handed to MianManager.ReloadByDelay one at a
                                    // time, in selection order.
                                    MianManager.ReloadByDelay(aSelect.AccountID);
                                    System.Threading.Thread.Sleep(1);
                                    // count is changed only inside the UI-thread invoke, so the
                                    // increment and label update happen on one thread even though
                                    // the loop runs on a pool thread.
                                    InvokeHelper.Invoke(Button_Refresh, () =>
                                    {
                                        count++;
                                        Label_Refresh_Count.Text = string.Format("±»Ñ¡{0}/¹²{1}", count, _SelectModels.Count);
                                    });

                                }
                                catch (Exception ex)
                                {
                                    // A failure on one account is logged, and the loop moves on to
                                    // the next account.
                                    Log.Print.Error(ex);
                                }
                            }
                            System.Threading.Thread.Sleep(1);
                        }
                        catch (Exception ex)
                        {
                            Log.Print.Error(ex);
                        }
                        finally
                        {

                            // Returning to NotStart is what lets the next click start a new
                            // refresh instead of offering to cancel.
                            InvokeHelper.Invoke(Button_Refresh, () =>
                            {
                                CRefreshStatus = ETaskStatus.NotStart;
                                TextBlock_Refresh_Default.Visibility = System.Windows.Visibility.Visible;
                                TextBlock_Refresh_Count.Visibility = System.Windows.Visibility.Collapsed;
                            });
                        }
                    }));

            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Refresh_Click", ex);
            }
        }
        #endregion

        #region ÈÈÒÅºêÌáÈ¡ºóÀ²
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÉèÖÃ³£ÓÃÕÊ»§
        /// </summary>
        private void Button_SetCommon_Click(object sender, RoutedEventArgs e)
        {
            // Marks each selected account as common in both the CDic entry and the selected
            // object, then saves the full list of common IDs taken from CDic. A selected ID no
            // longer in CDic is skipped. The refilter afterwards moves the rows when sorting by
            // the default Common column.
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1007000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                var aSelectModels = GetSelectModel();
                if (aSelectModels == null || aSelectModels.Count == 0)
                    return;

                foreach (var aSelect in aSelectModels)
                {
                    if (CDic.ContainsKey(aSelect.AccountID))
                    {
                        CDic[aSelect.AccountID].Common = 1;
                        aSelect.Common = 1;
                    }
                }
                // The full set of common accounts is rebuilt from CDic and saved, not only the
                // accounts changed by this click.
                List<long> aList = new List<long>();
                foreach (var aValue in CDic.Values)
                {
                    if (aValue.Common == 1)
                    {
                        aList.Add(aValue.AccountID);
                    }
                }
                SettingManager.SaveIsCommonSetting(aList);
                NeedLoadData();
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_SetCommon_Click", ex);
            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÈ¡Ïû³£ÓÃÕÊ»§
        /// </summary>
        private void Button_NotCommon_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of Button_SetCommon_Click: sets Common to 0 for the selection, then saves the
            // common accounts that remain.
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1008000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                var aSelectModels = GetSelectModel();
                if (aSelectModels == null || aSelectModels.Count == 0)
                    return;



                foreach (var aSelect in aSelectModels)
                {
                    if (CDic.ContainsKey(aSelect.AccountID))
                    {
                        CDic[aSelect.AccountID].Common = 0;
                        aSelect.Common = 0;
                    }
                }
                List<long> aList = new List<long>();
                foreach (var aValue in CDic.Values)
                {
                    if (aValue.Common == 1)
                    {
                        aList.Add(aValue.AccountID);
                    }
                }
                SettingManager.SaveIsCommonSetting(aList);

                NeedLoadData();
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_NotCommon_Click", ex);
            }
        }



        /// <summary>
        /// Opens the column dialog for columns whose string header is not empty and whose ExColumn
        /// visible flag is true, in current display order. On OK it applies visibility, display
        /// index, width and header to the real DataGridColumn objects. Settings are saved only when
        /// the dialog's IsSaveLine is set, keyed by DisplayName, which InitControl matches against
        /// the trimmed header text.
        /// </summary>
        private void Button_Column_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1010000, "", "", Privonex.Tracking.EDepth.DEPTH_0);

                int i = 0;
                List<ColumnItem> ColumnItems = new List<ColumnItem>();

                foreach (DataGridColumn col in AccountGrid.Columns)
                {
                    i++;
                    // Columns with non-string headers, such as the select-all checkbox header, are
                    // never offered in the dialog.
                    if (col.Header.GetType() == typeof(string))
                    {
                        string header = col.Header.ToString().Trim();
                        if (!string.IsNullOrEmpty(header))
                        {
                            ColumnItem columnItem = new ColumnItem();
                            columnItem.IsShow = col.Visibility == System.Windows.Visibility.Visible;
                            columnItem.CanEdit = ExColumn.GetVisible(col);
                            columnItem.ColumnName = col.SortMemberPath;
                            columnItem.DisplayName = header;
                            columnItem.ColumnWidth = col.ActualWidth;
                            columnItem.Column = col;
                            columnItem.Index = col.DisplayIndex;
                            ColumnItems.Add(columnItem);
                        }
                    }
                }

                // Sorting by DisplayIndex lists the columns in the order the user sees them, not
                // in declaration order.
                var newColumnItems = ColumnItems.OrderBy(p => p.Index).ToList();
                ObservableCollection<ColumnItem> coll = new ObservableCollection<ColumnItem>();
                foreach (var c in newColumnItems)
                {
                    if (c.CanEdit)
                        coll.Add(c);
                }

                List<Editor.Domain.Setting.GridColumnSetting> listSetting = new List<Editor.Domain.Setting.GridColumnSetting>();

                // The collection is passed by ref, and the loop below reads the same ColumnItem
                // objects the dialog edited.
                SystemColumnOption columnOption = new SystemColumnOption(ref coll);
                columnOption.Owner = System.Windows.Application.Current.MainWindow;
                columnOption.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog returns a nullable bool, and only an explicit true applies the
                // changes.
                if (columnOption.ShowDialog().Value)
                {
                    foreach (ColumnItem columnItem in coll)
                    {
                        columnItem.Column.Visibility = columnItem.IsShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                        columnItem.Column.DisplayIndex = columnItem.Index;
                        columnItem.Column.Width = columnItem.ColumnWidth;
                        columnItem.Column.Header = columnItem.DisplayName;

                        //±£´æÉèÖÃ
                        listSetting.Add(new Editor.Domain.Setting.GridColumnSetting
                        {
                            ColumnName = columnItem.DisplayName,
                            IsShow = columnItem.IsShow
                        });
                    }
                    if (columnOption.IsSaveLine)
                    {
                        SettingManager.SaveGridColumnSetting("AccountGrid", listSetting);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Column_Click±£´æÉèÖÃÊ§°Ü", ex);
            }
        }
        #endregion
        #region ÅÌËã
        private void Button_Report_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1011000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                // While a report batch runs, clicking again only offers cancellation, which sets
                // CReportStatus to Cancel for LoadReports and LoadAccountReport to see.
                if (CReportStatus != ETaskStatus.NotStart)
                {
                    if (MessageDialog.Show("ÊÇ·ñ¾ö¶¨È¡Ïûµ±Ç°²Ù×÷£¿", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        CReportStatus = ETaskStatus.Cancel;
                    }
                    return;
                }
                // With no selection the user may choose to query every bound row, meaning all rows
                // the current filter shows, not all cached accounts.
                List<AccountItemViewModel> _SelectModels = MyGridHelper.ToGetSelectedDatas();
                if (_SelectModels == null || _SelectModels.Count == 0)
                {
                    if (MessageBoxResult.Yes == MessageDialog.Show("Çë±»Ñ¡ÖÐÒªÆóÒµ£¿ÒªÈ«²¿²éÑ¯Âð£¿", "ÈáÐÇ¹«¸æ", MessageBoxButton.YesNo))
                    {
                        _SelectModels = MyGridHelper.ToGetAllDatas();
                    }
                    else
                    {
                        return;
                    }
                }

                // SelectReportDate is obtained through GetInstance rather than constructed, and
                // its ReturnResult and ReturnData are read after the dialog closes.
                SelectReportDate aSelectReportDate = SelectReportDate.GetInstance();
                aSelectReportDate.ToShowDialog();
                if (!aSelectReportDate.ReturnResult)
                {
                    CRefreshStatus = ETaskStatus.NotStart;
                    return;
                }
                ReportDateRangeModel aReportDateRangeModel = aSelectReportDate.ReturnData;
                // LoadReports returns at once and does the fetching on a pool thread, so this
                // handler does not block.
                LoadReports(aReportDateRangeModel, _SelectModels);

            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Report_Click", ex);
            }

        }

        #endregion
        #region µ¼³ö
        private void Button_ExportSummary_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1012000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                // Uses the selection, or all bound rows after confirmation, and stops with a
                // message when both are empty.
                List<AccountItemViewModel> _SelectModels = MyGridHelper.ToGetSelectedDatas();
                if (_SelectModels == null || _SelectModels.Count == 0)
                {
                    if (MessageBoxResult.Yes == MessageDialog.Show("Çë±»Ñ¡ÖÐÒªÆóÒµ£¿ÒªÈ«²¿µ¼³öÂð£¿", "ÈáÐÇ¹«¸æ", MessageBoxButton.YesNo))
                    {
                        _SelectModels = MyGridHelper.ToGetAllDatas();
                    }
                    else
                    {
                        return;
                    }
                }
                if (_SelectModels == null || _SelectModels.Count == 0)
                {
                    MessageDialog.Show("Ã»ÓÐÒªµ¼³öµÄÊý¾Ý£¡", "ÈáÐÇ¹«¸æ");
                    return;
                }

                // Selected IDs not found in UserManager.UserAccounts are left out, and only the
                // found ones decide whether report columns are exported.
                List<ResGetAccList> exists = new List<ResGetAccList>();
                foreach (var item in _SelectModels)
                {
                    ResGetAccList exist = UserManager.UserAccounts.Find(p => p.AccID == item.AccountID);
                    if (exist != null)
                    {
                        exists.Add(exist);
                    }
                }
                // A null range means no selected account has a report date range, so the report
                // columns are left out of both the header and the data rows.
                DateRange _DateRange = GetDateRange(exists);

                string _FileName = "";
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                dialog.FileName = "string¦Ëê¢Å¸Êýæ_";
                dialog.DefaultExt = ".csv";
                dialog.Filter = "Events|*.csv";
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() == true)
                    _FileName = dialog.FileName;
                else
                    return;
                // ButtonBoxExport is shared with the daily export, and disabling it blocks both
                // exports until this one finishes.
                ButtonBoxExport.IsEnabled = false;
                ButtonBoxExport.Text = "µ¼³öÖÐ...";
                ThreadPool.QueueUserWorkItem(new WaitCallback(
                    delegate (Object o)
                    {
                        try
                        {
                            // FileMode.Create truncates an existing file, so saving over an
                            // earlier export replaces it.
                            using (FileStream fileStream = new FileStream(_FileName, System.IO.FileMode.Create))
                            {
                                // Encoding.Default writes the system's default encoding instead of
                                // UTF-8.
                                using (StreamWriter streamWriter = new StreamWriter(fileStream, System.Text.Encoding.Default))
                                {
                                    // The nested using blocks dispose the CSV writer, then the
                                    // stream writer, then the file, so buffered rows are written
                                    // before the file closes.
                                    using (CsvWriter csv = new CsvWriter(streamWriter))
                                    {
                                        //Ê×ÐÐÐ´ÈëÁÐÃû×Ö
                                        csv.WriteField("°¢ÀïÕÊºÅ");
                                        csv.WriteField("ÆóÒµÃû³Æ");
                                        csv.WriteField("ÕÊ»§Ãû");
                                        csv.WriteField("ËùÊô´úÀíÉÌ");
                                        csv.WriteField("µ±Ç°×´Ì¬");
                                        csv.WriteField("ÔÝÊ±½ðÓà¶î");
                                        csv.WriteField("ÓÃ»§½ðÓà¶î");
                                        csv.WriteField("ÆóÒµ±¸×¢");
                                        // With a date range the header has 8 base columns plus 12
                                        // report columns, 20 in all; without one it has 8. Each
                                        // data row below writes the same columns in the same
                                        // order.
                                        if (_DateRange != null)
                                        {
                                            csv.WriteField("É¨ÃèÈÕÆÚ");
                                            csv.WriteField("¶Ô±ÈÈÕÆÚ");
                                            csv.WriteField("É¨ÃèÏû»¨");
                                            csv.WriteField("¶Ô±ÈÏû»¨");
                                            csv.WriteField("É¨ÃèµãÏú");
                                            csv.WriteField("¶Ô±ÈµãÏú");
                                            csv.WriteField("É¨ÃèÕ¹ÏÔ");
                                            csv.WriteField("¶Ô±ÈÕ¹ÏÔ");
                                            csv.WriteField("É¨Ãè¾ùµã");
                                            csv.WriteField("¶Ô±È¾ùµã");
                                            csv.WriteField("É¨ÃèµãÕ¹±È");
                                            csv.WriteField("¶Ô±ÈµãÕ¹±È");

                                        }
                                        // Ends the header row; every data row also ends with
                                        // NextRecord.
                                        csv.NextRecord();

                                        if (_SelectModels != null && _SelectModels.Count > 0)
                                        {
                                            foreach (var _Item in _SelectModels)
                                            {
                                                csv.WriteField(_Item.AccountID);
                                                csv.WriteField(_Item.CompanyName);
                                                csv.WriteField(_Item.AccountName);
                                                csv.WriteField(_Item.AgentName);
                                                csv.WriteField(_Item.VStatus);
                                                // Budget and Balance are nullable, and both are
                                                // written with two decimals, such as 1234.5 as
                                                // "1234.50", or as "-" when absent.
                                                if (_Item.Budget.HasValue)
                                                {
                                                    csv.WriteField(_Item.Budget.Value.ToString("0.00"));
                                                }
                                                else
                                                {
                                                    csv.WriteField("-");
                                                }
                                                if (_Item.Balance.HasValue)
                                                {
                                                    csv.WriteField(_Item.Balance.Value.ToString("0.00"));
                                                }
                                                else
                                                {
                                                    csv.WriteField("-");
                                                }
                                                csv.WriteField(_Item.Remark);
                                                // Writes the view model's stored VR values for the
                                                // selected and compared periods in pairs, the same
                                                // order as the header block.
                                                if (_DateRange != null)
                                                {
                                                    csv.WriteField(_Item.VRDateRange);
                                                    csv.WriteField(_Item.VRDateRangeCompared);
                                                    csv.WriteField(_Item.VRCost);
                                                    csv.WriteField(_Item.VRCostCompared);
                                                    csv.WriteField(_Item.VRClick);
                                                    csv.WriteField(_Item.VRClickCompared);
                                                    csv.WriteField(_Item.VRImpression);
                                                    csv.WriteField(_Item.VRImpressionCompared);
                                                    csv.WriteField(_Item.VRCpc);
                                                    csv.WriteField(_Item.VRCpcCompared);
                                                    csv.WriteField(_Item.VRCtr);
                                                    csv.WriteField(_Item.VRCtrCompared);
                                                }
                                                csv.NextRecord();
                                            }
                                        }


                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Print.Error(ex);
                        }
                        finally
                        {
                            InvokeHelper.Invoke(ButtonBoxExport, () =>
                            {
                                ButtonBoxExport.IsEnabled = true;
                                ButtonBoxExport.Text = "µ¼³ö";
                                // Runs in finally, so the open-file prompt also appears after a
                                // failed write; choosing yes opens the path through the shell.
                                if (MessageDialog.Show("µ¼³öÍê³É£¬ÊÇ·ñÑéÖ¤ÊÕ¼¯ÇéÐ¿£¿", "ÈáÐÇ¹«¸æ", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    // UseShellExecute lets the shell open the .csv with its
                                    // associated application.
                                    Process.Start(new ProcessStartInfo(_FileName) { UseShellExecute = true });
                                }
                            });
                        }
                    }));

            }
            catch (Exception ex)
            {
                Log.Print.Error("ÕûÌåÊý¾Ýµ¼³öÊ§°Ü", ex);
            }
        }
        /// <summary>
        /// Same selection, date-range and file flow as the summary export, but with one row per
        /// account per day. The header has 8 base columns plus 6 daily report columns when a date
        /// range exists.
        /// </summary>
        private void Button_ExportDaily_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1013000, "", "", Privonex.Tracking.EDepth.DEPTH_0);
                List<AccountItemViewModel> _SelectModels = MyGridHelper.ToGetSelectedDatas();
                if (_SelectModels == null || _SelectModels.Count == 0)
                {
                    if (MessageBoxResult.Yes == MessageDialog.Show("Çë±»Ñ¡ÖÐÒªÆóÒµ£¿ÒªÈ«²¿µ¼³öÂð£¿", "ÈáÐÇ¹«¸æ", MessageBoxButton.YesNo))
                    {
                        _SelectModels = MyGridHelper.ToGetAllDatas();
                    }
                    else
                    {
                        return;
                    }
                }
                if (_SelectModels == null || _SelectModels.Count == 0)
                {
                    MessageDialog.Show("Ã»ÓÐÒªµ¼³öµÄÊý¾Ý£¡", "ÈáÐÇ¹«¸æ");
                    return;
                }

                List<ResGetAccList> exists = new List<ResGetAccList>();
                foreach (var item in _SelectModels)
                {
                    ResGetAccList exist = UserManager.UserAccounts.Find(p => p.AccID == item.AccountID);
                    if (exist != null)
                    {
                        exists.Add(exist);
                    }
                }
                DateRange _DateRange = GetDateRange(exists);

                string _FileName = "";
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                dialog.FileName = "äÖ¦×¸ÊýæÃ¢¥»Öå¡°_";
                dialog.DefaultExt = ".csv";
                dialog.Filter = "Events|*.csv";
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() == true)
                    _FileName = dialog.FileName;
                else
                    return;
                ButtonBoxExport.IsEnabled = false;
                ButtonBoxExport.Text = "µ¼³öÖÐ...";


                ThreadPool.QueueUserWorkItem(new WaitCallback(
                    delegate (Object o)
                    {
                        try
                        {
                            using (FileStream fileStream = new FileStream(_FileName, System.IO.FileMode.Create))
                            {
                                using (StreamWriter streamWriter = new StreamWriter(fileStream, System.Text.Encoding.Default))
                                {
                                    using (CsvWriter csv = new CsvWriter(streamWriter))
                                    {
                                        //Ê×ÐÐÐ´ÈëÁÐÃû×Ö
                                        csv.WriteField("°¢ÀïÕÊºÅ");
                                        csv.WriteField("ÆóÒµÃû³Æ");
                                        csv.WriteField("ÕÊ»§Ãû");
                                        csv.WriteField("ËùÊô´úÀíÉÌ");
                                        csv.WriteField("µ±Ç°×´Ì¬");
                                        csv.WriteField("ÔÝÊ±½ðÓà¶î");
                                        csv.WriteField("ÓÃ»§½ðÓà¶î");
                                        csv.WriteField("ÆóÒµ±¸×¢");
                                        if (_DateRange != null)
                                        {
                                            csv.WriteField("É¨ÃèÈÕÆÚ");
                                            csv.WriteField("É¨ÃèÏû»¨");
                                            csv.WriteField("É¨ÃèµãÏú");
                                            csv.WriteField("É¨ÃèÕ¹ÏÔ");
                                            csv.WriteField("É¨Ãè¾ùµã");
                                            csv.WriteField("É¨ÃèµãÕ¹±È");
                                        }
                                        csv.NextRecord();

                                        // With a range, the outer loop walks every calendar day
                                        // from start to end inclusive and the inner loop every
                                        // account. For example, days 1 to 3 with 2 accounts give 6
                                        // rows, ordered by date and then by selection order. An
                                        // account gets a row even on days it has no report.
                                        if (_DateRange != null)
                                        {
                                            if (_SelectModels != null && _SelectModels.Count > 0)
                                            {
                                                DateTime _CurrentDate = _DateRange.StartDte;
                                                // Dropping the time part makes the loop compare
                                                // whole days, so an end date with a time of day
                                                // still includes its last day.
                                                _CurrentDate = _DateRange.StartDte.Date;
                                                while (_CurrentDate <= _DateRange.EndDte.Date)
                                                {
                                                    foreach (AccountItemViewModel _Item in _SelectModels)
                                                    {
                                                        AccountReportData _AccountReportData = null;
                                                        // Report data is taken from the live account list on
                                                        // every row. An account without it falls back to a
                                                        // new AccountReportData, so the Find below has an
                                                        // object to run on.
                                                        ResGetAccList exist = UserManager.UserAccounts.Find(p => p.AccID == _Item.AccountID);
                                                        if (exist != null && exist.QH360Data != null && exist.QH360Data.ReportData != null)
                                                        {
                                                            _AccountReportData = exist.QH360Data.ReportData as AccountReportData;
                                                        }
                                                        if (_AccountReportData == null)
                                                        {
                                                            _AccountReportData = new AccountReportData();
                                                        }
                                                        // Matches the report entry for this calendar day
                                                        // only; a null result writes the date followed by
                                                        // dashes.
                                                        MAccountRpt _MAccountRpt = _AccountReportData.SelectReport.Find(c => c.RDate.Date == _CurrentDate.Date);

                                                        csv.WriteField(_Item.AccountID);
                                                        csv.WriteField(_Item.CompanyName);
                                                        csv.WriteField(_Item.AccountName);
                                                        csv.WriteField(_Item.AgentName);
                                                        csv.WriteField(_Item.VStatus);
                                                        if (_Item.Budget.HasValue)
                                                        {
                                                            csv.WriteField(_Item.Budget.Value.ToString("0.00"));
                                                        }
                                                        else
                                                        {
                                                            csv.WriteField("-");
                                                        }
                                                        if (_Item.Balance.HasValue)
                                                        {
                                                            csv.WriteField(_Item.Balance.Value.ToString("0.00"));
                                                        }
                                                        else
                                                        {
                                                            csv.WriteField("-");
                                                        }
                                                        csv.WriteField(_Item.Remark);

                                                        // The date is always written as yyyy-MM-dd, whether
                                                        // or not the day has a report.
                                                        string value = _CurrentDate.ToString("yyyy-MM-dd");
                                                        if (_MAccountRpt != null)
                                                        {
                                                            csv.WriteField(value);
                                                            // Zero cost, clicks or impressions are written as
                                                            // "-" rather than 0.
                                                            if (_MAccountRpt.RCost != 0)
                                                            {
                                                                csv.WriteField(_MAccountRpt.RCost.ToString("0.00"));
                                                            }
                                                            else
                                                            {
                                                                csv.WriteField("-");
                                                            }
                                                            if (_MAccountRpt.RClick != 0)
                                                            {
                                                                csv.WriteField(_MAccountRpt.RClick.ToString());
                                                            }
                                                            else
                                                            {
                                                                csv.WriteField("-");
                                                            }
                                                            if (_MAccountRpt.RImpression != 0)
                                                            {
                                                                csv.WriteField(_MAccountRpt.RImpression.ToString());
                                                            }
                                                            else
                                                            {
                                                                csv.WriteField("-");
                                                            }

                                                            // Cost per click. For example, cost 12.5 and 5
                                                            // clicks give 2.50. Zero clicks or zero cost give 0,
                                                            // written as "0.00" rather than "-".
                                                            double _Cpc = 0;
                                                            if (_MAccountRpt.RClick == 0 || _MAccountRpt.RCost == 0)
                                                            {
                                                                _Cpc = 0;
                                                            }
                                                            else
                                                            {
                                                                _Cpc = _MAccountRpt.RCost / _MAccountRpt.RClick;
                                                            }
                                                            csv.WriteField(_Cpc.ToString("0.00"));

                                                            double _ctr = 0;
                                                            if (_MAccountRpt.RClick == 0 || _MAccountRpt.RImpression == 0)
                                                            {
                                                                _ctr = 0;
                                                            }
                                                            else
                                                            {
                                                                // CTR is first stored scaled by MyTools.CtrMultiples
                                                                // and truncated to a whole number, the same form
                                                                // HeartbeatUpdateQH360DataReport keeps in RCtr.
                                                                _ctr = (long)(_MAccountRpt.RClick / (double)_MAccountRpt.RImpression * Pro.Common.MyTools.CtrMultiples);
                                                            }

                                                            string _value = "-";
                                                            if (_ctr == 0)
                                                            {
                                                                _value = "-";
                                                            }
                                                            else
                                                            {
                                                                // Undoes the scaling and turns the ratio into a
                                                                // percentage. For example, 3 clicks over 200
                                                                // impressions is 0.015, which gives 1.5 here,
                                                                // provided CtrMultiples is large enough that
                                                                // truncation keeps those digits.
                                                                double _chiantu = _ctr / Pro.Common.MyTools.CtrMultiples * 100;
                                                                // Percentages that are positive but below 0.01 are
                                                                // written as "<0.01%" instead of rounding down to 0.
                                                                if (_chiantu < 0.01)
                                                                {
                                                                    _value = "<0.01%";
                                                                }
                                                                else
                                                                {
                                                                    // Rounds to two decimals through a string round
                                                                    // trip. Converting back to double drops trailing
                                                                    // zeros, so 1.50 is written as "1.5%".
                                                                    _chiantu = Pro.Common.MyConvert.ToDouble(_chiantu.ToString("0.00"));
                                                                    // Caps the value at 100% when clicks outnumber
                                                                    // impressions.
                                                                    if (_chiantu > 100)
                                                                    {
                                                                        _chiantu = 100;
                                                                    }
                                                                    _value = _chiantu + "%";
                                                                }
                                                            }
                                                            csv.WriteField(_value);
                                                        }
                                                        else
                                                        {
                                                            // A day without a report entry still gets its date
                                                            // column, followed by five "-" fields so the row
                                                            // keeps the header's column count.
                                                            csv.WriteField(value);
                                                            csv.WriteField("-");
                                                            csv.WriteField("-");
                                                            csv.WriteField("-");
                                                            csv.WriteField("-");
                                                            csv.WriteField("-");
                                                        }

                                                        csv.NextRecord();

                                                    }
                                                    _CurrentDate = _CurrentDate.AddDays(1);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without a range each account gets one row of the 8
                                            // base columns, matching the shorter header.
                                            if (_SelectModels != null && _SelectModels.Count > 0)
                                            {
                                                foreach (var _Item in _SelectModels)
                                                {
                                                    csv.WriteField(_Item.AccountID);
                                                    csv.WriteField(_Item.CompanyName);
                                                    csv.WriteField(_Item.AccountName);
                                                    csv.WriteField(_Item.AgentName);
                                                    csv.WriteField(_Item.VStatus);
                                                    if (_Item.Budget.HasValue)
                                                    {
                                                        csv.WriteField(_Item.Budget.Value.ToString("0.00"));
                                                    }
                                                    else
                                                    {
                                                        csv.WriteField("-");
                                                    }
                                                    if (_Item.Balance.HasValue)
                                                    {
                                                        csv.WriteField(_Item.Balance.Value.ToString("0.00"));
                                                    }
                                                    else
                                                    {
                                                        csv.WriteField("-");
                                                    }
                                                    csv.WriteField(_Item.Remark);
                                                    csv.NextRecord();
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Print.Error(ex);
                        }
                        finally
                        {
                            InvokeHelper.Invoke(ButtonBoxExport, () =>
                            {
                                ButtonBoxExport.IsEnabled = true;
                                ButtonBoxExport.Text = "µ¼³ö";
                                if (MessageDialog.Show("µ¼³öÍê³É£¬ÊÇ·ñÑéÖ¤ÊÕ¼¯ÇéÐ¿£¿", "ÈáÐÇ¹«¸æ", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    Process.Start(new ProcessStartInfo(_FileName) { UseShellExecute = true });
                                }
                            });
                        }
                    }));

            }
            catch (Exception ex)
            {
                Log.Print.Error("ÕûÌåÊý¾Ýµ¼³öÊ§°Ü", ex);
            }
        }

        #endregion
        #region ²Ù×÷ÈÕÖ¾
        /// <summary>
        /// ·¢ËÍÇëÇó£º²Ù×÷ÈÕÖ¾
        /// </summary>
        private void Button_OperationLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the operation log for the first selected account only. With nothing
                // selected it shows a message and returns.
                List<AccountItemViewModel> _SelectModels = MyGridHelper.ToGetSelectedDatas();
                if (_SelectModels == null || _SelectModels.Count == 0)
                {
                    MessageDialog.Show("Çë±»Ñ¡ÖÐÒªÆóÒµ£¨Ò»¸öÆóÒµ£©£ºÍêÉÆÉÌ»§ÐÅÏ¢-ÁªÏµ×ÊÁÏ×ðÉúÇéÐ¿£¬ÈÃÄú¿ìËÙ³öÑù£¬°²ÐÄÍÐ¹Ü£¡", "ÈáÐÇ¹«¸æ");
                    return;
                }
                DBKey aDBKey = new DBKey();
                // The log is looked up by the account ID as a decimal string with DBType
                // EditorLog.
                aDBKey.Key = _SelectModels[0].AccountID.ToString();
                aDBKey.DBType = EDBType.EditorLog;
                Privonex.Tracking.TrackingManager.ClickV2(EModuleCodeV2.QH360, 1018000, "OperationLog", "", Privonex.Tracking.EDepth.DEPTH_0);
                new Pro.EditorShenmaEnterprise.ProSystem.OperationLogInterface(aDBKey) { Owner = System.Windows.Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_OperationLog_Click", ex);
            }
        }
        #endregion
        /// <summary>
        /// ·¢ËÍÇëÇó£º»ñÈ¡»±±¾×îÐ¡ÈÕÆÚ£¬»±±¾×î´óÈÕÆÚ
        /// </summary>
        /// <param name="aSelectModels"></param>
        /// <returns></returns>
        private DateRange GetDateRange(List<ResGetAccList> aSelectModels)
        {
            // Returns the widest span covering every account's selected report range: the earliest
            // start and the latest end. For example, ranges 1–5 and 3–9 give 1–9. Accounts without
            // report data or a range are skipped. It returns null when none has a range or on any
            // exception, and callers read null as "no report columns".
            try
            {
                DateRange result = null;
                DateTime? _SelectMixDate = null;
                DateTime? _SelectMaxDate = null;
                foreach (ResGetAccList exist in aSelectModels)
                {
                    AccountReportData _AccountReportData = exist.QH360Data.ReportData as AccountReportData;
                    if (_AccountReportData != null)
                    {
                        if (_AccountReportData.SelectRange != null)
                        {
                            if (!_SelectMixDate.HasValue)
                            {
                                // The first range found is kept with its time part; later starts
                                // are compared and stored as dates only.
                                _SelectMixDate = _AccountReportData.SelectRange.StartDte;
                            }
                            else if (_SelectMixDate > _AccountReportData.SelectRange.StartDte.Date)
                            {
                                _SelectMixDate = _AccountReportData.SelectRange.StartDte.Date;
                            }

                            if (!_SelectMaxDate.HasValue)
                            {
                                // The same rule holds for the end: first value as is, later ones
                                // as dates.
                                _SelectMaxDate = _AccountReportData.SelectRange.EndDte;
                            }
                            else if (_SelectMaxDate < _AccountReportData.SelectRange.EndDte.Date)
                            {
                                _SelectMaxDate = _AccountReportData.SelectRange.EndDte.Date;
                            }
                        }

                    }
                }

                if (_SelectMixDate.HasValue && _SelectMaxDate.HasValue)
                {
                    result = new DateRange();
                    result.StartDte = _SelectMixDate.Value;
                    result.EndDte = _SelectMaxDate.Value;
                }
                return result;
            }
            catch (Exception ex)
            {
                Log.Print.Error("GetDateRange", ex);
                return null;
            }
        }


        /// <summary>
        /// ·¢ËÍÇëÇó£º»ñÈ¡±»Ñ¡ÖÐµÄÄ£ÐÍ
        /// </summary>
        /// <returns></returns>
        private List<AccountItemViewModel> GetSelectModel()
        {
            // Centralises the "nothing selected" message: callers only check for null or empty and
            // return, without showing their own message.
            try
            {
                List<AccountItemViewModel> _SelectModels = MyGridHelper.ToGetSelectedDatas();
                if (_SelectModels == null || _SelectModels.Count == 0)
                {
                    MessageDialog.Show("Çë±»Ñ¡ÖÐÒªÆóÒµ£¡");
                    return null;
                }
                else
                {
                    return _SelectModels;
                }

            }
            catch (Exception ex)
            {
                Log.Print.Error("GetSelectModel", ex);
                return null;
            }
        }
        #endregion
        #endregion

        #region ÐÄÌø½Ó¿Ú

        /// <summary>
        /// ·¢ËÍÇëÇó£ºÆóÒµ½á¹¹¸üÐÂÀ²
        /// </summary>
        /// <param name="__model"></param>
        private void HeartbeatUpdateQH360Data(ref AccountItemViewModel __model, ResGetAccList __value)
        {
            // Applies the base account fields first and then the report statistics. Each step
            // calls SetViewValue, so display values follow both. The ref keyword does not replace
            // the object; both steps write through the same reference.
            try
            {
                HeartbeatUpdateQH360DataBase(ref __model, __value);
                HeartbeatUpdateQH360DataReport(ref __model, __value);
            }
            catch (Exception ex)
            {
                Log.Print.Error("HeartbeatUpdateQH360Data", ex);
            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÆóÒµ½á¹¹¸üÐÂ-»ù±¾
        /// </summary>
        /// <param name="__model"></param>
        private void HeartbeatUpdateQH360DataBase(ref AccountItemViewModel __model, ResGetAccList __value)
        {
            try
            {
                // Copies identity, names, money fields and status from the incoming account onto
                // the view model. A null or empty company name becomes "", so filtering and
                // sorting on CompanyName get a string.
                __model.IsCloud = __value.QH360Data.IsCloud;
                __model.AccountID = __value.AccID;
                if (string.IsNullOrEmpty(__value.QH360Data.CompanyName))
                    __model.CompanyName = "";
                else
                    __model.CompanyName = __value.QH360Data.CompanyName;
                __model.AccountName = __value.AccName;
                __model.AgentName = __value.PA_Name;
                __model.Balance = __value.QH360Data.Balance;
                __model.Budget = __value.QH360Data.Budget;
                __model.Quota = __value.QH360Data.Quota;
                // The online status arrives as a number and is cast to EOnlineStatus.
                __model.Status = (EOnlineStatus)__value.QH360Data.OnlineStatus;

                __model.SetViewValue();
            }
            catch (Exception ex)
            {
                Log.Print.Error("HeartbeatUpdateQH360Data", ex);
            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£ºÆóÒµ½á¹¹¸üÐÂ-±¨±í
        /// </summary>
        /// <param name="__model"></param>
        private void HeartbeatUpdateQH360DataReport(ref AccountItemViewModel __model, ResGetAccList __value)
        {
            try
            {
                // When the account carries no AccountReportData, the block below is skipped and
                // only SetViewValue runs, so earlier report values on the model stay unchanged.
                AccountReportData aAccountReportData = null;
                if (__value != null && __value.QH360Data.ReportData != null)
                {
                    aAccountReportData = __value.QH360Data.ReportData as AccountReportData;
                }

                if (aAccountReportData != null)
                {
                    // Missing selected or compared ranges are stored as null dates on the model.
                    if (aAccountReportData.SelectRange != null)
                    {
                        __model.RStartDate = aAccountReportData.SelectRange.StartDte;
                        __model.REndDate = aAccountReportData.SelectRange.EndDte;
                    }
                    else
                    {
                        __model.RStartDate = null;
                        __model.REndDate = null;
                    }

                    if (aAccountReportData.ComparedRange != null)
                    {
                        __model.RStartDateCompared = aAccountReportData.ComparedRange.StartDte;
                        __model.REndDateCompared = aAccountReportData.ComparedRange.EndDte;
                    }
                    else
                    {
                        __model.RStartDateCompared = null;
                        __model.REndDateCompared = null;
                    }



                    // The totals are reset before summing, so applying the same report twice does
                    // not double them.
                    __model.RClick = 0;
                    __model.RCost = 0;
                    __model.RImpression = 0;
                    if (aAccountReportData.SelectReport != null)
                    {
                        foreach (var item in aAccountReportData.SelectReport)
                        {
                            __model.RClick = __model.RClick + item.RClick;
                            __model.RCost = __model.RCost + item.RCost;
                            __model.RImpression = __model.RImpression + item.RImpression;

                        }
                    }
                    // Same truncated scaled CTR as the daily export, computed from the summed
                    // totals. Zero clicks or impressions give 0.
                    if (__model.RClick == 0 || __model.RImpression == 0)
                    {
                        __model.RCtr = 0;
                    }
                    else
                    {
                        __model.RCtr = (long)(__model.RClick / (double)__model.RImpression * Pro.Common.MyTools.CtrMultiples);
                    }

                    // Cost per click over the whole period. For example, 40 cost over 16 clicks
                    // gives 2.5; zero clicks or cost give 0.
                    if (__model.RClick == 0 || __model.RCost == 0)
                    {
                        __model.RCpc = 0;
                    }
                    else
                    {
                        __model.RCpc = (double)__model.RCost / __model.RClick;
                    }



                    // The compared period gets the same reset, sum, CTR and CPC steps, written to
                    // the Compared fields.
                    __model.RClickCompared = 0;
                    __model.RCostCompared = 0;
                    __model.RImpressionCompared = 0;
                    if (aAccountReportData.ComparedReport != null)
                    {
                        foreach (var item in aAccountReportData.ComparedReport)
                        {
                            __model.RClickCompared = __model.RClickCompared + item.RClick;
                            __model.RCostCompared = __model.RCostCompared + item.RCost;
                            __model.RImpressionCompared = __model.RImpressionCompared + item.RImpression;

                        }
                    }
                    if (__model.RClickCompared == 0 || __model.RImpressionCompared == 0)
                    {
                        __model.RCtrCompared = 0;
                    }
                    else
                    {
                        __model.RCtrCompared = (long)(__model.RClickCompared / (double)__model.RImpressionCompared * Pro.Common.MyTools.CtrMultiples);
                    }

                    if (__model.RClickCompared == 0 || __model.RCostCompared == 0)
                    {
                        __model.RCpcCompared = 0;
                    }
                    else
                    {
                        __model.RCpcCompared = (double)__model.RCostCompared / __model.RClickCompared;
                    }

                }
                __model.SetViewValue();
            }
            catch (Exception ex)
            {
                Log.Print.Error("HeartbeatUpdateQH360DataReport", ex);
            }
        }
        /// <summary>
        /// ·¢ËÍÇëÇó£º¸üÐÂ½á¹¹Ïà¹Ø±£´æ
        /// </summary>
        private void UpdateIsQH360DataRelevance()
        {
            try
            {
                // Collects the agent names still present in CDic; the dictionary is used as a set.
                Dictionary<string, string> _DicCurrentAgentName = new Dictionary<string, string>();
                foreach (AccountItemViewModel _Value in CDic.Values)
                {
                    if (!string.IsNullOrEmpty(_Value.AgentName))
                    {
                        _DicCurrentAgentName[_Value.AgentName] = _Value.AgentName;
                    }
                }

                // The combo's collection is bound to the UI, so it is changed on the UI thread.
                // Entries are gathered first and removed afterwards, because removing during a
                // foreach over an ObservableCollection throws.
                InvokeHelper.Invoke(this, () =>
                {
                    List<AccountComboxItem> _DelItems = new List<AccountComboxItem>();
                    if (CDataSource_AccountComboxItem != null && CDataSource_AccountComboxItem.Count > 0)
                    {
                        foreach (var item in CDataSource_AccountComboxItem)
                        {
                            // The two fixed entries are recognised by their literal Text, the same
                            // strings InitControl adds. Every other entry is an agent and is
                            // removed when no cached account has that agent name.
                            if (item.Text != "ÉÌ»§Ãû" && item.Text != "´úÀíÉÌÃû" && !_DicCurrentAgentName.ContainsKey(item.Text))
                            {
                                _DelItems.Add(item);
                            }
                        }
                    }
                    if (_DelItems != null && _DelItems.Count > 0)
                    {
                        foreach (var item in _DelItems)
                        {
                            CDataSource_AccountComboxItem.Remove(item);
                        }
                    }
                });
            }
            catch (Exception ex)
            {

                Log.Print.Error("UpdateIsQH360DataRelevance", ex);
            }
        }

        private void UpdateReportControls(bool aValue)
        {
            // With nothing selected, both report panels get null. Otherwise they get the live
            // account objects for the selected IDs, without IDs that are no longer in
            // UserManager.UserAccounts.
            List<AccountItemViewModel> _SelectModels = MyGridHelper.ToGetSelectedDatas();
            if (_SelectModels == null || _SelectModels.Count == 0)
            {
                MyAccountComparedReport.ToUpdateAccountReport(null, aValue);
                MyAccountTotalReport.ToUpdateAccountReport(null, aValue);
                return;
            }
            List<ResGetAccList> exists = new List<ResGetAccList>();
            foreach (var item in _SelectModels)
            {
                ResGetAccList exist = UserManager.UserAccounts.Find(p => p.AccID == item.AccountID);
                if (exist != null)
                {
                    exists.Add(exist);
                }
            }
            MyAccountComparedReport.ToUpdateAccountReport(exists, aValue);
            MyAccountTotalReport.ToUpdateAccountReport(exists, aValue);
        }

        /// <summary>
        /// Runs on a Parallel.ForEach worker thread from LoadReports. The fetch itself is queued to
        /// another pool thread, and this thread polls the completion flag about every millisecond.
        /// If CReportStatus becomes Cancel first, the wait ends and the fetched data is never
        /// stored. If the account is not found, nothing happens.
        /// </summary>
        private void LoadAccountReport(long aID, ReportDateRangeModel aDateRange)
        {
            try
            {
                ResGetAccList exist = UserManager.UserAccounts.Find(p => p.AccID == aID);
                AccountReportData _AccountReportData = new AccountReportData();
                bool _Complate = false;
                if (exist != null)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(
                        delegate (Object o)
                        {
                            try
                            {
                                // An account that is not logged in and not already logged in gets
                                // its date ranges stored with empty report lists instead of a
                                // fetch, so it shows zero totals rather than stale data.
                                CheckLoginResult aCheckLoginResult = LoginManager.CheckLoginStatus(exist.AccID, false);
                                if (aCheckLoginResult.ResultType != LoginResultType.Success && aCheckLoginResult.ResultType != LoginResultType.AlreadyLogin)
                                {
                                    _AccountReportData.SelectRange = aDateRange.SelectRange;
                                    _AccountReportData.SelectReport = new List<MAccountRpt>();
                                    _AccountReportData.ComparedRange = aDateRange.ComparedRange;
                                    _AccountReportData.ComparedReport = new List<MAccountRpt>();
                                }
                                else
                                {
                                    _AccountReportData.SelectRange = aDateRange.SelectRange;
                                    // Both the selected and compared periods are fetched for all
                                    // device types, one call per period.
                                    _AccountReportData.SelectReport = MianManager.GetAccountReport(exist, aDateRange.SelectRange.StartDte, aDateRange.SelectRange.EndDte, EDeviceType.All);
                                    _AccountReportData.ComparedRange = aDateRange.ComparedRange;
                                    _AccountReportData.ComparedReport = MianManager.GetAccountReport(exist, aDateRange.ComparedRange.StartDte, aDateRange.ComparedRange.EndDte, EDeviceType.All);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Print.Error("LoadAccountReport", ex);
                            }
                            finally
                            {
                                // Set in finally, so a failed fetch still ends the polling loop,
                                // which then stores whatever was filled in.
                                _Complate = true;
                            }
                        }));
                    while (CReportStatus != ETaskStatus.Cancel)
                    {
                        System.Threading.Thread.Sleep(1);
                        if (_Complate)
                        {
                            // The result is stored on the shared account object before
                            // UpdateAccountReport recomputes the row, because that method reads
                            // ReportData from the object.
                            exist.QH360Data.ReportData = _AccountReportData;
                            UpdateAccountReport(exist);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("LoadAccountReport", ex);
            }
        }

        /// <summary>
        /// Starts the report batch and returns at once. A pool thread sets CReportStatus to Start
        /// and loads the accounts in parallel, each through LoadAccountReport. Progress is counted
        /// on the UI thread. When the batch ends or is cancelled, the status returns to NotStart
        /// and the report panels are refreshed from the selection.
        /// </summary>
        internal void LoadReports(ReportDateRangeModel aReportDateRangeModel, List<AccountItemViewModel> aSelectModels)
        {
            if (aSelectModels == null || aSelectModels.Count == 0)
            {
                CRefreshStatus = ETaskStatus.NotStart;
                return;
            }
            if (aReportDateRangeModel == null)
            {
                CRefreshStatus = ETaskStatus.NotStart;
                return;
            }
            int count = 0;
            int totalcount = aSelectModels.Count;
            TextBlock_Report_Default.Visibility = System.Windows.Visibility.Collapsed;
            TextBlock_Report_Count.Visibility = System.Windows.Visibility.Visible;
            Label_Report_Count.Text = string.Format("±»Ñ¡{0}/¹²{1}", count, totalcount);
            ThreadPool.QueueUserWorkItem(new WaitCallback(
                delegate (Object o)
                {
                    try
                    {
                        CReportStatus = ETaskStatus.Start;
                        // Accounts are processed concurrently. Each iteration checks for Cancel
                        // before and after its load, so a cancelled batch still lets loads that
                        // have started run to their own cancel check.
                        Parallel.ForEach(aSelectModels, aSelectItem =>
                        {
                            try
                            {
                                if (CReportStatus == ETaskStatus.Cancel)
                                    return;
                                System.Threading.Thread.Sleep(1);
                                // IDs no longer in UserManager.UserAccounts are not fetched, but
                                // they still count toward progress.
                                if (UserManager.UserAccounts.Find(p => p.AccID == aSelectItem.AccountID) != null)
                                {
                                    LoadAccountReport(aSelectItem.AccountID, aReportDateRangeModel);
                                }
                                if (CReportStatus == ETaskStatus.Cancel)
                                    return;
                                InvokeHelper.Invoke(Button_Report, () =>
                                {
                                    // Progress goes up by one per finished account inside the
                                    // UI-thread invoke under a lock on Button_Report, and the
                                    // label shows done/total, for example 7/20.
                                    lock (Button_Report)
                                    {
                                        Pro.Common.MyTools.CountIncrement(ref count);
                                        Label_Report_Count.Text = string.Format("±»Ñ¡{0}/¹²{1}", count, totalcount);
                                    }
                                });
                                System.Threading.Thread.Sleep(1);
                            }
                            catch (Exception ex)
                            {
                                Log.Print.Error("Button_Report_Click", ex);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Log.Print.Error(ex);
                    }
                    finally
                    {
                        InvokeHelper.Invoke(Button_Report, () =>
                        {
                            CReportStatus = ETaskStatus.NotStart;
                            // Runs on the UI thread after every account finishes or the batch is
                            // cancelled: it resets the status, checks Button_BindLog, restores the
                            // label and refreshes the panels with true.
                            Button_BindLog.IsChecked = true;
                            TextBlock_Report_Default.Visibility = System.Windows.Visibility.Visible;
                            TextBlock_Report_Count.Visibility = System.Windows.Visibility.Collapsed;
                            UpdateReportControls(true);
                        });
                    }
                }));
        }

        #region µ÷ÓÃÊý¾Ý¸üÐÂ½á¹¹
        /// <summary>
        /// Main entry for account data pushed in from outside. New agent names are added to the
        /// search combo. Saved common/remark settings are loaded once. Each account either
        /// refreshes its cached model (and the visible row, if bound) or gets a new model in CDic.
        /// It then reloads every passed account through MianManager.ReloadAccount.
        /// </summary>
        internal void UpdateAccounts(List<ResGetAccList> __Value)
        {
            try
            {
                foreach (ResGetAccList item in __Value)
                {
                    string aAgentName = item.PA_Name;
                    // Agent entries use Value 2, and CDicAgent ensures each name is added only
                    // once.
                    if (!string.IsNullOrEmpty(aAgentName) && !CDicAgent.ContainsKey(aAgentName))
                    {
                        CDicAgent[aAgentName] = aAgentName;
                        CDataSource_AccountComboxItem.Add(new AccountComboxItem()
                        {
                            Text = aAgentName,
                            Value = 2
                        });
                    }
                }

                List<long> exist_CommonSetting = SettingManager.LoadIsCommonSetting();
                Dictionary<long, long> d_CommonSetting = new Dictionary<long, long>();
                if (exist_CommonSetting != null && exist_CommonSetting.Count > 0)
                {
                    foreach (var _CommonSetting in exist_CommonSetting)
                    {
                        d_CommonSetting[_CommonSetting] = _CommonSetting;
                    }
                }

                List<RemarkSetting> exist_RemarkSetting = SettingManager.LoadRemarkSetting();
                Dictionary<long, string> d_RemarkSetting = new Dictionary<long, string>();
                if (exist_RemarkSetting != null && exist_RemarkSetting.Count > 0)
                {
                    foreach (var _RemarkSetting in exist_RemarkSetting)
                    {
                        d_RemarkSetting[_RemarkSetting.AccountID] = _RemarkSetting.Remark;
                    }
                }

                bool blAnyAdd = false;
                foreach (var item in __Value)
                {
                    // For an account already cached, the base and report fields are refreshed in
                    // place. The saved common flag and remark are applied, and the result is
                    // copied onto the visible row, only when the account is bound in the grid.
                    if (CDic.ContainsKey(item.AccID))
                    {
                        var exist = CDic[item.AccID];
                        HeartbeatUpdateQH360Data(ref exist, item);
                        if (CDicGrid.ContainsKey(item.AccID))
                        {
                            var aValueOld = CDicGrid[item.AccID];
                            if (d_CommonSetting.ContainsKey(item.AccID))
                            {
                                exist.Common = 1;
                            }
                            else
                            {
                                exist.Common = 0;
                            }
                            if (d_RemarkSetting.ContainsKey(item.AccID))
                            {
                                exist.Remark = d_RemarkSetting[item.AccID];
                            }
                            else
                            {
                                exist.Remark = "";
                            }
                            aValueOld.Copy(exist);


                        }
                    }
                    else
                    {

                        // A new account gets a fresh model filled from the data and the saved
                        // settings. It appears only after the full refilter below.
                        var aValueNew = new AccountItemViewModel();
                        HeartbeatUpdateQH360Data(ref aValueNew, item);
                        if (d_CommonSetting.ContainsKey(item.AccID))
                        {
                            aValueNew.Common = 1;
                        }
                        else
                        {
                            aValueNew.Common = 0;
                        }
                        if (d_RemarkSetting.ContainsKey(item.AccID))
                        {
                            aValueNew.Remark = d_RemarkSetting[item.AccID];
                        }
                        else
                        {
                            aValueNew.Remark = "";
                        }
                        CDic[aValueNew.AccountID] = aValueNew;
                        blAnyAdd = true;
                    }
                }
                // New accounts need a full filter, sort and rebind to get a row. When only
                // existing rows changed, a binding refresh is enough and keeps the current order.
                if (blAnyAdd)
                {
                    NeedLoadData();
                }
                else
                {
                    MyGridHelper.ToBindingDataUpdate();
                }

                // Every passed account ID, new or existing, goes to ReloadAccount with true.
                List<long> existAccountIDs = __Value.ConvertAll(p => p.AccID);
                if (existAccountIDs != null && existAccountIDs.Count > 0)
                {
                    MianManager.ReloadAccount(existAccountIDs, true);
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("UpdateAccounts", ex);
            }
        }




        /// <summary>
        /// Removes each ID from the cache and, when bound, its row from the grid. It then removes
        /// agent combo entries that no remaining account uses and refreshes the binding. A null or
        /// empty list does nothing.
        /// </summary>
        internal void RemoveAccounts(List<long> __Value)
        {
            try
            {
                if (__Value == null || __Value.Count == 0)
                    return;

                foreach (long aValue in __Value)
                {
                    AccountItemViewModel aAccountItemViewModelNew = new AccountItemViewModel();
                    CDic.TryRemove(aValue, out aAccountItemViewModelNew);
                    if (CDicGrid.ContainsKey(aValue))
                    {
                        MyGridHelper.ToRemoveBindingData(CDicGrid[aValue]);
                    }

                }

                UpdateIsQH360DataRelevance();
                MyGridHelper.ToBindingDataUpdate();
            }
            catch (Exception ex)
            {
                Log.Print.Error("RemoveAccounts", ex);
            }
        }

        /// <summary>
        /// Refreshes one cached account from new data and copies it to its row when visible. An ID
        /// not already in CDic is ignored here; new accounts must arrive through UpdateAccounts.
        /// </summary>
        internal void UpdateAccount(ResGetAccList __Value)
        {
            try
            {
                if (CDic.ContainsKey(__Value.AccID))
                {
                    var aValueNew = CDic[__Value.AccID];
                    HeartbeatUpdateQH360Data(ref aValueNew, __Value);
                    if (CDicGrid.ContainsKey(aValueNew.AccountID))
                    {
                        CDicGrid[__Value.AccID].Copy(aValueNew);
                        MyGridHelper.ToBindingDataUpdate();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("UpdateAccount", ex);
            }
        }

        /// <summary>
        /// Status changes are applied to both the cached model and the bound row object, and
        /// SetViewValue is called on each so their display text follows the new status. An unknown
        /// ID is ignored.
        /// </summary>
        internal void UpdateAccountStatus(long __Value, EOnlineStatus __Value2)
        {
            try
            {
                if (CDic.ContainsKey(__Value))
                {
                    var aValueNew = CDic[__Value];

                    aValueNew.Status = __Value2;
                    aValueNew.SetViewValue();

                    if (CDicGrid.ContainsKey(aValueNew.AccountID))
                    {
                        var aValueOld = CDicGrid[aValueNew.AccountID];
                        aValueOld.Status = __Value2;
                        aValueOld.SetViewValue();
                        MyGridHelper.ToBindingDataUpdate();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("UpdateAccountStatus", ex);
            }
        }

        /// <summary>
        /// Recomputes report totals, CTR and CPC for one cached account and copies them to its
        /// visible row. While a report batch is being cancelled, results are dropped. An ID not in
        /// CDic is ignored.
        /// </summary>
        internal void UpdateAccountReport(ResGetAccList __Value)
        {
            try
            {
                if (CReportStatus == Editor.Domain.CommEnum.ETaskStatus.Cancel)
                    return;
                if (CDic.ContainsKey(__Value.AccID))
                {
                    var aValueNew = CDic[__Value.AccID];
                    HeartbeatUpdateQH360DataReport(ref aValueNew, __Value);
                    if (CDicGrid.ContainsKey(aValueNew.AccountID))
                    {
                        CDicGrid[__Value.AccID].Copy(aValueNew);
                        MyGridHelper.ToBindingDataUpdate();
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("UpdateAccount", ex);
            }
        }
        #endregion

        #endregion

        #region È¨ÏÞÊôÐÔ

        /// <summary>
        /// The add-account button box and the permission bar are shown or hidden together.
        /// </summary>
        internal void ModuleAddVisibility(bool __Value)
        {
            if (__Value)
            {
                ButtonBox_AddAccount.Visibility = System.Windows.Visibility.Visible;
                this.MyPermissionInfoBar.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {

                ButtonBox_AddAccount.Visibility = System.Windows.Visibility.Collapsed;
                this.MyPermissionInfoBar.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The add-agent button and the agent column are shown or hidden together.
        /// </summary>
        internal void ModuleAgentVisibility(bool __Value)
        {
            if (__Value)
            {
                Button_AddAgent.Visibility = System.Windows.Visibility.Visible;
                Column_Agent.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Button_AddAgent.Visibility = System.Windows.Visibility.Collapsed;
                Column_Agent.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        #endregion



        /// <summary>
        /// Marshals to the UI thread and refreshes the permission bar only while it is visible.
        /// </summary>
        internal void UpdatePermissionStatus()
        {
            InvokeHelper.Invoke(this, () =>
            {
                if (this.MyPermissionInfoBar.Visibility == Visibility.Visible)
                {
                    this.MyPermissionInfoBar.UpdatePermissionStatus();
                }
            });
        }

        /// <summary>
        /// Queues the reload to a pool thread and returns at once. The flag is cleared before
        /// ReloadCommonAndRemark runs, so a Loaded event during the reload does not start another
        /// one. ReloadCommonAndRemark ends in NeedLoadData, which marshals its own control reads.
        /// </summary>
        internal void ReloadIfNeeded()
        {
            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(delegate (Object __action)
                {
                    try
                    {
                        if (NeedReload)
                        {
                            NeedReload = false;
                            ReloadCommonAndRemark();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Print.Error("ReloadIfNeeded_NeedReload", ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                Log.Print.Error("ReloadIfNeeded", ex);
            }
        }
    }
}
