/*
 * Authorizes message items against their message collection and lets preview items be read without
 * further checks. The parent comes from the stored row or from the item as given, through one
 * builder that rejects collection ids that are not positive. Read validation queries the database
 * first and only asks the base handler when the item is not a preview.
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

    internal sealed class MessageItemHandler : BaseAuthorizationHandler<MessageItem, long>
    {
        public MessageItemHandler(
            MessageItem entity,
            JalbeNorAuthorizationRequirement requirement,
            AuthorizationHandlerContext context,
            IdentityWithHandlers identity,
            Authorizations.Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {

        }

        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Projects only Id and MessageCollectionId, the one field the builder reads.
            var message = await DbContext.MessageItem.Where(d => d.Id == Entity.Id)
                .Select(d => new MessageItem
                {
                    Id = d.Id,
                    MessageCollectionId = d.MessageCollectionId
                }).FirstOrDefaultAsync()
                .ConfigureAwait(false);
            if (message == null)
                return null;
            return _GetParentDefinition(message);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(MessageItem message)
        {
            // A collection id of 0 or below, such as an unset 0, means no parent definition.
            if (message.MessageCollectionId <= 0)
                return null;
            return new ParentDefinition
            {
                ParentIdentifier = message.MessageCollectionId,
                ParentType = typeof(MessageCollection),
                Parent = new MessageCollection
                {
                    Id = message.MessageCollectionId
                }
            };
        }

        protected override async Task<bool> ValidateReadAsync()
        {
            // The preview flag is read from the stored row for Entity.Id, not from the entity as
            // passed; a stored value of 1 grants read access on its own.
            var isPreview = await DbContext.MessageItem.AnyAsync(e => e.Id == Entity.Id && e.IsPreview == 1)
                .ConfigureAwait(false);

            if (isPreview)
                return true;

            // Items that are not previews, or have no stored row, get the base read check.
            return await base.ValidateReadAsync()
               .ConfigureAwait(false);
        }
    }
}
