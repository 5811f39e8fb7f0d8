using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.Logging;
using Duende.IdentityModel.Client;

namespace Calvora.Identity
{
    public abstract partial class OnDemandTokenClient
    {
        /// <summary>
        /// refreshBuffer is in seconds: a token with less time left than this is fetched anew.
        /// </summary>
        public OnDemandTokenClient(HttpClient httpClient, string tokenEndpoint, string clientId, string clientSecret, int refreshBuffer, ILogger? logger = null)
            : base(httpClient, new TokenClientOptions { Address = tokenEndpoint, ClientId = clientId, ClientSecret = clientSecret })
        {
            _RefreshBuffer = refreshBuffer;
            this.logger = logger;
            _Semaphore = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// For subclasses that fetch tokens without the token endpoint.
        /// </summary>
        public OnDemandTokenClient(HttpClient httpClient, int refreshBuffer, ILogger? logger = null)
            : this(httpClient, null, null, null, refreshBuffer, logger)
        {
        }
    }
}
