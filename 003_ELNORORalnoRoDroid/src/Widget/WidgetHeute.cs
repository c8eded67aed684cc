using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Forecast;
using ELNORO.RalnoRo.PageModels.Favorites;
using ELNORO.RalnoRo.L10n;
using FreshMvvm;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using RelativeLayout = Android.Widget.RelativeLayout;

namespace ELNORO.RalnoRo.Droid.Widget
{
	/// <summary>
	/// These attributes register the class with Android as an exported broadcast receiver for the
	/// six widget lifecycle actions listed, and tie it to the widget_provider_heute XML resource
	/// for sizing and update settings.
	/// </summary>
	[BroadcastReceiver(Exported = true, Label = "Agrar Wetter (Wetter heute ohne Messdaten)")]
	[IntentFilter(new[]
	{
		AppWidgetManager.ActionAppwidgetUpdate,
		AppWidgetManager.ActionAppwidgetOptionsChanged,
		AppWidgetManager.ActionAppwidgetConfigure,
		AppWidgetManager.ActionAppwidgetEnabled,
		AppWidgetManager.ActionAppwidgetDisabled,
		AppWidgetManager.ActionAppwidgetDeleted
	})]
	[MetaData("android.appwidget.provider", Resource = "@xml/widget_provider_heute")]
	public class WidgetHeute : Widget
	{
		// Renders the "today" forecast for each given widget id. Each widget moves through
		// SetState values (NoLocation, Offline, Error, Loading, Loaded), and the earlier state
		// decides which intermediate view is shown. A widget only reaches Loaded after a full
		// UpdateAppWidget with up to four forecast slots.
		internal override async void UpdateWidget(Context context, IEnumerable<int> appWidgetIds)
		{
			// The method is async void, so no caller can observe an exception escaping it. The
			// outer catch absorbs anything not handled per widget, including failures during
			// initialisation.
			try
			{
				// Forms and the container registrations are set up on every call. The receiver can
				// run without the app's UI having started, and the Resolve further down needs
				// IRepository and its dependencies to be registered.
				Forms.Init(context, null);
				FreshMvvm.FreshIOC.Container.Register<IWelvaZoService, WelvaZoService>();
				FreshMvvm.FreshIOC.Container.Register<ICache, Cache>();
				FreshMvvm.FreshIOC.Container.Register<ILogin, Classes.Login>();
				FreshMvvm.FreshIOC.Container.Register<ISettings, Settings>();
				FreshMvvm.FreshIOC.Container.Register<IResources, Resources>();
				FreshMvvm.FreshIOC.Container.Register<IRepository, Repository>();
				FreshMvvm.FreshIOC.Container.Register<IBoilerPlate, BoilerPlate>();

				var appWidgetManager = AppWidgetManager.GetInstance(context);
				// Reuses the sequence when it is already an array, so it is not enumerated a
				// second time.
				var widgetIds = appWidgetIds as int[] ?? appWidgetIds.ToArray();
				// Connectivity is checked once, so every widget in this pass sees the same online
				// value.
				var online = DeviceIsOnline(context);

				foreach (var widgetId in widgetIds)
				{
					// The per-widget try means a failure on one widget marks only that widget as
					// Error and the loop goes on with the rest.
					try
					{
						if (widgetId == AppWidgetManager.InvalidAppwidgetId) continue;

						var location = MainApplication.GetLocation(widgetId);

						// A missing location, or the widget's "selectLocation" preference set to
						// true, shows the favorites picker instead of a forecast.
						if (location == null || MainApplication.Preferences.GetBoolean("widget_" + widgetId + "_selectLocation", false))
						{
							ShowConfigure(context, widgetId);
							SetState(context, widgetId, WidgetState.NoLocation);
							continue;
						}

						if (!online)
						{
							// Only the transition into Offline draws the offline view and starts
							// the online notifier. Repeated updates while still offline leave the
							// widget as it is.
							if (GetState(widgetId) != WidgetState.Offline)
							{
								SetState(context, widgetId, WidgetState.Offline);
								ShowOffline(context, widgetId, typeof(WidgetHeute));
								MainApplication.StartOnlineNotifier(widgetId);
							}

							continue;
						}

						// The full-screen loading text appears only when the widget came from
						// Error or NoLocation and has no data yet. Otherwise the previous content
						// stays and only the indicator is shown.
						if ((GetState(widgetId) == WidgetState.Error || GetState(widgetId) == WidgetState.NoLocation) && !HaveData(widgetId)) ShowLoading(context, widgetId);
						else ShowLoadingIndicator(context, widgetId);

						var repository = FreshMvvm.FreshIOC.Container.Resolve<IRepository>();
						if (repository == null)
						{
							SetState(context, widgetId, WidgetState.Error);
							ShowError(context, widgetId, location);
							continue;
						}

						var forecasts = await repository.GetWidgetForecast(location.Latitude, location.Longitude, location.Name, location.AdminName, location.CountryCode, widgetId);
						if (forecasts == null)
						{
							SetState(context, widgetId, WidgetState.Error);
							ShowError(context, widgetId, location);
							continue;
						}

						// The result is indexed by widget id. If this lookup throws, the inner
						// catch shows the generic error for this widget.
						var forecast = forecasts[widgetId];
						// When the stored location has no name, the name, admin area and country
						// code returned with the forecast are saved for the widget.
						if (String.IsNullOrWhiteSpace(location.Name) && forecast != null)
						{
							MainApplication.SaveWidgetLocation(location.Latitude, location.Longitude, forecast.Name, forecast.AdminName, forecast.CountryCode, widgetId);
						}

						if (forecast?.Days == null)
						{
							SetState(context, widgetId, WidgetState.Error);
							ShowError(context, widgetId, location);
							continue;
						}

						var now = DateTime.Now;
						// Takes the first two days dated today or later, flattens their slots,
						// keeps only slots after now, and returns the earliest four. For example,
						// at 22:30 with three-hourly slots, today's 21:00 is past, so the result
						// is tomorrow's 00:00, 03:00, 06:00 and 09:00.
						var slots = forecast.Days.Where(fc => fc.Date.Date >= now.Date).OrderBy(d => d.Date).Take(2)
							.SelectMany(fc => fc.Forecast).Where(fc => fc.Time > now).OrderBy(d => d.Time).Take(4).ToArray();
						if (slots == null || !slots.Any())
						{
							SetState(context, widgetId, WidgetState.Error);
							ShowError(context, widgetId, location);
							continue;
						}

						// The state stays Loading from here until UpdateAppWidget succeeds. A
						// missing layout (-1) skips the widget and leaves it in Loading.
						SetState(context, widgetId, WidgetState.Loading);

						var resource = MainApplication.GetWidgetLayout(widgetId);
						if (resource == -1)
						{
							continue;
						}
						var views = new RemoteViews(context.PackageName, resource);
						// The header date comes from the first slot rather than from the clock, so
						// late in the evening it can show the next day.
						var date = slots.Any() ? slots.FirstOrDefault().Time : DateTime.Now;
						views.SetTextViewText(Resource.Id.city, location.Name);
						// In a .NET custom format, "/" is replaced by the current culture's date
						// separator. The output is the abbreviated day name followed by day, month
						// and year without leading zeros.
						views.SetTextViewText(Resource.Id.date, $"{date:ddd, d/M/yyyy}");

						// These ids and values are reused across the four columns. Each iteration
						// overwrites them before they are written to the views.
						var timeId = 0;
						var iconId = 0;
						var tempId = 0;
						var textId = 0;
						var precId = 0;
						var windIconId = 0;
						var windDirId = 0;
						var windId = 0;
						var time = "--";
						var icon = GetStatusImage(null);
						var temp = "--";
						var text = "--";
						var prec = "--";
						var windIcon = GetWindImage(null);
						var windDir = "--";
						var wind = "--";

						// The layout always has exactly four columns. When fewer than four slots
						// remain, the missing columns get "--" and the null-symbol images.
						for (var i = 0; i < 4; i++)
						{
							if (slots.Length >= (i + 1))
							{
								var data = slots[i];
								// Missing probability or amount text becomes "--". For example,
								// pop "40" and amount "1.2" give "40", the percent unit, " / ",
								// "1.2" and the unit_ml string.
								var pop = String.IsNullOrEmpty(data.Precipitation?.PoPTextWoUnit) ? "--" : data.Precipitation.PoPTextWoUnit;
								var amount = String.IsNullOrEmpty(data.Precipitation?.AmountTextWoUnit) ? "--" : data.Precipitation.AmountTextWoUnit;
								time = $"{data.Time:HH:mm}";
								icon = GetStatusImage(data.StatusSymbol);
								temp = data.Temperature.TempText + context.GetString(Resource.String.unit_celsius);
								text = String.IsNullOrEmpty(data.WeatherSymbol?.Description) ? "--" : data.WeatherSymbol?.Description;
								prec = pop + context.GetString(Resource.String.unit_percent) + " / " + amount + context.GetString(Resource.String.unit_ml);
								windIcon = GetWindImage(data.Wind?.WindSymbol);
								windDir = String.IsNullOrEmpty(data.Wind?.WindDirection?.Direction) ? "--" : data.Wind?.WindDirection?.Direction;
								wind = String.IsNullOrEmpty(data.Wind?.WindSpeedText) ? "--" : data.Wind?.WindSpeedText;
							}
							else
							{
								time = temp = text = prec = windDir = wind = "--";
								icon = GetStatusImage(null);
								windIcon = GetWindImage(null);
							}

							// Maps the loop index to that column's view ids. Adding a column means
							// extending both the loop bound and this switch.
							switch (i)
							{
								case 0:
									timeId = Resource.Id.time_1;
									iconId = Resource.Id.icon_1;
									tempId = Resource.Id.temp_1;
									textId = Resource.Id.text_1;
									precId = Resource.Id.prec_1;
									windIconId = Resource.Id.wind_icon_1;
									windDirId = Resource.Id.wind_dir_1;
									windId = Resource.Id.wind_1;
									break;
								case 1:
									timeId = Resource.Id.time_2;
									iconId = Resource.Id.icon_2;
									tempId = Resource.Id.temp_2;
									textId = Resource.Id.text_2;
									precId = Resource.Id.prec_2;
									windIconId = Resource.Id.wind_icon_2;
									windDirId = Resource.Id.wind_dir_2;
									windId = Resource.Id.wind_2;
									break;
								case 2:
									timeId = Resource.Id.time_3;
									iconId = Resource.Id.icon_3;
									tempId = Resource.Id.temp_3;
									textId = Resource.Id.text_3;
									precId = Resource.Id.prec_3;
									windIconId = Resource.Id.wind_icon_3;
									windDirId = Resource.Id.wind_dir_3;
									windId = Resource.Id.wind_3;
									break;
								case 3:
									timeId = Resource.Id.time_4;
									iconId = Resource.Id.icon_4;
									tempId = Resource.Id.temp_4;
									textId = Resource.Id.text_4;
									precId = Resource.Id.prec_4;
									windIconId = Resource.Id.wind_icon_4;
									windDirId = Resource.Id.wind_dir_4;
									windId = Resource.Id.wind_4;
									break;
							}

							views.SetTextViewText(timeId, time);
							views.SetImageViewResource(iconId, icon);
							views.SetTextViewText(tempId, temp);
							views.SetTextViewText(textId, text);
							views.SetTextViewText(precId, prec);
							views.SetImageViewResource(windIconId, windIcon);
							views.SetTextViewText(windDirId, windDir);
							views.SetTextViewText(windId, wind);
						}

						// Every section is set explicitly, so the finished view shows data and
						// hides the error, the buttons and the favorites picker, whatever state
						// the widget had before.
						views.SetViewVisibility(Resource.Id.loading_indicator, ViewStates.Gone);
						views.SetViewVisibility(Resource.Id.data, ViewStates.Visible);
						views.SetViewVisibility(Resource.Id.data2, ViewStates.Visible);
						views.SetViewVisibility(Resource.Id.data3, ViewStates.Visible);
						views.SetViewVisibility(Resource.Id.error, ViewStates.Gone);
						views.SetViewVisibility(Resource.Id.content_container, ViewStates.Visible);
						views.SetViewVisibility(Resource.Id.content_container2, ViewStates.Visible);
						views.SetViewVisibility(Resource.Id.btn_location, ViewStates.Gone);
						views.SetViewVisibility(Resource.Id.btn_settings, ViewStates.Gone);
						views.SetViewVisibility(Resource.Id.favorites, ViewStates.Gone);

						// Click handlers go into the same RemoteViews before the full update,
						// because UpdateAppWidget replaces the widget's whole view.
						RegisterClicks(context, views, widgetId, typeof(WidgetHeute));
						appWidgetManager.UpdateAppWidget(widgetId, views);
						SetState(context, widgetId, WidgetState.Loaded);

						// Records that this widget has shown data at least once. Commit writes
						// synchronously before the next widget is processed.
						var pref = MainApplication.Preferences.Edit();
						pref.PutBoolean("widget_" + widgetId + "_haveData", true);
						pref.Commit();
					}
					catch (Exception)
					{
						// Called without a location, so ShowError falls back to the reload-only
						// error view.
						SetState(context, widgetId, WidgetState.Error);
						ShowError(context, widgetId);
					}
				}
			}
			catch
			{
				// ignored
			}
		}

