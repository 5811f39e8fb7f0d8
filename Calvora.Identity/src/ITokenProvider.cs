/*
 * Common contract for access-token sources: callers obtain the current token asynchronously and
 * can inspect its validity, issue date, claims and clock offset, or subscribe to refresh
 * notifications.
 */
using System.Security.Claims;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Calvora.Identity
{
    public interface ITokenProvider
    {
        string AccessToken { get; }
        DateTimeOffset? LastValidTokenDate { get; }
        TimeSpan? TimeDifference { get; }
        IEnumerable<Claim> LastValidTokenClaims { get; }
        bool Valid { get; }
        event EventHandler? RefreshEvent;
        void Dispose();
        Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default);
    }
}
