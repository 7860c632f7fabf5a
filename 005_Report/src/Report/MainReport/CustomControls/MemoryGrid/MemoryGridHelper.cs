using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Report.MainReport.CustomControls.CustomControls.MemoryGrid
{
    /// <summary>
    /// 报告表格助手：调用方把全部行交给它，表格自己滚动（不分页，滚动条不用），选中的行单独记下，
    /// 排序交回调用方（GridSortBindingDataIndex）重新排好再交来
    /// </summary>
    public class MemoryGridHelper<T> where T : class
    {
        private readonly DataGrid mGrid;
        private readonly ObservableCollection<T> mRows = new ObservableCollection<T>();
        private List<T> mDatas = new List<T>();
        private readonly HashSet<T> mSelected = new HashSet<T>();

        public Action GridClearMateInfo;

        public Action<object, object> GridCopyItem;

        /// <summary>
        /// 选中数变化（选中数，总数）
        /// </summary>
        public Action<int, int> GridSelectCountChanged;

        public Action<object, bool> GridSetSelectValue;

        public Action<string, ListSortDirection?> GridSortBindingDataIndex;

        public MemoryGridHelper(FrameworkElement aOwner, DataGrid aGrid, ScrollBar aScrollBar)
        {
            mGrid = aGrid;
            aScrollBar.Visibility = Visibility.Collapsed;
        }

        public void InitControl()
        {
            mGrid.ItemsSource = mRows;
            mGrid.Sorting += (s, e) =>
            {
                e.Handled = true;
                ListSortDirection _Direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                foreach (DataGridColumn _Column in mGrid.Columns)
                {
                    _Column.SortDirection = null;
                }
                e.Column.SortDirection = _Direction;
                if (GridSortBindingDataIndex != null)
                {
                    GridSortBindingDataIndex(e.Column.SortMemberPath, _Direction);
                }
            };
        }

        public void ToLoadBindingDataIndex(List<T> aDatas)
        {
            mDatas = aDatas ?? new List<T>();
            mSelected.IntersectWith(mDatas);
            foreach (INotifyPropertyChanged _Row in mDatas.OfType<INotifyPropertyChanged>())
            {
                _Row.PropertyChanged -= this.Row_PropertyChanged;
                _Row.PropertyChanged += this.Row_PropertyChanged;
            }
        }

        /// <summary>
        /// 行的勾选框（ProSelected）改变时记下选中
        /// </summary>
        private void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ProSelected" || !(sender is T _Row))
            {
                return;
            }
            if ((bool)typeof(T).GetProperty("ProSelected").GetValue(_Row))
            {
                mSelected.Add(_Row);
            }
            else
            {
                mSelected.Remove(_Row);
            }
            if (GridSelectCountChanged != null)
            {
                GridSelectCountChanged(mSelected.Count, mDatas.Count);
            }
        }

        public void ToBindingDataUpdate()
        {
            mRows.Clear();
            foreach (T _Data in mDatas)
            {
                if (GridSetSelectValue != null)
                {
                    GridSetSelectValue(_Data, mSelected.Contains(_Data));
                }
                mRows.Add(_Data);
            }
            if (GridSelectCountChanged != null)
            {
                GridSelectCountChanged(mSelected.Count, mDatas.Count);
            }
        }

        public void ToBindingDataClear()
        {
            mRows.Clear();
            if (GridClearMateInfo != null)
            {
                GridClearMateInfo();
            }
        }

        public List<T> ToGetAllDatas()
        {
            return mDatas.ToList();
        }

        public List<T> ToGetSelectedDatas()
        {
            return mDatas.Where(mSelected.Contains).ToList();
        }

        public int ToGetSelectCount()
        {
            return mSelected.Count;
        }

        public void ToSetSelect(int aIndex)
        {
            if (aIndex >= 0 && aIndex < mDatas.Count)
            {
                mSelected.Add(mDatas[aIndex]);
            }
        }

        public void ToClearSelect()
        {
            mSelected.Clear();
        }
    }
}
