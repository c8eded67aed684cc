/*
 * For each of German and French, sets LastLangCode, re-imports the resources and checks lookups: a
 * plain key, a key joined at run time, a format string filled with a value, and an unknown key.
 * The finally block restores German for the other tests.
 */
using Xunit;
using static ELNORO.RalnoRo.Tests.AppSteps;

namespace ELNORO.RalnoRo.Tests
{
    [Collection("App")]
    public class LanguageAndBackendTests
    {
        [Fact]
        public void Resources_GiveTheTextOfTheSettingsLanguage_AndTheKeyForAnUnknownOne()
        {
            try
            {
                foreach (var (code, plain, built, gusts) in new[] { ("de", "Wetter", "Windböen", "Böen / Max: 40 km/h"), ("fr", "Météo", "Rafales de vent", "Rafales / max : 40 km/h") })
                {
                    Settings.LastLangCode = code;
                    Lang.Import();
                    Assert.Equal(plain, Lang.GetString("Wetter"));
                    Assert.Equal(built, Lang.GetString("dwd_wind" + "_name"));
                    Assert.Equal(gusts, string.Format(Lang.GetString("Böen / Max"), "40 km/h"));
                    // An unknown key comes back unchanged in both languages.
                    Assert.Equal("kein Schlüssel", Lang.GetString("kein Schlüssel"));
                }
            }
            finally
            {
                Settings.LastLangCode = "de";
                Lang.Import();
            }
        }
    }
}
