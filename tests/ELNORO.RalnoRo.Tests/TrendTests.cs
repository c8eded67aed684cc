/*
 * Drives the Trend tab and its settings and legend pages, and checks the charts by painting them
 * onto an off-screen 945 by 473 surface and reading the pixels. Paint counts the pixels in each
 * weather model's colour. SeparatorLines finds day dividers or grid lines in the separator colour.
 * ShowTrend always starts from Home, so showing the tab loads its data again. Shared state a test
 * changes, such as the wind unit, the orientation or a model's ShowGraph, is set back in finally
 * blocks, so later tests in the collection start from the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ELNORO.RalnoRo.Behaviors;
using ELNORO.RalnoRo.PageModels.Trend;
using FENRATRA.Weather.Models;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;
using Layout = ELNORO.RalnoRo.Classes.Layout;
using WindType = ELNORO.RalnoRo.Models.WindType;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class TrendTests
    {
        /// <summary>Shows the Trend tab from the Wetter tab (its page appearing loads the charts' data) and gives its page model.</summary>
        static WeatherTrendPageModel ShowTrend()
        {
            Home();
            OnMain(() => Tabs.CurrentPage = Tab(1));
            // The page model is the root page's binding context, read after the tab has been
            // shown.
            return (WeatherTrendPageModel)Tab(1).RootPage.BindingContext;
        }

        static T Open<T>(ICommand command)
        {
            OnMain(() => command.Execute(null));
            return Model<T>(1);
        }

        static void Back() => OnMain(() => Tab(1).PopAsync());

        /// <summary>Paints a chart as its canvas does.</summary>
        static SKBitmap Draw(ICommand command)
        {
            var info = new SKImageInfo(945, 473);
            using var surface = SKSurface.Create(info);
            // The command gets the same paint event a canvas would raise, wrapped in
            // SurfaceEventArgsWithParameter. The snapshot becomes a bitmap before the surface is
            // disposed.
            OnMain(() => command.Execute(new SurfaceEventArgsWithParameter { EventArgs = new SKPaintSurfaceEventArgs(surface, info) }));
            return SKBitmap.FromImage(surface.Snapshot());
        }

        /// <summary>Paints a chart and counts the pixels in each model's colour.</summary>
        static int[] Paint(ICommand command, params ModelType[] models)
        {
            using var bitmap = Draw(command);
            return models.Select(m => SKColor.Parse(Layout.GetColorForModelType(m)))
                .Select(c => bitmap.Pixels.Count(p => p.Red == c.Red && p.Green == c.Green && p.Blue == c.Blue)).ToArray();
        }

        /// <summary>
        /// Paints a chart and gives its lines in the separator colour, first first: the day dividers
        /// (columns drawn over more than half its height) or the grid lines (rows over more than half its width).
        /// </summary>
        static List<int> SeparatorLines(ICommand command, bool rows)
        {
            using var bitmap = Draw(command);
            var separator = SKColor.Parse(Classes.Extensions.ToHexString((Color)Application.Current.Resources["SeparatorColor"]));
            // For rows each y is scanned along the width, and for columns each x along the height.
            int across = rows ? bitmap.Height : bitmap.Width, along = rows ? bitmap.Width : bitmap.Height;
            // A line counts when more than half its pixels are exactly the separator colour. On
            // the 945-wide bitmap, a row therefore needs at least 473 such pixels.
            var lines = Enumerable.Range(0, across).Where(a => Enumerable.Range(0, along).Count(b => (rows ? bitmap.GetPixel(b, a) : bitmap.GetPixel(a, b)) == separator) > along / 2).ToList();
            // Each run of adjacent lines is kept as its first index, so a line two pixels thick
            // counts once: [10, 11, 50] gives [10, 50].
            return lines.Where((a, i) => i == 0 || lines[i - 1] != a - 1).ToList();
        }

        /// <summary>Turns the phone as the phone stand-in's rotate does.</summary>
        static void Turn() => OnMain(() =>
        {
            // Both the Forms side and the display information are turned, so the layout and the
            // screen size the app reads agree.
            Forms.Turn();
            DeviceDisplay.Turn();
        });

        /// <summary>
        /// True when any label on the Trend page shows the looked-up text of this key.
        /// </summary>
        static bool Shows(string key) => Tab(1).RootPage.Descendants().OfType<Label>().Any(l => l.Text == Lang.GetString(key));

        [Fact]
        public void TrendTab_ChartsTheFreeModelsOfThePlaceInTheirColours_WindInTheChosenUnit()
        {
            var trend = ShowTrend();
            try
            {
                Assert.False(string.IsNullOrEmpty(trend.CurrentLocationCity));
                // A free user is charted exactly these two models, in this order.
                Assert.Equal(new[] { ModelType.Dus1, ModelType.Us1 }, trend.XlForecast.WeatherModels.Select(m => m.Type.Type));
                foreach (var chart in new[] { trend.PaintTemperatureCommand, trend.PaintPrecipitationCommand, trend.PaintPressureCommand, trend.PaintGustCommand })
                    Assert.All(Paint(chart, ModelType.Dus1, ModelType.Us1), n => Assert.True(n > 0));
                var kmh = Paint(trend.PaintWindCommand, ModelType.Dus1);
                Assert.Equal(Lang.GetString("km/h"), trend.WindSpeedHead);

                Settings.WindType = WindType.Ms;
                // The tab is shown again after the unit changes, and the wind chart must then
                // paint differently from the km/h run.
                trend = ShowTrend();
                Assert.Equal(Lang.GetString("m/s"), trend.WindSpeedHead);
                Assert.Equal(Lang.GetString("m/s"), trend.WindGustsHead);
                Assert.NotEqual(kmh, Paint(trend.PaintWindCommand, ModelType.Dus1));
            }
            finally
            {
                // Restores km/h even when an assertion fails, because Settings is shared with
                // later tests.
                Settings.WindType = WindType.Kmh;
                Home();
            }
        }

        [Fact]
        public void AModelWithoutItsFirstHours_IsChartedFromItsFirstValue()
        {
            var trend = ShowTrend();
            // Only the points inside the charted window are taken: one hour back to 48 hours
            // ahead.
            var charted = trend.XlForecast.WeatherModels.Single(m => m.Type.Type == ModelType.Us1).Temperature
                .Where(t => t.Timestamp >= DateTime.Now.AddHours(-1) && t.Timestamp <= DateTime.Now.AddHours(48)).ToList();
            // The first half of the window loses its values, so this model's line must start later
            // than the left edge.
            charted.Take(charted.Count / 2).ToList().ForEach(t => t.Value = null);

            using var bitmap = Draw(trend.PaintTemperatureCommand);
            var colour = SKColor.Parse(Layout.GetColorForModelType(ModelType.Us1));
            // Here whole colours, alpha included, are compared. The first column holding the
            // model's colour is where its line begins.
            var first = Enumerable.Range(0, bitmap.Width).First(x => Enumerable.Range(0, bitmap.Height).Any(y => bitmap.GetPixel(x, y) == colour));
            Assert.True(first > bitmap.Width / 3, $"starts at x {first}");
            Home();
        }

        [Fact]
        public void PressureChart_ItsGridLinesLieOnWholeHectopascals()
        {
            // The backend's pressures lie within the chart's least range, 1000 to 1020 hPa, so the
            // top grid line is at 1020 and the bottom one at 1000.
            var rows = SeparatorLines(ShowTrend().PaintPressureCommand, true);
            Assert.All(rows, y =>
            {
                // The first row is read as 1020 hPa and the last as 1000, with the rows between
                // placed linearly. With rows at 40 and 440, a row at 240 gives 1020 - 20 × 200 /
                // 400 = 1010 hPa.
                var hPa = 1020 - 20.0 * (y - rows[0]) / (rows[^1] - rows[0]);
                // A grid line more than 0.15 hPa away from a whole value fails the test.
                Assert.True(Math.Abs(hPa - Math.Round(hPa)) < 0.15, $"a grid line at {hPa} hPa");
            });
            Home();
        }

        [Fact]
        public void TurningThePhone_ChartsTenDaysInLandscape_AndTwoDaysUpright()
        {
            var trend = ShowTrend();
            Assert.True(Shows("/// Trend 2 Tage"));
            // Two days upright must give one or two day dividers, and ten days in landscape must
            // give nine or ten.
            Assert.InRange(SeparatorLines(trend.PaintTemperatureCommand, false).Count, 1, 2);
            Turn();
            try
            {
                Assert.True(Shows("/// Trend 10 Tage"));
                Assert.InRange(SeparatorLines(trend.PaintTemperatureCommand, false).Count, 9, 10);
            }
            finally
            {
                // The phone is turned back in finally, so later tests start upright even after a
                // failure.
                Turn();
            }
            Assert.True(Shows("/// Trend 2 Tage"));
            Assert.InRange(SeparatorLines(trend.PaintTemperatureCommand, false).Count, 1, 2);
            Home();
        }

        [Fact]
        public async Task TrendConfig_OffersOnlyFreeModelsToAFreeUser_TheChoiceIsChartedAndOutlastsARefreshOfTheTypes()
        {
            var trend = ShowTrend();
            var config = Open<TrendConfigPageModel>(trend.SettingsTappedCommand);
            try
            {
                Assert.Equal(new[] { "Dus1", "Us1" }, config.XlWeatherModels.Where(m => m.Show).Select(m => m.Type.ToString()));
                // Every model not offered to a free user must be a premium one.
                Assert.All(config.XlWeatherModels.Where(m => !m.Show), m => Assert.True(m.WelvaZo));
                config.XlWeatherModels.Single(m => m.Type == ModelType.Us1).ShowGraph = false;
                Back();
                // Back returns to the Trend page, whose chart list now lacks the deselected model.
                Assert.Equal(new[] { ModelType.Dus1 }, trend.XlForecast.WeatherModels.Select(m => m.Type.Type));

                // A later start a day on fetches the types again; the user's choice stays.
                var types = await Repository.GetWeatherModelTypes(true);
                // The freshly fetched types must keep Us1 off and Dus1 on.
                Assert.False(types.Single(m => m.Type == ModelType.Us1).ShowGraph);
                Assert.True(types.Single(m => m.Type == ModelType.Dus1).ShowGraph);
            }
            finally
            {
                // The config page is opened again to turn Us1 back on, so later tests see both
                // free models.
                config = Open<TrendConfigPageModel>(trend.SettingsTappedCommand);
                config.XlWeatherModels.Single(m => m.Type == ModelType.Us1).ShowGraph = true;
                Back();
                Home();
            }
        }

        [Fact]
        public void InfoButton_ShowsTheLegendOfFreeAndPremiumModels_WithTheirCount()
        {
            var trend = ShowTrend();
            var legend = Open<TrendLegendPageModel>(trend.InfoTappedCommand);
            // Home runs before the assertions, which read the page model captured above.
            Home();

            Assert.Equal(new[] { "Deutschland Global", "USA Global" }, legend.FreeWeatherModels.Select(m => m.Name));
            Assert.Equal(4, legend.WelvaZoWeatherModels.Count);
            // The additional-models text must name the count of premium models, here 4.
            Assert.Contains("4", legend.AdditionalModels);
        }
    }
}
