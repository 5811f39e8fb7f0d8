/*
 * Wraps the urgent message endpoints: listing by display, reading, saving and deleting one
 * message, and reading its fields. Each call builds a relative path for the inherited Get, Post or
 * Delete helper.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.Data.Messages;

namespace Calvora.Api.Client
{
    public class UrgentMessageClient : ApiClientBase, IUrgentMessageClient
    {
        public UrgentMessageClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// A null displayId yields displayId= with no value in the query string.
        /// </summary>
        public Task<List<UrgentMessageConfig>> GetUrgentMessageForDisplayAsync(long? displayId = null, CancellationToken cancellationToken = default) => Get<List<UrgentMessageConfig>>($"api/urgentmessages?displayId={displayId}", cancellationToken);
        public Task<SaveResult> SaveUrgentMessageAsync(UrgentMessageConfig urgentMessage, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/urgentmessages", urgentMessage, cancellationToken);
        /// <summary>
        /// Uses the same urgentmessages/{id} path as GetUrgentMessageAsync but with the Delete
        /// helper, and returns a DeleteResult.
        /// </summary>
        public Task<DeleteResult> DeleteUrgentMessageAsync(long id, CancellationToken cancellationToken = default) => Delete<DeleteResult>($"api/urgentmessages/{id}", cancellationToken);
        public Task<UrgentMessageConfig> GetUrgentMessageAsync(long id, CancellationToken cancellationToken = default) => Get<UrgentMessageConfig>($"api/urgentmessages/{id}", cancellationToken);
        /// <summary>
        /// Takes a message id and lists its fields, while GetUrgentMessageFieldAsync takes a field
        /// id on the top-level urgentmessagefields path.
        /// </summary>
        public Task<List<UrgentMessageField>> GetUrgentMessageFieldsAsync(long id, CancellationToken cancellationToken = default) => Get<List<UrgentMessageField>>($"api/urgentmessages/{id}/fields", cancellationToken);
        public Task<UrgentMessageField> GetUrgentMessageFieldAsync(long id, CancellationToken cancellationToken = default) => Get<UrgentMessageField>($"api/urgentmessagefields/{id}", cancellationToken);
    }
}
