/*
 * Reads the entries of one directory by its numeric id along two paths. FetchAsync goes through
 * the IDirectoriesClient with the cancellation token. GetAsync goes through DirectoryServices
 * without it. DirectoryServices gets a GodIdentity attached in the constructor, before either path
 * can run.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Directory;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data.Directory;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    /// <summary>
    /// The qualified name Data.Directory.Directory picks the Directory class out of
    /// Calvora.EvtaVel.Data.Directory as the parent type.
    /// </summary>
    public class DirectoryEntriesRepository : BaseRepositoryRelated<Data.Directory.Directory, List<DirectoryEntry>, DirectoryEntry>
    {

        private ICalvoraLogger _logger;
        private IDirectoriesClient _directoriesClient;
        private DirectoryServices _directoryServices;

        public DirectoryEntriesRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null)
        {
            this._logger = logger;
            this._directoriesClient = directoriesClient;
            this._directoryServices = directoryServices;
            this._directoryServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var result = await this._directoriesClient.GetDirectoryEntriesAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Convert.ToInt64 turns "15" into 15 and null into 0. The token is not handed to
        /// DirectoryServices, so cancelling it has no effect on this call.
        /// </summary>
        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var result = await this._directoryServices.GetDirectoryEntriesAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);


            return result;
        }
    }
}
