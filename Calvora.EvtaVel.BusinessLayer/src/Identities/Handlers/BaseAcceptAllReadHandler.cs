/*
 * Base for handlers of entities that anyone may read but no one may create or change through this
 * handler chain.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal abstract class BaseAcceptAllReadHandler<EntityType, IdentifierType> : BaseAuthorizationHandler<EntityType, IdentifierType> where EntityType : IBaseEntity
    {
        public BaseAcceptAllReadHandler(EntityType entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <summary>
        /// Read is granted without consulting the access graph or any parent.
        /// </summary>
        protected override Task<bool> ValidateReadAsync() => Task.FromResult(true);

        /// <summary>
        /// Creation is always refused.
        /// </summary>
        protected override Task<bool> ValidateCreationAsync() => Task.FromResult(false);

        /// <summary>
        /// Update is refused. The base ValidateAsync sends every operation other than Read and
        /// creation here, so Delete and EditContent are refused as well.
        /// </summary>
        protected override Task<bool> ValidateUpdateAsync() => Task.FromResult(false);

        /// <summary>
        /// These null parents are never consulted, since all three validations are overridden.
        /// </summary>
        protected override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            return Task.FromResult<ParentDefinition>(null);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult<ParentDefinition>(null);
        }
    }
}
