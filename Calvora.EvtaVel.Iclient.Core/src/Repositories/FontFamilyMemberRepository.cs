/*
 * Reads and saves single FontFamilyMember entities: Fetch asks the fonts API, Get asks the local
 * fonts services, and Persist saves through those services. It also holds the shared helper
 * DownloadFontFileAsync, which FontFamilyMembersRepository calls for each fetched member so that a
 * font file's content is stored locally once. The constructor attaches a new GodIdentity to the
 * fonts services, and the file store manager it receives is not kept.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Fonts;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Fonts;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.ServerFileStore;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class FontFamilyMemberRepository : BaseIClientRepository<FontFamilyMember>
    {
        private IFontsClient _fontsClient;
        private FontsServices _fontsServices;

        public FontFamilyMemberRepository(IFontsClient fontsClient, FontsServices fontsServices, IFileStoreManager fileStoreManager, ICalvoraLogger logger = null) :
            base(logger)
        {
            _fontsClient = fontsClient;
            _fontsServices = fontsServices;
            _fontsServices.AttachIdentity(new GodIdentity());
        }

        /// <summary>
        /// A download happens only when the file is non-null and no local reference exists for it.
        /// Repeated calls for a file that is already stored cost one local lookup and no API
        /// request. The token reaches the content download only, not the local lookup or the save.
        /// </summary>
        internal static async Task DownloadFontFileAsync(FontFile file, IFontsClient fontsClient, FontsServices fontsServices, CancellationToken cancellationToken)
        {
            if (file != null)
            {
                //Get the local fontfile reference
                var reference = await fontsServices.GetFontFileReferenceAsync(file).ConfigureAwait(false);

                //Check if the reference model exists, else it has to be fetched first
                if (reference == null)
                {
                    //Retrieve the file content
                    using (var fileContent = await fontsClient.GetFontFileContentAsync(file.Id, cancellationToken).ConfigureAwait(false))
                    {
                        // The save runs inside the using block because it reads from
                        // fileContent.Stream. The content object is disposed only after the save
                        // completes or throws.
                        await fontsServices.SaveFontFileContentAsync(fileContent.Stream, null, false).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the members collection fetch, this single-member fetch does not download the
        /// member's font file.
        /// </summary>
        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _fontsClient.GetFontFamilyMemberAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            return await _fontsServices.GetFontFamilyMemberAsync(Convert.ToInt64(identifier), false).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The cast requires a FontFamilyMember; any other entity throws InvalidCastException
            // before the save.
            return await _fontsServices.SaveFontFamilyMemberAsync((FontFamilyMember)resource, resourcesToDelete).ConfigureAwait(false);
        }
    }
}
