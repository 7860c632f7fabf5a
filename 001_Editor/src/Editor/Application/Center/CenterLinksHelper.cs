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

using Pro.Common;
using Pro.ExControls.UserControls.Filter;
using Pro.ExControls.AttachedProperty;

using Editor.Domain.Common;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;

using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Search;
using Editor.Application.AppSystem;
using Editor.BLL.EditorDB;

namespace Editor.Application.Center
{
    /// <summary>
    /// 长子链页（CenterLinks）的处理：表格（BLinks 的索引与行）、操作栏（LinksAction）、编辑栏（LinksEdit）、
    /// 筛选、文本查询、右键菜单与快捷键、报表列，同橱窗页的 CenterWindowsHelper
    /// </summary>
    public class CenterLinksHelper
    {
        #region //字段属性
        /// <summary>
        ///数据网格帮助类
        /// </summary>
        private DataGridHelper mDataGridHelper;
        /// <summary>
        ///操作帮助类
        /// </summary>
        private LinksActionHelper mEditHelper;
        /// <summary>
        ///编辑帮助类
        /// </summary>
        private LinksEditHelper mEdit;
        private CenterLinks mControl;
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
        private List<SqlSort> mSqlSort = DataGridConfig.Links.DefaultSort;
        /// <summary>
        /// 主键值
        /// </summary>
        private DBKey mKey;
        /// <summary>
        /// 表格查询所用的报表过滤（显示时从 FilterManager.ReportFilter 取）
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();
        /// <summary>
        /// 刷新选中排序语句
        /// </summary>
        private List<SqlSort> mBindingSqlSort = DataGridConfig.Links.DefaultSort;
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
        private LIFOTaskTimer mTaskTimer;
        /// <summary>
        /// 正在修改选中状态  控制反向选择不响应
        /// </summary>
        private bool mChangeSelecting;
        #endregion

        public CenterLinksHelper(CenterLinks aControl)
        {
            mControl = aControl;
            CreateControl();
        }

