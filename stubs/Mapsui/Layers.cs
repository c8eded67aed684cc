// Stands in for Mapsui 2.x's Mapsui.Layers: layers keep what they are given and ask their provider for features when the view asks.
using System.Collections.Generic;
using System.Threading.Tasks;
using Mapsui.Geometries;
using Mapsui.Providers;
using Mapsui.Styles;

namespace Mapsui.Layers
{
    public interface ILayer
    {
        void RefreshData(BoundingBox extent, double resolution, ChangeType changeType);
    }

    public class Layer : ILayer
    {
        public string Name { get; set; }

        public string CRS { get; set; }

        public double Opacity { get; set; } = 1;

        public bool IsMapInfoLayer { get; set; }

        public IProvider DataSource { get; set; }

        public IStyle Style { get; set; }

        /// <summary>
        /// What the provider gave for the extent last asked about.
        /// </summary>
        public IEnumerable<IFeature> Features { get; private set; }

        public virtual void RefreshData(BoundingBox extent, double resolution, ChangeType changeType)
        {
            Features = DataSource?.GetFeaturesInView(extent, resolution);
        }
    }

    public class MemoryLayer : Layer
    {
    }

    /// <summary>
    /// Fetches in the background, as its provider may wait on the network; one fetch at a time,
    /// a refresh asked for meanwhile runs after it.
    /// </summary>
    public class ImageLayer : Layer
    {
        private Task _fetch = Task.CompletedTask;

        public ImageLayer(string layerName)
        {
            Name = layerName;
        }

        public override void RefreshData(BoundingBox extent, double resolution, ChangeType changeType)
        {
            lock (this)
                _fetch = _fetch.ContinueWith(_ => base.RefreshData(extent, resolution, changeType));
        }
    }

    /// <summary>
    /// A layer of map tiles; it draws nothing here and only tells its zoom levels.
    /// </summary>
    public class TileLayer : Layer
    {
        /// <summary>
        /// Map units per pixel, from zoom level 0 on.
        /// </summary>
        public IReadOnlyList<double> Resolutions { get; set; }
    }
}
