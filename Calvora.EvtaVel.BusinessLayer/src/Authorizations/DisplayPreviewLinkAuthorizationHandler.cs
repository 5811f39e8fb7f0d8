/*
 * For DisplayPreviewLink resources, forwards the check to requirement.Identity, whose handler
 * marks the context succeeded or failed for the operation carried by the requirement.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Calvora.EvtaVel.Display.Preview;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class DisplayPreviewLinkAuthorizationHandler : EvvavioBaseAuthorizationHandler<DisplayPreviewLink>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayPreviewLink resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException fails the context; exceptions of other types are not
                // handled here.
                context.Fail();
            }
        }
    }
}
