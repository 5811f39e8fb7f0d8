/*
 * Authorizes display scenarios through their data group. The database path reads the stored
 * scenario's DataGroupId and returns null when no scenario has this Id. The in-memory path takes
 * DataGroupId from the submitted entity. Both build the parent through ForDataGroup.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// A scenario is reached through its data group, as a color theme is.
    /// </summary>
    internal sealed class DisplayScenarioHandler : BaseAuthorizationHandler<DisplayScenario, Int64>
    {
        public DisplayScenarioHandler(DisplayScenario entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            // Keyed on the scenario's own Id, so a changed DataGroupId on the submitted entity
            // does not count here. The long? cast returns null rather than 0 for a missing row.
            var dataGroupId = await DbContext.DisplayScenarios.Where(d => d.Id == Entity.Id).Select(d => (long?)d.DataGroupId).FirstOrDefaultAsync().ConfigureAwait(false);
            return dataGroupId == null ? null : ForDataGroup(dataGroupId.Value);
        }

        protected override Task<ParentDefinition?> GetParentDefinition()
        {
            // No query: the DataGroupId comes from the entity as submitted.
            return Task.FromResult<ParentDefinition?>(ForDataGroup(Entity.DataGroupId));
        }

        private static ParentDefinition ForDataGroup(long dataGroupId)
        {
            // Data group 12, for example, gives ParentIdentifier 12 and a DataGroup with Id 12.
            return new ParentDefinition() { ParentIdentifier = dataGroupId, ParentType = typeof(DataGroup), Parent = new DataGroup() { Id = dataGroupId } };
        }
    }
}
