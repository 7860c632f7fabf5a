using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Editor.Application.CustomControls
{
    /// <summary>
    /// true 显示，否则折叠（Themes/center.xaml 的 BoolToVisibleConverter）
    /// </summary>
    public class BoolToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }

    /// <summary>
    /// 有值显示，空则隐藏
    /// </summary>
    public class ObjectToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// 标志枚举含参数所名的标志时显示
    /// </summary>
    public class EnumFlagsToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Enum _Value = value as Enum;
            object _Flag;
            return _Value != null && parameter != null && Enum.TryParse(_Value.GetType(), parameter.ToString(), out _Flag) && _Value.HasFlag((Enum)_Flag)
                ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// 日期与“年-月-日”文字互转（计划的开始、截止时间）
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime _Date;
            return DateTime.TryParse(value as string, out _Date) ? _Date : Binding.DoNothing;
        }
    }

    /// <summary>
    /// 时间显示为“年-月-日 时:分:秒”
    /// </summary>
    public class TimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// 表格滚动条的最大值与可见量由 DataGridHelper 按行数设置，此绑定不改它们
    /// </summary>
    public class ScrollBarPropConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// 表格公用的设置（Themes/center.xaml 的 MainConfig）；列设置由各页的列设置按钮的 Click 打开，命令为空
    /// </summary>
    public class CenterMainConfig
    {
        public ICommand ShowColumnConfigCommand { get; set; }
    }
}
