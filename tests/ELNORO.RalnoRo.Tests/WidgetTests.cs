/*
 * Tests the four home-screen widget providers as the phone would drive them. A widget id is bound
 * to a provider and the update broadcast is sent; the views are then read back through the
 * manager's GetShownViews and GetListRows as maps from view id to property name. Taps fire the
 * PendingIntent kept under "click", and picker rows send the list's "template" intent with the
 * row's "fillIn" intent. Each test uses its own widget ids, and places saved for the widgets or
 * added as favourites are set back where the test changes them.
 */
using System;
using System.Linq;
using Android.App;
using Android.App.Job;
using Android.Appwidget;
using Android.Content;
using Android.Net;
using ELNORO.RalnoRo.Droid;
using ELNORO.RalnoRo.Droid.Widget;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Pages.Weather;
using Xamarin.Forms;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;
using Id = ELNORO.RalnoRo.Droid.Resource.Id;

namespace ELNORO.RalnoRo.Tests
{
    /// <summary>The home-screen widgets as the phone drives them: placed, sent the update broadcast, their views tapped.</summary>
    [Collection("App")]
    public class WidgetTests
    {
        /// <summary>
        /// Lists and Cities below are indexed in the same order as this array, so the three must
        /// stay aligned.
        /// </summary>
        static readonly Type[] Types = { typeof(WidgetHeute), typeof(WidgetHeuteUhr), typeof(WidgetDetail), typeof(WidgetUebersicht) };
        // Per type: the place picker list and the view that shows the place's name.
        static readonly int[] Lists = { Id.favorites_list, Id.list, Id.ForecastListView, Id.locationList };
        static readonly int[] Cities = { Id.city, Id.txtLocation, Id.Location, Id.lblCurrentLocation };
        static Context Context => Android.App.Application.Context;
        static AppWidgetManager Manager => AppWidgetManager.GetInstance(Context);

        [Fact]
        public void WidgetWithoutPlace_ShowsThePickerWithTheFavouritesAndSearch_PickingAFavouriteShowsItsForecast_SearchOpensTheAppsSearch()
        {
            var wien = AddWien();
            try
            {
                // Each type gets its own widget id, 1610 plus its index.
                for (var type = 0; type < 4; type++)
                {
                    Place(type, 1610 + type);
                    var rows = Manager.GetListRows(1610 + type, Lists[type]).Select(r => r.Set[Id.lblFavoriteTitle]["text"]);
                    // The picker ends with the favourite and then the search entry.
                    Assert.Equal(new[] { "Wien", "Standort suchen" }, rows.TakeLast(2));
                    Pick(1610 + type, Lists[type], "Wien");
                    var shown = Manager.GetShownViews(1610 + type);
                    Assert.Equal("Wien", shown.Set[Cities[type]]["text"]);
                    // Once a place is picked, the picker list is no longer among the shown views.
                    Assert.False(shown.Set.ContainsKey(Lists[type]));
                }
                // Widget 1613 is the overview type; it shows the picked place's maximum
                // temperature.
                Assert.Equal("5°", Manager.GetShownViews(1613).Set[Id.lblValMax1]["text"]);

                Place(0, 1601);
                // The app is sent to the background first, so bringing it back on screen can be
                // checked.
                ActivityThread.Home();
                Pick(1601, Id.favorites_list, "Standort suchen");
                Assert.True(ActivityThread.OnScreen);
                Assert.IsType<SearchPage>(Tab(0).CurrentPage);
                // The search request from the widget is cleared once the app has handled it.
                Assert.Null(MainApplication.WidgetLocationRequest);
            }
            finally
            {
                Delete(wien);
                Home();
            }
        }

        [Fact]
        public void StartApp_HandsTheWidgetsPlaceToTheWetterTab()
        {
            var before = Repository.GetForecast().Value;
            // Saves Wien as widget 1620's place before the widget is placed.
            MainApplication.SaveWidgetLocation(48.2082, 16.3738, "Wien", "Wien", "AT", 1620);
            Place(0, 1620);
            // The app is left on another tab, so the switch back to Wetter can be seen.
            OnMain(() => Tabs.CurrentPage = Tab(2));
            ActivityThread.Home();
            Tap(1620, Id.start_app);
            Assert.True(ActivityThread.OnScreen);
            Assert.Same(Tab(0), Tabs.CurrentPage);
            Assert.Equal("Wien", Weather.CurrentLocationCity);
            // Both handed-over values are cleared once the Wetter tab has taken the place.
            Assert.Null(MainApplication.App.WidgetLocation);
            Assert.Null(MainApplication.WidgetWeatherLocation);

            // The place the app showed before is handed back the same way.
            MainApplication.SaveWidgetLocation(before.Latitude, before.Longitude, before.Name, before.AdminName, before.CountryCode, 1620);
            ActivityThread.Home();
            Tap(1620, Id.start_app);
            Assert.Equal(before.Name, Weather.CurrentLocationCity);
        }

