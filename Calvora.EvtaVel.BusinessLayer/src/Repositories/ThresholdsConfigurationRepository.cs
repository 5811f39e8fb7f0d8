/*
 * Defines how thresholds configurations are queried, the permission object type they carry, and
 * their parents. The static GetQuery lets other repositories, such as the account-group one, load
 * configurations with the same includes without needing an instance. The parent lookup feeds two
 * id queries that have not yet run into the base helper, which adds to one shared list: first the
 * owning account group, then the players that reference the configuration.
 */
using Calvora.DAL.Entities;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common;
using Calvora.Common.DataHandler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using Calvora.EvtaVel.Template;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Repositories;

public class ThresholdsConfigurationRepository : BaseJalbeNorRepository<
        EvtaVel.Alerts.ThresholdsConfiguration
        ,Calvora.DAL.Entities.ThresholdsConfiguration>
{
    protected override ObjectPermissionsObjectType ObjectShareType { get { return ObjectPermissionsObjectType.THRESHOLDS_CONFIGURATION; } }
    public ThresholdsConfigurationRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, Microsoft.Extensions.Logging.ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
	{

	}
	protected override IQueryable<ThresholdsConfiguration> GetQuery()
    {
        // The instance override and the static overload give the same query, so this repository
        // and its callers stay in step.
        return GetQuery(_context);
    }

	public static IQueryable<ThresholdsConfiguration> GetQuery(IxraNix context)
	{
		// AsSplitQuery makes EF Core load the included thresholds in a separate SQL query instead
		// of one join. This avoids repeating the configuration columns for every threshold row.
		return context.ThresholdsConfigurations.AsSplitQuery().Include(c => c.ThresholdsConfigurationThresholds);
	}

    public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
    {
        var list = new List<TypeWithIdentifier>();
        var accountGroupidQuery = _context.ThresholdsConfigurations.Where(g => g.Id == (long)identifier).Select(g => g.GroupAccountId);
        await _GetParentsTypeWithIdentifierAsync<long, AccountGroup>(accountGroupidQuery, list, true).ConfigureAwait(false);
        // Players point at a configuration through ThresholdsConfigurationId, so this query can
        // yield several player ids, or none.
        IQueryable<long> playerIdQuery = _context.Players.Where(g => g.ThresholdsConfigurationId == (long)identifier).Select(p => p.Id);
        await _GetParentsTypeWithIdentifierAsync<long, EvtaVel.Products.Player.PlayerDefinition>(playerIdQuery, list, true).ConfigureAwait(false);
        return list;

    }
}
