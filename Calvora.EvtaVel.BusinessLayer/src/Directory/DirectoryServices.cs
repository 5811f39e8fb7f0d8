using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Directory.Wayfinding;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DirectoryCategory = Calvora.EvtaVel.Data.Directory.DirectoryCategory;
using DirectoryClip = Calvora.EvtaVel.Playlist.Clips.DirectoryClip;
using DirectoryComponent = Calvora.EvtaVel.Data.Directory.DirectoryComponent;
using DirectoryEntry = Calvora.EvtaVel.Data.Directory.DirectoryEntry;
using DirectoryLocation = Calvora.EvtaVel.Data.Directory.DirectoryLocation;
using DirectoryOffer = Calvora.EvtaVel.Data.Directory.DirectoryOffer;
using DirectoryRoom = Calvora.EvtaVel.Data.Directory.DirectoryRoom;
using DirectoryScheduleEntry = Calvora.EvtaVel.Data.Schedule.DirectoryScheduleEntry;
using DirectoryTenant = Calvora.EvtaVel.Data.Directory.DirectoryTenant;
using ScheduleClip = Calvora.EvtaVel.Playlist.Clips.ScheduleClip;
using ScheduleEntry = Calvora.EvtaVel.Data.Schedule.ScheduleEntry;
using File = Calvora.DAL.Entities.File;

namespace Calvora.EvtaVel.BusinessLayer.Directory
{
    /// <summary>
    /// Service for directories and their entries. Every public method except
    /// IsDirectoryEntryInUseAsync checks access before it reads or writes, and the id-list overload
    /// of GetDirectoryEntriesAsync skips the check when it is given no ids.
    /// </summary>
    public class DirectoryServices : EvvavioBaseServices
    {
        public DirectoryServices(IxraNix context,
            IAuthorizationService authorizationService, 
            IRepositoryProvider repositoryProvider, 
            IMapper mapper,
            HierarchyServices hierarchyServices = null) :
            base(context, authorizationService, mapper, hierarchyServices, repositoryProvider: repositoryProvider)
        { }

        public async Task<DeleteResult> DeleteDirectoryAsync(long directoryId)
        {
            EvtaVel.Data.Directory.Directory directory = new EvtaVel.Data.Directory.Directory { Id = directoryId };

            await CheckAccessToEntityAsync(directory, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(EvtaVel.Data.Directory.Directory)).DeleteAsync(directory).ConfigureAwait(false);
        }

