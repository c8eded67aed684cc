/*
 * Base provider for the home screen widgets; each subclass supplies UpdateWidget, and every
 * refresh path ends in that call. Taps on a widget are built by RegisterClicks and ShowOffline as
 * broadcasts to the subclass itself, carrying an action constant, an appWidgetId extra and a
 * per-widget data URI, and OnReceive dispatches on that action. Per-widget state lives in
 * MainApplication.Preferences under keys "widget_{id}_…" (state, haveData, selectLocation), so
 * code that reads or writes these keys must use the same key format. Location choice passes
 * through the main activity via static fields on MainApplication and comes back as
 * SetLocationAction. Static helpers map icon file names to drawables.
 */
using System;
using System.Collections.Generic;
using System.Runtime;

using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics;
using Android.OS;


using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Essentials;

using SkiaSharp.Views.Forms;
using ELNORO.RalnoRo.PageModels.Favorites;
using ELNORO.RalnoRo.Models.AndroidWidget;

namespace ELNORO.RalnoRo.Droid.Widget
{
    public abstract class Widget : AppWidgetProvider
    {

        public const string UriScheme = "ralsarex_agrarwetter_widget";
        public const string StartAppAction = "de.jaltalin.widget.action.START";
        public const string OfflineMessageAction = "de.jaltalin.widget.action.OFFLINE";
        public const string SetLocationAction = "de.jaltalin.widget.action.SET_LOCATION";
        public const string ChangeLocationAction = "de.jaltalin.widget.action.CHANGE_LOCATION";
        public const string ReloadFavoritesAction = "de.jaltalin.widget.action.RELOAD_FAVORITES";

        /// <summary>
        /// Connectivity is checked once for the whole batch rather than once per widget.
        /// </summary>
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            base.OnUpdate(context, appWidgetManager, appWidgetIds);

            var deviceIsOnline = DeviceIsOnline(context);

            foreach (int widgetId in appWidgetIds)
            {
                // Example: an offline device with a widget in state Loaded is still redrawn, while
                // one already in state Offline is skipped and keeps its offline view.
                var state = GetState(widgetId);

                //Wenn wir online sind, dann immer Update
                //Wenn wir nicht online sind, dann nur wenn wir nicht im Offline sind
                if (deviceIsOnline || state != WidgetState.Offline)
                {
                    UpdateWidget(context, new int[] { widgetId });
                }
            }
        }

        /// <summary>
        /// Any exception in any branch is caught and discarded, so the broadcast then ends without
        /// a redraw.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {

