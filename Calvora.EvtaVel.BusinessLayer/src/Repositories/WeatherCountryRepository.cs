/*
 * Repository for weather countries. It maps between the data-layer entity and the business model
 * through the shared base repository. Its one override gathers type-and-identifier entries from
 * the provinces linked to a country.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data.Weather;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class WeatherCountryRepository : BaseJalbeNorRepository<Calvora.EvtaVel.Data.Weather.WeatherCountry, Calvora.DAL.Entities.WeatherCountry>
    {
        public WeatherCountryRepository(
            IxraNix context,
            IAuthorizationService authorizationService,
            IRepositoryProvider repositoryProvider,
            IMapper mapper,
            IUpdateNotifierService? updateNotifierService = null,
            ILogger? logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }

        /// <summary>
        /// The identifier is cast to long, so it is expected to hold the country's long key.
        /// </summary>
        public override async Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            var parents = new List<TypeWithIdentifier>();

            // Only the query is built here. It selects the ids of provinces whose CountryId
            // matches, and it runs when the base helper consumes it.
            var provincesOfCountry = _context.WeatherProvinces
                .Where(p => p.CountryId == (long)identifier)
                .Select(c => c.Id);

            // The base helper adds entries to `parents` for the selected province ids, which is
            // why the list is created above and returned afterwards.
            await this._GetParentsTypeWithIdentifierAsync<long, Calvora.EvtaVel.Data.Weather.WeatherProvince>(provincesOfCountry, parents, false).ConfigureAwait(false);

            return parents;
        }
    }
}
