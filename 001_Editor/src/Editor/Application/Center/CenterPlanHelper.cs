/*
 * Drives the plan list in the center panel. It wires one CenterPlan control's data grid, action
 * panel, edit panel, header filter popups, search box, context menu and configurable shortcut keys
 * together. Display requests from ToDisplayCenter, the sort handler and the clear calls are queued
 * on mTaskTimer, whose callback ToSetDisplayCenter decides between two paths: it compares the
 * requested tree key, report filter, header sort and filter SQL against the last applied values,
 * then either rebuilds the grid index or only refreshes the bound rows. Row data and index queries
 * go through BPlan together with the static mRecordReportFilter snapshot. Grid callbacks send
 * selection changes back to the record counter, the three-state select-all box and the edit panel.
 * Filter state lives in FilterManager, so each filter handler changes it there and then asks
 * MainManager to redisplay.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Editor.Application.Center.Convert;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Manager;
using Editor.Application.Logging;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Search;
using Editor.Application.AppSystem;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Config;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.TaskQueue;
using Pro.ExControls.UserControls.Filter;
using Newtonsoft.Json;
using Editor.BLL.EditorDB;

namespace Editor.Application.Center
{
    /// <summary>
    /// 计划中心界面
    /// </summary>
    public class CenterPlanHelper
    {
        #region 变量

        /// <summary>
        /// datagrid帮助类
        /// </summary>
        private DataGridHelper mGridHelper;
        /// <summary>
        /// 操作区帮助类
        /// </summary>
        private PlanActionHelper mActionHelper;
        /// <summary>
        /// 编辑区帮助器
        /// </summary>
        private PlanEditHelper mEditHelper;
        /// <summary>
        /// 计划中心界面
        /// </summary>
        private CenterPlan mControl;
        /// <summary>
        /// 搜索控件
        /// </summary>
        private TemplateSearchAdd mTemplateSearch;
        /// <summary>
        /// 筛选控件
        /// </summary>
        private PopupFilter mPopupFilter = new PopupFilter();
        /// <summary>
        /// 当前排序
        /// </summary>
        private List<SqlSort> mCurrentSorts = DataGridConfig.Plan.DefaultSort;
        /// <summary>
        /// 树形结构 当前选择状态
        /// </summary>
        private DBKey mCurrentKey;
        /// <summary>
        /// 记录报表数据库数据公用过滤器,提高记录报表数据查询速度
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();
        /// <summary>
        /// 标题排序
        /// </summary>
        private List<SqlSort> mHeaderSorts = DataGridConfig.Plan.DefaultSort;
        /// <summary>
        /// Grid标题筛选变量
        /// </summary>
        private List<SqlWhere> mHeaderWheres;
        /// <summary>
        /// 需要重新加载
        /// </summary>
        private bool mNeedReload = false;
        /// <summary>
        /// 任务队列
        /// </summary>
        private LIFOTaskTimer mTaskTimer;
        /// <summary>
        /// 锁定全选框事件
        /// </summary>
        private bool mLockSelectAll;
        #endregion

        #region 快捷键
        /// <summary>
        /// 粘贴
        /// </summary>
        RoutedCommand mPasteCommand = new RoutedCommand();
        /// <summary>
        /// 复制
        /// </summary>
        RoutedCommand mCopyCommand = new RoutedCommand();
        /// <summary>
        /// 上载
        /// </summary>
        RoutedCommand mUploadCommand = new RoutedCommand();
        /// <summary>
        /// 删除
        /// </summary>
        RoutedCommand mDeleteCommand = new RoutedCommand();
        /// <summary>
        /// 低优先级
        /// </summary>
        RoutedCommand mLowLevelCommand = new RoutedCommand();
        /// <summary>
        /// 还原
        /// </summary>
        RoutedCommand mRestoreCommand = new RoutedCommand();
        /// <summary>
        /// 全选
        /// </summary>
        RoutedCommand mSelectAllCommand = new RoutedCommand();
        #endregion

        #region 构造函数

        /// <summary>
        /// 计划中心界面 帮助器
        /// </summary>
        /// <param name="aControl">计划中心界面</param>
        public CenterPlanHelper(CenterPlan aControl)
        {
            // The control has to be stored before InitControl runs, because every initialization
            // step reaches its child elements through mControl.
            mControl = aControl;
            // All wiring happens inside one try block, so an exception part way through is only
            // logged, and every later handler, delegate or shortcut assignment in InitControl is
            // left undone.
            InitControl();
        }
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化窗口
        /// </summary>
        void InitControl()
        {
            try
            {
                // The first five grid columns are frozen while the rest scroll. The loop below
                // caps each frozen column at 600 units of width. The grid needs at least five
                // defined columns, otherwise the column index throws and the catch skips
                // everything after it.
                mControl.CenterPlanGrid.FrozenColumnCount = 5;
                //固定列最大宽度600
                for (int I = 0; I < mControl.CenterPlanGrid.FrozenColumnCount; I++)
                {
                    mControl.CenterPlanGrid.Columns[I].MaxWidth = 600;
                }
                #region 任务队列
                // mTaskTimer has to exist before any display request arrives, because
                // ToDisplayCenter, ToClearDisplayCenter and ToSortDataIndex call AddTask on it
                // without a null check. The timer hands each task state it runs to
                // ToSetDisplayCenter.
                mTaskTimer = new LIFOTaskTimer(ToSetDisplayCenter);
                #endregion
                #region 操作区
                // The action helper drives the plan action panel; its selection and key lookups
                // are connected back to this class near the end of InitControl.
                mActionHelper = new PlanActionHelper(mControl.ActionPanel_Plan);
                #endregion
                #region 编辑区
                // The edit helper fills the edit panel. Every display pass, selection change and
                // clear in this class ends in a call to its ToLoadData, with the current key or
                // with null.
                mEditHelper = new PlanEditHelper(mControl.Edit_Plan);
                #endregion
                #region Grid
                // The grid helper owns the grid, its scroll bar and busy sign. For plans, row
                // loading, index query building, row copying, selection flags, header sorting,
                // edit-area refresh and count updates are routed back to methods of this class
                // through the delegates assigned below, ahead of mGridHelper.InitControl.
                mGridHelper = new DataGridHelper(mControl, mControl.CenterPlanGrid, mControl.MyScrollBar, mControl.BusySign);
                // Select-all box changes go to SelectAllCheckChecked and SelectAllCheckUnchecked.
                // Changes made in code by ToSetSelectAllCheck also raise these events, and
                // mLockSelectAll makes the handlers ignore them.
                mControl.SelectAllCheck.Checked += SelectAllCheckChecked;
                mControl.SelectAllCheck.Unchecked += SelectAllCheckUnchecked;
                mGridHelper.GridCopyItem = ToCopyItem;
                mGridHelper.GridDoubleClick = ToCenterDoubleClick;
                mGridHelper.GridEditorLoad = ToGridEditorLoad;
                mGridHelper.GridLoadData = ToLoadData;
                mGridHelper.GridSelectCountChanged = ToSelectCountChanged;
                mGridHelper.GridSelectIndexCommand = ToSelectIndexCommand;
                mGridHelper.GridSetSelectValue = ToSetSelectValue;
                mGridHelper.GridSortBindingDataIndex = ToSortDataIndex;
                mGridHelper.GridUpdateEditData = ToUpdateEditData;
                mGridHelper.GridUpdateRecordCount = ToRecordCountChange;
                mGridHelper.GridClearMateInfo = ToClearEdit;
                // At this point DefaultSorts, mCurrentSorts and mHeaderSorts all refer to the same
                // list, DataGridConfig.Plan.DefaultSort. ToSetDisplayCenter later replaces
                // mCurrentSorts with whatever mHeaderSorts holds.
                mGridHelper.DefaultSorts = mCurrentSorts;
                mGridHelper.ShowColumns = DataGridConfig.Plan.GridShowColumns.ToArray();
                mGridHelper.IndexColumn = DataGridConfig.Plan.IndexColumn;
                //初始化
                mGridHelper.InitControl();
                #endregion
                #region 筛选条件控件
                // Each close action on the filter label strip removes one kind of filter: all
                // filters, one header filter, the text search or the template search. Each then
                // asks MainManager to redisplay with the current key.
                mControl.Filter_LabelControl.FilterClearEvent += ToFilterClear;
                mControl.Filter_LabelControl.FilterHeaderCloseEvent += ToFilterClearHeader;
                mControl.Filter_LabelControl.FilterTextCloseEvent += ToFilterClearText;
                mControl.Filter_LabelControl.FilterTemplateCloseEvent += ToFilterClearTemplate;
                #endregion
                #region 设置筛选框
                // AddHandler on the routed Checked event receives checks from any toggle button
                // inside the grid, header filter buttons included. CenterPlanGridChecked acts only
                // on the ones named PART_FilterButton.
                mControl.CenterPlanGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(CenterPlanGridChecked));
                #endregion
                #region 检索框
                // Pressing search on the text box runs SearchText, which turns the box's lines
                // into a text filter or removes it.
                mControl.TextBox_Search.Search += SearchText;
                #endregion
                #region 检索下拉框
                // The combo box is filled from the plan search source, and each selection is
                // passed with the current key to AdvancedSearchTool through
                // ToComboBoxSearchChanged.
                mControl.comboBox_Search.InitControl(CommonDataSource.PlanSearchSource);
                mControl.comboBox_Search.SelectionChanged = ToComboBoxSearchChanged;
                #endregion
                #region 菜单栏
                // Button_Column and h_Column_Config both open the same column settings dialog in
                // Button_Column_Click.
                mControl.Button_Column.Click += Button_Column_Click;
                mControl.Menu_Copy.Click += ToMenuCopy;
                mControl.Menu_Cut.Click += ToMenuCut;
                mControl.Menu_Paste.Click += ToMenuPaster;
                mControl.Menu_Delete.Click += ToMenuDelete;
                mControl.Menu_DeleteReAdd.Click += ToMenuReDelete;
                mControl.Menu_Restore.Click += ToMenuRestore;
                mControl.Menu_Upload.Click += ToMenuUpload;
                mControl.Menu_Export.Click += ToMenuExport;
                mControl.Menu_SelectAll.Click += ToMenuSelectAll;
                mControl.h_Column_Config.Click += Button_Column_Click;
                #endregion
                #region 设置列
                // The stored column layout is applied after the grid helper is initialized. Saved
                // visibility, order and width therefore replace the grid's defaults for every
                // header text that matches.
                ToSetHeaderItem();
                #endregion
                #region HotKeyCommand
                // Each shortcut below is bound only when HotkeyManager returns a model for its
                // key. On null, that command binding and key binding stay unassigned and the
                // shortcut does nothing. Keys and modifiers are read once here, so later changes
                // to the configured hotkeys need a new helper to take effect.
                HotkeyModel aModel = null;
                #region 复制
                aModel = HotkeyManager.GetHotkey(CommonDataSource.PlanDefault_Copy);
                if (aModel != null)
                {
                    mControl.CommandBinding_Copy.Command = mCopyCommand;
                    mControl.CommandBinding_Copy.Executed += ToMenuCopyCommand;
                    mControl.KeyBinding_Copy.Key = aModel.Key;
                    mControl.KeyBinding_Copy.Modifiers = aModel.Modifier;
                    mControl.KeyBinding_Copy.Command = mControl.CommandBinding_Copy.Command;
                }
                #endregion
                #region 粘贴
                // The paste shortcut goes through ToMenuPasterCommand to ToPaster and
                // mActionHelper.DirectPaste, the same path as the Paste menu.
                aModel = HotkeyManager.GetHotkey(CommonDataSource.PlanDefault_Paste);
                if (aModel != null)
                {
                    mControl.CommandBinding_Paste.Command = mPasteCommand;
                    mControl.CommandBinding_Paste.Executed += ToMenuPasterCommand;
                    mControl.KeyBinding_Paste.Key = aModel.Key;
                    mControl.KeyBinding_Paste.Modifiers = aModel.Modifier;
                    mControl.KeyBinding_Paste.Command = mControl.CommandBinding_Paste.Command;
                }
                #endregion
                #region 上载
                // The upload shortcut calls mActionHelper.DirectUpload(false), the same call the
                // Upload menu makes through ToUpLoadPlan.
                aModel = HotkeyManager.GetHotkey(CommonDataSource.PlanDefault_Upload);
                if (aModel != null)
                {
                    mControl.CommandBinding_Upload.Command = mUploadCommand;
                    mControl.CommandBinding_Upload.Executed += ToMenuUploadCommand;
                    mControl.KeyBinding_Upload.Key = aModel.Key;
                    mControl.KeyBinding_Upload.Modifiers = aModel.Modifier;
                    mControl.KeyBinding_Upload.Command = mControl.CommandBinding_Upload.Command;
                }
                #endregion
                #region 删除
                // The delete shortcut and the Delete menu both end in ToDelete, so both run
                // mActionHelper.DirectDelete.
                aModel = HotkeyManager.GetHotkey(CommonDataSource.PlanDefault_Delete);
                if (aModel != null)
                {
                    mControl.CommandBinding_Delete.Command = mDeleteCommand;
                    mControl.CommandBinding_Delete.Executed += ToMenuDeleteCommand;
                    mControl.KeyBinding_Delete.Key = aModel.Key;
                    mControl.KeyBinding_Delete.Modifiers = aModel.Modifier;
                    mControl.KeyBinding_Delete.Command = mControl.CommandBinding_Delete.Command;
                }
                #endregion
                #region 还原
                // The restore shortcut calls mActionHelper.Restore directly, the same call
                // ToRestore makes for the menu.
                aModel = HotkeyManager.GetHotkey(CommonDataSource.PlanDefault_Restore);
                if (aModel != null)
                {
                    mControl.CommandBinding_Restore.Command = mRestoreCommand;
                    mControl.CommandBinding_Restore.Executed += ToMenuRestoreExecuted;
                    mControl.KeyBinding_Restore.Key = aModel.Key;
                    mControl.KeyBinding_Restore.Modifiers = aModel.Modifier;
                    mControl.KeyBinding_Restore.Command = mControl.CommandBinding_Restore.Command;
                }
                #endregion
                #region 低优先级
                // The low-priority shortcut is handled by ToMenuLowLevelExecuted, which calls
                // mActionHelper.DirectCut.
                aModel = HotkeyManager.GetHotkey(CommonDataSource.PlanDefault_LowLevel);
                if (aModel != null)
                {
                    mControl.CommandBinding_LowLevel.Command = mLowLevelCommand;
                    mControl.CommandBinding_LowLevel.Executed += ToMenuLowLevelExecuted;
                    mControl.KeyBinding_LowLevel.Key = aModel.Key;
                    mControl.KeyBinding_LowLevel.Modifiers = aModel.Modifier;
                    mControl.KeyBinding_LowLevel.Command = mControl.CommandBinding_LowLevel.Command;
                }
                #endregion 
                #region 全选
                // The select-all shortcut runs SelectAllChecked without changing the check box
                // first. The box is updated afterwards through ToSetSelectAllCheck, whose lock
                // stops the Checked event from running the selection a second time.
                aModel = HotkeyManager.GetHotkey(CommonDataSource.PlanDefault_AllSelect);
                if (aModel != null)
                {
                    mControl.CommandBinding_SelectAll.Command = mSelectAllCommand;
                    mControl.CommandBinding_SelectAll.Executed += ToMenuSelectAllExecuted;
                    mControl.KeyBinding_SelectAll.Key = aModel.Key;
                    mControl.KeyBinding_SelectAll.Modifiers = aModel.Modifier;
                    mControl.KeyBinding_SelectAll.Command = mControl.CommandBinding_SelectAll.Command;
                }
                #endregion
                #endregion
                #region 输入框
                // The edit and action panels read the selected UUIDs, the full filtered UUID list
                // and the current tree key through these delegates. Each read therefore reflects
                // the grid and key at the moment the panel acts, and GetKey may return null when
                // nothing is displayed.
                mEditHelper.GetSelectedUuid = GetSelectedUuid;
                mActionHelper.GetSelectedUuid = GetSelectedUuid;
                mActionHelper.GetAllUuid = GetAllUuid;
                mActionHelper.GetKey = GetKey;
                #endregion
                // The BindLog toggle only changes the edit row's minimum height: 32 when checked
                // and 0 when unchecked. Height stays Auto in both cases, so the row still grows
                // with its content above that minimum.
                mControl.Button_BindLog.Unchecked += Button_BindLog_Unchecked;
                mControl.Button_BindLog.Checked += Button_BindLog_Checked;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Button_BindLog_Checked(object sender, RoutedEventArgs e)
        {
            mControl.RowDefinition_Edit.Height = GridLength.Auto;
            mControl.RowDefinition_Edit.MinHeight = 32;
        }

        private void Button_BindLog_Unchecked(object sender, RoutedEventArgs e)
        {
            mControl.RowDefinition_Edit.Height = GridLength.Auto;
            mControl.RowDefinition_Edit.MinHeight = 0;
        }


        /// <summary>
        /// 输入框获取选中的UUID
        /// </summary>
        List<long> GetSelectedUuid()
        {
            // Selected UUIDs come from the grid helper. The edit panel and action panel both call
            // this through their GetSelectedUuid delegate.
            return mGridHelper.ToGetSelected();
        }
        /// <summary>
        /// 获取所有的UUID
        /// </summary>
        List<long> GetAllUuid()
        {
            // Returns the grid helper's full filtered index list. SelectAllChecked uses the same
            // call to decide which rows to flag.
            return mGridHelper.ToGetIndexAll();
        }
        /// <summary>
        /// 获取树形结构当前选择状态
        /// </summary>
        /// <returns></returns>
        DBKey GetKey()
        {
            // Returns the stored DBKey object itself, not a copy. ToSetDisplayCenter updates it in
            // place under lock(this), and ToSetCleanDisplayCenter sets it to null, so callers must
            // handle null.
            return mCurrentKey;
        }
        #endregion

        #region 右键菜单
        /// <summary>
        /// "复制"菜单
        /// </summary>
        void ToMenuCopy(object sender, RoutedEventArgs e)
        {
            try
            {
                // Menu handlers and shortcut handlers call the same private methods, so a
                // context-menu action and its hotkey follow one path and both log their own
                // exceptions.
                ToCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// "剪切"菜单
        /// </summary>
        void ToMenuCut(object sender, RoutedEventArgs e)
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

        /// <summary>
        /// "删除"菜单
        /// </summary>
        void ToMenuDelete(object sender, RoutedEventArgs e)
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
        /// <summary>
        /// "删除并新建"菜单
        /// </summary>
        void ToMenuReDelete(object sender, RoutedEventArgs e)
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

        /// <summary>
        /// "导出"菜单
        /// </summary>
        void ToMenuExport(object sender, RoutedEventArgs e)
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
        /// "粘贴"菜单
        /// </summary>
        void ToMenuPaster(object sender, RoutedEventArgs e)
        {
            try
            {
                ToPaster();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// "还原"菜单
        /// </summary>
        void ToMenuRestore(object sender, RoutedEventArgs e)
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
        /// "全选"菜单
        /// </summary>
        void ToMenuSelectAll(object sender, RoutedEventArgs e)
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
        /// "上传"菜单
        /// </summary>
        void ToMenuUpload(object sender, RoutedEventArgs e)
        {
            try
            {
                ToUpLoadPlan();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 筛选

        /// <summary>
        /// 清空所有筛选
        /// </summary>
        void ToFilterClear(object sender, RoutedEventArgs e)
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
        /// 标题筛选移除
        /// </summary>
        void ToFilterClearHeader(object sender, RoutedEventArgs e)
        {
            try
            {
                // The label control's sender is turned into a string and used as the header filter
                // key for FilterManager.CloseHeaderSearch. This matches the column name that
                // ToSure__Delegate used as the key when storing the filter.
                FilterClearHeader(sender.ToString());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 移除文本检索
        /// </summary>
        void ToFilterClearText(object sender, RoutedEventArgs e)
        {
            try
            {
                FilterClearText();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 移除模板检索
        /// </summary>
        void ToFilterClearTemplate(object sender, RoutedEventArgs e)
        {
            try
            {
                FilterClearTemplate();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 标题筛选按钮弹出筛选框
        /// </summary>
        void CenterPlanGridChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only checks raised by a header filter toggle are handled. The column header is
                // reached through the button's Tag, and a missing header or column ends the
                // handler quietly.
                ToggleButton Tb = e.OriginalSource as ToggleButton;

                if (Tb != null && Tb.Name == "PART_FilterButton")
                {
                    DataGridColumnHeader dataGridColumnHeader = Tb.Tag as DataGridColumnHeader;
                    if (dataGridColumnHeader == null)
                    {
                        return;
                    }
                    DataGridColumn aColumn = dataGridColumnHeader.Column;
                    if (aColumn == null)
                    {
                        return;
                    }
                    string aName = aColumn.SortMemberPath.ToLower();
                    string aTitle = aColumn.Header.ToString();
                    //判断是否已有不允许筛选的
                    ConcurrentDictionary<string, MHeaderSearch> aHead = new ConcurrentDictionary<string, MHeaderSearch>();
                    // If the plan type already holds four or more header filters in
                    // FilterManager.MainFilter, the popup opens in tip mode with an empty key and
                    // the handler returns. For example, with filters on four columns, clicking a
                    // fifth column, or one of those four again, only shows the tip until a filter
                    // is closed.
                    if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Plan, out aHead) && aHead != null && aHead.Count >= 4)
                    {
                        mPopupFilter.Popup("", aTitle, Tb, FilterEnum.TipFilter, 2);
                        return;
                    }
                    // One popup instance serves every column. Its confirm callback is attached
                    // again on each open and leads to ToSure__Delegate, which builds and stores
                    // the header filter.
                    mPopupFilter.Sure_Delegate = ToSure__Delegate;
                    // The column is found by comparing its header text with each PlanMainColumn
                    // entry's FieldHeader in turn, and the matching entry supplies the SQL column
                    // name the popup reports back. Entries 0 and 13 open text filters with the
                    // header sign list. Entries 1, 2 and 14 get item lists. The rest take number
                    // or date input. A header that matches no entry opens nothing.
                    if (aTitle == CommonDataSource.PlanMainColumn[0].FieldHeader)
                    {
                        mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mPopupFilter.Popup(EFilterKey.Unknown.ToString(), CommonDataSource.PlanMainColumn[0].SqlColumn.ColumnName, Tb, FilterEnum.TextFilter, 2);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[1].FieldHeader)
                    {
                        mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PlanOnlineStatus);
                        mPopupFilter.Popup(EFilterKey.Enum1.ToString(), CommonDataSource.PlanMainColumn[1].SqlColumn.ColumnName, Tb, FilterEnum.EnumFilter, 2);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[2].FieldHeader)
                    {
                        mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                        mPopupFilter.Popup(EFilterKey.EnumUnknown.ToString(), CommonDataSource.PlanMainColumn[2].SqlColumn.ColumnName, Tb, FilterEnum.EnumFilter, 2);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[3].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.Uint1.ToString(), CommonDataSource.PlanMainColumn[3].SqlColumn.ColumnName, Tb, FilterEnum.DigitFilter, 2);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[4].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.Int1.ToString(), CommonDataSource.PlanMainColumn[4].SqlColumn.ColumnName, Tb, FilterEnum.DigitFilter, 2);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[5].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.Time1.ToString(), CommonDataSource.PlanMainColumn[5].SqlColumn.ColumnName, Tb, FilterEnum.DateFilter, 2);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[6].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.Float1.ToString(), CommonDataSource.PlanMainColumn[6].SqlColumn.ColumnName, Tb, FilterEnum.DigitFilter, 2);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[7].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.Decimal1.ToString(), CommonDataSource.PlanMainColumn[7].SqlColumn.ColumnName, Tb, FilterEnum.DigitFilter, 0);
                    }

                    else if (aTitle == CommonDataSource.PlanMainColumn[8].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.yuan1.ToString(), CommonDataSource.PlanMainColumn[8].SqlColumn.ColumnName, Tb, FilterEnum.DigitFilter,  0);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[9].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.fen1.ToString(), CommonDataSource.PlanMainColumn[9].SqlColumn.ColumnName, Tb, FilterEnum.DigitFilter,  0);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[10].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.liang1.ToString(), CommonDataSource.PlanMainColumn[10].SqlColumn.ColumnName, Tb, FilterEnum.DigitFilter,  0);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[11].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.count1.ToString(), CommonDataSource.PlanMainColumn[11].SqlColumn.ColumnName, Tb, FilterEnum.DigitFilter,  0);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[12].FieldHeader)
                    {
                        mPopupFilter.Popup(EFilterKey.price1.ToString(), CommonDataSource.PlanMainColumn[12].SqlColumn.ColumnName, Tb, FilterEnum.DigitFilter,  0);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[13].FieldHeader)
                    {
                        mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mPopupFilter.Popup(EFilterKey.Carrier.ToString(), CommonDataSource.PlanMainColumn[13].SqlColumn.ColumnName, Tb, FilterEnum.TextFilter, 2);
                    }
                    else if (aTitle == CommonDataSource.PlanMainColumn[14].FieldHeader)
                    {
                        mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                        // Only this entry uses the edit-state filter kind and passes the extra
                        // true argument; its choices come from TagSource.
                        mPopupFilter.Popup(EFilterKey.EditState.ToString(), CommonDataSource.PlanMainColumn[14].SqlColumn.ColumnName, Tb, FilterEnum.EditStateFilter, 0, true);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 全选
        /// <summary>
        /// 全选
        /// </summary>
        void SelectAllCheckChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectAllChecked();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 全不选
        /// </summary>
        void SelectAllCheckUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectAllUnchecked();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 是否需要重新加载
        /// </summary>
        private bool IsNeedReload
        {
            get { return mNeedReload; }
            set { mNeedReload = value; }
        }
        #endregion

        #region 公开函数

        /// <summary>
        /// 设置需要加载
        /// </summary>
        public void SetNeedReload()
        {
            try
            {
                // Only raises the flag. The next display pass that carries a parameter reads it in
                // ToSetDisplayCenter, resets it and rebuilds the whole index even if the key and
                // filters are unchanged.
                IsNeedReload = true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 清空计划中心显示
        /// </summary>
        public void ToClearDisplayCenter()
        {
            try
            {
                if (mControl != null)
                {
                    // Clearing is queued on mTaskTimer like any display request instead of
                    // touching the grid here. It only happens when a control was supplied.
                    LIFOTaskState aTask = new LIFOTaskState(null);
                    mTaskTimer.AddTask(aTask);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 加载计划中心显示
        /// </summary>
        /// <param name="akey">需要加载数据项 如果为null时，则清空Grid</param>
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (mControl != null)
                {
                    // A null key is queued the same way ToClearDisplayCenter queues a clear. A
                    // real key is wrapped in a one-element object array, which ToSetDisplayCenter
                    // unpacks at index 0.
                    if (akey == null)
                    {
                        LIFOTaskState aTask = new LIFOTaskState(null);
                        mTaskTimer.AddTask(aTask);
                    }
                    else
                    {
                        LIFOTaskState aTask = new LIFOTaskState(new Object[] { akey });
                        mTaskTimer.AddTask(aTask);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置中心界面刷新Grid工作内容为空
        /// </summary>
        public void ToClearCenter()
        {
            try
            {
                // Clears on the calling thread, then blocks in 10 ms sleeps until the grid helper
                // reports BindingComplate. For example, if binding finishes 25 ms after the clear,
                // the loop sleeps three times before returning. The method does not return while
                // BindingComplate stays false.
                ToSetCleanDisplayCenter();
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
        #endregion

        #region 专用函数
        /// <summary>
        /// 清理显示
        /// </summary>
        void ToSetCleanDisplayCenter()
        {
            try
            {
                // Writes to mCurrentKey are wrapped in lock(this), the same lock
                // ToSetDisplayCenter takes. Setting IsNeedReload afterwards makes the next display
                // pass rebuild the whole index, even when the same key comes back.
                lock (this)
                {
                    mCurrentKey = null;
                }
                IsNeedReload = true;
                mGridHelper.ToBindingDataClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置加载数据
        /// </summary>
        void ToSetDisplayCenter(LIFOTaskState aState)
        {
            try
            {
                if (aState != null && aState.TaskParam != null)
                {
                    // A cancelled task returns before touching any state, so the reload flag, the
                    // stored key and all filter snapshots keep their previous values.
                    if (aState.TaskCancel)
                    {
                        return;
                    }
                    //外部强制改变需要加载状态
                    DBKey aKey = ((object[])aState.TaskParam)[0] as DBKey;
                    // IsAllLoad chooses between rebuilding the index and refreshing rows. Each
                    // check below runs only while it is still false, but every snapshot (key,
                    // report filter, sorts, where list) is updated either way. The next pass
                    // therefore compares against what this pass applied. For example, with the
                    // same key and report filter but a new header sort, the sort check sets
                    // IsAllLoad, the where check is skipped, and mHeaderWheres is still refreshed.
                    bool IsAllLoad = false;
                    // The external reload flag is consumed here, so one SetNeedReload call forces
                    // exactly one full reload.
                    if (IsNeedReload)
                    {
                        IsNeedReload = false;
                        IsAllLoad = true;
                    }
                    //树形结构对比数据是否需要重新加载
                    if (!IsAllLoad && !DataGridCompare.CompareDBKey(aKey, mCurrentKey))
                    {
                        IsAllLoad = true;
                    }
                    // The stored key object is reused and only its DBType and Key are overwritten;
                    // it is created again only after a clean has set it to null. When aKey is
                    // null, the stored key keeps its previous values.
                    lock (this)
                    {
                        if (mCurrentKey == null)
                        {
                            mCurrentKey = new DBKey();
                        }
                        if (aKey != null)
                        {
                            mCurrentKey.DBType = aKey.GetDBType();
                            mCurrentKey.Key = aKey.Key;
                        }
                    }
                    //对比报表筛选
                    if (!IsAllLoad && !DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter))
                    {
                        IsAllLoad = true;
                    }
                    mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;
                    //对比标题排序
                    if (!IsAllLoad && !DataGridCompare.CompareSqlSort(mCurrentSorts, mHeaderSorts))
                    {
                        IsAllLoad = true;
                    }
                    // The sort requested through the headers becomes the applied sort. After this
                    // assignment, both fields refer to the same list until ToSortDataIndex or
                    // ClearReportSortAndHeader assigns a new one.
                    mCurrentSorts = mHeaderSorts;
                    //对比标题搜索
                    List<SqlWhere> aWhere = FilterManager.GetFilterSql(EDataType.Plan);
                    if (!IsAllLoad && !DataGridCompare.CompareSqlWhere(mHeaderWheres, aWhere))
                    {
                        IsAllLoad = true;
                    }
                    mHeaderWheres = aWhere;
                    // A full reload rebuilds the grid index from the key, the where list and the
                    // sorts. Otherwise only the rows bound for the current key are refreshed and
                    // the index is kept. In both cases the edit panel is reloaded afterwards.
                    if (IsAllLoad)
                    {
                        //全部重新加载
                        mGridHelper.ToLoadBindingDataIndex(mCurrentKey, mHeaderWheres, mCurrentSorts);
                    }
                    else
                    {
                        //部分更新
                        mGridHelper.ToBindingDataUpdate(mCurrentKey);
                    }
                    //加载编辑区
                    mEditHelper.ToLoadData(mCurrentKey);
                }
                else
                {
                    // A task without a parameter clears the grid through ToSetCleanDisplayCenter
                    // unless it was cancelled. This branch reads aState.TaskCancel, so it expects
                    // a non-null state.
                    if (aState.TaskCancel)
                    {
                        return;
                    }
                    //设置Grid加载目标为空
                    ToSetCleanDisplayCenter();
                }

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 添加修改删除后刷新
        /// </summary>
        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            // Passes the key, the added UUIDs and the deleted UUIDs straight to the grid helper
            // without queuing a task or touching the stored snapshots.
            mGridHelper.ToBindingDataAddDelete( aKey,  aAddDatas,  aDeleteUuids);
        }
        /// <summary>
        /// 设置报表数据的显示或者影藏
        /// </summary>
        /// <param name="aShow"></param>
        public void ShowReportColumn(bool aShow)
        {
            try
            {
                // Runs on the control's dispatcher through InvokeOnCheck at Normal priority.
                // Hiding first removes report sorts and report header filters, so no sort or
                // filter stays on a column that is then collapsed.
                Editor.Domain.Common.InvokeHelper.InvokeOnCheck(mControl, () =>
                {
                    Visibility aVisi = Visibility.Collapsed;
                    if (aShow)
                    {
                        aVisi = Visibility.Visible;
                    }
                    else
                    {
                        aVisi = Visibility.Collapsed;
                        ClearReportSortAndHeader();
                    }
                    //成本
                    if (mControl.RCost.Visibility != aVisi)
                    {
                        mControl.RCost.Visibility = aVisi;
                    }

                    //点击数
                    if (mControl.RClick.Visibility != aVisi)
                    {
                        mControl.RClick.Visibility = aVisi;
                    }

                    //展现数
                    if (mControl.RImpression.Visibility != aVisi)
                    {
                        mControl.RImpression.Visibility = aVisi;
                    }

                    //点击率
                    if (mControl.RCtr.Visibility != aVisi)
                    {
                        mControl.RCtr.Visibility = aVisi;
                    }

                    //CPC
                    if (mControl.RCpc.Visibility != aVisi)
                    {
                        mControl.RCpc.Visibility = aVisi;
                    }
                }, DispatcherPriority.Normal);

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 清理报表字段排序
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                // Sort entries on report columns are removed from the list in place. For example,
                // [Cost Desc, Name Asc] becomes [Name Asc]. [Cost Desc] becomes empty, so both
                // sort fields fall back to DataGridConfig.Plan.DefaultSort.
                if (mCurrentSorts != null)
                {
                    mCurrentSorts.RemoveAll(s => { return DataGridConfig.Plan.ReportColumns.Contains(s.ColumnName); });
                }
                if (mCurrentSorts == null || mCurrentSorts.Count == 0)
                {
                    mCurrentSorts = DataGridConfig.Plan.DefaultSort;
                    mHeaderSorts = mCurrentSorts;
                }
                // Header filters on report columns are closed one by one in FilterManager. This
                // method queues no redisplay itself; the change shows on the next display pass.
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.Plan) &&
                    FilterManager.MainFilter.HeaderSearch[EDataType.Plan] != null)
                {
                    foreach (var aName in DataGridConfig.Plan.ReportColumns)
                    {
                        if (FilterManager.MainFilter.HeaderSearch[EDataType.Plan].ContainsKey(aName))
                        {
                            FilterManager.CloseHeaderSearch(EDataType.Plan, aName);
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
        /// 改变中心界面显示占比,没有占空间的元素的宽度，需要计算减去
        /// </summary>
        /// <param name="aWidth">对应减去的宽度</param>
        public void SetGridSpaceWidth(double aWidth)
        {
            try
            {
                Editor.Domain.Common.InvokeHelper.InvokeOnCheck(mControl, () => {}, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        #endregion

        #region 事件

        /// <summary>
        /// 快捷键 上载
        /// </summary>
        void ToMenuUploadCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The upload shortcut passes false to DirectUpload, the same argument the Upload
                // menu uses.
                mActionHelper.DirectUpload(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 低优先级
        /// </summary>
        void ToMenuLowLevelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The low-priority shortcut is carried out by the action helper's DirectCut.
                mActionHelper.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        void ToMenuDeleteCommand(object sender, ExecutedRoutedEventArgs e)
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
        /// <summary>
        /// 还原
        /// </summary>
        void ToMenuRestoreExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The restore shortcut goes straight to the action helper, as the Restore menu
                // does.
                mActionHelper.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        void ToMenuSelectAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The select-all shortcut runs the same routine as checking the box.
                SelectAllChecked();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置全选中
        /// </summary>
        /// <param name="aCheck">null：半选中|true：选中|false：全不选</param>
        void ToSetSelectAllCheck(bool? aCheck)
        {
            // The check box is set on the UI thread through InvokeHelper.Invoke. mLockSelectAll is
            // true while IsChecked changes, so the Checked and Unchecked handlers raised by the
            // assignment return at once instead of rebuilding the selection again. A null value
            // shows the indeterminate state.
            if (mControl != null)
            {
                Editor.Domain.Common.InvokeHelper.Invoke(mControl, () =>
                {
                    mLockSelectAll = true;
                    mControl.SelectAllCheck.IsChecked = aCheck;
                    mLockSelectAll = false;
                }, DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        void SelectAllChecked()
        {
            try
            {
                // Returns when the change came from ToSetSelectAllCheck rather than from the user
                // or a shortcut.
                if (mLockSelectAll)
                {
                    return;
                }
                //锁定UI
                bool IsComplate = mGridHelper.BindingComplate;
                //清理原来的全选
                mGridHelper.ToClearSelect();
                //获取过滤后全部
                List<long> SelectIndex = mGridHelper.ToGetIndexAll();
                // BindingComplate was read before the selection is rebuilt. The old selection is
                // then cleared and every UUID in the filtered index is flagged. A null or empty
                // index leaves nothing selected.
                if (SelectIndex != null && SelectIndex.Count > 0)
                {
                    foreach (long item in SelectIndex)
                    {
                        mGridHelper.ToSetSelect(item);
                    }
                }
                // Rows are refreshed and the edit panel reloaded so the new flags show. The box
                // then shows checked only if binding had completed when it was read. For example,
                // selecting all while binding is still running leaves the box indeterminate.
                mGridHelper.ToBindingDataUpdate(mCurrentKey);
                mEditHelper.ToLoadData(mCurrentKey);
                if (IsComplate)
                {
                    ToSetSelectAllCheck(true);
                }
                else
                {
                    ToSetSelectAllCheck(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 全不选
        /// </summary>
        void SelectAllUnchecked()
        {
            try
            {
                if (mLockSelectAll)
                {
                    return;
                }
                // Nothing happens when the selection is already empty, so unchecking with no
                // selection neither refreshes rows nor reloads the edit panel.
                if (mGridHelper.ToGetSelectCount() != 0)
                {
                    //清理全选
                    mGridHelper.ToClearSelect();
                    mGridHelper.ToBindingDataUpdate(mCurrentKey);
                    mEditHelper.ToLoadData(mCurrentKey);
                    ToSetSelectAllCheck(false);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        /// <summary>
        /// 筛选框清空
        /// </summary>
        void FilterClear()
        {
            //清空所有筛选条件
            FilterManager.CloseAll(EDataType.Plan);
            //刷新右侧数据
            MainManager.ToDisplayCenter(mCurrentKey);
        }
        /// <summary>
        /// 移除单个标题搜索
        /// </summary>
        void FilterClearHeader(string aName)
        {
            //清空对应标题筛选
            FilterManager.CloseHeaderSearch(EDataType.Plan, aName);
            //刷新右侧数据
            MainManager.ToDisplayCenter(mCurrentKey);
        }
        /// <summary>
        /// 移除检索文字
        /// </summary>
        void FilterClearText()
        {
            // The text filter is removed in FilterManager, and the redisplay, as in the other
            // removal methods here, goes through MainManager with the current key rather than
            // through this helper's own queue.
            FilterManager.CloseTextSearch(EDataType.Plan);
            //刷新右侧数据
            MainManager.ToDisplayCenter(mCurrentKey);
        }
        /// <summary>
        /// 移除模板检索
        /// </summary>
        void FilterClearTemplate()
        {
            // Only the template search for plans is closed; header and text filters stay in place.
            FilterManager.CloseTemplateSearch(EDataType.Plan);
            //刷新右侧数据
            MainManager.ToDisplayCenter(mCurrentKey);
        }
        /// <summary>
        /// 标题筛选条件
        /// </summary>
        /// <param name="aName">标题属性名称 -- 相当于SQL中字段属性</param>
        /// <param name="aSign">条件标签 -- 相当于Where条件判断</param>
        /// <param name="aItems">选择项</param>
        /// <param name="aType">筛选类型</param>
        /// <param name="aTitle">标题设置</param>
        void ToSure__Delegate(string aName, FilterSign aSign, List<FilterItem> aItems, FilterEnum aType, string aTitle)
        {
            // The popup's items and sign are converted back into control items and an SQL search
            // sign before the header filter model is built.
            List<CommonControlItem> aValues = HeaderSearchFilterConvert.HeaderItemToControlItem(aItems);
            ESqlSearchSign aSearchSign = HeaderSearchFilterConvert.HeaderSignToSearchSign(aSign);
            MHeaderSearchItem aHeadItem = new MHeaderSearchItem();
            //判断是否是自定义计划列
            if (DataGridConfig.Plan.UnionColumns.Contains(aName)||DataGridConfig.Plan.ReportColumns.Contains(aName))
            {
                // Columns listed in UnionColumns or ReportColumns get an empty TableName, and all
                // others are qualified with JW_Plan.TableName. ToSortDataIndex applies the same
                // rule to sort entries.
                aHeadItem.TableName = "";
            }
            else
            {
                aHeadItem.TableName = JW_Plan.TableName;
            }
            aHeadItem.SearchName = aName;
            aHeadItem.SearchType = EDataType.Plan;
            aHeadItem.SearchSign = aSearchSign;
            aHeadItem.ValueList = new List<object>();
            aHeadItem.TextList = new List<string>();
            // Items that are null or have a null Value are skipped, and each kept value adds its
            // text at the same position. ValueList and TextList therefore stay aligned by index.
            foreach (var item in aValues)
            {
                if (item != null && item.Value != null)
                {
                    aHeadItem.ValueList.Add(item.Value);
                    aHeadItem.TextList.Add(item.Text.ToString());
                }
            }
            // The label stays empty when too few values remain: Lesser and Greater need one,
            // BetweenAnd needs two, and the others need at least one. For example, title 点击数 with
            // BetweenAnd and texts 10 and 50 gives "点击数 大于10 并且小于50". Default cases join all texts
            // with commas after the sign's attached text.
            string aStr = "";
            switch (aSearchSign)
            {
                case ESqlSearchSign.Lesser:
                    {
                        if (aHeadItem.ValueList.Count >= 1)
                        {
                            aStr = $"{aTitle} 小于{aHeadItem.TextList[0]} ";
                        }
                        break;
                    }
                case ESqlSearchSign.Greater:
                    {
                        if (aHeadItem.ValueList.Count >= 1)
                        {
                            aStr = $"{aTitle} 大于{aHeadItem.TextList[0]}";
                        }
                        break;
                    }
                case ESqlSearchSign.BetweenAnd:
                    {
                        if (aHeadItem.ValueList.Count > 1)
                        {
                            aStr = $"{aTitle} 大于{aHeadItem.TextList[0]} 并且小于{aHeadItem.TextList[1]}";
                        }
                        break;
                    }
                default:
                    {
                        if (aHeadItem.ValueList.Count > 0)
                        {
                            string aValue = string.Join(",", aHeadItem.TextList.ToArray());
                            aStr = $"{aTitle} {aSearchSign.GetAttachBinderData()} {aValue}";
                        }
                        break;
                    }
            }
            // The column name serves both as the model's Uuid and as the key given to
            // SetHeaderSearch. FilterClearHeader later passes the same name to CloseHeaderSearch
            // to remove the filter.
            MHeaderSearch aModel = new MHeaderSearch();
            aModel = new MHeaderSearch();
            aModel.Name = aStr;
            aModel.SearchItems = new System.Collections.Generic.List<Editor.Domain.Common.Filter.MHeaderSearchItem>() { aHeadItem };
            aModel.Uuid = aName;

            FilterManager.SetHeaderSearch(EDataType.Plan, aModel, aName, aStr);
            //刷新右侧数据
            MainManager.ToDisplayCenter(mCurrentKey);
        }
        /// <summary>
        /// 搜索文本框
        /// </summary>
        void SearchText(object sender, RoutedEventArgs e)
        {
            try
            {
                //是否精确搜索
                bool IsExact;
                // The exact-match flag is copied from the box and passed with the lines to
                // FilterManager.
                if (mControl.TextBox_Search.IsExact)
                {
                    IsExact = true;
                }
                else
                {
                    IsExact = false;
                }
                //输入搜索条件
                List<string> aValues = mControl.TextBox_Search.GetLines();
                // Non-empty lines set the plan text search. A null or empty list removes it, so
                // clearing the box and searching drops the text filter.
                if (aValues != null && aValues.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.Plan, aValues, IsExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.Plan);
                }
                //刷新右侧数据
                DBKey aKey = GetKey();
                // The filter state changes even without a tree key, but the grid is asked to
                // redisplay only when GetKey returns a key.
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

        /// <summary>
        /// 检索选择回调
        /// </summary>
        /// <param name="aValue">如果不存在自定义检索框，返回另外两种搜索框CommonControlItem.SpecialParams = ESpecialType.swCustom</param>
        void ToComboBoxSearchChanged(CommonControlItem aValue)
        {
            try
            {
                // The current key, the template search control and the chosen item go to
                // AdvancedSearchTool; errors are logged with this method's name.
                AdvancedSearchTool.SetAdvancedSearch(mCurrentKey, mTemplateSearch, aValue, EDataType.Plan);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("ToComboBoxSearchChanged 高级搜索出错", ex);
            }
        }
        #endregion

        #region Grid

        /// <summary>
        /// 清理编辑区
        /// </summary>
        void ToClearEdit()
        {
            try
            {
                // Called when the grid helper clears its content. It empties the edit panel, shows
                // zero selected and zero records, and unchecks the select-all box.
                mEditHelper.ToLoadData(null);
                SetRecordInfo(0, 0);
                ToSetSelectAllCheck(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #region 右键功能重设置

        /// <summary>
        /// 复制
        /// </summary>
        private void ToCopyItem(object aDest, object aSource)
        {
            try
            {
                // Copies the source row's values into the destination row through MPlan.Copy. An
                // argument that is not an MPlan gives null here, and the resulting exception is
                // logged.
                MPlan aCompare = aDest as MPlan;
                MPlan aCopy = aSource as MPlan;
                aCompare.Copy(aCopy);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// A double-click on a plan row selects the matching tree item by UUID. Rows of any other
        /// type are ignored.
        /// </summary>
        void ToCenterDoubleClick(object aSource)
        {
            try
            {
                if (aSource is MPlan aModel)
                {
                    MainManager.ToSelectTreeItem(aModel.UUID);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// Grid加载编辑区数据
        /// </summary>
        private void ToGridEditorLoad()
        {
            // The grid's edit-load callback reloads the edit panel with the current tree key.
            ToLoadEditData();
        }

        /// <summary>
        /// Grid加载数据
        /// </summary>
        /// <param name="aKey">加载的数据Key</param>
        /// <param name="aUuids">重新加载的Uuid列表</param>
        /// <param name="aColumns">加载的列</param>
        /// <returns>列表数据</returns>
        List<object> ToLoadData(DBKey aKey, List<long> aUuids, SqlColumn[] aColumns)
        {
            // Rows are loaded through BPlan for the key and the requested UUIDs and columns, using
            // the report filter snapshot taken in the last display pass.
            return BPlan.GridLoadData(aKey, aUuids, mRecordReportFilter, aColumns);
        }

        /// <summary>
        /// 当选择数量改变事件
        /// </summary>
        void ToSelectCountChanged(int aSelectCount, int aRecordCount)
        {
            try
            {
                // Counts are shown first, then the box is set to one of three states. For example,
                // 0 of 10 or 0 records gives unchecked, 10 of 10 gives checked, and 3 of 10 gives
                // indeterminate.
                SetRecordInfo(aSelectCount, aRecordCount);
                if (aRecordCount == 0 || aSelectCount == 0)
                {
                    ToSetSelectAllCheck(false);
                }
                else if (aSelectCount == aRecordCount)
                {
                    ToSetSelectAllCheck(true);
                }
                else
                {
                    ToSetSelectAllCheck(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 筛选行
        /// </summary>
        /// <param name="akey">目标筛选</param>
        /// <param name="aSearch">筛选条件</param>
        /// <param name="aSorts">排序条件</param>
        /// <returns>DataGrid筛选符合目标的命令</returns>
        private DbCommand ToSelectIndexCommand(DBKey akey, List<SqlWhere> aSearch, List<SqlSort> aSorts, SqlColumn IndexColumn)
        {
            // The index query uses the same static report snapshot as ToLoadData, so the index and
            // the loaded rows are filtered alike.
            return BPlan.GridSelectIndexCommand(akey, mRecordReportFilter, aSearch, aSorts, IndexColumn);
        }
        /// <summary>
        /// 设置Grid选择情况
        /// </summary>
        /// <param name="aData"></param>
        /// <param name="aValue"></param>
        void ToSetSelectValue(object aData, bool aValue)
        {
            // Writes the selection flag onto the row's ProSelected. A row that is not an MPlan
            // fails the cast, and the exception is logged.
            try
            {
                (aData as MPlan).ProSelected = aValue;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// Grid 标题排序
        /// </summary>
        /// <param name="aPath"></param>
        /// <param name="aSort"></param>
        void ToSortDataIndex(string aPath, ListSortDirection? aSort)
        {
            try
            {
                // A missing path or sort direction returns to the default plan sort. The new sort
                // only takes effect when the display pass queued below copies mHeaderSorts into
                // mCurrentSorts. If mCurrentKey is null at that point, the queued task clears the
                // grid.
                if (string.IsNullOrEmpty(aPath) || !aSort.HasValue)
                {
                    mHeaderSorts = DataGridConfig.Plan.DefaultSort;
                }
                else
                {
                    mHeaderSorts = new List<SqlSort>();
                    ESqlOrder aOrder;
                    switch (aSort)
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
                    // The edit-state column sorts by Tag and then by ID, both in the chosen
                    // direction. For example, a descending click gives [Tag Desc, ID Desc] on the
                    // plan table.
                    if (aPath == CommonDataSource.PlanMainColumn[14].SqlColumn.ColumnName)
                    {
                        SqlSort BSave = new SqlSort();
                        BSave.ColumnName = JW_Plan.Tag;
                        BSave.Order = aOrder;
                        BSave.TableName = JW_Plan.TableName;
                        mHeaderSorts.Add(BSave);

                        SqlSort BCreate = new SqlSort();
                        BCreate.ColumnName = JW_Plan.ID;
                        BCreate.Order = aOrder;
                        BCreate.TableName = JW_Plan.TableName;
                        mHeaderSorts.Add(BCreate);
                    }
                    else
                    {
                        // Any other column sorts on its own path alone. For example, an ascending
                        // click on a report column gives one entry with an empty TableName.
                        SqlSort aSql = new SqlSort();
                        aSql.ColumnName = aPath;
                        aSql.Order = aOrder;
                        //判断报表是否UNION
                        if (DataGridConfig.Plan.UnionColumns.Contains(aPath) || DataGridConfig.Plan.ReportColumns.Contains(aPath))
                        {
                            aSql.TableName = "";
                        }
                        else
                        {
                            aSql.TableName = JW_Plan.TableName;
                        }
                        mHeaderSorts.Add(aSql);
                    }

                }
                //排序检索
                ToDisplayCenter(mCurrentKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 更新编辑区
        /// </summary>
        void ToUpdateEditData()
        {
            try
            {
                // The edit panel is cleared only when nothing is selected; with a selection it
                // keeps its content.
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
        /// 刷新界面记录显示
        /// </summary>
        void ToRecordCountChange()
        {
            try
            {
                // Counts come straight from the grid helper's selection count and index count, not
                // from the values passed to ToSelectCountChanged.
                SetRecordInfo(mGridHelper.ToGetSelectCount(), mGridHelper.ToGetIndexCount());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 加载编辑区
        /// </summary>
        void ToLoadEditData()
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
        /// <summary>
        /// 设置记录数显示
        /// </summary>
        /// <param name="aSelectCount">选中数量</param>
        /// <param name="aRecordCount">记录数量</param>
        internal void SetRecordInfo(int aSelectCount, int aRecordCount)
        {
            try
            {
                // The labels are updated on the control's dispatcher at Normal priority, so grid
                // callbacks may call this from any thread.
                Editor.Domain.Common.InvokeHelper.Invoke(mControl, () =>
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
        #endregion

        #region 右键菜单

        /// <summary>
        /// "复制"菜单
        /// </summary>
        void ToCopy()
        {
            try
            {
                // The context-menu actions below each hand off to one action-helper method and log
                // their own exceptions, so a failure never reaches the menu click.
                mActionHelper.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 快捷键 复制
        /// </summary>
        void ToMenuCopyCommand(object sender, ExecutedRoutedEventArgs e)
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

        /// <summary>
        /// "剪切"菜单
        /// </summary>
        void ToCut()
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

        /// <summary>
        /// "删除"菜单
        /// </summary>
        void ToDelete()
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
        /// <summary>
        /// "删除并新建"菜单
        /// </summary>
        void ToDeleteReAdd()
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
        /// <summary>
        /// "导出"菜单
        /// </summary>
        internal void ToExport()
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
        /// <summary>
        /// "粘贴"菜单
        /// </summary>
        void ToPaster()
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
        /// <summary>
        /// 快捷键 粘贴
        /// </summary>
        void ToMenuPasterCommand(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ToPaster();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// "还原"菜单
        /// </summary>
        void ToRestore()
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

        /// <summary>
        /// "全选"菜单
        /// </summary>
        void ToSelectAll()
        {
            try
            {
                SelectAllChecked();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// "上传"菜单
        /// </summary>
        void ToUpLoadPlan()
        {
            try
            {                
                // The Upload menu calls DirectUpload(false), the same as the upload shortcut.
                mActionHelper.DirectUpload(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 界面功能

        /// <summary>
        /// 列设置
        /// </summary>
        void Button_Column_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collects the grid columns whose header is a non-blank string, together with
                // their visibility, width and current DisplayIndex, and orders them by that index.
                int aIndex = 0;
                List<ColumnItem> aCollections = new List<ColumnItem>();
                foreach (var item in mControl.CenterPlanGrid.Columns)
                {
                    aIndex++;
                    if (item.Header.GetType() != typeof(string))
                    {
                        continue;
                    }
                    string aTitle = item.Header.ToString().Trim();
                    if (string.IsNullOrEmpty(aTitle))
                    {
                        continue;
                    }
                    // CanEdit comes from the ExColumn attached Visible property. Only columns with
                    // it set are offered in the dialog, so other columns can't be shown, hidden or
                    // moved there.
                    ColumnItem aColumnItem = new ColumnItem()
                    {
                        IsShow = item.Visibility == Visibility.Visible,
                        CanEdit = Pro.ExControls.AttachedProperty.ExColumn.GetVisible(item),
                        ColumnName = item.SortMemberPath,
                        DisplayName = aTitle,
                        ColumnWidth = item.ActualWidth,
                        Column = item,
                        Index = item.DisplayIndex,
                    };
                    aCollections.Add(aColumnItem);
                }
                List<ColumnItem> aList = aCollections.OrderBy(a => a.Index).ToList();

                ObservableCollection<ColumnItem> aShows = new ObservableCollection<ColumnItem>();
                foreach (var item in aList)
                {
                    if (item.CanEdit)
                    {
                        aShows.Add(item);
                    }
                }

                // The dialog receives aShows by ref. After OK, each item's visibility, order,
                // width and header text are written back to its grid column.
                SystemColumnOption aSelectWindow = new SystemColumnOption(ref aShows);
                aSelectWindow.Owner = System.Windows.Application.Current.MainWindow;
                aSelectWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog returns a nullable result; a cancelled or closed dialog gives false,
                // and nothing is applied.
                if (aSelectWindow.ShowDialog().Value)
                {
                    var aReturnList = new List<ColumnItemParameter>();
                    foreach (var item in aShows)
                    {
                        ColumnItemParameter aTemp = new ColumnItemParameter();
                        item.Column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        // DisplayIndex is set to the item's Index plus two, and the same value is
                        // stored for saving. For example, Index 0 becomes display position 2 and
                        // Index 3 becomes 5.
                        item.Column.DisplayIndex = item.Index + 2;
                        item.Column.Width = item.ColumnWidth;
                        item.Column.Header = item.DisplayName;
                        aTemp.IsShow = item.IsShow;
                        aTemp.DisplayIndex = item.Index + 2;
                        aTemp.ColumnWidth = item.ColumnWidth;
                        aTemp.DisplayName = item.DisplayName;
                        aReturnList.Add(aTemp);
                    }
                    // The layout is written only when the dialog reports IsSaveLine. Otherwise it
                    // lasts until the next helper loads the stored layout in ToSetHeaderItem.
                    if (aSelectWindow.IsSaveLine)
                    {
                        ToSaveHeaderItem(aReturnList);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("CenterPlanHelper.Button_Column_Click 列设置出错！", ex);
            }
        }

        /// <summary>
        /// 保存设置列
        /// </summary>
        void ToSaveHeaderItem(List<ColumnItemParameter> items)
        {
            try
            {
                // The column list is serialized to JSON and written through GridHeaderManager for
                // plans, the same store ToSetHeaderItem reads at start-up.
                string aStr = JsonHelper.SerializeObject(items);
                GridHeaderManager aManager = new GridHeaderManager(EDataType.Plan);
                aManager.Write(aStr);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("CenterPlanHelper.ToSaveHeaderItem 列设置出错！", ex);
            }
        }

        /// <summary>
        /// 加载设置列
        /// </summary>
        void ToSetHeaderItem()
        {
            try
            {
                GridHeaderManager aManager = new GridHeaderManager(EDataType.Plan);
                if (aManager != null)
                {
                    List<ColumnItemParameter> aHeaderParameters = aManager.Read();
                    // With no stored entries the grid keeps its designed layout.
                    if (aHeaderParameters != null && aHeaderParameters.Count > 0)
                    {
                        List<DataGridColumn> aList = mControl.CenterPlanGrid.Columns.ToList();
                        foreach (var item in aHeaderParameters)
                        {
                            // Stored entries are matched to columns by header text. Entries with
                            // no column of that text are ignored, so renaming a header drops its
                            // saved settings. Entries are applied in stored order, and WPF shifts
                            // other columns when one column's DisplayIndex changes, so later
                            // entries can move earlier ones.
                            DataGridColumn aSelect = aList.Find(p => { return p.Header.ToString().Equals(item.DisplayName); });
                            if (aSelect != null)
                            {
                                aSelect.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                                aSelect.DisplayIndex = item.DisplayIndex;
                                aSelect.Width = item.ColumnWidth;
                                aSelect.Header = item.DisplayName;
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
    }
}
