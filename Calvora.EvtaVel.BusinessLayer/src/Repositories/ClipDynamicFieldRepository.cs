/*
 * Maps clip dynamic field models to ClipDynamicInputValue rows through the generic base
 * repository, and works out which clip a single input value row belongs to.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.Extensions.Logging;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class ClipDynamicFieldRepository : BaseJalbeNorRepository<ClipDynamicField, ClipDynamicInputValue>
	{
		/// <summary>
		/// Every dependency goes straight to the base. The notifier and logger may be omitted, in
		/// which case they arrive there as null.
		/// </summary>
		public ClipDynamicFieldRepository(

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
		/// Finds the input value row whose Id equals the identifier and returns one entry for it,
		/// typed as Clip and carrying the row's PlaylistElementId. If no row matches, the list is
		/// empty. The identifier must be a boxed long, or the unbox cast throws
		/// InvalidCastException.
		/// </summary>
		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			// Every returned entry is tagged with the Clip type, whatever value row was matched.
			var entityType = typeof(Clip);

			return await _context.ClipDynamicInputValues
				.Where(c => c.Id == (long)identifier)
				.Select(p => new TypeWithIdentifier { EntityType = entityType, Identifier = p.PlaylistElementId })
				.ToListAsync()
				.ConfigureAwait(false);
		}
	}
}
