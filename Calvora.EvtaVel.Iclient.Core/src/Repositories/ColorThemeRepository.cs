/*
 * Loads, saves and deletes a single ColorTheme by numeric id. _FetchAsync reads it through the
 * ITemplatesClient and clears its DataGroupId. _GetAsync, _PersistAsync and _DeleteAsync all go to
 * TemplatesServices, which gets a GodIdentity attached in the constructor. The logger is handed to
 * the base class.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Data;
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
    public class ColorThemeRepository : BaseIClientRepository<ColorTheme>
    {
        private ITemplatesClient _templatesClient;
        private TemplatesServices _templatesServices;

        /// <summary>
        /// Passes the optional logger to BaseIClientRepository; the identity is attached before any
        /// override can reach TemplatesServices.
        /// </summary>
        public ColorThemeRepository(ITemplatesClient templatesClient, TemplatesServices templatesServices, ICalvoraLogger logger = null) : base(logger)
        {
            this._templatesClient = templatesClient;
            this._templatesServices = templatesServices;
            this._templatesServices.AttachIdentity(new GodIdentity());
        }
        protected override async Task<IBaseEntity> _FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            var result = await this._templatesClient.GetColorThemeAsync(Convert.ToInt64(identifier), true, cancellationToken).ConfigureAwait(false);

            // A null result is returned untouched; only a found theme has DataGroupId reset to 0.
            if (result != null)
            {
                result.DataGroupId = 0;
            }

            return result;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            var result = await this._templatesServices.GetColorThemeAsync(Convert.ToInt64(identifier), true).ConfigureAwait(false);

            return result;
        }


        /// <summary>
        /// The as-cast yields null for any resource that is not a ColorTheme, and that null is what
        /// SaveColorThemeAsync receives; resourcesToDelete is passed on unchanged.
        /// </summary>
        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {

            var result = await this._templatesServices.SaveColorThemeAsync(resource as ColorTheme, resourcesToDelete).ConfigureAwait(false);

            return result;
        }




        /// <summary>
        /// Only the Id is sent. A resource that is not a ColorTheme makes the as-cast null, so
        /// reading Id throws NullReferenceException.
        /// </summary>
        protected override async Task<DeleteResult> _DeleteAsync(IBaseEntity resource, bool saveChanges = true)
        {
            var result = await this._templatesServices.DeleteColorThemeAsync((resource as ColorTheme).Id).ConfigureAwait(false);

            return result;
        }

    }
}
