/*
 * Drives the creative (Idea) grid view by connecting the CenterIdea control to a DataGridHelper
 * for the rows, an IdeaActionHelper for commands and an IdeaEditHelper for the side panel. Load
 * requests from ToDisplayCenter or ToClearDisplayCenter are queued on m_TaskTimer. The worker,
 * TaskTimerStart(LIFOTaskState), compares the key, report filter, sort and filter SQL with the
 * last recorded values. It then either rebuilds the row index or only refreshes the bound rows,
 * and it always reloads the edit panel afterwards. Header, text and template filters are stored in
 * FilterManager, and each change ends with MainManager.ToDisplayCenter. Column layout is read from
 * GridHeaderManager during initialisation and written back after the column dialog when the dialog
 * asks to save.
 */
using Editor.BLL;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Application.AppSystem;
using Editor.Application.Center.Convert;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Logging;
using Pro.Common;
using Editor.Application.Manager;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Search;
using Pro.ExControls.UserControls.Filter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace Editor.Application.Center
{
    /// <summary>
    /// One instance belongs to one CenterIdea control and does all of its wiring in the
    /// constructor. The state that loads depend on is c_DataKey, c_DgvSorts/c_OldSorts,
    /// c_OldSqlWheres and mIsNeedReload, plus the static mRecordReportFilter, which is shared by
    /// every instance.
    /// </summary>
    public class CenterIdeaHelper
    {
        //列表管理器
        private DataGridHelper Manager_DataGrid;
        //操作面板
        private IdeaActionHelper Helper_Action;
        //编辑面板
        private IdeaEditHelper Helper_Edit;
        //视图
        private readonly CenterIdea c_Control;
        //创意新增
        private TemplateSearchAdd c_AddIdea;

        //筛选器
        private PopupFilter c_Filter = new PopupFilter();

        //创意视图的排序
        private List<SqlSort> c_DgvSorts = DataGridConfig.Idea.DefaultSort;

        //当前记录的Key
        private DBKey c_DataKey;
        //报表时间
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();
        //创意视图的排序
        private List<SqlSort> c_OldSorts = DataGridConfig.Idea.DefaultSort;
        //筛选条件
        private List<SqlWhere> c_OldSqlWheres;
        //是否需要重载
        private bool mIsNeedReload = false;
        //记录后台加载线程
        private LIFOTaskTimer m_TaskTimer;

        #region 快捷键
        //新建快捷键
        private RoutedCommand Command_New = new RoutedCommand();
        //复制快捷键
        private RoutedCommand Command_Copy = new RoutedCommand();
        //剪切快捷键
        private RoutedCommand Command_Cut = new RoutedCommand();
        //删除快捷键
        private RoutedCommand Command_Delete = new RoutedCommand();
        //粘贴快捷键
        private RoutedCommand Command_Paste = new RoutedCommand();
        //恢复还原快捷键
        private RoutedCommand Command_Restore = new RoutedCommand();
        //全选快捷键
        private RoutedCommand Command_SelectAll = new RoutedCommand();
        //代码设置全选框时屏蔽事件
        private bool IsEventReportChecked = false;
        #endregion
        /// <summary>
        /// The control is stored before SetInit runs, because SetInit dereferences c_Control
        /// throughout. An exception is logged and not rethrown, so a failed initialisation leaves
        /// the helper only partly wired but still constructed.
        /// </summary>
        public CenterIdeaHelper(CenterIdea aControl)
        {
            try
            {
                c_Control = aControl;
                SetInit();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #region 初始化
        //初始化
        private void SetInit()
        {
            try
            {
                // Freezes the first five columns and caps each of their widths at 600. The loop
                // indexes Columns[0..4] directly, so the grid must define at least five columns.
                // With fewer, the exception lands in the catch below and every later wiring step
                // in SetInit is skipped.
                c_Control.CenterIdeaGrid.FrozenColumnCount = 5;
                for (int i = 0; i < c_Control.CenterIdeaGrid.FrozenColumnCount; i++)
                {
                    c_Control.CenterIdeaGrid.Columns[i].MaxWidth = 600;
                }

                //数据处理线程
                m_TaskTimer = new LIFOTaskTimer(TaskTimerStart);

                //操作面板初始化
                Helper_Action = new IdeaActionHelper(c_Control.ActionPanel_Idea);
                //编辑面板初始化
                Helper_Edit = new IdeaEditHelper(c_Control.Edit_Idea);
                //数据表格管理
                Manager_DataGrid = new DataGridHelper(
                    c_Control, 
                    c_Control.CenterIdeaGrid,
                    c_Control.MyScrollBar,
                    c_Control.BusySign);

                //全选
                c_Control.SelectAllCheck.Checked += SelectAllCheck_Checked;
                // Both checkbox handlers return early while IsEventReportChecked is true. This
                // lets SetStateReloadBool set the box from code without re-running the select or
                // clear logic.
                c_Control.SelectAllCheck.Unchecked += SelectAllCheck_Unchecked;

                //设置数据表格的显示内容
                Manager_DataGrid.GridCopyItem = Grid_CopyItem;
                // The grid manager calls back into this class through these delegates for copying
                // items, loading rows, building the index command, selection changes, sorting and
                // record counts. They are assigned before InitControl is called below.
                Manager_DataGrid.GridDoubleClick = Grid_DoubleClick;
                Manager_DataGrid.GridEditorLoad = Grid_EditorLoad;
                Manager_DataGrid.GridLoadData = Grid_LoadData;
                Manager_DataGrid.GridSelectCountChanged = Grid_SelectCountChanged;
                Manager_DataGrid.GridSelectIndexCommand = Grid_SelectIndexCommand;
                Manager_DataGrid.GridSetSelectValue = Grid_SetSelectValue;
                Manager_DataGrid.GridSortBindingDataIndex = Grid_SortBindingDataIndex;
                Manager_DataGrid.GridUpdateEditData = Grid_UpdateEditData;
                Manager_DataGrid.GridUpdateRecordCount = Grid_UpdateRecordCount;
                Manager_DataGrid.GridClearMateInfo = Grid_ClearMateInfo;

                // DefaultSorts receives the same list object that c_OldSorts holds at this moment.
                // In-place changes to that list are therefore visible to both.
                Manager_DataGrid.DefaultSorts = c_OldSorts;
                Manager_DataGrid.ShowColumns = DataGridConfig.Idea.GridShowColumns.ToArray();
                Manager_DataGrid.IndexColumn = DataGridConfig.Idea.IndexColumn;
                // InitControl runs only after the callbacks, default sort, shown columns and index
                // column have all been set on the manager.
                Manager_DataGrid.InitControl();
                //表头筛选
                c_Control.Filter_LabelControl.FilterClearEvent += btn_Filter_Clear_Click;
                // The three close events clear, in order, one header filter, the keyword text
                // filter and the template search. After each change the view is redisplayed
                // through MainManager.
                c_Control.Filter_LabelControl.FilterHeaderCloseEvent += FilterHeaderClose;
                c_Control.Filter_LabelControl.FilterTextCloseEvent += FilterTextClose;
                c_Control.Filter_LabelControl.FilterTemplateCloseEvent += FilterTemplateClose;
                //表头
                c_Control.CenterIdeaGrid.AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(Filter_HeadFilter_Checked));
                //关键字搜索
                c_Control.TextBox_Search.Search += Txt_Search_Search;
                //下拉选择
                c_Control.comboBox_Search.InitControl(Editor.Domain.Common.CommonDataSource.IdeaSearchSource);
                // The combo box hands the chosen CommonControlItem to Common_SelectionChanged,
                // which forwards it to AdvancedSearchTool together with the current key.
                c_Control.comboBox_Search.SelectionChanged = x => Common_SelectionChanged(x);

                //列
                c_Control.Button_Column.Click += Button_ReportColumn_Click;
                //复制
                c_Control.Menu_Copy.Click += Button_Copy_Click;
                //剪切
                c_Control.Menu_Cut.Click += Button_Cut_Click;
                //粘贴
                c_Control.Menu_Paste.Click += Button_Paste_Click;
                //删除
                c_Control.Menu_Delete.Click += Button_Delete_Click;
                //恢复并添加
                c_Control.Menu_DeleteReAdd.Click += Button_DeleteReAdd_Click;
                //还原
                c_Control.Menu_Restore.Click += Button_Restore_Click;
                //上传
                c_Control.Menu_Upload.Click += Menu_Upload_Click;
                //导出
                c_Control.Menu_Export.Click += Menu_Export_Click;
                //全选
                c_Control.Menu_SelectAll.Click += Menu_SelectAll_Click;

                // The header-area config button and Button_Column share one handler, so both open
                // the same column dialog.
                c_Control.h_Column_Config.Click += Button_ReportColumn_Click;

                // The saved column layout is applied after the grid manager is initialised. It
                // overrides visibility, order, width and header text for every column whose header
                // matches a saved entry.
                Fill_Datagrid_Header();

                // Each of the seven hotkeys is bound only when HotkeyManager returns a model for
                // its list id. When no model is returned, that CommandBinding/KeyBinding pair is
                // left untouched and no shortcut exists for that action.
                HotkeyModel aHotkey = null;

                // Binding pattern: the binding gets this instance's RoutedCommand and an Executed
                // handler, and the KeyBinding gets the configured key and modifiers and then
                // points at the same command.
                aHotkey = HotkeyManager.GetHotkey(EListId.IdeaNewId);
                if (aHotkey != null)
                {
                    c_Control.CommandBinding1.Command = Command_New;
                    c_Control.CommandBinding1.Executed += Command_New_Executed;
                    c_Control.KeyBinding1.Key = aHotkey.Key;
                    c_Control.KeyBinding1.Modifiers = aHotkey.Modifier;
                    c_Control.KeyBinding1.Command = c_Control.CommandBinding1.Command;
                }

                aHotkey = HotkeyManager.GetHotkey(EListId.IdeaCopyId);
                if (aHotkey != null)
                {
                    c_Control.CommandBinding2.Command = Command_Copy;
                    c_Control.CommandBinding2.Executed += Command_Copy_Executed;
                    c_Control.KeyBinding2.Key = aHotkey.Key;
                    c_Control.KeyBinding2.Modifiers = aHotkey.Modifier;
                    c_Control.KeyBinding2.Command = c_Control.CommandBinding2.Command;
                }

                aHotkey = HotkeyManager.GetHotkey(EListId.IdeaPasteId);
                if (aHotkey != null)
                {
                    c_Control.CommandBinding3.Command = Command_Paste;
                    c_Control.CommandBinding3.Executed += Command_Paste_Executed;
                    c_Control.KeyBinding3.Key = aHotkey.Key;
                    c_Control.KeyBinding3.Modifiers = aHotkey.Modifier;
                    c_Control.KeyBinding3.Command = c_Control.CommandBinding3.Command;
                }

                aHotkey = HotkeyManager.GetHotkey(EListId.IdeaDeleteId);
                if (aHotkey != null)
                {
                    c_Control.CommandBinding4.Command = Command_Delete;
                    c_Control.CommandBinding4.Executed += Command_Delete_Executed;
                    c_Control.KeyBinding4.Key = aHotkey.Key;
                    c_Control.KeyBinding4.Modifiers = aHotkey.Modifier;
                    c_Control.KeyBinding4.Command = c_Control.CommandBinding4.Command;
                }

                // The restore hotkey is routed to Command_Recycle_Executed, which calls
                // Helper_Action.Restore, the same call the Restore menu item reaches through
                // recoveryAction.
                aHotkey = HotkeyManager.GetHotkey(EListId.IdeaRestoreId);
                if (aHotkey != null)
                {
                    c_Control.CommandBinding5.Command = Command_Restore;
                    c_Control.CommandBinding5.Executed += Command_Recycle_Executed;
                    c_Control.KeyBinding5.Key = aHotkey.Key;
                    c_Control.KeyBinding5.Modifiers = aHotkey.Modifier;
                    c_Control.KeyBinding5.Command = c_Control.CommandBinding5.Command;
                }

                aHotkey = HotkeyManager.GetHotkey(EListId.IdeaCutId);
                if (aHotkey != null)
                {
                    c_Control.CommandBinding6.Command = Command_Cut;
                    c_Control.CommandBinding6.Executed += Command_Cut_Executed;
                    c_Control.KeyBinding6.Key = aHotkey.Key;
                    c_Control.KeyBinding6.Modifiers = aHotkey.Modifier;
                    c_Control.KeyBinding6.Command = c_Control.CommandBinding6.Command;
                }

                // The select-all hotkey runs SelectedAction directly. It does not toggle
                // SelectAllCheck; SelectedAction sets the box itself afterwards.
                aHotkey = HotkeyManager.GetHotkey(EListId.IdeaSelectAllId);
                if (aHotkey != null)
                {
                    c_Control.CommandBinding7.Command = Command_SelectAll;
                    c_Control.CommandBinding7.Executed += Command_SelectAll_Executed;
                    c_Control.KeyBinding7.Key = aHotkey.Key;
                    c_Control.KeyBinding7.Modifiers = aHotkey.Modifier;
                    c_Control.KeyBinding7.Command = c_Control.CommandBinding7.Command;
                }

                // The edit and action helpers read the selection through delegates instead of
                // holding the grid manager. Each call therefore returns the selection at that
                // moment, not a copy taken at setup.
                Helper_Edit.GetSelectedUuid = ToGetSelected;

                Helper_Action.GetSelectedUuid = ToGetSelected;
                Helper_Action.GetAllUuid = ToGetIndexAll;
                // GetKey returns c_DataKey when it is called. The result can be null before the
                // first load and after a clear.
                Helper_Action.GetKey = GetCommandParam;

                // The log toggle resizes the edit row: checked gives a fixed 270-pixel height with
                // a 32-pixel minimum, and unchecked returns to Auto with no minimum.
                c_Control.Button_BindLog.Unchecked += Button_ShowLog_Unchecked;
                c_Control.Button_BindLog.Checked += Button_ShowLog_Checked;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Button_ShowLog_Checked(object sender, RoutedEventArgs e)
        {
            // A fixed height is used so the edit row keeps a set size while the log is shown.
            c_Control.RowDefinition_Edit.Height = new GridLength(270);
            c_Control.RowDefinition_Edit.MinHeight = 32;
        }

        private void Button_ShowLog_Unchecked(object sender, RoutedEventArgs e)
        {
            // Auto lets the row shrink back to its content once the log is hidden.
            c_Control.RowDefinition_Edit.Height = GridLength.Auto;
            c_Control.RowDefinition_Edit.MinHeight = 0;
        }
        #endregion
        //获取当前选中的Uuid
        private List<long> ToGetSelected()
        {
            // Selection and index lists come from the grid manager, which owns the selected and
            // indexed Uuids.
            return Manager_DataGrid.ToGetSelected();
        }
        //获取所有的Uuid
        private List<long> ToGetIndexAll()
        {
            return Manager_DataGrid.ToGetIndexAll();
        }
        private DBKey GetCommandParam()
        {
            // This is the key recorded by the last processed load task. TaskTimerStart and the
            // no-argument TaskTimerStart write it under lock(this).
            return c_DataKey;
        }
        #region Id Transaction
        //复制
        private void Button_Copy_Click(object sender, RoutedEventArgs e)
        {
            // These menu handlers only forward to the matching *Action method. Those methods catch
            // and log as well, so this outer catch mainly guards the call itself.
            try
            {
                CopyAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //剪切
        private void Button_Cut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CutAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //删除
        private void Button_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //删除还原
        private void Button_DeleteReAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteReAddAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //导出
        private void Menu_Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ExportAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //粘贴
        private void Button_Paste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PasteAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //还原
        private void Button_Restore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                recoveryAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //全选
        private void Menu_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //上传
        private void Menu_Upload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UploadAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //清除筛选器
        private void btn_Filter_Clear_Click(object sender, RoutedEventArgs e)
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

        //清除列筛选
        private void FilterHeaderClose(object sender, RoutedEventArgs e)
        {
            try
            {
                // The header-filter key passed on is sender.ToString(). It clears the right entry
                // only if it equals the aText key that UpdateHeaderFiter stored for that column.
                FilterHeaderClose(sender.ToString());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //清除文本筛选
        private void FilterTextClose(object sender, RoutedEventArgs e)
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

        //清除使用的模板搜索
        private void FilterTemplateClose(object sender, RoutedEventArgs e)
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
        #endregion
        //表头筛选
        private void Filter_HeadFilter_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // This handler is registered on the grid for every ToggleButton Checked routed
                // event. Only a toggle named "HeaderFilterButton" continues, so other toggle
                // buttons in the grid are ignored.
                System.Windows.Controls.Primitives.ToggleButton aButton = e.OriginalSource as System.Windows.Controls.Primitives.ToggleButton;
                if (aButton != null &&
                       aButton.Name == "HeaderFilterButton")
                {
                    // The header filter button carries its DataGridColumnHeader in Tag. Without a
                    // header or a column, no popup is shown.
                    DataGridColumnHeader aColumnHeader = aButton.Tag as DataGridColumnHeader;
                    if (aColumnHeader == null)
                    {
                        return;
                    }
                    DataGridColumn aColumn = aColumnHeader.Column;
                    if (aColumn == null)
                    {
                        return;
                    }

                    string aSort = aColumn.SortMemberPath.ToLower();
                    // The displayed header text picks the switch case below. A header with no
                    // matching case opens nothing, and renaming a column header changes which
                    // filter it gets.
                    string aHeaderText = aColumn.Header.ToString();

                    // The new dictionary is only a placeholder. TryGetValue replaces it with the
                    // stored header searches for Idea, or with null when none exist.
                    var aOldSearch = new ConcurrentDictionary<string, MHeaderSearch>();

                    if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Idea, out aOldSearch))
                    {
                        if (aOldSearch != null)
                        {
                            // At most four header filters may be active for Idea. With four
                            // already set, the popup opens in TipFilter mode and the method
                            // returns before Sure_Delegate is assigned, so no fifth filter can be
                            // confirmed. For example, four chips present plus a click on a fifth
                            // column gives only the tip.
                            if (aOldSearch.Count >= 4)
                            {
                                c_Filter.Popup("", aHeaderText, aButton, FilterEnum.TipFilter, 2, false);
                                return;
                            }
                        }
                    }

                    // Confirming the popup calls UpdateHeaderFiter with the first Popup argument
                    // as the filter key and the chosen sign, values and type.
                    c_Filter.Sure_Delegate = UpdateHeaderFiter;
                    // Text columns set FilterSignSource, enum columns set FilterItemSource, and
                    // date or digit columns set neither. The one c_Filter instance is reused, so a
                    // source set by an earlier popup stays on it. In some cases the key argument
                    // differs from the header text, and the stored filter key is that first
                    // argument.
                    switch (aHeaderText)
                    {
                        case "位号":
                            c_Filter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            c_Filter.Popup("位号", aHeaderText, aButton, FilterEnum.TextFilter, 2, false);
                            break;
                        case "功能区域":
                            c_Filter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            c_Filter.Popup("功能区域", aHeaderText, aButton, FilterEnum.TextFilter, 2, false);
                            break;
                        case "设备命名":
                            c_Filter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            c_Filter.Popup("设备命名", aHeaderText, aButton, FilterEnum.TextFilter, 2, false);
                            break;
                        case "描述":
                            c_Filter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            c_Filter.Popup("描述", aHeaderText, aButton, FilterEnum.TextFilter, 2, false);
                            break;
                        case "采集状态":
                            c_Filter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.IdeaOnlineStatus);
                            c_Filter.Popup("点表联机状态", aHeaderText, aButton, FilterEnum.EnumFilter, 2, false);
                            break;
                        case "移动端联机":
                            c_Filter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.IdeaMobileOnlineStatus);
                            c_Filter.Popup("设备终端联机状态", aHeaderText, aButton, FilterEnum.EnumFilter, 2, false);
                            break;
                        case "状态":
                            c_Filter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                            c_Filter.Popup("投入状态", aHeaderText, aButton, FilterEnum.EnumFilter, 2, false);
                            break;
                        case "组态位号":
                            c_Filter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            c_Filter.Popup("组态位号", aHeaderText, aButton, FilterEnum.TextFilter, 2, false);
                            break;
                        case "站态位号":
                            c_Filter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            c_Filter.Popup("站态位号", aHeaderText, aButton, FilterEnum.TextFilter, 2, false);
                            break;
                        case "变更时间":
                            c_Filter.Popup("变更时间", aHeaderText, aButton, FilterEnum.DateFilter, 2, false);
                            break;
                        case "评估":
                            c_Filter.Popup("评估", aHeaderText, aButton, FilterEnum.DigitFilter, 2, false);
                            break;
                        case "来源":
                            c_Filter.Popup("来源", aHeaderText, aButton, FilterEnum.DigitFilter, 0, false);
                            break;
                        case "级别":
                            c_Filter.Popup("级别", aHeaderText, aButton, FilterEnum.DigitFilter, 0, false);
                            break;
                        case "措施":
                            c_Filter.Popup("措施", aHeaderText, aButton, FilterEnum.DigitFilter, 0, false);
                            break;
                        case "能否使用":
                            c_Filter.Popup("能否使用", aHeaderText, aButton, FilterEnum.DigitFilter, 0, false);
                            break;
                        case "是否处理":
                            c_Filter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.IdeaIsMedicalStatus);
                            c_Filter.Popup("是否处理", aHeaderText, aButton, FilterEnum.EnumFilter, 2, false);
                            break;
                        case "回路号":
                            c_Filter.Popup("回路号", aHeaderText, aButton, FilterEnum.DigitFilter, 0, false);
                            break;
                        case "卡件号":
                            c_Filter.Popup("卡件号", aHeaderText, aButton, FilterEnum.DigitFilter, 0, false);
                            break;
                        case "通道号":
                            c_Filter.Popup("通道号", aHeaderText, aButton, FilterEnum.DigitFilter, 0, false);
                            break;
                        case "检修工作":
                            c_Filter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            c_Filter.Popup("检修工作", aHeaderText, aButton, FilterEnum.TextFilter, 2, false);
                            break;
                        case "标签":
                            c_Filter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                            // The tag column is keyed by JW_Idea.Tag instead of a header string.
                            // It opens an EditStateFilter over TagSource, and it is the only case
                            // here whose last Popup argument is true.
                            c_Filter.Popup(JW_Idea.Tag, aHeaderText, aButton, FilterEnum.EditStateFilter, 0, true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #region SelectedAllCheck
        //设置创意选择框选中
        private void SelectAllCheck_Checked(object a, RoutedEventArgs b)
        {
            try
            {
                // Checking the box selects every indexed row through SelectedAction.
                SelectedAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //设置创意选择框不选中
        private void SelectAllCheck_Unchecked(object a, RoutedEventArgs b)
        {
            try
            {
                // Unchecking clears the selection only when at least one row is selected, as
                // cancelAction checks.
                cancelAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
        #region 数据处理
        // 是否需要重新加载
        private bool NeedReload()
        {
            // The flag forces the next keyed load to rebuild the index. The worker reads it and
            // resets it in the same step, so one SetNeedReload causes exactly one full reload.
            return mIsNeedReload;
        }
        private void SetNeedReload(bool value)
        {
            mIsNeedReload = value;
        }
        //设置需要重载
        public void SetNeedReload()
        {
            // Public entry for callers that changed data outside the grid and need the next
            // ToDisplayCenter to reload even when the key, sort and filters are unchanged.
            try
            {
                SetNeedReload(true);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //TaskTimer开始,清空视图
        public void ToClearDisplayCenter()
        {
            try
            {
                if (c_Control != null)
                {
                    // A task with a null TaskParam takes the worker's clear branch rather than a
                    // load.
                    var aTask = new LIFOTaskState(null);
                    m_TaskTimer.AddTask(aTask);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //异步加载视图
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (c_Control != null)
                {
                    // A null key is queued the same way as ToClearDisplayCenter, so displaying
                    // nothing clears the view.
                    if (akey == null)
                    {
                        var aTask = new LIFOTaskState(null);
                        m_TaskTimer.AddTask(aTask);
                    }
                    else
                    {
                        // The key is wrapped in an object[] because the worker casts TaskParam to
                        // object[] and reads element 0 as the DBKey.
                        var aTask = new LIFOTaskState(new object[] { akey });
                        m_TaskTimer.AddTask(aTask);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //清空视图
        public void ToClearCenter()
        {
            try
            {
                // Clears on the calling thread instead of through the task timer. It then polls
                // BindingComplate every 10 ms and returns only once the grid manager reports
                // binding complete, so the caller blocks for as long as binding takes.
                TaskTimerStart();
                while (Manager_DataGrid.BindingComplate == false)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //私用的清除视图
        private void TaskTimerStart()
        {
            try
            {
                // c_DataKey is written under lock(this), the same lock the worker holds while
                // updating it.
                lock (this)
                {
                    c_DataKey = null;
                }
                // After a clear, the next keyed load must rebuild the index even if it uses the
                // same key as before.
                SetNeedReload(true);
                Manager_DataGrid.ToBindingDataClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //TaskTimer的开始函数
        private void TaskTimerStart(LIFOTaskState akey)
        {
            try
            {
                // A task carrying a parameter is a load and anything else is a clear. A task
                // flagged TaskCancel returns before any state changes in either branch.
                if (akey != null && akey.TaskParam != null)
                {
                    if (akey.TaskCancel == true)
                    {
                        return;
                    }

                    // An element 0 that is not a DBKey gives null. The comparisons still run, but
                    // c_DataKey keeps its previous Key and DBType.
                    DBKey aNewKey = ((object[])akey.TaskParam)[0] as DBKey;
                    bool aNeedReload = false;

                    // The one-shot reload flag is consumed here, whether or not the later checks
                    // would also have forced a reload.
                    if (NeedReload() == true)
                    {
                        SetNeedReload(false);
                        aNeedReload = true;
                    }

                    if (aNeedReload == false)
                    {
                        // A different key from the one last loaded forces a reload instead of an
                        // in-place update.
                        if (DataGridCompare.CompareDBKey(aNewKey, c_DataKey) == false)
                        {
                            aNeedReload = true;
                        }
                    }

                    // c_DataKey is updated in place, or created empty the first time, rather than
                    // replaced. Anyone holding the object from GetCommandParam sees the new DBType
                    // and Key.
                    lock (this)
                    {
                        if (c_DataKey == null)
                        {
                            c_DataKey = new DBKey();
                        }

                        if (aNewKey != null)
                        {
                            c_DataKey.DBType = aNewKey.GetDBType();
                            c_DataKey.Key = aNewKey.Key;
                        }
                    }

                    // Each check runs only while no reload is needed yet, but the recorded values
                    // below are updated every pass. Stored state therefore always matches the
                    // latest request. Example: same key, same filters, new sort: CompareSqlSort
                    // returns false and the index is rebuilt.
                    if (aNeedReload == false)
                    {
                        if (DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter) == false)
                        {
                            aNeedReload = true;
                        }
                    }

                    // The report filter is copied field by field into the static record.
                    // Grid_LoadData and Grid_SelectIndexCommand pass this record to BIdea, so rows
                    // load with the filter captured here and not the live one.
                    mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;

                    if (aNeedReload == false)
                    {
                        if (DataGridCompare.CompareSqlSort(c_OldSorts, c_DgvSorts) == false)
                        {
                            aNeedReload = true;
                        }
                    }
                    // c_OldSorts now refers to the same list object as c_DgvSorts. Later in-place
                    // changes to one are seen through the other until Grid_SortBindingDataIndex
                    // assigns a new list.
                    c_OldSorts = c_DgvSorts;

                    // The filter SQL is rebuilt from FilterManager on every keyed load and stored
                    // as the baseline for the next comparison.
                    var aSqlWheres = FilterManager.GetFilterSql(EDataType.Idea);
                    if (aNeedReload == false)
                    {
                        if (DataGridCompare.CompareSqlWhere(c_OldSqlWheres, aSqlWheres) == false)
                        {
                            aNeedReload = true;
                        }
                    }
                    c_OldSqlWheres = aSqlWheres;

                    // A reload rebuilds the index from the key, filters and sorts. Otherwise only
                    // the rows already bound are refreshed for the key.
                    if (aNeedReload == true)
                    {
                        Manager_DataGrid.ToLoadBindingDataIndex(c_DataKey, c_OldSqlWheres, c_OldSorts);
                    }
                    else
                    {
                        Manager_DataGrid.ToBindingDataUpdate(c_DataKey);
                    }
                    // The edit panel is reloaded after both paths so it tracks the current key.
                    Helper_Edit.ToLoadData(c_DataKey);
                }
                else
                {
                    if (akey.TaskCancel == true)
                    {
                        return;
                    }
                    // The clear branch resets the key, arms a full reload and empties the grid
                    // binding.
                    TaskTimerStart();
                }

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
        //添加创意，删除创意的后续处理
        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            // After adds or deletes elsewhere, the grid manager patches its index with the added
            // and removed Uuids instead of doing a full reload.
            Manager_DataGrid.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }
        //报表列是否可见
        public void ShowReportColumn(bool aShow)
        {
            try
            {
                // The visibility change runs through InvokeHelper.InvokeOnCheck on the control's
                // dispatcher, so callers may come from any thread.
                InvokeHelper.InvokeOnCheck(c_Control, () =>
                {
                    Visibility aReportVisibility = System.Windows.Visibility.Collapsed;

                    if (aShow == true)
                    {
                        aReportVisibility = Visibility.Visible;
                    }
                    else
                    {
                        aReportVisibility = Visibility.Collapsed;

                        // Hiding the report columns also drops sorts and header filters on them,
                        // so no hidden column keeps ordering or filtering the rows.
                        ClearReportSortAndHeader();
                    }

                    // Each report column's Visibility is written only when it differs from the
                    // target value.
                    if (c_Control.RCost.Visibility != aReportVisibility)
                    {
                        c_Control.RCost.Visibility = aReportVisibility;
                    }

                    if (c_Control.RClick.Visibility != aReportVisibility)
                    {
                        c_Control.RClick.Visibility = aReportVisibility;
                    }

                    if (c_Control.RImpression.Visibility != aReportVisibility)
                    {
                        c_Control.RImpression.Visibility = aReportVisibility;
                    }

                    if (c_Control.RCtr.Visibility != aReportVisibility)
                    {
                        c_Control.RCtr.Visibility = aReportVisibility;
                    }

                    if (c_Control.RCpc.Visibility != aReportVisibility)
                    {
                        c_Control.RCpc.Visibility = aReportVisibility;
                    }
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Removes report-column sorts from c_OldSorts in place and closes header filters keyed by
        /// report columns. Example: sorts of cost descending plus one plain column leave only the
        /// plain column. Sorts holding only report columns become empty and fall back to
        /// DefaultSort.
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                if (c_OldSorts != null)
                {
                    // RemoveAll changes the list object itself, so c_DgvSorts sees the removal
                    // whenever it holds the same list.
                    c_OldSorts.RemoveAll(s =>
                    {
                        return DataGridConfig.Idea.ReportColumns.Contains(s.ColumnName);
                    });
                }

                // Only the empty-or-null case resets both sort fields. A list that still has
                // entries is kept as it is.
                if (c_OldSorts == null || c_OldSorts.Count == 0)
                {
                    c_OldSorts = DataGridConfig.Idea.DefaultSort;
                    c_DgvSorts = c_OldSorts;
                }

                // Header searches are keyed by column name, so each report column name is looked
                // up and closed individually.
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.Idea) &&
                    FilterManager.MainFilter.HeaderSearch[EDataType.Idea] != null)
                {
                    foreach (var item in DataGridConfig.Idea.ReportColumns)
                    {
                        if (FilterManager.MainFilter.HeaderSearch[EDataType.Idea].ContainsKey(item))
                        {
                            FilterManager.CloseHeaderSearch(EDataType.Idea, item);
                        }
                    }
                }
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
                InvokeHelper.InvokeOnCheck(c_Control, () =>
                {


                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #region Command
        //新建 
        private void Command_New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Hotkey commands call the action helper directly instead of going through the menu's
            // *Action wrappers. Each one still logs its own exceptions.
            try
            {
                Helper_Action.DirectAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Command_Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Helper_Action.DirectCopy();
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
                Helper_Action.DirectCut();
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
                Helper_Action.DirectDelete();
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
                Helper_Action.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Command_Recycle_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Helper_Action.Restore();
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
                // The select-all hotkey shares SelectedAction with the checkbox, including the
                // IsEventReportChecked guard.
                SelectedAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //恢复设置
        private void SetStateReloadBool(bool? value)
        {
            // Sets the tri-state box from code: true means all rows selected, false none, and null
            // mixed. IsEventReportChecked is raised around the assignment so the Checked/Unchecked
            // handlers return immediately.
            if (c_Control != null)
            {
                InvokeHelper.Invoke(c_Control, () =>
                {
                    IsEventReportChecked = true;
                    c_Control.SelectAllCheck.IsChecked = value;
                    IsEventReportChecked = false;
                }, DispatcherPriority.Normal);
            }
        }
        #endregion
        #region ActionProcess
        //全选
        private void SelectedAction()
        {
            try
            {
                // This guard stops the box's Checked event, raised by SetStateReloadBool, from
                // running select-all a second time.
                if (IsEventReportChecked == true)
                {
                    return;
                }
                // BindingComplate is read before selecting. The box is set to checked only if
                // binding was complete at that point; otherwise it is set to null (indeterminate).
                bool aComplate = Manager_DataGrid.BindingComplate;

                // The selection is cleared first and then every index currently known to the
                // manager is selected, so rows outside the index stay unselected.
                Manager_DataGrid.ToClearSelect();

                var aIndexs = Manager_DataGrid.ToGetIndexAll();
                if (aIndexs != null &&
                    aIndexs.Count > 0)
                {
                    foreach (var index in aIndexs)
                    {
                        Manager_DataGrid.ToSetSelect(index);
                    }
                }

                // Bound rows and the edit panel are refreshed so the new selection shows in both.
                Manager_DataGrid.ToBindingDataUpdate(c_DataKey);
                Helper_Edit.ToLoadData(c_DataKey);

                if (aComplate == true)
                {
                    SetStateReloadBool(true);
                }
                else
                {
                    SetStateReloadBool(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        //全不选
        private void cancelAction()
        {
            try
            {
                if (IsEventReportChecked == true)
                {
                    return;
                }

                // With nothing selected, unchecking does nothing here: no refresh and no state
                // write.
                if (Manager_DataGrid.ToGetSelectCount() != 0)
                {
                    Manager_DataGrid.ToClearSelect();
                    Manager_DataGrid.ToBindingDataUpdate(c_DataKey);
                    Helper_Edit.ToLoadData(c_DataKey);

                    SetStateReloadBool(false);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
        #region FilterProcess
        //清除视图筛选器
        private void FilterClear()
        {
            // Clears every Idea filter, then requests a redisplay through MainManager with the
            // current key. The next load sees the changed filter SQL.
            FilterManager.CloseAll(EDataType.Idea);
            MainManager.ToDisplayCenter(c_DataKey);
        }

        //清除列筛选
        private void FilterHeaderClose(string aText)
        {
            // Clears the single header filter stored under aText, then requests a redisplay.
            FilterManager.CloseHeaderSearch(EDataType.Idea, aText);
            MainManager.ToDisplayCenter(c_DataKey);
        }

        //清除文本筛选
        private void FilterTextClose()
        {
            // Clears the keyword filter for Idea, then requests a redisplay.
            FilterManager.CloseTextSearch(EDataType.Idea);
            MainManager.ToDisplayCenter(c_DataKey);
        }

        //清除使用的模板搜索
        private void FilterTemplateClose()
        {
            // Clears the template search for Idea, then requests a redisplay.
            FilterManager.CloseTemplateSearch(EDataType.Idea);
            MainManager.ToDisplayCenter(c_DataKey);
        }
        //更新表头过滤
        private void UpdateHeaderFiter(string aText, FilterSign aSign, List<FilterItem> aValues, FilterEnum aFilterType, string aCell)
        {
            // Converts popup values and sign into the form FilterManager stores: a
            // CommonControlItem list and an ESqlSearchSign.
            List<CommonControlItem> aControlItems = HeaderSearchFilterConvert.HeaderItemToControlItem(aValues);
            ESqlSearchSign aSearch = HeaderSearchFilterConvert.HeaderSignToSearchSign(aSign);

            MHeaderSearchItem aMHeaderSearchItem = new MHeaderSearchItem();
            // Union and report columns get an empty TableName, while other columns are qualified
            // with JW_Idea.TableName. Grid_SortBindingDataIndex applies the same rule to sorts.
            if (DataGridConfig.Idea.UnionColumns.Contains(aText) ||
                DataGridConfig.Idea.ReportColumns.Contains(aText))
            {
                aMHeaderSearchItem.TableName = string.Empty;
            }
            else
            {
                aMHeaderSearchItem.TableName = JW_Idea.TableName;
            }
            aMHeaderSearchItem.SearchName = aText;
            aMHeaderSearchItem.SearchType = EDataType.Idea;
            aMHeaderSearchItem.SearchSign = aSearch;
            aMHeaderSearchItem.ValueList = new List<object>();
            aMHeaderSearchItem.TextList = new List<string>();

            // Null items and items with a null Value are skipped, so ValueList and TextList grow
            // together and stay index-aligned.
            foreach (var item in aControlItems)
            {
                if (item != null && item.Value != null)
                {
                    aMHeaderSearchItem.ValueList.Add(item.Value);
                    aMHeaderSearchItem.TextList.Add(item.Text.ToString());
                }
            }

            string aHeaderText = string.Empty;

            // The chip label depends on the operator. For BetweenAnd with aCell "Cost" and texts "1"
            // and "5" the label is "Cost1-5". BetweenAnd needs two values, and with fewer the label
            // stays empty. Other operators list every text joined by commas inside brackets.
            switch (aSearch)
            {
                // Contain and NotContain use only the first text, with no operator text between.
                // For example aCell "Name" and text "abc" give "Nameabc".
                case ESqlSearchSign.Contain:
                    {
                        if (aMHeaderSearchItem.ValueList.Count >= 1)
                        {
                            aHeaderText = string.Format("{0}{1}", aCell, aMHeaderSearchItem.TextList[0]);
                        }
                    }
                    break;
                case ESqlSearchSign.NotContain:
                    {
                        if (aMHeaderSearchItem.ValueList.Count >= 1)
                        {
                            aHeaderText = string.Format("{0}{1}", aCell, aMHeaderSearchItem.TextList[0]);
                        }
                    }
                    break;
                case ESqlSearchSign.BetweenAnd:
                    {
                        if (aMHeaderSearchItem.ValueList.Count > 1)
                        {
                            aHeaderText = string.Format("{0}{1}-{2}", aCell, aMHeaderSearchItem.TextList[0], aMHeaderSearchItem.TextList[1]);
                        }
                    }
                    break;
                default:
                    {
                        if (aMHeaderSearchItem.ValueList.Count > 0)
                        {
                            string aText_2 = String.Join(",", aMHeaderSearchItem.TextList.ToArray());
                            // The default label puts the sign's attached text between the cell
                            // name and the bracketed list. Two texts "1" and "2" give aCell, then
                            // that text, then "(1,2)".
                            aHeaderText = string.Format("{0}{1}({2})", aCell, aSearch.GetAttachBinderData(), aText_2);
                        }
                    }
                    break;
            }

            MHeaderSearch aMHeaderSearch = new MHeaderSearch();

            aMHeaderSearch = new MHeaderSearch();
            // Name is the chip label and Uuid is the key aText. SetHeaderSearch stores under the
            // same key, which FilterHeaderClose and the four-filter limit both rely on.
            aMHeaderSearch.Name = aHeaderText;
            aMHeaderSearch.SearchItems = new List<MHeaderSearchItem> { aMHeaderSearchItem };
            aMHeaderSearch.Uuid = aText;

            FilterManager.SetHeaderSearch(EDataType.Idea, aMHeaderSearch, aText, aHeaderText);
            // The redisplay uses the current key, so the new header filter applies to the rows
            // already in view.
            MainManager.ToDisplayCenter(c_DataKey);
        }
        #endregion
        //关键字搜索
        private void Txt_Search_Search(object sender, RoutedEventArgs e)
        {
            try
            {
                bool aIsExact;
                // Any IsExact value other than true counts as a loose search.
                if (c_Control.TextBox_Search.IsExact == true)
                {
                    aIsExact = true;
                }
                else
                {
                    aIsExact = false;
                }
                // An empty or missing line list closes the text search instead of storing an empty
                // one.
                List<string> aLines = c_Control.TextBox_Search.GetLines();
                if (aLines != null &&
                    aLines.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.Idea, aLines, aIsExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.Idea);
                }
                // Redisplay is requested only when a key has been loaded. With no key, the filter
                // is stored but nothing reloads until a later display.
                DBKey aKey = GetCommandParam();
                if (aKey != null)
                {
                    MainManager.ToDisplayCenter(aKey);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        //下拉框选择
        private void Common_SelectionChanged(CommonControlItem item)
        {
            try
            {
                // The current key, c_AddIdea and the chosen item are handed to AdvancedSearchTool
                // for the Idea data type.
                AdvancedSearchTool.SetAdvancedSearch(c_DataKey, c_AddIdea, item, EDataType.Idea);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(EDataType.Idea + ":CenterControl_SelectionChanged", ex);
            }
        }
        //清除信息
        private void Grid_ClearMateInfo()
        {
            try
            {
                // Empties the edit panel, sets both counters to zero and unchecks the select-all
                // box.
                Helper_Edit.ToLoadData(null);
                Grid_UpdateRecordCount(0, 0);
                SetStateReloadBool(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #region DataGridHelper.Delegate
        //复制单项
        private void Grid_CopyItem(object t, object y)
        {
            try
            {
                // Both arguments are cast to MIdea and Copy is called on the first with the second
                // as its argument.
                var aData = t as MIdea;
                var aNewData = y as MIdea;
                aData.Copy(aNewData);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //双击Grid项反向查找树列表
        private void Grid_DoubleClick(object data)
        {
            try
            {
                // Non-MIdea data is ignored; otherwise the tree item for the row's GroupUUID is
                // selected through MainManager.
                MIdea m_IdeaData = data as MIdea;
                if (m_IdeaData != null)
                {
                    // Double-click selects the creative's group in the tree.
                    MainManager.ToSelectTreeItem(m_IdeaData.GroupUUID);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //Grid初始化，刷新编辑面板
        private void Grid_EditorLoad()
        {
            // Called by the grid manager once it has initialised, so the edit panel loads for the
            // current key.
            ProEditData();
        }

        //加载数据
        private List<object> Grid_LoadData(DBKey aKey, List<long> aUuids, SqlColumn[] aShowColumns)
        {
            // Rows load with the recorded report filter, not the live FilterManager filter, so
            // loading stays consistent with the index built by the last task.
            return BIdea.GridLoadData(aKey, aUuids, mRecordReportFilter, aShowColumns);
        }

        //选择数量回调
        private void Grid_SelectCountChanged(int aSelectCount, int aRecordCount)
        {
            try
            {
                // Counters are updated first, then the box state is derived. Examples: 0 of 10
                // selected gives false, 10 of 10 gives true, 3 of 10 gives null, and 0 records
                // gives false.
                Grid_UpdateRecordCount(aSelectCount, aRecordCount);


                if (aRecordCount == 0 ||
                    aSelectCount == 0)
                {
                    SetStateReloadBool(false);
                }
                else
                {
                    if (aRecordCount == aSelectCount)
                    {
                        SetStateReloadBool(true);
                    }
                    else
                    {
                        SetStateReloadBool(null);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        //生成索引函数
        private DbCommand Grid_SelectIndexCommand(DBKey aKey, List<SqlWhere> aSqlwheres, List<SqlSort> aSqlsort, SqlColumn aIndexProperty)
        {
            // The index query uses the same recorded report filter as Grid_LoadData, so index and
            // rows come from matching criteria.
            return BIdea.GridSelectIndexCommand(aKey, mRecordReportFilter, aSqlwheres, aSqlsort, aIndexProperty);
        }

        //设置列表数据是否选中
        private void Grid_SetSelectValue(object aData, bool aSetValue)
        {
            try
            {
                // The selection flag lives on the row model itself as ProSelected.
                MIdea aIdea = aData as MIdea;
                aIdea.ProSelected = aSetValue;

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //排序
        private void Grid_SortBindingDataIndex(string aSortPath, ListSortDirection? aListSortDirection)
        {
            try
            {
                // An empty sort path or a null direction falls back to the configured default
                // sort.
                if (String.IsNullOrEmpty(aSortPath) ||
                aListSortDirection == null)
                {
                    c_DgvSorts = DataGridConfig.Idea.DefaultSort;
                }
                else
                {
                    // A fresh list is built, so c_DgvSorts no longer shares an object with
                    // c_OldSorts and the worker's comparison can see the change.
                    c_DgvSorts = new List<SqlSort>();
                    ESqlOrder aSqlOrder_1 = ESqlOrder.Asc;
                    // Ascending maps to Asc, Descending to Desc, and anything else to Asc.
                    switch (aListSortDirection)
                    {
                        case ListSortDirection.Ascending:
                            {
                                aSqlOrder_1 = ESqlOrder.Asc;
                            }
                            break;
                        case ListSortDirection.Descending:
                            {
                                aSqlOrder_1 = ESqlOrder.Desc;
                            }
                            break;
                        default:
                            {
                                aSqlOrder_1 = ESqlOrder.Asc;
                            }
                            break;
                    }

                    // Sorting by CreateTime adds LastUpdateTime in the same direction as the
                    // second key, so rows with equal CreateTime are ordered by LastUpdateTime.
                    if (aSortPath == "CreateTime")
                    {
                        SqlSort aSqlSort_1 = new SqlSort();
                        aSqlSort_1.ColumnName = "CreateTime";
                        aSqlSort_1.Order = aSqlOrder_1;
                        aSqlSort_1.TableName = JW_Idea.TableName;
                        c_DgvSorts.Add(aSqlSort_1);


                        SqlSort aSqlSort_2 = new SqlSort();
                        aSqlSort_2.ColumnName = "LastUpdateTime";
                        aSqlSort_2.Order = aSqlOrder_1;
                        aSqlSort_2.TableName = JW_Idea.TableName;
                        c_DgvSorts.Add(aSqlSort_2);

                    }
                    else
                    {
                        SqlSort aSqlSort_1 = new SqlSort();
                        aSqlSort_1.ColumnName = aSortPath;
                        aSqlSort_1.Order = aSqlOrder_1;
                        // Union and report columns are sorted without a table name and other
                        // columns with JW_Idea.TableName, matching how header filters are
                        // qualified.
                        if (DataGridConfig.Idea.UnionColumns.Contains(aSortPath) ||
                            DataGridConfig.Idea.ReportColumns.Contains(aSortPath))
                        {
                            aSqlSort_1.TableName = string.Empty;
                        }
                        else
                        {
                            aSqlSort_1.TableName = JW_Idea.TableName;
                        }
                        c_DgvSorts.Add(aSqlSort_1);
                    }
                }

                // Queues a load with the current key. The worker finds c_DgvSorts different from
                // c_OldSorts and rebuilds the index in the new order.
                ToDisplayCenter(c_DataKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //更新编辑数据
        private void Grid_UpdateEditData()
        {
            try
            {
                // The edit panel is emptied only when no row remains selected. With a selection it
                // is left unchanged.
                if (Manager_DataGrid.ToGetSelectCount() == 0)
                {
                    Helper_Edit.ToLoadData(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Grid_UpdateRecordCount()
        {
            try
            {
                Grid_UpdateRecordCount(Manager_DataGrid.ToGetSelectCount(), Manager_DataGrid.ToGetIndexCount());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
        #region Process
        //刷新右侧面板
        private void ProEditData()
        {
            try
            {
                // Reloads the edit panel for the current key, which can be null after a clear.
                Helper_Edit.ToLoadData(c_DataKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //复制
        private void CopyAction()
        {
            // Each *Action method in this region calls one IdeaActionHelper operation and logs its
            // exceptions, so a failing action never propagates to the UI event.
            try
            {
                Helper_Action.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //剪切
        private void CutAction()
        {
            try
            {
                Helper_Action.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //删除
        private void DeleteAction()
        {
            try
            {
                Helper_Action.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //删除还原
        private void DeleteReAddAction()
        {
            try
            {
                // Delete-and-re-add goes through its own helper call, separate from plain delete.
                Helper_Action.DirectDeleteReAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //导出
        internal void ExportAction()
        {
            try
            {
                Helper_Action.DirectExport();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //粘贴
        private void PasteAction()
        {
            try
            {
                Helper_Action.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //还原
        private void recoveryAction()
        {
            try
            {
                // The menu restore and the restore hotkey both end in Helper_Action.Restore.
                Helper_Action.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //全选
        private void SelectAction()
        {
            try
            {
                SelectedAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //上传
        private void UploadAction()
        {
            try
            {
                // Upload is started with the argument false; the hotkeys bind no upload.
                Helper_Action.DirectUpload(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        //记录grid的列配置
        private void Button_ReportColumn_Click(object sender, RoutedEventArgs e)
        {
            // Builds a ColumnItem for each column with a non-blank string header, orders them by
            // display position and offers the editable ones in SystemColumnOption. On OK it
            // applies the edits to the live columns and optionally saves them.
            try
            {
                //序号所在的列
                int aSortColumn = 0;
                List<ColumnItem> old_Items = new List<ColumnItem>();
                foreach (DataGridColumn item in c_Control.CenterIdeaGrid.Columns)
                {
                    aSortColumn++;
                    // Only columns whose header object is a string with non-blank text
                    // are offered. Other columns keep their place and visibility.
                    if (item.Header is string)
                    {
                        // The header is trimmed before the blank check and stored trimmed as
                        // DisplayName, so a saved name can differ from an untrimmed original
                        // header.
                        string aHeaderName = item.Header.ToString().Trim();
                        if (!String.IsNullOrEmpty(aHeaderName))
                        {
                            ColumnItem aColumn = new ColumnItem();
                            aColumn.IsShow = (item.Visibility == Visibility.Visible);
                            // CanEdit comes from the ExColumn attached Visible property. Only
                            // columns where it is true are shown in the dialog, and the rest keep
                            // their layout.
                            aColumn.CanEdit = Pro.ExControls.AttachedProperty.ExColumn.GetVisible(item);
                            aColumn.ColumnName = item.SortMemberPath;
                            aColumn.DisplayName = aHeaderName;
                            aColumn.ColumnWidth = item.ActualWidth;
                            aColumn.Column = item;
                            aColumn.Index = item.DisplayIndex;
                            old_Items.Add(aColumn);
                        }
                    }
                }
                //根据Index重新排序整个列表
                List<ColumnItem> new_Items = old_Items.OrderBy(a => a.Index).ToList();
                ObservableCollection<ColumnItem> aObservableCollection = new ObservableCollection<ColumnItem>();
                foreach (var item in new_Items)
                {
                    if (item.CanEdit)
                    {
                        aObservableCollection.Add(item);
                    }
                }
                // The dialog receives the collection by ref and edits the ColumnItem objects,
                // which still point at the live columns through Column.
                SystemColumnOption frm = new SystemColumnOption(ref aObservableCollection);
                frm.Owner = System.Windows.Application.Current.MainWindow;
                frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Changes are applied only when the dialog returns true; cancelling leaves every
                // column as it was.
                if (frm.ShowDialog().Value == true)
                {
                    List<ColumnItemParameter> aParameters = new List<ColumnItemParameter>();
                    foreach (var item in aObservableCollection)
                    {
                        ColumnItemParameter aItem = new ColumnItemParameter();

                        item.Column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        // Dialog positions are shifted by two when written back. A column at
                        // dialog index 0 gets DisplayIndex 2, and the saved DisplayIndex holds the
                        // shifted value too.
                        item.Column.DisplayIndex = item.Index + 2;
                        item.Column.Width = item.ColumnWidth;
                        item.Column.Header = item.DisplayName;

                        aItem.IsShow = item.IsShow;
                        aItem.DisplayIndex = item.Index + 2;
                        aItem.ColumnWidth = item.ColumnWidth;
                        aItem.DisplayName = item.DisplayName;

                        aParameters.Add(aItem);
                    }
                    //写入文件
                    if (frm.IsSaveLine)
                    {
                        // Only the columns shown in the dialog are saved, each with its shifted
                        // index, width, visibility and display name.
                        WriteConfiguration(aParameters);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("Button_ReportColumn_Click", ex);
            }
        }

        //记录Grid配置
        private void WriteConfiguration(List<ColumnItemParameter> ColumnItemParameters)
        {
            try
            {
                // The parameter list is serialised to JSON and handed to a GridHeaderManager for
                // the Idea data type, which Fill_Datagrid_Header reads back at start-up.
                string data = JsonHelper.SerializeObject(ColumnItemParameters);
                GridHeaderManager aGridHeaderManager = new GridHeaderManager(EDataType.Idea);
                aGridHeaderManager.Write(data);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("WriteConfiguration", ex);
            }
        }

        //从文本中读取配置信息
        private void Fill_Datagrid_Header()
        {
            try
            {
                GridHeaderManager aGridHeaderManager = new GridHeaderManager(EDataType.Idea);
                if (aGridHeaderManager != null)
                {
                    // An empty or missing saved list leaves the designer layout untouched.
                    List<ColumnItemParameter> Items = aGridHeaderManager.Read();

                    if (Items != null &&
                        Items.Count > 0)
                    {
                        List<DataGridColumn> aColumns = c_Control.CenterIdeaGrid.Columns.ToList();

                        foreach (var item in Items)
                        {
                            // Saved entries are matched to columns by exact header text. An entry
                            // whose name no longer matches any header is skipped.
                            var aColumn = aColumns.Find(p => p.Header.ToString().Equals(item.DisplayName));
                            if (aColumn != null)
                            {
                                aColumn.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                                // The saved DisplayIndex already includes the shift added in the
                                // column dialog, so it is applied as stored.
                                aColumn.DisplayIndex = item.DisplayIndex;
                                aColumn.Width = item.ColumnWidth;
                                aColumn.Header = item.DisplayName;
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

        //更新选择数量
        internal void Grid_UpdateRecordCount(int aSelectCount, int aRecordCount)
        {
            try
            {
                // The counters are written through InvokeHelper.Invoke on the control, so this
                // method can be called from the loading thread as well as from the UI.
                InvokeHelper.Invoke(c_Control, () =>
                {
                    c_Control.RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                    c_Control.RecordCount.RecordCountTextStr = aRecordCount.ToString();
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion
    }
}
