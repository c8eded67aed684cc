/*
 * Runs a location search page. The user types a postal code or place name, the search runs through
 * Repository.GeoSearch on a background task, and the results come back later through the
 * "GeoSearchResult" message, which is subscribed only while the page is visible. SetData rebuilds
 * the whole grouped ResultList on every change of state. It always puts a current-location entry
 * first, followed by either one status row or the results grouped by country. Tapping an entry
 * resolves the phone's position or takes the chosen result. It then reloads a widget and closes
 * the app when a LocationRequest was passed to Init, or pops to the root page and broadcasts
 * "WeatherLocationUpdate". The commands and the message handler share _shouldShowNoResultsMessage,
 * and each sets it before calling SetData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.AndroidWidget;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Location = Xamarin.Essentials.Location;

namespace ELNORO.RalnoRo.PageModels.Weather
{
    public class SearchPageModel : BasePageModel
    {
        private string _searchDescriptionText;
        private string _searchEntryPlaceholderText;
        private string _searchString;
        private ObservableCollection<SearchResultItemGroup> _resultList;

        /// <summary>
        /// Set only by Init when the page receives a LocationRequest. While it is non-null, a
        /// selection is sent to the widget with its WidgetId instead of back into the app.
        /// </summary>
        private LocationRequest _locationRequest;
        /// <summary>
        /// Read by SetData. It is set to true only when a GeoSearchResult arrives null or empty.
        /// Every command clears it before calling SetData, so the no-results row disappears as soon
        /// as the user acts again.
        /// </summary>
        private bool _shouldShowNoResultsMessage;
        /// <summary>
        /// Replaced for each position request in GetLocationFromPhone. ViewIsDisappearing cancels
        /// it, so a pending GPS lookup stops once the page leaves.
        /// </summary>
        private CancellationTokenSource _cts;

        #region Properties

        public string SearchDescriptionText
        {
            get => _searchDescriptionText;
            set
            {
                // The ordinal comparison skips the change notification when the text is unchanged,
                // so bindings are not refreshed needlessly.
                if (string.Equals(_searchDescriptionText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _searchDescriptionText = value;
                RaisePropertyChanged(nameof(SearchDescriptionText));
            }
        }

        public string SearchEntryPlaceholderText
        {
            get => _searchEntryPlaceholderText;
            set
            {
                if (string.Equals(_searchEntryPlaceholderText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _searchEntryPlaceholderText = value;
                RaisePropertyChanged(nameof(SearchEntryPlaceholderText));
            }
        }

        public string SearchString
        {
            get => _searchString;
            set
            {
                if (string.Equals(_searchString, value, StringComparison.Ordinal))
                {
                    return;
                }

                _searchString = value;
                RaisePropertyChanged(nameof(SearchButtonTabbedCommand));
                RaisePropertyChanged(nameof(FocusedCommand));
                RaisePropertyChanged(nameof(TextChangedCommand));
                RaisePropertyChanged(nameof(SearchString));
            }
        }

        public ObservableCollection<SearchResultItemGroup> ResultList
        {
            get => _resultList;
            set
            {
                if (Equals(_resultList, value))
                {
                    return;
                }

                _resultList = value;
                RaisePropertyChanged(nameof(ResultList));
            }
        }

        /// <summary>
        /// Blank input is ignored. Input shorter than 3 characters after trimming shows only the
        /// hint row. For example, " ab " trims to "ab" (length 2) and gets the hint, while " abc "
        /// trims to "abc" and starts a search.
        /// </summary>
        public ICommand SearchButtonTabbedCommand =>
            _searchButtonTabbedCommand ?? (_searchButtonTabbedCommand = new Command(() =>
            {
                if (string.IsNullOrWhiteSpace(SearchString))
                {
                    return;
                }

                var searchStr = SearchString.Trim();
                if (searchStr.Length < 3)
                {
                    _shouldShowNoResultsMessage = false;
                    SetData(null, false, true);
                    return;
                }

                _shouldShowNoResultsMessage = false;
                // The "searching" row appears at once. The real results replace it only when the
                // GeoSearchResult message arrives.
                SetData(null, true);
                // GeoSearch runs on a thread-pool task and is not awaited. Its result arrives only
                // by message, so a search that finishes after the page has disappeared is not
                // shown.
                Task.Factory.StartNew(() => { Repository.GeoSearch(searchStr); });
            }));

        private ICommand _searchButtonTabbedCommand;

        /// <summary>
        /// When the entry gains focus before anything has been typed (SearchString still null), the
        /// list is reset to only the current-location entry.
        /// </summary>
        public ICommand FocusedCommand => _focusedCommand ?? (_focusedCommand = new Command(() =>
        {
            if (SearchString == null)
            {
                _shouldShowNoResultsMessage = false;
                SetData(null, false);
            }
        }));

        private ICommand _focusedCommand;

        /// <summary>
        /// Once text exists, each edit drops earlier results or status rows and keeps only the
        /// current-location entry.
        /// </summary>
        public ICommand TextChangedCommand => _textChangedCommand ?? (_textChangedCommand = new Command(() =>
        {
            if (SearchString != null)
            {
                _shouldShowNoResultsMessage = false;
                SetData(null, false);
            }
        }));

        private ICommand _textChangedCommand;

        /// <summary>
        /// Two kinds of items can arrive here: SearchResultWeatherLocation rows that SetData builds
        /// itself (the current-location entry and the status rows), and plain WeatherLocation
        /// results from the search. Among the built rows, only the current-location type triggers
        /// any action.
        /// </summary>
        public ICommand LocationTappedCommand => _locationTappedCommand ?? (_locationTappedCommand =
                                                     new Command<WeatherLocation>(async (locationItem) =>
                                                     {
                                                         if (locationItem is SearchResultWeatherLocation searchResultItem)
                                                         {
                                                             Location locationResult;
                                                             switch (searchResultItem.Type)
                                                             {
                                                                 case SearchResultWeatherLocationType.CurrentLoaction:
                                                                     locationResult = await GetLocationFromPhone();
                                                                     if (locationResult != null)
                                                                     {
                                                                         // The tapped list entry itself is changed in place.
                                                                         // Its label is cleared and its zero coordinates are
                                                                         // replaced by the phone's position, and this same
                                                                         // object is what is sent on.
                                                                         locationItem.Name = null;
                                                                         locationItem.Latitude = locationResult.Latitude;
                                                                         locationItem.Longitude = locationResult.Longitude;
                                                                         if (_locationRequest != null)
                                                                         {
                                                                             // For the widget, the coordinates are
                                                                             // reverse-geocoded to fill in name, admin area and
                                                                             // country code. If that fails or finds nothing, the
                                                                             // item comes back unchanged with Name still null.
                                                                             var wetterLocation = await GetWeatherLocation(locationItem);

                                                                             var appWidget = DependencyService
                                                                                 .Get<IAppWidget>();
                                                                             appWidget.ReloadWidget(_locationRequest.WidgetId,
                                                                                 wetterLocation.Latitude,
                                                                                 wetterLocation.Longitude,
                                                                                 wetterLocation.Name,
                                                                                 wetterLocation.AdminName,
                                                                                 wetterLocation.CountryCode);
                                                                             // The widget path ends by closing the application
                                                                             // instead of navigating inside it.
                                                                             appWidget.CloseApplication();
                                                                         }
                                                                         else
                                                                         {
                                                                             // The pop is queued on the main thread and not
                                                                             // awaited, so the message below is sent before the
                                                                             // navigation completes.
                                                                             Device.BeginInvokeOnMainThread(async () =>
                                                                             {
                                                                                 await CoreMethods.PopToRoot(false);
                                                                             });
                                                                             MessagingCenter.Send((App)Application.Current,
                                                                                 "WeatherLocationUpdate",
                                                                                 locationItem);
                                                                         }
                                                                     }
                                                                     else
                                                                     {
                                                                         // With no position available, both coordinates are
                                                                         // set to -999. Nothing is sent and no navigation
                                                                         // happens.
                                                                         locationItem.Latitude = -999;
                                                                         locationItem.Longitude = -999;
                                                                     }

                                                                     // Clearing the selection lets the same row be tapped
                                                                     // again, because the SelectedItem setter ignores an
                                                                     // unchanged value.
                                                                     SelectedItem = null;
                                                                     break;

                                                                 case SearchResultWeatherLocationType.NoResults:
                                                                     SelectedItem = null;
                                                                     break;

                                                                 default:
                                                                     break;
                                                             }
                                                         }
                                                         else
                                                         {
                                                             // A plain search result already carries name, admin
                                                             // area and country code, so it is forwarded without
                                                             // geocoding.
                                                             if (_locationRequest != null)
                                                             {
                                                                 DependencyService.Get<IAppWidget>()
                                                                     .ReloadWidget(_locationRequest.WidgetId,
                                                                         locationItem.Latitude,
                                                                         locationItem.Longitude,
                                                                         locationItem.Name,
                                                                         locationItem.AdminName,
                                                                         locationItem.CountryCode);
                                                                 DependencyService.Get<IAppWidget>()
                                                                     .CloseApplication();
                                                             }
                                                             else
                                                             {
                                                                 Device.BeginInvokeOnMainThread(async () =>
                                                                 {
                                                                     await CoreMethods.PopToRoot(false);
                                                                 });
                                                                 MessagingCenter.Send((App)Application.Current,
                                                                     "WeatherLocationUpdate", locationItem);
                                                             }
                                                         }
                                                     }));

        private ICommand _locationTappedCommand;

        /// <summary>
        /// A non-null value, as a list binding sets on tap, runs LocationTappedCommand directly
        /// from the setter. Setting null only raises the notification.
        /// </summary>
        public WeatherLocation SelectedItem
        {
            set
            {
                if (Equals(_selectedItem, value))
                {
                    return;
                }

                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
                if (value != null)
                {
                    LocationTappedCommand.Execute(value);
                }
            }
            get => _selectedItem;
        }

        private WeatherLocation _selectedItem;
        #endregion
        
        #region Ctor / Methods / Overrides
        public SearchPageModel(ISettings settings, IBoilerPlate boilerPlate, IRepository repository, IResources lang) :
            base(settings, boilerPlate, repository, lang)
        {
            // The texts are looked up once here and do not change while the page model lives.
            SearchDescriptionText = lang.GetString("Bitte PLZ oder Ortsnamen eingeben:");
            SearchEntryPlaceholderText = lang.GetString("PLZ/Ort");
            Title = lang.GetString("Suche");
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Each appearance subscribes and each disappearance unsubscribes, so only one handler
            // per page model is active at a time.
            InitMessages(true);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            InitMessages(false);

            // Cancelling ends a position lookup still awaiting in GetLocationFromPhone. That
            // lookup then returns null, and its OperationCanceledException is swallowed there.
            if (_cts != null && !_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }

            base.ViewIsDisappearing(sender, e);
        }

        /// <summary>
        /// Init data that is not a LocationRequest leaves _locationRequest as it was. The first
        /// list shows only the current-location entry.
        /// </summary>
        public override void Init(object initData)
        {
            if (initData is LocationRequest locationRequest)
            {
                _locationRequest = locationRequest;
            }

            SetData(null, false);
        }

        /// <summary>
        /// Returns null whenever no position is obtained: permission denied, feature unsupported or
        /// disabled, cancellation, or any other exception. Every one of these cases except
        /// cancellation shows a popup.
        /// </summary>
        public async Task<Location> GetLocationFromPhone()
        {
            Location location = null;
            try
            {
                var status = await Helper.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
                if (status == PermissionStatus.Granted)
                {
                    try
                    {
                        // Uses medium accuracy with a 10-second timeout. If this yields null, the
                        // last known position is used instead, which may also be null.
                        var request =
                            new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

                        // A new source is created on each call, so ViewIsDisappearing can cancel
                        // only the most recent request.
                        _cts = new CancellationTokenSource();
                        var loc = await Geolocation.GetLocationAsync(request, _cts.Token);

                        if (loc == null)
                        {
                            loc = await Geolocation.GetLastKnownLocationAsync();
                        }

                        location = loc;
                    }
                    catch (OperationCanceledException)
                    {
                        // The page left while the position was requested: ignored.
                    }
                }
                else
                {
                    ShowSimplePopUp(Lang.GetString("Die App hat keine Berechtigung den Standort zu bestimmen."),
                        Lang.GetString("Okay"), Lang.GetString("Standortbestimmung"));
                }
            }
            catch (FeatureNotSupportedException)
            {
                ShowSimplePopUp(
                    Lang.GetString("Standortbestimmung wird auf Ihrem Gerät nicht untersützt."),
                    Lang.GetString("Okay"), Lang.GetString("Standortbestimmung"));
            }
            catch (FeatureNotEnabledException)
            {
                ShowSimplePopUp(Lang.GetString("Standortbestimmung ist auf Ihrem Gerät nicht aktiviert."),
                    Lang.GetString("Okay"), Lang.GetString("Standortbestimmung"));
            }
            catch (PermissionException)
            {
                ShowSimplePopUp(Lang.GetString("Die App hat keine Berechtigung den Standort zu bestimmen."),
                    Lang.GetString("Okay"), Lang.GetString("Standortbestimmung"));
            }
            catch (Exception)
            {
                ShowSimplePopUp(Lang.GetString("Standortbestimmung fehlgeschlagen."),
                    Lang.GetString("Okay"), Lang.GetString("Standortbestimmung"));
            }

            return location;
        }
        #endregion
        
        #region Private Helpers

        /// <summary>
        /// Builds a new collection each time rather than changing the shown one. With an empty
        /// result, three status rows can be added independently (searching, not3Chars and
        /// _shouldShowNoResultsMessage), and the shown callers make at most one of them true. For
        /// example, "ab" leads to SetData(null, false, true) with the flag cleared, giving the
        /// location group plus the 3-character hint.
        /// </summary>
        private void SetData(List<WeatherLocation> result, bool searching, bool not3Chars = false)
        {
            if (result == null)
            {
                // A null result, as the commands pass and the message may carry, is treated the
                // same as an empty list.
                result = new List<WeatherLocation>();
            }

            var list = new ObservableCollection<SearchResultItemGroup>
            {
                new SearchResultItemGroup(Lang.GetString("Standort"),
                    new SearchResultWeatherLocation
                    {
                        Type = SearchResultWeatherLocationType.CurrentLoaction, AdminName = "", CountryCode = "",
                        Latitude = 0, Longitude = 0, Name = Lang.GetString("Standort bestimmen"), PostalCode = ""
                    })
            };

            // Status rows are used only when there are no results. A non-empty result never shows
            // them, even if _shouldShowNoResultsMessage is still set.
            if (result.Count < 1)
            {
                if (searching)
                {
                    list.Add(new SearchResultItemGroup(Lang.GetString("Suchergebnisse"),
                        new SearchResultWeatherLocation
                        {
                            Type = SearchResultWeatherLocationType.NoResults, AdminName = "", CountryCode = "",
                            Latitude = 0, Longitude = 0, Name = Lang.GetString("Suche..."), PostalCode = ""
                        }));
                }

                if (not3Chars)
                {
                    list.Add(new SearchResultItemGroup(Lang.GetString("Suchergebnisse"),
                        new SearchResultWeatherLocation
                        {
                            Type = SearchResultWeatherLocationType.NoResults, AdminName = "", CountryCode = "",
                            Latitude = 0, Longitude = 0,
                            Name = Lang.GetString("Bitte geben Sie mindestens 3 Zeichen ein!"), PostalCode = ""
                        }));
                }

                if (_shouldShowNoResultsMessage)
                {
                    list.Add(new SearchResultItemGroup(Lang.GetString("Suchergebnisse"),
                        new SearchResultWeatherLocation
                        {
                            Type = SearchResultWeatherLocationType.NoResults, AdminName = "", CountryCode = "",
                            Latitude = 0, Longitude = 0,
                            Name = Lang.GetString("Keine Wetterstandorte gefunden. Bitte versuchen Sie es erneut mit anderen Suchkriterien."),
                            PostalCode = ""
                        }));
                }
            }
            else
            {
                // Groups are ordered DE, AT, CH first. Any other country follows these three; the
                // sort is stable, so those keep the order in which they first appear.
                var sortList = new List<string> { Lang.GetString("DE"), Lang.GetString("AT"), Lang.GetString("CH") };
                // Grouping is by CountryName, the localized country code, and the group header
                // shows that name, so it lines up with the localized codes above.
                var countryByCountryCodeList = (result.GroupBy(f => f.CountryName, f => f, (key, fc) => new SearchResultItemGroup(key, fc)))
                    .OrderBy(s => !sortList.Contains(s.Name)).ThenBy(s => sortList.IndexOf(s.Name));
                // For example, groups that first appear as an unlisted country, then the localized
                // CH, then DE are added as DE, CH, then the unlisted one. Listed names sort first
                // because false precedes true and are then ordered by index 0 to 2. Every unlisted
                // name gets index -1 and keeps its first-seen order.
                list.AddRange(countryByCountryCodeList);
            }

            // Assigning a new collection raises one ResultList change, so the view rebinds the
            // whole grouped list at once.
            ResultList = list;
        }

        private void InitMessages(bool subscribe)
        {
            if (subscribe)
            {
                MessagingCenter.Subscribe<Repository, List<WeatherLocation>>(this, "GeoSearchResult",
                    (sender, data) =>
                    {
                        // A null or empty result sets the flag so that SetData adds the no-results
                        // row. A non-empty result leaves the flag as it was, but SetData does not
                        // read it in that case.
                        if (data == null|| data.Count < 1)
                        {
                            _shouldShowNoResultsMessage = true;
                        }

                        SetData(data, false);
                    });
            }
            else
            {
                // Unsubscribing here means a GeoSearchResult sent while the page is hidden reaches
                // no handler and is not shown later.
                MessagingCenter.Unsubscribe<Repository, List<WeatherLocation>>(this, "GeoSearchResult");
            }
        }

        /// <summary>
        /// Reverse-geocodes the coordinates into a new WeatherLocation. Without internet access, on
        /// any exception, or when no placemark is found, the input object is returned as it is.
        /// </summary>
        private async Task<WeatherLocation> GetWeatherLocation(WeatherLocation weatherLocation)
        {
            Placemark wetterPlacemark = null;

            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    var placemarks =
                        await Geocoding.GetPlacemarksAsync(weatherLocation.Latitude, weatherLocation.Longitude);
                    // Only the first placemark is used. A null list or an empty list both leave
                    // wetterPlacemark null.
                    wetterPlacemark = placemarks?.FirstOrDefault();
                }
            }
            catch
            {
                return weatherLocation;
            }

            if (wetterPlacemark != null)
            {
                // When the placemark has no country code, one is derived from the country name for
                // the listed names, and any other name gets an empty code.
                if (wetterPlacemark.CountryCode == null)
                {
                    switch (wetterPlacemark.CountryName)
                    {
                        case "Deutschland":
                            wetterPlacemark.CountryCode = "DE";
                            break;
                        case "Österreich":
                            wetterPlacemark.CountryCode = "AT";
                            break;
                        case "Schweiz":
                        case "Suisse":
                            wetterPlacemark.CountryCode = "CH";
                            break;
                        default:
                            wetterPlacemark.CountryCode = string.Empty;
                            break;
                    }
                }

                // Only the coordinates are taken from the input. Name, admin area and country code
                // come from the placemark.
                return new WeatherLocation
                {
                    Latitude = weatherLocation.Latitude,
                    Longitude = weatherLocation.Longitude,
                    Name = wetterPlacemark.Locality,
                    AdminName = wetterPlacemark.AdminArea,
                    CountryCode = wetterPlacemark.CountryCode
                };
            }

            return weatherLocation;
        }
        #endregion
    }

    /// <summary>
    /// One header group in the grouped list: Name is the header text and the collection's items are
    /// its rows. Changing Name raises the collection's own PropertyChanged.
    /// </summary>
    public class SearchResultItemGroup : ObservableCollection<WeatherLocation>
    {
        #region Properties

        public string Name
        {
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
            }
            get => _name;
        }

        private string _name;
        #endregion
        
        #region Ctor / Methods / Overrides

        public SearchResultItemGroup(string name, IEnumerable<WeatherLocation> weatherLocations)
        {
            Name = name;
            this.AddRange(weatherLocations);
        }

        public SearchResultItemGroup(string name, WeatherLocation weatherLocation)
        {
            Name = name;
            Add(weatherLocation);
        }
        #endregion
    }

    /// <summary>
    /// Marks the rows that SetData creates itself, so LocationTappedCommand can tell them apart
    /// from search results and act by Type.
    /// </summary>
    public class SearchResultWeatherLocation: WeatherLocation
    {
        #region Properties

        public SearchResultWeatherLocationType Type
        {
            set
            {
                if (_type == value)
                {
                    return;
                }

                _type = value;
                OnPropertyChanged(nameof(Type));
            }
            get => _type;
        }

        private SearchResultWeatherLocationType _type;
        #endregion
    }
}
