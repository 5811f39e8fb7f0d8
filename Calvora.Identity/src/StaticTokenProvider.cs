/*
 * Wraps a fixed token supplied by the caller and returns it as is. The token is never refreshed or
 * decoded, so claims stay empty and no issue date is recorded.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.Identity
{
    public class StaticTokenProvider : ITokenProvider
    {
        public StaticTokenProvider(string token)
        {
            SetToken(token);
        }

        public string AccessToken { get; private set; } = null;

        public DateTimeOffset? LastValidTokenDate {get; private set;} = null;

        public TimeSpan? TimeDifference { get; } = TimeSpan.Zero;

        public IEnumerable<Claim> LastValidTokenClaims { get; } = new List<Claim>();

        /// <summary>
        /// Unlike the on-demand clients, validity here only means that a non-empty token is set.
        /// </summary>
        public bool Valid => !String.IsNullOrEmpty(AccessToken);

        public event EventHandler? RefreshEvent;

        public void Dispose()
        {

        }

        public Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult(AccessToken);
        }

        /// <summary>
        /// Replacing the token here does not raise RefreshEvent.
        /// </summary>
        public void SetToken(string token)
        {
            AccessToken = token;
        }
    }
}
