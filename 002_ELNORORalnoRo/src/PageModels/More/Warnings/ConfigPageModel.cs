/*
 * Edits the storm-warning settings for one WeatherLocation passed to Init. Each time the page
 * appears, SetData reads the cached per-location configs, finds or creates this location's
 * LocationStormWarningConfig and checks the number of other enabled locations against the free or
 * WelvaZo limit. It then awaits the warning types and builds a list of header and type rows. The
 * toggle runs SetData again through LocationWarningToggledCommand, which _doTrigger blocks while
 * SetData runs. When the page disappears, the config is saved, push registration is renewed if the
 * save succeeded and push is on, and storm warnings are updated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FreshMvvm;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.Pages.More.Warnings;
using Plugin.PushNotification;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.PageModels.More.Warnings
{
    public class ConfigPageModel : BasePageModel
    {

        #region Members

        /// <summary>
        /// The config being edited; SetData replaces it each time, and ViewIsDisappearing saves it.
        /// </summary>
        private LocationStormWarningConfig _locationWarningConfig;
        /// <summary>
        /// Rows for the view: header rows with LayoutType 1, followed by type rows. Null while
        /// warnings for this location are off or no types were returned.
        /// </summary>
        private ObservableCollection<StormWarningConfig> _warningConfig;
        private string _locationName;
        private string _infoText;
        /// <summary>
        /// Whether this location may be switched on: true only while fewer other locations have
        /// warnings enabled than the current limit allows.
        /// </summary>
        private bool _locationWarningEnabled;
        private string _textPushDisabled;
        private bool _pushEnabled;

        /// <summary>
        /// Set only when Init receives a WeatherLocation; SetData reads _location.GeoId without a
        /// null check, so this page needs that init data.
        /// </summary>
        private WeatherLocation _location;
        /// <summary>
        /// DO NOT CHANGE!
        /// </summary>
        private bool _doTrigger;
        /// <summary>
        /// True between ViewIsAppearing and ViewIsDisappearing; SetData checks it after its await.
        /// </summary>
        private bool _isShown;

        private ICommand _infoTappedCommand;
        private ICommand _levelInfoTappedCommand;
        private ICommand _notWelvaZoItemTappedCommand;
        private ICommand _itemTappedCommand;
        private ICommand _locationWarningToggledCommand;

        #endregion

        #region Properties

        public LocationStormWarningConfig LocationWarningConfig
        {
            get => _locationWarningConfig;
            set
            {
                if (Equals(_locationWarningConfig, value))
                {
                    return;
                }
                _locationWarningConfig = value;
                // Also notifies the toggle command, so its binding is re-read together with the
                // new config.
                RaisePropertyChanged(nameof(LocationWarningToggledCommand));
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<StormWarningConfig> WarningConfig
        {
            get => _warningConfig;
            set
            {
                if (Equals(_warningConfig, value))
                {
                    return;
                }
                _warningConfig = value;
                RaisePropertyChanged();
            }
        }

        public string LocationName
        {
            get => _locationName;
            set
            {
                if (string.Equals(_locationName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _locationName = value;
                RaisePropertyChanged();
            }
        }

        public string InfoText
        {
            get => _infoText;
            set
            {
                if (string.Equals(_infoText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _infoText = value;
                RaisePropertyChanged();
            }
        }

        public bool LocationWarningEnabled
        {
            get => _locationWarningEnabled;
            set
            {
                if (_locationWarningEnabled == value)
                {
                    return;
                }
                _locationWarningEnabled = value;
                RaisePropertyChanged();
            }
        }

        public string TextPushDisabled
        {
            get => _textPushDisabled;
            set
            {
                if (string.Equals(_textPushDisabled, value, StringComparison.Ordinal))
                {
                    return;
                }
                _textPushDisabled = value;
                RaisePropertyChanged();
            }
        }

        public bool PushEnabled
        {
            get => _pushEnabled;
            set
            {
                if (_pushEnabled == value)
                {
                    return;
                }
                _pushEnabled = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Commands

        public ICommand InfoTappedCommand => _infoTappedCommand
            ?? (_infoTappedCommand = new Command(async item =>
            {
                // The parameter is the row's StormWarningConfig; its Type is passed as init data
                // to InfoPageModel.
                await CoreMethods.PushPageModel<InfoPageModel>(((StormWarningConfig) item).Type);
            }));

        public ICommand LevelInfoTappedCommand => _levelInfoTappedCommand
            ?? (_levelInfoTappedCommand = new Command(async () =>
            {
                // Opens the warning-level explanation with true as its init data.
                await CoreMethods.PushPageModel<WarningLevelPageModel>(true);
            }));

        public ICommand NotWelvaZoItemTappedCommand => _notWelvaZoItemTappedCommand
            ?? (_notWelvaZoItemTappedCommand = new Command(() =>
            {
                // Asks the app to start login through a "GoToLogin" message. SetData attaches this
                // command to locked WelvaZo rows.
                MessagingCenter.Send(((App) Application.Current), "GoToLogin");
            }));

        /// <summary>
        /// Alert types flagged WelvaZo need a logged-in user; otherwise the login flow is opened
        /// instead of the detail page.
        /// </summary>
        public ICommand ItemTappedCommand => _itemTappedCommand
            ?? (_itemTappedCommand = new Command<StormWarningConfig>(async item =>
            {
                // NOT AUTHORIZED
                if (!Settings.WelvaZo && item.Type.WelvaZo)
                {
                    MessagingCenter.Send(((App)Application.Current), "GoToLogin");
                    return;
                }
                // Authorized taps open the detail page with the row's type as init data.
                await CoreMethods.PushPageModel<InfoPageModel>(item.Type);
            }));

        public ICommand LocationWarningToggledCommand => _locationWarningToggledCommand
            ?? (_locationWarningToggledCommand = new Command(() =>
            {
                // Ignored while SetData is rebuilding and after the page has left, so programmatic
                // changes to the toggle do not restart SetData.
                if (!_doTrigger) return;
                // Passes the bound config's current WarningsEnabled; a missing config counts as
                // disabled.
                SetData(LocationWarningConfig?.WarningsEnabled ?? false);
            }));


        /// <inheritdoc />
        public ConfigPageModel(
            ISettings settings,
            IBoilerPlate boilerPlate,
            IRepository repository,
            IResources lang)
            : base(settings, boilerPlate, repository, lang)
        {
            Title = lang.GetString(key: "Unwetterwarnungen");
        }

        #endregion

        #region Instance Methods

        /// <inheritdoc />
        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData is WeatherLocation location)
            {
                _location = location;

                // Name and the admin/country text are joined with no separator.
                LocationName = $"{_location.Name}{_location.AdminNameCountryCode}";
                InfoText = Lang.GetString("WeatherWarningsAktivate");
                // Starts disabled until SetData has checked the limit.
                LocationWarningEnabled = false;
            }

            // A null Settings counts as push disabled.
            PushEnabled = Settings?.PushEnabled ?? false;
            TextPushDisabled = Lang.GetString("Key-ACHTUNG: Push-Benachrichtigungen sind derzeit deaktiviert");
        }

        /// <inheritdoc />
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            _isShown = true;
            // fromInit true keeps the stored enabled state, and the false argument is not applied.
            SetData(false, true);
        }

        /// <inheritdoc />
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            // Cleared first, so toggle events during teardown do not start SetData.
            _doTrigger = false;
            // A SetData still waiting for the warning types sees this after its await and stops.
            _isShown = false;
            // Save config to backend...
            if (Repository.SaveStormWarningConfig(LocationWarningConfig) && Settings.PushEnabled)
            {
                // Is in preference screen, only if pushEnabled is true
                if (!string.IsNullOrEmpty(CrossPushNotification.Current?.Token))
                {
                    // Chooses between the repository and the helper for registration, based on a
                    // static setting.
                    if (!Classes.Settings.WebwoPush)
                    {
                        Repository.RegisterPush(CrossPushNotification.Current.Token);
                    }
                    else
                    {
                        Helper.RegisterPushWebwo(CrossPushNotification.Current.Token);
                    }
                }
            }
            // Update widget(s)... But only if neccessary
            Repository.UpdateStormWarnings(true);
            // Called last, after the save and the storm warning update have been started.
            base.ViewIsDisappearing(sender, e);
        }

        /// <summary>
        /// Runs synchronously up to the await on GetStormWarningTypes, so LocationWarningConfig and
        /// the limit text are already set when callers continue; the row list follows later.
        /// </summary>
        private async void SetData(bool enabled, bool fromInit = false)
        {
            // Blocks the toggle command until the end of this method, because setting
            // LocationWarningConfig below raises notifications for that command.
            _doTrigger = false;
            var cache = Repository.GetStormWarningConfig();
            int configCount;
            LocationStormWarningConfig locationConfig;
            if (cache?.Value != null)
            {
                // Matches by GeoId and skips null entries; no match leaves locationConfig null.
                locationConfig = cache.Value.FirstOrDefault(wc => wc != null && wc.Id == _location.GeoId);
                // Can be invoked from init method...
                if (!fromInit)
                {
                    // new value comes from the toggle switch...
                    if (locationConfig == null)
                    {
                        // Only on a toggle for a location without a cached entry; the new config
                        // takes the toggle value on the next line.
                        locationConfig = new LocationStormWarningConfig(
                            _location.GeoId,
                            _location.Latitude,
                            _location.Longitude,
                            _location.PostalCode,
                            _location.Name,
                            _location.AdminName,
                            _location.CountryCode);
                    }
                    locationConfig.WarningsEnabled = enabled;
                }

                // Counts only other locations with warnings on, so this location never counts
                // against its own limit. For example, with a limit of 2 and two other enabled
                // locations, configCount is 2 and the toggle is disabled.
                configCount = cache.Value.Count(wc =>
                    wc != null && wc.Id != _location.GeoId && wc.WarningsEnabled);
            }
            else
            {
                // Without a cache nothing counts against the limit, so the toggle stays enabled.
                locationConfig = null;
                // No data found for any storm warning config
                configCount = 0;
            }
            // You can only add x number of configs, so we have to check if its allowed to add a new one...
            var isWelvaZo = Settings != null && Settings.WelvaZo;
            // Logged-in WelvaZo users get a separate limit from free users.
            var configMax = isWelvaZo ? Classes.Settings.StormWarningWelvaZo : Classes.Settings.StormWarningFree;
            LocationWarningEnabled = configCount < configMax;
            // Three texts: the normal hint when allowed, otherwise a limit message that depends on
            // whether the user is logged in with WelvaZo.
            InfoText = LocationWarningEnabled
                ? Lang.GetString("WeatherWarningsAktivate")
                : isWelvaZo
                    ? Lang.GetString("WeatherWarningsToManyLogin")
                    : Lang.GetString("WeatherWarningsToManyFree");

            // Reached when there is no cache, or on the init path when the cache has no entry for
            // this location.
            if (locationConfig == null)
            {
                // No warning config for this location found. Create a dynamic and selected default config...
                locationConfig = new LocationStormWarningConfig(
                    _location.GeoId,
                    _location.Latitude,
                    _location.Longitude,
                    _location.PostalCode,
                    _location.Name,
                    _location.AdminName,
                    _location.CountryCode);
                // On the init path the constructor's default for WarningsEnabled is kept.
                if (!fromInit)
                {
                    // In this case the value and parameter "enabled" are always the same.
                    locationConfig.WarningsEnabled = enabled;
                }
            }

            // Raises notifications for the toggle command, which _doTrigger being false turns into
            // a no-op.
            LocationWarningConfig = locationConfig;

            // The page may disappear during this await; the _isShown check below handles that.
            var stormWarningTypes = await Repository.GetStormWarningTypes(false);
            // The page left while the alert types loaded: its config is saved already, and the
            // next appearance builds the list anew.
            if (!_isShown) return;
            // If no types are returned, the list is cleared.
            if (stormWarningTypes != null)
            {
                // Type rows are built only while warnings for this location are on.
                if (LocationWarningConfig.WarningsEnabled)
                {
                    var list = new List<StormWarningConfig>();
                    // default type first...
                    foreach (var welvaZoGroup in new[] { false, true })
                    {
                        // Der Header...
                        list.Add(new StormWarningConfig
                        {
                            Headline = !welvaZoGroup
                                ? Lang.GetString("DWD")
                                : Lang.GetString("Meteosafe"),
                            LayoutType = 1,
                        });
                        // Befuellen...
                        foreach (var type in stormWarningTypes.Where(t => t.WelvaZo == welvaZoGroup))
                        {
                            // IF NOT; create a new default dynamic config...
                            var conf = LocationWarningConfig.WarningConfig.FirstOrDefault(
                                wc => wc.Type.Type == type.Type);
                            // Types with no saved entry get a disabled config, which is added to
                            // the location config so the save on disappearing includes it.
                            if (conf == null)
                            {
                                // dynamic config is disabled per default...
                                conf = new StormWarningConfig
                                {
                                    Enabled = false,
                                    Type = type,
                                    Show = _location.CountryCode.ToLower().Equals("de"),
                                };
                                LocationWarningConfig.WarningConfig.Add(conf);
                            }
                            else
                            {
                                // Show is recomputed for existing entries too, because the
                                // location's country code decides it, not the stored value.
                                conf.Show = _location.CountryCode.ToLower().Equals("de");
                            }
                            if (type.WelvaZo)
                            {
                                // Layout 3 is the usable WelvaZo row, 4 the locked row whose tap
                                // opens login; 2 is the normal row, 1 a header.
                                if (Settings.WelvaZo)
                                {
                                    conf.LayoutType = 3;
                                }
                                else
                                {
                                    conf.LayoutType = 4;
                                    // Only locked rows get this tap command; other rows keep
                                    // whatever Command they already have.
                                    conf.Command = NotWelvaZoItemTappedCommand;
                                }
                            }
                            else
                            {
                                conf.LayoutType = 2;
                            }
                            // Every type row gets the info command, whether it is locked or not.
                            conf.InfoCommand = InfoTappedCommand;
                            // Dann eintragen
                            list.Add(conf);
                        }
                    }
                    // Eintragen...
                    WarningConfig = new ObservableCollection<StormWarningConfig>(list);
                }
                else
                {
                    // Warnings are off for this location, so the list is hidden.
                    WarningConfig = null;
                }
            }
            else
            {
                WarningConfig = null;
            }

            // Set again only on a complete run; after the early return it stays false, as
            // ViewIsDisappearing already set it.
            _doTrigger = true;
        }

        #endregion
    }
}
