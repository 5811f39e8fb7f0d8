/*
 * Authorizes a playlist clip. It first consults the identity's access graph and otherwise defers
 * to the base handler, telling that base which playlist owns the clip. The owner can come from the
 * stored row, read by id with only id and playlist id projected, or from the clip object as passed
 * in. Both paths build the parent through one private helper, so they agree whenever the in-memory
 * clip matches the database.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class ClipHandler : BaseAuthorizationHandler<Clip, Int64>
    {
        public ClipHandler(Clip entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            Clip? c = await DbContext.PlaylistElements
                                    .Where(d => d.Id == Entity.Id)
                                    .Select(d => new Clip() { Id = d.Id, PlaylistId = d.PlaylistId!.Value })
                                    .FirstOrDefaultAsync()
                                    .ConfigureAwait(false);
            // No stored playlist element has this id, as for a clip not yet saved, so no parent is
            // reported.
            if (c == null)
            {
                return null;
            }

            return _GetParentDefinition(c);
        }

        protected override Task<ParentDefinition?> GetParentDefinition()
        {
            return Task.FromResult<ParentDefinition?>(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(Clip clip)
        {
            // The parent is a stub holding only the playlist id; it identifies the playlist and
            // nothing more.
            return new ParentDefinition()
            {
                ParentIdentifier = clip.PlaylistId,
                ParentType = typeof(PlaylistDefinition),
                Parent = new PlaylistDefinition()
                {
                    Id = clip.PlaylistId
                }
            };
        }

        public override Task<bool> ValidateAsync()
        {
            var result = BaseIdentity.ValidateResourceWithAccessGraph(Identity.AccessGraph, Entity.Id, typeof(Clip), Operation);
            // A grant or a stop signal ends here: Result true returns true, and StopProcessing
            // with Result false returns false without asking the base. Only Result false without
            // StopProcessing falls through to the base validation.
            if (result.StopProcessing || result.Result)
            {
                return Task.FromResult(result.Result);
            }

            return base.ValidateAsync();
        }
    }
}
