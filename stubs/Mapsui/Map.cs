// Stands in for Mapsui 2.x's Map: it holds its layers and settings; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.UI;

namespace Mapsui
{
    public class Map
    {
        public MinimalTransformation Transformation { get; set; }

        public string CRS { get; set; }

        public bool RotationLock { get; set; }

        public ObservableCollection<ILayer> Layers { get; } = new ObservableCollection<ILayer>();

        /// <summary>
        /// Called by the view with its navigator once it knows its size.
        /// </summary>
        public Action<INavigator> Home { get; set; }

        public ViewportLimiterKeepWithin Limiter { get; set; }

        /// <summary>
        /// The zoom levels of the first tile layer.
        /// </summary>
        public IReadOnlyList<double> Resolutions => Layers.OfType<TileLayer>().FirstOrDefault()?.Resolutions ?? new List<double>();
    }

    public class ViewportLimiterKeepWithin
    {
        public BoundingBox PanLimits { get; set; }

        public MinMax ZoomLimits { get; set; }
    }

    public class MinMax
    {
        public MinMax(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }

        public double Max { get; }
    }

    public enum ChangeType
    {
        Continuous,
        Discrete
    }
}
