// Stands in for Xamarin.Essentials DeviceDisplay: a phone-sized display (1080 pixels wide at density 2.625) held upright; it never turns.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 2.625, DisplayOrientation.Portrait);

        // The display never changes, so no handler is ever called.
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged
        {
            add { }
            remove { }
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
        public DisplayInfo DisplayInfo { get; }
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }
}
