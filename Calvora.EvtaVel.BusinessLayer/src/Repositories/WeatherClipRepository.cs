/*
 * Maps WeatherClip models to PlaylistElement rows through the generic base repository. Parent
 * resolution is handed to the static ClipRepository helper.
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
using WeatherClip = Calvora.EvtaVel.Playlist.Clips.WeatherClip;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class WeatherClipRepository : BaseJalbeNorRepository<WeatherClip, PlaylistElement>
	{
		/// <summary>
		/// Dependencies go straight to the base. The notifier and logger default to null when not
		/// supplied.
		/// </summary>
		public WeatherClipRepository(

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
		/// Calls the static ClipRepository lookup with the inherited context, so weather clips
		/// resolve their parents the same way as the other PlaylistElement-backed clip types.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			return await ClipRepository.GetParentsTypeWithIdentifierAsync(_context, identifier).ConfigureAwait(false);
		}
	}
}
