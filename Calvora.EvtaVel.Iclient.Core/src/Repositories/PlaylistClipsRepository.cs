using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

/// <summary>
/// Clips of one playlist, fetched from the remote service or read from local services, marked NotModified.
/// </summary>
public class PlaylistClipsRepository : BaseRepositoryRelated<PlaylistDefinition, List<Clip>, Clip>
{
	private ICalvoraLogger? _logger;
	private IPlaylistsClient _playlistsClient;
	private PlaylistServices _playlistsServices;

	public PlaylistClipsRepository(IPlaylistsClient playersClient, PlaylistServices playlistServices, ICalvoraLogger? logger = null)
	{
		_logger = logger;
		_playlistsClient = playersClient;
		_playlistsServices = playlistServices;
		_playlistsServices.AttachIdentity(new GodIdentity());
	}

	public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		var clips = await _playlistsClient.GetPlaylistClipsAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

		foreach (var clip in clips)
		{
			// Every fetched clip is marked NotModified; an empty list is returned unchanged.
			ClipRepository.SetEntityState(clip, EntityState.Unchanged);
		}

		return clips;
	}

	public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
	{
		var clips = await _playlistsServices.GetClipsForPlaylistAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);

		foreach (var clip in clips)
		{
			// Locally loaded clips are marked NotModified with their rows, as ClipRepository does, so the save of
			// their playlist keeps the stored rows (rows marked New were inserted again under their ids).
			ClipRepository.SetEntityState(clip, EntityState.Unchanged);
		}

		return clips;
	}
}
