// Stands in for the Android platform (Mono.Android): the log and the screen's metrics (those of Forms' phone screen, 1080 x 2400 pixels at 2.75 pixels a unit).
using System;

namespace Android.Util
{
    /// <summary>The log goes to standard error, as logcat is apart from the screen.</summary>
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            Console.Error.WriteLine($"E/{tag}: {msg}");
            return 0;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 2400;

        public float Density { get; set; } = 2.75f;

        public DisplayMetricsDensity DensityDpi { get; set; } = (DisplayMetricsDensity)440;
    }

    public enum DisplayMetricsDensity
    {
    }
}
