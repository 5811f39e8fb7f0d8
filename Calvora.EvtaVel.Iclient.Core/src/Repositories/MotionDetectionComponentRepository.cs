/*
 * Reads and saves MotionDetectionComponent configurations on behalf of the repository base class.
 * _FetchAsync goes through the displays client with the caller's cancellation token, and _GetAsync
 * goes through the players services without it. _PersistAsync saves through the players services.
 * The constructor attaches a GodIdentity to those services first.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.MotionDetection;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class MotionDetectionComponentRepository : BaseIClientRepository<MotionDetectionComponent>
    {


        private IDisplaysClient _displaysClient;
        private PlayersServices _playersServices;

        public MotionDetectionComponentRepository(IDisplaysClient displaysClient, PlayersServices playersServices, ICalvoraLogger logger = null) : base(logger)
        {
            _displaysClient = displaysClient;
            _playersServices = playersServices;
            // This acts on the injected services instance, once per repository.
            _playersServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // The untyped id must convert to long: "15" gives 15, null gives 0, and "abc" throws
            // FormatException.
            return
                await _displaysClient.GetMotionDetectionComponentConfigurationAsync(Convert.ToInt64(identifier), cancellationToken)
                    .ConfigureAwait(false);
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return
                await _playersServices.GetMotionDetectionComponentConfigurationAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, System.Collections.Generic.IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The cast rejects any other entity type with InvalidCastException.
            return await _playersServices.SaveMotionDetectionComponentAsync((MotionDetectionComponent)resource, resourcesToDelete).ConfigureAwait(false);
        }
    }
}
