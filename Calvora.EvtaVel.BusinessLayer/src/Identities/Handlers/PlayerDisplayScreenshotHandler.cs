/*
 * Finds the player that owns a display screenshot, so the authorization check can be made against
 * that player. The result can come from two sources. One reads the stored row matching the
 * screenshot's Id and uses the PlayerId saved there. The other uses the PlayerId already on the
 * entity given to the constructor. Both sources hand the id to one private builder, which wraps it
 * as a player parent.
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
    /// Authorization handler for the <see cref="PlayerDisplayScreenshot"/> class.
    /// </summary>
    internal class PlayerDisplayScreenshotHandler : BaseReadOnlyHandler<PlayerDisplayScreenshot, long>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="PlayerDisplayScreenshotHandler"/> class.
        /// </summary>
        /// <param name="entity">The entity being authorized.</param>
        /// <param name="requirement">The authorization requirement.</param>
        /// <param name="context">The authorization handler context.</param>
        /// <param name="identity">The identity performing the operation.</param>
        /// <param name="operation">The operation being performed.</param>
        public PlayerDisplayScreenshotHandler(PlayerDisplayScreenshot entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <inheritdoc/>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Projects only Id and PlayerId into a new object, so the query reads two columns
            // rather than the whole row. The row is looked up by Entity.Id, but PlayerId comes
            // from the database, not from the entity in hand.
            PlayerDisplayScreenshot? displayScreenshot = await DbContext.PlayerDisplayScreenshots.Where(d => d.Id == Entity.Id).Select(d => new PlayerDisplayScreenshot
            {
                Id = d.Id,
                PlayerId = d.PlayerId,
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            // No stored screenshot with that Id means no owner can be found, so null is returned
            // instead of a parent definition.
            if (displayScreenshot == null)
            {
                return null;
            }
            return _GetParentDefinition(displayScreenshot);
        }

        /// <inheritdoc/>
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // The parent is built without any database call. Task.FromResult returns it as an
            // already completed task to fit the async signature.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        /// <summary>
        /// ParentIdentifier and the stub's Id are both set from PlayerId, and ParentType names
        /// PlayerDefinition. For PlayerId 17 the result has identifier 17, type PlayerDefinition,
        /// and a PlayerDefinition whose initializer sets only Id to 17.
        /// </summary>
        private ParentDefinition _GetParentDefinition(PlayerDisplayScreenshot screenshot)
        {
            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = screenshot.PlayerId,
                ParentType = typeof(PlayerDefinition),
                Parent = new PlayerDefinition
                {
                    Id = screenshot.PlayerId
                }
            };
            return parentDefinition;
        }
    }
}
