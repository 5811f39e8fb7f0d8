/*
 * Decides access to an entity update through the account groups it is linked to, instead of
 * through a parent chain. ValidateAsync reads the linked group ids and grants access when any one
 * group passes the access graph check for the current operation. Both parent lookups return null.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Authorizations;

using Calvora.Common;

internal class EntityUpdateHandler: BaseAuthorizationHandler<EntityUpdate, Int64>
    {
    public EntityUpdateHandler(EntityUpdate entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
    public override async Task<Boolean> ValidateAsync()
        {
        // The distinct group ids come from the GroupAccountEntityUpdate link rows for this update.
        // If there are no rows, the list is empty, Any returns false and access is denied.
        List<Int64> groups = await DbContext.GroupAccountEntityUpdate.Where(a => a.EntityUpdateId == Entity.Id).Select(a => a.GroupAccountId).Distinct().ToListAsync().ConfigureAwait(false);
        // Each group is checked as an AccountGroup resource, and .Result waits for each check in
        // turn. Any stops at the first group that passes.
        return groups.Any(a => BaseIdentity.ValidateResourceWithAccessGraph(AccessGraph, a, typeof(AccountGroup), Operation).Result);
        }

    /// <summary>
    /// No parent lookup is defined, because access is decided in ValidateAsync.
    /// </summary>
    protected override Task<ParentDefinition> GetDataBaseParentDefinition() => null;

    protected override Task<ParentDefinition> GetParentDefinition() => null;
    }
