using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Pro.ExControls.Controls
{
    /// <summary>
    /// 下拉按钮：点击显示 Text 的按钮，弹出其内容（一组按钮）
    /// </summary>
    public class ButtonBox : ContentControl
    {
        #region 变量
        /// <summary>
        /// 弹出层
        /// </summary>
        private Popup _Popup;
        #endregion

        #region 属性
        /// <summary>
        /// 按钮文本
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ButtonBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 按钮文本
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        #region 方法
        static ButtonBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonBox), new FrameworkPropertyMetadata(typeof(ButtonBox)));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ButtonBox()
        {
            // A click on any button of the drop-down closes it.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((aSender, e) =>
            {
                if (_Popup != null && !(e.OriginalSource is ToggleButton))
                {
                    _Popup.IsOpen = false;
                }
            }));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _Popup = GetTemplateChild("PART_Popup") as Popup;
            ToggleButton _Toggle = GetTemplateChild("PART_Toggle") as ToggleButton;
            if (_Popup != null && _Toggle != null)
            {
                // While the drop-down is open the toggle takes no clicks, so the click that closes
                // the drop-down does not open it again at once.
                _Popup.Opened += (aSender, e) => _Toggle.IsHitTestVisible = false;
                _Popup.Closed += (aSender, e) => _Toggle.IsHitTestVisible = true;
            }
        }
        #endregion
    }
}
