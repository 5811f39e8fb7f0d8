/*
 * Reads the font families linked to a display definition from the local fonts services, keyed by
 * the display id. Both the Get and the Fetch path end in the same local query, so the result never
 * comes from the fonts API client. The constructor attaches a new GodIdentity to the fonts
 * services before any query can run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Fonts;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Fonts;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Display;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    /// <summary>
    /// Related-collection repository whose parent is a DisplayDefinition and whose items are
    /// FontFamily entities.
    /// </summary>
    public class DisplayDefinitionFontFamiliesRepository : BaseRepositoryRelated<DisplayDefinition, List<FontFamily>, FontFamily>
    {
        private ICalvoraLogger _logger;
        private IFontsClient _fontsClient;
        private FontsServices _fontsServices;

        public DisplayDefinitionFontFamiliesRepository(IFontsClient fontsClient, FontsServices fontsServices, ICalvoraLogger logger = null)
        {
            _logger = logger;
            _fontsClient = fontsClient;
            _fontsServices = fontsServices;

            _fontsServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Convert.ToInt64 accepts an int, a long or a numeric string such as "15". A null
            // identifier becomes 0, and a non-numeric string throws FormatException. The
            // cancellation token is not passed on to the local query.
            return await _fontsServices.GetAllFontForDisplayIdAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }

        /// <summary>
        /// The API has no list of a display's fonts, so a fetch reads the local store as well.
        /// </summary>
        public override Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Delegating to GetAsync means Fetch and Get always return the same list for one
            // display id.
            return GetAsync(identifier, cancellationToken);
        }
    }
}
