/*
 * Provides the business operations for display scenarios: reading one scenario or a data group's
 * list, saving, deleting, copying, and refusing data-group deletion while scenarios remain. Each
 * public method awaits an access check from the base class before any data access, either on the
 * passed entity or on a new entity that carries only the id. Single reads query the context
 * directly and map the row, while list reads, saves and deletes use repositories that the
 * repository provider looks up by entity type. CopyScenarioAsync reuses GetScenarioAsync and
 * SaveScenarioAsync, so a copy passes both the read check on the source and the create-or-update
 * check on the result.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Display;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataGroup = Calvora.Common.DataGroup;

namespace Calvora.EvtaVel.BusinessLayer.Scenario
{
    public class ScenarioServices : EvvavioBaseServices
    {
        public ScenarioServices(IxraNix context,
                                IAuthorizationService authorizationService,
                                IRepositoryProvider repositoryProvider,
                                IMapper mapper) : base(context, authorizationService, mapper, null, null, repositoryProvider)
        {
        }

        #region Scenario

        /// <summary>
        /// Returns null when no row has the id, so callers must handle a missing scenario; with
        /// includeDisplay set, PlayerDisplay is loaded in the same query before the row is mapped.
        /// </summary>
        public async Task<Calvora.EvtaVel.Display.DisplayScenario> GetScenarioAsync(long scenarioId, bool includeDisplay = false)
        {
            // The check sees only the Id, because the real row has not been loaded yet.
            await CheckAccessToEntityAsync(new Calvora.EvtaVel.Display.DisplayScenario() { Id = scenarioId }, Operations.Read);


            var query = _context.DisplayScenarios.Where(s => s.Id == scenarioId);
            if (includeDisplay)
            {
                query = query.Include(s => s.PlayerDisplay);
            }

            var res = await query.FirstOrDefaultAsync().ConfigureAwait(false);

            if (res == null)
            {
                return null;
            }

            return _mapper.Map<Calvora.EvtaVel.Display.DisplayScenario>(res);
        }



        /// <summary>
        /// When validateAccess is false the data-group read check is skipped, and the result comes
        /// back unchecked. The as cast yields null if the related repository returns anything other
        /// than a scenario sequence.
        /// </summary>
        public async Task<IEnumerable<Calvora.EvtaVel.Display.DisplayScenario>> GetScenariosAsync(long dataGroupId, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(new DataGroup() { Id = dataGroupId }, Operations.Read);
            }
            var result = (await _repositoryProvider.
                GetRepositoryRelated(typeof(DataGroup), typeof(List<Calvora.EvtaVel.Display.DisplayScenario>)).
                GetAsync(dataGroupId).
                ConfigureAwait(false)) as IEnumerable<Calvora.EvtaVel.Display.DisplayScenario>;

            return result;
        }



        public async Task<SaveResult> SaveScenarioAsync(Calvora.EvtaVel.Display.DisplayScenario scenario, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(scenario, Operations.CreateOrUpdate);
            // resourcesToDelete may be null. The flag passed here is false, while ScheduleServices
            // passes true when saving a schedule.
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete, false);

            return await _repositoryProvider.
                GetRepository(typeof(Calvora.EvtaVel.Display.DisplayScenario)).
                PersistAsync(scenario, resourcesToDelete).
                ConfigureAwait(false);
        }



        public async Task<DeleteResult> DeleteScenarioAsync(long scenarioId)
        {
            var scenario = new Calvora.EvtaVel.Display.DisplayScenario() { Id = scenarioId };

            await CheckAccessToEntityAsync(scenario, Operations.Delete);

            return await _repositoryProvider.
                GetRepository(typeof(Calvora.EvtaVel.Display.DisplayScenario)).
                DeleteAsync(scenario).
                ConfigureAwait(false);
        }



        /// <summary>
        /// Returns null when the source scenario is not found. A targetDataGroupId of 0 or less
        /// keeps the copy in the source's data group.
        /// </summary>
        public async Task<SaveResult> CopyScenarioAsync(long scenarioId, long targetDataGroupId = 0)
        {
            var scenario = await GetScenarioAsync(scenarioId, true)
                .ConfigureAwait(false);

            if (scenario == null)
            {
                return null;
            }

            // With Id reset to 0 and the state set to Added, the save inserts a new row instead of
            // overwriting the source; for example, "Lobby" is saved as a new scenario named "Lobby
            // copy".
            scenario.Id = 0;
            scenario.EntityState = Calvora.Common.EntityState.Added;
            scenario.Name = scenario.Name + " copy";

            if (targetDataGroupId > 0)
            {
                scenario.DataGroupId = targetDataGroupId;
            }

            // Each child display is also reset to Id 0 and marked Added, so it is inserted as part
            // of the copy rather than re-pointed from the source.
            foreach (var display in scenario.Displays)
            {
                display.Id = 0;
                display.EntityState = Calvora.Common.EntityState.Added;
            }

            return await SaveScenarioAsync(scenario).ConfigureAwait(false);
        }

        #endregion

        /// <summary>
        /// Any scenario whose DataGroupId is in the list blocks the delete with
        /// DATAGROUP_HAS_SCENARIOS. An empty list matches no rows and returns OK.
        /// </summary>
        protected override async Task<DataGroupDeleteResult> ValidateDataGroupDeleteAsync(List<long> dataGroupsIds)
        {
            if ((await _context.DisplayScenarios
                              .Where(f => dataGroupsIds.Contains(f.DataGroupId))
                              .Select(f => f.Id)
                              .ToListAsync()
                              .ConfigureAwait(false))
                .Any())
                return DataGroupDeleteResult.DATAGROUP_HAS_SCENARIOS;

            return DataGroupDeleteResult.OK;
        }
    }
}
