/*
 * Loads and saves real estate component configurations. A remote fetch goes through the client, a
 * local get goes through the services layer, and a save also goes to the services layer.
 * GetFromSessionAsync finds the first component whose display template's display belongs to the
 * current player, loads it through the inherited GetAsync and caches it. It runs this lookup once
 * per repository instance. Later calls return the cached value, even when that value is null.
 */
using Calvora.Api.Client.RealEstate;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Iclient.Extensions.Repositories;
using Microsoft.EntityFrameworkCore;
using RealEstateComponent = Calvora.EvtaVel.Components.RealEstateComponent;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate.Repositories
{
    public class RealEstateComponentRepository(RealEstateServices realEstateServices, IRealEstateClient realEstateClient, IxraNix context, ICalvoraLogger logger = null) : BaseRealEstateRepository<RealEstateComponent>(realEstateServices, realEstateClient, null, null, null, null, logger)
    {
        /// <summary>
        /// Cached component for the current player; it stays null until a matching component has
        /// been loaded.
        /// </summary>
        private RealEstateComponent SessionData;
        /// <summary>
        /// Set after the first lookup whether or not a component was found, so the query runs at
        /// most once per instance.
        /// </summary>
        private bool SessionChecked;
        private IxraNix _context = context;
        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            // Convert.ToInt64 throws for identifiers that are not numeric.
            return await _realEstateClient.GetRealEstateComponentConfigurationAsync(Convert.ToInt64(identifier), cancellationToken);
        }
        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _realEstateServices.GetRealEstateComponentConfigurationAsync(Convert.ToInt64(identifier));
        }
        public override async Task<IBaseEntity> GetFromSessionAsync(CancellationToken cancellationToken = default)
        {
            if (!SessionChecked)
            {
              
                var realEstateComponentId = await _context.RealEstateComponents.Where(c => c.DisplayTemplate.Display.PlayerId == RealEstateExtension.PlayerId).Select(c => c.Id).FirstOrDefaultAsync();
                // FirstOrDefaultAsync yields 0 when no row matches, so only positive ids lead to a
                // load.
                if (realEstateComponentId > 0)
                {
                    var res = await this.GetAsync(realEstateComponentId, cancellationToken);

                    // A result of any other type leaves the cache null.
                    this.SessionData = res as RealEstateComponent;
                }
                

                SessionChecked = true;
            }
            return SessionData;
        }
        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            return await _realEstateServices.SaveRealEstateComponentAsync((RealEstateComponent)resource, resourcesToDelete);
        }
    }
}
