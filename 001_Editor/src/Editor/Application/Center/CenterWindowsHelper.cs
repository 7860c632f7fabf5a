/*
 * Drives the central grid of window records in the editor. When constructed it connects the grid,
 * context menu, hotkeys, filter bar, header-search popups, column settings and the edit and action
 * panels to one another. Display requests come in through ToDisplayCenter or ToClearDisplayCenter
 * and are queued on a LIFOTaskTimer. Its callback, ToBindingData, compares the requested key,
 * report filter, sort and filter with the ones last bound, then either rebuilds the grid index or
 * only refreshes the rows. Sort clicks, header searches, text searches and filter-bar closes
 * change the sort or filter state and then ask for a redisplay with the current key. The current
 * DBKey in mKey is locked where it is replaced or rewritten, and mChangeSelecting keeps the
 * select-all checkbox's own events quiet while code sets it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using Pro.Common;
using Pro.ExControls;
using Pro.ExControls.UserControls.Filter;
using Pro.ExControls.AttachedProperty;

using Editor.Domain.Common;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.SQL.Model;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.Filter;

using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Search;
using Editor.Application.AppSystem;
using Editor.BLL.EditorDB;
using Editor.Domain.SQL.Enum;
using System.Data.Common;
using System.ComponentModel;
using Editor.BLL.Factory;
using Editor.Domain.Common.Report;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;

namespace Editor.Application.Center
{
    /// <summary>
    /// Holds the display state of one CenterWindows control. CreateControl reaches all of the
    /// control's named parts (grid, panels, filter bar, menus, command and key bindings) at once,
    /// so they must exist when the constructor runs.
    /// </summary>
    public class CenterWindowsHelper
    {
        #region //字段属性
        /// <summary>
        ///数据网格帮助类
        /// </summary>
        private DataGridHelper mDataGridHelper;
        /// <summary>
        ///操作帮助类
        /// </summary>
        private WindowsActionHelper mEditHelper;
        /// <summary>
        ///编辑帮助类
        /// </summary>
        private WindowsEditHelper mEdit;
        /// <summary>
        /// The view whose named elements this helper drives. It is set once in the constructor, and
        /// several methods check it for null before they touch the UI.
        /// </summary>
        private CenterWindows mControl;
        /// <summary>
        /// 模板查询控件
        /// </summary>
        private TemplateSearchAdd mTemplateSearch;
        /// <summary>
        ///头部查询
        /// </summary>
        private PopupFilter mHeaderSearch = new PopupFilter();
        /// <summary>
        /// 排序查询语句
        /// </summary>

        private List<SqlSort> mSqlSort = DataGridConfig.Windows.DefaultSort;
        /// <summary>
        /// 主键值
        /// </summary>
        private DBKey mKey;

        /// <summary>
        /// Static, so every instance shares it. ToBindingData copies the current report filter's
        /// show flag, device type and date range into it on each display. GridLoadData and
        /// GridSelectIndexCommand pass it to BWindows, so row loads and index queries use the
        /// report settings recorded at the last display.
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();
        /// <summary>
        /// 刷新选中排序语句
        /// </summary>
        private List<SqlSort> mBindingSqlSort = DataGridConfig.Windows.DefaultSort;
        /// <summary>
        /// 刷新选中查询语句
        /// </summary>
        private List<SqlWhere> mBindingSqlWhere;

        /// <summary>
        /// 是否需要重新加载
        /// </summary>
        private bool mNeedReload;
        /// <summary>
        /// LIFO任务队列
        /// </summary>
        private LIFOTaskTimer mTaskTimer ;
        /// <summary>
        /// 组粘帖命令
        /// </summary>
        private RoutedCommand mGroupPasteCmd = new RoutedCommand();
        /// <summary>
        /// 复制命令
        /// </summary>
        private RoutedCommand mCopyCmd = new RoutedCommand();
        /// <summary>
        /// 剪切命令
        /// </summary>
        private RoutedCommand mCutCmd = new RoutedCommand();
        /// <summary>
        /// 删除命令
        /// </summary>
        private RoutedCommand mDeleteCmd = new RoutedCommand();
        /// <summary>
        /// 粘贴命令
        /// </summary>
        private RoutedCommand mPasteCmd = new RoutedCommand();
        /// <summary>
        /// 还原命令
        /// </summary>
        private RoutedCommand mRestoreCmd = new RoutedCommand();
        /// <summary>
        /// 全选命令
        /// </summary>
        private RoutedCommand mSelectAllCmd = new RoutedCommand();
        /// <summary>
        /// 正在修改选中状态  控制反向选择不响应
        /// </summary>
        private bool mChangeSelecting;
         #endregion

        public CenterWindowsHelper(CenterWindows aControl)
        {
            // The control must be stored before CreateControl runs, because every step there
            // reaches into it.
            mControl = aControl;
            CreateControl();
        }
        /// <summary>
        /// 此方法是用于创建界面控件和数据网格帮助类
        /// </summary>
        private void CreateControl()
        {
            // All setup runs inside one try block. If any step throws, the exception is logged and
            // every later step is skipped, including the remaining event hookups and hotkey
            // bindings.
            try
            {
                #region 控件属性方法依赖属性
                // Freezes the first five columns and caps each of them at 600 pixels wide. The
                // grid must already have at least five columns; otherwise the Columns indexer
                // throws and the rest of setup is skipped.
                mControl.CenterWindowsGrid.FrozenColumnCount = 5;
                for (int i = 0; i < mControl.CenterWindowsGrid.FrozenColumnCount; i++)
                {
                    mControl.CenterWindowsGrid.Columns[i].MaxWidth = 600;
                }
                #endregion

                #region 创建多线程的相关方法或委托
                // The timer is built with ToBindingData as its callback; that method handles the
                // LIFOTaskState objects queued through AddTask in ToDisplayCenter and
                // ToClearDisplayCenter.
                mTaskTimer = new LIFOTaskTimer(ToBindingData);
                #endregion

                #region 实例化相关控件的帮助属性
                // The action panel helper and the edit panel helper are created here, before the
                // selection and key delegates near the end of this method are assigned to them.
                mEditHelper = new WindowsActionHelper(mControl.ActionPanel_Windows);
                mEdit = new WindowsEditHelper(mControl.Edit_Windows);

                // The grid helper manages the grid, the custom scroll bar and the busy sign. The
                // delegates assigned below let it call back into this class for model-specific
                // work, such as copying a model, loading rows through BWindows, building the index
                // query and setting a row's selected flag.
                mDataGridHelper = new DataGridHelper(mControl,
                                                     mControl.CenterWindowsGrid,
                                                     mControl.MyScrollBar,
                                                     mControl.BusySign);
                // These Checked and Unchecked events run select-all and unselect-all.
                // ToSetAllCheckedState later sets the same checkbox from code, which is why
                // ToSelectAll and ToUnselectAll check mChangeSelecting first.
                mControl.SelectAllCheck.Checked += new RoutedEventHandler(SelectAll_Checked);
                mControl.SelectAllCheck.Unchecked += new RoutedEventHandler(SelectAll_Unchecked);
                mDataGridHelper.GridCopyItem = GridCopyItem;
                mDataGridHelper.GridDoubleClick = GridDoubleClick;
                mDataGridHelper.GridEditorLoad = GridEditorLoad;
                mDataGridHelper.GridLoadData = GridLoadData;
                mDataGridHelper.GridSelectCountChanged = GridSelectCountChanged;
                mDataGridHelper.GridSelectIndexCommand = GridSelectIndexCommand;
                mDataGridHelper.GridSetSelectValue = GridSetSelectValue;
                mDataGridHelper.GridSortBindingDataIndex = GridSortBindingDataIndex;
                mDataGridHelper.GridUpdateEditData = GridUpdateEditData;
                mDataGridHelper.GridUpdateRecordCount = GridUpdateRecordCount;
                mDataGridHelper.GridClearMateInfo = GridClearMateInfo;
                // The helper receives the same list object that mBindingSqlSort refers to at this
                // point, which is the configured default sort.
                mDataGridHelper.DefaultSorts = mBindingSqlSort;
                // The visible columns and the index column both come from the window grid
                // configuration, and both are set before InitControl is called.
                mDataGridHelper.ShowColumns = DataGridConfig.Windows.GridShowColumns.ToArray();
                mDataGridHelper.IndexColumn = DataGridConfig.Windows.IndexColumn;
                mDataGridHelper.InitControl();
                // Each close event on the filter bar removes the matching filter from
                // FilterManager and then asks MainManager for a redisplay; see FilterClear and the
                // Filter...Close methods below.
                mControl.Filter_LabelControl.FilterClearEvent += new RoutedEventHandler(Filter_ClearEvent);
                mControl.Filter_LabelControl.FilterHeaderCloseEvent += new RoutedEventHandler(Filter_HeaderCloseEvent);
                mControl.Filter_LabelControl.FilterTextCloseEvent += new RoutedEventHandler(Filter_TextCloseEvent);
                mControl.Filter_LabelControl.FilterTemplateCloseEvent += new RoutedEventHandler(Filter_TemplateCloseEvent);
                // AddHandler on the grid catches Checked events that bubble up from any toggle
                // button inside it. HeaderSearch_Checked then ignores every button not named
                // PART_HeaderSearch.
                mControl.CenterWindowsGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(HeaderSearch_Checked));
                mControl.TextBox_Search.Search += new RoutedEventHandler(TextSearch_Search_Click);
                // The advanced search combo box is filled from the window search source, and its
                // selection change calls AdvancedSearch_Click with the chosen item.
                mControl.comboBox_Search.InitControl(CommonDataSource.WindowsSearchSource);
                mControl.comboBox_Search.SelectionChanged = AdvancedSearch_Click;
                // The column settings dialog can be opened from two places, this button and the
                // h_Column_Config item below, and both share HeaderColumn_Click.
                mControl.Button_Column.Click += new RoutedEventHandler(HeaderColumn_Click);

                mControl.Menu_Copy.Click += new RoutedEventHandler(CopyMenuItem_Click);
                mControl.Menu_Cut.Click += new RoutedEventHandler(CutMenuItem_Click);
                mControl.Menu_Paste.Click += new RoutedEventHandler(PasteMenuItem_Click);
                mControl.Menu_Delete.Click += new RoutedEventHandler(DeleteMenuItem_Click);
                mControl.Menu_DeleteReAdd.Click += new RoutedEventHandler(DeleteReAddMenuItem_Click);
                mControl.Menu_Restore.Click += new RoutedEventHandler(RestoreMenuItem_Click);
                mControl.Menu_Upload.Click += new RoutedEventHandler(UploadMenuItem_Click);
                mControl.Menu_SelectAll.Click += new RoutedEventHandler(SelectAllMenuItem_Click);
                mControl.Menu_Export.Click += new RoutedEventHandler(ExportMenuItem_Click);
                mControl.h_Column_Config.Click += new RoutedEventHandler(HeaderColumn_Click);
                // The saved column layout is applied after InitControl. For each column that
                // matches a stored entry, it overwrites visibility, display order, width and
                // header.
                HeaderColumnGet();
                #endregion

                #region 绑定相关命令
                // Each block below looks up one configured hotkey. Only when one exists does it
                // pair a routed command with its Executed handler on a CommandBinding and give the
                // matching KeyBinding the hotkey's key and modifiers. A hotkey with no
                // configuration leaves its binding pair untouched.
                HotkeyModel command = null;

                command = HotkeyManager.GetHotkey(HotKey.Windows_Copy);
                if (command != null)
                {
                    mControl.CommandBinding1.Command = mSelectAllCmd;
                    mControl.CommandBinding1.Executed += new ExecutedRoutedEventHandler(SelectAll_Executed);
                    mControl.KeyBinding1.Key = command.Key;
                    mControl.KeyBinding1.Modifiers = command.Modifier;
                    // The key binding points at the same command instance as the command binding,
                    // and that shared instance is what routes the key press to the Executed
                    // handler set just above.
                    mControl.KeyBinding1.Command = mControl.CommandBinding1.Command;
                }
                command = HotkeyManager.GetHotkey(HotKey.Windows_PasteGroup);
                if (command != null)
                {
                    mControl.CommandBinding2.Command = mGroupPasteCmd;
                    mControl.CommandBinding2.Executed += new ExecutedRoutedEventHandler(Paste_Executed);
                    mControl.KeyBinding2.Key = command.Key;
                    mControl.KeyBinding2.Modifiers = command.Modifier;
                    mControl.KeyBinding2.Command = mControl.CommandBinding2.Command;
                }
                command = HotkeyManager.GetHotkey(HotKey.Windows_Base);
                if (command != null)
                {
                    mControl.CommandBinding3.Command = mDeleteCmd;
                    mControl.CommandBinding3.Executed += new ExecutedRoutedEventHandler(Delete_Executed);
                    mControl.KeyBinding3.Key = command.Key;
                    mControl.KeyBinding3.Modifiers = command.Modifier;
                    mControl.KeyBinding3.Command = mControl.CommandBinding3.Command;
                }
                command = HotkeyManager.GetHotkey(HotKey.AccountUploadForSelected);
                if (command != null)
                {
                    mControl.CommandBinding4.Command = mRestoreCmd;
                    mControl.CommandBinding4.Executed += new ExecutedRoutedEventHandler(Restore_Executed);
                    mControl.KeyBinding4.Key = command.Key;
                    mControl.KeyBinding4.Modifiers = command.Modifier;
                    mControl.KeyBinding4.Command = mControl.CommandBinding4.Command;
                }
                command = HotkeyManager.GetHotkey(HotKey.AccountDownloadForSelected);
                if (command != null)
                {
                    mControl.CommandBinding5.Command = mCopyCmd;
                    mControl.CommandBinding5.Executed += new ExecutedRoutedEventHandler(Copy_Executed);
                    mControl.KeyBinding5.Key = command.Key;
                    mControl.KeyBinding5.Modifiers = command.Modifier;
                    mControl.KeyBinding5.Command = mControl.CommandBinding5.Command;
                }
                command = HotkeyManager.GetHotkey(HotKey.AccountUploadForLabel);
                if (command != null)
                {
                    mControl.CommandBinding6.Command = mPasteCmd;
                    mControl.CommandBinding6.Executed += new ExecutedRoutedEventHandler(PasteData_Executed);
                    mControl.KeyBinding6.Key = command.Key;
                    mControl.KeyBinding6.Modifiers = command.Modifier;
                    mControl.KeyBinding6.Command = mControl.CommandBinding6.Command;
                }
                command = HotkeyManager.GetHotkey(HotKey.AccountUploadForLocalFile);
                if (command != null)
                {
                    mControl.CommandBinding7.Command = mCutCmd;
                    mControl.CommandBinding7.Executed += new ExecutedRoutedEventHandler(Cut_Executed);
                    mControl.KeyBinding7.Key = command.Key;
                    mControl.KeyBinding7.Modifiers = command.Modifier;
                    mControl.KeyBinding7.Command = mControl.CommandBinding7.Command;
                }
                #endregion

                #region 创建操作面板相关委托
                // The panels get methods instead of values, so every call they make reads the
                // grid's selection, its index and mKey as they stand at that moment.
                mEdit.GetSelectedUuid = ToGetSelectUuids;
                mEditHelper.GetSelectedUuid = ToGetSelectUuids;
                mEditHelper.GetAllUuid = ToGetIndexAllUuids;
                mEditHelper.GetKey = ToGetKey;
                #endregion

                #region 日志查看相关方法
                // Toggling the log pane button resizes the edit row; see Pane_Bind_Checked and
                // Pane_Bind_Unchecked.
                mControl.Button_BindLog.Unchecked += new RoutedEventHandler(Pane_Bind_Unchecked);
                mControl.Button_BindLog.Checked += new RoutedEventHandler(Pane_Bind_Checked);
                #endregion
            }
            catch (Exception ex)
            {
                // Setup errors are only logged, so the helper stays constructed even if wiring
                // stopped part way.
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Pane_Bind_Checked(object sender, RoutedEventArgs e)
        {
            // When the log pane is shown, the edit row gets a fixed height of 270 pixels and can
            // shrink no lower than 32 pixels.
            mControl.RowDefinition_Edit.Height = new GridLength(270);
            mControl.RowDefinition_Edit.MinHeight = 32;
        }

        private void Pane_Bind_Unchecked(object sender, RoutedEventArgs e)
        {
            // Hiding it lets the row size to its content again and removes the minimum, so the row
            // can collapse completely.
            mControl.RowDefinition_Edit.Height = GridLength.Auto;
            mControl.RowDefinition_Edit.MinHeight = 0;
        }

        #region 回调方法
        /// <summary>
        /// 为操作帮助类提供  获取选中记录的方法 委托的实现
        /// </summary>
        private List<long> ToGetSelectUuids()
        {
            // Returns whatever the grid helper currently has selected. Both the edit panel helper
            // and the action panel helper use it as GetSelectedUuid.
            return mDataGridHelper.ToGetSelected();
        }
        /// <summary>
        /// 为操作帮助类提供  获取当前网格索引结果集的网格唯一值 委托的实现
        /// </summary>
        private List<long> ToGetIndexAllUuids()
        {
            return mDataGridHelper.ToGetIndexAll();
        }
        /// <summary>
        /// 为操作帮助类提供  获取当前库类型和当前主键值 委托的实现
        /// </summary>
        private DBKey ToGetKey()
        {
            // Can be null before the first display and after InvokeClearCenter, so any caller of
            // GetKey must handle a null key.
            return mKey;
        }
        #endregion

        #region 控制上下文菜单和相关命令事件
        /// <summary>
        /// 复制菜单命令项点击时间
        /// </summary>
        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu items and the command bindings set up in CreateControl reach the same
                // WindowsActionHelper methods. The menu path goes through the To... wrappers in
                // the internal logic region, and each wrapper logs its own errors.
                ToCopyData();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 剪贴栏目菜单命令项点击时间
        /// </summary>
        private void CutMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToCutData();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 删除菜单命令项点击时间
        /// </summary>
        private void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToDeleteData();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除重建菜单命令项点击时间
        /// </summary>
        private void DeleteReAddMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Delete-and-re-add is reached only from this menu item, because ToDeleteReAddData
                // is private and no command binding in this class calls it.
                ToDeleteReAddData();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 粘贴菜单命令项点击时间
        /// </summary>
        private void PasteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToPasteData();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 还原菜单命令项点击时间
        /// </summary>
        private void RestoreMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToRestore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全选菜单命令项点击时间
        /// </summary>
        private void SelectAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToSelectAll();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 导出菜单命令项点击时间
        /// </summary>
        private void ExportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToExport();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 上传菜单命令项点击时间
        /// </summary>
        private void UploadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Upload goes through ToUploadSelect, which always passes false to DirectUpload.
                ToUploadSelect();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 过滤归零 按钮点击绑定之前设置的过滤条件
        /// </summary>
        /// <param name="aSender">对象</param>
        /// <param name="e">事件参数</param>
        private void Filter_ClearEvent(object aSender, RoutedEventArgs e)
        {
            try
            {
                FilterClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 删除头部某个查询条件
        /// </summary>
        /// <param name="aSender">对象</param>
        /// <param name="e">事件参数</param>
        private void Filter_HeaderCloseEvent(object aSender, RoutedEventArgs e)
        {
            try
            {
                // The sender's string form is used as the header-search key, the same kind of name
                // that FilterDelegate passes to SetHeaderSearch as aName.
                FilterHeaderClose(aSender.ToString());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 删除文本的查询条件
        /// </summary>
        /// <param name="aSender">对象</param>
        /// <param name="e">事件参数</param>
        private void Filter_TextCloseEvent(object aSender, RoutedEventArgs e)
        {
            try
            {
                FilterTextClose();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 模板长按钮关闭
        /// </summary>
        /// <param name="aSender">对象</param>
        /// <param name="e">事件参数</param>
        private void Filter_TemplateCloseEvent(object aSender, RoutedEventArgs e)
        {
            try
            {
                FilterTemplateClose();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 头部查询列按钮点击事件
        /// </summary>
        private void HeaderSearch_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only toggle buttons named PART_HeaderSearch are handled; Checked events from any
                // other toggle button in the grid pass through untouched.
                ToggleButton source = e.OriginalSource as ToggleButton;
                if (source != null && source.Name == "PART_HeaderSearch")
                {
                    // The header's button carries its DataGridColumnHeader in Tag. If that is
                    // missing, or the header has no column, nothing happens.
                    DataGridColumnHeader columnHead = source.Tag as DataGridColumnHeader;
                    if (columnHead == null)
                    {
                        return;
                    }
                    DataGridColumn columns = columnHead.Column;
                    if (columns == null)
                    {
                        return;
                    }
                    string searchUuid = columns.SortMemberPath.ToLower();

                    // The column's header text picks the kind of popup in the switch below and is
                    // also passed to the popup.
                    string searchName = columns.Header.ToString();
                    ConcurrentDictionary<string, MHeaderSearch> value = new ConcurrentDictionary<string, MHeaderSearch>();
                    // At most four header searches can be active for window records. When four or
                    // more are already stored, a tip popup opens in place of a filter popup and no
                    // filter delegate is attached. For example, with searches on four columns,
                    // clicking a fifth header shows only the tip.
                    if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Windows, out value) && value != null && value.Count >= 4)
                    {
                        mHeaderSearch.Popup("", searchName, source, FilterEnum.TipFilter, 2, false);
                        return;
                    }
                    // FilterDelegate becomes the popup's Sure_Delegate before any of the filter
                    // popups below is opened.
                    mHeaderSearch.Sure_Delegate = FilterDelegate;
                    // A header text not listed here opens no popup at all, so a new column needs a
                    // case here before it can be filtered from its header.
                    switch (searchName)
                    {
                        // These date columns get a date popup.
                        case "更名时间":
                        case "投放时间":
                        case "推广链接正常时间":
                        case "停止日期":
                        case "账户创建时间":
                            //日期筛选
                            mHeaderSearch.Popup("", searchName, source, FilterEnum.DateFilter, 2, false);
                            break;
                        case "账户备注":
                        case "代理商姓名":
                        case "账户联系人名称":
                        case "账户联系人微信":
                        case "账户联系人QQ":
                        case "微信主体":
                            //文本框筛选
                            mHeaderSearch.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            mHeaderSearch.Popup("", searchName, source, FilterEnum.TextFilter, 2, false);
                            break;
                        case "百度状态":
                            //枚举筛选
                            mHeaderSearch.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.FengWuOnlineStatus);
                            mHeaderSearch.Popup("", searchName, source, FilterEnum.EnumFilter, 2, false);
                            break;
                        case "推广状态":
                            //枚举筛选
                            mHeaderSearch.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                            mHeaderSearch.Popup("", searchName, source, FilterEnum.EnumFilter, 2, false);
                            break;
                        case "代理商名称":
                        case "账户ID":
                        case "返点率":
                        case "系统商":
                        case "百度等级":
                        case "账户名称":
                            //文本框筛选
                            mHeaderSearch.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            mHeaderSearch.Popup("", searchName, source, FilterEnum.TextFilter, 2, false);
                            break;
                        // The column with an empty header is the edit-state column. Only its popup
                        // passes JW_Windows.Tag as the first argument, 0 in place of 2 and true as
                        // the last argument.
                        case "":
                            //编辑状态筛选
                            mHeaderSearch.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                            mHeaderSearch.Popup(JW_Windows.Tag, searchName, source, FilterEnum.EditStateFilter, 0, true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 点击全选按钮触发
        /// </summary>
        /// <param name="aSender">选中项</param>
        /// <param name="e">选中事件</param>
        private void SelectAll_Checked(object aSender, RoutedEventArgs e)
        {
            try
            {
                ToSelectAll();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 取消点击全选按钮触发
        /// </summary>
        /// <param name="aSender">取消选中项</param>
        /// <param name="e">取消选中事件</param>
        private void SelectAll_Unchecked(object aSender, RoutedEventArgs e)
        {
            try
            {
                ToUnselectAll();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion  

        #region //加载数据相关处理
        /// <summary>
        /// 设置网格需要重新加载数据
        /// </summary>
        public void SetNeedReload()
        {
            try
            {
                // The flag is read and cleared by the next ToBindingData call. That call then
                // rebuilds the index even if key, report filter, sort and filter are all
                // unchanged.
                mNeedReload = true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清空并显示当前库类型的中间列表
        /// </summary>
        public void ToClearDisplayCenter()
        {
            try
            {
                // A task with a null parameter is a clear request; ToBindingData handles it by
                // calling InvokeClearCenter.
                if (mControl != null)
                {
                    LIFOTaskState nTaskState = new LIFOTaskState(null);
                    mTaskTimer.AddTask(nTaskState);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 显示当前库类型和当前键值的中间列表
        /// </summary>
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (mControl != null)
                {
                    // A null key is treated the same as ToClearDisplayCenter. Otherwise the key is
                    // wrapped in a one-element object array, which ToBindingData unpacks at index
                    // 0.
                    if (akey == null)
                    {
                        LIFOTaskState nTaskState = new LIFOTaskState(null);
                        mTaskTimer.AddTask(nTaskState);
                    }
                    else
                    {
                        LIFOTaskState nTaskState = new LIFOTaskState(new object[] { akey });
                        mTaskTimer.AddTask(nTaskState);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 清除中间列表数据
        /// </summary>
        public void ToClearCenter()
        {
            try
            {
                // Unlike ToClearDisplayCenter, this clears directly on the calling thread and does
                // not queue a task. It then polls every 10 milliseconds and returns only once the
                // grid helper reports BindingComplate as true, so the calling thread stays blocked
                // until then.
                InvokeClearCenter();
                while (mDataGridHelper.BindingComplate == false)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 清除中间列表数据
        /// </summary>
        private void InvokeClearCenter()
        {
            try
            {
                // mKey is set to null under the same lock that ToBindingData uses when it rewrites
                // the key.
                lock (this)
                {
                    mKey = null;
                }
                // Setting mNeedReload makes the next display rebuild the index, even if it asks
                // for the same key as before the clear.
                mNeedReload = true;
                mDataGridHelper.ToBindingDataClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }

        }
        /// <summary>
        /// 显示清空数据
        /// </summary>
        private void ToBindingData(LIFOTaskState aState)
        {
            try
            {
                // A task that carries a parameter is a display request; a task without one is a
                // clear request, handled in the else branch.
                if (aState != null && aState.TaskParam != null)
                {
                    // A cancelled task is dropped before any state is touched.
                    if (aState.TaskCancel)
                    {
                        return;
                    }
                    DBKey aKey = (aState.TaskParam as Object[])[0] as DBKey;
                    bool Reload = false;
                    // Reload is decided in stages. A pending SetNeedReload, a different key, a
                    // changed report filter, a different sort or a different filter each force a
                    // full reload. Once one stage has set Reload, the later comparisons are
                    // skipped, but every recorded value below is still updated.
                    if (mNeedReload)
                    {
                        mNeedReload = false;
                        Reload = true;
                    }
                    // For example, if the grid last showed key A and key B arrives, CompareDBKey
                    // returns false and Reload becomes true. The same key with nothing else
                    // changed leads only to a row refresh.
                    if (Reload == false && DataGridCompare.CompareDBKey(aKey, mKey) == false)
                    {
                        Reload = true;
                    }
                    // If mKey is null (first display or after a clear), a fresh DBKey is created.
                    // The existing object is then updated in place, not replaced, so a holder of
                    // the DBKey from ToGetKey sees the new type and key. A null incoming key keeps
                    // the previous values.
                    lock (this)
                    {
                        if (mKey == null)
                        {
                            mKey = new DBKey();
                        }
                        if (aKey != null)
                        {
                            mKey.DBType = aKey.GetDBType();
                            mKey.Key = aKey.Key;
                        }
                    }
                    // The report filter is compared with the recorded copy before the copy is
                    // refreshed. Only the show flag, device type and date range are copied into
                    // it.
                    if (Reload == false && DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter) == false)
                    {
                        Reload = true;
                    }
                    mRecordReportFilter.IsShowReport =FilterManager.ReportFilter.IsShowReport;
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;

                    // mSqlSort holds the sort last set by a column header click, and
                    // mBindingSqlSort holds the one last bound. After this step both refer to the
                    // same list.
                    if (Reload == false && DataGridCompare.CompareSqlSort(mBindingSqlSort, mSqlSort) == false)
                    {
                        Reload = true;
                    }
                    mBindingSqlSort = mSqlSort;
                    // The filter for window records is read from FilterManager on every display,
                    // and it is kept for the next display's comparison.
                    List<SqlWhere> TempSqlWhere = FilterManager.GetFilterSql(EDataType.Windows);
                    if (Reload == false && DataGridCompare.CompareSqlWhere(mBindingSqlWhere, TempSqlWhere) == false)
                    {
                        Reload = true;
                    }
                    mBindingSqlWhere = TempSqlWhere;
                    // A reload rebuilds the index with the key, filter and sort. Otherwise only
                    // the bound rows are refreshed for the key. The edit panel is reloaded in both
                    // cases.
                    if (Reload)
                    {
                        mDataGridHelper.ToLoadBindingDataIndex(mKey, mBindingSqlWhere, mBindingSqlSort);
                    }
                    else
                    {
                        mDataGridHelper.ToBindingDataUpdate(mKey);
                    }
                    mEdit.ToLoadData(mKey);
                }
                else
                {
                    if (aState.TaskCancel)
                    {
                        return;
                    }
                    // A clear request resets the key, makes the next display rebuild the index and
                    // empties the grid.
                    InvokeClearCenter();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 局部刷新网格数据添加或删除
        /// </summary>
        public void ToBindingDataAddDelete(
            DBKey aKey,
            List<long> aAddDatas,
            List<long> aDeleteUuids)
        {
            // There is no try/catch here, so exceptions from the grid helper reach the caller.
            mDataGridHelper.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }
        #endregion

        #region 操作网格
        /// <summary>
        /// 显示报表相关列
        /// </summary>
        /// <param name="aShow">是否显示</param>
        public void ShowReportColumn(bool aShow)
        {
            try
            {
                // The visibility change runs through InvokeHelper.InvokeOnCheck on the control.
                InvokeHelper.InvokeOnCheck(mControl,()=>
                {

                    Visibility nVisible = Visibility.Collapsed;
                    // Hiding the columns also clears report sorts and report header searches
                    // through ClearReportSortAndHeader. Showing them leaves existing sorts and
                    // searches alone.
                    if (aShow)
                    {
                        nVisible = Visibility.Visible;
                    }
                    else
                    {
                        nVisible = Visibility.Collapsed;
                        ClearReportSortAndHeader();
                    }
                    // Each of the five report columns is assigned only when its visibility
                    // actually differs from the target.
                    if (mControl.RCost.Visibility != nVisible)
                    {
                        mControl.RCost.Visibility = nVisible;
                    }
                    if (mControl.RClick.Visibility != nVisible)
                    {
                        mControl.RClick.Visibility = nVisible;
                    }
                    if (mControl.RImpression.Visibility != nVisible)
                    {
                        mControl.RImpression.Visibility = nVisible;
                    }
                    if (mControl.RCtr.Visibility != nVisible)
                    {
                        mControl.RCtr.Visibility = nVisible;
                    }
                    if (mControl.RCpc.Visibility != nVisible)
                    {
                        mControl.RCpc.Visibility = nVisible;
                    }
                });
               
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 清除报表排序和头部查询
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                // Removes the sort entries on report columns from the bound sort list in place.
                // For example, a bound sort of [Cost Desc], with Cost configured as a report
                // column, becomes empty, and the next step restores the default.
                if (mBindingSqlSort != null)
                {
                    mBindingSqlSort.RemoveAll((s) => { return DataGridConfig.Windows.ReportColumns.Contains(s.ColumnName); });
                }
                // When nothing is left, both the bound sort and the requested sort are set to the
                // same default list.
                if (mBindingSqlSort == null || mBindingSqlSort.Count == 0)
                {
                    mBindingSqlSort = DataGridConfig.Windows.DefaultSort;
                    mSqlSort = mBindingSqlSort;
                }
                // Only header searches whose key is a report column name are closed; other header
                // searches stay. Nothing in this method asks for a redisplay.
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.Windows)
                    && FilterManager.MainFilter.HeaderSearch[EDataType.Windows] != null)
                {
                    foreach (string un in DataGridConfig.Windows.ReportColumns)
                    {
                        if (FilterManager.MainFilter.HeaderSearch[EDataType.Windows].ContainsKey(un))
                        {
                            FilterManager.CloseHeaderSearch(EDataType.Windows,
                                                             un);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 设置 展开树后  空白区域 的宽度
        /// </summary>
        /// <param name="aWidth">宽度</param>
        public void SetGridSpaceWidth(double aWidth)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(mControl, () =>
                {
                });
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 为操作相关方法使用的快捷键触发方法
        /// <summary>
        /// 组粘贴快捷键
        /// </summary>
        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }
        /// <summary>
        /// 复制快捷键
        /// </summary>
        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mEditHelper.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 剪切快捷键
        /// </summary>
        private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mEditHelper.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 删除快捷键
        /// </summary>
        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mEditHelper.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 粘贴快捷键
        /// </summary>
        private void PasteData_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mEditHelper.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 还原快捷键
        /// </summary>
        private void Restore_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mEditHelper.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全选快捷键
        /// </summary>
        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ToSelectAll();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 界面状态相关方法
        /// <summary>
        /// 执行全选
        /// </summary>
        private void ToSelectAll()
        {
            try
            {
                // Returns at once while ToSetAllCheckedState is setting the checkbox, so setting
                // IsChecked from code does not trigger another select-all.
                if (mChangeSelecting)
                {
                    return;
                }
                // BindingComplate is read before anything changes; its value decides below whether
                // the checkbox ends up checked or indeterminate.
                bool Complate = mDataGridHelper.BindingComplate;
                // The selection is cleared first and then rebuilt from the index's unique values
                // alone, one ToSetSelect call for each.
                mDataGridHelper.ToClearSelect();
                List<long> Uuids = mDataGridHelper.ToGetIndexAll();
                if (Uuids != null && Uuids.Count > 0)
                {
                    foreach (long Uuid in Uuids)
                    {
                        mDataGridHelper.ToSetSelect(Uuid);
                    }
                }
                // The grid rows and the edit panel are refreshed for the current key so that they
                // show the new selection.
                mDataGridHelper.ToBindingDataUpdate(mKey);
                mEdit.ToLoadData(mKey);
                // If binding was still running when select-all started, the checkbox is set to
                // null (indeterminate) and not to checked.
                if (Complate)
                {
                    ToSetAllCheckedState(true);
                }
                else
                {
                    ToSetAllCheckedState(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 取消全选
        /// </summary>
        private void ToUnselectAll()
        {
            try
            {
                if (mChangeSelecting)
                {
                    return;
                }
                // Nothing happens when nothing is selected, so unchecking an already empty
                // selection causes no refresh.
                if (mDataGridHelper.ToGetSelectCount() != 0)

                {
                    mDataGridHelper.ToClearSelect();
                    mDataGridHelper.ToBindingDataUpdate(mKey);
                    mEdit.ToLoadData(mKey);
                    ToSetAllCheckedState(false);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 清空 过滤条件
        /// </summary>
        private void FilterClear()
        {
            // Each of these close methods changes only FilterManager state and then passes the
            // current key, which may be null, to MainManager.ToDisplayCenter.
            FilterManager.CloseAll(EDataType.Windows);
            MainManager.ToDisplayCenter(mKey);
        }
        /// <summary>
        ///   关闭头部查询
        /// </summary>
        /// <param name="aValue">条件名称</param>
        private void FilterHeaderClose(string aValue)
        {
            FilterManager.CloseHeaderSearch(EDataType.Windows, aValue);
            MainManager.ToDisplayCenter(mKey);
        }
        /// <summary>
        /// 关闭文本查询
        /// </summary>
        private void FilterTextClose()
        {
            FilterManager.CloseTextSearch(EDataType.Windows);
            MainManager.ToDisplayCenter(mKey);
        }
        /// <summary>
        /// 关闭模板查询
        /// </summary>
        private void FilterTemplateClose()
        {
            FilterManager.CloseTemplateSearch(EDataType.Windows);
            MainManager.ToDisplayCenter(mKey);
        }
        /// <summary>
        /// 头部查询条件
        /// </summary>
        private void FilterDelegate(string aName,
                                       FilterSign aFilterSign,
                                       List<FilterItem> aFilterItem,
                                       FilterEnum aPopupType,
                                       string aTitle)
        {
            // The popup's items and its sign are converted to the control-item and SQL sign types
            // that FilterManager uses.
            List<CommonControlItem> aItem = Convert.HeaderSearchFilterConvert.HeaderItemToControlItem(aFilterItem);
            ESqlSearchSign aSign = Convert.HeaderSearchFilterConvert.HeaderSignToSearchSign(aFilterSign);
            MHeaderSearchItem nHeaderSearchItem = new MHeaderSearchItem();
            // Union and report columns get an empty table name, and all other columns get the
            // window table name. GridSortBindingDataIndex applies the same rule to sorts.
            if (DataGridConfig.Windows.UnionColumns.Contains(aName) || DataGridConfig.Windows.ReportColumns.Contains(aName))
            {
                nHeaderSearchItem.TableName = "";
            }
            else
            {
                nHeaderSearchItem.TableName = JW_Windows.TableName;
            }

            nHeaderSearchItem.SearchName = aName;
            nHeaderSearchItem.SearchType = EDataType.Windows;
            nHeaderSearchItem.SearchSign = aSign;
            nHeaderSearchItem.ValueList = new List<object>();
            nHeaderSearchItem.TextList = new List<string>();
            // Only items with a non-null value are kept, and each kept item's text is added at the
            // same position, so ValueList and TextList stay index-aligned for the label built
            // below.
            foreach (CommonControlItem mItem in aItem)
            {
                if (mItem != null && mItem.Value != null)
                {
                    nHeaderSearchItem.ValueList.Add(mItem.Value);
                    nHeaderSearchItem.TextList.Add(mItem.Text.ToString());
                }
            }
            string mName = "";
            // The label shown in the filter bar is built from the sign. BetweenAnd needs two
            // values, for example "Title(1 ~ 5)". Lesser uses only the first value as the upper
            // bound, for example "Title( ~ 5)". Other signs join all texts with "、" after the
            // sign's attached text. If there are not enough values, the label stays empty.
            switch (aSign)
            {
                // NotNull appends the first text directly after the title, without brackets.
                case ESqlSearchSign.NotNull:
                    if (nHeaderSearchItem.ValueList.Count >= 1)
                    {
                        mName = string.Format("{0}{1}", aTitle, nHeaderSearchItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.Lesser:
                    if (nHeaderSearchItem.ValueList.Count >= 1)
                    {
                        mName = string.Format("{0}( ~ {1})", aTitle, nHeaderSearchItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.BetweenAnd:
                    if (nHeaderSearchItem.ValueList.Count > 1)
                    {
                        mName = string.Format("{0}({1} ~ {2})", aTitle, nHeaderSearchItem.TextList[0], nHeaderSearchItem.TextList[1]);
                    }
                    break;
                default:
                    if (nHeaderSearchItem.ValueList.Count > 0)
                    {
                        string mText = string.Join("、", nHeaderSearchItem.TextList.ToArray());
                        mName = string.Format("{0}({1}{2})", aTitle, aSign.GetAttachBinderData(), mText);
                    }
                    break;
            }
            // The search is stored with aName as both its Uuid and the key passed to
            // FilterManager, together with the label built above.
            MHeaderSearch nHeaderSearch = new MHeaderSearch();
            nHeaderSearch = new MHeaderSearch();
            nHeaderSearch.Name = mName;
            nHeaderSearch.SearchItems = new List<MHeaderSearchItem>() { nHeaderSearchItem };
            nHeaderSearch.Uuid = aName;
            FilterManager.SetHeaderSearch(EDataType.Windows, nHeaderSearch, aName, mName);
            // The grid is redisplayed with the current key once the filter is stored.
            MainManager.ToDisplayCenter(mKey);
        }
        /// <summary>
        /// 文本查询
        /// </summary>
        /// <param name="sender">触发对象</param>
        /// <param name="e">触发事件</param>
        private void TextSearch_Search_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isExact;
                if (mControl.TextBox_Search.IsExact)
                {
                    isExact = true;
                }
                else
                {
                    isExact = false;
                }

                List<string> mLines = mControl.TextBox_Search.GetLines();
                // Non-empty input sets the text search and empty input removes it; both cases are
                // followed by the redisplay below.
                if (mLines != null && mLines.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.Windows, mLines, isExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.Windows);
                }
                // This local mKey hides the field of the same name, but it comes from ToGetKey, so
                // it holds the same value. With no current key, the filter change is stored but no
                // redisplay happens.
                DBKey mKey = ToGetKey();
                if (mKey != null)
                {
                    MainManager.ToDisplayCenter(mKey);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 高级查询
        /// </summary>
        /// <param name="aItem">选中项</param>
        private void AdvancedSearch_Click(CommonControlItem aItem)
        {
            try
            {
                // Passes the current key, the template search control and the chosen combo box
                // item to AdvancedSearchTool for window records.
                AdvancedSearchTool.SetAdvancedSearch(mKey,
                                          mTemplateSearch,
                                          aItem,
                                          EDataType.Windows);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("高级查询Click", ex);
            }
        }
        /// <summary>
        /// 清空编辑数据
        /// </summary>
        private void GridClearMateInfo()
        {
            try
            {
                // Runs when the grid helper clears its data: the edit panel is emptied, both
                // counts show zero and the checkbox is unchecked.
                mEdit.ToLoadData(null);
                UpdateRecordCount(0, 0);
                ToSetAllCheckedState(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
        #region 数据网格帮助类回调方法

        /// <summary>
        /// 数据网格的  拷贝 动作委托 实现
        /// </summary>
        /// <param name="e">原始数据</param>
        /// <param name="s">要设置的数据</param>
        private void GridCopyItem(Object e, Object s)
        {
            try
            {
                // Both objects are cast to MWindows, and Copy is called on the first with the
                // second as argument. If the first is not an MWindows, the call throws and the
                // error is only logged.
                MWindows Before = e as MWindows;
                MWindows Current = s as MWindows;
                Before.Copy(Current);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 数据网格的  双击 动作委托 实现
        /// </summary>
        /// <param name="aModel">双击的数据</param>
        private void GridDoubleClick(Object aModel)
        {
            try
            {
                // Double-clicking a row selects that row's group in the tree through MainManager,
                // using the model's GroupUUID.
                MWindows mModel = aModel as MWindows;
                if (mModel != null)
                {
                    MainManager.ToSelectTreeItem(mModel.GroupUUID);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 数据网格的  编辑完成后 动作委托 实现
        /// </summary>
        private void GridEditorLoad()
        {
            // After an edit finishes, the edit panel reloads for the current key.
            this.GridUpdateEditData1();
        }
        /// <summary>
        /// 数据网格的  加载外部数据 动作委托 实现
        /// </summary>
        /// <param name="aKey">关联主键</param>
        /// <param name="aUuids">要加载的唯一值</param>
        /// <param name="aColumns">加载的列</param>
        /// <returns>数据列表</returns>
        private List<Object> GridLoadData(
            DBKey aKey,
            List<long> aUuids,
            SqlColumn[] aColumns)
        {
            // Rows load through BWindows with the report filter recorded by ToBindingData, so
            // loaded rows follow the report settings of the last display.
            return BWindows.GridLoadData(aKey, aUuids, mRecordReportFilter, aColumns);
        }
        /// <summary>
        /// 数据网格的  选中数据变动引发的动作 动作委托 实现
        /// </summary>
        /// <param name="aSelectCount">选中数</param>
        /// <param name="aRecordCount">总数</param>
        private void GridSelectCountChanged(int aSelectCount, int aRecordCount)
        {
            try
            {
                // The counts are shown first and the checkbox then follows them. For example, 0 of
                // 10 selected unchecks it, 10 of 10 checks it, and 3 of 10 sets it to null
                // (indeterminate); an empty grid always unchecks it.
                UpdateRecordCount(aSelectCount, aRecordCount);
                if (aRecordCount == 0 || aSelectCount == 0)
                {
                    ToSetAllCheckedState(false);
                }
                else if (aSelectCount == aRecordCount)
                {
                    ToSetAllCheckedState(true);
                }
                else
                {
                    ToSetAllCheckedState(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 数据网格的  获取索引号数据 动作委托 实现
        /// </summary>
        /// <param name="aKey">关联主键</param>
        /// <param name="aBindingSqlWhere">过滤语句</param>
        /// <param name="aBindingSqlSort">排序语句</param>
        /// <param name="aIndexColumn">索引列</param>
        /// <returns>数据库命令</returns>
        private DbCommand GridSelectIndexCommand(
            DBKey aKey,
            List<SqlWhere> aBindingSqlWhere,
            List<SqlSort> aBindingSqlSort,
            SqlColumn aIndexColumn)
        {
            // BWindows builds the index query from the recorded report filter together with the
            // filter, sort and index column that the grid helper passes in.
            return BWindows.GridSelectIndexCommand(aKey, mRecordReportFilter, aBindingSqlWhere, aBindingSqlSort, aIndexColumn);
        }
        /// <summary>
        /// 数据网格的  设置单个选中值 动作委托 实现
        /// </summary>
        /// <param name="aMObject">模型</param>
        /// <param name="aValue">值</param>
        private void GridSetSelectValue(
            Object aMObject, Boolean aValue)
        {
            // A model that is not an MWindows makes the cast throw; the error is logged and the
            // selected flag is left unset.
            try
            {
                ((MWindows)aMObject).ProSelected = aValue;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 数据网格的  列头通知排序 动作委托 实现
        /// </summary>
        /// <param name="aBindingPath">排序列</param>
        /// <param name="it">排序规则</param>
        private void GridSortBindingDataIndex(
            string aBindingPath, ListSortDirection? it)
        {
            try
            {
                // A missing column name or a null direction restores the configured default sort.
                if (string.IsNullOrEmpty(aBindingPath) || it == null)
                {
                    mSqlSort = DataGridConfig.Windows.DefaultSort;
                }
                else
                {
                    mSqlSort = new List<SqlSort>();
                    ESqlOrder aSqlOrder = ESqlOrder.Asc;
                    // Ascending is used for every direction other than Descending.
                    switch (it)
                    {
                        case ListSortDirection.Ascending:
                            aSqlOrder = ESqlOrder.Asc;
                            break;
                        case ListSortDirection.Descending:
                            aSqlOrder = ESqlOrder.Desc;
                            break;
                        default:
                            aSqlOrder = ESqlOrder.Asc;
                            break;
                    }
                    // The MasterInfo column sorts by two columns, MasterId then Name, both in the
                    // chosen direction and on the window table. For example, clicking it for
                    // descending order gives [MasterId Desc, Name Desc].
                    if (aBindingPath == "MasterInfo")
                    {
                        SqlSort nSort = new SqlSort();
                        nSort.ColumnName = "MasterId";
                        nSort.Order = aSqlOrder;
                        nSort.TableName = JW_Windows.TableName;
                        mSqlSort.Add(nSort);
                        SqlSort nSort1 = new SqlSort();
                        nSort1.ColumnName = "Name";
                        nSort1.Order = aSqlOrder;
                        nSort1.TableName = JW_Windows.TableName;
                        mSqlSort.Add(nSort1);
                    }
                    else
                    {
                        SqlSort nSort = new SqlSort();
                        nSort.ColumnName = aBindingPath;
                        nSort.Order = aSqlOrder;
                        // Union and report columns sort with an empty table name; all other
                        // columns sort on the window table.
                        if (DataGridConfig.Windows.UnionColumns.Contains(aBindingPath)
                            || DataGridConfig.Windows.ReportColumns.Contains(aBindingPath))
                        {
                            nSort.TableName = "";
                        }
                        else
                        {
                            nSort.TableName = JW_Windows.TableName;
                        }
                        mSqlSort.Add(nSort);
                    }
                }
                // Only mSqlSort changes here. ToBindingData compares it with mBindingSqlSort when
                // the queued display runs, and a difference forces an index rebuild. With no
                // current key, the queued task is a clear request.
                ToDisplayCenter(mKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 数据网格的  编辑相关数据 动作委托 实现
        /// </summary>
        private void GridUpdateEditData()
        {
            try
            {
                // The edit panel is emptied only when the selection is empty; otherwise it stays
                // as it is.
                if (mDataGridHelper.ToGetSelectCount() == 0)
                {
                    mEdit.ToLoadData(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 数据网格的  更新记录数 动作委托 实现
        /// </summary>
        private void GridUpdateRecordCount()
        {
            try
            {
                // Shows the selected count next to the number of rows in the current index.
                UpdateRecordCount(mDataGridHelper.ToGetSelectCount(),
                              mDataGridHelper.ToGetIndexCount());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 内部逻辑
        /// <summary>
        /// 通过编辑组件更新数据
        /// </summary>
        private void GridUpdateEditData1()
        {
            try
            {
                // Unlike GridUpdateEditData, which empties the panel only when nothing is
                // selected, this always reloads it for mKey, which may be null.
                mEdit.ToLoadData(mKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 执行复制项
        /// </summary>
        private void ToCopyData()
        {

            try
            {
                // Each of these wrappers catches and logs errors from its action helper call, so
                // those errors are logged here and not in the menu handler.
                mEditHelper.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 执行剪切项
        /// </summary>
        private void ToCutData()
        {

            try
            {
                mEditHelper.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 执行删除
        /// </summary>
        private void ToDeleteData()
        {
            try
            {
                mEditHelper.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 执行删除 重建
        /// </summary>
        private void ToDeleteReAddData()
        {
            try
            {
                mEditHelper.DirectDeleteReAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 执行粘贴
        /// </summary>
        private void ToPasteData()
        {
            try
            {
                mEditHelper.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 执行还原
        /// </summary>
        private void ToRestore()
        {
            try
            {
                mEditHelper.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 执行导出
        /// </summary>
        private void ToExport()
        {
            try
            {
                mEditHelper.DirectExport();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 执行上传
        /// </summary>
        private void ToUploadSelect()
        {
            try
            {
                mEditHelper.DirectUpload(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 设置选中状态
        /// </summary>
        private void ToSetAllCheckedState(bool? aValue)
        {
            // Without a control nothing is set. Setting IsChecked raises Checked or Unchecked,
            // whose handlers would select or unselect all again, so mChangeSelecting is raised
            // around the assignment and reset right after it.
            if (mControl != null)
            {
                InvokeHelper.Invoke(mControl, () =>
                {
                    mChangeSelecting = true;
                    mControl.SelectAllCheck.IsChecked = aValue;
                    mChangeSelecting = false;
                });
            }
        }
        /// <summary>
        /// 显示列表头部设置
        /// </summary>
        private void HeaderColumn_Click(object aSender, RoutedEventArgs e)
        {
            try
            { 
                int CurrentIndex = 0;
                List<ColumnItem> Current = new List<ColumnItem>();
                foreach (DataGridColumn colsControl in mControl.CenterWindowsGrid.Columns)
                {
                    CurrentIndex++;
                    // Only columns whose header is a non-empty string are offered, so columns with
                    // template or empty headers, such as the edit-state column, are left out.
                    if (colsControl.Header.GetType() == typeof(String))
                    {
                        string headerName = colsControl.Header.ToString().Trim();
                        if (!string.IsNullOrEmpty(headerName))
                        {
                            ColumnItem ci = new ColumnItem();
                            ci.IsShow = colsControl.Visibility == Visibility.Visible;
                            // CanEdit comes from ExColumn.GetVisible, and only columns where it is
                            // true reach the dialog.
                            ci.CanEdit = ExColumn.GetVisible(colsControl);
                            ci.ColumnName = colsControl.SortMemberPath;
                            ci.DisplayName = headerName;
                            ci.ColumnWidth = colsControl.ActualWidth;
                            ci.Column = colsControl;
                            ci.Index = colsControl.DisplayIndex;
                            Current.Add(ci);
                        }
                    }
                }
                // Items are ordered by their current DisplayIndex, so the dialog lists them in
                // on-screen order.
                List<ColumnItem> ci1 = Current.OrderBy(s => s.Index).ToList();

                var ci2 = new System.Collections.ObjectModel.ObservableCollection<ColumnItem>();
                foreach (var item in ci1)
                {
                    if (item.CanEdit)
                    {
                        ci2.Add(item);
                    }
                }
                // The dialog receives the collection by ref and edits its items; when it returns
                // true, their values are written back to the grid columns.
                var setWindow = new Editor.Application.AppSystem.SystemColumnOption(ref ci2);
                setWindow.Owner = System.Windows.Application.Current.MainWindow;
                setWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                bool bol = setWindow.ShowDialog().Value;
                if (bol)
                {
                    List<ColumnItemParameter> saveColumn = new List<ColumnItemParameter>();
                    foreach (var col in ci2)
                    {
                        ColumnItemParameter citem = new ColumnItemParameter();
                        col.Column.Visibility = col.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        // Dialog indices are shifted by two before they become DisplayIndex. For
                        // example, the first item, Index 0, is placed at display position 2, and
                        // the same shifted value is saved.
                        col.Column.DisplayIndex = col.Index + 2;
                        col.Column.Width = col.ColumnWidth;
                        col.Column.Header = col.DisplayName;
                        citem.IsShow = col.IsShow;
                        citem.DisplayIndex = col.Index + 2;
                        citem.ColumnWidth = col.ColumnWidth;
                        citem.DisplayName = col.DisplayName;
                        saveColumn.Add(citem);
                    }
                    // The layout is always applied to the grid, but it is written to storage only
                    // when the dialog's IsSaveLine is set.
                    if (setWindow.IsSaveLine)
                        HeaderColumnChanged(saveColumn);

                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("HeaderColumn_Click错误", ex);
            }
        }

        /// <summary>
        /// 写入列修改数据
        /// </summary>
        /// <param name="aItem">列表</param>
        private void HeaderColumnChanged(List<ColumnItemParameter> aItem)
        {
            try
            {
                // The list is stored as JSON through GridHeaderManager for window records, and
                // HeaderColumnGet reads it back when CreateControl runs.
                string mJson = JsonHelper.SerializeObject(aItem);
                GridHeaderManager nManager = new GridHeaderManager(EDataType.Windows);
                nManager.Write(mJson);

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("HeaderColumnChanged写入错误", ex);
            }
        }
        /// <summary>
        /// 获取列修改数据
        /// </summary>
        private void HeaderColumnGet()
        {
            try
            {
                GridHeaderManager nManager = new GridHeaderManager(EDataType.Windows);
                if (nManager != null)
                {
                    // Saved entries are matched to columns whose header text equals the stored
                    // DisplayName. Entries that match no column are skipped, and columns without
                    // an entry keep their current settings.
                    List<ColumnItemParameter> aTemp = nManager.Read();
                    if (aTemp != null && aTemp.Count > 0)
                    {
                        List<DataGridColumn> columns = mControl.CenterWindowsGrid.Columns.ToList();
                        foreach (var item in aTemp)
                        {
                            DataGridColumn nColumn = columns.Find(p => p.Header.ToString().Equals(item.DisplayName));
                            if (nColumn != null)
                            {
                                nColumn.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                                // The stored DisplayIndex already includes the offset of two that
                                // HeaderColumn_Click added.
                                nColumn.DisplayIndex = item.DisplayIndex;
                                nColumn.Width = item.ColumnWidth;
                                nColumn.Header = item.DisplayName;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 更新相关信息
        /// </summary>
        /// <param name="aSelectCount">选择数量</param>
        /// <param name="aRecordCount">总数量</param>
        internal void UpdateRecordCount(
            Int32 aSelectCount, Int32 aRecordCount)
        {
            try
            {
                // Both counts are written as plain text through InvokeHelper.Invoke on the
                // control.
                InvokeHelper.Invoke(mControl, () =>
                {
                    mControl.RecordCount.SelectedCountTextStr
                        = aSelectCount.ToString();
                    mControl.RecordCount.RecordCountTextStr
                        = aRecordCount.ToString();
                });

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
    }
}
