/*
 * Reads transport message items together with their contents, dates and targets, and reports the
 * transport message collection each item belongs to. The static query is reused by the related
 * repository that lists a collection's messages. Items loaded either way therefore have the same
 * three collections filled.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.DAL.Entities;
using Calvora.Common.DataHandler;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class TransportMessageRepository : BaseJalbeNorRepository<EvtaVel.Data.Transport.TransportMessageItem, DAL.Entities.TransportMessageItem>
    {
        public TransportMessageRepository(IxraNix context, 
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Reads the item's TransportMessageCollectionId and passes that single id to the base
        /// helper with the flag set to true. The identifier must hold a boxed long.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            List<TypeWithIdentifier> parents = new List<TypeWithIdentifier>();

            IQueryable<long> parentIds = this._context.TransportMessageItems
                .Where(e => e.Id == (long)identifier)
                .Select(e => e.TransportMessageCollectionId);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Transport.TransportMessageCollection>(parentIds, parents, true).ConfigureAwait(false);
            return parents;
        }

        protected override IQueryable<DAL.Entities.TransportMessageItem> GetQuery()
        {
            return GetQuery(this._context);
        }

        public static IQueryable<DAL.Entities.TransportMessageItem> GetQuery(IxraNix context)
        {
            // AsSplitQuery makes EF Core issue a separate SQL query for each included collection
            // instead of one join. For example, an item with 5 contents, 3 dates and 2 targets
            // would come back as 5 × 3 × 2 = 30 joined rows. Split queries return the item row
            // plus 5 + 3 + 2 rows instead.
            return context.TransportMessageItems
                .AsSplitQuery()
                .Include(m => m.TransportMessageItemContents)
                .Include(m => m.TransportMessageItemDates)
                .Include(m => m.TransportMessageItemTargets);
        }
    }
}
