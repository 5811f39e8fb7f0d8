/*
 * Fetches tokens with the client credentials grant, requesting the scope given at construction,
 * whenever the base class decides that a refresh is due.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Duende.IdentityModel.Client;

namespace Calvora.Identity
{
    public class OnDemandClientCredentialsTokenClient : OnDemandTokenClient
    {
        protected string scope;
        public OnDemandClientCredentialsTokenClient(HttpClient httpClient, string tokenEndpoint, string clientId, string clientSecret, int refreshBuffer, string scope = null, ILogger? logger = null) : base(httpClient, tokenEndpoint, clientId, clientSecret, refreshBuffer, logger)
        {
            this.scope = scope;
        }

        protected override async Task GetTokenAsync(CancellationToken cancellationToken = default)
        {
            var response = await base.RequestClientCredentialsTokenAsync(scope, cancellationToken: cancellationToken).ConfigureAwait(false);
            // A failed request is logged but still handed to SetToken, which decides whether the
            // cached token is invalidated.
            if(response.IsError)
            {
                logger?.LogWarning("Failed to get token: {error} - {message}", response.Error, response.ErrorDescription);
            }
            await SetToken(response).ConfigureAwait(false);
        }
    }
}
