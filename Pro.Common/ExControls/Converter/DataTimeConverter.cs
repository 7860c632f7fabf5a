/*
 * Binding converter that shows a DateTime as date and seconds-precision time. Converting back
 * parses text and falls back to the current time.
 */
using System;
using System.Windows.Data;

namespace Pro.ExControls.Converter
{
    public class DataTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ss = "";
            // Anything that is not exactly a DateTime, including null, displays as an empty
            // string.
            if (value != null && value.GetType() == typeof(DateTime))
            {
                ss = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            }
            return ss;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The fallback is the moment of conversion, used for null, empty or unparsable text.
            DateTime ss = DateTime.Now;
            if (value != null)
            {
                if (!string.IsNullOrEmpty(value.ToString()))
                {
                    DateTime parsed;
                    // Parsing uses the thread's current culture, not the culture argument.
                    if (DateTime.TryParse(value.ToString(), out parsed))
                    {
                        ss = parsed;
                    }
                }
            }
            return ss;
        }
    }
}