            try
            {
                var action = intent.Action;
                var extras = intent.Extras;

                // 0 stands for "no widget id", and every branch that reads an id stops when it
                // gets 0.
                int widgetId = 0;

                switch (action)
                {


                    #region  Start App ( Info Button Click )

                    case Widget.StartAppAction:

                        widgetId = intent.Extras.GetInt("appWidgetId", 0);

                        if (widgetId == 0)
                        {
                            break;
                        }

                        // Without a stored location for this widget the tap does nothing.
                        var location = MainApplication.GetLocation(widgetId);
                        if (location == null)
                        {
                            break;
                        }

                        // The location is set on the static field and, when an App instance
                        // exists, on that instance too, before the activity opens.
                        MainApplication.WidgetWeatherLocation = location;

                        if (MainApplication.App != null)
                        {
                            MainApplication.App.WidgetLocation = location;
                        }

                        var intentApp = new Intent(Android.App.Application.Context, typeof(MainActivity));
                        // NewTask is needed because the activity is started from a receiver, not
                        // from an activity.
                        intentApp.SetFlags(ActivityFlags.NewTask);
                        Android.App.Application.Context.StartActivity(intentApp);
                        break;

                    #endregion

                    #region Activity zeigt Offline Meldung an

                    case OfflineMessageAction:

                        widgetId = intent.Extras.GetInt("appWidgetId", 0);

                        if (widgetId == 0)
                        {
                            break;
                        }

                        // While offline the tap only shows a toast and leaves the widget as it is;
                        // once online it redraws the widget.
                        if (DeviceIsOnline(context) == false)
                        {
                            var toast = Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.Resources.GetText(Resource.String.widget_offline_message), ToastLength.Long);
                            toast.Show();
                            break;
                        }

                        UpdateWidget(context, new int[] { widgetId });

                        break;

                    #endregion

                    #region Location ist ausgewählt

                    case SetLocationAction:

                        widgetId = intent.Extras.GetInt("appWidgetId", 0);

                        Log.Error("__WD__", "Widget.cs : OnReceive : widgetId: " + widgetId);

                        if (widgetId == 0)
                        {
                            break;
                        }

                        // GetDouble returns 0.0 for a missing key, so double.MaxValue appears only
                        // when the intent has no extras at all.
                        var locationLat = extras?.GetDouble("locationLat") ?? double.MaxValue;
                        var locationLon = extras?.GetDouble("locationLon") ?? double.MaxValue;
                        var locationName = extras?.GetString("locationName");
                        var locationAdminName = extras?.GetString("locationAdminName");
                        var locationCountryCode = extras?.GetString("locationCountryCode");
                        var isNewLocation = extras?.GetBoolean("newLocation") ?? false;
                        var cancel = extras?.GetBoolean("cancel") ?? false;
                        // The check above uses the "appWidgetId" extra, but saving and redrawing
                        // below use this separate "widgetId" extra, which reads as 0 when it is
                        // absent.
                        var wId = extras?.GetInt("widgetId") ?? 0;

                        // There are three outcomes: a new location records a LocationRequest for
                        // the widget and opens the app; cancel clears the selectLocation flag and
                        // redraws; anything else saves the received location and redraws.
                        if (isNewLocation)
                        {
                            MainApplication.WidgetLocationRequest = new LocationRequest
                            {
                                WidgetId = wId
                            };

                            var intentActivity = new Intent(context, typeof(MainActivity));
                            intentActivity.SetFlags(ActivityFlags.NewTask);
                            Android.App.Application.Context.StartActivity(intentActivity);

                        }
                        else
                        {

                            if (cancel)
                            {

                                var editor = MainApplication.Preferences.Edit();
                                editor.PutBoolean("widget_" + wId + "_selectLocation", false);
                                editor.Commit();

                                UpdateWidget(context, new int[] { wId });
                            }
                            else
                            {
                                MainApplication.SaveWidgetLocation(locationLat, locationLon, locationName, locationAdminName, locationCountryCode, wId);
                                UpdateWidget(context, new int[] { wId });
                            }

                        }

                        break;

                    #endregion

                    #region  Location ist ändern

                    // Both actions set selectLocation to true and then redraw, so the redraw sees
                    // the flag already committed.
                    case ChangeLocationAction:
                    case ReloadFavoritesAction:

                        widgetId = intent.Extras.GetInt("appWidgetId", 0);

                        if (widgetId == 0)
                        {
                            break;
                        }

                        var editorEdit = MainApplication.Preferences.Edit();
                        editorEdit.PutBoolean("widget_" + widgetId + "_selectLocation", true);
                        editorEdit.Commit();

                        UpdateWidget(context, new int[] { widgetId });

                        break;

                    #endregion

                    // The deleted broadcast is handled here for a single id and forwarded to
                    // OnDeleted, so it does not reach base.OnReceive.
                    case "android.appwidget.action.APPWIDGET_DELETED":
                        widgetId = intent.Extras.GetInt("appWidgetId", 0);

                        if (widgetId == 0)
                        {
                            break;
                        }

                        OnDeleted(context, new int[] { widgetId });

                        break;

                    case "android.appwidget.action.APPWIDGET_UPDATE":
                    case "android.appwidget.action.APPWIDGET_UPDATE_OPTIONS":
                    case "android.appwidget.action.APPWIDGET_ENABLED":

                        // The ids are looked up in three steps: a single appWidgetId extra, then
                        // an appWidgetIds array, then every id the manager holds for this provider
                        // class.
                        widgetId = extras?.GetInt("appWidgetId", 0) ?? 0;

                        //Normal Refresh / Manual Refresh
                        if (widgetId != 0)
                        {
                            UpdateWidget(context, new int[] { widgetId });
                            break;
                        }

                        int[] ids = extras?.GetIntArray("appWidgetIds") ?? null;

                        if (ids?.Length > 0)
                        {
                            UpdateWidget(context, ids);
                            break;
                        }

                        var appWidgetManager = AppWidgetManager.GetInstance(context);
                        // Class.Name is the Java class of the running subclass, so only widgets of
                        // that provider type are refreshed.
                        var thisAppWidget = new ComponentName(context.PackageName, Class.Name);
                        var appWidgetIds = appWidgetManager.GetAppWidgetIds(thisAppWidget);

                        UpdateWidget(context, appWidgetIds);

                        break;

                    default:

                        // Other actions get the base provider's standard dispatch.
                        base.OnReceive(context, intent);
                        break;

                }

            }
            catch
            {

            }
        }




        /// <summary>
        /// Aufruf bei Widget entfernen
        /// </summary>
        /// <param name="context"></param>
        /// <param name="appWidgetIds"></param>
        public override void OnDeleted(Context context, int[] appWidgetIds)
        {
            try
            {
                foreach (int appWidgetId in appWidgetIds)
                {
                    // A failure while deleting preferences ends the loop early, but base.OnDeleted
                    // still runs.
                    MainApplication.DeleteWidgetPreferences(appWidgetId);
                }
            }
            catch
            {
            }

            base.OnDeleted(context, appWidgetIds);
        }

        /// <summary>
        /// Implementations render the given ids; OnUpdate, OnReceive and the job service all call
        /// it.
        /// </summary>
        internal abstract void UpdateWidget(Context context, System.Collections.Generic.IEnumerable<int> appWidgetIds);



        /// <summary>
        /// Wires the edit-location, start-app and refresh buttons to broadcasts aimed at the
        /// provider class passed in; with onlyReload set, only the refresh button is wired.
        /// </summary>
        internal void RegisterClicks(Context context, RemoteViews view, int widgetId, Type widget, bool onlyReload = false)
        {


            if (onlyReload == false)
            {


                var widgetEditLocation = new Intent(context, widget);
                widgetEditLocation.SetAction(ChangeLocationAction);
                widgetEditLocation.PutExtra("appWidgetId", widgetId);
                // PendingIntents match on action and data but not on extras. Because every request
                // code here is 0, the per-widget URI is what keeps one widget's intent from
                // reusing another widget's PendingIntent and its appWidgetId.
                widgetEditLocation.SetData(Android.Net.Uri.WithAppendedPath(Android.Net.Uri.Parse(UriScheme + "://widget/id/edit/"), widgetId.ToString()));

                var widgetEditLocationPendingIntent = PendingIntent.GetBroadcast(context, 0, widgetEditLocation, MainApplication.GetFlags());
                view.SetOnClickPendingIntent(Resource.Id.edit_location, widgetEditLocationPendingIntent);


                var startAppIntent = new Intent(context, widget);
                startAppIntent.SetAction(StartAppAction);
                startAppIntent.PutExtra("appWidgetId", widgetId);
                startAppIntent.SetData(Android.Net.Uri.WithAppendedPath(Android.Net.Uri.Parse(UriScheme + "://widget/id/start/"), widgetId.ToString()));

                var startAppPendingIntent = PendingIntent.GetBroadcast(context, 0, startAppIntent, MainApplication.GetFlags());
                view.SetOnClickPendingIntent(Resource.Id.start_app, startAppPendingIntent);

            }



            var widgetIntent = new Intent(context, widget);
            // A refresh tap arrives as APPWIDGET_UPDATE with a single appWidgetId, which OnReceive
            // handles in its first step.
            widgetIntent.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
            widgetIntent.PutExtra("appWidgetId", widgetId);
            widgetIntent.SetData(Android.Net.Uri.WithAppendedPath(Android.Net.Uri.Parse(UriScheme + "://widget/id/refresh/"), widgetId.ToString()));
            var widgetPendingIntent = PendingIntent.GetBroadcast(context, 0, widgetIntent, MainApplication.GetFlags());

            view.SetOnClickPendingIntent(Resource.Id.refresh_button, widgetPendingIntent);
        }




        internal static void SetState(Context context, int widgetId, WidgetState state)
        {
            ISharedPreferencesEditor editor = MainApplication.Preferences.Edit();
            // The enum is stored as its int value; Commit writes synchronously, so a GetState call
            // right after sees the new state.
            editor.PutInt("widget_" + widgetId + "_state", (int)state);
            editor.Commit();
        }


        internal static WidgetState GetState(int widgetId)
        {
            // Widgets with no stored state read as Unknown; the stored int is cast without
            // checking that it is a defined member.
            return (Widget.WidgetState)MainApplication.Preferences.GetInt("widget_" + widgetId + "_state", (int)Widget.WidgetState.Unknown);
        }

        internal static bool HaveData(int widgetId)
        {
            // Reads as false until the flag has been written for this widget.
            return MainApplication.Preferences.GetBoolean("widget_" + widgetId + "_haveData", false);
        }



        protected void ShowLoadingIndicator(Context context, int widgetId)
        {
            // -1 means no layout is recorded for the widget, and nothing is drawn.
            int layout = MainApplication.GetWidgetLayout(widgetId);
            if (layout == -1) { return; }

            var view = new RemoteViews(context.PackageName, layout);
            view.SetViewVisibility(Resource.Id.spinner, ViewStates.Visible);

            view.SetViewVisibility(Resource.Id.refresh, ViewStates.Gone);

            view.SetViewVisibility(Resource.Id.offline_icon, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.offline_button, ViewStates.Gone);


            var widgetManager = AppWidgetManager.GetInstance(context);
            // A full update replaces the widget with the freshly inflated layout plus these
            // visibility changes.
            widgetManager.UpdateAppWidget(widgetId, view);

        }


        /// <summary>
        /// Switches the widget to its offline look: spinner, refresh and location selection are
        /// hidden and the offline icon and button are shown. The button is wired to
        /// OfflineMessageAction, and any exception is swallowed.
        /// </summary>
        internal void ShowOffline(Context context, int widgetId, Type widget)
        {


            try
            {
                int layout = MainApplication.GetWidgetLayout(widgetId);
                if (layout == -1) { return; }

                var view = new RemoteViews(context.PackageName, layout);

                view.SetViewVisibility(Resource.Id.spinner, ViewStates.Gone);
                view.SetViewVisibility(Resource.Id.refresh, ViewStates.Gone);
                view.SetViewVisibility(Resource.Id.refresh_button, ViewStates.Gone);

                view.SetViewVisibility(Resource.Id.select_location, ViewStates.Gone);

                view.SetImageViewResource(Resource.Id.offline_icon, Resource.Drawable.nav_online);
                view.SetViewVisibility(Resource.Id.offline_icon, ViewStates.Visible);

                view.SetViewVisibility(Resource.Id.offline_button, ViewStates.Visible);

                var widgetIntent = new Intent(context, widget);
                widgetIntent.SetAction(OfflineMessageAction);
                widgetIntent.PutExtra("appWidgetId", widgetId);
                widgetIntent.SetData(Android.Net.Uri.WithAppendedPath(Android.Net.Uri.Parse(UriScheme + "://widget/id/offline/"), widgetId.ToString()));

                var widgetPendingIntent = PendingIntent.GetBroadcast(context, 0, widgetIntent, MainApplication.GetFlags());
                view.SetOnClickPendingIntent(Resource.Id.offline_button, widgetPendingIntent);

                var widgetManager = AppWidgetManager.GetInstance(context);
                // A partial update keeps the content and click handlers the widget already shows
                // and applies only these changes.
                widgetManager.PartiallyUpdateAppWidget(widgetId, view);
            }
            catch
            {

            }
        }





        protected bool DeviceIsOnline(Context context)
        {

            // Essentials is initialised with the application context on every call, since a
            // provider can run without the app's usual startup.
            Xamarin.Essentials.Platform.Init((Android.App.Application)Android.App.Application.Context);

            // Only full Internet access counts as online; constrained, local-only or no access all
            // return false.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;

        }


        #region Status/Wind Icons

        /// <summary>
        /// Maps a status icon file name to a drawable by exact, case-sensitive match; null, empty
        /// or unmatched names fall back to ic_nn_a.
        /// </summary>
        public static int GetStatusImage(string icon)
        {

            if (string.IsNullOrEmpty(icon))
            {
                return Resource.Drawable.ic_nn_a; //default unbekannt
            }

            switch (icon)
            {
                case "i_achtung_starker_wind.png":
                    return Resource.Drawable.ic_nd_aw;
                case "i_bedeckt.png":
                    return Resource.Drawable.ic_nd_bd;
                case "i_gewitter.png":
                    return Resource.Drawable.ic_nd_gw;
                case "i_glatteisregen.png":
                    return Resource.Drawable.ic_nd_gr;
                case "i_leicht_bewoelkt_nacht.png":
                    return Resource.Drawable.ic_nd_lbn;
                case "i_leicht_bewoelkt_tag.png":
                    return Resource.Drawable.ic_nd_lbt;
                case "i_nebel.png":
                    return Resource.Drawable.ic_nd_ng;
                case "i_nieselregen.png":
                    return Resource.Drawable.ic_nd_ns;
                case "i_regen.png":
                    return Resource.Drawable.ic_nd_r;
                case "i_regenschauer_nacht.png":
                    return Resource.Drawable.ic_nd_rn;
                case "i_regenschauer_tag.png":
                    return Resource.Drawable.ic_nd_rt;
                case "i_schneefall.png":
                    return Resource.Drawable.ic_nd_sf;
                case "i_schneeregen.png":
                    return Resource.Drawable.ic_nd_sr;
                case "i_schneeregenschauer_nacht.png":
                    return Resource.Drawable.ic_nd_srn;
                case "i_schneeregenschauer_tag.png":
                    return Resource.Drawable.ic_nd_srt;
                case "i_schneeschauer_nacht.png":
                    return Resource.Drawable.ic_nd_ssn;
                case "i_schneeschauer_tag.png":
                    return Resource.Drawable.ic_nd_sst;
                case "i_starker_regen.png":
                    return Resource.Drawable.ic_nd_starr;
                case "i_starker_regenschauer_nacht.png":
                    return Resource.Drawable.ic_nd_starrn;
                case "i_starker_regenschauer_tag.png":
                    return Resource.Drawable.ic_nd_starrt;
                case "i_starker_schneefall.png":
                    return Resource.Drawable.ic_nd_starsf;
                case "i_starker_schneeregen.png":
                    return Resource.Drawable.ic_nd_starsr;
                case "i_starker_schneeschauer_nacht.png":
                    return Resource.Drawable.ic_nd_starssn;
                case "i_starker_schneeschauer_tag.png":
                    return Resource.Drawable.ic_nd_starsst;
                case "i_starkes_gewitter_moeglich.png":
                    return Resource.Drawable.ic_nd_starsgm;
                case "i_wolkenlos_nacht.png":
                    return Resource.Drawable.ic_nd_wn;
                case "i_wolkenlos_tag.png":
                    return Resource.Drawable.ic_nd_wt;
                case "i_wolkig_stark_bewoelkt_nacht.png":
                    return Resource.Drawable.ic_nd_wsbn;
                case "i_wolkig_stark_bewoelkt_tag.png":
                    return Resource.Drawable.ic_nd_wsbt;

                default:
                    return Resource.Drawable.ic_nn_a; //default unbekannt

            }
        }

        /// <summary>
        /// Eight compass-direction file names are matched exactly; anything else, including null or
        /// empty, gives ic_big_nd_x.
        /// </summary>
        public static int GetWindImage(string icon)
        {

            if (string.IsNullOrEmpty(icon))
            {
                return Resource.Drawable.ic_big_nd_x; //default unbekannt
            }

            switch (icon)
            {

                case "N.png":
                    return Resource.Drawable.ic_big_nd_n;
                case "NO.png":
                    return Resource.Drawable.ic_big_nd_no;
                case "NW.png":
                    return Resource.Drawable.ic_big_nd_nw;
                case "O.png":
                    return Resource.Drawable.ic_big_nd_o;
                case "S.png":
                    return Resource.Drawable.ic_big_nd_s;
                case "SO.png":
                    return Resource.Drawable.ic_big_nd_so;
                case "SW.png":
                    return Resource.Drawable.ic_big_nd_sw;
                case "W.png":
                    return Resource.Drawable.ic_big_nd_w;

                default:
                    return Resource.Drawable.ic_big_nd_x; //default unbekannt

            }
        }


        #endregion

        /// <summary>
        /// Values are stored as ints in preferences, so the numbers must stay stable; 0 (Unknown)
        /// is what GetState returns when no state has been stored.
        /// </summary>
        public enum WidgetState
        {
            Unknown = 0,
            Loading = 1,
            Error = 2,
            Loaded = 3,
            NoLocation = 4,
            Offline = 5,
        }
    }

}
