/*
 * Reads the template links of one display by its numeric id and sets an entity state on each link
 * before returning them. FetchAsync gets the links through the IDisplaysClient and marks them
 * Detached. GetAsync gets them through PlayersServices and marks them Unchanged. PlayersServices
 * has a GodIdentity attached in the constructor.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class DisplayLinksRepository : BaseRepositoryRelated<DisplayDefinition, List<DisplayTemplateLink>, DisplayTemplateLink>
    {

        private ICalvoraLogger _logger;
        private IDisplaysClient _displaysClient;
        private PlayersServices _playersServices;

        public DisplayLinksRepository(IDisplaysClient displaysClient, PlayersServices playersServices, ICalvoraLogger logger = null)
        {
            this._logger = logger;
            this._displaysClient = displaysClient;
            this._playersServices = playersServices;
            this._playersServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var result = await this._displaysClient.GetPlayerDisplayLinksAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

            // Each fetched link is marked Detached through the static
            // DisplayTemplateLinkRepository.SetEntityState before the list is returned; an empty
            // list comes back unchanged.
            foreach(var v in result)
            {
                DisplayTemplateLinkRepository.SetEntityState(v, EntityState.Detached);
            }

            return result;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var result = await this._playersServices.GetDisplayTemplateLinksAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);

            // Links from PlayersServices are marked Unchanged instead, in the same loop shape; the
            // token is not forwarded to GetDisplayTemplateLinksAsync.
            foreach (var v in result)
            {
                DisplayTemplateLinkRepository.SetEntityState(v, EntityState.Unchanged);
            }

            return result;
        }
    }
}
