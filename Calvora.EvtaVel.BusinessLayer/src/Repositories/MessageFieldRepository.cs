/*
 * Stores message fields as MessageItemInputValue rows and, for the base's parent lookup, finds the
 * message item that owns a field.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Messages;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MessageItem = Calvora.EvtaVel.Data.Messages.MessageItem;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class MessageFieldRepository: BaseJalbeNorRepository<MessageField, MessageItemInputValue>
    {
        public MessageFieldRepository(IxraNix context, IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService,
            logger)
        {
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<TypeWithIdentifier>();

            // The filter is on the row's own Id, so the query yields at most one MessageItemId and
            // the parent list holds at most one MessageItem. The identifier must unbox as a long.
            await _GetParentsTypeWithIdentifierAsync<long, MessageItem>(_context.MessageInputValues.Where(e => e.Id == (long)identifier).Select(e => e.MessageItemId), parents, true)
                .ConfigureAwait(false);
            
            return parents;
        }
    }
}
