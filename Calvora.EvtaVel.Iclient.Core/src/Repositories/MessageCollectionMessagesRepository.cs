/*
 * Lists the messages of a message collection, by collection id, from the messages API (Fetch) or
 * from the local messages services (Get). Both paths pass every message through
 * MessageItemRepository.SetEntityState, so each message and each of its fields is marked Unchanged
 * before the list is returned. The constructor attaches a new GodIdentity to the messages
 * services.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Data.Messages;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data.Messages;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class MessageCollectionMessagesRepository : BaseRepositoryRelated<MessageCollection, List<MessageItem>, MessageItem>
    {
        private ICalvoraLogger _logger;
        private IMessagesClient _messagesClient;
        private MessagesServices _messagesServices;

        public MessageCollectionMessagesRepository(IMessagesClient messagesClient, MessagesServices messagesServices, ICalvoraLogger logger = null)
        {
            _logger = logger;
            _messagesClient = messagesClient;
            _messagesServices = messagesServices;

            _messagesServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            var messages = await _messagesClient.GetMessageCollectionsMessagesAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            // The foreach casts each element to MessageItem. Resetting the state here means that,
            // in a freshly loaded list, every message and field is Unchanged, whatever state the
            // loaded objects carried.
            foreach (MessageItem message in messages)
            {
                MessageItemRepository.SetEntityState(message, EntityState.Unchanged);
            }
            return messages;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            var messages = await _messagesServices.GetCollectionMessagesAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
            // This is the same reset as on the fetch path, so a message read from the local store
            // and one read from the API start in the same state.
            foreach (MessageItem message in messages)
            {
                MessageItemRepository.SetEntityState(message, EntityState.Unchanged);
            }
            return messages;
        }
    }
}
