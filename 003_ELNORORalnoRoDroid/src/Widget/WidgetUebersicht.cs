/*
 * Draws a home-screen weather widget that shows one forecast slot for now plus four daily
 * summaries for a stored location. UpdateWidget receives a batch of widget ids, sets up
 * Xamarin.Forms and the service container, then handles each id on its own. Each id gets the
 * location picker when no location is set, an offline view when the device has no connection, and
 * otherwise a fetched forecast filled into its layout. Failure paths record an Error state and
 * call ShowError, and a per-id catch keeps one failing widget from stopping the rest. The stored
 * state and the haveData flag decide which loading and error views later updates show.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Forecast;
using ELNORO.RalnoRo.PageModels.Favorites;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using ILogin = ELNORO.RalnoRo.Interfaces.ILogin;

namespace ELNORO.RalnoRo.Droid.Widget
{
    /// <summary>
    /// The intent filter receives the standard app-widget broadcasts, and the metadata names the
    /// provider XML the host reads for this widget.
    /// </summary>
    [BroadcastReceiver(Exported = true, Label = "Agrar Wetter (Übersicht nächste Tage)")]
    [IntentFilter(new string[] {
        "android.appwidget.action.APPWIDGET_UPDATE",
        "android.appwidget.action.APPWIDGET_UPDATE_OPTIONS",
        "android.appwidget.action.APPWIDGET_CONFIGURE",
        "android.appwidget.action.APPWIDGET_ENABLED",
        "android.appwidget.action.APPWIDGET_DISABLED",
        "android.appwidget.action.APPWIDGET_DELETED"
    })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_provider_uebersicht")]
    public class WidgetUebersicht : Widget
    {
        // Declared async void, so callers cannot await it. Ids are processed one after another
        // because each forecast is awaited inside the loop. The outer catch discards anything not
        // handled per widget, including failures during setup.
        internal override async void UpdateWidget(Context context, IEnumerable<int> appWidgetIds)
        {
            try
            {
                // Forms and the container are set up on every update, before the repository is
                // resolved for each widget.
                Forms.Init(context, null);

                FreshMvvm.FreshIOC.Container.Register<IWelvaZoService, Classes.WelvaZoService>();
                FreshMvvm.FreshIOC.Container.Register<ICache, Classes.Cache>();
                FreshMvvm.FreshIOC.Container.Register<ILogin, Classes.Login>();
                FreshMvvm.FreshIOC.Container.Register<ISettings, Classes.Settings>();
                FreshMvvm.FreshIOC.Container.Register<IResources, L10n.Resources>();
                FreshMvvm.FreshIOC.Container.Register<IRepository, Classes.Repository>();
                FreshMvvm.FreshIOC.Container.Register<IBoilerPlate, Classes.BoilerPlate>();

                var manager = AppWidgetManager.GetInstance(context);
                // Uses the ids directly when they already form an array, and otherwise
                // materializes the sequence once.
                int[] idsArray = appWidgetIds as int[] ?? appWidgetIds.ToArray();
                // The offline branch below runs when this is false.
                bool online = DeviceIsOnline(context);

                foreach (int widgetId in idsArray)
                {
                    try
                    {
                        // Skips the platform's invalid widget id.
                        if (widgetId == AppWidgetManager.InvalidAppwidgetId)
                            continue;

                        FavoritesWeatherLocation location = MainApplication.GetLocation(widgetId);
                        bool selectLocation = MainApplication.Preferences.GetBoolean("widget_" + widgetId + "_selectLocation", false);
                        // This check comes before the online check. A widget without a location,
                        // or one flagged to choose a new one, therefore shows the picker even when
                        // offline.
                        if (location == null || selectLocation)
                        {
                            ShowConfigure(context, widgetId);
                            SetState(context, widgetId, WidgetState.NoLocation);
                            continue;
                        }

                        if (!online)
                        {
                            // Only the change into Offline draws the offline view and starts the
                            // notifier. Later updates while still offline leave that widget
                            // untouched.
                            if (GetState(widgetId) != WidgetState.Offline)
                            {
                                SetState(context, widgetId, WidgetState.Offline);
                                ShowOffline(context, widgetId, typeof(WidgetUebersicht));
                                MainApplication.StartOnlineNotifier(widgetId, 3);
                            }

                            continue;
                        }

                        // The full loading screen appears only when nothing useful is on screen:
                        // the last state was Error or NoLocation and no forecast has been drawn
                        // before. Otherwise only the small indicator is shown over the existing
                        // content.
                        if ((GetState(widgetId) == WidgetState.Error || GetState(widgetId) == WidgetState.NoLocation) && !HaveData(widgetId))
                            ShowLoading(context, widgetId);
                        else
                            ShowLoadingIndicator(context, widgetId);

                        IRepository repository = FreshMvvm.FreshIOC.Container.Resolve<IRepository>();
                        if (repository == null)
                        {
                            SetState(context, widgetId, WidgetState.Error);
                            ShowError(context, widgetId, location);
                            continue;
                        }

                        // The returned dictionary is keyed by widget id, and a null result leads
                        // to the error view.
                        Dictionary<int, ELNORO.RalnoRo.Models.Forecast.Forecast> forecasts = await repository.GetWidgetForecast(location.Latitude, location.Longitude, location.Name, location.AdminName, location.CountryCode, widgetId);
                        if (forecasts == null)
                        {
                            SetState(context, widgetId, WidgetState.Error);
                            ShowError(context, widgetId, location);
                            continue;
                        }

                        // The indexer throws if the dictionary has no entry for this id, and the
                        // per-widget catch then shows the error view.
                        Models.Forecast.Forecast daily = forecasts[widgetId];

                        // When the stored location has no name, the names returned with the
                        // forecast are saved for this widget.
                        if (string.IsNullOrWhiteSpace(location.Name) && daily != null)
                            MainApplication.SaveWidgetLocation(location.Latitude, location.Longitude, daily.Name, daily.AdminName, daily.CountryCode, widgetId);

                        if (daily?.Days == null)
                        {
                            SetState(context, widgetId, WidgetState.Error);
                            ShowError(context, widgetId, location);
                            continue;
                        }

                        DateTime now = DateTime.Now;
                        // The current slot is the first entry at or after the next full hour. For
                        // example, at 14:30 hour is 15, so the first entry from 15:00 on is used.
                        int hour = now.Hour + 1;
                        Day day = daily.Days.FirstOrDefault(f => f.Date.Date == DateTime.Now.Date);
                        // After 22:59, or when today has no entry at or after that hour (a 3-hourly
                        // forecast ends at 21:00), the first entry of tomorrow is used instead.
                        if (now.Hour > 22 || day?.Forecast.Any(c => c.Time.Hour >= hour) == false)
                        {
                            day = daily.Days.FirstOrDefault(f => f.Date.Date == DateTime.Now.Date.AddDays(1));
                            hour = 0;
                        }

                        // Also reached when today has no entry at all. A null day makes the Any
                        // test above yield null rather than false, so no switch to tomorrow
                        // happens.
                        if (day == null)
                        {
                            SetState(context, widgetId, WidgetState.Error);
                            ShowError(context, widgetId, location);
                            continue;
                        }

                        // Loading is recorded before drawing and is replaced by Loaded only after
                        // the widget has been updated below.
                        SetState(context, widgetId, WidgetState.Loading);

                        // After the switch to tomorrow, hour 0 matches tomorrow's first entry;
                        // without the switch, the day is known to hold an entry from hour on.
                        Data current = day.Forecast.FirstOrDefault(c => c.Time.Hour >= hour);
                        if (current == null)
                        {
                            SetState(context, widgetId, WidgetState.Error);
                            ShowError(context, widgetId, location);
                            continue;
                        }

                        // A widget id with no layout is skipped; the remaining widget ids in this
                        // update are still drawn.
                        int widgetLayout = MainApplication.GetWidgetLayout(widgetId);
                        if (widgetLayout == -1)
                            continue;

                        RemoteViews view = new RemoteViews(context.PackageName, widgetLayout);

                        view.SetTextViewText(Resource.Id.lblCurrentLocation, location.Name);
                        // In this format '/' is the culture's date separator and ddd is the
                        // culture's abbreviated day name.
                        view.SetTextViewText(Resource.Id.lblDateToday, $"{current.Time:ddd, d/M/yyyy}");
                        view.SetImageViewResource(Resource.Id.imgWeatherToday, GetStatusImage(current.StatusSymbol));
                        view.SetTextViewText(Resource.Id.lblValTemperatureToday, current.Temperature.TempText + context.GetString(Resource.String.widget_times));
                        // Missing texts fall back to '--', here and in each of the four day
                        // blocks.
                        view.SetTextViewText(Resource.Id.lblValWeatherToday, string.IsNullOrEmpty(current.WeatherSymbol?.Description) ? "--" : current.WeatherSymbol?.Description);

                        //Day1
                        Day currentDay = daily.Days[0];
                        // Days[0] to Days[3] are read by position, so the forecast must hold at
                        // least four days; with fewer, the index throws and the per-widget catch
                        // shows the error view. These blocks follow list order and are independent
                        // of the day chosen for the current slot.
                        string max = string.IsNullOrEmpty(currentDay.AllDay?.MaxTemp) ? "--" : currentDay.AllDay?.MaxTemp;
                        string min = string.IsNullOrEmpty(currentDay.AllDay?.MinTemp) ? "--" : currentDay.AllDay?.MinTemp;
                        string currentDayText = string.IsNullOrEmpty(currentDay.AllDay?.StatusText) ? "--" : currentDay.AllDay.StatusText;
                        // dddd gives the full day name in the current culture.
                        view.SetTextViewText(Resource.Id.lblTitleDate1, $"{currentDay.Date.Date:dddd}");
                        view.SetTextViewText(Resource.Id.lblValMax1, max + context.GetString(Resource.String.widget_times));
                        view.SetTextViewText(Resource.Id.lblValMin1, min + context.GetString(Resource.String.widget_times));
                        view.SetTextViewText(Resource.Id.lblValCurrent1, currentDayText);
                        view.SetImageViewResource(Resource.Id.imgWeather1, GetStatusImage(currentDay.AllDay?.StatusSymbol));

                        //Day2
                        currentDay = daily.Days[1];
                        max = string.IsNullOrEmpty(currentDay.AllDay?.MaxTemp) ? "--" : currentDay.AllDay?.MaxTemp;
                        min = string.IsNullOrEmpty(currentDay.AllDay?.MinTemp) ? "--" : currentDay.AllDay?.MinTemp;
                        currentDayText = string.IsNullOrEmpty(currentDay.AllDay?.StatusText) ? "--" : currentDay.AllDay.StatusText;
                        view.SetTextViewText(Resource.Id.lblTitleDate2, $"{currentDay.Date.Date:dddd}");
                        view.SetTextViewText(Resource.Id.lblValMax2, max + context.GetString(Resource.String.widget_times));
                        view.SetTextViewText(Resource.Id.lblValMin2, min + context.GetString(Resource.String.widget_times));
                        view.SetTextViewText(Resource.Id.lblValCurrent2, currentDayText);
                        view.SetImageViewResource(Resource.Id.imgWeather2, GetStatusImage(currentDay.AllDay?.StatusSymbol));

                        //Day3
                        currentDay = daily.Days[2];
                        max = string.IsNullOrEmpty(currentDay.AllDay?.MaxTemp) ? "--" : currentDay.AllDay?.MaxTemp;
                        min = string.IsNullOrEmpty(currentDay.AllDay?.MinTemp) ? "--" : currentDay.AllDay?.MinTemp;
                        currentDayText = string.IsNullOrEmpty(currentDay.AllDay?.StatusText) ? "--" : currentDay.AllDay.StatusText;
                        view.SetTextViewText(Resource.Id.lblTitleDate3, $"{currentDay.Date.Date:dddd}");
                        view.SetTextViewText(Resource.Id.lblValMax3, max + context.GetString(Resource.String.widget_times));
                        view.SetTextViewText(Resource.Id.lblValMin3, min + context.GetString(Resource.String.widget_times));
                        view.SetTextViewText(Resource.Id.lblValCurrent3, currentDayText);
                        view.SetImageViewResource(Resource.Id.imgWeather3, GetStatusImage(currentDay.AllDay?.StatusSymbol));

                        //Day4
                        currentDay = daily.Days[3];
                        max = string.IsNullOrEmpty(currentDay.AllDay?.MaxTemp) ? "--" : currentDay.AllDay?.MaxTemp;
                        min = string.IsNullOrEmpty(currentDay.AllDay?.MinTemp) ? "--" : currentDay.AllDay?.MinTemp;
                        currentDayText = string.IsNullOrEmpty(currentDay.AllDay?.StatusText) ? "--" : currentDay.AllDay.StatusText;
                        view.SetTextViewText(Resource.Id.lblTitleDate4, $"{currentDay.Date.Date:dddd}");
                        view.SetTextViewText(Resource.Id.lblValMax4, max + context.GetString(Resource.String.widget_times));
                        view.SetTextViewText(Resource.Id.lblValMin4, min + context.GetString(Resource.String.widget_times));
                        view.SetTextViewText(Resource.Id.lblValCurrent4, currentDayText);
                        view.SetImageViewResource(Resource.Id.imgWeather4, GetStatusImage(currentDay.AllDay?.StatusSymbol));

                        // Visibilities are reset explicitly because the helper methods only
                        // partially update the widget. This undoes whatever progress, error or
                        // picker parts ShowLoading, ShowError or ShowConfigure left visible.
                        view.SetViewVisibility(Resource.Id.containerProgress, ViewStates.Gone);
                        view.SetViewVisibility(Resource.Id.lblDateToday, ViewStates.Visible);
                        view.SetViewVisibility(Resource.Id.clCurrentLocation, ViewStates.Visible);
                        view.SetViewVisibility(Resource.Id.ImageButtonReload, ViewStates.Visible);
                        view.SetViewVisibility(Resource.Id.clDetailWidget1, ViewStates.Visible);
                        view.SetViewVisibility(Resource.Id.clDetailWidget2, ViewStates.Visible);
                        view.SetViewVisibility(Resource.Id.clDetailWidget3, ViewStates.Visible);

                        view.SetViewVisibility(Resource.Id.lblError, ViewStates.Gone);
                        view.SetViewVisibility(Resource.Id.imgWarning, ViewStates.Gone);
                        view.SetViewVisibility(Resource.Id.lblErrorRetry, ViewStates.Gone);

                        view.SetViewVisibility(Resource.Id.clConfigureWidget, ViewStates.Gone);

                        // onlyReload is false because a forecast is on screen.
                        RegisterClicks(context, view, widgetId, typeof(WidgetUebersicht), false);

                        // A full update replaces the whole widget view, unlike the partial updates
                        // in the helper methods.
                        manager.UpdateAppWidget(widgetId, view);
                        SetState(context, widgetId, WidgetState.Loaded);
                        var editor = MainApplication.Preferences.Edit();
                        // ListProvider reads this flag to add its cancel entry. Commit writes it
                        // synchronously before the loop moves on.
                        editor?.PutBoolean("widget_" + widgetId + "_haveData", true);
                        editor?.Commit();
                    }
                    catch (Exception)
                    {
                        // Errors caught here pass no location, so ShowError treats the widget as
                        // having no forecast to keep and shows its error text.
                        SetState(context, widgetId, WidgetState.Error);
                        ShowError(context, widgetId);
                    }

                }
            }
            catch { }
        }

        // Partially updates the widget into an error look, where the warning icon and retry label
        // always appear. With earlier data and a given location, the forecast parts already on
        // screen stay and only the warning is added. Otherwise the date and later detail blocks
        // are hidden and the error text is shown. Recovery is then started for the id.
        private void ShowError(Context context, int widgetId, WeatherLocation location = null, string errorText = "")
        {
            // An empty errorText falls back to the widget_error string.
            if (string.IsNullOrEmpty(errorText))
                errorText = context.GetString(Resource.String.widget_error);

            var manager = AppWidgetManager.GetInstance(context);
            bool onlyReload = false;
            int widgetLayout = MainApplication.GetWidgetLayout(widgetId);
            // -1 means no layout is known for this id: nothing is drawn and no recovery is
            // started.
            if (widgetLayout == -1)
                return;

            var view = new RemoteViews(context.PackageName, widgetLayout);

            view.SetViewVisibility(Resource.Id.clDetailWidget1, ViewStates.Visible);
            view.SetViewVisibility(Resource.Id.clCurrentLocation, ViewStates.Visible);
            view.SetViewVisibility(Resource.Id.containerProgress, ViewStates.Gone);
            view.SetImageViewResource(Resource.Id.imgWarning, Resource.Drawable.weather_warning);
            view.SetViewVisibility(Resource.Id.imgWarning, ViewStates.Visible);
            view.SetViewVisibility(Resource.Id.lblErrorRetry, ViewStates.Visible);

            if (!HaveData(widgetId) || location == null)
            {
                // onlyReload is passed to RegisterClicks to mark the case where no forecast is left
                // on screen.
                onlyReload = true;
                view.SetViewVisibility(Resource.Id.lblDateToday, ViewStates.Gone);
                view.SetViewVisibility(Resource.Id.clDetailWidget2, ViewStates.Gone);
                view.SetViewVisibility(Resource.Id.clDetailWidget3, ViewStates.Gone);
                view.SetTextViewText(Resource.Id.lblError, errorText);
                view.SetViewVisibility(Resource.Id.lblError, ViewStates.Visible);
                view.SetViewVisibility(Resource.Id.clConfigureWidget, ViewStates.Gone);
            }

            RegisterClicks(context, view, widgetId, typeof(WidgetUebersicht), onlyReload);

            // A partial update keeps every view not touched above as it was on screen.
            manager.PartiallyUpdateAppWidget(widgetId, view);
            MainApplication.StartFailureRecovery(widgetId, 3);
        }

        // Partially updates the widget to a loading screen. The progress container and loading
        // text are shown, while the location, date, later detail blocks, warning, retry label and
        // picker are hidden. No clicks are registered here.
        private void ShowLoading(Context context, int widgetId)
        {
            var manager = AppWidgetManager.GetInstance(context);
            int widgetLayout = MainApplication.GetWidgetLayout(widgetId);
            if (widgetLayout == -1)
                return;

            var view = new RemoteViews(context.PackageName, widgetLayout);

            view.SetViewVisibility(Resource.Id.containerProgress, ViewStates.Visible);
            view.SetViewVisibility(Resource.Id.lblDateToday, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.clCurrentLocation, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.clDetailWidget2, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.clDetailWidget3, ViewStates.Gone);
            view.SetTextViewText(Resource.Id.lblError, context.GetString(Resource.String.widget_loading));
            view.SetViewVisibility(Resource.Id.lblError, ViewStates.Visible);
            view.SetViewVisibility(Resource.Id.imgWarning, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.lblErrorRetry, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.clConfigureWidget, ViewStates.Gone);

            manager.PartiallyUpdateAppWidget(widgetId, view);
        }

        // Switches the widget to its location picker. The list is filled from
        // WidgetFavoritesService, row taps broadcast SetLocationAction, and a tap on the header
        // broadcasts ReloadFavoritesAction.
        private void ShowConfigure(Context context, int widgetId)
        {
            var manager = AppWidgetManager.GetInstance(context);

            // Runs before the layout check, so the picker list is asked to reload even when no
            // layout is known for this id.
            manager.NotifyAppWidgetViewDataChanged(widgetId, Resource.Id.locationList);

            int widgetLayout = MainApplication.GetWidgetLayout(widgetId);
            if (widgetLayout == -1)
                return;

            var view = new RemoteViews(context.PackageName, widgetLayout);

            view.SetViewVisibility(Resource.Id.clDetailWidget1, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.clDetailWidget2, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.clDetailWidget3, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.containerProgress, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.lblDateToday, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.clCurrentLocation, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.lblError, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.imgWarning, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.lblErrorRetry, ViewStates.Gone);

            var intent = new Intent(context, typeof(WidgetFavoritesService));
            intent.SetPackage(context.PackageName);
            intent.PutExtra("appWidgetId", widgetId);
            // Android tells adapter intents apart without their extras. Putting the intent's own
            // URI into its data makes each widget id's adapter intent distinct, so every widget
            // gets its own list factory.
            intent.SetData(Android.Net.Uri.Parse(intent.ToUri(IntentUriType.AndroidAppScheme)));
            view.SetRemoteAdapter(Resource.Id.locationList, intent);

            var setLocationIntent = new Intent(context, typeof(WidgetUebersicht));
            setLocationIntent.SetAction(SetLocationAction);
            setLocationIntent.PutExtra("appWidgetId", widgetId);
            // Each row's fill-in extras complete this template, so a tap broadcasts
            // SetLocationAction to this class with the chosen location and widget id.
            var setLocationPendingIntent = PendingIntent.GetBroadcast(context, 0, setLocationIntent, MainApplication.GetFlags());
            view.SetPendingIntentTemplate(Resource.Id.locationList, setLocationPendingIntent);
            view.SetViewVisibility(Resource.Id.clConfigureWidget, ViewStates.Visible);

            Intent reloadIntent = new Intent(context, typeof(WidgetUebersicht));
            reloadIntent.SetAction(ReloadFavoritesAction);
            reloadIntent.PutExtra("appWidgetId", widgetId);
            // The per-id data URI keeps each widget's reload PendingIntent distinct, even though
            // all of them use request code 0.
            reloadIntent.SetData(Android.Net.Uri.WithAppendedPath(Android.Net.Uri.Parse("ralsarex_agrarwetter_widget://widget/id/refresh/"), widgetId.ToString()));
            PendingIntent pendingReloadIntent = PendingIntent.GetBroadcast(context, 0, reloadIntent, MainApplication.GetFlags());
            view.SetOnClickPendingIntent(Resource.Id.clHeader, pendingReloadIntent);

            // A partial update keeps the earlier location and forecast texts in place behind the
            // now hidden blocks.
            manager.PartiallyUpdateAppWidget(widgetId, view);
        }
    }
}
