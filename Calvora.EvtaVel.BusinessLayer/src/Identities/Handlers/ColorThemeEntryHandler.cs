/*
 * Authorization handler for color theme entries that names the owning color theme as the parent;
 * validation itself is inherited unchanged. The database path reads the stored entry by id,
 * projecting just the id and theme id. The in-memory path uses the entity as given. Both feed one
 * helper, which wraps the theme id in a parent definition whose Parent is a ColorTheme stub
 * carrying only that id.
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
    internal sealed class ColorThemeEntryHandler : BaseAuthorizationHandler<ColorThemeEntry, Int64>
    {
        public ColorThemeEntryHandler(ColorThemeEntry entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected override async Task<ParentDefinition?> GetDataBaseParentDefinition()
        {
            ColorThemeEntry? entry = await DbContext.ColorThemeEntries
                                           .Where(d => d.Id == Entity.Id)
                                           .Select(d => new ColorThemeEntry() { Id = d.Id, ColorThemeId = d.ColorThemeId })
                                           .FirstOrDefaultAsync()
                                           .ConfigureAwait(false);
            // Returns null when no entry with this id is stored, such as an entry not yet saved.
            if (entry == null)
            {
                return null;
            }

            return _GetParentDefinition(entry);
        }

        protected override Task<ParentDefinition?> GetParentDefinition()
        {
            // Uses the entity's current ColorThemeId, which may differ from the stored value if
            // the entry is being moved to another theme.
            return Task.FromResult<ParentDefinition?>(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(ColorThemeEntry entry)
        {
            return new ParentDefinition()
            {
                ParentIdentifier = entry.ColorThemeId,
                ParentType = typeof(ColorTheme),
                Parent = new ColorTheme()
                {
                    Id = entry.ColorThemeId
                }
            };
        }
    }
}
