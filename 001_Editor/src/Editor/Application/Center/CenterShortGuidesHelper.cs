/*
 * Wires the short-guides center panel: a data grid, an action panel and an edit panel, plus header
 * filters, fuzzy search, column settings, right-click menus and hotkeys. Display requests from
 * ToDisplayCenter and ToClearDisplayCenter are queued on mTaskTimer, which hands them to
 * EventDisplayByKeyAsync. That method compares the current key, report filter, sort list and
 * filter clauses with the snapshot from the last refresh. It then does either a full index reload
 * or a lighter binding update, and afterwards reloads the edit panel. DataGridHelper calls back
 * into this class through delegates for SQL, row loading, selection and counts. The select-all
 * checkbox is kept in step with the grid's selection.
 */
using System;
using Editor.Application.Logging;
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
using Editor.Application.AppSystem;
using Editor.Application.Manager;
using Editor.Application.Search;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;

using Editor.Domain.Common.TaskQueue;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Center.Convert;
using Pro.Common;
using Pro.ExControls.AttachedProperty;
using Pro.ExControls.UserControls.Filter;
using Editor.BLL;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterShortGuides辅助类
    /// </summary>
    public class CenterShortGuidesHelper
    {
        /// <summary>
        /// 表格辅助类
        /// </summary>
        private DataGridHelper mDataGridHelper;
        /// <summary>
        /// 操作面板辅助类
        /// </summary>
        private ShortGuidesActionHelper mActionHelper;
        /// <summary>
        /// 编辑面板辅助类
        /// </summary>
        private ShortGuidesEditHelper mEditHelper;
        /// <summary>
        /// 中侧面板
        /// </summary>
        private CenterShortGuides mControl;
        /// <summary>
        /// 模糊查询面板
        /// </summary>
        private TemplateSearchAdd mSearchAdd;
        /// <summary>
        /// 表头筛选面板类
        /// </summary>
        private PopupFilter mFilterPanel = new PopupFilter();
        /// <summary>
        /// 表格排序
        /// </summary>
        private List<SqlSort> mSorts = DataGridConfig.ShortGuides.DefaultSort;
        /// <summary>
        /// 表格排序
        /// </summary>
        private List<SqlSort> mLastSorts = DataGridConfig.ShortGuides.DefaultSort;
        /// <summary>
        /// 当前key
        /// </summary>
        private DBKey mKey;
        /// <summary>
        /// 报告筛选条件
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();
        /// <summary>
        /// 筛选条件
        /// </summary>
        private List<SqlWhere> mLastFilterWheres;
        /// <summary>
        /// 是否需要重新查询
        /// </summary>
        private bool mNeedReload = false;
        /// <summary>
        /// 使用队列来防止重复刷新，且保持任务按序执行
        /// </summary>
        private LIFOTaskTimer mTaskTimer;
        /// <summary>
        /// 标签快捷键命令
        /// </summary>
        private RoutedCommand ShowTag = new RoutedCommand();
        /// <summary>
        /// 复制快捷键命令
        /// </summary>
        private RoutedCommand CopyCommand = new RoutedCommand();
        /// <summary>
        /// 剪切快捷键命令
        /// </summary>
        private RoutedCommand CutCommand = new RoutedCommand();
        /// <summary>
        /// 删除快捷键命令
        /// </summary>
        private RoutedCommand DeleteCommand = new RoutedCommand();
        /// <summary>
        /// 粘贴快捷键命令
        /// </summary>
        private RoutedCommand PasteCommand = new RoutedCommand();
        /// <summary>
        /// 恢复快捷键命令
        /// </summary>
        private RoutedCommand RestoreCommand = new RoutedCommand();
        /// <summary>
        /// 全选快捷键命令
        /// </summary>
        private RoutedCommand SelectAllCommand = new RoutedCommand();
        /// <summary>
        /// 是否正在由程序设置全选按钮状态
        /// </summary>
        private bool bSortRefresh = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CenterShortGuidesHelper(CenterShortGuides aControl)
        {
            // mControl must be stored before InitControl runs, because every step of the
            // initialisation goes through it.
            mControl = aControl;
            InitControl();
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitControl()
        {
            // All wiring sits in one try block. An exception at any step, such as the grid having
            // fewer than five columns or the header menu resource missing, is only logged, and
            // every later subscription and hotkey binding is skipped.
            try
            {
                // The first five columns stay in place while scrolling sideways, and each is
                // capped at 600 pixels wide so a frozen column cannot push the scrolling area out
                // of view.
                mControl.CenterShortGuidesGrid.FrozenColumnCount = 5; 
                for (int i = 0; i < mControl.CenterShortGuidesGrid.FrozenColumnCount; i++)
                {
                    mControl.CenterShortGuidesGrid.Columns[i].MaxWidth = 600;
                }
                // The timer is created first and given EventDisplayByKeyAsync as its callback, so
                // ToDisplayCenter and ToClearDisplayCenter only work once this line has run.
                mTaskTimer = new LIFOTaskTimer(EventDisplayByKeyAsync);
                //初始化操作面板
                mActionHelper = new ShortGuidesActionHelper(mControl.ActionPanel_ShortGuides);
                //初始化编辑面板
                mEditHelper = new ShortGuidesEditHelper(mControl.Edit_ShortGuides);
                //初始化表格
                mDataGridHelper = new DataGridHelper(mControl, mControl.CenterShortGuidesGrid, mControl.MyScrollBar, mControl.BusySign);
                // These handlers also fire when SelectCountChangeEventInvoke sets IsChecked from
                // code. The bSortRefresh flag makes them return early in that case, so selection
                // is not rebuilt in a loop.
                mControl.SelectAllCheck.Checked += SelectAllCheck_Checked;
                mControl.SelectAllCheck.Unchecked += SelectAllCheck_Unchecked;
                // DataGridHelper does not know the short-guides types. It reaches back here for
                // copying rows, double-click, the index SQL, row loading, selection flags, sorting
                // and count updates. These delegates must be set before
                // mDataGridHelper.InitControl is called.
                mDataGridHelper.GridCopyItem = GridCopyItem_Event;
                mDataGridHelper.GridDoubleClick = GridDoubleClick_Event;
                mDataGridHelper.GridEditorLoad = GridEditorLoad_Event;
                mDataGridHelper.GridLoadData = GridLoadData_Event;
                mDataGridHelper.GridSelectCountChanged = GridSelectCountChanged_Event;
                mDataGridHelper.GridSelectIndexCommand = GridSelectIndexCommand_Event;
                mDataGridHelper.GridSetSelectValue = GridSetSelectValue_Event;
                mDataGridHelper.GridSortBindingDataIndex = GridSortBindingDataIndex_Event;
                mDataGridHelper.GridUpdateEditData = GridUpdateEditData_Event;
                mDataGridHelper.GridUpdateRecordCount = GridUpdateRecordCount_Event;
                mDataGridHelper.GridClearMateInfo = ClearMateInfo;

                //初始化表格
                mDataGridHelper.DefaultSorts = this.mLastSorts;
                // Visible columns and the index column come from the short-guides grid config.
                // DefaultSorts gets the same list object as mLastSorts, so it starts as the
                // configured default order.
                mDataGridHelper.ShowColumns = DataGridConfig.ShortGuides.GridShowColumns.ToArray();
                mDataGridHelper.IndexColumn = DataGridConfig.ShortGuides.IndexColumn;
                mDataGridHelper.InitControl();

                //初始化筛选面板
                mControl.Filter_LabelControl.FilterClearEvent += FilterClearEvent;
                // Each close event on the filter label strip removes one kind of filter from
                // FilterManager and then asks for a redisplay with the current key.
                mControl.Filter_LabelControl.FilterHeaderCloseEvent += FilterHeaderCloseEvent;
                mControl.Filter_LabelControl.FilterTextCloseEvent += FilterTextCloseEvent;
                mControl.Filter_LabelControl.FilterTemplateCloseEvent += FilterTemplateCloseEvent;
                // The handler is registered on the grid for every ToggleButton Checked event that
                // bubbles up from inside it. TableFilterEvent then ignores any toggle not named
                // Grid_FilterImage.
                mControl.CenterShortGuidesGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(Table_FilterEvent));

                //初始化模糊搜索控件
                mControl.TextBox_Search.Search += TextBox_Search_Event;
                // The search combo box is filled from the shared short-guides search source.
                // Picking an entry goes to comboBox_Search_Event as a CommonControlItem.
                mControl.comboBox_Search.InitControl(CommonDataSource.ShortGuidesSearchSource);
                mControl.comboBox_Search.SelectionChanged = comboBox_Search_Event;

                //初始化列配置
                mControl.Button_Column.Click += Column_Config;
                //初始化加载右键菜单
                mControl.Menu_Copy.Click += Menu_Copy_Click;
                mControl.Menu_Cut.Click += Menu_Cut_Click;
                mControl.Menu_Paste.Click += Menu_Paste_Click;
                mControl.Menu_Delete.Click += Menu_Delete_Click;
                mControl.Menu_DeleteReAdd.Click += Menu_DeleteReAdd_Click;
                mControl.Menu_Restore.Click += Menu_Restore_Click;
                mControl.Menu_Upload.Click += Menu_Upload_Click;
                mControl.Menu_SelectAll.Click += Menu_SelectAll_Click;
                mControl.Menu_Export.Click += Menu_Export_Click;

                //初始化搜索列按钮
                ((MenuItem)((ContextMenu)mControl.CenterShortGuidesGrid.Resources["ColumnHeaderMenu"]).Items[0]).Click += Column_Config;
                // Saved column layout is applied only after the grid columns and frozen count
                // exist, because it matches columns by header text and sets their DisplayIndex.
                InitReportGridColumn();


                //初始化快捷键
                HotkeyModel model = null;

                //全选
                model = HotkeyManager.GetHotkey("Index_SelectAll");
                // Each hotkey block runs only when HotkeyManager returns a model for that name. It
                // copies the configured key and modifiers onto a key binding of the control and
                // points that binding at a RoutedCommand, whose Executed handler is attached
                // through the control's command binding. When a name is missing, that gesture
                // stays unbound.
                if (model != null)
                {
                    mControl.VINCommand.Command = SelectAllCommand;
                    mControl.VINCommand.Executed += SelectAllCommand_Executed;
                    mControl.Find_Replace.Key = model.Key;
                    mControl.Find_Replace.Modifiers = model.Modifier;
                    mControl.Find_Replace.Command = mControl.VINCommand.Command;
                }

                model = HotkeyManager.GetHotkey("Index_Tag");
                if (model != null)
                {
                    mControl.ShowTagCommand.Command = ShowTag;
                    mControl.ShowTagCommand.Executed += ShowTagCommand_Executed;
                    mControl.ShowTagCh.Key = model.Key;
                    mControl.ShowTagCh.Modifiers = model.Modifier;
                    mControl.ShowTagCh.Command = mControl.ShowTagCommand.Command;
                }

                model = HotkeyManager.GetHotkey("Index_AddGroup");
                if (model != null)
                {
                    // The gesture configured under Index_AddGroup is bound to DeleteCommand, so
                    // pressing it runs mActionHelper.DirectDelete through DeleteCommand_Executed.
                    mControl.NewGroupCommand.Command = DeleteCommand;
                    mControl.NewGroupCommand.Executed += DeleteCommand_Executed;
                    mControl.NewGroup.Key = model.Key;
                    mControl.NewGroup.Modifiers = model.Modifier;
                    mControl.NewGroup.Command = mControl.NewGroupCommand.Command;
                }

                model = HotkeyManager.GetHotkey("Index_Redistribution");
                if (model != null)
                {
                    // The gesture configured under Index_Redistribution is bound to
                    // RestoreCommand, so pressing it runs mActionHelper.Restore.
                    mControl.ColumnConfigCommand.Command = RestoreCommand;
                    mControl.ColumnConfigCommand.Executed += RestoreCommand_Executed;
                    mControl.CU.Key = model.Key;
                    mControl.CU.Modifiers = model.Modifier;
                    mControl.CU.Command = mControl.ColumnConfigCommand.Command;
                }

                model = HotkeyManager.GetHotkey("Index_AddAD");
                if (model != null)
                {
                    // The gesture configured under Index_AddAD is bound to CopyCommand, which
                    // calls mActionHelper.DirectCopy.
                    mControl.NewShortGuidesCommand.Command = CopyCommand;
                    mControl.NewShortGuidesCommand.Executed += CopyCommand_Executed;
                    mControl.NewShortuides.Key = model.Key;
                    mControl.NewShortuides.Modifiers = model.Modifier;
                    mControl.NewShortuides.Command = mControl.NewShortGuidesCommand.Command;
                }

                model = HotkeyManager.GetHotkey("Index_SetAU");
                if (model != null)
                {
                    // The gesture configured under Index_SetAU is bound to PasteCommand, which
                    // calls mActionHelper.DirectPaste.
                    mControl.AddTagCommand.Command = PasteCommand;
                    mControl.AddTagCommand.Executed += PasteCommand_Executed;
                    mControl.BindingTag.Key = model.Key;
                    mControl.BindingTag.Modifiers = model.Modifier;
                    mControl.BindingTag.Command = mControl.AddTagCommand.Command;
                }

                model = HotkeyManager.GetHotkey("Index_RemoveAU");
                if (model != null)
                {
                    // The gesture configured under Index_RemoveAU is bound to CutCommand, which
                    // calls mActionHelper.DirectCut.
                    mControl.DeleteTagCommand.Command = CutCommand;
                    mControl.DeleteTagCommand.Executed += CutCommand_Executed;
                    mControl.RemoveTag.Key = model.Key;
                    mControl.RemoveTag.Modifiers = model.Modifier;
                    mControl.RemoveTag.Command = mControl.DeleteTagCommand.Command;
                }

                //初始化相关方法
                mEditHelper.GetSelectedUuid = new Func<List<long>>(getSelectedUuidCallBack);
                mActionHelper.GetSelectedUuid = new Func<List<long>>(getSelectedUuidCallBack);
                mActionHelper.GetAllUuid = new Func<List<long>>(getAllUuidCallBack);
                mActionHelper.GetKey = new Func<DBKey>(GetKeyCallBack);


                // The BindLog toggle resizes the edit row of the panel's layout grid. Checked
                // gives it a fixed height, unchecked lets it size to its content.
                mControl.Button_BindLog.Unchecked += new RoutedEventHandler(Button_BindLog_Unchecked);
                mControl.Button_BindLog.Checked += new RoutedEventHandler(Button_BindLog_Checked);

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Button_BindLog_Checked(object sender, RoutedEventArgs e)
        {
            // A fixed 270-pixel edit area with a 32-pixel minimum keeps the panel visible even
            // when the user drags the splitter down.
            mControl.RowDefinition_Edit.Height = new GridLength(270);
            mControl.RowDefinition_Edit.MinHeight = 32;
        }

        private void Button_BindLog_Unchecked(object sender, RoutedEventArgs e)
        {
            // Auto height with no minimum lets the edit row shrink to whatever its content needs.
            mControl.RowDefinition_Edit.Height = GridLength.Auto;
            mControl.RowDefinition_Edit.MinHeight = 0;
        }

        private List<long> getSelectedUuidCallBack()
        {
            // Returns the ids of the selected rows as DataGridHelper tracks them. The edit panel
            // and action panel read the selection through this delegate.
            return mDataGridHelper.ToGetSelected();
        }

        private List<long> getAllUuidCallBack()
        {
            // Returns every id in the grid's current index, selected or not. The action panel uses
            // it for operations on the whole list.
            return mDataGridHelper.ToGetIndexAll();
        }

        private DBKey GetKeyCallBack()
        {
            // Hands out the live mKey reference, which can be null after ClearCenter or before the
            // first refresh.
            return mKey;
        }

        /// <summary>
        /// 复制快捷键
        /// </summary>
        private void Menu_Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each menu handler below only forwards to its P_ method. The extra try/catch
                // means a failing action is logged and the context menu stays usable.
                P_Copy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 剪切快捷键
        /// </summary>
        private void Menu_Cut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                P_Cut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void Menu_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                P_Delete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 恢复
        /// </summary>
        private void Menu_DeleteReAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                P_DeleteReAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        /// <summary>
        /// 粘贴
        /// </summary>
        private void Menu_Paste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                P_Paste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 恢复
        /// </summary>
        private void Menu_Restore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                P_Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void Menu_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                P_SelectAll();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void Menu_Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                P_Export();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 上传
        /// </summary>
        private void Menu_Upload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                P_Upload();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除表头过滤
        /// </summary>
        private void FilterClearEvent(object sender, RoutedEventArgs e)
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
        /// 清除表头过滤
        /// </summary>
        private void FilterHeaderCloseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // The filter label strip passes the header search id as the sender, and ToString
                // turns it into the key used by FilterManager.CloseHeaderSearch.
                FilterHeaderClose(sender.ToString());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除模糊搜索
        /// </summary>
        private void FilterTextCloseEvent(object sender, RoutedEventArgs e)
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
        /// 清除模板搜索
        /// </summary>
        private void FilterTemplateCloseEvent(object sender, RoutedEventArgs e)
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
        /// 表头过滤事件
        /// </summary>
        private void Table_FilterEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                TableFilterEvent(sender, e);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全选事件
        /// </summary>
        private void SelectAllCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking the header checkbox selects every indexed row. See Menu_SelectAllCheck
                // for how programmatic changes are skipped.
                Menu_SelectAllCheck();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全不选事件
        /// </summary>
        private void SelectAllCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unchecking clears the selection, unless the uncheck came from code through
                // SelectCountChangeEventInvoke.
                Menu_SelectNotCheck();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 是否需要重新查询
        /// </summary>
        private bool NeedReload
        {
            // The flag is raised by SetNeedReload and ClearCenter. The next refresh task that
            // carries a key reads it and lowers it, and a raised flag forces a full index reload
            // even if nothing else changed.
            get 
            {
                return this.mNeedReload;
            }
            set 
            {
                this.mNeedReload = value;
            }
        }

        /// <summary>
        /// 标识需要重新查询
        /// </summary>
        public void SetNeedReload()
        {
            try
            {
                // Only raises the flag. No reload happens until something queues a display task
                // with a key.
                NeedReload = true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 快速清除界面数据
        /// </summary>
        public void ToClearDisplayCenter()
        {
            try
            {
                if (mControl != null)
                {
                    // A task with no parameter makes EventDisplayByKeyAsync go to its clear
                    // branch, so the screen is emptied on the timer's schedule rather than at
                    // once.
                    LIFOTaskState tasks = new LIFOTaskState(null);
                    mTaskTimer.AddTask(tasks);

                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新界面数据
        /// </summary>
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (mControl != null)
                {
                    // A null key turns into the same clear task as ToClearDisplayCenter, so asking
                    // to display nothing empties the grid.
                    if (akey == null)
                    {
                        LIFOTaskState tasks = new LIFOTaskState(null);
                        mTaskTimer.AddTask(tasks);
                    }
                    else
                    {
                        // The key is wrapped in an object array because EventDisplayByKeyAsync
                        // reads the parameter back as object[] and takes element 0.
                        LIFOTaskState tasks = new LIFOTaskState(new object[] { akey });
                        mTaskTimer.AddTask(tasks);
                    }

                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除界面数据
        /// </summary>
        public void ToClearCenter()
        {
            try
            {
                ClearCenter();
                // Polls every 10 ms and does not return until the grid helper reports
                // BindingComplate, so the calling thread is blocked while a load is in progress.
                while (!mDataGridHelper.BindingComplate)
                {
                    System.Threading.Thread.Sleep(10);//当在主界面关闭工程窗口的时候 ClearCenter退出后数据显示为空，因为异步加载的原因显示数据需等到加载未完成才能退出函数
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除界面数据
        /// </summary>
        private void ClearCenter()
        {
            try
            {
                // mKey is also rewritten under this lock in EventDisplayByKeyAsync, so clearing
                // and refreshing do not interleave their writes to it.
                lock (this)
                {
                    mKey = null;
                }
                // Raising NeedReload makes the first refresh after a clear do a full index load,
                // even when the same key comes back.
                NeedReload = true;
                // Empties the grid's bound data. The edit panel and counters are reset through the
                // GridClearMateInfo callback if the helper invokes it.
                mDataGridHelper.ToBindingDataClear();

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 查询数据，使用定时队列来防止连续刷新，且保证LIFO依序执行
        /// </summary>
        private void EventDisplayByKeyAsync(LIFOTaskState taskState)
        {
            try
            {
                // A parameter array means "show this key". A missing parameter means "clear" and
                // is handled in the else branch.
                if (taskState != null && taskState.TaskParam != null)
                {
                    // A task cancelled after it was queued returns without touching the grid or
                    // the snapshots.
                    if (taskState.TaskCancel)
                    {
                        return;//主动退出
                    }
                    // The key is read from element 0, as packed by ToDisplayCenter, and may be
                    // null if the array came from elsewhere.
                    DBKey key = ((object[])taskState.TaskParam)[0] as DBKey;
                    bool changed = false;
                    #region 刷新判断
                    // Each check below runs only while changed is still false, but every snapshot
                    // after it is updated regardless. For example, with NeedReload set, the key,
                    // report filter, sorts and filter clauses are all still recorded for the next
                    // comparison.
                    if (NeedReload)
                    {
                        NeedReload = false;
                        changed = true;
                    }
                    // A different key (another account or group) means a different row set, so the
                    // index must be queried again.
                    if (!changed && !DataGridCompare.CompareDBKey(key, mKey))
                    {
                        changed = true;
                    }
                    // mKey is updated in place rather than replaced. Delegates and panels that
                    // already hold this DBKey instance see the new type and key.
                    lock (this)
                    {
                        if (mKey == null)
                        {
                            mKey = new DBKey();
                        }
                        if (key != null)
                        {
                            mKey.DBType = key.GetDBType();
                            mKey.Key = key.Key;
                        }
                    }
                    // mRecordReportFilter is static, so its snapshot is shared by every instance.
                    // GridLoadData and GridSelectIndexCommand read it, so the copy below decides
                    // which report range the queries use.
                    if (!changed && !DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter))
                    {
                        changed = true;
                    }
                    // The four report settings are copied field by field, which keeps the static
                    // snapshot separate from FilterManager.ReportFilter until the next refresh.
                    mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;
                    // mSorts holds the order last requested by a header click, and mLastSorts the
                    // order used by the previous load. After the assignment below, both refer to
                    // the same list.
                    if (!changed && !DataGridCompare.CompareSqlSort(mLastSorts, mSorts))
                    {
                        changed = true;
                    }
                    mLastSorts = mSorts;
                    // The current filter clauses are rebuilt from FilterManager and compared with
                    // the previous list. A text search, header filter or template change made
                    // since the last refresh therefore triggers a reload.
                    List<SqlWhere> lastWheres = FilterManager.GetFilterSql(EDataType.ShortGuides);
                    if (!changed && !DataGridCompare.CompareSqlWhere(mLastFilterWheres, lastWheres))
                    {
                        changed = true;
                    }
                    mLastFilterWheres = lastWheres;
                    #endregion

                    // Worked case: with the same key, the same report filter, unchanged sorts and
                    // filters and NeedReload false, changed stays false. Only ToBindingDataUpdate
                    // runs, refreshing the bound rows without re-running the index query. Flipping
                    // any one of them causes the full ToLoadBindingDataIndex.
                    if (changed)
                    {
                        mDataGridHelper.ToLoadBindingDataIndex(mKey, mLastFilterWheres, mLastSorts);
                    }
                    else
                    {
                        mDataGridHelper.ToBindingDataUpdate(mKey);
                    }
                    // The edit panel is reloaded on every display task, on both the reload path
                    // and the update path, so it follows the current selection.
                    mEditHelper.ToLoadData(mKey);

                }
                else
                {
                    if (taskState.TaskCancel)
                    {
                        return;//主动退出
                    }
                    // The clear branch resets mKey, raises NeedReload and empties the grid through
                    // ClearCenter.
                    ClearCenter();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 直接刷新绑定数据
        /// </summary>
        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            // No try/catch here, so any exception from the grid helper goes straight to the
            // caller.
            mDataGridHelper.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }

        /// <summary>
        /// 是否显示表格报告列
        /// </summary>
        public void ShowReportColumn(bool aShow)
        {
            try
            {
                Visibility visibility = Visibility.Collapsed;
                // Runs on the control's dispatcher, so this can be called from a background
                // thread.
                InvokeHelper.InvokeOnCheck(mControl, () =>
                {
                    if (aShow)
                    {
                        visibility = Visibility.Visible;
                    }
                    else
                    {
                        visibility = Visibility.Collapsed;
                        // Hiding the report columns also removes any sorting or header filter that
                        // depended on them, so later queries do not refer to columns that are no
                        // longer shown.
                        ClearReportSortAndHeader();
                    }
                    // Visibility is only assigned when it differs, which avoids layout passes when
                    // the report state is toggled to the value it already has.
                    if (mControl.RCost.Visibility != visibility)
                    {
                        mControl.RCost.Visibility = visibility;
                    }
                    if (mControl.RClick.Visibility != visibility)
                    {
                        mControl.RClick.Visibility = visibility;
                    }
                    if (mControl.RImpression.Visibility != visibility)
                    {
                        mControl.RImpression.Visibility = visibility;
                    }
                    if (mControl.RCtr.Visibility != visibility)
                    {
                        mControl.RCtr.Visibility = visibility;
                    }
                    if (mControl.RCpc.Visibility != visibility)
                    {
                        mControl.RCpc.Visibility = visibility;
                    }
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除报告相关的排序和搜索
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                // Removes every sort on a report column. Once a refresh has assigned mLastSorts
                // from mSorts, the two fields share one list, so this also changes the order the
                // next refresh compares against.
                if (mLastSorts != null)
                {
                    mLastSorts.RemoveAll(s => DataGridConfig.ShortGuides.ReportColumns.Contains(s.ColumnName));
                }
                // When no sort is left, both fields fall back to the configured default. The next
                // refresh then sees identical lists and does not reload because of this reset.
                if (mLastSorts == null || mLastSorts.Count == 0)
                {
                    mLastSorts = DataGridConfig.ShortGuides.DefaultSort;
                    mSorts = mLastSorts;
                }
                // Only report-column header searches that actually exist for short guides are
                // closed. Other header filters stay in place.
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.ShortGuides)
                    && FilterManager.MainFilter.HeaderSearch[EDataType.ShortGuides] != null)
                {
                    foreach (string item in DataGridConfig.ShortGuides.ReportColumns)
                    {
                        if (FilterManager.MainFilter.HeaderSearch[EDataType.ShortGuides].ContainsKey(item))
                        {
                            FilterManager.CloseHeaderSearch(EDataType.ShortGuides, item);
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
        /// 设置占位符列宽度
        /// </summary>
        public void SetGridSpaceWidth(double aWidth)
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


        private void ShowTagCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CopyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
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

        private void CutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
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

        private void DeleteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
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

        private void PasteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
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

        private void RestoreCommand_Executed(object sender, ExecutedRoutedEventArgs e)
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

        private void SelectAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Menu_SelectAllCheck();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全选中
        /// </summary>
        private void P_SelectAll()
        {
            try
            {
                Menu_SelectAllCheck();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置全选按钮的状态
        /// </summary>
        /// <param name="value">null 为部分选中</param>
        private void SelectCountChangeEventInvoke(bool? value)
        {
            if (mControl != null)
            {
                InvokeHelper.Invoke(mControl, () =>
                {
                    // bSortRefresh is raised around the assignment, so the Checked and Unchecked
                    // handlers see it and return instead of changing the selection again. A null
                    // value shows the checkbox as partly selected.
                    this.bSortRefresh = true;
                    mControl.SelectAllCheck.IsChecked = value;
                    this.bSortRefresh = false;
                }, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// 全选中
        /// </summary>
        private void Menu_SelectAllCheck()
        {
            try
            {
                // Returns when the checkbox was set from code, so only a user action or the hotkey
                // selects everything.
                if (bSortRefresh)
                {
                    return;
                }
                // The binding state is read before selecting. If loading was still running, the
                // index list may be incomplete, and the checkbox is then shown as partial (null)
                // rather than fully checked.
                bool bindingComplate = mDataGridHelper.BindingComplate;
                mDataGridHelper.ToClearSelect();
                List<long> uuidList = mDataGridHelper.ToGetIndexAll();
                if (uuidList != null && uuidList.Count > 0)
                {
                    foreach (long uuid in uuidList)
                    {
                        // The selection is cleared first and then rebuilt id by id from the full
                        // index, so rows from an earlier filter cannot stay selected.
                        mDataGridHelper.ToSetSelect(uuid);
                    }
                }
                // The bound rows are refreshed so their check marks match the new selection, and
                // the edit panel reloads to reflect all rows being selected.
                mDataGridHelper.ToBindingDataUpdate(mKey);
                mEditHelper.ToLoadData(mKey);
                if (bindingComplate)
                {
                    this.SelectCountChangeEventInvoke(true);
                }
                else
                {
                    this.SelectCountChangeEventInvoke(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除
        /// </summary>
        private void FilterClear()
        {
            // All short-guides filters are dropped, then a redisplay is requested through
            // MainManager with the current key.
            FilterManager.CloseAll(EDataType.ShortGuides);
            MainManager.ToDisplayCenter(mKey);
        }

        /// <summary>
        /// 关闭指定表头搜索
        /// </summary>
        private void FilterHeaderClose(string aUuid)
        {
            FilterManager.CloseHeaderSearch(EDataType.ShortGuides, aUuid);
            MainManager.ToDisplayCenter(mKey);
        }

        /// <summary>
        /// 关闭指定表模糊搜索
        /// </summary>
        private void FilterTextClose()
        {
            FilterManager.CloseTextSearch(EDataType.ShortGuides);
            MainManager.ToDisplayCenter(mKey);
        }

        /// <summary>
        /// 关闭指定表模板搜索
        /// </summary>
        private void FilterTemplateClose()
        {
            FilterManager.CloseTemplateSearch(EDataType.ShortGuides);
            MainManager.ToDisplayCenter(mKey);
        }

        /// <summary>
        /// 表格过滤
        /// </summary>
        private void TableFilterEvent(object sender, RoutedEventArgs e)
        {
            // Only the filter toggle in a column header opens the popup. Its Tag carries the
            // DataGridColumnHeader, which gives the column being filtered.
            ToggleButton tbn = e.OriginalSource as ToggleButton;
            if (tbn != null && tbn.Name == "Grid_FilterImage")
            {
                DataGridColumnHeader header = tbn.Tag as DataGridColumnHeader;
                if (header == null)
                {
                    return;
                }
                DataGridColumn gColumn = header.Column;
                if (gColumn == null)
                {
                    return;
                }
                // The lowercased SortMemberPath becomes the search id. The visible header text
                // picks the filter type in the switch below.
                string uuid = gColumn.SortMemberPath.ToLower();
                string name = gColumn.Header.ToString();
                var temp = new ConcurrentDictionary<string, MHeaderSearch>();
                // At most four header filters are allowed. With four already active, a fifth click
                // only shows the tip popup and returns before Sure_Delegate is set, so nothing is
                // added.
                if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.ShortGuides, out temp)
                   && temp != null
                   && temp.Count >= 4)
                {
                    mFilterPanel.Popup("", name, tbn, FilterEnum.TipFilter, 2,false);
                    return;
                }

                // The popup is one shared instance, so the confirm callback and the data sources
                // are set again on every click.
                mFilterPanel.Sure_Delegate = Sure_Event;

                // Text columns get the comparison-sign list and a text popup. Enum-like columns
                // get their item list. Dates and numbers get their own popup types. A header not
                // listed opens nothing.
                switch (name)
                {
                    case "对象ID":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "流通":
                        mFilterPanel.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.FengWuOnlineStatus);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.EnumFilter, 2);
                        break;
                    case "暂停":
                        mFilterPanel.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.EnumFilter, 2);
                        break;
                    case "质量度":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "质量度系数":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "变更时间":
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.DateFilter, 2);
                        break;
                    case "设备":
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.DigitFilter, 2);
                        break;
                    case "平均排名":
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.DigitFilter, 0);
                        break;
                    case "创意展现位置":
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.DigitFilter, 0);
                        break;
                    case "第一位":
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.DigitFilter, 0);
                        break;
                    case "非第一位":
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.DigitFilter, 0);
                        break;
                    case "ID":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "PC【访问URL】":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "M【访问URL】":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "【渠道ID】":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "客户ID":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "客户名称":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "创建时间":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "【访问URL】":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "账户UUID":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "标签":
                        mFilterPanel.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                        // The tag column uses JW_ShortGuides.Tag as its search id instead of the
                        // lowercased SortMemberPath, and opens the edit-state popup with its final
                        // argument true.
                        mFilterPanel.Popup(JW_ShortGuides.Tag, name, tbn, FilterEnum.EditStateFilter, 0, true);
                        break;
                    case "账户名称":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "平台":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "账户状态":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "账户分组":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "推广组":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "推广组状态":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "计划":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    case "计划状态":
                        mFilterPanel.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                        mFilterPanel.Popup(uuid, name, tbn, FilterEnum.TextFilter, 2);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 表头筛选
        /// </summary>
        private void Sure_Event(string aUuid, FilterSign sign, List<FilterItem> aItems, FilterEnum aEnum, string aName)
        {
            // The popup's items and sign are converted into the control item type and the SQL
            // search sign used by FilterManager.
            List<CommonControlItem> itemList = HeaderSearchFilterConvert.HeaderItemToControlItem(aItems);
            ESqlSearchSign eSign = HeaderSearchFilterConvert.HeaderSignToSearchSign(sign);
            MHeaderSearch search = new MHeaderSearch();
            MHeaderSearchItem subSearch = new MHeaderSearchItem();
            // Union and report columns get an empty table name so the search is not qualified with
            // the short-guides table. All other columns use JW_ShortGuides.TableName.
            if (DataGridConfig.ShortGuides.UnionColumns.Contains(aUuid)
                || DataGridConfig.ShortGuides.ReportColumns.Contains(aUuid))
            {
                subSearch.TableName = "";
            }
            else
            {
                subSearch.TableName = JW_ShortGuides.TableName; 
            }
            subSearch.SearchName = aUuid;
            subSearch.SearchType = EDataType.ShortGuides;
            subSearch.SearchSign = eSign;
            subSearch.ValueList = new List<object>();
            subSearch.TextList = new List<string>();
            // Items whose value is null are skipped, so ValueList and TextList stay the same
            // length with matching indexes.
            foreach (CommonControlItem item in itemList)
            {
                if (item != null && item.Value != null)
                {
                    subSearch.ValueList.Add(item.Value);
                    subSearch.TextList.Add(item.Text.ToString());
                }
            }
            //描述信息
            string message = "";
            // The message is the label shown in the filter strip. Contain and NotContain need at
            // least one value, BetweenAnd needs two, and any other sign lists every text joined by
            // 、. If the count is too small, the message stays empty.
            switch (eSign)
            {
                case ESqlSearchSign.Contain:
                    if (subSearch.ValueList.Count >= 1)
                    {
                        message = string.Format("【{0}】搜索{1}", aName, subSearch.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.NotContain:
                    if (subSearch.ValueList.Count >= 1)
                    {
                        message = string.Format("【{0}】排除{1}", aName, subSearch.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.BetweenAnd:
                    if (subSearch.ValueList.Count > 1)
                    {
                        // Worked example: a range filter on a column named X with texts 10 and 20
                        // gives 【X】筛选10-20.
                        message = string.Format("【{0}】筛选{1}-{2}", aName, subSearch.TextList[0], subSearch.TextList[1]);
                    }
                    break;
                default:
                    if (subSearch.ValueList.Count > 0)
                    {
                        string text = string.Join("、", subSearch.TextList.ToArray());
                        message = string.Format("【{0}】搜索【{1}】的关系符为{2}", aName, eSign.GetAttachBinderData(), text);
                    }
                    break;
            }

            search = new MHeaderSearch();
            search = new MHeaderSearch();
            search.Name = message;
            search.SearchItems = new List<MHeaderSearchItem> { subSearch };
            search.Uuid = aUuid;
            // Stores the search under its column id. The refresh requested next picks it up,
            // because GetFilterSql then returns clauses that differ from mLastFilterWheres.
            FilterManager.SetHeaderSearch(
                EDataType.ShortGuides, search, aUuid, message);
            MainManager.ToDisplayCenter(mKey);
        }

        /// <summary>
        /// 模糊搜索
        /// </summary>
        private void TextBox_Search_Event(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsExact is passed through unchanged to choose exact matching or partial
                // matching.
                bool isExact;
                if (mControl.TextBox_Search.IsExact)
                {
                    isExact = true;
                }
                else
                {
                    isExact = false;
                }
                // One search term per text-box line. With no lines, the text search is removed
                // instead of being set to an empty list.
                List<string> lines = mControl.TextBox_Search.GetLines();
                if (lines != null && lines.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.ShortGuides, lines, isExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.ShortGuides);
                }
                // Redisplay is only requested when a key is loaded. Without one, the filter is
                // stored and applies at the next display.
                DBKey key = GetKeyCallBack();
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

        /// <summary>
        /// 模糊搜索事件
        /// </summary>
        private void comboBox_Search_Event(CommonControlItem aSearch)
        {
            try
            {
                // The advanced search helper receives the current key, mSearchAdd and the chosen
                // combo item, scoped to short guides.
                AdvancedSearchTool.SetAdvancedSearch(mKey, mSearchAdd, aSearch, EDataType.ShortGuides);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("模糊搜索事件", ex);
            }
        }

        /// <summary>
        /// 清除Center数据
        /// </summary>
        private void ClearMateInfo()
        {
            try
            {
                // Clears the edit panel, sets both counters to zero and unchecks the select-all
                // box. The uncheck goes through the guarded setter, so the selection handlers do
                // not run.
                mEditHelper.ToLoadData(null);

                DisplayRecordCount(0, 0);
                SelectCountChangeEventInvoke(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 复制直接调用
        /// </summary>
        private void GridCopyItem_Event(object item, object value)
        {
            try
            {
                // If either argument is not MShortGuides, view or s is null. The call then throws,
                // and the error is logged without copying anything.
                MShortGuides view = item as MShortGuides;
                MShortGuides s = value as MShortGuides;
                view.Copy(s);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 双击控制事件
        /// </summary>
        private void GridDoubleClick_Event(object item)
        {
            try
            {
                // Double-clicking a row selects its parent group in the tree, via the row's
                // GroupUUID.
                MShortGuides view = item as MShortGuides;
                if (view != null)
                {
                    MainManager.ToSelectTreeItem(view.GroupUUID);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 原始数据加载
        /// </summary>
        private void GridEditorLoad_Event()
        {
            LoadEditData();
        }

        /// <summary>
        /// 数据集合加载调用方法
        /// </summary>
        private List<object> GridLoadData_Event(DBKey aKey, List<long> aQueryUuids, SqlColumn[] aCustomColumns)
        {
            // Rows are loaded with the static report-filter snapshot taken at the last refresh,
            // not the live FilterManager settings.
            return BShortGuides.GridLoadData(aKey, aQueryUuids, mRecordReportFilter, aCustomColumns);
        }

        /// <summary>
        /// 选中变更触发条件
        /// </summary>
        private void GridSelectCountChanged_Event(int aSelectCount, int aRecordCount)
        {
            try
            {
                DisplayRecordCount(aSelectCount, aRecordCount);
                // Checkbox state from the counts: none selected or no records gives false, all
                // selected gives true, anything between gives null. For example, 3 of 10 selected
                // shows a partial check.
                if (aRecordCount == 0 || aSelectCount == 0)
                {
                    SelectCountChangeEventInvoke(false);
                }
                else if (aSelectCount == aRecordCount)
                {
                    SelectCountChangeEventInvoke(true);
                }
                else
                {
                    SelectCountChangeEventInvoke(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// sql查询索引语句
        /// </summary>
        private DbCommand GridSelectIndexCommand_Event(DBKey aKey, List<SqlWhere> aWhere, List<SqlSort> aOrders, SqlColumn aColumn)
        {
            // The index query also uses the report-filter snapshot, so the row ids and the loaded
            // rows come from the same report range.
            return BShortGuides.GridSelectIndexCommand(aKey, mRecordReportFilter, aWhere, aOrders, aColumn);
        }

        /// <summary>
        /// 选中状态设置
        /// </summary>
        private void GridSetSelectValue_Event(object item, bool value)
        {
            try
            {
                // Sets the row's selection flag. A non-MShortGuides item throws and only logs.
                MShortGuides view = item as MShortGuides;
                view.ProSelected = value;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 表格排序触发条件
        /// </summary>
        private void GridSortBindingDataIndex_Event(string columnName, ListSortDirection? direction)
        {
            try
            {
                // An empty column or a null direction (the sort was cleared) falls back to the
                // configured default order.
                if (string.IsNullOrEmpty(columnName) || direction == null)
                {
                    mSorts = DataGridConfig.ShortGuides.DefaultSort;
                }
                else
                {
                    mSorts = new List<SqlSort>();
                    ESqlOrder tempDire = ESqlOrder.Asc;
                    switch (direction)
                    {
                        case ListSortDirection.Ascending:
                            tempDire = ESqlOrder.Asc;
                            break;
                        case ListSortDirection.Descending:
                            tempDire = ESqlOrder.Desc;
                            break;
                        default:
                            tempDire = ESqlOrder.Asc;
                            break;
                    }
                    // The Owner column sorts by Owner and then Jw1SEM, both in the chosen
                    // direction and on the short-guides table, so rows with equal Owner values
                    // have a fixed second order.
                    if (columnName == "Owner")
                    {
                        SqlSort sort = new SqlSort();
                        sort.ColumnName = "Owner";
                        sort.Order = tempDire;
                        sort.TableName = JW_ShortGuides.TableName;
                        mSorts.Add(sort);
                        SqlSort subSort = new SqlSort();
                        subSort.ColumnName = "Jw1SEM";
                        subSort.Order = tempDire;
                        subSort.TableName = JW_ShortGuides.TableName;
                        mSorts.Add(subSort);
                    }
                    else
                    {
                        SqlSort sort = new SqlSort();
                        sort.ColumnName = columnName;
                        sort.Order = tempDire;
                        // As with header filters, union and report columns are sorted without a
                        // table name, and other columns are qualified with the short-guides table.
                        if (DataGridConfig.ShortGuides.UnionColumns.Contains(columnName)
                            || DataGridConfig.ShortGuides.ReportColumns.Contains(columnName))
                        {
                            sort.TableName = "";
                        }
                        else
                        {
                            sort.TableName = JW_ShortGuides.TableName;
                        }
                        mSorts.Add(sort);
                    }
                }
                // The new mSorts list differs from mLastSorts, so the queued refresh does a full
                // index reload in the new order. If mKey is null, the queued task clears the grid
                // instead.
                ToDisplayCenter(mKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新编辑界面数据
        /// </summary>
        private void GridUpdateEditData_Event()
        {
            try
            {
                // The edit panel is emptied only when nothing is selected, and left unchanged
                // otherwise.
                if (mDataGridHelper.ToGetSelectCount() == 0)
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
        /// 数量变动事件触发
        /// </summary>
        private void GridUpdateRecordCount_Event()
        {
            try
            {
                // The select count and total index count are read from the grid helper and sent to
                // the UI counters.
                DisplayRecordCount(mDataGridHelper.ToGetSelectCount(), mDataGridHelper.ToGetIndexCount());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 加载编辑面板数据
        /// </summary>
        private void LoadEditData()
        {
            try
            {
                // Reloads the edit panel for the current key. It is invoked when the grid helper
                // raises GridEditorLoad.
                mEditHelper.ToLoadData(mKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        private void P_Copy()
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

        /// <summary>
        /// 剪切
        /// </summary>
        private void P_Cut()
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
        /// 删除
        /// </summary>
        private void P_Delete()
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
        /// 删除与恢复
        /// </summary>
        private void P_DeleteReAdd()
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
        /// 粘贴
        /// </summary>
        private void P_Paste()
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
        /// 恢复
        /// </summary>
        private void P_Restore()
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
        /// 全不选
        /// </summary>
        private void Menu_SelectNotCheck()
        {
            try
            {
                if (bSortRefresh)
                {
                    return;
                }
                // Does nothing when nothing is selected. Otherwise it clears the selection,
                // refreshes the bound rows and the edit panel, and unchecks the box through the
                // guarded setter.
                if (mDataGridHelper.ToGetSelectCount() != 0)
                {
                    mDataGridHelper.ToClearSelect();
                    mDataGridHelper.ToBindingDataUpdate(mKey);
                    mEditHelper.ToLoadData(mKey);
                    this.SelectCountChangeEventInvoke(false);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void P_Export()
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
        /// 上传
        /// </summary>
        private void P_Upload()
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

        /// <summary>
        /// 显示表格列配置窗口
        /// </summary>
        private void Column_Config(object sender, RoutedEventArgs e)
        {
            try
            {
                int i = 0;
                List<ColumnItem> list = new List<ColumnItem>();
                // Only columns whose header is a non-blank string are offered, so template or
                // image headers never appear in the dialog.
                foreach (DataGridColumn column in mControl.CenterShortGuidesGrid.Columns)
                {
                    i = i + 1;
                    if (column.Header.GetType() == typeof(string))
                    {
                        string header = column.Header.ToString().Trim();
                        if (!string.IsNullOrEmpty(header))
                        {
                            ColumnItem item = new ColumnItem();
                            item.IsShow = column.Visibility == Visibility.Visible ? true : false;
                            // CanEdit comes from the ExColumn attached property. Columns without
                            // it are collected but left out of the dialog list below.
                            item.CanEdit = ExColumn.GetVisible(column);
                            item.ColumnName = column.SortMemberPath;
                            item.DisplayName = header;
                            item.ColumnWidth = column.ActualWidth;
                            item.Column = column;
                            item.Index = column.DisplayIndex;
                            list.Add(item);
                        }
                    }
                }
                // Items are ordered by their current DisplayIndex, so the dialog lists columns in
                // on-screen order.
                List<ColumnItem> orderByList = list.OrderBy(a => a.Index).ToList<ColumnItem>();
                ObservableCollection<ColumnItem> columnList = new ObservableCollection<ColumnItem>();
                foreach (ColumnItem item in orderByList)
                {
                    if (item.CanEdit)
                    {
                        columnList.Add(item);
                    }
                }

                // The dialog edits columnList, whose items hold references to the grid columns.
                // After OK, the loop below copies the edited values onto those columns.
                SystemColumnOption optionCreate = new SystemColumnOption(ref columnList);
                optionCreate.Owner = System.Windows.Application.Current.MainWindow;
                optionCreate.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Cancel leaves the grid untouched. OK applies visibility, order, width and header
                // for each edited column.
                if (optionCreate.ShowDialog().Value)
                {
                    List<ColumnItemParameter> templist = new List<ColumnItemParameter>();
                    foreach (ColumnItem item in columnList)
                    {
                        ColumnItemParameter ci = new ColumnItemParameter();
                        item.Column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        // The dialog index is shifted by two when written back. For example,
                        // dialog index 0 becomes DisplayIndex 2, and the same shifted value is
                        // saved.
                        item.Column.DisplayIndex = item.Index + 2;
                        item.Column.Width = item.ColumnWidth;
                        item.Column.Header = item.DisplayName;
                        ci.IsShow = item.IsShow;
                        ci.DisplayIndex = item.Index + 2;
                        ci.ColumnWidth = item.ColumnWidth;
                        ci.DisplayName = item.DisplayName;
                        templist.Add(ci);
                    }
                    // The layout is only saved when the dialog's IsSaveLine is set. Otherwise the
                    // changes last only for this session.
                    if (optionCreate.IsSaveLine)
                    {
                        WriterColumnConfigString(templist);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("显示表格列配置窗口", ex);
            }
        }

        /// <summary>
        /// 写入列配置
        /// </summary>
        /// <param name="aColumnItems"></param>
        private void WriterColumnConfigString(List<ColumnItemParameter> aColumnItems)
        {
            try
            {
                // The column list is stored as JSON through GridHeaderManager for short guides.
                // InitReportGridColumn reads it back at start-up.
                string config = JsonHelper.SerializeObject(aColumnItems);
                GridHeaderManager manager = new GridHeaderManager(EDataType.ShortGuides);
                manager.Write(config);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("写入列配置", ex);
            }
        }


        /// <summary>
        /// 初始化表格列
        /// </summary>
        private void InitReportGridColumn()
        {
            try
            {
                GridHeaderManager manager = new GridHeaderManager(EDataType.ShortGuides);
                if (manager != null)
                {
                    // No saved layout, or an empty one, leaves the columns as defined in the
                    // control.
                    List<ColumnItemParameter> headInfo = manager.Read();
                    if (headInfo != null && headInfo.Count > 0)
                    {
                        List<DataGridColumn> list = mControl.CenterShortGuidesGrid.Columns.ToList<DataGridColumn>();
                        foreach (ColumnItemParameter item in headInfo)
                        {
                            // Columns are matched by exact header text. A saved entry whose
                            // DisplayName matches no column is skipped, and its stored
                            // DisplayIndex is applied directly because it already includes the
                            // shift.
                            DataGridColumn column = list.Find(p => p.Header.ToString().Equals(item.DisplayName));
                            if(column != null)
                            {
                                column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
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

        /// <summary>
        /// 显示选中数量条数
        /// </summary>
        /// <param name="aSelectCount"></param>
        /// <param name="aRecordCount"></param>
        internal void DisplayRecordCount(int aSelectCount, int aRecordCount)
        {
            try
            {
                // The counters are updated on the control's dispatcher, so grid callbacks from
                // background threads can call this.
                InvokeHelper.Invoke(mControl, () =>
                {
                    mControl.RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                    mControl.RecordCount.RecordCountTextStr = aRecordCount.ToString();
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

    }
}
