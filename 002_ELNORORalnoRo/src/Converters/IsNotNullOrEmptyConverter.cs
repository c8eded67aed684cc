using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Converters
{
    /// <summary>
    /// True when a string or a list has content, so views show only when there is something in
    /// them.
    /// </summary>
    public class IsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string s ? !string.IsNullOrEmpty(s) : value is IEnumerable list ? list.Cast<object>().Any() : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
