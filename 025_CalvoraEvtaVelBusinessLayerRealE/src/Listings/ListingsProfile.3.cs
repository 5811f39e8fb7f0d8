using System.Linq;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Listings
{
    public class ListingsProfile : AutoMapper.Profile
    {
        public ListingsProfile()
        {
            // The main photo is the one whose Seq is 1, not whichever comes first in the list. A
            // null or empty file name or subfolder on it falls back to the listing's own value.
            _ = this.CreateMap<Calvora.DAL.RealEstate.Entities.Inscriptions, Calvora.RealEstate.Listings.Listing>().ForMember(dest => dest.PrimaryPhotoName, opts => opts.MapFrom(src => src.Photos != null && src.Photos.Count > 0 && src.Photos.FirstOrDefault(p => p.Seq == 1) != null && !string.IsNullOrEmpty(src.Photos.FirstOrDefault(p => p.Seq == 1).NomFichierPhoto) ? src.Photos.FirstOrDefault(p => p.Seq == 1).NomFichierPhoto : src.NomFichierPhoto)).ForMember(dest => dest.PrimaryPhotoSubFolder, opts => opts.MapFrom(src => src.Photos != null && src.Photos.Count > 0 && src.Photos.FirstOrDefault(p => p.Seq == 1) != null && !string.IsNullOrEmpty(src.Photos.FirstOrDefault(p => p.Seq == 1).SubFolder) ? src.Photos.FirstOrDefault(p => p.Seq == 1).SubFolder : src.SubFolder));
            // PhotoUrl has no listing-level fallback: without a Seq 1 photo holding a non-empty
            // URL, it maps to null.
            _ = this.CreateMap<Calvora.DAL.RealEstate.Entities.Inscriptions, Calvora.RealEstate.Members.InscriptionReduite>().ForMember(dest => dest.PhotoUrl, opts => opts.MapFrom(src => src.Photos != null && src.Photos.Any(p => p.Seq == 1) && !string.IsNullOrEmpty(src.Photos.FirstOrDefault(p => p.Seq == 1).PhotoUrl) ? src.Photos.FirstOrDefault(p => p.Seq == 1).PhotoUrl : null)).ForMember(dest => dest.PrimaryPhotoName, opts => opts.MapFrom(src => src.Photos != null && src.Photos.Count > 0 && src.Photos.FirstOrDefault(p => p.Seq == 1) != null && !string.IsNullOrEmpty(src.Photos.FirstOrDefault(p => p.Seq == 1).NomFichierPhoto) ? src.Photos.FirstOrDefault(p => p.Seq == 1).NomFichierPhoto : src.NomFichierPhoto));
        }
    }
}
