/*
 * Serves a weather overlay to a Mapsui map as a single raster that covers the requested view.
 * GetFeaturesInView turns the box and resolution into a viewport. GetOverlay then builds the
 * request URL from the selected map entry and fetches the image through GetLayerImage, which
 * caches bytes per layer index. The cache belongs to one extent and pixel size at a time and is
 * dropped when the view changes. Every fetch is padded to at least 300 ms, and OverlayLoaded is
 * raised after each attempt, whether it succeeds or fails.
 */
using ELNORO.RalnoRo.Models.Maps;
using Mapsui.Geometries;
using Mapsui.Providers;
using Mapsui.Styles;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Globalization;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using BruTile;
using System.IO;
using System.Linq;

namespace ELNORO.RalnoRo.Classes
{
    public class KachelmannLayerProvider : IProjectingProvider
    {
        /// <summary>
        /// Shared by all instances and created on the first uncached fetch, with a Basic
        /// authorization header built from the settings user and password.
        /// </summary>
        private static HttpClient _httpClient;
        private List<MapData> _mapDataList;
        private int _mapDataIndex;
        private List<CashData> _layerData;
        private string _layerView;

        public event EventHandler OverlayLoaded;

        public string CRS { get; set; }

        /// <summary>
        /// Write-only; picks the entry of the map data list that the next GetOverlay call fetches.
        /// An index outside the list makes GetOverlay return false.
        /// </summary>
        public int MapDataIndex
        {
            set => _mapDataIndex = value;
        }

        public KachelmannLayerProvider(List<MapData> mapDataList)
        {
            _mapDataList = mapDataList;
            MapDataIndex = 0;
            _layerData = new List<CashData>();
        }

        public IEnumerable<IFeature> GetFeaturesInView(BoundingBox box, double resolution)
        {
            var features = new Features();

            // Pixel size is map units divided by resolution: a box 20000 wide at resolution 20
            // gives a viewport 1000 pixels wide.
            var viewPort = new Mapsui.Viewport()
            {
                Resolution = resolution,
                Center = box.Centroid,
                Width = box.Width / resolution,
                Height = box.Height / resolution
            };

            IRaster raster = null;
            if (GetOverlay(viewPort, ref raster))
            {
                var feature = features.New();
                feature.Geometry = raster;
                features.Add(feature);
            }
            // When the overlay fails the collection is returned empty, so no raster is drawn.
            return features;
        }

        public void ClearCache()
        {
            _layerData = new List<CashData>();
        }

        public BoundingBox GetExtents()
        {
            return null;
        }

        public bool? IsCrsSupported(string crs)
        {
            return null;
        }

        byte[] GetLayerImage(string url, int index)
        {
            var sw = Stopwatch.StartNew();

            byte[] buff = null;
            // The cache is keyed by layer index and holds the images of one extent and size;
            // GetOverlay clears it when either changes.
            var cache = _layerData.FirstOrDefault(d => d.Index == index);
            if (cache == null)
            {
                if (_httpClient == null)
                {
                    _httpClient = new HttpClient();
                    var credentials = Encoding.ASCII.GetBytes(Settings.KachelmannServiceUser + ":" + Settings.KachelmannServicePassword);
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(credentials));
                }
                // Blocks until the request completes. A failed status leaves buff null and caches
                // nothing, so the next call for this index tries again.
                var response = _httpClient.GetAsync(url).Result;
                using (response)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (Stream data = response.Content.ReadAsStreamAsync().Result)
                        {
                            buff = Utilities.ReadFully(data);
                            _layerData.Add(new CashData(index, buff));
                        }
                    }
                }
            }
            else
            {
                buff = cache.Data;
            }

            sw.Stop();
            // Pads the call to at least 300 ms: a cache hit taking 20 ms waits another 280 ms,
            // while a 450 ms download waits nothing.
            var remainingTime = 300 - sw.ElapsedMilliseconds;
            if (remainingTime > 0)
                Task.Delay((int)remainingTime).Wait();
            return buff;
        }

        /// <summary>
        /// Fills the six placeholders with west longitude, south latitude, east longitude, north
        /// latitude, width and height, after converting the corners from spherical Mercator to
        /// degrees. Invariant culture keeps a dot as the decimal separator, and Convert.ToInt32
        /// rounds the sizes, so 799.6 becomes 800.
        /// </summary>
        string GetRequestUrl(string url, IViewport viewport)
        {
            var width = Convert.ToInt32(viewport.Width);
            var height = Convert.ToInt32(viewport.Height);
            var upperLeft = Mapsui.Projection.SphericalMercator.ToLonLat(viewport.Extent.Left, viewport.Extent.Top);
            var lowerRight = Mapsui.Projection.SphericalMercator.ToLonLat(viewport.Extent.Right, viewport.Extent.Bottom);

            return string.Format(url,
                upperLeft.X.ToString(CultureInfo.InvariantCulture),
                lowerRight.Y.ToString(CultureInfo.InvariantCulture),
                lowerRight.X.ToString(CultureInfo.InvariantCulture),
                upperLeft.Y.ToString(CultureInfo.InvariantCulture),
                width,
                height);
        }

        bool GetOverlay(IViewport viewport, ref IRaster raster)
        {
            try
            {
                // Panning or zooming asks for another extent or size, which no cached image shows.
                var view = GetRequestUrl("{0},{1},{2},{3},{4}x{5}", viewport);
                if (view != _layerView)
                {
                    ClearCache();
                    _layerView = view;
                }
                // Read once, so the image is cached under the frame it was fetched for.
                var index = _mapDataIndex;
                var data = _mapDataList[index];
                var kachelmannImageBytes = GetLayerImage(GetRequestUrl(data.FlatUrl, viewport), index);
                // A null buffer from a failed download throws here and lands in the catch, which
                // reports false.
                raster = new Raster(new MemoryStream(kachelmannImageBytes), viewport.Extent);
                OverlayLoaded?.Invoke(this, EventArgs.Empty);
                return true;
            }
            catch (Exception)
            {
                OverlayLoaded?.Invoke(this, EventArgs.Empty);
                return false;
            }
        }
    }
}
