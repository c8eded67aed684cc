// Stands in for the Android platform (Mono.Android): bundles of named values (saved state, extras, job extras).
using System.Collections.Generic;

namespace Android.OS
{
    public abstract class BaseBundle : Java.Lang.Object
    {
        internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);

        public double GetDouble(string key, double defaultValue = 0) => Get(key, defaultValue);

        public bool GetBoolean(string key, bool defaultValue = false) => Get(key, defaultValue);

        public string GetString(string key) => Get<string>(key, null);

        public int[] GetIntArray(string key) => Get<int[]>(key, null);

        public void PutInt(string key, int value) => Values[key] = value;

        /// <summary>A missing value, or one of another type, gives the default, as on Android.</summary>
        private T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
    }

    public sealed class Bundle : BaseBundle
    {
    }

    public sealed class PersistableBundle : BaseBundle
    {
    }
}
