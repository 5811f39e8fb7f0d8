/*
 * Handles single thresholds that belong to a thresholds configuration. GetQuery returns the plain
 * table with nothing included, and the static overload lets other code start from the same query.
 * The parent lookup reports the owning configuration by passing a query of the threshold's
 * ThresholdsConfigurationId to the base helper, with the flag set to true.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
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

public class ThresholdsConfigurationThresholdRepository : BaseJalbeNorRepository<EvtaVel.Alerts.ThresholdsConfigurationThreshold, Calvora.DAL.Entities.ThresholdsConfigurationThreshold>
{
	public ThresholdsConfigurationThresholdRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
	{

	}
	protected override IQueryable<ThresholdsConfigurationThreshold> GetQuery()
	{
		return GetQuery(_context);
	}
    
	public static IQueryable<ThresholdsConfigurationThreshold> GetQuery(IxraNix context)
	{
		// With no Include, thresholds read through this query come without their configuration
		// loaded.
		return context.ThresholdsConfigurationThresholds;
    }
    
	public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
	{
		var list = new List<TypeWithIdentifier>();
		// The query only selects the owning configuration's id and runs inside the helper. The
		// identifier must be a boxed long for the unbox to succeed.
		var thresholdsConfigurationId = _context.ThresholdsConfigurationThresholds.Where(g => g.Id == (long)identifier).Select(g => g.ThresholdsConfigurationId);
		await _GetParentsTypeWithIdentifierAsync<long, EvtaVel.Alerts.ThresholdsConfiguration>(thresholdsConfigurationId, list, true).ConfigureAwait(false);

		return list;

	}
}
