/*
 * Decides access to permission entities by operation alone. ValidateAsync grants only Read, so any
 * other operation, or a null Operation, yields false. Both parent definition methods return null,
 * so no parent is looked up for this type.
 */
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common;
using Calvora.Common.Fonts;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class EvvavioPermissionHandler : BaseAuthorizationHandler<EvvavioPermission, long>
    {
        public EvvavioPermissionHandler(EvvavioPermission entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
        /// <summary>
        /// Compares the nullable Operation with Read, so a handler built without an operation has
        /// null here and is denied.
        /// </summary>
        public override Task<bool> ValidateAsync()
        {
           return Task.FromResult(Operation == Operations.Read);
        }

        protected override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            return Task.FromResult((ParentDefinition)null!);
        }
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult((ParentDefinition)null!);
        }
    }
}
