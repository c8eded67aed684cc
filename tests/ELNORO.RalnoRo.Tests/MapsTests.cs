using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ELNORO.RalnoRo.PageModels.Maps;
using ELNORO.RalnoRo.Pages.Maps;
using Mapsui.Geometries;
using Mapsui.Layers;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class MapsTests
    {
        public MapsTests() => Home();

        static MapListPageModel OpenMapList()
        {
            OnMain(() => Tabs.CurrentPage = Tab(2));
            var list = Model<MapListPageModel>(2);
            Until(() => list.MapList?.Count > 0);
            return list;
        }

        [Fact]
        public void MapList_GroupsTheMapsOfThePlacesCountry_PremiumMapLeadsAFreeUserToThePremiumPage()
        {
            var list = OpenMapList();
            Assert.Equal(new[] { "Wetter Radar", "Wetterkarten", "Premium Wetterkarten" }, list.MapList.Select(g => g.Name));
            Assert.Equal(new[] { "Niederschlagsradar Deutschland", "Temperatur 2 m", "Windböen 10 m", "Bodenfeuchte" }, list.MapList.SelectMany(g => g).Select(m => m.Name));

            OnMain(() => list.SelectedItem = list.MapList[2].Single());
            Assert.Same(Tab(4), Tabs.CurrentPage);
            Assert.IsType<MapListPage>(Tab(2).CurrentPage);
            Home();
        }

        [Fact]
        public void SubListAndVideo_ListTheRegionsByName_PlayTheTappedRegionsVideoWithItsLegend()
        {
            var list = OpenMapList();
            OnMain(() => list.SelectedItem = list.MapList[1].First());
            var regions = Model<MapSubListPageModel>(2);
            Assert.Equal(new[] { "Deutschland", "Österreich", "Schweiz" }, regions.MapList.Select(g => g.Name));
            Assert.Equal(new[] { "Deutschland", "Deutschland Nord", "Deutschland Süd" }, regions.MapList[0].Select(v => v.Name));

            OnMain(() => regions.SelectedItem = regions.MapList[0].ElementAt(1));
            var video = Model<VideoPageModel>(2);
            var player = video.MediaPlayer;
            Assert.Equal("Temperatur 2 m", video.Title);
            Assert.EndsWith("/files/video/tmp2m_de_nord.mp4", video.MediaPlayer.Media.Mrl);
            // The served file plays to its end.
            Until(() => video.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Ended);

            OnMain(() => video.ShowLegendTappedCommand.Execute(null));
            var legend = Model<MapLegendPageModel>(2);
            // The page the legend covers let go of its native player and LibVLC.
            Assert.Equal(IntPtr.Zero, player.NativeReference);
            Until(() => legend.Legend != null);
            Assert.Equal("Temperatur 2 m", legend.MapData.Name);
            OnMain(() => Tab(2).PopAsync());
            Assert.Same(video, Model<VideoPageModel>(2));
            Until(() => video.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Ended);
            Home();
        }

        [Fact]
        public async Task RadarMap_FetchesEachFrameForTheShownBox_StepsPlaysReloads_ListAndLegendReturnToIt()
        {
            var list = OpenMapList();
            OnMain(() => list.SelectedItem = list.MapList[0].Single());
            var map = Model<MapPageModel>(2);
            var radar = (Layer)null;
            Until(() => (radar = map.Map.Layers.OfType<ImageLayer>().FirstOrDefault())?.Features?.Any() == true);
            var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("WELVAZO_SERVICE_URL")) };
            async Task<byte[]> Frame(int i) => await http.GetByteArrayAsync($"files/radar/{i}.png");
            byte[] Shown() => ((Raster)radar.Features.Single().Geometry).Data.ToArray();
            Assert.Equal(await Frame(0), Shown());
            Assert.Equal(5, map.MaxLayerIndex);

            OnMain(() => map.ChangeMapDateCommand.Execute("+"));
            Until(() => Shown().SequenceEqual(Frame(1).Result));
            Assert.True(map.PrevButtonEnabled && map.NextButtonEnabled);

            // Playing runs on frame by frame and stops on the last forecast frame.
            OnMain(() => map.PlayTappedCommand.Execute(null));
            Until(() => !map.Play);
            Assert.Equal(5, map.MapLayerIndex);
            Assert.True(map.Forecast);

            OnMain(() => map.OpenDateListCommand.Execute(null));
            var dates = Model<MapDateListPageModel>(2);
            Assert.Same(dates.MapDateList[5], dates.SelectedItem);
            OnMain(() => dates.SelectedItem = dates.MapDateList[2]);
            Assert.Same(map, Model<MapPageModel>(2));
            Assert.Equal(2, map.MapLayerIndex);
            Assert.Equal(dates.MapDateList[2].DateText, map.DateText);

            OnMain(() => map.ShowLegendTappedCommand.Execute(null));
            var legend = Model<MapLegendPageModel>(2);
            Until(() => legend.Legend != null);
            OnMain(() => legend.CloseCommand.Execute(null));
            Assert.Same(map, Model<MapPageModel>(2));

            OnMain(() => map.RefreshDataCommand.Execute(null));
            Until(() => map.MapLayerIndex == 0);
            Assert.False(map.Forecast);
            Home();
        }
    }
}
