/*
 * Loads LedNet display configuration rows and maps them to the LedNet model through the shared
 * base repository. Both types are written out in full because the model and the entity carry the
 * same name. A single row is chosen by the display it belongs to, or, for a null identifier, as
 * the row with no display. Parent lookup instead takes the row's own Id and answers with the
 * owning display as a DisplayDefinition.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Extensions;
using Calvora.DAL.Entities;
using Calvora.Identity;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.LedNet;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayConfigLedNetRepository : BaseJalbeNorRepository<Calvora.EvtaVel.Display.LedNet.DisplayConfigLedNet, Calvora.DAL.Entities.DisplayConfigLedNet>
    {
        #region Constructor

        public DisplayConfigLedNetRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region Actions

        protected override async Task<Calvora.DAL.Entities.DisplayConfigLedNet> _GetDatabaseEntityAsync(object identifier)
        {
            // Null picks a row whose DisplayId is empty. Otherwise the identifier is compared with
            // DisplayId and must unbox to long. No match gives null.
            if (identifier == null)
                return await _context.DisplayConfigLedNet
                    .FirstOrDefaultAsync(d => !d.DisplayId.HasValue)
                    .ConfigureAwait(false);
            else
                return await _context.DisplayConfigLedNet
                   .FirstOrDefaultAsync(d => d.DisplayId == (long)identifier)
                   .ConfigureAwait(false);
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var displayDefinitionType = typeof(DisplayDefinition);

            // The DisplayId filter gives unattached rows an empty parent list, and the Identifier
            // placed in each result is that row's display id.
            return await _context.DisplayConfigLedNet
                .Where(c => c.Id == (long)identifier && c.DisplayId != null)
                .Select(p => new TypeWithIdentifier()
                {
                    EntityType = displayDefinitionType,
                    Identifier = p.DisplayId
                })
                .ToListAsync()
                .ConfigureAwait(false);
        }

        #endregion
    }
}
