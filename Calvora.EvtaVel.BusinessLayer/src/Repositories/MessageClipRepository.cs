/*
 * Maps MessageClip models to PlaylistElement rows through the generic base repository. Parent
 * lookup is delegated to the static helper on ClipRepository.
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
using MessageClip = Calvora.EvtaVel.Playlist.Clips.MessageClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class MessageClipRepository : BaseJalbeNorRepository<MessageClip, PlaylistElement>
	{
		/// <summary>
		/// Every dependency is forwarded unchanged. The notifier and logger are optional and become
		/// null when not given.
		/// </summary>
		public MessageClipRepository(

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
		/// Passes the inherited context and the identifier to the static ClipRepository lookup,
		/// keeping message clips on the same parent-resolution path as the other clip types.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
