/*
 * Lists the DisplayTemplateDynamicField entries attached to a DisplayTemplateLink. FetchAsync
 * reads them through the displays client and passes on the cancellation token; GetAsync reads them
 * through the players services without it. Both take the link id as an untyped object and convert
 * it to long. The services object carries a GodIdentity from construction on.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Display;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class DisplayTemplateLinkDynamicFieldsRepository : BaseRepositoryRelated<DisplayTemplateLink, List<DisplayTemplateDynamicField>, DisplayTemplateDynamicField>
    {
        private IDisplaysClient _displaysClient;
        private PlayersServices _playersServices;
        private readonly ICalvoraLogger _logger;

        public DisplayTemplateLinkDynamicFieldsRepository(IDisplaysClient displaysClient, PlayersServices playersServices, ICalvoraLogger logger = null)
        {
            _logger = logger;
            _displaysClient = displaysClient;
            _playersServices = playersServices;
            _playersServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // A non-numeric string identifier makes Convert.ToInt64 throw FormatException before
            // any client call is made.
            return await _displaysClient.GetPlayerDisplayTemplateDynamicFieldsAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // cancellationToken is accepted for the override but not passed on.
            return await _playersServices.GetDynamicFieldsForTemplateLink(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }

    }
}
