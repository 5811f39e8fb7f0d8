/*
 * Loads the DAL DataProviderConfiguration rows of one data provider, as the related-items lookup
 * of EvtaVel.Data.DataProviderConfiguration, and returns them as DataProviderConfigurationValue
 * items in a List. It is the child side of the parent link kept by
 * DataProviderConfigurationValueRepository.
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
    public class DataProviderConfigurationValuesByDataProviderConfigurationRepository : BaseJalbeNorRelatedRepository<
                                           EvtaVel.Data.DataProviderConfiguration, List<DataProviderConfigurationValue>,
                                           DataProviderConfigurationValue, DAL.Entities.DataProviderConfiguration>
    {

        public DataProviderConfigurationValuesByDataProviderConfigurationRepository(IxraNix context,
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

        protected override async Task<IEnumerable<DAL.Entities.DataProviderConfiguration>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // Matching on DataProviderId gives every configuration row of provider 4 for
            // identifier 4, in no set order. The identifier must be a boxed long, and a provider
            // with no rows gives an empty list.
            var dataConfigValues = await _context.DataProviderConfigurations
                .Where(f => f.DataProviderId == (long)identifier)
                .ToListAsync().ConfigureAwait(false);
            return dataConfigValues;
        }
    }
}
