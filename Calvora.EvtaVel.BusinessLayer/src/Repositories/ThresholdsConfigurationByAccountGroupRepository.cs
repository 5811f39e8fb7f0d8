/*
 * Supplies the thresholds configurations of one account group to the related-repository base
 * class. It starts from ThresholdsConfigurationRepository.GetQuery, so each configuration comes
 * with its thresholds collection, loaded through a split query. Only a GroupAccountId filter is
 * added.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class ThresholdsConfigurationByAccountGroupRepository : BaseJalbeNorRelatedRepository<AccountGroup, List<EvtaVel.Alerts.ThresholdsConfiguration>, EvtaVel.Alerts.ThresholdsConfiguration, Calvora.DAL.Entities.ThresholdsConfiguration>
{
	public ThresholdsConfigurationByAccountGroupRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
	{
	}
	protected override async Task<IEnumerable<Calvora.DAL.Entities.ThresholdsConfiguration>> _GetDatabaseEntitiesAsync(object identifier)
	{

		// The identifier is unboxed as long. An account group with no configurations yields an
		// empty list.
		return await ThresholdsConfigurationRepository.GetQuery(_context).Where(f => f.GroupAccountId == (long)identifier).ToListAsync().ConfigureAwait(false);

	}

}
