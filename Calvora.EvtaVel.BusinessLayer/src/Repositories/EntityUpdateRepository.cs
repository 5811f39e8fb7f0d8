/*
 * Finds the entities that own an entity update: the account groups and the players linked to it
 * through two join tables. Each link set becomes a query of ids that is handed, in order, to the
 * base helper, which appends to one shared list, so groups come before players in the result.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Enums;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Products.Player;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
	public class EntityUpdateRepository : BaseJalbeNorRepository<Calvora.Common.EntityUpdate, DAL.Entities.EntityUpdate>
	{
		public EntityUpdateRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
		{
		}

		public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
		{
			var parents = new List<TypeWithIdentifier>();


			// This only builds the query of group ids. The identifier is unboxed to long, so it
			// must arrive as a boxed long.
			IQueryable<long> gg = _context.GroupAccountEntityUpdate.Where(g => g.EntityUpdateId == (long)identifier).Select(g => g.GroupAccountId);
			await _GetParentsTypeWithIdentifierAsync<long, AccountGroup>(gg, parents).ConfigureAwait(false);

			IQueryable<long> gp = _context.PlayerEntityUpdates.Where(g => g.EntityUpdateId == (long)identifier).Select(g => g.PlayerId);
			await _GetParentsTypeWithIdentifierAsync<long, PlayerDefinition>(gp, parents).ConfigureAwait(false);

			return parents;
		}
	}
}
