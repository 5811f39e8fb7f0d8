/*
 * Defines AutoMapper maps in both directions between the photo database entity, whose columns have
 * French names, and the listing Picture model. Most members are paired by an explicit rename, such
 * as NomFichierPhoto with PicturePath and Seq with SequenceNumber. On read, the Picture fields
 * FullPicturePath and Url are not filled from the row. On write, the entity's audit dates and its
 * listing link are left out.
 */
using AutoMapper;
using Calvora.RealEstate.Listings;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Listings
{
    public class PhotosProfile : Profile
    {
        public PhotosProfile()
        {
            // Reading a photo row: a null DateModification becomes DateTime.MinValue, so
            // LastModified always holds a value. FullPicturePath and Url are ignored, so they keep
            // whatever default Picture gives them.
            CreateMap<DAL.RealEstate.Entities.Photos, Picture>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.DescriptionEn,
                    opts => opts.MapFrom(src => src.DescriptionAnglaise))
                .ForMember(dest => dest.DescriptionFr,
                    opts => opts.MapFrom(src => src.DescriptionFrancaise))
                .ForMember(dest => dest.FullPicturePath,
                    opts => opts.Ignore())
                .ForMember(dest => dest.LastModified,
                    opts => opts.MapFrom(src => src.DateModification ?? DateTime.MinValue))
                .ForMember(dest => dest.PicturePath,
                    opts => opts.MapFrom(src => src.NomFichierPhoto))
                .ForMember(dest => dest.RoomCode,
                    opts => opts.MapFrom(src => src.CodeDescriptionPhoto))
                .ForMember(dest => dest.SequenceNumber,
                    opts => opts.MapFrom(src => src.Seq))
                .ForMember(dest => dest.OriginalUrl,
                    opts => opts.MapFrom(src => src.PhotoUrl))
                .ForMember(dest => dest.Url, opts => opts.Ignore());

            // Writing back: DateCreate, DateUpdate, DateModifEnr, NoInscription and
            // NoInscriptionNavigation are ignored. Mapping onto an existing entity therefore
            // leaves those members untouched, and a newly created entity gets their defaults. A
            // LastModified of DateTime.MinValue is written as that date, not as null.
            CreateMap<Picture, DAL.RealEstate.Entities.Photos>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.CodeDescriptionPhoto, opts => opts.MapFrom(src => src.RoomCode))
                .ForMember(dest => dest.DateCreate, opts => opts.Ignore())
                .ForMember(dest => dest.DateModifEnr, opts => opts.Ignore())
                .ForMember(dest => dest.DateModification, opts => opts.MapFrom(src => src.LastModified))
                .ForMember(dest => dest.DateUpdate, opts => opts.Ignore())
                .ForMember(dest => dest.DescriptionAnglaise, opts => opts.MapFrom(src => src.DescriptionEn))
                .ForMember(dest => dest.DescriptionFrancaise, opts => opts.MapFrom(src => src.DescriptionFr))
                .ForMember(dest => dest.NoInscription, opts => opts.Ignore())
                .ForMember(dest => dest.NoInscriptionNavigation, opts => opts.Ignore())
                .ForMember(dest => dest.NomFichierPhoto, opts => opts.MapFrom(src => src.PicturePath))
                .ForMember(dest => dest.PhotoUrl, opts => opts.MapFrom(src => src.OriginalUrl))
                .ForMember(dest => dest.Seq, opts => opts.MapFrom(src => src.SequenceNumber));
        }
    }
}
