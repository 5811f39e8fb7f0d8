using Microsoft.AspNetCore.Authorization;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.Common.Logging;
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    /// <summary>
    /// Subclasses run only for JalbeNorAuthorizationRequirement with a resource assignable to
    /// TResource.
    /// </summary>
    public abstract class EvvavioBaseAuthorizationHandler<TResource> : AuthorizationHandler<JalbeNorAuthorizationRequirement, TResource>
    {
    }
}
