/*
 * Reads the external data settings of one clip by its numeric id. FetchAsync reads them through
 * the IPlaylistsClient and forwards cancellation. GetAsync reads them through PlaylistServices and
 * does not. PlaylistServices gets a GodIdentity attached in the constructor, so that identity is
 * set before GetAsync is ever reached.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class ClipExternalDataSettingsRepository : BaseRepositoryRelated<Clip, List<ExternalDataSettings>, ExternalDataSettings>
    {

        private ICalvoraLogger _logger;
        private IPlaylistsClient _playlistsClient;
        private PlaylistServices _playlistsServices;

        public ClipExternalDataSettingsRepository(IPlaylistsClient playlistsClient, PlaylistServices playlistsServices, ICalvoraLogger logger = null)
        {
            this._logger = logger;
            this._playlistsClient = playlistsClient;
            this._playlistsServices = playlistsServices;
            // This runs in the constructor, so GetAsync never reaches PlaylistServices without the
            // identity attached.
            this._playlistsServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            // The identifier is converted with Convert.ToInt64 before the request, so a
            // non-numeric string fails with FormatException and null becomes id 0.
            var result = await this._playlistsClient.GetClipExternalDataSettingsAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

            return result;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var result = await this._playlistsServices.GetClipExternalDataSettingsAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);


            return result;
        }
    }
}
