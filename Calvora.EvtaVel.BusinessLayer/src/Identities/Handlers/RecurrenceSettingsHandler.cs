using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Playlist;
using Microsoft.AspNetCore.Authorization;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Represents a handler for determining whether a user is authorized to access or manage recurrence settings.
    /// </summary>
    /// <remarks>This handler implements custom authorization logic for scenarios involving recurrence settings.</remarks>
    internal sealed class RecurrenceSettingsHandler : BaseNoParentHandler<RecurrenceSettings, long>
    {
        /// <summary>
        /// Create a new instance of the <see cref="RecurrenceSettingsHandler"/> handler
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="requirement"></param>
        /// <param name="context"></param>
        /// <param name="identity"></param>
        /// <param name="operation"></param>
        public RecurrenceSettingsHandler(RecurrenceSettings entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
    }
}
