/*
 * Tests the main jobs of the Wetter tab from its root page, using the AppSteps helpers: the
 * forecast header and lists, pull to refresh, place search, the current-position entry, the day
 * detail page, and the shortcuts to the radar and premium pages. Each test starts from Home(),
 * drives commands or properties on the UI thread, and reads the model on top of a tab through
 * Model<T>. Geolocation comes from the PHONE_LATITUDE and PHONE_LONGITUDE environment variables,
 * which the test that sets them clears again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNORO.RalnoRo.Behaviors;
using ELNORO.RalnoRo.Controls;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.PageModels.Maps;
using ELNORO.RalnoRo.PageModels.More;
using ELNORO.RalnoRo.PageModels.Weather;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;

namespace ELNORO.RalnoRo.Tests
{
    /// <summary>The jobs of the Wetter tab, each from its root page as the user finds it (news page closed).</summary>
    [Collection("App")]
    public class WetterTests
    {
        public WetterTests() => Home();

        [Fact]
        public void Forecast_ShowsTheCurrentPlace_DayListFromToday_ScrollerFromThisHour()
        {
            // The stored forecast is the one on screen; its header reads "Admin (country code)".
            var forecast = Repository.GetForecast().Value;
            Assert.Equal(forecast.Name, Weather.CurrentLocationCity);
            Assert.Equal($"{forecast.AdminName} ({forecast.CountryCode})", Weather.CurrentLocationState);
            Assert.Equal(DateTime.Today, Weather.ForecastList[0].Date.Date);
            // The start of the current hour. Scroller items of type 3 are left out; every other
            // item must be from this hour or later.
            var hour = DateTime.Today.AddHours(DateTime.Now.Hour);
            Assert.All(Weather.ScrollerCasts.Where(s => s.Type != 3), s => Assert.True(s.Forecast.Time >= hour));
            // ScrollerDate is the very first scroller item, not a copy of it.
            Assert.Same(Weather.ScrollerCasts[0], Weather.ScrollerDate);
        }

        [Fact]
        public void PullToRefresh_FetchesTheForecastAgain()
        {
            var before = Repository.GetForecast().DateTime;
            // Setting IsRefreshing, as the pull gesture does, starts the fetch; the stored
            // forecast timestamp then grows.
            OnMain(() => Weather.IsRefreshing = true);
            Assert.True(Repository.GetForecast().DateTime > before);
            // Both flags are cleared once the refresh has finished.
            Assert.False(Weather.IsRefreshing || Weather.IsBusy);
        }

        [Fact]
        public void Search_ListsPlacesForThreeLetters_HintsBelowThree_SaysWhenNoneMatch_PickedPlaceShowsItsForecast()
        {
            OnMain(() => Weather.SearchTappedCommand.Execute(null));
            var search = Model<SearchPageModel>(0);
            // Sets the text and runs the search, then waits until the last group no longer shows
            // the "Suche..." placeholder. It returns the entries of every group after the first.
            List<WeatherLocation> Find(string text)
            {
                OnMain(() => { search.SearchString = text; search.SearchButtonTabbedCommand.Execute(null); });
                Until(() => search.ResultList.Last()[0].Name != Lang.GetString("Suche..."));
                Forms.WaitIdle();
                return search.ResultList.Skip(1).SelectMany(g => g).ToList();
            }

            // The spaces around the two letters don't count toward the three-letter minimum.
            Assert.Equal(Lang.GetString("Bitte geben Sie mindestens 3 Zeichen ein!"), Find(" Mü ").Single().Name);
            Assert.Equal(Lang.GetString("Keine Wetterstandorte gefunden. Bitte versuchen Sie es erneut mit anderen Suchkriterien."), Find("Xyzzy").Single().Name);
            var wien = Find("wien").Single();
            // Results are grouped by country, with the group's name as its header.
            Assert.Equal("Österreich", search.ResultList[1].Name);
            OnMain(() => search.SelectedItem = wien);
            // Picking a place pops back to the root, which then shows that place.
            Assert.Same(Tab(0).RootPage, Tab(0).CurrentPage);
            Assert.Equal(("Wien", "Wien (AT)"), (Weather.CurrentLocationCity, Weather.CurrentLocationState));
        }

        [Fact]
        public void Search_CurrentPositionEntry_ShowsThePlaceAtTheGeolocation_NothingWithoutAFix()
        {
            OnMain(() => Weather.SearchTappedCommand.Execute(null));
            var search = Model<SearchPageModel>(0);
            // Without a latitude there is no fix, and tapping the entry leaves the search page
            // open.
            Environment.SetEnvironmentVariable("PHONE_LATITUDE", null);
            OnMain(() => search.LocationTappedCommand.Execute(search.ResultList[0][0]));
            Assert.Same(search, Tab(0).CurrentPage.BindingContext);

            // With a fix, the entry shows the place at those coordinates. The variables are
            // cleared right away so later tests have no fix.
            Environment.SetEnvironmentVariable("PHONE_LATITUDE", "47.38");
            Environment.SetEnvironmentVariable("PHONE_LONGITUDE", "8.54");
            OnMain(() => search.LocationTappedCommand.Execute(search.ResultList[0][0]));
            Environment.SetEnvironmentVariable("PHONE_LATITUDE", null);
            Environment.SetEnvironmentVariable("PHONE_LONGITUDE", null);
            Assert.Same(Tab(0).RootPage, Tab(0).CurrentPage);
            Assert.Equal("Zürich", Weather.CurrentLocationCity);
        }

        [Fact]
        public void DayDetail_ShowsTheTappedDay_SwitchesDays_AndKeepsGraphOrTable()
        {
            // Opens the detail for the second day in the list.
            OnMain(() => Weather.DayForecastTabbedCommand.Execute(Weather.ForecastList[1].Date));
            var detail = Model<WeatherDetailPageModel>(0);
            Assert.Equal(Weather.ForecastList[1].Date, detail.Day.Date);

            OnMain(() => detail.DayChangeTabbedCommand.Execute(detail.SegmentsSource[2]));
            Assert.Equal(Weather.ForecastList[2].Date, detail.Day.Date);
            // Only the tapped segment is selected.
            Assert.Equal(new[] { 2 }, detail.SegmentsSource.Where(s => s.IsSelected).Select(s => s.Index));

            // The table choice is stored in Settings, so it holds when the page is opened again.
            OnMain(() => detail.SwitchToTableTapped.Execute(null));
            Assert.Equal(WeatherDetailViewType.Table, Settings.ShowType);
            OnMain(() => detail.SwitchToGraphTapped.Execute(null));
            Assert.Equal(WeatherDetailViewType.Graph, detail.ShowType);
            Home();
        }

        [Fact]
        public void DayDetail_ForADayGoneBy_ShowsToday_OpenedWithoutADay_PaintsItsScales()
        {
            // The day list shown before midnight is tapped after it.
            OnMain(() => Weather.DayForecastTabbedCommand.Execute(DateTime.Today.AddDays(-1)));
            var today = Model<WeatherDetailPageModel>(0);
            // A date before today falls back to today.
            Assert.Equal(DateTime.Today, today.Day.Date);
            // Past its cut hour in UTC, today's chart starts at that hour of the day.
            var cut = DateTime.UtcNow.Date.AddHours(today.TodayCutHourUtc);
            if (DateTime.UtcNow.Hour > today.TodayCutHourUtc)
                Assert.All(today.Day.Forecast, f => Assert.True(f.TimeUtc >= cut, $"{f.Time} charted"));
            Home();

            // Opened without its data, the page still paints its dew and evaporation scales.
            OnMain(() => Weather.CoreMethods.PushPageModel<WeatherDetailPageModel>());
            var detail = Model<WeatherDetailPageModel>(0);
            // An offscreen surface; each scale command paints into it, and the test passes if
            // neither command throws.
            var info = new SKImageInfo(158, 525);
            using var surface = SKSurface.Create(info);
            foreach (var scale in new[] { detail.PaintDewUnitsCommand, detail.PaintEvaporationUnitsCommand })
                OnMain(() => scale.Execute(new SurfaceEventArgsWithParameter { EventArgs = new SKPaintSurfaceEventArgs(surface, info) }));
            Home();
        }

        [Fact]
        public void RadarShortcut_OpensTheRadarMapOnTheKartenTab()
        {
            // The radar shortcut switches to the third tab and opens the map there.
            OnMain(() => Weather.RadarTabbedCommand.Execute(null));
            Assert.Same(Tab(2), Tabs.CurrentPage);
            Assert.IsType<MapPageModel>(Tab(2).CurrentPage.BindingContext);
            Home();
        }

        [Fact]
        public void Stoerer_OpensThePremiumLoginForAFreeUser()
        {
            // A free user is taken to the premium login on the settings tab.
            OnMain(() => Weather.StoererTabbedCommand.Execute(null));
            Assert.Same(Tab(4), Tabs.CurrentPage);
            Assert.IsType<WelvaZoPageModel>(Tab(4).CurrentPage.BindingContext);
            Home();
        }
    }
}
