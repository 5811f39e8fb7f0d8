/*
 * Reads and saves single playlists by filling the hooks of BaseIClientRepository, which receives
 * the logger. Fetching asks the playlists API client and clears the result's DataGroupId. Getting
 * reads the local playlist services. Persisting hands the playlist and any entities to delete to
 * SavePlaylistAsync.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Playlist;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Identities;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

public class PlaylistRepository : BaseIClientRepository<PlaylistDefinition>
{
	#region fields and constructors

	private IPlaylistsClient _playlistsClient;
	private PlaylistServices _playlistsServices;

	public PlaylistRepository(IPlaylistsClient playlistsClient, PlaylistServices playlistServices, ICalvoraLogger? logger = null) : base(logger)
	{
		_playlistsClient = playlistsClient;
		_playlistsServices = playlistServices;
		_playlistsServices.AttachIdentity(new GodIdentity());
	}

	#endregion

	#region Fetch

	protected override async Task<IBaseEntity?> _FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		var playlist = await _playlistsClient.GetPlaylistAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

		// A missing playlist comes back as null and is returned without the DataGroupId reset.
		if (playlist != null)
		{
			playlist.DataGroupId = 0;
		}
		return playlist;
	}
	#endregion

	#region Get
	protected override async Task<IBaseEntity?> _GetAsync(object identifier, CancellationToken cancellationToken)
	{
		return await _playlistsServices.GetPlaylistAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
	}
	#endregion

	#region Persist

	protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null)
	{
		// Callers must pass a PlaylistDefinition; for any other type the as cast hands null on.
		return await _playlistsServices.SavePlaylistAsync((resource as PlaylistDefinition)!, resourcesToDelete).ConfigureAwait(false);
	}
	#endregion
}
