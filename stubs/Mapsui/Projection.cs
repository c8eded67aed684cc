// Stands in for Mapsui 2.x's Mapsui.Projection: spherical mercator (EPSG:3857) from and to degrees.
using System;
using Mapsui.Geometries;

namespace Mapsui.Projection
{
    public static class SphericalMercator
    {
        private const double Radius = 6378137;
        private const double DegreesToRadians = Math.PI / 180;

        public static Point FromLonLat(double lon, double lat)
        {
            return new Point(lon * DegreesToRadians * Radius,
                             Math.Log(Math.Tan(Math.PI / 4 + lat * DegreesToRadians / 2)) * Radius);
        }

        public static Point ToLonLat(double x, double y)
        {
            return new Point(x / Radius / DegreesToRadians,
                             (2 * Math.Atan(Math.Exp(y / Radius)) - Math.PI / 2) / DegreesToRadians);
        }
    }

    /// <summary>
    /// Names the transformation between degrees and spherical mercator that the map uses.
    /// </summary>
    public class MinimalTransformation
    {
    }
}
