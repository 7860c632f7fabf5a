using Editor.Application.CustomControls.JwBusySign;
using Editor.Application.Logging;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Editor.Application.CustomControls.CustomDataGrid
{
    /// <summary>
    /// 表格助手：把 DataGridPager 的数据按页显示在 CustomDataGrid 中，滚动条翻页，
    /// 表头点击交给 GridSortBindingDataIndex，选中项按索引保存在 DataGridPager 中
    /// </summary>
    public class DataGridHelper
    {
        #region 变量

        private readonly FrameworkElement mOwner;

        private readonly DataGrid mGrid;

        private readonly ScrollBar mScrollBar;

        private readonly EditorBusySign mBusySign;

        private readonly ObservableCollection<object> mRows = new ObservableCollection<object>();

        private bool mSelecting;

        /// <summary>
        /// 表格数据（不含界面）
        /// </summary>
        public DataGridPager Pager { get; } = new DataGridPager();

        #endregion

        #region 回调

        /// <summary>
        /// 第一行（已显示的行）取第二行（新载入的行）的值
        /// </summary>
        public Action<object, object> GridCopyItem;

        /// <summary>
        /// 双击一行
        /// </summary>
        public Action<object> GridDoubleClick;

        /// <summary>
        /// 一页载入完成
        /// </summary>
        public Action GridEditorLoad;

        /// <summary>
        /// 选中数变化（选中数，总数）
        /// </summary>
        public Action<int, int> GridSelectCountChanged;

        /// <summary>
        /// 设置行的选中标记
        /// </summary>
        public Action<object, bool> GridSetSelectValue;

        /// <summary>
        /// 表头排序（列，方向；方向为空即取消排序）
        /// </summary>
        public Action<string, ListSortDirection?> GridSortBindingDataIndex;

        /// <summary>
        /// 选中变化后更新编辑面板
        /// </summary>
        public Action GridUpdateEditData;

        /// <summary>
        /// 索引列表变化后更新记录数
        /// </summary>
        public Action GridUpdateRecordCount;

        /// <summary>
        /// 表格清空
        /// </summary>
        public Action GridClearMateInfo;

        public Func<DBKey, List<long>, SqlColumn[], List<object>> GridLoadData
        {
            get { return this.Pager.GridLoadData; }
            set { this.Pager.GridLoadData = value; }
        }

        public Func<DBKey, List<SqlWhere>, List<SqlSort>, SqlColumn, DbCommand> GridSelectIndexCommand
        {
            get { return this.Pager.GridSelectIndexCommand; }
            set { this.Pager.GridSelectIndexCommand = value; }
        }

        public SqlColumn[] ShowColumns
        {
            get { return this.Pager.ShowColumns; }
            set { this.Pager.ShowColumns = value; }
        }

        public SqlColumn IndexColumn
        {
            get { return this.Pager.IndexColumn; }
            set { this.Pager.IndexColumn = value; }
        }

        public List<SqlSort> DefaultSorts
        {
            get { return this.Pager.DefaultSorts; }
            set { this.Pager.DefaultSorts = value; }
        }

        /// <summary>
        /// 最近一次绑定已完成
        /// </summary>
        public bool BindingComplate { get; private set; } = true;

        #endregion

        public DataGridHelper(FrameworkElement aOwner, DataGrid aGrid, ScrollBar aScrollBar, EditorBusySign aBusySign)
        {
            this.mOwner = aOwner;
            this.mGrid = aGrid;
            this.mScrollBar = aScrollBar;
            this.mBusySign = aBusySign;
        }

        /// <summary>
        /// 绑定表格、滚动条与事件（回调设置之后调用）
        /// </summary>
        public void InitControl()
        {
            this.mGrid.ItemsSource = this.mRows;
            this.mGrid.Sorting += this.Grid_Sorting;
            this.mGrid.SelectionChanged += this.Grid_SelectionChanged;
            this.mGrid.MouseDoubleClick += this.Grid_MouseDoubleClick;
            this.mGrid.PreviewMouseWheel += this.Grid_PreviewMouseWheel;
            this.mGrid.SizeChanged += (aSender, aArgs) => this.ShowPage(this.Pager.PageStart);
            if (this.mScrollBar != null)
            {
                this.mScrollBar.Minimum = 0;
                this.mScrollBar.SmallChange = 1;
                this.mScrollBar.Scroll += (aSender, aArgs) => this.ShowPage((int)this.mScrollBar.Value);
            }
        }

        #region 绑定

        /// <summary>
        /// 按条件与排序查出索引并显示一页（可在后台线程调用）
        /// </summary>
        public void ToLoadBindingDataIndex(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts)
        {
            this.RunBinding(() => this.Pager.LoadIndex(aKey, aWheres, aSorts));
        }

        /// <summary>
        /// 以原条件重新查出索引，刷新显示的行
        /// </summary>
        public void ToBindingDataUpdate(DBKey aKey)
        {
            this.RunBinding(() =>
            {
                if (DataGridCompare.CompareDBKey(aKey, this.Pager.Key))
                {
                    this.Pager.ReloadIndex();
                }
                else
                {
                    this.Pager.LoadIndex(aKey, this.Pager.Wheres, this.Pager.Sorts);
                }
            });
        }

        /// <summary>
        /// 加入新增的行，去掉删除的行
        /// </summary>
        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            if (!DataGridCompare.CompareDBKey(aKey, this.Pager.Key))
            {
                return;
            }
            this.RunBinding(() => this.Pager.AddDelete(aAddDatas, aDeleteUuids));
        }

        /// <summary>
        /// 清空表格
        /// </summary>
        public void ToBindingDataClear()
        {
            this.Pager.Clear();
            InvokeHelper.Invoke(this.mGrid, () =>
            {
                this.mRows.Clear();
                this.UpdateScrollBar();
                this.GridClearMateInfo?.Invoke();
                this.GridUpdateRecordCount?.Invoke();
                this.GridSelectCountChanged?.Invoke(0, 0);
            });
        }

        private void RunBinding(Action aLoad)
        {
            this.BindingComplate = false;
            this.mBusySign?.ToShow(true);
            try
            {
                aLoad();
                InvokeHelper.Invoke(this.mGrid, () =>
                {
                    this.ShowPage(this.Pager.PageStart);
                    this.GridUpdateRecordCount?.Invoke();
                    this.GridSelectCountChanged?.Invoke(this.Pager.SelectCount, this.Pager.IndexCount);
                    this.GridUpdateEditData?.Invoke();
                });
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
            finally
            {
                this.mBusySign?.ToShow(false);
                this.BindingComplate = true;
            }
        }

        /// <summary>
        /// 显示从 aStart 起的一页（界面线程）；已显示的同一行以 GridCopyItem 更新
        /// </summary>
        private void ShowPage(int aStart)
        {
            try
            {
                if (this.mGrid.ActualHeight > 0)
                {
                    this.Pager.PageSize = GridPaging.PageSize(this.mGrid);
                }
                List<object> _Rows = this.Pager.LoadPage(aStart);
                Dictionary<long, object> _Shown = this.mRows.ToDictionary(aRow => this.Pager.GetIndex(aRow));
                this.mSelecting = true;
                this.mRows.Clear();
                foreach (object _Row in _Rows)
                {
                    object _Item = _Row;
                    object _Old;
                    if (this.GridCopyItem != null && _Shown.TryGetValue(this.Pager.GetIndex(_Row), out _Old))
                    {
                        this.GridCopyItem(_Old, _Row);
                        _Item = _Old;
                    }
                    this.GridSetSelectValue?.Invoke(_Item, this.Pager.IsSelected(this.Pager.GetIndex(_Item)));
                    this.mRows.Add(_Item);
                }
                this.mGrid.SelectedItems.Clear();
                foreach (object _Item in this.mRows.Where(aRow => this.Pager.IsSelected(this.Pager.GetIndex(aRow))))
                {
                    this.mGrid.SelectedItems.Add(_Item);
                }
                this.mSelecting = false;
                this.UpdateScrollBar();
                this.GridEditorLoad?.Invoke();
            }
            catch (Exception ex)
            {
                this.mSelecting = false;
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void UpdateScrollBar()
        {
            GridPaging.SetScrollBar(this.mScrollBar, this.Pager.IndexCount, this.Pager.PageSize, this.Pager.PageStart);
        }

        #endregion

        #region 选中

        public int ToGetSelectCount()
        {
            return this.Pager.SelectCount;
        }

        public int ToGetIndexCount()
        {
            return this.Pager.IndexCount;
        }

        public List<long> ToGetIndexAll()
        {
            return this.Pager.GetIndexAll();
        }

        public List<long> ToGetSelected()
        {
            return this.Pager.GetSelected();
        }

        /// <summary>
        /// 选中一行（显示中的行同时标记）
        /// </summary>
        public void ToSetSelect(long aIndex)
        {
            this.Pager.SetSelect(aIndex, true);
            this.RefreshSelectMark();
        }

        public void ToClearSelect()
        {
            this.Pager.ClearSelect();
            this.RefreshSelectMark();
        }

        private void RefreshSelectMark()
        {
            InvokeHelper.Invoke(this.mGrid, () =>
            {
                foreach (object _Row in this.mRows)
                {
                    this.GridSetSelectValue?.Invoke(_Row, this.Pager.IsSelected(this.Pager.GetIndex(_Row)));
                }
                this.GridSelectCountChanged?.Invoke(this.Pager.SelectCount, this.Pager.IndexCount);
            });
        }

        #endregion

        #region 事件

        private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.mSelecting || e.OriginalSource != this.mGrid)
            {
                return;
            }
            try
            {
                foreach (object _Row in e.RemovedItems)
                {
                    this.Pager.SetSelect(this.Pager.GetIndex(_Row), false);
                    this.GridSetSelectValue?.Invoke(_Row, false);
                }
                foreach (object _Row in e.AddedItems)
                {
                    this.Pager.SetSelect(this.Pager.GetIndex(_Row), true);
                    this.GridSetSelectValue?.Invoke(_Row, true);
                }
                this.GridSelectCountChanged?.Invoke(this.Pager.SelectCount, this.Pager.IndexCount);
                this.GridUpdateEditData?.Invoke();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Grid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            try
            {
                ListSortDirection? _Direction = GridPaging.NextSort(this.mGrid, e.Column);
                string _Name = string.IsNullOrEmpty(e.Column.SortMemberPath) ? Convert.ToString(e.Column.Header) : e.Column.SortMemberPath;
                this.GridSortBindingDataIndex?.Invoke(_Direction == null ? null : _Name, _Direction);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.mGrid.CurrentItem != null)
            {
                this.GridDoubleClick?.Invoke(this.mGrid.CurrentItem);
            }
        }

        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            this.ShowPage(this.Pager.PageStart - Math.Sign(e.Delta) * 3);
        }

        #endregion
    }

    /// <summary>
    /// 分页表格共用：一页的行数、滚动条、表头排序方向的轮换（升序、降序、取消）
    /// </summary>
    internal static class GridPaging
    {
        public static int PageSize(DataGrid aGrid)
        {
            return Math.Max(1, (int)(aGrid.ActualHeight / Math.Max(aGrid.MinRowHeight, 24)) - 1);
        }

        public static void SetScrollBar(ScrollBar aScrollBar, int aCount, int aPageSize, int aStart)
        {
            if (aScrollBar == null)
            {
                return;
            }
            aScrollBar.Maximum = Math.Max(0, aCount - aPageSize);
            aScrollBar.ViewportSize = aPageSize;
            aScrollBar.LargeChange = aPageSize;
            aScrollBar.Value = aStart;
        }

        /// <summary>
        /// 该列的下一个排序方向（其余列取消排序）
        /// </summary>
        public static ListSortDirection? NextSort(DataGrid aGrid, DataGridColumn aColumn)
        {
            ListSortDirection? _Direction = aColumn.SortDirection == null ? ListSortDirection.Ascending
                : aColumn.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : null;
            foreach (DataGridColumn _Other in aGrid.Columns)
            {
                _Other.SortDirection = null;
            }
            aColumn.SortDirection = _Direction;
            return _Direction;
        }
    }
}
