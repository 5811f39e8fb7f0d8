/*
 * Gives typed calls for the transport endpoints under api/transport: message collections and their
 * messages, display groups, and display group collections. Each method builds a relative path and
 * hands it to the inherited Get, Post or Delete helper. Reads take an id in the path, saves post
 * the entity and return a SaveResult, and the single delete returns a DeleteResult. The two
 * bydataprovider reads filter by a nullable data provider id in the query string.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;

namespace Calvora.Api.Client
{
    public class TransportClient : ApiClientBase, ITransportClient
    {
        public TransportClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// A null dataProvider is interpolated as an empty value, giving
        /// bydataprovider?dataProvider=, and the result holds
        /// DataProviderConfigurationTransportMessageCollection items rather than
        /// TransportMessageCollection.
        /// </summary>
        public Task<List<DataProviderConfigurationTransportMessageCollection>> GetTransportMessageCollectionsForDataProviderAsync(long? dataProvider = null, CancellationToken cancellationToken = default) => Get<List<DataProviderConfigurationTransportMessageCollection>>($"api/transport/messagecollections/bydataprovider?dataProvider={dataProvider}", cancellationToken);
        public Task<List<DataProviderConfigurationTransportMessageDisplayGroupCollection>> GetTransportMessageDisplayGroupCollectionsForDataProviderAsync(long? dataProvider = null, CancellationToken cancellationToken = default) => Get<List<DataProviderConfigurationTransportMessageDisplayGroupCollection>>($"api/transport/displaygroupcollections/bydataprovider?dataProvider={dataProvider}", cancellationToken);
        public Task<TransportMessageItem> GetTransportMessageAsync(long id, CancellationToken cancellationToken = default) => Get<TransportMessageItem>($"api/transport/messages/{id}", cancellationToken);
        public Task<SaveResult> SaveTransportMessageAsync(TransportMessageItem message, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/transport/messages", message, cancellationToken);
        public Task<TransportMessageDisplayGroup> GetTransportDisplayGroupAsync(long id, CancellationToken cancellationToken = default) => Get<TransportMessageDisplayGroup>($"api/transport/displaygroups/{id}", cancellationToken);
        /// <summary>
        /// The parameter is named message but carries a TransportMessageDisplayGroup, posted to the
        /// displaygroups path.
        /// </summary>
        public Task<SaveResult> SaveTransportDisplayGroupAsync(TransportMessageDisplayGroup message, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/transport/displaygroups", message, cancellationToken);
        public Task<TransportMessageDisplayGroupCollection> GetTransportDisplayGroupCollectionAsync(long id, CancellationToken cancellationToken = default) => Get<TransportMessageDisplayGroupCollection>($"api/transport/displaygroupcollections/{id}", cancellationToken);
        public Task<SaveResult> SaveTransportDisplayGroupCollectionAsync(TransportMessageDisplayGroupCollection collection, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/transport/displaygroupcollections", collection, cancellationToken);
        /// <summary>
        /// accountGroup is nullable, and null gives accountGroup= with no value in the query.
        /// </summary>
        public Task<List<TransportMessageCollection>> GetTransportMessageCollectionsAsync(long? accountGroup = null, CancellationToken cancellationToken = default) => Get<List<TransportMessageCollection>>($"api/transport/messagecollections?accountGroup={accountGroup}", cancellationToken);
        public Task<SaveResult> SaveTransportMessageCollectionsAsync(TransportMessageCollection collection, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/transport/messagecollections", collection, cancellationToken);
        public Task<TransportMessageCollection> GetTransportMessageCollectionAsync(long id, CancellationToken cancellationToken = default) => Get<TransportMessageCollection>($"api/transport/messagecollections/{id}", cancellationToken);
        /// <summary>
        /// The only delete in this client uses the same messagecollections/{id} path as
        /// GetTransportMessageCollectionAsync, goes through the Delete helper and returns a
        /// DeleteResult.
        /// </summary>
        public Task<DeleteResult> DeleteTransportMessageCollectionsAsync(long id, CancellationToken cancellationToken = default) => Delete<DeleteResult>($"api/transport/messagecollections/{id}", cancellationToken);
        /// <summary>
        /// id is the collection id; the listed TransportMessageItem entries are the ones
        /// GetTransportMessageAsync reads one at a time by their own id.
        /// </summary>
        public Task<List<TransportMessageItem>> GetTransportMessageCollectionsMessagesAsync(long id, CancellationToken cancellationToken = default) => Get<List<TransportMessageItem>>($"api/transport/messagecollections/{id}/messages", cancellationToken);
        /// <summary>
        /// id is the display group collection id; each listed group can be read alone through
        /// GetTransportDisplayGroupAsync.
        /// </summary>
        public Task<List<TransportMessageDisplayGroup>> GetTransportMessageDisplayGroupCollectionDisplayGroupsAsync(long id, CancellationToken cancellationToken = default) => Get<List<TransportMessageDisplayGroup>>($"api/transport/displaygroupcollections/{id}/displaygroups", cancellationToken);
    }
}
