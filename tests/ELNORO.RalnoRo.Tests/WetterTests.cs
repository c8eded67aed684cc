using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Controls;
using ELNORO.RalnoRo.Droid;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.PageModels.Maps;
using ELNORO.RalnoRo.PageModels.More;
using ELNORO.RalnoRo.PageModels.Weather;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Device = Xamarin.Forms.Device;
using Xunit;

namespace ELNORO.RalnoRo.Tests
{
    /// <summary>The jobs of the Wetter tab, each from its root page as the user finds it (news page closed).</summary>
    [Collection("App")]
    public class WetterTests
    {
        internal static TabbedNavigationContainer Tabs => (TabbedNavigationContainer)MainApplication.App.MainPage;
        internal static NavigationPage Wetter => (NavigationPage)Tabs.Children[0];
        internal static WeatherPageModel Weather => (WeatherPageModel)Wetter.RootPage.BindingContext;
        internal static IRepository Repository => FreshIOC.Container.Resolve<IRepository>();
        static string Lang(string key) => FreshIOC.Container.Resolve<IResources>().GetString(key);

        public WetterTests() => Home();

        /// <summary>The Wetter tab as the user finds it: the news page closed, the first tab shown.</summary>
        internal static void Home()
        {
            Run(async () =>
            {
                while (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                Tabs.CurrentPage = Wetter;
            });
        }

        internal static void Run(Action action)
        {
            Device.InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();
            Forms.WaitIdle();
        }

        [Fact]
        public void Forecast_ShowsTheCurrentPlace_DayListFromToday_ScrollerFromThisHour()
        {
            var forecast = Repository.GetForecast().Value;
            Assert.Equal(forecast.Name, Weather.CurrentLocationCity);
            Assert.Equal($"{forecast.AdminName} ({forecast.CountryCode})", Weather.CurrentLocationState);
            Assert.Equal(DateTime.Today, Weather.ForecastList[0].Date.Date);
            var hour = DateTime.Today.AddHours(DateTime.Now.Hour);
            Assert.All(Weather.ScrollerCasts.Where(s => s.Type != 3), s => Assert.True(s.Forecast.Time >= hour));
            Assert.Same(Weather.ScrollerCasts[0], Weather.ScrollerDate);
        }

        [Fact]
        public void PullToRefresh_FetchesTheForecastAgain()
        {
            var before = Repository.GetForecast().DateTime;
            Run(() => Weather.IsRefreshing = true);
            Assert.True(Repository.GetForecast().DateTime > before);
            Assert.False(Weather.IsRefreshing || Weather.IsBusy);
        }

        [Fact]
        public void Search_ListsPlacesForThreeLetters_HintsBelowThree_SaysWhenNoneMatch_PickedPlaceShowsItsForecast()
        {
            Run(() => Weather.SearchTappedCommand.Execute(null));
            var search = (SearchPageModel)Wetter.CurrentPage.BindingContext;
            List<WeatherLocation> Find(string text)
            {
                Run(() => { search.SearchString = text; search.SearchButtonTabbedCommand.Execute(null); });
                Assert.True(SpinWait.SpinUntil(() => search.ResultList.Last()[0].Name != Lang("Suche..."), 10000));
                Forms.WaitIdle();
                return search.ResultList.Skip(1).SelectMany(g => g).ToList();
            }

            Assert.Equal(Lang("Bitte geben Sie mindestens 3 Zeichen ein!"), Find(" Mü ").Single().Name);
            Assert.Equal(Lang("Keine Wetterstandorte gefunden. Bitte versuchen Sie es erneut mit anderen Suchkriterien."), Find("Xyzzy").Single().Name);
            var wien = Find("wien").Single();
            Assert.Equal("Österreich", search.ResultList[1].Name);
            Run(() => search.SelectedItem = wien);
            Assert.Same(Wetter.RootPage, Wetter.CurrentPage);
            Assert.Equal(("Wien", "Wien (AT)"), (Weather.CurrentLocationCity, Weather.CurrentLocationState));
        }

        [Fact]
        public void Search_CurrentPositionEntry_ShowsThePlaceAtTheGeolocation_NothingWithoutAFix()
        {
            Run(() => Weather.SearchTappedCommand.Execute(null));
            var search = (SearchPageModel)Wetter.CurrentPage.BindingContext;
            Environment.SetEnvironmentVariable("PHONE_LATITUDE", null);
            Run(() => search.LocationTappedCommand.Execute(search.ResultList[0][0]));
            Assert.Same(search, Wetter.CurrentPage.BindingContext);

            Environment.SetEnvironmentVariable("PHONE_LATITUDE", "47.38");
            Environment.SetEnvironmentVariable("PHONE_LONGITUDE", "8.54");
            Run(() => search.LocationTappedCommand.Execute(search.ResultList[0][0]));
            Environment.SetEnvironmentVariable("PHONE_LATITUDE", null);
            Environment.SetEnvironmentVariable("PHONE_LONGITUDE", null);
            Assert.Same(Wetter.RootPage, Wetter.CurrentPage);
            Assert.Equal("Zürich", Weather.CurrentLocationCity);
        }

        [Fact]
        public void DayDetail_ShowsTheTappedDay_SwitchesDays_AndKeepsGraphOrTable()
        {
            Run(() => Weather.DayForecastTabbedCommand.Execute(Weather.ForecastList[1].Date));
            var detail = (WeatherDetailPageModel)Wetter.CurrentPage.BindingContext;
            Assert.Equal(Weather.ForecastList[1].Date, detail.Day.Date);

            Run(() => detail.DayChangeTabbedCommand.Execute(detail.SegmentsSource[2]));
            Assert.Equal(Weather.ForecastList[2].Date, detail.Day.Date);
            Assert.Equal(new[] { 2 }, detail.SegmentsSource.Where(s => s.IsSelected).Select(s => s.Index));

            Run(() => detail.SwitchToTableTapped.Execute(null));
            Assert.Equal(WeatherDetailViewType.Table, FreshIOC.Container.Resolve<ISettings>().ShowType);
            Run(() => detail.SwitchToGraphTapped.Execute(null));
            Assert.Equal(WeatherDetailViewType.Graph, detail.ShowType);
            Run(() => Wetter.PopToRootAsync());
        }

        [Fact]
        public void AddFavorite_SavesTheShownPlace_AndSaysSo()
        {
            Run(() => Weather.AddFavoriteTappedCommand.Execute(null));
            var alert = Assert.IsType<AlertArguments>(Forms.Dialog);
            Assert.Equal(Lang("Standort wurde den Favoriten hinzugefügt."), alert.Message);
            Forms.Answer(alert.Cancel);
            Forms.WaitIdle();
            var added = Repository.GetFavorites().Value.Last();
            Assert.Equal((Weather.CurrentLocationCity, Repository.GetForecast().Value.GeoId), (added.Name, added.GeoId));
            Run(() => Repository.DeleteFavorite(added.LocationId, added.GeoId));
        }

        [Fact]
        public void RadarShortcut_OpensTheRadarMapOnTheKartenTab()
        {
            Run(() => Weather.RadarTabbedCommand.Execute(null));
            var karten = (NavigationPage)Tabs.Children[2];
            Assert.Same(karten, Tabs.CurrentPage);
            Assert.IsType<MapPageModel>(karten.CurrentPage.BindingContext);
            Run(async () => { await karten.PopToRootAsync(); Tabs.CurrentPage = Wetter; });
        }

        [Fact]
        public void WarningsBar_ShowsWhileAWarnedPlaceHasAWarning_TapOpensTheWarnings()
        {
            var place = new WeatherLocation { Latitude = 48.1374, Longitude = 11.5755 };
            var config = new LocationStormWarningConfig(place.GeoId, place.Latitude, place.Longitude, "80331", "München", "Bayern", "DE") { WarningsEnabled = true };
            config.WarningConfig.Add(new StormWarningConfig { Enabled = true, Type = Repository.GetStormWarningTypes().Result.First(t => t.Id == "dwd_wind") });
            Run(() => Repository.SaveStormWarningConfig(config));
            Assert.True(Weather.Warnings);

            Run(() => Weather.WarningsTapped.Execute(null));
            Assert.IsType<StormWarningPageModel>(Wetter.CurrentPage.BindingContext);
            Run(async () => { await Wetter.PopToRootAsync(); FreshIOC.Container.Resolve<ICache>().DeleteStormWarningConfig(config.Id); Repository.UpdateStormWarnings(true); });
            Assert.False(Weather.Warnings);
        }

        [Fact]
        public void Stoerer_OpensThePremiumLoginForAFreeUser()
        {
            Run(() => Weather.StoererTabbedCommand.Execute(null));
            var mehr = (NavigationPage)Tabs.Children[4];
            Assert.Same(mehr, Tabs.CurrentPage);
            Assert.IsType<WelvaZoPageModel>(mehr.CurrentPage.BindingContext);
            Run(async () => { await mehr.PopToRootAsync(); Tabs.CurrentPage = Wetter; });
        }
    }
}
