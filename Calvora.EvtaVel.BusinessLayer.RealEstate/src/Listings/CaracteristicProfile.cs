/*
 * Maps between a listing's characteristic entity and the Caracteristics model, in both directions.
 * Reading a characteristic flattens its dictionary-provider navigation and that provider's
 * optional global characteristic into French and English texts plus a global id, with 0 standing
 * for no global. Writing maps the model back onto a dictionary-provider entity: 0 becomes a null
 * key, and the global navigation is rebuilt only when a key exists.
 */
using AutoMapper;
using Calvora.DAL.RealEstate.Entities;
using Calvora.RealEstate.Listings;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Listings
{
    public class CaracteristicProfile : Profile
    {
        public CaracteristicProfile()
        {
            // Global texts come from the provider only when both the global id and its navigation
            // are set; otherwise they map to null, and a missing global id maps GlobalId to 0.
            CreateMap<CaracteristiquesInscription, Caracteristics>()
                 .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.CaracteristiqueId))
                 .ForMember(dest => dest.InfoFrancais, opts => opts.MapFrom(src => src.CaracteristiquesDictionnaireProviderNavigation!.DescriptionFrancaise))
                 .ForMember(dest => dest.InfoAnglais, opts => opts.MapFrom(src => src.CaracteristiquesDictionnaireProviderNavigation!.DescriptionAnglaise))
                 .ForMember(dest => dest.GlobalInfoFrancais, opts => opts.MapFrom(src =>
                     src.CaracteristiquesDictionnaireProviderNavigation!.CaracteristiqueGlobaleId != null && src.CaracteristiquesDictionnaireProviderNavigation.CaracteristiqueGlobaleNavigation != null
                         ? src.CaracteristiquesDictionnaireProviderNavigation.CaracteristiqueGlobaleNavigation.DescriptionFrancaise
                         : null))
                 .ForMember(dest => dest.GlobalInfoAnglais, opts => opts.MapFrom(src =>
                     src.CaracteristiquesDictionnaireProviderNavigation!.CaracteristiqueGlobaleId != null && src.CaracteristiquesDictionnaireProviderNavigation.CaracteristiqueGlobaleNavigation != null
                         ? src.CaracteristiquesDictionnaireProviderNavigation.CaracteristiqueGlobaleNavigation.DescriptionAnglaise
                         : null))
                 .ForMember(dest => dest.GlobalId, opts => opts.MapFrom(src => src.CaracteristiquesDictionnaireProviderNavigation!.CaracteristiqueGlobaleId ?? 0));

            // GlobalId of 0 or less becomes a null foreign key, so GlobalId 5 maps to 5 and
            // GlobalId 0 maps to null.
            CreateMap<Caracteristics, CaracteristiquesDictionnaireProvider>()
                .ForMember(dest => dest.DescriptionFrancaise, opts => opts.MapFrom(src => src.InfoFrancais))
                .ForMember(dest => dest.DescriptionAnglaise, opts => opts.MapFrom(src => src.InfoAnglais))
                .ForMember(dest => dest.CaracteristiqueGlobaleId, opts => opts.MapFrom(src => src.GlobalId > 0 ? (int?)src.GlobalId : null))
                .AfterMap((src, dest) =>
                {
                    if (dest.CaracteristiqueGlobaleId.HasValue && dest.CaracteristiqueGlobaleId > 0)
                    {
                        // Builds a fresh global entity from the model's global texts, so key 5
                        // gives a navigation with Id 5 and both descriptions.
                        dest.CaracteristiqueGlobaleNavigation = new CaracteristiquesGlobales
                        {
                            Id = dest.CaracteristiqueGlobaleId.Value,
                            DescriptionAnglaise = src.GlobalInfoAnglais,
                            DescriptionFrancaise = src.GlobalInfoFrancais
                        };
                    }
                });
        }
    }
}