        /// <summary>
        /// 此方法是用于创建界面控件和数据网格帮助类
        /// </summary>
        private void CreateControl()
        {
            try
            {
                #region 控件属性方法依赖属性
                mControl.CenterLinksGrid.FrozenColumnCount = 5;
                for (int i = 0; i < mControl.CenterLinksGrid.FrozenColumnCount; i++)
                {
                    mControl.CenterLinksGrid.Columns[i].MaxWidth = 600;
                }
                mTaskTimer = new LIFOTaskTimer(ToBindingData);
                #endregion

                #region 实例化相关控件的帮助属性
                mEditHelper = new LinksActionHelper(mControl.ActionPanel_Links);
                mEdit = new LinksEditHelper(mControl.Edit_Links);

                mDataGridHelper = new DataGridHelper(mControl, mControl.CenterLinksGrid, mControl.MyScrollBar, mControl.BusySign);
                mControl.SelectAllCheck.Checked += (s, e) => ToRun(ToSelectAll);
                mControl.SelectAllCheck.Unchecked += (s, e) => ToRun(ToUnselectAll);
                mDataGridHelper.GridCopyItem = (e, s) => ToRun(() => ((MLinks)e).Copy((MLinks)s));
                mDataGridHelper.GridDoubleClick = aModel => ToRun(() => { if (aModel is MLinks) MainManager.ToSelectTreeItem(((MLinks)aModel).GroupUUID); });
                mDataGridHelper.GridEditorLoad = () => ToRun(() => mEdit.ToLoadData(mKey));
                mDataGridHelper.GridLoadData = (aKey, aUuids, aColumns) => BLinks.GridLoadData(aKey, aUuids, mRecordReportFilter, aColumns);
                mDataGridHelper.GridSelectCountChanged = GridSelectCountChanged;
                mDataGridHelper.GridSelectIndexCommand = (aKey, aWheres, aSorts, aIndexColumn) => BLinks.GridSelectIndexCommand(aKey, mRecordReportFilter, aWheres, aSorts, aIndexColumn);
                mDataGridHelper.GridSetSelectValue = (aModel, aValue) => ToRun(() => ((MLinks)aModel).ProSelected = aValue);
                mDataGridHelper.GridSortBindingDataIndex = GridSortBindingDataIndex;
                mDataGridHelper.GridUpdateEditData = () => ToRun(() => { if (mDataGridHelper.ToGetSelectCount() == 0) mEdit.ToLoadData(null); });
                mDataGridHelper.GridUpdateRecordCount = () => UpdateRecordCount(mDataGridHelper.ToGetSelectCount(), mDataGridHelper.ToGetIndexCount());
                mDataGridHelper.GridClearMateInfo = () => ToRun(() => { mEdit.ToLoadData(null); UpdateRecordCount(0, 0); ToSetAllCheckedState(false); });
                mDataGridHelper.DefaultSorts = mBindingSqlSort;
                mDataGridHelper.ShowColumns = DataGridConfig.Links.GridShowColumns.ToArray();
                mDataGridHelper.IndexColumn = DataGridConfig.Links.IndexColumn;
                mDataGridHelper.InitControl();
                mControl.Filter_LabelControl.FilterClearEvent += (s, e) => ToRun(() => ToFilter(() => FilterManager.CloseAll(EDataType.Links)));
                mControl.Filter_LabelControl.FilterHeaderCloseEvent += (s, e) => ToRun(() => ToFilter(() => FilterManager.CloseHeaderSearch(EDataType.Links, s.ToString())));
                mControl.Filter_LabelControl.FilterTextCloseEvent += (s, e) => ToRun(() => ToFilter(() => FilterManager.CloseTextSearch(EDataType.Links)));
                mControl.Filter_LabelControl.FilterTemplateCloseEvent += (s, e) => ToRun(() => ToFilter(() => FilterManager.CloseTemplateSearch(EDataType.Links)));
                mControl.CenterLinksGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(HeaderSearch_Checked));
                mControl.TextBox_Search.Search += new RoutedEventHandler(TextSearch_Search_Click);
                mControl.comboBox_Search.InitControl(CommonDataSource.LinksSearchSource);
                mControl.comboBox_Search.SelectionChanged = aItem => ToRun(() => AdvancedSearchTool.SetAdvancedSearch(mKey, mTemplateSearch, aItem, EDataType.Links));
                mControl.Button_Column.Click += new RoutedEventHandler(HeaderColumn_Click);
                mControl.h_Column_Config.Click += new RoutedEventHandler(HeaderColumn_Click);

                mControl.Menu_Copy.Click += (s, e) => ToRun(mEditHelper.DirectCopy);
                mControl.Menu_Cut.Click += (s, e) => ToRun(mEditHelper.DirectCut);
                mControl.Menu_Paste.Click += (s, e) => ToRun(mEditHelper.DirectPaste);
                mControl.Menu_Delete.Click += (s, e) => ToRun(mEditHelper.DirectDelete);
                mControl.Menu_DeleteReAdd.Click += (s, e) => ToRun(mEditHelper.DirectDeleteReAdd);
                mControl.Menu_Restore.Click += (s, e) => ToRun(mEditHelper.Restore);
                mControl.Menu_Upload.Click += (s, e) => ToRun(() => mEditHelper.DirectUpload(false));
                mControl.Menu_SelectAll.Click += (s, e) => ToRun(ToSelectAll);
                mControl.Menu_Export.Click += (s, e) => ToRun(mEditHelper.DirectExport);
                HeaderColumnGet();
                #endregion

                #region 绑定相关命令
                // 与橱窗页同一组快捷键编号，依次绑定 CommandBinding1..7/KeyBinding1..7；没有设置的编号不绑定
                BindHotkey(HotKey.Windows_Copy, mControl.CommandBinding1, mControl.KeyBinding1, ToSelectAll);
                BindHotkey(HotKey.Windows_PasteGroup, mControl.CommandBinding2, mControl.KeyBinding2, () => { });
                BindHotkey(HotKey.Windows_Base, mControl.CommandBinding3, mControl.KeyBinding3, mEditHelper.DirectDelete);
                BindHotkey(HotKey.AccountUploadForSelected, mControl.CommandBinding4, mControl.KeyBinding4, mEditHelper.Restore);
                BindHotkey(HotKey.AccountDownloadForSelected, mControl.CommandBinding5, mControl.KeyBinding5, mEditHelper.DirectCopy);
                BindHotkey(HotKey.AccountUploadForLabel, mControl.CommandBinding6, mControl.KeyBinding6, mEditHelper.DirectPaste);
                BindHotkey(HotKey.AccountUploadForLocalFile, mControl.CommandBinding7, mControl.KeyBinding7, mEditHelper.DirectCut);
                #endregion

                #region 创建操作面板相关委托
                mEdit.GetSelectedUuid = () => mDataGridHelper.ToGetSelected();
                mEditHelper.GetSelectedUuid = () => mDataGridHelper.ToGetSelected();
                mEditHelper.GetAllUuid = () => mDataGridHelper.ToGetIndexAll();
                mEditHelper.GetKey = () => mKey;
                #endregion

                #region 日志查看相关方法
                mControl.Button_BindLog.Checked += (s, e) => { mControl.RowDefinition_Edit.Height = new GridLength(270); mControl.RowDefinition_Edit.MinHeight = 32; };
                mControl.Button_BindLog.Unchecked += (s, e) => { mControl.RowDefinition_Edit.Height = GridLength.Auto; mControl.RowDefinition_Edit.MinHeight = 0; };
                #endregion
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 执行并记录异常
        /// </summary>
        private static void ToRun(Action aAction)
        {
            try
            {
                aAction();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 按编号绑定快捷键（没有设置的编号不绑定）
        /// </summary>
        private static void BindHotkey(string aId, CommandBinding aCommandBinding, KeyBinding aKeyBinding, Action aAction)
        {
            HotkeyModel _Hotkey = HotkeyManager.GetHotkey(aId);
            if (_Hotkey != null)
            {
                aCommandBinding.Command = new RoutedCommand();
                aCommandBinding.Executed += (s, e) => ToRun(aAction);
                aKeyBinding.Key = _Hotkey.Key;
                aKeyBinding.Modifiers = _Hotkey.Modifier;
                aKeyBinding.Command = aCommandBinding.Command;
            }
        }

        #region //加载数据相关处理
        /// <summary>
        /// 显示当前库类型和当前键值的中间列表（null 为清空）
        /// </summary>
        public void ToDisplayCenter(DBKey akey)
        {
            ToRun(() => mTaskTimer.AddTask(new LIFOTaskState(akey == null ? null : new object[] { akey })));
        }

        /// <summary>
        /// 清除中间列表数据
        /// </summary>
        private void InvokeClearCenter()
        {
            lock (this)
            {
                mKey = null;
            }
            mNeedReload = true;
            mDataGridHelper.ToBindingDataClear();
        }

        /// <summary>
        /// 显示清空数据：键、报表过滤、排序或筛选变了就重建索引，否则只刷新已载入的行
        /// </summary>
        private void ToBindingData(LIFOTaskState aState)
        {
            try
            {
                if (aState.TaskCancel)
                {
                    return;
                }
                if (aState.TaskParam == null)
                {
                    InvokeClearCenter();
                    return;
                }
                DBKey aKey = (aState.TaskParam as Object[])[0] as DBKey;
                bool Reload = mNeedReload || DataGridCompare.CompareDBKey(aKey, mKey) == false;
                mNeedReload = false;
                lock (this)
                {
                    if (mKey == null)
                    {
                        mKey = new DBKey();
                    }
                    mKey.DBType = aKey.GetDBType();
                    mKey.Key = aKey.Key;
                }
                Reload = Reload || DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter) == false;
                mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;
                Reload = Reload || DataGridCompare.CompareSqlSort(mBindingSqlSort, mSqlSort) == false;
                mBindingSqlSort = mSqlSort;
                List<SqlWhere> TempSqlWhere = FilterManager.GetFilterSql(EDataType.Links);
                Reload = Reload || DataGridCompare.CompareSqlWhere(mBindingSqlWhere, TempSqlWhere) == false;
                mBindingSqlWhere = TempSqlWhere;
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
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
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
                InvokeHelper.InvokeOnCheck(mControl, () =>
                {
                    if (!aShow)
                    {
                        ClearReportSortAndHeader();
                    }
                    Visibility nVisible = aShow ? Visibility.Visible : Visibility.Collapsed;
                    foreach (DataGridColumn _Column in new DataGridColumn[] { mControl.RCost, mControl.RClick, mControl.RImpression, mControl.RCtr, mControl.RCpc })
                    {
                        if (_Column.Visibility != nVisible)
                        {
                            _Column.Visibility = nVisible;
                        }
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
                mBindingSqlSort.RemoveAll(s => DataGridConfig.Links.ReportColumns.Contains(s.ColumnName));
                if (mBindingSqlSort.Count == 0)
                {
                    mBindingSqlSort = DataGridConfig.Links.DefaultSort;
                    mSqlSort = mBindingSqlSort;
                }
                ConcurrentDictionary<string, MHeaderSearch> _Header;
                if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Links, out _Header) && _Header != null)
                {
                    foreach (string un in DataGridConfig.Links.ReportColumns.Where(_Header.ContainsKey))
                    {
                        FilterManager.CloseHeaderSearch(EDataType.Links, un);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 筛选与查询
        /// <summary>
        /// 改变筛选后重新显示
        /// </summary>
        private void ToFilter(Action aChange)
        {
            aChange();
            MainManager.ToDisplayCenter(mKey);
        }

        /// <summary>
        /// 头部查询列按钮点击事件：表头为空的标记列按编辑状态筛选（同橱窗页），其余列没有筛选
        /// </summary>
        private void HeaderSearch_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton source = e.OriginalSource as ToggleButton;
                DataGridColumnHeader columnHead = source == null || source.Name != "PART_HeaderSearch" ? null : source.Tag as DataGridColumnHeader;
                if (columnHead == null || columnHead.Column == null)
                {
                    return;
                }
                string searchName = columnHead.Column.Header == null ? "" : columnHead.Column.Header.ToString();
                ConcurrentDictionary<string, MHeaderSearch> value;
                if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Links, out value) && value != null && value.Count >= 4)
                {
                    mHeaderSearch.Popup("", searchName, source, FilterEnum.TipFilter, 2, false);
                    return;
                }
                mHeaderSearch.Sure_Delegate = FilterDelegate;
                if (searchName == "")
                {
                    //编辑状态筛选
                    mHeaderSearch.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                    mHeaderSearch.Popup(JW_Links.Tag, searchName, source, FilterEnum.EditStateFilter, 0, true);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 头部查询条件
        /// </summary>
        private void FilterDelegate(string aName, FilterSign aFilterSign, List<FilterItem> aFilterItem, FilterEnum aPopupType, string aTitle)
        {
            List<CommonControlItem> aItem = Convert.HeaderSearchFilterConvert.HeaderItemToControlItem(aFilterItem);
            ESqlSearchSign aSign = Convert.HeaderSearchFilterConvert.HeaderSignToSearchSign(aFilterSign);
            MHeaderSearchItem nHeaderSearchItem = new MHeaderSearchItem();
            nHeaderSearchItem.TableName = DataGridConfig.Links.ReportColumns.Contains(aName) ? "" : JW_Links.TableName;
            nHeaderSearchItem.SearchName = aName;
            nHeaderSearchItem.SearchType = EDataType.Links;
            nHeaderSearchItem.SearchSign = aSign;
            nHeaderSearchItem.ValueList = new List<object>();
            nHeaderSearchItem.TextList = new List<string>();
            foreach (CommonControlItem mItem in aItem.Where(aOne => aOne != null && aOne.Value != null))
            {
                nHeaderSearchItem.ValueList.Add(mItem.Value);
                nHeaderSearchItem.TextList.Add(mItem.Text.ToString());
            }
            string mName = nHeaderSearchItem.ValueList.Count > 0 ? string.Format("{0}({1}{2})", aTitle, aSign.GetAttachBinderData(), string.Join("、", nHeaderSearchItem.TextList)) : "";
            MHeaderSearch nHeaderSearch = new MHeaderSearch() { Name = mName, Uuid = aName, SearchItems = new List<MHeaderSearchItem>() { nHeaderSearchItem } };
            FilterManager.SetHeaderSearch(EDataType.Links, nHeaderSearch, aName, mName);
            MainManager.ToDisplayCenter(mKey);
        }

        /// <summary>
        /// 文本查询（空文本为关闭文本查询）
        /// </summary>
        private void TextSearch_Search_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> mLines = mControl.TextBox_Search.GetLines();
                if (mLines != null && mLines.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.Links, mLines, mControl.TextBox_Search.IsExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.Links);
                }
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
        #endregion

        #region 数据网格帮助类回调方法
        /// <summary>
        /// 选中数变化：全选框为全选、部分或未选
        /// </summary>
        private void GridSelectCountChanged(int aSelectCount, int aRecordCount)
        {
            UpdateRecordCount(aSelectCount, aRecordCount);
            ToSetAllCheckedState(aRecordCount == 0 || aSelectCount == 0 ? false : aSelectCount == aRecordCount ? true : null);
        }

        /// <summary>
        /// 列头通知排序（列为空或方向为空即默认排序）
        /// </summary>
        private void GridSortBindingDataIndex(string aBindingPath, ListSortDirection? it)
        {
            try
            {
                if (string.IsNullOrEmpty(aBindingPath) || it == null)
                {
                    mSqlSort = DataGridConfig.Links.DefaultSort;
                }
                else
                {
                    string _Table = DataGridConfig.Links.UnionColumns.Contains(aBindingPath) || DataGridConfig.Links.ReportColumns.Contains(aBindingPath) ? "" : JW_Links.TableName;
                    mSqlSort = new List<SqlSort>() { new SqlSort() { ColumnName = aBindingPath, TableName = _Table, Order = it == ListSortDirection.Descending ? ESqlOrder.Desc : ESqlOrder.Asc } };
                }
                ToDisplayCenter(mKey);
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
            if (mChangeSelecting)
            {
                return;
            }
            bool Complate = mDataGridHelper.BindingComplate;
            mDataGridHelper.ToClearSelect();
            foreach (long Uuid in mDataGridHelper.ToGetIndexAll() ?? new List<long>())
            {
                mDataGridHelper.ToSetSelect(Uuid);
            }
            mDataGridHelper.ToBindingDataUpdate(mKey);
            mEdit.ToLoadData(mKey);
            ToSetAllCheckedState(Complate ? true : null);
        }

        /// <summary>
        /// 取消全选
        /// </summary>
        private void ToUnselectAll()
        {
            if (!mChangeSelecting && mDataGridHelper.ToGetSelectCount() != 0)
            {
                mDataGridHelper.ToClearSelect();
                mDataGridHelper.ToBindingDataUpdate(mKey);
                mEdit.ToLoadData(mKey);
                ToSetAllCheckedState(false);
            }
        }

        /// <summary>
        /// 设置选中状态（不引起全选或取消全选）
        /// </summary>
        private void ToSetAllCheckedState(bool? aValue)
        {
            InvokeHelper.Invoke(mControl, () =>
            {
                mChangeSelecting = true;
                mControl.SelectAllCheck.IsChecked = aValue;
                mChangeSelecting = false;
            });
        }

        /// <summary>
        /// 显示列表头部设置（列的显示、顺序与宽度，可存入 GridHeaderManager）
        /// </summary>
        private void HeaderColumn_Click(object aSender, RoutedEventArgs e)
        {
            try
            {
                var ci2 = new System.Collections.ObjectModel.ObservableCollection<ColumnItem>(mControl.CenterLinksGrid.Columns
                    .Where(aColumn => aColumn.Header is string && !string.IsNullOrEmpty(aColumn.Header.ToString().Trim()) && ExColumn.GetVisible(aColumn))
                    .OrderBy(aColumn => aColumn.DisplayIndex)
                    .Select(aColumn => new ColumnItem() { IsShow = aColumn.Visibility == Visibility.Visible, CanEdit = true, ColumnName = aColumn.SortMemberPath, DisplayName = aColumn.Header.ToString().Trim(), ColumnWidth = aColumn.ActualWidth, Column = aColumn, Index = aColumn.DisplayIndex }));
                var setWindow = new SystemColumnOption(ref ci2);
                setWindow.Owner = System.Windows.Application.Current.MainWindow;
                setWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (setWindow.ShowDialog() == true)
                {
                    List<ColumnItemParameter> saveColumn = new List<ColumnItemParameter>();
                    foreach (var col in ci2)
                    {
                        col.Column.Visibility = col.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        col.Column.DisplayIndex = col.Index + 2;
                        col.Column.Width = col.ColumnWidth;
                        col.Column.Header = col.DisplayName;
                        saveColumn.Add(new ColumnItemParameter() { IsShow = col.IsShow, DisplayIndex = col.Index + 2, ColumnWidth = col.ColumnWidth, DisplayName = col.DisplayName });
                    }
                    if (setWindow.IsSaveLine)
                    {
                        new GridHeaderManager(EDataType.Links).Write(JsonHelper.SerializeObject(saveColumn));
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("HeaderColumn_Click错误", ex);
            }
        }

        /// <summary>
        /// 获取列修改数据（按表头文字对应列）
        /// </summary>
        private void HeaderColumnGet()
        {
            try
            {
                List<DataGridColumn> columns = mControl.CenterLinksGrid.Columns.ToList();
                foreach (var item in new GridHeaderManager(EDataType.Links).Read() ?? new List<ColumnItemParameter>())
                {
                    DataGridColumn nColumn = columns.Find(p => p.Header != null && p.Header.ToString().Equals(item.DisplayName));
                    if (nColumn != null)
                    {
                        nColumn.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        nColumn.DisplayIndex = item.DisplayIndex;
                        nColumn.Width = item.ColumnWidth;
                        nColumn.Header = item.DisplayName;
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
        internal void UpdateRecordCount(Int32 aSelectCount, Int32 aRecordCount)
        {
            ToRun(() => InvokeHelper.Invoke(mControl, () =>
            {
                mControl.RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                mControl.RecordCount.RecordCountTextStr = aRecordCount.ToString();
            }));
        }
        #endregion
    }
}
