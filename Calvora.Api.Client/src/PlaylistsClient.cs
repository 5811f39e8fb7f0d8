/*
 * Reads and saves playlists, their clips, and the data groups that hold playlists within an
 * account group. Reads go through Get with ids in the path, and saves post the model and return
 * the answer as a SaveResult. Groups can nest: a group lists both its playlists and its child
 * groups, so a caller walks the tree by calling those two methods on each group id.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.Api.Client
{
    public class PlaylistsClient : ApiClientBase, IPlaylistsClient
    {
        public PlaylistsClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<PlaylistDefinition> GetPlaylistAsync(long id, CancellationToken cancellationToken = default) => Get<PlaylistDefinition>($"api/playlists/{id}", cancellationToken);
        /// <summary>
        /// No id goes in the path, so the playlist travels entirely in the body, and the SaveResult
        /// carries the server's answer.
        /// </summary>
        public Task<SaveResult> SavePlaylistAsync(PlaylistDefinition playlist, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/playlists", playlist, cancellationToken);
        public Task<List<Clip>> GetPlaylistClipsAsync(long id, CancellationToken cancellationToken = default) => Get<List<Clip>>($"api/playlists/{id}/clips", cancellationToken);
        public Task<Clip> GetClipAsync(long id, CancellationToken cancellationToken = default) => Get<Clip>($"api/clips/{id}", cancellationToken);
        /// <summary>
        /// Saves several clips in one request. A null removeExpiredClips is sent as
        /// removeExpiredClips= with no value, and true is sent as True.
        /// </summary>
        public Task<SaveResult> SaveClipsAsync(IEnumerable<Clip> clips, bool? removeExpiredClips = null, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/clips?removeExpiredClips={removeExpiredClips}", clips, cancellationToken);
        public Task<List<ClipDynamicField>> GetClipDynamicFieldsAsync(long id, CancellationToken cancellationToken = default) => Get<List<ClipDynamicField>>($"api/clips/{id}/dynamicfields", cancellationToken);
        public Task<List<ExternalDataSettings>> GetClipExternalDataSettingsAsync(long id, CancellationToken cancellationToken = default) => Get<List<ExternalDataSettings>>($"api/clips/{id}/externaldatasettings", cancellationToken);
        /// <summary>
        /// Top-level groups are chosen by an account group id in the query, while the group methods
        /// that follow take a data group id in the path.
        /// </summary>
        public Task<List<DataGroup>> GetGroupsInAccountAsync(long accountGroupId, CancellationToken cancellationToken = default) => Get<List<DataGroup>>($"api/playlists/groups?accountGroupId={accountGroupId}", cancellationToken);
        public Task<SaveResult> SaveDataGroupAsync(DataGroup group, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/playlists/groups", group, cancellationToken);
        public Task<DataGroup> GetGroupAsync(long id, CancellationToken cancellationToken = default) => Get<DataGroup>($"api/playlists/groups/{id}", cancellationToken);
        public Task<List<PlaylistDefinition>> GetPlaylistsInGroupAsync(long id, CancellationToken cancellationToken = default) => Get<List<PlaylistDefinition>>($"api/playlists/groups/{id}/playlists", cancellationToken);
        public Task<List<DataGroup>> GetDataGroupsInDataGroupAsync(long id, CancellationToken cancellationToken = default) => Get<List<DataGroup>>($"api/playlists/groups/{id}/groups", cancellationToken);
    }
}
