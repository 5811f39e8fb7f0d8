/*
 * Resolves the player that owns a usage history record, for authorization. The stored row can be
 * read by Id, or the entity's own PlayerId can be used. Both routes pass through one builder that
 * treats a PlayerId of zero as having no owner.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Authorization handler for the <see cref="PlayerUsageHistory"/> class.
    /// </summary>
    internal sealed class PlayerUsageHistoryHandler : BaseAuthorizationHandler<PlayerUsageHistory, long>
    {
        /// <summary>
        /// Create a new instance of the <see cref="PlayerUsageHistoryHandler"/> class.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="requirement"></param>
        /// <param name="context"></param>
        /// <param name="identity"></param>
        /// <param name="operation"></param>
        public PlayerUsageHistoryHandler(PlayerUsageHistory entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <inheritdoc/>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Reads just Id and PlayerId of the stored record matching Entity.Id.
            PlayerUsageHistory? playerUsageHistory = await DbContext.PlayerUsageHistory.Where(d => d.Id == Entity.Id).Select(d => new PlayerUsageHistory
            {
                Id = d.Id,
                PlayerId = d.PlayerId
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            // A missing record returns null before the builder runs.
            if (playerUsageHistory == null)
            {
                return null;
            }
            return _GetParentDefinition(playerUsageHistory);
        }

        /// <inheritdoc/>
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // No query is made here; the entity's current PlayerId decides the parent.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        /// <summary>
        /// The zero check lives here, so it applies equally to the stored copy and to the in-memory
        /// entity.
        /// </summary>
        private ParentDefinition _GetParentDefinition(PlayerUsageHistory playerUsageHistory)
        {
            // A PlayerId of 0 is treated as having no player and yields null. For PlayerId 0 the
            // method returns null. For PlayerId 42 it returns identifier 42, type
            // PlayerDefinition, and a stub with Id 42.
            if (playerUsageHistory.PlayerId == 0L)
            {
                return null;
            }

            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = playerUsageHistory.PlayerId,
                ParentType = typeof(PlayerDefinition),
                Parent = new PlayerDefinition
                {
                    Id = playerUsageHistory.PlayerId
                }
            };
            return parentDefinition;
        }
    }
}
