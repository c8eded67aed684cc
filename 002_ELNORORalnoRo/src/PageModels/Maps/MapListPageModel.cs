/*
 * Builds the grouped list of maps for the country of the stored forecast and sends a tapped entry
 * to the page that fits it. Init and ViewIsAppearing read the forecast's country code and call
 * UpdateData, which asks the repository to refresh map types and storm warnings. The list itself
 * is filled only when the repository's "MapTypesUpdate" message arrives and SetData runs. A
 * "ForecastUpdate" message reloads when the country changes, and a "GoToRadar" message opens the
 * radar for the current country. Setting SelectedItem runs ItemTapped, which pushes a page and
 * then clears the selection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENRATRA.Weather.Models;
using FENRATRA.Weather.Models.Maps;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Maps;
using ELNORO.RalnoRo.Pages.Maps;
using Xamarin.Forms;
using MapType = ELNORO.RalnoRo.Models.Maps.MapType;

namespace ELNORO.RalnoRo.PageModels.Maps
{
    public class MapListPageModel : BasePageModel
    {
        private MapType _selectedItem;
        /// <summary>
        /// Set from the forecast's country code. If the code cannot be parsed, it keeps its earlier
        /// value.
        /// </summary>
        private CountryCode _countryCode;
        private ObservableCollection<GroupedCollectionData<MapType>> _mapList;
        /// <summary>
        /// These three radar types open MapPageModel directly. SetData keeps them in the list even
        /// when they have no video data.
        /// </summary>
        private readonly List<FENRATRA.Weather.Models.MapType> _zoomTypes = new List<FENRATRA.Weather.Models.MapType> { FENRATRA.Weather.Models.MapType.WetterRadar, FENRATRA.Weather.Models.MapType.WetterRadarAT, FENRATRA.Weather.Models.MapType.WetterRadarCH };

        public ObservableCollection<GroupedCollectionData<MapType>> MapList
        {
            get => _mapList;
            set
            {
                if (Equals(_mapList, value))
                    return;
                _mapList = value;
                RaisePropertyChanged();
            }
        }

        public MapType SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;
                RaisePropertyChanged();
                // ItemTapped ends by setting SelectedItem to null. That nested set only raises the
                // change, so the same item can be tapped again.
                if (value != null)
                {
                    ItemTapped(value);
                }
            }
        }

        public MapListPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString("Karten");
            InitMessages();
        }


        public override void Init(object initData)
        {
            var forecast = Repository.GetForecast();
            if (forecast?.Value != null)
            {
                // The parse ignores case, so a code of "de" or "DE" gives the same member.
                var sCountry = forecast.Value.CountryCode.ToLower();
                if (System.Enum.TryParse(typeof(CountryCode), sCountry, true, out var parsedCode))
                {
                    _countryCode = (CountryCode)parsedCode;
                }
            }
            else
            {
                _countryCode = CountryCode.InvalidCountry;
            }

            // Forces a reload on first show.
            UpdateData(true, true);
        }


        protected override void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            var forecast = Repository.GetForecast();
            if (forecast?.Value != null)
            {
                var sCountry = forecast.Value.CountryCode.ToLower();
                if (System.Enum.TryParse(typeof(CountryCode), sCountry, true, out var parsedCode))
                {
                    if ((CountryCode)parsedCode != _countryCode)
                    {
                        _countryCode = (CountryCode)parsedCode;
                        // A new country forces a reload. An unchanged one asks with forceUpdate
                        // false, which leaves the choice to the repository.
                        UpdateData(true, true);
                    }
                    else
                    {
                        UpdateData(false, true);
                    }
                }
            }
        }

        private void ItemTapped(ELNORO.RalnoRo.Models.Maps.MapType mapItem)
        {
            // Guests (WelvaZo off) who tap a members-only map are sent to login and do not open it.
            if (!Settings.WelvaZo && mapItem.WelvaZo)
            {
                MessagingCenter.Send((App)Application.Current, "GoToLogin");
            }
            else if (_zoomTypes.Contains(mapItem.Type))
            {
                CoreMethods.PushPageModel<MapPageModel>(mapItem.Type);
            }
            else if (mapItem.Children)
            {
                CoreMethods.PushPageModel<MapSubListPageModel>(mapItem);
            }
            else
            {
                try
                {
                    // Opens a video from the first VideoData entry and its first region. VideoUrl
                    // is the format string, with {0} as VideoType and {1} as the region, so
                    // "{0}_{1}" with "x" and "y" gives "x_y". Any failure, such as empty VideoData
                    // or no regions, falls back to the sublist page.
                    var videoData = mapItem.VideoData.First().Value;
                    var region = mapItem.VideoData.First().Value.Regions.First();
                    CoreMethods.PushPageModel<VideoPageModel>(new MapVideo { Name = Lang.GetString(region), Url = string.Format(videoData.VideoUrl, mapItem.VideoType, region), MapType = mapItem });
                }
                catch
                {
                    CoreMethods.PushPageModel<MapSubListPageModel>(mapItem);
                }
            }

            SelectedItem = null;
        }

        private void UpdateData(bool forceUpdate, bool isDataRefreshing)
        {
            // In this class only the MapTypesUpdate handler clears IsBusy. Calls made before that
            // message arrives are dropped.
            if (IsBusy)
                return;
            IsBusy = true;
            IsDataRefreshing = isDataRefreshing;
            Repository.UpdateMapTypes(_countryCode, forceUpdate);
            Repository.UpdateStormWarnings(forceUpdate);
        }

        private void InitMessages()
        {
            // These subscriptions are made once, from the constructor, and this class never
            // removes them. The status value is ignored.
            MessagingCenter.Subscribe<Repository, bool>(this, "MapTypesUpdate", (sender, status) =>
            {
                IsBusy = false;
                IsRefreshing = false;
                IsDataRefreshing = false;
                SetData();
            });

            MessagingCenter.Subscribe<Repository, bool>(this, "ForecastUpdate", (sender, status) =>
            {
                var forecast = Repository.GetForecast();
                if (forecast?.Value != null)
                {
                    var sCountry = forecast.Value.CountryCode.ToLower();
                    if (System.Enum.TryParse(typeof(CountryCode), sCountry, true, out var parsedCode) && (CountryCode)parsedCode != _countryCode)
                    {
                        _countryCode = (CountryCode)parsedCode;
                        UpdateData(true, true);
                    }
                }
            });

            MessagingCenter.Subscribe<App>(this, "GoToRadar", (s) =>
            {
                try
                {
                    // Only DE and AT have their own radar. Any other code, InvalidCountry
                    // included, opens WetterRadarCH. Push failures are swallowed.
                    if (_countryCode == CountryCode.DE)
                    {
                        CoreMethods.PushPageModel<MapPageModel>(FENRATRA.Weather.Models.MapType.WetterRadar);
                    }
                    else if (_countryCode == CountryCode.AT)
                    {
                        CoreMethods.PushPageModel<MapPageModel>(FENRATRA.Weather.Models.MapType.WetterRadarAT);
                    }
                    else
                    {
                        CoreMethods.PushPageModel<MapPageModel>(FENRATRA.Weather.Models.MapType.WetterRadarCH);
                    }
                }
                catch
                {
                    // ignore
                }
            });
        }

        private void SetData()
        {
            try
            {
                var mapTypes = Repository.GetMapTypes(_countryCode)?.Value ?? new List<ELNORO.RalnoRo.Models.Maps.MapType>();
                // Groups are sorted by their position in this list of localized names. Names not
                // in it get IndexOf -1 and come first. OrderBy is stable, so those keep their
                // first-seen order. For example, "Other", "Wetterkarten", "Wetter Radar" become
                // "Other", "Wetter Radar", "Wetterkarten".
                var order = new List<string> { Lang.GetString("Wetter Radar"), Lang.GetString("Wetterkarten"), Lang.GetString("Premium Wetterkarten") };
                var data = mapTypes.Where(t => _zoomTypes.Contains(t.Type) || t.VideoData != null).ToList();
                // Items keep the repository's order within each group. Any exception, such as a
                // null GroupName during grouping, ends in the empty list below.
                var list = (from grName in data.Select(t => t.GroupName).Distinct().OrderBy(e => order.IndexOf(e)) let grData = data.Where(f => f.GroupName.Equals(grName)) select new GroupedCollectionData<ELNORO.RalnoRo.Models.Maps.MapType>(grName, grData)).ToList();
                MapList = new ObservableCollection<GroupedCollectionData<ELNORO.RalnoRo.Models.Maps.MapType>>(list);
            }
            catch
            {
                MapList = new ObservableCollection<GroupedCollectionData<ELNORO.RalnoRo.Models.Maps.MapType>>();
            }
        }
    }
}
