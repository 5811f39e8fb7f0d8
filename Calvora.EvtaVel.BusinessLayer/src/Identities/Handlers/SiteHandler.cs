/*
 * Resolves the account group that owns a site, for authorization. The stored row can be read by
 * Id, or the AccountGroupId on the passed entity can be used. Both routes feed one builder that
 * describes an AccountGroup parent.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    /// <summary>
    /// Handler for the <see cref="Site"/> class.
    /// </summary>
    internal sealed class SiteHandler : BaseAuthorizationHandler<Site, long>
    {
        /// <summary>
        /// Create a new instance of the <see cref="SiteHandler"/> class.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="requirement"></param>
        /// <param name="context"></param>
        /// <param name="identity"></param>
        /// <param name="operation"></param>
        public SiteHandler(Site entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <inheritdoc/>
        protected override async Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // The stored column GroupAccountId is copied into the AccountGroupId property that the
            // builder reads. Only that column and Id are fetched.
            Site? site = await DbContext.Sites.Where(d => d.Id == Entity.Id).Select(d => new Site
            {
                Id = d.Id,
                AccountGroupId = d.GroupAccountId
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            // An unknown site Id yields null rather than a parent.
            if (site == null)
            {
                return null;
            }

            return _GetParentDefinition(site);
        }

        /// <inheritdoc/>
        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // The entity's own AccountGroupId is used without any database call.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(Site site)
        {
            // For AccountGroupId 8 the result has identifier 8, type AccountGroup, and an
            // AccountGroup stub with Id 8.
            ParentDefinition parentDefinition = new ParentDefinition
            {
                ParentIdentifier = site.AccountGroupId,
                ParentType = typeof(AccountGroup),
                Parent = new AccountGroup
                {
                    Id = site.AccountGroupId
                }
            };
            return parentDefinition;
        }
    }
}
