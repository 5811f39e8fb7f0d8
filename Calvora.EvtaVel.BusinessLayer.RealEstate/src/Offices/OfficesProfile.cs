/*
 * Maps offices both ways between the data-layer Bureaux entity and the business-layer Office
 * model. Most members are renames. The active flag converts between an integer and a bool, and the
 * update date converts between a nullable and a non-null value. Members map as a collection in
 * both directions, which needs a map between their element types in the same AutoMapper
 * configuration.
 */
using System;

using AutoMapper;

using Calvora.EvtaVel.BusinessLayer.RealEstate.Firms;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Members;
using Calvora.RealEstate.Offices;


namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Offices
{
    public class OfficesProfile : Profile
    {
        public OfficesProfile()
        {
            // Only Actif equal to 1 gives Active true, so a stored 2 reads as inactive. A null
            // DateUpdate becomes DateTime.MinValue. Firm, BoardMLSIds and RealOfficeId are ignored
            // and stay at their defaults, so callers must fill them some other way.
            CreateMap<DAL.RealEstate.Entities.Bureaux, Office>()
                .ForMember(dest => dest.Active, opts => opts.MapFrom(src => src.Actif == 1))
                .ForMember(dest => dest.BoardMLSIds, opts => opts.Ignore())
                .ForMember(dest => dest.City, opts => opts.MapFrom(src => src.Municipalite))
                .ForMember(dest => dest.Fax, opts => opts.MapFrom(src => src.TelephoneFax))
                .ForMember(dest => dest.FirmId, opts => opts.MapFrom(src => src.FirmeCode))
                .ForMember(dest => dest.Firm, opts => opts.Ignore())
                .ForMember(dest => dest.LastModified, opts => opts.MapFrom(src => src.DateUpdate ?? DateTime.MinValue))
                .ForMember(dest => dest.Members, opts => opts.MapFrom(src => src.Membres))
                .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.NomLegal))
                .ForMember(dest => dest.NonMLS, opts => opts.MapFrom(src => src.NonMls))
                .ForMember(dest => dest.Phone, opts => opts.MapFrom(src => src.Telephone1))
                .ForMember(dest => dest.RealOfficeId, opts => opts.Ignore())
                .ForMember(dest => dest.Suite, opts => opts.MapFrom(src => src.Bureau));

            // Active writes back only 1 or 0, so a stored 2 round-trips to 0. LastModified fills
            // both DateModifEnr and DateUpdate, and a MinValue read from a null date is written
            // back as MinValue, not null. Ignored members keep what an existing destination entity
            // already holds, which keeps navigations and DateCreate unchanged.
            CreateMap<Office, DAL.RealEstate.Entities.Bureaux>()
                .ForMember(dest => dest.Actif, opts => opts.MapFrom(src => src.Active ? 1 : 0))
                .ForMember(dest => dest.Bureau, opts => opts.MapFrom(src => src.Suite))
                .ForMember(dest => dest.DateCreate, opts => opts.Ignore())
                .ForMember(dest => dest.DateModifEnr, opts => opts.MapFrom(src => src.LastModified))
                .ForMember(dest => dest.DateUpdate, opts => opts.MapFrom(src => src.LastModified))
                .ForMember(dest => dest.FirmeCode, opts => opts.MapFrom(src => src.FirmId))
                .ForMember(dest => dest.FirmeCodeNavigation, opts => opts.Ignore())
                .ForMember(dest => dest.GroupesBureaux, opts => opts.Ignore())
                .ForMember(dest => dest.Inscriptions, opts => opts.Ignore())
                .ForMember(dest => dest.Membres, opts => opts.MapFrom(src => src.Members))
                .ForMember(dest => dest.Municipalite, opts => opts.MapFrom(src => src.City))
                .ForMember(dest => dest.NomLegal, opts => opts.MapFrom(src => src.Name))
                .ForMember(dest => dest.Provider, opts => opts.Ignore())
                .ForMember(dest => dest.ProviderId, opts => opts.Ignore())
                .ForMember(dest => dest.Telephone1, opts => opts.MapFrom(src => src.Phone))
                .ForMember(dest => dest.Telephone2, opts => opts.Ignore())
                .ForMember(dest => dest.TelephoneFax, opts => opts.MapFrom(src => src.Fax))
                .ForMember(dest => dest.TemplateId, opts => opts.Ignore());
        }
    }
}
