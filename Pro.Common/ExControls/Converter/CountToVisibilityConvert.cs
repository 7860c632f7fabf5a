/*
 * Binding converter that makes an element visible only when a boxed int or long is above zero.
 * Every other input collapses it.
 */
using System.Windows.Data;
using System;
using System.Windows;

namespace Pro.ExControls.Converter
{
    public class CountToVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // The check is on the exact type, so short, double or a numeric string all fall
                // through to Collapsed.
                if (value.GetType() == typeof(long) || value.GetType() == typeof(int))
                {
                    // For example, 3 gives Visible, while 0 or -1 gives Collapsed.
                    if (long.Parse(value.ToString()) > 0)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported and always throws.
            throw new Exception();
        }
    }
}
