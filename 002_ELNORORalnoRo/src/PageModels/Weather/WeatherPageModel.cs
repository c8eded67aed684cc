/*
 * Drives the main weather screen: it shows the location of the stored forecast, a horizontal strip
 * of upcoming hourly entries and a list of days from today on. Updates are requested from the
 * repository through UpdateData, and their results come back asynchronously as a "ForecastUpdate"
 * message whose handler clears the busy flags and calls SetData. SetData fills the bound
 * properties and, through SetDayScroller, rebuilds the hourly strip. IsBusy is the shared gate:
 * while a requested update has not been answered, further UpdateData calls are ignored. Other
 * MessagingCenter messages trigger refreshes, location changes, scroller rebuilds and the
 * push-notification prompt.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Threading.Tasks;
using System.Windows.Input;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Models;

using ELNORO.RalnoRo.Interfaces;


using ELNORO.RalnoRo.Models.Forecast;

using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Forecast = ELNORO.RalnoRo.Models.Forecast.Forecast;
using Plugin.PushNotification;
using System;
using ELNORO.RalnoRo.PageModels.More;
using Xamarin.Essentials;

namespace ELNORO.RalnoRo.PageModels.Weather
{
    public class WeatherPageModel : BasePageModel
    {
        private string _currentLocationCity;
        public string CurrentLocationCity
        {
            get => _currentLocationCity;
            set
            {
                if (string.Equals(_currentLocationCity, value, StringComparison.Ordinal))
                    return;

                _currentLocationCity = value;
                RaisePropertyChanged(nameof(CurrentLocationCity));
            }
        }

        private string _currentLocationState;
        public string CurrentLocationState
        {
            get => _currentLocationState;
            set
            {
                if (string.Equals(_currentLocationState, value, StringComparison.Ordinal))
                    return;

                _currentLocationState = value;
                RaisePropertyChanged(nameof(CurrentLocationState));
            }
        }

        private string _currentLocationCountry;
        public string CurrentLocationCountry
        {
            get => _currentLocationCountry;
            set
            {
                if (string.Equals(_currentLocationCountry, value, StringComparison.Ordinal))
                    return;

                _currentLocationCountry = value;
                RaisePropertyChanged(nameof(CurrentLocationCountry));
            }
        }

        private double _collectionViewHeight;
        public double CollectionViewHeight
        {
            get => _collectionViewHeight;
            set
            {
                // Exact comparison is enough because the height is only ever set from the fixed
                // constants in ViewIsAppearing.
                if (_collectionViewHeight == value)
                    return;

                _collectionViewHeight = value;
                RaisePropertyChanged(nameof(CollectionViewHeight));
            }
        }

        private string _rainRadarText;

        public string RainRadarText
        {
            get => _rainRadarText;
            set
            {
                if (string.Equals(_rainRadarText, value, StringComparison.Ordinal))
                    return;

                _rainRadarText = value;
                RaisePropertyChanged(nameof(RainRadarText));
            }
        }

        private ScrollerData _scrollerDate;
        public ScrollerData ScrollerDate
        {
            get => _scrollerDate;
            set
            {
                if (Equals(_scrollerDate, value))
                    return;

                _scrollerDate = value;
                RaisePropertyChanged(nameof(ScrollerDate));
            }
        }



        private ObservableCollection<ScrollerData> _scrollerCasts;
        public ObservableCollection<ScrollerData> ScrollerCasts
        {
            get => _scrollerCasts;
            set
            {
                if (Equals(_scrollerCasts, value))
                    return;

                _scrollerCasts = value;
                RaisePropertyChanged(nameof(CollectionViewScrolledCommand));
                RaisePropertyChanged(nameof(ScrollerCasts));
            }
        }

        private ObservableCollection<Day> _forecastList;
        public ObservableCollection<Day> ForecastList
        {
            get => _forecastList;
            set
            {
                if (Equals(_forecastList, value))
                    return;

                _forecastList = value;
                RaisePropertyChanged(nameof(ForecastList));
            }
        }

        private ICommand _stationsTabbedCommand;
        /// <summary>
        /// Each command is created on first access and cached in its backing field, so bindings
        /// always get the same instance.
        /// </summary>
        public ICommand StationsTabbedCommand => _stationsTabbedCommand ?? (_stationsTabbedCommand = new Command(() => { CoreMethods.PushPageModel<WeatherStationsPageModel>(true); }));

        private ICommand _dayForecastTabbedCommand;
        public ICommand DayForecastTabbedCommand => _dayForecastTabbedCommand ?? (_dayForecastTabbedCommand = new Command<DateTime>((DateTime item) =>
        {
            // The detail page gets a one-entry dictionary keyed by the tapped date, with the whole
            // current forecast as its value.
            CoreMethods.PushPageModel<WeatherDetailPageModel>(
                new Dictionary<DateTime, Forecast> { { item, _forecast } });
        }));

        private ICommand _searchTappedCommand;
        public ICommand SearchTappedCommand => _searchTappedCommand ?? (_searchTappedCommand = new Command(async () =>
            {
                await CoreMethods.PushPageModel<SearchPageModel>(true);
            }
        ));

        private ICommand _addFavoriteTappedCommand;
        public ICommand AddFavoriteTappedCommand => _addFavoriteTappedCommand ?? (_addFavoriteTappedCommand = new Command(() =>
        {
            // Without a loaded forecast there is no location to store, so the tap does nothing.
            if (_forecast is null)
                return;

            var weatherLocation = new WeatherLocation
            {
                Name = _forecast.Name,
                AdminName = _forecast.AdminName,
                CountryCode = _forecast.CountryCode,
                Longitude = _forecast.Longitude,
                Latitude = _forecast.Latitude,
            };

            // The boolean returned by AddFavorite selects the success or failure text shown in the
            // popup.
            var message = Repository.AddFavorite(weatherLocation, true) ?
                Lang.GetString("Standort wurde den Favoriten hinzugefügt.") :
                Lang.GetString("Standort konnten den Favoriten nicht hinzugefügt werden.");

            ShowSimplePopUp(message, Lang.GetString("Okay"), Lang.GetString("Standorte"));
        }));

        private ICommand _refreshCommand;
        /// <summary>
        /// Pull-to-refresh bypasses the cache but does not mark the details cache for refresh.
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new Command(() => UpdateData(true, false)));

        private ICommand _collectionViewScrolledCommand;
        public ICommand CollectionViewScrolledCommand => _collectionViewScrolledCommand ?? (_collectionViewScrolledCommand = new Command((object e) =>
        {
            // A negative first visible index (nothing visible) is ignored. Otherwise the entry at
            // that index becomes ScrollerDate, so the date header follows the scroll position.
            if (e is ItemsViewScrolledEventArgs args && args.FirstVisibleItemIndex >= 0)
            {
                ScrollerDate = ScrollerCasts[args.FirstVisibleItemIndex];
            }
        }));

        private ICommand _radarTabbedCommand;
        public ICommand RadarTabbedCommand => _radarTabbedCommand ?? (_radarTabbedCommand = new Command(() => {
            // The radar page is not pushed here; the app is told to switch to it through the
            // "GoToRadar" message.
            MessagingCenter.Send((App)Application.Current, "GoToRadar");
        }));

        private ICommand _radarDownCommand;
        public ICommand RadarDownCommand => _radarDownCommand ?? (_radarDownCommand = new Command<MR.Gestures.DownUpEventArgs>((MR.Gestures.DownUpEventArgs item) =>
        {
            if (item.Sender is Grid grid)
            {
                // Down and up form a pair: pressing tints the header grid with the pressed
                // resource colour and releasing restores the normal header colour.
                grid.BackgroundColor = (Color)Application.Current.Resources["TapWelvaZoHeaderBackgroundColor"];
            }
        }));

        private ICommand _radarUpCommand;
        public ICommand RadarUpCommand => _radarUpCommand ?? (_radarUpCommand = new Command<MR.Gestures.DownUpEventArgs>((MR.Gestures.DownUpEventArgs item) =>
        {
            if (item.Sender is Grid grid)
            {
                grid.BackgroundColor = (Color)Application.Current.Resources["WelvaZoHeaderBackgroundColor"];
            }
        }));

        public WeatherPageModel(
            ISettings settings,
            IBoilerPlate boilerPlate,
            IRepository repository,
            IResources lang) : base(settings, boilerPlate, repository, lang)
        {
            // The location texts start as empty strings rather than null so bound labels show
            // nothing until SetData runs.
            Title = lang.GetString("Agrar Wetter");

            CurrentLocationCity = "";
            CurrentLocationState = "";
            RainRadarText = "";

            // The subscriptions are made once per instance, in the constructor, so they are active
            // before the page first appears.
            InitMessages();
        }

        private Models.Forecast.Forecast _forecast;
        private Models.Forecast.Day _todayCasts;

        public override void Init(object initData)
        {
            // Shows whatever forecast the repository already holds, without waiting for a network
            // update.
            SetData();
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            App.MediumFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            // The strip height grows with the system font size on Android. The checks run in
            // order, so the last matching threshold wins. For example, a medium size of 22 passes
            // the >18 and >21 checks and ends at 210, while 17 keeps the default 160. Other
            // platforms always use 160.
            CollectionViewHeight = 160;
            if (Device.RuntimePlatform == Device.Android)
            {
                if (App.MediumFontSize < 16)
                {
                    CollectionViewHeight = 140;
                }
                if (App.MediumFontSize > 16 + 2)
                {
                    CollectionViewHeight = 180;
                }

                if (App.MediumFontSize > 16 + 5)
                {
                    CollectionViewHeight = 210;
                }

                if (App.MediumFontSize > 16 + 9)
                {
                    CollectionViewHeight = 250;
                }
            }
            if (!IsDataRefreshing)
            {
                // A forced update is needed when no today entry exists yet or the stored "today"
                // is earlier than the current date, meaning the day has changed since the last
                // load. Otherwise the cache may be used.
                if (_todayCasts == null || _todayCasts.Date.Date < DateTime.Now.Date)
                {
                    UpdateData(true, true);
                }
                else
                {
                    UpdateData(false, true);
                }
            }
        }

        /// <summary>
        /// Messages auf die reagiert wird.
        /// </summary>
        private void InitMessages()
        {
            MessagingCenter.Subscribe<Repository, bool>(this, "ForecastUpdate", (sender, status) =>
            {
                // This is the only place that releases IsBusy after UpdateData set it, so a
                // missing message would block all later refreshes.
                IsBusy = IsDataRefreshing = IsRefreshing = false;
                SetData();
            });

            MessagingCenter.Subscribe<App>(this, "RefreshData", (sender) =>
            {
                UpdateData(false, true);
            });

            MessagingCenter.Subscribe<TabbedNavigationContainer, WeatherLocation>(this, "WeatherLocationUpdate",
                (sender, locationItem) =>
                {
                    IsBusy = IsDataRefreshing = true;
                    // If either coordinate lies within 1 of -999, the overload without coordinates
                    // is used. Otherwise the location's own coordinates are passed.
                    if (Math.Abs(locationItem.Latitude - -999) < 1 ||
                        Math.Abs(locationItem.Longitude - -999) < 1)
                        Repository.UpdateForecast(true, true);
                    else
                    {
                        // A blank name selects the coordinates-only overload; otherwise name,
                        // admin name and country code are passed along too.
                        if (string.IsNullOrWhiteSpace(locationItem.Name))
                            Repository.UpdateForecast(true, locationItem.Latitude, locationItem.Longitude, true);
                        else
                            Repository.UpdateForecast(true, locationItem.Latitude, locationItem.Longitude,
                                locationItem.Name, locationItem.AdminName, locationItem.CountryCode, true);
                    }
                });

            MessagingCenter.Subscribe<WelvaZoPageModel>(this, "Login", item =>
            {
                UpdateData(true, true);
            });

            MessagingCenter.Subscribe<WelvaZoPageModel>(this, "Logout", item =>
            {
                UpdateData(true, true);
            });

            MessagingCenter.Subscribe<DeviceOrientationChangeMessage>(this, DeviceOrientationChangeMessage.MessageId,
                message =>
                {
                    // An orientation change alters the screen width in dp, which changes how many
                    // entries the strip needs, so it is rebuilt from the current time.
                    SetDayScroller(DateTime.Now);
                });


            MessagingCenter.Subscribe<App>(this, "GoToPushSettings", async (s) =>
             {
                 // DisplayAlert returns true only for the accept button, and the block also
                 // requires Settings to be present.
                 if (await CoreMethods.DisplayAlert(Lang.GetString("Agrar Wetter möchte dir Mitteilungen senden"), Lang.GetString("Mitteilungen können Hinweise, Töne und Symbolkennzeichen sein. Sie können in den Einstellungen konfiguriert werden."), Lang.GetString("Erlauben"), Lang.GetString("Nicht erlauben")) && Settings != null)
                 {
                     Settings.PushEnabled = true;
                     if (Settings.PushEnabled)
                     {
                         CrossPushNotification.Current.RegisterForPushNotifications();
                         // The static Classes.Settings flag chooses between registering the token
                         // through the repository and through Helper.
                         if (!Classes.Settings.WebwoPush)
                         {
                             // Registration runs on a separately started task so the alert handler
                             // does not wait on the network. LastPushReg is stamped only when the
                             // repository reports success.
                             new System.Threading.Tasks.Task(async () =>
                             {
                                 if (await Repository.RegisterPush(CrossPushNotification.Current.Token))
                                 {
                                     Settings.LastPushReg = DateTime.Now;
                                 }
                             }).Start();
                         }
                         else
                         {
                             Helper.RegisterPushWebwo(CrossPushNotification.Current.Token);
                         }
                     }
                     else
                     {
                         try
                         {
                             if (!string.IsNullOrWhiteSpace(CrossPushNotification.Current.Token))
                             {
                                 new System.Threading.Tasks.Task(async () =>
                                 {
                                     await Repository.UnRegisterPush(CrossPushNotification.Current.Token);
                                     Settings.LastPushReg = DateTime.MinValue;
                                 }).Start();
                                 CrossPushNotification.Current.UnregisterForPushNotifications();
                             }
                         }
                         catch { }
                     }
                 }
             });
        }

        /// <summary>
        /// Aktualisiert die Daten.
        /// </summary>
        /// <param name="forceUpdate">Sagt an das der Cache ignoriert werden soll.</param>
        /// <param name="isDataRefreshing">Sagt an das der Details Cache aktualisiert werden soll.</param>
        private void UpdateData(bool forceUpdate, bool isDataRefreshing)
        {
            // Re-entry guard: a refresh already in flight makes later requests no-ops until
            // "ForecastUpdate" clears IsBusy.
            if (IsBusy)
                return;
            IsBusy = true;
            IsDataRefreshing = isDataRefreshing;
            ((Command)RefreshCommand).ChangeCanExecute();
            // The second argument is true only when no today entry has been built yet.
            Repository.UpdateForecast(forceUpdate, _todayCasts == null);
            // Storm warnings follow the same force flag as the forecast.
            Repository.UpdateStormWarnings(forceUpdate);
        }

        /// <summary>
        /// Gibt die Ansicht mit Daten auf.
        /// </summary>
        private void SetData()
        {
            try
            {
                // A null result leaves the previous display untouched instead of clearing it.
                var forecast = Repository.GetForecast();
                if (forecast is null)
                    return;
                _forecast = forecast.Value;

                if (_forecast?.Days is null)
                    return;

                var now = DateTime.Now;

                CurrentLocationCity = _forecast.Name;
                // The country code is appended in brackets when present. For example, admin name
                // "Tirol" with code "AT" gives "Tirol (AT)". Without a code, only the admin name
                // is shown.
                CurrentLocationState = !string.IsNullOrWhiteSpace(_forecast.CountryCode) ? $"{_forecast.AdminName} ({_forecast.CountryCode})" : _forecast.AdminName;
                CurrentLocationCountry = _forecast.CountryCode;
                if (!string.IsNullOrWhiteSpace(_forecast.CountryCode))
                {
                    // Matching is case-insensitive through ToLower. Unknown codes fall back to the
                    // DE text, and a blank code leaves RainRadarText as it was.
                    switch (_forecast.CountryCode.ToLower())
                    {
                        case "de":
                            RainRadarText = Lang.GetString("DERadar");
                            break;
                        case "at":
                            RainRadarText = Lang.GetString("ATRadar");
                            break;
                        case "ch":
                            RainRadarText = Lang.GetString("CHRadar");
                            break;
                        default:
                            RainRadarText = Lang.GetString("DERadar");
                            break;
                    }
                }


                // The strip is built from the full forecast before today's entry is trimmed below.
                SetDayScroller(now);

                // Today's entry is taken from the clone, and the summary values computed on it are
                // copied back explicitly into the matching day of _forecast.Days further down.
                _todayCasts = _forecast.Days.Clone().FirstOrDefault(d => d.Date.Date == now.Date);

                if (_todayCasts != null)
                {
                    // Only hours from the current hour onward remain. At 14:30, entries from 14:00
                    // on are kept, so the totals below cover the rest of the day only.
                    _todayCasts.Forecast = _todayCasts.Forecast.Where(f => f.Time.Hour >= now.Hour).ToList();

                    // Den Niederschlag des ges. Tages auf den Stand des All-Day Eintrags setzen
                    _todayCasts.AllDay.Precipitation.Amount = _todayCasts.Forecast.Sum(d => d.Precipitation.Amount);
                    // Sunshine is summed over the same remaining hours as precipitation.
                    _todayCasts.AllDay.Sun = _todayCasts.Forecast.Sum(d => d.Sun);

                    // Den Wettersymbol des ges. Tages auf den Stand des nächsten Datensatz setzen
                    var next = _todayCasts?.Forecast.FirstOrDefault(c => c.Time.Hour >= now.Hour);
                    if (next != null)
                    {
                        // The day summary takes its probability and symbol from that entry's
                        // day-level fields, not from its hourly ones.
                        _todayCasts.AllDay.Precipitation.PoP = next.Precipitation.DayPoP;
                        _todayCasts.AllDay.WeatherSymbol = next.DayWeatherSymbol;
                    }

                    // The same date matched in the clone, so this lookup finds the day that
                    // ForecastList will show and receives the recomputed summary.
                    var fc = _forecast.Days.First(d => d.Date.Date == now.Date);
                    fc.AllDay.Precipitation.Amount = _todayCasts.AllDay.Precipitation.Amount;
                    fc.AllDay.Sun = _todayCasts.AllDay.Sun;
                    fc.AllDay.Precipitation.PoP = _todayCasts.AllDay.Precipitation.PoP;
                    fc.AllDay.WeatherSymbol = _todayCasts.AllDay.WeatherSymbol;
                }

                // Past days are dropped, so the list starts with today.
                ForecastList = new ObservableCollection<Day>(_forecast.Days.Where(f => f.Date.Date >= now.Date));
            }
            catch
            {
                // Any failure while building the display resets the list, the location texts and
                // the forecast, leaving an empty screen rather than partial data.
                ForecastList = new ObservableCollection<Day>();
                CurrentLocationCity = "";
                CurrentLocationState = "";
                CurrentLocationCountry = "";
                _forecast = null;
            }
        }

        private void SetDayScroller(DateTime now)
        {
            if (_forecast?.Days == null)
                return;

            // Wir runden erstmal auf die volle Stunde ab.
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);


            int maxWidth;
            try
            {
                // The widest entry measured so far sets the slot width. A null or empty
                // collection, or one with no positive widths, throws here and falls to -1.
                maxWidth = ScrollerCasts.Where(e => e.ElementWidth > 0).Max(e => e.ElementWidth);
            }
            catch
            {
                maxWidth = -1;
            }
            // 120 dp is the minimum slot width, which also covers the first build before any
            // widths are known.
            if (maxWidth < 120)
                maxWidth = 120;

            var display = DeviceDisplay.MainDisplayInfo;
            // Pixels divided by density gives device-independent units, the same unit as
            // ElementWidth.
            var screenWidth = display.Width / display.Density; // Breite in dp

            // Takes at most four days from today, flattens their hourly entries, keeps those at or
            // after the rounded hour, and caps the result at 96 entries.
            var scrollForecast = _forecast.Days.Where(fc => fc.Date.Date >= now.Date).OrderBy(d => d.Date).Take(4).SelectMany(fc => fc.Forecast).Where(fc => fc.Time >= now).OrderBy(d => d.Time).Take(24 * 4).ToList();

            // Enough slots to fill one screen width, rounded up. For example, 1080 px at density
            // 2.75 is about 392.7 dp, and 392.7 / 120 = 3.27, which rounds up to 4.
            var itemCount = Math.Ceiling(screenWidth / maxWidth);
            var todCount = scrollForecast.Count(c => c.Time.Date == now.Date);

            // All of today's remaining hours are always included, even when they exceed one screen
            // width.
            if (todCount >= itemCount)
                itemCount = todCount;

            var scrollerItems = new List<ScrollerData>();
            ScrollerData lastItem = null;
            // The loop stops at the computed count or when the entries run out, whichever comes
            // first.
            for (var i = 0; i < itemCount && i < scrollForecast.Count; i++)
            {
                var item = scrollForecast[i];
                if (lastItem != null)
                {
                    if (lastItem.Forecast.Time.Date < item.Time.Date)
                    {
                        // When the date changes between consecutive entries, a type 3 marker
                        // carrying the new date at midnight is inserted before the first entry of
                        // that day.
                        scrollerItems.Add(new ScrollerData(3, new Data { Time = item.Time.Date }, Lang.GetString("Prognose")));
                    }
                }
                // Type 0 marks entries for the current date and 1 later ones; the check uses
                // DateTime.Now rather than the rounded parameter.
                lastItem = new ScrollerData(item.Time.Date == DateTime.Now.Date ? 0 : 1, item, Lang.GetString("Prognose"));
                scrollerItems.Add(lastItem);
            }

            ScrollerCasts = new ObservableCollection<ScrollerData>(scrollerItems);

            // The header starts at the first strip item, or null when the strip is empty.
            ScrollerDate = ScrollerCasts.FirstOrDefault();
        }
    }
}
