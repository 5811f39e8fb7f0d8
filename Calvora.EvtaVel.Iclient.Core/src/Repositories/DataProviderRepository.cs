/*
 * Loads and saves one DataProviderConfiguration by numeric id. _FetchAsync reads it through the
 * IDataProvidersClient and then adjusts the result: DataGroupId is set to 0, every configuration
 * value is marked Detached and UseTransportProperties is set to true. _GetAsync and _PersistAsync
 * use DataProvidersServices, which carries a GodIdentity attached in the constructor.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Data;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories
{
    public class DataProviderRepository : BaseIClientRepository<DataProviderConfiguration>
    {
        private IDataProvidersClient _dataProvidersClient;
        private DataProvidersServices _dataProvidersServices;

        public DataProviderRepository(IDataProvidersClient dataProvidersClient, DataProvidersServices dataProvidersServices, ICalvoraLogger logger = null) : base(logger)
        {
            this._dataProvidersClient = dataProvidersClient;
            this._dataProvidersServices = dataProvidersServices;
            this._dataProvidersServices.AttachIdentity(new GodIdentity());
        }
        protected override async Task<IBaseEntity> _FetchAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            var result = await this._dataProvidersClient.GetDataProviderAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
            // A null result skips every adjustment and is returned as null.
            if (result != null)
            {
                result.DataGroupId = 0;
                // Each value in ConfigurationValues gets EntityState.Detached; with an empty list
                // nothing changes.
                foreach(var cv in result.ConfigurationValues)
                {
                    cv.EntityState = EntityState.Detached;
                }
                result.UseTransportProperties = true;
            }

            return result;
        }

        protected override async Task<IBaseEntity> _GetAsync(object identifier, System.Threading.CancellationToken cancellationToken)
        {

            var result = await this._dataProvidersServices.GetDataProviderConfigurationByIdAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);

            return result;
        }


        /// <summary>
        /// The direct cast throws InvalidCastException for a resource that is not a
        /// DataProviderConfiguration, before DataProvidersServices is called; a null resource
        /// passes the cast.
        /// </summary>
        protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {

            var result = await this._dataProvidersServices.SaveDataProviderConfigurationAsync((DataProviderConfiguration)resource, resourcesToDelete).ConfigureAwait(false);

            return result;
        }
    }
}
