/*
 * Renews the access token by exchanging the stored RefreshToken, sending tokenRequestHeaders as
 * extra request parameters. It also estimates the clock offset to the token server from the
 * response Date header.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Duende.IdentityModel.Client;
using System.Collections.Generic;

namespace Calvora.Identity
{
    public abstract class OnDemandRefreshTokenClient : OnDemandTokenClient
    {
        /// <summary>
        /// Subclasses fill this, and its entries are added to each refresh request.
        /// </summary>
        protected Dictionary<string, string> tokenRequestHeaders = new Dictionary<string, string>();
        public OnDemandRefreshTokenClient(System.Net.Http.HttpClient httpClient, string tokenEndpoint, string clientId, string clientSecret, int refreshBuffer, ILogger? logger = null) : base(httpClient, tokenEndpoint, clientId, clientSecret, refreshBuffer, logger)
        {
        }

        protected override async Task GetTokenAsync(CancellationToken cancellationToken = default)
        {
            var timestamp = DateTime.UtcNow;
            var response = await RequestRefreshTokenAsync(RefreshToken, parameters: new Parameters(tokenRequestHeaders), cancellationToken: cancellationToken).ConfigureAwait(false);
            var response_timestamp = DateTime.UtcNow;
            // The offset is only trusted when the round trip took under five seconds. For example,
            // a server Date ten seconds ahead of the local receipt time gives an offset of +10
            // seconds.
            if ((response_timestamp - timestamp).TotalSeconds < 5 && response.HttpResponse?.Headers.Date != null)
            {
                this.TimeDifference = response.HttpResponse.Headers.Date.Value.UtcDateTime - response_timestamp;
            }
            await SetToken(response).ConfigureAwait(false);
        }
    }
}
