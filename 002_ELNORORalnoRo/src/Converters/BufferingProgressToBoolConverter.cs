using System;
using System.Globalization;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Converters
{
    /// <summary>
    /// True while the video is buffering, that is while the progress is between 0 and 1.
    /// </summary>
    public class BufferingProgressToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is float progress && progress > 0 && progress < 1;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
