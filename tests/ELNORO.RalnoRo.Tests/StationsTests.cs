/*
 * Shows a new place and opens its station list from the Wetter tab. It checks the first entry, the
 * order by distance and that loading has finished, then that Back returns to the tab's root page.
 */
using System.Linq;
using Android.App;
using ELNORO.RalnoRo.PageModels.Weather;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class StationsTests
    {
        [Fact]
        public void StationRow_ListsTheStationsNearTheNewPlace_NearestFirst_BackReturns()
        {
            Home();
            Show(Munich);

            OnMain(() => Weather.StationsTabbedCommand.Execute(null));
            var stations = Model<WeatherStationsPageModel>(0);
            Assert.Equal("München-Stadt", stations.StationList[0].Name);
            // OrderBy sorts a copy, so this holds only if the list already comes nearest first.
            Assert.Equal(stations.StationList.OrderBy(s => s.Distance), stations.StationList);
            Assert.False(stations.IsBusy || stations.IsDataRefreshing);

            OnMain(() => ActivityThread.Current.OnBackPressed());
            Assert.Same(Tab(0).RootPage, Tab(0).CurrentPage);
        }
    }
}
