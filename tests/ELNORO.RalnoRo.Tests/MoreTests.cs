/*
 * Drives the Wetter, Favoriten and Mehr tabs of the running app through their page models and
 * checks what a user would see. This covers alerts, saved favourites, the wind-unit choice, the
 * contact form, legal texts, store links, premium login, help images and the app-news modal. UI
 * steps go through OnMain, alerts are answered through Answer, and addresses handed to other apps
 * are caught by redirecting console output in Printed. The constructor returns home before each
 * test, and most tests end with Home. Settings a test changes, such as the wind unit or push, are
 * set back before it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CarouselView.FormsPlugin.Abstractions;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.PageModels.Favorites;
using ELNORO.RalnoRo.PageModels.More;
using ELNORO.RalnoRo.PageModels.Trend;
using ELNORO.RalnoRo.PageModels.Weather;
using ELNORO.RalnoRo.Pages;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;
using Switch = Xamarin.Forms.Switch;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class MoreTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test starts from the home screen.
        /// </summary>
        public MoreTests() => Home();

        /// <summary>Waits for the alert with this message and taps its button.</summary>
        static void Answer(string message, string button)
        {
            // Waits instead of checking once, because the alert appears only after the command's
            // work. A different message or a non-alert dialog keeps it waiting.
            Until(() => (Forms.Dialog as AlertArguments)?.Message == message);
            Forms.Answer(button);
            // Waiting for idle lets whatever the button started finish before the test reads any
            // state.
            Forms.WaitIdle();
        }

        /// <summary>What the phone prints (addresses handed to other apps) while the action runs.</summary>
        static string Printed(Action action)
        {
            // The real writer is kept and put back in finally, so console output still works for
            // later tests when the action throws.
            var screen = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(screen);
            }
            return printed.ToString();
        }

        /// <summary>Opens the Mehr tab's menu entry and returns the page model it shows.</summary>
        static T Open<T>(NavType type)
        {
            OnMain(() => Tabs.CurrentPage = Tab(4));
            var more = Model<MorePageModel>(4);
            // The menu is grouped, so its groups are flattened first. Single fails the test unless
            // exactly one entry has this type, and setting SelectedItem navigates as a tap would.
            OnMain(() => more.SelectedItem = more.ItemList.SelectMany(g => g).Single(i => i.Type == type));
            return Model<T>(4);
        }

        /// <summary>
        /// Gives null when no modal page is open, because SingleOrDefault returns null and ?.
        /// passes it on. More than one modal page throws.
        /// </summary>
        static ContentPage News() => (ContentPage)((NavigationPage)Tabs.Navigation.ModalStack.SingleOrDefault())?.RootPage;

        /// <summary>
        /// Expects exactly one view of this type among the children of the StackLayouts placed
        /// directly in the news page's Grid.
        /// </summary>
        static T NewsView<T>() where T : View => ((Grid)News().Content).Children.OfType<StackLayout>().SelectMany(s => s.Children).OfType<T>().Single();

        [Fact]
        public void Favorites_SavedFromTheWetterTab_ChoosingOneShowsItsForecast_DeletingRemovesItAndRegistersPushAgain()
        {
            var weather = Weather;
            // The current place is resolved asynchronously, so the test waits for it before saving
            // it as a favourite.
            Until(() => weather.CurrentLocationCity != null);
            var (home, geoId) = (weather.CurrentLocationCity, Repository.GetForecast().Value.GeoId);
            OnMain(() => weather.AddFavoriteTappedCommand.Execute(null));
            Answer("Standort wurde den Favoriten hinzugefügt.", "Okay");
            // Another place is shown, as the search shows it.
            Show(Munich);
            Until(() => weather.CurrentLocationCity == "München");

            OnMain(() => Tabs.CurrentPage = Tab(3));
            var favorites = Model<FavoritesPageModel>(3);
            var saved = favorites.ResultList.SelectMany(g => g).Last();
            // The new favourite is expected last in the flattened list, carrying the name and geo
            // id that the Wetter tab showed.
            Assert.Equal((home, geoId), (saved.Name, saved.GeoId));
            OnMain(() => favorites.SelectedItem = saved);
            Assert.Same(Tab(0), Tabs.CurrentPage);
            Until(() => weather.CurrentLocationCity == home);

            // With push on, the device is registered again with the places left.
            var token = "more-" + Guid.NewGuid().ToString("N");
            // The token is refreshed while push is off, and push is switched on only afterwards.
            // The later deletion then has to register the device with this token.
            Settings.PushEnabled = false;
            OnMain(() => Push.RefreshToken(token));
            Settings.PushEnabled = true;
            OnMain(() => Tabs.CurrentPage = Tab(3));
            OnMain(() => favorites.DeleteCommand.Execute(saved));
            Answer("Ihr Favorit wird gelöscht. Sind Sie sicher?", "Okay");
            Assert.DoesNotContain(favorites.ResultList.SelectMany(g => g), f => f.LocationId == saved.LocationId);
            // The list stays shown, so that with no favourites left its empty view says so.
            Assert.True(((ContentPage)Tab(3).CurrentPage).Content.IsVisible);
            Until(() => Kept("push").Any(l => l.Contains($"\"Method\":\"RegWeatherPushAndroid\",\"DeviceId\":\"{token}\"")));
            // Push is switched back off so that later tests register nothing.
            Settings.PushEnabled = false;
            Home();
        }

        [Fact]
        public void Settings_WindUnitChosen_IsTheOnlySelectedSegment_WetterAndTrendShowIt()
        {
            var settings = Open<SettingsPageModel>(NavType.Settings);
            // The segments run km/h, m/s, Bft, so index 2 is Bft and index 0 is km/h.
            Assert.Equal(new[] { "km/h", "m/s", "Bft" }, settings.SegmentsSource.Select(s => s.Name));
            OnMain(() => settings.WindChangeCommand.Execute(settings.SegmentsSource[2]));
            Assert.Equal(WindType.Bft, Settings.WindType);
            // Choosing one segment clears the others.
            Assert.Equal(new[] { false, false, true }, settings.SegmentsSource.Select(s => s.IsSelected));

            OnMain(() => Tabs.CurrentPage = Tab(0));
            var weather = Model<WeatherPageModel>(0);
            Until(() => weather.ForecastList?.Count > 0);
            Assert.EndsWith(" Bft", weather.ForecastList[0].AllDay.WindSpeed);
            OnMain(() => Tabs.CurrentPage = Tab(1));
            var trend = Model<WeatherTrendPageModel>(1);
            // The Trend tab may still be loading, so its head is waited for rather than read at
            // once.
            Until(() => trend.WindSpeedHead == "Bft");

            OnMain(() => settings.WindChangeCommand.Execute(settings.SegmentsSource[0]));
            Home();
        }

        [Fact]
        public void Contact_RefusesABlankRequiredFieldWithItsMessage_SendsTheRequestToTheBackend()
        {
            var contact = Open<ContactPageModel>(NavType.Contact);
            // The send command cannot run while the form is still empty.
            Assert.False(contact.SendTabbed.CanExecute(null));
            var request = "Radar fehlt " + Guid.NewGuid().ToString("N");
            OnMain(() =>
            {
                contact.ErrorInput = request;
                contact.Name = "Max Muster";
                // An address made only of spaces counts as missing, and the alert names that
                // field.
                contact.Email = "  ";
                contact.SendTabbed.Execute(null);
            });
            Answer("Bitte geben Sie Ihre E-Mail Adresse an.", "Okay");

            OnMain(() =>
            {
                contact.Email = "max@example.org";
                contact.SendTabbed.Execute(null);
            });
            Answer("Ihr Anliegen ist eingegangen und wird schnellstmöglich bearbeitet.", "Okay");
            // The log line must hold both the address and this run's unique request text.
            Assert.Contains(Kept("support"), l => l.Contains($"\"EMail\":\"max@example.org\",\"Phone\":null,\"CardNum\":null}},\"Request\":\"{request}\""));
            Assert.Equal("", contact.ErrorInput);
            Home();
        }

        [Fact]
        public void LegalTexts_ImprintPrivacyTermsUsageAndAdditions_FromTheBackend()
        {
            var legal = Open<LegalInfomationPageModel>(NavType.Law);
            // Pages show a placeholder text while loading, so the test waits until all five carry
            // the backend's text.
            Until(() => legal.Pages.Count == 5 && !legal.Pages.Any(p => p.Html.Contains("Wird aktualisiert")));
            Assert.Equal(new[] { "Impressum", "Datenschutz", "AGB", "Nutzungsbedingungen", "Bildnachweise" },
                legal.Pages.Select(p => p.Html.Split("<h1>")[1].Split("</h1>")[0]));
            Assert.Contains("#impressum\">Impressum</a>", legal.Pages[1].Html);
            Home();
        }

        [Fact]
        public void RecommendAndRate_OpenTheStoreAddressOfThisApp()
        {
            var recommend = Printed(() => Open<MorePageModel>(NavType.Reccomend));
            Assert.Contains("https://play.google.com/store/apps/details?id=elnoro.ralnoro.droid", recommend);

            Open<MorePageModel>(NavType.Rate);
            // The rate entry first asks with the IBoilerPlate text. Answering "Ja" hands the store
            // address to another app, which is what gets printed.
            var rate = Printed(() => Answer(FreshIOC.Container.Resolve<IBoilerPlate>().RateAppPlayStoreText, "Ja"));
            Assert.Contains("dat=market://details?id=elnoro.ralnoro.droid", rate);
            Home();
        }

        [Fact]
        public void MoreApps_ListedFromTheBackend_ChosenOneOpensItsStoreAddress()
        {
            var apps = Open<MoreAppsPageModel>(NavType.More);
            // The app list loads asynchronously, so the test waits until it holds both entries.
            Until(() => apps.AppList?.Count == 2);
            Assert.Equal(new[] { "Garten Wetter", "Berg Wetter" }, apps.AppList.Select(a => a.Name));
            var store = Printed(() => OnMain(() => apps.SelectedItem = apps.AppList[1]));
            Assert.Contains("dat=market://details?id=" + apps.AppList[1].PlayStoreId, store);
            Home();
        }

        [Fact]
        public void PremiumLogin_RefusedByTheBackend_SaysSoAndStaysLocked_ForgottenAndRegisterOpenTheirAddresses()
        {
            var login = Open<WelvaZoPageModel>(NavType.WelvaZo);
            // The page sends what is entered, empty fields too; the backend refuses both.
            foreach (var card in new[] { "", "123456789" })
            {
                OnMain(() =>
                {
                    login.Cardnumber = card;
                    // An empty card goes with an empty password and the number with a password, so
                    // both an empty form and a filled one reach the backend.
                    login.Password = card == "" ? "" : "geheim";
                    login.LoginTabbed.Execute(null);
                });
                Answer("Bitte überprüfen Sie Kartennummer oder E-Mail und Passwort.", "Okay");
                Assert.False(Settings.WelvaZo);
                // After each refusal the password field is cleared and the premium setting stays
                // off.
                Assert.Equal("", login.Password);
            }

            var opened = Printed(() => OnMain(() =>
            {
                login.ForgottenTabbed.Execute(null);
                login.SignOnTabbed.Execute(null);
            }));
            Assert.Contains("[launcher] https://idp.example/federation/up/pwreset", opened);
            Assert.Contains("[launcher] https://portal.example/de-DE/Registrierung.aspx", opened);
            Home();
        }

        [Fact]
        public void Help_OpenedFromTheMenu_ShowsTheHelpImages_CarouselPositionReachesThePageModel()
        {
            var help = Open<HelpPageModel>(NavType.Help);
            // The format {n:00} pads to two digits, so the expected names run from 01_help.jpg to
            // 10_help.jpg. Each name is the first img source in its page.
            Assert.Equal(Enumerable.Range(1, 10).Select(n => $"{n:00}_help.jpg"),
                help.Pages.Select(p => p.Html.Split("<img src=\"")[1].Split('"')[0]));
            // Moving the carousel on the page must reach the page model through its binding.
            OnMain(() => ((CarouselViewControl)((ContentPage)Tab(4).CurrentPage).Content).Position = 3);
            Assert.Equal(3, help.CarouselViewPosition);
            Home();
        }

        [Fact]
        public void AppNews_ShownUntilDismissedForGood_AnUpdateWhileShownReachesThePage_CloseReturns()
        {
            void Close() => OnMain(() => NewsView<ImageButton>().SendClicked());

            // As on a fresh install: no page seen yet, and the backend's pages come.
            Settings.SeenAppPages = new List<SeenAppPage>();
            OnMain(() => Repository.UpdateAppContentPages(false));
            Assert.IsType<AppNewsPage>(News());

            // The backend's pages come again while the news is open: it shows the newest anew.
            OnMain(() => NewsView<Switch>().IsToggled = true);
            OnMain(() => Repository.UpdateAppContentPages(false));
            Assert.False(NewsView<Switch>().IsToggled);

            // Closed without "don't show again" it comes back; with it, it stays away.
            Close();
            Assert.Null(News());
            // Single needs exactly one seen-page record. Closing with the switch off stores
            // DontShowAgain as false, so the next update shows the news again.
            Assert.False(Settings.SeenAppPages.Single().DontShowAgain);
            OnMain(() => Repository.UpdateAppContentPages(false));
            OnMain(() => NewsView<Switch>().IsToggled = true);
            Close();
            OnMain(() => Repository.UpdateAppContentPages(false));
            // After closing with the switch on, a further update opens nothing.
            Assert.Null(News());
            Assert.True(Settings.SeenAppPages.Single().DontShowAgain);
            Home();
        }
    }
}
