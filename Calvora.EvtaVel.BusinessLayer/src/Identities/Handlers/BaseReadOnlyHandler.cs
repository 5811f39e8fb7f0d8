/*
 * Base for authorization handlers that only allow reading. Its constructor marks the shared
 * requirement as forced read-only once the base handler constructor has run.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal abstract class BaseReadOnlyHandler<EntityType, IdentifierType> : BaseAuthorizationHandler<EntityType, IdentifierType>
        where EntityType : IBaseEntity
    {
        public BaseReadOnlyHandler(EntityType entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
            // The flag is set on the requirement object that was passed in, so every later user of
            // that same instance sees it. Nothing in these handlers clears it again.
            requirement.ForcedReadOnly = true;
        }
    }
}
