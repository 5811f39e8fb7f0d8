/*
 * Decides authorization for a message collection by naming the parent it should be checked
 * against, after first consulting an access graph. The parent comes either from the stored row
 * found by Entity.Id or from the entity as given, and both paths go through the same private
 * resolver. That resolver prefers a playlist that uses the collection as a plain message clip and
 * otherwise falls back to the collection's account group.
 */
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Messages;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{

    internal sealed class MessageCollectionHandler : BaseAuthorizationHandler<MessageCollection, long>
    {
        public MessageCollectionHandler(
            MessageCollection entity,
            JalbeNorAuthorizationRequirement requirement,
            AuthorizationHandlerContext context,
            IdentityWithHandlers identity,
            Authorizations.Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {

        }

        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Projects only Id and AccountGroupId, the two fields the resolver reads, so the
            // stored values rather than those on the passed entity decide the parent.
            var messageCollection = await DbContext
                .MessageCollection.Where(d => d.Id == Entity.Id)
                .Select(d => new MessageCollection
                {
                    Id = d.Id,
                    AccountGroupId = d.AccountGroupId.Value,
                }).FirstOrDefaultAsync()
                .ConfigureAwait(false);
            // No stored row with this Id gives no parent definition.
            if (messageCollection == null)
                return null;

            return await _GetParentDefinition(messageCollection).ConfigureAwait(false);
        }

        protected override async Task<ParentDefinition> GetParentDefinition()
        {
            return await _GetParentDefinition(Entity).ConfigureAwait(false);
        }

        private async Task<ParentDefinition> _GetParentDefinition(MessageCollection messageCollection)
        {
            // Collects the distinct playlist ids reached through clips of type Message with no
            // subtype; for example, two such clips in playlist 12 give the list [12].
            var playlist = await DbContext
                .MessageClips.Where(d =>
                    d.MessageCollectionId == messageCollection.Id &&
                    d.PlaylistElement.Type == (int)Playlist.Clips.PlaylistClipType.Message &&
                    d.PlaylistElement.SubType == (byte)Playlist.Clips.PlaylistClipSubType.NoSubType)
                .Select(d => d.PlaylistElement.PlaylistId)
                .Distinct().ToListAsync()
                .ConfigureAwait(false);
            if (playlist.Count > 0)
            {
                // When several playlists qualify, the first id returned is used; the query sets no
                // order.
                var playlistId = playlist[0];
                return new ParentDefinition
                {
                    ParentIdentifier = playlistId,
                    ParentType = typeof(Playlist.PlaylistDefinition),
                    Parent = new Playlist.PlaylistDefinition
                    {
                        Id = playlistId.Value
                    }
                };
            }

            // With no qualifying clip, the account group becomes the parent.
            return new ParentDefinition
            {
                ParentIdentifier = messageCollection.AccountGroupId,
                ParentType = typeof(Calvora.Common.AccountGroup),
                Parent = new Calvora.Common.AccountGroup
                {
                    Id = messageCollection.AccountGroupId
                }
            };

        }

        public override Task<bool> ValidateAsync()
        {
            var result = BaseIdentity.ValidateResourceWithAccessGraph(AccessGraph, Entity.Id, typeof(MessageCollection), Operation);
            // An access-graph grant, or a verdict that asks to stop processing, settles the answer
            // here; only a denial that does not stop falls through to the base validation.
            if (result.StopProcessing || result.Result)
            {
                return Task.FromResult(result.Result);
            }
            return base.ValidateAsync();
        }

    }
}
