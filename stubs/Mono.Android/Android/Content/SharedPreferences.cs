// Stands in for the Android platform (Mono.Android): shared preferences, kept in a file in the app's data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        IDictionary<string, object> All { get; }

        bool Contains(string key);

        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();
    }

    /// <summary>The values are kept as text, in a JSON file that each commit writes.</summary>
    internal sealed class SharedPreferences : ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Opened = new Dictionary<string, SharedPreferences>();
        private readonly string _path;
        private readonly Dictionary<string, string> _values;

        private SharedPreferences(string path)
        {
            _path = path;
            _values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        /// <summary>
        /// Android gives each value in its stored type (Boolean, Integer, String), but this stub
        /// gives every value as its text.
        /// </summary>
        public IDictionary<string, object> All
        {
            get
            {
                lock (_values)
                    return new Dictionary<string, object>(_values.Select(v => new KeyValuePair<string, object>(v.Key, v.Value)));
            }
        }

        internal static SharedPreferences Open(string path)
        {
            lock (Opened)
                return Opened.TryGetValue(path, out var opened) ? opened : Opened[path] = new SharedPreferences(path);
        }

        public bool Contains(string key)
        {
            lock (_values)
                return _values.ContainsKey(key);
        }

        /// <summary>
        /// Android throws ClassCastException when a key holds another type; here the stored text is
        /// parsed, so "True" read by GetInt throws FormatException, and GetString returns an int's
        /// text.
        /// </summary>
        public bool GetBoolean(string key, bool defValue) => Get(key, out var value) ? bool.Parse(value) : defValue;

        public int GetInt(string key, int defValue) => Get(key, out var value) ? int.Parse(value) : defValue;

        public string GetString(string key, string defValue) => Get(key, out var value) ? value : defValue;

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private bool Get(string key, out string value)
        {
            lock (_values)
                return _values.TryGetValue(key, out value);
        }

        private sealed class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferences;
            private readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

            public Editor(SharedPreferences preferences) => _preferences = preferences;

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => PutString(key, value.ToString());

            public ISharedPreferencesEditor PutInt(string key, int value) => PutString(key, value.ToString());

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes[key] = value;
                return this;
            }

            /// <summary>A null change removes the key.</summary>
            public ISharedPreferencesEditor Remove(string key) => PutString(key, null);

            public bool Commit()
            {
                var values = _preferences._values;
                lock (values)
                {
                    foreach (var change in _changes)
                        if (change.Value == null)
                            values.Remove(change.Key);
                        else
                            values[change.Key] = change.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(_preferences._path));
                    File.WriteAllText(_preferences._path, JsonSerializer.Serialize(values));
                }
                // Android returns false when the write fails, but here a failed write throws out
                // of File.WriteAllText.
                return true;
            }
        }
    }
}
