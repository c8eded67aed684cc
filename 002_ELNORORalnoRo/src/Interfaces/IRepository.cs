/*
 * Data access contract over weather, favorites, storm warnings, maps, images, user, push
 * registration and app content. Many kinds of data come as a Get/Update pair. The Get method
 * returns CacheData<T> synchronously, and the Update method returns void and takes a forceUpdate
 * flag. UpdateWeatherModelTypes is the exception: it takes a model list and returns a bool. The
 * awaitable members return their results directly instead of wrapping them in CacheData.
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
    public interface IRepository
    {
        CacheData<Forecast> GetForecast();
        /// <summary>
        /// Three overloads with growing location detail: none, then coordinates, then coordinates
        /// with name, admin name and country code. In each one, locationUpdate defaults to false.
        /// </summary>
        void UpdateForecast(bool forceUpdate, bool locationUpdate = false);
        void UpdateForecast(bool forceUpdate, double latitude, double longitude, bool locationUpdate = false);
        void UpdateForecast(bool forceUpdate, double latitude, double longitude, string name, string adminName, string countryCode, bool locationUpdate = false);
        /// <summary>
        /// Awaitable counterpart that yields a bool, unlike the void UpdateForecast overloads
        /// above.
        /// </summary>
        Task<bool> ForceUpdateForecast();
        /// <summary>
        /// Takes a widgetId along with the location and returns forecasts in a dictionary keyed by
        /// int, so more than one entry can come back.
        /// </summary>
        Task<Dictionary<int, Forecast>> GetWidgetForecast(double latitude, double longitude, string name, string adminName, string countryCode, int widgetId);
        CacheData<WeatherStations> GetWeatherStations();
        void UpdateWeatherStations(bool forceUpdate);
        /// <summary>
        /// Unlike the other Update members, this one takes the data itself and returns a bool.
        /// </summary>
        bool UpdateWeatherModelTypes(List<WeatherModelType> models);
        CacheData<XlForecast> GetXlForecast();
        void UpdateXlForecast(bool forceUpdate);
        /// <summary>
        /// forceUpdate defaults to false, and the list comes back directly rather than inside
        /// CacheData.
        /// </summary>
        Task<List<WeatherModelType>> GetWeatherModelTypes(bool forceUpdate = false);
        CacheData<List<Models.Maps.MapType>> GetMapTypes(CountryCode countryCode);
        void UpdateMapTypes(CountryCode countryCode, bool forceUpdate);
        /// <summary>
        /// Takes the FENRATRA.Weather.Models MapType, not the Models.Maps one that GetMapTypes
        /// uses. It returns nothing, while IWelvaZoService.WeatherMapData returns a Map.
        /// </summary>
        void WeatherMapData(FENRATRA.Weather.Models.MapType id);
        Task<List<StormWarningType>> GetStormWarningTypes(bool forceUpdate = false);
        CacheData<List<LocationStormWarningConfig>> GetStormWarningConfig();
        /// <summary>
        /// This single-location overload returns the config without CacheData, whereas the list
        /// overload above wraps it.
        /// </summary>
        LocationStormWarningConfig GetStormWarningConfig(int locationId);
        bool SaveStormWarningConfig(List<LocationStormWarningConfig> config);
        /// <summary>
        /// Saves one config, next to the overload above that saves the whole list.
        /// </summary>
        bool SaveStormWarningConfig(LocationStormWarningConfig config);
        CacheData<List<StormWarnings>> GetStormWarnings();
        void UpdateStormWarnings(bool forceUpdate);
        Task<bool> ForceUpdateStormWarnings();
        /// <summary>
        /// Returns nothing, whereas IWelvaZoService.GeoSearch returns a list of locations.
        /// </summary>
        void GeoSearch(string searchString);
        CacheData<List<WeatherLocation>> GetFavorites();
        bool AddFavorite(WeatherLocation favorite, bool sendMessage = true);
        /// <summary>
        /// Needs both locationId and locationGeoId; message defaults to true, just like sendMessage
        /// on AddFavorite.
        /// </summary>
        bool DeleteFavorite(int locationId, int locationGeoId, bool message = true);
        /// <summary>
        /// When the caller omits cacheDate it is default(DateTime), which is DateTime.MinValue.
        /// </summary>
        Task<CacheData<byte[]>> GetImage(string imageId, string url, System.DateTime cacheDate = default);
        CacheData<User> GetUser();
        Task<bool> PostSupportRequest(SupportData data);
        /// <summary>
        /// Registering and unregistering are two separate calls by device id, and each one is
        /// awaited for a bool.
        /// </summary>
        Task<bool> RegisterPush(string deviceId);
        Task<bool> UnRegisterPush(string deviceId);
        CacheData<List<Models.App>> GetAppList();
        void UpdateAppList(bool forceUpdate);
        CacheData<List<Terms>> GetTermsAndConditions();
        void UpdateTermsAndConditions(bool forceUpdate);
        /// <summary>
        /// There is an Update here with no matching Get; the reader on the cache side is
        /// ICache.GetAppContentPages.
        /// </summary>
        void UpdateAppContentPages(bool forceUpdate);
    }
}
