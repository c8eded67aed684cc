/*
 * Checks that backend JSON for a forecast, a storm warning and a weather model type reads into the
 * app's models with JsonConvert's defaults. It also checks that the models survive a
 * serialize-and-read round trip like the cache's. The forecast test reads derived display texts,
 * icon file names and wind values. It switches the shared wind-unit setting between reads to show
 * that those texts follow it, then sets km/h back so later tests see the default.
 */
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Forecast;
using ELNORO.RalnoRo.Models.StormWarning;
using FENRATRA.Weather.Models;
using Newtonsoft.Json;
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;

namespace ELNORO.RalnoRo.Tests
{
    /// <summary>
    /// Tests in the "App" collection run one after another, so the static Settings and the app
    /// state they change are never touched by two tests at once.
    /// </summary>
    [Collection("App")]
    public class ModelsTests
    {
        // A forecast and a warnings answer in the shape the backend sends them.
        const string ForecastJson = @"{""Latitude"":48.137,""Longitude"":11.575,""Name"":""München"",""AdminName"":""Bayern"",""CountryCode"":""DE"",
            ""Days"":[{""Date"":""2024-05-01T00:00:00"",
                ""AllDay"":{""WeatherSymbol"":{""Type"":""PartlyCloudyDay"",""DayNight"":""Day"",""Description"":""heiter"",""Icon"":""leicht_bewölkt_tag""},
                    ""TempMin"":7.0,""TempMax"":17.6,""Wind"":{""WindDirection"":{""Type"":""SW"",""Direction"":""SW""},""WindSpeed"":12,""Gusts"":30},
                    ""Precipitation"":{""PoP"":20,""DayPoP"":30,""Amount"":0.4},""SoilFrost"":false,""Sun"":6.5},
                ""Astro"":{""DailyPhase"":{""Date"":""2024-05-01T00:00:00"",""Type"":""WaningCrescent"",""Name"":""abnehmender Mond""}},
                ""Forecast"":[{""Time"":""2024-05-01T14:00:00"",""TimeUtc"":""2024-05-01T12:00:00Z"",""WeatherState"":""Cloudy"",
                    ""WeatherSymbol"":{""Type"":""CloudyDay"",""DayNight"":""Day"",""Description"":""bedeckt"",""Icon"":""bedeckt""},
                    ""Temperature"":{""Temp"":16.2,""TempGround"":14.0,""SoilFrost"":false},""Precipitation"":{""PoP"":10,""DayPoP"":30,""Amount"":0.0},
                    ""RelativeHumidity"":55,""Wind"":{""WindDirection"":{""Type"":""SW"",""Direction"":""SW""},""WindSpeed"":20,""Gusts"":36},
                    ""Pressure"":1016.3,""Dew"":{""DewValue"":0,""DewText"":""keine""}}]}]}";

        const string WarningsJson = @"{""Latitude"":48.137,""Longitude"":11.575,""Warnings"":[
            {""Type"":{""Type"":2,""Id"":""dwd_wind"",""Name"":""Windböen"",""Description"":""…"",""WelvaZo"":false,""Source"":""DWD""},
             ""Level"":""moderate"",""Headline"":""Amtliche WARNUNG vor STURMBÖEN"",""Description"":""Es treten Sturmböen auf."",
             ""DateTime"":""2024-05-01T10:00:00Z"",""ValidFrom"":""2024-05-01T12:00:00Z"",""ValidTo"":""2024-05-01T20:00:00Z"",""Distance"":0}]}";

        [Fact]
        public void BackendJson_ReadIntoAppModels_ShowsTextsInTheUsersWindUnit()
        {
            // The wind texts below depend on this shared setting, so it is fixed here instead of
            // being left as an earlier test set it.
            Settings.WindType = WindType.Kmh;

            // The app reads the answer with JsonConvert's defaults, and caches it the same way.
            var forecast = JsonConvert.DeserializeObject<Forecast>(ForecastJson);
            // Every assertion below runs on the copy, so a property lost when writing or reading
            // it again fails the test.
            forecast = JsonConvert.DeserializeObject<Forecast>(JsonConvert.SerializeObject(forecast));
            var day = forecast.Days[0];
            var hour = day.Forecast[0];
            // Temperature texts are rounded to whole numbers: 16.2 gives "16" here, and TempMax
            // 17.6 gives "18" below.
            Assert.Equal("16", hour.Temperature.TempText);
            Assert.Equal("i_bedeckt.png", hour.StatusSymbol);
            Assert.Equal("55 %", hour.RelativeHumidityText);
            Assert.Equal("10 %", hour.Precipitation.PoPText);
            Assert.Equal("SW.png", hour.Wind.WindSymbol);
            Assert.Equal("18", day.AllDay.MaxTemp);
            // The icon "leicht_bewölkt_tag" is expected as "i_leicht_bewoelkt_tag.png": prefixed
            // with "i_", with the umlaut written as "oe", and with ".png" added.
            Assert.Equal("i_leicht_bewoelkt_tag.png", day.AllDay.StatusSymbol);
            Assert.Equal("20 km/h", hour.Wind.WindSpeedText);
            Assert.Equal(36, hour.Wind.GustsVal);

            // The same objects are read again after the unit changes, so these texts are worked
            // out on each read. 20 km/h / 3.6 = 5.56 rounds to "6 m/s", and 36 km/h gusts / 3.6 =
            // 10.
            Settings.WindType = WindType.Ms;
            Assert.Equal("6 m/s", hour.Wind.WindSpeedText);
            Assert.Equal(10, hour.Wind.GustsVal);
            Assert.Equal("m/s", day.AllDay.Wind.WindUnitText);
            Settings.WindType = WindType.Kmh;

            // The level string "moderate" must read into the enum by name, while the nested
            // numeric Type reads into the shared StormWarningType.
            var warning = JsonConvert.DeserializeObject<StormWarnings>(WarningsJson).Warnings[0];
            Assert.Equal(FENRATRA.Weather.Models.StormWarningType.Windboen, warning.Type.Type);
            Assert.Equal(StormWarningLevel.moderate, warning.Level);
            Assert.Equal("DWD", warning.Type.SourceName);
        }

        [Fact]
        public void CombinedModelType_ReadFromTheBackend_KeepsItsFlagsThroughTheCache()
        {
            var combined = FENRATRA.Weather.Models.ModelType.MOS | FENRATRA.Weather.Models.ModelType.MOSDWD;
            // The number 24 must read as the two flags combined. The second read checks that the
            // written form reads back to the same flags.
            var type = JsonConvert.DeserializeObject<Models.XlForecast.WeatherModelType>(@"{""Type"":24,""Name"":""MOS"",""WelvaZo"":false}");
            Assert.Equal(combined, type.Type);
            type = JsonConvert.DeserializeObject<Models.XlForecast.WeatherModelType>(JsonConvert.SerializeObject(type));
            Assert.Equal(combined, type.Type);
        }
    }
}
