using System.Linq;
using System.Threading.Tasks;
using Android.App;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Droid;
using ELNORO.RalnoRo.Interfaces;
using FreshMvvm;
using Xamarin.Forms;
using Xunit;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public async Task LauncherActivity_ShowsTheFiveTabsTitledFromTheLanguageFile_EachOpensItsFirstPage()
        {
            Assert.IsType<MainActivity>(ActivityThread.Current);
            var tabs = Assert.IsType<TabbedNavigationContainer>(MainApplication.App.MainPage);
            var lang = FreshIOC.Container.Resolve<IResources>();
            Assert.Equal(new[] { "Wetter", "Trend", "Karten", "Favoriten", "Mehr" }.Select(lang.GetString), tabs.Children.Select(t => t.Title));

            foreach (NavigationPage tab in tabs.Children)
            {
                await Device.InvokeOnMainThreadAsync(() => tabs.CurrentPage = tab);
                Forms.WaitIdle();
                Assert.IsAssignableFrom<ContentPage>(tab.RootPage);
            }
        }
    }
}
