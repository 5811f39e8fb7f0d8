/*
 * Lists the members of a font family, keyed by the family id, either from the fonts API (Fetch) or
 * from the local fonts services (Get). A fetch also makes sure each member's font file content is
 * stored locally before the list is returned, by calling
 * FontFamilyMemberRepository.DownloadFontFileAsync. The constructor attaches a new GodIdentity to
 * the fonts services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Fonts;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Fonts;
using Calvora.EvtaVel.BusinessLayer.Identities;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class FontFamilyMembersRepository : BaseRepositoryRelated<FontFamily, List<FontFamilyMember>, FontFamilyMember>
    {
        private ICalvoraLogger _logger;
        private IFontsClient _fontsClient;
        private FontsServices _fontsServices;

        public FontFamilyMembersRepository(IFontsClient fontsClient, FontsServices fontsServices, ICalvoraLogger logger = null)
        {
            _logger = logger;
            _fontsClient = fontsClient;
            _fontsServices = fontsServices;

            _fontsServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            var members =  await _fontsClient.GetFontFamilyMembersAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            // The downloads run one after another, not in parallel. A member with a null FontFile,
            // or with a file already stored locally, causes no download. A failing download ends
            // the fetch before the list is returned.
            foreach (var file in members.Select(m => m.FontFile))
            {
                await FontFamilyMemberRepository.DownloadFontFileAsync(file, _fontsClient, _fontsServices, cancellationToken).ConfigureAwait(false);
            }
            return members;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // The local read takes no cancellation token and downloads nothing.
            return await _fontsServices.GetFontFamilyMembersAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
        }
    }
}
