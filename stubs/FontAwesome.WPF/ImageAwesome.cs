// Stand-in for FontAwesome.WPF's ImageAwesome: draws the one icon the callers use (Spinner) as a ring of dots and
// turns it while Spin is set.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    /// <summary>
    /// 图标
    /// </summary>
    public enum FontAwesomeIcon
    {
        None,
        Spinner
    }

    /// <summary>
    /// 图标控件（只画 Spinner）
    /// </summary>
    public class ImageAwesome : FrameworkElement
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(FontAwesomeIcon), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(FontAwesomeIcon.None, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SpinProperty = DependencyProperty.Register("Spin", typeof(bool), typeof(ImageAwesome),
            new PropertyMetadata(false, OnSpinChanged));

        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.AffectsRender));

        public FontAwesomeIcon Icon { get { return (FontAwesomeIcon)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }

        public bool Spin { get { return (bool)GetValue(SpinProperty); } set { SetValue(SpinProperty, value); } }

        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }

        public ImageAwesome()
        {
            this.RenderTransformOrigin = new Point(0.5, 0.5);
            this.RenderTransform = new RotateTransform();
        }

        private static void OnSpinChanged(DependencyObject aSender, DependencyPropertyChangedEventArgs aArgs)
        {
            ImageAwesome _Image = (ImageAwesome)aSender;
            RotateTransform _Rotate = (RotateTransform)_Image.RenderTransform;
            DoubleAnimation _Animation = (bool)aArgs.NewValue
                ? new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever }
                : null;
            _Rotate.BeginAnimation(RotateTransform.AngleProperty, _Animation);
        }

        protected override void OnRender(DrawingContext aContext)
        {
            if (this.Icon != FontAwesomeIcon.Spinner) return;
            double _Size = Math.Min(this.ActualWidth, this.ActualHeight);
            Point _Centre = new Point(this.ActualWidth / 2, this.ActualHeight / 2);
            double _Dot = _Size / 10;
            for (int _I = 0; _I < 8; _I++)
            {
                double _Angle = _I * Math.PI / 4;
                Point _At = new Point(_Centre.X + Math.Cos(_Angle) * (_Size / 2 - _Dot), _Centre.Y + Math.Sin(_Angle) * (_Size / 2 - _Dot));
                aContext.DrawEllipse(this.Foreground, null, _At, _Dot, _Dot);
            }
        }
    }
}
