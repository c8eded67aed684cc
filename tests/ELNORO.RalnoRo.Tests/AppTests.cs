using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using Android.App;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Droid;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.AndroidWidget;
using ELNORO.RalnoRo.PageModels.Favorites;
using ELNORO.RalnoRo.PageModels.More;
using ELNORO.RalnoRo.PageModels.Weather;
using ELNORO.RalnoRo.Pages;
using ELNORO.RalnoRo.Pages.More;
using ELNORO.RalnoRo.Pages.Weather;
using FreshMvvm;
using Plugin.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using Application = Xamarin.Forms.Application;
using Device = Xamarin.Forms.Device;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class AppTests
    {
        static TabbedNavigationContainer Tabs => (TabbedNavigationContainer)MainApplication.App.MainPage;

        static NavigationPage Tab(int index) => (NavigationPage)Tabs.Children[index];

        static ISettings Settings => FreshIOC.Container.Resolve<ISettings>();

        static IRepository Repository => FreshIOC.Container.Resolve<IRepository>();

        static void OnMain(Action action)
        {
            Device.InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();
            Forms.WaitIdle();
        }

        static void Until(Func<bool> done)
        {
            for (var watch = Stopwatch.StartNew(); !done(); Thread.Sleep(50))
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
        }

        /// <summary>The user leaves the app and comes back; the app news this brings up is closed.</summary>
        static void Resume()
        {
            ActivityThread.Resume();
            if (Tabs.Navigation.ModalStack.LastOrDefault() is NavigationPage { CurrentPage: AppNewsPage news })
                OnMain(() => news.Descendants().OfType<ImageButton>().First().Command.Execute(null));
        }

        /// <summary>The methods of the push registrations the backend stand-in kept for this token.</summary>
        static string[] Registrations(string token)
        {
            var kept = Path.Combine(typeof(Server.Backend).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DataDir").Value, "kept", "push.jsonl");
            return File.Exists(kept) ? File.ReadAllLines(kept).Select(l => JsonNode.Parse(l)["Entry"]).Where(e => (string)e["DeviceId"] == token).Select(e => (string)e["Method"]).ToArray() : new string[0];
        }

        [Fact]
        public void FirstStart_KeepsTermsAndContentPages_AndAsksAnAndroidUserWithPushOffToAllowIt()
        {
            Assert.True(VersionTracking.IsFirstLaunchForCurrentVersion);
            Assert.Contains(Repository.GetTermsAndConditions().Value, t => t.ChannelType == "Imprint");
            Assert.Contains(FreshIOC.Container.Resolve<ICache>().GetAppContentPages().Value, p => p.Type == "AppNews");

            // Another test may have answered the start's question already: it is asked again as the start asks it.
            var question = FreshIOC.Container.Resolve<IResources>().GetString("Agrar Wetter möchte dir Mitteilungen senden");
            Forms.WaitIdle();
            if ((Forms.Dialog as AlertArguments)?.Title != question)
                OnMain(() => MessagingCenter.Send(MainApplication.App, "GoToPushSettings"));
            var alert = Assert.IsType<AlertArguments>(Forms.Dialog);
            Assert.Equal(question, alert.Title);
            Forms.Answer(alert.Accept);
            Forms.WaitIdle();
            Assert.True(Settings.PushEnabled);
            Settings.PushEnabled = false;
        }

        [Fact]
        public void Resume_RefreshesTheData_ShowsTheNews_AndRegistersPushOnlyWhenTheLastRegistrationIsOverTwoDaysOld()
        {
            var refreshed = false;
            Settings.SeenAppPages = new List<SeenAppPage>(); // news not yet seen, whatever other tests did with it
            MessagingCenter.Subscribe<Repository, bool>(this, "ForecastUpdate", (s, ok) => refreshed = ok);
            ActivityThread.Resume();
            MessagingCenter.Unsubscribe<Repository, bool>(this, "ForecastUpdate");
            Assert.True(refreshed);
            Assert.IsType<AppNewsPage>(((NavigationPage)Tabs.Navigation.ModalStack.Last()).CurrentPage);
            Resume();

            var push = (PushNotificationManager)CrossPushNotification.Current;
            var kept = Registrations("token-15").Length;
            Settings.PushEnabled = true;
            Settings.LastPushReg = DateTime.Now.AddDays(-3);
            OnMain(() => push.RefreshToken("token-15"));
            Until(() => Settings.LastPushReg > DateTime.Now.AddMinutes(-1));
            Resume();
            Settings.LastPushReg = DateTime.Now.AddDays(-3);
            Resume();
            Until(() => Settings.LastPushReg > DateTime.Now.AddMinutes(-1));
            Settings.PushEnabled = false;
            Resume();
            Until(() => Settings.LastPushReg == DateTime.MinValue && push.Token == null);
            Assert.Equal(new[] { "RegWeatherPushAndroid", "RegWeatherPushAndroid", "UnRegWeatherPushAndroid" }, Registrations("token-15").Skip(kept));
        }

        [Fact]
        public void GoToHome_ShowsTheWetterTabAtItsFirstPage()
        {
            OnMain(() => ((WeatherPageModel)Tab(0).RootPage.BindingContext).SearchTappedCommand.Execute(null));
            Assert.IsType<SearchPage>(Tab(0).CurrentPage);
            OnMain(() => Tabs.CurrentPage = Tab(3));

            OnMain(MainApplication.App.GoToHome);
            Assert.Same(Tab(0), Tabs.CurrentPage);
            Assert.IsType<WeatherPage>(Tab(0).CurrentPage);
        }

        [Fact]
        public void WidgetHandOver_ShowsTheWidgetsPlaceOnTheWetterTab_AndItsPlaceRequestOpensTheSearchPage()
        {
            var weather = (WeatherPageModel)Tab(0).RootPage.BindingContext;
            var shown = Repository.GetForecast().Value;
            OnMain(() => Tabs.CurrentPage = Tab(2));
            HandOver(new FavoritesWeatherLocation { Name = "München", AdminName = "Bayern", CountryCode = "DE", Latitude = 48.137, Longitude = 11.575 });
            Assert.Same(Tab(0), Tabs.CurrentPage);
            Assert.Equal("München", weather.CurrentLocationCity);
            Assert.Null(MainApplication.App.WidgetLocation);
            Assert.Null(MainApplication.WidgetWeatherLocation);

            MainApplication.WidgetLocationRequest = new LocationRequest { WidgetId = 15 };
            Resume();
            Assert.IsType<SearchPage>(Tab(0).CurrentPage);
            Assert.Null(MainApplication.WidgetLocationRequest);
            OnMain(() => Tab(0).PopToRootAsync());

            HandOver(new FavoritesWeatherLocation { Name = shown.Name, AdminName = shown.AdminName, CountryCode = shown.CountryCode, Latitude = shown.Latitude, Longitude = shown.Longitude });
            Assert.Equal(shown.Name, weather.CurrentLocationCity);
        }

        /// <summary>As a tapped widget does: its place is kept for a MainActivity yet to come and given to the running app, which comes to the front.</summary>
        static void HandOver(FavoritesWeatherLocation place)
        {
            MainApplication.WidgetWeatherLocation = MainApplication.App.WidgetLocation = place;
            Resume();
        }

        [Fact]
        public void DeviceLanguage_FrenchGivesFrenchTabs_AndAChangeDropsTheLanguagesData()
        {
            var german = CultureInfo.DefaultThreadCurrentUICulture;
            Repository.AddFavorite(new WeatherLocation { Name = "Lyon", Latitude = 45.76, Longitude = 4.84 });
            try
            {
                SetDeviceLanguage(new CultureInfo("fr-FR"));
                Assert.Equal(new[] { "Météo", "Tendance", "Cartes", "Favoris", "Plus" }, Tabs.Children.Select(t => t.Title));
                Assert.Equal("fr", Settings.LastLangCode);
                Assert.False(Settings.TermsAndConditions);
                Assert.Null(Repository.GetFavorites());
                Assert.Null(Repository.GetTermsAndConditions());
            }
            finally
            {
                SetDeviceLanguage(german);
                // As the start after it does.
                OnMain(() => Repository.UpdateTermsAndConditions(true));
            }
            Assert.Equal("Wetter", Tabs.Children[0].Title);
        }

        /// <summary>The phone's language is changed and the app sets its language as it does when it is made.</summary>
        static void SetDeviceLanguage(CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            OnMain(() => MainApplication.App.SetLanguage(false));
        }

        [Fact]
        public void DarkMode_GivesTheDarkThemesColours_AlsoToThePageOnScreen()
        {
            OnMain(() => Tabs.CurrentPage = Tab(4));
            OnMain(() => ((MorePageModel)Tab(4).RootPage.BindingContext).CoreMethods.PushPageModel<SettingsPageModel>());
            var page = Assert.IsType<SettingsPage>(Tab(4).CurrentPage);
            Color Segment() => page.Descendants().OfType<MR.Gestures.StackLayout>().Select(s => s.BackgroundColor).First(c => c != (Color)Application.Current.Resources["SegmentSelectedBackgroundColor"]);
            Assert.Equal(Color.FromHex("#FFFFFF"), Segment());
            try
            {
                Environment.SetEnvironmentVariable("PHONE_DARK_MODE", "1");
                Resume();
                Assert.Equal(Theme.Dark, App.AppTheme);
                Assert.Equal(Color.FromHex("#10384F"), Segment());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_DARK_MODE", null);
                Resume();
            }
            Assert.Equal(Theme.Light, App.AppTheme);
            Assert.Equal(Color.FromHex("#FFFFFF"), (Color)Application.Current.Resources["SegmentBackgroundColor"]);
            OnMain(() => Tab(4).PopToRootAsync());
            OnMain(() => Tabs.CurrentPage = Tab(0));
        }
    }
}
