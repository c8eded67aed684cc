/*
 * Shows an animated weather overlay for one map type on a Mapsui map centred on the forecast
 * location. Init builds the base map with its limits and asks the repository for frames. The
 * "MapDataUpdate" message stores the frames, and GetImage then loads the legend and moves
 * MapLayerIndex to 0. Each accepted change of MapLayerIndex goes to AddMapLayer, which points the
 * KachelmannLayerProvider at that frame, refreshes the ImageLayer and updates DateText and
 * Forecast. Playback is driven by the provider's OverlayLoaded event, and an index of -1 means no
 * frame is shown.
 */
using FENRATRA.Weather.Models;
using FENRATRA.Weather.Models.Maps;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Maps;
using ELNORO.RalnoRo.Pages.Maps;
using Mapsui;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.Providers;
using Mapsui.Rendering;
using Mapsui.Styles;
using Mapsui.UI;
using Mapsui.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using DateTime = System.DateTime;

namespace ELNORO.RalnoRo.PageModels.Maps
{
    public class MapPageModel : BasePageModel
    {
        private string _dateText;
        private Mapsui.Map _map;
        /// <summary>
        /// The index of the last frame, which is the frame count minus one. The constructor sets it
        /// to 1 before any data arrives.
        /// </summary>
        private double _maxLayerIndex;
        private ICommand _changeMapDateCommand;
        private ICommand _playTappedCommand;
        private ICommand _openDateListCommand;
        private ICommand _showLegendTappedCommand;
        private ICommand _refreshDataCommand;
        private byte[] _legend;
        /// <summary>
        /// The index of the frame on show. -1 marks the loading state set by Init and
        /// RefreshDataCommand.
        /// </summary>
        private double _mapLayerIndex;
        private bool _prevButtonEnabled;
        private bool _nextButtonEnabled;
        private ELNORO.RalnoRo.Models.Maps.Map _mapData;
        private bool _play;
        private bool _forecast;
        private KachelmannLayerProvider _layerProvider;
        private ImageLayer _layer;
        /// <summary>
        /// Comes from the "MapViewportChanged" message and gives the extent and resolution that
        /// AddMapLayer refreshes the overlay with.
        /// </summary>
        private Mapsui.Viewport _viewport;
        /// <summary>
        /// Tracks the MessagingCenter subscriptions so Messages does not subscribe twice.
        /// </summary>
        private bool _subscribed;
        private FENRATRA.Weather.Models.MapType _mapType;

        public string DateText
        {
            get => _dateText;
            set
            {
                if (string.Equals(_dateText, value, System.StringComparison.Ordinal)) return;
                _dateText = value;
                RaisePropertyChanged();
            }
        }

        public Mapsui.Map Map
        {
            get => _map;
            set
            {
                if (Equals(_map, value)) return;
                _map = value;
                RaisePropertyChanged();
            }
        }

        public double MaxLayerIndex
        {
            get => _maxLayerIndex;
            set
            {
                if (_maxLayerIndex == value) return;
                _maxLayerIndex = value;
                // The commands are cached, so these notifications give bindings the same command
                // objects again.
                RaisePropertyChanged(nameof(ChangeMapDateCommand));
                RaisePropertyChanged(nameof(PlayTappedCommand));

                RaisePropertyChanged();
            }
        }

        public byte[] Legend
        {
            get => _legend;
            set
            {
                if (Equals(_legend, value)) return;
                _legend = value;
                RaisePropertyChanged();
            }
        }

