/*
 * Registers two AutoMapper maps between the Firmes data entity and the domain Firm, one for each
 * direction. Fields are paired by renaming: NomLegal and Name, FirmePrincipale and
 * PrincipalFirmId, ProviderAccountIdxId and IdxId. Navigation collections are ignored on both
 * sides.
 */
using AutoMapper;
using Calvora.DAL.RealEstate.Entities;
using Calvora.RealEstate.Firms;


namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Firms;

public class FirmsProfile : Profile
{

    public FirmsProfile()
    {
        // A null DateUpdate is read as DateTime.MinValue and a null ProviderId as -1. Offices and
        // RealFirmId are not set by this map.
        CreateMap<Firmes, Calvora.RealEstate.Firms.Firm>()
            .ForMember(dest => dest.LastUpdated, 
                opts => opts.MapFrom(src => src.DateUpdate ?? DateTime.MinValue))
            .ForMember(dest => dest.IdxId, 
                opts => opts.MapFrom(src => src.ProviderAccountIdxId))
            .ForMember(dest => dest.Name, 
                opts => opts.MapFrom(src => src.NomLegal))
            .ForMember(dest => dest.PrincipalFirmId, 
                opts => opts.MapFrom(src => src.FirmePrincipale))
           .ForMember(dest => dest.ProviderId, 
                opts => opts.MapFrom(src => src.ProviderId ?? -1))
            .ForMember(dest => dest.Offices, opts => opts.Ignore())
            .ForMember(dest => dest.RealFirmId, opts => opts.Ignore()); ;

        // Both DateCreate and DateModifEnr take DateTime.Now at the moment of mapping. ProviderId
        // is always written as null, whatever the source holds.
        CreateMap<Calvora.RealEstate.Firms.Firm, Firmes>()
            .ForMember(dest => dest.DateCreate, opts => opts.MapFrom(src => DateTime.Now))
            .ForMember(dest => dest.DateModifEnr, opts => opts.MapFrom(src => DateTime.Now))
            .ForMember(dest => dest.DateUpdate, opts => opts.MapFrom(src => src.LastUpdated))
            .ForMember(dest => dest.FirmePrincipale, 
                opts => opts.MapFrom(src => src.PrincipalFirmId))
            .ForMember(dest => dest.LonewolfLastApicall, opts => opts.Ignore())
            .ForMember(dest => dest.GroupesFirmes, opts => opts.Ignore())
            .ForMember(dest => dest.NomLegal, 
                opts => opts.MapFrom(src => src.Name))
            .ForMember(dest => dest.Provider, opts => opts.Ignore())
            .ForMember(dest => dest.ProviderAccountIdxId, 
                opts => opts.MapFrom(src => src.IdxId))
            .ForMember(dest => dest.ProviderId, opts => opts.MapFrom(c => (long?) null))
            .ForMember(dest => dest.Bureaux, opts => opts.Ignore())
            ;
    }
}
