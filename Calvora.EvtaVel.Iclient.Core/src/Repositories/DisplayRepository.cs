/*
 * Loads and saves one DisplayDefinition by numeric id. _FetchAsync reads it through the
 * IDisplaysClient and returns it as received. _GetAsync and _PersistAsync go through
 * PlayersServices, which has a GodIdentity attached in the constructor. Only these three
 * operations are overridden here.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class DisplayRepository : BaseIClientRepository<DisplayDefinition>
    {
        private IDisplaysClient _displaysClient;
        private PlayersServices _playersServices;

        /// <summary>
        /// The optional logger goes to BaseIClientRepository; the identity is attached before any
        /// override reaches PlayersServices.
        /// </summary>
        public DisplayRepository(IDisplaysClient displaysClient, PlayersServices playersServices, ICalvoraLogger logger = null) : base(logger)
        {
            this._displaysClient = displaysClient;
            this._playersServices = playersServices;
            this._playersServices.AttachIdentity(new GodIdentity());
        }
        protected override async Task<IBaseEntity> _FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            // No field is reset on the fetched display, unlike the ColorTheme and DataProvider
            // repositories, which zero DataGroupId.
            var result = await this._displaysClient.GetPlayerDisplayAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

            return result;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            var result = await this._playersServices.GetDisplayAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);

            return result;
        }


        /// <summary>
        /// The as-cast hands null to SaveDisplayAsync for a resource that is not a
        /// DisplayDefinition; resourcesToDelete is passed through as given.
        /// </summary>
        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {

            var result = await this._playersServices.SaveDisplayAsync(resource as DisplayDefinition, resourcesToDelete).ConfigureAwait(false);

            return result;
        }
    }
}
