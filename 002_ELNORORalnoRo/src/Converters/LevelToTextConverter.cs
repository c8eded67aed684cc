/*
 * Maps each storm warning level to a resource key and returns that key's text from the IResources
 * service resolved through FreshIOC at each call.
 */
using System;
using System.Globalization;
using ELNORO.RalnoRo.Interfaces;
using FENRATRA.Weather.Models;
using FreshMvvm;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Converters
{
    /// <summary>
    /// Gives the translated name of a storm warning level, as the warning level page lists them.
    /// </summary>
    public class LevelToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The strings are keys passed to IResources.GetString, not the shown text.
            var key = value switch
            {
                StormWarningLevel.prealert => "Stufe Vorwarnung",
                StormWarningLevel.slight => "Stufe 1",
                StormWarningLevel.moderate => "Stufe 2",
                StormWarningLevel.heavy => "Stufe 3",
                StormWarningLevel.extreme => "Stufe 4",
                _ => null
            };
            // Any other value, null included, gives an empty string without touching the
            // container.
            return key == null ? "" : FreshIOC.Container.Resolve<IResources>().GetString(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
