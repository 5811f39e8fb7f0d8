/*
 * Serves DataProviderConfigurationValue objects backed by DAL DataProviderConfiguration rows. It
 * reports each row's parent as the data provider that the row belongs to.
 */
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class DataProviderConfigurationValueRepository : BaseJalbeNorRepository<DataProviderConfigurationValue, DAL.Entities.DataProviderConfiguration>
    {
       

        public DataProviderConfigurationValueRepository(IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper, 
            IUpdateNotifierService updateNotifierService = null,
            ILogger logger = null) : base(context,
            authorizationService,
            repositoryProvider,
            mapper,
            updateNotifierService,
            logger)
        {
        }

        /// <summary>
        /// Reports the row's DataProviderId tagged with EvtaVel.Data.DataProviderConfiguration, the
        /// type whose repository is keyed on DataProvider rows. Example: configuration row 12 with
        /// DataProviderId 4 gives one entry, (DataProviderConfiguration, 4). An unknown id gives an
        /// empty list. The identifier must be a boxed long.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var configValueType = typeof(EvtaVel.Data.DataProviderConfiguration);
            return await _context.DataProviderConfigurations
                        .Where(c => c.Id == ((long)identifier))
                        .Select(c => new TypeWithIdentifier
                        {
                            EntityType = configValueType,
                            Identifier = c.DataProviderId
                        })
                        .ToListAsync().ConfigureAwait(false);
        }
    }
}
