/*
 * Reads and saves single template components as thin pass-throughs. Fetching calls the templates
 * API client with the cancellation token, getting calls the local templates services, and saving
 * calls SaveTemplateComponentAsync with any entities to delete. Neither read path resets a field
 * or sets an entity state, so the results reach BaseIClientRepository exactly as the sources
 * returned them.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Identities;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

public class TemplateComponentRepository : BaseIClientRepository<TemplateComponent>
{

	#region fields and constructors

	private ITemplatesClient _templatesClient;
	private TemplatesServices _templatesServices;

	public TemplateComponentRepository(ITemplatesClient templatesClient, TemplatesServices templatesServices, ICalvoraLogger? logger = null) : base(logger)
	{
		_templatesClient = templatesClient;
		_templatesServices = templatesServices;
		_templatesServices.AttachIdentity(new GodIdentity());
	}

	#endregion

	#region Fetch

	protected override async Task<IBaseEntity?> _FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		// The identifier goes through Convert.ToInt64, so "7" and 7 both ask for component 7,
		// while null asks for 0.
		return await _templatesClient.GetTemplateComponentAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
	}
	#endregion

	#region Get
	protected override async Task<IBaseEntity?> _GetAsync(object identifier, CancellationToken cancellationToken)
	{
		return await _templatesServices.GetTemplateComponentAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
	}
	#endregion

	#region Persist

	protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null)
	{
		return await _templatesServices.SaveTemplateComponentAsync((resource as TemplateComponent)!, resourcesToDelete).ConfigureAwait(false);
	}
	#endregion
}
