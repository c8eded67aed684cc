using System;
using System.Collections.Generic;
using System.ComponentModel;
using ELNORO.RalnoRo.Controls;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using Xamarin.Essentials;

namespace ELNORO.RalnoRo.Classes
{
    /// <summary>
    /// The app's configuration (static) and the user's settings, which are kept through the cache
    /// under their property names. PropertyChanged.Fody weaves the setters to raise PropertyChanged,
    /// so bindings on Settings.WelvaZo follow a login or logout.
    /// </summary>
    public class Settings : ISettings, INotifyPropertyChanged
    {
        #region Configuration

        /// <summary>
        /// Backend base URL; the service paths are appended to it, so it ends with '/'.
        /// </summary>
        public static readonly string WelvaZoServiceUrl = Environment.GetEnvironmentVariable("WELVAZO_SERVICE_URL") ?? "http://127.0.0.1:5080/";
        public const string WelvaZoServiceUser = "app";
        public const string WelvaZoServicePassword = "app";
        public const string KachelmannServiceUser = "maps";
        public const string KachelmannServicePassword = "maps";
        /// <summary>
        /// False registers push tokens with the backend (Repository.RegisterPush), true with
        /// Helper.RegisterPushWebwo.
        /// </summary>
        public static readonly bool WebwoPush = false;
        public const string PaswordResetUrl = "https://idp.example/federation/up/pwreset";

        /// <summary>
        /// Most locations that may have storm warnings switched on, for premium and free users.
        /// </summary>
        public const int StormWarningWelvaZo = 10;
        public const int StormWarningFree = 1;

        /// <summary>
        /// Minutes back from now (so negative) after which cached data counts as stale.
        /// </summary>
        public const double ForecastUpdateInterval = -15;
        public const double XlForecastUpdateInterval = -60;
        public const double WeatherModelTypesUpdateInterval = -1440;
        public const double MapsUpdateInterval = -5;
        public const double StormWarningTypesUpdateInterval = -1440;
        public const double StormWarningsUpdateInterval = -5;
        public const double ContentPagesUpdateInterval = -720;
        public const double AppUpdateInterval = -1440;
        public const double TermsAndConditionsUpdateInterval = -1440;

        /// <summary>
        /// The place used when the device position is not available.
        /// </summary>
        public const double DefaultLatitude = 51.3127;
        public const double DefaultLongitude = 9.4797;
        public const string DefaultCity = "Kassel";
        public const string DefaultAdminArea = "Hessen";
        public const string DefaultCountyCode = "DE";

        #endregion

        private readonly ICache _cache;

        public event PropertyChangedEventHandler PropertyChanged;

        public Settings(ICache cache, ILogin login)
        {
            _cache = cache;
            Login = login;
        }

        public ILogin Login { get; set; }

        public string AppId => AppInfo.PackageName;

        public string LastLangCode
        {
            get => _cache.GetSettingsValue<string>(nameof(LastLangCode));
            set => _cache.SetSettingsValue(value, nameof(LastLangCode));
        }

        public DateTime LastLoginCheck
        {
            get => _cache.GetSettingsValue<DateTime>(nameof(LastLoginCheck));
            set => _cache.SetSettingsValue(value, nameof(LastLoginCheck));
        }

        public DateTime LastLoginCheckSuccess
        {
            get => _cache.GetSettingsValue<DateTime>(nameof(LastLoginCheckSuccess));
            set => _cache.SetSettingsValue(value, nameof(LastLoginCheckSuccess));
        }

        public DateTime LastPushReg
        {
            get => _cache.GetSettingsValue<DateTime>(nameof(LastPushReg));
            set => _cache.SetSettingsValue(value, nameof(LastPushReg));
        }

        public bool TermsAndConditions
        {
            get => _cache.GetSettingsValue<bool>(nameof(TermsAndConditions));
            set => _cache.SetSettingsValue(value, nameof(TermsAndConditions));
        }

        /// <summary>
        /// Same key as the Android IPushPreferences service uses.
        /// </summary>
        public bool PushEnabled
        {
            get => _cache.GetSettingsValue<bool>(nameof(PushEnabled));
            set => _cache.SetSettingsValue(value, nameof(PushEnabled));
        }

        public WindType WindType
        {
            get => _cache.GetSettingsValue<WindType>(nameof(WindType));
            set => _cache.SetSettingsValue(value, nameof(WindType));
        }

        /// <summary>
        /// The user that Login stored in the cache on the last successful sign-in.
        /// </summary>
        public IUser User
        {
            get => _cache.GetUser()?.Value;
            set => _cache.SaveUser(value as User);
        }

        public bool WelvaZo
        {
            get => _cache.GetSettingsValue<bool>(nameof(WelvaZo));
            set => _cache.SetSettingsValue(value, nameof(WelvaZo));
        }

        /// <summary>
        /// The graph is shown until the user picks the table.
        /// </summary>
        public WeatherDetailViewType ShowType
        {
            get => _cache.GetSettingsValue<WeatherDetailViewType?>(nameof(ShowType)) ?? WeatherDetailViewType.Graph;
            set => _cache.SetSettingsValue(value, nameof(ShowType));
        }

        public bool AppContentPages
        {
            get => _cache.GetSettingsValue<bool>(nameof(AppContentPages));
            set => _cache.SetSettingsValue(value, nameof(AppContentPages));
        }

        public List<SeenAppPage> SeenAppPages
        {
            get => _cache.GetSettingsValue<List<SeenAppPage>>(nameof(SeenAppPages));
            set => _cache.SetSettingsValue(value, nameof(SeenAppPages));
        }
    }
}
