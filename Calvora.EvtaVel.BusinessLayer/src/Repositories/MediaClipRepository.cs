/*
 * Maps MediaClip models to PlaylistElement rows through the generic base repository. The static
 * ClipRepository helper resolves parents.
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


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class MediaClipRepository : BaseJalbeNorRepository<MediaClip, PlaylistElement>
	{
		/// <summary>
		/// All dependencies go to the base unchanged. The notifier and logger may be omitted and
		/// are then null.
		/// </summary>
		public MediaClipRepository(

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
		/// Delegates to ClipRepository's static lookup with the inherited context, so media clips
		/// resolve their parents the same way as the other PlaylistElement-backed clips.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
