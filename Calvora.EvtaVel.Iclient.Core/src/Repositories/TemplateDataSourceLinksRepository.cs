/*
 * Loads the data source links of one template for the related-repository base, either through the
 * templates API client or from the local templates services. Both paths convert the identifier
 * with Convert.ToInt64 and return the list untouched, with no entity state set and no field reset.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

public class TemplateDataSourceLinksRepository : BaseRepositoryRelated<TemplateDefinition, List<TemplateDataSourceLink>, TemplateDataSourceLink>
{
	private ICalvoraLogger? _logger;
	private ITemplatesClient _templatesClient;
	private TemplatesServices _templatesServices;

	public TemplateDataSourceLinksRepository(ITemplatesClient templatesClient, TemplatesServices templatesServices, ICalvoraLogger? logger = null)
	{
		_logger = logger;
		_templatesClient = templatesClient;
		_templatesServices = templatesServices;
		// The GodIdentity is attached to the injected services instance before this class makes
		// any call to it.
		_templatesServices.AttachIdentity(new GodIdentity());
	}

	public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		return await _templatesClient.GetTemplateDataSourceLinksAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
	}

	public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
	{
		return await _templatesServices.GetTemplateDataSourceLinksAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
	}
}
