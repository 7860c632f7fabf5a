using System.Windows;

namespace Pro.ExControls.Windows
{
    /// <summary>
    /// 弹出窗口基类
    /// </summary>
    public class PopupWindow : Window
    {
        #region 属性
        /// <summary>
        /// 提示内容
        /// </summary>
        public static readonly DependencyProperty DescProperty =
            DependencyProperty.Register("Desc", typeof(string), typeof(PopupWindow), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 提示内容
        /// </summary>
        public string Desc
        {
            get { return (string)GetValue(DescProperty); }
            set { SetValue(DescProperty, value); }
        }

        /// <summary>
        /// 按钮类型
        /// </summary>
        public static readonly DependencyProperty ButtonTypeProperty =
            DependencyProperty.Register("ButtonType", typeof(MessageBoxButton), typeof(PopupWindow), new PropertyMetadata(MessageBoxButton.OK));

        /// <summary>
        /// 按钮类型
        /// </summary>
        public MessageBoxButton ButtonType
        {
            get { return (MessageBoxButton)GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty, value); }
        }
        #endregion
    }
}
