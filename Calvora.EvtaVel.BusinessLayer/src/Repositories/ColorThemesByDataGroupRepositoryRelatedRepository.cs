/*
 * Lists the color themes assigned to one data group, so that the generic related-repository base
 * can expose them as that group's theme list.
 */
using AutoMapper;
using Calvora.Common;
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
using DataGroup = Calvora.Common.DataGroup;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class ColorThemesByDataGroupRepositoryRelatedRepository
		: BaseJalbeNorRelatedRepository<
			DataGroup,
			List<ColorTheme>,
			ColorTheme,
			Calvora.DAL.Entities.ColorTheme>
	{
		/// <summary>
		/// There is no IRepositoryProvider here. The other dependencies go straight to the base,
		/// and the notifier and logger default to null.
		/// </summary>
		public ColorThemesByDataGroupRepositoryRelatedRepository(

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
		/// Compares the nullable DataGroupId with the long id, so a theme with no data group never
		/// matches. The identifier is the data group id and must be a boxed long, or the unbox cast
		/// throws. An empty list means the group has no themes.
		/// </summary>
		protected override async Task<IEnumerable<Calvora.DAL.Entities.ColorTheme>> _GetDatabaseEntitiesAsync(
			object identifier)
		{
			return await _context.ColorThemes
				.Where(f => f.DataGroupId == (long)identifier)
				.ToListAsync()
				.ConfigureAwait(false);
		}
	}
}
