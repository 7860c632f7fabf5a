using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Pro.ExControls.UserControls.Filter
{
    /// <summary>
    /// 筛选条件栏：每个条件一个标签，可单个关闭或全部清空
    /// </summary>
    public class FilterControl : UserControl
    {
        #region 变量
        /// <summary>
        /// 标签区
        /// </summary>
        private WrapPanel _Panel = new WrapPanel();

        /// <summary>
        /// 表头筛选标签（按键）
        /// </summary>
        private Dictionary<string, FrameworkElement> _HeaderLabels = new Dictionary<string, FrameworkElement>();

        /// <summary>
        /// 模板筛选标签
        /// </summary>
        private FrameworkElement _TemplateLabel;

        /// <summary>
        /// 清空按钮
        /// </summary>
        private Button _ClearButton = new Button { Content = "清空", Margin = new Thickness(2) };
        #endregion

        #region 事件
        /// <summary>
        /// 清空全部条件
        /// </summary>
        public event RoutedEventHandler FilterClearEvent;

        /// <summary>
        /// 关闭一个表头条件；sender 为该条件的键
        /// </summary>
        public event RoutedEventHandler FilterHeaderCloseEvent;

        /// <summary>
        /// 关闭文本搜索条件
        /// </summary>
        public event RoutedEventHandler FilterTextCloseEvent;

        /// <summary>
        /// 关闭模板条件
        /// </summary>
        public event RoutedEventHandler FilterTemplateCloseEvent;

        /// <summary>
        /// 关闭高级模板条件
        /// </summary>
        public event RoutedEventHandler FilterSeniorTemplateCloseEvent;
        #endregion

        #region 属性
        /// <summary>
        /// 当前模板条件（null 为无）
        /// </summary>
        public static readonly DependencyProperty FilterTemplateProperty =
            DependencyProperty.Register("FilterTemplate", typeof(object), typeof(FilterControl), new PropertyMetadata(null, OnTemplateChanged));

        /// <summary>
        /// 当前模板条件（null 为无）
        /// </summary>
        public object FilterTemplate
        {
            get { return GetValue(FilterTemplateProperty); }
            set { SetValue(FilterTemplateProperty, value); }
        }

        /// <summary>
        /// 模板条件的显示文本
        /// </summary>
        public static readonly DependencyProperty FilterTemplateContextProperty =
            DependencyProperty.Register("FilterTemplateContext", typeof(string), typeof(FilterControl), new PropertyMetadata(string.Empty, OnTemplateChanged));

        /// <summary>
        /// 模板条件的显示文本
        /// </summary>
        public string FilterTemplateContext
        {
            get { return (string)GetValue(FilterTemplateContextProperty); }
            set { SetValue(FilterTemplateContextProperty, value); }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 构造函数
        /// </summary>
        public FilterControl()
        {
            _ClearButton.Click += (aSender, e) => ClearAll();
            _Panel.Children.Add(_ClearButton);
            Content = _Panel;
            UpdateClearButton();
        }

        /// <summary>
        /// 显示或更新一个表头条件
        /// </summary>
        /// <param name="aKey">条件的键</param>
        /// <param name="aText">显示文本</param>
        public void FilterHeaderContext(string aKey, string aText)
        {
            FrameworkElement _Label;
            if (_HeaderLabels.TryGetValue(aKey, out _Label))
            {
                _Panel.Children.Remove(_Label);
            }
            _Label = CreateLabel(aText, () =>
            {
                RemoveHeader(aKey);
                FilterHeaderCloseEvent?.Invoke(aKey, new RoutedEventArgs());
            });
            _HeaderLabels[aKey] = _Label;
            _Panel.Children.Insert(_Panel.Children.Count - 1, _Label);
            UpdateClearButton();
        }

        /// <summary>
        /// 设置全部表头条件的可见性
        /// </summary>
        public void FilterHeaderVisibilityAll(Visibility aVisibility)
        {
            foreach (FrameworkElement _Label in _HeaderLabels.Values)
            {
                _Label.Visibility = aVisibility;
            }
            UpdateClearButton();
        }

        /// <summary>
        /// 去掉一个表头条件
        /// </summary>
        private void RemoveHeader(string aKey)
        {
            FrameworkElement _Label;
            if (_HeaderLabels.TryGetValue(aKey, out _Label))
            {
                _Panel.Children.Remove(_Label);
                _HeaderLabels.Remove(aKey);
            }
            UpdateClearButton();
        }

        /// <summary>
        /// 清空全部条件
        /// </summary>
        private void ClearAll()
        {
            foreach (string _Key in _HeaderLabels.Keys.ToList())
            {
                RemoveHeader(_Key);
            }
            FilterTemplate = null;
            FilterClearEvent?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// 模板条件变化时更新其标签
        /// </summary>
        private static void OnTemplateChanged(DependencyObject aControl, DependencyPropertyChangedEventArgs e)
        {
            FilterControl _Control = (FilterControl)aControl;
            if (_Control._TemplateLabel != null)
            {
                _Control._Panel.Children.Remove(_Control._TemplateLabel);
                _Control._TemplateLabel = null;
            }
            if (_Control.FilterTemplate != null)
            {
                _Control._TemplateLabel = _Control.CreateLabel(_Control.FilterTemplateContext, () =>
                {
                    _Control.FilterTemplate = null;
                    _Control.FilterTemplateCloseEvent?.Invoke(_Control, new RoutedEventArgs());
                });
                _Control._Panel.Children.Insert(0, _Control._TemplateLabel);
            }
            _Control.UpdateClearButton();
        }

        /// <summary>
        /// 生成一个带关闭按钮的标签
        /// </summary>
        private FrameworkElement CreateLabel(string aText, System.Action aClose)
        {
            Button _Close = new Button { Content = "×", Padding = new Thickness(4, 0, 4, 0), Margin = new Thickness(4, 0, 0, 0), BorderThickness = new Thickness(0) };
            _Close.Click += (aSender, e) => aClose();
            StackPanel _Content = new StackPanel { Orientation = Orientation.Horizontal };
            _Content.Children.Add(new TextBlock { Text = aText, VerticalAlignment = VerticalAlignment.Center });
            _Content.Children.Add(_Close);
            return new Border
            {
                Child = _Content,
                Margin = new Thickness(2),
                Padding = new Thickness(4, 1, 1, 1),
                BorderThickness = new Thickness(1),
                BorderBrush = System.Windows.Media.Brushes.LightGray
            };
        }

        /// <summary>
        /// 有可见条件时才显示清空按钮
        /// </summary>
        private void UpdateClearButton()
        {
            bool _Any = _TemplateLabel != null || _HeaderLabels.Values.Any(aLabel => aLabel.Visibility == Visibility.Visible);
            _ClearButton.Visibility = _Any ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion
    }
}
