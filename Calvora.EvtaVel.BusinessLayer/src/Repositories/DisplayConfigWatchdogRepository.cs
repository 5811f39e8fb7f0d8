/*
 * Reads watchdog settings for displays, mapping the DisplayConfigWatchdog table to the model of
 * the same name through the shared base repository. Fetching one row goes by display: the
 * identifier is matched against DisplayId, and a null identifier stands for the row that belongs
 * to no display. Asking for parents goes by the row's own Id and returns its display, typed as
 * DisplayDefinition.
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
using Calvora.EvtaVel.Display.Watchdog;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplayConfigWatchdogRepository : BaseJalbeNorRepository<Calvora.EvtaVel.Display.Watchdog.DisplayConfigWatchdog, Calvora.DAL.Entities.DisplayConfigWatchdog>
    {
        #region Constructor

        public DisplayConfigWatchdogRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        #endregion

        #region Actions

        protected override async Task<Calvora.DAL.Entities.DisplayConfigWatchdog> _GetDatabaseEntityAsync(object identifier)
        {
            // Two query shapes are used rather than one comparison. With a null identifier the row
            // without a DisplayId is wanted, while a non-null value is unboxed to long and matched
            // to DisplayId. Either query returns null when no row fits.
            if (identifier == null)
                return await _context.DisplayConfigWatchdog
                    .FirstOrDefaultAsync(d => !d.DisplayId.HasValue)
                    .ConfigureAwait(false);
            else
                return await _context.DisplayConfigWatchdog
                   .FirstOrDefaultAsync(d => d.DisplayId == (long)identifier)
                   .ConfigureAwait(false);
        }

        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var displayDefinitionType = typeof(DisplayDefinition);

            // Rows lacking a DisplayId are filtered out, so they report no parents at all.
            return await _context.DisplayConfigWatchdog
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
