/*
 * Resolves the font family a member belongs to, so the member's authorization goes through its
 * FontFamily parent. The database path reads the stored member row by Id and projects its
 * FontFamilyId. The other path takes FontFamilyId from Entity, and both paths share one builder.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common;
using Calvora.Common.Fonts;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class FontFamilyMemberHandler : BaseAuthorizationHandler<FontFamilyMember, long>
    {
        public FontFamilyMemberHandler(FontFamilyMember entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Uses the persisted FontFamilyId, not the one on Entity; a missing member returns
            // null.
            var result = await DbContext.FontFamilyMembers.Where(d => d.Id == Entity.Id)
                .Select(d => new FontFamilyMember()
                {
                    Id = d.Id,
                    FontFamilyId = d.FontFamilyId
                })
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (result == null)
                return null!;
            return await _GetParentDefinition(result).ConfigureAwait(false);
        }

        protected async override Task<ParentDefinition> GetParentDefinition()
        {
            return await _GetParentDefinition(Entity).ConfigureAwait(false);
        }
        /// <summary>
        /// The parent is a stub FontFamily with only its Id set. For example, FontFamilyId 9 gives
        /// ParentIdentifier 9 and a FontFamily with Id 9.
        /// </summary>
        Task<ParentDefinition> _GetParentDefinition(FontFamilyMember font)
        {
            return Task.FromResult(new ParentDefinition()
            {
                ParentIdentifier = font.FontFamilyId,
                ParentType = typeof(FontFamily),
                Parent = new FontFamily()
                {
                    Id = font.FontFamilyId
                }

            });
        }
    }
}
