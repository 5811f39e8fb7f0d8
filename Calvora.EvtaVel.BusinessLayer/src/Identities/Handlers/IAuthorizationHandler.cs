namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Defines a contract for authorization handlers that evaluate asynchronous authorization checks.
    /// </summary>
    /// <remarks>Implementations of IAuthorizationHandler are responsible for determining whether a specific
    /// action or operation is permitted. The ValidateAsync method is typically used to perform custom authorization
    /// logic, such as checking user roles, claims, or resource-based permissions. This interface enables asynchronous
    /// authorization workflows, which is useful in scenarios involving external dependencies or I/O operations during
    /// authorization checks.</remarks>
    public interface IAuthorizationHandler
    {
        /// <summary>
        /// Asynchronously determines whether the operation is valid based on validation logic implemented by the
        /// handler.
        /// </summary>
        /// <remarks>This method is used to perform validation checks before proceeding with an
        /// operation, such as authorization or data validation.</remarks>
        /// <returns>A task that represents the asynchronous operation. The task result is <see langword="true"/> if the
        /// operation is valid; otherwise, <see langword="false"/>.</returns>
        Task<bool> ValidateAsync();
    }
}
