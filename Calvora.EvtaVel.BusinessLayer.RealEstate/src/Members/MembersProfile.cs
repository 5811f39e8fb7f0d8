/*
 * Converts member records between the database entity and the business Member model in both
 * directions, then fills in display fields that the mapping leaves empty. The constructor
 * registers both AutoMapper maps. UpdateMemberInfoAsync runs afterwards on an already mapped
 * Member. It builds photo URLs from the settings' base path and the member's subfolder, and can
 * point the member's and listings' picture paths at URLs. It also sets French and English titles
 * from a certificate lookup keyed by the member's certificate type. The work is synchronous and
 * wrapped in a completed task.
 */
using Calvora.DAL.RealEstate.Entities;
using Calvora.EvtaVel.BusinessLayer.RealEstate.Listings;
using Calvora.RealEstate.Members;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.RealEstate.Members
{
    /// <summary>
    /// AutoMapper profile whose maps are registered when an instance is constructed and added to a
    /// mapper configuration.
    /// </summary>
    public class MembersProfile : AutoMapper.Profile
    {
        public const string CertificateType = "TYPE_CERTIFICAT_MEMBRE";

        public MembersProfile()
        {
            // Entity-to-model map. The integer flags Actif and NonMls become true only when they
            // equal exactly 1, so 0, 2 or -1 all give false. FullName joins first and last name
            // with one space, so a null first name leaves a leading space. FullPicturePath takes
            // the bare file name only when SubFolder is non-null and the file name is non-empty,
            // and is null otherwise. Ignored members such as PhotoURL, Title and TitleEn keep
            // their defaults until UpdateMemberInfoAsync or other code sets them.
            CreateMap<Membres, Calvora.RealEstate.Members.Member>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.Active, opts => opts.MapFrom(src => src.Actif == 1))
                .ForMember(dest => dest.ACAIQLicence, opts => opts.MapFrom(src => src.NoCertificat))
                .ForMember(dest => dest.AlternativeId, opts => opts.Ignore())
                .ForPath(dest => dest.DernieresInscriptions.InscriptionReduite, opts => opts.MapFrom(src => src.Inscriptions))
                .ForMember(dest => dest.Description, opts => opts.Ignore())
                .ForMember(dest => dest.Email, opts => opts.MapFrom(src => src.Courriel))
                .ForMember(dest => dest.ExtraField1, opts => opts.Ignore())
                .ForMember(dest => dest.Fax, opts => opts.MapFrom(src => src.TelephoneFax))
                .ForMember(dest => dest.Filtered, opts => opts.MapFrom(src => false))
                .ForMember(dest => dest.FirstName, opts => opts.MapFrom(src => src.Prenom))
                .ForMember(dest => dest.FullName, opts => opts.MapFrom(src => src.Prenom + " " + src.Nom))
                .ForMember(dest => dest.FullPicturePath, opts => opts.MapFrom(src => src.SubFolder != null && !string.IsNullOrEmpty(src.NomFichierPhoto) ? src.NomFichierPhoto : null))
                .ForMember(dest => dest.ImportDone, opts => opts.MapFrom(src => false))
                .ForMember(dest => dest.Inscriptions, opts => opts.Ignore())
                .ForMember(dest => dest.LastModified, opts => opts.MapFrom(src => src.DateModification))
                .ForMember(dest => dest.CreationDate, opts => opts.MapFrom(src => src.DateCreate))
                .ForMember(dest => dest.LastName, opts => opts.MapFrom(src => src.Nom))
                .ForMember(dest => dest.NonMls, opts => opts.MapFrom(src => src.NonMls == 1))
                .ForMember(dest => dest.LastUpdatedPresence, opts => opts.Ignore())
                .ForMember(dest => dest.Office, opts => opts.Ignore())
                .ForMember(dest => dest.OfficeId, opts => opts.MapFrom(src => src.BurCode))
                .ForMember(dest => dest.Phone, opts => opts.MapFrom(src => src.Telephone1))
                .ForMember(dest => dest.Phone1, opts => opts.MapFrom(src => src.Telephone1))
                .ForMember(dest => dest.Phone2, opts => opts.MapFrom(src => src.Telephone2))
                .ForMember(dest => dest.PhotoOriginalURL, opts => opts.MapFrom(src => src.PhotoUrl))
                .ForMember(dest => dest.PhotoURL, opts => opts.Ignore())
                .ForMember(dest => dest.PicturePath, opts => opts.MapFrom(src => src.NomFichierPhoto))
                .ForMember(dest => dest.ShowAgentEmail, opts => opts.Ignore())
                .ForMember(dest => dest.ShowAgentPhone, opts => opts.Ignore())
                .ForMember(dest => dest.ShowAgentPictures, opts => opts.Ignore())
                .ForMember(dest => dest.ShowAgentTitle, opts => opts.Ignore())
                .ForMember(dest => dest.Slogan, opts => opts.Ignore())
                .ForMember(dest => dest.ThirdPartyID, opts => opts.MapFrom(src => src.ThirdPartyId))
                .ForMember(dest => dest.Title, opts => opts.Ignore())
                .ForMember(dest => dest.TitleEn, opts => opts.Ignore())
                .ForMember(dest => dest.TotalSales, opts => opts.Ignore())
                .ForMember(dest => dest.Transactions, opts => opts.Ignore())
                .ForMember(dest => dest.Url, opts => opts.MapFrom(src => src.SiteWeb))
                .ForMember(dest => dest.UseSecondaryPhone, opts => opts.Ignore())
                .ForMember(dest => dest.Vedette, opts => opts.MapFrom(src => src.Vedette));
            

            // Model-to-entity map. Active is written back as 1 or 0. DateCreate and several
            // entity-only columns are ignored, so mapping onto an existing entity leaves those
            // values untouched. Only Title goes to TitreProfessionnel, and TitleEn has no target.
            CreateMap<Calvora.RealEstate.Members.Member, Membres>()
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.Actif, opts => opts.MapFrom(src => src.Active ? 1 : 0))
                .ForMember(dest => dest.AlwaysShow, opts => opts.Ignore())
                .ForMember(dest => dest.BurCode, opts => opts.MapFrom(src => src.OfficeId))
                .ForMember(dest => dest.BurCodeNavigation, opts => opts.Ignore())
                .ForMember(dest => dest.CodeLangue, opts => opts.Ignore())
                .ForMember(dest => dest.Courriel, opts => opts.MapFrom(src => src.Email))
                .ForMember(dest => dest.CrcPhoto, opts => opts.Ignore())
                .ForMember(dest => dest.DateCreate, opts => opts.Ignore())
                .ForMember(dest => dest.DateModifEnr, opts => opts.Ignore())
                .ForMember(dest => dest.DateModification, opts => opts.MapFrom(src => src.LastModified))
                .ForMember(dest => dest.DateUpdate, opts => opts.Ignore())
                .ForMember(dest => dest.Garde, opts => opts.Ignore())
                .ForMember(dest => dest.GroupeId, opts => opts.Ignore())
                .ForMember(dest => dest.GroupesMembres, opts => opts.Ignore())
                .ForMember(dest => dest.NoCertificat, opts => opts.MapFrom(src => src.ACAIQLicence))
                .ForMember(dest => dest.Nom, opts => opts.MapFrom(src => src.LastName))
                .ForMember(dest => dest.NomFichierPhoto, opts => opts.MapFrom(src => src.PicturePath))
                .ForMember(dest => dest.NonMls, opts => opts.Ignore())
                .ForMember(dest => dest.PhotoOverride, opts => opts.Ignore())
                .ForMember(dest => dest.PhotoUrl, opts => opts.MapFrom(src => src.PhotoOriginalURL))
                .ForMember(dest => dest.Prenom, opts => opts.MapFrom(src => src.FirstName))
                .ForMember(dest => dest.Provider, opts => opts.Ignore())
                .ForMember(dest => dest.ProviderId, opts => opts.Ignore())
                .ForMember(dest => dest.Sexe, opts => opts.Ignore())
                .ForMember(dest => dest.SiteWeb, opts => opts.MapFrom(src => src.Url))
                .ForMember(dest => dest.Telephone1, opts => opts.MapFrom(src => src.Phone1))
                .ForMember(dest => dest.Telephone2, opts => opts.MapFrom(src => src.Phone2))
                .ForMember(dest => dest.TelephoneFax, opts => opts.MapFrom(src => src.Fax))
                .ForMember(dest => dest.ThirdPartyId, opts => opts.MapFrom(src => src.ThirdPartyID))
                .ForMember(dest => dest.TitreProfessionnel, opts => opts.MapFrom(src => src.Title))
                .ForMember(dest => dest.NonMls, opts => opts.MapFrom(src => src.NonMls ? 1: 0))
                ;

        }

        /// <summary>
        /// Requires non-null member and certificateTypes. For a Dictionary implementation,
        /// member.TypeCertificat must also be non-null, because TryGetValue throws on a null key.
        /// When realEstateSettings is null, only the title lookup runs.
        /// </summary>
        public static Task UpdateMemberInfoAsync(SyneRioDataContext context, Member member, IDictionary<string, Certificate> certificateTypes, RealEstateSettings realEstateSettings = null)
        {
            // PhotoURL is computed only when both the base path and the picture file name are
            // non-empty; otherwise it keeps whatever value it already had.
            if (realEstateSettings != null && !String.IsNullOrEmpty(realEstateSettings.BaseFilesPath) && !String.IsNullOrEmpty(member.PicturePath))
            {
                member.PhotoURL = MembersServices.GetPhotoUrl(realEstateSettings.BaseFilesPath, member.SubFolder, member.PicturePath);
            }

            // This check does not look at BaseFilesPath. FullPicturePath therefore takes PhotoURL
            // even if the step above did not compute it, and it replaces the file name set by the
            // entity map.
            if(realEstateSettings != null && realEstateSettings.UseUrlAsPicturePath)
            {
                member.FullPicturePath = member.PhotoURL;

                // DernieresInscriptions and its InscriptionReduite collection must be non-null
                // here; the ForPath mapping normally supplies them from the entity's Inscriptions.
                foreach(var insc in member.DernieresInscriptions.InscriptionReduite)
                {
                    // Each listing's photo URL uses the member's subfolder, not a folder of its
                    // own, so listing photos are resolved under the member's folder.
                    insc.FullPicturePath = ListingsServices.GetListingPhotoUrl(realEstateSettings.BaseFilesPath, member.SubFolder, insc.PicturePath);        
                }
            }


            // When the certificate type is not in the dictionary, Title and TitleEn stay
            // unchanged, which after mapping means null because the map ignores them.
            if (certificateTypes.TryGetValue(member.TypeCertificat, out var certificate))
            {
                member.Title = certificate.DescriptionFr;
                member.TitleEn = certificate.DescriptionEn;
            }

            // Returns a completed task, so callers can await the method even though it does no
            // asynchronous work.
            return Task.CompletedTask;
        }
    }
}
