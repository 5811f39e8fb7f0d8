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

        protected override Task<bool> ValidateReadAsync()
        {
            return Task.FromResult(true);
        }
        protected override Task<bool> ValidateCreationAsync()
        {
            return Task.FromResult(true);
        }
        protected override Task<bool> ValidateUpdateAsync()
        {
            return Task.FromResult(true);
        }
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
