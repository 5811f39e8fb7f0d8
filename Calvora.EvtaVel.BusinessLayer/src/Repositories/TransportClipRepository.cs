/*
 * Maps TransportClip models to PlaylistElement rows through the generic base repository. Parent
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
using TransportClip = Calvora.EvtaVel.Playlist.Clips.TransportClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class TransportClipRepository : BaseJalbeNorRepository<TransportClip, PlaylistElement>
	{
		/// <summary>
		/// Every dependency is forwarded unchanged. The notifier and logger can be omitted and then
		/// arrive at the base as null.
		/// </summary>
		public TransportClipRepository(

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
		/// keeping transport clips on the same parent-resolution path as the other clips stored as
		/// PlaylistElement.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
