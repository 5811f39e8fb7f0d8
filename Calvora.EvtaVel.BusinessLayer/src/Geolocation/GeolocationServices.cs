/*
 * Reads the weather geography tables (countries, provinces, cities) from the shared database
 * context and returns them as flat weather DTOs. Province and city lookups can narrow by parent
 * id, and cities can also be limited to those with coordinates. Each filter is added to the query
 * before it runs, so it is applied in the database. The results are then loaded and mapped in
 * memory.
 */
using AutoMapper;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Weather;
using Calvora.ServerFileStore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeatherCountry = Calvora.EvtaVel.Data.Weather.WeatherCountry;
using WeatherProvince = Calvora.EvtaVel.Data.Weather.WeatherProvince;
using WeatherCity = Calvora.EvtaVel.Data.Weather.WeatherCity;

namespace Calvora.EvtaVel.BusinessLayer.Geolocation
{
    public class GeolocationServices : EvvavioBaseServices
    {
        /// <summary>
        /// All dependencies go straight to the base class; hierarchyServices may be left null.
        /// </summary>
        public GeolocationServices(IxraNix context, IAuthorizationService authorizationService, IFileStoreManager fileStoreManager,
            Calvora.Common.DataHandler.IRepositoryProvider repositoryProvider,
            IMapper mapper, HierarchyServices hierarchyServices = null)
            : base(context, authorizationService, mapper, hierarchyServices, fileStoreManager, repositoryProvider)
        {
        }

        public async Task<List<WeatherCountry>> GetCountriesAsync()
        {
            // Loads every country row, then copies only Name and Id into each DTO.
            return (await _context.WeatherCountries.ToListAsync().ConfigureAwait(false))
                .Select(c => new WeatherCountry()
                {
                    Name = c.Name,
                    Id = c.Id
                }).ToList();
        }

        public async Task<List<WeatherProvince>> GetProvincesAsync(long countryId = 0)
        {
            var query = _context.WeatherProvinces.AsQueryable();

            // Any id of zero or below, including the default, skips the filter and returns
            // provinces for all countries.
            if(countryId > 0)
            {
                query = query.Where(c => c.CountryId == countryId);
            }

            // A province with a null CountryId comes back with CountryId 0.
            return (await query.ToListAsync().ConfigureAwait(false))
                .Select(c => new WeatherProvince()
                {
                    CountryId = c.CountryId.GetValueOrDefault(),
                    Name = c.Name,
                    Id = c.Id
                }).ToList();
        }

        public async Task<List<WeatherCity>> GetCitiesAsync(long provinceId = 0, bool mustSupportWeather = false)
        {
            var query = _context.WeatherCity.AsQueryable();

            // As with provinces, provinceId 0 returns cities across all provinces.
            if (provinceId > 0)
            {
                query = query.Where(c => c.ProvinceId == provinceId);
            }

            if(mustSupportWeather)
            {
                // Both coordinates must be present, so a city with only a latitude is left out.
                query = query.Where(c => c.GpscoordLat.HasValue && c.GpscoordLong.HasValue);
            }

            // A null ProvinceId maps to 0, while the coordinates stay nullable in the DTO.
            return (await query.ToListAsync().ConfigureAwait(false))
                .Select(c => new WeatherCity()
                {
                    ProvinceId = c.ProvinceId.GetValueOrDefault(),
                    Name = c.Name,
                    Id = c.Id,
                    GpscoordLong = c.GpscoordLong,
                    GpscoordLat = c.GpscoordLat
                }).ToList();
        }
    }
}
