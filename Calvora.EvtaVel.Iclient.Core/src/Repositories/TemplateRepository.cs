/*
 * Reads and saves whole template definitions and owns SetEntityState, which applies one state to a
 * template and its child collections. Fetching through the templates API client sets DataGroupId
 * and ParentTemplateDefinitionId to 0 and marks the tree Unchanged. Getting from the local
 * templates services, with true as the second argument, marks the tree Added. Saving passes the
 * template and any entities to delete to SaveTemplateAsync.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Identities;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

public class TemplateRepository : BaseIClientRepository<TemplateDefinition>
{

	#region fields and constructors

	private ITemplatesClient _templatesClient;
	private TemplatesServices _templatesServices;

	public TemplateRepository(ITemplatesClient templatesClient, TemplatesServices templatesServices, ICalvoraLogger? logger = null) : base(logger)
	{
		_templatesClient = templatesClient;
		_templatesServices = templatesServices;
		_templatesServices.AttachIdentity(new GodIdentity());
	}

	#endregion

	#region Fetch

	protected override async Task<IBaseEntity?> _FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		var template = await _templatesClient.GetTemplateAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

		if (template != null)
		{
			template.DataGroupId = 0;
			template.ParentTemplateDefinitionId = 0;
			SetEntityState(template, EntityState.Unchanged);
		}

		return template;
	}
	#endregion

	#region Get
	protected override async Task<IBaseEntity?> _GetAsync(object identifier, CancellationToken cancellationToken)
	{
		var template = await _templatesServices.GetTemplateAsync(Convert.ToInt64(identifier), true).ConfigureAwait(false);
		// A missing template is returned as null with no state set.
		if (template != null)
		{
			SetEntityState(template, EntityState.Added);
		}
		return template;
	}
	#endregion

	#region Persist

	protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null)
	{
		// Callers must pass a TemplateDefinition; for any other type the as cast hands null on.
		return await _templatesServices.SaveTemplateAsync((resource as TemplateDefinition)!, resourcesToDelete).ConfigureAwait(false);
	}
	#endregion
	/// <summary>
	/// Only the collections named here are touched, and only one level deep, except for each
	/// field's values. Null collections are skipped, but each field's Values is iterated without a
	/// null check, so a field with null Values makes this throw.
	/// </summary>
	public static void SetEntityState(TemplateDefinition template, EntityState state)
	{
		template.EntityState = state;
		if (template.Fields != null)
		{
			foreach (var field in template.Fields)
			{
				field.EntityState = state;
				foreach(var value in field.Values)
				{
					value.EntityState = state;
				}
			}
		}
		if (template.ColorThemes != null)
		{
			foreach (var value in template.ColorThemes)
			{
				value.EntityState = state;
			}
		}
		if (template.DataSources != null)
		{
			foreach (var value in template.DataSources)
			{
				value.EntityState = state;
			}
		}
		if (template.Files != null)
		{
			foreach (var value in template.Files)
			{
				value.EntityState = state;
			}
		}
		if (template.TemplateFontFamilies != null)
		{
			foreach (var value in template.TemplateFontFamilies)
			{
				value.EntityState = state;
			}
		}
		if (template.Components != null)
		{
			foreach (var value in template.Components)
			{
				value.EntityState = state;
			}
		}
	}
}
