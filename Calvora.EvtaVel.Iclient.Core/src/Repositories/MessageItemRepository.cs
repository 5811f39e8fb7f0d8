/*
 * Reads and saves single MessageItem entities: Fetch asks the messages API, Get asks the local
 * messages services, and Persist saves through those services. Every message read on either path
 * is marked Unchanged, together with its fields, by the static SetEntityState.
 * MessageCollectionMessagesRepository also uses SetEntityState for whole lists. The constructor
 * attaches a new GodIdentity to the messages services.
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
    public class MessageItemRepository : BaseIClientRepository<MessageItem>
    {
        private IMessagesClient _messagesClient;
        private MessagesServices _messagesServices;

        public MessageItemRepository(IMessagesClient messagesClient, MessagesServices messagesServices, ICalvoraLogger logger = null) :
            base(logger)
        {
            _messagesClient = messagesClient;
            _messagesServices = messagesServices;

            _messagesServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            var msg = await _messagesClient.GetMessageAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            // A message the API does not return stays null and is returned without any state
            // change.
            if (msg != null)
            {
                SetEntityState(msg, EntityState.Unchanged);
            }
            return msg;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            var msg = await _messagesServices.GetMessageAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
            // The local read gets the same reset as the fetch path, so both sources hand out
            // messages in the Unchanged state.
            if (msg != null)
            {
                SetEntityState(msg, EntityState.Unchanged);
            }
            return msg;
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The resource must be a MessageItem; any other entity throws InvalidCastException at
            // the cast.
            return await _messagesServices.SaveMessageAsync((MessageItem)resource, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets one state on the message and on each of its fields, so a message and its fields
        /// never differ in state after this call. A null Fields list changes only the message.
        /// </summary>
        public static void SetEntityState(MessageItem message, EntityState state)
        {
            message.EntityState = state;

            //Override the state of the fields as well
            if (message.Fields != null)
            {
                foreach (var field in message.Fields)
                {
                    field.EntityState = state;
                }
            }
        }
    }
}
