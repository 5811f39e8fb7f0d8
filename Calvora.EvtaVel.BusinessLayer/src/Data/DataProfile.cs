/*
 * Defines two-way AutoMapper mappings between the data-access entities for data providers and
 * their configuration entries and the business-layer configuration types. The provider map turns a
 * missing data group into 0 and maps 0 or less back to no group, so 7 stays 7 both ways while null
 * becomes 0 and returns as null. Reading ignores the transport-message collections, while writing
 * maps them into the entity's join collections.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Data;
using DataProviderConfiguration = Calvora.EvtaVel.Data.DataProviderConfiguration;

namespace Calvora.EvtaVel.BusinessLayer.Data
{
    public class DataProfile : Profile
    {
        public DataProfile()
        {
            //DATA PROVIDER CONFIGURATION
            CreateMap<DataProvider, DataProviderConfiguration>()
                .PreserveReferences()

                .ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId.HasValue ? src.DataGroupId.Value : 0))


                .ForMember(dest => dest.ConfigurationValues, opts => opts.MapFrom(src => src.DataProviderConfigurations))

                .ForMember(dest => dest.TransportMessageCollections, opts => opts.Ignore())
                .ForMember(dest => dest.TransportMessageDisplayGroupCollections, opts => opts.Ignore())
                .ReverseMap()
            .PreserveReferences()
            .IncludeBase<IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()
            .IncludeBase<IBaseEntityWithDates, INorleTroEntityWithDates>()

            .ForMember(dest => dest.DataGroupId, opts => opts.MapFrom(src => src.DataGroupId > 0 ? src.DataGroupId : (long?)null))

            .ForMember(dest => dest.DataProviderConfigurations, opts => opts.MapFrom(src => src.ConfigurationValues))
            .ForMember(dest => dest.TransportMessageCollectionDataProviders, opts => opts.MapFrom(src => src.TransportMessageCollections))
            .ForMember(dest => dest.TransportMessageDisplayGroupCollectionDataProviders, opts => opts.MapFrom(src => src.TransportMessageDisplayGroupCollections));


            // The value's back-reference to its provider is ignored in both directions; the
            // provider map fills its own collection of values instead.
            CreateMap<Calvora.DAL.Entities.DataProviderConfiguration, DataProviderConfigurationValue>()
                .PreserveReferences()

                .ForMember(dest => dest.DataProvider, opts => opts.Ignore())
                .ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, Calvora.DAL.IDataBaseEntity<IxraNix>>()

                .ForMember(dest => dest.DataProvider, opts => opts.Ignore())

                ;


        }
    }
}
