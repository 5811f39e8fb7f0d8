/*
 * Lets a player identity create a display screenshot only for itself and, when a display is named,
 * only for a display it owns. Updates are always refused, and the constructor clears
 * ForcedReadOnly on the requirement.
 */
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Display;

using Microsoft.EntityFrameworkCore;

using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerIdentity;

internal class PlayerDisplayScreenshotHandler : Calvora.EvtaVel.BusinessLayer.Identities.Handlers.PlayerDisplayScreenshotHandler
{
    public PlayerDisplayScreenshotHandler(PlayerDisplayScreenshot entity,
                                 JalbeNorAuthorizationRequirement requirement,
                                 Microsoft.AspNetCore.Authorization.AuthorizationHandlerContext context,
                                 IdentityWithHandlers identity,
                                 Operations? operation = null)
        :base(entity, requirement, context, identity, operation)
    {
        requirement.ForcedReadOnly = false;
    }

    protected override async Task<bool> ValidateCreationAsync()
    {
        var playerIdentity = (Identity as Calvora.EvtaVel.BusinessLayer.Identities.PlayerIdentity)!;

		// Without a display link, only the submitted PlayerId is checked.
		if (Entity.PlayerDisplayId is not null)
        {
            // Only Id and PlayerId are projected, which is all the ownership check needs.
            DisplayDefinition? display = await DbContext.PlayerDisplay.Where(c => c.Id == Entity.PlayerDisplayId!.Value)
                           .Select(c => new DisplayDefinition()
                           {
                               Id = c.Id,
                               PlayerId = c.PlayerId!.Value
                           })
                           .FirstOrDefaultAsync()
                           .ConfigureAwait(false);
            // Both the display's stored owner and the screenshot's PlayerId must be this player.
            // For identity 7, a screenshot with PlayerId 7 on display 12 owned by player 9 is
            // refused, and a missing display is refused too.
            return display is not null
                    && Entity.PlayerDisplayId == display.Id
                    && playerIdentity.Id == display.PlayerId
                    && playerIdentity.Id == Entity.PlayerId;
        }
        return playerIdentity.Id == Entity.PlayerId;
    }

    protected override Task<bool> ValidateUpdateAsync()
    {
        return Task.FromResult(false);
    }
}
