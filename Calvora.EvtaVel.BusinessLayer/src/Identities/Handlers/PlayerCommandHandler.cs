/*
 * Ties a player command to the player it targets, so that the authorization base can check access
 * through that player. The stored path reads the command row by the entity's Id and unwraps its
 * nullable PlayerId. The in-memory path uses the PlayerId from the command as supplied. Both paths
 * feed a helper that builds a ParentDefinition with a PlayerDefinition stub.
 */
using Calvora.Common;
using Calvora.DAL;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

internal class PlayerCommandHandler : BaseAuthorizationHandler<PlayerCommand, long>
{
    #region Constructors

    public PlayerCommandHandler(PlayerCommand entity, Authorizations.JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Authorizations.Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
    {
    }

    #endregion

    #region Methods

    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
    {
        // Only Id and PlayerId are read. When no command has this Id, the result is null and no
        // parent is returned.
        PlayerCommand playerCommand = await DbContext.PlayerCommands.Where(d => d.Id == Entity.Id).Select(d => new PlayerCommand()
        {
            Id = d.Id,
            PlayerId = d.PlayerId.Value
        }).FirstOrDefaultAsync().ConfigureAwait(false);

        if (playerCommand == null)
            return null;

        return _GetParentDefinition(playerCommand);
    }

    protected override Task<ParentDefinition> GetParentDefinition()
    {
        return Task.FromResult(_GetParentDefinition(Entity));
    }

    private ParentDefinition _GetParentDefinition(PlayerCommand playerCommand)
    {
        // ParentIdentifier and the stub's Id carry the same PlayerId. For example, a command with
        // PlayerId 9 gives parent player 9.
        ParentDefinition parentDefinition = new()
        {
            ParentIdentifier = playerCommand.PlayerId,
            ParentType = typeof(PlayerDefinition)
        };
        parentDefinition.Parent = new PlayerDefinition()
        {
            Id = playerCommand.PlayerId
        };
        return parentDefinition;
    }

    #endregion
}