		// Shows an error through a partial update. If the widget has data and a location is known,
		// the last rendered forecast stays visible and only the location and settings buttons are
		// added. Otherwise the data rows are hidden and the error text is shown. Failure recovery
		// is started in both cases.
		private void ShowError(Context context, int widgetId, WeatherLocation location = null, string errorText = "")
		{
			if (String.IsNullOrEmpty(errorText)) errorText = context.GetString(Resource.String.widget_location_data_error);

			var appWidgetManager = AppWidgetManager.GetInstance(context);
			var onlyReload = false;
			var resource = MainApplication.GetWidgetLayout(widgetId);
			if (resource == -1)
			{
				return;
			}
			var views = new RemoteViews(context.PackageName, resource);
			views.SetViewVisibility(Resource.Id.data, ViewStates.Visible);
			views.SetViewVisibility(Resource.Id.content_container, ViewStates.Visible);
			views.SetViewVisibility(Resource.Id.loading_indicator, ViewStates.Gone);
			views.SetImageViewResource(Resource.Id.btn_location, Resource.Drawable.loc);
			views.SetViewVisibility(Resource.Id.btn_location, ViewStates.Visible);
			views.SetViewVisibility(Resource.Id.btn_settings, ViewStates.Visible);
			// Either no data or no location switches to reload-only clicks and the text-only error
			// layout.
			if (!HaveData(widgetId) || location == null)
			{
				onlyReload = true;
				views.SetViewVisibility(Resource.Id.data2, ViewStates.Gone);
				views.SetViewVisibility(Resource.Id.data3, ViewStates.Gone);
				views.SetTextViewText(Resource.Id.error, errorText);
				views.SetViewVisibility(Resource.Id.error, ViewStates.Visible);
				views.SetViewVisibility(Resource.Id.favorites, ViewStates.Gone);
			}

			RegisterClicks(context, views, widgetId, typeof(WidgetHeute), onlyReload);
			// A partial update merges into the current view rather than replacing it, which is
			// what keeps earlier forecast values on screen.
			appWidgetManager.PartiallyUpdateAppWidget(widgetId, views);
			MainApplication.StartFailureRecovery(widgetId);
		}

