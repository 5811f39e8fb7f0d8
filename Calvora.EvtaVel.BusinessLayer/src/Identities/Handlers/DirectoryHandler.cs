/*
 * Works out which account group a directory belongs to, for authorization checks. The database
 * override reloads the stored directory by Id, and the in-memory override uses the entity as
 * given. Both pass through one private builder that maps AccountGroupId to an AccountGroup parent.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class DirectoryHandler : BaseAuthorizationHandler<Calvora.EvtaVel.Data.Directory.Directory, long>
    {
        public DirectoryHandler(Calvora.EvtaVel.Data.Directory.Directory entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {        
        }

        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // The projection keeps just Id and the group account column, copied into
            // AccountGroupId, so the stored group rather than the incoming one decides the parent.
            Calvora.EvtaVel.Data.Directory.Directory directory = await DbContext.Directories.Where(d => d.Id == Entity.Id).Select(d => new Calvora.EvtaVel.Data.Directory.Directory() {
                 Id = d.Id,
                 AccountGroupId = d.GroupAccountId.Value
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (directory is null)
            {
                // When no directory row has this Id, the result is null and no parent is named.
                return null;
            }
            return _GetParentDefinition(directory);
        }
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // No database round trip: the group comes from the entity exactly as supplied.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(Calvora.EvtaVel.Data.Directory.Directory directory)
        {
            return new ParentDefinition()
            {
                ParentIdentifier = directory.AccountGroupId,
                ParentType = typeof(global::Calvora.Common.AccountGroup),
                Parent = new global::Calvora.Common.AccountGroup()
                {
                    // ParentIdentifier keeps a null group as null, while the stub's Id falls back
                    // to 0; a group of 5 gives 5 in both places.
                    Id = directory.AccountGroupId ?? 0
                }

            };
        }
    }
}
