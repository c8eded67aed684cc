// Stands in for Mapsui.UI.Forms' MapView: a plain view holding its map; given a size, it shows the map's home and has the layers fetch.
using System;
using System.Collections;
using System.Collections.Specialized;
using Mapsui.Layers;
using Xamarin.Forms;
using Point = Mapsui.Geometries.Point;

namespace Mapsui.UI.Forms
{
    /// <summary>
    /// A view that draws nothing and only keeps a Viewport: its first size with both sides positive
    /// raises ViewportInitialized and runs Map.Home, and each later such size, new map or added
    /// layer makes the layers fetch for the extent shown.
    /// </summary>
    public class MapView : View
    {
        public static readonly BindableProperty MapProperty = BindableProperty.Create(nameof(Map), typeof(Map), typeof(MapView),
            propertyChanged: (view, oldMap, newMap) => ((MapView)view).OnMapChanged((Map)oldMap, (Map)newMap));

        public static readonly BindableProperty IsMyLocationButtonVisibleProperty
            = BindableProperty.Create(nameof(IsMyLocationButtonVisible), typeof(bool), typeof(MapView), true);

        public static readonly BindableProperty IsNorthingButtonVisibleProperty
            = BindableProperty.Create(nameof(IsNorthingButtonVisible), typeof(bool), typeof(MapView), true);

        public static readonly BindableProperty IsZoomButtonVisibleProperty
            = BindableProperty.Create(nameof(IsZoomButtonVisible), typeof(bool), typeof(MapView), true);

        public static readonly BindableProperty RotationLockProperty
            = BindableProperty.Create(nameof(RotationLock), typeof(bool), typeof(MapView), false);

        private bool _initialized;

        public Map Map
        {
            get => (Map)GetValue(MapProperty);
            set => SetValue(MapProperty, value);
        }

        public bool IsMyLocationButtonVisible
        {
            get => (bool)GetValue(IsMyLocationButtonVisibleProperty);
            set => SetValue(IsMyLocationButtonVisibleProperty, value);
        }

        public bool IsNorthingButtonVisible
        {
            get => (bool)GetValue(IsNorthingButtonVisibleProperty);
            set => SetValue(IsNorthingButtonVisibleProperty, value);
        }

        public bool IsZoomButtonVisible
        {
            get => (bool)GetValue(IsZoomButtonVisibleProperty);
            set => SetValue(IsZoomButtonVisibleProperty, value);
        }

        public bool RotationLock
        {
            get => (bool)GetValue(RotationLockProperty);
            set => SetValue(RotationLockProperty, value);
        }

        public Viewport Viewport { get; } = new Viewport();

        public event EventHandler ViewportInitialized;

        /// <summary>
        /// The first size initializes the viewport; then the map goes to its home and every
        /// layer fetches for the extent shown.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width <= 0 || height <= 0)
                return;
            Viewport.Width = width;
            Viewport.Height = height;
            if (!_initialized)
            {
                _initialized = true;
                ViewportInitialized?.Invoke(this, EventArgs.Empty);
                Map?.Home?.Invoke(new Navigator(Viewport));
            }
            RefreshData(Map?.Layers);
        }

        private void OnMapChanged(Map oldMap, Map map)
        {
            if (oldMap != null)
                oldMap.Layers.CollectionChanged -= OnLayersChanged;
            if (map == null)
                return;
            map.Layers.CollectionChanged += OnLayersChanged;
            if (!_initialized)
                return;
            map.Home?.Invoke(new Navigator(Viewport));
            RefreshData(map.Layers);
        }

        // A layer added to a shown map fetches at once.
        private void OnLayersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_initialized)
                RefreshData(e.NewItems);
        }

        private void RefreshData(IEnumerable layers)
        {
            if (layers == null)
                return;
            foreach (ILayer layer in layers)
                layer.RefreshData(Viewport.Extent, Viewport.Resolution, ChangeType.Discrete);
        }

        private class Navigator : INavigator
        {
            private readonly Viewport _viewport;

            public Navigator(Viewport viewport)
            {
                _viewport = viewport;
            }

            /// <summary>
            /// Jumps at once and ignores duration, where Mapsui animates the move over that many
            /// milliseconds.
            /// </summary>
            public void NavigateTo(Point center, double resolution, long duration = 0)
            {
                _viewport.Center = center;
                _viewport.Resolution = resolution;
            }
        }
    }
}
