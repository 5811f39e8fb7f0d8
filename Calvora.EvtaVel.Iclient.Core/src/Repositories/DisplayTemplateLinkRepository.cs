/*
 * Loads and saves DisplayTemplateLink entities and stamps an EntityState on each loaded link and
 * its child lists. A link read through the displays client is marked Unchanged, and one read
 * through the players services is marked Added. A null result passes through unmarked.
 * SetEntityState marks the link plus its dynamic fields, validity dates and schedules. Saving goes
 * through the players services, which get a GodIdentity at construction.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class DisplayTemplateLinkRepository : BaseIClientRepository<DisplayTemplateLink>
    {


        private IDisplaysClient _displaysClient;
        private PlayersServices _playersServices;

        public DisplayTemplateLinkRepository(IDisplaysClient displaysClient, PlayersServices playersServices, ICalvoraLogger logger = null) : base(logger)
        {
            _displaysClient = displaysClient;
            _playersServices = playersServices;
            _playersServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            DisplayTemplateLink displayTemplateLink = await _displaysClient.GetPlayerDisplayLinkAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);



            if (displayTemplateLink != null)
            {
                // The whole link is marked, not just the top entity, so its child items share the
                // link's state.
                SetEntityState(displayTemplateLink, EntityState.Unchanged);

            }




            return displayTemplateLink;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {

            DisplayTemplateLink displayTemplateLink = await _playersServices.GetDisplayTemplateLinkAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);

            if (displayTemplateLink != null)
            {
                // Added here versus Unchanged in _FetchAsync is the only difference in how the two
                // reads treat their result.
                SetEntityState(displayTemplateLink, EntityState.Added);
            }
            return displayTemplateLink;
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, System.Collections.Generic.IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            return await _playersServices.SaveDisplayTemplateLinkAsync((DisplayTemplateLink)resource, resourcesToDelete).ConfigureAwait(false);

        }




        /// <summary>
        /// Sets state on the link and on every item of DynamicFieldList, ValidityDates and
        /// Schedules, skipping any list that is null. Example: a link with 3 dynamic fields, null
        /// ValidityDates and 2 schedules gets 6 entities set. Items nested inside those items are
        /// not visited.
        /// </summary>
        public static void SetEntityState(DisplayTemplateLink link, EntityState state)
        {
            link.EntityState = state;

            if (link.DynamicFieldList != null)
            {
                foreach (var dynamicField in link.DynamicFieldList)
                {
                    dynamicField.EntityState = state;

                }
            }

            if (link.ValidityDates != null)
            {
                foreach (var validityDate in link.ValidityDates)
                {
                    validityDate.EntityState = state;

                }
            }
            if (link.Schedules != null)
            {
                foreach (var schedule in link.Schedules)
                {
                    schedule.EntityState = state;

                }
            }


        }
    }
}
