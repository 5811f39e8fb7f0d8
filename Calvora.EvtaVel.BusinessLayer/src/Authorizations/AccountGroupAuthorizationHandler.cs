/*
 * Authorizes an AccountGroup by handing the context, requirement and resource to the handler held
 * by the requirement's Identity; a NullReferenceException raised during that delegation marks the
 * context as failed instead of propagating.
 */
using Calvora.Common;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class AccountGroupAuthorizationHandler : EvvavioBaseAuthorizationHandler<AccountGroup>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, AccountGroup resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A null Identity, or any null dereference inside the delegated check, ends here
                // as an explicit denial rather than an unhandled exception.
                context.Fail();
            }
        }
    }
}
