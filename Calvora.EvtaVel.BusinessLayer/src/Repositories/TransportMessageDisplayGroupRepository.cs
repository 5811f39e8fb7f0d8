/*
 * Reads transport message display groups, each loaded together with its targets, and reports the
 * display group collection that owns a group. The static query is shared with the related
 * repository that lists a collection's groups. Groups loaded by either path therefore have the
 * same shape.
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
    public class TransportMessageDisplayGroupRepository : BaseJalbeNorRepository<EvtaVel.Data.Transport.TransportMessageDisplayGroup, DAL.Entities.TransportMessageDisplayGroup>
    {
        public TransportMessageDisplayGroupRepository(IxraNix context, 
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Takes the owning collection's id from the group's own foreign key and passes it to the
        /// base helper with the flag set to true. The identifier must hold a boxed long.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            List<TypeWithIdentifier> parents = new List<TypeWithIdentifier>();

            IQueryable<long> parentIds = this._context.TransportMessageDisplayGroups
                .Where(e => e.Id == (long)identifier)
                .Select(e => e.TransportMessageDisplayGroupCollectionId);
            await this._GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection>(parentIds, parents, true).ConfigureAwait(false);
            return parents;
        }

        protected override IQueryable<DAL.Entities.TransportMessageDisplayGroup> GetQuery()
        {
            return GetQuery(this._context);
        }

        public static IQueryable<DAL.Entities.TransportMessageDisplayGroup> GetQuery(IxraNix context)
        {
            // Because the targets are included here, every caller of this static query gets them
            // loaded, not only this repository.
            return context.TransportMessageDisplayGroups
                .Include(m => m.TransportMessageDisplayGroupTargets);
        }
    }
}
