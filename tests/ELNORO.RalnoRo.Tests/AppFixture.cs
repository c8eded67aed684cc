using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Android.App;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Droid;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.PageModels.Weather;
using ELNORO.RalnoRo.Pages;
using FreshMvvm;
using Microsoft.AspNetCore.Builder;
using Plugin.PushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using Device = Xamarin.Forms.Device;

namespace ELNORO.RalnoRo.Tests
{
    /// <summary>
    /// The app is one per process (Forms, FreshIOC, MessagingCenter), so its tests share one start:
    /// the backend stand-in on a free port, a fresh phone data folder as HOME, then the launcher
    /// activity as the phone starts it.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        readonly WebApplication _backend;
        readonly string _home = Path.Combine(Path.GetTempPath(), "phone-" + Path.GetRandomFileName());

        /// <summary>The alert the first start showed over the tabs (the push question), before it was declined.</summary>
        public static AlertArguments StartAlert { get; private set; }

        public AppFixture()
        {
            var port = AppSteps.FreePort();
            _backend = Server.Backend.Start(port).GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("WELVAZO_SERVICE_URL", $"http://127.0.0.1:{port}/");
            Directory.CreateDirectory(Path.Combine(_home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", _home);
            ActivityThread.Launch(typeof(MainActivity).Assembly);
            Forms.WaitIdle();
            StartAlert = Forms.Dialog as AlertArguments;
            AppSteps.Home();
        }

        public void Dispose()
        {
            _backend.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(_home, true);
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>What the tests do with the one app, as its user does.</summary>
    static class AppSteps
    {
        public static TabbedNavigationContainer Tabs => (TabbedNavigationContainer)MainApplication.App.MainPage;

        public static NavigationPage Tab(int index) => (NavigationPage)Tabs.Children[index];

        /// <summary>The page model of the page on top of the tab.</summary>
        public static T Model<T>(int tab) => (T)Tab(tab).CurrentPage.BindingContext;

        public static WeatherPageModel Weather => (WeatherPageModel)Tab(0).RootPage.BindingContext;

        public static ISettings Settings => FreshIOC.Container.Resolve<ISettings>();

        public static IRepository Repository => FreshIOC.Container.Resolve<IRepository>();

        public static IResources Lang => FreshIOC.Container.Resolve<IResources>();

        public static PushNotificationManager Push => (PushNotificationManager)CrossPushNotification.Current;

        // The backend's data has warnings and weather stations for München.
        public static WeatherLocation Munich => new WeatherLocation { Name = "München", AdminName = "Bayern", CountryCode = "DE", Latitude = 48.137, Longitude = 11.575 };

        /// <summary>Runs the action on the UI thread and waits until the app is idle again.</summary>
        public static void OnMain(Action action)
        {
            Device.InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();
            Forms.WaitIdle();
        }

        /// <summary>Waits for what the app does off the UI thread.</summary>
        public static void Until(Func<bool> done)
        {
            for (var watch = Stopwatch.StartNew(); !done(); Thread.Sleep(50))
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
        }

        /// <summary>Closes what a start shows over the tabs: an alert (the push question) is declined, the news page closed with its button.</summary>
        public static void CloseStartScreens()
        {
            Forms.WaitIdle();
            if (Forms.Dialog is AlertArguments alert)
                OnMain(() => Forms.Answer(alert.Cancel));
            if (Tabs.Navigation.ModalStack.LastOrDefault() is NavigationPage { RootPage: AppNewsPage news })
                OnMain(() => news.Descendants().OfType<ImageButton>().First().SendClicked());
        }

        /// <summary>The app as each test finds and leaves it: the start screens closed, each tab at its first page, the Wetter tab shown.</summary>
        public static void Home()
        {
            CloseStartScreens();
            OnMain(() =>
            {
                foreach (NavigationPage tab in Tabs.Children)
                    tab.PopToRootAsync(false);
                Tabs.CurrentPage = Tab(0);
            });
        }

        /// <summary>The place is shown, as the search shows a picked one.</summary>
        public static void Show(WeatherLocation place) =>
            OnMain(() => MessagingCenter.Send(MainApplication.App, "WeatherLocationUpdate", place));

        /// <summary>The lines the backend stand-in kept of a kind of post to it (push registrations, support requests).</summary>
        public static string[] Kept(string name)
        {
            var data = typeof(Server.Backend).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "DataDir").Value;
            var file = Path.Combine(data, "kept", name + ".jsonl");
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
