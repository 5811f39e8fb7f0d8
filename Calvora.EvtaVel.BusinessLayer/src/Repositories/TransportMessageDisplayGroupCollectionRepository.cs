/*
 * Reads transport message display group collections and reports the objects each one sits under.
 * The query is the bare entity set with no includes, exposed statically so the data group related
 * repository can filter it. The parent lookup gathers the data group, then the linked data
 * providers, then each transport message collection that lists this display group collection in
 * its link table.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.DAL.Entities;
using Calvora.Common.DataHandler;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class TransportMessageDisplayGroupCollectionRepository : BaseJalbeNorRepository<EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection, DAL.Entities.TransportMessageDisplayGroupCollection>
    {
        public TransportMessageDisplayGroupCollectionRepository(IxraNix context, 
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Builds three deferred id queries and hands each one to the base helper, which appends to
        /// the shared parents list. The flag is true only for the data group. The identifier must
        /// hold a boxed long.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            List<TypeWithIdentifier> parents = new List<TypeWithIdentifier>();

            IQueryable<long> dataGroupIds = this._context.TransportMessageDisplayGroupCollections
                .Where(e => e.Id == (long)identifier)
                .Select(e => e.DataGroupId.Value);
            await this._GetParentsTypeWithIdentifierAsync<long, Calvora.Common.DataGroup>(dataGroupIds, parents, true).ConfigureAwait(false);

            IQueryable<long> dataProviderIds = this._context.TransportMessageDisplayGroupCollectionDataProviders
                .Where(p => p.TransportMessageDisplayGroupCollectionId == (long)identifier)
                .Select(p => p.DataProviderId);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.DataProviderConfiguration>(dataProviderIds, parents, false).ConfigureAwait(false);

            // One display group collection can be linked from several transport message
            // collections, so this step can add more than one parent.
            IQueryable<long> parentIds = this._context.TransportMessageCollectionDisplayGroupCollections
                .Where(p => p.TransportMessageDisplayGroupCollectionId == (long)identifier)
                .Select(p => p.TransportMessageCollectionId);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Transport.TransportMessageCollection>(parentIds, parents, false).ConfigureAwait(false);

            return parents;
        }

        protected override IQueryable<DAL.Entities.TransportMessageDisplayGroupCollection> GetQuery()
        {
            return GetQuery(this._context);
        }

        public static IQueryable<DAL.Entities.TransportMessageDisplayGroupCollection> GetQuery(IxraNix context)
        {
            // Returns the set unfiltered; callers add their own Where clause.
            return context.TransportMessageDisplayGroupCollections;
        }
    }
}
