/*
 * Loads the ClipDynamicInputValue rows attached to one playlist element, so that the generic
 * related-repository base can present them as a Clip parent's list of ClipDynamicField models.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.Extensions.Logging;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class ClipDynamicFieldsRelatedRepository
		: BaseJalbeNorRelatedRepository<Clip, List<ClipDynamicField>, ClipDynamicField, ClipDynamicInputValue>
	{
		/// <summary>
		/// Unlike the item repositories, this one takes no IRepositoryProvider. The remaining
		/// dependencies are forwarded unchanged, and the notifier and logger default to null.
		/// </summary>
		public ClipDynamicFieldsRelatedRepository(

			IxraNix context,
			IAuthorizationService authorizationService,
			IMapper mapper,
			IUpdateNotifierService updateNotifierService = null,
			ILogger logger = null)

			: base(
				context,
				authorizationService,
				mapper,
				updateNotifierService,
				logger)
		{
		}

		/// <summary>
		/// Filters on PlaylistElementId rather than Id, so the identifier here is the parent
		/// element's id, not a value row id. No matches give an empty list. The identifier must be
		/// a boxed long.
		/// </summary>
		protected override async Task<IEnumerable<ClipDynamicInputValue>> _GetDatabaseEntitiesAsync(object identifier)
		{
			return await _context.ClipDynamicInputValues
				.Where(pz => pz.PlaylistElementId == (long)identifier)
				.ToListAsync()
				.ConfigureAwait(false);
		}
	}
}