        public bool PrevButtonEnabled
        {
            get => _prevButtonEnabled;
            set
            {
                if (_prevButtonEnabled == value) return;
                _prevButtonEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool NextButtonEnabled
        {
            get => _nextButtonEnabled;
            set
            {
                if (_nextButtonEnabled == value) return;
                _nextButtonEnabled = value;
                RaisePropertyChanged();
            }
        }

        public bool Play
        {
            get => _play;
            set
            {
                if (_play == value) return;
                _play = value;
                RaisePropertyChanged(nameof(ChangeMapDateCommand));
                RaisePropertyChanged(nameof(PlayTappedCommand));
                RaisePropertyChanged(nameof(OpenDateListCommand));
                RaisePropertyChanged(nameof(ShowLegendTappedCommand));
                RaisePropertyChanged(nameof(RefreshDataCommand));
                RaisePropertyChanged();
            }
        }

        public bool Forecast
        {
            get => _forecast;
            set
            {
                if (_forecast == value) return;
                _forecast = value;
                RaisePropertyChanged();
            }
        }

        public double MapLayerIndex
        {
            get => _mapLayerIndex;
            set
            {
                // An index that the map data holds no frame for (any index before data has
                // arrived) is not taken; -1 always is.
                if (_mapLayerIndex == value || value >= (_mapData?.MapData?.Count ?? 0)) return;
                _mapLayerIndex = value;
                RaisePropertyChanged(nameof(ChangeMapDateCommand));
                RaisePropertyChanged(nameof(PlayTappedCommand));
                RaisePropertyChanged(nameof(OpenDateListCommand));
                RaisePropertyChanged();
                if (!(_mapLayerIndex >= 0)) return;
                // With 5 frames (MaxLayerIndex 4), index 4 gives Next false and Prev true, and
                // index 0 gives Next true and Prev false. A negative index returns above, before
                // the buttons or the overlay change, so callers set the buttons themselves.
                NextButtonEnabled = MapLayerIndex + 1 <= MaxLayerIndex;
                PrevButtonEnabled = MapLayerIndex - 1 >= 0;
                // Reaches AddMapLayer, which reads _mapData; the check above keeps a non-negative
                // index inside its frames.
                AddMapLayer();
            }
        }

        public ICommand ChangeMapDateCommand
        {
            get
            {
                return _changeMapDateCommand ??= new Command<string>(direction =>
                {
                    if (Play)
                    {
                        Play = false;
                    }
                    // "+" steps forward and any other value steps back. Both stop at the ends and
                    // do not wrap.
                    if (direction.Equals("+"))
                    {
                        if (MapLayerIndex + 1 <= MaxLayerIndex)
                            MapLayerIndex++;
                    }
                    else
                    {
                        if (MapLayerIndex - 1 >= 0)
                            MapLayerIndex--;
                    }
                });
            }
        }

        public ICommand PlayTappedCommand
        {
            get
            {
                return _playTappedCommand ??= new Command(() =>
                {
                    if (!Play)
                    {
                        // Starting play also steps one frame at once, wrapping to 0 after the last
                        // frame. That step reaches AddMapLayer, and the loaded overlay then keeps
                        // the chain going through OverlayLoaded. With MaxLayerIndex 4, play from
                        // index 4 starts at 0.
                        Play = true;
                        if (MapLayerIndex + 1 <= MaxLayerIndex)
                            MapLayerIndex++;
                        else
                            MapLayerIndex = 0;
                    }
                    else
                    {
                        Play = false;
                    }
                });
            }
        }

        public ICommand OpenDateListCommand
        {
            get
            {
                return _openDateListCommand ??= new Command(() =>
                {
                    if (Play)
                    {
                        Play = false;
                    }
                    // Without a frame shown yet there is no list to choose from.
                    if (MapLayerIndex < 0)
                        return;

                    // The current index travels with the Map object to the date list. The chosen
                    // MapData comes back through ReverseInit.
                    _mapData.Index = (int)MapLayerIndex;
                    CoreMethods.PushPageModel<MapDateListPageModel>(_mapData);
                });
            }
        }

        public ICommand ShowLegendTappedCommand
        {
            get
            {
                return _showLegendTappedCommand ??= new Command(() =>
                {
                    if (Play)
                    {
                        Play = false;
                    }
                    CoreMethods.PushPageModel<MapLegendPageModel>(_mapData);
                });
            }
        }

        public ICommand RefreshDataCommand
        {
            get
            {
                return _refreshDataCommand ??= new Command(() =>
                {
                    if (Play)
                    {
                        Play = false;
                    }
                    if (_mapType != FENRATRA.Weather.Models.MapType.InvalidMapType)
                    {
                        DateText = Lang.GetString("Wird geladen...");
                        Forecast = false;
                        // Returns the page to the state Init leaves it in. The new frames arrive
                        // through the MapDataUpdate handler.
                        MapLayerIndex = -1;
                        NextButtonEnabled = false;
                        PrevButtonEnabled = false;
                        Repository.WeatherMapData(_mapType);
                    }
                });
            }
        }

        public MapPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString("Karten");
            // Subscribing in the constructor means a reply to the request Init makes is received.
            MaxLayerIndex = 1;
            Messages(true);
        }

        protected override void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Messages(true) on an existing subscription would take the else branch and
            // unsubscribe, so it is only called when _subscribed is false.
            if (!_subscribed)
            {
                Messages(true);
            }
        }

