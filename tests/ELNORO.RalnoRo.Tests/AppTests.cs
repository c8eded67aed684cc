/*
 * Tests that drive the one running app as its user would, through the AppSteps helpers. Each test
 * starts at Home, then works the app through pages, MessagingCenter messages, Settings and
 * activity resumes. OnMain and Until wait for the UI thread and for background work to finish.
 * Tests that change process-wide state (UI culture, the dark mode variable, push settings, seen
 * pages) set it back in a finally block or at their end, so the next test in the collection finds
 * the German, light app with push off.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Android.App;
using ELNORO.RalnoRo.AppServices;
using ELNORO.RalnoRo.Droid;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.PageModels.More;
using ELNORO.RalnoRo.Pages;
using ELNORO.RalnoRo.Pages.More;
using ELNORO.RalnoRo.Pages.Weather;
using FreshMvvm;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;
using Application = Xamarin.Forms.Application;

namespace ELNORO.RalnoRo.Tests
{
    /// <summary>
    /// Every class in the "App" collection shares the one AppFixture, and xUnit runs the tests of a
    /// collection one at a time, which the shared app needs.
    /// </summary>
    [Collection("App")]
    public class AppTests
    {
        /// <summary>
        /// Each test begins with the start screens closed, every tab at its root page and the
        /// Wetter tab shown.
        /// </summary>
        public AppTests() => Home();

        /// <summary>The user leaves the app and comes back; the app news this brings up is closed.</summary>
        static void Resume()
        {
            ActivityThread.Resume();
            // A resume can bring up the news page or an alert, and the steps that follow expect
            // the tabs to be uncovered.
            CloseStartScreens();
        }

        /// <summary>The methods of the push registrations the backend stand-in kept for this token.</summary>
        static string[] Registrations(string token) =>
            Kept("push").Select(l => JsonNode.Parse(l)["Entry"]).Where(e => (string)e["DeviceId"] == token).Select(e => (string)e["Method"]).ToArray();

        [Fact]
        public void FirstStart_KeepsTermsAndContentPages_AndAsksAnAndroidUserWithPushOffToAllowIt()
        {
            // The property is worked out once per process, when the class is first used, against
            // the fixture's fresh data folder, so it stays true whatever order the tests run in.
            Assert.True(VersionTracking.IsFirstLaunchForCurrentVersion);
            Assert.Contains(Repository.GetTermsAndConditions().Value, t => t.ChannelType == "Imprint");
            Assert.Contains(FreshIOC.Container.Resolve<ICache>().GetAppContentPages().Value, p => p.Type == "AppNews");

            // The start asked; the fixture declined. It is asked again as the start asks it.
            var question = Lang.GetString("Agrar Wetter möchte dir Mitteilungen senden");
            // The fixture captured this alert before declining it; the ?. turns a missing alert
            // into a failed comparison instead of a NullReferenceException.
            Assert.Equal(question, AppFixture.StartAlert?.Title);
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
            // Subscribing only around the one resume catches the Repository's refresh result; the
            // unsubscribe stops the lambda from hearing later updates.
            MessagingCenter.Subscribe<Classes.Repository, bool>(this, "ForecastUpdate", (s, ok) => refreshed = ok);
            ActivityThread.Resume();
            MessagingCenter.Unsubscribe<Classes.Repository, bool>(this, "ForecastUpdate");
            Assert.True(refreshed);
            // The news page is the top modal page only because SeenAppPages was emptied above.
            Assert.IsType<AppNewsPage>(((NavigationPage)Tabs.Navigation.ModalStack.Last()).CurrentPage);
            Resume();

            // The kept file grows across tests and runs, so only the registrations added after
            // this count are compared at the end.
            var kept = Registrations("token-15").Length;
            Settings.PushEnabled = true;
            // Setting the last registration three days back makes a registration due; Until then
            // waits for LastPushReg to move to within the last minute.
            Settings.LastPushReg = DateTime.Now.AddDays(-3);
            OnMain(() => Push.RefreshToken("token-15"));
            Until(() => Settings.LastPushReg > DateTime.Now.AddMinutes(-1));
            // Straight after a registration, this resume must not register again; backdating once
            // more makes the next resume register.
            Resume();
            Settings.LastPushReg = DateTime.Now.AddDays(-3);
            Resume();
            Until(() => Settings.LastPushReg > DateTime.Now.AddMinutes(-1));
            Settings.PushEnabled = false;
            Resume();
            // With push off, a resume unregisters, resets LastPushReg to MinValue and clears the
            // token.
            Until(() => Settings.LastPushReg == DateTime.MinValue && Push.Token == null);
            Assert.Equal(new[] { "RegWeatherPushAndroid", "RegWeatherPushAndroid", "UnRegWeatherPushAndroid" }, Registrations("token-15").Skip(kept));
        }

        [Fact]
        public void GoToHome_ShowsTheWetterTabAtItsFirstPage()
        {
            OnMain(() => Weather.SearchTappedCommand.Execute(null));
            Assert.IsType<SearchPage>(Tab(0).CurrentPage);
            OnMain(() => Tabs.CurrentPage = Tab(3));

            // The method group passes straight to OnMain's Action parameter.
            OnMain(MainApplication.App.GoToHome);
            Assert.Same(Tab(0), Tabs.CurrentPage);
            Assert.IsType<WeatherPage>(Tab(0).CurrentPage);
        }

        [Fact]
        public void DeviceLanguage_FrenchGivesFrenchTabs_AndAChangeDropsTheLanguagesData()
        {
            // Kept so the finally block can put back the culture the app started with.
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
                // Restoring in finally keeps a failed assertion from leaving French tabs for the
                // other tests.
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
            // The first segment whose colour is not the selected one is an unselected segment, so
            // the check does not depend on which segment is selected.
            Color Segment() => page.Descendants().OfType<MR.Gestures.StackLayout>().Select(s => s.BackgroundColor).First(c => c != (Color)Application.Current.Resources["SegmentSelectedBackgroundColor"]);
            Assert.Equal(Color.FromHex("#FFFFFF"), Segment());
            try
            {
                Environment.SetEnvironmentVariable("PHONE_DARK_MODE", "1");
                // The resume makes the app read the phone's theme again, which the environment
                // variable now reports as dark.
                Resume();
                Assert.Equal(Theme.Dark, App.AppTheme);
                // The Settings page that is already showing must pick up the dark colour without
                // being opened again.
                Assert.Equal(Color.FromHex("#10384F"), Segment());
                // The legal texts are dark too: their style sheet gives the dark background.
                OnMain(() =>
                {
                    Tabs.CurrentPage = Tab(4);
                    ((MorePageModel)Tab(4).RootPage.BindingContext).CoreMethods.PushPageModel<LegalInfomationPageModel>();
                });
                var legal = Model<LegalInfomationPageModel>(4);
                // The legal pages load off the UI thread, so the test waits until all five are
                // there before reading the first one's HTML.
                Until(() => legal.Pages.Count == 5);
                Assert.Contains("background-color: #10384F;", legal.Pages[0].Html);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_DARK_MODE", null);
                // Clearing the variable and resuming returns the app to the light theme even when
                // an assertion fails.
                Resume();
            }
            Assert.Equal(Theme.Light, App.AppTheme);
            Assert.Equal(Color.FromHex("#FFFFFF"), (Color)Application.Current.Resources["SegmentBackgroundColor"]);
            // This test left pages pushed on the More tab.
            Home();
        }
    }
}
