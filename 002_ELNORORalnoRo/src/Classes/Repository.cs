/*
 * Sits between the app's pages and two data sources: the local cache and the remote WelvaZo
 * service. Get methods return whatever the cache holds. Update methods check whether the cached
 * entry is stale, refresh it through a private helper that fetches from the service and saves any
 * non-null result, then report the outcome as a MessagingCenter message. The location of the
 * cached forecast decides where the XL forecast and the weather stations are fetched. The stored
 * storm warning configs decide both which storm warnings are fetched and which locations are
 * registered for push.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENRATRA.Weather.Models;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using ELNORO.RalnoRo.Models.Forecast;
using ELNORO.RalnoRo.Models.Maps;
using ELNORO.RalnoRo.Models.StormWarning;
using ELNORO.RalnoRo.Models.WeatherStations;
using ELNORO.RalnoRo.Models.XlForecast;
using FreshMvvm;
using Plugin.PushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using AppContentPage = ELNORO.RalnoRo.Models.AppContentPage;
using StormWarning = ELNORO.RalnoRo.Models.StormWarning.StormWarning;
using StormWarningConfig = ELNORO.RalnoRo.Models.StormWarning.StormWarningConfig;
using StormWarningType = ELNORO.RalnoRo.Models.StormWarning.StormWarningType;
using MapType = ELNORO.RalnoRo.Models.Maps.MapType;

namespace ELNORO.RalnoRo.Classes
{
    /// <summary>
    /// Keeps no state beyond its three injected collaborators, so every read goes back to the cache
    /// and every refresh writes into it.
    /// </summary>
    public class Repository : IRepository
    {
        /// <summary>
        /// Persistent store behind every Get method; the refresh helpers write to it only when the
        /// service returned a non-null result.
        /// </summary>
        private readonly ICache _cache;
        /// <summary>
        /// Remote data source; most refresh helpers call IsReachable first and skip the request,
        /// still reporting success, when it returns false.
        /// </summary>
        private readonly IWelvaZoService _welvaZoService;
        /// <summary>
        /// Instance settings, read for the WelvaZo and PushEnabled flags and written after terms
        /// and content pages are saved; the update intervals come from the static Settings members
        /// instead.
        /// </summary>
        private readonly ISettings _settings;

        public Repository(ICache cache, ISettings settings, IWelvaZoService welvaZoService)
        {
            _cache = cache;
            _settings = settings;
            _welvaZoService = welvaZoService;
        }

        #region Forecast

        /// <summary>
        /// Returns the cached entry as stored, possibly null, and never triggers a refresh.
        /// </summary>
        public CacheData<Forecast> GetForecast()
        {
            return _cache.GetForecast();
        }

        /// <summary>
        /// Because this is async void, callers cannot await it and learn the outcome only from the
        /// "ForecastUpdate" message, which every path sends exactly once.
        /// </summary>
        public async void UpdateForecast(bool forceUpdate, bool locationUpdate = false)
        {
            try
            {
                var forecast = _cache.GetForecast();
                // The entry counts as stale when its DateTime lies before the current local time
                // shifted by Settings.ForecastUpdateInterval minutes and converted to UTC; a
                // missing entry or forceUpdate always refreshes.
                if (forceUpdate || forecast == null || forecast.DateTime < DateTime.Now.AddMinutes(Settings.ForecastUpdateInterval).ToUniversalTime())
                {
                    bool result;
                    // A cached forecast supplies its own coordinates and place names, so the
                    // refresh keeps the current place; with nothing cached, the parameterless
                    // helper works out the device location instead.
                    if (forecast?.Value != null)
                    {
                        result = await UpdateForecastCache(forecast.Value.Latitude, forecast.Value.Longitude, forecast.Value.Name, forecast.Value.AdminName, forecast.Value.CountryCode);
                    }
                    else
                    {
                        result = await UpdateForecastCache();
                    }
                    // The flag is the helper's return value, which is also true when the service
                    // was unreachable and nothing was fetched.
                    MessagingCenter.Send(this, "ForecastUpdate", result);
                    // "LocationUpdate" is sent in addition, and only when the caller asked for it,
                    // with the same flag.
                    if (locationUpdate)
                        MessagingCenter.Send(this, "LocationUpdate", result);
                }
                else
                {
                    // A fresh cache is reported as success without contacting the service.
                    MessagingCenter.Send(this, "ForecastUpdate", true);
                }
            }
            catch (Exception)
            {
                // Any exception thrown on the way, including from the location helpers, is
                // reported as a failed update.
                MessagingCenter.Send(this, "ForecastUpdate", false);
            }
        }

        /// <summary>
        /// Awaitable form of the refresh that skips the staleness check, sends "ForecastUpdate" and
        /// also returns the flag; it has no catch block of its own around the helpers.
        /// </summary>
        public async Task<bool> ForceUpdateForecast()
        {
            var forecast = _cache.GetForecast();
            bool result;
            if (forecast?.Value != null)
            {
                result = await UpdateForecastCache(forecast.Value.Latitude, forecast.Value.Longitude, forecast.Value.Name, forecast.Value.AdminName, forecast.Value.CountryCode);
            }
            else
            {
                result = await UpdateForecastCache();
            }
            MessagingCenter.Send(this, "ForecastUpdate", result);
            return result;
        }

        /// <summary>
        /// Reads the cache entry for the given coordinates and, when refreshing, lets the
        /// two-argument helper look up the place names by reverse geocoding.
        /// </summary>
        public async void UpdateForecast(bool forceUpdate, double latitude, double longitude, bool locationUpdate = false)
        {
            var forecast = _cache.GetForecast(latitude, longitude);
            if (forceUpdate || forecast == null || forecast.DateTime < DateTime.Now.AddMinutes(Settings.ForecastUpdateInterval).ToUniversalTime())
            {
                var result = await UpdateForecastCache(latitude, longitude);
                MessagingCenter.Send(this, "ForecastUpdate", result);
                if (locationUpdate)
                    MessagingCenter.Send(this, "LocationUpdate", result);
            }
            else
            {
                MessagingCenter.Send(this, "ForecastUpdate", true);
            }
        }

        /// <summary>
        /// Same decision as the coordinate overload, but the caller's place names are passed
        /// straight through, so no geocoding takes place.
        /// </summary>
        public async void UpdateForecast(bool forceUpdate, double latitude, double longitude, string name, string adminName, string countryCode, bool locationUpdate = false)
        {
            var forecast = _cache.GetForecast(latitude, longitude);
            if (forceUpdate || forecast == null ||
                forecast.DateTime < DateTime.Now.AddMinutes(Settings.ForecastUpdateInterval).ToUniversalTime())
            {
                var result = await UpdateForecastCache(latitude, longitude, name, adminName, countryCode);
                MessagingCenter.Send(this, "ForecastUpdate", result);
                if (locationUpdate)
                    MessagingCenter.Send(this, "LocationUpdate", result);
            }
            else
            {
                MessagingCenter.Send(this, "ForecastUpdate", true);
            }
        }

        /// <summary>
        /// Fetches directly from the service, bypassing both the cache and the reachability check,
        /// and wraps the forecast under the widget id, e.g. id 7 gives a dictionary with one entry
        /// for key 7; a null forecast or any exception yields null.
        /// </summary>
        public async Task<Dictionary<int, Forecast>> GetWidgetForecast(double latitude, double longitude, string name, string adminName, string countryCode, int widgetId)
        {
            try
            {
                var forecast = await _welvaZoService.Forecast(latitude, longitude, name, adminName, countryCode);
                return forecast != null ? new Dictionary<int, Forecast> { { widgetId, forecast } } : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves the device location in order: location permission, then the last known
        /// position, then an optional reverse geocode for place names. If permission is not granted
        /// or no position is known, the Settings default coordinates and names are used instead.
        /// </summary>
        private async Task<bool> UpdateForecastCache()
        {
            var status = await Helper.CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
            if (status == PermissionStatus.Granted)
            {
                var location = await Helper.GetLastKnownLocationFromPhone();
                if (location != null)
                {
                    Placemark placemark = null;
                    try
                    {
                        // Geocoding is attempted only with internet access, and its errors are
                        // swallowed, so a missing place name never blocks the forecast request.
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            var placemarks = await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude);
                            placemark = placemarks?.FirstOrDefault();
                        }
                    }
                    catch
                    {
                        // ignored
                    }

                    // The first placemark supplies the locality, admin area and country code;
                    // without one, the forecast is requested for the bare coordinates.
                    return placemark != null
                        ? await UpdateForecastCache(location.Latitude, location.Longitude,
                            placemark.Locality, placemark.AdminArea, placemark.CountryCode)
                        : await UpdateForecastCache(location.Latitude, location.Longitude, null, null, null);
                }
            }
            // Reached when permission was not granted or the phone returned no location.
            return await UpdateForecastCache(Settings.DefaultLatitude, Settings.DefaultLongitude, Settings.DefaultCity, Settings.DefaultAdminArea, Settings.DefaultCountyCode);
        }

        /// <summary>
        /// Reverse geocodes the given coordinates to obtain place names, filling in a country code
        /// from the country name when the placemark lacks one.
        /// </summary>
        private async Task<bool> UpdateForecastCache(double latitude, double longitude)
        {
            Placemark placemark = null;
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    var placemarks = await Geocoding.GetPlacemarksAsync(latitude, longitude);
                    placemark = placemarks?.FirstOrDefault();
                }
            }
            catch
            {
                // ignored
            }
            if (placemark != null)
            {
                // Only a null code is replaced: "Deutschland" becomes "DE", "Österreich" becomes
                // "AT", "Schweiz" or "Suisse" becomes "CH", and any other name becomes an empty
                // string. Once a placemark exists, the code passed on is therefore never null.
                if (placemark.CountryCode == null)
                {
                    switch (placemark.CountryName)
                    {
                        case "Deutschland":
                            placemark.CountryCode = "DE";
                            break;
                        case "Österreich":
                            placemark.CountryCode = "AT";
                            break;
                        case "Schweiz":
                        case "Suisse":
                            placemark.CountryCode = "CH";
                            break;
                        default:
                            placemark.CountryCode = string.Empty;
                            break;
                    }
                }
                return await UpdateForecastCache(latitude, longitude, placemark.Locality, placemark.AdminArea, placemark.CountryCode);
            }

            // Without a placemark, the forecast is requested with null names.
            return await UpdateForecastCache(latitude, longitude, null, null, null);
        }

        /// <summary>
        /// Shared end point of every forecast refresh. It returns true both when a forecast was
        /// saved and when the service was unreachable or returned null, leaving the cache
        /// untouched; so true means no error occurred, not that the data changed. Only an exception
        /// gives false.
        /// </summary>
        private async Task<bool> UpdateForecastCache(double latitude, double longitude, string name, string adminName, string countryCode)
        {
            try
            {
                if (_welvaZoService.IsReachable())
                {
                    var forecast = await _welvaZoService.Forecast(latitude, longitude, name, adminName, countryCode);
                    if (forecast != null)
                    {
                        // A null CountryCode is stored as an empty string, matching what the
                        // geocoding path does for unknown countries.
                        if (forecast.CountryCode == null)
                        {
                            forecast.CountryCode = string.Empty;
                        }
                        // The entry is keyed by the requested coordinates, which is how the
                        // coordinate overloads find it again.
                        _cache.SaveForecast(forecast, latitude, longitude);
                    }
                    return true;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Forecast-Model

        /// <summary>
        /// Refreshes first when forced, when nothing is cached or when the entry is stale. The
        /// cache is re-read only if the refresh reported success, so the result can still be the
        /// old list or null.
        /// </summary>
        public async Task<List<WeatherModelType>> GetWeatherModelTypes(bool forceUpdate = false)
        {
            var cached = _cache.GetWeatherModelTypes();
            if (forceUpdate || cached?.Value == null || cached.DateTime < DateTime.Now.AddMinutes(Settings.WeatherModelTypesUpdateInterval).ToUniversalTime())
                if (await UpdateWeatherModelTypes())
                    cached = _cache.GetWeatherModelTypes();

            return cached?.Value;
        }

        /// <summary>
        /// Overwrites the cached list with the caller's list, for example after ShowGraph flags
        /// were changed; a save exception gives false.
        /// </summary>
        public bool UpdateWeatherModelTypes(List<WeatherModelType> models)
        {
            try
            {
                _cache.SaveWeatherModelTypes(models);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public CacheData<XlForecast> GetXlForecast()
        {
            return _cache.GetXlForecast();
        }

        /// <summary>
        /// The XL forecast follows the location of the cached main forecast. Without a cached
        /// forecast, it sends false and fetches nothing.
        /// </summary>
        public async void UpdateXlForecast(bool forceUpdate)
        {
            try
            {
                var forecast = _cache.GetForecast();
                var xlData = _cache.GetXlForecast();
                if (forecast?.Value != null)
                {
                    // A GeoId mismatch forces a refresh regardless of age, e.g. a forecast with
                    // GeoId 12 and XL data with GeoId 9. With no XL data cached, the xlData ==
                    // null test on the next line triggers the refresh instead.
                    forceUpdate = forceUpdate || (xlData?.Value != null && forecast.Value.GeoId != xlData.Value.GeoId);
                    if (forceUpdate || xlData == null || xlData.DateTime < DateTime.Now.AddMinutes(Settings.XlForecastUpdateInterval).ToUniversalTime())
                    {
                        var result = await UpdateXlForecastCache(forecast.Value.Latitude, forecast.Value.Longitude);
                        MessagingCenter.Send(this, "XlForecastUpdate", result);
                    }
                    else
                    {
                        MessagingCenter.Send(this, "XlForecastUpdate", true);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, "XlForecastUpdate", false);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, "XlForecastUpdate", false);
            }
        }

        /// <summary>
        /// Same contract as the forecast helper: true when saved, unreachable or null, and false
        /// only on an exception.
        /// </summary>
        private async Task<bool> UpdateXlForecastCache(double latitude, double longitude)
        {
            try
            {
                if (_welvaZoService.IsReachable())
                {
                    // The WelvaZo setting chooses between the full and the free XL forecast
                    // endpoint.
                    var xlForecast = await (_settings.WelvaZo ? _welvaZoService.XlForecast(latitude, longitude) : _welvaZoService.XlForecastFree(latitude, longitude));
                    if (xlForecast != null)
                        _cache.SaveXlForecast(xlForecast, latitude, longitude);

                    return true;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the cached model types with the service list while carrying over the user's
        /// graph choices. A new list item gets ShowGraph set to true only when a cached type with
        /// the same Type had it true; every other item keeps the value sent by the service. On the
        /// first load, with nothing cached, every item is shown.
        /// </summary>
        private async Task<bool> UpdateWeatherModelTypes()
        {
            try
            {
                if (_welvaZoService.IsReachable())
                {
                    var models = await _welvaZoService.WeatherModelTypes();
                    if (models != null)
                    {
                        var cached = _cache.GetWeatherModelTypes();
                        if (cached?.Value != null)
                        {
                            // This query is deferred, so it is evaluated again against the cached
                            // list for each item checked in the loop below.
                            var showing = cached.Value.Where(m => m.ShowGraph).Select(m => m.Type);
                            foreach (var item in models.Where(m => showing.Contains(m.Type)))
                            {
                                // The example cached A shown, B hidden, and new A, B, C gives A
                                // true, while B and C keep their service values.
                                item.ShowGraph = true;
                            }
                        }
                        else
                        {
                            foreach (var item in models)
                            {
                                item.ShowGraph = true;
                            }
                        }
                        _cache.SaveWeatherModelTypes(models);
                    }

                    return true;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region WeatherStations

        /// <summary>
        /// Returns the cached stations without refreshing.
        /// </summary>
        public CacheData<WeatherStations> GetWeatherStations()
        {
            return _cache.GetWeatherStations();
        }

        /// <summary>
        /// Follows the same pattern as the XL forecast: it needs a cached forecast, forces a
        /// refresh on a GeoId mismatch, and uses the forecast update interval for staleness.
        /// </summary>
        public async void UpdateWeatherStations(bool forceUpdate)
        {
            try
            {
                var forecast = _cache.GetForecast();
                var weatherStations = _cache.GetWeatherStations();
                if (forecast?.Value != null)
                {
                    forceUpdate = forceUpdate || (weatherStations?.Value != null && forecast.Value.GeoId != weatherStations.Value.GeoId);
                    if (forceUpdate || weatherStations == null || weatherStations.DateTime < DateTime.Now.AddMinutes(Settings.ForecastUpdateInterval).ToUniversalTime())
                    {
                        var result = await UpdateWeatherStationCache(forecast.Value.Latitude, forecast.Value.Longitude);
                        MessagingCenter.Send(this, "WeatherStationUpdate", result);
                    }
                    else
                    {
                        MessagingCenter.Send(this, "WeatherStationUpdate", true);
                    }
                }
                else
                {
                    MessagingCenter.Send(this, "WeatherStationUpdate", false);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, "WeatherStationUpdate", false);
            }
        }

        /// <summary>
        /// Same contract as the other helpers: unreachable or null still counts as success.
        /// </summary>
        private async Task<bool> UpdateWeatherStationCache(double latitude, double longitude)
        {
            try
            {
                if (_welvaZoService.IsReachable())
                {

                    var stations = await _welvaZoService.WeatherStations(latitude, longitude); //ohne geoid
                    if (stations != null)
                        _cache.SaveWeatherStations(stations, latitude, longitude);

                    return true;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Maps

        /// <summary>
        /// Map types are cached separately for each country code.
        /// </summary>
        public CacheData<List<MapType>> GetMapTypes(CountryCode countryCode)
        {
            return _cache.GetMapTypes(countryCode);
        }

        /// <summary>
        /// Same staleness pattern, per country; this method has no catch block, while the helper
        /// catches its own exceptions.
        /// </summary>
        public async void UpdateMapTypes(CountryCode countryCode, bool forceUpdate)
        {
            var mapTypes = _cache.GetMapTypes(countryCode);
            if (forceUpdate || mapTypes == null || mapTypes.DateTime < DateTime.Now.AddMinutes(Settings.MapsUpdateInterval).ToUniversalTime())
            {
                var result = await UpdateMapsCache(countryCode);
                MessagingCenter.Send(this, "MapTypesUpdate", result);
            }
            else
            {
                MessagingCenter.Send(this, "MapTypesUpdate", true);
            }
        }

        /// <summary>
        /// Map data bypasses the cache entirely, and the service result is forwarded unchanged as
        /// the "MapDataUpdate" payload.
        /// </summary>
        public async void WeatherMapData(FENRATRA.Weather.Models.MapType id)
        {
            var result = await _welvaZoService.WeatherMapData(id);
            MessagingCenter.Send(this, "MapDataUpdate", result);
        }

        /// <summary>
        /// Unlike the forecast helpers, this one does not call IsReachable, so an unreachable
        /// service shows up only as an exception, which gives false.
        /// </summary>
        private async Task<bool> UpdateMapsCache(CountryCode countryCode)
        {
            try
            {
                var models = await _welvaZoService.WeatherMapTypes(countryCode);
                if (models != null)
                    _cache.SaveMapTypes(models, countryCode);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region StormWarnings
        /// <summary>
        /// Same refresh-then-read pattern as the weather model types, with its own update interval.
        /// </summary>
        public async Task<List<StormWarningType>> GetStormWarningTypes(bool forceUpdate = false)
        {
            var cached = _cache.GetStormWarningTypes();
            if (forceUpdate || cached?.Value == null || cached.DateTime < DateTime.Now.AddMinutes(Settings.StormWarningTypesUpdateInterval).ToUniversalTime())
                if (await UpdateStormWarningTypes())
                    cached = _cache.GetStormWarningTypes();
            return cached?.Value;
        }

        public CacheData<List<LocationStormWarningConfig>> GetStormWarningConfig()
        {
            return _cache.GetStormWarningConfig();
        }

        /// <summary>
        /// Finds the first non-null config whose Id equals locationId; it returns null when nothing
        /// is cached or nothing matches.
        /// </summary>
        public LocationStormWarningConfig GetStormWarningConfig(int locationId)
        {
            return _cache.GetStormWarningConfig()?.Value?.FirstOrDefault(wc => wc != null && wc.Id == locationId);
        }

        public bool SaveStormWarningConfig(List<LocationStormWarningConfig> config)
        {
            return _cache.SaveStormWarningConfig(config);
        }

        /// <summary>
        /// Inserts or replaces one location config by Id. After a successful save, it starts a
        /// forced storm warning refresh. A failed save returns false without refreshing.
        /// </summary>
        public bool SaveStormWarningConfig(LocationStormWarningConfig config)
        {
            var warningConfig = _cache.GetStormWarningConfig()?.Value ?? new List<LocationStormWarningConfig>();
            var existing = warningConfig.FirstOrDefault(wc => wc != null && wc.Id == config.Id);
            if (existing == null)
            {
                warningConfig.Add(config);
            }
            else
            {
                // Replacing at the same index keeps the list order stable.
                warningConfig[warningConfig.IndexOf(existing)] = config;
            }

            if (_cache.SaveStormWarningConfig(warningConfig))
            {
                // UpdateStormWarnings is async void, so this method returns before the warnings
                // are fetched; the outcome arrives as "StormWarningsUpdate".
                UpdateStormWarnings(true);
                return true;
            }
            return false;
        }

        public CacheData<List<StormWarnings>> GetStormWarnings()
        {
            return _cache.GetStormWarnings();
        }

        /// <summary>
        /// Same staleness pattern as the forecast, with the storm warnings interval.
        /// </summary>
        public async void UpdateStormWarnings(bool forceUpdate)
        {
            try
            {
                var stormWarnings = _cache.GetStormWarnings();
                if (forceUpdate || stormWarnings == null || stormWarnings.DateTime < DateTime.Now.AddMinutes(Settings.StormWarningsUpdateInterval).ToUniversalTime())
                {
                    var result = await UpdateStormWarnings();
                    MessagingCenter.Send(this, "StormWarningsUpdate", result);
                }
                else
                {
                    // When the cache is still fresh, the message carries true, as in the other
                    // update methods.
                    MessagingCenter.Send(this, "StormWarningsUpdate", true);
                }
            }
            catch (Exception)
            {
                MessagingCenter.Send(this, "StormWarningsUpdate", false);
            }
        }

        /// <summary>
        /// Awaitable forced refresh that sends the same message and also returns the flag.
        /// </summary>
        public async Task<bool> ForceUpdateStormWarnings()
        {
            var result = await UpdateStormWarnings();
            MessagingCenter.Send(this, "StormWarningsUpdate", result);
            return result;
        }

        /// <summary>
        /// Rebuilds the whole warning list from scratch, one request per location with warnings
        /// enabled. The save then replaces the previous list, including with an empty one, which
        /// clears old warnings. When the service is unreachable, nothing is saved and the result is
        /// still true.
        /// </summary>
        private async Task<bool> UpdateStormWarnings()
        {
            try
            {
                if (_welvaZoService.IsReachable())
                {
                    var stormWarnings = new List<StormWarnings>();
                    var warningConfigs = _cache.GetStormWarningConfig();
                    if (warningConfigs?.Value != null)
                    {
                        // Null configs, disabled locations and locations without a type list are
                        // skipped before any request.
                        foreach (var locationConfig in warningConfigs.Value.Where(wc => wc != null && wc.WarningsEnabled && wc.WarningConfig != null))
                        {
                            var stormWarning = new StormWarnings
                            {
                                Longitude = locationConfig.Longitude,
                                Latitude = locationConfig.Latitude,
                                CountryCode = locationConfig.CountryCode,
                                AdminName = locationConfig.AdminName,
                                Name = locationConfig.Name,
                                PostalCode = locationConfig.PostalCode
                            };

                            // Abfrage, ob Konfiguration zu diesem Ort mehr als Ausgeschaltet
                            var types = locationConfig.WarningConfig.Where(c => c != null && c.Enabled).Select(c => c.Type.Type).ToList();

                            // A location with no enabled type triggers no request and ends up
                            // dropped below.
                            if (types.Any())
                            {
                                var warnings = await _welvaZoService.StormWarnings(locationConfig.Latitude, locationConfig.Longitude);
                                if (warnings?.Warnings != null && warnings.Warnings.Any())
                                {
                                    // Only warnings whose type is enabled for this location are
                                    // kept, e.g. enabled types wind and frost with service
                                    // warnings wind and rain keep only wind.
                                    var matchingWarnings = warnings.Warnings.Where(w => w != null && types.Contains(w.Type.Type)).ToList();
                                    var resources = FreshIOC.Container.Resolve<IResources>();

                                    if (matchingWarnings.Any())
                                    {
                                        foreach (StormWarning warning in matchingWarnings)
                                        {
                                            // Each kept warning is stamped with the configured
                                            // location's names and codes, so it can be shown
                                            // without looking up its config again.
                                            warning.CountryCode = locationConfig.CountryCode;
                                            warning.PostalCode = locationConfig.PostalCode;
                                            warning.Name = locationConfig.Name;
                                            warning.AdminName = locationConfig.AdminName;
                                        }
                                    }
                                    stormWarning.Warnings = matchingWarnings;
                                }
                            }
                            // Locations with no matching warning are left out of the saved list.
                            if (stormWarning.Warnings != null && stormWarning.Warnings.Any())
                                stormWarnings.Add(stormWarning);
                        }
                    }

                    _cache.SaveStormWarnings(stormWarnings);

                    return true;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Thin wrapper over the cache helper.
        /// </summary>
        private async Task<bool> UpdateStormWarningTypes()
        {
            return await UpdateStormWarningTypesCache();
        }

        /// <summary>
        /// There is no reachability check here; a null response counts as success and leaves the
        /// cache as it is.
        /// </summary>
        private async Task<bool> UpdateStormWarningTypesCache()
        {
            try
            {
                var stormWarningTypes = await _welvaZoService.StormWarningTypes();
                if (stormWarningTypes != null)
                {
                    _cache.SaveStormWarningTypes(stormWarningTypes);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Search results go straight from the service into the "GeoSearchResult" message without
        /// caching.
        /// </summary>
        public async void GeoSearch(string searchString)
        {
            var results = await _welvaZoService.GeoSearch(searchString);
            MessagingCenter.Send(this, "GeoSearchResult", results);
        }

        #region Favorites

        public CacheData<List<WeatherLocation>> GetFavorites()
        {
            return _cache.GetFavorites();
        }
        /// <summary>
        /// When requested, the message is sent whatever the cache returned.
        /// </summary>
        public bool AddFavorite(WeatherLocation favorite, bool sendMessage = true)
        {
            var result = _cache.AddFavorite(favorite);
            if (sendMessage)
                MessagingCenter.Send(this, "FavoritesUpdate");

            return result;
        }

        /// <summary>
        /// The storm config is deleted by locationGeoId first, and the favorite by locationId.
        /// Because of &amp;&amp;, a failed config deletion leaves the favorite in place. After a
        /// successful deletion with push enabled, the current token is registered again so the
        /// server receives the reduced location list; that call is not awaited.
        /// </summary>
        public bool DeleteFavorite(int locationId, int locationGeoId, bool message = true)
        {
            var success = _cache.DeleteStormWarningConfig(locationGeoId) && _cache.DeleteFavorite(locationId);
            if (success && _settings.PushEnabled)
            {
                if (!string.IsNullOrEmpty(CrossPushNotification.Current?.Token))
                    RegisterPush(CrossPushNotification.Current.Token);
            }
            if (message)
                MessagingCenter.Send(this, "FavoritesUpdate");

            return success;
        }
        #endregion

        #region AppContentPages

        public CacheData<List<AppContentPage>> GetAppContentPages()
        {
            return _cache.GetAppContentPages();
        }

        /// <summary>
        /// Always fetches, ignoring staleness, and returns the pages only when the result reports
        /// success, otherwise null.
        /// </summary>
        public async Task<List<AppContentPage>> GetUpdatedAppContentPages()
        {
            var result = await UpdateAppContentPagesCache();
            if (result != null && result.Result)
            {
                return result.Value;
            }
            return null;
        }

        /// <summary>
        /// Unlike the other update methods, the message payload is a ServiceResult rather than a
        /// bool; a fresh cache is wrapped around the cached pages.
        /// </summary>
        public async void UpdateAppContentPages(bool forceUpdate)
        {
            var appPages = _cache.GetAppContentPages();
            if (forceUpdate || appPages == null || (appPages.DateTime < DateTime.Now.AddMinutes(Settings.ContentPagesUpdateInterval).ToUniversalTime()))
            {
                var result = await UpdateAppContentPagesCache();
                MessagingCenter.Send(this, "AppContentPagesUpdate", result);
            }
            else
            {
                MessagingCenter.Send(this, "AppContentPagesUpdate", new ServiceResult<List<AppContentPage>>(appPages.Value));
            }
        }

        #endregion

        #region User
        public CacheData<User> GetUser()
        {
            return _cache.GetUser();
        }
        #endregion

        #region SupportRequest

        /// <summary>
        /// Send support request
        /// </summary>
        public async Task<bool> PostSupportRequest(SupportData data)
        {
            return await _welvaZoService.PostSupportRequest(data);
        }
        #endregion

        #region Push

        /// <summary>
        /// Sends the current list of locations with enabled warnings to the service under this
        /// device id.
        /// </summary>
        public async Task<bool> RegisterPush(string deviceId)
        {
            return await UpdateChannelData(deviceId, true);
        }

        /// <summary>
        /// Sends an empty location list with register set to false.
        /// </summary>
        public async Task<bool> UnRegisterPush(string deviceId)
        {
            return await UpdateChannelData(deviceId, false);
        }

        /// <summary>
        /// Rejects a blank device id before any request. When registering, it builds one
        /// PushLocation for each config that has warnings enabled and at least one enabled type.
        /// The display name is "Name (AdminName)", e.g. "Bern (BE)". The service's answer is
        /// returned as is, and exceptions give false.
        /// </summary>
        private async Task<bool> UpdateChannelData(string deviceId, bool register)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(deviceId))
                {
                    return false;
                }
                var list = new List<PushLocation>();
                if (register)
                {
                    // Goes through the public getter, so it reads the configs currently in the
                    // cache.
                    var configs = GetStormWarningConfig();
                    if (configs?.Value != null)
                    {
                        foreach (LocationStormWarningConfig locationConfig in configs.Value)
                        {
                            if (locationConfig.WarningsEnabled && locationConfig.WarningConfig != null && locationConfig.WarningConfig.Any())
                            {
                                // Abfrage, ob Konfiguration zu diesem Ort mehr als Ausgeschaltet
                                var types = locationConfig.WarningConfig.Where(wc => wc.Enabled).Select(wc => wc.Type.Type).ToList();

                                if (types.Any())
                                {
                                    list.Add(new PushLocation
                                    {
                                        ListOfStormTypes = types,
                                        LocationId = locationConfig.Id.ToString(),
                                        LocationLat = locationConfig.Latitude,
                                        LocationLong = locationConfig.Longitude,
                                        LocationName = locationConfig.Name + " (" + locationConfig.AdminName + ")"
                                    });
                                }
                            }
                        }
                    }
                }

                return await _welvaZoService.UpdateChannelData(deviceId, register, list);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Apps
        public CacheData<List<Models.App>> GetAppList()
        {
            return _cache.GetAppList();
        }

        /// <summary>
        /// Same staleness pattern, with the app list interval.
        /// </summary>
        public async void UpdateAppList(bool forceUpdate)
        {
            var apps = _cache.GetAppList();
            if (forceUpdate || apps == null || apps.DateTime < DateTime.Now.AddMinutes(Settings.AppUpdateInterval).ToUniversalTime())
            {
                var result = await UpdateAppListCache();
                MessagingCenter.Send(this, "AppsUpdate", result);
            }
            else
            {
                MessagingCenter.Send(this, "AppsUpdate", true);
            }
        }

        /// <summary>
        /// There is no reachability check; a null list counts as success and leaves the cache
        /// unchanged.
        /// </summary>
        private async Task<bool> UpdateAppListCache()
        {
            try
            {
                var appList = await _welvaZoService.GetApps();
                if (appList != null)
                    _cache.SaveAppList(appList);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region TermsAndConditions
        public CacheData<List<Terms>> GetTermsAndConditions()
        {
            return _cache.GetTermsAndConditions();
        }

        /// <summary>
        /// Same staleness pattern, with the terms interval.
        /// </summary>
        public async void UpdateTermsAndConditions(bool forceUpdate)
        {
            var terms = _cache.GetTermsAndConditions();
            if (forceUpdate || terms == null || terms.DateTime < DateTime.Now.AddMinutes(Settings.TermsAndConditionsUpdateInterval).ToUniversalTime())
            {
                var result = await UpdateTermsAndConditionsCache();
                MessagingCenter.Send(this, "TermsAndConditionsUpdate", result);
            }
            else
            {
                MessagingCenter.Send(this, "TermsAndConditionsUpdate", true);
            }
        }

        /// <summary>
        /// Unlike the other helpers, a null list counts as failure. Success also sets the
        /// TermsAndConditions settings flag, and this happens only after the save.
        /// </summary>
        private async Task<bool> UpdateTermsAndConditionsCache()
        {
            try
            {
                var termsList = await _welvaZoService.GetTermsAndConditions();
                if (termsList != null)
                {
                    _cache.SaveTermsAndConditions(termsList);
                    _settings.TermsAndConditions = true;
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region General

        /// <summary>
        /// Passes the caller's cache date through to the cache unchanged; when omitted, it is
        /// default(DateTime).
        /// </summary>
        public async Task<CacheData<byte[]>> GetImage(string imageId, string url, DateTime cacheDate = default)
        {
            // The image is requested with the caller's cache date.
            return await _cache.GetImageData(imageId, url, cacheDate);
        }

        /// <summary>
        /// Reports success as soon as the service returns pages. Saving them and setting the
        /// AppContentPages flag happen on a task that is started but not awaited, so the cache may
        /// still hold the old pages when this method returns.
        /// </summary>
        private async Task<ServiceResult<List<AppContentPage>>> UpdateAppContentPagesCache()
        {
            try
            {
                var appPages = await _welvaZoService.GetAppContentPages();
                if (appPages != null)
                {
                    // The save runs on a separate task, outside the try block's reach.
                    new Task(() =>
                    {
                        _cache.SaveAppContentPages(appPages);
                        _settings.AppContentPages = true;
                    }).Start();
                    return new ServiceResult<List<AppContentPage>>(appPages, true);
                }
                return new ServiceResult<List<AppContentPage>>(null, false);
            }
            catch (Exception)
            {
                return new ServiceResult<List<AppContentPage>>(null, false);
            }
        }

        #endregion
    }
}
