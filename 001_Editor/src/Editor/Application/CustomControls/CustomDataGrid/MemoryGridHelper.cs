using Editor.Application.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Editor.Application.CustomControls.CustomDataGrid
{
    /// <summary>
    /// 内存数据的表格助手：行由调用方整体交给它，按页显示，选中按行序号保存
    /// </summary>
    public class MemoryGridHelper<T> where T : class
    {
        private readonly DataGrid mGrid;

        private readonly ScrollBar mScrollBar;

        private readonly ObservableCollection<T> mRows = new ObservableCollection<T>();

        private List<T> mDatas = new List<T>();

        private readonly HashSet<T> mSelected = new HashSet<T>();

        private int mStart;

        private bool mSelecting;

        public Action GridClearMateInfo;

        /// <summary>
        /// 第一行（已显示的行）取第二行的值
        /// </summary>
        public Action<object, object> GridCopyItem;

        public Action<int, int> GridSelectCountChanged;

        public Action<object, bool> GridSetSelectValue;

        public Action<string, ListSortDirection?> GridSortBindingDataIndex;

        /// <summary>
        /// 行内按钮点击（按钮，行序号）
        /// </summary>
        public Action<Button, long> GridButtonClick;

        public MemoryGridHelper(FrameworkElement aOwner, DataGrid aGrid, ScrollBar aScrollBar)
        {
            this.mGrid = aGrid;
            this.mScrollBar = aScrollBar;
        }

        public void InitControl()
        {
            this.mGrid.ItemsSource = this.mRows;
            this.mGrid.SelectionChanged += this.Grid_SelectionChanged;
            this.mGrid.Sorting += this.Grid_Sorting;
            this.mGrid.PreviewMouseWheel += (aSender, aArgs) =>
            {
                aArgs.Handled = true;
                this.ShowPage(this.mStart - Math.Sign(aArgs.Delta) * 3);
            };
            this.mGrid.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.Grid_ButtonClick));
            this.mGrid.SizeChanged += (aSender, aArgs) => this.ShowPage(this.mStart);
            if (this.mScrollBar != null)
            {
                this.mScrollBar.Scroll += (aSender, aArgs) => this.ShowPage((int)this.mScrollBar.Value);
            }
        }

        #region 数据

        /// <summary>
        /// 交给表格的全部行（显示由 ToBindingDataUpdate 刷新）
        /// </summary>
        public void ToLoadBindingDataIndex(List<T> aDatas)
        {
            this.mDatas = aDatas == null ? new List<T>() : new List<T>(aDatas);
            this.mSelected.IntersectWith(this.mDatas);
        }

        /// <summary>
        /// 刷新显示的一页与选中标记
        /// </summary>
        public void ToBindingDataUpdate()
        {
            this.ShowPage(this.mStart);
            this.GridSelectCountChanged?.Invoke(this.mSelected.Count, this.mDatas.Count);
        }

        public void ToBindingDataClear()
        {
            this.mDatas = new List<T>();
            this.mSelected.Clear();
            this.mStart = 0;
            this.mRows.Clear();
            this.GridClearMateInfo?.Invoke();
            this.GridSelectCountChanged?.Invoke(0, 0);
        }

        /// <summary>
        /// 去掉一行
        /// </summary>
        public void ToRemoveBindingData(T aData)
        {
            this.mDatas.Remove(aData);
            this.mSelected.Remove(aData);
        }

        public List<T> ToGetAllDatas()
        {
            return new List<T>(this.mDatas);
        }

        /// <summary>
        /// 选中的行（按表格顺序）
        /// </summary>
        public List<T> ToGetSelectedDatas()
        {
            return this.mDatas.Where(aData => this.mSelected.Contains(aData)).ToList();
        }

        public int ToGetSelectCount()
        {
            return this.mSelected.Count;
        }

        /// <summary>
        /// 选中第 aIndex 行（从 0 起）
        /// </summary>
        public void ToSetSelect(long aIndex)
        {
            if (aIndex >= 0 && aIndex < this.mDatas.Count)
            {
                this.mSelected.Add(this.mDatas[(int)aIndex]);
            }
        }

        public void ToClearSelect()
        {
            this.mSelected.Clear();
        }

        #endregion

        private void ShowPage(int aStart)
        {
            try
            {
                int _Size = GridPaging.PageSize(this.mGrid);
                this.mStart = Math.Max(0, Math.Min(aStart, this.mDatas.Count - _Size));
                List<T> _Page = this.mDatas.Skip(this.mStart).Take(_Size).ToList();
                this.mSelecting = true;
                this.mRows.Clear();
                foreach (T _Row in _Page)
                {
                    this.GridSetSelectValue?.Invoke(_Row, this.mSelected.Contains(_Row));
                    this.mRows.Add(_Row);
                }
                this.mGrid.SelectedItems.Clear();
                foreach (T _Row in _Page.Where(aRow => this.mSelected.Contains(aRow)))
                {
                    this.mGrid.SelectedItems.Add(_Row);
                }
                this.mSelecting = false;
                GridPaging.SetScrollBar(this.mScrollBar, this.mDatas.Count, _Size, this.mStart);
            }
            catch (Exception ex)
            {
                this.mSelecting = false;
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.mSelecting || e.OriginalSource != this.mGrid)
            {
                return;
            }
            foreach (T _Row in e.RemovedItems.OfType<T>())
            {
                this.mSelected.Remove(_Row);
                this.GridSetSelectValue?.Invoke(_Row, false);
            }
            foreach (T _Row in e.AddedItems.OfType<T>())
            {
                this.mSelected.Add(_Row);
                this.GridSetSelectValue?.Invoke(_Row, true);
            }
            this.GridSelectCountChanged?.Invoke(this.mSelected.Count, this.mDatas.Count);
        }

        private void Grid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            ListSortDirection? _Direction = GridPaging.NextSort(this.mGrid, e.Column);
            this.GridSortBindingDataIndex?.Invoke(_Direction == null ? null : e.Column.SortMemberPath, _Direction);
        }

        private void Grid_ButtonClick(object sender, RoutedEventArgs e)
        {
            Button _Button = e.OriginalSource as Button;
            T _Row = _Button == null ? null : _Button.DataContext as T;
            if (_Row != null)
            {
                this.GridButtonClick?.Invoke(_Button, this.mDatas.IndexOf(_Row));
            }
        }
    }
}
