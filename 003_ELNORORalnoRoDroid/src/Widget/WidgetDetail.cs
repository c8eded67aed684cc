/*
 * Draws a detailed weather view for each home-screen widget and switches it between configure,
 * offline, loading, error and loaded screens. UpdateWidget first sets up Xamarin.Forms and the IoC
 * registrations. Then, for each widget id in turn, it checks the widget's location and the
 * connection, awaits the repository forecast, picks one hourly slot and fills a RemoteViews from
 * it. Each outcome is recorded with SetState. The other screens are drawn by ShowError,
 * ShowLoading and ShowConfigure, each building its own RemoteViews. ShowConfigure binds the list
 * to WidgetFavoritesService and routes taps back to this receiver as broadcasts.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Views;
using Android.Widget;
using FENRATRA.Weather.Models.Forecast;
using ELNORO.RalnoRo.Droid.Widget.Providers;
using ELNORO.RalnoRo.Models;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidNet = Android.Net;

namespace ELNORO.RalnoRo.Droid.Widget
{
	[BroadcastReceiver(Exported = true, Label = "Agrar Wetter (Detailansicht)")]
	[IntentFilter(new[] { AppWidgetManager.ActionAppwidgetUpdate, AppWidgetManager.ActionAppwidgetOptionsChanged, AppWidgetManager.ActionAppwidgetConfigure, AppWidgetManager.ActionAppwidgetEnabled, AppWidgetManager.ActionAppwidgetDisabled, AppWidgetManager.ActionAppwidgetDeleted })]
	[MetaData(AppWidgetManager.MetaDataAppwidgetProvider, Resource = "@xml/widget_provider_detail")]
	public class WidgetDetail : Widget
	{
		// Widgets are handled one after another, because each forecast request is awaited inside
		// the loop. Any exception outside the per-widget handler ends the whole pass silently.
		internal override async void UpdateWidget(Context context, IEnumerable<int> appWidgetIds)
		{
			try
            {
				// Forms and the services are set up on every call so that the Resolve further down
				// finds IRepository even when the receiver runs without the app's UI having
				// started.
				Xamarin.Forms.Forms.Init(context, null);

				FreshMvvm.FreshIOC.Container.Register<Interfaces.IWelvaZoService, Classes.WelvaZoService>();
				FreshMvvm.FreshIOC.Container.Register<Interfaces.ICache, Classes.Cache>();
				FreshMvvm.FreshIOC.Container.Register<Interfaces.ILogin, Classes.Login>();
				FreshMvvm.FreshIOC.Container.Register<Interfaces.ISettings, Classes.Settings>();
				FreshMvvm.FreshIOC.Container.Register<Interfaces.IResources, L10n.Resources>();
				FreshMvvm.FreshIOC.Container.Register<Interfaces.IRepository, Classes.Repository>();
				FreshMvvm.FreshIOC.Container.Register<Interfaces.IBoilerPlate, Classes.BoilerPlate>();

				var appWidgetManager = AppWidgetManager.GetInstance(context);
				// Reuses the sequence when it already is an array, so it is not enumerated twice.
				var widgetIdsInt = appWidgetIds as int[] ?? appWidgetIds.ToArray();
				// Connectivity is checked once per pass and applies to every widget in the batch.
				var online = DeviceIsOnline(context);

				foreach (var widgetId in widgetIdsInt)
				{
					try
					{
						if (widgetId == AppWidgetManager.InvalidAppwidgetId)
							continue;

						var location = MainApplication.GetLocation(widgetId);
						// A missing location, or the per-widget selectLocation flag, sends the
						// widget to the location picker instead of loading weather.
						if (location == null || MainApplication.Preferences.GetBoolean("widget_" + widgetId + "_selectLocation", false))
						{
							ShowConfigure(context, widgetId);
							SetState(context, widgetId, WidgetState.NoLocation);
							continue;
						}

						if (!online)
						{
							// Only the first offline pass redraws the widget and starts the
							// notifier; later offline passes leave the widget as it is.
							if (GetState(widgetId) != WidgetState.Offline)
							{
								SetState(context, widgetId, WidgetState.Offline);
								ShowOffline(context, widgetId, typeof(WidgetDetail));
								MainApplication.StartOnlineNotifier(widgetId, 2);
							}
							continue;
						}

						// The full loading screen replaces the content only after an error or
						// no-location state with nothing cached. Otherwise the last content stays
						// visible with just an indicator.
						if ((GetState(widgetId) == WidgetState.Error || GetState(widgetId) == WidgetState.NoLocation) && !HaveData(widgetId))
							ShowLoading(context, widgetId);
						else
							ShowLoadingIndicator(context, widgetId);

						var repository = FreshMvvm.FreshIOC.Container.Resolve<Interfaces.IRepository>();
						if (repository == null)
						{
							SetState(context, widgetId, WidgetState.Error);
							ShowError(context, widgetId, location);
							continue;
						}

						// The result is looked up by widgetId. A missing entry or a failing call
						// ends up in the per-widget catch or the null check below.
						var forecasts = await repository.GetWidgetForecast(location.Latitude, location.Longitude, location.Name, location.AdminName, location.CountryCode, widgetId);
						if (forecasts == null)
						{
							SetState(context, widgetId, WidgetState.Error);
							ShowError(context, widgetId, location);
							continue;
						}

						var forecast = forecasts[widgetId];
						// When the stored location has no name, it is saved again with the names
						// the forecast returned.
						if (string.IsNullOrWhiteSpace(location.Name) && forecast != null)
							MainApplication.SaveWidgetLocation(location.Latitude, location.Longitude, forecast.Name, forecast.AdminName, forecast.CountryCode, widgetId);

						if (forecast?.Days == null)
						{
							SetState(context, widgetId, WidgetState.Error);
							ShowError(context, widgetId, location);
							continue;
						}

						// This picks the first forecast slot from the next full hour of today. At
						// 14:30 that is the first slot at 15:00 or later. From 23:00 on, or when
						// today has no slot at or after that hour (a 3-hourly forecast ends at
						// 21:00), it picks tomorrow's first slot from 00:00.
						var now = DateTime.Now;
						// At 14:30 this is 15, so a 15:00 slot qualifies but a 14:00 one does not.
						var hour = now.Hour + 1;

						var day = forecast.Days.FirstOrDefault(f => f.Date.Date == DateTime.Now.Date);
						// If today is absent, the comparison yields null rather than false, so it
						// does not switch to tomorrow; before 23:00 that case then reaches the
						// null check and shows an error.
						if (now.Hour > 22 || day?.Forecast.Any(c => c.Time.Hour >= hour) == false)
						{
							day = forecast.Days.FirstOrDefault(f => f.Date.Date == DateTime.Now.Date.AddDays(1));
							hour = 0;
						}

						if (day == null)
						{
							SetState(context, widgetId, WidgetState.Error);
							ShowError(context, widgetId, location);
							continue;
						}

						// Loading marks the point between a day being found and the views being
						// pushed; it becomes Loaded only after UpdateAppWidget succeeds.
						SetState(context, widgetId, WidgetState.Loading);

						// On the tomorrow branch hour is 0, so this takes the day's first slot.
						var forecastData = day.Forecast.FirstOrDefault(c => c.Time.Hour >= hour);
						if (forecastData == null)
						{
							SetState(context, widgetId, WidgetState.Error);
							ShowError(context, widgetId, location);
							continue;
						}

						// A missing pressure becomes -1 and is shown as "--". Math.Round uses
						// banker's rounding, so 1012.5 gives 1012 and 1013.5 gives 1014.
						var pressure = forecastData.Pressure.HasValue ? Math.Round(forecastData.Pressure.Value) : -1;
						var pressureText = (int)pressure == -1 ? "--" : $"{pressure}";
						// Min and max come from the day's all-day summary, not from the chosen
						// slot.
						var minTemp = string.IsNullOrEmpty(day.AllDay?.MinTemp) ? "--" : day.AllDay?.MinTemp;
						var maxTemp = string.IsNullOrEmpty(day.AllDay?.MaxTemp) ? "--" : day.AllDay?.MaxTemp;

						var layout = MainApplication.GetWidgetLayout(widgetId);
						// Without a layout the widget is skipped with no state change, so it keeps
						// whatever the loading step showed.
						if (layout == -1)
							continue;

						var updateViews = new RemoteViews(context.PackageName, layout);

						updateViews.SetTextViewText(Resource.Id.Location, location.Name);
						// Shows culture-dependent short weekday, unpadded day/month/year and
						// 24-hour time, followed by the localized suffix.
						updateViews.SetTextViewText(Resource.Id.CurrentDate, $"{forecastData.Time:ddd, d/M/yyyy, HH:mm} {context.GetString(Resource.String.Widget_Time)}");

						updateViews.SetImageViewResource(Resource.Id.StatusImage, GetStatusImage(forecastData.StatusSymbol));
						updateViews.SetTextViewText(Resource.Id.TemperatureText, forecastData.Temperature.TempText + context.GetString(Resource.String.Widget_Daily_Celsius));
						updateViews.SetTextViewText(Resource.Id.StatusText, string.IsNullOrEmpty(forecastData.WeatherSymbol?.Description) ? "--" : forecastData.WeatherSymbol?.Description);

						updateViews.SetImageViewResource(Resource.Id.WindCompass, GetWindImage(forecastData.Wind?.WindSymbol));
						updateViews.SetTextViewText(Resource.Id.WindDirectionStatus, string.IsNullOrEmpty(forecastData.Wind?.WindDirection?.Direction) ? "--" : forecastData.Wind?.WindDirection?.Direction);
						updateViews.SetTextViewText(Resource.Id.WindSpeed, string.IsNullOrEmpty(forecastData.Wind?.WindSpeedText) ? "--" : forecastData.Wind?.WindSpeedText);

						updateViews.SetTextViewText(Resource.Id.LooksLike, $"{pressureText} {context.GetString(Resource.String.Widget_Detail_Label_Hpa)}");
						updateViews.SetTextViewText(Resource.Id.Humidity, forecastData.RelativeHumidityText);
						updateViews.SetTextViewText(Resource.Id.Max, $"{maxTemp}{context.GetString(Resource.String.Widget_Daily_Celsius)}");
						updateViews.SetTextViewText(Resource.Id.Min, $"{minTemp}{context.GetString(Resource.String.Widget_Daily_Celsius)}");

						// Every view's visibility is set explicitly because the full update below
						// replaces the layout, which clears anything the error, loading or
						// configure screens had shown or hidden.
						updateViews.SetViewVisibility(Resource.Id.MainLayout, ViewStates.Visible);
						updateViews.SetViewVisibility(Resource.Id.WidgetLayoutLoading, ViewStates.Gone);
						updateViews.SetViewVisibility(Resource.Id.CurrentDate, ViewStates.Visible);
						updateViews.SetViewVisibility(Resource.Id.Location, ViewStates.Visible);
						updateViews.SetViewVisibility(Resource.Id.WidgetLayoutLineHumiditySeparator, ViewStates.Visible);
						updateViews.SetViewVisibility(Resource.Id.WidgetLayoutWindSeparator, ViewStates.Visible);
						updateViews.SetViewVisibility(Resource.Id.WidgetLayoutTemperaturePressureSeparator, ViewStates.Visible);
						updateViews.SetViewVisibility(Resource.Id.WidgetLayoutMainTempMinMaxSeparator, ViewStates.Visible);
						updateViews.SetViewVisibility(Resource.Id.ErrorText, ViewStates.Gone);
						updateViews.SetViewVisibility(Resource.Id.WidgetErrorImage, ViewStates.Gone);
						updateViews.SetViewVisibility(Resource.Id.ErrorLayout, ViewStates.Gone);
						updateViews.SetViewVisibility(Resource.Id.WidgetLayoutSelectLocation, ViewStates.Gone);

						RegisterClicks(context, updateViews, widgetId, typeof(WidgetDetail));

						// A full update, unlike the partial updates in the helpers, so the click
						// handlers registered above replace any left over from other screens.
						appWidgetManager.UpdateAppWidget(widgetId, updateViews);
						SetState(context, widgetId, WidgetState.Loaded);
						// Commit writes synchronously, so the flag is stored before the next
						// widget in the loop is processed.
						var ed = MainApplication.Preferences.Edit();
						ed.PutBoolean("widget_" + widgetId + "_haveData", true);
						ed.Commit();
					}
					catch (Exception)
					{
						SetState(context, widgetId, WidgetState.Error);
						// No location is passed, so ShowError always takes its text-only branch
						// here.
						ShowError(context, widgetId);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		// Overlays an error marker and then starts failure recovery. When data was shown before
		// and a location is known, the old content stays visible under the error image. Otherwise
		// the content is hidden, the message text is shown and only the reload click is
		// registered.
		void ShowError(Context context, int widgetId, WeatherLocation location = null, string errorText = "")
		{
			// An empty text falls back to the localized update error.
			if (string.IsNullOrEmpty(errorText))
				errorText = context.GetString(Resource.String.Widget_Update_Error);

			var appWidgetManager = AppWidgetManager.GetInstance(context);
			var onlyReload = false;

			var layout = MainApplication.GetWidgetLayout(widgetId);
			if (layout == -1)
				return;

			var updateViews = new RemoteViews(context.PackageName, layout);
			updateViews.SetViewVisibility(Resource.Id.MainLayout, ViewStates.Visible);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutLineHumiditySeparator, ViewStates.Visible);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutLoading, ViewStates.Gone);

			updateViews.SetImageViewResource(Resource.Id.WidgetErrorImage, Resource.Drawable.widget_error);
			updateViews.SetViewVisibility(Resource.Id.WidgetErrorImage, ViewStates.Visible);
			updateViews.SetViewVisibility(Resource.Id.ErrorLayout, ViewStates.Visible);

			// Either condition alone is enough to hide the stale content.
			if (!HaveData(widgetId) || location == null)
			{
				onlyReload = true;

				updateViews.SetViewVisibility(Resource.Id.CurrentDate, ViewStates.Gone);
				updateViews.SetViewVisibility(Resource.Id.Location, ViewStates.Gone);
				updateViews.SetViewVisibility(Resource.Id.WidgetLayoutTemperaturePressureSeparator, ViewStates.Gone);
				updateViews.SetViewVisibility(Resource.Id.WidgetLayoutMainTempMinMaxSeparator, ViewStates.Gone);
				updateViews.SetViewVisibility(Resource.Id.WidgetLayoutSelectLocation, ViewStates.Gone);

				updateViews.SetTextViewText(Resource.Id.ErrorText, errorText);
				updateViews.SetViewVisibility(Resource.Id.ErrorText, ViewStates.Visible);
			}

			RegisterClicks(context, updateViews, widgetId, typeof(WidgetDetail), onlyReload);
			// A partial update changes only the views touched here and keeps text set by an
			// earlier full update.
			appWidgetManager.PartiallyUpdateAppWidget(widgetId, updateViews);
			MainApplication.StartFailureRecovery(widgetId, 2);
		}

		// Hides the data views and reuses the ErrorText view to show the localized loading
		// message, without registering any clicks.
		void ShowLoading(Context context, int widgetId)
		{
			var appWidgetManager = AppWidgetManager.GetInstance(context);

			var layout = MainApplication.GetWidgetLayout(widgetId);
			if (layout == -1)
				return;

			var updateViews = new RemoteViews(context.PackageName, layout);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutLoading, ViewStates.Visible);
			updateViews.SetViewVisibility(Resource.Id.CurrentDate, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.Location, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutLineHumiditySeparator, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutTemperaturePressureSeparator, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutMainTempMinMaxSeparator, ViewStates.Gone);
			updateViews.SetTextViewText(Resource.Id.ErrorText, context.GetString(Resource.String.Widget_Update_Loading));
			updateViews.SetViewVisibility(Resource.Id.ErrorText, ViewStates.Visible);
			updateViews.SetViewVisibility(Resource.Id.WidgetErrorImage, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.ErrorLayout, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutSelectLocation, ViewStates.Gone);

			appWidgetManager.PartiallyUpdateAppWidget(widgetId, updateViews);
		}

		// Replaces the widget with a favourites list from which a location can be chosen. List
		// taps broadcast SetLocationAction with the widget id, and the Favorites button broadcasts
		// ReloadFavoritesAction.
		void ShowConfigure(Context context, int widgetId)
		{
			var appWidgetManager = AppWidgetManager.GetInstance(context);
			// Asks the list's factory to reload its items before the adapter is bound again.
			appWidgetManager.NotifyAppWidgetViewDataChanged(widgetId, Resource.Id.ForecastListView);

			var layout = MainApplication.GetWidgetLayout(widgetId);
			if (layout == -1)
				return;

			var updateViews = new RemoteViews(context.PackageName, layout);

			updateViews.SetViewVisibility(Resource.Id.MainLayout, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutTemperaturePressureSeparator, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutMainTempMinMaxSeparator, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.ErrorText, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.WidgetErrorImage, ViewStates.Gone);
			updateViews.SetViewVisibility(Resource.Id.ErrorLayout, ViewStates.Gone);

			var serviceIntent = new Intent(context, typeof(WidgetFavoritesService));
			serviceIntent.SetPackage(context.PackageName);
			serviceIntent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
			// Extras do not count when Android compares intents, so the intent's own URI is set as
			// its data to keep each widget's adapter binding separate.
			serviceIntent.SetData(AndroidNet.Uri.Parse(serviceIntent.ToUri(IntentUriType.AndroidAppScheme)));

			updateViews.SetRemoteAdapter(Resource.Id.ForecastListView, serviceIntent);

			var selectLocationIntent = new Intent(context, typeof(WidgetDetail));

			selectLocationIntent.SetAction(Widget.SetLocationAction);
			selectLocationIntent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
			var selectLocationPendingIntent = PendingIntent.GetBroadcast(context, 0, selectLocationIntent, MainApplication.GetFlags());

			updateViews.SetPendingIntentTemplate(Resource.Id.ForecastListView, selectLocationPendingIntent);
			updateViews.SetViewVisibility(Resource.Id.WidgetLayoutSelectLocation, ViewStates.Visible);

			var reloadFavoritesIntent = new Intent(context, typeof(WidgetDetail));
			reloadFavoritesIntent.SetAction(Widget.ReloadFavoritesAction);

			reloadFavoritesIntent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
			// The request code is always 0, so this per-widget URI is what keeps one widget's
			// reload PendingIntent from replacing another's.
			var uri = AndroidNet.Uri.WithAppendedPath(AndroidNet.Uri.Parse("ralsarex_agrarwetter_widget://widget/id/refresh/"), widgetId.ToString());
			reloadFavoritesIntent.SetData(uri);
			var reloadFavoritesPendingIntent = PendingIntent.GetBroadcast(context, 0, reloadFavoritesIntent, MainApplication.GetFlags());
			updateViews.SetOnClickPendingIntent(Resource.Id.Favorites, reloadFavoritesPendingIntent);

			// A full update, so the configure screen replaces the whole layout, including earlier
			// click handlers.
			appWidgetManager.UpdateAppWidget(widgetId, updateViews);
		}
	}
}
