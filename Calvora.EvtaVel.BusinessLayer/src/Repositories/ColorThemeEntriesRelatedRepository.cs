/*
 * Fetches every color theme entry row of one color theme, so that the generic related-repository
 * base can expose them as the theme's entry list. The aliases make ColorTheme and ColorThemeEntry
 * mean the Template model types, so the data-layer entity has to be written with its full
 * namespace.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.Extensions.Logging;
using ColorTheme = Calvora.EvtaVel.Template.ColorTheme;
using ColorThemeEntry = Calvora.EvtaVel.Template.ColorThemeEntry;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class ColorThemeEntriesRelatedRepository
		: BaseJalbeNorRelatedRepository<
			ColorTheme,
			List<ColorThemeEntry>,
			ColorThemeEntry,
			Calvora.DAL.Entities.ColorThemeEntry>
	{
		/// <summary>
		/// This constructor takes no IRepositoryProvider. The other dependencies are forwarded
		/// unchanged, and the notifier and logger may be left null.
		/// </summary>
		public ColorThemeEntriesRelatedRepository(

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
		/// The identifier is the color theme id, matched against ColorThemeId. ToListAsync
		/// materialises all matching rows, and the result is an empty list when the theme has no
		/// entries. A boxed value of any type other than long makes the unbox cast throw
		/// InvalidCastException.
		/// </summary>
		protected override async Task<IEnumerable<Calvora.DAL.Entities.ColorThemeEntry>> _GetDatabaseEntitiesAsync(
			object identifier)
		{
			return await _context.ColorThemeEntries
				.Where(pz => pz.ColorThemeId == (long)identifier)
				.ToListAsync()
				.ConfigureAwait(false);
		}
	}
}
