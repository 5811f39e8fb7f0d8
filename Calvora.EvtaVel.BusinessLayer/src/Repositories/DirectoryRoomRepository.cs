/*
 * Repository for directory rooms, paired with the data-layer DirectoryEntry. Parent lookup is its
 * only override. That override calls the static DirectoryEntryRepository helper, so rooms and
 * directory entries report their parents the same way.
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
using DirectoryRoom = Calvora.EvtaVel.Data.Directory.DirectoryRoom;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DirectoryRoomRepository : BaseJalbeNorRepository<DirectoryRoom, DirectoryEntry>
    {
        public DirectoryRoomRepository(IxraNix context, IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider, IMapper mapper
            , IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        { }

        /// <summary>
        /// Passing this._context keeps the parent query on the same context as this repository's
        /// other reads.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            return await DirectoryEntryRepository.GetParentsTypeWithIdentifierAsync(this._context, identifier).ConfigureAwait(false);
        }
    }
}
