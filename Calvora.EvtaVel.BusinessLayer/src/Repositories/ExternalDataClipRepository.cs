/*
 * Maps ExternalDataClip models to PlaylistElement rows through the generic base repository.
 * Finding parents is left to the static ClipRepository helper.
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
using ExternalDataClip = Calvora.EvtaVel.Playlist.Clips.ExternalDataClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class ExternalDataClipRepository : BaseJalbeNorRepository<ExternalDataClip, PlaylistElement>
	{
		/// <summary>
		/// Every dependency is forwarded unchanged. The notifier and logger are optional and become
		/// null when left out.
		/// </summary>
		public ExternalDataClipRepository(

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
		/// Hands the inherited context and the identifier to ClipRepository's static lookup. This
		/// keeps parent resolution identical to the other clip repositories that share the
		/// PlaylistElement entity.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
