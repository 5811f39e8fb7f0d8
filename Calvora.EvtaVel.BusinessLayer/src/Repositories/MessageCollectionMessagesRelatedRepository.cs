/*
 * Lists the message items of one message collection in Position order, so the related-repository
 * base can map them to data-layer MessageItem objects. The query reuses the static
 * MessageRepository.GetQuery, so each item arrives with its input values and font families loaded.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Messages;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MessageCollection = Calvora.EvtaVel.Data.Messages.MessageCollection;
using MessageItem = Calvora.EvtaVel.Data.Messages.MessageItem;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class MessageCollectionMessagesRelatedRepository : BaseJalbeNorRelatedRepository<MessageCollection, List<MessageItem>, MessageItem, DAL.Entities.MessageItem
    >
    {
        public MessageCollectionMessagesRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper,
            IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper,
            updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<DAL.Entities.MessageItem>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The identifier must unbox as a long. Items whose IsPreview is anything other than 0
            // are left out, and ordering by Position keeps the list in display order.
            return await MessageRepository.GetQuery(_context).Where(f => f.MessageCollectionId == (long) identifier && f.IsPreview == 0).OrderBy(m => m.Position).ToListAsync().ConfigureAwait(false);
        }
    }
}
