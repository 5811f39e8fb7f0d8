/*
 * Repository for directory tenants, paired with the data-layer DirectoryEntry. Parent lookup is
 * the only behaviour it changes. It defers to the static DirectoryEntryRepository helper, so
 * tenants share the directory entry parent chain.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Directory;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DirectoryEntry = Calvora.EvtaVel.Data.Directory.DirectoryEntry;
using DirectoryTenant = Calvora.EvtaVel.Data.Directory.DirectoryTenant;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DirectoryTenantRepository : BaseJalbeNorRepository<DirectoryTenant, DirectoryEntry>
    {
        public DirectoryTenantRepository(IxraNix context, IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider, IMapper mapper
            , IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        { }

        /// <summary>
        /// Delegates with this repository's context and returns the helper's list as is, with no
        /// extra filtering.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            return await DirectoryEntryRepository.GetParentsTypeWithIdentifierAsync(this._context, identifier).ConfigureAwait(false);
        }
    }
}
