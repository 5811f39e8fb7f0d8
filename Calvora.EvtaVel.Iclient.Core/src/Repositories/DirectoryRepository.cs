/*
 * Loads, saves and deletes one Directory by numeric id. _FetchAsync takes it from the
 * IDirectoriesClient and zeroes its AccountGroupId. _GetAsync, _PersistAsync and _DeleteAsync go
 * through DirectoryServices, which has a GodIdentity attached in the constructor.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Directory;
using Calvora.EvtaVel.BusinessLayer.Identities;

using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Data.Directory;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    /// <summary>
    /// Data.Directory.Directory is the qualified form of the Directory class in
    /// Calvora.EvtaVel.Data.Directory, used for the type argument and both casts below.
    /// </summary>
    public class DirectoryRepository : BaseIClientRepository<Data.Directory.Directory>
    {
        private IDirectoriesClient _directoriesClient;
        private DirectoryServices _directoryServices;

        public DirectoryRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null) : base(logger)
        {
            this._directoriesClient = directoriesClient;
            this._directoryServices = directoryServices;
            this._directoryServices.AttachIdentity(new GodIdentity());
        }
        protected override async Task<IBaseEntity> _FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            var result = await this._directoriesClient.GetDirectoryAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            
            // Don´t overwrite client Account Group from client
            result.AccountGroupId = 0;

            return result;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            // GetDirectoryAsync gets the id with true as its second argument; the cancellation
            // token is not passed on.
            var result = await this._directoryServices.GetDirectoryAsync(Convert.ToInt64(identifier), true).ConfigureAwait(false);

            return result;
        }


        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {

            // The as-cast turns a resource of another type into null before SaveDirectoryAsync
            // sees it; resourcesToDelete is forwarded as given, including null.
            var result = await this._directoryServices.SaveDirectoryAsync(resource as Data.Directory.Directory, resourcesToDelete).ConfigureAwait(false);

            return result;
        }




        protected override async Task<DeleteResult> _DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            // Deletion is by Id alone. A resource that is not a Directory makes the cast null, so
            // reading Id throws NullReferenceException.
            var result = await this._directoryServices.DeleteDirectoryAsync((resource as Data.Directory.Directory).Id).ConfigureAwait(false);

            return result;
        }

    }
}
