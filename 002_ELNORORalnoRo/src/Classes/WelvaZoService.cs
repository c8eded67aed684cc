/*
 * Wraps a weather backend: each method builds a relative URL and hands it to the inherited
 * GetFromService or PostFromService, which do the HTTP work. Every request catches any exception
 * and returns null, or false for bool results, so callers must test for null or false instead of
 * catching. ISettings is resolved from the FreshIOC container on each call, so a change to WelvaZo
 * affects the next request. The device and app details captured in the constructor are sent only
 * with the login request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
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
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Map = ELNORO.RalnoRo.Models.Maps.Map;
using StormWarningType = ELNORO.RalnoRo.Models.StormWarning.StormWarningType;

namespace ELNORO.RalnoRo.Classes
{
    public class WelvaZoService : Service, IWelvaZoService
    {
        private readonly string _device;
        private readonly string _operatingSystem;
        private readonly string _appType;

        public static DateTime LastTokenCall;
        private readonly string _appVersion;

        /// <summary>
        /// These values are read once per instance and are later copied into the LoginStats sent by
        /// GetUserAndToken.
        /// </summary>
        public WelvaZoService()
        {
            // Joins the platform and its version with a space, giving a value shaped like
            // "<platform> <version>".
            _operatingSystem = $"{DeviceInfo.Platform} {DeviceInfo.Version}";
            _appVersion = AppInfo.VersionString;
            _appType = "RalnoRo";
            _device = DeviceInfo.Model;
        }

        /// <summary>
        /// Only full internet access counts as reachable, so local or constrained access yields
        /// false. Any exception thrown while reading connectivity is also treated as unreachable.
        /// </summary>
        public override bool IsReachable()
        {
            try
            {
                return Connectivity.NetworkAccess == NetworkAccess.Internet;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The text parameters are form-encoded, so "Bad Tölz" is sent as "Bad+T%C3%B6lz". The
        /// settings lookup and the URL are built before the try block, so failures there reach the
        /// caller instead of producing null.
        /// </summary>
        public async Task<Forecast> Forecast(double latitude, double longitude, string name, string adminName, string countryCode)
        {
            var settings = FreshIOC.Container.Resolve<ISettings>();
            // Coordinates use the invariant culture so a German locale does not write "48,1" and
            // break the query string. The WelvaZo setting selects the endpoint: "Forecast" when
            // set, otherwise "FuzzyForecast".
            string url = $"WeatherV4/{(settings.WelvaZo ? "Forecast" : "FuzzyForecast")}/?latitude={latitude.ToString(CultureInfo.InvariantCulture)}&longitude={longitude.ToString(CultureInfo.InvariantCulture)}&name={WebUtility.UrlEncode(name)}&adminName={WebUtility.UrlEncode(adminName)}&countryCode={WebUtility.UrlEncode(countryCode)}";
            try
            {
                // Network, HTTP or deserialization failures all surface here as a null forecast.
                return await GetFromService<Forecast>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<WeatherModel>> XlForecast(double latitude, double longitude)
        {
            var url = $"WeatherV4/XlForecast/?latitude={latitude.ToString(CultureInfo.InvariantCulture)}&longitude={longitude.ToString(CultureInfo.InvariantCulture)}";
            try
            {
                return await GetFromService<List<WeatherModel>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the same query as XlForecast and differs only in the endpoint path.
        /// </summary>
        public async Task<List<WeatherModel>> XlForecastFree(double latitude, double longitude)
        {
            var url = $"WeatherV4/XlForecastFree/?latitude={latitude.ToString(CultureInfo.InvariantCulture)}&longitude={longitude.ToString(CultureInfo.InvariantCulture)}";
            try
            {
                return await GetFromService<List<WeatherModel>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<WeatherModelType>> WeatherModelTypes()
        {
            var url = $"WeatherV4/WeatherModelTypes/";
            try
            {
                return await GetFromService<List<WeatherModelType>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The search text goes into the path rather than the query, escaped with
        /// Uri.EscapeDataString, so a space becomes %20 and "/" becomes %2F instead of splitting
        /// the path. Because this runs before the try block, a null searchString throws
        /// ArgumentNullException to the caller.
        /// </summary>
        public async Task<List<WeatherLocation>> GeoSearch(string searchString)
        {
            string url = $"WeatherV4/GeoSearch/{Uri.EscapeDataString(searchString)}";
            try
            {
                return await GetFromService<List<WeatherLocation>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<Models.Maps.MapType>> WeatherMapTypes(CountryCode countryCode)
        {
            // The enum is written by its member name; radarZoom is always sent as true.
            string url = $"WeatherV4/WeatherMapTypes/?countryCode={countryCode}&radarZoom=true";
            try
            {
                return await GetFromService<List<Models.Maps.MapType>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<Map> WeatherMapData(FENRATRA.Weather.Models.MapType id)
        {
            // The enum id is placed in the path by its name, or by its number if the value is not
            // a defined member.
            string url = $"WeatherV4/WeatherMapData/{id}";
            try
            {
                return await GetFromService<Map>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<StormWarningType>> StormWarningTypes()
        {
            var url = $"WeatherV4/StormWarningTypes/";
            try
            {
                return await GetFromService<List<StormWarningType>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<StormWarnings> StormWarnings(double latitude, double longitude)
        {
            var settings = FreshIOC.Container.Resolve<ISettings>();
            // WelvaZo is interpolated as "True" or "False" through bool.ToString.
            var url = $"WeatherV4/StormWarnings/?latitude={latitude.ToString(CultureInfo.InvariantCulture)}&longitude={longitude.ToString(CultureInfo.InvariantCulture)}&welvaZo={settings.WelvaZo}";

            try
            {
                return await GetFromService<StormWarnings>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<Station>> WeatherStations(double latitude, double longitude)
        {
            var url = $"WeatherV4/WeatherStations/?latitude={latitude.ToString(CultureInfo.InvariantCulture)}&longitude={longitude.ToString(CultureInfo.InvariantCulture)}";

            try
            {
                return await GetFromService<List<Station>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Credentials travel in the POST body together with the device statistics, not in the URL.
        /// Any exception ends in null, the same result as an unusable response.
        /// </summary>
        public async Task<UserAndToken> GetUserAndToken(string user, string pw)
        {
            string url = $"User/UserAndToken/";
            try
            {
                var login = new Models.Login() { CardNum = user, Password = pw, LoginStats = new LoginStats() { AppType = _appType, AppVersion = _appVersion, Device = _device, OperatingSystem = _operatingSystem } };
                return await PostFromService<UserAndToken>(url, login);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A false result means either that the server answered false or that the request threw.
        /// </summary>
        public async Task<bool> PostSupportRequest(SupportData data)
        {
            string url = $"Support/Request/";

            try
            {
                return await PostFromService<bool>(url, data);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<List<Models.App>> GetApps()
        {
            string url = "App/AgrarWetterApps/";
            try
            {
                return await GetFromService<List<Models.App>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<Terms>> GetTermsAndConditions()
        {
            var settings = FreshIOC.Container.Resolve<ISettings>();
            // The null-conditional makes welvaZo empty when no settings are registered, instead of
            // throwing before the request is sent.
            string url = string.Format("Legal/AgrarWetterTermsAndConditions/?welvaZo={0}", settings?.WelvaZo);
            try
            {
                return await GetFromService<List<Terms>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Picks the push endpoint from the platform and the register flag. On any platform other
        /// than Android or iOS the method stays empty, so the path becomes "Push//?deviceId=...".
        /// </summary>
        public async Task<bool> UpdateChannelData(string deviceId, bool register, List<PushLocation> locations)
        {
            string method = string.Empty;
            if (Device.RuntimePlatform == Device.Android)
                method = register ? "RegWeatherPushAndroid" : "UnRegWeatherPushAndroid";
            else if (Device.RuntimePlatform == Device.iOS)
                method = register ? "RegWeatherPushApple" : "UnRegWeatherPushApple";

            var url = $"Push/{method}/?deviceId={WebUtility.UrlEncode(deviceId)}";
            try
            {
                // The location list is posted as the request body, and any exception is reported
                // as false.
                return await PostFromService<bool>(url, locations);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<List<AppContentPage>> GetAppContentPages()
        {
            string url = "App/AppPages/AgrarWetter";
            try
            {
                return await GetFromService<List<AppContentPage>>(url);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
