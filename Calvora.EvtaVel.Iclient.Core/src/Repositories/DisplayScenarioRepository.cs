using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Scenario;
using Calvora.EvtaVel.Display;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    /// <summary>
    /// A display's scenario: fetched from the server and read and saved locally through the scenario services,
    /// so that the display's stored row can name it. The scenario's row needs its data group, which the player
    /// otherwise keeps none of: a missing one is stored with it, as a row of that id alone.
    /// </summary>
    public class DisplayScenarioRepository : BaseIClientRepository<DisplayScenario>
    {
        private readonly IDisplaysClient _displaysClient;
        private readonly ScenarioServices _scenarioServices;

        public DisplayScenarioRepository(IDisplaysClient displaysClient, ScenarioServices scenarioServices, ICalvoraLogger logger = null) : base(logger)
        {
            _displaysClient = displaysClient;
            _scenarioServices = scenarioServices;
            _scenarioServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            var scenario = await _displaysClient.GetDisplayScenarioAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            if (scenario != null && await _scenarioServices.GetDataGroupById(scenario.DataGroupId).ConfigureAwait(false) == null)
                scenario.DataGroup = new DataGroup { Id = scenario.DataGroupId, GroupType = DataGroupType.scenarios, EntityState = EntityState.Added };
            return scenario;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _scenarioServices.GetScenarioAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            return await _scenarioServices.SaveScenarioAsync(resource as DisplayScenario, resourcesToDelete).ConfigureAwait(false);
        }
    }
}
