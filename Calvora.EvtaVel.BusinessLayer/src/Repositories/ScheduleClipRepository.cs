/*
 * Maps ScheduleClip models to PlaylistElement rows through the generic base repository. Parent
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
using ScheduleClip = Calvora.EvtaVel.Playlist.Clips.ScheduleClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class ScheduleClipRepository : BaseJalbeNorRepository<ScheduleClip, PlaylistElement>
	{
		/// <summary>
		/// All dependencies reach the base as given. The notifier and logger are optional and
		/// default to null.
		/// </summary>
		public ScheduleClipRepository(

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
		/// Reuses the static ClipRepository lookup with the inherited context, so schedule clips
		/// find their parents the same way as the other PlaylistElement-backed clip types.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
