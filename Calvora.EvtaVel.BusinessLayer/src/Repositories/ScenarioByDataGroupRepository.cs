/*
 * Lists the display scenarios of one data group, mapping database DisplayScenario rows to
 * display-layer scenarios through the related-repository base class, which takes the data group as
 * its parent type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Display;
using AutoMapper;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using DataGroup = Calvora.Common.DataGroup;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    /// <summary>
    /// Repository managing all scenarios that have <see cref="DAL.Entities.DisplayScenario.DataGroupId" /> equal to the id given 
    /// </summary>
    public class ScenarioByDataGroupRepository : BaseJalbeNorRelatedRepository<DataGroup, List<EvtaVel.Display.DisplayScenario>, EvtaVel.Display.DisplayScenario, DAL.Entities.DisplayScenario>
    {
        public ScenarioByDataGroupRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, mapper, updateNotifierService, logger)
        {
        }

        protected override async Task<IEnumerable<DAL.Entities.DisplayScenario>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The identifier is the data group id and must be a boxed long for the cast to
            // succeed. Rows are loaded without includes, and a group with no scenarios gives an
            // empty list.
            return await _context.DisplayScenarios.Where(f => f.DataGroupId == (long)identifier).ToListAsync().ConfigureAwait(false);
        }
    }
}
