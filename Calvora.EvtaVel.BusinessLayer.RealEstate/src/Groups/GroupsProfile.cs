/*
 * Defines AutoMapper conversions in both directions between the real-estate data-layer entities
 * for groups and data providers and their business-layer types. On the way up, nullable or
 * integer-coded columns become plain values: a null date becomes DateTime.MinValue, a 1/0 flag
 * becomes a bool, and a missing ProviderId becomes -1. On the way back down, these are turned into
 * column values again. The four specialised group types reuse the base group rules through
 * IncludeBase and add only a list of ids taken from the matching join collection. The profile
 * holds no state; AutoMapper reads these rules when a mapper configuration adds the profile.
 */
using System;
using System.Linq;
using AutoMapper;
using Calvora.EvtaVel.Data.RealEstate;
using Calvora.RealEstate.DataProviders;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Groups
{
    /// <summary>
    /// Because the class is internal, only code in this assembly can name it directly. Members that
    /// no ForMember call names are matched by AutoMapper's default same-name convention, so
    /// renaming a property on either side can silently change what gets copied.
    /// </summary>
    class GroupsProfile : Profile
    {
        /// <summary>
        /// Not every round trip is lossless. A Group whose LastUpdated is DateTime.MinValue is
        /// saved as null, and that null reads back as MinValue. The entity's ProviderId is always
        /// written as null, whatever the Group holds, and a stored null reads back as -1. NonMls,
        /// Active and ValidateThresholds read as true only for exactly 1, so a stored 2 reads as
        /// false and is written back as 0. DataProviderCode and the ignored entity navigations are
        /// never set by these maps. Priority is cast to byte when saving; an integer above 255
        /// keeps only its low eight bits when unchecked, so 300 becomes 44.
        /// </summary>
        public GroupsProfile()
        {
            // Custom mapping for Groupes -> Group
            CreateMap<DAL.RealEstate.Entities.Groupes, Group>()
                .ForMember(dest => dest.LastUpdated, opts => opts.MapFrom(src => src.LastUpdated ?? DateTime.MinValue))
                .ForMember(dest => dest.NON_MLS, opts => opts.MapFrom(src => src.NonMls == 1))
                .ForMember(dest => dest.ProviderId, opts => opts.MapFrom(src => src.ProviderId ?? -1))
                .ForMember(dest => dest.SendEmailToAgent, opts => opts.MapFrom(src => src.SendEmailToAgent ?? false))
                .ForMember(dest => dest.SendEmailToOffice, opts => opts.MapFrom(src => src.SendEmailToOffice ?? false))
                .ForMember(dest => dest.SendEmailToOther, opts => opts.MapFrom(src => src.SendEmailToOther ?? false))
                .ForMember(dest => dest.DataProviderCode, opts => opts.Ignore());

            // Custom mapping for Group -> Groupes
            CreateMap<Group, DAL.RealEstate.Entities.Groupes>()
                .ForMember(dest => dest.LastUpdated, opts => opts.MapFrom(src => src.LastUpdated != DateTime.MinValue ? src.LastUpdated : (DateTime?)null))
                .ForMember(dest => dest.NonMls, opts => opts.MapFrom(src => src.NON_MLS ? 1 : 0))
                .ForMember(dest => dest.ProviderId, opts => opts.MapFrom(src => (long?)null))
                .ForMember(dest => dest.SendEmailToAgent, opts => opts.MapFrom(src => src.SendEmailToAgent))
                .ForMember(dest => dest.SendEmailToOffice, opts => opts.MapFrom(src => src.SendEmailToOffice))
                .ForMember(dest => dest.SendEmailToOther, opts => opts.MapFrom(src => src.SendEmailToOther))
                .ForMember(dest => dest.OfficeEmailAddress, opts => opts.Ignore())
                .ForMember(dest => dest.SellerId, opts => opts.Ignore())
                .ForMember(dest => dest.Provider, opts => opts.Ignore())
                .ForMember(dest => dest.Seller, opts => opts.Ignore())
                .ForMember(dest => dest.GroupesBureaux, opts => opts.Ignore())
                .ForMember(dest => dest.GroupesFirmes, opts => opts.Ignore())
                .ForMember(dest => dest.GroupesIdx, opts => opts.Ignore())
                .ForMember(dest => dest.GroupesMembres, opts => opts.Ignore())
                .ForMember(dest => dest.IusersImmoGroups, opts => opts.Ignore())
                .ForMember(dest => dest.PlayersGroupes, opts => opts.Ignore());

            // GroupByMember mapping (extends Group)
            CreateMap<DAL.RealEstate.Entities.Groupes, GroupByMember>()
                .IncludeBase<DAL.RealEstate.Entities.Groupes, Group>()
                .ForMember(dest => dest.MemberCodes, opts => opts.MapFrom(src => src.GroupesMembres.Select(g => g.MembreId)));

            // GroupByOffice mapping
            CreateMap<DAL.RealEstate.Entities.Groupes, GroupByOffice>()
                .IncludeBase<DAL.RealEstate.Entities.Groupes, Group>()
                .ForMember(dest => dest.OfficeCodes, opts => opts.MapFrom(src => src.GroupesBureaux.Select(g => g.BureauId)));

            // GroupByFirm mapping
            CreateMap<DAL.RealEstate.Entities.Groupes, GroupByFirm>()
                .IncludeBase<DAL.RealEstate.Entities.Groupes, Group>()
                .ForMember(dest => dest.FirmCodes, opts => opts.MapFrom(src => src.GroupesFirmes.Select(g => g.FirmeId)));

            // GroupByIdx mapping
            CreateMap<DAL.RealEstate.Entities.Groupes, GroupByIdx>()
                .IncludeBase<DAL.RealEstate.Entities.Groupes, Group>()
                .ForMember(dest => dest.IdxIds, opts => opts.MapFrom(src => src.GroupesIdx.Select(g => g.ProviderAccountIdxId)));

            // Mapping for Dataproviders -> DataProvider
            CreateMap<DAL.RealEstate.Entities.Dataproviders, DataProvider>()
                .ForMember(dest => dest.Active, opts => opts.MapFrom(src => src.Active == 1))
                .ForMember(dest => dest.prefix, opts => opts.MapFrom(src => src.Prefix))
                .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.Name))
                .ForMember(dest => dest.MaximumDaysBetweenUpdates, opts => opts.MapFrom(src => src.MaximumDaysBetweenUpdates))
                .ForMember(dest => dest.ListingsDifferenceThresholdPercentage, opts => opts.MapFrom(src => src.ListingsDifferenceThresholdPercentage))
                .ForMember(dest => dest.ListingPhotosDifferenceThresholdPercentage, opts => opts.MapFrom(src => src.ListingPhotosDifferenceThresholdPercentage))
                .ForMember(dest => dest.ValidateThresholds, opts => opts.MapFrom(src => src.ValidateThresholds == 1))
                .ForMember(dest => dest.Priority, opts => opts.MapFrom(src => src.Priority));

            // Mapping for DataProvider -> Dataproviders
            CreateMap<DataProvider, DAL.RealEstate.Entities.Dataproviders>()
                .ForMember(dest => dest.Active, opts => opts.MapFrom(src => src.Active ? 1 : 0))
                .ForMember(dest => dest.Prefix, opts => opts.MapFrom(src => src.prefix))
                .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.Name))
                .ForMember(dest => dest.MaximumDaysBetweenUpdates, opts => opts.MapFrom(src => src.MaximumDaysBetweenUpdates))
                .ForMember(dest => dest.ListingsDifferenceThresholdPercentage, opts => opts.MapFrom(src => src.ListingsDifferenceThresholdPercentage))
                .ForMember(dest => dest.ListingPhotosDifferenceThresholdPercentage, opts => opts.MapFrom(src => src.ListingPhotosDifferenceThresholdPercentage))
                .ForMember(dest => dest.ValidateThresholds, opts => opts.MapFrom(src => src.ValidateThresholds ? 1 : 0))
                .ForMember(dest => dest.Priority, opts => opts.MapFrom(src => (byte)src.Priority));
        }
    }
}
