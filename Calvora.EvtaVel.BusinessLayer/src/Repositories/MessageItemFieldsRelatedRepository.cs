/*
 * Loads every input value row of one message item and lets the related-repository base map the
 * rows to MessageField objects, which gives that item's field list.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Messages;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MessageItem = Calvora.EvtaVel.Data.Messages.MessageItem;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class MessageItemFieldsRelatedRepository : BaseJalbeNorRelatedRepository<MessageItem, List<MessageField>, MessageField,
        MessageItemInputValue>
    {
        public MessageItemFieldsRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper,
            IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService,
            mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<MessageItemInputValue>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // No ordering is applied, so fields come back in whatever order the database returns.
            // The identifier must unbox as a long.
            return await _context.MessageInputValues.Where(f => f.MessageItemId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
