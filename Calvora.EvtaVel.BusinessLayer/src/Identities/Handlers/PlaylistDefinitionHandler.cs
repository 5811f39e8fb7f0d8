using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Playlist;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Authorization Handler for the <see cref="PlaylistDefinition"/> class.
    /// </summary>
    internal sealed class PlaylistDefinitionHandler : BaseAuthorizationHandler<PlaylistDefinition, long>
    {
        /// <summary>
        /// Create a new instance of the <see cref="PlaylistDefinitionHandler"/> class.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="requirement"></param>
        /// <param name="context"></param>
        /// <param name="identity"></param>
        /// <param name="operation"></param>
        public PlaylistDefinitionHandler(PlaylistDefinition entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <inheritdoc/>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // The owner is the data group stored for this playlist. DataGroupId is nullable in the
            // database; rows without one have no owner, and the value is unwrapped in the projection.
            PlaylistDefinition? playerUsageHistory = await DbContext.Playlists.Where(d => d.Id == Entity.Id && d.DataGroupId != null).Select(d => new PlaylistDefinition()
            {
                Id = d.Id,
                DataGroupId = d.DataGroupId!.Value
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            if (playerUsageHistory == null)
            {
                return null;
            }
            return _GetParentDefinition(playerUsageHistory);
        }

        /// <inheritdoc/>
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        /// <summary>
        /// Playlists are owned by a DataGroup rather than an account group or a player.
        /// </summary>
        private ParentDefinition _GetParentDefinition(PlaylistDefinition playlist)
        {
            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = playlist.DataGroupId,
                ParentType = typeof(DataGroup),
                Parent = new DataGroup
                {
                    Id = playlist.DataGroupId
                }
            };
            return parentDefinition;
        }

        /// <inheritdoc/>
        // PlaylistDefinitions can be nested indefintely and require an Access Graph to be verified.
        // This will stop processing if we know the requirement is valid
        public override Task<bool> ValidateAsync()
        {
            // The access graph covers nested playlists, so it is consulted first using only the
            // playlist Id, before any owner lookup.
            AuthorizationResult result = BaseIdentity.ValidateResourceWithAccessGraph(AccessGraph, Entity.Id, typeof(PlaylistDefinition), Operation);
            // A grant, or a result that stops processing, is final. Only an undecided denial falls
            // through to the base check against the owning data group.
            if (result.StopProcessing || result.Result)
            {
                return Task.FromResult(result.Result);
            }
            return base.ValidateAsync();
        }
    }
}
