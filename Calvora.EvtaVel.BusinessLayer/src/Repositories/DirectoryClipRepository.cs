/*
 * Maps DirectoryClip models to PlaylistElement rows through the generic base repository. Parent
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
using DirectoryClip = Calvora.EvtaVel.Playlist.Clips.DirectoryClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class DirectoryClipRepository : BaseJalbeNorRepository<DirectoryClip, PlaylistElement>
	{
		/// <summary>
		/// Passes every dependency to the base unchanged. The notifier and logger may be omitted,
		/// and are then null.
		/// </summary>
		public DirectoryClipRepository(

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
		/// Passes the inherited context to the static ClipRepository helper, so a directory clip's
		/// parents are resolved by the same lookup the other PlaylistElement-backed clip
		/// repositories use.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
