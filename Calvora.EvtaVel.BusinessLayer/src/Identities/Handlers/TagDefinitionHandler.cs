/*
 * Resolves the account group that owns a tag, for authorization checks. The parent is built either
 * from the tag row in the database, found by the entity's Id, or from the AccountGroupId already
 * on the entity. Both paths share one builder, so they give the same shape of result.
 */
using System;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Playlist.Tag;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using Calvora.DAL.Entities;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class TagDefinitionHandler : BaseAuthorizationHandler<TagDefinition, Int64>
    {
        #region Proprieties
        #endregion
        #region Methods
        public TagDefinitionHandler(TagDefinition entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        { }
        /// <summary>
        /// Projects only Id and GroupAccountId, so the query loads just the parent key. When no tag
        /// has the entity's Id, the method returns null and builds no parent.
        /// </summary>
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            var tag = await DbContext.Tags.Where(d => d.Id == Entity.Id).Select(d => new TagDefinition
            {
                Id = d.Id,
                AccountGroupId = d.GroupAccountId
            }).FirstOrDefaultAsync().ConfigureAwait(false);
            if (tag == null)
            {
                return null;
            }
            return _GetParentDefinition(tag);
        }

        /// <summary>
        /// Uses the entity as given, with no database round trip, so its AccountGroupId must
        /// already be set.
        /// </summary>
        protected override Task<ParentDefinition> GetParentDefinition() => Task.FromResult(_GetParentDefinition(Entity));

        private ParentDefinition _GetParentDefinition(TagDefinition tag) => new ParentDefinition
        {
            ParentIdentifier = tag.AccountGroupId,
            ParentType = typeof(AccountGroup),
            Parent = new AccountGroup
            {
                Id = tag.AccountGroupId
            }
        };
        #endregion
    }
}
