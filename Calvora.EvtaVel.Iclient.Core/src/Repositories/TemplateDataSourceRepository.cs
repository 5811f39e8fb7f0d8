/*
 * Reads and saves single template data sources for BaseIClientRepository. Fetching through the
 * templates API client sets the AccountGroupId and SourceFileId of a found data source to 0.
 * Getting from the local templates services returns the stored object as is. Saving passes the
 * data source and any entities to delete to SaveTemplateDataSourceAsync.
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

public class TemplateDataSourceRepository : BaseIClientRepository<TemplateDataSource>
{

	#region fields and constructors

	private ITemplatesClient _templatesClient;
	private TemplatesServices _templatesServices;

	public TemplateDataSourceRepository(ITemplatesClient templatesClient, TemplatesServices templatesServices, ICalvoraLogger? logger = null) : base(logger)
	{
		_templatesClient = templatesClient;
		_templatesServices = templatesServices;
		_templatesServices.AttachIdentity(new GodIdentity());
	}

	#endregion

	#region Fetch

	protected override async Task<IBaseEntity?> _FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		var dataSource =  await _templatesClient.GetDataSourceAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

		// A null result skips both resets and is returned as null.
		if (dataSource != null)
		{
			dataSource.AccountGroupId = 0;
			dataSource.SourceFileId = 0;
		}

		return dataSource;
	}
	#endregion

	#region Get
	protected override async Task<IBaseEntity?> _GetAsync(object identifier, CancellationToken cancellationToken)
	{
		return  await _templatesServices.GetDataSourceAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
	}
	#endregion

	#region Persist

	protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null)
	{
		// Callers must pass a TemplateDataSource; for any other type the as cast hands null on.
		return await _templatesServices.SaveTemplateDataSourceAsync((resource as TemplateDataSource)!, resourcesToDelete).ConfigureAwait(false);
	}
	#endregion
}
