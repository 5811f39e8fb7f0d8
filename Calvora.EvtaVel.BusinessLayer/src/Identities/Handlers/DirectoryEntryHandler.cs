/*
 * Works out which directory a directory entry belongs to, for authorization checks. The database
 * override reloads the stored entry by the entity's Id, and the in-memory override uses the entity
 * as passed in. Both hand the entry to one private builder, which turns its DirectoryId into a
 * parent description pointing at a Directory.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Data.Directory;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class DirectoryEntryHandler : BaseAuthorizationHandler<DirectoryEntry, long>
    {
        public DirectoryEntryHandler(DirectoryEntry entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Projects only Id, DirectoryId and the element type, so the parent comes from the
            // stored DirectoryId rather than whatever the incoming entity carries.
            Calvora.EvtaVel.Data.Directory.DirectoryEntry entry = await DbContext.DirectoryEntries.Where(d => d.Id == Entity.Id).Select(d => new Calvora.EvtaVel.Data.Directory.DirectoryEntry((Calvora.EvtaVel.Data.Directory.DirectoryElementType)d.Type) { Id = d.Id, DirectoryId = d.DirectoryId }).FirstOrDefaultAsync().ConfigureAwait(false);

            if (entry is null)
            {
                // When no row has this Id, no parent can be named, so the result is null.
                return null;
            }

            return _GetParentDefinition(entry);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // No query here: the parent is taken from the entity's own DirectoryId as supplied.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(Calvora.EvtaVel.Data.Directory.DirectoryEntry entry)
        {
            // The parent is a stub holding only its Id; DirectoryId 42 yields ParentIdentifier 42
            // and a Directory with Id 42.
            return new ParentDefinition()
            {
                ParentIdentifier = entry.DirectoryId,
                ParentType = typeof(Calvora.EvtaVel.Data.Directory.Directory),
                Parent = new Calvora.EvtaVel.Data.Directory.Directory()
                {
                    Id = entry.DirectoryId
                }
            };
        }
    }
}
