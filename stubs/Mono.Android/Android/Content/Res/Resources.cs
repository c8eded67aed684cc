// Stands in for the Android platform (Mono.Android): the app's resources (its strings, packed into the app from Resources/values/strings.xml) and the screen's configuration.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        private Dictionary<int, string> _strings;

        internal static Resources App { get; } = new Resources();

        public Configuration Configuration { get; } = new Configuration();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public string GetString(int id) => Strings[id];

        public string GetText(int id) => Strings[id];

        /// <summary>Only the app's own resources are known here.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) => 0;

        /// <summary>The designer's Resource.String names the ids; strings.xml gives their texts.</summary>
        private Dictionary<int, string> Strings
        {
            get
            {
                if (_strings != null)
                    return _strings;
                var app = Application.Context.GetType().Assembly;
                var texts = XDocument.Load(app.GetManifestResourceStream("Resources/values/strings.xml")).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
                var ids = app.GetTypes().First(t => t.Name == "String" && t.DeclaringType?.Name == "Resource").GetFields();
                return _strings = ids.Where(f => texts.ContainsKey(f.Name)).ToDictionary(f => (int)f.GetRawConstantValue(), f => texts[f.Name]);
            }
        }
    }

    /// <summary>The phone is in night (dark) mode while PHONE_DARK_MODE is 1, else in day mode.</summary>
    public class Configuration : Java.Lang.Object
    {
        public UiMode UiMode => (System.Environment.GetEnvironmentVariable("PHONE_DARK_MODE") == "1" ? UiMode.NightYes : UiMode.NightNo) | UiMode.TypeNormal;
    }

    [System.Flags]
    public enum UiMode
    {
        TypeNormal = 0x01,
        NightNo = 0x10,
        NightYes = 0x20,
        NightMask = 0x30
    }
}
