using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Classes
{
    /// <summary>
    /// Service class that implements Http requests
    /// </summary>
    public abstract class Service
    {
        /// <summary>
        /// Shared by every Service subclass; the first constructor call creates it.
        /// </summary>
        static HttpClient _httpClient;
        /// <summary>
        /// Used whenever a caller passes no timeout.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(100);
        /// <summary>
        /// Checks, if the Internet connection is reachable
        /// </summary>
        public abstract bool IsReachable();

        /// <summary>
        /// Instantiates a Service object
        /// </summary>
        protected Service()
        {
            // HttpClient cancels any request after 300 s on its own, so a per-request timeout
            // longer than that still ends at 300 s.
            _httpClient ??= new HttpClient { Timeout = TimeSpan.FromSeconds(300) };
        }

        /// <summary>
        /// Gets data from a service
        /// </summary>
        /// <param name="dataUrl">Url to the service function</param>
        /// <param name="timeout">Timeout for this http request</param>
        /// <typeparam name="T">The type of the model to be returned</typeparam>
        /// <returns>Deserialized data of the service content</returns>
        protected async Task<T> GetFromService<T>(string dataUrl, TimeSpan? timeout = null)
        {
            // When offline, callers get default(T), e.g. null, not an exception, so it looks the
            // same as an empty result.
            if (!IsReachable())
                return default;

            // Plain concatenation: dataUrl must bring its own separator and query string.
            string completeUrl = Settings.WelvaZoServiceUrl + dataUrl;
            return await HttpClientHelper.Get<T>(_httpClient, completeUrl, timeout ?? Timeout,
                Settings.WelvaZoServiceUser, Settings.WelvaZoServicePassword);
        }

        protected async Task<T> PostFromService<T>(string dataUrl, object dataContent, TimeSpan? timeout = null)
        {
            if (!IsReachable())
                return default;

            string completeUrl = Settings.WelvaZoServiceUrl + dataUrl;
            return await HttpClientHelper.Post<T>(_httpClient, completeUrl, dataContent, timeout ?? Timeout,
                Settings.WelvaZoServiceUser, Settings.WelvaZoServicePassword);
        }
    }
}
