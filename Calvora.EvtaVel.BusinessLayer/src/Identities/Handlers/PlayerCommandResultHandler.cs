/*
 * Authorizes command results through the command that produced them, using a read-only variant of
 * the handler base instead of the general one. The stored path reads the result row by the
 * entity's Id and maps its CommandId column onto PlayerCommandId. The in-memory path uses the
 * PlayerCommandId from the result as supplied. Either way the parent is a PlayerCommand, and
 * PlayerCommandHandler maps a command on to its player.
 */
using Calvora.Common;
using Calvora.DAL;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

internal class PlayerCommandResultHandler : BaseReadOnlyHandler<PlayerCommandResult, long>
{
    #region Constructors

    public PlayerCommandResultHandler(PlayerCommandResult entity, Authorizations.JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Authorizations.Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
    {
    }

    #endregion

    #region Methods

    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
    {
        // The column is named CommandId on the stored row but PlayerCommandId on the entity. Only
        // these two values are loaded, and no match yields null.
        PlayerCommandResult playerCommandResult = await DbContext.PlayerCommandsResults.Where(d => d.Id == Entity.Id).Select(d => new PlayerCommandResult()
        {
            Id = d.Id,
            PlayerCommandId = d.CommandId
        }).FirstOrDefaultAsync().ConfigureAwait(false);

        if (playerCommandResult == null)
            return null;

        return _GetParentDefinition(playerCommandResult);
    }

    protected override Task<ParentDefinition> GetParentDefinition()
    {
        return Task.FromResult(_GetParentDefinition(Entity));
    }

    private ParentDefinition _GetParentDefinition(PlayerCommandResult result)
    {
        // The parent is a PlayerCommand stub that holds only the command id.
        return new ParentDefinition()
        {
            ParentIdentifier = result.PlayerCommandId,
            ParentType = typeof(PlayerCommand),
            Parent = new PlayerCommand()
            {
                Id = result.PlayerCommandId
            }
        };
    }

    #endregion
}
