/*
 * Sets up and runs the application shell: the constructor registers services, resolves settings,
 * repository and cache from FreshIOC, builds the tabbed main page through SetLanguage, and
 * forwards display changes as messages. OnStart wires the push notification events, delivers any
 * pending widget location, refreshes repository data and applies the system theme. OnResume does
 * the theme and data refresh again and brings push registration in line with the PushEnabled
 * setting. Pushes whose pushType is "WeatherWarning" are turned into a StormWarning by HandlePush
 * and published. Almost all contact with pages goes through MessagingCenter string messages, so
 * subscribers must use the same names and sender types.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using FreshMvvm;
using FENRATRA.Weather.Models;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.L10n;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.AndroidWidget;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.PageModels.Favorites;
using ELNORO.RalnoRo.PageModels.Maps;
using ELNORO.RalnoRo.PageModels.More;
using ELNORO.RalnoRo.PageModels.Trend;
using ELNORO.RalnoRo.PageModels.Weather;
using Plugin.PushNotification;
using Xamarin.CommunityToolkit.Helpers;
using StormWarningType = FENRATRA.Weather.Models.StormWarningType;

namespace ELNORO.RalnoRo
{
    public partial class App : Application
    {

        /// <summary>
        /// Not readonly: the push and resume handlers re-resolve _settings and _repository when
        /// they are null. On Android, when IFormsIsInitialized reports false, they come from a
        /// ClassContainer. On iOS they come from FreshIOC.
        /// </summary>
        private ISettings _settings;
        private IRepository _repository;

        /// <summary>
        /// Assigned only in the constructor. SetLanguage uses it to drop language-specific cached
        /// data when the service language changes.
        /// </summary>
        private readonly ICache _cache;
        public static Resources Lang;

        /// <summary>
        /// Read once in the constructor from the platform's Medium size for Label. It is static so
        /// other code can use it without an App instance.
        /// </summary>
        public static double MediumFontSize;


        /// <summary>
        /// Pending location to open. OnStart or OnResume sends it as "WeatherLocationUpdate" and
        /// then sets it back to null, so each value is delivered only once.
        /// </summary>
        FavoritesWeatherLocation _widgetLocation;
        public FavoritesWeatherLocation WidgetLocation
        {
            get => _widgetLocation;
            set {
                if (Equals(_widgetLocation, value)) return;
                _widgetLocation = value;
                OnPropertyChanged(nameof(WidgetLocation));
            }
        }

        /// <summary>
        /// When true, every OnResume sends "GoToHome". Nothing here resets it, so the jump repeats
        /// on each resume until other code sets it to false.
        /// </summary>
        bool _startHome;
        public bool StartHome
        {
            get => _startHome;
            set {
                if (_startHome == value) return;
                _startHome = value;
                OnPropertyChanged("StartHome");
            }
        }


        /// <summary>
        /// Last theme that was applied, compared by UpdateTheme. It starts at the enum's default
        /// value, so the first check returns early if the system theme equals that default.
        /// </summary>
        public static Theme AppTheme { get; set; }

        public App()
        {

            // Turns off iOS accessibility scaling for named font sizes. It is set before
            // InitializeComponent and before MediumFontSize is read below.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);

            InitializeComponent();

            // Replaces FreshMvvm's page lookup. It must be set before any page model is resolved,
            // which first happens in InitMainPage via SetLanguage.
            FreshPageModelResolver.PageModelMapper = new PageModelMapper();

            // Registration must come before the Resolve calls that follow and before SetLanguage
            // resolves IResources.
            AppModule.Register();
            _settings = FreshIOC.Container.Resolve<ISettings>();
            _repository = FreshIOC.Container.Resolve<IRepository>();
            _cache = FreshIOC.Container.Resolve<ICache>();

            // Track has to run before IsFirstLaunchForCurrentVersion is read below.
            VersionTracking.Track();
            // Passing true forces a resource import and a fresh main page even when the language
            // has not changed.
            SetLanguage(true);
            MediumFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            // Runs once after each install or update. Terms and content pages are refreshed, and
            // on Android with push disabled, "GoToPushSettings" is sent with App as the sender
            // type.
            if (VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                _repository.UpdateTermsAndConditions(true);
                _repository.UpdateAppContentPages(true);
                if (Device.RuntimePlatform == Device.Android && !_settings.PushEnabled)
                {
                    MessagingCenter.Send(this, "GoToPushSettings");
                }
            }
            // The orientation is wrapped in a DeviceOrientationChangeMessage and sent from the
            // main thread, so subscribers may touch UI directly.
            DeviceDisplay.MainDisplayInfoChanged += (sender, args) => 
            {
                var msg = new DeviceOrientationChangeMessage() { Orientation = args.DisplayInfo.Orientation };
                Device.BeginInvokeOnMainThread(() =>
                {
                    MessagingCenter.Send<DeviceOrientationChangeMessage>(msg, DeviceOrientationChangeMessage.MessageId);
                });
            };
        }

        /// <summary>
        /// Compares Helper.ServiceLangCode with the stored LastLangCode. A change stores the new
        /// code, clears the TermsAndConditions flag, deletes the language cache and forces init.
        /// Example: stored "de" and service "en" rebuilds the main page even when init is false.
        /// When init is true, resources are imported, every tab is recreated with fresh titles and
        /// IBoilerPlate is reloaded.
        /// </summary>
        public void SetLanguage(bool init)
        {
            var lang = FreshIOC.Container.Resolve<IResources>();

            var serviceLangCode = Helper.ServiceLangCode();
            // Storing the code when none exists means the first call never counts as a language
            // change.
            if (_settings.LastLangCode == null)
            {
                _settings.LastLangCode = serviceLangCode;
            }
            if (serviceLangCode != _settings.LastLangCode)
            {
                _settings.LastLangCode = serviceLangCode;
                _settings.TermsAndConditions = false;
                _cache.DeleteLangCacheData();

                init = true;
            }

            if (init)
            {
                lang.Import();
                InitMainPage(lang);
                FreshIOC.Container.Resolve<IBoilerPlate>().Reload(lang);
            }
        }

        /// <summary>
        /// Builds five tabs in a fixed order, with titles looked up by resource key. Assigning
        /// MainPage replaces the previous container, so existing navigation stacks are discarded.
        /// OnStart casts MainPage back to TabbedNavigationContainer.
        /// </summary>
        void InitMainPage(IResources lang)
        {
            var tabBar = new TabbedNavigationContainer(_settings);
            tabBar.AddTab<WeatherPageModel>(lang.GetString("Wetter"), "wetter.png", null);
            tabBar.AddTab<WeatherTrendPageModel>(lang.GetString("Trend"), "trend.png");
            tabBar.AddTab<MapListPageModel>(lang.GetString("Karten"), "karten.png");
            tabBar.AddTab<FavoritesPageModel>(lang.GetString("Favoriten"), "favoriten.png");

            tabBar.AddTab<MorePageModel>(lang.GetString("Mehr"), "mehr.png");
            MainPage = tabBar;
        }

        protected override async void OnStart()
        {
            // After making sure services exist, a non-empty token with push enabled is registered
            // only when LastPushReg is more than two days old. With push disabled, the server
            // registration is removed and LastPushReg is reset to MinValue, so the next enable
            // registers at once.
            CrossPushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                ClassContainer classContainer = null;
                // Services resolved from a temporary ClassContainer depend on it, and it is
                // disposed at the end of the handler.
                if (Device.RuntimePlatform == Device.Android && !DependencyService.Get<IFormsIsInitialized>().IsInitialized())
                {
                    classContainer = new ClassContainer();
                    if (_repository == null)
                    {
                        _repository = classContainer.Resolve<IRepository>();
                    }
                    if (_settings == null)
                    {
                        _settings = classContainer.Resolve<ISettings>();
                    }
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (_repository == null)
                    {
                        _repository = FreshIOC.Container.Resolve<IRepository>();
                    }
                    if (_settings == null)
                    {
                        _settings = FreshIOC.Container.Resolve<ISettings>();
                    }
                }
                if (!string.IsNullOrWhiteSpace(p.Token))
                {
                    if (_settings.PushEnabled)
                    {
                        // Example: with LastPushReg three days ago, the value is earlier than Now
                        // minus two days, so registration runs. With it one day ago, nothing
                        // happens.
                        if (_settings.LastPushReg < DateTime.Now.AddDays(-2))
                        {
                            // The static WebwoPush flag selects the path. The repository path
                            // records LastPushReg only when RegisterPush returns true. The Helper
                            // path does not update LastPushReg here.
                            if (!Settings.WebwoPush)
                            {
                                // Task wraps the async lambda as an Action, so t finishes at the
                                // lambda's first await. The handler does not wait for registration
                                // to finish.
                                Task t = new Task((async () =>
                                {
                                    bool regResult = await _repository.RegisterPush(CrossPushNotification.Current.Token);
                                    if (regResult)
                                    {
                                        _settings.LastPushReg = DateTime.Now;
                                    }
                                }));
                                t.Start();
                            }
                            else
                            {
                                Helper.RegisterPushWebwo(CrossPushNotification.Current.Token);
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(CrossPushNotification.Current.Token))
                    {
                        // Removal uses the token from the event arguments and clears LastPushReg
                        // without checking the result.
                        Task tDel = new Task((async () =>
                        {
                            await _repository.UnRegisterPush(p.Token);
                            _settings.LastPushReg = DateTime.MinValue;
                        }));
                        tDel.Start();
                    }
                }

                classContainer?.Dispose();
            };
            CrossPushNotification.Current.OnNotificationReceived += (s, p) =>
            {
            };
            // Tapping an action and opening a notification are handled the same way.
            CrossPushNotification.Current.OnNotificationAction += (s, p) => 
            {
                HandlePush(p);
            };
            CrossPushNotification.Current.OnNotificationOpened += (s, p) => 
            {                
                HandlePush(p);
            };
            CrossPushNotification.Current.OnNotificationError += (source, args) => 
            {
            };
            CrossPushNotification.Current.OnNotificationDeleted += (s, p) => 
            {
            };


            // A location set before start is delivered here and then cleared, so OnResume does not
            // send it again.
            if(WidgetLocation != null)
            {
                MessagingCenter.Send(this, "WeatherLocationUpdate", (WeatherLocation)WidgetLocation);
                WidgetLocation = null;
            }

            _repository.UpdateTermsAndConditions(true);
            _repository.UpdateAppContentPages(true);
            _repository.UpdateStormWarnings(false);
            // Awaited before the Android tab colours below, because those colours are read from
            // the resource dictionary that UpdateTheme may replace.
            await UpdateTheme();

            if(Device.RuntimePlatform == Device.Android)
            {
                // The cast relies on MainPage having been set by InitMainPage.
                var tabBar = (TabbedNavigationContainer)MainPage;
                tabBar.BarBackgroundColor = (Color)Current.Resources["BarBackgroundColorAndroid"];
                tabBar.BarTextColor = (Color)Current.Resources["BarTintColor"];
            }
        }

        /// <summary>
        /// Acts only on pushType "WeatherWarning"; other pushes are ignored. The repository is
        /// ensured and the storm warnings are force-updated. A StormWarning is then filled from
        /// optional payload keys, and a missing or unparseable value leaves that property unset.
        /// The result goes out as "PushMessage".
        /// </summary>
        private void HandlePush(PushNotificationResponseEventArgs p) {
            var lang = FreshIOC.Container.Resolve<IResources>();
            if (p.Data.ContainsKey("pushType") && ((string)p.Data["pushType"]) == ("WeatherWarning"))
            {
                ClassContainer classContainer = null;
                // Only the repository is needed here. If neither platform branch applies, it stays
                // null, which is why the next call uses ?.
                if (_repository == null)
                {
                    if (Device.RuntimePlatform == Device.Android && !DependencyService.Get<IFormsIsInitialized>().IsInitialized())
                    {
                        classContainer = new ClassContainer();
                        _repository = classContainer.Resolve<IRepository>();
                    }
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        _repository = FreshIOC.Container.Resolve<IRepository>();
                    }
                }

                _repository?.ForceUpdateStormWarnings();

                StormWarning newWarning = new StormWarning();
                string warningId = "";
                bool hasDir = false;
                // Defaults used when warning_type is absent, does not parse, or hits the default
                // case: an empty id, no direction flag and source DWD.
                var source = StormWarningSource.DWD;
                // Android reads title and body from top-level keys. Other platforms read the
                // aps.alert keys.
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (p.Data.ContainsKey("title"))
                    {
                        newWarning.Headline = (string)p.Data["title"];
                    }
                    if (p.Data.ContainsKey("body"))
                    {
                        newWarning.Description = (string)p.Data["body"];
                    }
                }
                else
                {
                    if (p.Data.ContainsKey("aps.alert.title"))
                    {
                        newWarning.Headline = (string)p.Data["aps.alert.title"];
                    }
                    if (p.Data.ContainsKey("aps.alert.body"))
                    {
                        newWarning.Description = (string)p.Data["aps.alert.body"];
                    }
                }
                if (p.Data.ContainsKey("warning_locName"))
                {
                    newWarning.Name = (string)p.Data["warning_locName"];
                }
                // Matching ignores case, so "dwd" and "DWD" give the same value.
                if (p.Data.ContainsKey("warning_source") && Enum.TryParse((string)(p.Data["warning_source"]), true, out StormWarningSource warningSource))
                {
                    newWarning.Type = new Models.StormWarning.StormWarningType
                    {
                        Source = warningSource
                    };
                }
                if (p.Data.ContainsKey("warning_type") && Enum.TryParse((string)(p.Data["warning_type"]), true, out StormWarningType warningType))
                {
                    if (newWarning.Type == null)
                    {
                        newWarning.Type = new Models.StormWarning.StormWarningType();
                    }
                    newWarning.Type.Type = warningType;
                    // Maps each type to a resource id prefix. Types that set hasDir also switch
                    // the source to WelvaZo. Example: "hagel" parses to Hagel, giving id
                    // "dwd_hail", name key "dwd_hail_name" and source DWD. An unmatched value
                    // keeps the empty id, so the lookups use "_name" and "_description".
                    switch (newWarning.Type.Type)
                    {
                        case StormWarningType.Unwetter:
                            warningId = "dwd_thunderstorm";
                            break;
                        case StormWarningType.Windboen:
                            warningId = "dwd_wind";
                            break;
                        case StormWarningType.Tornado:
                            warningId = "dwd_tornado";
                            break;
                        case StormWarningType.Starkregen:
                            warningId = "dwd_rain";
                            break;
                        case StormWarningType.Hagel:
                            warningId = "dwd_hail";
                            break;
                        case StormWarningType.Schneefall:
                            warningId = "dwd_snowfall";
                            break;
                        case StormWarningType.Schneeverwehung:
                            warningId = "dwd_snowdrift";
                            break;
                        case StormWarningType.Nebel:
                            warningId = "dwd_fog";
                            break;
                        case StormWarningType.Frost:
                            warningId = "dwd_frost";
                            break;
                        case StormWarningType.Glatteisbildung:
                            warningId = "dwd_glaze";
                            break;
                        case StormWarningType.Tauwetter:
                            warningId = "dwd_thaw";
                            break;
                        case StormWarningType.Leitungsschwingung:
                            warningId = "dwd_powerlinevibration";
                            break;
                        case StormWarningType.Hochwasser:
                            warningId = "flashflood";
                            hasDir = true;
                            source = StormWarningSource.WelvaZo;
                            break;
                        case StormWarningType.UV:
                            warningId = "dwd_uv";
                            break;
                        case StormWarningType.Hitze:
                            warningId = "dwd_heat";
                            break;
                        case StormWarningType.Gewitter:
                            warningId = "wind";
                            hasDir = true;
                            source = StormWarningSource.WelvaZo;
                            break;
                        case StormWarningType.Regen:
                            warningId = "rainfall";
                            hasDir = true;
                            source = StormWarningSource.WelvaZo;
                            break;
                        case StormWarningType.BlitzZug:
                            warningId = "stormtracking";
                            hasDir = true;
                            source = StormWarningSource.WelvaZo;
                            break;
                        case StormWarningType.Reif:
                            warningId = "frost_2m";
                            hasDir = true;
                            source = StormWarningSource.WelvaZo;
                            break;
                        case StormWarningType.Glatteis:
                            warningId = "frost_ground";
                            hasDir = true;
                            source = StormWarningSource.WelvaZo;
                            break;
                        case StormWarningType.Extremhitze:
                            warningId = "heat";
                            hasDir = true;
                            source = StormWarningSource.WelvaZo;
                            break;
                        case StormWarningType.Schneelast:
                            warningId = "snow";
                            hasDir = true;
                            source = StormWarningSource.WelvaZo;
                            break;
                        default:
                            break;
                    }
                    newWarning.Type.Name = lang.GetString(warningId + "_name");
                    newWarning.Type.Id = warningId;
                    // This overwrites any source taken from warning_source. The payload's source
                    // is kept only when warning_type is missing or does not parse; otherwise it is
                    // DWD, or WelvaZo for the types that set hasDir.
                    newWarning.Type.Source = source;
                    newWarning.Type.Description = lang.GetString(warningId + "_description");
                    newWarning.Type.WelvaZo = hasDir;
                }
                // The intensity is parsed case-insensitively into StormWarningLevel; any other
                // text leaves Level unset.
                if (p.Data.ContainsKey("warning_intensity") && Enum.TryParse((string)(p.Data["warning_intensity"]), true, out StormWarningLevel warningLevel))
                {
                    newWarning.Level = warningLevel;
                }

                // DateTime.TryParse follows the device's current culture, so the accepted date
                // formats vary by locale.
                if (p.Data.ContainsKey("warning_start") && DateTime.TryParse((string)(p.Data["warning_start"]), out DateTime warningStart))
                {
                    newWarning.ValidFrom = warningStart;
                }
                if (p.Data.ContainsKey("warning_end") && DateTime.TryParse((string)(p.Data["warning_end"]), out DateTime warningEnd))
                {
                    newWarning.ValidTo = warningEnd;
                }
                if (p.Data.ContainsKey("warning_creation") && DateTime.TryParse((string)(p.Data["warning_creation"]), out DateTime warningCreation))
                {
                    newWarning.DateTime = warningCreation;
                }
                // Rounded to a whole number with Math.Round's default to-even rule: "7.6" gives 8,
                // and 12.5 gives 12. Parsing also follows the current culture's decimal separator.
                if (p.Data.ContainsKey("warning_distance") && double.TryParse((string)(p.Data["warning_distance"]), out double warningDistance))
                {
                    newWarning.Distance = (int)Math.Round(warningDistance);
                }
                // Current has the static type Application, so subscribers must register for
                // Application senders with a StormWarning argument, not App senders.
                MessagingCenter.Send(Current, "PushMessage", newWarning);

                // Disposed only after the warning is sent, since the repository may have come from
                // this container.
                classContainer?.Dispose();
            }
        }

        /// <summary>
        /// After the theme check and an optional jump home, either the pending widget location is
        /// delivered, or a full refresh runs. The refresh covers data, storm warnings, content
        /// pages, the login check and push registration. When a widget location is pending, that
        /// refresh is skipped for this resume.
        /// </summary>
        protected override async void OnResume()
        {
            await UpdateTheme();
            if (StartHome)
            {
                // Sent with an Application sender, like GoToHome below.
                MessagingCenter.Send(Current, "GoToHome");
            }
            if (WidgetLocation != null)
            {
                MessagingCenter.Send(this, "WeatherLocationUpdate", (WeatherLocation)WidgetLocation);
                WidgetLocation = null;
            }
            else
            {
                // Pages subscribed to "RefreshData" reload while the services below are resolved.
                MessagingCenter.Send(this, "RefreshData");

                ClassContainer classContainer = null;
                if (Device.RuntimePlatform == Device.Android && !DependencyService.Get<IFormsIsInitialized>().IsInitialized())
                {
                    classContainer = new ClassContainer();
                    if (_repository == null)
                    {
                        _repository = classContainer.Resolve<IRepository>();
                    }
                    if (_settings == null)
                    {
                        _settings = classContainer.Resolve<ISettings>();
                    }
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (_repository == null)
                    {
                        _repository = FreshIOC.Container.Resolve<IRepository>();
                    }
                    if (_settings == null)
                    {
                        _settings = FreshIOC.Container.Resolve<ISettings>();
                    }
                }
                // The repository refreshes storm warnings and content pages with false as the
                // argument, where OnStart passes true for content pages.
                _repository.UpdateStormWarnings(false);
                _repository.UpdateAppContentPages(false);

                // The login check runs only for WelvaZo users, and only when the last check is more
                // than one day old. A reset password is reported separately from an expired login.
                if (_settings.WelvaZo)
                {
                    if(_settings.LastLoginCheck < DateTime.Now.AddDays(-1))
                    {
                        var result = await Helper.CheckUser();
                        if (!result.TokenValid)
                        {
                            if (result.PasswordReset)
                            {
                                MessagingCenter.Send(this, "PasswordReset");
                            }
                            else
                            {
                                MessagingCenter.Send(this, "LoginExpired");
                            }
                        }
                    }
                }

                // With a token, push enabled means re-registering after two days, using the same
                // rule as the token refresh handler. Push disabled means the server registration
                // is removed and the platform registration is dropped as well.
                if (!String.IsNullOrWhiteSpace(CrossPushNotification.Current.Token))
                {
                    if (_settings.PushEnabled)
                    {
                        if (_settings.LastPushReg < DateTime.Now.AddDays(-2))
                        {
                            if (!Settings.WebwoPush)
                            {
                                Task t = new Task((async () =>
                                {
                                    bool regResult = await _repository.RegisterPush(CrossPushNotification.Current.Token);
                                    if (regResult)
                                    {
                                        _settings.LastPushReg = DateTime.Now;
                                    }
                                }));
                                t.Start();
                            }
                            else
                            {
                                Helper.RegisterPushWebwo(CrossPushNotification.Current.Token);
                            }
                        }
                    }
                    else
                    {
                        Task tDel = new Task((async () =>
                        {
                            await _repository.UnRegisterPush(CrossPushNotification.Current.Token);
                            _settings.LastPushReg = DateTime.MinValue;
                        }));
                        tDel.Start();
                        CrossPushNotification.Current.UnregisterForPushNotifications();
                    }
                }
                else if (_settings.PushEnabled)
                {
                    CrossPushNotification.Current.RegisterForPushNotifications();
                    if (!Settings.WebwoPush)
                    {
                        Task t = new Task((async () =>
                        {
                            bool regResult = await _repository.RegisterPush(CrossPushNotification.Current.Token);
                            if (regResult)
                            {
                                _settings.LastPushReg = DateTime.Now;
                            }
                        }));
                        t.Start();
                    }
                    else
                    {
                        Helper.RegisterPushWebwo(CrossPushNotification.Current.Token);
                    }
                }

                // Disposed last, because _repository and _settings may be used by the tasks
                // started above.
                classContainer?.Dispose();
            }
        }

        /// <summary>
        /// Follows the phone's light or dark mode (App.xaml starts light): a changed mode brings its
        /// theme's colours and SVG icons and is told to the pages on screen.
        /// </summary>
        async Task UpdateTheme()
        {
            var theme = await DependencyService.Get<ITheme>().GetOperatingSystemTheme();
            if (theme == AppTheme)
                return;
            AppTheme = theme;
            // The whole Resources dictionary is swapped for the theme's dictionary. The cast gives
            // both branches the ResourceDictionary type.
            Resources = theme == Theme.Dark ? new Styles.DarkTheme() : (ResourceDictionary)new Styles.WhiteTheme();
            // Pages receive the new Theme value with App as the sender type.
            MessagingCenter.Send(this, "DarkModeUpdate", theme);
        }

        /// <summary>
        /// Public entry for other code; the sender is Application, so it reaches the same
        /// subscribers as the StartHome jump in OnResume.
        /// </summary>
        public void GoToHome()
        {
            MessagingCenter.Send(Current, "GoToHome");
        }

        /// <summary>
        /// Forwards the request as "WidgetSearchRequest" with App as the sender type and
        /// LocationRequest as the argument.
        /// </summary>
        public void OpenSearchPage(LocationRequest request){
            MessagingCenter.Send(this, "WidgetSearchRequest", request);
        }
    }
}
