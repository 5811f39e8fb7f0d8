/*
 * Reads and saves single MessageCollection entities: Fetch asks the messages API, Get asks the
 * local messages services, and Persist saves through those services. A fetched collection is
 * returned with AccountGroupId set to 0, while one read locally keeps its stored value. The
 * constructor attaches a new GodIdentity to the messages services.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Data.Messages;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data.Messages;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class MessagesCollectionRepository : BaseIClientRepository<MessageCollection>
    {
        private IMessagesClient _messagesClient;
        private MessagesServices _messagesServices;

        public MessagesCollectionRepository(IMessagesClient messagesClient, MessagesServices messagesServices, ICalvoraLogger logger = null) :
            base(logger)
        {
            _messagesClient = messagesClient;
            _messagesServices = messagesServices;

            _messagesServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            var value = await _messagesClient.GetMessageCollectionAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            // A null result from the API is passed through without the reset.
            if(value != null)
            {
                value.AccountGroupId = 0;
            }
            return value;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // There is no entity state reset here, unlike MessageItemRepository. The collection is
            // returned as the local services give it, and the cancellation token is not passed on.
            return await _messagesServices.GetCollectionByIdAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The cast requires a MessageCollection; any other entity throws InvalidCastException
            // before the save.
            return await _messagesServices.SaveCollectionAsync((MessageCollection)resource, resourcesToDelete).ConfigureAwait(false);
        }
    }
}
