/*
 * Loads the files of one template for the related-repository base, through the templates API
 * client on fetch or the local templates services on get. Both paths return the lists with no
 * entity state set.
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

public class TemplateFilesRepository : BaseRepositoryRelated<TemplateDefinition, List<TemplateDefinitionFile>, TemplateDefinitionFile>
{
	private ICalvoraLogger? _logger;
	private ITemplatesClient _templatesClient;
	private TemplatesServices _templatesServices;

	public TemplateFilesRepository(ITemplatesClient templatesClient, TemplatesServices templatesServices, ICalvoraLogger? logger = null)
	{
		_logger = logger;
		_templatesClient = templatesClient;
		_templatesServices = templatesServices;
		_templatesServices.AttachIdentity(new GodIdentity());
	}

	public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		// The client call passes false as its second argument, while the local services call
		// passes true, so the two paths differ in that flag.
		return await _templatesClient.GetTemplateFilesAsync(Convert.ToInt64(identifier), false, cancellationToken).ConfigureAwait(false);
	}

	public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
	{
		return await _templatesServices.GetTemplateFilesAsync(Convert.ToInt64(identifier), true).ConfigureAwait(false);
	}
}
