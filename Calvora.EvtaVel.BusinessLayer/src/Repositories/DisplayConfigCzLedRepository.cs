/*
 * Loads and describes CzLed display configuration rows, converting between the DisplayConfigCzLed
 * model and the DisplayConfigCzled table through the shared base repository. Fetching one row and
 * finding its parents read different columns. A single row is found by the display it belongs to,
 * and a null identifier selects the row attached to no display. Parents are found from the row's
 * own Id and reported as a DisplayDefinition.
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
using Calvora.EvtaVel.Display.CzLed;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayConfigCzLedRepository : BaseJalbeNorRepository<DisplayConfigCzLed, DisplayConfigCzled>
    {
        #region Constructor

        public DisplayConfigCzLedRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region Actions

        protected override async Task<DisplayConfigCzled> _GetDatabaseEntityAsync(object identifier)
        {
            // A non-null identifier is a display id, not the row Id, and must be a boxed long for
            // the cast to succeed. The result is null when nothing matches.
            if (identifier == null)
                return await _context.DisplayConfigCzled
                    .FirstOrDefaultAsync(d => !d.DisplayId.HasValue)
                    .ConfigureAwait(false);
            else
                return await _context.DisplayConfigCzled
                   .FirstOrDefaultAsync(d => d.DisplayId == (long)identifier)
                   .ConfigureAwait(false);
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var displayDefinitionType = typeof(DisplayDefinition);

            // The list is empty when the Id is unknown or the row has no DisplayId, since a
            // configuration without a display has no parent to report.
            return await _context.DisplayConfigCzled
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
