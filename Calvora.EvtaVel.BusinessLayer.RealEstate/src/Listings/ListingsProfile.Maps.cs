/*
 * Registers AutoMapper maps between the stored listing entity and two listing models: entity to
 * full listing, full listing back to entity, and entity to reduced listing. Cover picture fields
 * take the photo whose Seq is 1 when that photo has a non-empty value, and otherwise take the
 * entity's own fields. The maps take effect once AutoMapper builds its configuration from this
 * profile.
 */
using System.Linq;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Listings
{
    public partial class ListingsProfile : AutoMapper.Profile
    {
        /// <summary>
        /// All maps are registered here, so they exist as soon as the profile is constructed.
        /// </summary>
        public ListingsProfile()
        {
            // PicturePath and SubFolder are chosen separately, so one can come from the Seq 1
            // photo while the other falls back to the entity. Example: with a Seq 1 photo whose
            // file name is empty but whose SubFolder is set, PicturePath is the entity's
            // NomFichierPhoto and SubFolder is the photo's. If several photos have Seq 1, the
            // first one wins. A null PrixDemande becomes a BuyingPrice of 0, and the reverse map
            // writes that 0 back into PrixDemande.
            _ = this.CreateMap<Calvora.DAL.RealEstate.Entities.Inscriptions, Calvora.RealEstate.Listings.Listing>().ForMember(dest => dest.PicturePath, opts => opts.MapFrom(src => src.Photos != null && src.Photos.Count > 0 && src.Photos.FirstOrDefault(p => p.Seq == 1) != null && !string.IsNullOrEmpty(src.Photos.FirstOrDefault(p => p.Seq == 1).NomFichierPhoto) ? src.Photos.FirstOrDefault(p => p.Seq == 1).NomFichierPhoto : src.NomFichierPhoto)).ForMember(dest => dest.SubFolder, opts => opts.MapFrom(src => src.Photos != null && src.Photos.Count > 0 && src.Photos.FirstOrDefault(p => p.Seq == 1) != null && !string.IsNullOrEmpty(src.Photos.FirstOrDefault(p => p.Seq == 1).SubFolder) ? src.Photos.FirstOrDefault(p => p.Seq == 1).SubFolder : src.SubFolder)).ForMember(dest => dest.Pictures, opts => opts.MapFrom(src => src.Photos))
                .ForMember(dest => dest.Agent1Code, opts => opts.MapFrom(src => src.AgentInscripteur1)).ForMember(dest => dest.Agent2Code, opts => opts.MapFrom(src => src.AgentInscripteur2)).ForMember(dest => dest.Agent3Code, opts => opts.MapFrom(src => src.AgentInscripteur3)).ForMember(dest => dest.Agent4Code, opts => opts.MapFrom(src => src.AgentInscripteur4))
                .ForMember(dest => dest.BureauInscripteur1Code, opts => opts.MapFrom(src => src.BureauInscripteur1)).ForMember(dest => dest.MediaList, opts => opts.MapFrom(src => src.ListingMedia))
                .ForMember(dest => dest.BuyingPrice, opts => opts.MapFrom(src => src.PrixDemande ?? 0));
            // The stored listing takes back what the map above reads from it; features, remarks and places are saved by the group data repository.
            _ = this.CreateMap<Calvora.RealEstate.Listings.Listing, Calvora.DAL.RealEstate.Entities.Inscriptions>().ForMember(dest => dest.NomFichierPhoto, opts => opts.MapFrom(src => src.PicturePath)).ForMember(dest => dest.Photos, opts => opts.MapFrom(src => src.Pictures))
                .ForMember(dest => dest.AgentInscripteur1, opts => opts.MapFrom(src => src.Agent1Code)).ForMember(dest => dest.AgentInscripteur2, opts => opts.MapFrom(src => src.Agent2Code)).ForMember(dest => dest.AgentInscripteur3, opts => opts.MapFrom(src => src.Agent3Code)).ForMember(dest => dest.AgentInscripteur4, opts => opts.MapFrom(src => src.Agent4Code))
                .ForMember(dest => dest.BureauInscripteur1, opts => opts.MapFrom(src => src.BureauInscripteur1Code)).ForMember(dest => dest.ListingMedia, opts => opts.MapFrom(src => src.MediaList))
                .ForMember(dest => dest.PrixDemande, opts => opts.MapFrom(src => src.BuyingPrice));
            // PictureUrl has no fallback to the entity and is null unless a Seq 1 photo has a
            // non-empty PhotoUrl. PicturePath uses the same rule as in the full listing map.
            _ = this.CreateMap<Calvora.DAL.RealEstate.Entities.Inscriptions, Calvora.RealEstate.Members.InscriptionReduite>().ForMember(dest => dest.PictureUrl, opts => opts.MapFrom(src => src.Photos != null && src.Photos.Any(p => p.Seq == 1) && !string.IsNullOrEmpty(src.Photos.FirstOrDefault(p => p.Seq == 1).PhotoUrl) ? src.Photos.FirstOrDefault(p => p.Seq == 1).PhotoUrl : null)).ForMember(dest => dest.PicturePath, opts => opts.MapFrom(src => src.Photos != null && src.Photos.Count > 0 && src.Photos.FirstOrDefault(p => p.Seq == 1) != null && !string.IsNullOrEmpty(src.Photos.FirstOrDefault(p => p.Seq == 1).NomFichierPhoto) ? src.Photos.FirstOrDefault(p => p.Seq == 1).NomFichierPhoto : src.NomFichierPhoto));
        }
    }
}
