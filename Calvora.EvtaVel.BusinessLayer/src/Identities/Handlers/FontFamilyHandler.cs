/*
 * Authorizes font families, each tied to an account group. ValidateAsync asks the access graph
 * first and falls back to the base handler only when the graph neither grants access nor stops
 * processing. Parent resolution uses either a stored-row lookup or Entity as passed, and both are
 * built into an AccountGroup parent.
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
    internal sealed class FontFamilyHandler : BaseAuthorizationHandler<FontFamily, long>
    {
        public FontFamilyHandler(FontFamily entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }
        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Loads only Id and the stored group id; an unknown Id yields null.
            var result = await DbContext.FontFamilies.Where(d => d.Id == Entity.Id)
                .Select(d => new FontFamily()
                {
                    Id = d.Id,
                    AccountGroupId = d.GroupAccountId!.Value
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
        Task<ParentDefinition> _GetParentDefinition(FontFamily fontFamily)
        {
            return Task.FromResult(new ParentDefinition()
            {
                ParentIdentifier = fontFamily.AccountGroupId,
                ParentType = typeof(AccountGroup),
                Parent = new AccountGroup()
                {
                    Id = fontFamily.AccountGroupId
                }

            });
        }
        /// <summary>
        /// Runs the graph check against Entity.Id with the FontFamily type and the current
        /// Operation. There are three outcomes. StopProcessing true returns Result as it is, even
        /// false, without consulting the base. Result true grants access at once. When both are
        /// false, the call falls through to base.ValidateAsync.
        /// </summary>
        public override Task<bool> ValidateAsync()
        {
            var acValidation = BaseIdentity.ValidateResourceWithAccessGraph(AccessGraph, Entity.Id, typeof(FontFamily), Operation);
            if (acValidation.StopProcessing || acValidation.Result)
                return Task.FromResult(acValidation.Result);
            return base.ValidateAsync();
        }
    }
}
