// Stands in for Mapsui 2.x's Mapsui.Geometries: points, boxes and rasters in map units.
using System;
using System.IO;

namespace Mapsui.Geometries
{
    public interface IGeometry
    {
    }

    public class Point : IGeometry
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>
    /// Spanned by any two opposite corners; Top is the larger Y.
    /// </summary>
    public class BoundingBox
    {
        public BoundingBox(Point corner, Point oppositeCorner)
        {
            Left = Math.Min(corner.X, oppositeCorner.X);
            Right = Math.Max(corner.X, oppositeCorner.X);
            Bottom = Math.Min(corner.Y, oppositeCorner.Y);
            Top = Math.Max(corner.Y, oppositeCorner.Y);
        }

        public double Left { get; }

        public double Right { get; }

        public double Bottom { get; }

        public double Top { get; }

        public double Width => Right - Left;

        public double Height => Top - Bottom;

        public Point Centroid => new Point((Left + Right) / 2, (Bottom + Top) / 2);
    }

    public interface IRaster : IGeometry
    {
    }

    /// <summary>
    /// An image (its encoded bytes) covering a box.
    /// </summary>
    public class Raster : IRaster
    {
        public Raster(MemoryStream data, BoundingBox box)
        {
            Data = data;
            BoundingBox = box;
        }

        public MemoryStream Data { get; }

        public BoundingBox BoundingBox { get; }
    }
}
