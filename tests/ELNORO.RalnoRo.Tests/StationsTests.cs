using System.Linq;
using Android.App;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.PageModels.Weather;
using Xamarin.Forms;
using Xunit;
using Application = Xamarin.Forms.Application;
using static ELNORO.RalnoRo.Tests.WetterTests;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class StationsTests
    {
        [Fact]
        public void StationRow_ListsTheStationsNearTheNewPlace_NearestFirst_BackReturns()
        {
            Home();
            Run(() => MessagingCenter.Send((App)Application.Current, "WeatherLocationUpdate",
                new WeatherLocation { Name = "München", AdminName = "Bayern", CountryCode = "DE", Latitude = 48.1374, Longitude = 11.5755 }));

            Run(() => Weather.StationsTabbedCommand.Execute(null));
            var stations = (WeatherStationsPageModel)Wetter.CurrentPage.BindingContext;
            Assert.Equal("München-Stadt", stations.StationList[0].Name);
            Assert.Equal(stations.StationList.OrderBy(s => s.Distance), stations.StationList);
            Assert.False(stations.IsBusy || stations.IsDataRefreshing);

            Run(() => ActivityThread.Current.OnBackPressed());
            Assert.Same(Wetter.RootPage, Wetter.CurrentPage);
        }
    }
}
