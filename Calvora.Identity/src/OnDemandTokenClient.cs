/*
 * Caches a JWT access token and fetches a new one only when needed. GetAccessTokenAsync holds a
 * semaphore and calls the subclass's GetTokenAsync when no expiry is known or the token expires
 * within the refresh buffer. Subclasses pass their response to SetToken, which decodes the token,
 * copies its subject, expiry, issue date and claims into properties, and raises RefreshEvent.
 * Failures go to Invalidate, which clears the token and expiry so that the next call fetches
 * again.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Duende.IdentityModel.Client;

namespace Calvora.Identity
{
    public abstract partial class OnDemandTokenClient : TokenClient, ITokenProvider
    {
        protected readonly ILogger? logger;
        /// <summary>
        /// Number of seconds before expiry at which a token counts as due for renewal.
        /// </summary>
        private readonly int _RefreshBuffer;
        protected SemaphoreSlim _Semaphore;
        protected abstract Task GetTokenAsync(CancellationToken cancellationToken = default);
        public string RefreshToken { get; protected set; }
        public DateTimeOffset? ExpirationDate { get; protected set; }
        public DateTimeOffset? LastValidTokenDate { get; protected set; }
        public IEnumerable<Claim> LastValidTokenClaims { get; protected set; }
        public TimeSpan? TimeDifference { get; protected set; }
        public event EventHandler? RefreshEvent;
        public string Subject { get; private set; }
        public string AccessToken { get; protected set; } = null;
        public bool Valid => LastValidTokenDate != null;
        /// <summary>
        /// Returning null, as this default does, makes SetToken read the token without validating
        /// it; subclasses override this to supply validation parameters.
        /// </summary>
        protected virtual Task<TokenValidationParameters?> GetValidationConfigurationAsync() => Task.FromResult<TokenValidationParameters?>(null);
        protected virtual async Task SetToken(TokenResponse tokenResponse)
        {
            if (tokenResponse.IsError)
            {
                logger?.LogWarning($"Failed to get token: {tokenResponse.Error} ({tokenResponse.ErrorDescription})");
            }

            // Only transport exceptions invalidate directly and skip RefreshEvent; other errors
            // fall through with whatever access token the response carries.
            if (tokenResponse.ErrorType == ResponseErrorType.Exception)
            {
                Invalidate();
                return;
            }

            await SetToken(tokenResponse.AccessToken).ConfigureAwait(false);
        }
        protected virtual async Task SetToken(string value)
        {
            bool raise = false;
            // This is decided before decoding, so the event fires whenever the value differs from
            // the cached one, even if it then fails to decode, and also when both are null.
            if (AccessToken == null || AccessToken != value)
            {
                raise = true;
            }
            if (value != null)
            {
                var tokenHandler = new JsonWebTokenHandler();

                var config = await GetValidationConfigurationAsync().ConfigureAwait(false);
                JsonWebToken? decoded = null;

                if (config != null)
                {
                    var result = await tokenHandler.ValidateTokenAsync(value, await GetValidationConfigurationAsync().ConfigureAwait(false));
                    if (result.IsValid)
                    {
                        decoded = result.SecurityToken as JsonWebToken;
                    }
                    else
                    {
                        logger?.LogWarning(result.Exception, "Token failed validation");
                    }
                }
                else //Unsafe token skipping validation of signatures, expirations etc.
                {
                    decoded = tokenHandler.ReadJsonWebToken(value);
                }

                if (decoded != null)
                {
                    AccessToken = value;
                    Subject = decoded.Subject;
                    ExpirationDate = decoded.ValidTo;
                    // LastValidTokenDate comes from the token's issued-at time, not from the local
                    // time of receipt.
                    LastValidTokenDate = decoded.IssuedAt;
                    LastValidTokenClaims = decoded.Claims;
                }
                else
                {
                    Invalidate();
                }
            }
            else
            {
                Invalidate();
            }

            if (raise) { RefreshEvent?.Invoke(this, new EventArgs()); }
        }
        protected virtual void Invalidate()
        {
            // Clearing ExpirationDate forces the next GetAccessTokenAsync call to request a new
            // token.
            AccessToken = null;
            ExpirationDate = null;
            Subject = null;
        }
        public virtual void Dispose()
        {
            _Semaphore.Dispose();
            _Semaphore = null;
            Invalidate();
        }
        public virtual async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default)
        {
            // Serialises callers so that concurrent requests near expiry trigger one fetch rather
            // than several.
            await _Semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // For example, with a 60-second buffer, a token expiring in 45 seconds gives 45 -
                // 60 = -15, so it is renewed.
                if (ExpirationDate == null || (((DateTimeOffset)ExpirationDate) - DateTimeOffset.Now).TotalSeconds - _RefreshBuffer <= 0)
                {
                    await GetTokenAsync(cancellationToken).ConfigureAwait(false);
                }
            }
            finally { _Semaphore?.Release(); }
            // This may be null when the fetch failed and the token was invalidated.
            return AccessToken;
        }
    }
}
