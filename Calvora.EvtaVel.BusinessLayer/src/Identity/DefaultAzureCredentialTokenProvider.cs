/*
 * Fetches an access token for a configurable scope through the Azure Identity default credential
 * chain and passes it to the OnDemandTokenClient base, which also receives the HTTP client,
 * refresh buffer and logger. The scope can be given at construction or replaced later with
 * SetScope, and it is read again on each fetch.
 */
using Azure.Core;
using Azure.Identity;
using Calvora.Identity;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Identity
{
    public class DefaultAzureCredentialTokenProvider : OnDemandTokenClient
    {
        private string? scope;

        public DefaultAzureCredentialTokenProvider(HttpClient httpClient, int refreshBuffer, string? scope = null
        , ILogger logger = null)
            : base(httpClient:httpClient, refreshBuffer:refreshBuffer,logger: logger)
        {
            this.scope = scope;
               }

        public void SetScope(string scope)
        {
            this.scope = scope;
        }
        protected override async Task GetTokenAsync(CancellationToken cancellationToken = default)
        {
            // A new credential is built on every fetch, with interactive browser sign-in excluded
            // from the chain.
            var credential = new DefaultAzureCredential(new DefaultAzureCredentialOptions
            {
                ExcludeInteractiveBrowserCredential = true
            });

            var accessToken = await credential.GetTokenAsync(
                new TokenRequestContext(new[] { scope }),
                cancellationToken).ConfigureAwait(false);

            // Only the token string is handed on; the expiry time on the returned AccessToken is
            // not passed to SetToken.
            await SetToken(accessToken.Token).ConfigureAwait(false);
        }
    }
}
