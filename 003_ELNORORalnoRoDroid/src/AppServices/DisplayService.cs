/*
 * Classifies the current screen as small, middle or large. It converts the pixel size to
 * density-independent pixels and compares both axes against fixed thresholds. Any failure reading
 * the activity's metrics yields Unknown.
 */
using Android.Content;
using Android.Util;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Models;
using Plugin.CurrentActivity;

namespace ELNORO.RalnoRo.Droid.AppServices
{
    public class DisplayService : IDisplay
    {
        public ResolutionType Resolution()
        {
            try
            {
                var metrics =
                    CrossCurrentActivity.Current.Activity.Resources.DisplayMetrics;

                int dp_x = ConvertPixelsToDp(metrics.WidthPixels);
                int dp_y = ConvertPixelsToDp(metrics.HeightPixels);


                // Either axis below a threshold decides the class. For example, 1080x1920 pixels
                // at density 3 is 360x640 dp, which is Middle because 360 < 720.
                if (dp_x < 320 || dp_y < 470)
                {
                    return ResolutionType.Small;
                }

                if (dp_x < 720 || dp_y < 960)
                {
                    return ResolutionType.Middle;
                }
                return ResolutionType.Large;
            }
            catch
            {
                return ResolutionType.Unknown;
            }
        }

        private static int ConvertPixelsToDp(float pixelValue)
        {
            return (int)(pixelValue / CrossCurrentActivity.Current.Activity.Resources.DisplayMetrics.Density);
        }
    }
}
