/*
 * Repository for PlayerUsageHistory records whose parent lookup reports the owning player. It sets
 * ValidateStateInDatabase to false and hands a query of player ids to the base helper, together
 * with a result list that the helper fills.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Products.Player;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using PlayerUsageHistoryModel = Calvora.EvtaVel.Products.Player.PlayerUsageHistory;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PlayerUsageHistoryRepository : BaseJalbeNorRepository<PlayerUsageHistoryModel, Calvora.DAL.Entities.PlayerUsageHistory>
    {
        protected override bool ValidateStateInDatabase => false;

        public PlayerUsageHistoryRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            Common.IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) { }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var result = new List<TypeWithIdentifier>();

            // A deferred query, not run here but passed on: it selects the PlayerId of the history
            // row with this id, and an unknown id yields no ids. The identifier must be a boxed
            // long.
            var playerIds = _context.PlayerUsageHistory.Where(p => p.Id == (long)identifier).Select(p => p.PlayerId);
            await _GetParentsTypeWithIdentifierAsync<long, PlayerDefinition>(playerIds, result, true).ConfigureAwait(false);
            return result;
        }

    }
}
