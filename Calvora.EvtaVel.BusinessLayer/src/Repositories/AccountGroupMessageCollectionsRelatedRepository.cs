/*
 * Loads the message collections attached to one account group, so the related-repository base can
 * map each DAL entity to the data-layer MessageCollection and return them as a list. This class
 * supplies only the database query, and the constructor passes every dependency straight to the
 * base.
 */
using AutoMapper;
using Calvora.Common;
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

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class AccountGroupMessageCollectionsRelatedRepository : BaseJalbeNorRelatedRepository<AccountGroup, List<MessageCollection>,
        MessageCollection, DAL.Entities.MessageCollection>
    {
        public AccountGroupMessageCollectionsRelatedRepository(IxraNix context, IAuthorizationService authorizationService,
            IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper,
            updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<DAL.Entities.MessageCollection>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The identifier must be a boxed long because the cast unboxes it. Only rows whose
            // Generated flag equals NotGenerated are returned, so generated collections never
            // appear in the group's list.
            return await _context.MessageCollection.Where(c => c.AccountGroupId == (long) identifier && c.Generated == (byte)MessageCollectionGenerated.NotGenerated).ToListAsync().ConfigureAwait(false);
        }
    }
}
