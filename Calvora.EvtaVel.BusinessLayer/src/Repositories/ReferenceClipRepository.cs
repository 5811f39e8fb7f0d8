/*
 * Maps ReferenceClip models to PlaylistElement rows through the generic base repository. The
 * static helper on ClipRepository handles parent lookup.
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
using ReferenceClip = Calvora.EvtaVel.Playlist.Clips.ReferenceClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class ReferenceClipRepository : BaseJalbeNorRepository<ReferenceClip, PlaylistElement>
	{
		/// <summary>
		/// Forwards every dependency unchanged to the base. The notifier and logger may be omitted
		/// and then arrive as null.
		/// </summary>
		public ReferenceClipRepository(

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
		/// Hands the inherited context and the identifier to ClipRepository's static lookup, so
		/// reference clips share one parent-resolution path with the other clips stored as
		/// PlaylistElement.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
