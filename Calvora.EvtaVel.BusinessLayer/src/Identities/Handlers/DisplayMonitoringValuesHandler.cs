/*
 * Authorizes display monitoring values by naming the display they belong to as their parent. The
 * database path queries PlayerDisplay before building the parent, while the in-memory path builds
 * it straight from the submitted DisplayId. Both paths go through _GetParentDefinition, so they
 * yield the same shape.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Monitoring values have no table of their own: their parent is the display they were captured on.
    /// </summary>
    internal class DisplayMonitoringValuesHandler : BaseAuthorizationHandler<DisplayMonitoringValues, long>
    {
        public DisplayMonitoringValuesHandler(DisplayMonitoringValues entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <summary>
        /// The stored display must exist; an unknown DisplayId gives no parent.
        /// </summary>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // The lookup keys on the submitted DisplayId, not on a stored monitoring row, so it
            // only confirms that display exists. The long? cast makes a missing row come back as
            // null instead of 0.
            long? displayId = await DbContext.PlayerDisplay.Where(d => d.Id == Entity.DisplayId).Select(d => (long?)d.Id).FirstOrDefaultAsync().ConfigureAwait(false);
            return displayId == null ? null : _GetParentDefinition(displayId.Value);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // No query here, so a DisplayId with no stored display still yields a parent.
            return Task.FromResult(_GetParentDefinition(Entity.DisplayId));
        }

        /// <summary>
        /// Display 7, for example, gives ParentIdentifier 7 and a DisplayDefinition with Id 7.
        /// </summary>
        private static ParentDefinition _GetParentDefinition(long displayId)
        {
            return new ParentDefinition()
            {
                ParentIdentifier = displayId,
                ParentType = typeof(DisplayDefinition),
                Parent = new DisplayDefinition() { Id = displayId }
            };
        }
    }
}
