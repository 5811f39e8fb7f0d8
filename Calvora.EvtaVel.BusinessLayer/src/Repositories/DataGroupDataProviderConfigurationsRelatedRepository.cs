/*
 * Loads the DataProvider rows whose DataGroupId matches one data group id, giving this related
 * repository for Calvora.Common.DataGroup its rows, with List<DataProviderConfiguration> and
 * DataProviderConfiguration as its other type arguments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data;
using Calvora.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DataGroupDataProviderConfigurationsRelatedRepository : BaseJalbeNorRelatedRepository<
                                            Calvora.Common.DataGroup, List<EvtaVel.Data.DataProviderConfiguration>,
                                            EvtaVel.Data.DataProviderConfiguration, DAL.Entities.DataProvider>
    {

        public DataGroupDataProviderConfigurationsRelatedRepository(IxraNix context,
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

        protected override async Task<IEnumerable<DAL.Entities.DataProvider>> _GetDatabaseEntitiesAsync(object identifier)
        {
            // The identifier must be a boxed long, since unboxing an int or a string with (long)
            // throws InvalidCastException. Only direct DataGroupId matches come back, so providers
            // of child groups are not included, and a group with no providers gives an empty list.
            var dataConfigValues = await _context.DataProviders
                .Where(f => f.DataGroupId == (long)identifier)
                .ToListAsync().ConfigureAwait(false);
            return dataConfigValues;
        }
    }
}
