/*
 * Authorization handler for displays that names each display's owning player as its parent.
 * GetParentDefinition takes the player id from the entity as given. GetDataBaseParentDefinition
 * reloads it from the PlayerDisplay table by Id. Both shape the result through
 * _GetParentDefinition.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// A display's parent is the player it belongs to.
    /// </summary>
    internal sealed class DisplayDefinitionHandler : BaseAuthorizationHandler<DisplayDefinition, long>
    {
        public DisplayDefinitionHandler(DisplayDefinition entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Only Id and PlayerId are read, and a row with no player yields PlayerId 0.
            DisplayDefinition? display = await DbContext.PlayerDisplay.Where(d => d.Id == Entity.Id)
                .Select(d => new DisplayDefinition { Id = d.Id, PlayerId = d.PlayerId ?? 0 })
                .FirstOrDefaultAsync().ConfigureAwait(false);
            // Null when no display row has this Id.
            return display == null ? null : _GetParentDefinition(display);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // Makes no database call, so an unsaved PlayerId on the entity is used as is.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(DisplayDefinition display)
        {
            // Parent is a new PlayerDefinition holding only the Id, not a loaded player.
            return new ParentDefinition
            {
                ParentIdentifier = display.PlayerId,
                ParentType = typeof(PlayerDefinition),
                Parent = new PlayerDefinition { Id = display.PlayerId }
            };
        }
    }
}
