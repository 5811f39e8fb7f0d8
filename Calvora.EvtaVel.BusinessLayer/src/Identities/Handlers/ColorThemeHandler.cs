/*
 * Authorization handler for color themes that reports the owning data group as the parent;
 * validation is inherited unchanged. The stored path queries the theme by id and projects only the
 * id and data group id. The in-memory path reads the same field from the entity passed in. One
 * helper turns either into a parent definition whose Parent is a DataGroup stub carrying only that
 * id.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Template;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class ColorThemeHandler : BaseAuthorizationHandler<ColorTheme, Int64>
    {
        public ColorThemeHandler(ColorTheme entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            ColorTheme? colorTheme = await DbContext.ColorThemes
                                           .Where(d => d.Id == Entity.Id)
                                           .Select(d => new ColorTheme() { Id = d.Id, DataGroupId = d.DataGroupId!.Value })
                                           .FirstOrDefaultAsync()
                                           .ConfigureAwait(false);
            // No stored theme has this id, so the database path reports no parent rather than
            // failing.
            if (colorTheme == null)
            {
                return null;
            }

            return _GetParentDefinition(colorTheme);
        }

        protected override Task<ParentDefinition?> GetParentDefinition()
        {
            return Task.FromResult<ParentDefinition?>(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(ColorTheme colorTheme)
        {
            // Only the id is set on the DataGroup stub; any further fields must come from whoever
            // consumes the definition.
            return new ParentDefinition()
            {
                ParentIdentifier = colorTheme.DataGroupId,
                ParentType = typeof(DataGroup),
                Parent = new DataGroup()
                {
                    Id = colorTheme.DataGroupId
                }
            };
        }
    }
}
