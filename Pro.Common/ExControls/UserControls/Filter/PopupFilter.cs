using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Pro.ExControls.UserControls.Filter
{
    /// <summary>
    /// 表头筛选确定委托
    /// </summary>
    /// <param name="aKey">筛选的键（Popup 的 aKey）</param>
    /// <param name="aSign">比较符</param>
    /// <param name="aItems">筛选值</param>
    /// <param name="aFilterEnum">筛选类型</param>
    /// <param name="aTitle">显示标题（Popup 的 aTitle）</param>
    public delegate void FilterDelegate(string aKey, FilterSign aSign, List<FilterItem> aItems, FilterEnum aFilterEnum, string aTitle);

    /// <summary>
    /// 表头筛选弹出层
    /// </summary>
    public class PopupFilter : Popup
    {
        #region 变量
        /// <summary>
        /// 打开弹出层的按钮，关闭时取消其选中
        /// </summary>
        private ToggleButton _Button;
        #endregion

        #region 属性
        /// <summary>
        /// 确定时的回调
        /// </summary>
        public FilterDelegate Sure_Delegate { get; set; }

        /// <summary>
        /// 文本筛选可选的比较符
        /// </summary>
        public List<FilterSign> FilterSignSource { get; set; }

        /// <summary>
        /// 枚举/编辑状态/排名筛选的可选项
        /// </summary>
        public List<FilterItem> FilterItemSource { get; set; }
        #endregion

        #region 方法
        /// <summary>
        /// 构造函数
        /// </summary>
        public PopupFilter()
        {
            StaysOpen = false;
            Placement = PlacementMode.Bottom;
            Closed += (aSender, e) =>
            {
                // The header button is unchecked so that its next click opens the popup again.
                if (_Button != null)
                {
                    _Button.IsChecked = false;
                }
            };
        }

        /// <summary>
        /// 在表头按钮下弹出筛选
        /// </summary>
        /// <param name="aTitle">标题（提示类型为提示文本）</param>
        /// <param name="aKey">筛选的键，原样交给 Sure_Delegate</param>
        /// <param name="aButton">表头筛选按钮</param>
        /// <param name="aFilterEnum">筛选类型</param>
        /// <param name="aDecimals">数字筛选的小数位数</param>
        /// <param name="aIsMulti">选项筛选是否可多选</param>
        public void Popup(string aTitle, string aKey, ToggleButton aButton, FilterEnum aFilterEnum, int aDecimals = 2, bool aIsMulti = false)
        {
            IsOpen = false;
            _Button = aButton;
            PlacementTarget = aButton;

            StackPanel _Panel = new StackPanel { Margin = new Thickness(8), MinWidth = 180 };
            _Panel.Children.Add(new TextBlock { Text = aTitle, Margin = new Thickness(0, 0, 0, 6) });
            Func<FilterSign?> _GetSign = () => null;
            Func<List<FilterItem>> _GetItems = () => new List<FilterItem>();

            switch (aFilterEnum)
            {
                case FilterEnum.TipFilter:
                    break;
                case FilterEnum.EnumFilter:
                case FilterEnum.EditStateFilter:
                case FilterEnum.RankFilter:
                    {
                        List<ToggleButton> _Checks = new List<ToggleButton>();
                        string _Group = Guid.NewGuid().ToString();
                        foreach (FilterItem _Item in FilterItemSource ?? new List<FilterItem>())
                        {
                            ToggleButton _Check = aIsMulti ? new CheckBox() : new RadioButton { GroupName = _Group };
                            _Check.Content = _Item.Text;
                            _Check.Tag = _Item;
                            _Check.Margin = new Thickness(0, 2, 0, 2);
                            _Checks.Add(_Check);
                            _Panel.Children.Add(_Check);
                        }
                        _GetSign = () => FilterSign.In;
                        _GetItems = () => _Checks.Where(aCheck => aCheck.IsChecked == true).Select(aCheck => (FilterItem)aCheck.Tag).ToList();
                    }
                    break;
                case FilterEnum.DigitFilter:
                case FilterEnum.QualityFilter:
                    {
                        ComboBox _Signs = new ComboBox { ItemsSource = new[] { FilterSign.Greater, FilterSign.Less, FilterSign.Equal, FilterSign.Between }, SelectedIndex = 0 };
                        TextBox _From = new TextBox { Margin = new Thickness(0, 4, 0, 0) };
                        TextBox _To = new TextBox { Margin = new Thickness(0, 4, 0, 0), Visibility = Visibility.Collapsed };
                        _Signs.SelectionChanged += (aSender, e) => _To.Visibility = (FilterSign)_Signs.SelectedItem == FilterSign.Between ? Visibility.Visible : Visibility.Collapsed;
                        _Panel.Children.Add(_Signs);
                        _Panel.Children.Add(_From);
                        _Panel.Children.Add(_To);
                        _GetSign = () => (FilterSign)_Signs.SelectedItem;
                        _GetItems = () =>
                        {
                            List<TextBox> _Boxes = (FilterSign)_Signs.SelectedItem == FilterSign.Between ? new List<TextBox> { _From, _To } : new List<TextBox> { _From };
                            List<FilterItem> _Values = new List<FilterItem>();
                            foreach (TextBox _Box in _Boxes)
                            {
                                decimal _Number;
                                if (!decimal.TryParse(_Box.Text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out _Number))
                                {
                                    return null;
                                }
                                _Number = Math.Round(_Number, aDecimals);
                                _Values.Add(new FilterItem { Text = _Number.ToString(CultureInfo.CurrentCulture), Value = _Number });
                            }
                            return _Values;
                        };
                    }
                    break;
                case FilterEnum.DateFilter:
                    {
                        DatePicker _From = new DatePicker { SelectedDate = DateTime.Today };
                        DatePicker _To = new DatePicker { SelectedDate = DateTime.Today, Margin = new Thickness(0, 4, 0, 0) };
                        _Panel.Children.Add(_From);
                        _Panel.Children.Add(_To);
                        _GetSign = () => FilterSign.Between;
                        _GetItems = () =>
                        {
                            if (_From.SelectedDate == null || _To.SelectedDate == null)
                            {
                                return null;
                            }
                            return new List<FilterItem>
                            {
                                new FilterItem { Text = _From.SelectedDate.Value.ToString("yyyy-MM-dd"), Value = _From.SelectedDate.Value },
                                new FilterItem { Text = _To.SelectedDate.Value.ToString("yyyy-MM-dd"), Value = _To.SelectedDate.Value }
                            };
                        };
                    }
                    break;
                default:
                    {
                        // TextFilter and TabsFilter: a sign from FilterSignSource and one text.
                        List<FilterSign> _SignSource = FilterSignSource != null && FilterSignSource.Count > 0 ? FilterSignSource : new List<FilterSign> { FilterSign.Contain };
                        ComboBox _Signs = new ComboBox { ItemsSource = _SignSource, SelectedIndex = 0 };
                        TextBox _Text = new TextBox { Margin = new Thickness(0, 4, 0, 0) };
                        _Panel.Children.Add(_Signs);
                        _Panel.Children.Add(_Text);
                        _GetSign = () => (FilterSign)_Signs.SelectedItem;
                        _GetItems = () => string.IsNullOrWhiteSpace(_Text.Text) ? null : new List<FilterItem> { new FilterItem { Text = _Text.Text.Trim(), Value = _Text.Text.Trim() } };
                    }
                    break;
            }

            StackPanel _Buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            Button _Sure = new Button { Content = "确定", MinWidth = 60, IsDefault = true };
            _Sure.Click += (aSender, e) =>
            {
                if (aFilterEnum == FilterEnum.TipFilter)
                {
                    IsOpen = false;
                    return;
                }
                List<FilterItem> _Items = _GetItems();
                // Empty or unreadable input keeps the popup open.
                if (_Items == null || _Items.Count == 0)
                {
                    return;
                }
                IsOpen = false;
                Sure_Delegate?.Invoke(aKey, _GetSign().Value, _Items, aFilterEnum, aTitle);
            };
            _Buttons.Children.Add(_Sure);
            if (aFilterEnum != FilterEnum.TipFilter)
            {
                Button _Cancel = new Button { Content = "取消", MinWidth = 60, Margin = new Thickness(6, 0, 0, 0), IsCancel = true };
                _Cancel.Click += (aSender, e) => IsOpen = false;
                _Buttons.Children.Add(_Cancel);
            }
            _Panel.Children.Add(_Buttons);

            Child = new Border { Child = _Panel, Background = Brushes.White, BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1) };
            IsOpen = true;
        }
        #endregion
    }
}
