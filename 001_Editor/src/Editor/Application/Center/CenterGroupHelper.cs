/*
 * Coordinates the group grid screen: the constructor sets the default sort and `InitHelper` wires
 * the grid helper, the edit and action panels, the header filter popups, the search box, menus and
 * hotkeys. Display requests are queued on `sInvokeToDisplayCenterTimer` and handled in
 * `InvokeToDisplayCenter`, which compares the requested tree key, report filter, sort and
 * where-clauses with the cached ones to choose between a full reload and an in-place update.
 * Filter and search handlers change `FilterManager` state and then ask `MainManager` to redisplay
 * with the cached key, so every change goes through that same comparison. Grid callbacks keep the
 * record counts, the edit panel and the select-all checkbox in step with the selection.
 * `aSelectAllCheckBoxNoNotify` stops the checkbox from feeding programmatic changes back into
 * selection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Threading;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Pro.Common;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Pro.ExControls.UserControls.Filter;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.EditorDB;
using Editor.Domain.Common.Report;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.ExControls.AttachedProperty;
using Editor.Application.AppSystem;
using Editor.Domain.CommEnum;
using Editor.Application.Search;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.BLL.EditorDB;
using Editor.Application.Manager;
using Editor.Application.Logging;
using Editor.Domain.Config;
using Editor.BLL.Factory;

namespace Editor.Application.Center
{
    /// <summary>
    /// 组界面的逻辑处理
    /// </summary>
    public class CenterGroupHelper
    {
        /// <summary>
        /// 组界面
        /// </summary>
        private CenterGroup mView;

        /// <summary>
        /// 表格帮助类
        /// </summary>
        private DataGridHelper mGridHelper;

        /// <summary>
        /// 顶部操作菜单栏
        /// </summary>
        private GroupActionHelper mGroupActionHelper;

        /// <summary>
        /// 编辑组界面
        /// </summary>
        private GroupEditHelper mGroupEditHelper;

        /// <summary>
        /// 搜索下拉选项方框
        /// </summary>
        private TemplateSearchAdd mTemplateSearchAdd = null;

        /// <summary>
        /// 弹出的筛选控件
        /// </summary>
        private PopupFilter mPFilter = null;

        /// <summary>
        /// 控件初始化完成时触发
        /// </summary>
        /// <param name="aControl"></param>
        public CenterGroupHelper(CenterGroup aControl)
        {
            // One popup is created here and reused for every column header filter button; each
            // button check reconfigures it before showing it.
            this.mPFilter = new PopupFilter();
            // Both sort lists must be set before `InitHelper`, because it hands `ControlSort` to
            // the grid helper as `DefaultSorts`. They start as the same default list, so the first
            // display pass sees no pending sort request.
            sReportMenuSort = DataGridConfig.Group.DefaultSort;
            ControlSort = DataGridConfig.Group.DefaultSort;
            this.mView = aControl;
            // Runs last because it reads `mView` and the sort lists set above.
            this.InitHelper();
        }

        /// <summary>
        /// 显示中心区域的上一次选择对象
        /// </summary>
        private DBKey sCacheTreeKey = null;

        /// <summary>
        /// 表示加载过滤器、排序符需要改变
        /// </summary>
        private bool sCacheUpDate = false;      
        
        /// <summary>
        /// 刷新中心区域的任务计时器
        /// </summary>
        private LIFOTaskTimer sInvokeToDisplayCenterTimer;

        /// <summary>
        /// 设置指定的筛选器
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();

        /// <summary>
        /// 当前使用的排序
        /// </summary>
        private List<SqlSort> ControlSort { get; set; }
        /// <summary>
        /// 表头点击请求的排序
        /// </summary>
        private List<SqlSort> sReportMenuSort { get; set; }
        /// <summary>
        /// 当前使用的筛选条件
        /// </summary>
        private List<SqlWhere> sControlWhereSql { get; set; }

        /// <summary>
        /// 表示加载过滤器、排序符需要改变
        /// </summary>
        public void SetNeedReload()
        {
            try
            {
                // The flag is only read and reset by the next keyed `InvokeToDisplayCenter` run,
                // where it forces one full reload instead of an incremental update.
                this.sCacheUpDate = true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 刷新显示中心区域
        /// </summary>
        public void ToClearDisplayCenter()
        {
            try
            {
                // Without a view nothing is queued, so later display calls on a helper with no
                // view do nothing.
                if (this.mView != null)
                {
                    // A task with a null parameter is the clear request; `InvokeToDisplayCenter`
                    // turns it into `ClearView` on the timer's callback instead of on the caller's
                    // thread.
                    LIFOTaskState task = new LIFOTaskState(null);
                    sInvokeToDisplayCenterTimer.AddTask(task);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 刷新显示中心区域
        /// </summary>
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (this.mView != null)
                {
                    // A null key is queued exactly like `ToClearDisplayCenter`, so asking to
                    // display nothing clears the grid.
                    if (akey == null)
                    {
                        LIFOTaskState task = new LIFOTaskState(null);
                        sInvokeToDisplayCenterTimer.AddTask(task);
                    }
                    else
                    {

                        // The key is wrapped in an object array because `InvokeToDisplayCenter`
                        // reads it back as element 0 of the task parameter.
                        LIFOTaskState task = new LIFOTaskState(new object[] { akey });
                        sInvokeToDisplayCenterTimer.AddTask(task);
                    }

                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 刷新显示中心区域(清空)
        /// </summary>
        public void ToClearCenter()
        {
            try
            {
                // Unlike `ToClearDisplayCenter`, this clears on the calling thread without going
                // through the task timer.
                this.ClearView();
                // The caller is blocked, polling every 10 ms with no timeout, until the grid
                // helper reports that its binding has finished.
                while (!mGridHelper.BindingComplate)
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
        /// 刷新区域数据(清空)
        /// </summary>
        private void ClearView()
        {
            try
            {
                // `sCacheTreeKey` is locked on `this` here and in `InvokeToDisplayCenter`, so the
                // reset cannot interleave with the key update made there.
                lock (this)
                {
                    sCacheTreeKey = null;
                }
                // With no cached key and the reload flag set, the next display request of any key
                // does a full reload.
                this.SetNeedReload();
                mGridHelper.ToBindingDataClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 刷新显示中心区域
        /// </summary>
        /// <param name="a"></param>
        private void InvokeToDisplayCenter(LIFOTaskState a)
        {
            try
            {
                // A non-null parameter means a display request; a null parameter falls to the
                // clear branch below.
                if (a != null && a.TaskParam != null)
                {
                    // A cancelled task is dropped before any cached state is touched, so only
                    // tasks that actually run update the cache.
                    if (a.TaskCancel)
                    {
                        return;
                    }

                    // Unwraps the key packed by `ToDisplayCenter`; the `as` cast gives null if
                    // element 0 is not a `DBKey`.
                    DBKey akey = ((object[])a.TaskParam)[0] as DBKey;

                    // `check` selects full reload (true) or in-place update (false). Once one
                    // difference sets it, the later comparisons are skipped, but every cached
                    // value below is still refreshed for the next run.
                    bool check = false;

                    if (this.sCacheUpDate)
                    {
                        // The reload flag is consumed here, so one `SetNeedReload` forces exactly
                        // one full reload.
                        this.sCacheUpDate = false;
                        check = true;
                    }

                    // A different tree key, or a first run with no cached key, requires a full
                    // reload.
                    if (!check && !DataGridCompare.CompareDBKey(akey, this.sCacheTreeKey))
                    {
                        check = true;
                    }
                    lock (this)
                    {
                        // The cached key is one instance changed in place rather than replaced,
                        // and `GetKey` hands this same instance to the action helper.
                        if (this.sCacheTreeKey == null)
                        {
                            this.sCacheTreeKey = new DBKey();
                        }
                        // With a null key the cached values stay as they were, or stay empty if
                        // the instance was only just created.
                        if (akey != null)
                        {
                            this.sCacheTreeKey.DBType = akey.GetDBType();
                            this.sCacheTreeKey.Key = akey.Key;
                        }
                    }
                    // The static `mRecordReportFilter` is passed by `GridLoadData` and
                    // `GridSelectIndexCommand` to `BGroup`. Its four fields are copied from
                    // `FilterManager.ReportFilter` after the comparison, so report loads use the
                    // latest values.
                    if (!check && !DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter))
                    {
                        check = true;
                    }
                    mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;

                    // `sReportMenuSort` holds what a header click requested and `ControlSort`
                    // holds what is loaded. Example: clicking `r_cost` descending creates a new
                    // list with one descending sort, the comparison differs, and the grid reloads.
                    if (!check && !DataGridCompare.CompareSqlSort(ControlSort, sReportMenuSort))
                    {
                        check = true;
                    }
                    ControlSort = sReportMenuSort;

                    // The where-clauses are rebuilt from `FilterManager` on every run, so header
                    // filters, text search and template search changes all show up here.
                    List<SqlWhere> sWhereSql = FilterManager.GetFilterSql(EDataType.Group);
                    if (!check && !DataGridCompare.CompareSqlWhere(sControlWhereSql, sWhereSql))
                    {
                        check = true;
                    }
                    sControlWhereSql = sWhereSql;

                    if (check)
                    {
                        // A full reload re-queries the index with the cached key, the current
                        // where-clauses and the sort.
                        this.mGridHelper.ToLoadBindingDataIndex(sCacheTreeKey, sControlWhereSql, ControlSort);
                    }
                    else
                    {
                        // With nothing changed, only the bound data for the cached key is
                        // refreshed and the current index and selection are kept.
                        this.mGridHelper.ToBindingDataUpdate(this.sCacheTreeKey);
                    }
                    // The edit panel is reloaded in both branches so it matches the grid.
                    this.mGroupEditHelper.ToLoadData(this.sCacheTreeKey);
                }
                else
                {
                    // Cancelled clear requests are dropped too.
                    if (a.TaskCancel)
                    {
                        return;
                    }
                    // Clears the cached key, marks a reload and clears the grid binding.
                    this.ClearView();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 增删指定数据的绑定
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aAddDatas"></param>
        /// <param name="aDeleteUuids"></param>
        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            // Passes straight through to the grid helper, which adds the `aAddDatas` ids and
            // removes the `aDeleteUuids` ids for `aKey` without a full reload.
            this.mGridHelper.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }

        /// <summary>
        /// 用于表示全选checkbox是否需要通知更新
        /// </summary>
        private bool aSelectAllCheckBoxNoNotify = false;

        /// <summary>
        /// 显示或隐藏报表列
        /// </summary>
        /// <param name="aShow"></param>
        public void ShowReportColumn(bool aShow)
        {
            try
            {
                // The column visibility changes are run through `InvokeOnCheck` against the view,
                // at `Normal` dispatcher priority.
                InvokeHelper.InvokeOnCheck(
                    this.mView,
                    () => 
                    {
                        Visibility rVisibility = Visibility.Collapsed;
                        if (aShow)
                        {
                            rVisibility = Visibility.Visible;
                        }
                        else
                        {
                            rVisibility = Visibility.Collapsed;
                            // Before the report columns are hidden, any sort or header filter on
                            // them is removed, so hidden columns cannot keep shaping the query.
                            this.ClearReportSortAndHeader();
                        }
                        // Each of the five report columns is written only when its visibility
                        // actually differs from the target.
                        if (this.mView.RCost.Visibility != rVisibility)
                        {
                            this.mView.RCost.Visibility = rVisibility;
                        }
                        if (this.mView.RClick.Visibility != rVisibility)
                        {
                            this.mView.RClick.Visibility = rVisibility;
                        }
                        if (this.mView.RImpression.Visibility != rVisibility)
                        {
                            this.mView.RImpression.Visibility = rVisibility;
                        }
                        if (this.mView.RCtr.Visibility != rVisibility)
                        {
                            this.mView.RCtr.Visibility = rVisibility;
                        }
                        if (this.mView.RCpc.Visibility != rVisibility)
                        {
                            this.mView.RCpc.Visibility = rVisibility;
                        }
                    },
                    DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除报表的排序和过滤表头
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                if (ControlSort != null)
                {
                    // Removes every sort whose column is one of the configured report columns and
                    // keeps the rest in their order.
                    ControlSort = ControlSort.Where((s) => { return !DataGridConfig.Group.ReportColumns.Contains(s.ColumnName); }).ToList();
                }
                // If no sort remains, the configured default sort is used, so the query always has
                // an order.
                if (ControlSort == null || ControlSort.Count == 0)
                {
                    ControlSort = DataGridConfig.Group.DefaultSort;
                }
                // Both sort fields now refer to the same list, so the next display pass sees no
                // pending header sort request.
                sReportMenuSort = ControlSort;
                // The report-column filters are closed in `FilterManager`. The next display
                // rebuilds the where-clauses, sees the difference and reloads fully.
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.Group)
                    && FilterManager.MainFilter.HeaderSearch[EDataType.Group] != null)
                {
                    // Only report columns that actually have a header filter are closed.
                    foreach (string item in DataGridConfig.Group.ReportColumns)
                    {
                        if (FilterManager.MainFilter.HeaderSearch[EDataType.Group].ContainsKey(item))
                        {
                            FilterManager.CloseHeaderSearch(EDataType.Group, item);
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
        /// 设置左右边宽度
        /// </summary>
        /// <param name="aWidth"></param>
        public void SetGridSpaceWidth(double aWidth)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(
                    this.mView,
                    new Action(
                    () => 
                    {
                    }),
                    DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
 
        /// <summary>
        /// 选择全部按钮选中时触发
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void SelectAllCheck_Checked(object a, RoutedEventArgs b)
        {
            try
            {
                // The select-all checkbox shares `DoSelect` with the menu item and the hotkey.
                this.DoSelect();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 选择全部按钮取消选中时触发
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void SelectAllCheck_Unchecked(object a, RoutedEventArgs b)
        {
            try
            {
                // `DoNoSelect` ignores this event while `GridSelectAll` is setting the checkbox
                // from code.
                this.DoNoSelect();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// TAB设置显示列项
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void Column_Config_Click(object a, RoutedEventArgs b)
        {
            try
            {
                int index = 0;
                List<ColumnItem> columns = new List<ColumnItem>();
                foreach (DataGridColumn c in this.mView.CenterGroupGrid.Columns)
                {
                    index++;
                    // Only columns with a plain string header and non-blank text are offered, so
                    // columns whose header is not a string are left out of the dialog.
                    if (c.Header.GetType() == typeof(string))
                    {
                        string name = c.Header.ToString().Trim();

                        if (!(string.IsNullOrEmpty(name)))
                        {
                            ColumnItem item = new ColumnItem();
                            item.IsShow = c.Visibility == Visibility.Visible;
                            // `CanEdit` comes from the `ExColumn` attached property and decides
                            // below whether the user may configure this column.
                            item.CanEdit = ExColumn.GetVisible(c);
                            item.ColumnName = c.SortMemberPath;
                            item.DisplayName = name;
                            // `ActualWidth` is the rendered width, so the dialog starts from what
                            // is on screen rather than from the declared width.
                            item.ColumnWidth = c.ActualWidth;
                            item.Column = c;
                            item.Index = c.DisplayIndex;
                            columns.Add(item);
                        }
                    }
                }
                // Items are listed in on-screen order (`DisplayIndex`) rather than declaration
                // order.
                List<ColumnItem> column1s = (from l in columns orderby l.Index select l).ToList<ColumnItem>();
                ObservableCollection<ColumnItem> settings = new ObservableCollection<ColumnItem>();
                foreach (ColumnItem item in column1s)
                {
                    // Only configurable columns go into the collection the dialog edits.
                    if (item.CanEdit && (item.CanEdit))
                    {
                        settings.Add(item);
                    }
                }
                // The dialog edits the items of `settings` and the results are read back from that
                // same collection after it closes.
                SystemColumnOption option = new SystemColumnOption(ref settings);
                option.Owner = System.Windows.Application.Current.MainWindow;
                option.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                bool? result = option.ShowDialog();
                // A cancelled dialog leaves the columns untouched.
                if (result.Value)
                {
                    List<ColumnItemParameter> columnParameters = new List<ColumnItemParameter>();
                    foreach (ColumnItem item in settings)
                    {
                        ColumnItemParameter parameter = new ColumnItemParameter();
                        item.Column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        // The dialog index is shifted by 2 for both the live column and the saved
                        // parameter. Example: the first dialog item (Index 0) becomes
                        // `DisplayIndex` 2.
                        item.Column.DisplayIndex = item.Index + 2;
                        item.Column.Width = item.ColumnWidth;
                        item.Column.Header = item.DisplayName;
                        parameter.IsShow = item.IsShow;
                        parameter.DisplayIndex = item.Index + 2;
                        parameter.ColumnWidth = item.ColumnWidth;
                        parameter.DisplayName = item.DisplayName;
                        columnParameters.Add(parameter);
                    }
                    // Changes are always applied to the grid, but they are only saved when the
                    // dialog's save option is set, so without it they are lost on restart.
                    if (option.IsSaveLine)
                    {
                        this.SaveColumnParameters(columnParameters);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("设置显示列项", ex);
            }
        }

        /// <summary>
        /// 保存显示列宽
        /// </summary>
        /// <param name="aParameters"></param>
        private void SaveColumnParameters(List<ColumnItemParameter> aParameters)
        {
            try
            {
                // The layout list is stored as JSON under `EDataType.Group`, and
                // `ReadColumnParameters` reads it back at startup.
                string msg = JsonHelper.SerializeObject(aParameters);
                GridHeaderManager mManager = new GridHeaderManager(EDataType.Group);
                mManager.Write(msg);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("保存显示列宽", ex);
            }
        }

        /// <summary>
        /// 读取显示列宽
        /// </summary>
        private void ReadColumnParameters()
        {
            try
            {
                GridHeaderManager mManager = new GridHeaderManager(EDataType.Group);
                if (mManager != null)
                {
                    List<ColumnItemParameter> columnParameters = mManager.Read();
                    // A missing or empty saved layout leaves the XAML column defaults in place.
                    if (columnParameters != null && columnParameters.Count > 0)
                    {
                        List<DataGridColumn> columns = this.mView.CenterGroupGrid.Columns.ToList();
                        foreach (var item in columnParameters)
                        {
                            // Saved entries are matched to columns by header text, so an entry
                            // whose `DisplayName` matches no current header is skipped.
                            var c = columns.Find(p => { return p.Header.ToString().Equals(item.DisplayName); });
                            if (c != null)
                            {
                                c.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                                // The saved `DisplayIndex` already includes the +2 shift applied
                                // in `Column_Config_Click`, so it is used as stored.
                                c.DisplayIndex = item.DisplayIndex;
                                c.Width = item.ColumnWidth;
                                c.Header = item.DisplayName;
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

        #region 内部核心调用

        /// <summary>
        /// 组界面内部所有对象的初始化
        /// </summary>
        private void InitHelper()
        {
            try
            {
                #region 表头设置

                // The first five columns are frozen and each is limited to 600 wide, so scrolling
                // horizontally never pushes them off screen. This needs at least five columns
                // defined on the grid.
                this.mView.CenterGroupGrid.FrozenColumnCount = 5;
                for (int i = 0; i < this.mView.CenterGroupGrid.FrozenColumnCount; i++)
                {
                    this.mView.CenterGroupGrid.Columns[i].MaxWidth = 600;
                }

                #endregion

                #region 基础设置

                // The timer must exist before any `ToDisplayCenter` call, because those calls
                // queue tasks on it without checking it.
                this.sInvokeToDisplayCenterTimer = new LIFOTaskTimer(this.InvokeToDisplayCenter);
                this.mGroupActionHelper = new GroupActionHelper(this.mView.ActionPanel_Group);
                this.mGroupEditHelper = new GroupEditHelper(this.mView.Edit_Group);

                #endregion

                #region 如下是Grid表单的绑定

                // The grid helper owns loading, paging through the scroll bar, the busy indicator
                // and the selection; this class only supplies callbacks.
                this.mGridHelper = new DataGridHelper(this.mView, this.mView.CenterGroupGrid, this.mView.MyScrollBar, this.mView.BusySign);
                #region 绑定CheckBox选择代码

                // These handlers fire for user clicks and for programmatic changes; the latter are
                // filtered out by `aSelectAllCheckBoxNoNotify`.
                this.mView.SelectAllCheck.Checked += new RoutedEventHandler(this.SelectAllCheck_Checked);
                this.mView.SelectAllCheck.Unchecked += new RoutedEventHandler(this.SelectAllCheck_Unchecked);
                #endregion

                #region 绑定DataGridHelper的回调函数
                //绑定复制
                this.mGridHelper.GridCopyItem = this.GridCopyItem;

                //绑定Grid双击回调函数 双击表格,选中到左侧树
                this.mGridHelper.GridDoubleClick = this.GridDoubleClick;

                //表格加载完成回调函数
                this.mGridHelper.GridEditorLoad = this.GridEditorLoad;

                //绑定加载某个Key的回调函数
                this.mGridHelper.GridLoadData = this.GridLoadData;

                //绑定选中计数回调函数
                this.mGridHelper.GridSelectCountChanged = this.GridSelectCountChanged;

                //绑定SELECTIVE回调函数
                this.mGridHelper.GridSelectIndexCommand = this.GridSelectIndexCommand;

                //绑定选中方法
                this.mGridHelper.GridSetSelectValue = this.GridSetSelectValue;

                //绑定排序
                this.mGridHelper.GridSortBindingDataIndex = this.GridSortBindingDataIndex;

                //绑定无数据状态
                this.mGridHelper.GridUpdateEditData = this.GridUpdateEditData;

                //绑定表格计数回调函数更新显示计数
                this.mGridHelper.GridUpdateRecordCount = this.GridUpdateRecordCount;

                //绑定清空回调函数，清空相关信息
                this.mGridHelper.GridClearMateInfo = this.GridClearMateInfo;
                #endregion
                // `ControlSort` still holds the configured default here, because the constructor
                // set it before calling this method.
                this.mGridHelper.DefaultSorts = ControlSort;
                this.mGridHelper.ShowColumns = DataGridConfig.Group.GridShowColumns.ToArray();
                this.mGridHelper.IndexColumn = DataGridConfig.Group.IndexColumn;
                // `InitControl` runs after every callback and setting above has been assigned.
                this.mGridHelper.InitControl();
                #endregion

                #region 绑定筛选项菜单点击事件

                // Each filter label event clears one kind of filter and then requests a redisplay.
                this.mView.Filter_LabelControl.FilterClearEvent += new RoutedEventHandler(OnFilterClear);
                this.mView.Filter_LabelControl.FilterHeaderCloseEvent += new RoutedEventHandler(OnFilterHeaderClose);
                this.mView.Filter_LabelControl.FilterTextCloseEvent += new RoutedEventHandler(OnFilterTextClose);
                this.mView.Filter_LabelControl.FilterTemplateCloseEvent += new RoutedEventHandler(OnFilterTemplateClose);
                #endregion

                #region 绑定过滤下拉菜单
                // One routed handler on the grid catches `Checked` events bubbling up from every
                // column header, instead of wiring each header button separately.
                this.mView.CenterGroupGrid.AddHandler(
                    ToggleButton.CheckedEvent,
                    (RoutedEventHandler)((a, e) =>
                    {
                        try
                        {
                            ToggleButton btn = e.OriginalSource as ToggleButton;
                            // Only the template part named `PART_FilterToggleButton` opens a
                            // filter; other toggle buttons in the grid are ignored.
                            if (btn != null && btn.Name == "PART_FilterToggleButton")
                            {
                                // The header template puts the owning column header into the
                                // button's `Tag`; without it the column cannot be identified.
                                DataGridColumnHeader sHeader = btn.Tag as DataGridColumnHeader;
                                if (sHeader == null)
                                    return;
                                var sColumn = sHeader.Column;
                                if (sColumn == null)
                                    return;
                                // The header text is used as the column id for the switch below
                                // and for the filter callback, for example `jw_name`.
                                string SearchTitle = sColumn.Header.ToString();
                                ConcurrentDictionary<string, MHeaderSearch> mList = new ConcurrentDictionary<string, MHeaderSearch>();
                                // At most four header filters are allowed for groups; at four or
                                // more, only a tip popup is shown and no callback is set.
                                if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Group, out mList)
                                    && mList != null && mList.Count >= 4)
                                {
                                    this.mPFilter.Popup("", SearchTitle, btn, FilterEnum.TipFilter);
                                    return;
                                }
                                // The confirm callback is replaced on every button check, so it
                                // always belongs to the column whose button was pressed last.
                                this.mPFilter.Sure_Delegate = (ida, idsign, idlist, idtype, tag) =>
                                {
                                    var tempList = Convert.HeaderSearchFilterConvert.HeaderItemToControlItem(idlist);
                                    ESqlSearchSign SearchSign = Convert.HeaderSearchFilterConvert.HeaderSignToSearchSign(idsign);
                                    MHeaderSearchItem bean = new MHeaderSearchItem();
                                    // Union and report columns get an empty table name, the same
                                    // rule `GridSortBindingDataIndex` applies to sorts.
                                    if (DataGridConfig.Group.UnionColumns.Contains(ida)
                                    || DataGridConfig.Group.ReportColumns.Contains(ida))
                                    {
                                        bean.TableName = "";
                                    }
                                    else
                                    {
                                        bean.TableName = JW_Group.TableName;
                                    }
                                    bean.SearchName = ida;
                                    bean.SearchType = EDataType.Group;
                                    bean.SearchSign = SearchSign;

                                    bean.ValueList = new List<object>();
                                    bean.TextList = new List<string>();
                                    // Entries that are null or have a null value are skipped,
                                    // which keeps `ValueList` and `TextList` the same length and
                                    // in the same order.
                                    foreach (var p in tempList)
                                    {
                                        if (p != null && p.Value != null)
                                        {
                                            bean.ValueList.Add(p.Value);
                                            bean.TextList.Add(p.Text.ToString());
                                        }
                                    }
                                    // The label shown in the filter bar depends on the sign; if a
                                    // case lacks enough values the label stays empty.
                                    string nameStr = "";
                                    switch (SearchSign)
                                    {
                                        case ESqlSearchSign.IsNull:
                                            {
                                                if (bean.ValueList.Count >= 1)
                                                {
                                                    nameStr = string.Format("{0}—{1}", tag, bean.TextList[0]);
                                                }
                                            }
                                            break;
                                        case ESqlSearchSign.NotNull:
                                            {
                                                if (bean.ValueList.Count >= 1)
                                                {
                                                    nameStr = string.Format("{0}—{1}", tag, bean.TextList[0]);
                                                }
                                            }
                                            break;
                                        // Between needs two values. Example: tag `消费` with texts
                                        // `10` and `20` gives `消费—10|20`.
                                        case ESqlSearchSign.BetweenAnd:
                                            {
                                                if (bean.ValueList.Count > 1)
                                                {
                                                    nameStr = string.Format("{0}—{1}|{2}", tag, bean.TextList[0], bean.TextList[1]);
                                                }
                                            }
                                            break;
                                        default:
                                            {
                                                // Other signs join all texts with `、` and include
                                                // the sign's attached text. Example: texts `a` and
                                                // `b` give `tag—<sign text>「a、b」`.
                                                if (bean.ValueList.Count > 0)
                                                {
                                                    var testStr = string.Join("、", bean.TextList.ToArray());
                                                    nameStr = string.Format("{0}—{1}「{2}」", tag, SearchSign.GetAttachBinderData(), testStr);
                                                }
                                            }
                                            break;
                                    }
                                    MHeaderSearch item = new MHeaderSearch();
                                    item = new MHeaderSearch();
                                    item.Name = nameStr;
                                    item.SearchItems = new List<MHeaderSearchItem>() { bean };
                                    // The filter is keyed by the column id, which is also the id
                                    // `OnFilterHeaderClose` later passes to `FilterOneClear`.
                                    item.Uuid = ida;
                                    FilterManager.SetHeaderSearch(EDataType.Group, item, ida, nameStr);
                                    // The redisplay goes through `MainManager` with the cached
                                    // key, and the changed where-clauses trigger a full reload.
                                    MainManager.ToDisplayCenter(this.sCacheTreeKey);
                                };
                                // The popup kind depends on the column: text, enum, digit, date or
                                // edit-state. A column not listed here opens no popup.
                                switch (SearchTitle)
                                {
                                    case "jw_name":
                                        {
                                            this.mPFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            this.mPFilter.Popup("名字", SearchTitle, btn, FilterEnum.TextFilter);
                                        }
                                        break;
                                    case "jw_online_status":
                                        {
                                            this.mPFilter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.GroupOnlineStatus);
                                            this.mPFilter.Popup("在线状态", SearchTitle, btn, FilterEnum.EnumFilter);
                                        }
                                        break;
                                    case "jw_pause":
                                        {
                                            this.mPFilter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                                            this.mPFilter.Popup("组暂停", SearchTitle, btn, FilterEnum.EnumFilter);
                                        }
                                        break;
                                    case "r_cost":
                                        {
                                            this.mPFilter.Popup("消费", SearchTitle, btn, FilterEnum.DigitFilter);
                                        }
                                        break;
                                    case "jw_remarks":
                                        {
                                            this.mPFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            this.mPFilter.Popup("备注", SearchTitle, btn, FilterEnum.TextFilter);
                                        }
                                        break;
                                    case "jw_linkdate":
                                        {
                                            this.mPFilter.Popup("连接时间", SearchTitle, btn, FilterEnum.DateFilter);
                                        }
                                        break;
                                    case "r_mediacost":
                                        {
                                            this.mPFilter.Popup("媒体消费", SearchTitle, btn, FilterEnum.DigitFilter);
                                        }
                                        break;
                                    case "r_impression":
                                        {
                                            // These digit filters pass an extra `0` argument that
                                            // `r_cost` and `r_mediacost` do not.
                                            this.mPFilter.Popup("展示量", SearchTitle, btn, FilterEnum.DigitFilter, 0);
                                        }
                                        break;
                                    case "r_click":
                                        {
                                            this.mPFilter.Popup("点击量", SearchTitle, btn, FilterEnum.DigitFilter, 0);
                                        }
                                        break;
                                    case "r_ctr":
                                        {
                                            this.mPFilter.Popup("点击率", SearchTitle, btn, FilterEnum.DigitFilter, 0);
                                        }
                                        break;
                                    case "r_cpc":
                                        {
                                            this.mPFilter.Popup("点击均价", SearchTitle, btn, FilterEnum.DigitFilter, 0);
                                        }
                                        break;
                                    case "r_mediacost2":
                                        {
                                            this.mPFilter.Popup("点击均价(媒体)", SearchTitle, btn, FilterEnum.DigitFilter, 0);
                                        }
                                        break;
                                    case "jw_revise":
                                        {
                                            this.mPFilter.Popup("修正系数", SearchTitle, btn, FilterEnum.DigitFilter, 0);
                                        }
                                        break;
                                    case "jw_targetspeedstr":
                                        {
                                            this.mPFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                            this.mPFilter.Popup("目标速度", SearchTitle, btn, FilterEnum.TextFilter);
                                        }
                                        break;
                                    case "jw_tagname":
                                        {
                                            this.mPFilter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                                            // The tag column uses the edit-state popup, with
                                            // `JW_Group.Tag` as its title and extra `0` and `true`
                                            // arguments.
                                            this.mPFilter.Popup(JW_Group.Tag, SearchTitle, btn, FilterEnum.EditStateFilter, 0, true);
                                        }
                                        break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            EditorLogger.Logger.Print.Error(ex);
                        }
                    }));
                #endregion

                #region 绑定搜索框输入回调函数
                // Search box input is routed to `TextBox_Search_Search`, which sets or clears the
                // text search.
                this.mView.TextBox_Search.Search += new RoutedEventHandler(TextBox_Search_Search);
                #endregion

                #region 绑定搜索框的下列菜单回调函数
                this.mView.comboBox_Search.InitControl(CommonDataSource.GroupSearchSource);
                // The dropdown hands the selection, the cached tree key and `mTemplateSearchAdd`
                // to `AdvancedSearchTool` for the group data type.
                this.mView.comboBox_Search.SelectionChanged = (item) =>
                {
                    try
                    {
                        Search.AdvancedSearchTool.SetAdvancedSearch(this.sCacheTreeKey, this.mTemplateSearchAdd, item, EDataType.Group);
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error("下拉框回调函数", ex);
                    }
                };
                #endregion

                #region 绑定表格右键菜单其他事件
                //读取，保存显示列宽
                this.mView.Button_Column.Click += new RoutedEventHandler(this.Column_Config_Click);
                // Each context menu item calls the same action helper method as its hotkey, so
                // both paths behave alike.
                this.mView.Menu_Copy.Click += new RoutedEventHandler(this.OnCopyMenuClick);
                this.mView.Menu_Cut.Click += new RoutedEventHandler(this.OnCutMenuClick);
                this.mView.Menu_Paste.Click += new RoutedEventHandler(this.OnPasteMenuClick);
                this.mView.Menu_Delete.Click += new RoutedEventHandler(this.OnDeleteMenuClick);
                this.mView.Menu_DeleteReAdd.Click += new RoutedEventHandler(this.OnDeleteReAddMenuClick);
                this.mView.Menu_Restore.Click += new RoutedEventHandler(this.OnRestoreMenuClick);
                this.mView.Menu_Upload.Click += new RoutedEventHandler(this.OnUploadMenuClick);
                this.mView.Menu_Export.Click += new RoutedEventHandler(this.OnExportMenuClick);
                this.mView.Menu_SelectAll.Click += new RoutedEventHandler(this.OnSelectAllMenuClick);
                // The toolbar button and this menu item open the same column dialog.
                this.mView.h_Column_Config.Click += new RoutedEventHandler(this.Column_Config_Click);
                // The saved layout is applied after the grid helper has been initialised.
                ReadColumnParameters();
                #endregion

                #region 绑定快捷键操作
                // Each shortcut is looked up by name. The command, handler, key and modifiers are
                // wired only when a hotkey is configured, so a missing entry leaves that shortcut
                // without a key binding.
                HotkeyModel item = null;

                item = HotkeyManager.GetHotkey(StringTable.StringTable.GetString(46952));
                if (item != null)
                {
                    this.mView.CommandBinding_SelectAll.Command = OnSelectAllCommand;
                    this.mView.CommandBinding_SelectAll.Executed += OnSelectAllCommandExecuted;
                    this.mView.KeyBinding_SelectAll.Key = item.Key;
                    this.mView.KeyBinding_SelectAll.Modifiers = item.Modifier;
                    // The key binding reuses the command binding's command, so the key press
                    // reaches the handler registered just above.
                    this.mView.KeyBinding_SelectAll.Command = this.mView.CommandBinding_SelectAll.Command;
                }

                item = HotkeyManager.GetHotkey(StringTable.StringTable.GetString(46974));
                if (item != null)
                {
                    this.mView.CommandBinding_Add.Command = OnAddUpdateCommand;
                    this.mView.CommandBinding_Add.Executed += OnAddCommandExecuted;
                    this.mView.KeyBinding_Add.Key = item.Key;
                    this.mView.KeyBinding_Add.Modifiers = item.Modifier;
                    this.mView.KeyBinding_Add.Command = this.mView.CommandBinding_Add.Command;
                }
                item = HotkeyManager.GetHotkey(StringTable.StringTable.GetString(46984));
                if (item != null)
                {
                    this.mView.CommandBinding_Delete.Command = OnDeleteUpdateCommand;
                    this.mView.CommandBinding_Delete.Executed += OnDeleteCommandExecuted;
                    this.mView.KeyBinding_Delete.Key = item.Key;
                    this.mView.KeyBinding_Delete.Modifiers = item.Modifier;
                    this.mView.KeyBinding_Delete.Command = this.mView.CommandBinding_Delete.Command;
                }
                item = HotkeyManager.GetHotkey(StringTable.StringTable.GetString(47000));
                if (item != null)
                {
                    this.mView.CommandBinding_Restore.Command = OnRestoreUpdateCommand;
                    this.mView.CommandBinding_Restore.Executed += OnRestoreCommandExecuted;
                    this.mView.KeyBinding_Restore.Key = item.Key;
                    this.mView.KeyBinding_Restore.Modifiers = item.Modifier;
                    this.mView.KeyBinding_Restore.Command = this.mView.CommandBinding_Restore.Command;
                }
                item = HotkeyManager.GetHotkey(StringTable.StringTable.GetString(47018));
                if (item != null)
                {
                    this.mView.CommandBinding_Copy.Command = OnCopyUpdateCommand;
                    this.mView.CommandBinding_Copy.Executed += OnCopyCommandExecuted;
                    this.mView.KeyBinding_Copy.Key = item.Key;
                    this.mView.KeyBinding_Copy.Modifiers = item.Modifier;
                    this.mView.KeyBinding_Copy.Command = this.mView.CommandBinding_Copy.Command;
                }
                item = HotkeyManager.GetHotkey(StringTable.StringTable.GetString(47030));
                if (item != null)
                {
                    this.mView.CommandBinding_Paste.Command = OnPasteUpdateCommand;
                    this.mView.CommandBinding_Paste.Executed += OnPasteCommandExecuted;
                    this.mView.KeyBinding_Paste.Key = item.Key;
                    this.mView.KeyBinding_Paste.Modifiers = item.Modifier;
                    this.mView.KeyBinding_Paste.Command = this.mView.CommandBinding_Paste.Command;
                }
                item = HotkeyManager.GetHotkey(StringTable.StringTable.GetString(47044));
                if (item != null)
                {
                    this.mView.CommandBinding_Cut.Command = OnCutUpdateCommand;
                    this.mView.CommandBinding_Cut.Executed += OnCutCommandExecuted;
                    this.mView.KeyBinding_Cut.Key = item.Key;
                    this.mView.KeyBinding_Cut.Modifiers = item.Modifier;
                    this.mView.KeyBinding_Cut.Command = this.mView.CommandBinding_Cut.Command;
                }

                #endregion

                #region 绑定表格操作的内部方法
                // The panels read the selection, the full index and the key through delegates, so
                // each call sees the grid state at that moment rather than a copy taken at
                // startup.
                this.mGroupEditHelper.GetSelectedUuid = () =>
                {
                    return this.mGridHelper.ToGetSelected();
                };
                this.mGroupActionHelper.GetSelectedUuid = () =>
                {
                    return this.mGridHelper.ToGetSelected();
                };
                this.mGroupActionHelper.GetAllUuid = () =>
                {
                    return this.mGridHelper.ToGetIndexAll();
                };
                // Returns the cached key instance that `InvokeToDisplayCenter` changes in place.
                this.mGroupActionHelper.GetKey = () =>
                {
                    return this.sCacheTreeKey;
                };
                #endregion
                // Toggling the log button only changes the edit row's minimum height, 0 when
                // unchecked and 32 when checked; the height stays `Auto` either way.
                this.mView.Button_BindLog.Unchecked += (object a, RoutedEventArgs b) =>
                {
                    this.mView.RowDefinition_Edit.Height = GridLength.Auto;
                    this.mView.RowDefinition_Edit.MinHeight = 0;
                };
                this.mView.Button_BindLog.Checked += (object a, RoutedEventArgs b) =>
                {
                    this.mView.RowDefinition_Edit.Height = GridLength.Auto;
                    this.mView.RowDefinition_Edit.MinHeight = 32;
                };
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 快捷键操作

        /// <summary>
        /// 新建
        /// </summary>
        private RoutedCommand OnAddUpdateCommand = new RoutedCommand();

        /// <summary>
        /// 复制
        /// </summary>
        private RoutedCommand OnCopyUpdateCommand = new RoutedCommand();

        /// <summary>
        /// 剪切
        /// </summary>
        private RoutedCommand OnCutUpdateCommand = new RoutedCommand();

        /// <summary>
        /// 删除
        /// </summary>
        private RoutedCommand OnDeleteUpdateCommand = new RoutedCommand();

        /// <summary>
        /// 粘贴
        /// </summary>
        private RoutedCommand OnPasteUpdateCommand = new RoutedCommand();

        /// <summary>
        /// 还原
        /// </summary>
        private RoutedCommand OnRestoreUpdateCommand = new RoutedCommand();

        /// <summary>
        /// 全选
        /// </summary>
        private RoutedCommand OnSelectAllCommand = new RoutedCommand();

        /// <summary>
        /// 新建
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Each hotkey handler forwards to the action helper, which works on the selection
                // it reads through `GetSelectedUuid`.
                this.mGroupActionHelper.DirectAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.mGroupActionHelper.DirectCopy();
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
        private void OnCutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.mGroupActionHelper.DirectCut();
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
        private void OnDeleteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.mGroupActionHelper.DirectDelete();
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
        private void OnPasteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.mGroupActionHelper.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 还原
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRestoreCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.mGroupActionHelper.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectAllCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The select-all hotkey uses the same `DoSelect` path as the menu item and the
                // checkbox.
                this.DoSelect();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 筛选和搜索

        /// <summary>
        /// 清除全部筛选
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnFilterClear(object a, RoutedEventArgs b)
        {
            try
            {
                this.FilterClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 关闭一个表头筛选
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnFilterHeaderClose(object a, RoutedEventArgs b)
        {
            try
            {
                // The label control raises this event with the filter id as the sender, and its
                // string form is the id `FilterOneClear` closes.
                this.FilterOneClear(a.ToString());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 关闭文本搜索
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnFilterTextClose(object a, RoutedEventArgs b)
        {
            try
            {
                this.FilterTextClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 关闭模板搜索
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnFilterTemplateClose(object a, RoutedEventArgs b)
        {
            try
            {
                this.FilterTemplateClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除全部筛选并刷新
        /// </summary>
        private void FilterClear()
        {
            // The clear helpers below all follow one pattern: change `FilterManager` state, then
            // redisplay the cached key through `MainManager`.
            FilterManager.CloseAll(EDataType.Group);
            MainManager.ToDisplayCenter(this.sCacheTreeKey);
        }

        /// <summary>
        /// 关闭指定的表头筛选并刷新
        /// </summary>
        /// <param name="aUuid"></param>
        private void FilterOneClear(string aUuid)
        {
            FilterManager.CloseHeaderSearch(EDataType.Group, aUuid);
            MainManager.ToDisplayCenter(this.sCacheTreeKey);
        }

        /// <summary>
        /// 关闭文本搜索并刷新
        /// </summary>
        private void FilterTextClear()
        {
            FilterManager.CloseTextSearch(EDataType.Group);
            MainManager.ToDisplayCenter(this.sCacheTreeKey);
        }

        /// <summary>
        /// 关闭模板搜索并刷新
        /// </summary>
        private void FilterTemplateClear()
        {
            FilterManager.CloseTemplateSearch(EDataType.Group);
            MainManager.ToDisplayCenter(this.sCacheTreeKey);
        }

        /// <summary>
        /// 搜索框输入
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void TextBox_Search_Search(object a, RoutedEventArgs b)
        {
            try
            {
                bool isExact;
                if (this.mView.TextBox_Search.IsExact)
                {
                    isExact = true;
                }
                else
                {
                    isExact = false;
                }
                List<string> lines = this.mView.TextBox_Search.GetLines();
                // An empty or missing line list closes the text search instead of setting an empty
                // one.
                if (lines != null && lines.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.Group, lines, isExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.Group);
                }
                DBKey key = this.sCacheTreeKey;
                // With no cached key the filter state still changes, but the grid is not refreshed
                // until the next display request.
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

        #endregion

        #region UI事件

        /// <summary>
        /// 复制菜单
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnCopyMenuClick(object a, RoutedEventArgs b)
        {
            try
            {
                this.mGroupActionHelper.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 剪切菜单
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnCutMenuClick(object a, RoutedEventArgs b)
        {
            try
            {
                this.mGroupActionHelper.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 粘贴单
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnPasteMenuClick(object a, RoutedEventArgs b)
        {
            try
            {
                this.mGroupActionHelper.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除菜单
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnDeleteMenuClick(object a, RoutedEventArgs b)
        {
            try
            {
                this.mGroupActionHelper.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 删除并新建菜单
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnDeleteReAddMenuClick(object a, RoutedEventArgs b)
        {
            try
            {
                this.mGroupActionHelper.DirectDeleteReAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 还原菜单
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnRestoreMenuClick(object a, RoutedEventArgs b)
        {
            try
            {
                this.mGroupActionHelper.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全部上传菜单
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnUploadMenuClick(object a, RoutedEventArgs b)
        {
            try
            {
                // Calls `DirectUpload` with `false`.
                this.mGroupActionHelper.DirectUpload(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 导出选中
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnExportMenuClick(object a, RoutedEventArgs b)
        {
            try
            {
                // The menu item shares `ToExport` with callers from other classes.
                this.ToExport();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        internal void ToExport()
        {
            try
            {
                this.mGroupActionHelper.DirectExport();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void OnSelectAllMenuClick(object a, RoutedEventArgs b)
        {
            try
            {
                this.DoSelect();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 编辑Grid表单的基础操作

        /// <summary>
        /// 设置表头选中状态,更新为不选
        /// </summary>
        private void DoNoSelect()
        {
            try
            {
                // The flag is true only while `GridSelectAll` sets the checkbox, so programmatic
                // updates do not start a deselect.
                if (aSelectAllCheckBoxNoNotify)
                {
                    return;
                }
                // Nothing to deselect, so the grid is not refreshed.
                if (this.mGridHelper.ToGetSelectCount() == 0)
                {
                    return;
                }
                this.mGridHelper.ToClearSelect();
                this.mGridHelper.ToBindingDataUpdate(this.sCacheTreeKey);
                this.mGroupEditHelper.ToLoadData(this.sCacheTreeKey);
                // The checkbox is set back to unchecked through the guarded setter, so this does
                // not re-enter this method.
                this.GridSelectAll(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置表头选中状态,更新为全选
        /// </summary>
        private void DoSelect()
        {
            try
            {
                if (aSelectAllCheckBoxNoNotify)
                {
                    return;
                }
                // The binding state is read first: if loading is still running, the index may be
                // partial, so the checkbox is later shown as indeterminate instead of checked.
                bool rSelect = this.mGridHelper.BindingComplate;
                this.mGridHelper.ToClearSelect();
                // Every id in the loaded index is selected one by one after the old selection is
                // cleared, so the result is exactly the current index.
                List<long> uuids = this.mGridHelper.ToGetIndexAll();
                if (uuids != null && uuids.Count > 0)
                {
                    foreach (long item in uuids)
                    {
                        this.mGridHelper.ToSetSelect(item);
                    }
                }
                this.mGridHelper.ToBindingDataUpdate(this.sCacheTreeKey);
                this.mGroupEditHelper.ToLoadData(this.sCacheTreeKey);
                if (rSelect)
                {
                    this.GridSelectAll(true);
                }
                else
                {
                    this.GridSelectAll(default(bool?));
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 回调函数

        /// <summary>
        /// 绑定SelectAllCheck控件
        /// </summary>
        /// <param name="value"></param>
        private void GridSelectAll(bool? value)
        {
            if (this.mView != null)
            {
                // The checkbox is changed on the view's dispatcher. The flag is set around the
                // assignment so the `Checked` and `Unchecked` events raised by it return early.
                InvokeHelper.Invoke(
                    this.mView,
                    new Action(
                    () =>
                    {
                        this.aSelectAllCheckBoxNoNotify = true;
                        this.mView.SelectAllCheck.IsChecked = value;
                        this.aSelectAllCheckBoxNoNotify = false;
                    }),
                    DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// 复制回调函数
        /// </summary>
        private void GridCopyItem(object a, object b)
        {
            try
            {
                MGroup tag = a as MGroup;
                MGroup item = b as MGroup;

                // The first argument is the target and the second the source: `tag` takes the
                // values of `item`.
                tag.Copy(item);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Grid双击回调函数
        /// 双击表格,选中到左侧树
        /// </summary>
        /// <param name="a"></param>
        private void GridDoubleClick(object a)
        {
            try
            {
                MGroup item = a as MGroup;
                if (item != null)
                {
                    // A double-clicked group is selected in the tree by its UUID; a row that is
                    // not an `MGroup` is ignored.
                    MainManager.ToSelectTreeItem(item.UUID);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 表格设定完成回调函数
        /// </summary>
        private void GridEditorLoad()
        {
            // Called by the grid helper when the grid has finished setting up, so the edit panel
            // loads for the cached key.
            this.LoadEditData();
        }

        /// <summary>
        /// 加载编辑区数据
        /// </summary>
        private void LoadEditData()
        {
            try
            {
                this.mGroupEditHelper.ToLoadData(this.sCacheTreeKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 表格请求加载回调函数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        private List<object> GridLoadData(DBKey a, List<long> b, SqlColumn[] c)
        {
            // Rows are loaded with the static report filter, so report columns use the values last
            // copied in `InvokeToDisplayCenter`.
            return BGroup.GridLoadData(a, b, mRecordReportFilter, c);
        }

        /// <summary>
        /// 表格计数回调函数
        /// </summary>
        /// <param name="aCountSelect"></param>
        /// <param name="aCountAll"></param>
        private void GridSelectCountChanged(int aCountSelect, int aCountAll)
        {
            try
            {
                this.GridUpdateRecordCount(aCountSelect, aCountAll);
                // Counts map to the checkbox state. Examples: 0 of 10 or 0 of 0 gives unchecked,
                // 10 of 10 gives checked, and 3 of 10 gives indeterminate (null).
                if (aCountAll == 0
                    || aCountSelect == 0)
                {
                    this.GridSelectAll(false);
                }
                else if (aCountSelect == aCountAll)
                {
                    this.GridSelectAll(true);
                }
                else
                {
                    this.GridSelectAll(default(bool?));
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 选中命令回调函数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        private DbCommand GridSelectIndexCommand(DBKey a, List<SqlWhere> b, List<SqlSort> c, SqlColumn d)
        {
            // The index query also receives the static report filter, so the index and the loaded
            // rows use the same report settings.
            return BGroup.GridSelectIndexCommand(a, mRecordReportFilter, b, c, d);
        }

        /// <summary>
        /// 表格回调函数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void GridSetSelectValue(object a, bool b)
        {
            try
            {
                (a as MGroup).ProSelected = b;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 排序回调函数
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        private void GridSortBindingDataIndex(string a, ListSortDirection? b)
        {
            try
            {
                // A missing column name or a null direction restores the configured default sort.
                if (string.IsNullOrEmpty(a) || b == null)
                {
                    sReportMenuSort = DataGridConfig.Group.DefaultSort;
                }
                else
                {
                    sReportMenuSort = new List<SqlSort>();
                    ESqlOrder order = ESqlOrder.Asc;
                    // Any direction other than descending falls back to ascending.
                    switch (b)
                    {
                        case ListSortDirection.Ascending:
                            order = ESqlOrder.Asc;
                            break;
                        case ListSortDirection.Descending:
                            order = ESqlOrder.Desc;
                            break;
                        default:
                            order = ESqlOrder.Asc;
                            break;
                    }
                    SqlSort item = null;
                    // `DisplayName` sorts by group name and then by ID in the same direction, so
                    // groups with equal names keep a stable order.
                    if (a == "DisplayName")
                    {
                        item = new SqlSort();
                        item.ColumnName = JW_Group.Name;
                        item.Order = order;
                        item.TableName = JW_Group.TableName;
                        sReportMenuSort.Add(item);

                        item = new SqlSort();
                        item.ColumnName = JW_Group.ID;
                        item.Order = order;
                        item.TableName = JW_Group.TableName;
                        sReportMenuSort.Add(item);
                    }
                    else
                    {
                        item = new SqlSort();
                        item.ColumnName = a;
                        item.Order = order;
                        // Union and report columns get an empty table name, matching the rule used
                        // for header filter items.
                        if (DataGridConfig.Group.UnionColumns.Contains(a)
                        || DataGridConfig.Group.ReportColumns.Contains(a))
                        {
                            item.TableName = "";
                        }
                        else
                        {
                            item.TableName = JW_Group.TableName;
                        }
                        sReportMenuSort.Add(item);
                    }
                }
                // Only the requested sort changes here; the sort comparison in
                // `InvokeToDisplayCenter` then forces a full reload.
                this.ToDisplayCenter(this.sCacheTreeKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新编辑切换
        /// </summary>
        private void GridUpdateEditData()
        {
            try
            {
                // With no selection the edit panel is loaded with null; with a selection it is
                // left as it is.
                if (mGridHelper.ToGetSelectCount() == 0)
                {
                    this.mGroupEditHelper.ToLoadData(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 表格回调函数
        /// </summary>
        private void GridUpdateRecordCount()
        {
            try
            {
                // The counts are read from the grid helper and passed to the overload that writes
                // them to the view.
                GridUpdateRecordCount(mGridHelper.ToGetSelectCount(), mGridHelper.ToGetIndexCount());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新显示的选中数和记录数
        /// </summary>
        /// <param name="aSelectCount"></param>
        /// <param name="aRecordCount"></param>
        internal void GridUpdateRecordCount(int aSelectCount, int aRecordCount)
        {
            try
            {
                // The counts are written on the view's dispatcher, so the grid helper can report
                // them from any thread.
                InvokeHelper.Invoke(
                    this.mView,
                    new Action(
                    () =>
                    {
                        this.mView.RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                        this.mView.RecordCount.RecordCountTextStr = aRecordCount.ToString();
                    }),
                    DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 表格回调函数
        /// </summary>
        private void GridClearMateInfo()
        {
            try
            {
                // Called by the grid helper when it clears: the edit panel is emptied, both counts
                // show 0 and the checkbox is unchecked.
                this.mGroupEditHelper.ToLoadData(null);
                this.GridUpdateRecordCount(0, 0);
                this.GridSelectAll(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion
    }
}
