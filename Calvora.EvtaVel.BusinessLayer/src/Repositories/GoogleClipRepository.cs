/*
 * Maps GoogleClip models to PlaylistElement rows through the generic base repository. The static
 * helper on ClipRepository resolves parents.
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
using GoogleClip = Calvora.EvtaVel.Playlist.Clips.GoogleClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class GoogleClipRepository : BaseJalbeNorRepository<GoogleClip, PlaylistElement>
	{
		/// <summary>
		/// Dependencies go straight to the base. The notifier and logger may be omitted and then
		/// arrive as null.
		/// </summary>
		public GoogleClipRepository(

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
		/// Passes the inherited context and the identifier to ClipRepository's static lookup,
		/// giving this clip type the same parent resolution as the other clips stored as
		/// PlaylistElement.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
