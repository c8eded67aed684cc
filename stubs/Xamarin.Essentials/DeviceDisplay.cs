// Stands in for Xamarin.Essentials DeviceDisplay: a phone-sized display (1080 x 2400 pixels at density 2.625), held upright until the phone stand-in turns it.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; private set; } = new DisplayInfo(1080, 2.625, DisplayOrientation.Portrait);

        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

        /// <summary>Turns the display between portrait and landscape (the phone stand-in's rotate) and tells the change.</summary>
        public static void Turn()
        {
            var landscape = MainDisplayInfo.Orientation == DisplayOrientation.Portrait;
            MainDisplayInfo = new DisplayInfo(landscape ? 2400 : 1080, MainDisplayInfo.Density, landscape ? DisplayOrientation.Landscape : DisplayOrientation.Portrait);
            MainDisplayInfoChanged?.Invoke(null, new DisplayInfoChangedEventArgs(MainDisplayInfo));
        }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double density, DisplayOrientation orientation)
        {
            Width = width;
            Density = density;
            Orientation = orientation;
        }

        public double Width { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
        public DisplayInfoChangedEventArgs(DisplayInfo displayInfo) => DisplayInfo = displayInfo;

        public DisplayInfo DisplayInfo { get; }
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }
}