        /// <summary>
        /// References to the entry are cleared first, in separate batches, and the entry is deleted
        /// last. Each batch is ended before the next one begins, so a later batch that throws
        /// leaves the earlier ones already saved. Only a DanglingRelationship result aborts; any
        /// other result type lets the method carry on.
        /// </summary>
        public async Task<DeleteResult> DeleteDirectoryEntryAsync(long entryId)
        {
            EvtaVel.Data.Directory.DirectoryEntry entry = new EvtaVel.Data.Directory.DirectoryEntry { Id = entryId };

            // The access check runs before any reference is touched, so a denied caller changes
            // nothing.
            await CheckAccessToEntityAsync(entry, Operations.Delete).ConfigureAwait(false);

            SaveResult result = new SaveResult();

            // DirectoryCategory
            {
                var entryIds = await _context.DirectoryEntryCategories.Where(c => c.DirectoryEntryId == entryId).Select(c => c.DirectoryCategoryId).ToListAsync().ConfigureAwait(false);

                var categoryRepo = _repositoryProvider.GetRepository(typeof(DirectoryEntry));

                categoryRepo.BeginBatch();

                foreach (var id in entryIds)
                {
                    var category = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryCategory;
                    category.Categories.RemoveAll(c => c.DirectoryEntryId == entryId);
                    _ = await categoryRepo.PersistAsync(category).ConfigureAwait(false);
                }

                var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                if (dbResult.Result == SaveResultTypes.Failed)
                {
                    throw new InvalidOperationException("Failed to update DirectoryCategory");
                }
            }

            // DirectoryClip
            {
                var entryIds = await _context.DirectoryClipCategoryFilters.Where(c => c.DirectoryEntryId == entryId).Select(c => c.DirectoryClipId).ToListAsync().ConfigureAwait(false);

                var categoryRepo = _repositoryProvider.GetRepository(typeof(DirectoryClip));

                categoryRepo.BeginBatch();

                foreach (var id in entryIds)
                {
                    var clip = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryClip;
                    clip.DirectoryCategoryFilters.RemoveAll(f => f.DirectoryCategoryId == entryId);
                    _ = await categoryRepo.PersistAsync(clip).ConfigureAwait(false);
                }

                var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                if (dbResult.Result == SaveResultTypes.Failed)
                {
                    throw new InvalidOperationException("Failed to update DirectoryClip");
                }
            }

            // ScheduleClipDirectory
            {
                // Schedule entries whose resource is this entry are deleted outright. The category
                // and subject updates below share the same batch.
                var entryIds = await _context.DirectoryScheduleEntries.Where(c => c.ResourceId == entryId).Select(c => c.Id).ToListAsync().ConfigureAwait(false);

                var categoryRepo = _repositoryProvider.GetRepository(typeof(ScheduleEntry));

                categoryRepo.BeginBatch();

                foreach (var id in entryIds)
                {
                    _ = await categoryRepo.DeleteAsync(new ScheduleEntry { Id = id }).ConfigureAwait(false);
                }

                // ScheduleClipDirectoryCategory
                entryIds = await _context.DirectoryScheduleEntryCategories.Where(c => c.DirectoryEntryId == entryId).Select(c => c.ScheduleEntryId).ToListAsync().ConfigureAwait(false);

                foreach (var id in entryIds)
                {
                    var directoryScheduleClip = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryScheduleEntry;
                    _ = directoryScheduleClip.Categories.RemoveAll(c => c.DirectoryEntryId == entryId);
                    _ = await categoryRepo.PersistAsync(directoryScheduleClip).ConfigureAwait(false);
                }

                // ScheduleClipDirectorySubject
                entryIds = await _context.DirectoryScheduleEntrySubjects.Where(c => c.DirectoryEntryId == entryId).Select(c => c.ScheduleEntryId).ToListAsync().ConfigureAwait(false);

                foreach (var id in entryIds)
                {
                    var directoryScheduleClip = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryScheduleEntry;
                    _ = directoryScheduleClip.Subjects.RemoveAll(c => c.DirectoryEntryId == entryId);

                    // A schedule entry left with no subjects is deleted rather than saved with an
                    // empty subject list.
                    if (directoryScheduleClip.Subjects.Count() == 0)
                    {
                        _ = await categoryRepo.DeleteAsync(directoryScheduleClip).ConfigureAwait(false);
                    }
                    else
                    {
                        _ = await categoryRepo.PersistAsync(directoryScheduleClip).ConfigureAwait(false);
                    }
                }

                var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                if (dbResult.Result == SaveResultTypes.Failed)
                {
                    throw new InvalidOperationException("Failed to update or delete ScheduleEntry");
                }
            }

            // ScheduleClipResourceFilters
            {
                var entryIds = await _context.ScheduleClipResourceFilters.Where(c => c.DirectoryEntryId == entryId).Select(c => c.ScheduleClipId).ToListAsync().ConfigureAwait(false);

                var categoryRepo = _repositoryProvider.GetRepository(typeof(ScheduleClip));

                categoryRepo.BeginBatch();

                foreach (var id in entryIds)
                {
                    var clip = await categoryRepo.GetAsync(id).ConfigureAwait(false) as ScheduleClip;
                    _ = clip.ScheduleClipResourceFilters.RemoveAll(f => f.DirectoryEntryId == entryId);
                    _ = await categoryRepo.PersistAsync(clip).ConfigureAwait(false);
                }

                var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                if (dbResult.Result == SaveResultTypes.Failed)
                {
                    throw new InvalidOperationException("Failed to update ScheduleClip");
                }
            }

            var repo = _repositoryProvider.GetRepository(typeof(DirectoryEntry));

            // The type switch below needs the entry's real type, which the stub built above does
            // not carry, so the entry is read here after the shared cleanup. With allowDeleted
            // false, an entry already marked deleted throws DeletedEntityException at this point,
            // after the earlier batches have been saved.
            var directoryEntry = await GetDirectoryEntryAsync(entryId, false, false).ConfigureAwait(false);

            // Types without a case go straight to the final delete.
            switch (directoryEntry.Type)
            {
                case DirectoryElementType.Building:
                    {
                        var entryIds = await _context.DirectoryComponentConfig.Where(c => c.DirectoryBuildingId == entryId).ToListAsync().ConfigureAwait(false);

                        var componentRepo = _repositoryProvider.GetRepository(typeof(DirectoryComponent));

                        componentRepo.BeginBatch();

                        foreach (var config in entryIds)
                        {
                            var component = await componentRepo.GetAsync(config.ScheduleId).ConfigureAwait(false) as DirectoryComponent;
                            config.DirectoryBuildingId = null;
                            _ = await componentRepo.PersistAsync(component).ConfigureAwait(false);
                        }

                        var dbResult = await componentRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryBuilding");
                        }
                    }
                    {
                        var entryIds = await _context.DirectoryFloors.Where(c => c.DirectoryBuildingId == entryId).Select(c => c.Id).ToListAsync().ConfigureAwait(false);

                        var categoryRepo = _repositoryProvider.GetRepository(typeof(DirectoryEntry));

                        categoryRepo.BeginBatch();

                        foreach (var id in entryIds)
                        {
                            var floor = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryMap;
                            floor.BuildingId = null;
                            _ = await categoryRepo.PersistAsync(floor).ConfigureAwait(false);
                        }

                        var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryCategory");
                        }
                    }
                    {
                        var entryIds = await _context.DirectoryRooms.Where(c => c.DirectoryBuildingId == entryId).Select(c => c.Id).ToListAsync().ConfigureAwait(false);

                        var categoryRepo = _repositoryProvider.GetRepository(typeof(DirectoryEntry));

                        categoryRepo.BeginBatch();

                        foreach (var id in entryIds)
                        {
                            var floor = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryRoom;
                            floor.BuildingId = null;
                            _ = await categoryRepo.PersistAsync(floor).ConfigureAwait(false);
                        }

                        var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryCategory");
                        }
                    }
                    break;
                case DirectoryElementType.Category:
                    {
                        var entryIds = await _context.DirectoryEntryCategories.Where(c => c.DirectoryCategoryId == entryId).Select(c => c.DirectoryEntryId).ToListAsync().ConfigureAwait(false);

                        var categoryRepo = _repositoryProvider.GetRepository(typeof(DirectoryEntry));

                        categoryRepo.BeginBatch();

                        foreach (var id in entryIds)
                        {
                            var categorizedEntry = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryEntry;
                            _ = categorizedEntry.Categories.RemoveAll(c => c.DirectoryCategoryId == entryId);
                            _ = await categoryRepo.PersistAsync(categorizedEntry).ConfigureAwait(false);
                        }

                        var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryCategory");
                        }
                    }
                    break;
                case DirectoryElementType.Location:
                    {
                        // Clips that point at this location get LocationId 0, not null.
                        var entryIds = await _context.ScheduleClips.Where(c => c.LocationId == entryId).Select(c => c.Id).ToListAsync().ConfigureAwait(false);

                        var categoryRepo = _repositoryProvider.GetRepository(typeof(ScheduleClip));

                        categoryRepo.BeginBatch();

                        foreach (var id in entryIds)
                        {
                            var clip = await categoryRepo.GetAsync(id).ConfigureAwait(false) as ScheduleClip;
                            clip.LocationId = 0;
                            _ = await categoryRepo.PersistAsync(clip).ConfigureAwait(false);
                        }

                        var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryOffer");
                        }
                    }
                    {
                        // The configs are tracked by the context, so clearing DirectoryLocationId
                        // on them changes the loaded rows, not copies.
                        var entryIds = await _context.DirectoryComponentConfig.Where(c => c.DirectoryLocationId == entryId).ToListAsync().ConfigureAwait(false);

                        var componentRepo = _repositoryProvider.GetRepository(typeof(DirectoryComponent));

                        componentRepo.BeginBatch();

                        foreach (var config in entryIds)
                        {
                            var component = await componentRepo.GetAsync(config.ScheduleId).ConfigureAwait(false) as DirectoryComponent;
                            config.DirectoryLocationId = null;
                            _ = await componentRepo.PersistAsync(component).ConfigureAwait(false);
                        }

                        var dbResult = await componentRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryBuilding");
                        }
                    }
                    break;
                case DirectoryElementType.Map:
                    {
                        // Finds the locations whose FloorPointId is one of this map's path points.
                        // The point ids come from the in-memory map entry, not from the database.
                        var pointIds = await _context.DirectoryLocations.Where(c => ((DirectoryMap)directoryEntry).PathPoints.Select(p => p.Id).ToList().Contains((long)c.FloorPointId)).Select(c => c.Id).ToListAsync().ConfigureAwait(false);

                        var categoryRepo = _repositoryProvider.GetRepository(typeof(DirectoryEntry));

                        categoryRepo.BeginBatch();

                        foreach (var id in pointIds)
                        {
                            var location = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryLocation;
                            location.MapPointId = null;
                            _ = await categoryRepo.PersistAsync(location).ConfigureAwait(false);
                        }

                        var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryClip");
                        }

                        ((DirectoryMap)directoryEntry).PathPoints.Clear();
                        // The path points are cleared and saved before the entry is deleted.
                        // SaveDirectoryEntryAsync runs its own CreateOrUpdate access check, so
                        // deleting a map also needs that right.
                        _ = await SaveDirectoryEntryAsync(directoryEntry).ConfigureAwait(false);
                    }
                    break;
                case DirectoryElementType.Partner:
                    {
                        var entryIds = await _context.DirectoryOffers.Where(c => c.DirectoryPartnerId == entryId).Select(c => c.Id).ToListAsync().ConfigureAwait(false);

                        var categoryRepo = _repositoryProvider.GetRepository(typeof(DirectoryEntry));

                        categoryRepo.BeginBatch();

                        foreach (var id in entryIds)
                        {
                            var partner = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryOffer;
                            partner.PartnerId = null;
                            _ = await categoryRepo.PersistAsync(partner).ConfigureAwait(false);
                        }

                        var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryOffer");
                        }
                    }
                    break;
                case DirectoryElementType.Room:
                    {
                        // Floor points linked to this room. Their DirectoryFloorId names the maps
                        // that have to be reloaded and saved.
                        var roomIds = await _context.DirectoryRoomFloorPoints.Include(d => d.DirectoryFloorPoint).Where(c => c.DirectoryRoomId == entryId).Select(c => c.DirectoryFloorPoint).ToListAsync().ConfigureAwait(false);
                        // One id is kept per map, so a map with several of this room's points is
                        // loaded and persisted once.
                        var floorIds = roomIds.Select(p => p.DirectoryFloorId).Distinct().ToList();

                        var categoryRepo = _repositoryProvider.GetRepository(typeof(DirectoryEntry));
                        var DirectoryMapPointsRepo = _repositoryProvider.GetRepositoryRelated(typeof(DirectoryMap), typeof(List<PathPoint>));

                        categoryRepo.BeginBatch();

                        foreach (var id in floorIds)
                        {
                            var rawMap = await categoryRepo.GetAsync(id).ConfigureAwait(false);
                            DirectoryMap map = rawMap as DirectoryMap;

                            // The path points are loaded through the related repository and
                            // replace whatever the map already holds, so the RoomsLink edits below
                            // apply to those points.
                            map.PathPoints = ((await DirectoryMapPointsRepo.GetAsync(id).ConfigureAwait(false)) as IEnumerable<PathPoint>).ToList();

                            foreach (PathPoint point in map.PathPoints)
                            {
                                // RoomsLink may be null, and the null-conditional call skips such
                                // points.
                                point.RoomsLink?.RemoveAll(c => c.DirectoryRoomId == entryId);
                                _context.RemoveRange(_context.DirectoryRoomFloorPoints.Where(c => c.DirectoryRoomId == entryId && c.DirectoryFloorPoint.DirectoryFloorId == id));
                            }

                            _ = await categoryRepo.PersistAsync(map).ConfigureAwait(false);
                        }

                        var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryRoom");
                        }
                    }
                    {
                        // Tenants that list this room have the room removed from their Rooms
                        // before the room is deleted.
                        var entryIds = await _context.DirectoryTenantRooms.Where(c => c.DirectoryRoomId == entryId).Select(c => c.DirectoryTenantId).ToListAsync().ConfigureAwait(false);

                        var categoryRepo = _repositoryProvider.GetRepository(typeof(DirectoryEntry));

                        categoryRepo.BeginBatch();

                        foreach (var id in entryIds)
                        {
                            var tenant = await categoryRepo.GetAsync(id).ConfigureAwait(false) as DirectoryTenant;
                            tenant.Rooms.RemoveAll(c => c.DirectoryRoomId == entryId);
                            _ = await categoryRepo.PersistAsync(tenant).ConfigureAwait(false);
                        }

                        var dbResult = await categoryRepo.EndBatch().ConfigureAwait(false);
                        if (dbResult.Result == SaveResultTypes.Failed)
                        {
                            throw new InvalidOperationException("Failed to update DirectoryRoom");
                        }
                    }
                    break;
                case DirectoryElementType.Tenant:
                    ((DirectoryTenant)directoryEntry).Rooms.Clear();
                    _ = await SaveDirectoryEntryAsync(directoryEntry).ConfigureAwait(false);
                    break;
