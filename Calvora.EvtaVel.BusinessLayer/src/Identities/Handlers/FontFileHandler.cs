/*
 * Gives fixed answers for font files. ValidateReadAsync and ValidateCreationAsync return true and
 * ValidateUpdateAsync returns false. Both parent methods return null, so no parent is resolved.
 */
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common;
using Calvora.Common.Fonts;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class FontFileHandler : BaseAuthorizationHandler<FontFile, long>
    {
        public FontFileHandler(FontFile entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        /// <summary>
        /// Grants read without checking the caller or the file.
        /// </summary>
        protected override Task<bool> ValidateReadAsync()
        {
            return Task.FromResult(true);
        }
        /// <summary>
        /// Creation likewise passes without checking the caller or any group.
        /// </summary>
        protected override Task<bool> ValidateCreationAsync()
        {
            return Task.FromResult(true);
        }
        // A font file has no owner: every group storing the same content shares its row, so no
        // identity may change or delete it through this check.
        protected override Task<bool> ValidateUpdateAsync()
        {
            return Task.FromResult(false);
        }
        /// <summary>
        /// Returns null without any database lookup.
        /// </summary>
        protected override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            return Task.FromResult((ParentDefinition)null!);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            return Task.FromResult((ParentDefinition)null!);
        }
    }
}
