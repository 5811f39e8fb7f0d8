/*
 * Routes authorization of a TemplateComponent to requirement.Identity. SimpleAuthorizationService
 * picks this class up because it derives from the generic base handler and is not abstract.
 */
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class TemplateComponentAuthorizationHandler : EvvavioBaseAuthorizationHandler<TemplateComponent>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateComponent resource)
        {
            try
            {
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource).ConfigureAwait(false);
            }
            catch (System.NullReferenceException)
            {
                // Any NullReferenceException raised while delegating, such as a null Identity,
                // fails the context so the evaluator returns a failed result.
                context.Fail();
            }
        }
    }
}
