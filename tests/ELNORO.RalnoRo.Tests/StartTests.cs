/*
 * Checks that the launched activity is MainActivity and that the main page is a tabbed container
 * with five tabs titled from the language file. Each tab, once selected, must have a ContentPage
 * as its root.
 */
using System.Linq;
using Android.App;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Droid;
using Xamarin.Forms;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void LauncherActivity_ShowsTheFiveTabsTitledFromTheLanguageFile_EachOpensItsFirstPage()
        {
            Assert.IsType<MainActivity>(ActivityThread.Current);
            var tabs = Assert.IsType<TabbedNavigationContainer>(MainApplication.App.MainPage);
            // The keys go through Lang.GetString, so the expected titles follow the language file.
            Assert.Equal(new[] { "Wetter", "Trend", "Karten", "Favoriten", "Mehr" }.Select(Lang.GetString), tabs.Children.Select(t => t.Title));

            foreach (NavigationPage tab in tabs.Children)
            {
                OnMain(() => tabs.CurrentPage = tab);
                Assert.IsAssignableFrom<ContentPage>(tab.RootPage);
            }
            Home();
        }
    }
}
