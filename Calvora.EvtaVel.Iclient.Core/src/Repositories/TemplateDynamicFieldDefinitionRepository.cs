/*
 * Loads the dynamic field definitions of one template for the related-repository base. Fetching
 * goes through the templates API client and getting goes through the local templates services. The
 * lists come back as the sources return them, with no entity state set.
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

public class TemplateDynamicFieldDefinitionRepository : BaseRepositoryRelated<TemplateDefinition, List<DynamicFieldDefinition>, DynamicFieldDefinition>
{
	private ICalvoraLogger? _logger;
	private ITemplatesClient _templatesClient;
	private TemplatesServices _templatesServices;

	public TemplateDynamicFieldDefinitionRepository(ITemplatesClient templatesClient, TemplatesServices templatesServices, ICalvoraLogger? logger = null)
	{
		_logger = logger;
		_templatesClient = templatesClient;
		_templatesServices = templatesServices;
		_templatesServices.AttachIdentity(new GodIdentity());
	}

	public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		// Convert.ToInt64 turns an identifier such as "12" into 12 and a null into 0; a value it
		// cannot convert throws before any request.
		return await _templatesClient.GetDynamicFieldForTemplateAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
	}

	public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
	{
		return await _templatesServices.GetDynamicFieldForTemplateAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
	}
}
