/*
 * Works out which display a CzLed display configuration belongs to, for authorization checks. The
 * database override reloads the stored configuration by Id, and the in-memory override uses the
 * entity as passed. Both go through one private builder, which returns a DisplayDefinition parent,
 * or null when the configuration has no DisplayId.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.CzLed;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class DisplayConfigCzLedHandler : BaseAuthorizationHandler<DisplayConfigCzLed, long>
    {
        public DisplayConfigCzLedHandler(DisplayConfigCzLed entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Only Id and DisplayId are loaded, so the stored DisplayId, not the incoming one,
            // decides the parent.
            DisplayConfigCzLed config = await DbContext.DisplayConfigCzled.Where(d => d.Id == Entity.Id).Select(d => new DisplayConfigCzLed()
            {
                Id = d.Id,
                DisplayId = d.DisplayId
            }).FirstOrDefaultAsync().ConfigureAwait(false);

            if (config == null)
            {
                // When no stored row has this Id, the result is null and no parent is named.
                return null;
            }

            return _GetParentDefinition(config);
        }

        protected override Task<ParentDefinition> GetParentDefinition()
        {
            // Skips the database and reads DisplayId straight from the entity supplied to the
            // handler.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(DisplayConfigCzLed config)
        {
            // A configuration not tied to any display has no parent on either path, so the result
            // is null.
            if (!config.DisplayId.HasValue)
            {
                return null;
            }
            // DisplayId 7 yields ParentIdentifier 7 and a stub DisplayDefinition with Id 7.
            return new ParentDefinition()
            {
                ParentIdentifier = config.DisplayId,
                ParentType = typeof(DisplayDefinition),
                Parent = new DisplayDefinition()
                {
                    Id = config.DisplayId.Value
                }
            };
        }
    }
}
