/*
 * Links player advance details to a player for the authorization base class. Unlike the other
 * player-owned records here, the details carry no separate player id. Instead, the record's own Id
 * is used as the player's Id. This holds both for the row read from the database and for the
 * entity as supplied.
 */
using Calvora.Common;
using Calvora.DAL;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

internal class PlayerAdvanceDetailsHandler : BaseAuthorizationHandler<PlayerAdvanceDetails, long>
{
    #region Constructors

    public PlayerAdvanceDetailsHandler(PlayerAdvanceDetails entity, Authorizations.JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Authorizations.Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
    {
    }

    #endregion

    #region Methods

    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
    {
        // Projects only Id, since that one value is all the parent needs. The query thus mainly
        // confirms that the row exists, and returns null when it does not.
        PlayerAdvanceDetails playerAdvanceDetails = await DbContext.PlayerAdvanceDetails.Where(d => d.Id == Entity.Id).Select(d => new PlayerAdvanceDetails()
        {
            Id = d.Id
        }).FirstOrDefaultAsync().ConfigureAwait(false);

        // A missing row yields no parent, instead of one built from the incoming Id.
        if (playerAdvanceDetails == null)
            return null;

        return _GetParentDefinition(playerAdvanceDetails);
    }

    protected override Task<ParentDefinition> GetParentDefinition()
    {
        return Task.FromResult(_GetParentDefinition(Entity));
    }

    private ParentDefinition _GetParentDefinition(PlayerAdvanceDetails details)
    {
        // ParentIdentifier and the stub's Id are both details.Id. For example, details with Id 42
        // give parent player 42.
        ParentDefinition parentDefinition = new()
        {
            ParentIdentifier = details.Id,
            ParentType = typeof(PlayerDefinition)
        };
        parentDefinition.Parent = new PlayerDefinition()
        {
            Id = details.Id
        };
        return parentDefinition;
    }

    #endregion
}
