/*
 * Drives the Lists grid in the center panel. It links the grid with header, text and template
 * filters, sorting, select-all, the property editor, the action helpers, hotkeys and saved column
 * layouts. Display requests from ToDisplayCenter, sort changes and filter changes are queued on
 * mTaskTimerToDisplayCenter, which calls TimerTaskTodisplayCenter. That callback compares the
 * current node key, report filter, sort and FilterManager filter with the values last bound, then
 * asks DataGridHelper for either a full index reload or a plain update. DataGridHelper in turn
 * calls back through delegates set in InitControl to load rows from BLists, track selection and
 * report sort clicks. The shared state is mKeyFilter, the mNeedReload flag, the sort and filter
 * lists last bound and the static mRecordReportFilter.
 */
using Editor.Application.AppSystem;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Search;
using Editor.BLL;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.ExControls;
using Pro.ExControls.AttachedProperty;
using Pro.ExControls.UserControls.Filter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterLists业务逻辑
    /// </summary>
    public class CenterListsHelper
    {
        /// <summary>
        /// Grid driver built in InitControl over the grid, scroll bar and busy sign; every data
        /// load, selection and sort event reaches this class through the delegates assigned to it
        /// there.
        /// </summary>
        private DataGridHelper DataGridHelper;
        /// <summary>
        /// Runs copy, cut, paste, delete, restore, upload and export; it reads the selection, all
        /// loaded ids and the current key through the delegates set at the end of InitControl.
        /// </summary>
        private ListsActionHelper ListsActionHelper;
        /// <summary>
        /// Property edit panel; ToLoadData(mKeyFilter) reloads it after selection or binding
        /// changes, and ToLoadData(null) empties it.
        /// </summary>
        private ListsEditHelper ListsEdit;
        /// <summary>
        /// Owning control; every grid, checkbox, menu, binding and layout element used here is
        /// reached through it, and it is the dispatcher target for the InvokeHelper calls.
        /// </summary>
        private CenterLists mCenterLists;
        /// <summary>
        /// Passed unchanged to AdvancedSearchTool.SetAdvancedSearch whenever the template combo box
        /// selection changes.
        /// </summary>
        private TemplateSearchAdd mTemplateSearchAdd;
        /// <summary>
        /// One popup instance shared by every header search button; its sources and Sure_Delegate
        /// are reassigned each time a header button is checked.
        /// </summary>
        private PopupFilter mPopupFilter = new PopupFilter();

        /// <summary>
        /// 排序条件
        /// </summary>
        private List<SqlSort> mSqlSorts = DataGridConfig.Lists.DefaultSort;
        /// <summary>
        /// Key of the node now shown; it is null after a clear, is written under lock(this), is
        /// mutated in place by TimerTaskTodisplayCenter and is returned by GetKey.
        /// </summary>
        private DBKey mKeyFilter;

        /// <summary>
        /// Report查询条件
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();

        /// <summary>
        /// Sort list used for the last binding; TimerTaskTodisplayCenter compares it with mSqlSorts
        /// to detect a sort change, and it starts as the same DefaultSort list.
        /// </summary>
        private List<SqlSort> mBindingSqlSorts = DataGridConfig.Lists.DefaultSort;
        /// <summary>
        /// FilterManager filter used for the last binding; it is replaced on every display pass so
        /// the next pass compares against it.
        /// </summary>
        private List<SqlWhere> mBindingSqlFilter;

        /// <summary>
        /// Backing store for mNeedReload; true forces the next display pass to do a full index
        /// reload.
        /// </summary>
        private bool mIsNeedReload;
        /// <summary>
        /// Receives LIFOTaskState objects from ToDisplayCenter and ToClearDisplayCenter and hands
        /// each to TimerTaskTodisplayCenter, the callback given to its constructor.
        /// </summary>
        private LIFOTaskTimer mTaskTimerToDisplayCenter;


        #region 按键

        /// <summary>
        /// Commands for the hotkeys; each is attached to a CommandBinding and KeyBinding only when
        /// HotkeyManager returns a hotkey for the matching module.
        /// </summary>
        private RoutedCommand mCreateShortcutCommand_ListsAction = new RoutedCommand();//Lists动作命令
        private RoutedCommand mCreateShortcutCommand_ListsDelete = new RoutedCommand();//删除Lists命令
        private RoutedCommand mCreateShortcutCommand_ListsRestore = new RoutedCommand();//复原Lists命令
        private RoutedCommand mCreateShortcutCommand_ListsSelectAll = new RoutedCommand();//Lists全选命令
        private RoutedCommand mCreateShortcutCommand_ListsCopy = new RoutedCommand();//复制命令
        private RoutedCommand mCreateShortcutCommand_ListsCut = new RoutedCommand();//剪切命令
        private RoutedCommand mCreateShortcutCommand_ListsPaste = new RoutedCommand();//粘贴命令

        #endregion



        /// <summary>
        /// CenterLists业务逻辑
        /// </summary>
        /// <param name="aControl"></param>
        public CenterListsHelper(CenterLists aControl)
        {
            // The control must be stored before InitControl runs, because every step of the setup
            // reaches the grid and its parts through mCenterLists.
            mCenterLists = aControl;
            InitControl();
        }

        /// <summary>
        /// 控件初始化
        /// </summary>
        private void InitControl()
        {
            // The whole setup shares one try block, so an exception at any step is logged and
            // leaves the later handlers, hotkeys and delegates unwired.
            try
            {
                //冻结列数
                mCenterLists.CenterListsGrid.FrozenColumnCount = 5;

                // Caps the first five frozen columns at 600 wide; it indexes Columns[0] to
                // Columns[4], so the grid must already define at least five columns.
                for (int i = 0; i < mCenterLists.CenterListsGrid.FrozenColumnCount; i++)
                {
                    mCenterLists.CenterListsGrid.Columns[i].MaxWidth = 600;
                }


                // Created before any helper or handler can queue a display request, so
                // ToDisplayCenter always finds a timer once construction returns.
                mTaskTimerToDisplayCenter = new LIFOTaskTimer(TimerTaskTodisplayCenter);

                //动作弹窗逻辑
                ListsActionHelper = new ListsActionHelper(mCenterLists.ActionPanel_Lists);
                //属性编辑弹窗逻辑
                ListsEdit = new ListsEditHelper(mCenterLists.Edit_Lists);
                //DataGrid行为
                DataGridHelper = new DataGridHelper(mCenterLists
                    , mCenterLists.CenterListsGrid
                    , mCenterLists.MyScrollBar
                    , mCenterLists.BusySign);


                //全选相关
                mCenterLists.SelectAllCheck.Checked += (aObj1, aObj2) => { if (true) { try { VoidCheckAll(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//全选
                // Both select-all handlers return at once while mIsRobotCheckChange is set, so
                // SetIsCheckChange can move the checkbox without re-running the select or clear
                // logic.
                mCenterLists.SelectAllCheck.Unchecked += (aObj1, aObj2) => { if (true) { try { VoidCheckNull(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//全不选

                // The callbacks, default sorts, shown columns and index column are assigned before
                // DataGridHelper.InitControl() at the end of this group.
                DataGridHelper.GridCopyItem = CopyItem;
                DataGridHelper.GridDoubleClick = GridDoubleClick;
                DataGridHelper.GridEditorLoad = GridLoadEditor;
                DataGridHelper.GridLoadData = GridLoadData;
                DataGridHelper.GridSelectCountChanged = GridSelectCountChanged;

                // Both this callback and GridLoadData pass the static mRecordReportFilter to
                // BLists, so index queries and row loads use the same report date range and device
                // type.
                DataGridHelper.GridSelectIndexCommand = GridSelectIndexCommand;
                DataGridHelper.GridSetSelectValue = GridSetSelectValue;
                // A header sort click comes back here; GridSortChanged rebuilds mSqlSorts and
                // queues a display pass, which sees the difference from mBindingSqlSorts and
                // reloads.
                DataGridHelper.GridSortBindingDataIndex = GridSortChanged;
                DataGridHelper.GridUpdateEditData = GridUpdateEditData;
                DataGridHelper.GridUpdateRecordCount = GridUpdateRecordCount;
                // Called by DataGridHelper on a clear; it empties the editor, zeroes the counts
                // and unchecks select-all.
                DataGridHelper.GridClearMateInfo = GridClearMateInfo;

                // At this point mBindingSqlSorts still refers to the DefaultSort list from
                // configuration, so the grid starts with the configured default order.
                DataGridHelper.DefaultSorts = mBindingSqlSorts;
                DataGridHelper.ShowColumns = DataGridConfig.Lists.GridShowColumns.ToArray();
                DataGridHelper.IndexColumn = DataGridConfig.Lists.IndexColumn;
                // Initializes the grid behaviour only after all callbacks and column settings
                // above are in place.
                DataGridHelper.InitControl();


                //搜索相关
                mCenterLists.Filter_LabelControl.FilterClearEvent += (aObj1, aObj2) => { if (true) { try { FilterClear(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//清空条件
                // The header-close event passes the column title as its sender, converted with
                // ToString; this close and the other filter handlers each update FilterManager and
                // then request a display pass.
                mCenterLists.Filter_LabelControl.FilterHeaderCloseEvent += (aObj1, aObj2) => { if (true) { try { FilterHeaderClose(aObj1.ToString()); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//关闭表头筛选条件
                mCenterLists.Filter_LabelControl.FilterTextCloseEvent += (aObj1, aObj2) => { if (true) { try { FilterTextClose(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//关闭文本筛选条件
                mCenterLists.Filter_LabelControl.FilterTemplateCloseEvent += (aObj1, aObj2) => { if (true) { try { FilterTemplateClose(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//关闭模糊搜索筛选条件


                // Registered on the grid itself, so it catches the bubbled Checked event of any
                // ToggleButton inside the grid; only buttons named HeaderSearchButton open a
                // filter popup.
                mCenterLists.CenterListsGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(delegate (object sender, RoutedEventArgs e)
                {
                    if (true)
                    {
                        try
                        {
                            // Toggle buttons inside cells also raise Checked here; the cast and
                            // the Name check below leave them without effect.
                            ToggleButton HeaderSearchButton = e.OriginalSource as ToggleButton;
                            if (HeaderSearchButton != null)
                            {
                                if (HeaderSearchButton.Name == "HeaderSearchButton")//查询按钮
                                {
                                    //获取表头标签项
                                    DataGridColumnHeader Header = HeaderSearchButton.Tag as DataGridColumnHeader;
                                    // The header button carries its DataGridColumnHeader in Tag;
                                    // without one there is no column to filter.
                                    if (Header == null)
                                    {
                                        return;
                                    }
                                    DataGridColumn PopItem = Header.Column;
                                    // A header with no Column, such as the filler header, has
                                    // nothing to filter, so the handler stops.
                                    if (PopItem == null)//查询是否物理列
                                    {
                                        return;
                                    }
                                    string PopItempath = PopItem.SortMemberPath.ToLower();
                                    // The header text is both the key of the switch below and the
                                    // title later stored with the search, so it must match a case
                                    // label exactly.
                                    string HeaderName = PopItem.Header.ToString();


                                    // The new dictionary is replaced by TryGetValue's out value;
                                    // only an existing, non-null Lists entry is counted.
                                    ConcurrentDictionary<string, MHeaderSearch> mSearch = new ConcurrentDictionary<string, MHeaderSearch>();
                                    if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Lists, out mSearch))
                                    {
                                        if (mSearch != null)
                                        {
                                            // Once four header conditions exist for Lists, a tip
                                            // popup is shown and nothing else opens; the check
                                            // counts all stored conditions, so a column that
                                            // already has one is blocked as well.
                                            if (mSearch.Count >= 4)
                                            {
                                                mPopupFilter.Popup("视框条件数量限制", HeaderName, HeaderSearchButton, FilterEnum.TipFilter, 2, false);
                                                return;
                                            }
                                        }
                                    }

                                    // Reset on every open, so confirming the shared popup always
                                    // reaches FilterHeaderPopupSureClick with the title of the
                                    // column just clicked.
                                    mPopupFilter.Sure_Delegate = new FilterDelegate(FilterHeaderPopupSureClick);

                                    // The header text picks the popup kind: enum columns set
                                    // FilterItemSource, text columns set FilterSignSource, and
                                    // date and digit columns set neither. A header with no case
                                    // opens nothing.
                                    switch (HeaderName)
                                    {
                                        case "状态":
                                            // Status choices come from
                                            // CommonDataSource.FengWuOnlineStatus, converted into
                                            // popup items.
                                            mPopupFilter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.FengWuOnlineStatus);
                                            mPopupFilter.Popup("状态", HeaderName, HeaderSearchButton, FilterEnum.EnumFilter, 2, false);//弹窗
                                            break;
                                        case "暂停":
                                            mPopupFilter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                                            mPopupFilter.Popup("暂停", HeaderName, HeaderSearchButton, FilterEnum.EnumFilter, 2, false);//弹窗
                                            break;
                                        // Every text-filter case loads the same sign list,
                                        // CommonDataSource.HeaderSearchSign, as its match-sign
                                        // choices.
                                        case "账户ID":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("账户ID", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "计划ID":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("计划ID", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        // Date filter; no item or sign source is assigned before
                                        // the popup opens.
                                        case "最后更新日期":
                                            mPopupFilter.Popup("最后更新日期", HeaderName, HeaderSearchButton, FilterEnum.DateFilter, 2, false);//弹窗
                                            break;
                                        // Digit filters pass either 2 or 0 as the fifth argument,
                                        // as each case lists; the meaning of that value is defined
                                        // by PopupFilter.
                                        case "创意ID":
                                            mPopupFilter.Popup("创意ID", HeaderName, HeaderSearchButton, FilterEnum.DigitFilter, 2, false);//弹窗
                                            break;
                                        case "关键词ID":
                                            mPopupFilter.Popup("关键词ID", HeaderName, HeaderSearchButton, FilterEnum.DigitFilter, 0, false);//弹窗
                                            break;
                                        case "关注位ID":
                                            mPopupFilter.Popup("关注位ID", HeaderName, HeaderSearchButton, FilterEnum.DigitFilter, 0, false);//弹窗
                                            break;
                                        case "优选位置ID":
                                            mPopupFilter.Popup("优选位置", HeaderName, HeaderSearchButton, FilterEnum.DigitFilter, 0, false);//弹窗
                                            break;
                                        case "创意":
                                            mPopupFilter.Popup("创意", HeaderName, HeaderSearchButton, FilterEnum.DigitFilter, 0, false);//弹窗
                                            break;
                                        case "账户名称":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("账户名称", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "推广计划":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("推广计划", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "推广组":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("推广组", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "关键词":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("关键词", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "关注":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("关注", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "优选":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("优选", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "匹配":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("匹配", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "标题":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("标题", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "描述1":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("描述1", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "描述2":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("描述2", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "权重":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("权重", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "跳转链接":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("跳转链接", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "优选位置":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("优选位置", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "前匹配URL":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("前匹配URL", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        case "后匹配URL":
                                            mPopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            mPopupFilter.Popup("后匹配URL", HeaderName, HeaderSearchButton, FilterEnum.TextFilter, 2, false);//弹窗
                                            break;
                                        // The one case that uses EditStateFilter, with items from
                                        // CommonDataSource.TagSource and true as the last
                                        // argument.
                                        case "访问":
                                            mPopupFilter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                                            mPopupFilter.Popup("访问", HeaderName, HeaderSearchButton, FilterEnum.EditStateFilter, 0, true);//弹窗
                                            break;
                                    }
                                }
                            }
                        }
                        catch (Exception aE)
                        {
                            // Errors in the header handler are logged, and the event still
                            // completes for the grid.
                            EditorLogger.Logger.Print.Error(aE);
                        }
                    }
                }));

                // Text search runs TextBox_Search_Search, which stores or clears the Lists text
                // filter and then requests a display pass.
                mCenterLists.TextBox_Search.Search += (aObj1, aObj2) => { if (true) { try { TextBox_Search_Search(aObj1, aObj2); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//文本搜索
                // The template combo box is filled from ListsSearchSource; a change of selection
                // goes to TemplateSearchAdd_SelectionChanged.
                mCenterLists.comboBox_Search.InitControl(CommonDataSource.ListsSearchSource);
                mCenterLists.comboBox_Search.SelectionChanged = TemplateSearchAdd_SelectionChanged;//模糊搜索


                // The column button and the h_Column_Config element both open the same
                // Column_Config dialog handler.
                mCenterLists.Button_Column.Click += Column_Config;

                //右键-按钮相关
                mCenterLists.Menu_Copy.Click += (aObj1, aObj2) => { if (true) { try { Menu_ListsCopy(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//复制
                // Each context-menu item wraps its call in its own try/catch and reaches the same
                // ListsActionHelper method as the matching hotkey.
                mCenterLists.Menu_Cut.Click += (aObj1, aObj2) => { if (true) { try { Menu_ListsCut(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//剪切
                mCenterLists.Menu_Paste.Click += (aObj1, aObj2) => { if (true) { try { Menu_ListsPaste(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//粘贴
                mCenterLists.Menu_Delete.Click += (aObj1, aObj2) => { if (true) { try { Menu_ListsDelete(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//删除
                mCenterLists.Menu_DeleteReAdd.Click += (aObj1, aObj2) => { if (true) { try { Menu_ListsDeleteReAdd(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//删除并新增
                mCenterLists.Menu_Restore.Click += (aObj1, aObj2) => { if (true) { try { Menu_ListsRestore(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//还原
                mCenterLists.Menu_Upload.Click += (aObj1, aObj2) => { if (true) { try { Menu_ListsUpload(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//上传
                mCenterLists.Menu_SelectAll.Click += (aObj1, aObj2) => { if (true) { try { Menu_ListsSelectAll(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//全选
                mCenterLists.Menu_Export.Click += (aObj1, aObj2) => { if (true) { try { Menu_ListsExport(); } catch (Exception aE) { EditorLogger.Logger.Print.Error(aE); } } };//导出
                mCenterLists.h_Column_Config.Click += Column_Config;

                // Applies the saved column layout after the grid and its handlers are set up, so
                // saved visibility, order and widths replace the defaults from XAML.
                load_QuickFindColumnConfig();

                #region 按钮

                //全局热键注册 - Lists动作命令
                HotkeyModel mHotkeyModel = null;
                // Hotkeys are looked up by module enum name; a null result leaves CommandBinding1
                // and KeyBinding1 untouched, so that shortcut does nothing.
                mHotkeyModel = HotkeyManager.GetHotkey(FengModuleEnum.LISTS_ACTION.ToString());
                if (mHotkeyModel != null)
                {
                    // The KeyBinding takes its Command from this CommandBinding, so the key
                    // gesture and the Executed handler share one RoutedCommand instance.
                    mCenterLists.CommandBinding1.Command = mCreateShortcutCommand_ListsAction;
                    mCenterLists.CommandBinding1.Executed += new ExecutedRoutedEventHandler(delegate (object aObj1, ExecutedRoutedEventArgs aObj2)
                    {
                        if (true)
                        {
                            try
                            {
                                Hotkeys_mCreateShortcutCommand_ListsAction(aObj1, aObj2);
                            }
                            catch (Exception aE)
                            {
                                EditorLogger.Logger.Print.Error(aE);
                            }
                        }
                    });
                    // Key and modifiers come from the configured hotkey, not from fixed values.
                    mCenterLists.KeyBinding1.Key = mHotkeyModel.Key;
                    mCenterLists.KeyBinding1.Modifiers = mHotkeyModel.Modifier;
                    mCenterLists.KeyBinding1.Command = mCenterLists.CommandBinding1.Command;
                }

                //全局热键注册 - 删除Lists命令
                mHotkeyModel = null;
                // Delete shortcut; it reaches ListsActionHelper.DirectDelete, like the
                // context-menu delete.
                mHotkeyModel = HotkeyManager.GetHotkey(FengModuleEnum.LISTS_DELETE.ToString());
                if (mHotkeyModel != null)
                {
                    mCenterLists.CommandBinding2.Command = mCreateShortcutCommand_ListsDelete;
                    mCenterLists.CommandBinding2.Executed += new ExecutedRoutedEventHandler(delegate (object aObj1, ExecutedRoutedEventArgs aObj2)
                    {
                        if (true)
                        {
                            try
                            {
                                Hotkeys_mCreateShortcutCommand_ListsDelete(aObj1, aObj2);
                            }
                            catch (Exception aE)
                            {
                                EditorLogger.Logger.Print.Error(aE);
                            }
                        }
                    });
                    mCenterLists.KeyBinding2.Key = mHotkeyModel.Key;
                    mCenterLists.KeyBinding2.Modifiers = mHotkeyModel.Modifier;
                    mCenterLists.KeyBinding2.Command = mCenterLists.CommandBinding2.Command;
                }

                //全局热键注册 - 复原Lists命令
                mHotkeyModel = null;
                // Restore shortcut; it reaches ListsActionHelper.Restore, like the context-menu
                // restore.
                mHotkeyModel = HotkeyManager.GetHotkey(FengModuleEnum.LISTS_RESTORE.ToString());
                if (mHotkeyModel != null)
                {
                    mCenterLists.CommandBinding3.Command = mCreateShortcutCommand_ListsRestore;
                    mCenterLists.CommandBinding3.Executed += new ExecutedRoutedEventHandler(delegate (object aObj1, ExecutedRoutedEventArgs aObj2)
                    {
                        if (true)
                        {
                            try
                            {
                                Hotkeys_mCreateShortcutCommand_ListsRestore(aObj1, aObj2);
                            }
                            catch (Exception aE)
                            {
                                EditorLogger.Logger.Print.Error(aE);
                            }
                        }
                    });
                    mCenterLists.KeyBinding3.Key = mHotkeyModel.Key;
                    mCenterLists.KeyBinding3.Modifiers = mHotkeyModel.Modifier;
                    mCenterLists.KeyBinding3.Command = mCenterLists.CommandBinding3.Command;
                }

                //全局热键注册 - ListsCopy命令
                mHotkeyModel = null;
                mHotkeyModel = HotkeyManager.GetHotkey(FengModuleEnum.LISTS_COPY.ToString());
                if (mHotkeyModel != null)
                {
                    mCenterLists.CommandBinding4.Command = mCreateShortcutCommand_ListsCopy;
                    mCenterLists.CommandBinding4.Executed += new ExecutedRoutedEventHandler(delegate (object aObj1, ExecutedRoutedEventArgs aObj2)
                    {
                        if (true)
                        {
                            try
                            {
                                Hotkeys_mCreateShortcutCommand_ListsCopy(aObj1, aObj2);
                            }
                            catch (Exception aE)
                            {
                                EditorLogger.Logger.Print.Error(aE);
                            }
                        }
                    });
                    mCenterLists.KeyBinding4.Key = mHotkeyModel.Key;
                    mCenterLists.KeyBinding4.Modifiers = mHotkeyModel.Modifier;
                    mCenterLists.KeyBinding4.Command = mCenterLists.CommandBinding4.Command;
                }

                //全局热键注册 - ListsSelectAll命令
                mHotkeyModel = null;
                // Select-all shortcut; it runs VoidCheckAll, the same path as the checkbox and the
                // context menu.
                mHotkeyModel = HotkeyManager.GetHotkey(FengModuleEnum.LISTS_SELECTALL.ToString());
                if (mHotkeyModel != null)
                {
                    mCenterLists.CommandBinding5.Command = mCreateShortcutCommand_ListsSelectAll;//全选
                    mCenterLists.CommandBinding5.Executed += new ExecutedRoutedEventHandler(delegate (object aObj1, ExecutedRoutedEventArgs aObj2)
                    {
                        if (true)
                        {
                            try
                            {
                                Hotkeys_mCreateShortcutCommand_ListsSelectAll(aObj1, aObj2);
                            }
                            catch (Exception aE)
                            {
                                EditorLogger.Logger.Print.Error(aE);
                            }
                        }
                    });
                    mCenterLists.KeyBinding5.Key = mHotkeyModel.Key;
                    mCenterLists.KeyBinding5.Modifiers = mHotkeyModel.Modifier;
                    mCenterLists.KeyBinding5.Command = mCenterLists.CommandBinding5.Command;
                }

                //全局热键注册 - ListsPaste命令
                mHotkeyModel = null;
                mHotkeyModel = HotkeyManager.GetHotkey(FengModuleEnum.LISTS_PASTE.ToString());
                if (mHotkeyModel != null)
                {
                    mCenterLists.CommandBinding6.Command = mCreateShortcutCommand_ListsPaste;
                    mCenterLists.CommandBinding6.Executed += new ExecutedRoutedEventHandler(delegate (object aObj1, ExecutedRoutedEventArgs aObj2)
                    {
                        if (true)
                        {
                            try
                            {
                                Hotkeys_mCreateShortcutCommand_ListsPaste(aObj1, aObj2);
                            }
                            catch (Exception aE)
                            {
                                EditorLogger.Logger.Print.Error(aE);
                            }
                        }
                    });
                    mCenterLists.KeyBinding6.Key = mHotkeyModel.Key;
                    mCenterLists.KeyBinding6.Modifiers = mHotkeyModel.Modifier;
                    mCenterLists.KeyBinding6.Command = mCenterLists.CommandBinding6.Command;
                }

                //全局热键注册 - ListsCut命令
                mHotkeyModel = null;
                mHotkeyModel = HotkeyManager.GetHotkey(FengModuleEnum.LISTS_CUT.ToString());
                if (mHotkeyModel != null)
                {
                    mCenterLists.CommandBinding7.Command = mCreateShortcutCommand_ListsCut;
                    mCenterLists.CommandBinding7.Executed += new ExecutedRoutedEventHandler(delegate (object aObj1, ExecutedRoutedEventArgs aObj2)
                    {
                        if (true)
                        {
                            try
                            {
                                Hotkeys_mCreateShortcutCommand_ListsCut(aObj1, aObj2);
                            }
                            catch (Exception aE)
                            {
                                EditorLogger.Logger.Print.Error(aE);
                            }
                        }
                    });
                    mCenterLists.KeyBinding7.Key = mHotkeyModel.Key;
                    mCenterLists.KeyBinding7.Modifiers = mHotkeyModel.Modifier;
                    mCenterLists.KeyBinding7.Command = mCenterLists.CommandBinding7.Command;
                }

                #endregion

                //属性委托定义
                ListsEdit.GetSelectedUuid = () =>
                {
                    // The edit panel reads the current grid selection through this delegate each
                    // time it asks.
                    return DataGridHelper.ToGetSelected();
                };
                //动作委托定义
                ListsActionHelper.GetSelectedUuid = () =>//获取所有选中项
                {
                    return DataGridHelper.ToGetSelected();
                };
                // Returns every id in the loaded index, not just the selected ones, so actions can
                // work on the whole list.
                ListsActionHelper.GetAllUuid = () =>//获取所有已加载数据
                {
                    return DataGridHelper.ToGetIndexAll();
                };
                // Hands out the mKeyFilter reference current at call time, or null after a clear.
                ListsActionHelper.GetKey = GetKey;

                //编辑相关设置
                mCenterLists.Button_BindLog.Unchecked += new RoutedEventHandler(delegate (object a, RoutedEventArgs b)
                {
                    // Unchecking hands the edit row back to automatic height with no minimum.
                    mCenterLists.RowDefinition_Edit.Height = GridLength.Auto;
                    mCenterLists.RowDefinition_Edit.MinHeight = 0;
                });
                mCenterLists.Button_BindLog.Checked += new RoutedEventHandler(delegate (object a, RoutedEventArgs b)
                {
                    //创意编辑
                    mCenterLists.RowDefinition_Edit.Height = new GridLength(270);
                    // Checking gives the edit row a fixed height of 270 and a minimum of 32.
                    mCenterLists.RowDefinition_Edit.MinHeight = 32;
                });
            }
            catch (Exception aE)
            {
                // Any setup failure is logged; the helper stays constructed but may be only partly
                // wired.
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 获取当前节点
        /// </summary>
        /// <returns></returns>
        private DBKey GetKey()
        {
            // Returns the shared object itself; TimerTaskTodisplayCenter later overwrites its
            // DBType and Key in place, so a caller holding it sees those changes.
            return mKeyFilter;
        }

        #region 任务相关

        /// <summary>
        /// 标记需重新加载
        /// </summary>
        private bool mNeedReload
        {
            // Read and reset by TimerTaskTodisplayCenter, set by SetNeedReload and
            // ClearDisplayCenter; no lock is taken around it.
            get { return mIsNeedReload; }
            set { mIsNeedReload = value; }
        }

        /// <summary>
        /// 标记需重新加载
        /// </summary>
        public void SetNeedReload()
        {
            try
            {
                // The flag is only consumed on the next display pass, which then does a full
                // reload even if key, report, sort and filter are unchanged.
                mNeedReload = true;
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 立刻Clear显示中心
        /// </summary>
        public void ToClearDisplayCenter()
        {
            // Clears through the timer instead of directly, so a clear request takes the same
            // queued path as display requests.
            try
            {
                if (mCenterLists != null)
                {
                    LIFOTaskState mTaskState = new LIFOTaskState(null);
                    mTaskTimerToDisplayCenter.AddTask(mTaskState);
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 触发显示中心
        /// </summary>
        /// <param name="akey"></param>
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (mCenterLists != null)
                {
                    // A null key queues the same null state as ToClearDisplayCenter, so
                    // TimerTaskTodisplayCenter takes its clear branch.
                    if (akey == null)
                    {
                        LIFOTaskState mTaskState = new LIFOTaskState(null);
                        mTaskTimerToDisplayCenter.AddTask(mTaskState);
                    }
                    else
                    {
                        // The key is wrapped in the task state, and TimerTaskTodisplayCenter reads
                        // it back as the first element of an object array.
                        LIFOTaskState mTaskState = new LIFOTaskState(akey);
                        mTaskTimerToDisplayCenter.AddTask(mTaskState);
                    }
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 清除Center绑定内容
        /// </summary>
        public void ToClearCenter()
        {
            try
            {
                // Clears at once on the calling thread, then polls BindingComplate every 10 ms and
                // returns only after DataGridHelper reports that binding has finished.
                ClearDisplayCenter();
                while (!DataGridHelper.BindingComplate)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 立刻清除当前绑定内容，并请求重新加载
        /// </summary>
        private void ClearDisplayCenter()
        {
            try
            {
                // Uses the same lock as the key update in TimerTaskTodisplayCenter, so the key is
                // never nulled in the middle of that copy.
                lock (this)
                {
                    mKeyFilter = null;
                }
                // After a clear, the next display request must reload the full index rather than
                // only refresh rows.
                mNeedReload = true;
                // Empties the grid binding; DataGridHelper then calls GridClearMateInfo to reset
                // the editor, counts and checkbox.
                DataGridHelper.ToBindingDataClear();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 显示中心业务
        /// </summary>
        /// <param name="aTask"></param>
        private void TimerTaskTodisplayCenter(LIFOTaskState aTask)
        {
            try
            {
                // A task with a parameter is a display request; a task without one is a clear
                // request handled in the else branch.
                if (aTask != null && aTask.TaskParam != null)
                {
                    // A task already marked cancelled does nothing.
                    if (aTask.TaskCancel)
                    {
                        return;
                    }
                    // The key is the first element of the task's object array; a null entry gives
                    // a null aKeyFilter, and the current key is then kept.
                    DBKey aKeyFilter = ((object[])aTask.TaskParam)[0] as DBKey;
                    bool needRefresh = false;
                    #region 判断项

                    //判断显示中心条件
                    if (mNeedReload)
                    {
                        // The flag is reset as soon as it is read, so one SetNeedReload forces
                        // exactly one full reload.
                        mNeedReload = false;
                        needRefresh = true;
                    }

                    if (!needRefresh)
                    {
                        // Compares the requested key with the previous key before the copy below
                        // overwrites it; a different node forces a full reload.
                        if (!DataGridCompare.CompareDBKey(aKeyFilter, mKeyFilter))
                        {
                            needRefresh = true;
                        }
                    }

                    // mKeyFilter is created once and then updated in place. Example: the first
                    // request for key K creates a DBKey and copies K's type and key into it; a
                    // later request with a null key leaves those values unchanged.
                    lock (this)
                    {
                        if (mKeyFilter == null)
                        {
                            mKeyFilter = new DBKey();
                        }
                        if (aKeyFilter != null)
                        {
                            mKeyFilter.DBType = aKeyFilter.GetDBType();
                            mKeyFilter.Key = aKeyFilter.Key;
                        }
                    }

                    //报表条件判定
                    if (!needRefresh)
                    {
                        // Compared before the copy below, so a new date range or device type since
                        // the last pass forces a reload.
                        if (!DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter))
                        {
                            needRefresh = true;
                        }
                    }
                    // Copies the four report fields every time, changed or not, so the next
                    // comparison and later row loads use the values just bound.
                    mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;

                    //排序条件判定
                    if (!needRefresh)
                    {
                        // A difference between the pending and the bound sort forces a reload; the
                        // bound sort is then replaced by the pending one in either case.
                        if (!DataGridCompare.CompareSqlSort(mBindingSqlSorts, mSqlSorts))
                        {
                            needRefresh = true;
                        }
                    }
                    //赋值排序条件
                    mBindingSqlSorts = mSqlSorts;

                    //筛选条件判定
                    List<SqlWhere> aSqlFilter = FilterManager.GetFilterSql(EDataType.Lists);
                    if (!needRefresh)
                    {
                        // FilterManager's current Lists filter is compared with the last bound one
                        // and then stored, so closing or adding any filter triggers one reload.
                        if (!DataGridCompare.CompareSqlWhere(mBindingSqlFilter, aSqlFilter))
                        {
                            needRefresh = true;
                        }
                    }
                    mBindingSqlFilter = aSqlFilter;
                    #endregion

                    // Any changed condition rebuilds the index with key, filter and sort;
                    // otherwise only the bound rows are refreshed for the same key.
                    if (needRefresh)
                    {
                        DataGridHelper.ToLoadBindingDataIndex(mKeyFilter, mBindingSqlFilter, mBindingSqlSorts);
                    }
                    else
                    {
                        DataGridHelper.ToBindingDataUpdate(mKeyFilter);
                    }
                    //更新编辑器数据
                    ListsEdit.ToLoadData(mKeyFilter);//加载属性到编辑器
                }
                else//清除
                {
                    // Clear branch; a cancelled clear task is skipped as well.
                    if (aTask.TaskCancel)
                    {
                        return;
                    }
                    // Drops the key, marks a reload as needed and empties the grid.
                    ClearDisplayCenter();
                }
            }
            catch (Exception aE)
            {
                // Exceptions are logged here so one failed pass does not stop later queued tasks.
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        #endregion

        #region 中心栏位增删改判断

        /// <summary>
        /// 通知数据变更
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aAddDatas"></param>
        /// <param name="aDeleteUuids"></param>
        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            // Passes added and deleted ids for a node straight to DataGridHelper, which updates
            // the bound index without a display pass.
            DataGridHelper.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }

        #endregion

        #region Report展示逻辑

        /// <summary>
        /// Report列显示
        /// </summary>
        /// <param name="aShow"></param>
        public void ShowReportColumn(bool aShow)
        {
            try
            {
                // Runs the visibility change through InvokeHelper.InvokeOnCheck on the control's
                // dispatcher at normal priority.
                InvokeHelper.InvokeOnCheck(mCenterLists, () =>
                {
                    Visibility vis = Visibility.Collapsed;
                    if (aShow)
                    {
                        vis = Visibility.Visible;
                    }
                    else
                    {
                        vis = Visibility.Collapsed;
                        // Hiding the report columns also removes the sorts and header filters that
                        // refer to them.
                        ClearReportSortAndHeader();//清除Report相关的筛选条件和排序条件
                    }

                    // Each of the five report columns is written only when its visibility differs,
                    // which avoids needless layout passes.
                    if (mCenterLists.RCost.Visibility != vis)
                    {
                        mCenterLists.RCost.Visibility = vis;
                    }
                    if (mCenterLists.RClick.Visibility != vis)
                    {
                        mCenterLists.RClick.Visibility = vis;
                    }
                    if (mCenterLists.RImpression.Visibility != vis)
                    {
                        mCenterLists.RImpression.Visibility = vis;
                    }
                    if (mCenterLists.RCtr.Visibility != vis)
                    {
                        mCenterLists.RCtr.Visibility = vis;
                    }
                    if (mCenterLists.RCpc.Visibility != vis)
                    {
                        mCenterLists.RCpc.Visibility = vis;
                    }

                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 清除Report关联的排序与筛选条件
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                if (mBindingSqlSorts != null)
                {
                    // Keeps only the sorts whose column is not a report column. Example: a single
                    // sort on a report column leaves an empty list, which the next check turns
                    // back into DefaultSort.
                    mBindingSqlSorts = mBindingSqlSorts.Where(s => !DataGridConfig.Lists.ReportColumns.Contains(s.ColumnName)).ToList();
                }

                if (mBindingSqlSorts == null || mBindingSqlSorts.Count == 0)
                {
                    mBindingSqlSorts = DataGridConfig.Lists.DefaultSort;
                }
                // Pending and bound sorts are made the same list, so this step alone does not make
                // the next display pass detect a sort change.
                mSqlSorts = mBindingSqlSorts;

                // Closes each header search on a report column; the resulting FilterManager change
                // makes the next display pass's filter comparison force a reload.
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.Lists))
                {
                    if (FilterManager.MainFilter.HeaderSearch[EDataType.Lists] != null)
                    {
                        foreach (string aColumn in DataGridConfig.Lists.ReportColumns)
                        {
                            if (FilterManager.MainFilter.HeaderSearch[EDataType.Lists].ContainsKey(aColumn))
                            {
                                FilterManager.CloseHeaderSearch(EDataType.Lists, aColumn);
                            }
                        }
                    }
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 调整Grid大小
        /// </summary>
        /// <param name="aWidth"></param>
        public void SetGridSpaceWidth(double aWidth)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(mCenterLists, () =>
                {
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        #endregion

        #region 快捷键

        /// <summary>
        /// 快捷键 - Lists动作命令
        /// </summary>
        /// <param name="aObj1"></param>
        /// <param name="aObj2"></param>
        private void Hotkeys_mCreateShortcutCommand_ListsAction(object aObj1, ExecutedRoutedEventArgs aObj2)
        {
        }


        /// <summary>
        /// 快捷键 - 粘贴命令
        /// </summary>
        /// <param name="aObj1"></param>
        /// <param name="aObj2"></param>
        private void Hotkeys_mCreateShortcutCommand_ListsPaste(object aObj1, ExecutedRoutedEventArgs aObj2)
        {
            try
            {
                // Paste shortcut; it runs the same DirectPaste as the context-menu paste.
                ListsActionHelper.DirectPaste();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 快捷键 - 剪切命令
        /// </summary>
        /// <param name="aObj1"></param>
        /// <param name="aObj2"></param>
        private void Hotkeys_mCreateShortcutCommand_ListsCut(object aObj1, ExecutedRoutedEventArgs aObj2)
        {
            try
            {
                // Cut shortcut; it runs the same DirectCut as the context-menu cut.
                ListsActionHelper.DirectCut();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 快捷键 - 复原命令
        /// </summary>
        /// <param name="aObj1"></param>
        /// <param name="aObj2"></param>
        private void Hotkeys_mCreateShortcutCommand_ListsRestore(object aObj1, ExecutedRoutedEventArgs aObj2)
        {
            try
            {
                ListsActionHelper.Restore();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 快捷键 - 全选命令
        /// </summary>
        /// <param name="aObj1"></param>
        /// <param name="aObj2"></param>
        private void Hotkeys_mCreateShortcutCommand_ListsSelectAll(object aObj1, ExecutedRoutedEventArgs aObj2)
        {
            try
            {
                // Selects every loaded id through VoidCheckAll, so the editor and the checkbox
                // state follow as they do for a click.
                VoidCheckAll();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 快捷键 - 删除命令
        /// </summary>
        /// <param name="aObj1"></param>
        /// <param name="aObj2"></param>
        private void Hotkeys_mCreateShortcutCommand_ListsDelete(object aObj1, ExecutedRoutedEventArgs aObj2)
        {
            try
            {
                ListsActionHelper.DirectDelete();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 快捷键 - 复制命令
        /// </summary>
        /// <param name="aObj1"></param>
        /// <param name="aObj2"></param>
        private void Hotkeys_mCreateShortcutCommand_ListsCopy(object aObj1, ExecutedRoutedEventArgs aObj2)
        {
            try
            {
                // Copy shortcut; it runs the same DirectCopy as the context-menu copy.
                ListsActionHelper.DirectCopy();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        #endregion

        #region Checkbox选中

        /// <summary>
        /// 标记决定全选动作不再执行
        /// </summary>
        private bool mIsRobotCheckChange = false;

        /// <summary>
        /// Selects every id in the loaded index, refreshes the grid and the editor, then sets the
        /// checkbox to checked when binding had finished or to indeterminate when it had not.
        /// </summary>
        private void VoidCheckAll()
        {
            try
            {
                // Set by SetIsCheckChange while it writes IsChecked; returning here stops a
                // programmatic change from selecting everything again.
                if (mIsRobotCheckChange)
                {
                    return;
                }
                // Read before the selection loop; true leads to a checked box, false to a null,
                // indeterminate state.
                bool tIsAll = DataGridHelper.BindingComplate;
                // Clearing first makes the selection exactly the loaded index, with no leftover
                // ids.
                DataGridHelper.ToClearSelect();
                List<long> tIndexAll = DataGridHelper.ToGetIndexAll();
                if (tIndexAll != null && tIndexAll.Count > 0)
                {
                    foreach (var vIndex in tIndexAll)
                    {
                        DataGridHelper.ToSetSelect(vIndex);
                    }
                }
                // Refreshes the bound rows so the new selection is shown, then the editor reloads
                // for the current key.
                DataGridHelper.ToBindingDataUpdate(mKeyFilter);
                //更新编辑器数据
                ListsEdit.ToLoadData(mKeyFilter);

                if (tIsAll)
                {
                    SetIsCheckChange(true);
                }
                else
                {
                    SetIsCheckChange(null);
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 设置标记
        /// </summary>
        /// <param name="value"></param>
        private void SetIsCheckChange(bool? value)
        {
            // Writes IsChecked on the control's dispatcher with mIsRobotCheckChange set, so the
            // Checked and Unchecked handlers return at once; a null value shows the indeterminate
            // state.
            if (mCenterLists != null)
            {
                InvokeHelper.Invoke(mCenterLists, () =>
                {
                    mIsRobotCheckChange = true;
                    mCenterLists.SelectAllCheck.IsChecked = value;
                    mIsRobotCheckChange = false;
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        private void VoidCheckNull()
        {
            try
            {
                if (mIsRobotCheckChange)
                {
                    return;
                }
                // Runs only when something is selected; with zero selected, the grid, the editor
                // and the checkbox are left unchanged.
                if (DataGridHelper.ToGetSelectCount() != 0)
                {
                    DataGridHelper.ToClearSelect();
                    DataGridHelper.ToBindingDataUpdate(mKeyFilter);
                    //更新编辑器数据
                    ListsEdit.ToLoadData(mKeyFilter);
                    SetIsCheckChange(false);
                }

            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        #endregion

        #region 筛选逻辑

        /// <summary>
        /// 清除条件
        /// </summary>
        private void FilterClear()
        {
            // Drops every Lists filter, then requests a display pass whose filter comparison
            // forces a reload.
            FilterManager.CloseAll(EDataType.Lists);
            MainManager.ToDisplayCenter(mKeyFilter);
        }

        /// <summary>
        /// 关闭表头筛选条件
        /// </summary>
        /// <param name="aTitle"></param>
        private void FilterHeaderClose(string aTitle)
        {
            // Closes only the header search stored under that column title.
            FilterManager.CloseHeaderSearch(EDataType.Lists, aTitle);
            MainManager.ToDisplayCenter(mKeyFilter);
        }

        /// <summary>
        /// 关闭文本筛选条件
        /// </summary>
        private void FilterTextClose()
        {
            // Closes the text search, just as an empty search box does in TextBox_Search_Search.
            FilterManager.CloseTextSearch(EDataType.Lists);
            MainManager.ToDisplayCenter(mKeyFilter);
        }

        /// <summary>
        /// 关闭模糊搜索筛选条件
        /// </summary>
        private void FilterTemplateClose()
        {
            // Closes the template search condition for Lists.
            FilterManager.CloseTemplateSearch(EDataType.Lists);
            MainManager.ToDisplayCenter(mKeyFilter);
        }

        /// <summary>
        /// 表头筛选框点击确定
        /// </summary>
        /// <param name="Title"></param>
        /// <param name="aFilterSign"></param>
        /// <param name="aFilter"></param>
        /// <param name="aFilterEnum"></param>
        /// <param name="PopUpValue"></param>
        private void FilterHeaderPopupSureClick(string Title, FilterSign aFilterSign, List<FilterItem> aFilter, FilterEnum aFilterEnum, string PopUpValue)
        {
            // Turns the popup's items and sign into control items and an SQL search sign before
            // building the stored search item.
            List<CommonControlItem> ControlItem = Convert.HeaderSearchFilterConvert.HeaderItemToControlItem(aFilter);
            ESqlSearchSign aSearch = Convert.HeaderSearchFilterConvert.HeaderSignToSearchSign(aFilterSign);
            MHeaderSearchItem SearchItem = new MHeaderSearchItem();
            // Union and report columns get an empty table name and every other column gets
            // JW_Lists.TableName, the same rule GridSortChanged uses for sorting.
            if (DataGridConfig.Lists.UnionColumns.Contains(Title) || DataGridConfig.Lists.ReportColumns.Contains(Title))
            {
                SearchItem.TableName = "";
            }
            else
            {
                SearchItem.TableName = JW_Lists.TableName;
            }
            SearchItem.SearchName = Title;
            SearchItem.SearchType = EDataType.Lists;

            SearchItem.SearchSign = aSearch;
            SearchItem.ValueList = new List<object>();
            SearchItem.TextList = new List<string>();
            // Items that are null or have a null Value are skipped, so TextList stays
            // index-aligned with ValueList.
            foreach (var vControl in ControlItem)
            {
                if (vControl != null && vControl.Value != null)
                {
                    SearchItem.ValueList.Add(vControl.Value);
                    SearchItem.TextList.Add(vControl.Text.ToString());
                }
            }

            // Builds the label shown for the condition. Example with PopUpValue P: Contain with
            // text abc gives " P > !abc&abc"; BetweenAnd with 1 and 5 gives " P <1:5>"; other
            // signs join all texts with commas after the sign's bound text. With too few values
            // the label stays empty.
            string HeaderName = "";
            switch (aSearch)
            {
                case ESqlSearchSign.Contain:
                    if (SearchItem.ValueList.Count >= 1)
                    {
                        HeaderName = string.Format(" {0} > !{1}&{1}", PopUpValue, SearchItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.NotContain:
                    if (SearchItem.ValueList.Count >= 1)
                    {
                        HeaderName = string.Format(" {0} > !{1}|{1}", PopUpValue, SearchItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.BetweenAnd:
                    if (SearchItem.ValueList.Count > 1)
                    {
                        HeaderName = string.Format(" {0} <{1}:{2}>", PopUpValue, SearchItem.TextList[0], SearchItem.TextList[1]);
                    }
                    break;
                default:
                    if (SearchItem.ValueList.Count > 0)
                    {
                        string ValueStr = string.Join(",", SearchItem.TextList.ToArray());
                        HeaderName = string.Format(" {0} {1} {2}", PopUpValue, aSearch.GetAttachBinderData(), ValueStr);
                    }
                    break;
            }
            MHeaderSearch aSearchItem = new MHeaderSearch();
            aSearchItem = new MHeaderSearch();
            // Uuid and key are the column title, so a new condition on the same column goes under
            // the same key as the old one.
            aSearchItem.Name = (HeaderName);
            aSearchItem.SearchItems = new List<MHeaderSearchItem>(new MHeaderSearchItem[] { SearchItem });
            aSearchItem.Uuid = Title;
            FilterManager.SetHeaderSearch(EDataType.Lists, aSearchItem, Title, HeaderName);
            // Requests a display pass so the changed header filter is picked up by the filter
            // comparison.
            MainManager.ToDisplayCenter(mKeyFilter);
        }

        /// <summary>
        /// 模糊搜索
        /// </summary>
        /// <param name="aObj1"></param>
        /// <param name="aObj2"></param>
        private void TextBox_Search_Search(object aObj1, RoutedEventArgs aObj2)
        {
            try
            {
                bool aIsExact;
                // The exact-match setting of the search box is passed along with the lines.
                if (mCenterLists.TextBox_Search.IsExact)
                {
                    aIsExact = true;
                }
                else
                {
                    aIsExact = false;
                }
                // Non-empty lines become the text filter; no lines or an empty list remove it.
                List<string> aLines = mCenterLists.TextBox_Search.GetLines();
                if (aLines != null && aLines.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.Lists, aLines, aIsExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.Lists);
                }

                // A display pass is requested only when a node key exists; otherwise the filter is
                // stored and applied on the next display request.
                DBKey key = GetKey();
                if (key != null)
                {
                    MainManager.ToDisplayCenter(key);
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        #endregion

        #region comboBox_Search切换事件

        private void TemplateSearchAdd_SelectionChanged(CommonControlItem obj)
        {
            try
            {
                // The current key, the template search reference and the chosen item go to
                // AdvancedSearchTool for the Lists data type.
                AdvancedSearchTool.SetAdvancedSearch(mKeyFilter, mTemplateSearchAdd, obj, EDataType.Lists);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error("UI逻辑初始化失败", aE);
            }
        }

        #endregion

        #region DataGridHelper回调

        /// <summary>
        /// 清除相关
        /// </summary>
        private void GridClearMateInfo()
        {
            try
            {
                // Resets what depends on the bound rows: the editor empties, the counts show 0 of
                // 0, and select-all is unchecked.
                ListsEdit.ToLoadData(null);
                GridUpdateRecordCount(0, 0);
                SetIsCheckChange(false);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 复制条目
        /// </summary>
        /// <param name="aData"></param>
        /// <param name="aCopyData"></param>
        private void CopyItem(object aData, object aCopyData)
        {
            try
            {
                //记录
                MLists aItem = aData as MLists;
                // Both objects are cast to MLists, and Copy is called on aData's instance with
                // aCopyData's instance.
                MLists aCopyItem = aCopyData as MLists;

                aItem.Copy(aCopyItem);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 双击条目，选中所属树节点
        /// </summary>
        private void GridDoubleClick(object aData)
        {
            try
            {
                // Only MLists rows react; double-clicking selects the tree node given by the row's
                // GroupUUID.
                MLists mLists = aData as MLists;
                if (mLists != null)
                {
                    MainManager.ToSelectTreeItem(mLists.GroupUUID);
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 绑定DataGrid后执行
        /// </summary>
        private void GridLoadEditor()
        {
            // After DataGridHelper binds, the editor reloads for the current key.
            GridRefreshEdit();
        }

        /// <summary>
        /// 读取方法
        /// </summary>
        /// <param name="aKey">父节点</param>
        /// <param name="aUuids"></param>
        /// <param name="aSqlColumns"></param>
        /// <returns></returns>
        private List<object> GridLoadData(DBKey aKey, List<long> aUuids, SqlColumn[] aSqlColumns)
        {
            // Rows are loaded by id under the given node, with the static report filter and the
            // requested columns.
            return BLists.GridLoadData(aKey, aUuids, mRecordReportFilter, aSqlColumns);
        }

        /// <summary>
        /// GridSelectChanged事件处理
        /// </summary>
        private void GridSelectCountChanged(int aSelectCount, int aRecordCount)
        {
            // The select-all checkbox follows the counts: a record or selected count of 0 gives
            // unchecked, 10 of 10 gives checked, and 3 of 10 gives indeterminate.
            try
            {
                //更新显示
                GridUpdateRecordCount(aSelectCount, aRecordCount);

                //改变全选状态
                if (aRecordCount == 0 || aSelectCount == 0)
                {
                    SetIsCheckChange(false);
                }
                else
                {
                    if (aSelectCount == aRecordCount)
                    {
                        SetIsCheckChange(true);
                    }
                    else
                    {
                        SetIsCheckChange(null);
                    }
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        ///<summary>
        /// 查询指定Index数据
        ///</summary>
        ///<param name="aKey"></param>
        ///<param name="aWhere"></param>
        ///<param name="aSorts"></param>
        ///<param name="aColumn"></param>
        private DbCommand GridSelectIndexCommand(DBKey aKey, List<SqlWhere> aWhere, List<SqlSort> aSorts, SqlColumn aColumn)
        {
            // Builds the index query from the given key, filters, sorts and column together with
            // the static report filter.
            return BLists.GridSelectIndexCommand(aKey, mRecordReportFilter, aWhere, aSorts, aColumn);
        }

        /// <summary>
        /// 设置选中状态
        /// </summary>
        /// <param name="aData"></param>
        /// <param name="aValue"></param>
        private void GridSetSelectValue(object aData, bool aValue)
        {
            try
            {
                MLists mLists = aData as MLists;
                // Marks the row's ProSelected flag, which the grid shows as its selection state.
                mLists.ProSelected = aValue;
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 调用排序
        /// </summary>
        /// <param name="aID"></param>
        /// <param name="aSortDir"></param>
        private void GridSortChanged(string aID, ListSortDirection? aSortDir)
        {
            try
            {
                // A missing column id or a cleared direction falls back to the configured default
                // sort.
                if (string.IsNullOrEmpty(aID) || !aSortDir.HasValue)
                {
                    mSqlSorts = DataGridConfig.Lists.DefaultSort;
                }
                else
                {
                    mSqlSorts = new List<SqlSort>();
                    ESqlOrder aOrder = ESqlOrder.Asc;
                    // Ascending and descending map to Asc and Desc; any other value defaults to
                    // Asc.
                    switch (aSortDir)
                    {
                        case ListSortDirection.Ascending:
                            aOrder = ESqlOrder.Asc;
                            break;
                        case ListSortDirection.Descending:
                            aOrder = ESqlOrder.Desc;
                            break;
                        default:
                            aOrder = ESqlOrder.Asc;
                            break;
                    }

                    // This column sorts on two database columns, status and then xianswitch, both
                    // in the same direction in the Lists table.
                    if (aID == "图标2")
                    {
                        SqlSort aSqlSort = new SqlSort();
                        aSqlSort.ColumnName = "status";
                        aSqlSort.Order = aOrder;
                        aSqlSort.TableName = JW_Lists.TableName;
                        mSqlSorts.Add(aSqlSort);

                        SqlSort aSqlSort2 = new SqlSort();
                        aSqlSort2.ColumnName = "xianswitch";
                        aSqlSort2.Order = aOrder;
                        aSqlSort2.TableName = JW_Lists.TableName;
                        mSqlSorts.Add(aSqlSort2);
                    }
                    else
                    {
                        SqlSort aSqlSort = new SqlSort();
                        aSqlSort.ColumnName = aID;
                        aSqlSort.Order = aOrder;
                        // Union and report columns sort without a table name, and all other
                        // columns are qualified with JW_Lists.TableName.
                        if (DataGridConfig.Lists.UnionColumns.Contains(aID) || DataGridConfig.Lists.ReportColumns.Contains(aID))
                        {
                            aSqlSort.TableName = "";
                        }
                        else
                        {
                            aSqlSort.TableName = JW_Lists.TableName;
                        }
                        mSqlSorts.Add(aSqlSort);
                    }
                }
                // Queues a display pass for the current key, where the new mSqlSorts differs from
                // the bound sorts; with a null key this queues the clear task instead.
                ToDisplayCenter(mKeyFilter);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 响应选中项更新事件
        /// </summary>
        private void GridUpdateEditData()
        {
            try
            {
                // Only an empty selection clears the editor; any other selection leaves the editor
                // as it is.
                if (DataGridHelper.ToGetSelectCount() == 0)
                {
                    ListsEdit.ToLoadData(null);
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 响应更新事件
        /// </summary>
        private void GridUpdateRecordCount()
        {
            try
            {
                // Reads the selected and indexed counts from DataGridHelper and passes them to the
                // overload that updates the display.
                GridUpdateRecordCount(DataGridHelper.ToGetSelectCount(), DataGridHelper.ToGetIndexCount());
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 重新加载属性
        /// </summary>
        private void GridRefreshEdit()
        {
            try
            {
                // Reloads the edit panel for the current node key.
                ListsEdit.ToLoadData(mKeyFilter);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        private void Menu_ListsCopy()
        {
            try
            {
                ListsActionHelper.DirectCopy();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 剪切
        /// </summary>
        private void Menu_ListsCut()
        {
            try
            {
                ListsActionHelper.DirectCut();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void Menu_ListsDelete()
        {
            try
            {
                ListsActionHelper.DirectDelete();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 删除并新增
        /// </summary>
        private void Menu_ListsDeleteReAdd()
        {
            try
            {
                // Context-menu delete-and-re-add goes directly to
                // ListsActionHelper.DirectDeleteReAdd.
                ListsActionHelper.DirectDeleteReAdd();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 粘贴
        /// </summary>
        private void Menu_ListsPaste()
        {
            try
            {
                ListsActionHelper.DirectPaste();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 还原
        /// </summary>
        private void Menu_ListsRestore()
        {
            try
            {
                ListsActionHelper.Restore();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 上传报表
        /// </summary>
        private void Menu_ListsUpload()
        {
            try
            {
                // The context-menu upload passes false to DirectUpload.
                ListsActionHelper.DirectUpload(false);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void Menu_ListsSelectAll()
        {
            try
            {
                // The context-menu select-all uses the same VoidCheckAll path as the checkbox and
                // the hotkey.
                VoidCheckAll();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void Menu_ListsExport()
        {
            try
            {
                // Export goes directly to ListsActionHelper.DirectExport.
                ListsActionHelper.DirectExport();
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        private void Column_Config(object sender, RoutedEventArgs e)
        {
            try
            {
                int aDisplayIndex = 0;
                List<ColumnItem> aModelCollection = new List<ColumnItem>();
                foreach (DataGridColumn column in mCenterLists.CenterListsGrid.Columns)
                {
                    aDisplayIndex++;
                    // Only columns with a non-blank string header are collected; columns with
                    // other header types are never shown in the dialog and are left unchanged.
                    if (column.Header.GetType() == typeof(string))
                    {
                        string HeaderName = column.Header.ToString().Trim();
                        if (!string.IsNullOrEmpty(HeaderName))
                        {
                            ColumnItem aColumnItem = new ColumnItem();
                            aColumnItem.IsShow = column.Visibility == System.Windows.Visibility.Visible ? true : false;
                            // CanEdit comes from the ExColumn visible attached property and
                            // decides whether the column appears in the dialog at all.
                            aColumnItem.CanEdit = ExColumn.GetVisible(column);
                            aColumnItem.ColumnName = column.SortMemberPath;
                            aColumnItem.DisplayName = HeaderName;
                            aColumnItem.ColumnWidth = column.ActualWidth;
                            aColumnItem.Column = column;
                            aColumnItem.Index = column.DisplayIndex;
                            aModelCollection.Add(aColumnItem);
                        }
                    }
                }
                // Items are ordered by their current DisplayIndex, and only editable ones go into
                // the observable collection the dialog edits.
                List<ColumnItem> load_ordered_ModelCollection = aModelCollection.OrderBy(m => m.Index).ToList();
                var obmc = new System.Collections.ObjectModel.ObservableCollection<ColumnItem>();
                foreach (var item in load_ordered_ModelCollection)
                {
                    if (item.CanEdit)
                    {
                        obmc.Add(item);
                    }
                }
                // The dialog receives the collection by ref and edits the same ColumnItem objects,
                // whose changes are read back below.
                SystemColumnOption systemColumnOption = new SystemColumnOption(ref obmc);
                systemColumnOption.Owner = System.Windows.Application.Current.MainWindow;
                systemColumnOption.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                // Changes are applied only when the dialog returns true.
                bool? result = systemColumnOption.ShowDialog();
                if (result.Value)
                {
                    List<ColumnItemParameter> cc = new List<ColumnItemParameter>();
                    foreach (ColumnItem item in obmc)
                    {
                        ColumnItemParameter column = new ColumnItemParameter();

                        // Each edited item is applied to its live column, and the same values are
                        // copied into a parameter for saving. DisplayIndex is the dialog index
                        // plus 2; for example index 0 becomes DisplayIndex 2.
                        item.Column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        item.Column.DisplayIndex = item.Index + 2;
                        item.Column.Width = item.ColumnWidth;
                        item.Column.Header = item.DisplayName;

                        column.IsShow = item.IsShow;
                        column.DisplayIndex = item.Index + 2;
                        column.ColumnWidth = item.ColumnWidth;
                        column.DisplayName = item.DisplayName;

                        cc.Add(column);
                    }
                    // The layout is written to storage only when the dialog's save option is set;
                    // otherwise the change lasts only for the session.
                    if (systemColumnOption.IsSaveLine == true)
                    {
                        SaveColumnConfigLine(cc);
                    }
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error("自定义Grid列显示方法失败", aE);
            }
        }

        private void SaveColumnConfigLine(List<ColumnItemParameter> aModelCollection)
        {
            try
            {
                // Serializes the layout to JSON and writes it through GridHeaderManager for the
                // Lists data type, which load_QuickFindColumnConfig reads back at startup.
                string aOriginalConfigurationData = JsonHelper.SerializeObject(aModelCollection);
                GridHeaderManager gridHeaderManager = new GridHeaderManager(EDataType.Lists);
                gridHeaderManager.Write(aOriginalConfigurationData);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error("自定义Grid列行为写入数据失败", aE);
            }
        }

        private void load_QuickFindColumnConfig()
        {
            try
            {
                GridHeaderManager listsGridHeaderManager = new GridHeaderManager(EDataType.Lists);
                if (listsGridHeaderManager != null)
                {
                    // A null or empty saved list leaves the XAML layout unchanged.
                    List<ColumnItemParameter> items = listsGridHeaderManager.Read();
                    if (items != null && items.Count > 0)
                    {
                        List<DataGridColumn> dataGridColumns = mCenterLists.CenterListsGrid.Columns.ToList();
                        foreach (var item in items)
                        {
                            // Saved entries are matched to columns by header text; an entry with
                            // no matching header is skipped.
                            var column = dataGridColumns.Find(p => p.Header.ToString().Equals(item.DisplayName));

                            if (column != null)
                            {
                                column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                                // The saved DisplayIndex already includes the offset of 2 added by
                                // Column_Config, so it is applied unchanged.
                                column.DisplayIndex = item.DisplayIndex;
                                column.Width = item.ColumnWidth;
                                column.Header = item.DisplayName;
                            }
                        }
                    }
                }
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        #endregion

        #region 中心栏位界面状态

        /// <summary>
        /// 更新记录信息
        /// </summary>
        /// <param name="aSelectCount"></param>
        /// <param name="aRecordCount"></param>
        internal void GridUpdateRecordCount(int aSelectCount, int aRecordCount)
        {
            // Writes the selected and total counts as decimal strings on the control's dispatcher,
            // so grid callbacks may call this from any thread.
            try
            {
                //更新Grid记录条数
                InvokeHelper.Invoke(mCenterLists, () =>
                {
                    mCenterLists.RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                    mCenterLists.RecordCount.RecordCountTextStr = aRecordCount.ToString();
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception aE)
            {
                EditorLogger.Logger.Print.Error(aE);
            }
        }

        #endregion
    }
}