        [Fact]
        public void Offline_ShowsTheOfflineView_TheOnlineNotifierRedrawsWhenBackOnline()
        {
            MainApplication.SaveWidgetLocation(48.2082, 16.3738, "Wien", "Wien", "AT", 1630);
            Place(3, 1630);
            try
            {
                // Offline, a refresh tap shows the offline view. The finally block always puts the
                // connection back, even if the assertion fails.
                ConnectivityManager.Online = false;
                Tap(1630, Id.refresh_button);
                Assert.Equal(Android.Views.ViewStates.Visible, Manager.GetShownViews(1630).Set[Id.offline_button]["visibility"]);
            }
            finally
            {
                ConnectivityManager.Online = true;
            }
            // Waits for the online notifier's redraw, which removes the offline view and shows the
            // place again.
            Forms.WaitIdle();
            var shown = Manager.GetShownViews(1630);
            Assert.False(shown.Set.ContainsKey(Id.offline_button));
            Assert.Equal("Wien", shown.Set[Id.lblCurrentLocation]["text"]);
        }

        [Fact]
        public void FailureRecovery_TheFirstRunOfItsJobReportsTheJobDone()
        {
            // Starts true, so the assertion passes only if OnStartJob really returned false.
            var stillRunning = true;
            OnMain(() =>
            {
                MainApplication.StartFailureRecovery(1640, 3);
                // The pending job the recovery start scheduled under that id.
                var job = ((JobScheduler)Context.GetSystemService(Android.Content.Context.JobSchedulerService)).AllPendingJobs.Single(j => j.Id == 1640);
                // The service is run directly. For JobScheduler, a false result means the work is
                // already done.
                stillRunning = new OnlineNotifierJobService().OnStartJob(new JobParameters(job));
            });
            // Cancelled so the scheduled job does not outlive the test.
            MainApplication.CancelJob(1640);
            Assert.False(stillRunning);
        }

        static WeatherLocation AddWien()
        {
            var wien = new WeatherLocation { Name = "Wien", AdminName = "Wien", CountryCode = "AT", Latitude = 48.2082, Longitude = 16.3738 };
            Repository.AddFavorite(wien, false);
            return wien;
        }

        static void Delete(WeatherLocation favorite) => Repository.DeleteFavorite(favorite.LocationId, favorite.GeoId, false);

        /// <summary>Places the widget of the type on the home screen; the home screen sends it the update broadcast.</summary>
        static void Place(int type, int id)
        {
            // Binds the id to the provider class of that type.
            Manager.BindAppWidgetIdIfAllowed(id, new ComponentName(Context, Java.Lang.Class.FromType(Types[type])));
            // The same update broadcast the home screen sends, naming only this widget id.
            Context.SendBroadcast(new Intent(Context, Types[type]).SetAction(AppWidgetManager.ActionAppwidgetUpdate).PutExtra(AppWidgetManager.ExtraAppwidgetIds, new[] { id }));
            Forms.WaitIdle();
        }

        static void Tap(int id, int viewId)
        {
            ((PendingIntent)Manager.GetShownViews(id).Set[viewId]["click"]).Send();
            Forms.WaitIdle();
        }

        /// <summary>Taps the picker row of the place: the row's fill-in intent goes with the list's template.</summary>
        static void Pick(int id, int listId, string name)
        {
            // The row is found by its title; Equals is used because the stored values are typed as
            // object.
            var row = Manager.GetListRows(id, listId).First(r => Equals(r.Set[Id.lblFavoriteTitle]["text"], name));
            ((PendingIntent)Manager.GetShownViews(id).Set[listId]["template"]).Send(Context, 0, (Intent)row.Set[Id.clLocationContainer]["fillIn"]);
            Forms.WaitIdle();
        }
    }
}
