/*
 * Authorizes an AccountGroupObjectSpecialPermission by delegating to the requirement's Identity
 * handler with the same context, requirement and resource, and turns a NullReferenceException from
 * that call into a failed authorization.
 */
using Calvora.Common;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class AccountGroupObjectSpecialPermissionAuthorizationHandler : EvvavioBaseAuthorizationHandler<AccountGroupObjectSpecialPermission>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, AccountGroupObjectSpecialPermission resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // Calling Fail makes the requirement fail even if another handler succeeds, so a
                // null along the delegation path denies access.
                context.Fail();
            }
        }
    }
}
