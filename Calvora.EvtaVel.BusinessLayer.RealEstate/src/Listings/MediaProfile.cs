/*
 * AutoMapper profile that maps listing media both ways between the data-layer entity and the
 * domain model. Mapping renames NoInscription to ListingId, Seq to Sequence and Url to URL, and
 * converts the stored byte media type to and from the ListingMediaTypes enum.
 */
namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Listings
{
    using System;
    using AutoMapper;
    using Calvora.DAL.RealEstate.Entities;
    using Calvora.RealEstate.Listings;

    public class MediaProfile : Profile
    {
        public MediaProfile()
        {
            // Read direction: the stored byte is cast straight to the enum, so a number with no
            // named member still maps, as an unnamed enum value.
            CreateMap<Calvora.DAL.RealEstate.Entities.ListingMedia, Calvora.RealEstate.Listings.ListingMedia>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.ListingId, opts => opts.MapFrom(src => src.NoInscription))
                .ForMember(dest => dest.MediaType, opts => opts.MapFrom(src => (Calvora.RealEstate.Listings.ListingMediaTypes)src.MediaType))
                .ForMember(dest => dest.Sequence, opts => opts.MapFrom(src => src.Seq))
                .ForMember(dest => dest.URL, opts => opts.MapFrom(src => src.Url));

            // Both stamps use local time at mapping; DateCreate is only set when still unset, so a
            // loaded entity keeps it. The navigation is ignored; only NoInscription links the listing.
            CreateMap<Calvora.RealEstate.Listings.ListingMedia, Calvora.DAL.RealEstate.Entities.ListingMedia>()
                .ForMember(dest => dest.DateCreate, opts =>
                {
                    // The test reads the destination, so a freshly constructed entity, with
                    // DateCreate at DateTime.MinValue, passes it and gets stamped.
                    opts.Condition((src, dest) => dest.DateCreate == default(DateTime));
                    opts.MapFrom(src => DateTime.Now);
                })
                .ForMember(dest => dest.DateUpdate, opts => opts.MapFrom(src => DateTime.Now))
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.MediaType, opts => opts.MapFrom(src => (byte)src.MediaType))
                .ForMember(dest => dest.NoInscription, opts => opts.MapFrom(src => src.ListingId))
                .ForMember(dest => dest.NoInscriptionNavigation, opts => opts.Ignore())
                .ForMember(dest => dest.Seq, opts => opts.MapFrom(src => src.Sequence))
                .ForMember(dest => dest.Url, opts => opts.MapFrom(src => src.URL));
        }
    }
}
