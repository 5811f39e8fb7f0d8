/*
 * Maps color theme entry models to their data-layer rows through the generic base repository and
 * resolves which theme an entry belongs to. The parent lookup builds a deferred query that
 * projects the entry's ColorThemeId. It hands that query, together with a result list it owns, to
 * the base helper _GetParentsTypeWithIdentifierAsync, which is typed with the ColorTheme model.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ColorTheme = Calvora.EvtaVel.Template.ColorTheme;
using ColorThemeEntry = Calvora.EvtaVel.Template.ColorThemeEntry;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class ColorThemeEntryRepository : BaseJalbeNorRepository<ColorThemeEntry, Calvora.DAL.Entities.ColorThemeEntry>
	{
		/// <summary>
		/// Dependencies are forwarded to the base unchanged. The notifier and logger are optional
		/// and default to null.
		/// </summary>
		public ColorThemeEntryRepository(

			IxraNix context,
			IAuthorizationService authorizationService,
			IRepositoryProvider repositoryProvider,
			IMapper mapper,
			IUpdateNotifierService updateNotifierService = null,
			ILogger logger = null
		)

			: base(
				context,
				authorizationService,
				repositoryProvider,
				mapper,
				updateNotifierService,
				logger)
		{
		}

		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			// The base helper fills this list in place. It receives the list as an argument
			// instead of returning one of its own.
			var toReturn = new List<TypeWithIdentifier>();

			// The identifier is matched against ColorThemeEntries.Id, and the owning theme id is
			// reported as the parent. Nothing is added unless an entry with that id exists.
			var dataGroupQuery = _context.ColorThemeEntries
				.Where(p => p.Id == (long)identifier)
				.Select(p => p.ColorThemeId);

			// The query is passed to the helper without being executed, so it runs only inside the
			// helper. As in ColorThemeRepository, true goes with the query that reads the item's
			// own row.
			await _GetParentsTypeWithIdentifierAsync<long, ColorTheme>(
					dataGroupQuery,
					toReturn,
					true)
				.ConfigureAwait(false);

			// Returns an empty list when no entry has the given id.
			return toReturn;
		}
	}
}
