/*
 * Maps FacebookClip models to PlaylistElement rows through the generic base repository. Parent
 * lookup goes through the static helper on ClipRepository.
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
using FacebookClip = Calvora.EvtaVel.Playlist.Clips.FacebookClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class FacebookClipRepository : BaseJalbeNorRepository<FacebookClip, PlaylistElement>
	{
		/// <summary>
		/// All dependencies are passed to the base as given. The notifier and logger default to
		/// null when omitted.
		/// </summary>
		public FacebookClipRepository(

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
		/// Calls ClipRepository's static lookup with the inherited context, so this clip type
		/// resolves its parents the same way as the other PlaylistElement-backed clips.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
