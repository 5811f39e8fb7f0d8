/*
 * Serves Directory objects with their entries and finds everything a directory hangs under.
 * GetAsync loads the directory through the base repository, then fills Entries using
 * DirectoryEntryRepository's static query and its ParseEntry method. Parent lookup gathers clips,
 * schedules, directory components and the owning account group through the base helper
 * _GetParentsTypeWithIdentifierAsync, passing one shared list to each call.
 */
using System.Collections.Generic;
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using System;
using System.Linq;
using Calvora.EvtaVel.Data.Directory;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DirectoryRepository : BaseJalbeNorNumericalRepository<Calvora.EvtaVel.Data.Directory.Directory, DAL.Entities.Directory>
    {
        public DirectoryRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper, 
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context,
            authorizationService,
            repositoryProvider,
            mapper,
            updateNotifierService,
            logger)
        {
        }

        /// <summary>
        /// The directory comes with its entries that are not deleted, each read as its own entry type.
        /// </summary>
        public override async Task<Calvora.Common.IBaseEntity> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken = default)
        {
            // The as cast gives null when the base result is missing or is not a Directory, and
            // the method then returns null without loading entries. Otherwise Entries is replaced
            // by the loaded list, not merged with it.
            var directory = await base.GetAsync(identifier, cancellationToken).ConfigureAwait(false) as Calvora.EvtaVel.Data.Directory.Directory;
            // Rows are read with the cancellation token and then parsed in memory. Rows that
            // ParseEntry turns into null are dropped, so Entries can hold fewer items than the
            // directory has rows.
            if (directory != null)
                directory.Entries = (await DirectoryEntryRepository.GetQuery(_context).Where(e => e.DirectoryId == directory.Id).ToListAsync(cancellationToken).ConfigureAwait(false))
                    .Select(e => DirectoryEntryRepository.ParseEntry(e, _mapper)).Where(e => e != null).ToList();
            return directory;
        }

        /// <summary>
        /// Four lookups run in this order against one list: clips, schedules, directory components,
        /// then the account group. Only the account-group call passes true as the last argument,
        /// and every (long) cast requires a boxed long identifier.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<TypeWithIdentifier>();

            //le cui clip DirectoryClip hanno id i
            var parentIdentifiers_1 = _context.DirectoryClips.Where(p => p.DirectoryId == ((long)identifier)).Select(p => p.PlaylistElementId);
            await _GetParentsTypeWithIdentifierAsync<long, Clip>(parentIdentifiers_1, parents, false).ConfigureAwait(false);

            // schedule
            var parentIdentifiers_2 = _context.DirectorySchedules.Where(p => p.DirectoryId == ((long)identifier)).Select(p => p.Id);
            await _GetParentsTypeWithIdentifierAsync<long, EvtaVel.Data.Schedule.Schedule>(parentIdentifiers_2, parents, false).ConfigureAwait(false);

            // DirectoryComponent
            var parentIdentifiers_3 = _context.DirectoryComponentConfig.Where(p => p.DirectoryId == ((long)identifier)).Select(p => p.Id);
            await _GetParentsTypeWithIdentifierAsync<long, DirectoryComponent>(parentIdentifiers_3, parents, false).ConfigureAwait(false);

            //le directory hanno GroupAccountId in cui id = identifier
            var parentIdentifiers_4 = _context.Directories.Where(p => p.Id == ((long)identifier) && p.GroupAccountId != null).Select(p => p.GroupAccountId.Value);
            await _GetParentsTypeWithIdentifierAsync<long, Calvora.Common.AccountGroup>(parentIdentifiers_4, parents, true).ConfigureAwait(false);

            return parents;
        }
    }
}
