using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Defines the contract for authorization handlers that evaluate whether a specified entity or entity type
    /// satisfies a given authorization requirement within an authorization context.
    /// </summary>
    /// <remarks>Implementations of this interface are responsible for encapsulating the logic required
    /// to determine if access to a resource is permitted according to the provided requirement and context. This
    /// interface is typically used in authorization workflows where different entities or entity types require distinct
    /// access control logic.</remarks>
    public interface IHandlerFactory
    {
        /// <summary>
        /// Retrieves an authorization handler appropriate for the specified entity and authorization requirement.
        /// </summary>
        /// <remarks>The returned handler is selected based on the specific entity type, the provided
        /// requirement, and the current context. This method is typically used
        /// in scenarios where different authorization logic must be applied based on the entity and context.</remarks>
        /// <param name="entity">The entity for which to retrieve the authorization handler.</param>
        /// <param name="requirement">The authorization requirement that the handler will evaluate for the entity.</param>
        /// <param name="context">The authorization handler context providing information about the current authorization process.</param>
        /// <param name="operation">The operation to be performed, such as Delete, to determine specific authorization rules. Optional.</param>
        /// <returns>An IAuthorizationHandler instance that can process the specified authorization requirement for the given
        /// entity and context. The returned handler may be specialized for the entity or requirement type.</returns>
        IAuthorizationHandler GetHandler(IBaseEntity entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, Operations? operation = null);

        /// <summary>
        /// Retrieves an authorization handler appropriate for the specified entity type and authorization requirement.
        /// </summary>
        /// <remarks>The returned handler is selected based on the provided entity type and authorization
        /// requirement. This method is
        /// typically used in authorization workflows where different handlers are required for various entity types or
        /// authorization scenarios.</remarks>
        /// <param name="entityType">The type of the entity with a unique identifier for which to obtain the authorization handler.</param>
        /// <param name="requirement">The authorization requirement that specifies the authorization type to be handled.</param>
        /// <param name="context">The authorization handler context containing information about the current authorization process.</param>
        /// <param name="operation">The operation to be performed, such as Delete, to determine specific authorization rules. Optional.</param>
        /// <returns>An IAuthorizationHandler instance that can process the specified authorization requirement for the given entity
        /// type and context. The returned handler may be specialized for specific entity or authorization types.</returns>
        IAuthorizationHandler GetHandler(TypeWithIdentifier entityType, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, Operations? operation = null);
    }
}
