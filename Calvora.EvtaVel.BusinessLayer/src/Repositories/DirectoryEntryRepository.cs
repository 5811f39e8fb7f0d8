/*
 * Loads rows from the directory entry table and turns each one into the DirectoryEntry subclass
 * that its stored type asks for. GetAsync and GetByListAsync fetch rows through the base helpers
 * and then pass each row to ParseEntry, which picks an AutoMapper target from the row's type. The
 * static GetQuery fixes which related rows are eagerly loaded and whether deleted rows appear. The
 * static parent lookup takes the context as an argument, so the per-kind directory repositories
 * can share it without an instance of this class.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Directory;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DirectoryEntry = Calvora.EvtaVel.Data.Directory.DirectoryEntry;
using DirectoryBuilding = Calvora.EvtaVel.Data.Directory.DirectoryBuilding;
using DirectoryCategory = Calvora.EvtaVel.Data.Directory.DirectoryCategory;
using DirectoryDock = Calvora.EvtaVel.Data.Directory.DirectoryDock;
using DirectoryLocation = Calvora.EvtaVel.Data.Directory.DirectoryLocation;
using DirectoryOffer = Calvora.EvtaVel.Data.Directory.DirectoryOffer;
using DirectoryPartner = Calvora.EvtaVel.Data.Directory.DirectoryPartner;
using DirectoryRoom = Calvora.EvtaVel.Data.Directory.DirectoryRoom;
using DirectoryTenant = Calvora.EvtaVel.Data.Directory.DirectoryTenant;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DirectoryEntryRepository : BaseJalbeNorNumericalRepository<DirectoryEntry, DAL.Entities.DirectoryEntry>
    {
        public DirectoryEntryRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// Returns a typed entry, or null when no row is found. It also returns null when the row's
        /// type maps to no known entry class.
        /// </summary>
        public override async Task<IBaseEntity> GetAsync(object identifier, CancellationToken cancellationToken = default)
        {
            var dbEntry = await _GetDatabaseEntityAsync(identifier)
                        .ConfigureAwait(false);

            if (dbEntry is not null)
            {
                return ParseEntry(dbEntry, _mapper);
            }

            return null;
        }

        /// <summary>
        /// Rows whose type ParseEntry cannot resolve are dropped. The returned list can therefore
        /// be shorter than the list of identifiers.
        /// </summary>
        public override async Task<IEnumerable<IBaseEntity>> GetByListAsync(IEnumerable<object> identifiers, CancellationToken cancellationToken = default)
        {
            List<DirectoryEntry> result = new List<DirectoryEntry>();

            var dbEntries = await _GetDatabaseEntitiesAsync(identifiers)
                        .ConfigureAwait(false);

            foreach (var dbEntry in dbEntries)
            {
                DirectoryEntry entry = ParseEntry(dbEntry, _mapper);
                if (entry is not null)
                {
                    result.Add(entry);
                }
            }

            return result;
        }

        /// <summary>
        /// The instance query keeps the static defaults: deleted rows are excluded and file
        /// navigations are not loaded.
        /// </summary>
        protected override IQueryable<DAL.Entities.DirectoryEntry> GetQuery()
        {
            return GetQuery(_context);
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            return await GetParentsTypeWithIdentifierAsync(_context, identifier)
                    .ConfigureAwait(false);
        }

        /// <summary>
        /// Every entry's parent is the directory that holds it. The pair's type is always the
        /// Directory class, and its identifier is the row's DirectoryId.
        /// </summary>
        public static async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(IxraNix context, object identifier)
        {
            var type = typeof(EvtaVel.Data.Directory.Directory);
            // The identifier is unboxed to long inside the filter, so it must hold a long value. A
            // missing Id yields an empty list.
            return await context.DirectoryEntries
                            .Where(c => c.Id == (long)identifier)
                            .Select(p => new TypeWithIdentifier
                            {
                                EntityType = type,
                                Identifier = p.DirectoryId
                            }).ToListAsync()
                            .ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the shared query for directory entries. With allowDeleted false, rows flagged
        /// Deleted are filtered out. includeFiles adds the image, logo and contact file navigations
        /// on top of the standard includes.
        /// </summary>
        public static IQueryable<DAL.Entities.DirectoryEntry> GetQuery(IxraNix context, bool allowDeleted = false, bool includeFiles = false)
        {
            // Each type-specific navigation is included whatever the row's actual type. Rooms also
            // bring their floor points, and tenants bring their tenant rooms.
            var entries = context.DirectoryEntries
                            .Include(p => p.DirectoryBuilding)
                            .Include(p => p.DirectoryCategory)
                            .Include(p => p.DirectoryDirection)
                            .Include(p => p.DirectoryDock)
                            .Include(p => p.DirectorySupplier)
                            .Include(p => p.DirectoryFloor)
                            .Include(p => p.DirectoryLocation)
                            .Include(p => p.DirectoryOffer)
                            .Include(p => p.DirectoryPartner)
                            .Include(p => p.DirectoryRoom)
                            .ThenInclude(s => s.DirectoryRoomFloorPoints)
                            .Include(p => p.DirectoryTenant)
                            .ThenInclude(s => s.DirectoryTenantRooms)
                            .Include(p => p.Categories)
                            .Include(p => p.DirectoryEntriesFontFamilies)
                            .Where(u => allowDeleted || !u.Deleted);
            // The file includes are added after the deleted filter. They change only what gets
            // loaded, not which rows match.
            if (includeFiles)
            {
                entries = entries.Include(p => p.DirectoryCategory.ImageFile)
                            .Include(p => p.DirectoryFloor.FloorImage)
                            .Include(p => p.DirectoryFloor.FloorImageRotated90)
                            .Include(p => p.DirectoryFloor.FloorImageRotated180)
                            .Include(p => p.DirectoryFloor.FloorImageRotated270)
                            .Include(p => p.DirectoryPartner.LogoEnFile)
                            .Include(p => p.DirectoryPartner.LogoFrFile)
                            .Include(p => p.DirectoryPartner.ImageEnFile)
                            .Include(p => p.DirectoryPartner.ImageFrFile)
                            .Include(p => p.DirectoryPartner.ContactEnFile)
                            .Include(p => p.DirectoryPartner.ContactFrFile)
                            .Include(p => p.DirectoryRoom.ImageFile)
                            .Include(p => p.DirectoryTenant.LogoEn)
                            .Include(p => p.DirectoryTenant.LogoFr)
                            .Include(p => p.DirectoryCategory.ImageFile)
                            .Include(p => p.DirectoryOffer.ImageFile);
            }

            return entries;
        }

        /// <summary>
        /// A null row gives a null entry. Any other row is mapped to the subclass chosen by its
        /// Type value.
        /// </summary>
        public static DirectoryEntry ParseEntry(DAL.Entities.DirectoryEntry dbEntry, IMapper mapper)
        {
            if (dbEntry == null)
            {
                return null;
            }

            DirectoryEntry entry = null;
            // The stored type is converted to int and cast to the enum. A value with no named case
            // falls through to the default branch below.
            DirectoryElementType type = (DirectoryElementType)Convert.ToInt32(dbEntry.Type);

            switch (type)
            {
                case DirectoryElementType.Building:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryBuilding>(dbEntry);
                    break;
                case DirectoryElementType.Category:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryCategory>(dbEntry);
                    break;
                case DirectoryElementType.Dock:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryDock>(dbEntry);
                    break;
                case DirectoryElementType.Location:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryLocation>(dbEntry);
                    break;
                case DirectoryElementType.Map:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryMap>(dbEntry);
                    break;
                case DirectoryElementType.Offer:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryOffer>(dbEntry);
                    break;
                case DirectoryElementType.Partner:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryPartner>(dbEntry);
                    break;
                case DirectoryElementType.Room:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryRoom>(dbEntry);
                    break;
                case DirectoryElementType.Status:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryStatus>(dbEntry);
                    break;
                case DirectoryElementType.Tenant:
                    entry = mapper.Map<DAL.Entities.DirectoryEntry, DirectoryTenant>(dbEntry);
                    break;
                // Unlisted types are matched by reflection. Each class returned by
                // GetAllDirectoryElementTypes is asked, through a public ValidateType method,
                // whether it accepts this type.
                default:
                    var entryTypes = DirectoryEntry.GetAllDirectoryElementTypes();
                    foreach (var entryType in entryTypes)
                    {
                        var validateMethod = entryType.GetMethod("ValidateType");
                        // Invoke is given a null target, so ValidateType has to be static, and its
                        // result is cast to bool. Classes without such a method are skipped.
                        if (validateMethod is not null && (bool)validateMethod.Invoke(null, new object[] { type }))
                        {
                            // The first class that accepts the type is used as the mapping target.
                            // The as cast leaves entry null when the mapped object is not a
                            // DirectoryEntry.
                            entry = mapper.Map(dbEntry, typeof(DAL.Entities.DirectoryEntry), entryType) as DirectoryEntry;
                            // This break leaves only the foreach loop. The break after it then
                            // ends the switch, and later candidate classes are never tried.
                            break;
                        }
                    }
                    break;
            }

            // Stays null when neither a named case nor any ValidateType accepted the type.
            return entry;
        }
    }
}
