/*
 * Maps InputSourceClip models to PlaylistElement rows through the generic base repository. Parent
 * resolution is delegated to the static ClipRepository helper.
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
using InputSourceClip = Calvora.EvtaVel.Playlist.Clips.InputSourceClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class InputSourceClipRepository : BaseJalbeNorRepository<InputSourceClip, PlaylistElement>
	{
		/// <summary>
		/// Forwards every dependency unchanged. The notifier and logger are optional and are null
		/// when not supplied.
		/// </summary>
		public InputSourceClipRepository(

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
		/// Reuses ClipRepository's static lookup with the inherited context, so input source clips
		/// find their parents exactly as the other PlaylistElement-backed clip types do.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
