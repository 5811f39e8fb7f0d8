/*
 * Reads and saves single FontFamily entities: Fetch asks the fonts API, Get asks the local fonts
 * services, and Persist saves through those services. A fetched family is returned with its
 * AccountGroupId set to 0, while a family read locally keeps its stored value. The constructor
 * attaches a new GodIdentity to the fonts services, and the file store manager parameter is not
 * kept.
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
using Calvora.ServerFileStore;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class FontFamilyRepository : BaseIClientRepository<FontFamily>
    {
        private IFontsClient _fontsClient;
        private FontsServices _fontsServices;

        public FontFamilyRepository(IFontsClient fontsClient, FontsServices fontsServices, IFileStoreManager fileStoreManager, ICalvoraLogger logger = null) :
            base(logger)
        {
            _fontsClient = fontsClient;
            _fontsServices = fontsServices;

            _fontsServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {
            var fontFamily = await _fontsClient.GetFontFamilyAsync(Convert.ToInt64(identifier), cancellationToken: cancellationToken).ConfigureAwait(false);
            // A null result from the API is returned as it is, without the AccountGroupId reset.
            if (fontFamily != null)
                fontFamily.AccountGroupId = 0;
            return fontFamily;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {
            // The id goes through Convert.ToInt64, so a null identifier becomes 0 and a
            // non-numeric string throws FormatException. The cancellation token is not passed to
            // the local read.
            return await _fontsServices.GetFontFamilyAsync(Convert.ToInt64(identifier), false).ConfigureAwait(false);
        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // The cast requires a FontFamily; any other entity throws InvalidCastException before
            // the save.
            return await _fontsServices.SaveFontFamilyAsync((FontFamily)resource, resourcesToDelete).ConfigureAwait(false);
        }
    }
}
