/*
 * Provides one generic repository for DirectoryEntry and its subtypes, plus a set of thin
 * subclasses that each fix the entry type. All reads and writes work on a single entry by numeric
 * id. _FetchAsync uses the IDirectoriesClient, while _GetAsync, _PersistAsync and _DeleteAsync use
 * DirectoryServices, which has a GodIdentity attached in the constructor. The subclasses add no
 * behaviour, so every one of them fetches, saves and deletes through the same DirectoryEntry
 * calls.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Directory;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    /// <summary>
    /// EntryType is constrained to DirectoryEntry and only selects the type argument passed to
    /// BaseIClientRepository; the service calls below work on DirectoryEntry and do not vary with
    /// it.
    /// </summary>
    public class BaseDirectoryEntryRepository<EntryType> : BaseIClientRepository<EntryType> where EntryType: DirectoryEntry
    {
        private IDirectoriesClient _directoriesClient;
        private DirectoryServices _directoryServices;

        /// <summary>
        /// The logger goes to the base class. The identity is attached here, so every subclass
        /// constructor, which only forwards to this one, gets it too.
        /// </summary>
        public BaseDirectoryEntryRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(logger)
        {
            this._directoriesClient = directoriesClient;
            this._directoryServices = directoryServices;
            this._directoryServices.AttachIdentity(new GodIdentity());
        }
        protected override async Task<IBaseEntity> _FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            // The client returns an entry by id whatever EntryType is; nothing here checks that
            // the result is an EntryType.
            var result = await this._directoriesClient.GetDirectoryEntryAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

            return result;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            // GetDirectoryEntryAsync receives the id with true and false; the cancellation token
            // is not forwarded.
            var result = await this._directoryServices.GetDirectoryEntryAsync(Convert.ToInt64(identifier), true, false).ConfigureAwait(false);

            return result;
        }


        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {

            // The as-cast to DirectoryEntry accepts any subtype, so a DirectoryRoom passes through
            // as itself, while a resource of another type arrives as null.
            var result = await this._directoryServices.SaveDirectoryEntryAsync(resource as DirectoryEntry, resourcesToDelete).ConfigureAwait(false);

            return result;
        }




        protected override async Task<DeleteResult> _DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            // Only the Id goes to DeleteDirectoryEntryAsync. A resource that is not a
            // DirectoryEntry makes the as-cast null, so reading Id throws NullReferenceException.
            var result = await this._directoryServices.DeleteDirectoryEntryAsync((resource as DirectoryEntry).Id).ConfigureAwait(false);

            return result;
        }
    }


    /// <summary>
    /// Closes the generic base over DirectoryEntry itself. The same pattern repeats for the room,
    /// building, category, location, map, offer, partner and tenant subclasses below.
    /// </summary>
    public class DirectoryEntryRepository : BaseDirectoryEntryRepository<DirectoryEntry>
    {
        public DirectoryEntryRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(directoriesClient, directoryServices, logger)
        {

        }
    }

    public class DirectoryRoomRepository : BaseDirectoryEntryRepository<DirectoryRoom>
    {
        public DirectoryRoomRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(directoriesClient, directoryServices, logger)
        {

        }
    }

    public class DirectoryBuildingRepository : BaseDirectoryEntryRepository<DirectoryBuilding>
    {
        public DirectoryBuildingRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(directoriesClient, directoryServices, logger)
        {

        }
    }

    public class DirectoryCategoryRepository : BaseDirectoryEntryRepository<DirectoryCategory>
    {
        public DirectoryCategoryRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(directoriesClient, directoryServices, logger)
        {

        }
    }

    public class DirectoryLocationRepository : BaseDirectoryEntryRepository<DirectoryLocation>
    {
        public DirectoryLocationRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(directoriesClient, directoryServices, logger)
        {

        }
    }

    public class DirectoryMapRepository : BaseDirectoryEntryRepository<DirectoryMap>
    {
        public DirectoryMapRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(directoriesClient, directoryServices, logger)
        {

        }
    }

    public class DirectoryOfferRepository : BaseDirectoryEntryRepository<DirectoryOffer>
    {
        public DirectoryOfferRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(directoriesClient, directoryServices, logger)
        {

        }
    }

    public class DirectoryPartnerRepository : BaseDirectoryEntryRepository<DirectoryPartner>
    {
        public DirectoryPartnerRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(directoriesClient, directoryServices, logger)
        {

        }
    }

    public class DirectoryTenantRepository : BaseDirectoryEntryRepository<DirectoryTenant>
    {
        public DirectoryTenantRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(directoriesClient, directoryServices, logger)
        {

        }
    }
}
