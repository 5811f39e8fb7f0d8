/*
 * Authorizes activation serials by tying each one to its owning player. ValidateAsync lets only
 * Create through to the base validation. It returns false for every other operation, and for a
 * null operation too. The parent player comes from one of two sources: the stored serial, looked
 * up by the entity's Id, or the PlayerId on the serial as passed in. A single helper turns either
 * one into the ParentDefinition.
 */
using Calvora.Common;
using Calvora.DAL;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AsNoTrackingExtensions = Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

internal sealed class PlayerActivationSerialHandler : BaseAuthorizationHandler<PlayerActivationSerial, long>
{
    #region Constructors

    public PlayerActivationSerialHandler(PlayerActivationSerial entity, Authorizations.JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Authorizations.Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
    {
    }
    public override Task<bool> ValidateAsync()
    {
        // This check runs before base.ValidateAsync, so a refused operation returns false without
        // running any base validation.
        if(Operation != Operations.Create)
        {
            return Task.FromResult(false);
        }

        return base.ValidateAsync();
    }

    #endregion

    #region Methods

    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
    {
        // Loads only Id and PlayerId. When no serial has this Id, the result is null and no parent
        // is returned.
        PlayerActivationSerial playerActivationSerial = await DbContext.PlayerActivationSerials.Where(d => d.Id == Entity.Id).Select(d => new PlayerActivationSerial()
        {
            Id = d.Id,
            PlayerId = d.PlayerId
        }).FirstOrDefaultAsync().ConfigureAwait(false);

        if (playerActivationSerial == null)
            return null;

        return _GetParentDefinition(playerActivationSerial);
    }

    protected override Task<ParentDefinition> GetParentDefinition()
    {
        return Task.FromResult(_GetParentDefinition(Entity));
    }

    private ParentDefinition _GetParentDefinition(PlayerActivationSerial displayDefinition)
    {
        // The PlayerDefinition stub is attached after the ParentDefinition is created. It carries
        // only PlayerId, so ParentIdentifier and Parent.Id hold the same value.
        var parentDefinition = new ParentDefinition()
        {
            ParentIdentifier = displayDefinition.PlayerId,
            ParentType = typeof(PlayerDefinition)
        };

        parentDefinition.Parent = new PlayerDefinition()
        {
            Id = displayDefinition.PlayerId
        };
        return parentDefinition;
    }
    #endregion
}
