/*
 * Binding converter that shows only the date part of a DateTime as year-month-day. Any other value
 * shows as an empty string, and converting back throws.
 */
using System;
using System.Windows.Data;

namespace Pro.ExControls.Converter
{
    /// <summary>
    /// 日期显示的 转换
    /// </summary>
    public class DateTimeFormateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ss = "";
            if (value != null && value.GetType() == typeof(DateTime))
            {
                // The time of day is dropped from the displayed text.
                ss = ((DateTime)value).ToString("yyyy-MM-dd");
            }
            return ss;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
