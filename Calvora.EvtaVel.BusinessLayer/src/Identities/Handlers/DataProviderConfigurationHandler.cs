/*
 * Authorization handler for data provider configurations that names the owning data group as the
 * parent. The stored path reads the configuration from the DataProviders set by id, projecting
 * only id and data group id. The in-memory path uses the entity as given. Both go through one
 * helper, so stored and unsaved configurations produce a parent definition of the same shape;
 * validation is inherited unchanged.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class DataProviderConfigurationHandler : BaseAuthorizationHandler<DataProviderConfiguration, Int64>
    {
        public DataProviderConfigurationHandler(DataProviderConfiguration entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            DataProviderConfiguration? entry = await DbContext.DataProviders
                                                       .Where(d => d.Id == Entity.Id)
                                                       .Select(d => new DataProviderConfiguration() { Id = d.Id, DataGroupId = d.DataGroupId!.Value })
                                                       .FirstOrDefaultAsync()
                                                       .ConfigureAwait(false);
            // No row with this id exists, so no parent is reported and the base handler decides
            // without one.
            if (entry == null)
            {
                return null;
            }

            return _GetParentDefinition(entry);
        }

        protected override Task<ParentDefinition?> GetParentDefinition()
        {
            return Task.FromResult<ParentDefinition?>(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(DataProviderConfiguration entry)
        {
            // The parent is a DataGroup stub with only its id set, paired with the same id and
            // type so it can be identified.
            return new ParentDefinition()
            {
                ParentIdentifier = entry.DataGroupId,
                ParentType = typeof(DataGroup),
                Parent = new DataGroup()
                {
                    Id = entry.DataGroupId
                }
            };
        }
    }
}
