/*
 * Drives the center grid of MobileShortSublinks records. It wires the view's controls, context
 * menu, hotkeys, header filters and search boxes to a DataGridHelper, an action helper and an edit
 * helper. Display requests from ToDisplayCenter and ToClearDisplayCenter are queued on a
 * LIFOTaskTimer and handled in DelayDisplayCenter. That method compares the requested key, report
 * filter, sort and filter conditions with the stored ones, then either rebuilds the grid index or
 * only refreshes the bound rows, and reloads the editor. Filter edits go to the shared
 * FilterManager and then ask MainManager.ToDisplayCenter to redisplay the current key, while the
 * grid helper calls back here to load rows, build the index query, sort and report selection
 * counts.
 */
using Editor.Application.AppSystem;
using Editor.Application.Logging;
using Editor.Application.Center.Convert;
using Editor.Application.Manager;
using Editor.BLL;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Search;
using Editor.Domain.Common.Filter;
using Pro.Common;
using Pro.ExControls.AttachedProperty;
using Pro.ExControls.UserControls.Filter;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterMobileShortSublinks中间控件逻辑
    /// </summary>
    public class CenterMobileShortSublinksHelper
    {
        /// <summary>
        /// 初始时排序
        /// </summary>
        private List<SqlSort> mCurrentSort = DataGridConfig.MobileShortSublinks.DefaultSort;

        /// <summary>
        /// 用户选择排序
        /// </summary>
        private List<SqlSort> mUserSort = DataGridConfig.MobileShortSublinks.DefaultSort;

        /// <summary>
        /// 当前过滤条件
        /// </summary>
        private List<SqlWhere> mCurrentWhere;

        /// <summary>
        /// Grid帮助类
        /// </summary>
        private DataGridHelper mGridHelper;

        /// <summary>
        /// 菜单帮助类
        /// </summary>
        private MobileShortSublinksActionHelper mActionHelper;

        /// <summary>
        /// 编辑器帮助类
        /// </summary>
        private MobileShortSublinksEditHelper mEditHelper;

        /// <summary>
        /// 中间视图
        /// </summary>
        private CenterMobileShortSublinks mControl;

        /// <summary>
        /// 查询视图
        /// </summary>
        private TemplateSearchAdd mTemplateSearchAdd;

        /// <summary>
        /// 数据Grid过滤
        /// </summary>
        private PopupFilter mPopupFilter = new PopupFilter();

        /// <summary>
        /// 当前键值
        /// </summary>
        private DBKey mCurrentKey;

        /// <summary>
        /// 报表数据过滤器
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();


        /// <summary>
        /// 需要重载数据
        /// </summary>
        private Boolean mNeedReload;

        /// <summary>
        /// 屏蔽选择事件
        /// </summary>
        private Boolean mIsSettingSelectAll;

        /// <summary>
        /// 延时刷新标准表格定时器
        /// </summary>
        private LIFOTaskTimer mDelayTimer;

        #region 中间控件右键菜单事件

        /// <summary>
        /// These are private command instances, so no other element can raise them. InitControl
        /// attaches each one to a CommandBinding and KeyBinding of the view only when HotkeyManager
        /// returns a hotkey for its element. A command whose element has no configured hotkey is
        /// never bound, and its Executed handler never runs.
        /// </summary>
        private RoutedCommand mShowAllCommand = new RoutedCommand();

        private RoutedCommand mCopyCommand = new RoutedCommand();

        private RoutedCommand mCutCommand = new RoutedCommand();

        private RoutedCommand mDeleteCommand = new RoutedCommand();

        private RoutedCommand mPasteCommand = new RoutedCommand();

        private RoutedCommand mRestoreCommand = new RoutedCommand();

        private RoutedCommand mSelectAllCommand = new RoutedCommand();

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        public CenterMobileShortSublinksHelper(CenterMobileShortSublinks aControl)
        {
            // The control is stored before InitControl runs because every initialization step
            // reaches the view, its grid and its embedded panels through mControl.
            mControl = aControl;
            InitControl();
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitControl()
        {
            try
            {
                // Freezes the first five columns in the grid's Columns collection order, and the
                // loop caps each of those five at 600 pixels wide. Indexing assumes the grid
                // defines at least five columns; if it does not, the exception is caught below and
                // the rest of the wiring is skipped.
                mControl.CenterMobileShortSublinksGrid.FrozenColumnCount = 5;

                for (int i = 0; i < mControl.CenterMobileShortSublinksGrid.FrozenColumnCount; i++)
                {
                    mControl.CenterMobileShortSublinksGrid.Columns[i].MaxWidth = 600;
                }

                //创建延时定时器
                mDelayTimer = new LIFOTaskTimer(DelayDisplayCenter);

                //初始化帮助类
                mActionHelper = new MobileShortSublinksActionHelper(mControl.ActionPanel_MobileShortSublinks);
                // The action and edit helpers are built from panels embedded in the view. They
                // receive their selection and key delegates only near the end of this method, so
                // they cannot query the grid through these delegates before that point.
                mEditHelper = new MobileShortSublinksEditHelper(mControl.Edit_MobileShortSublinks);

                //初始化Grid
                mGridHelper = new DataGridHelper(mControl, mControl.CenterMobileShortSublinksGrid, mControl.MyScrollBar, mControl.BusySign);

                //选择事件
                mControl.SelectAllCheck.Checked += new RoutedEventHandler(SelectAllCheck_Checked);
                // Checked and Unchecked feed SelectAll and UnselectAll. SetSelectAllCheck raises
                // these same events whenever it changes IsChecked from code, which is why both
                // target methods return early while mIsSettingSelectAll is set.
                mControl.SelectAllCheck.Unchecked += new RoutedEventHandler(SelectAllCheck_Unchecked);

                // These callbacks let the generic DataGridHelper reach type-specific logic:
                // copying MMobileShortSublinks rows, loading rows and the index query through
                // BMobileShortSublinks, applying sorts, and reporting selection and record counts
                // back to this class. They, the default sort, the shown columns and the index
                // column are all assigned before mGridHelper.InitControl is called.
                mGridHelper.GridCopyItem = OnGridCopyItem;
                mGridHelper.GridDoubleClick = OnGridDoubleClick;
                mGridHelper.GridEditorLoad = OnGridEditorLoad;
                mGridHelper.GridLoadData = OnGridLoadData;
                mGridHelper.GridSelectCountChanged = OnGridSelectCountChanged;
                mGridHelper.GridSelectIndexCommand = OnGridSelectIndexCommand;
                mGridHelper.GridSetSelectValue = OnGridSetSelectValue;
                mGridHelper.GridSortBindingDataIndex = OnGridSortBindingDataIndex;
                mGridHelper.GridUpdateEditData = OnGridUpdateEditData;
                mGridHelper.GridUpdateRecordCount = OnGridUpdateRecordCount;
                mGridHelper.GridClearMateInfo = OnGridClearMateInfo;

                mGridHelper.DefaultSorts = mCurrentSort;
                mGridHelper.ShowColumns = DataGridConfig.MobileShortSublinks.GridShowColumns.ToArray();
                mGridHelper.IndexColumn = DataGridConfig.MobileShortSublinks.IndexColumn;

                mGridHelper.InitControl();


                //顶部搜索
                mControl.Filter_LabelControl.FilterClearEvent += new RoutedEventHandler(Filter_ClearEvent);
                // Each close event of the filter label strip removes one kind of filter from
                // FilterManager, either a header, text or template search, and then redisplays the
                // current key. The clear event removes every kind at once through FilterClear.
                mControl.Filter_LabelControl.FilterHeaderCloseEvent += new RoutedEventHandler(Filter_HeaderCloseEvent);
                mControl.Filter_LabelControl.FilterTextCloseEvent += new RoutedEventHandler(Filter_TextCloseEvent);
                mControl.Filter_LabelControl.FilterTemplateCloseEvent += new RoutedEventHandler(Filter_TemplateCloseEvent);
                // AddHandler on the grid receives Checked events bubbling up from any ToggleButton
                // inside the grid. Grid_HeaderToggleChecked ignores every toggle that is not named
                // ToggleHeader or is not tied to a column header.
                mControl.CenterMobileShortSublinksGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(Grid_HeaderToggleChecked));

                // The text box raises Search when the user runs a multi-line search;
                // TextBox_Search_Search turns its lines into a text filter or closes the text
                // filter when the box is empty.
                mControl.TextBox_Search.Search += new RoutedEventHandler(TextBox_Search_Search);

                //高级查询
                mControl.comboBox_Search.InitControl(CommonDataSource.MobileShortSublinksSearchSource);
                // The advanced search combo is filled from MobileShortSublinksSearchSource, and
                // its selection is handed to AdvancedSearchTool together with the current key.
                mControl.comboBox_Search.SelectionChanged = ComboBox_Search_SelectionChanged;

                //列编辑器
                mControl.Button_Column.Click += new RoutedEventHandler(Button_Column_Click);

                //右键菜单
                mControl.Menu_Copy.Click += new RoutedEventHandler(Menu_Copy_Click);
                // Each context menu item calls a handler that forwards to a matching To* method,
                // and those methods in turn forward to the action helper or to SelectAll.
                mControl.Menu_Cut.Click += new RoutedEventHandler(Menu_Cut_Click);
                mControl.Menu_Paste.Click += new RoutedEventHandler(Menu_Paste_Click);
                mControl.Menu_Delete.Click += new RoutedEventHandler(Menu_Delete_Click);
                mControl.Menu_DeleteReAdd.Click += new RoutedEventHandler(Menu_DeleteReAdd_Click);
                mControl.Menu_Restore.Click += new RoutedEventHandler(Menu_Restore_Click);
                mControl.Menu_Upload.Click += new RoutedEventHandler(Menu_Upload_Click);
                mControl.Menu_SelectAll.Click += new RoutedEventHandler(Menu_SelectAll_Click);
                mControl.Menu_Export.Click += new RoutedEventHandler(Menu_Export_Click);

                //列编辑器
                ((MenuItem)((ContextMenu)mControl.CenterMobileShortSublinksGrid.Resources["ColumnHeaderMenu"]).Items[0]).Click += new RoutedEventHandler(Button_Column_Click);

                //加载列配置
                LoadColumnConfig();

                #region 快捷键绑定

                // Each of the seven blocks below follows one pattern: look up the hotkey for a
                // grid element, and only when one exists, attach a private RoutedCommand and its
                // Executed handler to one of the view's CommandBindings, then give the matching
                // KeyBinding the hotkey's key, modifiers and the same command. A missing hotkey
                // leaves that binding pair untouched.
                HotkeyModel tmp_Hotkey = null;

                tmp_Hotkey = HotkeyManager.GetHotkey(Pro.Language.Element.Element_Grid_ShowSelected);
                if (tmp_Hotkey != null)
                {
                    mControl.CommandBinding_1.Command = mSelectAllCommand;
                    mControl.CommandBinding_1.Executed += new ExecutedRoutedEventHandler(Command_SelectAll_Executed);

                    mControl.KeyBinding_1.Key = tmp_Hotkey.Key;
                    mControl.KeyBinding_1.Modifiers = tmp_Hotkey.Modifier;
                    mControl.KeyBinding_1.Command = mControl.CommandBinding_1.Command;
                }

                tmp_Hotkey = HotkeyManager.GetHotkey(Pro.Language.Element.Element_Grid_ShowAll);
                if (tmp_Hotkey != null)
                {
                    mControl.CommandBinding_2.Command = mShowAllCommand;
                    mControl.CommandBinding_2.Executed += new ExecutedRoutedEventHandler(Command_ShowAll_Executed);

                    mControl.KeyBinding_2.Key = tmp_Hotkey.Key;
                    mControl.KeyBinding_2.Modifiers = tmp_Hotkey.Modifier;
                    mControl.KeyBinding_2.Command = mControl.CommandBinding_2.Command;
                }

                tmp_Hotkey = HotkeyManager.GetHotkey(Pro.Language.Element.Element_Grid_Copy);
                if (tmp_Hotkey != null)
                {
                    mControl.CommandBinding_3.Command = mDeleteCommand;
                    mControl.CommandBinding_3.Executed += new ExecutedRoutedEventHandler(Command_Delete_Executed);

                    mControl.KeyBinding_3.Key = tmp_Hotkey.Key;
                    mControl.KeyBinding_3.Modifiers = tmp_Hotkey.Modifier;
                    mControl.KeyBinding_3.Command = mControl.CommandBinding_3.Command;
                }

                tmp_Hotkey = HotkeyManager.GetHotkey(Pro.Language.Element.Element_Grid_ClearUninode);
                if (tmp_Hotkey != null)
                {
                    mControl.CommandBinding_4.Command = mRestoreCommand;
                    mControl.CommandBinding_4.Executed += new ExecutedRoutedEventHandler(Command_Restore_Executed);

                    mControl.KeyBinding_4.Key = tmp_Hotkey.Key;
                    mControl.KeyBinding_4.Modifiers = tmp_Hotkey.Modifier;
                    mControl.KeyBinding_4.Command = mControl.CommandBinding_4.Command;
                }

                tmp_Hotkey = HotkeyManager.GetHotkey(Pro.Language.Element.Element_Grid_Edit);
                if (tmp_Hotkey != null)
                {
                    mControl.CommandBinding_5.Command = mCopyCommand;
                    mControl.CommandBinding_5.Executed += new ExecutedRoutedEventHandler(Command_Copy_Executed);

                    mControl.KeyBinding_5.Key = tmp_Hotkey.Key;
                    mControl.KeyBinding_5.Modifiers = tmp_Hotkey.Modifier;
                    mControl.KeyBinding_5.Command = mControl.CommandBinding_5.Command;
                }

                tmp_Hotkey = HotkeyManager.GetHotkey(Pro.Language.Element.Element_Grid_Undel);
                if (tmp_Hotkey != null)
                {
                    mControl.CommandBinding_6.Command = mPasteCommand;
                    mControl.CommandBinding_6.Executed += new ExecutedRoutedEventHandler(Command_Paste_Executed);

                    mControl.KeyBinding_6.Key = tmp_Hotkey.Key;
                    mControl.KeyBinding_6.Modifiers = tmp_Hotkey.Modifier;
                    mControl.KeyBinding_6.Command = mControl.CommandBinding_6.Command;
                }

                tmp_Hotkey = HotkeyManager.GetHotkey(Pro.Language.Element.Element_Grid_Paste);
                if (tmp_Hotkey != null)
                {
                    mControl.CommandBinding_7.Command = mCutCommand;
                    mControl.CommandBinding_7.Executed += new ExecutedRoutedEventHandler(Command_Cut_Executed);

                    mControl.KeyBinding_7.Key = tmp_Hotkey.Key;
                    mControl.KeyBinding_7.Modifiers = tmp_Hotkey.Modifier;
                    mControl.KeyBinding_7.Command = mControl.CommandBinding_7.Command;
                }

                #endregion

                // The helpers receive delegates rather than values, so every call reads the grid's
                // selection, its full index or the current key at that moment. GetKey can return
                // null before the first display request or after ClearCenter.
                mEditHelper.GetSelectedUuid = GetSelectedUuid;
                mActionHelper.GetSelectedUuid = GetSelectedUuid;

                mActionHelper.GetAllUuid = GetAllUuid;
                mActionHelper.GetKey = GetKey;

                // Button_BindLog switches the edit row between a fixed height and automatic
                // height.
                mControl.Button_BindLog.Unchecked += new RoutedEventHandler(Button_BindLog_Unchecked);

                mControl.Button_BindLog.Checked += new RoutedEventHandler(Button_BindLog_Checked);

            }
            catch (Exception ex)
            {
                 // Any exception during initialization is only logged, so whatever wiring comes
                 // after the failing step stays unattached.
                 EditorLogger.Logger.Print.Error(ex);
            }

        }

        /// <summary>
        /// Checked gives the edit row a fixed 270-pixel height with a 32-pixel minimum; Unchecked
        /// returns it to automatic height with no minimum, so the row shrinks to its content.
        /// </summary>
        private void Button_BindLog_Checked(object sender, RoutedEventArgs e)
        {
            mControl.RowDefinition_Edit.Height = new GridLength(270);
            mControl.RowDefinition_Edit.MinHeight = 32;
        }

        private void Button_BindLog_Unchecked(object sender, RoutedEventArgs e)
        {
            mControl.RowDefinition_Edit.Height = GridLength.Auto;
            mControl.RowDefinition_Edit.MinHeight = 0;
        }

        /// <summary>
        /// Returns the uuids the grid helper reports as selected; the edit and action helpers call
        /// this through their GetSelectedUuid delegates.
        /// </summary>
        private List<long> GetSelectedUuid()
        {
            return mGridHelper.ToGetSelected();
        }

        /// <summary>
        /// Returns every uuid that the grid helper's ToGetIndexAll provides; SelectAll uses the
        /// same call to mark rows.
        /// </summary>
        private List<long> GetAllUuid()
        {
            return mGridHelper.ToGetIndexAll();
        }

        /// <summary>
        /// Returns the shared mCurrentKey object itself; DelayDisplayCenter updates that object in
        /// place, so a caller holding it sees later key changes.
        /// </summary>
        private DBKey GetKey()
        {
            return mCurrentKey;
        }

        /// <summary>
        /// Each menu handler wraps a To* method that already catches and logs its own exceptions,
        /// so this outer catch only sees failures that escape that method.
        /// </summary>
        private void Menu_Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToCopy();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Menu_Cut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToCut();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Menu_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToDelete();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Menu_DeleteReAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToDeleteReAdd();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Menu_Paste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToPaste();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Menu_Restore_Click(object sender, RoutedEventArgs e)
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

        private void Menu_SelectAll_Click(object sender, RoutedEventArgs e)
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

        private void Menu_Export_Click(object sender, RoutedEventArgs e)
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

        private void Menu_Upload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ToUpload();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Filter_ClearEvent(object sender, RoutedEventArgs e)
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

        private void Filter_HeaderCloseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender's ToString is used as the column name whose header search is closed;
                // it has to equal the column name FilterSure used as the header search key, or
                // nothing matching is closed.
                FilterHeaderClose(sender.ToString());
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Filter_TextCloseEvent(object sender, RoutedEventArgs e)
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

        private void Filter_TemplateCloseEvent(object sender, RoutedEventArgs e)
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
        /// Opens the header filter popup for the column whose header toggle was just checked,
        /// choosing the filter kind and its item or sign source from the column's SortMemberPath.
        /// </summary>
        private void Grid_HeaderToggleChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // OriginalSource is the element that first raised Checked. The checks below return
                // quietly unless it is a ToggleButton named ToggleHeader whose Tag is a
                // DataGridColumnHeader attached to a column.
                ToggleButton tmp_Toggle = e.OriginalSource as ToggleButton;
                if (tmp_Toggle != null)
                {
                    if (tmp_Toggle.Name == "ToggleHeader")
                    {
                        DataGridColumnHeader tmp_Header = tmp_Toggle.Tag as DataGridColumnHeader;
                        if (tmp_Header == null)
                        {
                            return;
                        }
                        DataGridColumn tmp_Column = tmp_Header.Column;
                        if (tmp_Column == null)
                        {
                            return;
                        }
                        // SortMemberPath is lowercased so the switch cases match regardless of how
                        // the column binding is cased; the header text becomes the display name
                        // passed to the popup.
                        string str = tmp_Column.SortMemberPath.ToLower();
                        string tmp_HeaderText = tmp_Column.Header.ToString();
                        ConcurrentDictionary<string, MHeaderSearch> tmp_HeaderSearch = new ConcurrentDictionary<string, MHeaderSearch>();

                        // When FilterManager already holds four or more header searches for
                        // MobileShortSublinks, the popup opens only in TipFilter mode with an
                        // empty label. For example, with header filters on code, title, date and
                        // domain active, checking any column header then shows the tip instead of
                        // a filter editor.
                        if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.MobileShortSublinks, out tmp_HeaderSearch)
                             && tmp_HeaderSearch != null && tmp_HeaderSearch.Count >= 4)
                        {
                            mPopupFilter.Popup("", tmp_HeaderText, tmp_Toggle, FilterEnum.TipFilter, 2, false);
                        }
                        else
                        {
                            // Sure_Delegate is set before the popup opens, so a confirmed filter
                            // is delivered to FilterSure, which stores it as a header search and
                            // triggers a redisplay.
                            mPopupFilter.Sure_Delegate = FilterSure;
                            switch (str.ToLower())
                            {
                                // Enumerated columns fill FilterItemSource from a CommonDataSource
                                // list converted to header items and open with EnumFilter; the
                                // groupuuid column takes its items from FengWuOnlineStatus and
                                // pause takes them from PauseSource.
                                case "groupuuid":
                                    mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.FengWuOnlineStatus);
                                    mPopupFilter.Popup(Pro.Language.Center.Status, tmp_HeaderText, tmp_Toggle, FilterEnum.EnumFilter, 2, false);
                                    break;
                                case "pause":
                                    mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                                    mPopupFilter.Popup(JW_MobileShortSublinks.Pause, tmp_HeaderText, tmp_Toggle, FilterEnum.EnumFilter, 2, false);
                                    break;
                                // Text columns share one pattern: FilterSignSource is built from
                                // HeaderSearchSign and the popup opens in TextFilter mode; only
                                // the label passed to Popup differs between them.
                                case "code":
                                    mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    mPopupFilter.Popup(Pro.Language.Element.Element_Code, tmp_HeaderText, tmp_Toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                case "title":
                                    mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    mPopupFilter.Popup(Pro.Language.Element.Element_Title, tmp_HeaderText, tmp_Toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                // Date and numeric columns set neither an item source nor a sign
                                // source here; they only select DateFilter or DigitFilter and
                                // their label.
                                case "date":
                                    mPopupFilter.Popup(Pro.Language.Center.Date, tmp_HeaderText, tmp_Toggle, FilterEnum.DateFilter, 2, false);
                                    break;
                                case "active":
                                    mPopupFilter.Popup(Pro.Language.Center.Are_active, tmp_HeaderText, tmp_Toggle, FilterEnum.DigitFilter, 2, false);
                                    break;
                                case "arghuan":
                                    mPopupFilter.Popup(Pro.Language.Center.Outbound, tmp_HeaderText, tmp_Toggle, FilterEnum.DigitFilter, 0, false);
                                    break;
                                case "argrind":
                                    mPopupFilter.Popup(Pro.Language.Center.Total_size, tmp_HeaderText, tmp_Toggle, FilterEnum.DigitFilter, 0, false);
                                    break;
                                case "argpage":
                                    mPopupFilter.Popup(Pro.Language.Center.Average_page_break_interval, tmp_HeaderText, tmp_Toggle, FilterEnum.DigitFilter, 0, false);
                                    break;
                                case "arganti":
                                    mPopupFilter.Popup(Pro.Language.Center.Average_time, tmp_HeaderText, tmp_Toggle, FilterEnum.DigitFilter, 0, false);
                                    break;
                                case "domain":
                                    mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    mPopupFilter.Popup(Pro.Language.Element.Element_Domain, tmp_HeaderText, tmp_Toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                case "url":
                                    mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    mPopupFilter.Popup(Pro.Language.Element.Element_Url, tmp_HeaderText, tmp_Toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                case "comment":
                                    mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    mPopupFilter.Popup(Pro.Language.Element.Element_Comment, tmp_HeaderText, tmp_Toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                case "editorcomment":
                                    mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    mPopupFilter.Popup(Pro.Language.Element.Element_EditorComment, tmp_HeaderText, tmp_Toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                case "annotation":
                                    mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    mPopupFilter.Popup(Pro.Language.Element.Element_Remarks, tmp_HeaderText, tmp_Toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                case "keyword":
                                    mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    mPopupFilter.Popup(Pro.Language.Element.Element_Keyword, tmp_HeaderText, tmp_Toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                // tag is the only column that opens with EditStateFilter and
                                // passes true as the last Popup argument; its items come from
                                // TagSource.
                                case "tag":
                                    mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                                    mPopupFilter.Popup(JW_MobileShortSublinks.Tag, tmp_HeaderText, tmp_Toggle, FilterEnum.EditStateFilter, 0, true);
                                    break;
                                // A column whose lowercased SortMemberPath is not listed opens no
                                // popup, and the Sure_Delegate set above stays unused.
                                default:
                                    break;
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
        /// Checking the select-all box from the UI selects every indexed row; when
        /// SetSelectAllCheck changes the box from code, SelectAll returns at once because of
        /// mIsSettingSelectAll.
        /// </summary>
        private void SelectAllCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectAll();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void SelectAllCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                UnselectAll();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// While true, the next DelayDisplayCenter call rebuilds the grid index even if the key,
        /// report filter, sort and filter conditions are unchanged; that call resets the flag to
        /// false.
        /// </summary>
        private Boolean NeedReload
        {
            get
            {
                return mNeedReload;
            }
            set
            {
                mNeedReload = value;
            }
        }

        #region 公共方法

        /// <summary>
        /// 设置数据需要重载
        /// </summary>
        public void SetNeedReload()
        {
            // Only raises the flag; nothing reloads until a display task next reaches
            // DelayDisplayCenter.
            try
            {
                NeedReload = true;
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 延迟清理中间显示
        /// </summary>
        public void ToClearDisplayCenter()
        {
            // Queues a task with a null parameter, which DelayDisplayCenter treats as a request to
            // clear the view. Nothing is queued while mControl is null.
            try
            {
                if (mControl != null)
                {
                    LIFOTaskState tmp_TaskState = new LIFOTaskState(null);
                    mDelayTimer.AddTask(tmp_TaskState);
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 延迟显示当前过滤的中间
        /// </summary>
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (mControl != null)
                {
                    // A null key queues the same clear task as ToClearDisplayCenter. A non-null
                    // key is wrapped in a one-element object array, which DelayDisplayCenter
                    // unpacks from index 0.
                    if (akey == null)
                    {
                        LIFOTaskState tmp_TaskState = new LIFOTaskState(null);
                        mDelayTimer.AddTask(tmp_TaskState);
                    }
                    else
                    {
                        LIFOTaskState tmp_KeyTaskState = new LIFOTaskState(new object[] { akey });
                        mDelayTimer.AddTask(tmp_KeyTaskState);
                    }
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 阻塞清理中间视图
        /// </summary>
        public void ToClearCenter()
        {
            // Unlike the queued variants, this clears immediately on the calling thread and then
            // polls every 10 milliseconds until the grid helper reports BindingComplate, so the
            // method returns only after the cleared binding has finished.
            try
            {
                ClearCenter();
                while (!mGridHelper.BindingComplate)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清理中间视图
        /// </summary>
        private void ClearCenter()
        {
            try
            {
                // mCurrentKey is nulled under lock(this), the same lock DelayDisplayCenter takes
                // while it rewrites the key. Setting NeedReload makes the next display rebuild the
                // index rather than only refresh rows.
                lock (this)
                {
                    mCurrentKey = null;
                }
                NeedReload = true;
                mGridHelper.ToBindingDataClear();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 延时显示当前Key
        /// </summary>
        private void DelayDisplayCenter(LIFOTaskState aState)
        {
            // Chooses between a full index reload and a row refresh. A reload happens when
            // NeedReload is set, the key differs from mCurrentKey, the report filter changed, the
            // user sort differs from the current sort, or the filter SQL changed. Once one check
            // decides reload, later comparisons are skipped, but the stored report filter, sort
            // and where list are still updated. For example, a user clicking a column header
            // changes only mUserSort, so ToLoadBindingDataIndex runs with the new sort; if nothing
            // changed, ToBindingDataUpdate just refreshes rows. The editor reloads either way.
            try
            {
                // A state that carries a parameter is a display request; any other state clears
                // the view. A cancelled task returns before any stored state is touched.
                if (aState != null && aState.TaskParam != null)
                {
                    if (aState.TaskCancel)
                    {
                        return;
                    }
                    // The key comes from the one-element array built in ToDisplayCenter; the
                    // as-cast yields null if that element is not a DBKey.
                    DBKey tmp_Key = ((object[])aState.TaskParam)[0] as DBKey;
                    Boolean tmp_Reload = false;

                    // NeedReload is read and reset here, so only one display request pays for the
                    // forced reload.
                    if (NeedReload)
                    {
                        NeedReload = false;
                        tmp_Reload = true;
                    }
                    if (!tmp_Reload)
                    {
                        if (!DataGridCompare.CompareDBKey(tmp_Key, mCurrentKey))
                        {
                            tmp_Reload = true;
                        }
                    }
                    // mCurrentKey is kept as one object and updated in place: it is created only
                    // when null, and then DBType and Key are copied from the requested key. A null
                    // requested key leaves the previous values unchanged.
                    lock (this)
                    {
                        if (mCurrentKey == null)
                        {
                            mCurrentKey = new DBKey();
                        }

                        if (tmp_Key != null)
                        {
                            mCurrentKey.DBType = tmp_Key.GetDBType();
                            mCurrentKey.Key = tmp_Key.Key;
                        }
                    }

                    // After the comparison, four fields of FilterManager.ReportFilter are copied
                    // into the static mRecordReportFilter. OnGridLoadData and
                    // OnGridSelectIndexCommand pass that copy to BMobileShortSublinks, so every
                    // load uses the report settings captured at the latest display.
                    if (!tmp_Reload)
                    {
                        if (!DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter))
                        {
                            tmp_Reload = true;
                        }
                    }

                    mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;
                    //排序重构
                    if (!tmp_Reload)
                    {
                        // mUserSort is changed by OnGridSortBindingDataIndex or
                        // ClearReportSortAndHeader and is adopted as the current sort here, after
                        // the comparison has decided whether a reload is needed.
                        if (!DataGridCompare.CompareSqlSort(mCurrentSort, mUserSort))
                        {
                            tmp_Reload = true;
                        }
                    }
                    mCurrentSort = mUserSort;
                    // The filter conditions are rebuilt from FilterManager on every display,
                    // compared with the previous list and stored for the next comparison.
                    List<SqlWhere> tmp_Where = FilterManager.GetFilterSql(EDataType.MobileShortSublinks);
                    if (!tmp_Reload)
                    {
                        if (!DataGridCompare.CompareSqlWhere(mCurrentWhere, tmp_Where))
                        {
                            tmp_Reload = true;
                        }
                    }
                    mCurrentWhere = tmp_Where;

                    // A full reload passes the key together with the stored filter conditions and
                    // sort to the grid helper; otherwise only the rows bound for the key are
                    // refreshed.
                    if (tmp_Reload)
                    {
                        mGridHelper.ToLoadBindingDataIndex(mCurrentKey, mCurrentWhere, mCurrentSort);
                    }
                    else
                    {
                        mGridHelper.ToBindingDataUpdate(mCurrentKey);
                    }
                    mEditHelper.ToLoadData(mCurrentKey);
                }
                else
                {
                    // The clear path still honours cancellation before ClearCenter empties the
                    // grid and forces a reload on the next display.
                    if (aState.TaskCancel)
                    {
                        return;
                    }
                    ClearCenter();
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新增加添加与删除
        /// </summary>
        public void ToBindingDataAddDelete(DBKey aKey, List<Int64> aAddDatas, List<Int64> aDeleteUuids)
        {
            // Passes the added and deleted uuid lists for a key straight to the grid helper. There
            // is no try/catch here, so exceptions from the grid helper reach the caller.
            mGridHelper.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }



        /// <summary>
        /// 显示和隐藏报表展现数据
        /// </summary>
        public void ShowReportColumn(Boolean aShow)
        {
            try
            {
                // InvokeOnCheck runs the body through the control's dispatcher at Normal priority.
                // All five report columns share one visibility value, and each is assigned only
                // when it actually differs.
                InvokeHelper.InvokeOnCheck(mControl, () =>
                {
                    Visibility tmp_Visibility = Visibility.Collapsed;

                    if (aShow)
                    {
                        tmp_Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tmp_Visibility = Visibility.Collapsed;

                        // Hiding the report columns also calls ClearReportSortAndHeader, which
                        // removes sorts and header filters that target report columns.
                        ClearReportSortAndHeader();
                    }

                    if (mControl.RCost.Visibility != tmp_Visibility)
                    {
                        mControl.RCost.Visibility = tmp_Visibility;
                    }
                    if (mControl.RClick.Visibility != tmp_Visibility)
                    {
                        mControl.RClick.Visibility = tmp_Visibility;
                    }
                    if (mControl.RImpression.Visibility != tmp_Visibility)
                    {
                        mControl.RImpression.Visibility = tmp_Visibility;
                    }
                    if (mControl.RCtr.Visibility != tmp_Visibility)
                    {
                        mControl.RCtr.Visibility = tmp_Visibility;
                    }
                    if (mControl.RCpc.Visibility != tmp_Visibility)
                    {
                        mControl.RCpc.Visibility = tmp_Visibility;
                    }
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清理报表的排序条件和报表头部过滤条件
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                // Removes sort entries whose ColumnName is a report column. If none remain, both
                // the current and user sort go back to DefaultSort. For example, a single
                // descending sort on a report column leaves an empty list, so the default sort is
                // restored and DelayDisplayCenter's sort comparison then uses it.
                if (mCurrentSort != null)
                {
                    mCurrentSort.RemoveAll(s => DataGridConfig.MobileShortSublinks.ReportColumns.Contains(s.ColumnName));
                }
                if (mCurrentSort == null || mCurrentSort.Count == 0)
                {
                    mCurrentSort = DataGridConfig.MobileShortSublinks.DefaultSort;
                    mUserSort = mCurrentSort;
                }

                // Header searches are closed one report column at a time, and only for columns
                // that currently have an entry in the MobileShortSublinks header search
                // dictionary.
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.MobileShortSublinks)
                    && FilterManager.MainFilter.HeaderSearch[EDataType.MobileShortSublinks] != null)
                {
                    foreach (String tmp_ColumnName in DataGridConfig.MobileShortSublinks.ReportColumns)
                    {
                        if (FilterManager.MainFilter.HeaderSearch[EDataType.MobileShortSublinks].ContainsKey(tmp_ColumnName))
                        {
                            FilterManager.CloseHeaderSearch(EDataType.MobileShortSublinks, tmp_ColumnName);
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
        /// 调整左侧分组条距离
        /// </summary>
        public void SetGridSpaceWidth(Double aWidth)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(mControl, () =>
                {

                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 中间右键菜单事件

        private void Command_ShowAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Hotkey commands call the action helper directly instead of passing through the menu
        /// handlers, and log any failure themselves.
        /// </summary>
        private void Command_Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mActionHelper.DirectCopy();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Command_Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mActionHelper.DirectCut();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Command_Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mActionHelper.DirectDelete();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Command_Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mActionHelper.DirectPaste();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Command_Restore_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                mActionHelper.Restore();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Command_SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SelectAll();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }


        /// <summary>
        /// Sets the tri-state select-all box through InvokeHelper.Invoke; a null value shows the
        /// indeterminate state. Nothing is set while mControl is null.
        /// </summary>
        private void SetSelectAllCheck(Boolean? value)
        {
            if (mControl != null)
            {
                InvokeHelper.Invoke(mControl, () =>
                {
                    // Setting IsChecked raises Checked or Unchecked synchronously; the flag stays
                    // true across the assignment so those handlers return immediately instead of
                    // running SelectAll or UnselectAll again.
                    mIsSettingSelectAll = true;
                    mControl.SelectAllCheck.IsChecked = value;
                    mIsSettingSelectAll = false;
                }, DispatcherPriority.Normal);
            }
        }

        #endregion
        #region Grid方法

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAll()
        {
            try
            {
                // Returns when the call comes from SetSelectAllCheck's own change of the checkbox.
                if (mIsSettingSelectAll)
                {
                    return;
                }
                // BindingComplate is read before selecting. If binding was still running at that
                // point, the checkbox is set to indeterminate instead of checked.
                Boolean tmp_BindingComplate = mGridHelper.BindingComplate;

                // The selection is rebuilt from scratch: it is cleared, then every uuid from
                // ToGetIndexAll is selected one by one. A null or empty index leaves nothing
                // selected. The rows are then refreshed and the edit panel reloaded for the
                // current key.
                mGridHelper.ToClearSelect();
                List<Int64> tmp_AllUuids = mGridHelper.ToGetIndexAll();
                if (tmp_AllUuids!=null&&tmp_AllUuids.Count>0)
                {
                    foreach (Int64 uuid in tmp_AllUuids)
                    {
                        mGridHelper.ToSetSelect(uuid);
                    }
                }
                mGridHelper.ToBindingDataUpdate(mCurrentKey);
                mEditHelper.ToLoadData(mCurrentKey);

                if (tmp_BindingComplate)
                {
                    SetSelectAllCheck(true);
                }
                else
                {
                    SetSelectAllCheck(null);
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
        private void UnselectAll()
        {
            try
            {
                if (mIsSettingSelectAll)
                {
                    return;
                }
                // Does nothing when no row is selected, so unchecking with an empty selection
                // triggers no refresh and leaves the checkbox as it is.
                Int32 tmp_SelectCount = mGridHelper.ToGetSelectCount();
                if (tmp_SelectCount != 0)
                {
                    mGridHelper.ToClearSelect();
                    mGridHelper.ToBindingDataUpdate(mCurrentKey);
                    mEditHelper.ToLoadData(mCurrentKey);

                    SetSelectAllCheck(false);
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 顶部查询

        /// <summary>
        /// 清空
        /// </summary>
        private void FilterClear()
        {
            // Each filter closer changes FilterManager state first and then asks MainManager to
            // redisplay the current key, so the grid picks up the new conditions.
            FilterManager.CloseAll(EDataType.MobileShortSublinks);
            MainManager.ToDisplayCenter(mCurrentKey);
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void FilterHeaderClose(String aName)
        {
            FilterManager.CloseHeaderSearch(EDataType.MobileShortSublinks, aName);
            MainManager.ToDisplayCenter(mCurrentKey);
        }



        private void FilterTextClose()
        {
            FilterManager.CloseTextSearch(EDataType.MobileShortSublinks);
            MainManager.ToDisplayCenter(mCurrentKey);
        }

        private void FilterTemplateClose()
        {
            FilterManager.CloseTemplateSearch(EDataType.MobileShortSublinks);
            MainManager.ToDisplayCenter(mCurrentKey);
        }

        /// <summary>
        /// 筛选
        /// </summary>
        private void FilterSure(String aColumnName, FilterSign aSign, List<FilterItem> aItems, FilterEnum aFilterType, String aDisplayName)
        {
            // Converts the popup's output into one header search item. Items with a null Value are
            // skipped, so ValueList and TextList stay parallel: three items with one null value
            // yield two entries in each list. Text is converted with ToString, so a kept item
            // needs a non-null Text.
            List<CommonControlItem> tmp_ControlItems = HeaderSearchFilterConvert.HeaderItemToControlItem(aItems);

            ESqlSearchSign tmp_SearchSign = HeaderSearchFilterConvert.HeaderSignToSearchSign(aSign);

            MHeaderSearchItem tmp_SearchItem = new MHeaderSearchItem();

            // Union and report columns get an empty TableName and every other column the
            // JW_MobileShortSublinks table, the same rule OnGridSortBindingDataIndex applies to
            // sorts.
            if (DataGridConfig.MobileShortSublinks.UnionColumns.Contains(aColumnName)
                || DataGridConfig.MobileShortSublinks.ReportColumns.Contains(aColumnName))
            {
                tmp_SearchItem.TableName = String.Empty;
            }
            else
            {
                tmp_SearchItem.TableName = JW_MobileShortSublinks.TableName;
            }
            tmp_SearchItem.SearchName = aColumnName;
            tmp_SearchItem.SearchType = EDataType.MobileShortSublinks;
            tmp_SearchItem.SearchSign = tmp_SearchSign;
            tmp_SearchItem.ValueList = new List<Object>();
            tmp_SearchItem.TextList = new List<String>();

            foreach (CommonControlItem tmp_Item in tmp_ControlItems)
            {
                if (tmp_Item != null)
                {
                    if (tmp_Item.Value != null)
                    {
                        tmp_SearchItem.ValueList.Add(tmp_Item.Value);
                        tmp_SearchItem.TextList.Add(tmp_Item.Text.ToString());
                    }
                }
            }

            String tmp_Name = String.Empty;

            // Picks the display label from the sign. Contain and NotContain use the first text;
            // BetweenAnd needs at least two values and uses the first two; every other sign joins
            // all texts with the localized comma and adds the sign's attached text. With too few
            // values the label stays empty, as when BetweenAnd receives only one value.
            switch (tmp_SearchSign)
            {
                case ESqlSearchSign.Contain:
                    if (tmp_SearchItem.ValueList.Count >= 1)
                    {
                        tmp_Name = String.Format(Pro.Language.Center.Containing2, aDisplayName, tmp_SearchItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.NotContain:
                    if (tmp_SearchItem.ValueList.Count >= 1)
                    {
                        tmp_Name = String.Format(Pro.Language.Center.Does_not_contain, aDisplayName, tmp_SearchItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.BetweenAnd:
                    if (tmp_SearchItem.ValueList.Count > 1)
                    {
                        tmp_Name = String.Format(Pro.Language.Center.Between, aDisplayName, tmp_SearchItem.TextList[0], tmp_SearchItem.TextList[1]);
                    }
                    break;
                default:
                    if (tmp_SearchItem.ValueList.Count > 0)
                    {
                        String tmp_Texts = String.Join(Pro.Language.Center.Comma, tmp_SearchItem.TextList.ToArray());
                        tmp_Name = String.Format(Pro.Language.Center.Filtration, aDisplayName, tmp_SearchSign.GetAttachBinderData(), tmp_Texts);
                    }
                    break;
            }

            // The header search holds the single item and uses the column name as its Uuid.
            // FilterManager stores it under that column name, and the current key is then
            // redisplayed.
            MHeaderSearch tmp_HeaderSearch = new MHeaderSearch();
            {
                tmp_HeaderSearch = new MHeaderSearch();
                tmp_HeaderSearch.Name = tmp_Name;
                tmp_HeaderSearch.SearchItems = new List<MHeaderSearchItem> { tmp_SearchItem };
                tmp_HeaderSearch.Uuid = aColumnName;
            }

            FilterManager.SetHeaderSearch(EDataType.MobileShortSublinks, tmp_HeaderSearch, aColumnName, tmp_Name);
            MainManager.ToDisplayCenter(mCurrentKey);
        }

        #endregion

        #region 顶部文本查询

        private void TextBox_Search_Search(object sender, RoutedEventArgs e)
        {
            try
            {
                // The exact-match flag follows the text box's IsExact setting.
                Boolean tmp_IsExact;
                if (mControl.TextBox_Search.IsExact)
                {
                    tmp_IsExact = true;
                }
                else
                {
                    tmp_IsExact = false;
                }
                // Non-empty lines set the text search; a null or empty line list closes it, so
                // clearing the box and searching removes the text filter.
                List<String> tmp_Lines = mControl.TextBox_Search.GetLines();
                if (tmp_Lines != null && tmp_Lines.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.MobileShortSublinks, tmp_Lines, tmp_IsExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.MobileShortSublinks);
                }
                // Redisplay happens only when a key is current; before the first display the
                // filter is stored in FilterManager but nothing reloads.
                DBKey tmp_Key = GetKey();
                if (tmp_Key != null)
                {
                    MainManager.ToDisplayCenter(tmp_Key);
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 高级查询

        /// <summary>
        /// 高级查询
        /// </summary>
        private void ComboBox_Search_SelectionChanged(CommonControlItem aItem)
        {
            try
            {
                // Hands the current key, the selected combo item and the data type to
                // AdvancedSearchTool; any failure is logged with the advanced query message.
                AdvancedSearchTool.SetAdvancedSearch(mCurrentKey, mTemplateSearchAdd, aItem, EDataType.MobileShortSublinks);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(Pro.Language.Center.Advanced_query_extension_FAIL, ex);
            }
        }

        #endregion

        #region 中间Grid事件



        /// <summary>
        /// 清理编辑器
        /// </summary>
        private void OnGridClearMateInfo()
        {
            // Runs when the grid helper clears its data: the editor is emptied, both counts show
            // zero and the select-all box is unchecked.
            try
            {
                mEditHelper.ToLoadData(null);
                SetRecordCount(0, 0);

                SetSelectAllCheck(false);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 拷贝对象
        /// </summary>
        private void OnGridCopyItem(object aTarget, object aSource)
        {
            try
            {
                // Copies the source row into the target row. Both must be MMobileShortSublinks;
                // otherwise the as-cast yields null and the resulting exception is logged.
                MMobileShortSublinks tmp_Target = aTarget as MMobileShortSublinks;
                MMobileShortSublinks tmp_Source = aSource as MMobileShortSublinks;
                tmp_Target.Copy(tmp_Source);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }


        /// <summary>
        /// 定位左侧树
        /// </summary>
        private void OnGridDoubleClick(object aItem)
        {
            // Double-clicking a row asks MainManager to select the tree item for the row's
            // GroupUUID; items that are not MMobileShortSublinks are ignored.
            try
            {
                MMobileShortSublinks tmp_Item = aItem as MMobileShortSublinks;
                if (tmp_Item != null)
                {
                    MainManager.ToSelectTreeItem(tmp_Item.GroupUUID);
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 编辑器启动
        /// </summary>
        private void OnGridEditorLoad()
        {
            LoadEditData();
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private List<Object> OnGridLoadData(DBKey aKey, List<Int64> aUuids, SqlColumn[] aColumns)
        {
            // Rows are loaded through BMobileShortSublinks with the static mRecordReportFilter,
            // which DelayDisplayCenter copies from FilterManager before each load decision.
            return BMobileShortSublinks.GridLoadData(aKey, aUuids, mRecordReportFilter, aColumns);
        }

        /// <summary>
        /// Grid回调数据
        /// </summary>
        private void OnGridSelectCountChanged(Int32 aSelectCount, Int32 aRecordCount)
        {
            try
            {
                SetRecordCount(aSelectCount, aRecordCount);

                // Maps the counts to the checkbox state: no records or no selection gives
                // unchecked, all records selected gives checked, and anything else gives
                // indeterminate. For example, 3 selected out of 10 shows the indeterminate state.
                if (aRecordCount == 0 || aSelectCount == 0)
                {
                    SetSelectAllCheck(false);
                }
                else if (aSelectCount == aRecordCount)
                {
                    SetSelectAllCheck(true);
                }
                else
                {
                    SetSelectAllCheck(null);
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 查询分页单条数据SQL命令
        /// </summary>
        private DbCommand OnGridSelectIndexCommand(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aColumn)
        {
            // Builds the index query through BMobileShortSublinks with the same static report
            // filter that row loading uses.
            return BMobileShortSublinks.GridSelectIndexCommand(aKey, mRecordReportFilter, aWheres, aSorts, aColumn);
        }

        /// <summary>
        /// Grid选择
        /// </summary>
        private void OnGridSetSelectValue(Object aItem, Boolean aSelected)
        {
            // Writes the selection flag onto the row object's ProSelected; a row that is not
            // MMobileShortSublinks raises an exception, which is logged.
            try
            {
                (aItem as MMobileShortSublinks).ProSelected = aSelected;
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 排序事件
        /// </summary>
        private void OnGridSortBindingDataIndex(String aColumnName, ListSortDirection? aDirection)
        {

            try
            {
                // An empty column name or a cleared direction restores DefaultSort. Otherwise the
                // direction becomes Asc or Desc, with Asc as the starting value.
                if (String.IsNullOrEmpty(aColumnName) || !aDirection.HasValue)
                {
                    mUserSort = DataGridConfig.MobileShortSublinks.DefaultSort;
                }
                else
                {
                    mUserSort = new List<SqlSort>();
                    ESqlOrder tmp_Order = ESqlOrder.Asc;
                    switch (aDirection.Value)
                    {
                        case ListSortDirection.Ascending:
                            tmp_Order = ESqlOrder.Asc;
                            break;
                        case ListSortDirection.Descending:
                            tmp_Order = ESqlOrder.Desc;
                            break;
                    }
                    // The Sort column expands into two sorts on the JW_MobileShortSublinks table,
                    // Code then Uuid, with the same direction. A descending click therefore yields
                    // Code Desc followed by Uuid Desc.
                    if (aColumnName == "Sort")
                    {
                        SqlSort tmp_CodeSort = new SqlSort();
                        tmp_CodeSort.ColumnName = "Code";
                        tmp_CodeSort.Order = tmp_Order;
                        tmp_CodeSort.TableName = JW_MobileShortSublinks.TableName;
                        mUserSort.Add(tmp_CodeSort);
                        {
                            SqlSort tmp_UuidSort = new SqlSort();
                            tmp_UuidSort.ColumnName = "Uuid";
                            tmp_UuidSort.Order = tmp_Order;
                            tmp_UuidSort.TableName = JW_MobileShortSublinks.TableName;
                            mUserSort.Add(tmp_UuidSort);
                        }
                    }
                    else
                    {
                        SqlSort tmp_Sort = new SqlSort();
                        tmp_Sort.ColumnName = aColumnName;
                        tmp_Sort.Order = tmp_Order;
                        // Union and report columns carry an empty TableName, matching FilterSure's
                        // rule for header searches.
                        if (DataGridConfig.MobileShortSublinks.UnionColumns.Contains(aColumnName) || DataGridConfig.MobileShortSublinks.ReportColumns.Contains(aColumnName))
                        {
                            tmp_Sort.TableName = String.Empty;
                        }
                        else
                        {
                            tmp_Sort.TableName = JW_MobileShortSublinks.TableName;
                        }
                        mUserSort.Add(tmp_Sort);
                    }
                }
                // The new sort is not applied here; the queued display compares mUserSort with
                // mCurrentSort, and that difference triggers the full reload.
                ToDisplayCenter(mCurrentKey);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新Grid
        /// </summary>
        private void OnGridUpdateEditData()
        {
            try
            {
                // The editor is cleared only when no row is selected; with a selection the editor
                // keeps its current content.
                if (mGridHelper.ToGetSelectCount() == 0)
                {
                    mEditHelper.ToLoadData(null);
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }

        }

        /// <summary>
        /// 更新显示数量
        /// </summary>
        private void OnGridUpdateRecordCount()
        {
            try
            {
                // Both counts are read from the grid helper and shown through SetRecordCount.
                SetRecordCount(mGridHelper.ToGetSelectCount(), mGridHelper.ToGetIndexCount());
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void LoadEditData()
        {
            try
            {
                mEditHelper.ToLoadData(mCurrentKey);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        //菜单重调方法
        #region ToCopy调用方法
        private void ToCopy()
        {
            // The To* methods forward to the action helper, or to SelectAll for ToSelectAll, and
            // log their own failures; ToUpload passes false to DirectUpload.
            try
            {
                mActionHelper.DirectCopy();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
        private void ToCut()
        {
            try
            {
                mActionHelper.DirectCut();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }
        #region ToDelete调用方法
        private void ToDelete()
        {
            try
            {
                mActionHelper.DirectDelete();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
        private void ToDeleteReAdd()
        {
            try
            {
                mActionHelper.DirectDeleteReAdd();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }
        #region ToPaste调用方法
        private void ToPaste()
        {
            try
            {
                mActionHelper.DirectPaste();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
        private void ToRestore()
        {
            try
            {
                mActionHelper.Restore();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }
        private void ToSelectAll()
        {
            try
            {
                SelectAll();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }
        #region ToExport调用方法
        private void ToExport()
        {
            try
            {
                mActionHelper.DirectExport();
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
        private void ToUpload()
        {
            try
            {
                mActionHelper.DirectUpload(false);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Button_Column_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collects only columns whose header is a string that is non-blank after trimming;
                // columns with any other header type are left out of the dialog.
                Int32 tmp_Count = 0;
                List<ColumnItem> tmp_ColumnItems = new List<ColumnItem>();
                foreach (DataGridColumn value in mControl.CenterMobileShortSublinksGrid.Columns)
                {
                    #region 配置
                    ++tmp_Count;
                    if (value.Header.GetType() == typeof(string))
                    {
                        String header = value.Header.ToString().Trim();
                        if (!String.IsNullOrEmpty(header))
                        {
                            ColumnItem model = new ColumnItem
                            {
                                IsShow = value.Visibility == Visibility.Visible ? true : false,
                                CanEdit = ExColumn.GetVisible(value),
                                ColumnName = value.SortMemberPath,
                                DisplayName = header,
                                ColumnWidth = value.ActualWidth,
                                Column = value,
                                Index = value.DisplayIndex
                            };

                            tmp_ColumnItems.Add(model);
                        }
                    }
                    #endregion
                }


                // Items are sorted by DisplayIndex, and only those where ExColumn.GetVisible is
                // true, stored as CanEdit, are offered for editing.
                List<ColumnItem> tmp_OrderedItems = tmp_ColumnItems
                                        .OrderBy(m => m.Index)
                                        .ToList();

                ObservableCollection<ColumnItem> tmp_EditItems = new ObservableCollection<ColumnItem>();

                foreach (ColumnItem item in tmp_OrderedItems)
                {
                    if (item.CanEdit)
                    {
                        tmp_EditItems.Add(item);
                    }
                }


                // The dialog receives the collection by ref and edits the ColumnItem objects in
                // it; their changes are applied to the real columns only after it returns true.
                SystemColumnOption tmp_ColumnOption = new SystemColumnOption(ref tmp_EditItems);
                tmp_ColumnOption.Owner = System.Windows.Application.Current.MainWindow;
                tmp_ColumnOption.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // ShowDialog returns a nullable bool, which the cast turns into the decision
                // whether to apply the edited items.
                if ((Boolean)tmp_ColumnOption.ShowDialog())
                {
                    List<ColumnItemParameter> columnItemParameterList = new List<ColumnItemParameter>();
                    foreach (ColumnItem item in tmp_EditItems)
                    {
                        item.Column.Visibility = item.IsShow == true ? Visibility.Visible : Visibility.Collapsed;
                        // The display index written to the column and the one saved are both Index
                        // + 2: an item edited to Index 3 becomes display index 5 and is saved as
                        // 5. LoadColumnConfig applies the saved DisplayIndex unchanged.
                        item.Column.DisplayIndex = item.Index + 2;
                        item.Column.Width = item.ColumnWidth;
                        item.Column.Header = item.DisplayName;

                        ColumnItemParameter tmp_Parameter = new ColumnItemParameter();
                        {
                            tmp_Parameter.IsShow = item.IsShow;
                            tmp_Parameter.DisplayIndex = item.Index + 2;
                            tmp_Parameter.ColumnWidth = item.ColumnWidth;
                            tmp_Parameter.DisplayName = item.DisplayName;
                        }
                        columnItemParameterList.Add(tmp_Parameter);
                    }
                    // The layout is saved only when the dialog's IsSaveLine is set; otherwise the
                    // edit applies to the current grid only.
                    if (tmp_ColumnOption.IsSaveLine)
                    {
                        SaveColumnConfig(columnItemParameterList);
                    }
                }
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(Pro.Language.Center.Setting_column_header_failure, ex);
            }
        }

        /// <summary>
        /// 保存列头设置
        /// </summary>
        private void SaveColumnConfig(List<ColumnItemParameter> aParameters)
        {
            try
            {
                // The parameters are serialized to JSON and written through a GridHeaderManager
                // for MobileShortSublinks; LoadColumnConfig reads them back through the same
                // manager type.
                String tmp_Json = JsonHelper.SerializeObject(aParameters);
                GridHeaderManager tmp_HeaderManager = new GridHeaderManager(EDataType.MobileShortSublinks);
                tmp_HeaderManager.Write(tmp_Json);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(Pro.Language.Center.Save_ERP_failure, ex);
            }
        }

        /// <summary>
        /// 加载列配置
        /// </summary>
        private void LoadColumnConfig()
        {
            try
            {
                // Called once from InitControl, after the grid helper is initialized, to restore a
                // saved layout.
                GridHeaderManager tmp_HeaderManager = new GridHeaderManager(EDataType.MobileShortSublinks);
                if (tmp_HeaderManager != null)
                {
                    List<ColumnItemParameter> tmp_Parameters = tmp_HeaderManager.Read();
                    if (tmp_Parameters != null && tmp_Parameters.Count > 0)
                    {
                        List<DataGridColumn> tmp_Columns = mControl.CenterMobileShortSublinksGrid.Columns.ToList();
                        foreach (ColumnItemParameter item in tmp_Parameters)
                        {
                            // Saved entries are matched to columns by header text equal to
                            // DisplayName. Entries without a match are skipped, and columns
                            // without an entry keep their defined layout.
                            DataGridColumn column = tmp_Columns.Find(p => p.Header.ToString().Equals(item.DisplayName));
                            if (column != null)
                            {
                                column.Visibility = item.IsShow == true ? Visibility.Visible : Visibility.Collapsed;
                                column.DisplayIndex = item.DisplayIndex;
                                column.Width = item.ColumnWidth;
                                column.Header = item.DisplayName;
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

        #endregion

        /// <summary>
        /// 设置记录数量
        /// </summary>
        internal void SetRecordCount(Int32 aSelectCount, Int32 aRecordCount)
        {
            try
            {
                // InvokeHelper.Invoke writes both counts as strings onto the view's RecordCount
                // element at Normal priority.
                InvokeHelper.Invoke(mControl, () =>
                {
                    mControl.RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                    mControl.RecordCount.RecordCountTextStr = aRecordCount.ToString();
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                 EditorLogger.Logger.Print.Error(ex);
            }
        }
    }
}
