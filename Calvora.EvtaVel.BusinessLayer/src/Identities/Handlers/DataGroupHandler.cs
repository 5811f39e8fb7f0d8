/*
 * Authorizes a data group, whose parent is either another data group or an account group.
 * Validation first tries the access graph and falls back to the base handler. Parent resolution
 * has a stored path, which reads only id, account id and parent group by id, and an in-memory path
 * using the entity. One helper picks the parent for both, so nested groups and top-level groups
 * under an account follow the same rule.
 */
using Calvora.Common;
using Calvora.Common.Extensions;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class DataGroupHandler : BaseAuthorizationHandler<DataGroup, Int64>
    {
        public DataGroupHandler(DataGroup entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            // Projects just the two possible parent keys, so the helper sees the persisted links
            // without loading the full group.
            DataGroup? dataGroup = await DbContext.Datagroups
                                           .Where(d => d.Id == Entity.Id)
                                           .Select(d => new DataGroup() { Id = d.Id, GroupAccountId = d.GroupAccountId, ParentGroup = d.ParentGroup })
                                           .FirstOrDefaultAsync()
                                           .ConfigureAwait(false);
            if (dataGroup == null)
            {
                return null;
            }

            return _GetParentDefinition(dataGroup);
        }

        protected override Task<ParentDefinition?> GetParentDefinition()
        {
            return Task.FromResult<ParentDefinition?>(_GetParentDefinition(Entity));
        }

        /// <summary>
        /// A parent group wins over an account: ParentGroup 5 with GroupAccountId 9 yields
        /// DataGroup 5, and GroupAccountId 9 alone yields AccountGroup 9.
        /// </summary>
        private ParentDefinition? _GetParentDefinition(DataGroup dataGroup)
        {
            ParentDefinition? parentDefinition = null;
            if (dataGroup.ParentGroup.HasValue)
            {
                parentDefinition = new ParentDefinition()
                {
                    ParentIdentifier = dataGroup.ParentGroup.Value,
                    ParentType = typeof(DataGroup),
                    Parent = new DataGroup()
                    {
                        Id = dataGroup.ParentGroup!.Value
                    }
                };
            }
            else if (dataGroup.GroupAccountId.HasValue)
            {
                parentDefinition = new ParentDefinition()
                {
                    ParentIdentifier = dataGroup.GroupAccountId.Value,
                    ParentType = typeof(AccountGroup),
                    Parent = new AccountGroup()
                    {
                        Id = dataGroup.GroupAccountId.Value
                    }
                };
            }

            // Null when the group has neither a parent group nor an account, so such a group
            // reports no parent on either path.
            return parentDefinition;
        }

        public override Task<bool> ValidateAsync()
        {
            // Uses the handler's AccessGraph; a grant or stop result returns at once, and only
            // Result false without StopProcessing reaches the base validation.
            var result = BaseIdentity.ValidateResourceWithAccessGraph(AccessGraph, Entity.Id, typeof(DataGroup), Operation);
            if (result.StopProcessing || result.Result)
            {
                return Task.FromResult(result.Result);
            }

            return base.ValidateAsync();
        }
    }
}
