/*
 * Authorizes access to a RealEstateComponent by passing the check to the identity held on the
 * requirement; a NullReferenceException during that check fails the authorization instead of
 * propagating.
 */
using System;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Authorizations
{
    public class RealEstateComponentAuthorizationHandler : EvvavioBaseAuthorizationHandler<RealEstateComponent>
    {
        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, RealEstateComponent resource)
        {
            try
            {
                // A null Identity also lands in the catch below.
                await requirement.Identity.HandleRequirementAsync(context, requirement, resource);
            }
            catch (NullReferenceException)
            {
                // Fail makes the whole authorization unsuccessful, even if other handlers succeed.
                context.Fail();
            }
        }
    }
}
