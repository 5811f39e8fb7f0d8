/*
 * Loads the top-level templates of one data group, meaning those with no parent template, for a
 * related repository that is keyed by the data group. A first query reads the root rows by
 * DataGroupId. Then each template gets a second query that projects its child collections, and
 * these are copied onto the loaded entity. The base class therefore receives templates whose
 * collections are filled in.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataGroup = Calvora.Common.DataGroup;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class DataGroupTemplateRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<DataGroup, List<TemplateDefinition>, EvtaVel.Template.TemplateDefinition, Calvora.DAL.Entities.Template>
{
	public DataGroupTemplateRepositoryRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
	{
	}

	protected override async Task<IEnumerable<Calvora.DAL.Entities.Template>> _GetDatabaseEntitiesAsync(object identifier)
	{
		// Templates with a ParentTemplateId are left out. The cast unboxes the identifier, so a
		// boxed int or string would throw InvalidCastException.
		var dbEntities = await _context.Templates.Where(f => f.DataGroupId == (long)identifier && f.ParentTemplateId == null).ToListAsync().ConfigureAwait(false);

		foreach (var template in dbEntities)
        {
			//Reload needed properties for this specific entity
			var dbEntity2 = await _context.Templates.Include(t => t.TemplateInputFields).ThenInclude(t => t.TemplateInputFieldSelectValues).Where(t => t.Id == template.Id).Select(t => new Calvora.DAL.Entities.Template
			{
				TemplateInputFields = t.TemplateInputFields,
				TemplatesFontFamilies = t.TemplatesFontFamilies,
				TemplateLanguages = t.TemplateLanguages,
				TemplateComponents = t.TemplateComponents,
				TemplateFiles = t.TemplateFiles,
				TemplateColorThemes = t.TemplateColorThemes,
				TemplateDatasourceLinks = t.TemplateDatasourceLinks

			}).FirstOrDefaultAsync().ConfigureAwait(false);

			// The projection builds a new, untracked Template, so each collection has to be copied
			// onto the entity that is returned. A navigation that is not listed both here and in
			// the Select is not set by this method.
			template.TemplateInputFields = dbEntity2.TemplateInputFields;
			template.TemplatesFontFamilies = dbEntity2.TemplatesFontFamilies;
			template.TemplateLanguages = dbEntity2.TemplateLanguages;
			template.TemplateComponents = dbEntity2.TemplateComponents;
			template.TemplateFiles = dbEntity2.TemplateFiles;
			template.TemplateColorThemes = dbEntity2.TemplateColorThemes;
			template.TemplateDatasourceLinks = dbEntity2.TemplateDatasourceLinks;

		}

		// These are the same instances that were changed in the loop, and one extra query was run
		// for each root template.
		return dbEntities;
	}
}
