/*
 * Serves map entries from the directory through the shared repository base, over the same
 * DirectoryEntries set as the other entry kinds. Its parent lookup reuses
 * DirectoryEntryRepository, so a map's parent is its directory.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Directory;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DirectoryMapRepository : BaseJalbeNorRepository<DirectoryMap, DAL.Entities.DirectoryEntry>
    {
        public DirectoryMapRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            // Gives a Directory-typed pair with the row's DirectoryId. The list is empty when no
            // row has the given Id.
            return await DirectoryEntryRepository.GetParentsTypeWithIdentifierAsync(_context, identifier)
                                .ConfigureAwait(false);
        }
    }
}
