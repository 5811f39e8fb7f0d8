/*
 * Authorizes a PlaylistDefinition by forwarding the context, requirement and playlist to
 * requirement.Identity, which decides whether the requirement is satisfied.
 */
using Calvora.EvtaVel.Playlist;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public class PlaylistAuthorizationHandler : EvvavioBaseAuthorizationHandler<PlaylistDefinition>
    {
        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlaylistDefinition resource)
        {
            try
            {
                await requirement.Identity
                    .HandleRequirementAsync(context, requirement, resource)
                    .ConfigureAwait(false);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException from the delegated call, such as one from a null
                // Identity, is caught and turns into a failed authorization.
                context.Fail();
            }
        }
    }
}
