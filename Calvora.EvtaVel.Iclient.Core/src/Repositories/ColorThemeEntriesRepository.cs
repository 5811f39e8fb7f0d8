/*
 * Reads the entries of one color theme by its numeric id. FetchAsync reads them from the
 * ITemplatesClient and forwards cancellation. GetAsync reads them from TemplatesServices without
 * it. The constructor attaches a GodIdentity to TemplatesServices before either method can run.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    /// <summary>
    /// The base type is parameterised by the parent ColorTheme, the List&lt;ColorThemeEntry&gt;
    /// collection and the single ColorThemeEntry item.
    /// </summary>
    public class ColorThemeEntriesRepository : BaseRepositoryRelated<ColorTheme, List<ColorThemeEntry>, ColorThemeEntry>
    {

        private ICalvoraLogger _logger;
        private ITemplatesClient _templatesClient;
        private TemplatesServices _templatesServices;

        public ColorThemeEntriesRepository(ITemplatesClient templatesClient, TemplatesServices templatesServices, ICalvoraLogger logger = null)
        {
            this._logger = logger;
            this._templatesClient = templatesClient;
            this._templatesServices = templatesServices;
            this._templatesServices.AttachIdentity(new GodIdentity());
        }

        public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            var result = await this._templatesClient.GetColorThemeEntriesAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);

            return result;
        }

        public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {
            // Unlike FetchAsync, the token never reaches TemplatesServices; the id still goes
            // through Convert.ToInt64, so "7" becomes 7.
            var result = await this._templatesServices.GetColorThemeEntriesAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);


            return result;
        }
    }
}
