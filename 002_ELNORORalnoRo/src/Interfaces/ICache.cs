/*
 * Local cache contract for weather data, favorites, storm warnings, map types, user, app content,
 * images and plain key-value settings. Reads return their data wrapped in CacheData<T>, while
 * saves and deletes answer with a bool. Forecasts are the only data with a coordinate-keyed read,
 * and map types are keyed by CountryCode. Reading image data is the only asynchronous member. The
 * generic login and settings accessors let the caller pick the value type for each key.
 */
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Forecast;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.Models.WeatherStations;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELNORO.RalnoRo.Models.XlForecast;
using ELNORO.RalnoRo.Models.Maps;
using FENRATRA.Weather.Models;
using StormWarningType = ELNORO.RalnoRo.Models.StormWarning.StormWarningType;

namespace ELNORO.RalnoRo.Interfaces
{
    public interface ICache
    {
        CacheData<Forecast> GetForecast(double latitude, double longitude);
        /// <summary>
        /// Parameterless overload alongside the coordinate-keyed read above; which cached forecast
        /// it returns is left to the implementation.
        /// </summary>
        CacheData<Forecast> GetForecast();
        /// <summary>
        /// The coordinates are passed together with the forecast, so the cache receives the
        /// location the data belongs to.
        /// </summary>
        bool SaveForecast(Forecast forecast, double latitude, double longitude);
        CacheData<WeatherStations> GetWeatherStations();
        /// <summary>
        /// Saves a Station list plus coordinates, while GetWeatherStations hands back a
        /// WeatherStations object instead of that list.
        /// </summary>
        bool SaveWeatherStations(List<Station> stations, double latitude, double longitude);
        CacheData<List<WeatherModelType>> GetWeatherModelTypes();
        bool SaveWeatherModelTypes(List<WeatherModelType> types);
        CacheData<XlForecast> GetXlForecast();
        /// <summary>
        /// Saves WeatherModel lists, but the read side returns a different type, XlForecast.
        /// </summary>
        bool SaveXlForecast(List<WeatherModel> models, double latitude, double longitude);
        CacheData<List<WeatherLocation>> GetFavorites();
        bool AddFavorite(WeatherLocation favorite);
        /// <summary>
        /// Deletes by locationId alone, whereas IRepository.DeleteFavorite also takes a geo id and
        /// a message flag.
        /// </summary>
        bool DeleteFavorite(int locationId);
        /// <summary>
        /// Models.Maps.MapType is spelled out because FENRATRA.Weather.Models, also imported here,
        /// has its own MapType.
        /// </summary>
        CacheData<List<Models.Maps.MapType>> GetMapTypes(CountryCode countryCode);
        bool SaveMapTypes(List<Models.Maps.MapType> maps, CountryCode countryCode);
        CacheData<List<StormWarningType>> GetStormWarningTypes();
        bool SaveStormWarningTypes(List<StormWarningType> types);
        CacheData<List<LocationStormWarningConfig>> GetStormWarningConfig();
        bool SaveStormWarningConfig(List<LocationStormWarningConfig> config);
        bool DeleteStormWarningConfig(int locationId);
        CacheData<List<StormWarnings>> GetStormWarnings();
        bool SaveStormWarnings(List<StormWarnings> warnings);
        CacheData<User> GetUser();
        bool SaveUser(User user);
        bool DeleteUser();
        bool DeleteXLCache();
        CacheData<List<Models.App>> GetAppList();
        bool SaveAppList(List<Models.App> appList);
        CacheData<List<Terms>> GetTermsAndConditions();
        bool SaveTermsAndConditions(List<Terms> termsAndConditions);
        CacheData<List<AppContentPage>> GetAppContentPages();
        bool SaveAppContentPages(List<AppContentPage> appContentPages);
        /// <summary>
        /// The caller supplies the image id, the source url and cacheDate; cacheDate has no default
        /// here, unlike in IRepository.GetImage.
        /// </summary>
        Task<CacheData<byte[]>> GetImageData(string imageId, string url, System.DateTime cacheDate);
        bool DeleteLangCacheData();
        /// <summary>
        /// The caller chooses T on each call, and the key alone names the stored value.
        /// </summary>
        T GetLoginValue<T>(string key);
        void SetLoginValue<T>(T value, string key);
        T GetSettingsValue<T>(string key);
        /// <summary>
        /// Versions get their own non-generic pair, read here and written with SetVersionValue.
        /// </summary>
        System.Version GetVersionValue(string key);
        void SetSettingsValue<T>(T value, string key);
        void SetVersionValue(System.Version value, string key);
    }
}
