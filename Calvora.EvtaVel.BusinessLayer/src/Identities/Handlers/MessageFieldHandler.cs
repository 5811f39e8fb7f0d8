/*
 * Names the message item that owns a message field as the parent used for authorization. The
 * stored row is read from MessageInputValues, where the MessageItemId column supplies the owner;
 * otherwise the field's own MessageId is used. Both paths share one builder.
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

    internal sealed class MessageFieldHandler : BaseAuthorizationHandler<MessageField, long>
    {
        public MessageFieldHandler(
            MessageField entity,
            JalbeNorAuthorizationRequirement requirement,
            AuthorizationHandlerContext context,
            IdentityWithHandlers identity,
            Authorizations.Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {

        }

        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Only Id and MessageItemId are projected, mapped onto a MessageField so the shared
            // builder can read MessageId.
            var field = await DbContext.MessageInputValues.Where(d => d.Id == Entity.Id)
                .Select(d => new MessageField
                {
                    Id = d.Id,
                    MessageId = d.MessageItemId
                }).FirstOrDefaultAsync()
                .ConfigureAwait(false);
            // A missing row gives no parent definition.
            if (field == null)
                return null;
            return _GetParentDefinition(field);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // No query is needed here, so the built definition is wrapped in a completed task.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(MessageField field)
        {
            return new ParentDefinition
            {
                ParentIdentifier = field.MessageId,
                ParentType = typeof(MessageItem),
                Parent = new MessageItem
                {
                    Id = field.MessageId
                }
            };
        }

    }
}
