// Stands in for Mapsui 2.x's Mapsui.Providers: features and the providers a layer asks for them.
using System.Collections.Generic;
using System.Linq;
using Mapsui.Geometries;

namespace Mapsui.Providers
{
    public interface IFeature
    {
        IGeometry Geometry { get; set; }
    }

    public class Feature : IFeature
    {
        public IGeometry Geometry { get; set; }
    }

    public class Features : List<IFeature>
    {
        public IFeature New() => new Feature();
    }

    public interface IProvider
    {
        string CRS { get; set; }

        IEnumerable<IFeature> GetFeaturesInView(BoundingBox box, double resolution);

        BoundingBox GetExtents();
    }

    public interface IProjectingProvider : IProvider
    {
        bool? IsCrsSupported(string crs);
    }

    /// <summary>
    /// What a provider needs to know of the view: its size in pixels and the box it shows.
    /// Declared beside the providers, where the app's provider finds it.
    /// </summary>
    public interface IViewport
    {
        double Width { get; }

        double Height { get; }

        BoundingBox Extent { get; }
    }

    /// <summary>
    /// Features kept in memory; points outside the box asked for are left out.
    /// </summary>
    public class MemoryProvider : IProvider
    {
        private readonly List<IFeature> _features;

        public MemoryProvider(IEnumerable<IFeature> features)
        {
            _features = features.ToList();
        }

        public string CRS { get; set; }

        public IEnumerable<IFeature> GetFeaturesInView(BoundingBox box, double resolution)
        {
            return _features.Where(f => !(f.Geometry is Point p)
                                        || p.X >= box.Left && p.X <= box.Right && p.Y >= box.Bottom && p.Y <= box.Top).ToList();
        }

        public BoundingBox GetExtents()
        {
            var points = _features.Select(f => f.Geometry).OfType<Point>().ToList();
            if (points.Count == 0)
                return null;
            return new BoundingBox(new Point(points.Min(p => p.X), points.Min(p => p.Y)),
                                   new Point(points.Max(p => p.X), points.Max(p => p.Y)));
        }
    }
}
