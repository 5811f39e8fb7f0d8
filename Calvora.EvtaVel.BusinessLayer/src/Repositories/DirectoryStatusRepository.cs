/*
 * Repository for directory statuses, paired with the data-layer DirectoryEntry. Its one override
 * sends parent lookup to the static DirectoryEntryRepository helper, so a status resolves its
 * parents exactly as a directory entry does.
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

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DirectoryStatusRepository : BaseJalbeNorRepository<DirectoryStatus, DirectoryEntry>
    {
        public DirectoryStatusRepository(IxraNix context, IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider, IMapper mapper
            , IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        { }

        /// <summary>
        /// The helper's list is passed straight through, with the repository's own context.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            return await DirectoryEntryRepository.GetParentsTypeWithIdentifierAsync(this._context, identifier).ConfigureAwait(false);
        }
    }
}
