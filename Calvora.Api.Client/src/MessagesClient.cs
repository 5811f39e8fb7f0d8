/*
 * Reads message data at three levels: a collection, the messages in it, and the fields of one
 * message. Each call passes a relative path holding the id to the Get helper of the base class.
 * The caller supplies the id for each level, so a read can start at any level.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Data.Messages;

namespace Calvora.Api.Client
{
    public interface IMessagesClient
    {
        Task<MessageCollection> GetMessageCollectionAsync(long id, CancellationToken cancellationToken = default);
        /// <summary>
        /// The id is the collection id, and every message in the collection comes back in one list.
        /// </summary>
        Task<List<MessageItem>> GetMessageCollectionsMessagesAsync(long id, CancellationToken cancellationToken = default);
        Task<MessageItem> GetMessageAsync(long id, CancellationToken cancellationToken = default);
        /// <summary>
        /// The id is a message id, the same kind that GetMessageAsync takes.
        /// </summary>
        Task<List<MessageField>> GetMessageFieldsAsync(long id, CancellationToken cancellationToken = default);
    }

    public class MessagesClient : ApiClientBase, IMessagesClient
    {
        public MessagesClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<MessageCollection> GetMessageCollectionAsync(long id, CancellationToken cancellationToken = default) => Get<MessageCollection>($"api/messagecollections/{id}", cancellationToken);
        public Task<List<MessageItem>> GetMessageCollectionsMessagesAsync(long id, CancellationToken cancellationToken = default) => Get<List<MessageItem>>($"api/messagecollections/{id}/messages", cancellationToken);
        public Task<MessageItem> GetMessageAsync(long id, CancellationToken cancellationToken = default) => Get<MessageItem>($"api/messages/{id}", cancellationToken);
        public Task<List<MessageField>> GetMessageFieldsAsync(long id, CancellationToken cancellationToken = default) => Get<List<MessageField>>($"api/messages/{id}/fields", cancellationToken);
    }
}
