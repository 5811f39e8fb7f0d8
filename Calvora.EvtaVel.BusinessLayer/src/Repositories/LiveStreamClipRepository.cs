/*
 * Maps LiveStreamClip models to PlaylistElement rows through the generic base repository. Parent
 * lookup is handed to the static helper on ClipRepository.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.Extensions.Logging;
using LiveStreamClip = Calvora.EvtaVel.Playlist.Clips.LiveStreamClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class LiveStreamClipRepository : BaseJalbeNorRepository<LiveStreamClip, PlaylistElement>
	{
		/// <summary>
		/// Passes each dependency to the base as given. The notifier and logger default to null
		/// when left out.
		/// </summary>
		public LiveStreamClipRepository(

			IxraNix context,
			IAuthorizationService authorizationService,
			IRepositoryProvider repositoryProvider,
			IMapper mapper,
			IUpdateNotifierService updateNotifierService = null,
			ILogger logger = null)

			: base(
				context,
				authorizationService,
				repositoryProvider,
				mapper,
				updateNotifierService,
				logger)
		{
		}

		/// <summary>
		/// Calls the static ClipRepository lookup with the inherited context and the identifier,
		/// sharing one parent-resolution path with the other clip repositories built on
		/// PlaylistElement.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