        protected override void ViewIsDisappearing(object sender, System.EventArgs e)
        {
            // Play is stopped first because OverlayLoaded is not a MessagingCenter subscription
            // and would keep advancing frames.
            if (Play)
            {
                Play = false;
            }
            Messages(false);
            base.ViewIsDisappearing(sender, e);
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            MapLayerIndex = -1;
            DateText = Lang.GetString("Wird geladen...");
            NextButtonEnabled = false;
            PrevButtonEnabled = false;
            // Only a FENRATRA MapType starts loading. Any other initData leaves the page in its loading
            // state with no map.
            if (initData is FENRATRA.Weather.Models.MapType type)
            {
                _mapType = type;
                var forecast = Repository.GetForecast();
                if (forecast?.Value != null)
                {
                    var country = forecast.Value.CountryCode.ToLower();
                    // The base map uses spherical mercator (EPSG:3857), while the overlay layer
                    // built in AddMapLayer uses EPSG:4326.
                    Map = new Mapsui.Map()
                    {
                        Transformation = new MinimalTransformation(),
                        CRS = "EPSG:3857",
                        RotationLock = true
                    };
                    Map.Layers.Add(OpenStreetMap.CreateTileLayer("AgraWetter"));
                    Map.Layers.Add(CreatePointLayer(forecast.Value.Latitude, forecast.Value.Longitude));

                    Mapsui.Geometries.Point bb1;
                    Mapsui.Geometries.Point bb2;
                    // Each case gives a north-west corner (bb1) and a south-east corner (bb2) as
                    // longitude and latitude. Unknown countries get the same box as "de".
                    switch (country)
                    {
                        case "de":
                            bb1 = SphericalMercator.FromLonLat(5.603, 55.141);
                            bb2 = SphericalMercator.FromLonLat(15.095, 47.25);
                            break;
                        case "at":
                            bb1 = SphericalMercator.FromLonLat(8.932, 49.368);
                            bb2 = SphericalMercator.FromLonLat(17.93, 45.959);
                            break;
                        case "ch":
                            bb1 = SphericalMercator.FromLonLat(5.427, 48.371);
                            bb2 = SphericalMercator.FromLonLat(11.426, 45.314);
                            break;
                        default:
                            bb1 = SphericalMercator.FromLonLat(5.603, 55.141);
                            bb2 = SphericalMercator.FromLonLat(15.095, 47.25);
                            break;
                    }

                    // Longitude goes in as X and latitude as Y, the order FromLonLat expects.
                    var centerCoordinate = new Mapsui.Geometries.Point(forecast.Value.Longitude, forecast.Value.Latitude);
                    var sphericalCoordinate = SphericalMercator.FromLonLat(centerCoordinate.X, centerCoordinate.Y);
                    Map.Home = h =>
                    {
                        h.NavigateTo(sphericalCoordinate, Map.Resolutions[7], duration: 0);
                    };
                    // Zoom can go in freely but no further out than Resolutions[7], the level Home
                    // navigates to. Panning stays inside the country box.
                    Map.Limiter = new ViewportLimiterKeepWithin()
                    {
                        PanLimits = new BoundingBox(bb1, bb2),
                        ZoomLimits = new MinMax(0, Map.Resolutions[7])
                    };
                    // Asked for once the map stands: an answer that is there at once is handled
                    // before this returns.
                    Repository.WeatherMapData(_mapType);
                }
            }
        }

        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            if (returnedData is ELNORO.RalnoRo.Models.Maps.MapData md && _mapData != null)
            {
                // A returned frame missing from the current list gives -1, which the setter
                // accepts without touching the overlay.
                MapLayerIndex = _mapData.MapData.IndexOf(md);
            }
        }

