/*
 * Repository for directory partners, stored with the data-layer DirectoryEntry as their second
 * type. Only parent lookup is customised. It delegates to the static DirectoryEntryRepository
 * helper with this repository's context, so a partner resolves to the same parents as a directory
 * entry with that identifier.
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
using DirectoryPartner = Calvora.EvtaVel.Data.Directory.DirectoryPartner;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DirectoryPartnerRepository : BaseJalbeNorRepository<DirectoryPartner, DirectoryEntry>
    {
        public DirectoryPartnerRepository(IxraNix context, IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider, IMapper mapper
            , IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        { }

        /// <summary>
        /// The shared helper's list is returned unchanged, and nothing is added or filtered here.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            return await DirectoryEntryRepository.GetParentsTypeWithIdentifierAsync(this._context, identifier).ConfigureAwait(false);
        }
    }
}
