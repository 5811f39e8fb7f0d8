/*
 * Loads the TransportMessageDisplayGroupCollectionDataProvider link rows for one data provider id,
 * as the related-items lookup of EvtaVel.Data.DataProviderConfiguration. The rows are typed as
 * DataProviderConfigurationTransportMessageDisplayGroupCollection items in a List. It mirrors the
 * transport message collection lookup but reads the display group link table.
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
    public class DataProviderConfigurationTransportMessageDisplayGroupCollectionsByDataProviderConfigurationRepository : BaseJalbeNorRelatedRepository<
                                            EvtaVel.Data.DataProviderConfiguration, List<DataProviderConfigurationTransportMessageDisplayGroupCollection>,
                                            DataProviderConfigurationTransportMessageDisplayGroupCollection, DAL.Entities.TransportMessageDisplayGroupCollectionDataProvider>
    {

        public DataProviderConfigurationTransportMessageDisplayGroupCollectionsByDataProviderConfigurationRepository(IxraNix context,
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

        protected override async Task<IEnumerable<DAL.Entities.TransportMessageDisplayGroupCollectionDataProvider>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Filters on DataProviderId only and applies no ordering. The identifier must be a
            // boxed long or the (long) cast throws InvalidCastException, and a provider with no
            // display group links gives an empty list.
            var dataConfigValues = await _context.TransportMessageDisplayGroupCollectionDataProviders
                .Where(f => f.DataProviderId == (long)identifier)
                .ToListAsync().ConfigureAwait(false);
            return dataConfigValues;
        }
    }
}
