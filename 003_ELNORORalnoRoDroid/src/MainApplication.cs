using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.App.Job;
using Android.Appwidget;
using Android.Content;
using Android.OS;
using Android.Runtime;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Bestimmer.AppServices;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Droid.AppServices;
using ELNORO.RalnoRo.Droid.Services;
using ELNORO.RalnoRo.Droid.Widget;
using ELNORO.RalnoRo.Models.AndroidWidget;
using ELNORO.RalnoRo.PageModels.Favorites;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Droid
{
    /// <summary>
    /// Runs first in the app's process, also when only a widget or a job wakes it. Holds the Forms
    /// app, what a widget hands over to MainActivity, and each widget's place and jobs.
    /// </summary>
    [Application]
    public class MainApplication : Android.App.Application
    {
        // Widget types 0 today, 1 today with clock, 2 detail, 3 overview, with their layouts.
        static readonly Type[] WidgetTypes = { typeof(WidgetHeute), typeof(WidgetHeuteUhr), typeof(WidgetDetail), typeof(WidgetUebersicht) };
        static readonly int[] WidgetLayouts = { Resource.Layout.widget_heute, Resource.Layout.widget_heute_uhr, Resource.Layout.widget_detail, Resource.Layout.widget_uebersicht };

        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static App App { get; set; }

        /// <summary>The place of the widget that started the app, for an App made after it.</summary>
        public static FavoritesWeatherLocation WidgetWeatherLocation { get; set; }

        /// <summary>A widget's request to search its place in the app.</summary>
        public static LocationRequest WidgetLocationRequest { get; set; }

        public static ISharedPreferences Preferences { get; private set; }

        public static System.Drawing.Size DisplaySize => new System.Drawing.Size(Context.Resources.DisplayMetrics.WidthPixels, Context.Resources.DisplayMetrics.HeightPixels);

        public override void OnCreate()
        {
            base.OnCreate();
            Preferences = GetSharedPreferences("widgets", FileCreationMode.Private);

            DependencyService.Register<IAppLink, AppLinkService>();
            DependencyService.Register<IAppWidget, AppWidgetService>();
            DependencyService.Register<IBaseUrl, BaseUrlService>();
            DependencyService.Register<IDeviceInfo, DeviceService>();
            DependencyService.Register<IDisableIdleTimer, DisableIdleTimerService>();
            DependencyService.Register<IDisplay, DisplayService>();
            DependencyService.Register<IFormsIsInitialized, FormsIsInitializedService>();
            DependencyService.Register<IOpenStore, OpenPlayStoreService>();
            DependencyService.Register<IOrientationHandler, OrientationHandlerService>();
            DependencyService.Register<IPushPreferences, PushPreferencesService>();
            DependencyService.Register<IRateApp, RateAppService>();
            DependencyService.Register<IRecommendApp, RecommendAppService>();
            DependencyService.Register<ITheme, ThemeService>();
        }

        public static IEnumerable<(int Id, int Type)> GetActiveWidgetIds()
        {
            var manager = AppWidgetManager.GetInstance(Context);
            for (var type = 0; type < WidgetTypes.Length; type++)
                foreach (var id in manager.GetAppWidgetIds(new ComponentName(Context, Java.Lang.Class.FromType(WidgetTypes[type]))))
                    yield return (id, type);
        }

        /// <summary>-1 for an id no placed widget has.</summary>
        public static int GetWidgetLayout(int widgetId) => GetActiveWidgetIds().Where(w => w.Id == widgetId).Select(w => WidgetLayouts[w.Type]).DefaultIfEmpty(-1).First();

        /// <summary>Null while the widget has no place.</summary>
        public static FavoritesWeatherLocation GetLocation(int widgetId)
        {
            var key = "widget_" + widgetId + "_";
            if (!Preferences.Contains(key + "latitude"))
                return null;
            return new FavoritesWeatherLocation
            {
                Latitude = double.Parse(Preferences.GetString(key + "latitude", null), CultureInfo.InvariantCulture),
                Longitude = double.Parse(Preferences.GetString(key + "longitude", null), CultureInfo.InvariantCulture),
                Name = Preferences.GetString(key + "name", null),
                AdminName = Preferences.GetString(key + "adminName", null),
                CountryCode = Preferences.GetString(key + "countryCode", null)
            };
        }

        /// <summary>A chosen place also ends the widget's place selection.</summary>
        public static void SaveWidgetLocation(double lat, double lon, string name, string adminName, string countryCode, int widgetId)
        {
            var key = "widget_" + widgetId + "_";
            Preferences.Edit()
                .PutString(key + "latitude", lat.ToString("R", CultureInfo.InvariantCulture))
                .PutString(key + "longitude", lon.ToString("R", CultureInfo.InvariantCulture))
                .PutString(key + "name", name)
                .PutString(key + "adminName", adminName)
                .PutString(key + "countryCode", countryCode)
                .PutBoolean(key + "selectLocation", false)
                .Commit();
        }

        public static void DeleteWidgetPreferences(int widgetId)
        {
            var editor = Preferences.Edit();
            foreach (var key in Preferences.All.Keys.Where(k => k.StartsWith("widget_" + widgetId + "_")))
                editor.Remove(key);
            editor.Commit();
            CancelJob(widgetId);
        }

        /// <summary>The list templates are filled in, so the intents must be mutable.</summary>
        public static PendingIntentFlags GetFlags() => PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable;

        /// <summary>Redraws the widget once the phone is online again.</summary>
        public static void StartOnlineNotifier(int widgetId, int widgetType = 0) => ScheduleJob(widgetId, widgetType, false);

        /// <summary>
        /// Tries the widget again every 15 minutes while online; a periodic job runs at once the
        /// first time, so that run is skipped (isFirstRun).
        /// </summary>
        public static void StartFailureRecovery(int widgetId, int widgetType = 0) => ScheduleJob(widgetId, widgetType, true);

        public static void CancelJob(int widgetId) => ((JobScheduler)Context.GetSystemService(JobSchedulerService)).Cancel(widgetId);

        static void ScheduleJob(int widgetId, int widgetType, bool periodic)
        {
            var extras = new PersistableBundle();
            extras.PutInt("widgetId", widgetId);
            extras.PutInt("widgetType", widgetType);
            var job = new JobInfo.Builder(widgetId, new ComponentName(Context, Java.Lang.Class.FromType(typeof(OnlineNotifierJobService))))
                .SetRequiredNetworkType(NetworkType.Any)
                .SetExtras(extras);
            if (periodic)
                job.SetPeriodic(15 * 60 * 1000);
            Preferences.Edit().PutBoolean("widget_" + widgetId + "_isFirstRun", periodic).Commit();
            ((JobScheduler)Context.GetSystemService(JobSchedulerService)).Schedule(job.Build());
        }
    }
}
