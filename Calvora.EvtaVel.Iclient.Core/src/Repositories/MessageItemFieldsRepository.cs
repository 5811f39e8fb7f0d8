/*
 * Lists the fields of a single message by message id, from the messages API (Fetch) or from the
 * local messages services (Get), and returns them as they arrive. Unlike the message repositories,
 * it does not reset the fields' entity state. The constructor attaches a new GodIdentity to the
 * messages services.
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
    public class MessageItemFieldsRepository : BaseRepositoryRelated<MessageItem, List<MessageField>, MessageField>
    {
        private ICalvoraLogger _logger;
        private IMessagesClient _messagesClient;
        private MessagesServices _messagesServices;

        public MessageItemFieldsRepository(IMessagesClient messagesClient, MessagesServices messagesServices, ICalvoraLogger logger = null)
        {
            _logger = logger;
            _messagesClient = messagesClient;
            _messagesServices = messagesServices;

            _messagesServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // The identifier goes through Convert.ToInt64. A numeric string such as "12" becomes
            // 12, null becomes 0, and a non-numeric string throws FormatException.
            return await _messagesClient.GetMessageFieldsAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _messagesServices.GetMessageFieldsAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }
    }
}
