/*
 * Reads the path points of one directory map by its numeric id. FetchAsync reads them through the
 * IDirectoriesClient and forwards cancellation. GetAsync reads them through DirectoryServices and
 * does not. The constructor attaches a GodIdentity to DirectoryServices before either method can
 * run.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Directory;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Directory.Wayfinding;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    /// <summary>
    /// Related-list repository whose parent is a DirectoryMap and whose items are PathPoint values
    /// from the Wayfinding namespace.
    /// </summary>
    public class DirectoryMapPointsRepository : BaseRepositoryRelated<DirectoryMap, List<PathPoint>, PathPoint>
    {

        private ICalvoraLogger _logger;
        private IDirectoriesClient _directoriesClient;
        private DirectoryServices _directoryServices;

        public DirectoryMapPointsRepository(IDirectoriesClient directoriesClient, DirectoryServices directoryServices, ICalvoraLogger logger = null)
        {
            this._logger = logger;
            this._directoriesClient = directoriesClient;
            this._directoryServices = directoryServices;
            this._directoryServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            // The identifier must convert with Convert.ToInt64: "3" becomes 3, null becomes 0 and
            // "abc" throws FormatException before any request.
            var result = await this._directoriesClient.GetDirectoryMapPointsAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

            return result;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var result = await this._directoryServices.GetDirectoryMapPointsAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);


            return result;
        }
    }
}
