/*
 * Wraps the signal endpoints: each method builds a relative path under api/signals and hands it to
 * the inherited Get or Post helper. Methods that return plain Task expose none of what
 * Post<object> yields.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common;

namespace Calvora.Api.Client
{
    public class SignalsClient : ApiClientBase, ISignalsClient
    {
        public SignalsClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// Posts an id list to the plural updates path, while SignalUpdate2Async posts a single
        /// EntityUpdate to the singular update path.
        /// </summary>
        public Task SignalUpdateAsync(EntityUpdateWithListOfIds signal, CancellationToken cancellationToken = default) => Post<object>($"api/signals/updates", signal, cancellationToken);
        public Task SignalUpdate2Async(EntityUpdate signal, CancellationToken cancellationToken = default) => Post<object>($"api/signals/update", signal, cancellationToken);
        /// <summary>
        /// Obsolete makes every call site warn at compile time; GetEntityUpdatesListAsync takes the
        /// same query parameters but reads entityupdates into one EntityUpdatesList.
        /// </summary>
        [Obsolete]
        public Task<List<EntityUpdate>> GetUpdateListAsync(long? playerId = null, long? ticks = null, long? ticksSince2020 = null, CancellationToken cancellationToken = default) => Get<List<EntityUpdate>>($"api/signals/updates?playerId={playerId}&ticks={ticks}&ticksSince2020={ticksSince2020}", cancellationToken);
        public Task<EntityUpdatesList> GetEntityUpdatesListAsync(long? playerId = null, long? ticks = null, long? ticksSince2020 = null, CancellationToken cancellationToken = default) => Get<EntityUpdatesList>($"api/signals/entityupdates?playerId={playerId}&ticks={ticks}&ticksSince2020={ticksSince2020}", cancellationToken);
        /// <summary>
        /// No body is sent, and a null seconds becomes seconds= with no value in the query.
        /// </summary>
        public Task SendMaintenanceSignalAsync(double? seconds = null, CancellationToken cancellationToken = default) => Post<object>($"api/signals/maintenance?seconds={seconds}", null, cancellationToken);
        public Task SendPlayerInfoRequestAsync(long? playerId = null, bool? requestFullResolutionScreenshot = null, CancellationToken cancellationToken = default) => Post<object>($"api/signals/playerinforequest?playerId={playerId}&requestFullResolutionScreenshot={requestFullResolutionScreenshot}", null, cancellationToken);
    }
}
