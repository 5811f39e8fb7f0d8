/*
 * Reads the dynamic fields of one clip by its numeric id along two paths. FetchAsync goes through
 * the IPlaylistsClient and passes the cancellation token on. GetAsync goes through
 * PlaylistServices and does not pass the token. The constructor attaches a GodIdentity to the
 * services object before either path can run.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class ClipDynamicFieldsRepository : BaseRepositoryRelated<Clip, List<ClipDynamicField>, ClipDynamicField>
    {

        private ICalvoraLogger _logger;
        private IPlaylistsClient _playlistsClient;
        private PlaylistServices _playlistsServices;

        public ClipDynamicFieldsRepository(IPlaylistsClient playlistsClient, PlaylistServices playlistsServices, ICalvoraLogger logger = null)
        {
            this._logger = logger;
            this._playlistsClient = playlistsClient;
            this._playlistsServices = playlistsServices;
            this._playlistsServices.AttachIdentity(new GodIdentity());
        }

        /// <summary>
        /// Convert.ToInt64 turns 42, "42" or 42L into 42 and null into 0; a non-numeric string
        /// throws FormatException before the client is called.
        /// </summary>
        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var result = await this._playlistsClient.GetClipDynamicFieldsAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// The token is dropped here, so cancelling it does not stop this call.
        /// </summary>
        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var result = await this._playlistsServices.GetClipDynamicFieldsAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);


            return result;
        }
    }
}
