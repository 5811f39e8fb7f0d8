/*
 * Works out which display a LedNet display configuration belongs to, for authorization checks. The
 * database override reloads the stored configuration by Id, and the in-memory override reads the
 * entity as passed. Both share a private builder that yields a DisplayDefinition parent, or null
 * when the configuration has no DisplayId.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.LedNet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities.Handlers
{
    internal sealed class DisplayConfigLednetHandler : BaseAuthorizationHandler<DisplayConfigLedNet, long>
    {
        public DisplayConfigLednetHandler(DisplayConfigLedNet entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, IdentityWithHandlers identity, Operations? operation = null) : base(entity, requirement, context, identity, operation)
        {
        }

        protected async override Task<ParentDefinition> GetDataBaseParentDefinition()
        {
            // Projects only Id and DisplayId, so the parent follows the stored DisplayId instead
            // of the value on the incoming entity.
            DisplayConfigLedNet config = await DbContext.DisplayConfigLedNet.Where(d => d.Id == Entity.Id).Select(d => new DisplayConfigLedNet()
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
            // Uses the entity's current DisplayId directly, without querying the database.
            return Task.FromResult(_GetParentDefinition(Entity));
        }

        private ParentDefinition _GetParentDefinition(DisplayConfigLedNet config)
        {
            // A configuration without a display yields no parent, whichever path called the
            // builder.
            if (!config.DisplayId.HasValue)
            {
                return null;
            }
            // DisplayId 12 produces ParentIdentifier 12 and a stub DisplayDefinition carrying Id
            // 12.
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
