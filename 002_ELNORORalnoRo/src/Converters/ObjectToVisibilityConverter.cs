using System;
using System.Globalization;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Converters
{
    /// <summary>
    /// True when the value is set; the parameter "invert" turns that round.
    /// </summary>
    public class ObjectToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value != null) != "invert".Equals(parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
