using Duende.IdentityModel.Client;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Login.LoginProviders
{
    /// <summary>
    /// Checks every access token against the identity server's issuer, signing keys and lifetime
    /// instead of only reading it. The keys come from the server's discovery document, fetched once.
    /// </summary>
    public class PlayerIdentityProviderWithValidation : PlayerIdentityProvider
    {
        private readonly HttpClient httpClient;
        private readonly string authority;
        private TokenValidationParameters validationParameters;

        public PlayerIdentityProviderWithValidation(HttpClient httpClient, string filePath, string tokenEndpoint, string clientId, string clientSecret, int refreshBuffer, ILogger logger = null)
            : base(httpClient, filePath, tokenEndpoint, clientId, clientSecret, refreshBuffer, logger)
        {
            this.httpClient = httpClient;
            // The identity server serves its token endpoint at {authority}/connect/token.
            authority = tokenEndpoint?.Replace("/connect/token", "");
        }

        /// <summary>
        /// A failed discovery throws, so no token is taken unchecked; the next call tries again.
        /// </summary>
        protected override async Task<TokenValidationParameters> GetValidationConfigurationAsync()
        {
            if (validationParameters != null)
                return validationParameters;
            var discovery = await httpClient.GetDiscoveryDocumentAsync(authority).ConfigureAwait(false);
            if (discovery.IsError)
                throw new InvalidOperationException("Failed to read the identity server discovery: " + discovery.Error);
            var keys = await httpClient.GetJsonWebKeySetAsync(discovery.JwksUri).ConfigureAwait(false);
            if (keys.IsError)
                throw new InvalidOperationException("Failed to read the identity server keys: " + keys.Error);
            validationParameters = new TokenValidationParameters
            {
                ValidIssuer = discovery.Issuer,
                IssuerSigningKeys = new JsonWebKeySet(keys.Raw).GetSigningKeys(),
                ValidateAudience = false
            };
            return validationParameters;
        }
    }
}
