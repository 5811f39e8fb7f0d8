/*
 * Treats file groups as having no parent. Both parent lookups return a completed task that holds
 * null, and no database query is made.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

using System;
using System.Threading.Tasks;

using Authorizations;

using Calvora.Common;

using Calvora.EvtaVel.Files;

internal sealed class FileGroupHandler : BaseAuthorizationHandler<FileGroup, Int64>
    {
    public FileGroupHandler(FileGroup entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

    protected override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
        // Returns a completed task with a null result, without touching DbContext.
        return Task.FromResult<ParentDefinition>(null);
        }
    protected override Task<ParentDefinition> GetParentDefinition()
        {
        return Task.FromResult(_GetParentDefinition(Entity));
        }
    /// <summary>
    /// Always returns null whatever the file group is, so GetParentDefinition also yields null.
    /// </summary>
    private ParentDefinition _GetParentDefinition(FileGroup file)
        {
        return null;
        }
    }
