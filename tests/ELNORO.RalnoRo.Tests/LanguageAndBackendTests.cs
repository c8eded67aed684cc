using System.Linq;
using System.Threading.Tasks;
using ELNORO.RalnoRo.Interfaces;
using FreshMvvm;
using Xunit;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class LanguageAndBackendTests
    {
        [Fact]
        public void Resources_GiveTheTextOfTheSettingsLanguage_AndTheKeyForAnUnknownOne()
        {
            var settings = FreshIOC.Container.Resolve<ISettings>();
            var lang = FreshIOC.Container.Resolve<IResources>();
            try
            {
                foreach (var (code, plain, built, gusts) in new[] { ("de", "Wetter", "Windböen", "Böen / Max: 40 km/h"), ("fr", "Météo", "Rafales de vent", "Rafales / max : 40 km/h") })
                {
                    settings.LastLangCode = code;
                    lang.Import();
                    Assert.Equal(plain, lang.GetString("Wetter"));
                    Assert.Equal(built, lang.GetString("dwd_wind" + "_name"));
                    Assert.Equal(gusts, string.Format(lang.GetString("Böen / Max"), "40 km/h"));
                    Assert.Equal("kein Schlüssel", lang.GetString("kein Schlüssel"));
                }
            }
            finally
            {
                settings.LastLangCode = "de";
                lang.Import();
            }
        }

        [Fact]
        public async Task WelvaZoService_FindsAPlaceAndItsForecast_AndNothingForAnUnknownText()
        {
            var service = FreshIOC.Container.Resolve<IWelvaZoService>();
            var place = (await service.GeoSearch("münch")).First();
            Assert.Equal("München", place.Name);

            var forecast = await service.Forecast(place.Latitude, place.Longitude, place.Name, place.AdminName, place.CountryCode);
            Assert.Equal("München", forecast.Name);
            Assert.Equal(System.DateTime.Today, forecast.Days[0].Date.Date);

            Assert.Empty(await service.GeoSearch("xyzq"));
        }
    }
}
