// Stands in for Mapsui 2.x's OpenStreetMap tile layer: no tiles are fetched, only its zoom levels are known.
using System;
using System.Linq;
using Mapsui.Layers;

namespace Mapsui.Utilities
{
    public static class OpenStreetMap
    {
        public static TileLayer CreateTileLayer(string userAgent)
        {
            // 256 pixel tiles over the whole mercator world, zoom levels 0 to 19.
            return new TileLayer
            {
                Name = "OpenStreetMap",
                Resolutions = Enumerable.Range(0, 20).Select(zoom => 2 * Math.PI * 6378137 / 256 / Math.Pow(2, zoom)).ToList()
            };
        }
    }
}
