/*
 * Wraps a JSON bus tracker web service reached with GET requests. Each public method builds its
 * query through GetBaseApiRequest, which adds the output format and the API key. It sends the
 * query with SendRequest and checks the error object in the deserialized BusTimesResponseRoot.
 * Stop predictions are fetched in batches of up to ten stop IDs and merged into one list, while
 * route directions come from a single request. HTTP failures and errors reported by the service
 * both surface as HttpRequestException.
 */
using Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.Api;
using Calvora.EvtaVel.BusinessLayer.Util;
using System.Net.Http.Json;
using Microsoft.AspNetCore.WebUtilities;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker
{
    public class BusTrackerApi
    {
        private readonly string baseUrl;
        private readonly string key;
        private readonly HttpClient httpClient;

        /// <summary>
        /// A trailing slash is appended so that baseUrl + function forms a path segment: a base
        /// ending in "v2" becomes "v2/", while an empty base stays empty.
        /// </summary>
        public BusTrackerApi(string baseUrl, string key, HttpClient httpClient)
        {
            if (baseUrl.Length > 0 && !baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }
            this.baseUrl = baseUrl;
            this.key = key;
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Throws HttpRequestException on a non-success status before the body is read; the
        /// response and stream are disposed once deserialization finishes.
        /// </summary>
        private async Task<ResponseType> SendRequest<ResponseType>(HttpRequestMessage httpRequest)
           where ResponseType : class
        {
            using var response = await httpClient.SendAsync(httpRequest).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            using var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            return await JsonSerializer.DeserializeAsync<ResponseType>(stream).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes format and key into the caller's dictionary through the indexer, overwriting any
        /// entries with those names, so a passed dictionary comes back modified.
        /// </summary>
        private HttpRequestMessage GetBaseApiRequest(string function, IDictionary<string, string>? parameters = null)
        {
            if(parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }
            parameters["format"] = "json";
            parameters["key"] = key;
            string requestUrl = QueryHelpers.AddQueryString(baseUrl + function, parameters);
            return new HttpRequestMessage(HttpMethod.Get, requestUrl);
        }

        /// <summary>
        /// Pairs each ID with its position and groups by position / 10: 23 IDs give batches of 10,
        /// 10 and 3, each joined by commas into one stpid value. Batches are requested one after
        /// another.
        /// </summary>
        public async Task<List<BusTimePrediction>> GetBusTimesForStops(IEnumerable<string> stopIds)
        {
            List<BusTimePrediction> allBusTimes = new();
            // Bus tracker seems to accept 10 IDs at once

            var stopBatches = stopIds
                .Select((id, index) => new { id, index })
                .GroupBy(x => x.index / 10)
                .Select(g => g.Select(x => x.id));

            foreach (var batch in stopBatches)
            {
                Dictionary<string, string> requestParameters = new()
                {
                    { "stpid", string.Join(',', batch) },
                    { "unixTime", "true" }
                };
                using var request = GetBaseApiRequest("getpredictions", requestParameters);
                var r = await SendRequest<BusTimesResponseRoot>(request).ConfigureAwait(false);

                // Only these two exact messages mark a batch as empty; any other error text aborts
                // the whole call and discards predictions from earlier batches.
                if(r.BusTimeResponse?.Error?.Message == "No arrival times" || r.BusTimeResponse?.Error?.Message == "No service scheduled")
                    continue;

                if (r.BusTimeResponse?.Error != null)
                {
                    throw new HttpRequestException("Error from BusTracker API: " + r.BusTimeResponse.Error.Message);
                }
                allBusTimes.AddRange(r.BusTimeResponse.Predictions);
            }
            // Index is renumbered from 0 across the merged list, following batch order and then
            // response order.
            for (int i = 0; i < allBusTimes.Count; i++)
            {
                allBusTimes[i].Index = i;
            }
            return allBusTimes;
        }

        public async Task<List<BusTimeDirection>> GetDirectionsForRoute(string routeId)
        {
            List<BusTimeDirection> routeDirections = new();
            Dictionary<string, string> requestParameters = new()
            {
                { "rt", routeId },
            };
            using var request = GetBaseApiRequest("getdirections", requestParameters);
            var r = await SendRequest<BusTimesResponseRoot>(request).ConfigureAwait(false);

            // Unlike predictions, no error message is tolerated here.
            if (r.BusTimeResponse?.Error != null)
            {
                throw new HttpRequestException("Error from BusTracker API: " + r.BusTimeResponse.Error.Message);
            }

            routeDirections.AddRange(r.BusTimeResponse.Directions);

            return routeDirections;
        }
    }
}
