/*
 * Remote service contract for forecasts, XL forecasts, model types, geo search, maps, storm
 * warnings, stations, login, support requests, apps, terms, content pages and push channel data.
 * Every member except IsReachable is asynchronous. Each returns its fetched data, a bool or a
 * UserAndToken.
 */
using ELNORO.RalnoRo.Models.Forecast;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.Models.WeatherStations;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.XlForecast;
using ELNORO.RalnoRo.Models.Maps;
using FENRATRA.Weather.Models;
using StormWarningType = ELNORO.RalnoRo.Models.StormWarning.StormWarningType;

namespace ELNORO.RalnoRo.Interfaces
{
    public interface IWelvaZoService
    {
        Task<Forecast> Forecast(double latitude, double longitude, string name, string adminName, string countryCode);
        Task<List<WeatherModel>> XlForecast(double latitude, double longitude);
        /// <summary>
        /// Has the same parameters and return type as XlForecast above; here the two differ only in
        /// name.
        /// </summary>
        Task<List<WeatherModel>> XlForecastFree(double latitude, double longitude);
        Task<List<WeatherModelType>> WeatherModelTypes();
        Task<List<WeatherLocation>> GeoSearch(string searchString);
        Task<List<Models.Maps.MapType>> WeatherMapTypes(CountryCode countryCode);
        /// <summary>
        /// This MapType comes from FENRATRA.Weather.Models, not from Models.Maps used by WeatherMapTypes
        /// above.
        /// </summary>
        Task<Map> WeatherMapData(FENRATRA.Weather.Models.MapType id);
        Task<List<StormWarningType>> StormWarningTypes();
        Task<StormWarnings> StormWarnings(double latitude, double longitude);
        Task<List<Station>> WeatherStations(double latitude, double longitude);
        Task<UserAndToken> GetUserAndToken(string user, string pw);
        Task<bool> PostSupportRequest(SupportData data);
        Task<List<Models.App>> GetApps();
        Task<List<Terms>> GetTermsAndConditions();
        Task<List<AppContentPage>> GetAppContentPages();
        /// <summary>
        /// A single call carries the device id, the register flag and the PushLocation list.
        /// </summary>
        Task<bool> UpdateChannelData(string deviceId, bool register, List<PushLocation> locations);
        bool IsReachable();
    }
}
