/*
 * Maps weather cities, provinces and countries both ways between the unqualified weather types and
 * their LiveIntelg.Weather counterparts. The three pairs follow one pattern. The forward map
 * relies on AutoMapper's name conventions alone. The reverse map reuses the IBaseEntity to
 * IDataBaseEntity<IxraNix> base mapping and skips the related-object members.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL;
using Calvora.DAL.Entities;
using LiveIntelg = Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.BusinessLayer.Data.Messages
{
    /// <summary>
    /// Profile de Automapper para weather cities, provinces y countries.
    /// </summary>
    public class WeatherProfile : Profile
    {
        /// <summary>
        /// Configuración de las asignaciones
        /// </summary>
        public WeatherProfile()
        {
            // City
            // -----------------------------------------------------------------
            CreateMap<WeatherCity, LiveIntelg.Weather.WeatherCity>();
            // The reverse map inherits the base-interface member configuration. It ignores
            // DirectoryBuildings and DirectoryPartners, so mapping leaves them as the destination
            // holds them and configuration validation does not flag them as unmapped.
            CreateMap<LiveIntelg.Weather.WeatherCity, WeatherCity>()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.DirectoryBuildings, opts => opts.Ignore())
                .ForMember(dest => dest.DirectoryPartners, opts => opts.Ignore());

            // Province
            // -----------------------------------------------------------------
            CreateMap<WeatherProvince, LiveIntelg.Weather.WeatherProvince>();
            // WeatherCity is ignored, so mapping a province never sets or replaces its city
            // reference.
            CreateMap<LiveIntelg.Weather.WeatherProvince, WeatherProvince>()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.WeatherCity, opts => opts.Ignore());

            // Country
            // -----------------------------------------------------------------
            CreateMap<WeatherCountry, LiveIntelg.Weather.WeatherCountry>();
            // WeatherProvinces is ignored, so a mapped country keeps its existing province
            // collection.
            CreateMap<LiveIntelg.Weather.WeatherCountry, WeatherCountry>()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.WeatherProvinces, opts => opts.Ignore());
        }
    }
}
