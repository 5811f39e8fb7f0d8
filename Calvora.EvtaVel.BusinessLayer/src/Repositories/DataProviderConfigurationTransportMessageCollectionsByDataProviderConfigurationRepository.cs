/*
 * Loads the TransportMessageCollectionDataProvider link rows for one data provider id, as the
 * related-items lookup of EvtaVel.Data.DataProviderConfiguration. Its results are typed
 * DataProviderConfigurationTransportMessageCollection and collected in a List of that type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DataProviderConfigurationTransportMessageCollectionsByDataProviderConfigurationRepository : BaseJalbeNorRelatedRepository<
                                            EvtaVel.Data.DataProviderConfiguration, List<DataProviderConfigurationTransportMessageCollection>,
                                            DataProviderConfigurationTransportMessageCollection, DAL.Entities.TransportMessageCollectionDataProvider>
    {

        public DataProviderConfigurationTransportMessageCollectionsByDataProviderConfigurationRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IMapper mapper,
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context,
            authorizationService,
            mapper,
            updateNotifierService,
            logger)
        {
        }

        protected override async Task<IEnumerable<DAL.Entities.TransportMessageCollectionDataProvider>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The id is compared with DataProviderId, so the identifier is a DataProvider id and
            // must be a boxed long for the (long) cast. A provider with no links gives an empty
            // list.
            var dataConfigValues = await _context.TransportMessageCollectionDataProviders
                .Where(f => f.DataProviderId == (long)identifier)
                .ToListAsync().ConfigureAwait(false);
            return dataConfigValues;
        }
    }
}