		// Replaces the content area with the loading text, shown in the error field, and hides the
		// data rows and all buttons. It is used when there is no earlier data worth keeping.
		private void ShowLoading(Context context, int widgetId)
		{
			var appWidgetManager = AppWidgetManager.GetInstance(context);
			var resource = MainApplication.GetWidgetLayout(widgetId);
			if (resource == -1)
			{
				return;
			}
			var views = new RemoteViews(context.PackageName, resource);
			views.SetViewVisibility(Resource.Id.loading_indicator, ViewStates.Visible);
			views.SetViewVisibility(Resource.Id.content_container, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.data2, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.data3, ViewStates.Gone);
			views.SetTextViewText(Resource.Id.error, context.GetString(Resource.String.widget_location_data_loading));
			views.SetViewVisibility(Resource.Id.error, ViewStates.Visible);
			views.SetViewVisibility(Resource.Id.btn_location, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.btn_settings, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.favorites, ViewStates.Gone);
			appWidgetManager.PartiallyUpdateAppWidget(widgetId, views);
		}

		// Shows the favorites list for picking a location. Notifying favorites_list first makes
		// the list query its adapter again, so it reflects current favorites.
		private void ShowConfigure(Context context, int widgetId)
		{
			var appWidgetManager = AppWidgetManager.GetInstance(context);
			appWidgetManager.NotifyAppWidgetViewDataChanged(widgetId, Resource.Id.favorites_list);

			var resource = MainApplication.GetWidgetLayout(widgetId);
			if (resource == -1)
			{
				return;
			}
			var views = new RemoteViews(context.PackageName, resource);
			views.SetViewVisibility(Resource.Id.data, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.data2, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.data3, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.error, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.btn_location, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.btn_settings, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.loading_indicator, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.header_container, ViewStates.Gone);
			views.SetViewVisibility(Resource.Id.content_container, ViewStates.Gone);

			var intent = new Intent(context, typeof(WidgetFavoritesService));
			intent.SetPackage(context.PackageName);
			intent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
			// Setting the intent's own URI as its data makes the adapter intent differ per widget
			// id. Without it, Android treats the intents as equal and can reuse one list adapter
			// across widgets.
			intent.SetData(Android.Net.Uri.Parse(intent.ToUri(IntentUriType.AndroidAppScheme)));
			views.SetRemoteAdapter(Resource.Id.favorites_list, intent);

			var configureIntent = new Intent(context, typeof(WidgetHeute));
			configureIntent.SetAction(SetLocationAction);
			configureIntent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
			// A template pending intent on the list. Each list item supplies a fill-in intent that
			// is merged into this SetLocationAction broadcast when tapped.
			var configurePendingIntent = PendingIntent.GetBroadcast(context, 0, configureIntent, MainApplication.GetFlags());
			views.SetPendingIntentTemplate(Resource.Id.favorites_list, configurePendingIntent);
			views.SetViewVisibility(Resource.Id.favorites, ViewStates.Visible);

			var reloadIntent = new Intent(context, typeof(WidgetHeute));
			reloadIntent.SetAction(ReloadFavoritesAction);
			reloadIntent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
			// Every pending intent here uses request code 0. The data URI with the widget id keeps
			// the reload intents of different widgets distinct.
			reloadIntent.SetData(Android.Net.Uri.WithAppendedPath(Android.Net.Uri.Parse("ralsarex_agrarwetter_widget://widget/id/refresh/"), widgetId.ToString()));
			var reloadPendingIntent = PendingIntent.GetBroadcast(context, 0, reloadIntent, MainApplication.GetFlags());
			views.SetOnClickPendingIntent(Resource.Id.btn_refresh, reloadPendingIntent);

			appWidgetManager.PartiallyUpdateAppWidget(widgetId, views);
		}
	}
}
