using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pro.Common.ExAttachedProperty
{
    /// <summary>
    /// 窗口附加属性
    /// </summary>
    public static class ExWindow
    {
        #region 蒙版
        /// <summary>
        /// 是否在窗口内容上显示半透明蒙版
        /// </summary>
        public static readonly DependencyProperty IsBackgroundProperty =
            DependencyProperty.RegisterAttached("IsBackground", typeof(bool), typeof(ExWindow), new PropertyMetadata(false, OnIsBackgroundChanged));

        public static bool GetIsBackground(DependencyObject aWindow)
        {
            return (bool)aWindow.GetValue(IsBackgroundProperty);
        }

        public static void SetIsBackground(DependencyObject aWindow, bool aValue)
        {
            aWindow.SetValue(IsBackgroundProperty, aValue);
        }

        /// <summary>
        /// 加上或去掉蒙版
        /// </summary>
        private static void OnIsBackgroundChanged(DependencyObject aWindow, DependencyPropertyChangedEventArgs e)
        {
            Window _Window = aWindow as Window;
            UIElement _Content = _Window == null ? null : _Window.Content as UIElement;
            AdornerLayer _Layer = _Content == null ? null : AdornerLayer.GetAdornerLayer(_Content);
            if (_Layer == null)
            {
                return;
            }
            Adorner[] _Adorners = _Layer.GetAdorners(_Content);
            if (_Adorners != null)
            {
                foreach (Adorner _Item in _Adorners)
                {
                    if (_Item is MaskAdorner)
                    {
                        _Layer.Remove(_Item);
                    }
                }
            }
            if ((bool)e.NewValue)
            {
                _Layer.Add(new MaskAdorner(_Content));
            }
        }

        /// <summary>
        /// 蒙版
        /// </summary>
        private class MaskAdorner : Adorner
        {
            public MaskAdorner(UIElement aElement) : base(aElement)
            {
            }

            protected override void OnRender(DrawingContext aContext)
            {
                aContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)), null, new Rect(AdornedElement.RenderSize));
            }
        }
        #endregion
    }
}
