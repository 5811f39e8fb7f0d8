/*
 * Authorizes Directory resources from Calvora.EvtaVel.Data.Directory by passing the requirement
 * and the resource to the identity that the requirement carries.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Calvora.EvtaVel.Data.Directory;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    /// <summary>
    /// The full namespace path names the type rather than the namespace
    /// Calvora.EvtaVel.Data.Directory.
    /// </summary>
    public class DirectoryAuthorizationHandler : EvvavioBaseAuthorizationHandler<Calvora.EvtaVel.Data.Directory.Directory>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Directory.Directory resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException during the identity's check fails the context.
                context.Fail();
            }
        }
    }
}
