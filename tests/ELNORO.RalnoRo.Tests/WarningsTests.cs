/*
 * Exercises the storm-warnings feature end to end through the app's page models, with each step
 * run on the UI thread through the AppSteps helpers. Every test starts from Home(). It then saves
 * warning settings or favourites through Repository, drives commands or the phone's push entry
 * point, and checks three things: the pages on a tab's navigation stack, the view each list item's
 * DataTemplateSelector builds, and the lines the backend kept in its "push" log. Tests that change
 * saved warning settings or favourites restore them at the end. This way the later tests in the
 * App collection start from the same data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNORO.RalnoRo.Controls;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.PageModels.More;
using ELNORO.RalnoRo.PageModels.More.Warnings;
using ELNORO.RalnoRo.PageModels.Weather;
using ELNORO.RalnoRo.Pages.More.Warnings;
using ELNORO.RalnoRo.Pages.Weather;
using FENRATRA.Weather.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;
using StormWarningType = FENRATRA.Weather.Models.StormWarningType;

namespace ELNORO.RalnoRo.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so these tests never run
    /// alongside the other App tests.
    /// </summary>
    [Collection("App")]
    public class WarningsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts from the home screen.
        /// </summary>
        public WarningsTests() => Home();

        /// <summary>
        /// The page on top of that tab's navigation stack; Tab(0) is used as the Wetter tab and
        /// Tab(4) as the settings tab.
        /// </summary>
        static Page Top(int tab) => Tab(tab).CurrentPage;

        /// <summary>
        /// Finds the named selector in the page's resources, asks it for the item's template and
        /// builds the view unbound, so only the chosen view type is checked. The casts throw if the
        /// resource is not a selector or the content is not a View.
        /// </summary>
        static View Template(Page page, string selector, object item) =>
            (View)((DataTemplateSelector)page.Resources[selector]).SelectTemplate(item, null).CreateContent();

        /// <summary>The last registration the backend kept for the device with the text, waited for as it is sent detached.</summary>
        static string Registration(string token, string text)
        {
            string kept = null;
            // LastOrDefault picks the newest matching line on each poll. The assignment inside the
            // condition keeps that line, so no second search is needed once Until stops waiting.
            Until(() => (kept = Kept("push").LastOrDefault(l => l.Contains($"\"DeviceId\":\"{token}\"") && l.Contains(text))) != null);
            return kept;
        }

        [Fact]
        public void WarningsBar_OpensTheWarningsList_RefreshKeepsOneSection_LevelInfoAndCloseReturnToTheTab()
        {
            var munich = Munich;
            // Munich with warnings switched on for the place, and one enabled warning type below.
            var config = new LocationStormWarningConfig(munich.GeoId, munich.Latitude, munich.Longitude, null, munich.Name, munich.AdminName, "DE") { WarningsEnabled = true };
            // The model's own StormWarningType wraps the weather library's enum, which is why the
            // alias above exists and the full name is used here.
            config.WarningConfig.Add(new StormWarningConfig { Enabled = true, Type = new Models.StormWarning.StormWarningType { Type = StormWarningType.Windboen } });
            OnMain(() => Repository.SaveStormWarningConfig(config));
            var weather = Weather;
            // Saving the config is all it takes for the Wetter page to show its warnings bar.
            Assert.True(weather.Warnings);

            OnMain(() => weather.WarningsTapped.Execute(null));
            var page = Assert.IsType<StormWarningPage>(Top(0));
            var model = (StormWarningPageModel)page.BindingContext;
            var shown = model.WarningList.ToList();
            // One section header followed by one warning cell: the backend holds exactly one
            // matching warning for Munich.
            Assert.Equal(new[] { StormWarningLayoutType.SectionHeader, StormWarningLayoutType.CellType }, shown.Select(w => w.LayoutType));
            Assert.Equal(Lang.GetString("Warnungen"), shown[0].Headline);
            Assert.Equal("Amtliche WARNUNG vor STURMBÖEN", shown[1].Headline);
            Assert.IsType<WarningHeader>(Template(page, "StormWarningTemplateSelector", shown[0]));
            var cell = Assert.IsType<Controls.StormWarning>(Template(page, "StormWarningTemplateSelector", shown[1]));
            // The template comes back unbound; binding the item fills its labels so their texts
            // can be read.
            cell.BindingContext = shown[1];
            // Joins the spans of each formatted label into one string, giving the text of each
            // label as the user reads it.
            var texts = cell.Descendants().OfType<Label>().Where(l => l.FormattedText != null).Select(l => string.Concat(l.FormattedText.Spans.Select(s => s.Text))).ToList();
            // The validity line shows the local start and end, each formatted as day.month.year
            // hour:minute.
            Assert.Contains($"Gültig vom {shown[1].ValidFromLocal:dd.MM.yyyy HH:mm} bis {shown[1].ValidToLocal:dd.MM.yyyy HH:mm}", texts);
            Assert.Contains("Quelle: DWD", texts);

            OnMain(() => model.RefreshCommand.Execute(null));
            // Same headlines after the refresh, so the refresh replaced the list instead of adding
            // a second section.
            Assert.Equal(shown.Select(w => w.Headline), model.WarningList.Select(w => w.Headline));

            OnMain(() => model.LevelInfoTappedCommand.Execute(null));
            Assert.IsType<WarningLevelPage>(Top(0));
            OnMain(() => Top(0).Navigation.PopAsync());
            // A refresh still running when the level info opens: back on the list, a refresh fetches again.
            OnMain(() => { model.RefreshCommand.Execute(null); model.LevelInfoTappedCommand.Execute(null); });
            OnMain(() => Top(0).Navigation.PopAsync());
            // Timestamp of the stored warnings before the refresh; a later value proves a new
            // fetch happened.
            var fetched = Repository.GetStormWarnings().DateTime;
            OnMain(() => model.RefreshCommand.Execute(null));
            Assert.True(Repository.GetStormWarnings().DateTime > fetched);
            // Closing pops back to the Wetter page, whose binding context is still the same model
            // instance.
            OnMain(() => model.CloseCommand.Execute(null));
            Assert.Same(weather, Top(0).BindingContext);

            OnMain(() =>
            {
                // Removes only this test's config by Id and keeps any others. The forced update
                // then clears the warnings, which turns the bar off.
                Repository.SaveStormWarningConfig(Repository.GetStormWarningConfig().Value.Where(c => c.Id != config.Id).ToList());
                Repository.UpdateStormWarnings(true);
            });
            Assert.False(weather.Warnings);
        }

        [Fact]
        public void WarningsUpdate_APlaceWithWarningsOnButNoTypeList_KeepsTheOtherPlacesWarnings()
        {
            // The saved configs before the test, or an empty list when none are saved, so the
            // finally block can restore them.
            var before = Repository.GetStormWarningConfig()?.Value ?? new List<LocationStormWarningConfig>();
            var munich = Munich;
            var config = new LocationStormWarningConfig(munich.GeoId, munich.Latitude, munich.Longitude, null, munich.Name, munich.AdminName, "DE") { WarningsEnabled = true };
            config.WarningConfig.Add(new StormWarningConfig { Enabled = true, Type = new Models.StormWarning.StormWarningType { Type = StormWarningType.Windboen } });
            // Berlin has warnings switched on but no type list at all, which is the case under
            // test.
            var berlin = new LocationStormWarningConfig(1, 52.52, 13.405, null, "Berlin", "Berlin", "DE") { WarningsEnabled = true, WarningConfig = null };
            try
            {
                OnMain(() => Repository.SaveStormWarningConfig(new List<LocationStormWarningConfig> { berlin, config }));
                System.Threading.Tasks.Task<bool> update = null;
                // The update task is started on the UI thread, and its result is waited for after
                // OnMain returns.
                OnMain(() => update = Repository.ForceUpdateStormWarnings());
                Assert.True(update.Result);
                // Only München's warnings are stored: the place without a type list adds none and
                // does not wipe Munich's.
                Assert.Equal("München", Repository.GetStormWarnings().Value.Single().Name);
            }
            finally
            {
                OnMain(() =>
                {
                    // Restores the earlier configs and forces an update so the stored warnings
                    // match them again.
                    Repository.SaveStormWarningConfig(before);
                    Repository.UpdateStormWarnings(true);
                });
            }
        }

        [Fact]
        public void WeatherWarningPush_OpensTheWarningsPageWithTheTranslatedType_OtherPushesDoNothing()
        {
            // The user is on a page of the Wetter tab; a push keeps it below the warnings page.
            OnMain(() => Weather.SearchTappedCommand.Execute(null));
            // The search page pushed above; it must stay directly below any warnings page a push
            // opens.
            var root = Top(0);
            // A push of another type changes nothing on the stack.
            OnMain(() => Push.OpenNotification(new Dictionary<string, object> { ["pushType"] = "AppNews", ["title"] = "Neu" }));
            Assert.Same(root, Top(0));

            // Every field a weather-warning push carries; each one is checked below against the
            // warning it produces.
            OnMain(() => Push.OpenNotification(new Dictionary<string, object>
            {
                ["pushType"] = "WeatherWarning", ["warning_type"] = "Hagel", ["warning_intensity"] = "heavy",
                ["title"] = "Hagel erwartet", ["body"] = "Körner bis 3 cm", ["warning_locName"] = "München", ["warning_end"] = "2030-01-01T12:00"
            }));
            var page = Assert.IsType<StormWarningPage>(Top(0));
            // The stack is now Wetter root, search page, warnings page.
            Assert.Same(root, Tab(0).Navigation.NavigationStack[1]);
            var shown = ((StormWarningPageModel)page.BindingContext).WarningList;
            // The list starts with a section header titled for pushes.
            Assert.Equal(Lang.GetString("Push"), shown[0].Headline);
            var warning = shown[1];
            Assert.IsType<StormWarningPush>(Template(page, "StormWarningTemplateSelector", warning));
            // The push fields become headline, description and place. The intensity string is
            // parsed into the level enum, and the end time is parsed into ValidTo.
            Assert.Equal(("Hagel erwartet", "Körner bis 3 cm", "München", StormWarningLevel.heavy, new DateTime(2030, 1, 1, 12, 0, 0)),
                (warning.Headline, warning.Description, warning.DisplayLocation, warning.Level, warning.ValidTo));
            // The German type name from the push is mapped to the translated name and description,
            // and the source is set.
            Assert.Equal((Lang.GetString("dwd_hail_name"), Lang.GetString("dwd_hail_description"), "DWD"), (warning.Type.Name, warning.Type.Description, warning.Type.SourceName));
            // Makes sure the name is a looked-up text and not the bare resource key.
            Assert.NotEqual("dwd_hail_name", warning.Type.Name);

            // A later push replaces the open warnings page; Meteosafe types take their backend id.
            foreach (var (type, id) in new[] { ("Hochwasser", "flashflood"), ("Extremhitze", "heat"), ("Schneelast", "snow") })
            {
                // Pushes that carry only a type; the item at index 1 after the header is the
                // warning itself.
                OnMain(() => Push.OpenNotification(new Dictionary<string, object> { ["pushType"] = "WeatherWarning", ["warning_type"] = type }));
                warning = ((StormWarningPageModel)Top(0).BindingContext).WarningList[1];
                // The type's Id is the backend id, and the name and description keys are built
                // from it.
                Assert.Equal((id, Lang.GetString(id + "_name"), Lang.GetString(id + "_description")), (warning.Type.Id, warning.Type.Name, warning.Type.Description));
                Assert.NotEqual(id + "_name", warning.Type.Name);
                // Still three pages: each new push replaces the warnings page rather than stacking
                // another one.
                Assert.Equal(3, Tab(0).Navigation.NavigationStack.Count);
            }

            // Popping the one warnings page returns to the search page.
            OnMain(() => Top(0).Navigation.PopAsync());
            Assert.Same(root, Top(0));
        }

        [Fact]
        public void WarningSetup_RegistersThePlaceWithinTheFreeLimit_PremiumTypesLocked_PushOffUnregisters()
        {
            // A fresh token for each run, so Registration matches only log lines from this run.
            var token = "warnings-" + Guid.NewGuid().ToString("N");
            var munich = Munich;
            // München has warnings in the backend's data, Berlin none.
            var berlin = new WeatherLocation { Name = "Berlin", AdminName = "Berlin", CountryCode = "DE", Latitude = 52.52, Longitude = 13.405 };
            OnMain(() =>
            {
                // Munich is added first and Berlin second; the list of places checked below keeps
                // this order.
                Repository.AddFavorite(munich);
                Repository.AddFavorite(berlin);
                // The settings tab, where the storm-warnings entry lives.
                Tabs.CurrentPage = Tab(4);
            });
            var more = (MorePageModel)Top(4).BindingContext;
            // Picking the entry by its NavType from the grouped menu opens the places page for
            // warnings.
            OnMain(() => more.SelectedItem = more.ItemList.SelectMany(g => g).First(i => i.Type == NavType.SettingsStormWarnings));
            var locations = (LocationsPageModel)Top(4).BindingContext;
            // Switched on, the push service hands out a new token.
            OnMain(() => locations.PushEnabled = true);
            // The new token makes the app register the device with the backend.
            OnMain(() => Push.RefreshToken(token));
            Assert.True(locations.ListIsVisible);
            var rows = locations.ResultList.SelectMany(g => g).ToList();
            Assert.Equal(new[] { "München", "Berlin" }, rows.Select(r => r.Name));

            OnMain(() => locations.SelectedItem = rows[0]);
            var page = Assert.IsType<ConfigPage>(Top(4));
            var config = (ConfigPageModel)page.BindingContext;
            // Munich is the first place, so it is within the free limit and can be set up.
            Assert.True(config.LocationWarningEnabled);
            // The switch is found by its x:Name and toggled on the view, so the change reaches the
            // model through its binding.
            OnMain(() => page.FindByName<Switch>("styleSwitch").IsToggled = true);
            var types = config.WarningConfig.ToList();
            // Layout types of the rows on the config page. Index 2 and the last row are used below
            // to check which view each layout gets.
            Assert.Equal(new[] { 1, 2, 2, 2, 2, 2, 1, 4, 4, 4 }, types.Select(t => t.LayoutType));
            var locked = Assert.IsType<WarningNoWelvaZo>(Template(page, "WarningConfigItemTemplateSelector", types.Last()));
            // A locked row's switch is disabled, so that type cannot be turned on.
            Assert.False(((Grid)locked.Content).Children.OfType<Switch>().Single().IsEnabled);
            Assert.IsType<WarningDwd>(Template(page, "WarningConfigItemTemplateSelector", types[2]));
            // Switches on wind gusts in the model; leaving the page then sends the registration.
            types.Single(t => t.Type?.Type == StormWarningType.Windboen).Enabled = true;
            OnMain(() => page.Navigation.PopAsync());
            // Munich's registration carries a type list holding only the one type switched on.
            Assert.Contains("\"ListOfStormTypes\":[2]", Registration(token, $"\"LocationId\":\"{munich.GeoId}\""));
            // The place's row now shows that warnings are configured for it.
            Assert.True(locations.ResultList.SelectMany(g => g).First().WarningConf);

            // Berlin, the second place, is past the free limit: its warnings stay off and the page
            // explains why.
            OnMain(() => locations.SelectedItem = locations.ResultList.SelectMany(g => g).Last());
            config = (ConfigPageModel)Top(4).BindingContext;
            Assert.False(config.LocationWarningEnabled);
            Assert.Equal(Lang.GetString("WeatherWarningsToManyFree"), config.InfoText);
            OnMain(() => Top(4).Navigation.PopAsync());

            // Switching push off hides the list and sends an unregistration with no places.
            OnMain(() => locations.PushEnabled = false);
            Assert.False(locations.ListIsVisible);
            Assert.Contains("\"Locations\":[]", Registration(token, "UnRegWeatherPushAndroid"));

            OnMain(() =>
            {
                // Removes both favourites and returns home for the next test.
                Repository.DeleteFavorite(munich.LocationId, munich.GeoId);
                Repository.DeleteFavorite(berlin.LocationId, berlin.GeoId);
            });
            Home();
        }
    }
}
