/*
 * Draws an Android home-screen widget showing up to four upcoming hourly forecast slots for a
 * saved location, each with time, weather symbol, temperature, description and precipitation
 * chance and amount. UpdateWidget registers the services in the FreshMvvm container, then handles
 * each widget id in turn. A missing location or a pending location choice leads to the configure
 * list, and no connectivity leads to the offline view. Otherwise it fetches the forecast through
 * the repository and fills a RemoteViews built from that widget's stored layout. The per-widget
 * state (SetState/GetState) and the "_haveData" preference decide whether ShowLoading or only an
 * indicator is used, and how much of the old content ShowError keeps. ShowError, ShowLoading and
 * ShowConfigure each send partial updates on the same layout and do nothing when no layout is
 * stored.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using FreshMvvm;
using System;
using System.Linq;
using Forecast = ELNORO.RalnoRo.Models.Forecast.Forecast;
using Data = ELNORO.RalnoRo.Models.Forecast.Data;
using Uri = Android.Net.Uri;

namespace ELNORO.RalnoRo.Droid.Widget
{
    /// <summary>
    /// Registers the class as a broadcast receiver for the app widget actions listed below and
    /// links it to the provider XML. Exported is true so that the system's widget host can deliver
    /// these broadcasts.
    /// </summary>
    [BroadcastReceiver(Label = "Agrar Wetter (Wetter heute mit Messdaten)", Exported = true)]
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE", "android.appwidget.action.APPWIDGET_UPDATE_OPTIONS", "android.appwidget.action.APPWIDGET_CONFIGURE", "android.appwidget.action.APPWIDGET_ENABLED", "android.appwidget.action.APPWIDGET_DISABLED", "android.appwidget.action.APPWIDGET_DELETED" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_provider_heute_uhr")]
    public class WidgetHeuteUhr : Widget
    {
        // Because the method is async void, callers cannot await it or see its exceptions.
        // Failures for one widget are caught inside the loop and turn only that widget into the
        // error view, so the remaining ids are still handled. Anything thrown outside the loop is
        // swallowed by the outer catch.
        internal override async void UpdateWidget(Context context, System.Collections.Generic.IEnumerable<int> appWidgetIds)
        {
            try
            {
                // Forms and the container are set up before any widget is handled, because the
                // Resolve<IRepository> call further down depends on these registrations. They run
                // again on every update call.
                Xamarin.Forms.Forms.Init(context, null);
                FreshIOC.Container.Register<IWelvaZoService, WelvaZoService>();
                FreshIOC.Container.Register<Interfaces.ICache, Cache>();
                FreshIOC.Container.Register<Interfaces.ILogin, Login>();
                FreshIOC.Container.Register<Interfaces.ISettings, Settings>();
                FreshIOC.Container.Register<Interfaces.IResources, L10n.Resources>();
                FreshIOC.Container.Register<IRepository, Repository>();
                FreshIOC.Container.Register<IBoilerPlate, BoilerPlate>();

                AppWidgetManager appWidgetManager = AppWidgetManager.GetInstance(context);
                // Reuses the sequence when it is already an array, so the ids are enumerated only
                // once.
                int[] ids = appWidgetIds as int[] ?? appWidgetIds.ToArray();
                // This holds the result of DeviceIsOnline, so the !online branch below runs when
                // the device is not online.
                bool online = DeviceIsOnline(context);
                foreach (int widgetId in ids)
                {
                    try
                    {
                        // Ids equal to the invalid placeholder id are skipped without drawing
                        // anything.
                        if (widgetId == AppWidgetManager.InvalidAppwidgetId)
                        {
                            continue;
                        }
                        global::ELNORO.RalnoRo.PageModels.Favorites.FavoritesWeatherLocation location = MainApplication.GetLocation(widgetId);
                        // The "widget_<id>_selectLocation" preference forces the configure list
                        // even when a location is stored, so a new location can be picked.
                        if (location == null || MainApplication.Preferences.GetBoolean("widget_" + widgetId + "_selectLocation", false))
                        {
                            ShowConfigure(context, widgetId);
                            SetState(context, widgetId, WidgetState.NoLocation);
                            continue;
                        }
                        if (!online)
                        {
                            // The offline view and the online notifier are started only on the
                            // transition into Offline. Later passes while still offline redraw
                            // nothing and start no further notifiers.
                            if (GetState(widgetId) != WidgetState.Offline)
                            {
                                SetState(context, widgetId, WidgetState.Offline);
                                ShowOffline(context, widgetId, typeof(WidgetHeuteUhr));
                                MainApplication.StartOnlineNotifier(widgetId, 1);
                            }
                            continue;
                        }

                        // The full loading screen replaces the content only when the last state
                        // was Error or NoLocation and no earlier data exists. In every other case
                        // only the indicator is shown, so any previous forecast stays visible
                        // while fetching.
                        if ((GetState(widgetId) == WidgetState.Error || GetState(widgetId) == WidgetState.NoLocation) && !HaveData(widgetId))
                        {
                            ShowLoading(context, widgetId);
                        }
                        else
                        {
                            ShowLoadingIndicator(context, widgetId);
                        }

                        // Resolving after the registrations above. A null repository is handled
                        // like a failed fetch.
                        IRepository repository = FreshIOC.Container.Resolve<IRepository>();
                        if (repository == null)
                        {
                            SetState(context, widgetId, WidgetState.Error);
                            ShowError(context, widgetId, location);
                            continue;
                        }


                        // The result is looked up by this widget's id below. A null result at all
                        // is treated as an error for this widget.
                        var forecasts = await repository.GetWidgetForecast(location.Latitude, location.Longitude, location.Name, location.AdminName, location.CountryCode, widgetId);

                        if (forecasts == null)
                        {
                            SetState(context, widgetId, WidgetState.Error);
                            ShowError(context, widgetId, location);
                            continue;
                        }

                        Forecast forecast = forecasts[widgetId];


                        // When the stored location has no name, the name, admin area and country
                        // code returned with the forecast are saved for this widget id under the
                        // same coordinates.
                        if (string.IsNullOrWhiteSpace(location.Name) && forecast != null)
                        {
                            MainApplication.SaveWidgetLocation(location.Latitude, location.Longitude, forecast.Name, forecast.AdminName, forecast.CountryCode, widgetId);
                        }


                        // Covers both a missing forecast for this id and a forecast without days.
                        if (forecast?.Days == null)
                        {
                            SetState(context, widgetId, WidgetState.Error);
                            ShowError(context, widgetId, location);
                            continue;
                        }

                        DateTime now = DateTime.Now;
                        // Takes today's and later days, keeps only the first two by date, flattens
                        // their hourly entries, keeps those strictly after now and takes the
                        // earliest four. Example: at 14:20 with hourly entries from 15:00 today,
                        // the slots are 15:00, 16:00, 17:00 and 18:00. At 23:30, when today ends
                        // at 23:00, all four slots come from the next day's entries.
                        var data = forecast.Days
                           .Where(fc => fc.Date.Date >= now.Date)
                           .OrderBy(d => d.Date)
                           .Take(2)
                           .SelectMany(fc => fc.Forecast)
                           .Where(fc => fc.Time > now)
                           .OrderBy(d => d.Time)
                           .Take(4)
                           .ToArray();

                        // No future hour within those two days gives the error view rather than an
                        // empty widget.
                        if (data == null || !data.Any())
                        {
                            SetState(context, widgetId, WidgetState.Error);
                            ShowError(context, widgetId, location);
                            continue;
                        }
                        // The state stays Loading while the views are built. It becomes Loaded
                        // only after UpdateAppWidget, and an exception in between reaches the
                        // catch below, which sets Error.
                        SetState(context, widgetId, WidgetState.Loading);

                        // A value of -1 means no layout is stored for this widget.
                        int widgetLayout = MainApplication.GetWidgetLayout(widgetId);
                        if (widgetLayout == -1)
                        {
                            // This skips only this widget id; the ones after it are still drawn in
                            // this pass.
                            continue;
                        }

                        RemoteViews remoteViews = new RemoteViews(context.PackageName, widgetLayout);
                        // The date line follows the first slot, not the clock. Example: at 23:30
                        // with the first slot at 00:00 the next day, the next day's date is shown.
                        DateTime dt = data.Length != 0 ? data[0].Time : DateTime.Now;

                        // location
                        remoteViews.SetTextViewText(Resource.Id.txtLocation, location.Name);
                        // In a custom .NET format, "/" is replaced by the current culture's date
                        // separator, and "dddd" gives the culture's full day name.
                        remoteViews.SetTextViewText(Resource.Id.txtDate, string.Format("{0:dddd, d/M/yyyy}", dt));

                        // forecast data
                        int resTxtTime = 0, resImgSymbol = 0, resTxtTemp = 0, resTxtLbWeather = 0, resTxtRain = 0;
                        // These placeholders are what a slot shows when it has no hourly entry.
                        string time = "--";
                        int imgSymbol = GetStatusImage(null);
                        string txtTemp = "--";
                        string txtLbWeather = "--";
                        string txtRain = "--";

                        // With fewer than four hours, the empty slots are reset to the placeholders
                        // rather than repeating the last filled hour.
                        for (int i = 0; i < 4; i++)
                        {
                            // True when slot i has an entry. Example: with three entries, slots 0
                            // to 2 are filled and slot 3 gets the placeholders.
                            if (data.Length >= i + 1)
                            {
                                Data fcData = data[i];

                                // Each precipitation part falls back to "--" on its own, including
                                // when Precipitation itself is null.
                                string txtHourPop = string.IsNullOrEmpty(fcData.Precipitation?.PoPTextWoUnit)
                                ? "--"
                                : fcData.Precipitation.PoPTextWoUnit;
                                string txtHourAmount = string.IsNullOrEmpty(fcData.Precipitation?.AmountTextWoUnit)
                                    ? "--"
                                    : fcData.Precipitation.AmountTextWoUnit;

                                time = $"{fcData.Time:HH:mm}";
                                imgSymbol = GetStatusImage(fcData.StatusSymbol);
                                txtTemp = fcData.Temperature.TempText + context.GetString(Resource.String.unit_c);
                                txtLbWeather = string.IsNullOrEmpty(fcData.WeatherSymbol?.Description) ? "--" : fcData.WeatherSymbol?.Description;
                                // Example: PoP "40" and amount "1.2" give "40" + the header_pop
                                // string + " / " + "1.2" + the u_mm string. Missing parts appear
                                // as "--".
                                txtRain = txtHourPop + context.GetString(Resource.String.header_pop) + " / " + txtHourAmount + context.GetString(Resource.String.u_mm);
                            }
                            else
                            {
                                // All four texts and the symbol are reset together, so an empty
                                // slot never shows values left from an earlier iteration.
                                time = txtTemp = txtLbWeather = txtRain = "--";
                                imgSymbol = GetStatusImage(null);
                            }
                            // Maps the slot index to that slot's view ids. Slot 0 also fills the
                            // header bar with the first hour's symbol, temperature and
                            // description.
                            switch (i)
                            {
                                case 0:
                                    resTxtTime = Resource.Id.txtHour1;
                                    resImgSymbol = Resource.Id.imgSymbol1;
                                    resTxtTemp = Resource.Id.txtTemp1;
                                    resTxtLbWeather = Resource.Id.txtLbWeather1;
                                    // The rain lines use txtLine3 to txtLine6, not the slot
                                    // numbers 1 to 4.
                                    resTxtRain = Resource.Id.txtLine3;
                                    remoteViews.SetImageViewResource(Resource.Id.imgStatusIndicator, imgSymbol);
                                    remoteViews.SetTextViewText(Resource.Id.txtWarningHint, txtTemp);
                                    remoteViews.SetTextViewText(Resource.Id.txtLbWarningHint, txtLbWeather);
                                    break;
                                case 1:
                                    resTxtTime = Resource.Id.txtHour2;
                                    resImgSymbol = Resource.Id.imgSymbol2;
                                    resTxtTemp = Resource.Id.txtTemp2;
                                    resTxtLbWeather = Resource.Id.txtLbWeather2;
                                    resTxtRain = Resource.Id.txtLine4;
                                    break;
                                case 2:
                                    resTxtTime = Resource.Id.txtHour3;
                                    resImgSymbol = Resource.Id.imgSymbol3;
                                    resTxtTemp = Resource.Id.txtTemp3;
                                    resTxtLbWeather = Resource.Id.txtLbWeather3;
                                    resTxtRain = Resource.Id.txtLine5;
                                    break;
                                case 3:
                                    resTxtTime = Resource.Id.txtHour4;
                                    resImgSymbol = Resource.Id.imgSymbol4;
                                    resTxtTemp = Resource.Id.txtTemp4;
                                    resTxtLbWeather = Resource.Id.txtLbWeather4;
                                    resTxtRain = Resource.Id.txtLine6;
                                    break;
                            }

                            // Writes the current slot's values into the views chosen by the switch
                            // above.
                            remoteViews.SetTextViewText(resTxtTime, time);
                            remoteViews.SetImageViewResource(resImgSymbol, imgSymbol);
                            remoteViews.SetTextViewText(resTxtTemp, txtTemp);
                            remoteViews.SetTextViewText(resTxtLbWeather, txtLbWeather);
                            remoteViews.SetTextViewText(resTxtRain, txtRain);
                        }

                        // Sets the visibility of every area that ShowLoading and ShowError hide or
                        // show, so the forecast layout comes back in full after a loading or error
                        // screen.
                        remoteViews.SetViewVisibility(Resource.Id.progressBar1, ViewStates.Gone);
                        remoteViews.SetViewVisibility(Resource.Id.warningHintBar, ViewStates.Visible);
                        remoteViews.SetViewVisibility(Resource.Id.currentTemp, ViewStates.Visible);
                        remoteViews.SetViewVisibility(Resource.Id.txtDate, ViewStates.Visible);
                        remoteViews.SetViewVisibility(Resource.Id.relativeLayout1, ViewStates.Visible);
                        remoteViews.SetViewVisibility(Resource.Id.relativeLayout2, ViewStates.Visible);
                        remoteViews.SetViewVisibility(Resource.Id.relativeLayout3, ViewStates.Visible);

                        remoteViews.SetViewVisibility(Resource.Id.errorTextView, ViewStates.Gone);
                        remoteViews.SetViewVisibility(Resource.Id.imgError, ViewStates.Gone);
                        remoteViews.SetViewVisibility(Resource.Id.position, ViewStates.Gone);

                        remoteViews.SetViewVisibility(Resource.Id.emptyView, ViewStates.Gone);

                        // Here onlyReload is not passed, unlike in ShowError's compact error case.
                        RegisterClicks(context, remoteViews, widgetId, typeof(WidgetHeuteUhr));
                        // A full update replaces the widget's whole view state, unlike the partial
                        // updates used by the Show methods.
                        appWidgetManager.UpdateAppWidget(widgetId, remoteViews);
                        SetState(context, widgetId, WidgetState.Loaded);

                        // Stores "widget_<id>_haveData" as true. Commit writes the preference
                        // synchronously before the next widget is handled.
                        ISharedPreferencesEditor editor = MainApplication.Preferences.Edit();
                        editor.PutBoolean("widget_" + widgetId + "_haveData", true);
                        editor.Commit();
                    }
                    catch (Exception)
                    {
                        // No location is passed, so ShowError takes its compact form: error text
                        // shown, date and lower panels hidden.
                        SetState(context, widgetId, WidgetState.Error);
                        ShowError(context, widgetId);
                    }
                }
            }
            catch
            {
            }
        }




        // Shows an error icon over the widget, using the generic error string when no text is
        // given. With earlier data and a known location, the last forecast stays visible because
        // only a partial update is sent. Otherwise the date and lower panels are hidden and the
        // error text is shown. In both cases failure recovery is started for the widget.
        private void ShowError(Context context, int widgetId, global::ELNORO.RalnoRo.Models.WeatherLocation location = null, string errorText = "")
        {
            if (string.IsNullOrEmpty(errorText))
            {
                errorText = context.GetString(Resource.String.widget_generic_error);
            }

            AppWidgetManager appWidgetManager = AppWidgetManager.GetInstance(context);

            // Only the refresh click is registered when the panels are rebuilt below.
            bool onlyReload = false;

            int widgetLayout = MainApplication.GetWidgetLayout(widgetId);
            if (widgetLayout == -1)
            {
                return;
            }

            RemoteViews remoteViews = new RemoteViews(context.PackageName, widgetLayout);
            remoteViews.SetViewVisibility(Resource.Id.relativeLayout1, ViewStates.Visible);
            remoteViews.SetViewVisibility(Resource.Id.warningHintBar, ViewStates.Visible);
            remoteViews.SetViewVisibility(Resource.Id.progressBar1, ViewStates.Gone);
            remoteViews.SetImageViewResource(Resource.Id.position, Resource.Drawable.ic_wetter_error);
            remoteViews.SetViewVisibility(Resource.Id.position, ViewStates.Visible);
            remoteViews.SetViewVisibility(Resource.Id.imgError, ViewStates.Visible);

            // Example: when called from the per-widget catch, location is null, so this branch
            // runs even if data was shown before.
            if (!HaveData(widgetId) || location == null)
            {
                onlyReload = true;
                remoteViews.SetViewVisibility(Resource.Id.txtDate, ViewStates.Gone);
                remoteViews.SetViewVisibility(Resource.Id.relativeLayout2, ViewStates.Gone);
                remoteViews.SetViewVisibility(Resource.Id.relativeLayout3, ViewStates.Gone);
                remoteViews.SetTextViewText(Resource.Id.errorTextView, errorText);
                remoteViews.SetViewVisibility(Resource.Id.errorTextView, ViewStates.Visible);

                remoteViews.SetViewVisibility(Resource.Id.emptyView, ViewStates.Gone);
            }

            // onlyReload is true only when the compact error branch above ran.
            RegisterClicks(context, remoteViews, widgetId, typeof(WidgetHeuteUhr), onlyReload);


            // Partial updates merge onto the current views, which is how the stale forecast stays
            // visible when the branch above is skipped.
            appWidgetManager.PartiallyUpdateAppWidget(widgetId, remoteViews);

            // Unlike the offline notifier, this is started on every error draw, not only on a
            // state change.
            MainApplication.StartFailureRecovery(widgetId, 1);
        }

        // Replaces the content with the progress bar and the "updating" text. relativeLayout1 is
        // left as it is, so whatever it last showed stays visible.
        private void ShowLoading(Context context, int widgetId)
        {
            AppWidgetManager appWidgetManager = AppWidgetManager.GetInstance(context);

            int widgetLayout = MainApplication.GetWidgetLayout(widgetId);
            if (widgetLayout == -1)
            {
                return;
            }

            RemoteViews remoteViews = new RemoteViews(context.PackageName, widgetLayout);
            remoteViews.SetViewVisibility(Resource.Id.progressBar1, ViewStates.Visible);

            remoteViews.SetViewVisibility(Resource.Id.txtDate, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.warningHintBar, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.relativeLayout2, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.relativeLayout3, ViewStates.Gone);

            remoteViews.SetTextViewText(Resource.Id.errorTextView, context.GetString(Resource.String.widget_updating));
            remoteViews.SetViewVisibility(Resource.Id.errorTextView, ViewStates.Visible);

            remoteViews.SetViewVisibility(Resource.Id.imgError, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.position, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.emptyView, ViewStates.Gone);

            appWidgetManager.PartiallyUpdateAppWidget(widgetId, remoteViews);

        }

        // Turns the widget into a list of favorite locations served by WidgetFavoritesService.
        // Tapping a list item broadcasts SetLocationAction with the widget id, and the refresh
        // area broadcasts ReloadFavoritesAction. The call below asks the host to reload the list's
        // data.
        private void ShowConfigure(Context context, int widgetId)
        {
            AppWidgetManager appWidgetManager = AppWidgetManager.GetInstance(context);
            appWidgetManager.NotifyAppWidgetViewDataChanged(widgetId, Resource.Id.list);

            // Sets up the RemoteViews object to use a RemoteViews adapter.
            // This adapter connects
            // to a RemoteViewsService  through the specified intent.
            // This is how you populate the data.
            int widgetLayout = MainApplication.GetWidgetLayout(widgetId);
            if (widgetLayout == -1)
            {
                return;
            }

            RemoteViews remoteViews = new RemoteViews(context.PackageName, widgetLayout);
            remoteViews.SetViewVisibility(Resource.Id.errorTextView, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.relativeLayout1, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.relativeLayout2, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.relativeLayout3, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.warningHintBar, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.position, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.imgError, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.progressBar1, ViewStates.Gone);
            remoteViews.SetViewVisibility(Resource.Id.txtDate, ViewStates.Gone);

            Intent intent = new Intent(context, typeof(WidgetFavoritesService));
            intent.SetPackage(context.PackageName);
            // Add the app widget ID to the intent extras.
            intent.PutExtra("appWidgetId", widgetId);
            // Intent comparison ignores extras. Putting the intent's own URI, which includes the
            // widget id extra, into its data keeps the adapter intents of different widgets
            // distinct.
            intent.SetData(Uri.Parse(intent.ToUri(IntentUriType.AndroidAppScheme)));
            remoteViews.SetRemoteAdapter(Resource.Id.list, intent);

            Intent onItemClickIntent = new Intent(context, typeof(WidgetHeuteUhr));
            onItemClickIntent.SetAction(SetLocationAction);
            onItemClickIntent.PutExtra("appWidgetId", widgetId);
            // This template is combined with each list item's fill-in intent when the item is
            // tapped. MainApplication.GetFlags supplies the PendingIntent flags.
            PendingIntent onItemClickPendingIntent = PendingIntent.GetBroadcast(context, 0, onItemClickIntent, MainApplication.GetFlags());
            remoteViews.SetPendingIntentTemplate(Resource.Id.list, onItemClickPendingIntent);


            remoteViews.SetViewVisibility(Resource.Id.emptyView, ViewStates.Visible);


            // update
            Intent updateIntent = new Intent(context, typeof(WidgetHeuteUhr));
            updateIntent.SetAction(ReloadFavoritesAction);
            updateIntent.PutExtra("appWidgetId", widgetId);
            // The per-widget data URI keeps this refresh PendingIntent distinct per widget, even
            // though all of them use request code 0.
            updateIntent.SetData(Uri.WithAppendedPath(Uri.Parse("example_agrarwetter_widget://widget/id/refresh/"), widgetId.ToString()));

            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, 0, updateIntent, MainApplication.GetFlags());
            remoteViews.SetOnClickPendingIntent(Resource.Id.refreshRL, pendingIntent);


            // A partial update, so views not touched here keep their current state.
            appWidgetManager.PartiallyUpdateAppWidget(widgetId, remoteViews);
        }
    }

}
