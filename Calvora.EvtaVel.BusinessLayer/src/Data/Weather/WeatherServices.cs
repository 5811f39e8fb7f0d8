/*
 * Reads and saves weather cities, provinces and countries. A city is read from the context,
 * optionally with its province, and mapped to the data type. Provinces and countries are read
 * through type-keyed repositories. Each save runs access checks first, CreateOrUpdate on the
 * entity and then Delete on the entities to remove, and persists only after both checks complete.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Data.Weather;
using Calvora.EvtaVel.Data.Weather;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SaveResult = Calvora.Common.SaveResult;
using IBaseEntity = Calvora.Common.IBaseEntity;
using WeatherCity = Calvora.EvtaVel.Data.Weather.WeatherCity;
using WeatherProvince = Calvora.EvtaVel.Data.Weather.WeatherProvince;
using WeatherCountry = Calvora.EvtaVel.Data.Weather.WeatherCountry;

namespace Calvora.EvtaVel.BusinessLayer.Data.Weather;

public class WeatherServices : EvvavioBaseServices
{
    /// <summary>
    /// Only the context, authorization service, mapper and repository provider are given to the
    /// base; the other base arguments are null.
    /// </summary>
    public WeatherServices(IxraNix context, IAuthorizationService authorizationService,
        IRepositoryProvider repositoryProvider, IMapper mapper) : base(context, authorizationService, mapper,
        null, null, repositoryProvider, null, null, null)
    {
    }

    /// <summary>
    /// Returns null when no city has the id. With includeProvince, the Province navigation is
    /// loaded in the same query before mapping.
    /// </summary>
    public async Task<WeatherCity> GetWeatherCityAsync(long cityId, bool includeProvince = false)
    {
        var query = _context.WeatherCity.Where(c => c.Id == cityId);

        if (includeProvince)
        {
            query = query.Include(i => i.Province);
        }

        var cityEntity = await query.FirstOrDefaultAsync().ConfigureAwait(false);

        return cityEntity == null ? null : _mapper.Map<WeatherCity>(cityEntity);
    }

    public async Task<WeatherProvince> GetWeatherProvinceAsync(long provinceId)
    {
        // The as cast yields null when the repository returns something other than a
        // WeatherProvince.
        return await _repositoryProvider.GetRepository(typeof(WeatherProvince)).GetAsync(provinceId).ConfigureAwait(false) as WeatherProvince;
    }

    public async Task<WeatherCountry> GetWeatherCountryAsync(long countryId)
    {
        return await _repositoryProvider.GetRepository(typeof(WeatherCountry)).GetAsync(countryId).ConfigureAwait(false) as WeatherCountry;
    }

    public async Task<SaveResult> SaveWeatherCityAsync(WeatherCity weatherCity,
        IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        // Checks must run before PersistAsync. If the access checks throw, nothing is written.
        await this.CheckAccessToEntityAsync(weatherCity, Operations.CreateOrUpdate).ConfigureAwait(false);
        await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

        // Persists the city and the listed deletions through the WeatherCity repository.
        return await _repositoryProvider.GetRepository(typeof(WeatherCity)).PersistAsync(weatherCity, resourcesToDelete, true).ConfigureAwait(false);
    }

    public async Task<SaveResult> SaveWeatherProvinceAsync(WeatherProvince weatherProvince,
        IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        await this.CheckAccessToEntityAsync(weatherProvince, Operations.CreateOrUpdate).ConfigureAwait(false);
        await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(WeatherProvince)).PersistAsync(weatherProvince, resourcesToDelete, true).ConfigureAwait(false);
    }

    /// <summary>
    /// Same order as the city and province saves: two access checks, then persist through the
    /// country repository.
    /// </summary>
    public async Task<SaveResult> SaveWeatherCountryAsync(WeatherCountry weatherCountry,
        IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
        await this.CheckAccessToEntityAsync(weatherCountry, Operations.CreateOrUpdate).ConfigureAwait(false);
        await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

        return await _repositoryProvider.GetRepository(typeof(WeatherCountry)).PersistAsync(weatherCountry, resourcesToDelete, true).ConfigureAwait(false);
    }
}
