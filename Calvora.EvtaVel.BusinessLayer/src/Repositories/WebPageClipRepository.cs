/*
 * Maps WebPageClip models to PlaylistElement rows through the generic base repository. The static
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
using WebPageClip = Calvora.EvtaVel.Playlist.Clips.WebPageClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class WebPageClipRepository : BaseJalbeNorRepository<WebPageClip, PlaylistElement>
	{
		/// <summary>
		/// Forwards all dependencies unchanged. The notifier and logger are optional and become
		/// null when omitted.
		/// </summary>
		public WebPageClipRepository(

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
		/// Reuses ClipRepository's static lookup with the inherited context and the identifier, so
		/// web page clips share one parent-resolution path with the other PlaylistElement-backed
		/// clips.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
