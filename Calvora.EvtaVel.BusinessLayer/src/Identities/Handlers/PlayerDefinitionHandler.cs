/*
 * Authorizes player definitions, whose parent is the site they belong to. ValidateAsync adds a
 * screenshot-interval rule for create and update operations on certain licence types, checked
 * before the base validation. ValidateUpdateAsync keeps callers who lack a specific permission
 * from changing the first activation date. The parent site comes from one of two sources: the
 * stored player row found by Id, or the SiteId on the entity as supplied.
 */
using Calvora.Common;
using Calvora.DAL;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AsNoTrackingExtensions = Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal class PlayerDefinitionHandler : BaseAuthorizationHandler<PlayerDefinition, long>
    {
        #region Constructors

        public PlayerDefinitionHandler(PlayerDefinition entity, Authorizations.JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Authorizations.Operations? operation = null)
            : base(entity, requirement, context, identity, operation)
        {
        }

        public override Task<bool> ValidateAsync()
        {
            // The rule applies to Create, CreateOrUpdate and Update. Any other operation goes
            // straight to base.ValidateAsync.
            if(Operation == Authorizations.Operations.Create || Operation == Authorizations.Operations.CreateOrUpdate || Operation == Authorizations.Operations.Update)
            {
                // Applies to licence type ids 1, 2 and 5 when an IwatchPlayerConfig is present. An
                // interval under 3600 is refused: for example, 1800 returns false. An interval of
                // 3600 or more, or a missing config, falls through to the base validation.
                if(Entity.LicenceTypeId == 1 || Entity.LicenceTypeId == 2 || Entity.LicenceTypeId == 5)
                {
                    if (Entity.IwatchPlayerConfig != null)
                    {
                        if (Entity.IwatchPlayerConfig.ScreenshotsInterval < 3600)
                            return Task.FromResult(false);
                    }
                }
            }
            return base.ValidateAsync();
        }

        #endregion

        #region Methods


        protected override async Task<bool> ValidateUpdateAsync()
        {
            // A null Identity counts as lacking the permission.
            var canEditPlayerActivationDate = Identity != null && Identity.CheckPermission("Player.PlayerEditActivationDate", Requirement);

            // The stored player is loaded even when the permission is held, although only the
            // branch below uses it.
            var existingPlayer = await DbContext.Players.Where(p => p.Id == Entity.Id).FirstOrDefaultAsync().ConfigureAwait(false);

            if (!canEditPlayerActivationDate)
            {              
                if (existingPlayer == null)
                    return false;
                // Replaces the incoming value with the stored one, so the date stays unchanged and
                // the update is not refused. A player missing from the database makes the update
                // fail instead.
                Entity.FirstPlayerActiveDateTime = existingPlayer.FirstPlayerActiveDateTime;
            }
            return await base.ValidateUpdateAsync().ConfigureAwait(false);
        }

        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Reads only Id and SiteId. An unknown Id yields null, and the method then returns no
            // parent.
            PlayerDefinition player = await DbContext.Players.Where(d => d.Id == Entity.Id).Select(d => new PlayerDefinition()
            {
                Id = d.Id,
                SiteId = d.SiteId.Value
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            if (player == null)
                return null;

            return _GetParentDefinition(player);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(PlayerDefinition player)
        {
            return new ParentDefinition()
            {
                ParentIdentifier = player.SiteId,
                ParentType = typeof(Site),
                Parent = new Site()
                {
                    Id = player.SiteId
                }
            };
        }

        #endregion
    }
}
