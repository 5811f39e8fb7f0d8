/*
 * Repository for data provider records, built on the shared base repository with the context,
 * mapper and optional notifier and logger passed straight through. Its one override answers which
 * parents a provider has: every group row whose ProviderId equals the given provider id, each
 * returned as the Group model type paired with that group's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Calvora.DAL.RealEstate.Entities;
using Calvora.Common.DataHandler;
using DataProvider = Calvora.RealEstate.DataProviders.DataProvider;
using RealEstateContext = Calvora.DAL.RealEstate.Entities.SyneRioDataContext;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Repositories;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Repositories
{
    public class DataProviderRepository : BaseDataRepository<RealEstateContext, DataProvider, Dataproviders>
    {
        public DataProviderRepository(RealEstateContext context, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        public async override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            Type type = typeof(Calvora.EvtaVel.Data.RealEstate.Group);
            // The identifier must be a boxed long, or the cast throws InvalidCastException. For
            // example, if provider 7 owns groups 3 and 9, the result is two entries typed Group
            // with identifiers 3 and 9. A provider with no groups gives an empty list.
            return await _dbContext.Groupes.Where(c => c.ProviderId == (long)identifier).Select(p => new TypeWithIdentifier(){ EntityType = type, Identifier = p.Id }).ToListAsync();
        }
    }
}
