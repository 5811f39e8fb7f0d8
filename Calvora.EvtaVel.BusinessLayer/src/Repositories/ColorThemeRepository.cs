/*
 * Maps color theme models to data-layer rows and lists everything that refers to a given theme.
 * Parent resolution runs three lookups one after another: player display template links, template
 * definitions, and the theme's own data group. Each lookup is a deferred id query handed to the
 * base helper along with one shared list, so the results build up in that order.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Repositories;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ColorTheme = Calvora.EvtaVel.Template.ColorTheme;
using DataGroup = Calvora.Common.DataGroup;


namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class ColorThemeRepository : BaseJalbeNorRepository<ColorTheme, Calvora.DAL.Entities.ColorTheme>
	{
		/// <summary>
		/// Forwards every dependency unchanged to the base. The notifier and logger can be omitted
		/// and then arrive as null.
		/// </summary>
		public ColorThemeRepository(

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
			// A single list collects the results of all three lookups, grouped by lookup in the
			// order the calls below are made.
			var toReturn = new List<TypeWithIdentifier>();

			// In player display templates
			var playerDisplayTemplateQuery = _context.PlayerDisplayTemplateColorThemes
				.Where(p => p.ColorThemeId == (long)identifier)
				.Select(p => p.PlayerDisplayTemplateId);

			// Each call is awaited before the next query is built and passed. One EF Core context
			// must not run overlapping operations.
			await _GetParentsTypeWithIdentifierAsync<long, DisplayTemplateLink>(
					playerDisplayTemplateQuery,
					toReturn)
				.ConfigureAwait(false);

			// In template definitions
			var templateDefinitionQuery = _context.TemplateColorThemes
				.Where(p => p.ColorThemeId == (long)identifier)
				.Select(p => p.TemplateId);

			// Template ids come from TemplateColorThemes.TemplateId and are tagged with the
			// TemplateDefinition type.
			await _GetParentsTypeWithIdentifierAsync<long, TemplateDefinition>(
					templateDefinitionQuery,
					toReturn)
				.ConfigureAwait(false);

			// In data group
			var dataGroupQuery = _context.ColorThemes
				.Where(p => p.Id == (long)identifier && p.DataGroupId.HasValue)
				.Select(p => p.DataGroupId!.Value);

			// The HasValue filter removes themes that have no data group, so the ! on Value can
			// never meet a null. A theme without a group adds nothing here. Only this lookup
			// passes true.
			await _GetParentsTypeWithIdentifierAsync<long, DataGroup>(
					dataGroupQuery,
					toReturn,
					true)
				.ConfigureAwait(false);

			// The list is empty when no template links or definitions use the theme and it has no
			// data group.
			return toReturn;
		}
	}
}
