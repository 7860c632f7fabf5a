using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pro.ExControls.Controls
{
    /// <summary>
    /// 多行搜索框：每行一个搜索词，回车搜索，Shift+回车换行
    /// </summary>
    public class MultTextBox : TextBox
    {
        #region 属性
        /// <summary>
        /// 是否精确搜索
        /// </summary>
        public static readonly DependencyProperty IsExactProperty =
            DependencyProperty.Register("IsExact", typeof(bool), typeof(MultTextBox), new PropertyMetadata(false));

        /// <summary>
        /// 是否精确搜索
        /// </summary>
        public bool IsExact
        {
            get { return (bool)GetValue(IsExactProperty); }
            set { SetValue(IsExactProperty, value); }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 搜索事件
        /// </summary>
        public static readonly RoutedEvent SearchEvent =
            EventManager.RegisterRoutedEvent("Search", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MultTextBox));

        /// <summary>
        /// 搜索事件
        /// </summary>
        public event RoutedEventHandler Search
        {
            add { AddHandler(SearchEvent, value); }
            remove { RemoveHandler(SearchEvent, value); }
        }
        #endregion

        #region 方法
        static MultTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultTextBox), new FrameworkPropertyMetadata(typeof(MultTextBox)));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MultTextBox()
        {
            AcceptsReturn = true;
        }

        /// <summary>
        /// 取得各行搜索词（去掉首尾空白和空行）
        /// </summary>
        public List<string> GetLines()
        {
            return (Text ?? string.Empty)
                .Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                .Select(aLine => aLine.Trim())
                .Where(aLine => aLine.Length > 0)
                .ToList();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(SearchEvent, this));
                return;
            }
            base.OnPreviewKeyDown(e);
        }
        #endregion
    }
}
