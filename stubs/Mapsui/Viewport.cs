// Stands in for Mapsui 2.x's Viewport: the part of the map a view shows; every change is told.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Mapsui.Geometries;
using Mapsui.Providers;

namespace Mapsui
{
    /// <summary>
    /// Width and Height are in pixels, Resolution in map units per pixel.
    /// </summary>
    public class Viewport : IViewport
    {
        private Point _center = new Point(0, 0);
        private double _resolution;
        private double _width;
        private double _height;

        public event PropertyChangedEventHandler ViewportChanged;

        public Point Center { get => _center; set => Set(ref _center, value); }

        public double Resolution { get => _resolution; set => Set(ref _resolution, value); }

        public double Width { get => _width; set => Set(ref _width, value); }

        public double Height { get => _height; set => Set(ref _height, value); }

        public BoundingBox Extent
        {
            get
            {
                var halfWidth = Width * Resolution / 2;
                var halfHeight = Height * Resolution / 2;
                return new BoundingBox(new Point(Center.X - halfWidth, Center.Y - halfHeight),
                                       new Point(Center.X + halfWidth, Center.Y + halfHeight));
            }
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            ViewportChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
