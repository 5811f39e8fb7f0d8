/*
 * Authorization handler for individual data provider configuration values, whose parent is the
 * data provider configuration they belong to. The stored path looks up the value's row by id and
 * keeps only id and provider id. The in-memory path uses the entity passed in. Both reach one
 * helper, which produces a parent definition pointing at a DataProviderConfiguration stub;
 * validation comes unchanged from the base handler.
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
    internal sealed class DataProviderConfigurationValueHandler : BaseAuthorizationHandler<DataProviderConfigurationValue, Int64>
    {
        public DataProviderConfigurationValueHandler(DataProviderConfigurationValue entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            // The value rows are read from the DataProviderConfigurations set, and only the owning
            // DataProviderId is kept.
            DataProviderConfigurationValue? entry = await DbContext.DataProviderConfigurations
                                                       .Where(d => d.Id == Entity.Id)
                                                       .Select(d => new DataProviderConfigurationValue() { Id = d.Id, DataProviderId = d.DataProviderId })
                                                       .FirstOrDefaultAsync()
                                                       .ConfigureAwait(false);
            // Returns null when no stored value has this id, such as one not yet saved.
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

        private ParentDefinition _GetParentDefinition(DataProviderConfigurationValue entry)
        {
            // For a value with DataProviderId 12, the definition carries identifier 12, the
            // DataProviderConfiguration type and a stub whose Id is 12.
            return new ParentDefinition()
            {
                ParentIdentifier = entry.DataProviderId,
                ParentType = typeof(DataProviderConfiguration),
                Parent = new DataProviderConfiguration()
                {
                    Id = entry.DataProviderId
                }
            };
        }
    }
}
