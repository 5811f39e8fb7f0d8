/*
 * Treats a player configuration as the child of a PlayerDefinition that shares its Id. The
 * database path confirms that the config row exists and keeps only its Id. The other path uses
 * Entity directly, and both go through one builder.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class IwatchPlayerConfigHandler : BaseAuthorizationHandler<IwatchPlayerConfig, long>
    {
        public IwatchPlayerConfigHandler(IwatchPlayerConfig entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Only existence matters here: the projection keeps Id alone, and a missing row means
            // a null parent.
            var result = await DbContext.IwatchPlayerConfig.Where(d=> d.Id == Entity.Id)
                .Select(d => new IwatchPlayerConfig()
                {
                    Id = d.Id
                }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (result == null)
                return null!;
            return await _GetParentDefinition(result).ConfigureAwait(false);
        }

        protected async override Task<ParentDefinition> GetParentDefinition()
        {
            return await _GetParentDefinition(Entity).ConfigureAwait(false);
        }
        /// <summary>
        /// The config's own Id becomes the parent's identifier, so config 7 maps to
        /// PlayerDefinition 7; no separate foreign key is read.
        /// </summary>
        Task<ParentDefinition> _GetParentDefinition(IwatchPlayerConfig config)
        {
            return Task.FromResult(new ParentDefinition()
            {
                ParentIdentifier = config.Id,
                ParentType = typeof(PlayerDefinition),
                Parent = new PlayerDefinition()
                {
                    Id = config.Id
                }

            });
        }
    }
}
