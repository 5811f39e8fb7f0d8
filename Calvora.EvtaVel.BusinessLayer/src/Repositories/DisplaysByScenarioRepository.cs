/*
 * Loads the player displays that belong to one scenario, for a related repository whose parent is
 * a display scenario and whose items are display definitions. The base class does the mapping and
 * access work, and this class only supplies the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Display;
using AutoMapper;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.Common.DataHandler;
using Calvora.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DisplaysByScenarioRepository : BaseJalbeNorRelatedRepository<EvtaVel.Display.DisplayScenario, List<DisplayDefinition>, DisplayDefinition, PlayerDisplay>
    {
        public DisplaysByScenarioRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<PlayerDisplay>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The identifier is the scenario id as a boxed long, and any other boxed type makes
            // the cast throw. No includes are applied, so only the display rows themselves are
            // loaded.
            return await _context.PlayerDisplay.Where(f => f.ScenarioId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
