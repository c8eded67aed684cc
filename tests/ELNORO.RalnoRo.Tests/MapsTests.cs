/*
 * Tests the maps tab (index 2) of the shared app: the grouped map list, region videos with their
 * legends, and the radar map's frames. Frame checks compare the raster bytes shown on the map with
 * the PNG files the backend serves at the address the fixture put in WELVAZO_SERVICE_URL. Two
 * tests feed the map its data through MessagingCenter, or switch the connectivity flag off, to
 * reach states a live backend cannot produce on demand. Network traffic is watched through the
 * HTTP handler's DiagnosticListener. Each test returns to Home at its end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ELNORO.RalnoRo.Controls;
using ELNORO.RalnoRo.PageModels.Maps;
using ELNORO.RalnoRo.Pages.Maps;
using Mapsui.Geometries;
using Mapsui.Layers;
using Newtonsoft.Json;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class MapsTests
    {
        /// <summary>
        /// Each test starts on the Wetter tab with every tab at its root page.
        /// </summary>
        public MapsTests() => Home();

        static MapListPageModel OpenMapList()
        {
            OnMain(() => Tabs.CurrentPage = Tab(2));
            var list = Model<MapListPageModel>(2);
            // The list loads off the UI thread, so the helper waits until it has at least one
            // group.
            Until(() => list.MapList?.Count > 0);
            return list;
        }

        static MapPageModel OpenRadarMap()
        {
            var list = OpenMapList();
            // The first group holds exactly one map, the radar; Single fails if it ever holds
            // more.
            OnMain(() => list.SelectedItem = list.MapList[0].Single());
            return Model<MapPageModel>(2);
        }

        [Fact]
        public void MapList_GroupsTheMapsOfThePlacesCountry_PremiumMapLeadsAFreeUserToThePremiumPage()
        {
            var list = OpenMapList();
            Assert.Equal(new[] { "Wetter Radar", "Wetterkarten", "Premium Wetterkarten" }, list.MapList.Select(g => g.Name));
            Assert.Equal(new[] { "Niederschlagsradar Deutschland", "Temperatur 2 m", "Windböen 10 m", "Bodenfeuchte" }, list.MapList.SelectMany(g => g).Select(m => m.Name));

            // For a free user the premium map switches to the More tab and leaves the map list on
            // tab 2.
            OnMain(() => list.SelectedItem = list.MapList[2].Single());
            Assert.Same(Tab(4), Tabs.CurrentPage);
            Assert.IsType<MapListPage>(Tab(2).CurrentPage);
            Home();
        }

        [Fact]
        public void SubListAndVideo_ListTheRegionsByName_PlayTheTappedRegionsVideoWithItsLegend()
        {
            var list = OpenMapList();
            // The first map of the second group is Temperatur 2 m, which has a list of regions.
            OnMain(() => list.SelectedItem = list.MapList[1].First());
            var regions = Model<MapSubListPageModel>(2);
            Assert.Equal(new[] { "Deutschland", "Österreich", "Schweiz" }, regions.MapList.Select(g => g.Name));
            Assert.Equal(new[] { "Deutschland", "Deutschland Nord", "Deutschland Süd" }, regions.MapList[0].Select(v => v.Name));

            // Index 1 of Deutschland is Deutschland Nord, whose video file ends in de_nord.
            OnMain(() => regions.SelectedItem = regions.MapList[0].ElementAt(1));
            var video = Model<VideoPageModel>(2);
            // The player reference is kept to check, once the legend covers the page, that its
            // native handle was released.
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
            // Popping the legend returns to the same video model, which plays its file to the end
            // again.
            Assert.Same(video, Model<VideoPageModel>(2));
            Until(() => video.MediaPlayer.State == LibVLCSharp.Shared.VLCState.Ended);
            Home();
        }

        [Fact]
        public async Task RadarMap_FetchesEachFrameForTheShownBox_StepsPlaysReloads_ListAndLegendReturnToIt()
        {
            var map = OpenRadarMap();
            // The cast gives the variable a type, so the lambda in Until can assign the layer it
            // finds.
            var radar = (Layer)null;
            Until(() => (radar = map.Map.Layers.OfType<ImageLayer>().FirstOrDefault())?.Features?.Any() == true);
            var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("WELVAZO_SERVICE_URL")) };
            // Fetches served frame i directly, so its bytes can be compared with the raster the
            // map shows.
            async Task<byte[]> Frame(int i) => await http.GetByteArrayAsync($"files/radar/{i}.png");
            byte[] Shown() => ((Raster)radar.Features.Single().Geometry).Data.ToArray();
            Assert.Equal(await Frame(0), Shown());
            // A maximum index of 5 means six frames, 0 to 5.
            Assert.Equal(5, map.MaxLayerIndex);

            OnMain(() => map.ChangeMapDateCommand.Execute("+"));
            // Each poll fetches frame 1 again and blocks on .Result inside the check.
            Until(() => Shown().SequenceEqual(Frame(1).Result));
            // On frame 1, a middle frame, both step buttons must be enabled.
            Assert.True(map.PrevButtonEnabled && map.NextButtonEnabled);

            // Playing runs on frame by frame and stops on the last forecast frame.
            OnMain(() => map.PlayTappedCommand.Execute(null));
            Until(() => !map.Play);
            Assert.Equal(5, map.MapLayerIndex);
            Assert.True(map.Forecast);

            OnMain(() => map.OpenDateListCommand.Execute(null));
            var dates = Model<MapDateListPageModel>(2);
            // The date list preselects the frame currently shown, index 5.
            Assert.Same(dates.MapDateList[5], dates.SelectedItem);
            // Picking an entry closes the list and moves the same map model to that frame.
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
            // A reload returns to frame 0, which is not a forecast frame.
            Until(() => map.MapLayerIndex == 0);
            Assert.False(map.Forecast);
            Home();
        }

        [Fact]
        public void RadarMap_WhileItsFramesLoad_DateListAndStepWait()
        {
            var list = OpenMapList();
            try
            {
                // With the connection reported as gone, the radar's frames never finish loading.
                Android.Net.ConnectivityManager.Online = false;
                OnMain(() => list.SelectedItem = list.MapList[0].Single());
                var map = Model<MapPageModel>(2);
                OnMain(() => map.OpenDateListCommand.Execute(null));
                OnMain(() => map.ChangeMapDateCommand.Execute("+"));
                Assert.Same(map, Model<MapPageModel>(2));
                // While the frames are not loaded, opening the date list and stepping both do
                // nothing: the map stays on top and the index stays at -1.
                Assert.Equal(-1, map.MapLayerIndex);
            }
            finally
            {
                Android.Net.ConnectivityManager.Online = true;
            }
            Home();
        }

        [Fact]
        public async Task RadarMap_ReloadAnsweredWithNoFramesThenOtherFrames_ShowsTheNewFirstFrame()
        {
            var map = OpenRadarMap();
            var radar = (Layer)null;
            Until(() => (radar = map.Map.Layers.OfType<ImageLayer>().FirstOrDefault())?.Features?.Any() == true);
            var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("WELVAZO_SERVICE_URL")) };
            var answer = await http.GetStringAsync("WeatherV4/WeatherMapData/WetterRadar");
            // Two copies of the served answer: one with no frames, and one without its oldest
            // frame, whose first frame is therefore radar/1.png.
            var none = JsonConvert.DeserializeObject<Models.Maps.Map>(answer);
            none.MapData.Clear();
            // A quarter hour later the oldest frame is gone.
            var later = JsonConvert.DeserializeObject<Models.Maps.Map>(answer);
            later.MapData.RemoveAt(0);
            // Starts a reload, then delivers the given data as if it came from the Repository.
            void Answer(Models.Maps.Map data) => OnMain(() =>
            {
                map.RefreshDataCommand.Execute(null);
                Xamarin.Forms.MessagingCenter.Send((Classes.Repository)Repository, "MapDataUpdate", data);
            });
            try
            {
                // Offline, the reload's own request is answered with nothing at once.
                Android.Net.ConnectivityManager.Online = false;
                Answer(none);
                // An answer with no frames leaves no frame selected.
                Assert.Equal(-1, map.MapLayerIndex);
                Answer(later);
            }
            finally
            {
                Android.Net.ConnectivityManager.Online = true;
            }
            var frame1 = await http.GetByteArrayAsync("files/radar/1.png");
            Until(() => ((Raster)radar.Features.Single().Geometry).Data.ToArray().SequenceEqual(frame1));
            // The map must show the new first frame and its date text.
            Assert.Equal(later.MapData[0].DateText, map.DateText);
            Home();
        }

        [Fact]
        public void RadarMap_PannedWhileAFrameLoads_FetchesThatFrameForTheNewBox()
        {
            var map = OpenRadarMap();
            Until(() => map.Map.Layers.OfType<ImageLayer>().FirstOrDefault()?.Features?.Any() == true);
            // The viewport of the map view, so the test can pan it.
            var view = ((ExtendedMapView)Tab(2).CurrentPage.FindByName("mapView")).Viewport;
            // The addresses the app asks for from here on.
            var asked = new ConcurrentQueue<string>();
            IDisposable asking = null;
            // AllListeners reports every listener that already exists at once, when Subscribe is
            // called. The HTTP handler's listener is therefore found during this call, and the
            // outer subscription can be disposed straight away.
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    asking = listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        // The payload of the Start event is read through its Request property by
                        // reflection.
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                            asked.Enqueue(((HttpRequestMessage)e.Value.GetType().GetProperty("Request").GetValue(e.Value)).RequestUri.ToString());
                    }));
            })).Dispose();
            // The using block ends the request watch; if no listener was found, asking stays null
            // and the using block does nothing.
            using (asking)
            {
                // The user pans away while the next frame loads, then steps back and forth.
                OnMain(() =>
                {
                    // Stepping and panning in one UI call moves the view while frame 1 is still
                    // loading.
                    map.ChangeMapDateCommand.Execute("+");
                    view.Center = new Point(view.Center.X + 20000, view.Center.Y);
                });
                OnMain(() =>
                {
                    map.ChangeMapDateCommand.Execute("-");
                    map.ChangeMapDateCommand.Execute("+");
                });
                // Frame 1 must be asked for twice: once for the old box and once more for the
                // panned box.
                Until(() => asked.Count(url => url.Contains("/radar/1.png")) == 2);
            }
            Home();
        }

        /// <summary>
        /// Turns a lambda into an IObserver; completion and error notices are ignored.
        /// </summary>
        class Observer<T> : IObserver<T>
        {
            readonly Action<T> _next;

            public Observer(Action<T> next) => _next = next;

            public void OnNext(T value) => _next(value);

            public void OnCompleted() { }

            public void OnError(Exception error) { }
        }
    }
}
