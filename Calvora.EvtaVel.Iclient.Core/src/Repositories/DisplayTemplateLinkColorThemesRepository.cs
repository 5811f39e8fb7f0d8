/*
 * Loads the list of DisplayTemplateLinkColorTheme entries that belong to a DisplayTemplateLink,
 * given the link's numeric id. FetchAsync asks the displays client and GetAsync asks the players
 * services, and both return the whole list as a sequence of IBaseEntity. The constructor attaches
 * a GodIdentity to the services object before either read can run.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class DisplayTemplateLinkColorThemesRepository : BaseRepositoryRelated<DisplayTemplateLink, List<DisplayTemplateLinkColorTheme>, DisplayTemplateLinkColorTheme>
    {
        private IDisplaysClient _displaysClient;
        private PlayersServices _playersServices;
        private readonly ICalvoraLogger _logger;

        public DisplayTemplateLinkColorThemesRepository(IDisplaysClient displaysClient, PlayersServices playersServices, ICalvoraLogger logger = null)
        {
            _logger = logger;
            _displaysClient = displaysClient;
            _playersServices = playersServices;
            _playersServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // The identifier is the link's id. Convert.ToInt64 gives 0 for null and throws for
            // text that is not a number.
            return await _displaysClient.GetPlayerDisplayLinkColorThemesAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // The two false arguments are fixed, and no cancellation token reaches this call.
            return await _playersServices.GetDisplayTemplateLinkColorThemesAsync(Convert.ToInt64(identifier), false, false).ConfigureAwait(false);
        }

    }
}
