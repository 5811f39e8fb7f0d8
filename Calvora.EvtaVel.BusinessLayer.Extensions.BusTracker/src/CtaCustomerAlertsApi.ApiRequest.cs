/*
 * Calls the CTA customer alerts endpoint with a GET query asking for JSON output and deserializes
 * the reply. Its error code then becomes an empty list, an exception or the list of alerts.
 * GetAlertsAsync is the public entry, and the private helpers build and send the request.
 */
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.CtaCustomerAlerts;
using System.Text.Json.Serialization;
using Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker.Api;
using System.Net.Http.Json;
using Microsoft.AspNetCore.WebUtilities;
using System.Text.Json;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.BusTracker
{
    public class CtaCustomerAlertsApi
    {
        private readonly string baseUrl;
        private readonly HttpClient httpClient;

        /// <summary>
        /// Appends a trailing slash to a non-empty base; a null base throws here because its Length
        /// is read.
        /// </summary>
        public CtaCustomerAlertsApi(string baseUrl, HttpClient httpClient)
        {
            if (baseUrl.Length > 0 && !baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }
            this.baseUrl = baseUrl;
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Uses Add rather than the indexer, so a caller dictionary that already holds outputType
        /// makes this throw ArgumentException.
        /// </summary>
        private HttpRequestMessage GetBaseAlertsApiRequest(string function, IDictionary<string, string>? parameters = null)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, string>();
            }
            parameters.Add("outputType", "JSON");
            string requestUrl = QueryHelpers.AddQueryString(baseUrl + function, parameters);
            return new HttpRequestMessage(HttpMethod.Get, requestUrl);
        }

        /// <summary>
        /// Throws HttpRequestException on a non-success status before the body is deserialized.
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
        /// An empty base URL returns an empty list without sending a request. A null routeIds sends
        /// no route filter, while an empty sequence sends routeid as an empty string.
        /// </summary>
        public async Task<List<CtaCustomerAlert>> GetAlertsAsync(IEnumerable<string>? routeIds = null)
        {
            if (string.IsNullOrEmpty(baseUrl))
            {
                return new List<CtaCustomerAlert>();
            }
            Dictionary<string, string> parameters = new() { { "activeonly", "true" } };
            if (routeIds != null)
                parameters["routeid"] = string.Join(",", routeIds);

            var request = GetBaseAlertsApiRequest("alerts.aspx", parameters);

            var r = await SendRequest<CtaCustomerAlertsApiResponse>(request).ConfigureAwait(false);

            if (r.Alerts.ErrorCode == "25" || r.Alerts.ErrorCode == "50")
            {
                //No active alerts for the given filter
                return new List<CtaCustomerAlert>();
            }
            // Error codes are compared as strings, so any value other than "0", "25" or "50"
            // throws with the service's message.
            if (r.Alerts.ErrorCode != "0")
            {
                throw new InvalidOperationException("Error from CTA Customer Alerts API: " + r.Alerts.ErrorMessage);
            }
            return r.Alerts.Alert;
        }
    }
}
