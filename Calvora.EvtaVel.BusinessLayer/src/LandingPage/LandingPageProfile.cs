/*
 * Configures AutoMapper maps in both directions between the database landing page and parameter
 * entities and their common-layer models. Back-references (User, LandingPage) are ignored on each
 * side. PreserveReferences tracks objects already mapped, so a page that links to its parameters,
 * which link back to it, maps without endless recursion.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.LandingPage;
using Calvora.DAL;
using Calvora.DAL.Entities;
using LandingPageDB = Calvora.DAL.Entities.LandingPage;
using LandingPageParameterDB = Calvora.DAL.Entities.LandingPageParameter;
using LandingPageParameter = Calvora.Common.LandingPage.LandingPageParameter;

namespace Calvora.EvtaVel.BusinessLayer.LandingPage
{
    public class LandingPageProfile : Profile
    {
        public LandingPageProfile()
        {
            CreateMap<LandingPageDB, Calvora.Common.LandingPage.LandingPage>()
                .PreserveReferences()
                .ForMember(dest => dest.User, opts => opts.Ignore()).ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.LandingPageParameters, opts => opts.MapFrom(src => src.LandingPageParameters))
                .ForMember(dest => dest.User, opts => opts.Ignore());

            CreateMap<LandingPageParameterDB, LandingPageParameter>()
                .PreserveReferences()
                .ForMember(dest => dest.LandingPage, opts => opts.Ignore()).ReverseMap()
                .PreserveReferences()
                .IncludeBase<IBaseEntity, IDataBaseEntity<IxraNix>>()
                .ForMember(dest => dest.LandingPage, opts => opts.Ignore());
        }
    }
}
