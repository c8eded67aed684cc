using System;
using System.Globalization;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Converters
{
    /// <summary>
    /// Gives the theme colour named by SelectedKey for a selected segment and by NormalKey for the
    /// others.
    /// </summary>
    public class SelectedToColorConverter : IValueConverter
    {
        public string SelectedKey { get; set; }
        public string NormalKey { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Application.Current.Resources[value is bool selected && selected ? SelectedKey : NormalKey];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
