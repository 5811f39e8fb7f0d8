/*
 * Repository for weather provinces. It maps between the data-layer entity and the business model
 * through the shared base repository. Its one override gathers type-and-identifier entries from
 * the cities linked to a province.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.Data.Weather;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class WeatherProvinceRepository : BaseJalbeNorRepository<Calvora.EvtaVel.Data.Weather.WeatherProvince, Calvora.DAL.Entities.WeatherProvince>
    {
        public WeatherProvinceRepository(
            IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IUpdateNotifierService? updateNotifierService = null,
            ILogger? logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// The identifier is cast to long, so it is expected to hold the province's long key.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<TypeWithIdentifier>();

            // Only the query is built here. It selects the ids of cities whose ProvinceId matches,
            // and it runs when the base helper consumes it.
            var citiesOfProvince = _context.WeatherCity
                .Where(p => p.ProvinceId == (long)identifier)
                .Select(c => c.Id);

            // The base helper adds entries to `parents` for the selected city ids, which is why
            // the list is created above and returned afterwards.
            await this._GetParentsTypeWithIdentifierAsync<long, Calvora.EvtaVel.Data.Weather.WeatherCity>(citiesOfProvince, parents, false).ConfigureAwait(false);

            return parents;
        }
    }
}
