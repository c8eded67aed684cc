/*
 * Small extension helpers that convert Xamarin.Forms colors to hex strings, bulk-add to an
 * ObservableCollection and deep-copy lists of cloneable items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Classes
{
    public static class Extensions
    {
        public static string ToHexString(this Color color)
        {
            // Channels are 0–1 doubles that are scaled and truncated, so R = 0.5 gives 127,
            // written "7F"; alpha is left out of the result.
            var red = (int)(color.R * 255);
            var green = (int)(color.G * 255);
            var blue = (int)(color.B * 255);
            return $"#{red:X2}{green:X2}{blue:X2}";
        }

        public static Color AddAlphaChannel(this Color color, int alpha)
        {
            var red = (int)(color.R * 255);
            var green = (int)(color.G * 255);
            var blue = (int)(color.B * 255);
            return Color.FromHex($"#{alpha:X2}{red:X2}{green:X2}{blue:X2}");
        }
        
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            // Items are added one at a time, so observers see one change notification per item.
            items.ToList().ForEach(collection.Add);
        }
        
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            try
            {
                return listToClone.Select(item => (T)item.Clone()).ToList();
            }
            catch (Exception)
            {
                // Any failing Clone or cast yields null rather than a partial list.
                return null;
            }
        }
    }
}
