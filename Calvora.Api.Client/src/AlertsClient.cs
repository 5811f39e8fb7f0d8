/*
 * Fetches the alert thresholds set for one player through the Get helper of ApiClientBase.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Alerts;

namespace Calvora.Api.Client
{
    public class AlertsClient : ApiClientBase
    {
        public AlertsClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// The player id is placed in the path, so one call returns that player's whole list of
        /// thresholds.
        /// </summary>
        public Task<List<ThresholdsConfigurationThreshold>> GetThresholdsAsync(long playerId, CancellationToken cancellationToken = default) => Get<List<ThresholdsConfigurationThreshold>>($"api/players/{playerId}/alertthresholds", cancellationToken);
    }
}
