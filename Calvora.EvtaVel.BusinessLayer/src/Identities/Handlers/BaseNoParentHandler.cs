/*
 * Base for read-only authorization handlers whose entity has no parent. Both parent lookups return
 * an already completed null task without touching the database, and the overridden flag turns off
 * the direct-parent check. Because it derives from the read-only handler, constructing one also
 * marks the requirement as forced read-only.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal abstract class BaseNoParentHandler<EntityType, IdentifierType> : BaseReadOnlyHandler<EntityType, IdentifierType>
        where EntityType : IBaseEntity
    {
        protected override bool ValidateDirectParent => false;

        public BaseNoParentHandler(EntityType entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <summary>
        /// Completes at once with null, so awaiting callers do no I/O and always see "no parent".
        /// </summary>
        protected override Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            return Task.FromResult<ParentDefinition?>(null);
        }

        protected override Task<ParentDefinition?> GetParentDefinition()
        {
            return Task.FromResult<ParentDefinition?>(null);
        }
    }
}
