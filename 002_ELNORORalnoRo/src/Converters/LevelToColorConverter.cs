/*
 * Maps each storm warning level to a colour key and looks it up in Application.Current.Resources,
 * so the key strings must match keys held there.
 */
using System;
using System.Globalization;
using FENRATRA.Weather.Models;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Converters
{
    /// <summary>
    /// Gives the theme colour of a storm warning level.
    /// </summary>
    public class LevelToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = value switch
            {
                StormWarningLevel.prealert => "StormWarningLevelPrealertColor",
                StormWarningLevel.slight => "StormWarningLevelSlightColor",
                StormWarningLevel.moderate => "StormWarningLevelModerateColor",
                StormWarningLevel.heavy => "StormWarningLevelHeavyColor",
                StormWarningLevel.extreme => "StormWarningLevelExtremeColor",
                _ => null
            };
            // Any other value, null included, gives Transparent, so a row without a level shows no
            // colour.
            return key == null ? Color.Transparent : Application.Current.Resources[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
