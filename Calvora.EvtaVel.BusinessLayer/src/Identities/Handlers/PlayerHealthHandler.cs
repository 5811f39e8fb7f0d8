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
    /// Authorization handler for the <see cref="PlayerHealth"/> class.
    /// </summary>
    internal class PlayerHealthHandler : BaseReadOnlyHandler<PlayerHealth, long>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="PlayerHealthHandler"/> class.
        /// </summary>
        /// <param name="entity">The entity being authorized.</param>
        /// <param name="requirement">The authorization requirement.</param>
        /// <param name="context">The authorization handler context.</param>
        /// <param name="identity">The identity performing the operation.</param>
        /// <param name="operation">The operation being performed.</param>
        public PlayerHealthHandler(PlayerHealth entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <inheritdoc/>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Looks up the owning player from the stored health row, not from the values on the
            // incoming entity. PlayerId is nullable in the database and is unwrapped in the
            // projection.
            PlayerHealth? displayScreenshot = await DbContext.Playerhealth.Where(d => d.Id == Entity.Id).Select(d => new PlayerHealth
            {
                Id = d.Id,
                PlayerId = d.PlayerId!.Value,
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            // No health row has this Id, so there is no parent to check against.
            if (displayScreenshot == null)
            {
                return null;
            }
            return _GetParentDefinition(displayScreenshot);
        }

        /// <inheritdoc/>
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // In-memory path: the entity's own PlayerId is used without querying the database.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        /// <summary>
        /// Shared by both paths, so a health record is always owned by a player.
        /// </summary>
        private ParentDefinition _GetParentDefinition(PlayerHealth health)
        {
            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = health.PlayerId,
                ParentType = typeof(PlayerDefinition),
                Parent = new PlayerDefinition
                {
                    Id = health.PlayerId
                }
            };
            return parentDefinition;
        }
    }
}