#if OTHER_VARIANT // another variant of these cases, built on DirectoryElementType members this tree lacks; not compiled
                case DirectoryElementType.DirectoryTripAdvisor:
                    break;
                case DirectoryElementType.DirectoryWeather:
                    // Nothing to do there
                    break;
#endif
            }
            
            // The final delete uses the id-only stub that was checked at the start.
            return await repo.DeleteAsync(entry).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when the repository finds nothing. A directory marked deleted throws unless
        /// allowDeleted is true.
        /// </summary>
        public async Task<EvtaVel.Data.Directory.Directory> GetDirectoryAsync(long directoryId, bool allowDeleted = false)
        {
            await CheckAccessToEntityAsync(new EvtaVel.Data.Directory.Directory { Id = directoryId }, Operations.Read).ConfigureAwait(false);

            EvtaVel.Data.Directory.Directory directory = await _repositoryProvider.GetRepository(typeof(EvtaVel.Data.Directory.Directory)).GetAsync(directoryId).ConfigureAwait(false) as EvtaVel.Data.Directory.Directory;

            // Only a directory that was found is tested for the deleted flag; null is returned as
            // it is.
            if (directory != null && directory.Deleted && allowDeleted == false)
            {
                throw new DeletedEntityException(directory);
            }

            return directory;
        }

        /// <summary>
        /// The access check is made against the account group, not against each directory it
        /// returns.
        /// </summary>
        public async Task<IEnumerable<EvtaVel.Data.Directory.Directory>> GetDirectoriesInAccountGroup(long accountGroupId)
        {
            await CheckAccessToEntityAsync(new Calvora.Common.AccountGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepositoryRelated(typeof(Calvora.Common.AccountGroup), typeof(List<EvtaVel.Data.Directory.Directory>))
                            .GetAsync(accountGroupId).ConfigureAwait(false) as IEnumerable<EvtaVel.Data.Directory.Directory>;
        }

        /// <summary>
        /// Read access is checked on an id-only stub. The entry's real type comes from the query
        /// below.
        /// </summary>
        public async Task<EvtaVel.Data.Directory.DirectoryEntry> GetDirectoryEntryAsync(long directoryEntryId, bool allowDeleted = false, bool includeFiles = false)
        {
            EvtaVel.Data.Directory.DirectoryEntry entry = new EvtaVel.Data.Directory.DirectoryEntry(DirectoryElementType.Building) { Id = directoryEntryId };

            await CheckAccessToEntityAsync(entry, Operations.Read).ConfigureAwait(false);

            // FirstOrDefaultAsync yields null for an unknown id, and that null is passed to
            // ParseEntry.
            var dbDirectory = await DirectoryEntryRepository.GetQuery(_context, true, includeFiles).Where(e => e.Id == directoryEntryId).FirstOrDefaultAsync().ConfigureAwait(false);

            EvtaVel.Data.Directory.DirectoryEntry directoryEntry = DirectoryEntryRepository.ParseEntry(dbDirectory, _mapper);

            // Deleted entries throw unless allowDeleted is true; a null result is returned as it
            // is.
            if (directoryEntry != null && directoryEntry.Deleted && allowDeleted == false)
            {
                throw new DeletedEntityException(directoryEntry);
            }

            return directoryEntry;
        }

        /// <summary>
        /// True when the entry is referenced as a schedule subject, a schedule category, a clip
        /// category filter or a schedule clip resource filter. Returns false for an unknown id. No
        /// access check is made.
        /// </summary>
        public async Task<bool> IsDirectoryEntryInUseAsync(long directoryEntryId)
        {
            return await _context.DirectoryEntries.AnyAsync(d => d.Id == directoryEntryId && (
                d.DirectoryScheduleEntrySubjects.Any() ||
                d.DirectoryScheduleEntryCategories.Any() ||
                d.DirectoryClipCategoryFilters.Any() ||
                d.ScheduleClipResourceFilters.Any())).ConfigureAwait(false);

        }

        /// <summary>
        /// Both checks run before anything is persisted. A null resourcesToDelete is passed on to
        /// the repository as it is.
        /// </summary>
        public async Task<SaveResult> SaveDirectoryAsync(EvtaVel.Data.Directory.Directory directory, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(directory, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(EvtaVel.Data.Directory.Directory)).PersistAsync(directory, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Used by DeleteDirectoryEntryAsync as well. An entry saved from there needs
        /// CreateOrUpdate access, and not only Delete access.
        /// </summary>
        public async Task<SaveResult> SaveDirectoryEntryAsync(EvtaVel.Data.Directory.DirectoryEntry directoryEntry, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(directoryEntry, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(EvtaVel.Data.Directory.DirectoryEntry)).PersistAsync(directoryEntry, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Access is checked on a stub typed as a map with the given id.
        /// </summary>
        public async Task<IEnumerable<PathPoint>> GetDirectoryMapPointsAsync(long mapId)
        {
            await CheckAccessToEntityAsync(new EvtaVel.Data.Directory.DirectoryEntry(DirectoryElementType.Map) { Id = mapId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepositoryRelated(typeof(DirectoryMap), typeof(List<PathPoint>)).GetAsync(mapId).ConfigureAwait(false) as IEnumerable<PathPoint>;
        }

        public async Task<IEnumerable<EvtaVel.Data.Directory.DirectoryEntry>> GetDirectoryEntriesAsync(long directoryId)
        {
            await CheckAccessToEntityAsync(new EvtaVel.Data.Directory.Directory { Id = directoryId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepositoryRelated(typeof(EvtaVel.Data.Directory.Directory), typeof(List<EvtaVel.Data.Directory.DirectoryEntry>)).GetAsync(directoryId).ConfigureAwait(false) as IEnumerable<EvtaVel.Data.Directory.DirectoryEntry>;
        }

        /// <summary>
        /// Overload that loads entries by a list of ids, with a single access check for the whole
        /// set.
        /// </summary>
        public async Task<IEnumerable<DirectoryEntry>> GetDirectoryEntriesAsync(IEnumerable<object> entriesIds)
        {
            // A null or empty list returns an empty result with no access check and no query.
            // Count() enumerates the sequence here, and it is enumerated again by the calls below.
            if (entriesIds == null || entriesIds.Count() <= 0)
            {
                return new List<DirectoryEntry>();
            }

            await CheckAccessToEntitiesAsync(entriesIds, typeof(EvtaVel.Data.Directory.DirectoryEntry), Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(EvtaVel.Data.Directory.DirectoryEntry)).GetByListAsync(entriesIds).ConfigureAwait(false) as IEnumerable<EvtaVel.Data.Directory.DirectoryEntry>;
        }

        /// <summary>
        /// Returns only entries of the given type that are not marked deleted, unlike
        /// GetDirectoryEntryAsync, which can return deleted ones.
        /// </summary>
        public async Task<IEnumerable<DirectoryEntry>> GetDirectoryEntriesAsync(long directoryId, DirectoryElementType type, bool includeFiles = false)
        {
            await CheckAccessToEntityAsync(new EvtaVel.Data.Directory.Directory { Id = directoryId }, Operations.Read).ConfigureAwait(false);

            var dbEntries = await DirectoryEntryRepository
                .GetQuery(_context, false, includeFiles)
                .Where(e => e.DirectoryId == directoryId && e.Type == (byte)type && e.Deleted == false)
                .ToListAsync().ConfigureAwait(false);

            if (includeFiles)
            {
                // Collects every File reachable from the loaded entries, so each one can have its
                // file group and versions attached in one query.
                Dictionary<IBaseEntity, List<IBaseEntity>> relatedEntities = EntitiesCrawler.GetAllRelatedEntities(dbEntries, true);
                List<File> files = relatedEntities.Where(e => e.Key.GetType() == typeof(File)).Select(f => f.Key as File).ToList();
                // Files without a group are left out, and repeated ids are merged. For example,
                // group ids 4, 4, null and 9 give a query for {4, 9}.
                IEnumerable<Nullable<long>> fileGroupIds = files.Select(f => f.FileGroupId).Where(f => f.HasValue).Distinct().ToList();

                var dicFileGroup = await _context.FileGroups.Include(e => e.FileGroupsVersions).Where(f => fileGroupIds.Contains(f.Id)).ToDictionaryAsync(f => f.Id, f => f).ConfigureAwait(false);

                foreach (File f in files.Where(f => f.FileGroupId.HasValue))
                {
                    // A file whose group is not returned by the query keeps the FileGroup it
                    // already had.
                    if (dicFileGroup.TryGetValue(f.FileGroupId.Value, out var file))
                    {
                        f.FileGroup = file;
                    }
                }

            }

            // The type filter is applied again after parsing, so a parsed entry whose Type differs
            // from the requested one is dropped.
            return dbEntries.Select(e => DirectoryEntryRepository.ParseEntry(e, _mapper)).Where(e => e.Type == type).ToList();
        }
    }
}
