/*
 * Loads and saves DynamicFieldDefinition entities. _FetchAsync reads a definition by id through
 * the templates client, _GetAsync reads it through the templates services, and _PersistAsync saves
 * it through those same services. A GodIdentity is attached to the services object in the
 * constructor.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Templates;
using Calvora.EvtaVel.Template;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class DynamicFieldRepository : BaseIClientRepository<DynamicFieldDefinition>
    {


        private ITemplatesClient _templatesClient;
        private TemplatesServices _templatesServices;

        public DynamicFieldRepository(ITemplatesClient templatesClient, TemplatesServices templatesServices, ICalvoraLogger logger = null) : base(logger)
        {
            _templatesClient = templatesClient;
            _templatesServices = templatesServices;
            _templatesServices.AttachIdentity(new GodIdentity());
        }

        protected override async Task<IBaseEntity> _FetchAsync(object identifier, CancellationToken cancellationToken)
        {



            // Convert.ToInt64 maps null to 0 and throws OverflowException for numbers outside the
            // long range.
            return await _templatesClient.GetDynamicFieldAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, CancellationToken cancellationToken)
        {

            // cancellationToken is not passed to this call.
            return await _templatesServices.GetDynamicFieldAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);

        }

        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, System.Collections.Generic.IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            // resource must be a DynamicFieldDefinition or the cast throws; a null resource passes
            // the cast unchanged.
            return await _templatesServices.SaveDynamicFieldAsync((DynamicFieldDefinition)resource, resourcesToDelete).ConfigureAwait(false);

        }
    }
}
