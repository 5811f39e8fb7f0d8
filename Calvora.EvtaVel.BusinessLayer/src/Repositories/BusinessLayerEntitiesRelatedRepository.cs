/*
 * Supplies three loaders that take a parent's identifier and read that parent's child rows from
 * the database context: the entries of a directory, the directories of an account group, and the
 * path points of one directory map floor. Each loader overrides only the database read and
 * inherits everything else from the base related repository. The entry loader also overrides the
 * conversion step. It turns each row into a data object through the shared
 * DirectoryEntryRepository parsing and keeps only the rows that parse.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Products.Player;
using Calvora.ServerFileStore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using DirectoryEntry = Calvora.EvtaVel.Data.Directory.DirectoryEntry;
using Wayfinding = Calvora.EvtaVel.Data.Directory.Wayfinding;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    /// <summary>
    /// Child list of a directory, holding its entries. They are read as DAL entries and parsed into
    /// data-layer DirectoryEntry objects.
    /// </summary>
    public class DirectoryEntriesRelatedRepository : BaseJalbeNorRelatedRepository<EvtaVel.Data.Directory.Directory, List<DirectoryEntry>, DirectoryEntry>
    {
        public DirectoryEntriesRelatedRepository(IxraNix context, IAuthorizationService authorizationService
            , IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, mapper, updateNotifierService, logger)
        { }

        /// <summary>
        /// Replaces the default conversion. Each row from _GetDatabaseEntitiesAsync goes to
        /// DirectoryEntryRepository.ParseEntry with this repository's mapper, and the results are
        /// kept in the order read. A directory with no entries yields an empty list, not null.
        /// </summary>
        protected override async Task<IEnumerable<IBaseEntity>> _GetAsync(object identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            var results = new List<DirectoryEntry>();
            foreach (var dbEntity in await this._GetDatabaseEntitiesAsync(identifier).ConfigureAwait(false))
            {
                // ParseEntry can return null for a row, and such rows are skipped. For example,
                // five rows of which two parse to null give a three-item list.
                var visibleItemThatCouldBeUsed = DirectoryEntryRepository.ParseEntry(dbEntity as Calvora.DAL.Entities.DirectoryEntry, this._mapper);
                if (visibleItemThatCouldBeUsed != null)
                    results.Add(visibleItemThatCouldBeUsed);
            }
            return results;
        }

        protected override async Task<IEnumerable<Calvora.DAL.NorleTroEntity>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Starts from the shared entry query with both flags false, then keeps the directory's
            // entries that are not soft-deleted. The identifier must be a boxed long, because
            // unboxing a boxed int throws InvalidCastException.
            return await DirectoryEntryRepository.GetQuery(this._context, false, false)
                    .Where(pz => pz.DirectoryId == (long)identifier && !pz.Deleted)
                    .ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Directories owned by an account group. Only the read is overridden here, so conversion of
    /// each DAL Directory is inherited.
    /// </summary>
    public class AccountGroupDirectoriesRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.AccountGroup, List<EvtaVel.Data.Directory.Directory>, EvtaVel.Data.Directory.Directory, Calvora.DAL.Entities.Directory>
    {
        public AccountGroupDirectoriesRelatedRepository(IxraNix context, IAuthorizationService authorizationService
            , IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, mapper, updateNotifierService, logger)
        { }

        protected override async Task<IEnumerable<Calvora.DAL.Entities.Directory>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Matches on GroupAccountId and skips directories flagged Deleted. The identifier is
            // unboxed as long.
            return await this._context.Directories.Where(f => f.GroupAccountId == (long)identifier && !f.Deleted)
                                                     .ToListAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Path points of one directory map floor, loaded from DirectoryFloorPoints.
    /// </summary>
    public class DirectoryMapPointsRelatedRepository : BaseJalbeNorRelatedRepository<EvtaVel.Data.Directory.DirectoryMap, List<Wayfinding.PathPoint>, Wayfinding.PathPoint, DirectoryFloorPoint>
    {
        public DirectoryMapPointsRelatedRepository(IxraNix context, IAuthorizationService authorizationService
            , IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
            : base(context, authorizationService, mapper, updateNotifierService, logger)
        { }

        protected override async Task<IEnumerable<DirectoryFloorPoint>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The identifier is a floor id. Point links and room associations are eager-loaded in
            // the same query, so those navigations are filled on the returned entities. No
            // deletion flag is checked, so every point on the floor is returned.
            return await this._context.DirectoryFloorPoints
                .Where(f => f.DirectoryFloorId == (long)identifier)
                .Include(p => p.FloorPointLinksFloorPointId1Navigation)
                .Include(p => p.DirectoryRoomFloorPoints)
                .ToListAsync().ConfigureAwait(false);
        }
    }
}
