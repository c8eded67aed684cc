using System.Linq;
using System.Threading.Tasks;
using ELNORO.RalnoRo.Behaviors;
using ELNORO.RalnoRo.Classes;
using ELNORO.RalnoRo.Droid;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Pages;
using WindType = ELNORO.RalnoRo.Models.WindType;
using ELNORO.RalnoRo.PageModels.Trend;
using FENRATRA.Weather.Models;
using FreshMvvm;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using Layout = ELNORO.RalnoRo.Classes.Layout;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class TrendTests
    {
        static TabbedNavigationContainer Tabs => (TabbedNavigationContainer)MainApplication.App.MainPage;
        static NavigationPage Trend => (NavigationPage)Tabs.Children[1];

        /// <summary>Shows the Trend tab (its page appearing loads the charts' data) and gives its page model.</summary>
        static async Task<WeatherTrendPageModel> ShowTrend()
        {
            // A first start asks to allow notifications and shows the app news over the tabs; the user
            // declines and closes them.
            Forms.WaitIdle();
            if (Forms.Dialog is AlertArguments alert)
                Forms.Answer(alert.Cancel);
            if (MainApplication.App.MainPage.Navigation.ModalStack.LastOrDefault() is NavigationPage { CurrentPage: AppNewsPage news })
                await Device.InvokeOnMainThreadAsync(() => news.Descendants().OfType<ImageButton>().First().Command.Execute(null));
            await Device.InvokeOnMainThreadAsync(() => Tabs.CurrentPage = Tabs.Children[0]);
            Forms.WaitIdle();
            await Device.InvokeOnMainThreadAsync(() => Tabs.CurrentPage = Trend);
            Forms.WaitIdle();
            return (WeatherTrendPageModel)Trend.RootPage.BindingContext;
        }

        static async Task<T> Open<T>(System.Windows.Input.ICommand command)
        {
            await Device.InvokeOnMainThreadAsync(() => command.Execute(null));
            Forms.WaitIdle();
            return (T)Trend.CurrentPage.BindingContext;
        }

        static async Task Back()
        {
            await Device.InvokeOnMainThreadAsync(() => Trend.PopAsync());
            Forms.WaitIdle();
        }

        /// <summary>Paints a chart as its canvas does and counts the pixels in each model's colour.</summary>
        static async Task<int[]> Paint(System.Windows.Input.ICommand command, params ModelType[] models)
        {
            var info = new SKImageInfo(945, 473);
            using var surface = SKSurface.Create(info);
            await Device.InvokeOnMainThreadAsync(() => command.Execute(new SurfaceEventArgsWithParameter { EventArgs = new SKPaintSurfaceEventArgs(surface, info) }));
            using var bitmap = SKBitmap.FromImage(surface.Snapshot());
            return models.Select(m => SKColor.Parse(Layout.GetColorForModelType(m)))
                .Select(c => bitmap.Pixels.Count(p => p.Red == c.Red && p.Green == c.Green && p.Blue == c.Blue)).ToArray();
        }

        [Fact]
        public async Task TrendTab_ChartsTheFreeModelsOfThePlaceInTheirColours_WindInTheChosenUnit()
        {
            var settings = FreshIOC.Container.Resolve<ISettings>();
            var lang = FreshIOC.Container.Resolve<IResources>();
            var trend = await ShowTrend();
            try
            {
                Assert.False(string.IsNullOrEmpty(trend.CurrentLocationCity));
                Assert.Equal(new[] { ModelType.Dus1, ModelType.Us1 }, trend.XlForecast.WeatherModels.Select(m => m.Type.Type));
                foreach (var chart in new[] { trend.PaintTemperatureCommand, trend.PaintPrecipitationCommand, trend.PaintPressureCommand, trend.PaintGustCommand })
                    Assert.All(await Paint(chart, ModelType.Dus1, ModelType.Us1), n => Assert.True(n > 0));
                var kmh = await Paint(trend.PaintWindCommand, ModelType.Dus1);
                Assert.Equal(lang.GetString("km/h"), trend.WindSpeedHead);

                settings.WindType = WindType.Ms;
                trend = await ShowTrend();
                Assert.Equal(lang.GetString("m/s"), trend.WindSpeedHead);
                Assert.Equal(lang.GetString("m/s"), trend.WindGustsHead);
                Assert.NotEqual(kmh, await Paint(trend.PaintWindCommand, ModelType.Dus1));
            }
            finally
            {
                settings.WindType = WindType.Kmh;
                await Device.InvokeOnMainThreadAsync(() => Tabs.CurrentPage = Tabs.Children[0]);
                Forms.WaitIdle();
            }
        }

        [Fact]
        public async Task TrendConfig_OffersOnlyFreeModelsToAFreeUser_TheChoiceIsChartedAndOutlastsARefreshOfTheTypes()
        {
            var repository = FreshIOC.Container.Resolve<IRepository>();
            var trend = await ShowTrend();
            var config = await Open<TrendConfigPageModel>(trend.SettingsTappedCommand);
            try
            {
                Assert.Equal(new[] { "Dus1", "Us1" }, config.XlWeatherModels.Where(m => m.Show).Select(m => m.Type.ToString()));
                Assert.All(config.XlWeatherModels.Where(m => !m.Show), m => Assert.True(m.WelvaZo));
                config.XlWeatherModels.Single(m => m.Type == ModelType.Us1).ShowGraph = false;
                await Back();
                Assert.Equal(new[] { ModelType.Dus1 }, trend.XlForecast.WeatherModels.Select(m => m.Type.Type));

                // A later start a day on fetches the types again; the user's choice stays.
                var types = await repository.GetWeatherModelTypes(true);
                Assert.False(types.Single(m => m.Type == ModelType.Us1).ShowGraph);
                Assert.True(types.Single(m => m.Type == ModelType.Dus1).ShowGraph);
            }
            finally
            {
                config = await Open<TrendConfigPageModel>(trend.SettingsTappedCommand);
                config.XlWeatherModels.Single(m => m.Type == ModelType.Us1).ShowGraph = true;
                await Back();
                await Device.InvokeOnMainThreadAsync(() => Tabs.CurrentPage = Tabs.Children[0]);
                Forms.WaitIdle();
            }
        }

        [Fact]
        public async Task InfoButton_ShowsTheLegendOfFreeAndPremiumModels_WithTheirCount()
        {
            var trend = await ShowTrend();
            var legend = await Open<TrendLegendPageModel>(trend.InfoTappedCommand);
            await Back();
            await Device.InvokeOnMainThreadAsync(() => Tabs.CurrentPage = Tabs.Children[0]);

            Assert.Equal(new[] { "Deutschland Global", "USA Global" }, legend.FreeWeatherModels.Select(m => m.Name));
            Assert.Equal(4, legend.WelvaZoWeatherModels.Count);
            Assert.Contains("4", legend.AdditionalModels);
        }
    }
}
