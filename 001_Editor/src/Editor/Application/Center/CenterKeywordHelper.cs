/*
 * Drives the keyword grid panel. It connects the panel's grid, action, edit and duplicate-keyword
 * filter helpers, its context menu, its hotkeys and its column header filter popups to keyword
 * business calls. Display requests from ToDisplayCenter, ToClearDisplayCenter and sort changes are
 * queued on m_lifoTask, whose callback is LifoTask. LifoTask compares the requested key, report
 * filter, sort list and filter SQL with the values it recorded last time, then chooses either a
 * full index reload or a lighter binding update. The recorded state (m_pDBKey, the static
 * mRecordReportFilter, m_RecordSorts and m_RecordWhere) is what the grid's load and index-command
 * callbacks, the duplicate deletion and the searches read. The constructor runs Init, which
 * creates every helper and m_lifoTask, so all other members depend on Init having got that far.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Editor.Application.AppSystem;
using Editor.Application.Center.Convert;
using Editor.Application.Command;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Logging;
using Editor.Application.ExControls.UserControls.Filter;
using Editor.Application.Manager;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Search;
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
using Editor.Domain.Setting;
using Pro.Common;
using Pro.ExControls.AttachedProperty;
using Pro.ExControls.UserControls.Filter;
using Pro.ExControls.Windows;

#endregion

namespace Editor.Application.Center
{
    /// <summary>
    /// One instance serves one CenterKeyword panel. Its fields are per instance, except
    /// mRecordReportFilter, which is static and so shared by every instance and readable from
    /// outside through its public access.
    /// </summary>
    public class CenterKeywordHelper
    {
        #region 对象

        /// <summary>
        ///     表格
        /// </summary>
        private DataGridHelper _dataGridKeyword;

        /// <summary>
        ///     操作区域
        /// </summary>
        private KeywordActionHelper _keywordAction;

        /// <summary>
        ///     编辑区域
        /// </summary>
        private KeywordEditHelper _keywordEdit;

        /// <summary>
        ///     关键词中心控件
        /// </summary>
        private CenterKeyword _keywordPanel;

        /// <summary>
        ///     重复关键词过滤模块
        /// </summary>
        private DelReportKeywordFilterHelper _reptKeywordFilter;

        /// <summary>
        ///     模板搜索模块
        /// </summary>
        private TemplateSearchAdd _templateSearchAdd;

        /// <summary>
        /// A single popup instance serves every column header filter. CM_Check_Click reconfigures
        /// it for each column. Its FilterSignSource and FilterItemSource are replaced only by the
        /// cases that set them, so a numeric or date case keeps whatever sources an earlier text or
        /// enum column left behind.
        /// </summary>
        private PopupFilter m_PopupFilter = new PopupFilter();

        /// <summary>
        ///     排序设置
        /// </summary>
        private List<SqlSort> m_Sorts = DataGridConfig.Keyword.DefaultSort;

        /// <summary>
        ///     当前Key（显示数据）
        /// </summary>
        private DBKey m_pDBKey;

        /// <summary>
        ///     当前过滤条件（显示数据）
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();

        /// <summary>
        ///     当前排序数值（显示数据）
        /// </summary>
        private List<SqlSort> m_RecordSorts = DataGridConfig.Keyword.DefaultSort;

        /// <summary>
        ///     当前语句条件（显示数据）
        /// </summary>
        private List<SqlWhere> m_RecordWhere;

        /// <summary>
        ///     改变数据（设置使内容重构）
        /// </summary>
        private bool m_bNeedReload;

        /// <summary>
        ///     定时器
        /// </summary>
        private LIFOTaskTimer m_lifoTask;

        /// <summary>
        ///     快捷键命令
        /// </summary>
        private RoutedCommand m_AddCommand = new RoutedCommand();

        /// <summary>
        /// Each RoutedCommand here only identifies one action. Init attaches it to a panel
        /// CommandBinding and KeyBinding only when HotkeyManager returns a hotkey for that action,
        /// so an action with no configured hotkey has no key gesture from this class.
        /// </summary>
        private RoutedCommand m_CopyCommand = new RoutedCommand();

        private RoutedCommand m_CutCommand = new RoutedCommand();

        private RoutedCommand m_DeleteCommand = new RoutedCommand();

        private RoutedCommand m_PasteCommand = new RoutedCommand();

        private RoutedCommand m_RestoreCommand = new RoutedCommand();

        private RoutedCommand m_SelectALLCommand = new RoutedCommand();

        /// <summary>
        ///     正在设置全选框状态
        /// </summary>
        private bool m_bSettingSelectAll;

        #endregion

        /// <summary>
        ///     构造
        /// </summary>
        /// <param name="aControl"></param>
        public CenterKeywordHelper(CenterKeyword aControl)
        {
            // The panel must be stored before Init runs, because every step of Init reads controls
            // from _keywordPanel.
            _keywordPanel = aControl;
            // Init catches and logs its own exceptions. A failure part way through leaves later
            // fields null while the constructor still returns normally, and later calls on those
            // null helpers then fail inside their own try blocks.
            Init();
        }
        #region 控件

        /// <summary>
        ///     初始化
        /// </summary>
        private void Init()
        {
            // All setup runs in one try block. If an early step throws, every later step is
            // skipped, including the grid callbacks, the filter label events, the menu handlers,
            // the hotkeys and the helper delegates.
            try
            {
                #region 基础设置

                //设置冻结列
                _keywordPanel.CenterKeywordGrid.FrozenColumnCount = 5;
                // This caps the width of each frozen column. With FrozenColumnCount set to 5, the
                // loop visits Columns[0] through Columns[4], so the grid must declare at least
                // five columns, or the indexer throws and the rest of Init is skipped.
                for (var i = 0; i < _keywordPanel.CenterKeywordGrid.FrozenColumnCount; i++)
                {
                    _keywordPanel.CenterKeywordGrid.Columns[i].MaxWidth = 600;
                }

                //控制线程
                m_lifoTask = new LIFOTaskTimer(LifoTask);

                #endregion

                #region 价格/宝贝

                //操作面板
                //编辑面板
                _keywordAction = new KeywordActionHelper(_keywordPanel.ActionPanel_Keyword);
                // The edit and action helpers get their selection and key delegates near the end
                // of Init. Those delegates read _dataGridKeyword and m_pDBKey when they are
                // called, not at this point.
                _keywordEdit = new KeywordEditHelper(_keywordPanel.Edit_Keyword);
                
                //表格
                _dataGridKeyword = new DataGridHelper(_keywordPanel, _keywordPanel.CenterKeywordGrid,
                    _keywordPanel.MyScrollBar, _keywordPanel.BusySign);

                //表格过滤
                _reptKeywordFilter = new DelReportKeywordFilterHelper(_keywordPanel.DelKeywordFilter);

                //表格全选设置

       
                _keywordPanel.SelectAllCheck.Checked += CheckAllTrue;
                // Checked and Unchecked fire for user clicks and also when SetSelectAllChecked
                // changes the box in code. The m_bSettingSelectAll flag lets SelectAllTrue and
                // SelectAllFalse tell the two apart, so setting the box from grid counts does not
                // reselect rows.
                _keywordPanel.SelectAllCheck.Unchecked += CheckAllFalse;

                //表格值变换
                _dataGridKeyword.GridCopyItem = GridCopyItem;
                // The grid helper calls back through these delegates for row copying, double-click
                // navigation, editor loading, row data, selection counts, index queries, selection
                // flags, header sorting, edit refresh, record counts and clearing. Each one is a
                // method of this class shown further down.
                _dataGridKeyword.GridDoubleClick = GridDoubleClick;
                _dataGridKeyword.GridEditorLoad = GridEditorLoad;
                _dataGridKeyword.GridLoadData = GridLoadData;
                _dataGridKeyword.GridSelectCountChanged = GridSelectCountChanged;
                _dataGridKeyword.GridSelectIndexCommand = GridSelectIndexCommand;
                _dataGridKeyword.GridSetSelectValue = GridSetSelectValue;
                _dataGridKeyword.GridSortBindingDataIndex = GridSortBindingDataIndex;
                _dataGridKeyword.GridUpdateEditData = GridUpdateEditData;
                _dataGridKeyword.GridUpdateRecordCount = GridUpdateRecordCount;
                // GridClearMateInfo resets the editor, the record counts and the select-all box
                // together.
                _dataGridKeyword.GridClearMateInfo = GridClearMateInfo;

                //默认排序
                _dataGridKeyword.DefaultSorts = m_RecordSorts;

                //显示列
                _dataGridKeyword.ShowColumns = DataGridConfig.Keyword.GridShowColumns.ToArray();

                //唯一列
                _dataGridKeyword.IndexColumn = DataGridConfig.Keyword.IndexColumn;

                //控件初始化
                _dataGridKeyword.InitControl();

                #endregion

                #region 搜索控制

                // Each filter label close event removes one kind of keyword filter from
                // FilterManager and then asks MainManager to redisplay with the current key. The
                // clear event removes all of them at once.
                _keywordPanel.Filter_LabelControl.FilterClearEvent += FilterClear_Event;
                _keywordPanel.Filter_LabelControl.FilterHeaderCloseEvent += FilterControl_FilterHeaderCloseEvent;
                _keywordPanel.Filter_LabelControl.FilterTextCloseEvent += FilterControl_FilterTextCloseEvent;
                _keywordPanel.Filter_LabelControl.FilterSeniorTemplateCloseEvent += FilterControl_FilterSeniorTemplateCloseEvent;
                _keywordPanel.Filter_LabelControl.FilterTemplateCloseEvent += FilterControl_FilterTemplateCloseEvent;

                // The handler is registered on the grid itself, so it receives the bubbling
                // Checked event of every ToggleButton inside the grid, not only the header
                // buttons. CM_Check_Click keeps only the header toggle.
                _keywordPanel.CenterKeywordGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(CM_Check_Click));

                #endregion

                #region 搜索控件

                //关键词搜索
                _keywordPanel.TextBox_Search.Search += Keyword_Search_Click;

                //过滤删除重复关键词
                _keywordPanel.FilterDelKeyword.Click += FilterDelKeyword_Click;

                // The advanced search combo is filled from KeywordSearchSource. Picking an entry
                // goes to AdvancedSearch_SelectionChanged, which passes the current key and the
                // keyword data type on.
                _keywordPanel.comboBox_Search.InitControl(CommonDataSource.KeywordSearchSource);
                _keywordPanel.comboBox_Search.SelectionChanged = AdvancedSearch_SelectionChanged;

                // The toolbar column button and the header context-menu entry both open the same
                // column dialog through column_Config_Click.
                _keywordPanel.Button_Column.Click += column_Config_Click;

                #endregion

                #region 右键菜单

                _keywordPanel.Menu_Copy.Click += KeyWordCopy_Click;
                _keywordPanel.Menu_Cut.Click += KeyWordCut_Click;
                _keywordPanel.Menu_Paste.Click += KeyWordPaste_Click;
                _keywordPanel.Menu_Delete.Click += Delete_Click;
                _keywordPanel.Menu_DeleteReAdd.Click += DeleteReAdd_Click;
                _keywordPanel.Menu_Restore.Click += Restore_Click;
                _keywordPanel.Menu_Upload.Click += Upload_Click;
                _keywordPanel.Menu_Export.Click += Export_Click;
                _keywordPanel.Menu_SelectAll.Click += Menu_SelectALL_Click;
                _keywordPanel.Menu_LookingRank.Click += Menu_SearchRank_Click;
                _keywordPanel.Menu_QueryPrice.Click += QueryPrice_Click;
                _keywordPanel.h_Column_Config.Click += column_Config_Click;
                // The saved column layout is applied once, after the grid helper's InitControl has
                // run. Changes made later in the column dialog are applied directly by
                // column_Config_Click.
                SetHeaderCloumn();

                #endregion

                #region 快捷键

                // The seven hotkey blocks follow one pattern: look up the configured hotkey, and
                // only when one exists, bind the command, its Executed handler, the key and the
                // modifiers. When HotkeyManager returns null, this code leaves that panel binding
                // untouched.
                var hotkey = HotkeyManager.GetHotkey(DictionaryKeys.DLHT_KEY_WORD_SELECTALL);
                if (hotkey != null)
                {
                    _keywordPanel.CommandBinding_SelectAll.Command = m_SelectALLCommand;
                    _keywordPanel.CommandBinding_SelectAll.Executed += DoSelectALLCommand;
                    _keywordPanel.KeyBinding_SelectAll.Key = hotkey.Key;
                    _keywordPanel.KeyBinding_SelectAll.Modifiers = hotkey.Modifier;
                    _keywordPanel.KeyBinding_SelectAll.Command = _keywordPanel.CommandBinding_SelectAll.Command;
                }
                hotkey = HotkeyManager.GetHotkey(DictionaryKeys.DLHT_KEY_WORD_ADD);
                if (hotkey != null)
                {
                    // The panel's Redo binding pair carries the add command, and the Undo pair
                    // further down carries restore. The binding names are the panel's;
                    // DoAddCommand and DoRestoreCommand are what actually run.
                    _keywordPanel.CommandBinding_Redo.Command = m_AddCommand;
                    _keywordPanel.CommandBinding_Redo.Executed += DoAddCommand;
                    _keywordPanel.KeyBinding_Redo.Key = hotkey.Key;
                    _keywordPanel.KeyBinding_Redo.Modifiers = hotkey.Modifier;
                    _keywordPanel.KeyBinding_Redo.Command = _keywordPanel.CommandBinding_Redo.Command;
                }
                hotkey = HotkeyManager.GetHotkey(DictionaryKeys.DLHT_KEY_WORD_DELETE);
                if (hotkey != null)
                {
                    _keywordPanel.CommandBinding_Delete.Command = m_DeleteCommand;
                    _keywordPanel.CommandBinding_Delete.Executed += DoDeleteCommand;
                    _keywordPanel.KeyBinding_Delete.Key = hotkey.Key;
                    _keywordPanel.KeyBinding_Delete.Modifiers = hotkey.Modifier;
                    _keywordPanel.KeyBinding_Delete.Command = _keywordPanel.CommandBinding_Delete.Command;
                }
                hotkey = HotkeyManager.GetHotkey(DictionaryKeys.DLHT_KEY_WORD_RESTORE);
                if (hotkey != null)
                {
                    _keywordPanel.CommandBinding_Undo.Command = m_RestoreCommand;
                    _keywordPanel.CommandBinding_Undo.Executed += DoRestoreCommand;
                    _keywordPanel.KeyBinding_Undo.Key = hotkey.Key;
                    _keywordPanel.KeyBinding_Undo.Modifiers = hotkey.Modifier;
                    _keywordPanel.KeyBinding_Undo.Command = _keywordPanel.CommandBinding_Undo.Command;
                }
                hotkey = HotkeyManager.GetHotkey(DictionaryKeys.DLHT_KEY_WORD_COPY);
                if (hotkey != null)
                {
                    _keywordPanel.CommandBinding_Copy.Command = m_CopyCommand;
                    _keywordPanel.CommandBinding_Copy.Executed += DoCopyCommand;
                    _keywordPanel.KeyBinding_Copy.Key = hotkey.Key;
                    _keywordPanel.KeyBinding_Copy.Modifiers = hotkey.Modifier;
                    _keywordPanel.KeyBinding_Copy.Command = _keywordPanel.CommandBinding_Copy.Command;
                }
                hotkey = HotkeyManager.GetHotkey(DictionaryKeys.DLHT_KEY_WORD_PASTE);
                if (hotkey != null)
                {
                    _keywordPanel.CommandBinding_Paste.Command = m_PasteCommand;
                    _keywordPanel.CommandBinding_Paste.Executed += DoPasteCommand;
                    _keywordPanel.KeyBinding_Paste.Key = hotkey.Key;
                    _keywordPanel.KeyBinding_Paste.Modifiers = hotkey.Modifier;
                    _keywordPanel.KeyBinding_Paste.Command = _keywordPanel.CommandBinding_Paste.Command;
                }
                hotkey = HotkeyManager.GetHotkey(DictionaryKeys.DLHT_KEY_WORD_CUT);
                if (hotkey != null)
                {
                    _keywordPanel.CommandBinding_Cut.Command = m_CutCommand;
                    _keywordPanel.CommandBinding_Cut.Executed += DoCutCommand;
                    _keywordPanel.KeyBinding_Cut.Key = hotkey.Key;
                    _keywordPanel.KeyBinding_Cut.Modifiers = hotkey.Modifier;
                    _keywordPanel.KeyBinding_Cut.Command = _keywordPanel.CommandBinding_Cut.Command;
                }

                #endregion

                //业务管理
                _keywordEdit.GetSelectedUuid = ReturnUuids;
                // Methods are passed rather than lists, so the helpers read the selection, the
                // full index list and the current key at the moment they act, not the values at
                // start-up.
                _keywordAction.GetSelectedUuid = ReturnUuids;
                _keywordAction.GetAllUuid = ReturnAllUuids;
                _keywordAction.GetKey = ReturnDataKey;

                #region 过滤重复关键词
                // The duplicate-keyword popup is anchored to the right of its trigger button,
                // FilterDelKeyword, with fixed pixel offsets.
                _keywordPanel.pop.PlacementTarget = _keywordPanel.FilterDelKeyword;
                _keywordPanel.pop.Placement = PlacementMode.Right;
                _keywordPanel.pop.HorizontalOffset = -110;
                _keywordPanel.pop.VerticalOffset = 28;
                // CloseFilter only closes the popup. DelFilter runs the confirmed duplicate
                // deletion in reptKeywordFilter_DelFilter.
                _reptKeywordFilter.CloseFilter += reptKeywordFilter_CloseFilter;

                _reptKeywordFilter.DelFilter+= reptKeywordFilter_DelFilter;
                #endregion

                // The log toggle changes only the minimum height of the edit row. Height stays
                // Auto in both states.
                _keywordPanel.Button_BindLog.Unchecked += Log_Unchecked;
                _keywordPanel.Button_BindLog.Checked += Log_Checked;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Log_Checked(object sender, RoutedEventArgs e)
        {
            // A minimum of 32 keeps the edit row from collapsing while the log toggle is checked.
            // Log_Unchecked drops the minimum to 0, so the row can shrink to its content.
            _keywordPanel.RowDefinition_Edit.Height = GridLength.Auto;
            _keywordPanel.RowDefinition_Edit.MinHeight = 32;
        }

        private void Log_Unchecked(object sender, RoutedEventArgs e)
        {
            _keywordPanel.RowDefinition_Edit.Height = GridLength.Auto;
            _keywordPanel.RowDefinition_Edit.MinHeight = 0;
        }

        /// <summary>
        /// Given to the edit and action helpers as GetSelectedUuid. It returns the index values the
        /// grid currently has selected.
        /// </summary>
        private List<long> ReturnUuids()
        {
            return _dataGridKeyword.ToGetSelected();
        }

        /// <summary>
        /// Given to the action helper as GetAllUuid. It returns every index value the grid
        /// currently holds, selected or not.
        /// </summary>
        private List<long> ReturnAllUuids()
        {
            return _dataGridKeyword.ToGetIndexAll();
        }

        /// <summary>
        /// Returns the m_pDBKey object itself. LifoTask updates that object field by field instead
        /// of replacing it, so a caller holding the reference sees later key changes, until
        /// LoadDefault sets the field to null and a new object is created.
        /// </summary>
        private DBKey ReturnDataKey()
        {
            return m_pDBKey;
        }

        #region 头部

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyWordCopy_Click(object sender, RoutedEventArgs e)
        {
            // The menu click handlers below each wrap one operation in a try block, so a failure
            // is logged instead of escaping the WPF event. Most of the wrapped methods also catch
            // internally.
            try
            {
                CopyItem();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 剪切
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyWordCut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CutItem();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteItem();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// Routes to the action helper's DirectDeleteReAdd. Unlike delete, copy or paste, this
        /// action has no hotkey binding in Init, only this menu entry.
        /// </summary>
        private void DeleteReAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteReAddItem();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ExportSelectedItem();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 恢复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RestoreItem();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 粘贴
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyWordPaste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PasteItem();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全部选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_SelectALL_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectAllItem();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 查看排名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_SearchRank_Click(object sender, RoutedEventArgs e)
        {
            // SearchRank has no try block of its own, so any failure from the action helper
            // reaches this catch and is logged with the rank-lookup failure message.
            try
            {
                SearchRank();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(LanguageDict.Operation.LookingRank_Failed, ex);
            }
        }

        /// <summary>
        /// 查看价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryPrice_Click(object sender, RoutedEventArgs e)
        {
            // QueryPrice also lacks its own try block, so failures are logged here with the
            // price-query failure message.
            try
            {
                QueryPrice();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(LanguageDict.Operation.QueryPrice_Failed, ex);
            }
        }

        //上传排名
        private void Upload_Click(object sender, RoutedEventArgs e)
        {
            // Upload always calls DirectUpload with false; the menu offers no other variant.
            try
            {
                   Upload();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 过滤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterClear_Event(object sender, RoutedEventArgs e)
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

        private void FilterControl_FilterHeaderCloseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender's string form is used as the header key to close. That key must match
                // the one PopupFilter_Sure stored the header search under, which is the column key
                // aKey.
                Filter_Header_Close(sender.ToString());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void FilterControl_FilterTextCloseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                Filter_Text_Close();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void FilterControl_FilterTemplateCloseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                Filter_Template_Close();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void FilterControl_FilterSeniorTemplateCloseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                Filter_SeniorTemplate_Close();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 表格区域

        /// <summary>
        /// 表格排序选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CM_Check_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Checked event bubbles from any toggle button in the grid, including row
                // check boxes. Only the header toggle named ToggleButton_Header goes further;
                // everything else falls through without effect.
                var tempToggleButton = e.OriginalSource as ToggleButton;
                if (tempToggleButton != null)
                {
                    if (tempToggleButton.Name == "ToggleButton_Header")
                    {
                        // The header toggle carries its DataGridColumnHeader in Tag. A missing
                        // header or a header without a column ends the handler quietly.
                        var headerTemp = tempToggleButton.Tag as DataGridColumnHeader;
                        if (headerTemp == null)
                        {
                            return;
                        }
                        var tb = headerTemp.Column;
                        if (tb == null)
                        {
                            return;
                        }
                        string sortBy = tb.SortMemberPath.ToLower();
                        // The header text, not the bound member path, selects the filter type in
                        // the switch below. Renaming a column header therefore changes which case
                        // matches, and a header with no case opens no popup.
                        string displayName = tb.Header.ToString();
                        var filterHeaders = new ConcurrentDictionary<string, MHeaderSearch>();
                        // At most four header filters can be active for keywords. With four or
                        // more already stored, a tip popup appears and the method returns before
                        // any filter popup opens. Example: filters on name, bid, status and rank
                        // exist, and clicking a fifth header shows only the tip.
                        if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Keyword, out filterHeaders))
                        {
                            if (filterHeaders != null && filterHeaders.Count >= 4)
                            {
                                m_PopupFilter.Popup(LanguageDict.Filter.TipAddMore, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.TipFilter, 2);
                                return;
                            }
                        }
                        // The confirm delegate is assigned before the switch, so it is in place
                        // even when no case matches and nothing opens.
                        m_PopupFilter.Sure_Delegate = PopupFilter_Sure;
                        // Each case chooses the popup title, the filter kind and a trailing
                        // numeric argument. Text columns also load the comparison signs, and enum
                        // and rank columns load their item lists from CommonDataSource before the
                        // popup opens.
                        switch (displayName)
                        {
                            // This case matches a literal header text, while the other cases match
                            // LanguageDict constants.
                            case "排名":
                                m_PopupFilter.FilterSignSource =
                                    HeaderSearchFilterConvert.SearchSignToHeaderSign(
                                        CommonDataSource.HeaderSearchSign);
                                m_PopupFilter.Popup(LanguageDict.Boss.Rank,
                                    displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.TextFilter, 2);
                                break;
                            case LanguageDict.Boss.PCCost:
                                m_PopupFilter.Popup(LanguageDict.Boss.Compete_EffectPCCost, displayName,
                                    tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 2);
                                break;
                            case LanguageDict.Boss.PCClck:
                                m_PopupFilter.Popup(LanguageDict.Boss.PCClicks, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 2);
                                break;
                            case LanguageDict.Boss.Impression_pc:
                                m_PopupFilter.Popup(LanguageDict.Boss.PCImp, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 2);
                                break;
                            case LanguageDict.Boss.Rank_pc_Value:
                                m_PopupFilter.Popup(LanguageDict.Boss.Rank_pc, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 2);
                                break;
                            case LanguageDict.Boss.Rang_mo_Value:
                                m_PopupFilter.Popup(LanguageDict.Boss.Rang_mo, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 2);
                                break;
                            case LanguageDict.Boss.Keyword_Status:
                                // Enum filters show a fixed list of allowed values. The desktop
                                // and mobile online status columns each load their own status
                                // source.
                                m_PopupFilter.FilterItemSource =
                                    HeaderSearchFilterConvert.ControlItemToHeaderItem(
                                        CommonDataSource.KeywordOnlineStatus);
                                m_PopupFilter.Popup(LanguageDict.Local.On, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.EnumFilter,
                                    2);
                                break;
                            case LanguageDict.Boss.Keyword_Status_Mobile:
                                m_PopupFilter.FilterItemSource =
                                    HeaderSearchFilterConvert.ControlItemToHeaderItem(
                                        CommonDataSource.KeywordMobileOnlineStatus);
                                m_PopupFilter.Popup(LanguageDict.Boss.PCStatus, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.EnumFilter, 2);
                                break;
                            case LanguageDict.Common.Quality:
                                m_PopupFilter.Popup(LanguageDict.Common.QualityFilter, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.QualityFilter, 2);
                                break;
                            case LanguageDict.Similar.QualityScore_Mobile:
                                m_PopupFilter.Popup(LanguageDict.Similar.QualityScore_MobileFilter, displayName,
                                    tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.QualityFilter, 2);
                                break;
                            case LanguageDict.Boss.Rang_pc_mold:
                                m_PopupFilter.FilterItemSource =
                                    HeaderSearchFilterConvert.ControlItemToHeaderItem(
                                        CommonDataSource.MatchTypeSource);
                                m_PopupFilter.Popup(LanguageDict.Boss.Match_Type, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.EnumFilter,
                                    2);
                                break;
                            case LanguageDict.Boss.Name:
                                m_PopupFilter.FilterSignSource =
                                    HeaderSearchFilterConvert.SearchSignToHeaderSign(
                                        CommonDataSource.HeaderSearchSign);
                                m_PopupFilter.Popup(LanguageDict.Boss.Keyword, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.TextFilter, 2);
                                break;
                            case LanguageDict.Boss.Keyword_Bid_PC:
                                m_PopupFilter.FilterSignSource =
                                    HeaderSearchFilterConvert.SearchSignToHeaderSign(
                                        CommonDataSource.HeaderSearchSign);
                                m_PopupFilter.Popup(LanguageDict.Boss.Keyword_Bid, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.TextFilter, 2);
                                break;
                            case LanguageDict.Boss.Keyword_TransPause:
                                m_PopupFilter.FilterItemSource =
                                    HeaderSearchFilterConvert.ControlItemToHeaderItem(
                                        CommonDataSource.PauseSource);
                                m_PopupFilter.Popup(LanguageDict.Boss.Suspend_trans, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.EnumFilter, 2);
                                break;
                            case LanguageDict.Boss.Keyword_URL_PC:
                                m_PopupFilter.FilterSignSource =
                                   HeaderSearchFilterConvert.SearchSignToHeaderSign(
                                       CommonDataSource.HeaderSearchSign);
                                m_PopupFilter.Popup(LanguageDict.Boss.Keyword_URL, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.TextFilter, 2);
                                break;
                            case LanguageDict.Similar.KeywordLinkUrl:
                                m_PopupFilter.FilterSignSource =
                                   HeaderSearchFilterConvert.SearchSignToHeaderSign(
                                       CommonDataSource.HeaderSearchSign);
                                m_PopupFilter.Popup(LanguageDict.Boss.Keyword_MobileURL, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.TextFilter, 2);
                                break;
                            case LanguageDict.Boss.CreateTime:
                                m_PopupFilter.Popup(LanguageDict.Boss.Date, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.DateFilter,
                                    2);
                                break;
                            // The down and up columns, and most report columns below, pass 0 as
                            // the trailing argument, while most other numeric columns pass 2.
                            case LanguageDict.Common.Down:
                                  m_PopupFilter.Popup(LanguageDict.Common.DownFilter, displayName, tempToggleButton,
                                      Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 0);
                                break;
                            case LanguageDict.Common.Up:
                                m_PopupFilter.Popup(LanguageDict.Common.UpFilter, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 0);
                                break;
                            case LanguageDict.Similar.RCost:
                                m_PopupFilter.Popup(LanguageDict.Boss.Amount, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 2);
                                break;
                            case LanguageDict.Similar.RClick:
                                m_PopupFilter.Popup(LanguageDict.Similar.RClickFilter, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 0);
                                break;
                            case LanguageDict.Similar.RImpression:
                                m_PopupFilter.Popup(LanguageDict.Similar.RImpressionFilter, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 0);
                                break;
                            case LanguageDict.Similar.RCTR:
                                m_PopupFilter.Popup(LanguageDict.Similar.RCTRFilter, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 0);
                                break;
                            case LanguageDict.Similar.RCPC:
                                m_PopupFilter.Popup(LanguageDict.Operation.UnitPrice, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 0);
                                break;
                            // The two rank header columns use RankFilter with their own rank
                            // sources, which is a different kind from the plain digit filters used
                            // by the rank value columns above.
                            case LanguageDict.Boss.Rang_mo_Header:
                                m_PopupFilter.FilterItemSource =
                                    HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.MoRankSource);
                                m_PopupFilter.Popup(LanguageDict.Boss.Rang_mo_Filter, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.RankFilter, 0);
                                break;
                            case LanguageDict.Boss.Rank_pc_Header:
                                m_PopupFilter.FilterItemSource =
                                    HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PCRankSource);
                                m_PopupFilter.Popup(LanguageDict.Boss.Rank_pc_Filter, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.RankFilter, 0);
                                break;
                            case LanguageDict.Similar.AvgPos:
                                m_PopupFilter.Popup(LanguageDict.Confirm.Title_Num, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 2);
                                break;
                            case LanguageDict.Similar.AvgPos_Mobile:
                                m_PopupFilter.Popup(LanguageDict.Common.Num, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 2);
                                break;
                            case LanguageDict.Similar.AverageUnitPrice:
                                m_PopupFilter.Popup(LanguageDict.Operation.ContractUnit, displayName, tempToggleButton, Pro.ExControls.UserControls.Filter.FilterEnum.DigitFilter, 2);
                                break;
                            case LanguageDict.Boss.GroupName:
                                m_PopupFilter.FilterSignSource =
                                    HeaderSearchFilterConvert.SearchSignToHeaderSign(
                                        CommonDataSource.HeaderSearchSign);
                                m_PopupFilter.Popup(LanguageDict.Boss.GroupName, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.TextFilter, 2);
                                break;
                            case LanguageDict.Common.Tabs:
                                m_PopupFilter.Popup(LanguageDict.Common.TabsFilter, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.TabsFilter, 2);
                                break;
                            // Only the tag case passes the extra true argument and uses the
                            // edit-state filter kind, with its items taken from TagSource.
                            case LanguageDict.Common.Tag:
                                m_PopupFilter.FilterItemSource =
                                    HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                                m_PopupFilter.Popup(LanguageDict.Common.Tag, displayName, tempToggleButton,
                                    Pro.ExControls.UserControls.Filter.FilterEnum.EditStateFilter, 0, true);
                                break;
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
        ///     全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckAllTrue(object sender, RoutedEventArgs e)
        {
            // Raised both by user clicks and by SetSelectAllChecked. SelectAllTrue returns early
            // in the second case, because m_bSettingSelectAll is set then.
            try
            {
                SelectAllTrue();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     全部取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckAllFalse(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectAllFalse();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// The reload flag is read and changed only through these helpers. LifoTask consumes it
        /// once: the first display task after it is set clears it and forces a full reload.
        /// </summary>
        private bool GetNeedReload()
        {
            return m_bNeedReload;
        }

        private void SetNeedReload(bool aNeed)
        {
            m_bNeedReload = aNeed;
        }

        /// <summary>
        ///     设置需要重新加载
        /// </summary>
        public void SetNeedReload()
        {
            // Public entry that marks the next queued display for a full reload without queueing
            // one itself. The reload happens only when a later ToDisplayCenter task runs.
            try
            {
                SetNeedReload(true);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     设置显示删除重复关键词按钮
        /// </summary>
        public void SetButtonDelKeywordVisibilityByFilterTemplate()
        {
            try
            {
                // Reads the filter label's state through its dispatcher, then sets the delete
                // button's visibility through a second dispatcher call on the button.
                InvokeHelper.Invoke(_keywordPanel.Filter_LabelControl, () =>
                {
                    // The duplicate-delete button shows only when a filter template is set, its
                    // context text contains both "Cache" and "排名", and the label control is
                    // visible. Any other combination collapses the button.
                    if (_keywordPanel.Filter_LabelControl.FilterTemplate != null &&
                        _keywordPanel.Filter_LabelControl.FilterTemplateContext.Contains("Cache") &&
                        _keywordPanel.Filter_LabelControl.FilterTemplateContext.Contains("排名") &&
                        _keywordPanel.Filter_LabelControl.Visibility == Visibility.Visible)
                    {
                        SetButtonDelKeywordVisibilityByFilterSeniorTemplate(Visibility.Visible);
                    }
                    else
                    {
                        SetButtonDelKeywordVisibilityByFilterSeniorTemplate(Visibility.Collapsed);
                    }
                }, DispatcherPriority.Normal);
            }
            catch
            (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        /// <summary>
        /// 控制按钮的显示与隐藏
        /// </summary>
        /// <param name="aVisility"></param>
        public void SetButtonDelKeywordVisibilityByFilterSeniorTemplate(Visibility aVisility)
        {
            try
            {
                // The visibility change is dispatched at normal priority on the button, so this
                // can be called from the template check above as well as from outside.
                InvokeHelper.Invoke(_keywordPanel.FilterDelKeyword, () =>
                {
                    _keywordPanel.FilterDelKeyword.Visibility = aVisility;
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 右键菜单

        /// <summary>
        /// 刷新
        /// </summary>
        public void ToClearDisplayCenter()
        {
            try
            {
                //判断
                if (_keywordPanel != null)
                {
                    // A task with null parameters reaches the else branch of LifoTask, which
                    // clears the key and the grid through LoadDefault.
                    var task = new LIFOTaskState(null);
                    m_lifoTask.AddTask(task);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     展示右侧列表
        /// </summary>
        /// <param name="akey"></param>
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                // A null key is queued exactly as ToClearDisplayCenter does it. A non-null key is
                // wrapped as the first element of an object array, which is the shape LifoTask
                // unpacks.
                if (_keywordPanel != null)
                {
                    if (akey == null)
                    {
                        var task = new LIFOTaskState(null);
                        m_lifoTask.AddTask(task);
                    }
                    else
                    {
                        var task = new LIFOTaskState(new object[] { akey });
                        m_lifoTask.AddTask(task);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     清空显示
        /// </summary>
        public void ToClearCenter()
        {
            try
            {
                // LoadDefault starts the clear. The loop below then polls BindingComplate every 10
                // ms, so the calling thread stays blocked until the grid reports that binding has
                // completed.
                LoadDefault();
                //等待消除
                while (!_dataGridKeyword.BindingComplate)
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
        ///     加载默认空白
        /// </summary>
        private void LoadDefault()
        {
            try
            {
                // The key is cleared under the same lock that LifoTask uses when it writes the
                // key.
                lock (this)
                {
                    m_pDBKey = null;
                }
                // The reload flag makes the next display request do a full index load, even when
                // its key matches the one shown before the clear.
                SetNeedReload(true);
                _dataGridKeyword.ToBindingDataClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     按照任务队列加载
        /// </summary>
        /// <param name="aTaskState"></param>
        private void LifoTask(LIFOTaskState aTaskState)
        {
            try
            {
                // Only a task with parameters is a display request. A task whose parameters are
                // null clears the view instead.
                if (aTaskState != null && aTaskState.TaskParam != null)
                {
                    //是否被取消了
                    if (aTaskState.TaskCancel)
                        return;
                    //新的Key
                    var newKey = (aTaskState.TaskParam as object[])[0] as DBKey;
                    //是否清除了刷新标志  是的话肯定要刷新了
                    var isNeedCover = false;
                    // A pending reload flag forces a full load and is cleared here, so only the
                    // first task after SetNeedReload or LoadDefault uses it.
                    if (GetNeedReload())
                    {
                        SetNeedReload(false);
                        isNeedCover = true;
                    }
                    //key改变
                    if (!isNeedCover)
                    {
                        //判断数据是否相同 如果不同的话 就直接显示
                        //继续判断缓存中的数据 过滤器  排序   判断是否需要去重新查询
                        //首先判断简单的 DBKey如果不等于 那就重新查询
                        //1  判断传递的key是否相同
                        if (!DataGridCompare.CompareDBKey(newKey, m_pDBKey))
                        {
                            // The key differs from the one shown, so a full reload follows.
                            // Example: switching from one group's key to another's sets
                            // isNeedCover here, and the later checks are then skipped.
                            isNeedCover = true;
                        }
                    }
                    // The new key is copied into the existing m_pDBKey object, or into a fresh one
                    // if it was cleared, rather than replacing the reference. References handed
                    // out by ReturnDataKey therefore follow it. A null newKey leaves the old
                    // fields as they were.
                    lock (this)
                    {
                        if (m_pDBKey == null)
                        {
                            m_pDBKey = new DBKey();
                        }
                        if (newKey != null)
                        {
                            m_pDBKey.DBType = newKey.GetDBType();
                            m_pDBKey.Key = newKey.Key;
                        }
                    }
                    //报告过滤器是否相同
                    //2  判断当前的报告过滤器是否相同
                    if (!isNeedCover)
                    {
                        // Each comparison runs only while no earlier check has asked for a reload,
                        // but the recorded values are overwritten every time. The next task
                        // therefore always compares against the latest request.
                        if (!DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter))
                        {
                            isNeedCover = true;
                        }
                    }
                    //赋值
                    mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                    // Only these four report filter fields are recorded. The same static object
                    // feeds GridLoadData and GridSelectIndexCommand, so row data and index queries
                    // use this snapshot, not the live FilterManager filter.
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;
                    //排序是否相同
                    if (!isNeedCover)
                    {
                        if (!DataGridCompare.CompareSqlSort(m_RecordSorts, m_Sorts))
                        {
                            isNeedCover = true;
                        }
                    }
                    // m_RecordSorts now refers to the same list object as m_Sorts, not a copy, so
                    // the two compare equal until m_Sorts is replaced.
                    m_RecordSorts = m_Sorts;
                    //判断逻辑条件是否相同
                    var newWhere = FilterManager.GetFilterSql(EDataType.Keyword);
                    if (!isNeedCover)
                    {
                        if (!DataGridCompare.CompareSqlWhere(m_RecordWhere, newWhere))
                        {
                            isNeedCover = true;
                        }
                    }
                    m_RecordWhere = newWhere;

                    // Example: the same key, report filter, sorts and SQL with no reload flag
                    // leave isNeedCover false, so only ToBindingDataUpdate runs and the loaded
                    // index list is kept. Changing the sort column makes the index reload with the
                    // new order.
                    if (isNeedCover)
                    {
                        _dataGridKeyword.ToLoadBindingDataIndex(m_pDBKey, m_RecordWhere, m_RecordSorts);
                    }
                    else
                    {
                        _dataGridKeyword.ToBindingDataUpdate(m_pDBKey);
                    }
                    // The edit panel reloads for the current key on both paths, whether the grid
                    // was rebuilt or only updated.
                    _keywordEdit.ToLoadData(m_pDBKey);
                }
                else
                {
                    if (aTaskState.TaskCancel)
                        return;
                    // A cancelled clear task does nothing. Otherwise the key is dropped, the
                    // reload flag is set and the grid is emptied.
                    LoadDefault();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 业务逻辑，被调用，初始化加载

        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            // Passes added and deleted index values straight to the grid helper, without going
            // through the task queue or the recorded comparison state.
            _dataGridKeyword.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }

        public void ShowReportColumn(bool aShow, EDeviceType aDeviceType)
        {
            try
            {
                // Hiding the report columns first removes the report sorts and header filters
                // through ClearReportSortAndHeader. This method does not queue a redisplay, so the
                // grid keeps its current rows until the next display request.
                InvokeHelper.InvokeOnCheck(_keywordPanel, () =>
                {
                    var tempShow = Visibility.Collapsed;
                    if (aShow)
                    {
                        tempShow =  Visibility.Visible;
                    }
                    else
                    {
                       tempShow = Visibility.Collapsed;
                        ClearReportSortAndHeader();
                    }

                    // Each visibility is written only when it differs from the current value. The
                    // five report columns always share one state.
                    if (_keywordPanel.RCost.Visibility != tempShow)
                    {
                        _keywordPanel.RCost.Visibility = tempShow;
                    }

                    if (_keywordPanel.RClick.Visibility != tempShow)
                    {
                        _keywordPanel.RClick.Visibility = tempShow;
                    }

                    if (_keywordPanel.RImpression.Visibility != tempShow)
                    {
                        _keywordPanel.RImpression.Visibility = tempShow;
                    }

                    if (_keywordPanel.RCtr.Visibility != tempShow)
                    {
                        _keywordPanel.RCtr.Visibility = tempShow;
                    }

                    if (_keywordPanel.RCpc.Visibility != tempShow)
                    {
                        _keywordPanel.RCpc.Visibility = tempShow;
                    }

                    if (!aShow)
                    {
                        if(_keywordPanel.RAvgPosition.Visibility!=Visibility.Collapsed)
                        _keywordPanel.RAvgPosition.Visibility = Visibility.Collapsed;
                        if(_keywordPanel.RMobileAvgPosition.Visibility !=Visibility.Collapsed)
                            _keywordPanel.RMobileAvgPosition.Visibility = Visibility.Collapsed;
                      
                    }
                    else
                    {   switch (aDeviceType)
                        {
                            // PC shows only RAvgPosition, Mobile shows only RMobileAvgPosition,
                            // and All shows both. Any other device type leaves the two average
                            // columns as they were.
                            case EDeviceType.PC:
                                if(_keywordPanel.RAvgPosition.Visibility !=Visibility.Visible)
                                    _keywordPanel.RAvgPosition.Visibility = Visibility.Visible;
                                if(_keywordPanel.RMobileAvgPosition.Visibility!=Visibility.Collapsed)
                                    _keywordPanel.RMobileAvgPosition.Visibility = Visibility.Collapsed;
                                break;
                            case EDeviceType.Mobile:
                                if (_keywordPanel.RAvgPosition.Visibility != Visibility.Collapsed)
                                    _keywordPanel.RAvgPosition.Visibility = Visibility.Collapsed;
                                if (_keywordPanel.RMobileAvgPosition.Visibility != Visibility.Visible)
                                    _keywordPanel.RMobileAvgPosition.Visibility = Visibility.Visible;
                                break;
                            case EDeviceType.All:
                                if(_keywordPanel.RAvgPosition.Visibility!=Visibility.Visible)
                                _keywordPanel.RAvgPosition.Visibility = Visibility.Visible;
                                if(_keywordPanel.RMobileAvgPosition.Visibility!=Visibility.Visible)
                                    _keywordPanel.RMobileAvgPosition.Visibility = Visibility.Visible;
                                break;
                            default:
                                break;
                        }

                    }


                }, DispatcherPriority.Normal);

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 显示重复关键词过滤
        /// </summary>
        /// <param name="aShow"></param>
        public void ShowRepeatKeywordFilter(bool aShow)
        {
            try
            {
                // Shows or hides the duplicate filter view inside the helper; the popup's open
                // state is handled separately by FilterDelKeyword_Click and
                // reptKeywordFilter_CloseFilter.
                _reptKeywordFilter.ShowRpt(aShow);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void reptKeywordFilter_CloseFilter()
        {
            try
            {
                // Closing goes through the popup's dispatcher, since CloseFilter is raised by the
                // filter helper.
                InvokeHelper.Invoke(_keywordPanel.pop, () =>
                {
                    _keywordPanel.pop.IsOpen = false;
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除重复关键词
        /// </summary>
        /// <param name="targetType">删除指定类型数据</param>
        void reptKeywordFilter_DelFilter(EDelRepeatKeywordType targetType)
        {
            try
            {   
                //选中鉴权
                if (!CheckManager.Permission_RepeatKeyword(null, true))
                {
                    return;
                }
                // Once the permission check passes, nothing is deleted unless the user answers Yes
                // in the confirmation dialog.
                if (MessageDialog.Show(LanguageDict.Operation.KeywordRepeatDeleteConfirm, LanguageDict.Common.Tipps, MessageBoxButton.YesNo) ==
                    MessageBoxResult.Yes)
                {   
                    var type = _keywordAction.ReturnEDataType();
                    
                    // With no saved setting, a fresh one gets fixed defaults: no same-mode or
                    // same-phrase matching, target type Group, deleted and paused keywords not
                    // hidden, and IsSaveAllInGroup true.
                    var delRepeatSetting = EditorSettingManager.LoadDelRepeatKeywordSetting();
                    //第一次
                    if (delRepeatSetting == null)
                    {
                        delRepeatSetting = new DelRepeatKeywordSetting();
                        //设置默认值
                        delRepeatSetting.IsSameMode = false;
                        delRepeatSetting.IsSamePhrash = false;
                        delRepeatSetting.TargetType = EDataType.Group;
                        delRepeatSetting.IsUnShowDeleatedKeyword = false;
                        delRepeatSetting.IsUnShowPausedKeyword = false;
                        delRepeatSetting.IsSaveAllInGroup = true;
                    }
                    // A data type returned by the action helper overrides the target type of both
                    // a saved setting and the defaults. A null result keeps the setting's own
                    // target type.
                    if (type!=null)
                    {
                        delRepeatSetting.TargetType = type.Value;
                    }
                   

                    // Deletion uses the recorded key, report filter and filter SQL, that is, the
                    // state of the last display LifoTask processed, not any filter edited since
                    // then.
                    DeleteCommand.RepeatKeyword(m_pDBKey, mRecordReportFilter, m_RecordWhere, targetType, delRepeatSetting);
                }
            }
            catch (Exception ex) { EditorLogger.Logger.Print.Error(ex); }
        }

        private void AdvancedSearch_SelectionChanged(CommonControlItem aItem)
        {
            try
            {
                // The current key and the keyword data type go along with the chosen item, so the
                // advanced search applies to the keyword view.
                AdvancedSearchTool.SetAdvancedSearch(m_pDBKey, _templateSearchAdd, aItem, EDataType.Keyword);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(LanguageDict.Similar.InvalidHighSearch, ex);
            }
        }

        #endregion

        #region 业务 筛选器

        public void ClearReportSortAndHeader()
        {
            //清理排序中关于报告的数据
            try
            {
                // Example: if the recorded sorts hold only one report column, RemoveAll empties
                // the list, so both m_RecordSorts and m_Sorts fall back to DefaultSort. A list
                // with a name sort plus a report sort keeps the name sort, and m_Sorts is left as
                // it was.
                if (m_RecordSorts != null)
                    m_RecordSorts.RemoveAll(s => DataGridConfig.Keyword.ReportColumns.Contains(s.ColumnName));

                if (m_RecordSorts == null || m_RecordSorts.Count == 0)
                {
                    m_RecordSorts = DataGridConfig.Keyword.DefaultSort;
                    m_Sorts = m_RecordSorts;
                }

                // Header searches are closed only for report columns that currently have one
                // stored under the keyword data type.
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.Keyword) && FilterManager.MainFilter.HeaderSearch[EDataType.Keyword] != null)
                {
                    foreach (var item in DataGridConfig.Keyword.ReportColumns)
                    {
                        if (FilterManager.MainFilter.HeaderSearch[EDataType.Keyword].ContainsKey(item))
                        {
                            FilterManager.CloseHeaderSearch(EDataType.Keyword, item);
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
        /// 按指定条件显示数据
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aWheres"></param>
        public void DisplayDataByUuids(DBKey aKey, List<SqlWhere> aWheres)
        {
            try
            {
                // This bypasses the task queue and the recorded state. It loads with the given key
                // and conditions and the recorded sorts, but leaves m_pDBKey and m_RecordWhere
                // unchanged, so the next LifoTask compares against the earlier values.
                _dataGridKeyword.ToLoadBindingDataIndex(aKey, aWheres, m_RecordSorts);
                _keywordEdit.ToLoadData(aKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        public void SetGridSpaceWidth(double aWidth)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(_keywordPanel, () => { }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void PopupFilter_Sure(string aKey, FilterSign aSign, List<FilterItem> aVaule, FilterEnum aFilterEnum,
            string aCondition)
        {
            // Runs when the user confirms a header popup. It converts the popup's sign and items
            // into a single MHeaderSearchItem for the confirmed column.
            var itemList = HeaderSearchFilterConvert.HeaderItemToControlItem(aVaule);
            //条件
            var searchSign = HeaderSearchFilterConvert.HeaderSignToSearchSign(aSign);
            var searchItem = new MHeaderSearchItem();

            // Union columns, report columns and the two rank columns get an empty table name.
            // Every other column is qualified with JW_Keyword.TableName. GridSortBindingDataIndex
            // applies the same split to sorts.
            if (DataGridConfig.Keyword.UnionColumns.Contains(aKey) ||
                DataGridConfig.Keyword.ReportColumns.Contains(aKey) ||
                aKey == LanguageDict.Boss.Rank_pc ||
                aKey == LanguageDict.Boss.Rang_mo)
            {
                searchItem.TableName = string.Empty;
            }
            else
            {
                searchItem.TableName = JW_Keyword.TableName;
            }
            searchItem.SearchName = aKey; //搜索文字对应的列
            searchItem.SearchType = EDataType.Keyword; //对应的单元 当前默认关键词
            searchItem.SearchSign = searchSign;           // 对应的搜索符号
            searchItem.ValueList = new List<object>();    //对应的列所对应的值
            searchItem.TextList = new List<string>();

            #region 处理 搜索值
            // Items that are null or have a null value are dropped, which keeps ValueList and
            // TextList aligned index for index.
            foreach (var item in itemList)
            {
                if (item != null && item.Value != null)
                {
                    searchItem.ValueList.Add(item.Value);
                    searchItem.TextList.Add(item.Text.ToString());
                }
            }
            #endregion
            //搜索文本
            var des = string.Empty;
            // The label text depends on the sign. Like and NotLike use the first text. BetweenAnd
            // needs at least two values and uses the first two. Any other sign joins all the texts
            // with spaces, so values "a" and "b" give EnumDes filled with aCondition, the sign's
            // binder text and "a b". With no usable values, des stays empty.
            switch (searchSign)
            {
                case ESqlSearchSign.Like:
                    if (searchItem.ValueList.Count >= 1)
                    {
                        des = string.Format(LanguageDict.Filter.Like, aCondition, searchItem.TextList[0]);
                    }

                    break;
                case ESqlSearchSign.NotLike:
                    if (searchItem.ValueList.Count >= 1)
                    {
                        des = string.Format(LanguageDict.Filter.NotLike, aCondition, searchItem.TextList[0]);
                    }

                    break;
                case ESqlSearchSign.BetweenAnd:
                    if (searchItem.ValueList.Count > 1)
                    {
                        des = string.Format(LanguageDict.Filter.Between, aCondition, searchItem.TextList[0],
                            searchItem.TextList[1]);
                    }

                    break;
                default:
                    if (searchItem.ValueList.Count > 0)
                    {
                        var values = string.Join(" ", searchItem.TextList.ToArray());
                        des = string.Format(LanguageDict.Filter.EnumDes, aCondition, searchSign.GetAttachBinderData(),
                            values);
                    }
                    break;
            }
            //设置搜索的值
            var filterHeaders = new MHeaderSearch();
            // The header search is stored under aKey, both as its Uuid and as the key argument, so
            // a later confirm on the same column passes the same key.
            filterHeaders = new MHeaderSearch();
            filterHeaders.Name = des;
            filterHeaders.SearchItems = new List<MHeaderSearchItem>() { searchItem };
            // 默认列名字
            filterHeaders.Uuid = aKey;
            FilterManager.SetHeaderSearch(EDataType.Keyword, filterHeaders, aKey, des);
            //刷新显示
            MainManager.ToDisplayCenter(m_pDBKey);
        }

        private void Keyword_Search_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var isExact = false;
                // An empty or null line list removes the keyword text search instead of storing an
                // empty one.
                isExact = _keywordPanel.TextBox_Search.IsExact ? true : false;
                var lines = _keywordPanel.TextBox_Search.GetLines();
                if (lines != null && lines.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.Keyword, lines, isExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.Keyword);
                }
                // No redisplay is requested while no key is shown, so the stored search takes
                // effect with the next display.
                var key = ReturnDataKey();
                if (key != null)
                {
                    MainManager.ToDisplayCenter(key);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void FilterDelKeyword_Click(object sender, RoutedEventArgs e)
        {
            try
            {   
                // Closing before opening makes the popup reopen even when it was already open.
                _keywordPanel.pop.IsOpen = false;
                _keywordPanel.pop.IsOpen = true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void FilterClear()
        {
            // Clearing all filters also hides the duplicate-delete button, as the template close
            // handlers below do. The header and text close handlers leave the button as it is.
            FilterManager.CloseAll(EDataType.Keyword);
            if (_keywordPanel.FilterDelKeyword.Visibility == Visibility.Visible)
            {
                _keywordPanel.FilterDelKeyword.Visibility = Visibility.Collapsed;
            }
            MainManager.ToDisplayCenter(m_pDBKey);
        }

        private void Filter_Header_Close(string aKey)
        {
            FilterManager.CloseHeaderSearch(EDataType.Keyword, aKey);
            MainManager.ToDisplayCenter(m_pDBKey);
        }

        private void Filter_Text_Close()
        {           
            FilterManager.CloseTextSearch(EDataType.Keyword);
            MainManager.ToDisplayCenter(m_pDBKey);
        }

        private void Filter_Template_Close()
        {
            FilterManager.CloseTemplateSearch(EDataType.Keyword);
            if (_keywordPanel.FilterDelKeyword.Visibility == Visibility.Visible)
            {
                _keywordPanel.FilterDelKeyword.Visibility = Visibility.Collapsed;
            }
            MainManager.ToDisplayCenter(m_pDBKey);
        }

        private void Filter_SeniorTemplate_Close()
        {
            FilterManager.CloseSeniorTemplateSearch(EDataType.Keyword);
            if (_keywordPanel.FilterDelKeyword.Visibility == Visibility.Visible)
            {
                _keywordPanel.FilterDelKeyword.Visibility = Visibility.Collapsed;
            }
            MainManager.ToDisplayCenter(m_pDBKey);
        }

        #endregion

        #region 业务 表格数据相关

        /// <summary>
        ///     清空表格关联信息
        /// </summary>
        private void GridClearMateInfo()
        {
            try
            {
                // The editor gets a null key, the counts show zero and the select-all box is
                // unchecked, which matches an empty grid.
                _keywordEdit.ToLoadData(null);
                GridUpdateRecordCount(0, 0);
                SetSelectAllChecked(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     表格复制的函数
        /// </summary>
        /// <param name="eOld"></param>
        /// <param name="eNew"></param>
        private void GridCopyItem(object eOld, object eNew)
        {
            try
            {
                // Both rows are treated as MKeyword, and the copy is done by calling Copy on the
                // old row with the new row as its argument.
                var old = eOld as MKeyword;
                var newItem = eNew as MKeyword;
                old.Copy(newItem);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     表格双击切换到组节点上
        /// </summary>
        /// <param name="a"></param>
        private void GridDoubleClick(object a)
        {
            try
            {   
                // A double-clicked keyword row moves the tree selection to its group, using the
                // row's GroupUUID.
                var temp = a as MKeyword;
                if (temp != null)
                {
                    MainManager.ToSelectTreeItem(temp.GroupUUID);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     表格加载编辑器
        /// </summary>
        private void GridEditorLoad()
        {
            // The editor reloads for the current key each time the grid asks for it, rather than
            // for a row passed in.
            UpdateAfterSelected();
        }

        /// <summary>
        ///     表格请求数据
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aUuids"></param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        private List<object> GridLoadData(DBKey aKey, List<long> aUuids, SqlColumn[] aColumns)
        {
            // Rows load with the recorded report filter, so report values match the filter
            // LifoTask last applied.
            return BKeyword.GridLoadData(aKey, aUuids, mRecordReportFilter, aColumns);
        }

        /// <summary>
        ///     表格记录总数改变的时候
        /// </summary>
        /// <param name="aSelectCount"></param>
        /// <param name="aRecordCount"></param>
        private void GridSelectCountChanged(int aSelectCount, int aRecordCount)
        {
            try
            {
                GridUpdateRecordCount(aSelectCount, aRecordCount);
                // Example: an empty grid or 0 of 10 selected unchecks the box, 10 of 10 checks it,
                // and 3 of 10 sets the indeterminate null state.
                if (aRecordCount == 0 || aSelectCount == 0)
                {
                    SetSelectAllChecked(false);
                }
                else if (aSelectCount == aRecordCount)
                {
                    SetSelectAllChecked(true);
                }
                else
                {
                    SetSelectAllChecked(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     获得索引请求
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aWhere"></param>
        /// <param name="aSorts"></param>
        /// <param name="aColumn"></param>
        /// <returns></returns>
        private DbCommand GridSelectIndexCommand(DBKey aKey, List<SqlWhere> aWhere, List<SqlSort> aSorts,
            SqlColumn aColumn)
        {
            // Index queries also use the recorded report filter, so the row order for report sorts
            // follows the same date range and device type as the row data.
            return BKeyword.GridSelectIndexCommand(aKey, mRecordReportFilter, aWhere, aSorts, aColumn);
        }

        /// <summary>
        ///     表格设置选择的函数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void GridSetSelectValue(object a, bool b)
        {
            // The grid reports the new selection state, and it is stored on the row's ProSelected
            // property.
            try
            {
                (a as MKeyword).ProSelected = b;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     表格头部点击排序监听
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="direction"></param>
        private void GridSortBindingDataIndex(string columnName, ListSortDirection? direction)
        {
            try
            {
                // A cleared sort, with no column name or no direction, falls back to DefaultSort.
                if (string.IsNullOrEmpty(columnName) || !direction.HasValue)
                {
                    m_Sorts = DataGridConfig.Keyword.DefaultSort;
                }
                else
                {
                    m_Sorts = new List<SqlSort>();
                    //排序设置
                    var eSqlOrder = ESqlOrder.Asc;
                    switch (direction)
                    {
                        case ListSortDirection.Ascending:
                            eSqlOrder = ESqlOrder.Asc;
                            break;
                        case ListSortDirection.Descending:
                            eSqlOrder = ESqlOrder.Desc;
                            break;
                        default:
                            eSqlOrder = ESqlOrder.Asc;
                            break;
                    }
                    //状态排序
                    if (columnName == LanguageDict.Similar.KeywordStatus)
                    {
                        // The status column sorts by two columns, OnlineStatus and then
                        // MobileOnlineStatus, both in the chosen direction.
                        var sqlSort = new SqlSort();
                        sqlSort.ColumnName = JW_Keyword.OnlineStatus;
                        sqlSort.Order = eSqlOrder;
                        sqlSort.TableName = JW_Keyword.TableName;
                        m_Sorts.Add(sqlSort);

                        var sqlSort1 = new SqlSort();
                        sqlSort1.ColumnName = JW_Keyword.MobileOnlineStatus;
                        sqlSort1.Order = eSqlOrder;
                        sqlSort1.TableName = JW_Keyword.TableName;
                        m_Sorts.Add(sqlSort1);
                    }
                     //添加默认排序
                     else
                     {
                         var sqlSort = new SqlSort();
                         sqlSort.ColumnName = columnName;
                         sqlSort.Order = eSqlOrder;
                         // This is the same table rule as in PopupFilter_Sure, except that the
                         // mobile rank column is matched here by its literal header text.
                         if (DataGridConfig.Keyword.UnionColumns.Contains(columnName) ||
                             DataGridConfig.Keyword.ReportColumns.Contains(columnName) ||
                             columnName == LanguageDict.Boss.Rank_pc ||
                             columnName == "排名（手机）")
                         {
                             sqlSort.TableName = "";
                         }
                         else
                         {
                             sqlSort.TableName = JW_Keyword.TableName;
                         }

                         m_Sorts.Add(sqlSort);
                     }
                }
                // Only m_Sorts changes here. The queued LifoTask then sees it differ from
                // m_RecordSorts and reloads the index. With no key shown, the queued task carries
                // no parameters and clears the view instead.
                ToDisplayCenter(m_pDBKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     切换表格数据
        /// </summary>
        private void GridUpdateEditData()
        {
            try
            {
                // Once nothing is selected, the editor is cleared instead of keeping the previous
                // rows' data.
                if (_dataGridKeyword.ToGetSelectCount() == 0)
                    _keywordEdit.ToLoadData(null);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     刷新右侧展示的数量
        /// </summary>
        private void GridUpdateRecordCount()
        {
            try
            {
                // Reads both counts from the grid and hands them to the overload that writes them
                // to the panel.
                GridUpdateRecordCount(_dataGridKeyword.ToGetSelectCount(), _dataGridKeyword.ToGetIndexCount());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     切换选中节点后
        /// </summary>
        private void UpdateAfterSelected()
        {
            try
            {
                // The edit panel reloads for the current key, using the selection the grid now
                // holds through GetSelectedUuid.
                _keywordEdit.ToLoadData(m_pDBKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     复制
        /// </summary>
        private void CopyItem()
        {
            try
            {
                _keywordAction.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     剪切
        /// </summary>
        private void CutItem()
        {
            try
            {
                _keywordAction.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void DeleteItem()
        {
            try
            {
                _keywordAction.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        private void DeleteReAddItem()
        {
            try
            {
                _keywordAction.DirectDeleteReAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 导出 菜单
        /// </summary>
        internal void ExportSelectedItem()
        {
            try
            {
                _keywordAction.DirectExport();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     粘贴
        /// </summary>
        private void PasteItem()
        {
            try
            {
                _keywordAction.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     恢复
        /// </summary>
        private void RestoreItem()
        {
            try
            {
                _keywordAction.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全部选中
        /// </summary>
        private void SelectAllItem()
        {
            try
            {
                SelectAllTrue();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        ///     立即上传关键词排名
        /// </summary>
        private void Upload()
        {
            try
            {
                _keywordAction.DirectUpload(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 查看排名
        /// </summary>
        private void SearchRank()
        {
            _keywordAction.SearchRank();
        }

        /// <summary>
        /// 查看价格
        /// </summary>
        private void QueryPrice()
        {
            _keywordAction.ToQueryPrice();
        }

        /// <summary>
        ///     设置全选框状态
        /// </summary>
        /// <param name="aValue"></param>
        private void SetSelectAllChecked(bool? aValue)
        {
            // Does nothing before the panel exists. Otherwise the box is set at normal dispatcher
            // priority.
            if (_keywordPanel != null)
            {
                InvokeHelper.Invoke(_keywordPanel, () =>
                {
                    // The flag surrounds the IsChecked change, during which WPF raises Checked or
                    // Unchecked. SelectAllTrue and SelectAllFalse see the flag and return, so
                    // updating the box from grid counts never changes the selection.
                    m_bSettingSelectAll = true;
                    _keywordPanel.SelectAllCheck.IsChecked = aValue;
                    m_bSettingSelectAll = false;
                }, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        ///     全选
        /// </summary>
        private void SelectAllTrue()
        {
            try
            {
                // A programmatic change of the check box ends here, so only a user click or a menu
                // or hotkey call selects every row.
                if (m_bSettingSelectAll)
                {
                    return;
                }
                // Completion is read before reselecting. If binding was still in progress, the box
                // ends in the indeterminate state instead of checked.
                var isComplete = _dataGridKeyword.BindingComplate;
                _dataGridKeyword.ToClearSelect();
                // The selection is rebuilt from scratch: it is cleared, then every index value the
                // grid holds is selected one at a time. An empty index list leaves nothing
                // selected.
                var indexAll = _dataGridKeyword.ToGetIndexAll();
                if (indexAll != null && indexAll.Count > 0)
                {
                    foreach (var item in indexAll)
                    {
                        _dataGridKeyword.ToSetSelect(item);
                    }
                }
                // After selecting, the visible rows refresh and the editor reloads, so both
                // reflect the new selection.
                _dataGridKeyword.ToBindingDataUpdate(m_pDBKey);
                _keywordEdit.ToLoadData(m_pDBKey);
                if (isComplete)
                {
                    SetSelectAllChecked(true);
                }
                else
                {
                    SetSelectAllChecked(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 取消Select
        /// </summary>
        private void SelectAllFalse()
        {
            try
            {
                if (m_bSettingSelectAll)
                {
                    return;
                }
                // Nothing happens when no row is selected, so unchecking an already empty
                // selection does not rebind the grid.
                if (_dataGridKeyword.ToGetSelectCount() != 0)
                {
                    _dataGridKeyword.ToClearSelect();
                    _dataGridKeyword.ToBindingDataUpdate(m_pDBKey);
                    _keywordEdit.ToLoadData(m_pDBKey);
                    SetSelectAllChecked(false);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 右键菜单
        /// <summary>
        /// The hotkey handlers call the same action-helper methods as the menu entries. Select-all
        /// shares SelectAllTrue with the check box and the menu.
        /// </summary>
        private void DoAddCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _keywordAction.DirectAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DoCopyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _keywordAction.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DoCutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _keywordAction.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DoDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _keywordAction.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DoPasteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _keywordAction.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DoRestoreCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _keywordAction.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DoSelectALLCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SelectAllTrue();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion 右键菜单

        /// <summary>
        ///  设置右边导航栏和选中区域
        /// </summary>
        /// <param name="aSelectCount"></param>
        /// <param name="aRecordCount"></param>
        internal void GridUpdateRecordCount(int aSelectCount, int aRecordCount)
        {
            try
            {
                InvokeHelper.Invoke(_keywordPanel,
                    () =>
                    {
                        // Both counts are written as strings through the panel's dispatcher, so
                        // callers from the grid helper's callbacks can update them.
                        _keywordPanel.RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                        _keywordPanel.RecordCount.RecordCountTextStr = aRecordCount.ToString();
                    }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 表格右键菜单header头部
        /// </summary>
        void SetHeaderCloumn()
        {
            try
            {
                // Saved entries are matched to grid columns by header text. Saved entries with no
                // matching column, and columns with no saved entry, are left alone.
                GridHeaderManager setting = new GridHeaderManager(EDataType.Keyword);
                if (setting != null)
                {
                    var datas = setting.Read();
                    if (datas != null && datas.Count > 0)
                    {
                        var columns = _keywordPanel.CenterKeywordGrid.Columns.ToList();
                        foreach (var item in datas)
                        {
                            // The match compares the header's string form with the saved
                            // DisplayName exactly, so a header renamed since the layout was saved
                            // is skipped.
                            var temp = columns.Find(p => p.Header.ToString().Equals(item.DisplayName));
                            if (temp != null)
                            {
                                temp.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                                temp.DisplayIndex = item.DisplayIndex;
                                temp.Width = item.ColumnWidth;
                                temp.Header = item.DisplayName;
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

        private void SetColumn(List<ColumnItemParameter> data)
        {
            try
            {
                // The JSON written here is what SetHeaderCloumn reads back through
                // GridHeaderManager the next time Init runs.
                var value = Editor.Domain.Common.JsonHelper.SerializeObject(data);
                GridHeaderManager setting = new GridHeaderManager(EDataType.Keyword);
                setting.Write(value);
                
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("重置列失败", ex);
            }
        }

        /// <summary>
        /// 按钮边线点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void column_Config_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = 0;
                List<ColumnItem> temp = new List<ColumnItem>();
                foreach (var item in _keywordPanel.CenterKeywordGrid.Columns)
                {
                    index++;
                    // Only columns whose header is a non-blank string are listed. Columns with any
                    // other kind of header never reach the dialog.
                    if (item.Header.GetType() == typeof(string))
                    {
                        var name = item.Header.ToString().Trim();
                        if (!string.IsNullOrEmpty(name))
                        {
                            ColumnItem model = new ColumnItem();
                            model.IsShow = item.Visibility == Visibility.Visible ? true : false;
                            // CanEdit comes from ExColumn.GetVisible. Only columns with it set are
                            // offered in the dialog below.
                            model.CanEdit = ExColumn.GetVisible(item);
                            model.ColumnName = item.SortMemberPath;
                            model.DisplayName = name;
                            model.ColumnWidth = item.ActualWidth;
                            model.Column = item;
                            model.Index = item.DisplayIndex;
                            temp.Add(model);
                        }
                    }
                }
                // The items are ordered by their current display position, so the dialog lists
                // columns as they appear on screen.
                var items = temp.OrderBy(p => p.Index).ToList();

                var columnItemList = new ObservableCollection<ColumnItem>();
                foreach (var item in items)
                {
                    if (item.CanEdit)
                    {
                        columnItemList.Add(item);
                    }
                }

                // The collection is passed by ref, and the loop below reads whatever
                // columnItemList holds once the dialog closes with a true result.
                SystemColumnOption dlg = new SystemColumnOption(ref columnItemList);
                dlg.Owner = System.Windows.Application.Current.MainWindow;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (dlg.ShowDialog().Value == true)
                {
                    List<ColumnItemParameter> temp2 = new List<ColumnItemParameter>();
                    foreach (var item in columnItemList)
                    {
                        ColumnItemParameter model = new ColumnItemParameter();
                        item.Column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        // Example: an item at Index 0 is placed at DisplayIndex 2 and saved with
                        // DisplayIndex 2, so this loop never assigns display positions 0 and 1.
                        item.Column.DisplayIndex = item.Index + 2;
                        item.Column.Width = item.ColumnWidth;
                        item.Column.Header = item.DisplayName;

                        model.IsShow = item.IsShow;
                        model.DisplayIndex = item.Index + 2;
                        model.ColumnWidth = item.ColumnWidth;
                        model.DisplayName = item.DisplayName;

                        temp2.Add(model);
                    }
                    // The new layout is applied to the grid either way, but it is saved only when
                    // the dialog's IsSaveLine is true.
                    if (dlg.IsSaveLine == true)
                    {
                        SetColumn(temp2);
                    }
                }
            }
            catch (Exception ex)
            {

                EditorLogger.Logger.Print.Error("表格列头设置", ex);
            }
        }

        #endregion
    }
}
