/*
 * Sends HTTP requests and turns the JSON reply into T. The two Post overloads send either a JSON
 * body or form fields, and Get sends no body. All three add optional Basic or Bearer authorization
 * and cancel after the given timeout or 100 seconds. They return default when the token header
 * cannot be added or the status code is not a success. Exceptions from sending, timeout and
 * deserialization are not caught here.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ELNORO.RalnoRo.Classes
{
    public static class HttpClientHelper
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(100);

        public static async Task<T> Post<T>(HttpClient httpClient, string url, object data,
            TimeSpan? timeout = null, string user = null, string password = null, string token = null)
        {
            var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, url))
            {
                requestMessage.Content = content;
                // Basic credentials are sent only when both user and password are non-blank; for
                // user "a" and password "b" the header value is "Basic YTpi", the Base64 of "a:b".
                if (!string.IsNullOrWhiteSpace(user) && !string.IsNullOrWhiteSpace(password))
                    requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.ASCII.GetBytes($"{user}:{password}")));

                // The token is added without header validation; if it is rejected, the method
                // returns default without sending anything.
                if (!string.IsNullOrWhiteSpace(token))
                    if (!requestMessage.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token))
                        return default;

                // On cancellation SendAsync throws rather than returning default; the HttpClient's
                // own Timeout still applies as well.
                using var cts = new System.Threading.CancellationTokenSource(timeout ?? Timeout);
                using var response = await httpClient.SendAsync(requestMessage, cts.Token);
                {
                    if (response.IsSuccessStatusCode)
                    {
                        var json = await response.Content.ReadAsStringAsync();
                        // A body of "null" in any letter case maps to default instead of being
                        // deserialized.
                        return json.ToLower().Equals("null") ? default : JsonConvert.DeserializeObject<T>(json);
                    }

                    return default;
                }
            }
        }

        public static async Task<T> Post<T>(HttpClient httpClient, string url, Dictionary<string, string> data,
            TimeSpan? timeout = null, string user = null, string password = null, string token = null)
        {
            // new Uri(url) requires an absolute URL here, unlike the string-taking request
            // constructor used by the other two methods.
            using var requestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(url),
                Content = new FormUrlEncodedContent(data)
            };
            // Replaces the content type set by FormUrlEncodedContent so the header carries an
            // explicit UTF-8 charset.
            requestMessage.Content.Headers.ContentType =
                new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded")
                    {CharSet = "UTF-8"};

            if (!string.IsNullOrWhiteSpace(user) && !string.IsNullOrWhiteSpace(password))
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.ASCII.GetBytes($"{user}:{password}")));

            if (!string.IsNullOrWhiteSpace(token))
                if (!requestMessage.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token))
                    return default;

            using var cts = new System.Threading.CancellationTokenSource(timeout ?? Timeout);
            using var response = await httpClient.SendAsync(requestMessage, cts.Token);
            {
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    // Unlike the other two methods, this one does not check for a "null" body
                    // before deserializing.
                    return JsonConvert.DeserializeObject<T>(json);
                }

                return default;
            }
        }

        public static async Task<T> Get<T>(HttpClient httpClient, string url, TimeSpan? timeout = null,
            string user = null, string password = null, string token = null)
        {
            using var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            if (!string.IsNullOrWhiteSpace(user) && !string.IsNullOrWhiteSpace(password))
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.ASCII.GetBytes($"{user}:{password}")));

            if (!string.IsNullOrWhiteSpace(token))
                if (!requestMessage.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token))
                    return default;

            using var cts = new System.Threading.CancellationTokenSource(timeout ?? Timeout);
            using var response = await httpClient.SendAsync(requestMessage, cts.Token);
            {
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    return json.ToLower().Equals("null") ? default : JsonConvert.DeserializeObject<T>(json);
                }

                // A non-success status returns default without reading the response body.
                return default;
            }
        }
    }
}
