/*
 * Binding converter that yields the day of the month, from 1 to 31, of a DateTime. Other input
 * gives a fixed 12, and converting back throws.
 */
using System;
using System.Windows.Data;

namespace Pro.ExControls.Converter
{
    public class DayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This value is returned for null or any non-DateTime input.
            int ss = 12;
            if (value != null && value.GetType() == typeof(DateTime))
            {
                ss = ((DateTime)value).Day;
            }
            return ss;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
