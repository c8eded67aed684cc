/*
 * Stores the app's cached data in a local SQLite file in the user's documents folder. Each cached
 * object is one JSON row in the cache table, keyed by a fixed document id and stamped with a
 * JSON-encoded save time. The typed Get and Save methods, and the favorite and storm-config edits,
 * all go through GetCacheData and the SaveCacheData overloads, which open a new connection per
 * call and update the row with that key or insert a new one. Login values, settings and versions
 * live in separate key/value tables, while images are stored as byte rows that are downloaded
 * through one shared static HttpClient and refreshed when stale or when their URL changes. The
 * constructor creates any missing tables before use, and most other methods catch failures and
 * return false, null or default instead of throwing.
 */
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Forecast;
using ELNORO.RalnoRo.Models.Maps;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.Models.WeatherStations;
using ELNORO.RalnoRo.Models.XlForecast;
using FENRATRA.Weather.Models;
using StormWarningType = ELNORO.RalnoRo.Models.StormWarning.StormWarningType;
using MapType = ELNORO.RalnoRo.Models.Maps.MapType;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ELNORO.RalnoRo.Classes
{
    public class Cache: ICache
    {
        /// <summary>
        /// Shared by every Cache instance and created lazily by the first image download, so all
        /// downloads reuse one client.
        /// </summary>
        private static HttpClient _httpClient;
        /// <summary>
        /// These strings are the literal keys of rows in the cache table, so changing one makes
        /// rows saved under the old key unreachable.
        /// </summary>
        private const string ForecastDocumentId = "Forcast";
        private const string XlForecastDocumentId = "XlForcast";
        private const string StationsDocumentId = "Stations";
        private const string FavoritesDocumentId = "Favorites";
        private const string MapsDocumentId = "Maps";
        private const string StormWarningTypeDocumentId = "StormWarningTypes";
        private const string StormWarningConfigDocumentId = "StormWarningConfig";
        private const string StormWarningsDocumentId = "StormWarnings";
        private const string UserDocumentId = "User";
        private const string TermsAndConditionsDocumentId = "TermsAndConditions";
        private const string AppListDocumentId = "Apps";
        private const string WeatherModelTypeDocumentId = "WeatherModelTypes";
        private const string AppContentPagesDocumentId = "AppContentPages";
        /// <summary>
        /// Every method opens its own connection to this file; no connection is held between calls.
        /// </summary>
        private readonly string _databasePath;

        public Cache()
        {
            // On each platform this resolves to cache.db inside the folder that Environment
            // reports as MyDocuments.
            _databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "cache.db");
            // InitializeDatabase rethrows any failure as ApplicationException, so constructing a
            // Cache fails when the database cannot be opened or created.
            InitializeDatabase();
        }

        //Forecast
        public CacheData<Forecast> GetForecast(double latitude, double longitude)
        {
            return GetCacheData<Forecast>(ForecastDocumentId);
        }

        public CacheData<Forecast> GetForecast()
        {
            return GetCacheData<Forecast>(ForecastDocumentId);
        }

        public bool SaveForecast(Forecast forecast, double latitude, double longitude)
        {
            return SaveCacheData(forecast, ForecastDocumentId);
        }

        //XlForecast
        public CacheData<List<WeatherModelType>> GetWeatherModelTypes()
        {
            return GetCacheData<List<WeatherModelType>>(WeatherModelTypeDocumentId);
        }

        public bool SaveWeatherModelTypes(List<WeatherModelType> types)
        {
            return SaveCacheData(types, WeatherModelTypeDocumentId);
        }

        public CacheData<XlForecast> GetXlForecast()
        {
            return GetCacheData<XlForecast>(XlForecastDocumentId);
        }

        /// <summary>
        /// The coordinates are stored inside the cached object beside the models, so a reader can
        /// see which location the cached XL forecast belongs to.
        /// </summary>
        public bool SaveXlForecast(List<WeatherModel> models, double latitude, double longitude)
        {
            return SaveCacheData(
                new XlForecast
                {
                    Longitude = longitude,
                    Latitude = latitude,
                    WeatherModels = models
                },
                XlForecastDocumentId);
        }

        //Station
        public CacheData<WeatherStations> GetWeatherStations()
        {
            return GetCacheData<WeatherStations>(StationsDocumentId);
        }

        /// <summary>
        /// As with the XL forecast, the stations are wrapped with the coordinates they were fetched
        /// for before being written under the single stations key.
        /// </summary>
        public bool SaveWeatherStations(List<Station> stations, double latitude, double longitude)
        {
            return SaveCacheData(
                new WeatherStations
                {
                    Longitude = longitude,
                    Latitude = latitude,
                    Stations = stations
                },
                StationsDocumentId);
        }

        //Favorites
        public CacheData<List<WeatherLocation>> GetFavorites()
        {
            return GetCacheData<List<WeatherLocation>>(FavoritesDocumentId);
        }

        public bool AddFavorite(WeatherLocation favorite)
        {
            // A missing entry or JSON that cannot be parsed both yield a new empty list, so in
            // that case the save below replaces the stored entry with a list holding only this
            // favorite.
            var favorites = GetFavorites()?.Value ?? new List<WeatherLocation>();
            // Builds the int id from the favorite's Id followed by the current tick count, so
            // adding the same location twice normally produces two entries with different
            // LocationIds.
            favorite.LocationId = $"{favorite.Id}{DateTime.Now.Ticks}".GetHashCode();
            favorites.Add(favorite);

            // The whole list is serialized again and overwrites the favorites row; there is no
            // per-item storage.
            return SaveCacheData(favorites, FavoritesDocumentId);
        }

        public bool DeleteFavorite(int locationId)
        {
            var favorites = GetFavorites()?.Value ?? new List<WeatherLocation>();

            // Only the first favorite with a matching LocationId is removed; the list is saved
            // again even when nothing matched.
            var itemToRemove = favorites.FirstOrDefault(f => f.LocationId == locationId);
            if (itemToRemove != null)
            {
                favorites.Remove(itemToRemove);
            }

            return SaveCacheData(favorites, FavoritesDocumentId);
        }

        //Maps
        public CacheData<List<MapType>> GetMapTypes(CountryCode countryCode)
        {
            // Map types are cached per country, with the enum name appended to the key, so a
            // member named X is stored under "Maps_X" and countries never overwrite each other.
            return GetCacheData<List<MapType>>($"{MapsDocumentId}_{countryCode}");
        }

        public bool SaveMapTypes(List<MapType> maps, CountryCode countryCode)
        {
            return SaveCacheData(maps, $"{MapsDocumentId}_{countryCode}");
        }

        //Storm warning
        public CacheData<List<StormWarningType>> GetStormWarningTypes()
        {
            return GetCacheData<List<StormWarningType>>(StormWarningTypeDocumentId);
        }

        public bool SaveStormWarningTypes(List<StormWarningType> types)
        {
            return SaveCacheData(types, StormWarningTypeDocumentId);
        }

        //Storm warning config
        public CacheData<List<LocationStormWarningConfig>> GetStormWarningConfig()
        {
            return GetCacheData<List<LocationStormWarningConfig>>(StormWarningConfigDocumentId);
        }

        public bool SaveStormWarningConfig(List<LocationStormWarningConfig> config)
        {
            return SaveCacheData(config, StormWarningConfigDocumentId);
        }

        public bool DeleteStormWarningConfig(int locationId)
        {
            var configs = GetStormWarningConfig()?.Value ?? new List<LocationStormWarningConfig>();
            // Null entries in the stored list are skipped, and the match is on the config's Id
            // rather than on a LocationId field.
            var itemToRemove = configs.FirstOrDefault(c => c != null && c.Id == locationId);
            if (itemToRemove != null)
            {
                configs.Remove(itemToRemove);
                // Unlike DeleteFavorite, this writes only when something was removed.
                return SaveCacheData(configs, StormWarningConfigDocumentId);
            }

            // A missing id, or a missing or unreadable config entry, counts as success without
            // touching the database.
            return true;
        }

        public CacheData<List<StormWarnings>> GetStormWarnings()
        {
            return GetCacheData<List<StormWarnings>>(StormWarningsDocumentId);
        }

        public bool SaveStormWarnings(List<StormWarnings> warnings)
        {
            return SaveCacheData(warnings, StormWarningsDocumentId);
        }

        //User
        public CacheData<User> GetUser()
        {
            return GetCacheData<User>(UserDocumentId);
        }
        public bool SaveUser(User user)
        {
            return SaveCacheData(user, UserDocumentId);
        }

        public bool DeleteUser()
        {
            // Returns true when no user row exists, and otherwise whether the delete removed a
            // row.
            return DeleteCacheData(UserDocumentId);
        }

        public bool DeleteXLCache()
        {
            return DeleteCacheData(XlForecastDocumentId);
        }

        //Apps
        public CacheData<List<Models.App>> GetAppList()
        {
            return GetCacheData<List<Models.App>>(AppListDocumentId);
        }

        public bool SaveAppList(List<Models.App> appList)
        {
            // Passing true selects the list overload, which also clears the images of the previous
            // app list and starts downloads for the new one.
            return SaveCacheData(appList, AppListDocumentId, true);
        }

        //Terms And Conditions
        public CacheData<List<Terms>> GetTermsAndConditions()
        {
            return GetCacheData<List<Terms>>(TermsAndConditionsDocumentId);
        }

        public bool SaveTermsAndConditions(List<Terms> termsAndConditions)
        {
            return SaveCacheData(termsAndConditions, TermsAndConditionsDocumentId);
        }

        //Login Settings
        #region Login Settings
        public T GetLoginValue<T>(string key)
        {
            // Login values are kept as JSON strings in their own key/value table; a missing key,
            // unreadable JSON or any database error all return default(T), so a caller cannot tell
            // "absent" from "stored default".
            try
            {
                using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                {
                    // Only the first row with an equal key is read; SetLoginValue keeps at most
                    // one row per key by updating rather than inserting when the key exists.
                    var data = conn.Table<LoginEntry>()?.FirstOrDefault(e => e.Key.Equals(key));
                    if (data != null)
                    {
                        T value;
                        try
                        {
                            value = JsonConvert.DeserializeObject<T>(data.Value);
                        }
                        catch (Exception)
                        {
                            // A stored value that does not deserialize into T is reported as
                            // default(T) rather than as an error.
                            value = default(T);
                        }
                        return value;
                    }
                }

                return default(T);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public void SetLoginValue<T>(T value, string key)
        {
            try
            {
                // A null value writes nothing, so it neither clears nor changes an existing entry;
                // errors are swallowed and the caller gets no result.
                if (value != null)
                {
                    var jsonData = JsonConvert.SerializeObject(value);
                    using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                    {
                        // Upsert by key: an existing row has its JSON replaced, otherwise a new
                        // row is inserted.
                        var data = conn.Table<LoginEntry>()?.FirstOrDefault(e => e.Key.Equals(key));
                        if (data != null)
                        {
                            data.Value = jsonData;
                            conn.Update(data);
                        }
                        else
                        {
                            data = new LoginEntry
                            {
                                Key = key,
                                Value = jsonData
                            };
                            conn.Insert(data);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        //Settings
        #region Settings
        public T GetSettingsValue<T>(string key)
        {
            // Same pattern as the login values, but against the settings table, so the same key
            // can hold different values in the two tables.
            try
            {
                using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                {
                    var data = conn.Table<SettingsEntry>()?.FirstOrDefault(e => e.Key.Equals(key));
                    if (data != null)
                    {
                        T value;
                        try
                        {
                            value = JsonConvert.DeserializeObject<T>(data.Value);
                        }
                        catch (Exception)
                        {
                            value = default(T);
                        }
                        return value;
                    }
                }

                return default(T);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public void SetSettingsValue<T>(T value, string key)
        {
            try
            {
                // As with login values, null is ignored and failures are silently dropped.
                if (value != null)
                {
                    var jsonData = JsonConvert.SerializeObject(value);
                    using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                    {
                        var data = conn.Table<SettingsEntry>()?.FirstOrDefault(e => e.Key.Equals(key));
                        if (data != null)
                        {
                            data.Value = jsonData;
                            conn.Update(data);
                        }
                        else
                        {
                            data = new SettingsEntry
                            {
                                Key = key,
                                Value = jsonData
                            };
                            conn.Insert(data);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public Version GetVersionValue(string key)
        {
            try
            {
                using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                {
                    var data = conn.Table<SettingsEntry>()?.FirstOrDefault(e => e.Key.Equals(key));
                    if (data != null)
                    {
                        Version value;
                        try
                        {
                            // VersionConverter reads the version from a JSON string, so it must
                            // have been written by SetVersionValue with the same converter; a row
                            // written another way yields null.
                            value = JsonConvert.DeserializeObject<Version>(data.Value, new Newtonsoft.Json.Converters.VersionConverter());
                        }
                        catch (Exception)
                        {
                            value = null;
                        }

                        return value;
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SetVersionValue(Version value, string key)
        {
            try
            {
                if (value != null)
                {
                    // With VersionConverter, new Version(1, 2, 3) is written as the JSON string
                    // "1.2.3" rather than as an object of its parts.
                    var jsonData = JsonConvert.SerializeObject(value, new Newtonsoft.Json.Converters.VersionConverter());
                    using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                    {
                        var data = conn.Table<SettingsEntry>()?.FirstOrDefault(e => e.Key.Equals(key));
                        if (data != null)
                        {
                            data.Value = jsonData;
                            conn.Update(data);
                        }
                        else
                        {
                            data = new SettingsEntry
                            {
                                Key = key,
                                Value = jsonData
                            };
                            conn.Insert(data);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        //AppContentPage
        public CacheData<List<AppContentPage>> GetAppContentPages()
        {
            return GetCacheData<List<AppContentPage>>(AppContentPagesDocumentId);
        }

        public bool SaveAppContentPages(List<AppContentPage> appContentPages)
        {
            return SaveCacheData(appContentPages, AppContentPagesDocumentId);
        }

        //DataCache
        #region DataCache

        private void InitializeDatabase()
        {
            try
            {
                // A new database file gets all five tables at once; for an existing file each
                // table is checked by name below and created only if missing.
                if (!File.Exists(_databasePath))
                {
                    using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                    {
                        conn.CreateTable<CacheEntry>();
                        conn.CreateTable<SettingsEntry>();
                        conn.CreateTable<LoginEntry>();
                        conn.CreateTable<ImageCacheEntry>();
                        conn.CreateTable<DataCacheEntry>();
                    }
                }
                else
                {
                    using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                    {
                        // GetTableInfo returns an empty column list for a table that does not
                        // exist, which is the signal used here to create it.
                        var cacheTableSchema = conn.GetTableInfo("Cache");
                        if (cacheTableSchema == null || cacheTableSchema.Count == 0)
                        {
                            conn.CreateTable<CacheEntry>();
                        }

                        var settingsTableSchema = conn.GetTableInfo("Settings");
                        if (settingsTableSchema == null || settingsTableSchema.Count == 0)
                        {
                            conn.CreateTable<SettingsEntry>();
                        }

                        var loginTableSchema = conn.GetTableInfo("Login");
                        if (loginTableSchema == null || loginTableSchema.Count == 0)
                        {
                            conn.CreateTable<LoginEntry>();
                        }

                        var imageCacheTableSchema = conn.GetTableInfo("ImageCache");
                        if (imageCacheTableSchema == null || imageCacheTableSchema.Count == 0)
                        {
                            conn.CreateTable<ImageCacheEntry>();
                        }

                        var dataCacheTableSchema = conn.GetTableInfo("DataCache");
                        if (dataCacheTableSchema == null || dataCacheTableSchema.Count == 0)
                        {
                            conn.CreateTable<DataCacheEntry>();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept, so the original exception type and stack trace are not
                // carried into the ApplicationException.
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// Returns cached image bytes, downloading and storing them first when there is no entry,
        /// the entry is older than the cutoff, or the stored URL differs from url; empty id or url
        /// returns null, and any failure also returns null.
        /// </summary>
        public async Task<CacheData<byte[]>> GetImageData(string imageId, string url, DateTime cacheDate = new DateTime())
        {
            if (string.IsNullOrEmpty(imageId) || string.IsNullOrEmpty(url))
            {
                return null;
            }

            // The default cacheDate is DateTime.MinValue, meaning a 30-day window: with no
            // cacheDate an entry saved 10 days ago is reused and one saved 31 days ago is
            // downloaded again. A given cacheDate instead acts as the cutoff itself.
            var dateToCheck = cacheDate == DateTime.MinValue ? DateTime.Now.AddDays(-30) : cacheDate;
            // Here imageIsCurrent set to false means "download first"; it stays true only for a
            // fresh entry whose URL still matches.
            var imageIsCurrent = true;

            try
            {
                using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                {
                    var imageCache = conn.Table<ImageCacheEntry>().FirstOrDefault(e => e.Key.Equals(imageId));
                    if (imageCache == null)
                    {
                        imageIsCurrent = false;
                    }
                    else
                    {
                        var cachedDate = imageCache.Date;
                        var cachedUrl = imageCache.Url;
                        // An entry stored without a URL is judged only by its date, since the URL
                        // comparison is skipped when the stored URL is empty.
                        if (cachedDate < dateToCheck || (!string.IsNullOrEmpty(cachedUrl) && !cachedUrl.Equals(url)))
                        {
                            imageIsCurrent = false;
                        }
                    }

                    if (!imageIsCurrent)
                    {
                        // The stored row takes the caller's cacheDate; if none was given, the byte
                        // overload stamps it with the current time. A failed download leaves
                        // imageIsCurrent false, so null is returned even if an older row exists.
                        imageIsCurrent = await SaveImage(url, imageId, cacheDate);
                    }
                    if (imageIsCurrent)
                    { 
                        // The row is read again after a download so the returned bytes and date
                        // are the ones actually stored.
                        imageCache = conn.Table<ImageCacheEntry>().FirstOrDefault(e => e.Key.Equals(imageId));
                        if (imageCache != null)
                        {
                            return new CacheData<byte[]>(imageCache.Value, imageCache.Date);
                        }
                    }
                }

                return null;
            }
            catch (Exception)
            {
                // This also covers an invalid url, because the download helper's Uri construction
                // fails inside the awaited task.
                return null;
            }
        }

        /// <summary>
        /// Inserts or replaces the image row for imageId; null bytes return false without opening
        /// the database, and a database error also returns false.
        /// </summary>
        public bool SaveImage(byte[] bytes, string url, string imageId, DateTime cacheDate = new DateTime())
        {
            if (bytes != null)
            {
                if (cacheDate == DateTime.MinValue)
                {
                    cacheDate = DateTime.Now;
                }

                try
                {
                    using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                    {
                        // One row per imageId: an existing row has its bytes, URL and date
                        // overwritten together.
                        var data = conn.Table<ImageCacheEntry>().FirstOrDefault(e => e.Key.Equals(imageId));
                        if (data == null)
                        {
                            data = new ImageCacheEntry
                            {
                                Key = imageId,
                                Value = bytes,
                                Date = cacheDate,
                                Url = url
                            };
                            conn.Insert(data);
                        }
                        else
                        {
                            data.Value = bytes;
                            data.Url = url;
                            data.Date = cacheDate;
                            conn.Update(data);
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when no row has this key, and default (null for this class) on a database
        /// error; if the row exists but its JSON does not fit T, the result still carries the date
        /// with a default Value.
        /// </summary>
        private CacheData<T> GetCacheData<T>(string documentId)
        {
            try
            {
                using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                {
                    var cacheData = conn.Table<CacheEntry>().FirstOrDefault(e => e.Key.Equals(documentId));
                    if (cacheData != null)
                    {
                        T value;
                        try
                        {
                            // Deserialization failures are kept separate from the date read so a
                            // row with bad JSON still reports when it was saved.
                            value = JsonConvert.DeserializeObject<T>(cacheData.Value);
                        }
                        catch (Exception)
                        {
                            value = default(T);
                        }

                        DateTime date;
                        try
                        {
                            // The date was written with UTC handling, so the result comes back as
                            // UTC even though DateTime.Now was used when saving; an unreadable
                            // date becomes DateTime.MinValue.
                            date = JsonConvert.DeserializeObject<DateTime>(cacheData.Date, new JsonSerializerSettings
                            {
                                DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc
                            });
                        }
                        catch (Exception)
                        {
                            date = DateTime.MinValue;
                        }

                        return new CacheData<T>(value, date);
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Convenience overload that stamps the entry with the current time.
        /// </summary>
        private bool SaveCacheData<T>(T data, string documentId)
        {
            return SaveCacheData(data, documentId, DateTime.Now);
        }

        /// <summary>
        /// List overload so callers can ask for image handling; the save time is likewise the
        /// current time.
        /// </summary>
        private bool SaveCacheData<T>(List<T> data, string documentId, bool images = false)
        {
            return SaveCacheData(data, documentId, DateTime.Now, images);
        }

        public bool DeleteLangCacheData()
        {
            try
            {
                // Each result is ignored, so this returns true even if some deletions fail. The
                // user entry and content pages are not removed here.
                DeleteCacheData(ForecastDocumentId);
                DeleteCacheData(XlForecastDocumentId);
                DeleteCacheData(StationsDocumentId);
                DeleteCacheData(FavoritesDocumentId);
                // Map entries carry a country suffix, so every CountryCode value is tried in turn
                // to remove each per-country key.
                foreach (CountryCode countryCode in Enum.GetValues(typeof(CountryCode)))
                    DeleteCacheData($"{MapsDocumentId}_{countryCode}");
                DeleteCacheData(StormWarningTypeDocumentId);
                DeleteCacheData(StormWarningConfigDocumentId);
                DeleteCacheData(StormWarningsDocumentId);
                DeleteCacheData(TermsAndConditionsDocumentId);
                DeleteCacheData(AppListDocumentId);
                DeleteCacheData(WeatherModelTypeDocumentId);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when there is nothing to delete, so repeated deletes of the same key all
        /// succeed; false only when the delete throws or removes no rows.
        /// </summary>
        public bool DeleteCacheData(string documentId)
        {
            try
            {
                using (var conn = new SQLiteConnection(_databasePath, true))
                {
                    var cacheData = conn.Table<CacheEntry>()?.FirstOrDefault(e => e.Key.Equals(documentId));
                    if (cacheData != null)
                    {
                        // The lookup first checks the row exists; the count from Delete then
                        // reports whether removal actually happened.
                        return conn.Table<CacheEntry>().Delete(e => e.Key == documentId) > 0;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A null data value is not written and still returns true, so true means "no error" rather
        /// than "stored"; exceptions return false.
        /// </summary>
        private bool SaveCacheData<T>(T data, string documentId, DateTime date)
        {
            try
            {
                if (data != null)
                {
                    // DateTimeZoneHandling.Utc converts the local DateTime.Now to UTC in the JSON,
                    // which GetCacheData reads back as UTC.
                    var jsonDate = JsonConvert.SerializeObject(date, new JsonSerializerSettings
                    {
                        DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc
                    });
                    var jsonData = JsonConvert.SerializeObject(data);
                    using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                    {
                        var cacheData = conn.Table<CacheEntry>()?.FirstOrDefault(e => e.Key.Equals(documentId));
                        if (cacheData != null)
                        {
                            cacheData.Date = jsonDate;
                            cacheData.Value = jsonData;
                            conn.Update(cacheData);
                        }
                        else
                        {
                            cacheData = new CacheEntry
                            {
                                Key = documentId,
                                Date = jsonDate,
                                Value = jsonData
                            };
                            conn.Insert(cacheData);
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same upsert as the single-object overload; with images set, the old list's images are
        /// removed and the new list's images are fetched.
        /// </summary>
        private bool SaveCacheData<T>(List<T> data, string documentId, DateTime date, bool images = false)
        {
            try
            {
                if (data != null)
                {
                    var jsonDate = JsonConvert.SerializeObject(date, new JsonSerializerSettings
                    {
                        DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc
                    });

                    // This must run before the new list is written, because ClearImages reads the
                    // image ids from the list currently stored under this key.
                    if (images)
                    {
                        ClearImages<T>(documentId);
                    }

                    var jsonData = JsonConvert.SerializeObject(data);
                    using (var conn = new SQLiteConnection(_databasePath, true) { BusyTimeout = TimeSpan.FromSeconds(2) })
                    {
                        var cacheData = conn.Table<CacheEntry>().FirstOrDefault(e => e.Key.Equals(documentId));
                        if (cacheData != null)
                        {
                            cacheData.Date = jsonDate;
                            cacheData.Value = jsonData;
                            conn.Update(cacheData);
                        }
                        else
                        {
                            cacheData = new CacheEntry
                            {
                                Key = documentId,
                                Date = jsonDate,
                                Value = jsonData
                            };
                            conn.Insert(cacheData);
                        }
                    }

                    //Save images.
                    if (images)
                    {
                        // Items are null-filtered and then converted with as, so items that are
                        // not IImage, and images with an empty ImageUrl, are skipped.
                        var imageItems = data
                            .Where(item => item != null)
                            .Select(item => item as IImage)
                            .Where(image => !string.IsNullOrEmpty(image?.ImageUrl));

                        foreach (var image in imageItems)
                        {
                            // The returned tasks are not awaited, so this method returns while
                            // downloads are still running; download failures do not affect its
                            // result.
                            SaveImage(image.ImageUrl, image.ImageId);
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Downloads url and stores the bytes under imageId; an empty url or a scheme other than
        /// http or https returns false without any request.
        /// </summary>
        private async Task<bool> SaveImage(string url, string imageId, DateTime cacheDate = new DateTime())
        {
            if (!string.IsNullOrEmpty(url))
            {
                // The Uri constructor sits outside the try, so a malformed url faults the returned
                // task instead of producing false.
                var uri = new Uri(url);
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    try
                    {
                        // The first download creates the shared client; later calls on any
                        // instance reuse it.
                        if (_httpClient == null)
                        {
                            _httpClient = new HttpClient();
                        }
                        // A failed request or a failed database write both end as false, through
                        // the catch or through the byte overload's own result.
                        return SaveImage(await _httpClient.GetByteArrayAsync(uri), url, imageId, cacheDate);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the stored images belonging to the list currently saved under documentId; all
        /// errors are swallowed, so a failure leaves old images in place without affecting the
        /// save.
        /// </summary>
        private void ClearImages<T>(string documentId)
        {
            try
            {
                var currentCache = GetCacheData<List<T>>(documentId);
                if (currentCache?.Value != null)
                {
                    // The explicit cast throws if T does not implement IImage, which the outer
                    // catch absorbs, so no images are cleared for such lists.
                    var currentImages = currentCache.Value
                        .Select(a => (IImage)a)
                        .ToList();

                    if (currentImages.Any())
                    {
                        using (var conn = new SQLiteConnection(_databasePath, true))
                        {
                            foreach (var currentImage in currentImages)
                            {
                                try
                                {
                                    var cacheData = conn.Table<ImageCacheEntry>().FirstOrDefault(e => e.Key.Equals(currentImage.ImageId));
                                    if (cacheData != null)
                                    {
                                        // Deletes by primary key using the found row's Key; a null
                                        // list item fails on ImageId inside the inner try and only
                                        // that item is skipped.
                                        conn.Delete<ImageCacheEntry>(cacheData.Key);
                                    }
                                }
                                catch (Exception)
                                {
                                    //Image could not be deleted.
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
