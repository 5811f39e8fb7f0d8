/*
 * Authorizes a file through the data group that holds it, so that a DataGroup becomes the parent.
 * The database path re-reads the file by id and can also require it to be in the entity's file
 * group. It then takes the stored DataGroupId. The entity path uses DataGroupId from the passed
 * entity.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers;

using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

using System;
using System.Linq;
using System.Threading.Tasks;

using Authorizations;

using Calvora.Common;

using Calvora.EvtaVel.Files;

internal sealed class FileHandler: BaseAuthorizationHandler<File, Int64>
    {
    public FileHandler(File entity,
                       JalbeNorAuthorizationRequirement requirement,
                       AuthorizationHandlerContext context,
                       IdentityWithHandlers identity,
                       Operations? operation = null)
        : base(entity, requirement, context, identity, operation)
        {
        }
    protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
        // A FileGroupId of 0 on the entity turns off the group check; any other value must equal
        // the stored FileGroupId. For example, Id 5 with FileGroupId 0 matches file 5 in any
        // group, while FileGroupId 2 needs file 5 to be in group 2. The stored DataGroupId is
        // nullable and is unwrapped with .Value.
        File result = await DbContext.Files.Where(d => d.Id == Entity.Id && (Entity.FileGroupId == 0 || d.FileGroupId == Entity.FileGroupId))
                                     .Select(d => new File
                                                  {
                                                      Id          = d.Id,
                                                      DataGroupId = d.DataGroupId.Value
                                                  }).FirstOrDefaultAsync().ConfigureAwait(false);
        // No match, including a group mismatch, gives null.
        return result == null ? null : _GetParentDefinition(result);
        }
    protected override Task<ParentDefinition> GetParentDefinition()
        {
        return Task.FromResult(_GetParentDefinition(Entity));
        }
    /// <summary>
    /// For example, DataGroupId 8 gives ParentIdentifier 8, ParentType DataGroup and a stub Parent
    /// with Id 8.
    /// </summary>
    private ParentDefinition _GetParentDefinition(File file)
        {
        return new ParentDefinition
               {
                   ParentIdentifier = file.DataGroupId,
                   ParentType       = typeof(DataGroup),
                   Parent           = new DataGroup() { Id = file.DataGroupId }
               };
        }
    }