        private MemoryLayer CreatePointLayer(double latitude, double longitude)
        {
            try
            {
                // A single home icon at the forecast point, read from an embedded resource. Any
                // failure while building it returns null.
                return new MemoryLayer()
                {
                    Name = "Home",
                    IsMapInfoLayer = true,
                    DataSource = new MemoryProvider(new List<IFeature>
                    {
                        new Feature
                        {
                            Geometry = SphericalMercator.FromLonLat(longitude, latitude)
                        }
                    }),
                    Style = new SymbolStyle()
                    {
                        BitmapId = BitmapRegistry.Instance.Register(Helper.GetStreamForEmbeddedResource("Resources.home.png")),
                        SymbolScale = 0.04,
                        SymbolOffset = new Offset(0, 400)
                    }
                };
            }
            catch
            {
                return null;
            }
        }

        private void Messages(bool subscribe)
        {
            if (subscribe && !_subscribed)
            {
                _subscribed = true;
                MessagingCenter.Subscribe<Repository, ELNORO.RalnoRo.Models.Maps.Map>(this, "MapDataUpdate", (sender, data) =>
                {
                    _mapData = data;
                    // The provider holds the frames of the data it was built from, so new data
                    // needs a new one.
                    _layerProvider = null;
                    // Data without frames leaves the page loading, as no data does.
                    if (_mapData?.MapData == null || _mapData.MapData.Count == 0)
                        return;
                    // For example, 12 frames give a MaxLayerIndex of 11. GetImage moves to frame 0
                    // only after its legend await, but the buttons are enabled straight away.
                    MaxLayerIndex = _mapData.MapData.Count - 1;
                    GetImage();
                    NextButtonEnabled = true;
                    PrevButtonEnabled = true;
                });

                MessagingCenter.Subscribe<MapPage, Mapsui.Viewport>(this, "MapViewportChanged", (sender, data) =>
                {
                    _viewport = data;
                    // Clears the provider's cache after the view moves. The next refresh in
                    // AddMapLayer uses this viewport.
                    _layerProvider?.ClearCache();
                });
            }
            else
            {
                _subscribed = false;
                MessagingCenter.Unsubscribe<Repository, ELNORO.RalnoRo.Models.Maps.Map>(this, "MapDataUpdate");
                MessagingCenter.Unsubscribe<MapPage, Mapsui.Viewport>(this, "MapViewportChanged");
            }
        }

        /// <summary>
        /// The provider is built from a snapshot of the frames of each newly arrived data. Later
        /// calls only move its MapDataIndex.
        /// </summary>
        private void AddMapLayer()
        {
            if (_layerProvider == null)
            {
                // ToList copies the frames, so later changes to _mapData.MapData do not reach this
                // provider. Only the else branch sets MapDataIndex.
                _layerProvider = new KachelmannLayerProvider(_mapData.MapData.ToList());
                _layerProvider.OverlayLoaded += (sender, args) =>
                {
                    if (!Play) return;
                    // While playing, each loaded overlay advances the frame and wraps to 0 after
                    // the last one, which is what animates the map.
                    if (MapLayerIndex + 1 <= MaxLayerIndex)
                        MapLayerIndex++;
                    else
                        MapLayerIndex = 0;
                };
            }
            else
            {
                _layerProvider.MapDataIndex = (int)_mapLayerIndex;
            }

            if (_layer == null)
            {
                _layer = new ImageLayer("Kachelmann")
                {
                    DataSource = _layerProvider,
                    Opacity = 0.4f,
                    CRS = "EPSG:4326"
                };
                Map.Layers.Add(_layer);
            }
            else
            {
                _layer.DataSource = _layerProvider;
                // A layer that already exists gets the current provider and a refresh for the last
                // known viewport.
                _layer.RefreshData(_viewport.Extent, _viewport.Resolution, ChangeType.Continuous);
            }

            var md = _mapData.MapData[(int)_mapLayerIndex];
            Forecast = md.Forecast;
            // Playback halts at a forecast frame marked Stop.
            if (md.Forecast && md.Stop && Play)
            {
                Play = false;
            }

            DateText = md.DateText;
        }

        private async void GetImage()
        {
            // Without a MapType in the data the index is never moved to 0, so the page stays in
            // its loading state.
            if (_mapData?.MapType == null)
                return;
            var legend = await Repository.GetImage($"Legend_Blue_{_mapData.MapType.Type}", _mapData.MapType.LegendImageBlueUrl);
            MapLayerIndex = 0;
            // A null result leaves the earlier legend in place.
            if (legend != null)
                Legend = legend.Value;
        }
    }
}
